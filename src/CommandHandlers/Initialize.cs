
/*
 * Accepts an initialize command in any employee or transaction state and does no work:
 * AllowCommand and RunCommand both return Success unconditionally.
 */
namespace Elmetor.Ops.CommandHandlers
{
    class Initialize : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true; // escape, refresh, control, logon, etc
        }

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            return CommandResult.Success;
        }

    }
}
