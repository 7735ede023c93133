/*
 * Switches the check's active main menu level and reprices the current round's eligible menu items
 * at that level. RunCommand requires an active transaction and the main price-level privilege, and
 * it does nothing while filtering is active. It gets the level from GetMenuLevel, which subclasses
 * override, and lets CustomMenuLevel and MenuItemOrderer handle reverting and parent or master
 * group changes, restoring the previous level if either check fails. It then records the change as
 * the last action, rewrites item totals from configured prices, and flags the check to be
 * re-sorted, retotalled and re-taxed.
 */
using System.Collections.Generic;
using System.Linq;
using Elmetor.Ops.Operations;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Text;


namespace Elmetor.Ops.CommandHandlers
{
    internal class ChangePriceMainLevelNLU : MainMenuLevelNlu
    {
        /// <summary>
        /// The 'ChangePriceMainLevelNLU' command changes the prices of the items
        /// of the current round to the price of the designated main menu level.
        /// </summary>
        /// <keys>
        /// MENU LEVEL [(Nn)]
        /// </keys>
        protected override CommandResult RunCommand()
        {
            // Missing transaction returns an error id, whereas a failed privilege check below
            // returns Cancelled.
            if (!CS.GuestCheck.CheckTransactionIsActive)
            {
                return new CommandResult(EErrorIds.CHANGE_LEVEL_TRANSACTION_INACTIVE);
            }

            if(!OP.CheckEmployeeTransAuth(TransactionPrivileges.CHANGE_PRICE_LEVEL_MAIN, EAuthorizationIds.CHANGE_PRICE_LEVEL_MAIN))
                return CommandResult.Cancelled;

            if (CS.GuestCheck.FilteringActive)
            {
                //If filtering is in progress we don't want to change price level we just want to filter by the specified mail level;
                return CommandResult.Success;
            }

            // The level is obtained only after the permission checks, and a failure from
            // GetMenuLevel is returned unchanged.
            int newMainLevelIndex;
            CommandResult getLevelResult = GetMenuLevel(out newMainLevelIndex);
            if (getLevelResult.IsFailed)
                return getLevelResult;

            MenuItemOrderer.StartOperation(OP, "Change price main menu level");
            DbMenuLevel dbMenuLevel = CS.TransState.RvcMenuLevels.ReadMain();
            if (dbMenuLevel != null)
            {
                // Selecting the level that is already active lets CheckToRevertToDefault return a
                // different index. A negative result ends the command successfully with nothing
                // changed.
                if (CS.ActiveMainLevel == newMainLevelIndex)
                {
                    newMainLevelIndex = CustomMenuLevel.CheckToRevertToDefault(this, dbMenuLevel, newMainLevelIndex, "ChangePriceMainMenuLevel");
                    if (newMainLevelIndex < 0)
                        return CommandResult.Success;
                }
            }

            // The previous level is saved so that the parent-switch and master-group failures
            // below can restore it.
            int currentMenuLevel = CS.ActiveMainLevel;
            CS.ActiveMainLevel = newMainLevelIndex;
            CustomMenuLevel.SettingMenuLevel(this, dbMenuLevel, "ChangePriceMainLevel", newMainLevelIndex);

            if (dbMenuLevel != null)
            {
                getLevelResult = MenuItemOrderer.CheckToSwitchParentByLevel(this, dbMenuLevel, newMainLevelIndex);
                if (getLevelResult.IsFailed)
                {
                    CS.ActiveMainLevel = currentMenuLevel;
                    return getLevelResult;
                }
            }

            // MainMenuLevels is indexed by the new level, so that index must lie within the array.
            OP.LastAction = new State.Action(OP.Text, Elmetor.Ops.OpsText.EActionIds.MENU_LEVEL, CS.RvcDesc.MainMenuLevels[newMainLevelIndex].Name);
            CS.TF_OVERRIDE_MENU_LVL = true;

            if (dbMenuLevel != null)
            {
                getLevelResult = MenuItemOrderer.CheckToOrderMasterGroupByLevel(this, dbMenuLevel, newMainLevelIndex);
                if (getLevelResult.IsFailed)
                {
                    CustomMenuLevel.LogMasterGroupFailure(this, dbMenuLevel, "ChangePriceMainMenuLevel", getLevelResult);
                    CS.ActiveMainLevel = currentMenuLevel;
                    return getLevelResult;
                }
            }

            if (CS.LineFlags.InquireActive())
            {
                TransState = ETransState.AssembleLine;
            }
            #region Change price
            try
            {
                // Collects the detail links of menu items that carry a current-round discount
                // allocation; those items keep their price.
                IEnumerable<CheckDetailItem> list = CS.GuestCheck.Detail.GetCurrentRoundDiscountList();
                var currentRoundDiscountList = new List<int>();
                foreach (CheckDetailItem item in list)
                {
                    if (item is DbDiscountDetail)
                    {
                        currentRoundDiscountList.AddRange(
                        (item as DbDiscountDetail).DiscAllocations.Select(link => link.MenuItemDetailLink));
                    }
                }

                IEnumerable<CheckDetailItem> items = CS.GuestCheck.Detail.GetCurrentRoundServiceChargeList();
                var currentRoundServiceCharges = new List<int>();
                foreach (CheckDetailItem item in items)
                {
                    if (item is DbServiceChargeDetail)
                    {
                        // Itemizer indexes are 0-based but stored 1-based to match SvcChgItmzrID.
                        // For example, active indexes 0 and 2 give ids 1 and 3.
                        for (int i = 0; i < ServiceChargeItemizers.NumSvcItemizers; i++)
                            if ((item as DbServiceChargeDetail).SvcItemizers.ItemizerIndexActive(i))
                                currentRoundServiceCharges.Add(i + 1);
                    }
                }

                // Every row of the flattened list is a candidate, and rows that are not menu items
                // are skipped.
                foreach (CheckDetailItem checkDetailItem in CS.GuestCheck.Detail.GetFlattenedMenuItemList())
                {
                    var menuItem = checkDetailItem as DbMenuItemDetail;
                    if (menuItem == null)
                    {
                        continue;
                    }

                    // these items are eligible to have prices changed
                    if (!menuItem.PrevRnd &&
                        !menuItem.MapPriceToSublvl &&
                        currentRoundServiceCharges.IndexOf(menuItem.SvcChgItmzrID.Value) == -1) // skip items with service charges; otherwise they are double counted
                    {
                        // Items reaching this point are from the current round, are not priced by
                        // sub level and are not on an active service charge itemizer. To be
                        // repriced they must also have no fees and no discount allocation, must
                        // not be weighed or open, and must have a positive total.
                        if(menuItem.Fees == null || menuItem.Fees.Count <= 0)
                        {
                            if (currentRoundDiscountList.IndexOf(menuItem.DetailLink) == -1 &&
                                !menuItem.WeighedItem &&
                                !menuItem.Open &&
                                menuItem.Total > 0)
                            {
                                // Combo mains and sides, other than the combo parent, first look
                                // for a combo group price by ComboGroupDetailID. They fall back to
                                // the side's combo side prices only when no group price matches.
                                if (menuItem.IsComboMealMainOrSide && !menuItem.IsComboMealParent)
                                {
                                    //find by group id plus detailid
                                    bool found = false;
                                    var prices = OP.DataStore.ReadComboGroupMenuItemPriceByDetailID(OP.CurrentWsRvcId, menuItem.ComboGroupDetailID);
                                    foreach (DbComboGroupMenuItemPrice priceGroup in prices)
                                    {
                                        // The first price whose level index is 0 or the active
                                        // main level wins, in the order the data store returns
                                        // them. Total is unit price times DecimalSalesCount, so a
                                        // price of 4.50 on a count of 2 gives 9.00.
                                        if (priceGroup.MenuLvlIndex == 0 ||
                                            priceGroup.MenuLvlIndex == CS.ActiveMainLevel)
                                        {
                                            ((CheckDetailItem)menuItem).Total = priceGroup.Price * ((CheckDetailItem)menuItem).DecimalSalesCount;
                                            menuItem.ComboMealSidePrepCost = priceGroup.PrepCost;
                                            menuItem.WeighedItemsUnitPrice = priceGroup.Price;
                                            found = true;
                                            break;
                                        }
                                    }
                                    if (!found)
                                    {
                                        var priceSides = OP.DataStore.ReadComboSidePriceBySideID(OP.CurrentWsRvcId, new ComboSideID(menuItem.ComboMealSideId));
                                        foreach (DbComboSidePrice priceSide in priceSides)
                                        {
                                            if (priceSide.MenuLvlIndex == 0 ||
                                                priceSide.MenuLvlIndex == CS.ActiveMainLevel)
                                            {
                                                ((CheckDetailItem)menuItem).Total = priceSide.Price * ((CheckDetailItem)menuItem).DecimalSalesCount;
                                                menuItem.ComboMealSidePrepCost = priceSide.PrepCost;
                                                menuItem.WeighedItemsUnitPrice = priceSide.Price;
                                                found = true;
                                                break;
                                            }
                                        }

                                    }

                                }
                                else
                                {
                                    // Other items use the cached menu item prices for their
                                    // definition and also record the matching MenuItemPriceID.
                                    // With no match, the item keeps its existing total.
                                    var prices = OP.DataStore.ReadMenuItemPricesByDefCached(OP.CurrentWsRvcId, menuItem.MenuItemDefID);
                                    foreach (DbMenuItemPrice price in prices)
                                    {
                                        if (price.MenuLvlIndex == 0 ||
                                            price.MenuLvlIndex == CS.ActiveMainLevel)
                                        {
                                            ((CheckDetailItem)menuItem).Total = price.Price * ((CheckDetailItem)menuItem).DecimalSalesCount;
                                            menuItem.WeighedItemsUnitPrice = price.Price;
                                            menuItem.MenuItemPriceID = price.MenuItemPriceID;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // These flags are set only when repricing finishes without an exception. They mark
                // the check for re-sorting, total recalculation and bakery tax.
                CS.DoSortCheckDetail = true;
                CS.DoCalculateTotals = true;
                CS.DoBakeryTax = true;
                CS.PriceLevelChangeActive = true;
                
            }
            catch(System.Exception ex)
            {
                // An exception is only logged. Items already repriced keep their new totals, the
                // four flags are not set by this command, and the command still reports success.
                OpsLogger.LogAlways("Exception while changing the price levels message : " + ex.Message);
            }

            #endregion
            return CommandResult.Success;
        }
    }
}
