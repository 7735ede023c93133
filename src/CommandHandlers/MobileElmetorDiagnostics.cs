/*
 * Shows system information when no transaction has begun, with no signed-in employee needed.
 * RunCommand returns Success without checking anything about the display call.
 */
namespace Elmetor.Ops.CommandHandlers
{
    class MobileElmetorDiagnostics : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            return TestState(TestTransNotBegun);
        }

        protected override CommandResult RunCommand()
        {           
            OP.ShowSystemInformation();
            return CommandResult.Success;
        }

    }
}
