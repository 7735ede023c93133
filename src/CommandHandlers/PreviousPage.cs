/*
 * Returns to the previous page in any employee, transaction or void-mode state. The state becomes
 * AssembleLine before OP.GoToPreviousPage, whose result is the command result.
 */
namespace Elmetor.Ops.CommandHandlers
{
    class PreviousPage : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override bool AllowedInVoidMode()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {   
            TransState = ETransState.AssembleLine;   
            return OP.GoToPreviousPage();
        }
    }

}
