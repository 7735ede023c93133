/*
 * Resizes a combo meal, or one of its items or sides already on the check, to size 1 to 4 taken
 * from the command number. ProcessSizeKey picks the target item and checks it, then passes it to
 * ResizeSideorMeal, either directly or once per item of a consolidated entry after a confirmation.
 * Sides of sized meals are redirected to the whole meal. Each item goes through ResizeMainOrSide,
 * which finds the target size in the combo group setup (GetResizeInformation), finds the matching
 * definition (ReadNewMenuItemInformation) and rewrites the detail (UpdateComboSide). The fields
 * mAnyChanges and mFirstError collect the outcome across these calls and decide the result.
 */
using System;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.ComboMeal;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.Ops.Posting;
using Elmetor.Ops.Operations;

namespace Elmetor.Ops.CommandHandlers
{
    internal class ComboSize : ComboMealBase
    {
        /// <summary>
        /// Command number 1 to 4; it is cast to COMBO_MEAL_SIZE for the meal state and to short for
        /// ComboMealSize.
        /// </summary>
        private long mSize;
        /// <summary>
        /// Set by UpdateComboSide once any item has been rewritten; a single change is enough for
        /// the command to succeed even if other items failed.
        /// </summary>
        private bool mAnyChanges;
        /// <summary>
        /// Holds the first failure seen during the resize calls and is reported only when nothing
        /// changed; only the cancel in ResizeConsolidatedSideorMeal overwrites an earlier value.
        /// </summary>
        private CommandResult mFirstError;

        protected override CommandResult ValidateCommandNumber()
        {        	
            return ValidateNumberRange(1, 4, EErrorIds.INVALID_COMBO_SIZE);
        }

        protected override CommandResult RunCommand()
        {
            // Automatic discounts of the current round come off before items change;
            // ProcessSizeKey sets AddAutomaticDiscounts again after a successful resize.
            CS.RemoveCurrentRoundAutomaticDiscountsTemporarily();
            mSize = InitiatingCommand.Number;
            return ProcessSizeKey();
        }

        protected CommandResult ProcessSizeKey()
        {
            // A selected child that differs from its parent is the target, so a single side can be
            // resized; otherwise the selected parent is used.
            CheckDetailItem item = CS.GuestCheck.Detail.GetItemFromDetailLink((CS.CurrentParentItem != CS.CurrentChildItem) ?
                CS.CurrentChildItem : CS.CurrentParentItem);

            if (item == null)
            {
                // With nothing usable selected, falls back to the last parent item on the check,
                // ignoring automatic discounts.
                item = CS.GuestCheck.Detail.GetLastParentSkippingAutomaticDiscounts();
            }

            if (item == null)
            {
                return new CommandResult(EErrorIds.INVALID_SELECT_COMBO_MEAL_OR_SIDE);
            }
            
            DbMenuItemDetail miDtl = item as DbMenuItemDetail;
            if (miDtl == null)
            {
                return new CommandResult(EErrorIds.INVALID_SELECT_COMBO_MEAL_OR_SIDE);
            }
            
            // Only combo meal items can be resized. Items from an ordering module and shared items
            // are refused, each with its own error.
            if (!miDtl.IsPartOfComboMeal)
            {
                return new CommandResult(EErrorIds.INVALID_SELECT_COMBO_MEAL_OR_SIDE);
            }

            if (miDtl.IsOrderingModuleItem)
            {
                return new CommandResult(EErrorIds.ITEM_AFFECTED_BY_MODULE);
            }

            if (miDtl.Shared)
            {
                return new CommandResult(EErrorIds.ITEM_HASUSER_MODIFIERS);
            }

            // An item from an earlier round may need permission to change; a refusal ends the
            // command before anything is modified.
            CommandResult cmdRes = CS.OptionallyGetPreviousRoundVoidPermissionWhenExistingItemChanging(miDtl);
            if (cmdRes.IsFailed)
            {
                return cmdRes;
            }
            
            SortedDetailBase sortedDetail = CS.SortedDetail.FindEntry(miDtl);
            if (sortedDetail == null)
            {
                return new CommandResult(EErrorIds.INVALID_SELECT_COMBO_MEAL_OR_SIDE);
            }

            // A consolidated entry holds several detail items (DetailList, Count), so the user
            // chooses between resizing all of them and resizing only this one.
            if (sortedDetail.Consolidated)
            {
                ResizeConsolidatedSideorMeal(sortedDetail, miDtl);
            }
            else
            {
                ResizeSideorMeal(miDtl);
            }
            
            // Any change wins over errors: if one of three consolidated meals fails on a manual
            // discount and the others resize, the result is Success. With no change, the first
            // error is returned, or else a generic invalid selection.
            if (mAnyChanges)
            {
                cmdRes = CommandResult.Success;
            }
            else if (mFirstError != null)
            {
                cmdRes = mFirstError;
            }
            else
            {
                cmdRes = new CommandResult(EErrorIds.INVALID_SELECT_COMBO_MEAL_OR_SIDE);
            }

            if (cmdRes.IsFailed)
            {
                return cmdRes;
            }
            
            // Only a sized combo meal updates the meal size kept in the combo meal state.
            if (miDtl.IsSizedComboMeal)
            {
                CS.ComboMeal.State.MealSize = (COMBO_MEAL_SIZE)mSize;
            }
            
            // On success, totals are recalculated, automatic discounts are added back, and the
            // KdsState is updated for the item and its order flushed.
            CS.DoCalculateTotals = true;
            CS.AddAutomaticDiscounts = true;
            CS.KdsState.UpdateOnVoid(miDtl);
            CS.KdsState.FlushOrder();
            CS.OptionallyHideSummaryTotalsWhenCheckChanged();

            return cmdRes;
        }
        
