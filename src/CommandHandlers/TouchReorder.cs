/*
 * Reorders chosen items on the open guest check by adding fresh copies of them. TouchReorder shows
 * a selection dialog over a sorted, unconsolidated view of the check. For each picked parent menu
 * item it checks availability, copies the item without fees, reprices the copy and its combo sides
 * through RepeatItemsCommon, adds fees and updates KDS state. RepeatItemsCommon prices an item
 * from the active main or sub level, or from its combo group for combo mains and sides, and then
 * reprices its condiments. Afterwards the command sets check session flags to recalculate,
 * auto-combo, sort and add automatic discounts.
 */
using System.Collections.Generic;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using System;
using Elmetor.PosCore.Checks;
using Elmetor.Ops.ComboMeal;
using Elmetor.Ops.Operations;
using Elmetor.Ops.State;

namespace Elmetor.Ops.CommandHandlers
{
    internal class TouchReorder : CommandHandlerBase
    {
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
            // Needs a fully started, idle transaction, and rejects void, transaction void, return,
            // credit card posting and closed check adjust states.
            return TestState(TestTransFullyStartedAndIdle | TestNotVoid | TestNotTransVoid | TestNotTransReturn |
                                    TestReturnNotAllowed | TestNotCreditCardPosting | TestNotClosedCheckAdjust);
        }

