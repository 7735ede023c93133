/*
 * Reconciles a bank deposit by deactivating its receptacle with the bank deposit close stage
 * action. Permission checks come from the base handlers. A failed result is logged in the default
 * language before it is returned.
 */
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;

namespace Elmetor.Ops.CommandHandlers
{
    class ReconcileBankDeposit : BankDepositBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        { get { return TransactionPrivileges.CashManagement_ReconcileBankDeposit; } }
        protected override EAuthorizationIds AuthorizationId { get { return EAuthorizationIds.CM_ReconcileBankDeposit; } }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Reconcile Bank Deposit");

            BankDepositReceptacle bankDeposit
                = new BankDepositReceptacle(OP, ETitlesIds.RecBankDep);

            // The stage action id is chosen here and is the only argument Deactivate receives.
            CommandResult result = bankDeposit.Deactivate(EActionIds.CMStageBankDepClose);

            if (result.IsFailed)
            {
                CMLogger.LightLog(() => string.Format("Reconcile Bank Deposit failed: {0}",
                                                       result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));
            }

            return result;
        }
    }
}
