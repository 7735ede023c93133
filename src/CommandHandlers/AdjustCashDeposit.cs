/*
 * Adjusts a cash deposit by handing the work to a bank deposit receptacle. Permission checks come
 * from the inherited base handlers, and unlike its sibling handlers it writes no log lines.
 */
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;

namespace Elmetor.Ops.CommandHandlers
{
    class AdjustCashDeposit : BankDepositBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        { get { return TransactionPrivileges.CashManagement_AdjustCashDeposit; } }
        protected override EAuthorizationIds AuthorizationId { get { return EAuthorizationIds.CM_AdjustCashDeposit; } }

        protected override CommandResult RunCommand()
        {
            BankDepositReceptacle bankDeposit
                = new BankDepositReceptacle(OP, ETitlesIds.AdjBnkDpst);

            return bankDeposit.AdjustCashDeposit();
        }
    }
}
