/*
 * Decides which parent items on the guest check a refill command acts on. In auto mode, a selected
 * refill-allowed menu item from a previous round is used directly, unless it was already refilled
 * this round. Otherwise the operator picks from a prompt that lists only refillable items.
 * Interactive mode always prompts and keeps at most one selection. The result is a list of detail
 * links, which is empty when nothing qualifies.
 */
using System.Collections.Generic;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using Elmetor.Ops.State;

namespace Elmetor.Ops.CommandHandlers
{
    internal class RefillsCommon
    {
        private CheckSession CS;
        private OpsProcessor OP;
        /// <summary>
        /// When true, selects the direct path for the current item and allows several items to be
        /// picked in the prompt.
        /// </summary>
        private bool mIsAutoRefill;

        public RefillsCommon(CheckSession cs, OpsProcessor op, bool IsAutoRefill)
        {
            CS = cs;
            OP = op;
            mIsAutoRefill = IsAutoRefill;
        }

        /// <summary>
        /// This will return DetailId of parent item Level 
        /// </summary>
        /// <returns>List of detail IDs which must be refilled</returns>
        public List<int> GetItemsToRefill()
        {
            var itemList = new List<int>();
            var currentItem = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentParentItem);

            // All five conditions must hold to skip the prompt. If one fails, e.g. for an item
            // from the current round, the code falls through to the selection list even in auto
            // mode.
            if (mIsAutoRefill &&
                currentItem != null &&
                currentItem is DbMenuItemDetail &&
                (currentItem as DbMenuItemDetail).RefillAllowed &&
                currentItem.PrevRnd)
            {
                if (currentItem.RefilledThisRound)
                {
                    // The error is shown and an empty list is returned, so the caller refills
                    // nothing.
                    OP.ShowError(new CommandResult(EErrorIds.RefillAlreadyRefilled, currentItem.Name));
                }
                else
                {
                    itemList.Add(CS.CurrentParentItem);
                }
            }
            else
            {
                var checkDetailSelection = new OpCheckDetailSelectionRequest(
                    new TransTextString(EPromptsIds.SelectRefillItem, OP.Text), new TransTextString(ETitlesIds.Refill, OP.Text),
                    OpsCommandType.None, false);

                var sortParams = new SortAndConsolidateParameters();
                var sorter = new CheckDetailSorter();

                sorter.CheckDetailFormatOverride = CS.SortedDetail.CheckDetailFormatOverride;

                var sortedDetailList = new List<SortedDetailBase>();

                // Captures the current view-by settings so they can be put back after the sort
                // below turns the seat and course views off.
                OpsContext.PreserveViewByModeInfo preserveViewByInfo = new Elmetor.Ops.OpsContext.PreserveViewByModeInfo(CS.OpsProc.OpsContext);

                sortParams.SetForDisplay(CS.RvcParm, false, false);
                sortParams.ViewBySeat = false;
                sortParams.ViewByCourse = false;

                // The list covers items from all rounds and shows each item separately. It leaves
                // out voids, credit authorizations, containers, coupons and fees, and keeps only
                // refillable items.
                sortParams.Sorting.SortPreviousRoundsOnly = false;

                sortParams.Masking.ExcludeCreditAuth = true;
                sortParams.Masking.ExcludeVoidedItems = true;
                sortParams.Masking.ExcludeContainers = true;
                sortParams.Masking.ExcludePreviousRoundCondiments = false;
                sortParams.Masking.ExcludeDiscountCoupons = true;
                sortParams.Masking.IncludeFees = false;

                sortParams.Consolidation.ConsolidateSameRoundOnly = false;
                sortParams.Consolidation.Consolidate = false;

                sortParams.Sorting.SortRefillableItemsOnly = true;

                sorter.Sort(sortParams, CS.GuestCheck, null, CS.BaseCurrencyDp, out sortedDetailList, OP.OpsNumberFormatInfo);

                var sortedCheck = new SortedCheckDetail(OP.OpsNumberFormatInfo);
                sortedCheck.PopulateParentsFromSortedList(sortedDetailList);

                // With no refillable items, the view settings are restored and an error is shown
                // before the empty list is returned.
                if (sortedDetailList.Count == 0)
                {
                    checkDetailSelection = null;
                    preserveViewByInfo.Restore();
                    OP.ShowError(new CommandResult(EErrorIds.NoItemsToRefill));
                    preserveViewByInfo.Restore();
                    return itemList;
                }

                checkDetailSelection.Check = sortedCheck;
                checkDetailSelection.ButtonText = OP.GetOpsText(EDialogIds.Done);

                // The detail links the operator selected replace the empty list.
                itemList = OP.RunRequest(checkDetailSelection);

                if (!mIsAutoRefill)
                {
                    // Interactive refills take one item: after a message, extra selections are
                    // dropped and the first is kept.
                    if (itemList.Count > 1)
                    {
                        OP.ShowMessage(EPromptsIds.InvalidSelection);
                        itemList.RemoveRange(1, itemList.Count - 1);
                    }
                }
                // Restores the view-by settings on the prompt path as well.
                preserveViewByInfo.Restore();
            }
            return itemList;
        }
    }
}
