using System;
using System.Threading;

namespace Elmetor.Ops.SIM.Input
{
    /// <summary>
    /// Dialog request that polls through CheckPollStatus on each timer command and closes itself
    /// once polling stops or five minutes pass.
    /// </summary>
    public class OpsSimSystemRequest : OpsEntryRequest, ICommandProcessor
    {
        #region MWC
        public CheckPollStatus CheckPollStatus;
        #endregion

        #region Variables
        /// <summary>
        /// Delay in milliseconds after each poll: 1 s for the early polls, then 2 s, then 5 s from
        /// the eleventh poll onward.
        /// </summary>
        private int[] waitTable = { 1000, 1000, 1000, 1000, 1000, 2000, 2000, 2000, 2000, 2000, 5000 };

        public DateTime startTime;
        private int count;
        private DateTime nextPollTime;
        #endregion

        #region Initialization
        public OpsSimSystemRequest()
        {
            ResourceName = "SimSystemDialog";
            TemplateName = "Request.SimSystem";
            RequestType = OpsRequestType.SimSytem;

            count = 0;
            startTime = DateTime.Now;
        }
        #endregion

        #region ICommandProcessor members
        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            //Make sure that we only check the time when it actually is running.  Otherwise we don't care.
            int secondsLimit = 5 * 60;
            if (command.Command == OpsCommandType.Timer && CheckPollStatus != null)
            {
                if (DateTime.Now < nextPollTime)
                    return CommandResult.Success;

                if (CheckPollStatus())
                {
                    // The request is closed after the time limit, but the next poll time is still
                    // set for this tick.
                    if ((DateTime.Now - startTime).TotalSeconds >= secondsLimit)
                        OpsContext.CloseCurrentRequest();
                    
                    count += 1;
                    // Uses the last entry, 5000 ms, once count passes the end of the table.
                    int waitTime = waitTable[waitTable.Length - 1];
                    if (count < waitTable.Length)
                        waitTime = waitTable[count];

                    // Timer commands before this time are skipped without polling.
                    nextPollTime = DateTime.Now.AddMilliseconds(waitTime);
                }
                else
                {
                    OpsContext.CloseCurrentRequest();
                    return CommandResult.Success;
                }
            }

            return CommandResult.Success;
        }
        #endregion
    }
}