        private void ResizeConsolidatedSideorMeal(SortedDetailBase sortedDetail, DbMenuItemDetail miDtl)
        {
            // First asks whether to resize every item of the entry, with a different question for
            // a meal parent and for a side; Yes resizes each item in DetailList.
            EConfirmIds confirmId = (miDtl.IsComboMealParent) ?
                                    EConfirmIds.CONFIRM_ALL_2_1_CHANGE_SIZE :
                                    EConfirmIds.CONFIRM_ALL_2_2_CHANGE_SIZE;

            if (OP.AskQuestion(confirmId, sortedDetail.Count))
            {
                foreach (CheckDetailItem recordDetail in sortedDetail.DetailList)
                {
                    ResizeSideorMeal(recordDetail as DbMenuItemDetail);
                }

                return;
            }

            // After a No, asks about the selected item alone. A second No stores Cancelled,
            // replacing any earlier error, and ProcessSizeKey returns it because nothing changed.
            confirmId = (miDtl.IsComboMealParent) ? 
                         EConfirmIds.CONFIRM_CHANGE_2_1_SIZE : 
                         EConfirmIds.CONFIRM_CHANGE_2_2_SIZE;

            if (OP.AskQuestion(confirmId, sortedDetail.Count))
            {
                ResizeSideorMeal(miDtl);
                return;
            }
            //User canceled last question
            mFirstError = CommandResult.Cancelled;
        }
        
