/*
 * Activates a bank deposit. AllowCommand calls AllowCashManagementOperation with true instead of
 * the base AllowCommand. RunCommand activates a bank deposit receptacle and passes it the RvcParm
 * cash management setting that says whether a deposit reference is required. Failures are logged
 * in the default language, and the result is returned unchanged.
 */
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;

namespace Elmetor.Ops.CommandHandlers
{
    class OpenBankDeposit : BankDepositBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        { get { return TransactionPrivileges.CashManagement_OpenBankDeposit; } }
        protected override EAuthorizationIds AuthorizationId
        { get { return EAuthorizationIds.CM_OpenBankDeposit; } }

        protected override CommandResult AllowCommand()
        {
            CommandResult result = AllowCashManagementOperation(true);
            if (result.IsFailed) return result;


            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Activate Bank Deposit");

            BankDepositReceptacle bankDeposit
                = new BankDepositReceptacle(OP, ETitlesIds.ActBankDep);

            // Whether a reference must be entered comes from configuration at run time, not from
            // this handler.
            CommandResult result = bankDeposit.Activate(OP.TransactionState.RvcParm.CmParameter.RequireDepositReference);

            if (result.IsFailed)
            {
                CMLogger.LightLog(() => string.Format("Activate Bank Deposit failed: {0}",
                                                      result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));
            }

            return result;
        }
    }
}
