/*
 * Shows the status of cash-management receptacles on a dashboard, and needs no accounting method
 * to be set. AllowCommand refuses stations where ReceptacleHelper reports cash-management
 * operations unsupported and otherwise defers to the shared check with false. RunCommand returns
 * the result of DashBoard.ShowStatus.
 */
using Elmetor.Ops.CashManagement;
using Elmetor.CashManagement;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.OpsText;

namespace Elmetor.Ops.CommandHandlers
{
    internal class ViewReceptacleStatus : CashManagementBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get { return TransactionPrivileges.Cm_ViewReceptacleStatus; }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get { return EAuthorizationIds.CMViewReceptacle; }
        }

        protected override bool AccountingMethodRequired
        {
            // Returning false means this view runs even when no accounting method is configured.
            get { return false; }
        }

        protected override CommandResult AllowCommand()
        {
            // This support check comes before the shared check, and a refusal is reported as
            // ActionNotAllowed_CO2.
            if (ReceptacleHelper.CashManagementOperationsNotSupported(OP))
            {
                return new CommandResult(EErrorIds.ActionNotAllowed_CO2);
            }
            else
            {
                return AllowCashManagementOperation(false);
            }
        }

        protected override CommandResult RunCommand()
        {
            DashBoard myDashboard = new DashBoard();
            return myDashboard.ShowStatus(OP);
        }
    }
}
