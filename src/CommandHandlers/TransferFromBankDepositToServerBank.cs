/*
 * Moves funds from a bank deposit into a server bank. It calls Transfer on a bank deposit
 * receptacle with a server bank receptacle as the destination and the banker transfer-out stage
 * action. Permission comes from the base handlers, using the privilege and authorization ids set
 * here. A failed result is logged in the default language and then returned.
 */
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;

namespace Elmetor.Ops.CommandHandlers
{
    class TransferFromBankDepositToServerBank : BankDepositBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        { get { return TransactionPrivileges.CashManagement_TransferFromBankDepositToSafe; } }
        protected override EAuthorizationIds AuthorizationId
        { get { return EAuthorizationIds.CM_TransferFromBankDepToSafe; } }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Transfer from Bank Deposit to Server Bank");

            BankDepositReceptacle bankDeposit =  new BankDepositReceptacle(OP, ETitlesIds.TrfBnkDpstSafe);
            CommandResult result = bankDeposit.Transfer(new ServerBankReceptacle(OP, ETitlesIds.TrfBnkDpstSafe),
                                                        EActionIds.CMStageBankerTrfrOut);
            if (result.IsFailed)
            {
                CMLogger.LightLog(() => string.Format("Transfer from Bank Deposit to Server Bank failed: {0}",
                                                       result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));
            }

            return result;
        }
    }
}
