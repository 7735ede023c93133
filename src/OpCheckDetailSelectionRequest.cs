/*
 * Runs a check-detail selection dialog where the user picks menu item rows or seat, course, major
 * group or family group rows, sets timed-fire or hold times on them, and fires them. A
 * DetailSelected command rebuilds the selection from SelectedParentsText and the rows in the
 * command data. SetTimedFireTime then applies a time step to that selection. The FireBy commands
 * switch the grouping and fetch a new Check through the sort delegate, and TenderMedia fires the
 * chosen items. _currentSortType is shared by all of these, because it decides whether a selected
 * number is a detail link or a decoration key.
 */
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using SimphonyUtilities.CPCPlatform;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace Elmetor.Ops
{
    /// <summary>
    /// Serves both as the request the dialog template binds to and as the processor of that
    /// dialog's commands, so bound properties raise OnPropertyChanged for the view to refresh.
    /// </summary>
    class OpCheckDetailSelectionRequest : OpsRequest, ICommandProcessor
    {
        public int TenderMediaID { get; private set; }
        /// <summary>
        /// Only the first constructor sets this, and it is true only when that constructor receives
        /// a FireNow command.
        /// </summary>
        public bool IsGroupChildItemsWithParent
        {
            get
            {
                return _isGroupChildItemsWithParent;
            }
            set
            {
                _isGroupChildItemsWithParent = value;
                OnPropertyChanged("IsGroupChildItemsWithParent");
            }
        }

        private bool mIsInTestMode;
        private bool _isGroupChildItemsWithParent;
        /// <summary>
        /// The FireBy commands toggle this between Default and one grouping. Under Default,
        /// selected numbers are matched by DetailLink; under any other value they are matched by
        /// DecorationKey, and GetItemsToFire expands decoration rows into their menu items.
        /// </summary>
        private CheckDetailSortType _currentSortType;
        private ITranslatableString _title;
        private ITranslatableString _prompt;
        /// <summary>
        /// Rebuilds the sorted check detail for a given sort type. The second constructor leaves it
        /// null, and the sort and timed-fire branches then leave Check as it is.
        /// </summary>
        private Func<CheckDetailSortType, SortedCheckDetail> _sortMyDetail = null;
        /// <summary>
        /// A timed-fire result above 23 hours is ignored and the row keeps its old time, while a
        /// result under one minute is reset to zero.
        /// </summary>
        private readonly TimeSpan MAX_HOLD_TIME = new TimeSpan(23, 0, 0);
        private readonly TimeSpan MIN_HOLD_TIME = new TimeSpan(0, 1, 0);
        private const string TimedFireArgument = "TIMEDFIRE";
        public const string FireNowArgument = "FIRENOW";
        /// <summary>
        /// Rows resolved by the last DetailSelected command. It can hold MiSortedDetail and
        /// DecorationSortedDetail entries and is replaced, not appended to, on each parse.
        /// </summary>
        private List<SortedDetailBase> _selectedSortedDetail = new List<SortedDetailBase>();
        /// <summary>
        /// Numbers parsed from SelectedParentsText: detail links under the Default sort, decoration
        /// keys under the other sorts.
        /// </summary>
        public List<int> SelectedParents = new List<int>();
        IList<int> modifiedMenuItemDetailIndexes = new List<int>();
        /// <summary>
        /// A FireNow command gives "MultipleParent" selection with children grouped under their
        /// parent; any other command gives "MultipleParentChild". Success starts true, so it turns
        /// false only on cancel.
        /// </summary>
        public OpCheckDetailSelectionRequest(ITranslatableString title, ITranslatableString prompt, Func<CheckDetailSortType, SortedCheckDetail> sortFunction, OpsCommandType command = OpsCommandType.None, int tenderMediaID = 0, bool isInTestMode = false)
        {
            RequestType = OpsRequestType.CheckDetailSelection;
            ResourceName = "CheckDetailSelectionDialog";
            // Handheld terminals get a separate dialog resource; every other platform keeps the
            // default one.
            if (SimphonyEnvironment.CPCPlatform.TargetPlatform == ETargetPlatform.HHT)
            {
                ResourceName = "HHTDialogs.HHTCheckDetailSelectionDialog";
            }
            TemplateName = "Request.CheckDetailSelection";
            _title = title;
            _prompt = prompt;
            TimedFireItems = new Dictionary<int, string>();
            this._sortMyDetail = sortFunction;
            SelectionType = command == OpsCommandType.FireNow ? "MultipleParent" : "MultipleParentChild";
            Success = true;
            TenderMediaID = tenderMediaID;
            mIsInTestMode = isInTestMode;
            IsGroupChildItemsWithParent = command == OpsCommandType.FireNow;
        }

        /// <summary>
        /// Unlike the first constructor, this one leaves the sort delegate null, TenderMediaID zero
        /// and Success false until something sets them.
        /// </summary>
        public OpCheckDetailSelectionRequest(ITranslatableString title, ITranslatableString prompt, OpsCommandType command = OpsCommandType.None, bool isInTestMode = false)
        {
            RequestType = OpsRequestType.CheckDetailSelection;
            ResourceName = "CheckDetailSelectionDialog";
            if (SimphonyEnvironment.CPCPlatform.TargetPlatform == ETargetPlatform.HHT)
            {
                ResourceName = "HHTDialogs.HHTCheckDetailSelectionDialog";
            }
            TemplateName = "Request.CheckDetailSelection";
            _title = title;
            _prompt = prompt;
            TimedFireItems = new Dictionary<int, string>();
            SelectionType = command == OpsCommandType.FireNow ? "MultipleParent" : "MultipleParentChild";
            mIsInTestMode = isInTestMode;
        }

        public string SelectionType { get; set; }

        public string Title { get { return _title.GetString(LanguageId); } }

        public string Prompt { get { return _prompt.GetString(LanguageId); } }

        public SortedCheckDetail Check { get; set; }

        public bool Success { get; set; }

        public string SelectedParentsText { get; set; }

        public string ButtonText { get; set; }

        /// <summary>
        /// True when either selection list has entries; a null list counts as empty.
        /// </summary>
        public bool IsItemsSelected
        {
            get
            {
                bool isItemSelected = false;
                if (SelectedParents != null)
                {
                    isItemSelected |= SelectedParents.Any();
                }
                if (_selectedSortedDetail != null)
                {
                    isItemSelected |= _selectedSortedDetail.Any();
                }
                return isItemSelected;
            }
        }

        public string SelectedControls { get; set; }

        public bool IsTimedFireArgumentsEnabled { get; set; }

        public string FireNowCommandArguments
        {
            get
            {
                return FireNowArgument;
            }
        }

        public bool IsTimedFire { get; set; }

        public bool IsReorder { get; set; }
        public bool IsFireNow { get; set; }

        public bool IsReFire { get; set; }

        /// <summary>
        /// Gives TIMEDFIRE only while IsTimedFire is set, and an empty string otherwise.
        /// </summary>
        public string CheckDetailsConfirmArguments
        {
            get
            {
                if (IsTimedFire)
                {
                    return TimedFireArgument;
                }

                return String.Empty;
            }
        }

        void ICommandProcessor.Initialize()
        {
        }

        void ICommandProcessor.Shutdown()
        {
        }

        /// <summary>
        /// Every branch returns Success. Cancel also clears the selection and sets Success to
        /// false, and any command not listed here goes to HandleCommonCommands.
        /// </summary>
        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            if (command.Command == OpsCommandType.DialogOk)
            {
                OpsContext.CloseCurrentRequest();
            }
            else if (command.Command == OpsCommandType.DetailSelected)
            {
                ParseSelectedParents(command);
            }
            else if (command.Command == OpsCommandType.DialogCancel)
            {
                // Clearing every selection holder before closing means code that reads the request
                // after a cancel finds nothing selected.
                SelectedParentsText = null;
                SelectedParents.Clear();
                _selectedSortedDetail.Clear();
                OpsContext.CloseCurrentRequest();
                Success = false;
                return CommandResult.Success;
            }
            else if (command.Command == OpsCommandType.SetTimedFireTime)
            {
                // After the time step, SelectedParentsText is re-announced and Check is fetched
                // again under the current sort, so the dialog shows the new times and keeps its
                // highlighted rows.
                SetTimeFireTime(command.Arguments);
                if(_sortMyDetail != null)
                {
                    var tempSelectedParents = SelectedParentsText;
                    SelectedParentsText = tempSelectedParents;
                    OnPropertyChanged("SelectedParentsText");
                    Check = _sortMyDetail(_currentSortType);
                    OnPropertyChanged("Check");
                }
            }
            else if (command.Command == OpsCommandType.FireBySeat)
            {
                // Pressing the same grouping twice returns to Default. For example, Seat followed
                // by FireBySeat gives Default, while Course followed by FireBySeat gives Seat. The
                // same toggle holds for the next three branches.
                var sortType = _currentSortType == CheckDetailSortType.Seat ? CheckDetailSortType.Default : CheckDetailSortType.Seat;
                _currentSortType = sortType;
                if (_sortMyDetail != null)
                {
                    Check = _sortMyDetail(sortType);
                    OnPropertyChanged("Check");
                }
            }
            else if (command.Command == OpsCommandType.FireByCourse)
            {
                var sortType = _currentSortType == CheckDetailSortType.Course ? CheckDetailSortType.Default : CheckDetailSortType.Course;
                _currentSortType = sortType;
                if (_sortMyDetail != null)
                {
                    Check = _sortMyDetail(sortType);
                    OnPropertyChanged("Check");
                }
            }
            else if (command.Command == OpsCommandType.FireByMajorGroup)
            {
                var sortType = _currentSortType == CheckDetailSortType.MajorGroup ? CheckDetailSortType.Default : CheckDetailSortType.MajorGroup;
                _currentSortType = sortType;
                if (_sortMyDetail != null)
                {
                    Check = _sortMyDetail(sortType);
                    OnPropertyChanged("Check");
                }
            }
            else if (command.Command == OpsCommandType.FireByFamilyGroup)
            {
                var sortType = _currentSortType == CheckDetailSortType.FamilyGroup ? CheckDetailSortType.Default : CheckDetailSortType.FamilyGroup;
                _currentSortType = sortType;
                if (_sortMyDetail != null)
                {
                    Check = _sortMyDetail(sortType);
                    OnPropertyChanged("Check");
                }
            }
            else if (command.Command == OpsCommandType.TenderMedia)
            {
                // A zero number falls back to the TenderMediaID given to the first constructor.
                if (command.Number==0)
                {
                    command.Number = TenderMediaID;
                }
                IList<int> detailLinksToFire = GetItemsToFire();
                GuestCheck dbMediator = OpsContext.OpsProcessor.CheckSession.GuestCheck;
                // Finds the active current-round parents that are not being fired.
                List<CheckDetailItem> nonFireItems = dbMediator.Detail.GetActiveCurrentRoundParentList().Where(item => !detailLinksToFire.Contains(item.DetailLink)).ToList();

                // Only the menu item details among them get a temporary hold for the fire call,
                // and the loop after the call releases that hold whether the fire succeeded or
                // not.
                foreach (DbMenuItemDetail dbMenuItemDetail in nonFireItems.Where(mi => mi is DbMenuItemDetail))
                {
                    dbMenuItemDetail.SetItemTemporaryHold(true);
                }
                // Fire is given command.Number, so the fallback above decides what is fired.
                FireNowProcessor fireNowProcessor = new FireNowProcessor(OpsContext.OpsProcessor, false);
                 ExecutionResult fireResult = fireNowProcessor.Fire((int)command.Number);
                if (fireResult.IsSuccess)
                {
                    // Only on success are the fired parents stamped with the tender number used.
                    foreach (CheckDetailItem detailItem in dbMediator.Detail.GetParentList().Where(item => detailLinksToFire.Contains(item.DetailLink)))
                    {
                        detailItem.FireNowTenderMediaID = (int)command.Number;
                    }
                }
                foreach (DbMenuItemDetail dbMenuItemDetail in nonFireItems.Where(mi => mi is DbMenuItemDetail))
                {
                    dbMenuItemDetail.SetItemTemporaryHold(false);
                }
                // In test mode the request stays open after firing.
                if(!this.mIsInTestMode)
                {
                    this.OpsContext.CloseCurrentRequest();
                }
            }
            else
            {
                HandleCommonCommands(command);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Under the Default sort this returns the SelectedParents list itself. Under any other
        /// sort, each selected decoration row adds the detail links of the Grouped-sort menu item
        /// rows that share its course number, seat, major group or family group, and selected menu
        /// item rows add nothing. For example, selecting the Seat 2 row collects every grouped menu
        /// item whose Seat is 2. A decoration of any other type swaps the result for
        /// SelectedParents.
        /// </summary>
        private IList<int> GetItemsToFire()
        {
            IList<int> selectedLinks = new List<int>();
            if (_currentSortType != CheckDetailSortType.Default)
            {
                _selectedSortedDetail.ForEach(i =>
                {
                    if (i is DecorationSortedDetail)
                    {
                        SortedCheckDetail groupDetail = _sortMyDetail(CheckDetailSortType.Grouped);
                        var decorationDetail = i as DecorationSortedDetail;
                        switch (decorationDetail.DecorationType)
                        {
                            case DecorationType.Course:
                                foreach (SortedDetailBase s in groupDetail.List.Where(item =>
                                    item is MiSortedDetail && (item as MiSortedDetail).KdsCourseNum == decorationDetail.KdsCourseNum))
                                {
                                    selectedLinks.Add(s.DetailItem.DetailLink);
                                }
                                break;
                            case DecorationType.Seat:
                                foreach (SortedDetailBase s in groupDetail.List.Where(item =>
                                    item is MiSortedDetail && (item as MiSortedDetail).Seat == decorationDetail.Seat))
                                {
                                    selectedLinks.Add(s.DetailItem.DetailLink);
                                }
                                break;
                            case DecorationType.MajorGroup:
                                foreach (SortedDetailBase s in groupDetail.List.Where(item =>
                                    item is MiSortedDetail && (item as MiSortedDetail).MajorGroup == decorationDetail.MajorGroup))
                                {
                                    selectedLinks.Add(s.DetailItem.DetailLink);
                                }
                                break;
                            case DecorationType.FamilyGroup:
                                foreach (SortedDetailBase s in groupDetail.List.Where(item =>
                                    item is MiSortedDetail && (item as MiSortedDetail).FamilyGroup == decorationDetail.FamilyGroup))
                                {
                                    selectedLinks.Add(s.DetailItem.DetailLink);
                                }
                                break;
                            default:
                                selectedLinks = SelectedParents;
                                break;
                        }
                    }
                });
            }
            else
            {
                selectedLinks = SelectedParents;
            }

            return selectedLinks;
        }

        /// <summary>
        /// A null or empty argument changes nothing; otherwise each selected row gets the same
        /// step.
        /// </summary>
        private void SetTimeFireTime(string arguments)
        {
            if (!String.IsNullOrEmpty(arguments))
            {
                _selectedSortedDetail.ForEach(item => 
                {
                    SetHeldStatusAndTimedFireTime(item, arguments);
                });
            }
        }

        //BEGIN Check Detail List Setup

        private void ParseSelectedParents(OpsCommand command)
        {
            //Parses the selected parent links passed as a command parameter & attempts to add the associated sorted check detail
            //to the _selectedSortedDetail List
            SelectedParents.Clear();
            // Both lists are cleared first, so each DetailSelected replaces the previous
            // selection.
            _selectedSortedDetail.Clear();

            if (!String.IsNullOrEmpty(SelectedParentsText))
            {
                // Tokens that are not numbers are skipped. For example, "12,abc,15" adds 12 and 15
                // and tries to resolve each one to a row.
                string[] links = SelectedParentsText.Split(',');
                foreach (string link in links)
                {
                    int detailLink = 0;
                    if (int.TryParse(link, out detailLink))
                    {
                        SelectedParents.Add(detailLink);
                        TryAddSortedDetailItem(detailLink);
                    }
                }
            }

            // Rows passed directly in the command data are added as well, and rows already present
            // are skipped.
            if (command.Data is object[])
            {
                foreach (SortedDetailBase sortedItem in (command.Data as object[]).Where(item => item is SortedDetailBase))
                {
                    if (!_selectedSortedDetail.Contains(sortedItem))
                    {
                        _selectedSortedDetail.Add(sortedItem);
                    }
                }
            }
            // Filters combo meals in list order. A combo parent is kept and its combo number
            // recorded. A main or side is kept only if the parent of its combo came earlier. Other
            // combo members are dropped, and non-combo items are kept. For example, parent, then
            // side of combo 3 keeps only the parent; side, then parent keeps both.
            IList<int> comboMealNumbers = new List<int>();
            List<SortedDetailBase> tempList = new List<SortedDetailBase>();
            foreach (MiSortedDetail _selectedSortDetail in _selectedSortedDetail.Where(element => element is MiSortedDetail))
            {
                if (_selectedSortDetail.MenuItem.IsPartOfComboMeal) // This Menu Item is part of a combo meal
                {
                    if (_selectedSortDetail.MenuItem.IsComboMealParent) // This Menu Item is the Combo Meal Parent
                    {
                        comboMealNumbers.Add((int)_selectedSortDetail.MenuItem.ComboMealNumber);
                        tempList.Add(_selectedSortDetail);
                    }
                    else if (_selectedSortDetail.MenuItem.IsComboMealMainOrSide) // This Menu Item is the main or side
                    {
                        if (!comboMealNumbers.Contains((int)_selectedSortDetail.MenuItem.ComboMealNumber))
                            tempList.Add(_selectedSortDetail); //Combo Meal Family doesn't exist in the list
                    }
                }
                else
                {
                    tempList.Add(_selectedSortDetail);
                }
            }

            // Decoration rows are appended after the filtered menu items, so they end up at the
            // end of the list.
            tempList.AddRange(_selectedSortedDetail.Where(element => element is DecorationSortedDetail)); //Decoration items are not children of the parent MI items, therefore the list would not have Decoration detail. 
            _selectedSortedDetail = tempList;
            OnPropertyChanged("IsItemsSelected");
        }

        //END Check Detail List Setup

        private void SetHeldStatusAndTimedFireTime(SortedDetailBase selectedItem, string argument)
        {
            // Only the HOLD argument sets this flag; GetTimedFireTime resets it for every other
            // argument.
            bool holdModeRequested = false;
            var timeSpanToAdd = GetTimedFireTime(argument, ref holdModeRequested);
            // A null row changes nothing, but the list below is still rebuilt into a new instance.
            if (selectedItem != null)
            {
                SetItemFireTime(selectedItem, timeSpanToAdd, holdModeRequested, false);
                SetSeatCourseFireTimes(selectedItem, holdModeRequested);
            }
            //Below code is used to refresh the sorted list
            SortedDetailBase[] arry = new SortedDetailBase[_selectedSortedDetail.Count];
            _selectedSortedDetail.CopyTo(arry);
            _selectedSortedDetail = arry.ToList();
        }

        /// <summary>
        /// Only Course and Seat decorations pass their time on. By this point the decoration's own
        /// span has already been updated, and each matching grouped menu item receives that span as
        /// a replacement rather than as an addition. Major and family group rows change only
        /// themselves.
        /// </summary>
        private void SetSeatCourseFireTimes(SortedDetailBase selectedItem, bool holdModeRequested)
        {
            if (selectedItem is DecorationSortedDetail)
            {
                SortedCheckDetail groupDetail = _sortMyDetail(CheckDetailSortType.Grouped);
                var decorationDetail = selectedItem as DecorationSortedDetail;

                if (decorationDetail.DecorationType == DecorationType.Course)
                {
                    foreach (SortedDetailBase sItem in groupDetail.List.Where(item =>
                        item is MiSortedDetail && (item as MiSortedDetail).KdsCourseNum == decorationDetail.KdsCourseNum))
                    {
                        SetItemFireTime(sItem, decorationDetail.TimedFireTimeSpan, holdModeRequested, true);
                    }
                }
                else if (decorationDetail.DecorationType == DecorationType.Seat)
                {
                    foreach (SortedDetailBase sItem in groupDetail.List.Where(item =>
                        item is MiSortedDetail && (item as MiSortedDetail).Seat == decorationDetail.Seat))
                    {
                        SetItemFireTime(sItem, decorationDetail.TimedFireTimeSpan, holdModeRequested, true);
                    }
                }
            }
        }

        /// <summary>
        /// A zero step either toggles the hold (for HOLD) or clears the time and hold (for
        /// CLEARTIME or an unknown argument). A non-zero step is added to the current span, or
        /// replaces it when replaceFireTime is set. For example, 0:30 plus INCREASEHOUR gives 1:30,
        /// which is held; 0:00 plus DECREASEMINUTES gives -0:01, which becomes zero and unheld; and
        /// 22:30 plus one hour exceeds 23:00, so the row stays unchanged.
        /// </summary>
        private void SetItemFireTime(SortedDetailBase sortedDetail, TimeSpan timeSpanToAdd, bool holdModeRequested, bool replaceFireTime)
        {
            if (timeSpanToAdd == TimeSpan.Zero)
            {
                if (holdModeRequested) //Toggle hold state
                {
                    var currentHoldState = HoldState(sortedDetail);
                    SetHoldFireStatus(sortedDetail, timeSpanToAdd, !currentHoldState);
                }
                else
                {
                    SetHoldFireStatus(sortedDetail, timeSpanToAdd, false);
                }

            }
            else
            {
                var newTimeSpan = TimedFireTimeSpan(sortedDetail).Add(timeSpanToAdd);
                if (replaceFireTime)
                    newTimeSpan = timeSpanToAdd;
                if (newTimeSpan <= MAX_HOLD_TIME)
                {
                    if (newTimeSpan < MIN_HOLD_TIME)  // Revert to 0 timespan if adjusting by minutes moves under first minute
                    {
                        newTimeSpan = TimeSpan.Zero;
                    }
                    SetHoldFireStatus(sortedDetail, newTimeSpan, true);
                    //Side Effect: To store ON_TIMED_FIRE status, the value of TimedFireTimespan needs to be Zero
                    if (TimedFireTimeSpan(sortedDetail) == TimeSpan.Zero)
                    {
                        SetHoldFireStatus(sortedDetail, newTimeSpan, false);
                    }
                }
            }
        }

        /// <summary>
        /// True only for a strictly positive stored span.
        /// </summary>
        private bool TimedFireState(SortedDetailBase sortedDetail)
        {
            return TimedFireTimeSpan(sortedDetail) > TimeSpan.Zero;
        }

        /// <summary>
        /// A menu item reports its OnHold flag, and a decoration row reports
        /// ShowHoldInPreviousRoundColumn; any other row type counts as not held.
        /// </summary>
        private bool HoldState(SortedDetailBase sortedDetail)
        {
            if (sortedDetail is MiSortedDetail)
            {
                return ((sortedDetail as MiSortedDetail).MenuItem).OnHold;
            }
            else if (sortedDetail is DecorationSortedDetail)
            {
                return (sortedDetail as DecorationSortedDetail).ShowHoldInPreviousRoundColumn;
            }

            return false;
        }

        /// <summary>
        /// Reads the span from the menu item or the decoration row; any other row type gives zero.
        /// </summary>
        private TimeSpan TimedFireTimeSpan(SortedDetailBase sortedDetail)
        {
            if (sortedDetail is MiSortedDetail)
            {
                return ((sortedDetail as MiSortedDetail).MenuItem).TimedFireTimeSpan;
            }
            else if (sortedDetail is DecorationSortedDetail)
            {
                return (sortedDetail as DecorationSortedDetail).TimedFireTimeSpan;
            }

            return TimeSpan.Zero;
        }

        /// <summary>
        /// Condiment menu items are left untouched. Decoration rows keep their hold in
        /// ShowHoldInPreviousRoundColumn, and rows of any other type are not changed.
        /// </summary>
        private void SetHoldFireStatus(SortedDetailBase sortedDetail, TimeSpan timeSpan, bool hold)
        {
            MiSortedDetail menuItemDetail = sortedDetail as MiSortedDetail;
            DecorationSortedDetail decorationDetail = sortedDetail as DecorationSortedDetail;
            if (menuItemDetail != null && !((menuItemDetail).MenuItem.Cndmnt))
            {
                (menuItemDetail).MenuItem.TimedFireTimeSpan = timeSpan;
                (menuItemDetail).MenuItem.SetItemHoldStatus(hold);
            }
            else if (decorationDetail != null)
            {
                (decorationDetail).ShowHoldInPreviousRoundColumn = hold;
                (decorationDetail).TimedFireTimeSpan = timeSpan;
            }
        }

        /// <summary>
        /// Matching ignores case because the argument is upper-cased with the invariant culture
        /// first. The upper-cased value is also published on TimedFireTimeChangeType for the view.
        /// An unknown argument acts like CLEARTIME: zero span and no hold. The caller has already
        /// excluded null.
        /// </summary>
        private TimeSpan GetTimedFireTime(string arguments, ref bool holdModeRequested)
        {

            arguments = arguments.ToUpper(CultureInfo.InvariantCulture);
            TimedFireTimeChangeType = arguments;
            holdModeRequested = false;
            switch (arguments)
            {
                case "INCREASEHOUR":
                    return new TimeSpan(1, 0, 0);
                case "DECREASEHOUR":
                    return new TimeSpan(-1, 0, 0);
                case "DECREASEMINUTES":
                    return new TimeSpan(0, -1, 0);
                case "INCREASEMINUTES":
                    return new TimeSpan(0, 1, 0);
                case "DECREASEFIVEMIN":
                    return new TimeSpan(0, -5, 0);
                case "INCREASEFIVEMIN":
                    return new TimeSpan(0, 5, 0);
                case "CLEARTIME":
                    return TimeSpan.Zero;
                case "HOLD":
                    holdModeRequested = true;
                    return TimeSpan.Zero;
                default:
                    return TimeSpan.Zero;
            }
        }

        string timedFireTimeChangeType;
        public string TimedFireTimeChangeType
        {
            get
            {
                return timedFireTimeChangeType;
            }
            set
            {
                timedFireTimeChangeType = value;
                OnPropertyChanged("TimedFireTimeChangeType");
            }
        }

        /// <summary>
        /// Searches the current Check's flattened menu item list, matching by DecorationKey under a
        /// non-Default sort and by DetailLink otherwise. First throws when nothing matches, and
        /// that exception is swallowed, so an unmatched number stays in SelectedParents only. A row
        /// already selected is not added again.
        /// </summary>
        private void TryAddSortedDetailItem(int link)
        {
            SortedDetailBase item = null;
            try
            {
                IEnumerable<SortedDetailBase> currentCheckDetailItems = Check.GetFlattenedMenuItemSortedDetailList();
                item = _currentSortType != CheckDetailSortType.Default
                    ? currentCheckDetailItems.First(i => i != null && i.DecorationKey == link)
                    : currentCheckDetailItems.First(i => i.DetailItem != null && i.DetailItem.DetailLink == link);
            }
            catch (Exception)
            {
            }
            if (item != null && !_selectedSortedDetail.Contains(item))
            {
                _selectedSortedDetail.Add(item);
            }
        }
    }
}
