/*
 * Lets all users work a till. It reuses the user-assignment privilege with its own authorization
 * id, and after the shared check it calls AllowAllUsers(true) on a receptacle titled
 * CMAssignUsers.
 */
using Elmetor.CashManagement;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.Hardware;

namespace Elmetor.Ops.CommandHandlers
{
    class TillAllowAllUsers : CashManagementBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get { return TransactionPrivileges.Cm_AssignUserToTill; }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get { return EAuthorizationIds.OMTillAllowAllUsers; }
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
            TillReceptacle myReceptacle = new TillReceptacle(OP, ETitlesIds.CMAssignUsers);
            myReceptacle.OpParameters.RequireWorkstationAssignment = false;
            myReceptacle.OpParameters.RequireOperatorToBeAssigned = !OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
            // Unlike the other till handlers, this one logs nothing, whether the call succeeds or
            // fails.
            return myReceptacle.AllowAllUsers(true);
        }
    }
}
