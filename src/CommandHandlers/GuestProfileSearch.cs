/*
 * Starts a guest profile search as a stackable request; an employee is required, but an open
 * transaction is not. The search is refused on an active DTO check that is already confirmed.
 * Otherwise the employee's role privileges are read, and if they lack the search right,
 * authorization for the override privilege is requested before the search operation is pushed.
 */
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.Text;
using Elmetor.Ops;
using Elmetor.Ops.State;
using Elmetor.Ops.Operations;

namespace Elmetor.Ops.CommandHandlers
{
    internal class GuestProfileSearch : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        protected override bool AllowedWithNoTransaction() 
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            if (OP.OpsContext.CheckActive && CS.GuestCheck.IsDTOCheck && CS.GuestCheck.IsConfirmed)
            {
                return new CommandResult(OpsText.EErrorIds.ACTIONNOTALLOWEDFORDTOCHECK);
            }

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            var rolePrivilegeSet = OP.DataStore.ReadRolePrivilegesByEmployee(OP.EmplSession.Employee.EmployeeID);
            const Elmetor.PosCore.DataStore.TransactionPrivileges RequiredPrivilegeToSearch = TransactionPrivileges.SEARCH_FOR_GUESTPROFILE_OVERRIDE;
            // Prompt for authorization if the employee access right doesn't permit the search
            if (!rolePrivilegeSet.AllowSearchForGuestProfile && !OP.CheckEmployeeTransAuth(RequiredPrivilegeToSearch, OpsText.EAuthorizationIds.GUESTPROFILESERACHPROMPT))
            {
                return CommandResult.Cancelled;
            }
            
            GuestProfileSearchOperation GuestProfileSearchOp = new GuestProfileSearchOperation(OP);

            OP.PushStackableRequest(GuestProfileSearchOp);

            return CommandResult.Success;
        }
    }
}
