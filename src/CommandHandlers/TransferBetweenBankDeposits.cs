/*
 * Moves funds between bank deposits. It builds a source bank deposit receptacle and a second bank
 * deposit receptacle as the destination, both under the same title. Both are passed to Transfer
 * with the banker transfer-out stage action, and failures are logged in the default language.
 */
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;

namespace Elmetor.Ops.CommandHandlers
{
    class TransferBetweenBankDeposits : BankDepositBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        { get { return TransactionPrivileges.CashManagement_TransferFromBankDepositToSafe; } }
        protected override EAuthorizationIds AuthorizationId
        { get { return EAuthorizationIds.CM_TransferFromBankDepToSafe; } }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Transfer between Bank Deposits");

            BankDepositReceptacle bankDeposit
                = new BankDepositReceptacle(OP, ETitlesIds.TrfBnkDpstSafe);
            // Source and destination are separate receptacle instances, so Transfer works between
            // two objects even though both are bank deposits.
            CommandResult result = bankDeposit.Transfer(new BankDepositReceptacle(OP, ETitlesIds.TrfBnkDpstSafe),
                                                        EActionIds.CMStageBankerTrfrOut);
            if (result.IsFailed)
            {
                CMLogger.LightLog(() => string.Format("Transfer between Bank Deposits failed: {0}",
                                                       result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));
            }

            return result;
        }
    }
}
