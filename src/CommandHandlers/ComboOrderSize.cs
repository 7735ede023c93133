/*
 * Records a combo meal size, given as command number 1 to 4, as the size for the next meal, and
 * stores the number in the last action. The handler needs an employee but not an open transaction,
 * runs only when TestComboMealInactive passes, and changes no item already on the check.
 */
using Elmetor.Ops.ComboMeal;
using Elmetor.Ops.State;
using Elmetor.PosCore.Common;
using Elmetor.Ops.OpsText;

namespace Elmetor.Ops.CommandHandlers
{
    internal class ComboOrderSize : CommandHandlerBase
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
            return TestState(TestComboMealInactive);
        }

        protected override CommandResult ValidateCommandNumber()
        {
            return ValidateNumberRange(1, 4, EErrorIds.INVALID_COMBO_SIZE);
        }

        protected override CommandResult RunCommand()
        {
            // NotSized is kept only for a number outside the 1 to 4 range that
            // ValidateCommandNumber accepts.
            COMBO_MEAL_SIZE size = COMBO_MEAL_SIZE.NotSized;

            switch (InitiatingCommand.Number)
            {
                case 1:
                    size = COMBO_MEAL_SIZE.Size1;
                    break;

                case 2:
                    size = COMBO_MEAL_SIZE.Size2;
                    break;

                case 3:
                    size = COMBO_MEAL_SIZE.Size3;
                    break;

                case 4:
                    size = COMBO_MEAL_SIZE.Size4;
                    break;
            }

            CS.ComboMeal.State.NewMealSize = size;

            // The action carries the raw command number, not the mapped enum value.
            OP.LastAction = new Action(OP.Text, EActionIds.COMBO_MEAL_SIZE, (int)InitiatingCommand.Number);  

            return CommandResult.Success;
        }
    }
}
