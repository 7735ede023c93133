/*
 * Drives a split-check screen in which the first tray (SplitCheckItem1) is the hub: selected rows
 * move from it to another tray, or from another tray back to it. ProcessCommand turns UI operation
 * commands into moves, tray removal, splitting one unit off an item, and tray paging.
 * MoveCheckDetail does each transfer: it strips automatic discounts, moves rows and their
 * discounts, recombines, recomputes discounts and totals, re-sorts both trays and picks a new
 * selection. SourceKey is the shared state naming the tray whose selection is acted on, so callers
 * set it before moving and UpdateUI reads it to set button states. UpdateTrays runs after tray
 * changes to keep one spare empty tray, and PATTData is a separate JSON-mapped record.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Elmetor.PosCore;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Transaction;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.Operations.Check
{
    /// <summary>
    /// SplitCheck variant for editing trays; rows move only between tray 1 and one other tray at a
    /// time, and the buttons are enabled to match that rule.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Align with the existing way of things")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Diposed in base class")]
    internal class EditTray : SplitCheck
    {
        #region Constructor

        /// <summary>
        /// EditTray Constructor
        /// </summary>
        /// <param name="OP">OpsProcessor</param>
        /// <param name="splitType">SplitType</param>
        /// <param name="hasAutoDiscount">AutoDiscount</param>
        /// <param name="isSuccess">Whether the operation succeed</param>
        public EditTray(OpsProcessor OP, SplitType splitType, bool hasAutoDiscount, out bool isSuccess, bool isMobile) :
            base(OP, splitType, hasAutoDiscount, out isSuccess, isMobile)
        {
            //Current tray will be in the first place and it should be selected with last item as default
            if (SplitCheckItem1.SortedDetail.List.Count > 0)
            {
                // Preselects the last row of tray 1 so the screen opens with a selection;
                // SelectedParents holds that row's DetailLink as text.
                SplitCheckItem1.SelectedParents = SplitCheckItem1.SortedDetail.List.Last().DetailItem.DetailLink.ToString();
                // SourceKey must be set before UpdateUI, which returns at once when it is null.
                SourceKey = SplitCheckItem1.CheckID;
                SplitCheckItem1.SelectedSortedDetails.Add(SplitCheckItem1.SortedDetail.List.Last());
                // Computes the split and move button states for the default selection.
                UpdateUI();
            }

            // Adds or removes empty trays so exactly one spare empty tray is offered.
            UpdateTrays();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Backing field for IsEnableSplitButton, written only by UpdateUI.
        /// </summary>
        bool _IsEnableSplitButton;

        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get
            {
                // Looked up on every read, so the text follows OP.CurrentLangId if the language
                // changes.
                return new TransTextString(OpsText.EEditTrayDialogIds.Description, OP.Text).GetString(OP.CurrentLangId);
            }
        }

        /// <summary>
        /// EditTrayTitle
        /// </summary>
        public string EditTrayTitle
        {
            get
            {
                // Same lookup as Description, using the dialog title text id.
                return new TransTextString(OpsText.EEditTrayDialogIds.EditTrayTitle, OP.Text).GetString(OP.CurrentLangId);
            }
        }

        /// <summary>
        /// IsEnableSplitButton
        /// </summary>
        public bool IsEnableSplitButton
        {
            get
            {
                return _IsEnableSplitButton;
            }
            set
            {
                _IsEnableSplitButton = value;
                // Raises the change notice so bound views refresh the split button.
                OnPropertyChanged("IsEnableSplitButton");
            }
        }

        /// <summary>
        /// True while the selected tray is not tray 1, so a MoveItem command sends rows back to
        /// tray 1 instead of out of it.
        /// </summary>
        private bool _IsLeftMove = false;

        public bool IsLeftMove
        {
            get
            {
                return _IsLeftMove;
            }
            set
            {
                _IsLeftMove = value;
                // Raises the change notice so the view can show the move direction.
                OnPropertyChanged("IsLeftMove");
            }
        }

        /// <summary>
        /// Enabled when tray 1 or tray 2 holds the selection, as set by UpdateUI.
        /// </summary>
        private bool _MoveButton1Enabled = false;

        public bool MoveButton1Enabled
        {
            get
            {
                return _MoveButton1Enabled;
            }
            set
            {
                _MoveButton1Enabled = value;
                OnPropertyChanged("MoveButton1Enabled");
            }
        }

        /// <summary>
        /// Enabled when tray 1 or tray 3 holds the selection.
        /// </summary>
        private bool _MoveButton2Enabled = false;

        public bool MoveButton2Enabled
        {
            get
            {
                return _MoveButton2Enabled;
            }
            set
            {
                _MoveButton2Enabled = value;
                OnPropertyChanged("MoveButton2Enabled");
            }
        }

        /// <summary>
        /// Enabled when tray 1 or tray 4 holds the selection.
        /// </summary>
        private bool _MoveButton3Enabled = false;

        public bool MoveButton3Enabled
        {
            get
            {
                return _MoveButton3Enabled;
            }
            set
            {
                _MoveButton3Enabled = value;
                OnPropertyChanged("MoveButton3Enabled");
            }
        }

        #endregion Properties

        #region ProcessCommand
        /// <summary>
        /// ProcessCommand
        /// </summary>
        /// <param name="command">OpsCommand</param>
        /// <returns>CommandResult</returns>
        public override CommandResult ProcessCommand(OpsCommand command)
        {
            // Timer ticks are handled here and never reach the base class.
            if (command.Command == OpsCommandType.Timer)
            {
                return CommandResult.Success;
            }

            if (command.Command == OpsCommandType.OperationCommand)
            {
                // For these commands Arguments carries the key of the target tray; SplitToOne
                // ignores it and works on SourceKey.
                string seatKey = command.Arguments;
                switch (command.Text)
                {
                    case "MoveItem":
                        MoveTrayItems(seatKey);
                        break;
                    case "MoveToParent":
                        MoveTrayItemsToParentTray(seatKey);
                        break;
                    case "RemoveTray":
                        RemoveTray(seatKey);
                        break;
                    case "SplitToOne":
                        SplitOutOneCheckItem(SourceKey);
                        break;
                    case "PreviousItem":
                        PreviousTray();
                        break;
                    case "NextItem":
                        NextTray();
                        break;
                    default:
                        // Operation texts not listed here fall through to the base split-check
                        // handling.
                        return base.ProcessCommand(command);
                }
            }
            else
            {
                return base.ProcessCommand(command);
            }

            // Every handled operation reports success whether or not anything moved.
            return CommandResult.Success;
        }
        #endregion

        #region PrivateMethods

        /// <summary>
        /// Moves the selected rows of the SourceKey tray into destinationkey. It returns true when
        /// nothing was done (same tray, zero split count, or empty selection) and false after a
        /// move. With allItems false, GetSplitCount supplies the quantity for a partial move, while
        /// -1 is passed on when whole rows move. isSkipCombine leaves the CombineCheckDetails step
        /// out.
        /// </summary>
        private bool MoveCheckDetail(string destinationkey, bool allItems, bool isSkipCombine)
        {
            // Moving a tray onto itself is a no-op.
            if (SourceKey == destinationkey)
            {
                return true;
            }

            SplitCheckItem destinationItem = _allChecks[destinationkey];
            SplitCheckItem sourceItem = _allChecks[SourceKey];
            if (_isAutoDiscountOn)
            {
                // Automatic discounts are removed from both checks before any row moves and found
                // again on both once the move is done.
                sourceItem.CS.RemoveCurrentRoundAutomaticDiscountsPermanently();
                destinationItem.CS.RemoveCurrentRoundAutomaticDiscountsPermanently();
            }

            int srcItemSplitCount = -1;
            if (!allItems)
            {
                // A split count of zero means there is nothing to move, so both checks stay
                // unchanged apart from the discount removal above.
                srcItemSplitCount = GetSplitCount(sourceItem);
                if (srcItemSplitCount == 0)
                {
                    return true;
                }
            }

            if (sourceItem.SelectedSortedDetails.Count() == 0)
            {
                return true;
            }

            // If manual subtotal discounts are implemented, need to default manual subtotal allocations to corresponding pre split price applied to this check.
            this.SetUnitPriceOnManualSubtotalDiscountAllocations(sourceItem.GuestCheck);

            // The position of the final selected row is remembered so a neighbouring row can be
            // selected after the move.
            SortedDetailBase sortedDetail = sourceItem.SelectedSortedDetails.Last() as SortedDetailBase; //last item would be final selection
            int lastDetailLinkIndex = (sourceItem.SortedDetail.List as Collection<SortedDetailBase>).IndexOf(sortedDetail);
            int selectedCount = sourceItem.SelectedSortedDetails.Count;

            foreach (object detail in sourceItem.SelectedSortedDetails)
            {
                if (detail is SortedDetailBase)
                {
                    // Filled by AddOtherLinkedItems; the first loop below adds these items to the
                    // destination and the second removes them from the source.
                    List<CheckDetailItem> sourceItemDiscountsToBeDeleted = new List<CheckDetailItem>();
                    SortedDetailBase transactionDetail = detail as SortedDetailBase;
                    CheckDetailItem detailItem = transactionDetail.DetailItem;

                    //Don't Include , OC discounts
                    if (detailItem is DbDiscountDetail)
                    {
                        // Discount rows are never moved on their own.
                        continue;
                    }

                    if (detailItem.Parent != null)
                    {
                        // Child rows are handled through their parent, so selecting a child moves
                        // the whole parent group.
                        detailItem = detailItem.Parent;
                    }

                    AddOtherLinkedItems(sourceItem, detailItem, sourceItemDiscountsToBeDeleted);

                    // Automatic discount rows are not carried over, since automatic discounts are
                    // recomputed on both checks afterwards.
                    if (!(transactionDetail is DscSortedDetail) || !transactionDetail.DetailItem.AutoDiscount)
                    {
                        List<CheckDetailItem> itemDiscountsToBeMoved = FindItemDiscount(transactionDetail);

                        //Add To Other Check
                        foreach (CheckDetailItem item in sourceItemDiscountsToBeDeleted)
                        {
                            if (_splitType == SplitType.SplitBySeat)
                            {
                                // In a seat split, moved items take the destination tray's seat.
                                item.Seat = destinationItem.Seat;
                            }
                            AddDetailItem(destinationItem.GuestCheck, item, srcItemSplitCount, sourceItem.GuestCheck);
                        }

                        //Delete Src Item
                        foreach (CheckDetailItem item in sourceItemDiscountsToBeDeleted)
                        {
                            // Removal from the source runs only after every item has been added to
                            // the destination, and it uses the same split count.
                            RemoveDetailItem(sourceItem.GuestCheck, item, srcItemSplitCount);
                        }

                        // Item discounts found for the row are moved as parent items of the
                        // destination check and removed from the source.
                        foreach (CheckDetailItem item in itemDiscountsToBeMoved)
                        {
                            //In destination Sorted Detail we are using self Item
                            destinationItem.GuestCheck.Detail.AddParentItem(item);

                            //Remove From Src Check
                            sourceItem.GuestCheck.Detail.RemoveItemForSplitCheck(item);
                        }
                    }
                }
            }

            if (!isSkipCombine)
            {
                // Combining runs on both checks unless the caller asked to skip it.
                CombineCheckDetails(sourceItem.GuestCheck);
                CombineCheckDetails(destinationItem.GuestCheck);
            }

            if (_isAutoDiscountOn)
            {
                sourceItem.CS.FindAndAddAutomaticDiscounts(500, this.OpsProcessor);
                destinationItem.CS.FindAndAddAutomaticDiscounts(500, this.OpsProcessor);
            }

            //Manual Subtotal Discount
            if (_splitType == SplitType.SplitCheck)
            {
                // Manual subtotal discounts are cleaned up and recalculated on both checks only
                // for a plain check split, not for a seat split.
                sourceItem.GuestCheck.Detail.CleanUpSplitCheckManualSubtotalDiscounts();
                destinationItem.GuestCheck.Detail.CleanUpSplitCheckManualSubtotalDiscounts();
                sourceItem.GuestCheck.CalculateManualSubtotalDiscountsForSplitCheck();
                destinationItem.GuestCheck.CalculateManualSubtotalDiscountsForSplitCheck();
            }

            //Update
            destinationItem.GuestCheck.CalculateTotals(OP.TransactionState.CurrencyParm, OP.TransactionState.TaxParm);
            // Totals are recalculated on both checks after all discount changes, before sorting.
            sourceItem.GuestCheck.CalculateTotals(OP.TransactionState.CurrencyParm, OP.TransactionState.TaxParm);

            //Re sort
            sourceItem.SortedDetail.List.DeferNotification = destinationItem.SortedDetail.List.DeferNotification = true;
            destinationItem.SortedDetail.SortConfigurableDetail = true;
            // Sorting rebuilds each tray's rows from its guest check, so the old row objects are
            // no longer the displayed rows.
            sourceItem.SortedDetail.Sort(sourceItem.GuestCheck, OP.TransactionState.RvcParm, DS, OP.TransactionState.BaseCurrencyDP);
            destinationItem.SortedDetail.Sort(destinationItem.GuestCheck, OP.TransactionState.RvcParm, DS, OP.TransactionState.BaseCurrencyDP);

            //Clear Selected
            ClearSelectedDetailItem(SourceKey);
            // Selections in both trays are dropped, and only the source tray gets a new selection
            // below.
            ClearSelectedDetailItem(destinationkey);

            // select the item next to the moved ones in the source check
            if (sourceItem.SortedDetail.List.Count > 0)
            {
                // Moves the remembered index back to the first moved row; for example, a last
                // selected index of 5 with 3 rows selected gives 5 - 2 = 3. An index past the end
                // selects the last row, and a negative index leaves nothing selected.
                lastDetailLinkIndex -= selectedCount - 1;
                if (lastDetailLinkIndex >= sourceItem.SortedDetail.List.Count)
                {
                    sourceItem.SelectedParents = sourceItem.SortedDetail.List.Last().DetailItem.DetailLink.ToString();
                    sourceItem.SelectedSortedDetails.Add(sourceItem.SortedDetail.List.Last());
                }
                else if (lastDetailLinkIndex >= 0)
                {
                    SortedDetailBase nextSelection = sourceItem.SortedDetail.List[lastDetailLinkIndex];
                    sourceItem.SelectedParents = nextSelection.DetailItem.DetailLink.ToString();
                    sourceItem.SelectedSortedDetails.Add(nextSelection);
                }
            }

            // Marks the split as changed.
            _changesMade = true;
            return false;
        }

        /// <summary>
        /// Swaps contents between tray 1 and the tray named by seatKey: that tray's rows all go
        /// into tray 1, then the rows tray 1 held before are sent to the other tray.
        /// destinationItem here is the seatKey tray, which is the source of the first move.
        /// </summary>
        private void MoveTrayItemsToParentTray(string seatKey)
        {
            SourceKey = seatKey;
            SplitCheckItem destinationItem = _allChecks[SourceKey];
            SplitCheckItem sourceItem = _allChecks[SplitCheckItem1.CheckID];
            IList<object> check1Items = new List<object>();

            //Save the check1 tray
            for (int i = 0; i < sourceItem.SortedDetail.List.Count; i++)
            {
                // Tray 1's rows are captured before the first move so that only its original rows
                // are sent out afterwards.
                check1Items.Add(sourceItem.SortedDetail.List[i]);
            }

            //Check tray toggle will get clears as the delete tray calls all clear on arg. 
            destinationItem.SelectedSortedDetails = new List<object>();
            for (int i = 0; i < destinationItem.SortedDetail.List.Count; i++)
            {
                // Selects every row of the seatKey tray so the first move takes all of it.
                destinationItem.SelectedSortedDetails.Add(destinationItem.SortedDetail.List[i]);
            }

            //Move the selected tray to Check1
            MoveCheckDetail(SplitCheckItem1.CheckID, true, true);

            //Select the check1 tray again
            SourceKey = SplitCheckItem1.CheckID;

            //Restore the check1 tray
            sourceItem.SelectedSortedDetails.AddRange(check1Items);

            //Take the check1 items to the selected tray
            MoveCheckDetail(seatKey, true, false);

            // Keeps one spare empty tray after the swap.
            UpdateTrays();
        }

        /// <summary>
        /// Moves the current selection along the allowed direction. From tray 1 it goes to seatKey,
        /// from any other tray (IsLeftMove) back to tray 1, and when nothing is selected only
        /// UpdateTrays runs.
        /// </summary>
        private void MoveTrayItems(string seatKey)
        {
            SplitCheckItem sourceItem = _allChecks[this.SourceKey];
            SplitCheckItem destinationItem = seatKey != null ? _allChecks[seatKey] : null;
            if (sourceItem.CheckID == this.SplitCheckItem1.CheckID ||
                IsLeftMove)
            {
                if (sourceItem.SelectedSortedDetails.Count > 0)
                {
                    if (IsLeftMove)
                    {
                        MoveCheckDetail(SplitCheckItem1.CheckID, false, false);
                    }
                    else
                    {
                        MoveCheckDetail(seatKey, false, false);
                    }
                }
            }

            UpdateTrays();
        }

        private void UpdateTrays()
        {
            // Empty trays, not counting the primary check, which may itself be empty.
            IList<SplitCheckItem> emptyTrays = _allChecks.Values.Where(p => p.SortedDetail.List.Count == 0 &&
                                                                                               !p.CheckID.Equals(_primaryCheck.CheckID)).ToList();

            //Delete the Extra Tray
            if (emptyTrays.Count > 1)
            {
                // SourceKey is cleared when its tray is removed so later lookups do not use a
                // deleted key.
                if (SourceKey == emptyTrays.Last().CheckID)
                {
                    SourceKey = null;
                }
                // RemoveTray calls UpdateTrays again, so removal repeats until one empty tray is
                // left.
                RemoveTray(emptyTrays.Last().CheckID);
            }
            else if (emptyTrays.Count == 0)
            {
                // With no empty tray left, a new one is added so items can always be moved into a
                // fresh tray.
                AddNewCheck(NEW_SEAT);
            }
        }

        /// <summary>
        /// Removes a tray, first moving all of its rows into tray 1 so no items are lost. Unknown
        /// keys are ignored.
        /// </summary>
        private void RemoveTray(string seatKey)
        {
            if (!_allChecks.ContainsKey(seatKey))
            {
                return;
            }

            if (_allChecks[seatKey].SortedDetail.List.Count > 0)
            {
                //Select All Items
                SourceKey = seatKey;
                SplitCheckItem sourceItem = _allChecks[SourceKey];
                sourceItem.SelectedSortedDetails = new List<object>();

                for (int i = 0; i < sourceItem.SortedDetail.List.Count; i++)
                {
                    sourceItem.SelectedSortedDetails.Add(sourceItem.SortedDetail.List[i]);
                }

                // Moves the whole tray, with combining, into tray 1.
                MoveCheckDetail(SplitCheckItem1.CheckID, true, false);

                //Check tray toggle will get clears as the delete tray calls all clear on arg. 
                SourceKey = SplitCheckItem1.CheckID;
            }
            _allChecks.Remove(seatKey);
            // Paging is refreshed because the tray count changed.
            OnPaginationChanged();
            UpdateTrays();
        }

        private void PreviousTray()
        {
            // startIndex never goes below 1.
            if (!hasPrevious) { return; }
            startIndex -= 1;
            if (startIndex < 1)
            {
                startIndex = 1;
            }
            OnPaginationChanged();
        }

        private void NextTray()
        {
            if (!hasNext) { return; }
            startIndex += 1;
            // Clamps at the last full page; for example, with 6 trays and 4 per page, a startIndex
            // of 3 exceeds 6 - 4 = 2 and is reset through SetLastPageStartIndex.
            if (startIndex > _allChecks.Count - checksPerPage)
            {
                SetLastPageStartIndex();
            }
            OnPaginationChanged();
        }

        /// <summary>
        /// Splits one unit off the selected item within the same tray; source and destination are
        /// both the destinationkey check, and srcItemSplitCount is fixed at 1. Only this check's
        /// automatic discounts are removed and recomputed. Afterwards the new row is selected.
        /// </summary>
        private bool SplitOutOneCheckItem(string destinationkey)
        {
            SplitCheckItem destinationItem = _allChecks[destinationkey];
            SplitCheckItem sourceItem = _allChecks[destinationkey];
            int newlyAddedDetailLink = 0;
            if (_isAutoDiscountOn)
            {
                sourceItem.CS.RemoveCurrentRoundAutomaticDiscountsPermanently();
            }
            int srcItemSplitCount = 1;

            if (sourceItem.SelectedSortedDetails.Count() == 0)
            {
                return true;
            }

            // If manual subtotal discounts are implemented, need to default manual subtotal allocations to corresponding pre split price applied to this check.
            this.SetUnitPriceOnManualSubtotalDiscountAllocations(sourceItem.GuestCheck);

            foreach (object detail in sourceItem.SelectedSortedDetails)
            {
                if (detail is SortedDetailBase)
                {
                    List<CheckDetailItem> sourceItemDiscountsToBeDeleted = new List<CheckDetailItem>();
                    SortedDetailBase transactionDetail = detail as SortedDetailBase;
                    CheckDetailItem detailItem = transactionDetail.DetailItem;

                    //Don't Include , OC discounts
                    if (detailItem is DbDiscountDetail)
                    {
                        continue;
                    }

                    if (detailItem.Parent != null)
                    {
                        detailItem = detailItem.Parent;
                    }

                    //Remaining Check
                    int currentDetailLink = detailItem.DetailLink;
                    // The new row's link comes from the primary check's id sequence.
                    newlyAddedDetailLink = _primaryCheck.CS.GuestCheck.Detail.NextItemId();
                    // The parent temporarily takes the new link so the row added through
                    // AddDetailItem carries it, and its old link is restored before the source
                    // rows are removed.
                    detailItem.DetailLink = newlyAddedDetailLink;

                    AddOtherLinkedItems(sourceItem, detailItem, sourceItemDiscountsToBeDeleted);

                    //Save only Detail Item. No Deep Copy required as we delete it anyways from src item.
                    if (!(transactionDetail is DscSortedDetail) || !transactionDetail.DetailItem.AutoDiscount)
                    {
                        List<CheckDetailItem> itemDiscountsToBeMoved = FindItemDiscount(transactionDetail);

                        //Add To Other Check
                        foreach (CheckDetailItem item in sourceItemDiscountsToBeDeleted)
                        {
                            AddDetailItem(destinationItem.GuestCheck, item, srcItemSplitCount, sourceItem.GuestCheck);
                        }

                        //Remaining Check
                        detailItem.DetailLink = currentDetailLink;

                        //Delete Src Item
                        foreach (CheckDetailItem item in sourceItemDiscountsToBeDeleted)
                        {
                            RemoveDetailItem(sourceItem.GuestCheck, item, srcItemSplitCount);
                        }

                        foreach (CheckDetailItem item in itemDiscountsToBeMoved)
                        {
                            //In destination Sorted Detail we are using self Item
                            destinationItem.GuestCheck.Detail.AddParentItem(item);

                            //Remove From Src Check
                            sourceItem.GuestCheck.Detail.RemoveItemForSplitCheck(item);
                        }
                    }
                }
            }

            if (_isAutoDiscountOn)
            {
                // Automatic discounts are recomputed only for this one check.
                sourceItem.CS.FindAndAddAutomaticDiscounts(500, this.OpsProcessor);
            }

            //Manual Subtotal Discount
            if (_splitType == SplitType.SplitCheck)
            {
                sourceItem.GuestCheck.Detail.CleanUpSplitCheckManualSubtotalDiscounts();
                sourceItem.GuestCheck.CalculateManualSubtotalDiscountsForSplitCheck();
            }

            //Update
            sourceItem.GuestCheck.CalculateTotals(OP.TransactionState.CurrencyParm, OP.TransactionState.TaxParm);

            //Re sort
            sourceItem.SortedDetail.List.DeferNotification = destinationItem.SortedDetail.List.DeferNotification = true;
            sourceItem.SortedDetail.Sort(sourceItem.GuestCheck, OP.TransactionState.RvcParm, DS, OP.TransactionState.BaseCurrencyDP);

            //Clear Selected
            ClearSelectedDetailItem(SourceKey);

            // set selection to newly added parent item
            sourceItem.SelectedParents = newlyAddedDetailLink.ToString();
            // Selects the split-off row by the link it was given above.
            sourceItem.SelectedSortedDetails.Add(sourceItem.SortedDetail.List.FirstOrDefault(p => p.DetailItem.DetailLink == newlyAddedDetailLink));

            UpdateUI();
            _changesMade = true;
            return false;
        }

        /// <summary>
        /// OnCheckDetailAreaSelection
        /// </summary>
        /// <param name="command">OpsCommand</param>
        /// <returns>CommandResult</returns>
        internal override CommandResult OnCheckDetailAreaSelection(OpsCommand command)
        {
            // Cancels a selection in an area when neither the tray previously selected nor the
            // tray tapped is tray 1, because moves only run between tray 1 and one other tray.
            CommandResult result = CommandResult.Success;

            if (SourceKey != null)
            {
                SplitCheckItem other = _allChecks[SourceKey];
                SplitCheckItem current = _allChecks[command.Sender.ToString()];

                if (other.CheckID != SplitCheckItem1.CheckID &&
                              current.CheckID != SplitCheckItem1.CheckID)
                {
                    return CommandResult.Cancelled;
                }

                UpdateUI();
            }

            return result;
        }

        /// <summary>
        /// OnCheckDetailItemSelection
        /// </summary>
        /// <param name="command">OpsCommand</param>
        internal override void OnCheckDetailItemSelection(OpsCommand command)
        {
            // Selecting a row in a different tray first clears the previous tray's selection. The
            // base handler runs with SourceKey null, then SourceKey becomes the sender tray and
            // the buttons are updated.
            if (SourceKey != null)
            {
                SplitCheckItem other = _allChecks[SourceKey];
                SplitCheckItem current = _allChecks[command.Sender.ToString()];

                //Clear Other Selection
                if (other.CheckID != current.CheckID && !other.CheckID.Equals(current.CheckID))
                {
                    ClearSelectedDetailItem(SourceKey);
                }
            }
            SourceKey = null;
            base.OnCheckDetailItemSelection(command);
            SourceKey = command.Sender.ToString();
            UpdateUI();
        }

        /// <summary>
        /// UpdateUI
        /// </summary>
        private void UpdateUI()
        {
            // Without a selected tray the button states are left as they are.
            if (SourceKey == null)
            {
                return;
            }

            SplitCheckItem sourceItem = _allChecks[SourceKey];

            // Splitting needs exactly one selected row with a SalesCount above 1, because
            // SplitOutOneCheckItem takes one unit from it.
            if (sourceItem.SelectedSortedDetails.Count > 1 ||
                sourceItem.SelectedSortedDetails.Count == 0)
            {
                this.IsEnableSplitButton = false;
            }
            else if (sourceItem.SelectedSortedDetails.Count == 1)
            {
                if ((sourceItem.SelectedSortedDetails.FirstOrDefault() as SortedDetailBase).DetailItem.SalesCount > 1)
                {
                    this.IsEnableSplitButton = true;
                }
                else
                {
                    this.IsEnableSplitButton = false;
                }
            }

            // From tray 1 any move button can be used to push rows out.
            if (sourceItem.CheckID == SplitCheckItem1.CheckID)
            {
                MoveButton1Enabled = true;
                MoveButton2Enabled = true;
                MoveButton3Enabled = true;
                IsLeftMove = false;
            }
            else
            {
                MoveButton1Enabled = false;
                MoveButton2Enabled = false;
                MoveButton3Enabled = false;

                // From another tray only the button tied to that tray is enabled, and moves go
                // back to tray 1.
                if (sourceItem.CheckID == SplitCheckItem2.CheckID)
                {
                    MoveButton1Enabled = true;
                }

                if (sourceItem.CheckID == SplitCheckItem3.CheckID)
                {
                    MoveButton2Enabled = true;
                }

                if (sourceItem.CheckID == SplitCheckItem4.CheckID)
                {
                    MoveButton3Enabled = true;
                }

                IsLeftMove = true;
            }
        }
        #endregion
    }

    /// <summary>
    /// Record whose two fields are bound to the JSON names RoomNo and LastName through Newtonsoft
    /// attributes.
    /// </summary>
    public class PATTData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "RoomNo")]
        public string RoomNo;

        [Newtonsoft.Json.JsonProperty(PropertyName = "LastName")]
        public string LastName;
    }
}
