/*
 * Performs a cash pull from the till in this station's drawer. AllowCommand requires the shared
 * check, a till in a drawer and a station that is not an undocked tablet. RunCommand calls
 * CashPull on a receptacle titled CMCashPull and returns its result, logging a failure in the
 * default language.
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
    class CashPull : CashManagementBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get { return TransactionPrivileges.Cm_CashPullTill; }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get { return EAuthorizationIds.CashPullTill; }
        }

        protected override CommandResult AllowCommand()
        {
            CommandResult result = AllowCashManagementOperation(true);
            if (result.IsFailed)
            {
                return result;
            }

            // With no till in a drawer the error is UnitTillNotSelected, where AssignUserToTill
            // reports MissingCashDrawerAssignment.
            if (!CashDrawers.HasTillAssigned(OP))
            {
                return new CommandResult(EErrorIds.UnitTillNotSelected);
            }

            if (OP.MStation.IsUndockedTablet)
            {
                return new CommandResult(EErrorIds.UndockedTabletActionNotAllowed);
            }

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Cash Pull Till");
        	TillReceptacle myReceptacle = new TillReceptacle(OP, ETitlesIds.CMCashPull);
        	// Operator assignment is required unless the operator has
        	// AllowAssignedReceptacleAccess; the workstation requirement is left as the receptacle
        	// sets it.
        	myReceptacle.OpParameters.RequireOperatorToBeAssigned = !OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
            CommandResult result = myReceptacle.CashPull();

            if (result.IsFailed)
            {
                CMLogger.LightLog(() => string.Format("Cash Pull Till failed: {0}",
                    result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));
            }

            return result;
        }
    }
}
