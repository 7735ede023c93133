/*
 * Provides three command handlers for navigating menus while items are ordered, all sharing the
 * selection state held in CS. CustomMenuLevel switches a menu level's active index. It handles
 * re-press revert, then tries a parent group switch and master group ordering, and restores the
 * previous index if either fails. DetailSelected reacts to taps on check detail lines by updating
 * CS.CurrentParentItem and CS.CurrentChildItem, with rules for combo locks, hold toggling,
 * discounts and seat labels. It records menu item classes that PostCommand then uses to pick the
 * next page or a condiment popup. ItemDone finishes the current item through MenuItemOrderer and
 * raises the extensibility events.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using Elmetor.Ops.Communications;
using Elmetor.PosCore.Checks;
using Elmetor.Ops.ComboMeal;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.Ops.Operations;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.Common.Classes;
using SimphonyUtilities.Common;
using Elmetor.Ops.State;
using System.Linq;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// The initiating command's Number selects the menu level object and its Index selects the
    /// entry to activate.
    /// </summary>
    internal class CustomMenuLevel : CommandHandlerBase
    {
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override bool RestoreMenuLevelsOnFailure()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            // With a check open, the transaction must be fully started and idle. Without one, a
            // cashier must be active. Credit card posting blocks the command in both cases.
            if (CS.GuestCheck.CheckTransactionIsActive)
            {
                return TestState(CommandHandlerBase.TestTransFullyStartedAndIdle | CommandHandlerBase.TestNotCreditCardPosting);
            }
            else
            {
                return TestState(CommandHandlerBase.TestCashierActive | CommandHandlerBase.TestNotCreditCardPosting);
            }
        }

        protected override CommandResult RunCommand()
        {
            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.DirectCondimentEntry, EAuthorizationIds.MenuSelection))
            {
                return CommandResult.Cancelled;
            }

            MenuItemOrderer.StartOperation(OP, "Change custom menu level");

            CommandResult result;

            // find menu level object
            DbMenuLevel menuLevel = CS.TransState.RvcMenuLevels.Read((int)InitiatingCommand.Number);
            if (menuLevel == null)
            {
                return new CommandResult(EErrorIds.MenuLevelNotFound);
            }

            int menuLevelIndex = (int)InitiatingCommand.Index;

            //
            // check for toggle and press revert, ie. if we are switching to the same menu level
            if (CS.GetActiveMenuLevel(menuLevel.ObjectNumber) == menuLevelIndex)
            {
                menuLevelIndex = CheckToRevertToDefault(this, menuLevel, menuLevelIndex, "CustomMenuLevel");

                if (menuLevelIndex < 0)
                {
                    return CommandResult.Success;
                }
            }

            // find the menu level entry
            DbMenuLevelEntry menuLevelEntry = menuLevel.FindByIndex(menuLevelIndex);
            if (menuLevelEntry == null)
            {
                return new CommandResult(EErrorIds.MenuLevelIndexNotFound);
            }

            // store prev menu level info in case switching to master group triggers an error
            int prevMenuLevelIndex = CS.GetActiveMenuLevel(menuLevel.ObjectNumber);

            // switch active menu level to the specified one
            CS.SetActiveMenuLevel(menuLevel.ObjectNumber, menuLevelEntry.MenuLvlIndex);
            // Only writes a log line when logging is enabled; it does not change any state.
            SettingMenuLevel(this, menuLevel, "CustomMenuLevel", menuLevelEntry.MenuLvlIndex);

            // SR 27519 - menu-level-based navigation

            // check to see if this menu level is linked to a parent (signals that we're switching groups)
            result = MenuItemOrderer.CheckToSwitchParentByLevel(this, menuLevel, menuLevelEntry.MenuLvlIndex);

            // If the parent group switch fails, the previous index is restored before returning,
            // so the active level matches what was active before the press.
            if (result.IsFailed)
            {
                CS.SetActiveMenuLevel(menuLevel.ObjectNumber, prevMenuLevelIndex);
                SettingMenuLevel(this, menuLevel, "CustomMenuLevel", prevMenuLevelIndex);
                return result;
            }

            result = MenuItemOrderer.CheckToOrderMasterGroupByLevel(this, menuLevel, menuLevelEntry.MenuLvlIndex);

            // The same restore happens when master group ordering fails, and the failure is logged
            // first.
            if (result.IsFailed)
            {
                LogMasterGroupFailure(this, menuLevel, "CustomMenuLevel", result);

                CS.SetActiveMenuLevel(menuLevel.ObjectNumber, prevMenuLevelIndex);
                SettingMenuLevel(this, menuLevel, "CustomMenuLevel", prevMenuLevelIndex);
                return result;
            }

            // Set only after both checks succeed, so a failed switch never leaves the override
            // flag on.
            CS.TF_OVERRIDE_MENU_LVL = true;

            // While an inquiry line flag is active, the handler moves to AssembleLine so that the
            // inquiry continues with the next entry.
            if (CS.LineFlags.InquireActive())
            {
                TransState = ETransState.AssembleLine;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Logging helper shared with other origins. A null menuLevel gives a shorter message
        /// without the level's name and number.
        /// </summary>
        internal static void SettingMenuLevel(CommandHandlerBase parent, DbMenuLevel menuLevel, string origin, int index)
        {
            if (MenuItemOrderer.LogEnabled)
            {
                if (menuLevel != null)
                {
                    MenuItemOrderer.Log(parent.OP, origin + " - setting menu level : " + menuLevel.Name.ToString() + " (" + menuLevel.ObjectNumber + "), to " + index);
                }
                else
                {
                    MenuItemOrderer.Log(parent.OP, origin + " - setting menu level to " + index);
                }
            }
        }

        /// <summary>
        /// Writes the failure with the level's name, number and result text only when logging is
        /// enabled.
        /// </summary>
        internal static void LogMasterGroupFailure(CommandHandlerBase parent, DbMenuLevel menuLevel, string origin, CommandResult result)
        {
            if (MenuItemOrderer.LogEnabled)
            {
                MenuItemOrderer.Log(parent.OP, origin + " - failed trying to order master group by level: " + menuLevel.Name.ToString() + " (" + menuLevel.ObjectNumber + "), error: " + result.ToLogString());
            }
        }

        /// <summary>
        /// Decides which index a re-press selects. It returns -1 when the level does not revert on
        /// re-press. Menu item levels take the first default main menu level of the revenue center,
        /// sub menu levels the first default sub menu level, and other levels their own default
        /// entry. If no default exists, newIndex is returned unchanged and the caller reapplies the
        /// same index. For example, re-pressing index 3 on a plain level whose default entry has
        /// index 1 returns 1.
        /// </summary>
        internal static int CheckToRevertToDefault(CommandHandlerBase parent, DbMenuLevel menuLevel, int newIndex, string origin)
        {
            if (!menuLevel.RePressRevertsToDefault)
            {
                if (MenuItemOrderer.LogEnabled)
                {
                    MenuItemOrderer.Log(parent.OP, origin + " - menu level already active, nothing changed");
                }
                return -1;
            }

            String pressRevertsMessage = origin + " - re-press will revert to default";

            // KDS06INT-4467 - Ensure the revert happens when you press it directly from a group of main menu items

            if (menuLevel.MenuLevelType == MenuLevelType.MenuItem)
            {
                foreach (DbMainMenuLevel mainMenu in parent.DS.ReadMainMenuLevels(parent.CS.RvcConfig.RevCtrID))
                {
                    if (mainMenu.Default)
                    {
                        MenuItemOrderer.Log(parent.OP, pressRevertsMessage);
                        return mainMenu.MenuLvlIndex;
                    }
                }
            }
            else if (menuLevel.MenuLevelType == MenuLevelType.SubMenu)
            {
                foreach (DbSubMenuLevel subMenu in parent.DS.ReadSubMenuLevels(parent.CS.RvcConfig.RevCtrID))
                {
                    if (subMenu.Default)
                    {
                        MenuItemOrderer.Log(parent.OP, pressRevertsMessage);
                        return subMenu.MenuLvlIndex;
                    }
                }
            }
            else
            {
                DbMenuLevelEntry default_entry = menuLevel.FindDefault();

                if (default_entry != null)
                {
                    MenuItemOrderer.Log(parent.OP, pressRevertsMessage);
                    return default_entry.MenuLvlIndex;
                }
            }
            if (MenuItemOrderer.LogEnabled)
            {
                MenuItemOrderer.Log(parent.OP, origin + " - re-press could not find default");
            }
            return newIndex;
        }
    }


    /// <summary>
    /// Tapping a line makes its parent item the current item. PostCommand then navigates using the
    /// menu item class recorded while the links were updated.
    /// </summary>
    internal class DetailSelected : CommandHandlerBase
    {
        /// <summary>
        /// Class whose next page PostCommand opens. It is set by GetParentDetailSetInternalMiClass
        /// and may be the combo parent's class.
        /// </summary>
        private DbMenuItemClass _dbMiClassForNextPage;
        /// <summary>
        /// Always the current parent's own class. PostCommand checks it for required condiments to
        /// decide whether to open the popup page.
        /// </summary>
        private DbMenuItemClass _dbMiClassForPopupCond;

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
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {            
            // find the currently selected parent detail item
            CheckDetailItem currentParentDetailItem = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentParentItem);

            // find detail link info for clicked detail item
            int detailLinkPressed = (int)InitiatingCommand.Number;

            bool allowProcessing;
            
            // A link of 0 means the tap did not hit an item line. In seat view, a seat label
            // changes the current seat and re-sorts the detail. Any other such tap clears the
            // selection through UpdateLinks(0, 0).
            if (detailLinkPressed == 0)
            {
                if (OP.OpsContext.ViewBySeat && InitiatingCommand.Data is object[])
                {
                    object[] results = InitiatingCommand.Data as object[];

                    if (results.Length > 0)
                    {
                        SortedDetailBase sortDetailItem = results[0] as SortedDetailBase;

                        if (sortDetailItem != null && (sortDetailItem.DecorationType == DecorationType.LabelBySeat))
                        {                            
                            CS.GuestCheck.SetCurrentSeat(sortDetailItem.Seat);
                            CS.DoSortCheckDetail = true;
                            return CommandResult.Success;
                        }
                    }
                }

                // clear selection
                return UpdateLinks(0, 0);
            }
            
            // find detail link info for clicked detail item
            CheckDetailItem clickedDetailItem = CS.GuestCheck.Detail.GetItemFromDetailLink(detailLinkPressed);

            if (clickedDetailItem == null)
            {
                return new CommandResult(EErrorIds.DetailLinkNotFound, detailLinkPressed);
            }



            // While the current parent is locked, only that parent or one of its direct children
            // may be tapped. Anything else is refused, and the detail is re-sorted so the tapped
            // line loses its highlight.
            if ((currentParentDetailItem != null) && currentParentDetailItem.Locked)
            {
                allowProcessing =
                    (clickedDetailItem.IsParentItem && (currentParentDetailItem == clickedDetailItem))
                    		|| (!clickedDetailItem.IsParentItem 
                            		&& (currentParentDetailItem == clickedDetailItem.Parent));
                if (!allowProcessing)
                {
                    OP.ShowError(EErrorIds.ItemPartOfCombo, (currentParentDetailItem as DbMenuItemDetail).ExpandedName);

                    // need to sort the check to turn off the hightlight
                    CS.SortCheckDetail();
                    return CommandResult.Cancelled;
                }
            }

            //
            // if we are placing items on hold then let the user toggle the hold status
            if (CS.TF_HOLD_ACTIVE && clickedDetailItem is DbMenuItemDetail && !((DbMenuItemDetail)clickedDetailItem).Cndmnt)
            {
                DbMenuItemDetail miDetail = clickedDetailItem as DbMenuItemDetail;

                if (miDetail.PreventHold)
                {
                    OP.ShowError(EErrorIds.CanceledHoldItem);

                    return CommandResult.Cancelled;
                }

                miDetail.AutoFireTime = DateTime.MinValue;
                miDetail.SetItemHoldStatus(!miDetail.OnHold);

                UpdateLinks(detailLinkPressed, detailLinkPressed);
                CS.DoSortCheckDetail = true;
                OP.CheckDetailChanged = true;
                return CommandResult.Success;
            }
            
            // A discount line is routed to ProcessDiscount so that the discounted menu item can
            // become the selected parent.
            if (clickedDetailItem is DbDiscountDetail)
            {
                // if this comps an mi, we'd like the mi to be the access grid location
                return ProcessDiscount(clickedDetailItem as DbDiscountDetail);
            }
            
            // A line with no parent is itself a parent, so it becomes both parent and child. A
            // child line selects its parent and itself.
            if (clickedDetailItem.Parent == null)
            {
                // mi child line is clicked on
                return UpdateLinks(detailLinkPressed, detailLinkPressed);
            }
            
            return UpdateLinks(clickedDetailItem.Parent.DetailLink, detailLinkPressed);
        }


        /// <summary>
        /// Runs after the command and navigates unless the recorded class disables navigation. If
        /// the current item's class has required condiments, the popup page comes from that class
        /// or, when the class has 0, from the revenue center setting. A page above 0 opens as a
        /// popup. Before that, the next-page class is stored on OP only if none is stored yet, and
        /// HTML displays add the page to the page trail. Otherwise the next page for the recorded
        /// class is opened, which may be null.
        /// </summary>
        protected override void PostCommand()
        {
            if (_dbMiClassForNextPage == null || !_dbMiClassForNextPage.DisableNavigation)
            {
                if (_dbMiClassForPopupCond != null)
                {
                    if (_dbMiClassForPopupCond.AnyRequiredCondiments())
                    {
                        //
                        // go to the popup page
                        int pageObjNum = _dbMiClassForPopupCond.PopupCondEditPageObjNum;
                        if (pageObjNum == 0)
                        {
                            pageObjNum = CS.RvcParm.General.PopupCondEditPageObjNum;
                        }

                        if (pageObjNum > 0)
                        {
                            if (OP.popupStoredMiClass == null)
                            {
                                OP.popupStoredMiClass = _dbMiClassForNextPage;
                            }

                            if (OP.ApplicationContext.GetDisplayType() == DisplayType.HTML)
                            {
                                OP.AddToPageTrail(pageObjNum, "");
                            }

                            OP.ApplicationContext.DisplayPopupPage(pageObjNum, true);
                            return;
                        }
                    }
                }
                OP.GoToNextPage(_dbMiClassForNextPage);
            }
        }
        
        /// <summary>
        /// Looks for the sorted menu item entry whose Discounts list holds this discount. The first
        /// detail line of that entry becomes the parent and the discount the child. If no entry
        /// holds it, the discount alone is selected.
        /// </summary>
        private CommandResult ProcessDiscount(DbDiscountDetail discountDetail)
        {
            //look for the owning Mi Detail base
            foreach(SortedDetailBase ds in CS.SortedDetail.List){
                //find any mi holding this discount
                foreach(CheckDetailItem cds in ds.DetailList) {
                    int tempLinkHolder = cds.DetailLink;
                    if (ds is MiSortedDetail) {
                        foreach(DscSortedDetail sd in ((MiSortedDetail)ds).Discounts) {
                            if (sd.DetailItem.DetailLink == discountDetail.DetailLink){
                                return UpdateLinks(tempLinkHolder, discountDetail.DetailLink);
                            }
                        }
                    }
                }
            }
            
            // user clicks on the discount specifically to remove it
            return UpdateLinks(discountDetail.DetailLink, discountDetail.DetailLink);
        }



        /// <summary>
        /// Changes the current parent and child links. The recorded classes are refreshed first, so
        /// PostCommand has current data even when nothing changes or the change is refused.
        /// </summary>
        private CommandResult UpdateLinks(int newParentLink, int newChildLink)
        {
            // update next page
            GetParentDetailSetInternalMiClass();

            //
            // if we are choosing the currently selected item
            // without switching to a different item then there is nothing to do
                 
            if (newParentLink == CS.CurrentParentItem && newChildLink == CS.CurrentChildItem)
            {
                MenuItemOrderer.Log(OP, "DetailSelected - new item is same as old item");
                return CommandResult.Success;
            }
            
            // Only a change of parent counts as moving. Switching children under the same parent
            // skips the move-on step.
            bool moved = (CS.CurrentParentItem != newParentLink);

            CheckDetailItem parentDetailItem = CS.GuestCheck.Detail.GetItemFromDetailLink(newParentLink);
            CheckDetailItem childDetailItem =  CS.GuestCheck.Detail.GetItemFromDetailLink(newChildLink);
            DbMenuItemDetail parentMiDetail = parentDetailItem as DbMenuItemDetail;
            DbMenuItemDetail childMiDetail = childDetailItem as DbMenuItemDetail;
            
            //
            // honor the is selectable flag on a mi class
            if (parentMiDetail != null && !parentMiDetail.IsSelectable)
            {
                return new CommandResult(EErrorIds.ItemIsNotSelectable);
            }

            if (childMiDetail != null && !childMiDetail.IsSelectable)
            {
                return new CommandResult(EErrorIds.ItemIsNotSelectable);
            }
            
            //
            // if the current item is completed then move on 
            if (moved)
            {
                // Leaving the current item is refused while a combo meal is being ordered.
                // Otherwise the current item is completed through MoveOnToNextItem, and if that
                // fails the old selection stays. In both refusals UpdateCurrentSelectedItem is set
                // so that the display redraws the unchanged selection.
                if (CS.ComboMeal.State.State == COMBO_STATE.COMBO_ORDER)
                {
                    OP.OpsContext.UpdateCurrentSelectedItem = true;
                    return new CommandResult(EErrorIds.ComboMealAvailable); //Tell the user to finish entering the combo meal
                }
                else
                {
                    CommandResult result = MenuItemOrderer.MoveOnToNextItem(this);
                    
                    if (result.IsFailed)
                    {
                        OP.OpsContext.UpdateCurrentSelectedItem = true;
                        return result;
                    }
                }
            }
            
            // The links are written only after every check above has passed, and bound levels are
            // then updated for the new item.
            CS.CurrentParentItem = newParentLink;
            CS.CurrentChildItem = newChildLink;

            // update bound levels for the newly selected item
            CS.UpdateBoundLevelsForCurrent();

            MenuItemOrderer.Log(OP, "DetailSelected - switching to {0}", newParentLink);

            // After a move the classes are recomputed for the new parent. Selecting a combo
            // component rebuilds the combo meal state. If the new parent is not a menu item, the
            // next-page class is cleared so that PostCommand does not navigate using the previous
            // item's class.
            if (moved)
            {
                // update next-page info for the newly selected item

                DbMenuItemDetail miDetail = GetParentDetailSetInternalMiClass();

                if (miDetail != null)
                {
                    if (miDetail.IsPartOfComboMeal)
                    {
                        ComboMealsLastItemVoider.RecreateComboMealStateWhenItemSelected(OP, miDetail);
                    }
                }
                else
                {
                    _dbMiClassForNextPage = null;
                }
            }

            OP.OpsContext.UpdateCurrentSelectedItem = true;
            
            //
            // notify extensibility apps of the selection
            OP.RaiseEvent(new OpsItemSelectedEventArgs());

            return CommandResult.Success;
        }
        
        /// <summary>
        /// Returns the current parent as a menu item detail, or null, in which case the next-page
        /// class is left as it was. For a combo component that is not the combo parent, the
        /// parent's class is used when it defines a next page, otherwise the item's own class. The
        /// finally block sets the popup class to the item's own class on every path that gets past
        /// the null check, including the early return.
        /// </summary>
        private DbMenuItemDetail GetParentDetailSetInternalMiClass()
        {
            _dbMiClassForPopupCond = null;
            DbMenuItemDetail mid = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentParentItem) as DbMenuItemDetail;
                
            if (mid == null)
            {
                return null;
            }

            //
            // search both the menu item class and condiment groups for a next page
            // use the combo meal parent's class when it defines a next page
            try
            {
                if (mid.IsPartOfComboMeal && !mid.IsComboMealParent)
                {
                    DbMenuItemDetail parent = mid.GetComboMealParent();

                    if (parent != null)
                    {
                        DbMenuItemClass cl = parent.GetDbMenuItemClass( OP.DataStore, OP.OpsContext.RvcID);

                        if (cl != null && cl.NextPage != 0)
                        {
                            _dbMiClassForNextPage = cl;
                            return mid;
                        }
                    }
                }

                _dbMiClassForNextPage = mid.GetDbMenuItemClass(OP.DataStore, OP.OpsContext.RvcID);
            }
            finally
            {
                _dbMiClassForPopupCond = mid.GetDbMenuItemClass(OP.DataStore, OP.OpsContext.RvcID);
            }

            return mid;
        }
    }


    /// <summary>
    /// Completes the current item so that ordering can continue.
    /// </summary>
    internal class ItemDone : CommandHandlerBase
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
            return CommandResult.Success;
        }
        
        protected override CommandResult RunCommand()
        {
            MenuItemOrderer.StartOperation(OP, "Item Done");
            // Pressing Item Done with no current item, or with a current line that is not a menu
            // item, is logged and succeeds without any change.
            if (CS.CurrentParentItem == 0)
            {
                MenuItemOrderer.Log(OP, "ItemDone pressed but no current item active");
                return CommandResult.Success;
            }

            CheckDetailItem detailItem = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentParentItem);

            if ((detailItem is DbMenuItemDetail) == false)
            {
                MenuItemOrderer.Log(OP, "ItemDone pressed but current item is not a menu item");
                return CommandResult.Success;
            }

            // A failure here returns before any event is raised.
            CommandResult result = MenuItemOrderer.MoveOnToNextItem(this);
            
            if (result.IsFailed)
            {
                return result;
            }


            // RaiseEvent returns false when a handler cancels the event. The cancellation is
            // logged and Cancelled is returned. MoveOnToNextItem has already run by this point.
            if (!OP.RaiseEvent(new OpsItemDoneEventArgs()))
            {
                OpsLogger.LogAlways("Item Done Event Name=" + detailItem.Name + " DetailLink=" + CS.CurrentParentItem + " Cancelled by Script");
                return CommandResult.Cancelled;
            }

            // Raise the item selected event for item done
            OP.RaiseEvent(new OpsItemSelectedEventArgs());


            // KDS - (status requirements - 5.2.11.2)
            CS.KdsState.ItemDone();

            CS.TF_RETURN = false;
            MenuItemOrderer.Log(OP, "ItemDone pressed and completed");
            return CommandResult.Success;
        }
    }
}
