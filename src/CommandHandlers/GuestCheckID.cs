/*
 * Attaches an alternate ID to the current guest check. The employee must be authorized, and the ID
 * is taken from GuestCheckIDData command data or asked for at a prompt. It is stored on the check
 * and then sent to the gateway as a CGwAddIdToCheckReq with the check's GUID and revenue center. A
 * failure to send and a non-success gateway return code are each turned into a failed command
 * result.
 */
using Elmetor.Ops.Communications;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.Common;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.CommandHandlers
{
    internal class GuestCheckID : CommandHandlerBase
    {
        protected override CommandResult AllowCommand()
        {
            return TestState(TestTransBegun | TestCashierActive | TestNotItemWeighed | TestNotCreditCardPosting | TestCondimentRequired);
        }

        protected override CommandResult RunCommand()
        {
            CLogger cLogger = new CLogger("Guest Check ID");
            CommandResult result = GetCheckByName();
            cLogger.End(result);
            return result;
        }

        protected CommandResult GetCheckByName()
        {
            // The offline nag message is shown before the authorization check, so it appears even
            // when authorization is then refused.
            OP.OfflineState.DoNagMessage(this);
            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.AddIdToCheck, OpsText.EAuthorizationIds.CHECK_ID_AUTH))
            {
                return CommandResult.Cancelled;
            }
            string checkId;
            // Data of type GuestCheckIDData supplies the ID without a prompt. Otherwise,
            // cancelling the prompt cancels the command before anything changes.
            if (InitiatingCommand.Data is GuestCheckIDData)
            {
                checkId = (InitiatingCommand.Data as GuestCheckIDData).CheckID;
            }
            else if (!GetCheckName(OpsText.ETitlesIds.CHECK_ALTERNATE_ID, out checkId))
            {
                return CommandResult.Cancelled;
            }
            // The ID is stored on the local check before sending, so it stays set even when the
            // send or the gateway fails.
            CS.GuestCheck.AlternateId = checkId;

            CGwAddIdToCheckReq cgwAddIdToCheckReq = new CGwAddIdToCheckReq();
            cgwAddIdToCheckReq.AlternateID = CS.GuestCheck.AlternateId;
            cgwAddIdToCheckReq.Guid = EGatewayHandlerCommon.ConvertUtils.StringToCGwDruid(CS.GuestCheck.Guid);
            cgwAddIdToCheckReq.RvcDbId = (int)CS.GuestCheck.RevenueCenterID;

            AppOfflineInfo appInfo = new AppOfflineInfo(OpsProcessor);
            CGwRsp cgwAddIdToCheckRsp = new CGwRsp();
            LES.EGateway.EMsgTypes msgType = LES.EGateway.EMsgTypes.CGwAddIdToCheckReq;

            bool offline;
            // The out flag offline is not examined here; only the returned result and the response
            // code decide the outcome.
            var result = OpsProcessor.TransactionState.PostingInterface.SendMessage(msgType, cgwAddIdToCheckReq, cgwAddIdToCheckRsp, appInfo, out offline);
            
            // A failure to send is wrapped as is. The gateway's own return code is checked only
            // after a successful send.
            if (!result.IsSuccess)
            {
                return new CommandResult(result);
            }

            if (cgwAddIdToCheckRsp.mReturnCode != EGatewayDefs.EReturnCodes.RETURN_SUCCESS)
            {
                return new CommandResult(Elmetor.PosCore.Common.PosCoreResult.GwErrorToResult(cgwAddIdToCheckRsp.mReturnCode));
            }
            return CommandResult.Success;
        }
    }
}
