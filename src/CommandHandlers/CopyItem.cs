namespace Elmetor.Ops.CommandHandlers
{
    using System.Linq;
    using Elmetor.Ops.ComboMeal;
    using Elmetor.Ops.Operations;
    using Elmetor.Ops.State;
    using Elmetor.PosCore.DataStore.DbRecords;
    using Elmetor.PosCore.Extensibility.Ops;

    /// <summary>
    /// Handles the case where the user selects one of the check's menu items and then
    /// presses the "Copy Item" button to duplicate the selection.
    /// </summary>
    internal class CopyItem : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee() { return false; }
        protected override bool AllowedWithNoTransaction() { return false; }
        protected override CommandResult AllowCommand() { return TestState(TestTransFullyStartedAndIdle); }

        protected override CommandResult RunCommand()
        {
            // A parent link of zero means nothing is selected on the check, so there is nothing to
            // copy.
            if (this.CS.CurrentParentItem == 0)
            {
                return new CommandResult(OpsText.EErrorIds.SELECT_ITEM_FIRST);
            }

            // The current item must be a menu item, otherwise the "Copy Item" button will not be enabled
            var currentMenuItem = this.CS.GuestCheck.Detail.GetItemFromDetailLink(this.CS.CurrentParentItem) as DbMenuItemDetail;

            if (currentMenuItem == null)
            {
                return new CommandResult(OpsText.EErrorIds.MENU_ITEM_MAKES_NO_SENSE);
            }

            // Keep track of the original selection so we can highlight the selection later
            var originalSelection = this.CS.GuestCheck.Detail.GetItemFromDetailLink(this.CS.CurrentChildItem);
            
            // Check that we can move on without error
            var result = MenuItemOrderer.MoveOnToNextItem(this);
            
            // Moving on must succeed before the copy is added, so that a failure here leaves the
            // check unchanged.
            if (result.IsFailed)
            {
                return result; // something is wrong so return the error
            }

            // Availability and the special count are checked against the original item before the
            // copy exists, so a sold-out item is refused instead of added.
            result = MenuItemAvailabilityFunctions.CheckMenuItemAvailabilityAndUpdateSpecialCount(this.OP, currentMenuItem);

            if (result.IsFailed)
            {
                return result;
            }
            
            // Add a copy of the currently selected item to the check and add to KDS
            var newMenuItem = this.CS.GuestCheck.AddCopyOfParentItem(currentMenuItem);

            // Fees need to be added separately
            MenuItemFeesHelper.AddMenuItemFeesToParentAndChildren(this.OpsProcessor, newMenuItem);
            
            // fake KDS void / Fire to add the new line
            this.CS.KdsState.UpdateOnVoid(newMenuItem);

            // These flags ask for discounts, totals and sort order to be recomputed after the
            // command, since the check now holds a new line.
            this.CS.AddAutomaticDiscounts = true;
            this.CS.DoCalculateTotals = true;
            this.CS.DoSortCheckDetail = true;
            
            // Set the current selection to that cloned item
            if (originalSelection == null)
            {
                // With no child selected, the parent itself is the item whose copy gets selected.
                originalSelection = currentMenuItem;
            }

            // CopiedToLink on the original points at its copy, which lets the selection move to
            // the matching line on the new item; this lookup is done before combo recognition
            // regroups the check.
            var newSelection = this.CS.GuestCheck.Detail.GetItemFromDetailLink(originalSelection.CopiedToLink);
            
            /*
                In the case of combo's, adding a copy will trigger the combo step up
                (or possibly apply meal) - so we need to make sure we group the combo and then update
                the new menu item for selection
                */
            if (AutoComboRecognition.RunAutoComboCheckIfNeeded(this.OP))
            {
                // Was this then added to a combo - if so, get the last menu item on the check
                var lastMenuItemOnCheck = this.CS.GuestCheck.Detail.GetActiveMenuItemList().Reverse().FirstOrDefault();
                
                // Combo recognition may regroup the copy, so the last active menu item on the
                // check is taken as the new parent; if it is not a menu item, the added copy is
                // kept.
                if (lastMenuItemOnCheck is DbMenuItemDetail)
                {
                    // Relink the new item with the combo met flag
                    newMenuItem = lastMenuItemOnCheck as DbMenuItemDetail;
                }
            }

            this.CS.CurrentParentItem = newMenuItem.DetailLink;
            // If the copied child could not be found, the new parent is selected as its own child.
            this.CS.CurrentChildItem = newSelection != null ? newSelection.DetailLink : this.CS.CurrentParentItem;
            this.CS.UpdateBoundLevelsForCurrent();

            this.OP.LastAction = new ActionMenuItem(this.OP.Text, false, newMenuItem, newMenuItem.Name, this.CS.BaseCurrencyDp, this.OP.OpsNumberFormatInfo);

            this.OP.RaiseEvent(new OpsItemSelectedEventArgs());

            return CommandResult.Success;
        }
    }
}
