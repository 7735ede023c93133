using System;
using System.Collections.Generic;

using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.FunctionLibrary;
using Elmetor.PosCore.Text;

using Elmetor.Ops;
using Elmetor.Ops.ComboMeal;
using Elmetor.Ops.State;
using Elmetor.Ops.Operations.Check;
using Elmetor.Ops.Operations;

using OpsProc = Elmetor.Ops.OpsProcessor;
using Elmetor.PosCore.Checks;
using System.Windows.Media.Converters;
using EMC.Data.Constants;
using OpsStrings = Elmetor.PosCore.FunctionLibrary.OperationStrings;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Lets staff pick already-ordered menu items and hands them to automatic combo recognition,
    /// with confirmation and meal choices shown.
    /// </summary>
    internal class ComboMultiSelect : ComboMealBase
    {
        // Logically dependent on GuestCheck.TotalDue so save off before bulk order logic.
        private SavedTransactionState mTransactionState = new SavedTransactionState();

        protected override CommandResult RunCommand()
        {
            // Turn off bulk ordering. This command handler brings up a menu with multiple selections. Bulk ordering
            // doesn't work the allow the reset of a multi-select menu attempt to be completed successfully.
            CS.ComboMeal.State.AllowBulkOrder = false;

            // The transaction state is saved before any combo work runs, because the logic below
            // can change check totals that the saved state depends on.
            mTransactionState.Save(CS);
            CommandResult retResult = Execute();
            if (retResult.IsFailed)
            {
                // Failed means to abort rather than just let the function assume it's default values.
                CS.ComboMeal.ResetComboMealStatus();
                return retResult;
            }
            // Restore happens only on success; on failure the combo status is reset instead and
            // the saved state is left unused.
            mTransactionState.Restore(CS);

            return CommandResult.Success;
        }

        protected CommandResult Execute()
        {
            // Setup the request for item selection.
            var request =
                new OpCheckDetailSelectionRequest(new TransTextString(OpsText.ETitlesIds.COMBOMEAL, OP.Text),
                                                      new TransTextString(OpsText.ETitlesIds.SELECTITEMDISPLAYPROMPT, OP.Text),
                                                      OpsCommandType.None,
                                                      false);

            // Sort and consolodate the list of items to be display in the dialog.
            SortAndConsolidateParameters options = SetSortParameters();
            var sorter = new CheckDetailSorter();
            sorter.CheckDetailFormatOverride = CS.SortedDetail.CheckDetailFormatOverride;
            
            List<SortedDetailBase> sortedList;
            // The sorter fills sortedList through the out parameter; the null argument is passed
            // as the sorter expects and the list is filtered below.
            sorter.Sort(options, CS.GuestCheck, null, CS.BaseCurrencyDp, out sortedList, CS.OpsProc.OpsNumberFormatInfo);

            // Only display combo meal qualifying items.
            for (int i = 0; i < sortedList.Count; i++)
            {
                DbMenuItemDetail item = sortedList[i].DetailItem as DbMenuItemDetail;
                if (item == null)
                {
                    // Removing while walking forward means the index is stepped back so the next
                    // element, now shifted into slot i, is not skipped.
                    sortedList.RemoveAt(i);
                    i--;
                    continue;
                }
                // Only menu items flagged as usable in auto combo meals stay in the list shown to
                // the user.
                if (!item.CanBeUsedInAutoComboMeal)
                {
                    sortedList.RemoveAt(i);
                    i--;
                }
            }

            // If nothing qualifies then bye-bye!!
            if (sortedList.Count == 0)
            {
                return new CommandResult(OpsText.EErrorIds.NOQUALIFYINGITEMS);
            }

            request.Check = new SortedCheckDetail(OP.OpsNumberFormatInfo);
            request.Check.PopulateParentsFromSortedList(sortedList);

            // Customize the dialog to present an "OK" button instead of the default "Cancel".
            request.ButtonText = OP.GetOpsText(OpsText.EDialogIds.OK_BUTTON);

            // Show the item list and get the user selected items.
            List<int> selectedItemLinks = OP.RunRequest(request);

            // An empty selection is read as the user cancelling, not as an error.
            if (selectedItemLinks.Count == 0)
            {
                // User pressed "Cancel".
                return CommandResult.Cancelled;
            }

            // Build the list of selected items.
            List<DbMenuItemDetail> selectedItems = new List<DbMenuItemDetail>();
            foreach(int link in selectedItemLinks)
            {
                // A link that no longer resolves to a menu item detail is silently dropped, so
                // this list can end up shorter than the selection.
                DbMenuItemDetail detail = CS.GuestCheck.Detail.GetItemFromDetailLink(link) as DbMenuItemDetail;
                if (detail != null)
                {
                    selectedItems.Add(detail);
                }
            }

            // No items selected - I quit
            if (selectedItems.Count == 0)
            {
                return new CommandResult(OpsText.EErrorIds.NOQUALIFYINGITEMS);
            }

            // Use the automatic combo meal facility to locate the matches for all of the combo parent or group items
            // found. Bring up the user interface for the match selection process.
            return new AutoComboRecognition(OP) { ConfirmationRequired = true, ShowMealChoices = true}.Execute(null, selectedItems);
        }

        /// <summary>
        /// Display sort settings that keep only live menu items: voided items, containers, coupons,
        /// fees and items already in combo meals are masked out; prior-round condiments stay.
        /// </summary>
        private SortAndConsolidateParameters SetSortParameters()
        {
            var options = new SortAndConsolidateParameters();

            options.SetForDisplay(CS.RvcParm, false, false);

            options.ViewBySeat = false;
            options.ViewByCourse = false;

            options.Sorting.SortPreviousRoundsOnly = false;

            options.Masking.IncludeMenuItemsOnly = true;
            options.Masking.ExcludeVoidedItems = true;
            options.Masking.ExcludeContainers = true;
            options.Masking.ExcludePreviousRoundCondiments = false;
            options.Masking.ExcludeDiscountCoupons = true;
            options.Masking.ExcludeComboMeals = true;
            options.Masking.IncludeFees = false;

            return options;
        }
    }
}
