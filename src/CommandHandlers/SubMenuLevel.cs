/*
 * Changes the sub menu level to the level carried in the command number, which must be 1 to 8.
 * Unlike the base class, it also runs while a transaction is not idle, because its state test
 * leaves out TestTransIdle.
 */
using Elmetor.Ops.OpsText;
using StringId = Elmetor.Ops.OpsText.EErrorIds;

namespace Elmetor.Ops.CommandHandlers
{
    internal class SubMenuLevel : SubMenuLevelBase
    {
        protected override CommandResult ValidateCommandNumber()
        {
            return ValidateNumberRange(1, 8, StringId.InvalidMenuLevel);
        }

        protected override CommandResult AllowCommand()
        {
            return TestState(TestCashierActive | TestNotCreditCardPosting);
        }

        protected override CommandResult GetMenuLevel(out int level)
        {
            level = (int)InitiatingCommand.Number;
            return CommandResult.Success;
        }
    }
}
