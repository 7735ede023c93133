/*
 * Opens the transfer-table pull page for a signed-in employee. A new page is built with OP, given
 * the session's role privileges, and pushed onto OP's request stack, and Success returns at once.
 */
using Elmetor.Ops.Operations.TransferTable;

namespace Elmetor.Ops.CommandHandlers
{
    class TransferTablePull : CommandHandlerBase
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
            Operations.TransferTable.TransferTablePull page = new Operations.TransferTable.TransferTablePull(OP);

            page.RolePrivilegeSet = CS.EmplSession.RolePrivileges;
            OP.PushStackableRequest(page);
            return CommandResult.Success;
        }
    }
}
