/*
 * Handles a discount command whose command number is the discount number itself. The number is
 * validated against the range 1 to 999999999, and the matching discount is then looked up through
 * the base class.
 */
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
    internal class Discount : DiscountBase
    {
        protected override CommandResult ValidateCommandNumber()
        {
            return ValidateNumberRange(1, 999999999, EErrorIds.InvalidDiscountNumber);
        }

        protected override CommandResult FindDiscount()
        {
            long number = InitiatingCommand.Number;
            return FindDiscountByNumber((int)number);
        }
    }
}
