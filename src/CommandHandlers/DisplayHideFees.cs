using Elmetor.Ops.CommandHandlers;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Toggles Display/Hide Fees
    /// </summary>
    internal class DisplayHideFees : CommandHandlerBase
    {
        /// <summary>
        /// An employee is required to run this command
        /// </summary>
        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        /// <summary>
        /// A transaction is required to run this command
        /// </summary>
        protected override bool AllowedWithNoTransaction()
        {
            return false;
        }

        /// <summary>
        /// Allows command if the Transaction is fully started and idle and item is not weighted by scale
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            // Same guard as consolidation: a fully started, idle transaction with no item on the
            // scale.
            return TestState(TestTransFullyStartedAndIdle | TestNotItemWeighed);
        }

        /// <summary>
        /// Toggle the display of fees
        /// </summary>
        protected override CommandResult RunCommand()
        {
            // Each run flips fee display; the sort flag below must follow so fee lines appear or
            // disappear in order.
            CS.ToggleDisplayFees();

            // Have the check list re-sort to account for showing or hiding fees
            CS.DoSortCheckDetail = true;

            return CommandResult.Success;
        }
    }
}
