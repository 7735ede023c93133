/*
 * Toggles bulk combo ordering. The command needs an employee and is allowed only while the
 * transaction is idle, but it works with no transaction open. Each run flips AllowBulkOrder and
 * shows a start or end action message; Combo turns the mode off when the combo key is pressed.
 */
namespace Elmetor.Ops.CommandHandlers
{
    using Elmetor.Ops.OpsText;
    using Elmetor.Ops.State;

    class ComboBulkOrder : CommandHandlerBase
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
            CommandResult result = TestState(TestTransIdle);
            if (result.IsFailed)
            {
                return result;
            }
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            CS.ComboMeal.State.AllowBulkOrder = !CS.ComboMeal.State.AllowBulkOrder;
            // The message follows the new value, so turning the mode on shows the start action.
            EActionIds actionId = CS.ComboMeal.State.AllowBulkOrder ? EActionIds.COMBO_BULK_ORDER_START : EActionIds.COMBO_BULK_ORDER_END;
            OP.LastAction = new Action(OP.Text, actionId);
            return CommandResult.Success;
        }
    }
}
