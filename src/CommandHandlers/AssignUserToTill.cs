/*
 * Assigns users to the till held in this station's cash drawer. AllowCommand requires the shared
 * check, at least one configured drawer, a till already in a drawer and a station that is not an
 * undocked tablet, each failing with its own error id. RunCommand opens a receptacle titled
 * CMAssignUsers, sets its operator requirement from the signed-in operator, calls AssignUsers and
 * logs any failure.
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
    internal class AssignUserToTill : CashManagementBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get { return TransactionPrivileges.Cm_AssignUserToTill; }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get { return EAuthorizationIds.AssignUserToTill; }
        }

        protected override CommandResult AllowCommand()
        {
            CommandResult result = AllowCashManagementOperation(true);
            if (result.IsFailed)
            {
                return result;
            }

            // The drawer checks run before the tablet check, so an undocked tablet with no drawers
            // reports CashDrawersNotConfigured.
            if (OP.UwsDef.CashDrawers == 0)
            {
                return new CommandResult(EErrorIds.CashDrawersNotConfigured);
            }

            if (!CashDrawers.HasTillAssigned(OP))
            {
                return new CommandResult(EErrorIds.MissingCashDrawerAssignment);
            }

            if (OP.MStation.IsUndockedTablet)
            {
                return new CommandResult(EErrorIds.UndockedTabletActionNotAllowed);
            }

            // Returns the passing result of the shared check itself instead of
            // CommandResult.Success.
            return result;
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Assign User To Till");
            TillReceptacle myReceptacle = new TillReceptacle(OP, ETitlesIds.CMAssignUsers);
            // An operator whose AllowAssignedReceptacleAccess is true is not required to be
            // assigned; any other operator is.
            myReceptacle.OpParameters.RequireOperatorToBeAssigned = !OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
            CommandResult result = myReceptacle.AssignUsers();

            if (result.IsFailed)
            {
                CMLogger.LightLog(() => string.Format("Assign User To Till failed: {0}",
                    result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));
            }

            return result;
        }
    }
}
