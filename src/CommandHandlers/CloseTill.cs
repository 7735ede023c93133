/*
 * Closes a till. AllowCommand applies only the shared check, with true and no drawer or tablet
 * checks. RunCommand builds a receptacle titled CMReceptacleSummary, drops its workstation
 * requirement and makes operator assignment depend on the operator's access flag. It then
 * deactivates the till with the CMCloseTill action and logs any failure.
 */
using System.Text;
using Elmetor.CashManagement;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;
using Elmetor.Ops.CashManagement;

namespace Elmetor.Ops.CommandHandlers
{
    internal class CloseTill : CashManagementBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get { return TransactionPrivileges.Cm_CloseTill; }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get { return EAuthorizationIds.CloseTill; }
        }

        protected override CommandResult AllowCommand()
        {
            CommandResult result = AllowCashManagementOperation(true);
            if (result.IsFailed)
            {
                return result;
            }

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Close Till");
            TillReceptacle myReceptacle = new TillReceptacle(OP, ETitlesIds.CMReceptacleSummary);
            // No workstation assignment is enforced, so the close does not depend on this station
            // holding the till.
            myReceptacle.OpParameters.RequireWorkstationAssignment = false;
            myReceptacle.OpParameters.RequireOperatorToBeAssigned = !OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
            // Deactivate is given the CMCloseTill action id for this close.
            CommandResult result = myReceptacle.Deactivate(EActionIds.CMCloseTill);

            if (result.IsFailed)
            {
                CMLogger.LightLog(() => string.Format("Close Till failed: {0}",
                    result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));
            }

            return result;
        }
    }
}