        private void ResizeSideorMeal(DbMenuItemDetail miDtl)
        {
        	//Handle previous round combo meal items
         	if (miDtl.PrevRnd)
            {
                // A previous round item is moved into the current round first, which may hand back
                // a different detail object; full sorting and totals are flagged because the check
                // detail changes.
                CS.SetFlagsToSortDetailAndCalcTotals();
                miDtl = CS.MoveToCurrentRoundIfNecessary(miDtl, OP);

                if (miDtl == null)
                {
                    // A failed move records an error but lets the remaining items of a
                    // consolidated entry continue.
                    if (mFirstError == null)
                    {
                        mFirstError = new CommandResult(EErrorIds.OPEN_CHECKS_ROUND_INIT);
                    }

                    return;
                }
               
                // The selection follows the returned item and its meal parent so that later steps
                // and commands act on them.
                CS.CurrentChildItem = miDtl.DetailLink;
                CS.CurrentParentItem = miDtl.GetComboMealParent().DetailLink;
            }
          
            // A side is redirected to its meal parent when the meal is sized or the side may not
            // be resized alone, so the whole meal changes size together.
            if (!miDtl.IsComboMealParent)
            {
                DbMenuItemDetail mealParent = miDtl.GetComboMealParent();
                if (mealParent != null)
                {
                    if (mealParent.IsSizedComboMeal || !mealParent.ComboSideResizable)
                    {
                        miDtl = mealParent;
                    }
                }
            }
          
            if (miDtl.IsComboMealParent)
            {
                ResizeEntireMeal(miDtl);
            }
            else
            {
                CommandResult result = ResizeMainOrSide(miDtl);
                if (result.IsFailed && mFirstError == null)
                {
                    mFirstError = result;
                }
            }
            
            // Repeated sides of the meal are consolidated after any change. The whole check is
            // re-sorted if a full sort is already pending; otherwise only this item's top-level
            // parent is re-sorted and redrawn.
            ConsolidateIdenticalSides(miDtl);
            if (mAnyChanges && !CS.DoSortCheckDetail)
            {
                CS.SortSingleMenuItemAndUpdateCheckDetailArea(
                        miDtl.GetTopLevelParent() as DbMenuItemDetail);
            }
        }

        private void ConsolidateIdenticalSides(DbMenuItemDetail miDtl)
        {
            if (mAnyChanges)
            {
                ComboMealsHelper.ConsolidateComboMealRepeatedSides(OP, miDtl.GetComboMealParent());
            }
        }

        private void ResizeEntireMeal(DbMenuItemDetail miDtl)
        {
            // Each side is resized independently; a failing side keeps the first error but does
            // not stop the others.
            foreach (DbMenuItemDetail subItem in miDtl.ComboSides)
            {
                CommandResult cmdRes = ResizeMainOrSide(subItem);
                if (cmdRes.IsFailed && mFirstError == null)
                {
                    mFirstError = cmdRes;
                }
            }

            // The size is written to the parent and to every side only for a sized meal, and only
            // once some resize in this command has succeeded.
            if (mAnyChanges &&
                miDtl.IsSizedComboMeal)
            {
                miDtl.ComboMealSize = (short)mSize;

                foreach (DbMenuItemDetail subItem in miDtl.ComboSides)
                {
                    subItem.ComboMealSize = (short)mSize;
                }
            }
        }

        private CommandResult ResizeMainOrSide(DbMenuItemDetail miDtl)
        {
            // The item's current combo group is read by its ComboMealAltGroupNumber within the
            // current RVC id; without it the item cannot be matched to a size.
            DbComboGroup oldGroup = DS.ReadComboGroupByNum(
                                        (int)OP.CurrentWsRvcId,
                                        miDtl.ComboMealAltGroupNumber);

            if (oldGroup == null)
            {
                return new CommandResult(EErrorIds.MI_NOT_FOUND_IN_COMBO_MEAL);
            }

            DbComboGroupMenuItem oldGroupMenuItem = 
                    ComboMealsHelper.ReadComboMenuItem(OP, oldGroup, miDtl);
            if (oldGroupMenuItem == null)
            {
                return new CommandResult(EErrorIds.MI_NOT_FOUND_IN_COMBO_MEAL);
            }

            // An item with a manual discount, or one that affects a service charge, is refused
            // before any size lookup, so its price stays untouched.
            if (miDtl.HasManualDiscount)
            {
                return new CommandResult(EErrorIds.ITEM_AFFECTED_BY_DISCOUNT);
            }

            if(miDtl.AffectsServiceCharge(
                CS.GuestCheck))
            {
                return new CommandResult(EErrorIds.SERVICE_CHARGE_AFFECTED);
            }

                      
            int newMainLevel;
            int newSubLevel;
            DbComboGroupMenuItem newGroupMenuItem;
            COMBO_MEAL_SIZE size;

            // GetResizeInformation finds the target levels and group item, and
            // ReadNewMenuItemInformation finds the definition and class for them; UpdateComboSide
            // changes the item only when both succeed.
            CommandResult cmdRes = GetResizeInformation(
                    miDtl, oldGroupMenuItem, out size, out newMainLevel, 
                    out newSubLevel, out newGroupMenuItem);
            if (cmdRes.IsFailed)
            {
                return cmdRes;
            }
            
            DbMenuItemDefinition miDef;
            DbMenuItemClass miClass;
          
            cmdRes = ReadNewMenuItemInformation(miDtl,
                    newMainLevel, newSubLevel, newGroupMenuItem,
                    out miDef, out miClass);

            if (cmdRes.IsFailed)
            {
                return cmdRes;
            }

            return UpdateComboSide(
                    miDtl, oldGroupMenuItem, size, newMainLevel, newSubLevel, 
                    newGroupMenuItem, miDef, miClass);
        }
        
