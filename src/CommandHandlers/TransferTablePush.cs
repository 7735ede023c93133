/*
 * Mirrors the pull handler for the push direction. A new TransferTablePush page is built with OP,
 * handed the employee session's role privileges and pushed onto OP's request stack, and Success
 * returns right after the push.
 */
using Elmetor.Ops.OpsText;
using Elmetor.Ops.Operations.TransferTable;

namespace Elmetor.Ops.CommandHandlers
{
    class TransferTablePush : CommandHandlerBase
    {
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            return TestState(TestEmployeeSignedIn);
        }

        protected override CommandResult RunCommand()
        {
            Operations.TransferTable.TransferTablePush page = new Operations.TransferTable.TransferTablePush(OP);
            
            // The privilege set is assigned before the push, so the page has it from the moment it
            // is stacked.
            page.RolePrivilegeSet = CS.EmplSession.RolePrivileges;
            
            OP.PushStackableRequest(page);
            return CommandResult.Success;
        }
    }
}
