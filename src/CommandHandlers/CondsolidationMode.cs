using Elmetor.Ops.CommandHandlers;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Toggles Menu Item Consolidation Mode
    /// </summary>
    internal class CondsolidationMode : CommandHandlerBase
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
        /// Allows command if Transaction is Fully Started and Idle and Item not weighed by scale
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            // Blocked while an item is weighed by a scale or the transaction is busy, so the list
            // is not reordered in the middle of an entry.
            return TestState(TestTransFullyStartedAndIdle | TestNotItemWeighed);
        }

        /// <summary>
        /// Toggle the Consolidation Mode
        /// </summary>
        protected override CommandResult RunCommand()
        {
            // Each run flips the mode; running it twice restores the previous view.
            CS.ToggleConsolidation();

            // Have the check list re-sort to account for removing or adding consolidated items
            CS.DoSortCheckDetail = true;

            return CommandResult.Success;
        }
    }
}
