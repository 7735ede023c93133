/*
 * Deposits funds from a till. AllowCommand applies only the shared check with true. RunCommand
 * builds a receptacle titled CMDepositAccept and drops its workstation requirement. It requires
 * operator assignment only for operators without AllowAssignedReceptacleAccess, then calls
 * DepositFunds and logs any failure text.
 */
using System.Text;
using Elmetor.CashManagement;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;
using Elmetor.Ops.CashManagement;

namespace Elmetor.Ops.CommandHandlers
{
    internal class DepositTillFunds : CashManagementBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get { return TransactionPrivileges.Cm_DepositTillFunds; }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get { return EAuthorizationIds.DepositTillFunds; }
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
            CMLogger.LightLog(() => "Deposit Cash Till");
            TillReceptacle myReceptacle = new TillReceptacle(OP, ETitlesIds.CMDepositAccept);
            // No drawer check is made in AllowCommand and no workstation assignment is enforced
            // here.
            myReceptacle.OpParameters.RequireWorkstationAssignment = false;
            myReceptacle.OpParameters.RequireOperatorToBeAssigned = !OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
            CommandResult result = myReceptacle.DepositFunds();

            if (result.IsFailed)
            {
                CMLogger.LightLog(() => string.Format("Deposit Cash Till failed: {0}",
                    result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));
            }

            return result;
        }
    }
}
