/*
 * Periodically sends labor punches the workstation recorded while offline. Run builds one
 * processor and calls Execute every thirty seconds until the static Shutdown flag is set. Execute
 * skips a cycle if it cannot take the lock within one second, and it sets Shutdown when property
 * parameters show the time clock disabled. It sends punches only while the isOnline callback
 * returns true. Exceptions from sending are logged rather than thrown.
 */
using System;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.Operations
{
    internal class OfflinePunchProcessor
    {
        /// <summary>
        /// Static, so it is shared by every processor; once it is true, each Run loop exits after
        /// its current sleep ends.
        /// </summary>
        public static bool Shutdown = false;
        private OpsProcessor _opsProcessor;
        private PostingInterface _postingInerface;
        Func<bool> _isOnline;

        private object _lockObj = new object();
        private static readonly int THIRTY_SECONDS = 30 * 1000;

        public OfflinePunchProcessor(OpsProcessor op, PostingInterface pi, Func<bool> isOnline)
        {
            _opsProcessor = op;
            _postingInerface = pi;
            _isOnline = isOnline;
        }

        public static void Run(OpsProcessor op, PostingInterface pi, Func<bool> isOnline)
        {
            OfflinePunchProcessor opHandler = new OfflinePunchProcessor(op, pi, isOnline);
            while (!Shutdown)
            {
                opHandler.Execute();
                Thread.Sleep(THIRTY_SECONDS);
            }
        }

        public void Execute()
        {
            if (Monitor.TryEnter(_lockObj, 1000))
            {
                // A null PropertyParm does not stop the loop; only a loaded parameter set with the
                // time clock disabled does.
                if (_opsProcessor.TransactionState.PropertyParm != null && !_opsProcessor.TransactionState.PropertyParm.Timeclock.TimeClockEnabled)
                {
                    Shutdown = true;
                    return;
                }
                try
                {
                    if (_isOnline())
                    {
                        CLogger logger = new CLogger("OfflinePunchProcessor");
                        LaborSupport labObj = new LaborSupport(_opsProcessor, null, logger);
                        labObj.SendWorkstationOfflineLaborPunches();
                        logger.End(CommandResult.Success);
                    }
                }
                catch (Exception ex)
                {
                    OpsLogger.LogAlways("OfflinePunchProcessor: Exception In Execute:" + ex.ToString());
                }
                finally
                {
                    Monitor.Exit(_lockObj);
                }
            }
        }
    }
}
