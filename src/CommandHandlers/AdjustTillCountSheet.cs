/*
 * Runs the revised count sheet for a till. AllowCommand applies only the shared cash-management
 * check. RunCommand builds a till receptacle titled RevisedCountSheet, drops its workstation
 * requirement and makes operator assignment depend on the signed-in operator's access flag. It
 * then calls AdjustCountSheet and returns that result, logging it first if it failed.
 */
using System.Text;
using Elmetor.CashManagement;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;
using Elmetor.Ops.CashManagement;

namespace Elmetor.Ops.CommandHandlers
{
    internal class AdjustTillCountSheet : CashManagementBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get { return TransactionPrivileges.Cm_AdjustTillCount; }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get { return EAuthorizationIds.AdjustCheckout; }
        }

        protected override CommandResult AllowCommand()
        {
            // Passes false to the shared check, where handlers such as CloseTill pass true.
            CommandResult result = AllowCashManagementOperation(false);
            if (result.IsFailed)
            {
                return result;
            }

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Adjust Count Sheet Till");
            TillReceptacle myReceptacle = new TillReceptacle(OP, ETitlesIds.RevisedCountSheet);
            // This receptacle does not enforce a workstation assignment for the adjustment.
            myReceptacle.OpParameters.RequireWorkstationAssignment = false;
            myReceptacle.OpParameters.RequireOperatorToBeAssigned = !OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
            CommandResult result = myReceptacle.AdjustCountSheet();

            if (result.IsFailed)
            {
                // The failure text is rendered in the transaction's default language for the log.
                CMLogger.LightLog(() => string.Format("Adjust Count Sheet Till failed: {0}",
                    result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));
            }

            return result;
        }
    }
}
