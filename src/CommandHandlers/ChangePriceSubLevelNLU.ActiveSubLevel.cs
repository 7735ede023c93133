/*
 * Switches the active sub menu level held in CS.ActiveSubLevel1 and reprices current-round menu
 * items whose price is mapped to the sub level. The flow starts with transaction, privilege and
 * filtering checks. It then looks up the level through GetMenuLevel, passing 1 as its second
 * argument. Next come the revert, parent-switch and master-group checks, which restore the
 * previous level on failure. Finally the items are repriced and flags are set to re-sort and
 * recalculate the check.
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
    internal class ChangePriceSubLevelNLU : SubMenuLevelNlu
    {
        protected override CommandResult RunCommand()
        {
            if (!CS.GuestCheck.CheckTransactionIsActive)
            {
                return new CommandResult(EErrorIds.CHANGE_LEVEL_TRANSACTION_INACTIVE);
            }

            if(!OP.CheckEmployeeTransAuth(TransactionPrivileges.CHANGE_PRICE_LEVEL_SUB, EAuthorizationIds.CHANGE_PRICE_LEVEL_SUB))
                return CommandResult.Cancelled;

            if (CS.GuestCheck.FilteringActive)
            {
                //If filtering is in progress we don't want to change price level we just want to filter by the specified mail level;
                return CommandResult.Success;
            }

            int newSubLevel;
            CommandResult getLevelResult = GetMenuLevel(out newSubLevel, 1/*'ChangePrice'*/);
            if (getLevelResult.IsFailed)
                return getLevelResult;

            MenuItemOrderer.StartOperation(OP, "Change price sub menu level");
            // Reads the current sub level record. When it is null, the revert, parent-switch and
            // master-group checks are all skipped, and only the level change and repricing happen.
            DbMenuLevel dbMenuLevel = CS.TransState.RvcMenuLevels.ReadCurrentSubLevel();
            if (dbMenuLevel != null)
            {
                // Repeating the active sub level lets CheckToRevertToDefault return another index.
                // A negative index ends the command successfully with nothing changed.
                if (CS.ActiveSubLevel1 == newSubLevel)
                {
                    newSubLevel = CustomMenuLevel.CheckToRevertToDefault(this, dbMenuLevel, newSubLevel, "ChangePriceSubMenuLevel");
                    if (newSubLevel < 0)
                        return CommandResult.Success;
                }
            }

            int currentLevel = CS.ActiveSubLevel1;
            CS.ActiveSubLevel1 = newSubLevel;
            CustomMenuLevel.SettingMenuLevel(this, dbMenuLevel, "ChangePriceSubLevel", newSubLevel);

            if (dbMenuLevel != null)
            {
                getLevelResult = MenuItemOrderer.CheckToSwitchParentByLevel(this, dbMenuLevel, newSubLevel);
                if (getLevelResult.IsFailed)
                {
                    CS.ActiveSubLevel1 = currentLevel;
                    return getLevelResult;
                }
            }

            // SubMenuLevels is indexed by the new level, which must lie within that array.
            OP.LastAction = new State.Action(Elmetor.Ops.OpsText.EActionIds.MENU_LEVEL, CS.RvcDesc.SubMenuLevels[newSubLevel].Name);

            if (dbMenuLevel != null)
            {
                getLevelResult = MenuItemOrderer.CheckToOrderMasterGroupByLevel(this, dbMenuLevel, newSubLevel);
                if (getLevelResult.IsFailed)
                {
                    CustomMenuLevel.LogMasterGroupFailure(this, dbMenuLevel, "ChangePriceSubLevelNLU", getLevelResult);
                    CS.ActiveSubLevel1 = currentLevel;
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
                        for (int i = 0; i < ServiceChargeItemizers.NumSvcItemizers; i++)
                            if ((item as DbServiceChargeDetail).SvcItemizers.ItemizerIndexActive(i))
                                currentRoundServiceCharges.Add(i + 1);
                    }
                }

                foreach (CheckDetailItem checkDetailItem in CS.GuestCheck.Detail.GetFlattenedMenuItemList())
                {
                    var menuItem = checkDetailItem as DbMenuItemDetail;
                    if (menuItem == null)
                    {
                        continue;
                    }
                    // Only current-round items mapped to the sub level qualify. They also need no
                    // discount allocation and no active service charge itemizer, must not be
                    // weighed or open, and must have a positive total. Fees are not checked on
                    // this path.
                    if (!menuItem.PrevRnd &&
                        menuItem.MapPriceToSublvl &&
                        currentRoundDiscountList.IndexOf(menuItem.DetailLink) == -1 &&
                        currentRoundServiceCharges.IndexOf(menuItem.SvcChgItmzrID.Value) == -1 &&
                        !menuItem.WeighedItem &&
                        !menuItem.Open &&
                        menuItem.Total > 0)
                    {
                        // Every combo main or side, including a combo parent, runs both lookups in
                        // turn. A matching combo group price is applied first, and then a matching
                        // combo side price, if any, overwrites it.
                        if (menuItem.IsComboMealMainOrSide)
                        {
                            //find by group id plus detailid
                            var prices = OP.DataStore.ReadComboGroupMenuItemPriceByDetailID(OP.CurrentWsRvcId, menuItem.ComboGroupDetailID);
                            foreach (DbComboGroupMenuItemPrice priceGroup in prices)
                            {
                                // A level index of 0 or the active sub level matches. The first
                                // match sets total to price times DecimalSalesCount, so 3.00 on a
                                // count of 3 gives 9.00.
                                if (priceGroup.MenuLvlIndex == 0 ||
                                    priceGroup.MenuLvlIndex == CS.ActiveSubLevel1)
                                {
                                    ((CheckDetailItem)menuItem).Total = priceGroup.Price * ((CheckDetailItem)menuItem).DecimalSalesCount;
                                    menuItem.WeighedItemsUnitPrice = priceGroup.Price;
                                    menuItem.ComboMealSidePrepCost = priceGroup.PrepCost;
                                    break;
                                }
                            }
                            var priceSides = OP.DataStore.ReadComboSidePriceBySideID(OP.CurrentWsRvcId, new ComboSideID(menuItem.ComboMealSideId));
                            foreach (DbComboSidePrice priceSide in priceSides)
                            {
                                if (priceSide.MenuLvlIndex == 0 ||
                                    priceSide.MenuLvlIndex == CS.ActiveSubLevel1)
                                {
                                    ((CheckDetailItem)menuItem).Total = priceSide.Price * ((CheckDetailItem)menuItem).DecimalSalesCount;
                                    menuItem.ComboMealSidePrepCost = priceSide.PrepCost;
                                    menuItem.WeighedItemsUnitPrice = priceSide.Price;

                                    break;
                                }
                            }

                        }
                        else
                        {

                            // Plain items take the first matching cached menu item price, and
                            // MenuItemPriceID is left unchanged on this path.
                            var prices = OP.DataStore.ReadMenuItemPricesByDefCached(OP.CurrentWsRvcId, menuItem.MenuItemDefID);
                            foreach (DbMenuItemPrice price in prices)
                            {
                                if (price.MenuLvlIndex == 0 ||
                                    price.MenuLvlIndex == CS.ActiveSubLevel1)
                                {
                                    ((CheckDetailItem)menuItem).Total = price.Price * ((CheckDetailItem)menuItem).DecimalSalesCount;
                                    menuItem.WeighedItemsUnitPrice = price.Price;
                                    break;
                                }
                            }
                        }
                    }
                }

                // These flags are set only after the loop finishes without an exception.
                CS.DoSortCheckDetail = true;
                CS.DoCalculateTotals = true;
                CS.DoBakeryTax = true;
                CS.PriceLevelChangeActive = true;
                
            }
            catch(System.Exception ex)
            {
                // On exception the error is logged and success is still returned; items repriced
                // before the failure keep their new totals.
                OpsLogger.LogAlways("Exception while changing the price levels message : " + ex.Message);
            }

            #endregion
            return CommandResult.Success;
        }
    }
}
