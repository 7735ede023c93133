/*
 * Moves funds from a bank deposit into the safe. It calls Transfer on a bank deposit receptacle
 * with a safe receptacle as the destination and the banker transfer-out stage action. Permission
 * comes from the base handlers, using this class's privilege and authorization ids. A failed
 * result is logged in the default language and then returned unchanged.
 */
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;

namespace Elmetor.Ops.CommandHandlers
{
    class TransferFromBankDepositToSafe : BankDepositBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        { get { return TransactionPrivileges.CashManagement_TransferFromBankDepositToSafe; } }
        protected override EAuthorizationIds AuthorizationId
        { get { return EAuthorizationIds.CM_TransferFromBankDepToSafe; } }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Transfer from Bank Deposit to Safe");

            BankDepositReceptacle bankDeposit
                = new BankDepositReceptacle(OP, ETitlesIds.TrfBnkDpstSafe);
            CommandResult result = bankDeposit.Transfer(new SafeReceptacle(OP, ETitlesIds.TrfBnkDpstSafe),
                                                        EActionIds.CMStageBankerTrfrOut);
            if (result.IsFailed)
            {
                CMLogger.LightLog(() => string.Format("Transfer from Bank Deposit to Safe failed: {0}",
                                                       result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));
            }

            return result;
        }
    }
}
