/*
 * Handles the adjust-bank-deposit-amount command. It reads the receptacle the operator selected
 * and passes it to a BankDepositReceptacle built with the adjust-bank-deposit title, and that
 * receptacle performs the adjustment and supplies the command's result. The privilege and
 * authorization overrides both name the same adjust-bank-deposit right.
 */
using Elmetor.CashManagement;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.CashManagement.Properties.Resources;

namespace Elmetor.Ops.CommandHandlers
{
    class AdjustBankDepositAmount : BankDepositBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get { return TransactionPrivileges.CASH_MANAGEMENT_ADJUST_BANK_DEPOSIT_AMOUNT; }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get { return EAuthorizationIds.CASH_MANAGEMENT_ADJUST_BANK_DEPOSIT_AMOUNT; }
        }

        protected override CommandResult RunCommand()
        {
            // Get the selected receptacle to adjust
            CGwReceptacleDetail cgwReceptacle = GetSelectedReceptacle();
		
            Elmetor.Ops.CashManagement.BankDepositReceptacle bankDepositReceptacle = new Elmetor.Ops.CashManagement.BankDepositReceptacle(OP, ETitlesIds.ADJUST_BANK_DEPOSIT);
            return bankDepositReceptacle.AdjustBankDepositAmount(cgwReceptacle);                    
        }
    }
}
