/*
 * Prints a gift receipt for the current check, refusing unless the transaction is fully started
 * and idle and the check has detail lines.
 */
namespace Elmetor.Ops.CommandHandlers
{
    class PrintGiftReceipt : CommandHandlerBase
    {
        protected override CommandResult AllowCommand()
        {
            CommandResult result = TestState(TestTransFullyStartedAndIdle);

            if (result.IsFailed)
            {
                return result;
            }

            // The state test runs first, so its error wins; only a started, idle but empty check
            // gets CAN_NOT_PRINT_EMPTY_GC.
            if (CS.GuestCheck.Detail.Count == 0)
            {
                return new CommandResult(OpsText.EErrorIds.CAN_NOT_PRINT_EMPTY_GC);
            }

            return CommandResult.Success;
        }
             
        protected override CommandResult RunCommand()
        {
            CS.PrintGiftReceipt(this);
            return CommandResult.Success;
        }
    }
}
