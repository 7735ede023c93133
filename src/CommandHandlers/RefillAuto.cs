/*
 * Adds refill copies of menu items already on the open guest check. RunCommand checks the refill
 * privilege and asks RefillsCommon for the detail links to refill. For each parent menu item it
 * checks stock, uses the MaxRefillCount cycle to decide whether the copy is free or charged,
 * copies the item and links it to its chain's root item. It then updates stock counts, fees and
 * the kitchen display. The auto and interactive forms differ only through mIsAutoRefill, which
 * changes which items are offered and whether condiments are copied. All edits go through the
 * shared CheckSession CS, and flags are set so totals, combos and sorting are redone.
 */
using System.Linq;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.Operations;
using Elmetor.Ops.State;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Base of RefillInteractive, which clears mIsAutoRefill and then runs this class's RunCommand.
    /// </summary>
    internal class RefillAuto : CommandHandlerBase
    {
        /// <summary>
        /// True for the auto form. RefillInteractive sets it false before RunCommand, and it is
        /// passed to RefillsCommon and read when copying condiments and selecting the first
        /// refilled item.
        /// </summary>
        protected bool mIsAutoRefill = true;

        protected override bool AllowedWithNoTransaction()
        {
            return false;
        }

        protected override bool AllowedInVoidMode()
        {
            return false;
        }

        protected override CommandResult AllowCommand()
        {
            // Rejects the command unless the transaction is fully started and idle and none of the
            // void, return, credit card posting or closed check adjust states apply.
            return TestState(TestTransFullyStartedAndIdle | TestNotVoid | TestNotTransVoid
                | TestNotTransReturn | TestReturnNotAllowed | TestNotCreditCardPosting | TestNotClosedCheckAdjust);
        }

        protected override CommandResult RunCommand()
        {
            var retVal = CommandResult.Success;

            // Refills need the employee's menu item refill privilege; without it the check is not
            // touched.
            if (!CS.EmplSession.RolePrivileges.AuthMenuItemRefills)
            {
                return new CommandResult(EErrorIds.UserNotAuthorized);
            }

            try
            {
                // The list holds detail links of parent items. It is empty when RefillsCommon
                // showed an error or nothing was chosen, and then the loop does nothing.
                var itemsToRefill = new RefillsCommon(CS, OP, mIsAutoRefill).GetItemsToRefill();
                DbMenuItemDetail firstRefilled = null;

                foreach (var parentDetailId in itemsToRefill)
                {
                    var parentDet = CS.GuestCheck.Detail.GetItemFromDetailLink(parentDetailId);
                    var checkForMiAvailability = false;

                    // Entries that are not parent menu items are skipped, though totals are still
                    // flagged for recalculation at the end of the loop body.
                    if (parentDet is DbMenuItemDetail && parentDet.IsParentItem)
                    {
                        var parentMenuItemDtl = parentDet as DbMenuItemDetail;
                        // Loads the menu item class data for the current revenue center before the
                        // item's refill settings are read.
                        parentMenuItemDtl.GetDbMenuItemClass(DS, (int)CS.RvcConfig.RevCtrID);

                        if (parentMenuItemDtl.CheckMiAvailability)
                        {
                            checkForMiAvailability = true;
                            // Stock left for refill is the special count minus this item's
                            // quantity, e.g. 5 - 2 = 3. A negative result or the out-of-item flag
                            // blocks this item.
                            var itemsAvailbleForRefill = parentMenuItemDtl.SpecialCount - parentDet.SalesCount;

                            if (parentMenuItemDtl.OutOfMenuItem || itemsAvailbleForRefill < 0)
                            {
                                // The error is kept as the return value, but the loop goes on to
                                // the other selected items, and a later stock update can replace
                                // it.
                                retVal = new CommandResult(EErrorIds.RefillNoStock);
                                continue;
                            }
                        }

                        int maxRefills = parentMenuItemDtl.MaxRefillCount;
                        // A repeating item is a free refill. It stays true when MaxRefillCount is
                        // zero or less, so every such refill is free.
                        bool repeatingItem = true;

                        if (maxRefills > 0)
                        {
                            // Counts the active parents already in this refill chain, whose root
                            // is the parent's RefillDetailId or, for an original item, its own
                            // DetailLink. With maxRefills 2, counts 0 and 1 give 1 % 3 and 2 % 3,
                            // both nonzero, so those refills are free. Count 2 gives 3 % 3 = 0, so
                            // the third refill is charged, and the cycle then starts again.
                            repeatingItem = ((CS.GuestCheck.Detail.GetActiveParentList().Where(det =>
                                det is DbMenuItemDetail &&
                                (det as DbMenuItemDetail).RefillDetailId == ((parentMenuItemDtl.RefillDetailId > 0) ?
                                parentMenuItemDtl.RefillDetailId : parentMenuItemDtl.DetailLink)).Count() + 1) % (maxRefills + 1)) != 0;
                        }

                        DbMenuItemDetail detailToRefillFrom = parentMenuItemDtl;
                        // A charged refill copies from the chain root rather than from an earlier
                        // refill, which may carry a zeroed Total.
                        if (!repeatingItem && parentMenuItemDtl.RefillDetailId > 0)
                        {
                            detailToRefillFrom = CS.GuestCheck.Detail.GetItemFromDetailLink(parentMenuItemDtl.RefillDetailId) as DbMenuItemDetail;
                        }

                        // The quantity defaults to the parent's quantity; only quantities above 1
                        // prompt the operator.
                        int refillCount = parentMenuItemDtl.SalesCount;

                        if (parentMenuItemDtl.SalesCount > 1)
                        {
                            refillCount = RequestForRefillQuantity(parentMenuItemDtl);
                            //Show error and stop if operator cancels request
                            if (refillCount == 0)
                            {
                                // Returning here leaves any later items in the list unrefilled and
                                // skips the combo and sort flags set after the loop.
                                OP.ShowMessage(new CommandResult(EErrorIds.NoItemsToRefill));
                                return retVal;
                            }
                        }

                        var parameters = new CopyItemParameters();
                        if (!mIsAutoRefill)
                            parameters.CopyCondiments = false;//In Interactive Mode we only want to retain the Base item and not the condiments
                        // Fees are not copied because fee mapping is applied to the new item
                        // further down.
                        parameters.CopyFees = false;
                        // The copy is added to the check detail; firstRefilled keeps the earliest
                        // one for interactive selection.
                        var newRefillDetail = CS.GuestCheck.Detail.AddCopyOfParentItem(detailToRefillFrom, CS.GuestCheck, parameters);
                        if (firstRefilled == null)
                        {
                            firstRefilled = newRefillDetail;
                        }

                        // Each refill points at the chain's root, never at another refill, so the
                        // chain count above finds all of them.
                        if (parentMenuItemDtl.RefillDetailId > 0)
                        {
                            newRefillDetail.RefillDetailId = parentMenuItemDtl.RefillDetailId;
                        }
                        else
                        {
                            newRefillDetail.RefillDetailId = parentMenuItemDtl.DetailLink;
                        }

                        newRefillDetail.SetCount(refillCount);

                        if (checkForMiAvailability)
                        {
                            int newSpecialCount;
                            // Updates the menu item's special count for the refill quantity. The
                            // call's result replaces retVal, including an earlier RefillNoStock
                            // from another item.
                            retVal = Posting.Update.UpdateMiSpecialCount(OP, parentMenuItemDtl.GetDbMenuItemDefinition(DS, (int)CS.RvcConfig.RevCtrID), newRefillDetail.SalesCount, out newSpecialCount);
                            OP.OpsContext.SetMenuItemSummariesChanged();
                        }

                        newRefillDetail.LastRnd = false;
                        newRefillDetail.RefilledThisRound = true;

                        // Marking the whole chain lets RefillsCommon reject a second auto refill
                        // of any of its items in the same round.
                        SetRefilledThisRound(newRefillDetail.RefillDetailId);

                        if (repeatingItem)
                        {
                            //We only want amount to tender to consider Fee on first refilled item 
                            newRefillDetail.Total = 0.00m;
                        }

                        // A non-empty refill descriptor in the current language is put before the
                        // copy's name in its expanded name.
                        var replacement = parentMenuItemDtl.RefillDescriptor.GetText(CS.CurrentLangId);
                        if (replacement != null && replacement.Length > 0)
                        {
                            newRefillDetail.ExpandedName1 = replacement + " " + newRefillDetail.Name;
                        }

                        //Apply Fee Mapping 
                        MenuItemFeesHelper.AddMenuItemFeesToParentAndChildren(OpsProcessor, newRefillDetail);
                        // always update KDS
                        CS.KdsState.Update(newRefillDetail);
                        // Condiments and other child menu items in the copy are sent to the
                        // kitchen display as well.
                        foreach (var flattenedDetail in newRefillDetail.GetFlattenedList())
                        {
                            if (flattenedDetail is DbMenuItemDetail)
                            {
                                CS.KdsState.Update(flattenedDetail as DbMenuItemDetail);
                            }
                        }
                    }

                    // Set once per listed entry, even when that entry was skipped.
                    CS.DoCalculateTotals = true;
                }

                // Asks the session to rebuild combos and re-sort the check detail now that the
                // copies are added.
                CS.DoAutoComboOnFly = true;
                CS.DoSortCheckDetail = true;

                if (!mIsAutoRefill)
                {
                    if (firstRefilled != null)
                    {
                        // In interactive mode the first new copy becomes the selected parent and
                        // child item, so it is highlighted.
                        CS.CurrentParentItem = firstRefilled.DetailLink; //First Refilled Item is selected with highlight
                        CS.CurrentChildItem = CS.CurrentParentItem;
                        OP.OpsContext.UpdateCurrentSelectedItem = true;
                    }
                }
            }
            catch (CommandResultException e)
            {
                // A CommandResultException thrown while refilling becomes the command's result;
                // copies added before it are not removed here.
                retVal = e.CmdResult;
            }

            return retVal;
        }

        private void SetRefilledThisRound(int refillDetailId)
        {
            // Marks every active parent in the chain with this root id, then the root item itself,
            // looked up by its link, when it is found.
            var refilledDetail = CS.GuestCheck.Detail.GetActiveParentList().Where(det => det is DbMenuItemDetail && (det as DbMenuItemDetail).RefillDetailId == refillDetailId);
            foreach (var parentMenuItemDtl in refilledDetail)
            {
                parentMenuItemDtl.RefilledThisRound = true;
            }

            var itemBeingRefilled = CS.GuestCheck.Detail.GetItemFromDetailLink(refillDetailId);
            if (itemBeingRefilled != null)
            {
                itemBeingRefilled.RefilledThisRound = true;
            }
        }

        /// <summary>
        /// This function brings out the prompt for operator to request for Refill Count
        /// </summary>
        /// <param name="parentItem">The selected parent item</param>
        /// <returns>int: Number of items Requested. If operator cancels, returns 0</returns>
        private int RequestForRefillQuantity(DbMenuItemDetail parentItem)
        {
            var requestForRefillCount = new Input.NumericRequest();
            // The prompt starts at the full quantity and allows 0 up to it, so a refill never
            // exceeds the original quantity.
            requestForRefillCount.InitialValue = parentItem.SalesCount;
            requestForRefillCount.Minimum = 0;
            requestForRefillCount.Maximum = parentItem.SalesCount;
            requestForRefillCount.Init(OP.Text, EPromptsIds.RefillItems, EPromptsIds.RefillSelectedItem);
            OP.RunRequest(requestForRefillCount);
            return requestForRefillCount.IntValue;
        }
    }
}
