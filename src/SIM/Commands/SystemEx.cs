/*
 * Sends the rest of the script line as a system command to the SIM file access service and polls
 * for completion while a wait dialog is shown. Execute first sets SystemStatus to -1 and sends the
 * request. Only if both the send and the service status succeed does it keep the returned command
 * ID, wait one second and run a request whose poll callback is WaitSystemCmdResponse. Each poll
 * sends that ID, copies the service's result into SystemStatus and returns true once the status
 * reports completion.
 */
using System.Threading;
using Elmetor.PosCore;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.PosCore.Printing;
using Elmetor.PosCore.Text;

using Elmetor.LES.EGateway;
using Elmetor.Ops.SIM.Input;

namespace Elmetor.Ops.SIM.Commands
{
    class SystemEx : OpsSimCommand
    {
        private const int InvalidSystemStatus = -1;
        private const int MsgSimFileRequestSysCmd = 15001;
        private const int MsgSimFilePollSysCmd = 15012;
        private const int StatusSuccess = 0;
        private const int ResultCmdCompleted = 8035;

        /// <summary>
        /// Command ID from the first response, shared between Execute and every later poll.
        /// </summary>
        private uint uiCommandID;

        public override void Execute()
        {
            string command = EC.format_line(1000, '\0', false, false);
            // Stays -1 when the send fails, so scripts see -1 for a command that was never
            // accepted.
            Global.SystemStatus = InvalidSystemStatus;

            CSimSysCmdReq sysCmdReq = new CSimSysCmdReq();
            CSimSysCmdRsp sysCmdRsp = new CSimSysCmdRsp();

            sysCmdReq.mCommand = command;

            PosCoreResult result = null;
            bool communicationDown;
            OP.PostingInterface.SendEGatewayRequestToService(OpsSimGlobal.SimFileAccessServiceURL,
                MsgSimFileRequestSysCmd, sysCmdReq, sysCmdRsp, out result, out communicationDown);

            //Only wait if the SendEGatewayRequestToService call is successful
            if(result != null && result.IsSuccess && sysCmdRsp.mCommonRsp != null && (sysCmdRsp.mCommonRsp.mStatus == StatusSuccess))
            {
                OpsSimSystemRequest request = new OpsSimSystemRequest();
                request.TranslatableTitle = new FixedString(OpsSimGlobal.WindowTitle);
                request.TranslatablePrompt = new FixedString("Wait for system cmd response");

                // The first response's result field carries the command ID that each poll sends
                // back.
                uiCommandID = sysCmdRsp.mCommonRsp.mResult;

                request.CheckPollStatus+=new CheckPollStatus(WaitSystemCmdResponse);

                //Wait to let SimFileAccessService(SFA) finish processing the cmd and send the response
                Thread.Sleep(1000);

                OP.RunRequest(request);
            }
        }

        /// <summary>
        /// Polling for systemEx cmd response
        /// </summary>
        /// <returns></returns>
        internal bool WaitSystemCmdResponse()
        {
            CSimSysCmdPollReq poll = new CSimSysCmdPollReq();
            CSimSysCmdPollRsp rsp = new CSimSysCmdPollRsp();

            poll.mCommandID = uiCommandID;
            bool communicationDown;
            PosCoreResult result = null;

            OP.PostingInterface.SendEGatewayRequestToService(OpsSimGlobal.SimFileAccessServiceURL,
                MsgSimFilePollSysCmd, poll, rsp, out result, out communicationDown);

            // A failed poll sets status back to -1 and returns false, which keeps polling going.
            if (result == null || (result != null && result.IsFailed))
            {
                Global.SystemStatus = InvalidSystemStatus;
                return false;
            }

            // With no common response, polling ends and SystemStatus keeps its previous value.
            if (rsp.mCommonRsp != null)
            {
                // Stored on every poll, including polls before the command has completed.
                Global.SystemStatus = (int)rsp.mCommonRsp.mResult;  

                if (rsp.mCommonRsp.mStatus != ResultCmdCompleted)
                {
                    return false;   //not done yet
                }
            }

            return true;    //Request Complete, stop polling
        }
    }//End
}//End namespace