        private CommandResult ReadNewMenuItemInformation(DbMenuItemDetail miDtl,
            int mainLevel, int subLevel, DbComboGroupMenuItem newGroupMenuItem,
            out DbMenuItemDefinition miDef, out DbMenuItemClass miClass)
        {
            miClass      = null;
            miDef        = null;
            // The new group item names a menu item master. The definition chosen is the first of
            // that master in the current RVC whose MainLevels and SubLevels bit sets both contain
            // the target levels.
            DbMenuItemMaster miMaster = 
                    DS.ReadMenuItemMasterByNum(newGroupMenuItem.MenuItemMasterObjNum);
            
            if (miMaster == null)
            {
                return new CommandResult(EErrorIds.MI_NOT_FOUND_IN_COMBO_MEAL);
            }

            foreach (DbMenuItemDefinition def in DS.ReadMenuItemDefsByMaster((int)OP.CurrentWsRvcId, miMaster.MenuItemMasterID))
            {
                if (def.MainLevels.CheckBit(mainLevel) && def.SubLevels.CheckBit(subLevel))
                {
                    miDef = def;
                    // The chosen definition is tagged with its master's object number.
                    miDef.MiMasterObjNum = miMaster.ObjectNumber;
                    break;
                }
            }

            if (miDef == null)
            {
                return new CommandResult(EErrorIds.MI_NOT_FOUND_IN_COMBO_MEAL);
            }

            miClass = DS.ReadMenuItemClassByNum((int)OP.CurrentWsRvcId,
                                                miDef.MenuItemClassObjNum);

            if (miClass == null)
            {
                return new CommandResult(EErrorIds.MI_NOT_FOUND_IN_COMBO_MEAL);
            }
            
            // Combo meal eligibility is checked again only when the resize switches to a different
            // master; keeping the same master skips the check.
            if ((int)miDef.MenuItemMasterID != miDtl.MiDefMasterId)
            {
                CommandResult cmdRes = ComboMealsHelper.MenuItemOkForComboMeal(miDef, miClass);
                if (cmdRes.IsFailed)
                {
                    OpsLogger.LogDetailFlow(() => "Combo Meals: Resized menu item not valid");
                    return cmdRes;
                }
            }
            
            return CommandResult.Success;
        }
        