        protected override CommandResult RunCommand()
        {
            CommandResult result = CommandResult.Success;

            try
            {
                OpCheckDetailSelectionRequest request = new OpCheckDetailSelectionRequest(
                                                                new TransTextString(OpsText.EPromptsIds.CheckItemReorder, OP.Text),
                                                                new TransTextString(OpsText.ETitlesIds.Reorder, OP.Text),
                                                                OpsCommandType.None,
                                                                false);

                OpsContext.PreserveViewByModeInfo viewModeInfo = new OpsContext.PreserveViewByModeInfo(CS.OpsProc.OpsContext);
                SortAndConsolidateParameters sortParams = new SortAndConsolidateParameters();
                // The display settings are overridden so each item shows on its own line, with no
                // seat or course grouping and no consolidation. Voided items, containers, credit
                // authorizations, discount coupons and fees are hidden, while previous round
                // condiments stay visible.
                sortParams.SetForDisplay(CS.RvcParm, false, false);
                sortParams.ViewBySeat = false;
                sortParams.ViewByCourse = false;
                sortParams.Sorting.SortPreviousRoundsOnly = false;
                sortParams.Masking.ExcludeCreditAuth = true;
                sortParams.Masking.ExcludeVoidedItems = true;
                sortParams.Masking.ExcludeContainers = true;
                sortParams.Masking.ExcludePreviousRoundCondiments = false;
                sortParams.Masking.ExcludeDiscountCoupons = true;
                sortParams.Masking.IncludeFees = false;
                sortParams.Consolidation.ConsolidateSameRoundOnly = false;
                sortParams.Consolidation.Consolidate = false;
                CheckDetailSorter checkDetailSorter = new CheckDetailSorter();
                checkDetailSorter.CheckDetailFormatOverride = CS.SortedDetail.CheckDetailFormatOverride;
                List<SortedDetailBase> sortedDetailList;
                checkDetailSorter.Sort(sortParams, CS.GuestCheck, null, CS.BaseCurrencyDp, out sortedDetailList, OP.OpsNumberFormatInfo);

                SortedCheckDetail sortedDetail = new SortedCheckDetail(OP.OpsNumberFormatInfo);
                sortedDetail.PopulateParentsFromSortedList(sortedDetailList);
                request.Check = sortedDetail;
                request.ButtonText = OP.GetOpsText(OpsText.EDialogIds.OkayButton);
                request.IsReorder = true;
                request.IsTimedFire = false;

                // The dialog returns detail links of the chosen items. An empty list adds nothing,
                // but the session flags after the loop are still set.
                List<int> itemLinkList = OP.RunRequest(request);

                RepeatItemsCommon repeatLogic = new RepeatItemsCommon(DS, CS, OP);

                foreach (int itemLink in itemLinkList)
                {
                    CheckDetailItem orgItem = CS.GuestCheck.Detail.GetItemFromDetailLink(itemLink);

                    // Only parent menu items are copied. A link that finds no item, or points to
                    // other detail, fails this test and is passed over, though DoCalculateTotals
                    // is still set.
                    if (orgItem is DbMenuItemDetail && orgItem.IsParentItem)
                    {
                        CommandResult availResult = MenuItemAvailabilityFunctions.CheckMenuItemAvailabilityAndUpdateSpecialCount(
                                                                OP, orgItem as DbMenuItemDetail);

                        // An unavailable item shows its error and the loop moves on, so the other
                        // picked items are still reordered.
                        if (availResult.IsFailed)
                        {
                            OP.ShowError(availResult);
                            continue;
                        }

                        CopyItemParameters copyParams = new CopyItemParameters();
                        copyParams.CopyFees = false;
                        DbMenuItemDetail newParent = CS.GuestCheck.Detail.AddCopyOfParentItem(orgItem as DbMenuItemDetail, CS.GuestCheck, copyParams);
                        // The copy is repriced with forceUpdate false, so items set to
                        // KeepMainLevelWithRepeatRounds keep their copied price; each combo side
                        // is treated the same way.
                        repeatLogic.ReplaceMenuItemPrice(newParent, false);
                        foreach (DbMenuItemDetail side in newParent.ComboSides)
                        {
                            repeatLogic.ReplaceMenuItemPrice(side, false);
                        }

                        MenuItemFeesHelper.AddMenuItemFeesToParentAndChildren(OP, newParent);
                        // KDS state is updated for the new parent, then for each menu item in its
                        // flattened list.
                        CS.KdsState.Update(newParent);
                        foreach (CheckDetailItem item in newParent.GetFlattenedList())
                        {
                            if (item is DbMenuItemDetail)
                            {
                                CS.KdsState.Update(item as DbMenuItemDetail);
                            }
                        }
                    }

                    CS.DoCalculateTotals = true;
                }

                CS.DoAutoComboOnFly = true;
                CS.DoSortCheckDetail = true;

                CS.AddAutomaticDiscounts = true;

                viewModeInfo.Restore();

            }
            catch (CommandResultException ex)
            {
                result = ex.CmdResult;
            }

            return result;
        }
    }

    /// <summary>
    /// Reprices menu items against current price data, using only the data store, check session and
    /// processor passed to its constructor.
    /// </summary>
    class RepeatItemsCommon
    {

        DataStoreClient DS;
        CheckSession CS;
        OpsProcessor OP;
        public RepeatItemsCommon(DataStoreClient ds, CheckSession cs, OpsProcessor op)
        {
            DS = ds;
            CS = cs;
            OP = op;
        }

        /// <summary>
        /// Passes each flattened condiment to ReplaceMenuItemPrice. A condiment that is not a
        /// DbMenuItemDetail arrives as null there and is skipped.
        /// </summary>
        void ReplaceCondimentPrices(DbMenuItemDetail itemAdded, bool forceUpdate)
        {
            IEnumerable<CheckDetailItem> condiments = itemAdded.GetFlattenedCondiments();
            foreach (CheckDetailItem condiment in condiments)
            {
                ReplaceMenuItemPrice(condiment as DbMenuItemDetail, forceUpdate);
            }
        }

        /// <summary>
        /// Null input does nothing. A combo main or side takes its combo group side price, read at
        /// the sub level when MapPriceToSublvl is set and at the main level otherwise. For example,
        /// a side price of 1.50 with SalesCount 2 gives a Total of 3.00, while a price of 0 or less
        /// leaves Total unchanged.
        /// </summary>
        public void ReplaceMenuItemPrice(DbMenuItemDetail mi, bool forceUpdate)
        {
            if (mi != null)
            {
                bool condimentsFree = false;

                if (mi.IsComboMealMainOrSide)
                {
                    DbMenuItemDetail combo = mi.GetComboMealParent();
                    // Each early return for combos (no parent, a sized combo, a combo that keeps
                    // its main level, or a missing group or group item) also skips condiment
                    // repricing.
                    if (combo == null)
                        return;

                    if (combo.IsSizedComboMeal)
                        return;

                    condimentsFree = combo.CondimentsFree;

                    if (combo.KeepMainLevelWithRepeatRounds)
                        return; //don't repriceMain levels if we don't need to.

                    DbComboGroup comboGroup = DS.ReadComboGroupByNum((int)OP.CurrentWsRvcId, mi.ComboMealAltGroupNumber);

                    if (comboGroup == null)
                        return;

                    DbComboGroupMenuItem comboGroupMI = ComboMealsHelper.ReadComboMenuItem(OP, comboGroup, mi);

                    if (comboGroupMI == null)
                        return;

                    decimal price = ComboMealsHelper.GetSidePriceAndPrepCost(OP, comboGroupMI.ComboGroupDetailID, mi.MapPriceToSublvl ? CS.ActiveSubLevel : CS.ActiveMainLevel, mi.ComboMealSideId, out mi.ComboMealSidePrepCost);

                    if (price > 0)
                    {
                        mi.Total = price * mi.SalesCount;
                    }
                }
                else
                {
                    //we'll update all levels if forced (e.g. sublevel triggered this). otherwise, check if this item is set to oppositely mapped (to be what is displayed on the main screen)
                    //   -we don't want to update everything in this case either, because this item is a sublevel and it's already been handled. (e.g., Double Cheese)
                    if (forceUpdate || !mi.KeepMainLevelWithRepeatRounds)
                    {
                        // The price is read at the sub or main level, as MapPriceToSublvl says,
                        // and scaled by the item's fraction. A price of 4.00 with Numerator 1 and
                        // Denominator 2 gives 2.00. A missing price keeps the old Total.
                        DbMenuItemPrice price = MenuItemOrderer.ReadPrice(OP, mi.MenuItemDefID, mi.MapPriceToSublvl ? CS.ActiveSubLevel : CS.ActiveMainLevel);

                        if (price != null)
                        {
                            mi.Total = price.Price * ((decimal)mi.Numerator / (decimal)mi.Denominator);
                        }
                    }
                }

                // Combos with CondimentsFree skip condiment repricing. For non combo items
                // condimentsFree stays false, so their condiments are repriced.
                if (!condimentsFree)
                {
                    ReplaceCondimentPrices(mi, forceUpdate);
                }
            }
        }
    }
}
