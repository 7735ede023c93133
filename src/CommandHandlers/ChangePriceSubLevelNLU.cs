/*
 * Switches CS.ActiveSubLevel to a new sub menu level and reprices current-round menu items mapped
 * to the sub level. RunCommand checks for an active transaction and the ChangeMenu privilege, with
 * no filtering check, and then gets the level from GetMenuLevel. When a sub level record exists,
 * it runs the revert, parent-switch and master-group checks, restoring the previous level if one
 * fails. Repricing skips items with fees, discounts, active service charge itemizers, weighing,
 * open pricing or a zero total. It then sets the flags that mark the check for re-sorting,
 * totalling and bakery tax, both on success and after a logged exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.Ops.Operations;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;

namespace Elmetor.Ops.CommandHandlers
{
    internal class ChangePriceSubLevelNLU : SubMenuLevelNlu
    {
        protected override CommandResult RunCommand()
        {
            if (!CS.GuestCheck.CheckTransactionIsActive)
            {
                // Fails with NoTransaction when no transaction is active; a failed privilege check
                // returns Cancelled instead.
                return new CommandResult(EErrorIds.NoTransaction);
            }

            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.ChangeMenu, EAuthorizationIds.ChangeMenu))
            {
                return CommandResult.Cancelled;
            }

            int menuLevel;
            // The override supplies the level, and a failed result is returned unchanged before
            // any state is modified.
            CommandResult cmdResult = GetMenuLevel(out menuLevel);
            if (cmdResult.IsFailed)
            {
                return cmdResult;
            }
            MenuItemOrderer.StartOperation(OP, "Change price sub menu level");
            DbMenuLevel newLevel = CS.TransState.RvcMenuLevels.ReadSub();
            // When the requested level is already active and a sub level record exists,
            // CheckToRevertToDefault may substitute another index. A negative index ends the
            // command successfully with nothing changed.
            if (newLevel != null && CS.ActiveSubLevel == menuLevel)
            {
                menuLevel = CustomMenuLevel.CheckToRevertToDefault(this, newLevel, menuLevel, "ChangePriceSubMenuLevel");
                if (menuLevel < 0)
                {
                    return CommandResult.Success;
                }
            }
            // The previous level is saved so that the parent-switch and master-group failures
            // below can restore it.
            int prevActiveSubLevel = CS.ActiveSubLevel;
            CS.ActiveSubLevel = menuLevel;

            // Called even when newLevel is null, whereas the checks below run only for a non-null
            // record.
            CustomMenuLevel.SettingMenuLevel(this, newLevel, "ChangePriceSubMenuLevel", menuLevel);
            if (newLevel != null)
            {
                cmdResult = MenuItemOrderer.CheckToSwitchParentByLevel(this, newLevel, menuLevel);
                if (cmdResult.IsFailed)
                {
                    CS.ActiveSubLevel = prevActiveSubLevel;
                    return cmdResult;
                }
            }

            // SubMenuLevels is indexed by menuLevel, so the level must lie within that array.
            OP.LastAction = new Elmetor.Ops.State.Action(OP.Text, EActionIds.RvcSubMenu, CS.RvcDesc.SubMenuLevels[menuLevel].Name);

            // Needed to allow an order device print configured with "print modified items only" to print the current line.
            CS.TF_OVERRIDE_MENU_LVL = true;

            if (newLevel != null)
            {
                // Runs after LastAction and TF_OVERRIDE_MENU_LVL are set, so a failure here
                // restores the level but leaves both of those in place.
                cmdResult = MenuItemOrderer.CheckToOrderMasterGroupByLevel(this, newLevel, menuLevel);
                if (cmdResult.IsFailed)
                {
                    CustomMenuLevel.LogMasterGroupFailure(this, newLevel, "ChangePriceSubMenuLevel", cmdResult);
                    CS.ActiveSubLevel = prevActiveSubLevel;
                    return cmdResult;
                }
            }

            // If an inquire line is active, the transaction goes back to assembling a line after
            // the level change.
            if (CS.LineFlags.InquireActive() == true)
            {
                TransState = ETransState.AssembleLine;
            }
            
            //Iterate thorugh menu item detail in the check and for each item without fees, 
            //call ReadMenuItemPricesByDefCached and update to the new price. 
            try
            {
                // Holds the detail links of items with a current-round discount allocation; such
                // items keep their price.
                IEnumerable<CheckDetailItem> discountLevelObjects = CS.GuestCheck.Detail.GetCurrentRoundDiscountList();
                List<int> discAllocDetailLinks = new List<int>();
                foreach (CheckDetailItem item in discountLevelObjects)
                {
                    if(item is DbDiscountDetail)
                        discAllocDetailLinks.AddRange((item as DbDiscountDetail).DiscAllocations.Select(link => link.MenuItemDetailLink));
                }

                IEnumerable<CheckDetailItem> serviceChargeLevelObjects = CS.GuestCheck.Detail.GetCurrentRoundServiceChargeList();
                List<int> activeSvcChargeItemizers = new List<int>();
                foreach (CheckDetailItem item in serviceChargeLevelObjects)
                {
                    if (item is DbServiceChargeDetail)
                    {
                        // Itemizer indexes are 0-based but stored 1-based to match SvcChgItmzrID.
                        // If indexes 1 and 4 are active, the list holds 2 and 5.
                        for (int itemizerId = 0; itemizerId < ServiceChargeItemizers.NumSvcItemizers; itemizerId++)
                        {
                            if ((item as DbServiceChargeDetail).SvcItemizers.ItemizerIndexActive(itemizerId))
                            {
                                activeSvcChargeItemizers.Add(itemizerId + 1);
                            }
                        }
                    }
                }

                // Rows of the flattened list that are not menu items are ignored.
                foreach (CheckDetailItem subLevelObject in CS.GuestCheck.Detail.GetFlattenedMenuItemList())
                {
                    if (subLevelObject is DbMenuItemDetail)
                    {
                        DbMenuItemDetail menuItem = (subLevelObject as DbMenuItemDetail);
                        if (!menuItem.PrevRnd && menuItem.MapPriceToSublvl && activeSvcChargeItemizers.IndexOf(menuItem.SvcChgItmzrID.Value) == -1) // Skip item in tend or on the fees list
                        {
                            if (menuItem.Fees == null || menuItem.Fees.Count <= 0) // Skip items with fees to preserve the remaining fees resetting process.
                            {
                                if (discAllocDetailLinks.IndexOf(menuItem.DetailLink) == -1 // Used to skip items with active discounts as they must maintain original open price. 
                                    && menuItem.WeighedItem == false //Dont modify open price of weighed items
                                    && menuItem.Open == false  //Dont modify open price of open items
                                    && menuItem.Total > 0)   //Dont modify open price of zero priced items
                                {
                                    // Combo mains and sides other than the parent try combo group
                                    // prices by ComboGroupDetailID first. The first entry at level
                                    // 0 or the active sub level sets total, prep cost and unit
                                    // price.
                                    if (menuItem.IsComboMealMainOrSide && !menuItem.IsComboMealParent)
                                    {
                                        bool matched = false;
                                        foreach (DbComboGroupMenuItemPrice price in OP.DataStore.ReadComboGroupMenuItemPriceByDetailID(OP.CurrentWsRvcId,menuItem.ComboGroupDetailID))
                                        {
                                            if (price.MenuLvlIndex == 0 || price.MenuLvlIndex == CS.ActiveSubLevel)
                                            {
                                                // Total is unit price times DecimalSalesCount; a
                                                // price of 2.25 on a count of 4 gives 9.00.
                                                menuItem.Total = (price.Price * menuItem.DecimalSalesCount);
                                                menuItem.ComboMealSidePrepCost = price.PrepCost;
                                                menuItem.WeighedItemsUnitPrice = price.Price;
                                                matched = true;
                                                break;
                                            }
                                        }

                                        if (!matched) //look for combo side price only when we did not find a match from ComboGroupMenuItemPrice
                                        {
                                            foreach (DbComboSidePrice price in OP.DataStore.ReadComboSidePriceBySideID(OP.CurrentWsRvcId, new ComboSideID(menuItem.ComboMealSideId)))
                                            {
                                                if (price.MenuLvlIndex == 0 || price.MenuLvlIndex == CS.ActiveSubLevel)
                                                {
                                                    menuItem.Total = (price.Price * menuItem.DecimalSalesCount);
                                                    menuItem.ComboMealSidePrepCost = price.PrepCost;
                                                    menuItem.WeighedItemsUnitPrice = price.Price;
                                                    matched = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else 
                                    {
                                        // Other items take the first cached price at level 0 or
                                        // the active sub level and also record its
                                        // MenuItemPriceID. With no match, the item keeps its old
                                        // total.
                                        foreach (DbMenuItemPrice itemPrice in OP.DataStore.ReadMenuItemPricesByDefCached(OP.CurrentWsRvcId, menuItem.MenuItemDefID))
                                        {
                                            if (itemPrice.MenuLvlIndex == 0 || itemPrice.MenuLvlIndex == CS.ActiveSubLevel)
                                            {
                                                menuItem.Total = (itemPrice.Price * menuItem.DecimalSalesCount);
                                                menuItem.WeighedItemsUnitPrice = itemPrice.Price;
                                                menuItem.MenuItemPriceID = itemPrice.MenuItemPriceID;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                CS.DoSortCheckDetail = true;
                CS.DoCalculateTotals = true;
                CS.DoBakeryTax = true;
                CS.PriceLevelChangeActive = true;
            }
            catch (Exception ex)
            {
                // Any exception is only logged, and the command still reports success. Items
                // already repriced keep their new totals, and the check is still re-sorted and
                // recalculated.
                OpsLogger.LogAlways("Exception while changing the price levels message : " + ex.Message);
                CS.DoSortCheckDetail = true;
                CS.DoCalculateTotals = true;
                CS.DoBakeryTax = true;
                CS.PriceLevelChangeActive = true;
            }            
            return CommandResult.Success;
        }
    }
}