        private CommandResult UpdateComboSide(DbMenuItemDetail miDtl,
            DbComboGroupMenuItem oldGroupMenuItem,
            COMBO_MEAL_SIZE size, int mainLevel, int subLevel,
            DbComboGroupMenuItem newGroupMenuItem, DbMenuItemDefinition miDef,
            DbMenuItemClass miClass)
        {
            // A zero ComboMealSize is left as it is, so an item that never carried a size does not
            // get one here.
            if (miDtl.ComboMealSize != 0)
            {
                miDtl.ComboMealSize = (short)size;
            }
            
            miDtl.MainMenuLvlIndex = (short)mainLevel;
            miDtl.SubMenuLvlIndex  = (short)subLevel;
            
            // The menu item counts as changed when the new size maps to a different combo group
            // detail or to a different quantity.
            bool miChanged = oldGroupMenuItem.ComboGroupDetailID != newGroupMenuItem.ComboGroupDetailID ||
                             oldGroupMenuItem.Quantity != newGroupMenuItem.Quantity;
            
            // The count is scaled by the quantity ratio using integer division. Numerator 4 with
            // old quantity 2 and new quantity 3 gives 4 / 2 * 3 = 6; numerator 3 with old 2 and
            // new 4 gives 1 * 4 = 4. An old quantity of 0 keeps the numerator and avoids dividing
            // by zero.
            int numerator = miDtl.Numerator;
            if (oldGroupMenuItem.Quantity != 0 &&
                oldGroupMenuItem.Quantity != newGroupMenuItem.Quantity)
            {
                numerator = (miDtl.Numerator / oldGroupMenuItem.Quantity) * newGroupMenuItem.Quantity;
            }

            if (miChanged)
            {
                int dummy = 0;
                // The special count of the new definition is updated with the scaled numerator. On
                // failure this returns, with ComboMealSize and the menu levels already set above.
                CommandResult cmdRes = Update.UpdateMiSpecialCount(OP, miDef, numerator, out dummy);
                if (cmdRes.IsFailed)
                {
                    return cmdRes;
                }

                MenuItemAvailabilityFunctions.UpdateOneMenuItemStatus(new MenuItemSummaryEntry(miDef), OP);
            }

            // Runs for the existing item whether or not the menu item changed, before the count is
            // adjusted.
            Update.RestoreMiSpecialCountPlusChildren(OP, miDtl);
            
            if (numerator != miDtl.Numerator)
            {
                miDtl.SetCount(numerator);
            }
            
            // Only a switch to another combo group detail replaces the class and definition. It
            // also gives the item a new DetailLink and refreshes its ids, itemizers, tax rates,
            // names and translations.
            if (oldGroupMenuItem.ComboGroupDetailID != newGroupMenuItem.ComboGroupDetailID)
            {
                miDtl.Set(miClass);
                miDtl.Set(miDef);
                miDtl.DetailLink = OP.CheckSession.GuestCheck.Detail.NextItemId();
                miDtl.MiObjNum = newGroupMenuItem.MenuItemMasterObjNum;
                miDtl.SetMasterIDsAndObjNums(DS, (int)OP.CurrentWsRvcId);
                miDtl.SetItemizerIndexesAndOriginalTaxRates(OP.CurrentWsRvcId, DS);
                miDtl.SetExpandedName(OP.CurrentLangId, CS.RvcDesc, CS.RvcConfig, DS, miDtl.Name2OnTs, miDtl.Name3OnTs);
                MenuItemOrderer.SetTranslations(CS, miDtl, DS);
            }

            // The price is taken at the sub level or the main level according to MapPriceToSublvl,
            // and the prep cost is written straight into the item. Total is the item's Numerator
            // after SetCount times that price, rounded to the check's base currency decimals.
            int sidePriceIndex = miDtl.MapPriceToSublvl ? miDtl.SubMenuLvlIndex : miDtl.MainMenuLvlIndex;
            decimal sidePrice = ComboMealsHelper.GetSidePriceAndPrepCost(OP, 
                                       newGroupMenuItem.ComboGroupDetailID, sidePriceIndex,
                                       miDtl.ComboMealSideId, out miDtl.ComboMealSidePrepCost);
            miDtl.Total = CurrencyUtil.RoundCurrency(miDtl.Numerator * sidePrice, OP.CheckSession.BaseCurrencyDp);
            ComboMealsHelper.OptionallyOverridePrintClass(newGroupMenuItem, miDtl);
            mAnyChanges = true;
            
            return CommandResult.Success;
        }
        
