/*
 * Splits a count off the selected menu item. The typed count moves to a new copy of the item, and
 * the original keeps the remainder. The flow first lowers the parent's count and moves on to the
 * next item, undoing the reduction if that step fails. It then copies the parent, gives the copy
 * the split count, recalculates totals and sorts the check. CurrentParentItem and CurrentChildItem
 * choose which line each count update applies to, so their assignment order matters.
 */
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using StringId = Elmetor.Ops.OpsText.EErrorIds;
using static Elmetor.Ops.OpsText.EErrorIds;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.Ops.Operations;

namespace Elmetor.Ops.CommandHandlers
{
    internal class SplitOffItem : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return false;
        }

        protected override CommandResult AllowCommand()
        {
            return TestState(TestTransFullyStartedAndIdle);
        }

        protected override CommandResult RunCommand()
        {
            // A parent detail link of 0 means no item is selected.
            if (CS.CurrentParentItem == 0)
            {
                return new CommandResult(Err_NoSelectedItem);
            }

            CommandResult result;

            DbMenuItemDetail parentItem = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentParentItem) as DbMenuItemDetail;
            if (parentItem == null)
            {
                return new CommandResult(Err_AdjItemIsNotAnItem);
            }

            // Combo meal parents are rejected before any count is read.
            if (parentItem.IsComboMealParent)
            {
                return new CommandResult(EErrorIds.CanNotSplitOffComboMeal);
            }

            int selCount;
            // The split count must lie from 1 to SalesCount - 1. For example, SalesCount 5 with 2
            // typed leaves the parent at 3 and the copy at 2. With SalesCount 1 the range is
            // empty, so every read fails.
            if (!KeyboardData.Read(out selCount, 1, (int)parentItem.SalesCount - 1, 1, OP.OpsNumberFormatInfo))
            {
                // An empty keyboard on a single item gets a specific message; every other failed
                // read is reported as an invalid sales count.
                if (KeyboardData.IsEmpty && parentItem.SalesCount == 1)
                {
                    return new CommandResult(EErrorIds.QuantityIsOneCannotCreateSplitItem);
                }
                return new CommandResult(EErrorIds.InvalidSalesCount);
            }

            DbMenuItemDetail origParent = parentItem;
            // The previous-round flag is taken before the move so that the copy can keep it.
            bool prevRound = (parentItem.PrevRnd || parentItem.TreatAsPreviousRound);

            // This may return a different item placed in the current round. In that case the new
            // item is passed to the count update; otherwise null is passed.
            parentItem = CS.MoveToCurrentRoundIfNecessary(parentItem, OP, true, prevRound);
            int origSalesCount = parentItem.SalesCount;

            // For the parent item: (selCount, And The original Quantity - selCount)
            int newCount = parentItem.SalesCount - selCount;

            // if the quantity is not one then make a copy and forward the currentItem.
            int old = CS.CurrentChildItem;

            // The child link is pointed at the parent so that the count update applies to the
            // parent line. It is put back just below.
            CS.CurrentChildItem = CS.CurrentParentItem;
            if (parentItem != origParent)
            {
                result = MenuItemOrderer.UpdateSelectedItemCount(this, 
                    newCount, 
                    parentItem);
            }
            else
            {
                result = MenuItemOrderer.UpdateSelectedItemCount(this, 
                    newCount, 
                    null);
            }

            if (result.IsFailed)
            {
                return result;
            }

            CS.CurrentChildItem = old;
            // The originally selected child is read now so that its copy can be found through
            // CopiedToLink after the parent is copied.
            CheckDetailItem origChild = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentChildItem);

            // Move on to the next item.
            result = MenuItemOrderer.MoveOnToNextItem(this);
            if (result.IsFailed)
            {
                // On failure the parent is reselected and given back its original count, which
                // undoes the reduction made above.
                CS.CurrentParentItem = parentItem.DetailLink;
                CS.CurrentChildItem = CS.CurrentParentItem;

                MenuItemOrderer.UpdateSelectedItemCount(this, origSalesCount, null);
                return result;
            }

            // Create the new item
            DbMenuItemDetail newItem = CS.GuestCheck.AddCopyOfParentItem(parentItem);
            newItem.SkipDisplayConsolidationThisRound = true;
            newItem.TreatAsPreviousRound = prevRound;
            CheckDetailItem copiedChild = CS.GuestCheck.Detail.GetItemFromDetailLink(origChild.CopiedToLink);

            // Both links point at the new item so that the split count is applied to the copy.
            CS.CurrentParentItem = newItem.DetailLink;
            CS.CurrentChildItem = newItem.DetailLink;
            result = MenuItemOrderer.UpdateSelectedItemCount(this, 
                selCount, 
                newItem);
            if (result.IsFailed)
            {
                return result;
            }

            // The selection ends on the copy of whatever child line was selected before the split.
            CS.CurrentChildItem = copiedChild.DetailLink;

            // update and sort the Guest Check
            CS.GuestCheck.CalculateTotals(CS.CurrencyParm, CS.TaxParm);
            CS.SortCheckDetail();

            // Display it
            OP.LastAction = new ActionMenuItem(OP.Text, false, newItem, newItem.Name, CS.BaseCurrencyDp, OP.OpsNumberFormatInfo);

            OP.RaiseEvent(new OpsItemSelectedEventArgs());

            return CommandResult.Success;
        }
    }
}
