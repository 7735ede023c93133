/*
 * Listens for the point-of-sale close-check event and, for each closed check, removes that check's
 * covers and one check from its employee's workload, then clears the alternate maximum covers of
 * its dining table. Subscribe must run before unsubscribe, because unsubscribing reads the
 * execution environment that subscribing creates.
 */
using System.Collections;
using Elmetor.PosCore.Extensibility;

namespace Elmetor.Ops.TableManagement
{
    class CheckClosingListener
    {
        /// <summary>
        /// The delegate is kept in a field so the same instance is passed both to subscribe and to
        /// unsubscribe.
        /// </summary>
        private EventMonitorDelegate _checkForAllowCloseCheck;
        private OpsProcessor _opsProcessor;
        private ExecutionEnvironment _executionEnvironment = null;


        public CheckClosingListener(OpsProcessor opsProcessor)
        {
            _opsProcessor = opsProcessor;
            _checkForAllowCloseCheck = new EventMonitorDelegate(HandleCheckClosed);
        }

        public void SubscribeToCloseCheckEvent()
        {
            Hashtable appArgs = _opsProcessor.BuildExtensibilityAppExecutionEnvironment();
            _executionEnvironment = ExecutionEnvironment.Create("CheckClosingListener", appArgs);
            _opsProcessor.OpsExecutionEnvironments.AddExecutionEnvironment("CheckClosingListener", _executionEnvironment);

            // The handler is attached only after the environment has been registered with the
            // processor.
            _executionEnvironment.Context.SubscribeToEvent("OpsCloseCheckEvent", _checkForAllowCloseCheck);
        }

        public void UnSubscribeToCloseCheckEvent()
        {
            _executionEnvironment.Context.UnSubscribeFromEvent("OpsCloseCheckEvent", _checkForAllowCloseCheck);
            _opsProcessor.OpsExecutionEnvironments.DestroyExecutionEnvironment("CheckClosingListener");
        }

        /// <summary>
        /// Returns Continue in every case, so other handlers of the event still run. The closed
        /// check is read from the processor's current check session.
        /// </summary>
        public EventProcessingInstruction HandleCheckClosed(object sender, EventMonitorArgs args)
        {
            if(args.EventID == "OpsCloseCheckEvent")
            {
                Elmetor.PosCore.DataStore.DbRecords.GuestCheck closedCheck = _opsProcessor.CheckSession.GuestChk;

                // Negative deltas lower the stored counts, e.g. a 4-cover check sends covers
                // reduced by 4 and checks reduced by 1.
                PartyMatcher.UpdateEmployeeWorkload(closedCheck.EmployeeID, 
                    -closedCheck.Covers, -1);

                OpsCommand cmd = new OpsCommand(OpsCommandType.GMSAltMaximumCoversClear);
                cmd.Text = closedCheck.DiningTableNum.ToString();
                _opsProcessor.OpsContext.ProcessCommand(cmd);
            }
            return EventProcessingInstruction.Continue;
        }
    }
}