        private CommandResult GetResizeInformation(
                DbMenuItemDetail miDtl, DbComboGroupMenuItem oldGroupMenuItem, 
                out COMBO_MEAL_SIZE size, out int mainLevel, out int subLevel,
                out DbComboGroupMenuItem newGroupMenuItem)
        {
            // The command number selects one of the group item's four size columns. A number
            // outside 1 to 4 leaves level 0 and detail id 0, which ends in
            // MI_NOT_FOUND_IN_COMBO_MEAL.
            int newMainLevel = 0;
            DbKey.ComboGroupDetailID comboGroupDetailID = new DbKey.ComboGroupDetailID();
            size = COMBO_MEAL_SIZE.NotSized;

            switch (InitiatingCommand.Number)
            {
                case 1:

                    newMainLevel = oldGroupMenuItem.Size1MenuLvlIndex;
                    comboGroupDetailID = oldGroupMenuItem.Size1ComboGroupDetailID;
                    size = COMBO_MEAL_SIZE.Size1;
                    break;

                case 2:

                    newMainLevel = oldGroupMenuItem.Size2MenuLvlIndex;
                    comboGroupDetailID = oldGroupMenuItem.Size2ComboGroupDetailID;
                    size = COMBO_MEAL_SIZE.Size2;
                    break;

                case 3:

                    newMainLevel = oldGroupMenuItem.Size3MenuLvlIndex;
                    comboGroupDetailID = oldGroupMenuItem.Size3ComboGroupDetailID;
                    size = COMBO_MEAL_SIZE.Size3;
                    break;

                case 4:

                    newMainLevel = oldGroupMenuItem.Size4MenuLvlIndex;
                    comboGroupDetailID = oldGroupMenuItem.Size4ComboGroupDetailID;
                    size = COMBO_MEAL_SIZE.Size4;
                    break;
            } 

          
            // Levels default to the item's current ones, so a size held on another group item
            // keeps the current levels.
            mainLevel          = miDtl.MainMenuLvlIndex;
            subLevel           = miDtl.SubMenuLvlIndex;
            newGroupMenuItem   = null;
                      
            // When a size has both a detail id and a level index, the detail id takes precedence.
            if ((int)comboGroupDetailID != 0)
            {
              // Present size on a separate ComboGroupMenuItem
              newGroupMenuItem = DS.ReadComboGroupMenuItemByID(
                                      (int)OP.CurrentWsRvcId,
                                      comboGroupDetailID);
              
              // The referenced group item must exist in the current RVC.
              if (newGroupMenuItem == null)
              {
                    return new CommandResult(EErrorIds.MI_NOT_FOUND_IN_COMBO_MEAL);
              }
            }
            else if (newMainLevel != 0)
            {
                // Present size as larger portion within the same ComboGroupMenuItem
                int defLevel = miDtl.MapPriceToSublvl ? miDtl.SubMenuLvlIndex : miDtl.MainMenuLvlIndex;
                // Example: MapPriceToSublvl false, MainMenuLvlIndex 1, Size2MenuLvlIndex 2 and
                // command 2 give mainLevel 2 with the same group item. An item already at level 2
                // stops with ALREADY_THIS_SIZE_OR_SIDE_ALREADY_SET.
                if (newMainLevel == defLevel)
                {
                    return new CommandResult(EErrorIds.ALREADY_THIS_SIZE_OR_SIDE_ALREADY_SET);
                }
                        
                if (miDtl.MapPriceToSublvl)
                {
                    subLevel = newMainLevel;
                }
                else
                {
                    mainLevel = newMainLevel;
                }
                        
                newGroupMenuItem = oldGroupMenuItem;
            }
            else
            {
                // With neither a detail id nor a level set up for this size, the item has no such
                // size.
                return new CommandResult(EErrorIds.MI_NOT_FOUND_IN_COMBO_MEAL);
            }

            return CommandResult.Success;
        }
    }
}
