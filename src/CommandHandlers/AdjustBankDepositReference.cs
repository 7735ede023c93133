/*
 * Handles the command that adjusts a bank deposit's reference. The cash management base handlers
 * decide whether the command may run. RunCommand then has a bank deposit receptacle titled for
 * this operation do the adjustment, and logs any failure in the default language before returning
 * the result.
 */
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;

namespace Elmetor.Ops.CommandHandlers
{
    class AdjustBankDepositReference : BankDepositBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        { get { return TransactionPrivileges.CashManagement_AdjustBankDepositReference; } }
        protected override EAuthorizationIds AuthorizationId { get { return EAuthorizationIds.CM_AdjustBankDepReference; } }

        /// <summary>
        /// Adds no checks of its own. A failed base result is returned as is, and any other base
        /// result is replaced by plain Success.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            CommandResult result = base.AllowCommand();
            if (result.IsFailed) return result;

            return CommandResult.Success;  // time to go
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Adjust Bank Deposit Reference");

            BankDepositReceptacle bankDeposit
                = new BankDepositReceptacle(OP, ETitlesIds.AdjBankDepRef);

            // The receptacle produces the outcome; this handler only logs it and passes it on.
            CommandResult result = bankDeposit.AdjustReference();

            if (result.IsFailed)
            {
                // The message is formatted inside a lambda, so the formatting is left to the
                // logger rather than done up front.
                CMLogger.LightLog(() => string.Format("Adjust Bank Deposit Reference failed: {0}",
                                                      result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));
            }

            return result;
        }
    }
}
