/*
 * Reopens a till session. AllowCommand applies only the shared check, passing false as
 * AdjustTillCountSheet and the transfer handlers do. RunCommand builds a receptacle titled
 * CMReopenDeactivated, drops its workstation requirement and makes operator assignment depend on
 * the operator's access flag. It then calls ReopenSession and logs any failure.
 */
using System.Text;
using Elmetor.CashManagement;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;
using Elmetor.Ops.CashManagement;

namespace Elmetor.Ops.CommandHandlers
{
    internal class ReopenTillSession : CashManagementBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get { return TransactionPrivileges.Cm_ReopenTill; }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get { return EAuthorizationIds.ReopenTill; }
        }

        protected override CommandResult AllowCommand()
        {
            CommandResult result = AllowCashManagementOperation(false);
            if (result.IsFailed)
            {
                return result;
            }

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Reopen Till");
            TillReceptacle myReceptacle = new TillReceptacle(OP, ETitlesIds.CMReopenDeactivated);
            // No workstation assignment is enforced, so this station need not hold the till being
            // reopened.
            myReceptacle.OpParameters.RequireWorkstationAssignment = false;
            myReceptacle.OpParameters.RequireOperatorToBeAssigned = !OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
            CommandResult result = myReceptacle.ReopenSession();

            if (result.IsFailed)
            {
                CMLogger.LightLog(() => string.Format("Reopen Till failed: {0}",
                    result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));
            }

            return result;
        }
    }
}
