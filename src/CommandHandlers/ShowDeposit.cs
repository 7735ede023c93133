/*
 * Opens deposit selection. The command requires an idle, fully started transaction when one is
 * active, or a signed-in employee otherwise, plus a complete parent detail. RunCommand pushes a
 * SelectDeposit request only when it asks for a search dialog.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.Operations;

namespace Elmetor.Ops.CommandHandlers
{
    class ShowDeposit : CommandHandlerBase
    {
        protected override bool AllowedWithNoTransaction() { return true; }

        protected override CommandResult AllowCommand()
        {
            // Which test runs depends on OP.CheckTransactionIsActive: an active transaction must
            // be fully started and idle, otherwise only a signed-in employee is needed.
            ulong tests = OP.CheckTransactionIsActive ? TestTransFullyStartedAndIdle : TestEmployeeSignedIn;
            CommandResult result = TestState(tests);
            if (result.IsFailed)
            {
                return result;
            }
            result = ParentDetailIsComplete();

            return result;
        }

        protected override CommandResult RunCommand()
        {
            SelectDeposit request = new SelectDeposit(OP, InitiatingCommand.Text);
            // When no search dialog is wanted, nothing is pushed, yet Success is still returned.
            if (request.ShowSearchDialog)
            {
                request.RolePrivilegeSet = CS.EmplSession.RolePrivileges;
                OP.PushStackableRequest(request);
            }
            return CommandResult.Success;
        }
    }
}
