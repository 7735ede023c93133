/*
 * Moves funds from a bank deposit into a till. It calls Transfer on a bank deposit receptacle with
 * a till receptacle as the destination and the banker transfer-out stage action. Permission comes
 * from the base handlers, using this class's till privilege and authorization ids. A failed result
 * is logged in the default language and then returned.
 */
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;

namespace Elmetor.Ops.CommandHandlers
{
    class TransferFromBankDepositToTill : BankDepositBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        { get { return TransactionPrivileges.CashManagement_TransferFromBankDepositToTill; } }
        protected override EAuthorizationIds AuthorizationId
        { get { return EAuthorizationIds.CM_TransferFromBankDepToTill; } }
        
        /// <summary>
        /// Adds no checks of its own. A failed base result is returned as is, and any other base
        /// result becomes plain Success.
        /// </summary>
        protected override CommandResult AllowCommand()
        {           
            CommandResult result = base.AllowCommand();
            if (result.IsFailed) return result;  

            return CommandResult.Success;  // time to go
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Transfer from Bank Deposit to Till");

            BankDepositReceptacle bankDeposit
                = new BankDepositReceptacle(OP, ETitlesIds.TrfBnkDpstSafe);
            CommandResult result = bankDeposit.Transfer(new TillReceptacle(OP, ETitlesIds.TrfBnkDpstSafe),
                                                        EActionIds.CMStageBankerTrfrOut);

            if (result.IsFailed)
            {
                CMLogger.LightLog(() => string.Format("Transfer from Bank Deposit to Till failed: {0}",
                                                       result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));
            }

            return result;
        }
    }
}
