/*
 * Implements a seat filter screen on top of the split-check operation. The constructor resets the
 * guest check's seat filter. It then fills pane 1 with seat headers for every seat that holds menu
 * items, and fills pane 2 with the menu items of the seats selected at start. Later DetailSelected
 * commands, given either as a comma-separated seat string or as an array of detail rows, are
 * parsed into SelectedSeats and a trimmed SelectedParents string, after which pane 2 is rebuilt
 * and both panes are republished. Close compares the selection with the one captured at
 * construction before asking to discard, and SaveSplitChecks hands off to KeepSplitCheckDetails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.Checks;
using Elmetor.Ops.State;
using static Elmetor.Ops.OpsCommand;
using Elmetor.Portability.Independent;

namespace Elmetor.Ops.Operations.Check
{
    /// <summary>
    /// Reuses the split-check operation and its template but shows only two panes. Pane 1 lists
    /// seats and pane 2 shows the items on the chosen seats.
    /// </summary>
    internal class SeatFilter : SplitCheck
    {   
        /// <summary>
        /// Set once in the constructor and read only by SystemTemplate to choose the mobile or
        /// desktop template.
        /// </summary>
        private bool _isMobile;
        private string checkText;
        private string secondaryCheckText;
        /// <summary>
        /// Backing store for SortedDetail and SplitCheckItem1SortedDetail, which alias each other,
        /// so pane 1 and this operation share one instance.
        /// </summary>
        private SortedCheckDetail sortedDetail;
        /// <summary>
        /// Recreated on every GetSeatDecorations call, so the previous instance is dropped each
        /// time pane 1 is rebuilt.
        /// </summary>
        private SortedCheckDetail _seatDecorations;
        /// <summary>
        /// Recreated on every selection change, so SplitCheckItem2SortedDetail always refers to the
        /// latest filtered instance.
        /// </summary>
        private SortedCheckDetail _detailByItemEntry;
        private SortedCheckDetail secondarySortedDetail;

        public string CheckText
        {
            get
            {
                return this.checkText;
            }
            set
            {
                this.checkText = value;
                OnPropertyChanged("CheckText");
            }
        }

        public string SecondaryCheckText
        {
            get
            {
                return this.secondaryCheckText;
            }
            set
            {
                this.secondaryCheckText = value;
                OnPropertyChanged("SecondaryCheckText");
            }
        }

        /// <summary>
        /// Comma-separated seat numbers with no leading or trailing comma once selection handling
        /// has trimmed it, for example "1,3".
        /// </summary>
        private string m_SelectedParents;

        public string SelectedParents
        {
            get { return m_SelectedParents; }
            set 
            { 
                m_SelectedParents = value;
                OnPropertyChanged("SelectedParents");
            }
        }

        /// <summary>
        /// Snapshot taken in the constructor that ChangesMade compares against. It is never updated
        /// afterwards.
        /// </summary>
        public string InitialSelectedParents
        {
            get ;
            set ;
        }

        public int OpsOrigionalLanguage
        {
            get;
            set;
        }
        /// <summary>
        /// The setter also raises notifications for TotalDue and SecondaryTotalDue, so anything
        /// bound to those totals refreshes when the detail is swapped.
        /// </summary>
        public SortedCheckDetail SortedDetail
        {
            get
            {
                return this.sortedDetail;
            }
            set
            {
                this.sortedDetail = value;
                OnPropertyChanged("SortedDetail");
                OnPropertyChanged("TotalDue");
                OnPropertyChanged("SecondaryTotalDue");

            }
        }

        public SortedCheckDetail SecondarySortedDetail
        {
            get
            {
                return this.secondarySortedDetail;
            }
            set
            {
                this.secondarySortedDetail = value;
                OnPropertyChanged("SecondarySortedDetail");
                OnPropertyChanged("SecondaryTotalDue");

            }
        }

        /// <summary>
        /// Aliases SortedDetail, and setting it raises notifications under both names.
        /// </summary>
        public SortedCheckDetail SplitCheckItem1SortedDetail
        {
            get { return this.SortedDetail; }
            set { this.SortedDetail = value; OnPropertyChanged("SplitCheckItem1SortedDetail"); }
        }
        /// <summary>
        /// Aliases SecondarySortedDetail in the same way for pane 2.
        /// </summary>
        public SortedCheckDetail SplitCheckItem2SortedDetail
        {
            get { return this.SecondarySortedDetail; }
            set { this.SecondarySortedDetail = value; OnPropertyChanged("SplitCheckItem2SortedDetail"); }
        }

        private SplitCheckItem _splitCheckItem2;
        public SplitCheckItem SplitCheckItem2
        {
            set
            {
                _splitCheckItem2 = value;
                OnPropertyChanged("SplitCheckItem2");
            }
            get { return this._splitCheckItem2; }

        }

        private SplitCheckItem _splitCheckItem1;
        public SplitCheckItem SplitCheckItem1
        {
            set 
            {
                _splitCheckItem1 = value;
                this._splitCheckItem1.CheckText = value.CheckText;
                this._splitCheckItem1.SelectedParents = value.SelectedParents;
                OnPropertyChanged("SplitCheckItem1"); 
            }
            get { return this._splitCheckItem1; }
        }

        private SplitCheckItem _splitCheckItem3;
        public SplitCheckItem SplitCheckItem3
        {
            set { _splitCheckItem3 = value; OnPropertyChanged("SplitCheckItem3"); }
            get { return this._splitCheckItem3; }
        }

        private SplitCheckItem _splitCheckItem4;
        public SplitCheckItem SplitCheckItem4
        {
            set { _splitCheckItem4 = value; OnPropertyChanged("SplitCheckItem4"); }
            get { return this._splitCheckItem4; }
        }

        /// <summary>
        /// These fixed flags configure the shared template for this screen. Panes 3 and 4, paging,
        /// sharing, adding checks and removing splits stay hidden, while the clear-selection button
        /// stays shown. Pane 2 is enabled but not selectable, so it only displays the filtered
        /// items.
        /// </summary>
        public bool SplitCheckItem3Visible
        {
            get { return false; }
        }

        public bool SplitCheckItem4Visible
        {
            get { return false; }
        }

        public bool HasAutoDiscount
        {
            get { return false; }
        }

        public bool RemoveLastSplitButtonVisible
        {
            get { return false; }
        }

        public bool ClearSelectedDetailItemButtonVisible
        {
            get { return true; }
        }

        public bool ShareDetailItemButtonVisible
        {
            get { return false; }
        }

        public bool AddNewCheckButtonVisible
        {
            get { return false; }
        }

        public bool LastPageButtonVisible
        {
            get { return false; }
        }

        public bool NextPageButtonVisible
        {
            get { return false; }
        }

        public bool PreviousPageButtonVisible
        {
            get { return false; }
        }

        public bool FirstPageButtonVisible
        {
            get { return false; }
        }

        public bool IsSplitCheckItem2Enabled
        {
            get { return true; }
        }

        public bool IsSplitCheckItem2Selectable
        {
            get { return false; }
        }


        public SeatFilter(OpsProcessor OP, SplitType splitType, bool isMobile, bool hasAutoDiscounts, bool isInTestMode, out bool isSuccess)
            : base(OP, splitType, hasAutoDiscounts, out isSuccess, isMobile)
        {
            // The base constructor also receives isSuccess, but it is set to true here whatever
            // the base assigned.
            isSuccess = true;
            _isMobile = isMobile;
            this.IsInTestMode = isInTestMode;
            this.OpsProcessor = OP;
            this.OpsOrigionalLanguage = OP.CurrentLangId;
            // This runs before ResetSeatFilter below, and one string becomes both the snapshot and
            // the live selection.
            this.InitialSelectedParents = this.SelectedParents = this.GetInitialSelectedSeats();
            // Read before the filter is reset. CancelOperation uses it to choose between restoring
            // the earlier filter and simply closing the page.
            this.InitiallySeatFiltered = CS.GuestCheck.FilteringActive;

            // Automatic discounts on the live check are turned off whenever the caller passes
            // hasAutoDiscounts false.
            this.CS.GuestCheck.AutomaticDiscountsDisabled = !hasAutoDiscounts;

            //We always want the whole check to start since we currently allow the user to redefine a new split.
            CS.GuestCheck.ResetSeatFilter();
            // Pane 1 is built after the reset, so its seat headers come from the whole, unfiltered
            // check.
            SplitCheckItem1SortedDetail = GetSeatDecorations();
            this.CheckText = new TransTextString(OpsText.ETitlesIds.CHECK, OP.Text).GetString(OP.CurrentLangId);
            this.SecondaryCheckText = new TransTextString(OpsText.ETitlesIds.NEW_CHECK, OP.Text).GetString(OP.CurrentLangId);

            // Pane 2 gets its own session and an empty check. Its SortedDetail is only filled when
            // OnCheckDetailItemSelection runs.
            this.SplitCheckItem2 = new SplitCheckItem();
            this.SplitCheckItem2.CheckText = this.SecondaryCheckText;
            this.SplitCheckItem2.CS = new CheckSession(OP);
            this.SplitCheckItem2.GuestCheck = new GuestCheck();

            // Pane 1 must exist before SelectInitialMenuItems, because the selection handler
            // writes to its SelectedParents.
            this.SplitCheckItem1 = new SplitCheckItem();
            this.SplitCheckItem1.SelectedParents = this.SelectedParents;
            this.SplitCheckItem1.CheckText = CheckText;
            this.SplitCheckItem1.CS = new CheckSession(OP);
            this.SplitCheckItem1.SortedDetail = this.sortedDetail;
            this.SplitCheckItem1.GuestCheck = new GuestCheck();
            this.SplitCheckItem1.IsFirstItemSelected = true;

            // Panes 3 and 4 are empty placeholders. They are never added to _splitChecks and their
            // visibility flags are always false.
            this.SplitCheckItem3 = new SplitCheckItem();
            this.SplitCheckItem4 = new SplitCheckItem();

            // Replays the starting selection through the normal selection path, which fills
            // SelectedSeats and pane 2.
            SelectInitialMenuItems();

            this.ShareButtonVisible = false;
            this.CancelVisible = true;
            this.AddNewCheckVisible = false;
            this.HasNextVisible = false;
            this.HasPrevVisible = false;

            OnPropertyChanged("SplitCheckItem1");
            CS.GuestCheck.PrintedSeatsInCurrentSession.Clear();
            // Test mode leaves the shared OpsContext view flags untouched.
            if (!IsInTestMode)
            {
                ResetViewByState();
            }

            // Publishes panes 1 and 2 again, because SplitCheckItem1 was replaced after the
            // selection handler's own refresh.
            RefreshSplitChecks();

        }

        /// <summary>
        /// Sorts the check by seat and collects the distinct seats of menu-item rows. It keeps only
        /// decoration rows on those seats and tags them as seat decorations. For example, with
        /// items on seats 1 and 3 and headers for seats 1, 2 and 3, only headers 1 and 3 remain.
        /// </summary>
        private SortedCheckDetail GetSeatDecorations()
        {
            _seatDecorations = null;
            _seatDecorations = new SortedCheckDetail(this.OP.OpsNumberFormatInfo);
            _seatDecorations.Init(this.CS.GuestCheck, this.CS.RvcParm, this.DS);
            this._seatDecorations.ViewBySeat = true;

            _seatDecorations.CurrentCultureInfo = this.OP.CurrentGuestCheckAndCustomerDisplayCultureInfo;
            _seatDecorations.CurrentLangId = CS.CurrentLangId;
            // Unlike the sort in DetailByItemEntry, this call passes a trailing true argument and
            // runs with ViewBySeat set.
            _seatDecorations.Sort(this.CS.GuestCheck, CS.RvcParm, DS, this.CS.BaseCurrencyDp, false, this.OP.OpsNumberFormatInfo,true);

            var seats = _seatDecorations.List.Where(item => item is MiSortedDetail).Select(seat => seat.Seat).Distinct().ToList();

            var decorations = new SortedCheckDetailList();
            foreach (SortedDetailBase detail in _seatDecorations.List.Where(item => ((item is DecorationSortedDetail)) && seats.Contains(item.Seat)))
            {
                detail.DecorationType = DecorationType.Seat;
                decorations.Add(detail);
            }
            _seatDecorations.List = decorations;
            
            return _seatDecorations;
        }

        /// <summary>
        /// Sorts the whole check and keeps menu-item rows whose MenuItem.Seat is in selectedSeats,
        /// dropping decorations. An empty list yields an empty detail. For example, with
        /// selectedSeats [2], only the seat 2 items survive.
        /// </summary>
        private SortedCheckDetail DetailByItemEntry(List<int> selectedSeats)
        {
            _detailByItemEntry = new SortedCheckDetail(this.OP.OpsNumberFormatInfo);
            _detailByItemEntry.Init(this.CS.GuestCheck, this.CS.RvcParm, this.DS);

            _detailByItemEntry.CurrentCultureInfo = this.OP.CurrentGuestCheckAndCustomerDisplayCultureInfo;
            _detailByItemEntry.CurrentLangId = CS.CurrentLangId;
            _detailByItemEntry.Sort(this.CS.GuestCheck, CS.RvcParm, DS, this.CS.BaseCurrencyDp, false, this.OP.OpsNumberFormatInfo);

            var detailByItemEntry = new SortedCheckDetailList();
            foreach (SortedDetailBase detail in _detailByItemEntry.List.Where(item => item is MiSortedDetail))
            {
                var menuItem = detail as MiSortedDetail;
                if (selectedSeats.Any(seat => seat == menuItem.MenuItem.Seat))
                {
                    detailByItemEntry.Add(detail);
                }
            }

            _detailByItemEntry.List = detailByItemEntry;

            return _detailByItemEntry;
        }
        /// <summary>
        /// In test mode this does nothing and returns Success. Otherwise it asks for confirmation
        /// only when the seat selection differs from the starting one, and a declined prompt
        /// returns Cancelled so the screen stays open.
        /// </summary>
        private CommandResult CancelOperation(OpsCommand command)
        {
            if (!IsInTestMode)
            {
                if (ChangesMade())
                {
                    if (!(OP.AskQuestion(OpsText.EConfirmIds.DISCARD_SEAT_CHANGES)))
                    {
                        return CommandResult.Cancelled;
                    }
                }
                //If user clicks on cancel button and not filtered when tehy started we need to clear the check filter.
                if (InitiallySeatFiltered)
                {
                    // Restores the seats filtered before this screen opened and keeps them through
                    // the base logic; the result of that call is not returned.
                    SelectedSeats.Clear();
                    SelectedSeats.AddRange(InitialFilteredSeats);
                    KeepSplitCheckDetails();
                }
                else
                {
                    // Automatic discounts are reapplied only when both session flags allow them,
                    // before the page closes and the check detail is re-sorted.
                    if (CS.AddAutomaticDiscounts && CS.AutoDiscountsActive)
                    {
                        CS.ReapplyAutomaticDiscounts(OP);    
                    }
                    ClosePage();
                    CS.SortCheckDetail();
                }
            }
            return CommandResult.Success;
        }
        
        /// <summary>
        /// The command carries the SelectedParents string, so it takes the string-parsing path. If
        /// SelectedParents is null, Data is null and the handler changes nothing.
        /// </summary>
        private void SelectInitialMenuItems()
        {
            var command = new OpsCommand(OpsCommandType.DetailSelected) { Data = string.Empty };
            command.Data = SelectedParents;
            OnCheckDetailItemSelection(command);
        }

        /// <summary>
        /// Clicks on the detail area are accepted and ignored, so only item selection changes the
        /// filter.
        /// </summary>
        internal override CommandResult OnCheckDetailAreaSelection(OpsCommand command)
        {
            return CommandResult.Success;
        }

        /// <summary>
        /// A string payload and an object array payload both rebuild SelectedSeats. Any other
        /// non-null payload leaves selectedMenuItem empty, so SelectedParents is cleared while
        /// SelectedSeats keeps its previous contents.
        /// </summary>
        internal override void OnCheckDetailItemSelection(OpsCommand command)
        {
            var selectedMenuItem = string.Empty;
            
            if (command.Data is string)
            {
                selectedMenuItem = GetSelectedSeatsFromString(command.Data.ToString());
            }
            else if (command.Data is object[])
            {
                selectedMenuItem = GetSelectedSeatsFromObjectArray(command.Data as object[]);
            }
            if (command != null && command.Data != null)
            {
                    // Both parsers build a leading comma, which the trim removes, so ",1,3"
                    // becomes "1,3".
                    SelectedParents = selectedMenuItem.Trim(',');

                    // Pane 2 is rebuilt from the parsed SelectedSeats list rather than from the
                    // string.
                    SplitCheckItem2SortedDetail = DetailByItemEntry(SelectedSeats);
                    _splitCheckItem2.SortedDetail = SplitCheckItem2SortedDetail;
                    this.SplitCheckItem1.SelectedParents = SelectedParents;
                    RefreshSplitChecks();
                    OnPropertyChanged("SplitCheckItem1");
                    OnPropertyChanged("SplitCheckItem2");
            }
        }

        /// <summary>
        /// Empties the string, the seat list and pane 2's detail in place. Pane 1's seat headers
        /// are left as they are.
        /// </summary>
        internal void ClearSelectedDetailItem()
        {
            SelectedParents = string.Empty;
            this.SplitCheckItem1.SelectedParents = string.Empty;
            SelectedSeats.Clear();
            OnPropertyChanged("SplitCheckItem1");
            SplitCheckItem2SortedDetail.ClearDetail();
            OnPropertyChanged("SplitCheckItem2");
        }

        /// <summary>
        /// Turns off every check view mode in OpsContext so the screen starts from the default
        /// layout.
        /// </summary>
        private void ResetViewByState()
        {
            OpsContext.ViewByCourse = false;
            OpsContext.ViewBySeat = false;
            OpsContext.ViewFireTimes = false;
            OpsContext.ViewByFamilyGroup = false;
            OpsContext.ViewByItemEntry = false;
        }

        /// <summary>
        /// Replaces SelectedSeats with a new list, skips elements that are not SortedDetailBase and
        /// keeps duplicates. For example, rows for seats 2, 2 and 5 give ",2,2,5" and [2,2,5].
        /// </summary>
        private string GetSelectedSeatsFromObjectArray(object[] selectedItems)
        {
            SelectedSeats = new List<int>();
            var selectedSeats = string.Empty;
            foreach (object sortedMenuItem in selectedItems)
            {
                var sortedMenuItemBase = sortedMenuItem as SortedDetailBase;
                if (sortedMenuItemBase != null)
                {
                    SelectedSeats.Add(sortedMenuItemBase.Seat);
                    selectedSeats = selectedSeats + ',' + sortedMenuItemBase.Seat.ToString(OP.CurrentCultureInfo);
                }
            }
            return selectedSeats;
        }

        /// <summary>
        /// Tokens that fail Int32.TryParse, such as empty pieces, are skipped. For example,
        /// "1,,x,3" gives ",1,3" and SelectedSeats [1,3].
        /// </summary>
        private string GetSelectedSeatsFromString(string selectedSeats)
        {
            var selectedMenuItems = string.Empty;
            SelectedSeats = new List<int>();
            var seats = selectedSeats.Split(',');
            foreach (string seat in seats)
            {
                int seatNumber = 0;
                if (Int32.TryParse(seat,out seatNumber))
                {
                    selectedMenuItems = selectedMenuItems + ',' + seatNumber.ToString(OP.CurrentCultureInfo);
                    SelectedSeats.Add(seatNumber);
                }
            }
            return selectedMenuItems;
        }

        /// <summary>
        /// Compares the split and sorted tokens, so order does not matter but duplicates do. For
        /// example, "3,1" equals "1,3", while "1,1" differs from "1".
        /// </summary>
        private bool ChangesMade()
        {
            var initialSeats = InitialSelectedParents.Split(',');
            var currentSeats = SelectedParents.Split(',');
            Array.Sort(initialSeats);
            Array.Sort(currentSeats);
            return !initialSeats.SequenceEqual(currentSeats);
        }

        public override string SystemTemplate
        {
            get
            {
                return _isMobile ? "Operations.SplitCheckMobile" : "Operations.SplitCheck";
            }
        }

        /// <summary>
        /// Always true, so this operation reports that it can be cached.
        /// </summary>
        public override bool PuMeInTheCache
        {
            get
            {
                return true;
            }
        }

        public override string Title
        {
            get { return "Seat Filter"; }
        }

        /// <summary>
        /// Timer ticks are ignored. Among operation commands only ClearSelectedDetailItem is
        /// handled. Other operation commands return Cancelled and show an error only outside test
        /// mode, while unhandled command types always show one.
        /// </summary>
        public override CommandResult ProcessCommand(OpsCommand command)
        {
            if (command.Command == OpsCommandType.Timer)
            {
                return CommandResult.Success;
            }
            if (command.Command == OpsCommandType.OperationCommand)
            {
                switch (command.Text)
                {
                    case "ClearSelectedDetailItem":
                        ClearSelectedDetailItem();
                        break;
                    default:
                        if (!IsInTestMode)
                        {
                            OP.ShowError("Operation command  '" + command.Text + "' not implemented");
                        }
                        return CommandResult.Cancelled;
                }
            }
            else
            {
                switch (command.Command)
                {
                    case OpsCommandType.Close:
                        return CancelOperation(command);
                    case OpsCommandType.CheckAreaSelected:
                        return OnCheckDetailAreaSelection(command);
                    case OpsCommandType.DetailSelected:
                        // Handled here and then falls through to the final Success result.
                        OnCheckDetailItemSelection(command);
                        break;
                    case OpsCommandType.SaveSplitChecks:
                        // Saving is delegated to the base KeepSplitCheckDetails, and its result is
                        // returned to the caller.
                        return KeepSplitCheckDetails();
                    default:
                        OP.ShowError("Command handler '" + command.Command + "' not implemented");
                        return CommandResult.Cancelled;
                } 
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Rebuilds the base list so it holds exactly panes 1 and 2, in that order. It is called
        /// again whenever a pane object or its detail is replaced.
        /// </summary>
        private void RefreshSplitChecks()
        {
            this._splitChecks.Clear();
            this._splitChecks.Add(SplitCheckItem1);
            this._splitChecks.Add(SplitCheckItem2);
        }
    }
}
