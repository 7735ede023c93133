/*
 * Turns off seat filtering on the current check and returns it to the full-check view.
 * AllowCommand refuses in waste mode, returns NoMessage when no filter is active, and otherwise
 * runs cashier, adjustment, card posting, weighing, memo tender, condiment and combo state tests
 * unless IsInTestMode is set. RunCommand resets the filter, restores covers from the primary
 * check, and flags totals, detail sorting and automatic discounts to be recalculated.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.Input;
using Elmetor.PosCore.Checks;
using Elmetor.Ops.State;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.CommandHandlers
{
    class ClearSeatFilter : CommandHandlerBase
    {
        /// <summary>
        /// When true, AllowCommand skips the state tests.
        /// </summary>
        public bool IsInTestMode;

        protected override bool AllowedWithNoTransaction() { return false; }
        protected override bool AllowedInVoidMode() { return false; }

        protected override CommandResult AllowCommand()
        {
            if (CS.GuestCheck.IsWasteActive)
            {
                return new CommandResult(EErrorIds.NotInCheckAdjustment);
            }
            else if (!CS.GuestCheck.FilteringActive)
            {
                return CommandResult.NoMessage;
            }
            else
            {
                CommandResult result = CommandResult.Success;
                if (!IsInTestMode)
                {
                    result = this.TestState(TestCashierActive | TestNotClosedCheckAdjust | TestNotCreditCardPosting | TestNotItemWeighed | TestMemoTenderRequired | TestCondimentRequired | TestComboMealInactive);
                }

                return result;
            }
        }
        
        protected override CommandResult RunCommand()
        {
            CS.GuestCheck.ResetSeatFilter();

            // Both cover counts are taken from the primary check so the cover-based service charge
            // below is applied to the whole check.
            CS.GuestCheck.Covers = CS.GuestCheck.PrimaryCheckManualCovers;
            CS.GuestCheck.ManualCovers = CS.GuestCheck.PrimaryCheckManualCovers;
            CS.GuestCheck.IsMemoSplit = false;
            CS.DoCalculateTotals = true; 
            CS.DoSortCheckDetail = true;
            CS.AddAutomaticDiscounts = true;
            CS.ApplyAutoServiceChargeByCoverCount();

            return CommandResult.Success;
        }

        
    }
}
