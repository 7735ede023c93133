/*
 * Removes assigned users from the till in this station's drawer. It requires a signed-in employee
 * but no open transaction. AllowCommand requires the shared check, configured drawers, a till in a
 * drawer and a station that is not an undocked tablet. RunCommand calls UnassignUsersFromTill on a
 * receptacle titled CMUnassignUsers, requiring operator assignment only for operators without
 * AllowAssignedReceptacleAccess, and logs any failure.
 */
using System.Text;
using Elmetor.Ops.Hardware;
using Elmetor.CashManagement;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;
using Elmetor.Ops.CashManagement;

namespace Elmetor.Ops.CommandHandlers
{
    internal class UnassignUsersFromTill : CashManagementBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get { return TransactionPrivileges.Cm_UnassignUserFromTill; }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get { return EAuthorizationIds.UnassignUserFromTill; }
        }

        protected override bool AllowedWithNoEmployee()
        {
            // Returning false keeps the command from running with no employee, so unlike
            // AssignTillToCashDrawer it never signs anyone in.
            return false;
        }

        protected override bool AllowedWithNoTransaction()
        {
            // Returning true lets the command run while no transaction is open.
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            CommandResult result = AllowCashManagementOperation(true);
            if (result.IsFailed)
            {
                return result;
            }

            if (OP.UwsDef.CashDrawers == 0)
            {
                return new CommandResult(EErrorIds.CashDrawersNotConfigured);
            }

            // Uses the same MissingCashDrawerAssignment error as AssignUserToTill when no till is
            // in a drawer.
            if (!CashDrawers.HasTillAssigned(OP))
            {
                return new CommandResult(EErrorIds.MissingCashDrawerAssignment);
            }

            if (OP.MStation.IsUndockedTablet)
            {
                return new CommandResult(EErrorIds.UndockedTabletActionNotAllowed);
            }

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Unassign Users From Till");
            TillReceptacle myReceptacle = new TillReceptacle(OP, ETitlesIds.CMUnassignUsers);
            // The workstation requirement is left as the receptacle sets it.
            myReceptacle.OpParameters.RequireOperatorToBeAssigned = !OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
            CommandResult result = myReceptacle.UnassignUsersFromTill();

            if (result.IsFailed)
            {
                CMLogger.LightLog(() => string.Format("Unassign Users From Till failed: {0}",
                    result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));
            }

            return result;
        }
    }
}
