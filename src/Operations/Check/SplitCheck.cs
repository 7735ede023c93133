/*
 * Runs the split-check screen for the current guest check. The constructor builds the working
 * checks in `_allChecks`: the primary check plus either empty split checks or one check per seat.
 * It also pages them into four bound slots. Commands from the screen select lines on one check
 * (recorded in `SourceKey`) and then move, split or share them onto another check. Cancel puts
 * back a copy of the original detail taken at construction. Save either writes each non-empty
 * split as a new held check or, in seat mode, folds the seat checks back into the primary check.
 * Automatic discounts on the session check stay disabled from construction until save or cancel
 * restores the remembered flag.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Text;
using Elmetor.Ops;
using Elmetor.Ops.State;
using Elmetor.Ops.Communications;
using Elmetor.Ops.CommandHandlers;
using Elmetor.PosCore.Printing;
using Elmetor.TotalsPosting;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Elmetor.Ops.Input;
using Elmetor.Ops.Operations.Check;
using Elmetor.PosCore.DataStore;
using System.Windows.Controls;
using System.Windows.Input;

namespace Elmetor.Ops.Operations.Check
{
    /// <summary>
    /// Passes itself as the comparer of `_allChecks`, so keys are ordered by the number parsed from
    /// them rather than as text: by split number in split mode and by seat number otherwise.
    /// </summary>
    internal class SplitCheck : BaseOperations, IComparer<String>
    {
        /// <summary>
        /// Seat value meaning "no seat chosen yet". `AddNewCheck` replaces it with the next free
        /// seat in seat mode, and `GetSeatFromDictionaryKey` returns it for keys without the seat
        /// prefix.
        /// </summary>
        internal readonly int NEW_SEAT = -1;
        /// <summary>
        /// Fixed, untranslated prefix of seat-mode keys such as "Seat 3".
        /// `GetSeatFromDictionaryKey` parses it back, so keys do not depend on the display language
        /// used by `SeatDescriptor`.
        /// </summary>
        private readonly string SEAT = "Seat ";
        /// <summary>
        /// Split-mode keys have the form "&lt;primary check number&gt;/&lt;n&gt;", for example
        /// "1234/2". `GetCheckCountFromDictionaryKey` reads the part after this separator.
        /// </summary>
        private readonly string CHECK_SEPARATOR = "/";
        internal const int MOVE_ALL = -1;
        /// <summary>
        /// Every working check keyed by its ID. The primary check's key is its check number, which
        /// sorts first because `Compare` gives it 0 in split mode and -1 in seat mode.
        /// </summary>
        internal SortedList<String, SplitCheckItem> _allChecks;
        /// <summary>
        /// Starts as a blank item and is replaced in `AddChecks` by the `_allChecks` entry for the
        /// original check. The second constructor only sets its `CS`.
        /// </summary>
        internal SplitCheckItem _primaryCheck = new SplitCheckItem();
        private Dictionary<int, int> _savedSeats = new Dictionary<int, int>();
        /// <summary>
        /// The page of checks currently shown. `UpdateSplitChecks` rebuilds it, and the
        /// `SplitCheckItemN` properties index into it.
        /// </summary>
        internal ObservableCollection<SplitCheckItem> _splitChecks = new ObservableCollection<SplitCheckItem>();
        private int _checksPerPage;
        private int _startIndex;
        /// <summary>
        /// Shared copy options for every detail copy made here (`SaveCheckDetail` and
        /// `AddDetailItem`). The constructor sets them to keep links, round data, hold-and-fire
        /// state and posting time.
        /// </summary>
        private CopyItemParameters _detailCopyParameters = new CopyItemParameters();
        /// <summary>
        /// Seats to put in the filter when `KeepSplitCheckDetails` runs. Cancel in filtered mode
        /// rebuilds this list.
        /// </summary>
        protected List<int> SelectedSeats = new List<int>();
        internal SplitType _splitType = SplitType.SplitCheck;
        private bool _isMobile = false;
        /// <summary>
        /// Set by every completed `MoveCheckDetail`. Cancel asks for confirmation only when it is
        /// true.
        /// </summary>
        internal bool _changesMade = false;
        /// <summary>
        /// Copy of the original detail taken by `SaveCheckDetail`. `RestoreCheckDetail` puts it
        /// back on the live check.
        /// </summary>
        private GuestCheck _savedCheck = null;
        /// <summary>
        /// Whether automatic discounts are currently applied to the working checks. It starts
        /// false, is flipped by `ToggleAutoDiscount`, and decides whether moves strip and re-add
        /// them and whether `CreateNewCheck` adds them.
        /// </summary>
        internal bool _isAutoDiscountOn = false;
        /// <summary>
        /// Open seats of the session check as they were when the main constructor ran.
        /// `GetNextSeatInAllChecks` treats all of them as taken while seat filtering is active.
        /// </summary>
        private IList<int> _openSeats;
        public bool IsInTestMode;
        /// <summary>
        /// The session check's `AutomaticDiscountsDisabled` value from before the constructor
        /// forced it to true. Save, cancel and each new split check get this value back.
        /// </summary>
        private bool Saved_AutoDiscountState;
        private bool _cancelVisible = true;
        private bool _shareButtonVisible = true;
        private bool _addNewCheckVisible = true;
        private bool _hasNextVisible = true;
        private bool _hasPrevVisible = true;
        public bool InitiallySeatFiltered { get; set; }
        public List<int> InitialFilteredSeats { get; set; }
        /// <summary>
        /// Builds a comma list of the active seat filter and refills `InitialFilteredSeats` with
        /// the same seats. For example, filter [2, 5] gives ",2,5", which is trimmed to "2,5".
        /// Without filtering it returns the lowest open seat and leaves `InitialFilteredSeats`
        /// empty; `Min()` throws `InvalidOperationException` if there are no open seats.
        /// </summary>
        protected string GetInitialSelectedSeats()
        {
            string seats = string.Empty;
            this.InitialFilteredSeats = new List<int>();
            if (CS.GuestCheck.FilteringActive)
            {
                for (int i = 0; i < CS.GuestCheck.Detail.SeatFilter.Count; i++)
                {
                    seats = seats + "," + CS.GuestCheck.Detail.SeatFilter[i].ToString(OP.CurrentCultureInfo);
                    this.InitialFilteredSeats.Add(CS.GuestCheck.Detail.SeatFilter[i]);
                }
            }
            else
            {
                seats = (CS.GuestCheck.GetOpenSeats().Min()).ToString(OP.CurrentCultureInfo);
            }
            return seats.Trim(',');
        }
        /// <summary>
        /// Makes the lowest selected seat the current seat. Does nothing when no seat is selected.
        /// </summary>
        protected void SetActiveSeat()
        {
            if (SelectedSeats != null && SelectedSeats.Count > 0)
            {
                CS.GuestCheck.SetCurrentSeat(SelectedSeats.Min());
            }
        }
        /// <summary>
        /// Applies `SelectedSeats` as the seat filter on the session check. It then recalculates
        /// memo-check manual discounts and service charges, resorts the detail and sets the memo
        /// guest count. With no seats selected it clears the filter instead. Totals are
        /// recalculated in both cases. Test mode skips closing the page and the sort.
        /// </summary>
        internal CommandResult KeepSplitCheckDetails()
        {
            if (!IsInTestMode)
            {
                ClosePage();
            }

            if (SelectedSeats != null && SelectedSeats.Count > 0)
            {
                SetActiveSeat();
                // The current seat is set first, and then each selected seat is put in the filter
                // one by one.
                SelectedSeats.ForEach(seat => CS.GuestCheck.PutSeatInFilter(seat));
                CS.ResetCurrentParentAndChildItem();
                CS.GuestCheck.RecalculateManualDiscountsForMemoCheck();
                CS.GuestCheck.UpdateManualServiceCharges();
                if (CS.AddAutomaticDiscounts && CS.AutoDiscountsActive)
                {
                    // Automatic discounts of the current round are taken off and reapplied only
                    // when both the add flag and the active flag of the session are set.
                    CS.RemoveCurrentRoundAutomaticDiscountsTemporarily();
                    CS.ReapplyAutomaticDiscounts(OP);
                }
                // The sort flag is set even in test mode. Only the actual sort call is skipped
                // there.
                CS.DoSortCheckDetail = true;
                if (!IsInTestMode)
                {
                 CS.SortCheckDetail();
                }
                Utility.SetMemoCheckGuestCount(CS);
            }
            else
            {
                CS.GuestCheck.ResetSeatFilter();
            }

            CS.CalculateTotals();
            return CommandResult.Success;
        }
        public override bool PuMeInTheCache
        {
            get { return true; }
        }

        /// <summary>
        /// Returns the lowest seat from 1 to 63 that is neither taken nor closed on the primary
        /// check. For example, with taken seats {1, 2, 4} and none closed it returns 3. Returns 1
        /// if every seat in that range is taken or closed.
        /// </summary>
        private int GetNextSeatInAllChecks()
        {
            List<int> busySeats = new List<int>();
            if (CS.GuestCheck.FilteringActive)
            {
                // While filtering, the open-seat snapshot from construction counts as taken, not
                // the seats of the working checks.
                busySeats = _openSeats.ToList();
            }
            else
            {
                foreach (KeyValuePair<string, SplitCheckItem> item in _allChecks)
                {
                    // The primary check is skipped because its `Seat` is `NEW_SEAT`, not a real
                    // seat.
                    if (item.Key != _primaryCheck.CheckID)
                    {
                        busySeats.Add(item.Value.Seat);
                    }
                }
            }
            int nextSeat = 1;
            // The upper bound is exclusive, so seat 64 is never chosen here.
            for (int i = 1; i < 64 ; i++)
            {
                if (!busySeats.Contains(i) && !_primaryCheck.GuestCheck.SeatClosed(i))
                {
                    nextSeat = i;
                    break;
                }
            }
            return nextSeat;
        }
        private string SeatDescriptor
        {
            get
            {
                // Translated word for "Seat" in the current language. Used in the seat-mode title
                // and in each seat check's label.
                return new TransTextString(OpsText.ESplitCheckIds.Seat, OP.Text).GetString(OP.CurrentLangId);
            }
        }
        private string GetSeatText(int seat)
        {
            // Display label such as "Seat 3". Only the key built below is parsed back; this label
            // is not.
            return SeatDescriptor + " " + seat.ToString();
        }

        private string GetSeatDictionaryKey(int seat)
        {
            return SEAT + seat.ToString();
        }
        /// <summary>
        /// Reverses `GetSeatDictionaryKey`: "Seat 12" gives 12. Returns `NEW_SEAT` for a null or
        /// empty key or one without the prefix (such as the primary check number), and 0 when the
        /// text after the space is not a number.
        /// </summary>
        private int GetSeatFromDictionaryKey(string key)
        {
            int seat = NEW_SEAT;
            if (!String.IsNullOrEmpty(key) && key.Contains(SEAT))
            {
                // The key is split on the space, so the seat number is the second part.
                string[] splits = key.Split(' ');
                try
                {
                    seat = int.Parse(splits[1]);
                }
                catch
                {
                    seat = 0;
                }
            }
            return seat;
        }

        /// <summary>
        /// The key uses the primary check ID and the number of checks already present plus one.
        /// With only the primary present, check 1234 gets "1234/2". The numbers stay consecutive
        /// because only the highest one is ever deleted.
        /// </summary>
        private string GetCheckDictionaryKey(string CheckId)
        {
            return String.Format("{0}{1}{2}", _primaryCheck.CheckID, CHECK_SEPARATOR, _allChecks.Count + 1);
        }

        /// <summary>
        /// Returns the number after the separator, for example 3 for "1234/3". Returns 0 for the
        /// primary key (no separator) or for text that does not parse.
        /// </summary>
        private int GetCheckCountFromDictionaryKey(string key)
        {
            int count = 0;
            string[] splits = key.Split(CHECK_SEPARATOR.ToCharArray());
            if (splits.Length > 1)
            {
                try
                {
                    count = int.Parse(splits[1]);
                }
                catch
                {
                    count = 0;
                }
            }
            return count;
        }
        /// <summary>
        /// Compares by split number in split mode and by seat number in the other modes.
        /// `ContainsKey` and `Add` on `_allChecks` use this comparer too, so two keys that parse to
        /// the same number count as the same key.
        /// </summary>
        public int Compare(string left, string right)
        {
            int rightData = 0;
            int leftData = 0;

            if (this._splitType == SplitType.SplitCheck)
            {
                leftData = GetCheckCountFromDictionaryKey(left);
                rightData = GetCheckCountFromDictionaryKey(right);
            }
            else
            {
                leftData = GetSeatFromDictionaryKey(left);
                rightData = GetSeatFromDictionaryKey(right);
            }
            return leftData.CompareTo(rightData);
        }
        /// <summary>
        /// Picks the screen template by the mobile flag given to the main constructor.
        /// </summary>
        public override string SystemTemplate
        {
            get
            {
                if (_isMobile)
                {
                    return "Operations.SplitCheckMobile";
                }
                else
                {
                    return "Operations.SplitCheck";
                }
            }

        }

        /// <summary>
        /// Split mode shows the split-check title, seat mode the translated seat word, and the
        /// seat-filter mode the memo-check title.
        /// </summary>
        public override string Title
        {
            get
            {
                if (_splitType == SplitType.SplitCheck)
                {
                    return OP.Text.GetString(OpsText.ESplitCheckIds.SplitCheck, OP.CurrentLangId);
                }
                else if (_splitType == SplitType.SplitBySeat)
                {
                    return SeatDescriptor;
                }
                else
                {
                    return OP.Text.GetString(OpsText.ETitlesIds.MemoCheck, OP.CurrentLangId);
                }

            }

        }
        /// <summary>
        /// Rebuilds `_splitChecks` for the current page. Position counts from 0 at the primary key.
        /// In split mode the primary check is pinned first, followed by the checks at positions
        /// `startIndex` up to `startIndex + checksPerPage - 1`. In seat mode the primary is hidden
        /// and the first seat check is pinned instead. For example, with 3 per page and
        /// `startIndex` 1, seat mode shows Seat 1 and then Seats 2 to 4. Nothing is rebuilt while
        /// the primary has no check ID.
        /// </summary>
        public void UpdateSplitChecks()
        {
            if (String.IsNullOrEmpty(_primaryCheck.CheckID))
            {
                return;
            }
            _splitChecks.Clear();
            if (_primaryCheck != null && _allChecks.ContainsKey(_primaryCheck.CheckID) && _splitType == SplitType.SplitCheck)
            {
                _splitChecks.Add(_allChecks[_primaryCheck.CheckID]);
            }
            bool SkipSeat = false;
            int itemCount = -1;
            foreach (string key in _allChecks.Keys)
            {
                itemCount++;
                if (key == _primaryCheck.CheckID)
                {
                    // Flags that the next key directly follows the primary. Seat mode pins that
                    // key.
                    SkipSeat = true;
                    continue;
                }

                if (_splitType == SplitType.SplitBySeat & SkipSeat == true)
                {
                    _splitChecks.Add(_allChecks[key]);
                    SkipSeat = false;
                    // The pinned seat check does not use up a page position, so the following seat
                    // counts as position 1.
                    itemCount--;
                    continue;
                }

                if (itemCount >= startIndex && itemCount < (startIndex + checksPerPage))
                {
                    _splitChecks.Add(_allChecks[key]);
                }
            }
        }
        /// <summary>
        /// Four fixed slots bound by the screen. A slot past the end of the current page returns a
        /// hidden placeholder, so bindings never see null.
        /// </summary>
        public SplitCheckItem SplitCheckItem1
        {
            get { return GetSplitCheckItem(0); }
        }
        public SplitCheckItem SplitCheckItem2
        {
            get { return GetSplitCheckItem(1); }
        }
        public SplitCheckItem SplitCheckItem3
        {
            get { return GetSplitCheckItem(2); }
        }
        public SplitCheckItem SplitCheckItem4
        {
            get { return GetSplitCheckItem(3); }
        }

        /// <summary>
        /// The sorted detail of each slot's check. Empty slots give the placeholder's detail.
        /// </summary>
        public SortedCheckDetail SplitCheckItem1SortedDetail
        {
            get { return GetSplitCheckItem(0).SortedDetail; }
        }
        public SortedCheckDetail SplitCheckItem2SortedDetail
        {
            get { return GetSplitCheckItem(1).SortedDetail; }
        }
        public SortedCheckDetail SplitCheckItem3SortedDetail
        {
            get { return GetSplitCheckItem(2).SortedDetail; }
        }
        public SortedCheckDetail SplitCheckItem4SortedDetail
        {
            get { return GetSplitCheckItem(3).SortedDetail; }
        }
        /// <summary>
        /// Visibility of each slot. Reading it through `GetSplitCheckItem` also sets `Visible` on
        /// the item.
        /// </summary>
        public bool SplitCheckItem1Visible
        {
            get { return GetSplitCheckItem(0).Visible; }
        }
        public bool SplitCheckItem2Visible
        {
            get { return GetSplitCheckItem(1).Visible; }
        }
        public bool SplitCheckItem3Visible
        {
            get { return GetSplitCheckItem(2).Visible; }
        }
        public bool SplitCheckItem4Visible
        {
            get { return GetSplitCheckItem(3).Visible; }
        }
        /// <summary>
        /// One placeholder shared by all empty slots. It is created on first use and hidden on each
        /// request.
        /// </summary>
        private SplitCheckItem _InvisibleItem;
        /// <summary>
        /// Also marks a real item visible as a side effect, so the item shown in a slot is always
        /// visible.
        /// </summary>
        internal SplitCheckItem GetSplitCheckItem(int index)
        {
            if (index >= _splitChecks.Count)
            {
                if (_InvisibleItem == null)
                {
                    _InvisibleItem = new SplitCheckItem();
                }
                _InvisibleItem.Visible = false;
                return _InvisibleItem;
            }
            else
            {
                _splitChecks[index].Visible = true;
                return _splitChecks[index];
            }
        }

        public String AddButtonText
        {
            get
            {
                // Seat mode adds a seat and split mode adds a check. Both buttons run the same
                // `AddNewCheck` command.
                return OP.GetOpsText(_splitType == SplitType.SplitBySeat ? OpsText.ESplitCheckIds.AddSeat : OpsText.ESplitCheckIds.AddNewCheck);
            }
        }

        public String ToggleAutoDiscountButtonText
        {
            get
            {
                // The label shows the opposite of the current state: "remove" while automatic
                // discounts are applied.
                return OP.GetOpsText(_isAutoDiscountOn ? OpsText.ESplitCheckIds.RemoveAutoDiscount : OpsText.ESplitCheckIds.AddAutoDiscount);
            }
        }

        public bool RemoveLastSplitButtonVisible
        {
            get { return _splitType == SplitType.SplitCheck; }
        }

        /// <summary>
        /// This setter raises `PropertyChanged`. The share, add, next and previous visibility
        /// setters below only store the value.
        /// </summary>
        public bool CancelVisible
        {
            get
            {
                return _cancelVisible;
            }
            set
            {
                _cancelVisible = value;
                OnPropertyChanged("CancelVisible");
            }
        }
        /// <summary>
        /// True when checks remain after the current page. Seat mode adds one for the pinned first
        /// seat. For example, the primary plus 4 splits with 3 per page from index 1 gives 5 &gt;
        /// 4, so there is a next page.
        /// </summary>
        public bool hasNext
        {
            get
            {
                return _allChecks.Count > startIndex + checksPerPage + ((_splitType == SplitType.SplitBySeat) ? 1 : 0);
            }
        }
        /// <summary>
        /// Position 1 is the first page position after the primary (or the pinned seat), so there
        /// is no earlier page at or below it.
        /// </summary>
        public bool hasPrevious
        {
            get
            {
                if (startIndex <= 1)
                {
                    return false;
                }

                return true;
            }
        }
        /// <summary>
        /// The getter resets an index past the end of `_allChecks` to 1, which can happen after
        /// checks are deleted.
        /// </summary>
        public int startIndex
        {
            get
            {
                if (_startIndex > _allChecks.Count)
                {
                    _startIndex = 1;
                }
                return _startIndex;
            }
            set { _startIndex = value; }
        }
        /// <summary>
        /// Setting the page size raises the paging notifications and rebuilds the visible page.
        /// </summary>
        public int checksPerPage
        {
            get { return _checksPerPage; }
            set
            {
                _checksPerPage = value;
                OnPaginationChanged();
            }
        }
        public bool HasAutoDiscount { get; set; }
        public Visibility SeatVisibility { get; set; }
        /// <summary>
        /// Key of the check whose lines are selected as the source of a move or share. A null or
        /// empty value means no selection. It is set by detail selection and cleared after deletes
        /// and whole-check moves.
        /// </summary>
        public String SourceKey { get; set; }

        public bool ShareButtonVisible
        {
            get
            {
                return _shareButtonVisible;
            }
            set
            {
                _shareButtonVisible = value;
            }
        }

        public bool AddNewCheckVisible
        {
            get
            {
                return _addNewCheckVisible;
            }
            set
            {
                _addNewCheckVisible = value;
            }
        }

        public bool HasNextVisible
        {
            get
            {
                return _hasNextVisible;
            }
            set
            {
                _hasNextVisible = value;
            }
        }

        public bool HasPrevVisible
        {
            get
            {
                return _hasPrevVisible;
            }
            set
            {
                _hasPrevVisible = value;
            }
        }

        /// <summary>
        /// Captures the open seats and sets the page size (1 on mobile, 3 otherwise). Outside
        /// seat-filter mode it copies the original detail, builds the working checks and goes to
        /// the first page. It then remembers the session check's automatic-discount flag and turns
        /// automatic discounts off for the duration of the split. `isSuccess` ends up true on every
        /// path that returns normally.
        /// </summary>
        public SplitCheck(OpsProcessor OP, SplitType splitType, bool hasAutoDiscount, out bool isSuccess, bool isMobile)
        {
            // The comparer reads `_splitType`. That is only assigned below, but no key is added
            // before `AddChecks` runs, which is after the assignment.
            this._allChecks = new SortedList<string, SplitCheckItem>(this);
            isSuccess = false;
            this.OpsProcessor = OP;
            // Snapshot taken before any line moves. `GetNextSeatInAllChecks` uses it while
            // filtering is active.
            this._openSeats = CS.GuestCheck.GetOpenSeats();
            if (isMobile)
            {
                OpsProcessor.OpsContext.IsTouchSplitCheckPage = true;

            }
            this._splitType = splitType;
            this._isMobile = isMobile;
            // Paging starts at position 1, the first position after the primary.
            this.startIndex = 1;
            if (_isMobile)
            {
                checksPerPage = 1;
            }
            else
            {
                checksPerPage = 3;
            }
            _detailCopyParameters.KeepDetailLink = true;
            _detailCopyParameters.KeepRoundInformation = true;
            _detailCopyParameters.KeepHoldAndFireState = true;
            _detailCopyParameters.KeepPostingTime = true;
            // Seat-filter mode builds no working checks, so `_allChecks` stays empty and
            // `_primaryCheck` stays the blank item.
            if (splitType != SplitType.SeatFilter)
            {
                // The copy must exist before `AddChecks` moves any line off the live check,
                // because cancel restores from it.
                SaveCheckDetail();
                AddChecks();
                // Each added check jumps to the last page, so this returns to the start. It does
                // nothing when already at index 1.
                FirstPage();
                this.SeatVisibility = Visibility.Visible;
            }
            isSuccess = true;
            this.SourceKey = string.Empty;
            this.Saved_AutoDiscountState = CS.GuestCheck.AutomaticDiscountsDisabled;
            // The live check gets automatic discounts disabled. Save and cancel put
            // `Saved_AutoDiscountState` back.
            CS.GuestCheck.AutomaticDiscountsDisabled = true;
            if (hasAutoDiscount)
            {
                HasAutoDiscount = true;
                OnPropertyChanged("HasAutoDiscount");
            }

            if (HasAutoDiscount && _isAutoDiscountOn)
            {
                this._primaryCheck.CS.GuestCheck.AutomaticDiscountsDisabled = false;
                if (this._primaryCheck.CS.FindAndAddAutomaticDiscounts(500, this.OP))
                {
                    this._primaryCheck.CS.CalculateTotals();
                }
            }
        }

        /// <summary>
        /// Lightweight constructor. It only sets the primary session, the processor and the split
        /// type, and resets the check's manual covers to the primary-check value. It builds no
        /// working checks and leaves `_allChecks` unassigned.
        /// </summary>
        public SplitCheck(CheckSession cs, SplitType splitType)
        {
            this._primaryCheck.CS = cs;
            this.OpsProcessor = cs.OpsProc;
            cs.GuestCheck.ManualCovers = cs.GuestCheck.PrimaryCheckManualCovers;
            this._splitType = splitType;
        }

        /// <summary>
        /// Gives each open seat its own split check, with seats in ascending order. The lowest seat
        /// maps to position 0, which is the primary, so its lines stay where they are. Each higher
        /// seat maps to the next check, and new checks are added when there are fewer checks than
        /// seats. For example, seats 1, 2, 3 with the primary and "1234/2" present map seat 1 to
        /// the primary, seat 2 to "1234/2" and seat 3 to a new "1234/3". Nothing happens with fewer
        /// than two sorted lines.
        /// </summary>
        internal void CreateCheckForEachSeat()
        {
            if (_primaryCheck == null)
            {
                return;
            }
            if (_primaryCheck.SortedDetail.List.Count < 2)
            {
                return;
            }

            string key = String.Empty;
            int j = 0;
            // `MoveCheckDetail` reads its source from `SourceKey`. The session check number equals
            // the primary key, so lines are taken from the primary check.
            SourceKey = this.OpsProcessor.CheckSession.GuestCheck.CheckNumber.ToString(); // instead of CS use OP.CheckSession
            // The loop runs over a copy because each move re-sorts the primary's sorted detail.
            List<SortedDetailBase> listOfSortedDetails = _primaryCheck.SortedDetail.List.ToList();
            Dictionary<string, string> seatToCheckList = new Dictionary<string, string>();
            List<int> OpenSeatNumbers = _primaryCheck.GuestCheck.GetOpenSeats();
            OpenSeatNumbers.Sort();
            for (int i = 0; i < OpenSeatNumbers.Count; i++)
            {
                if (_allChecks.Count <= seatToCheckList.Count)
                {
                    AddNewCheck(NEW_SEAT);
                }
                key = _allChecks.ElementAt(j++).Value.CheckID;
                seatToCheckList.Add(OpenSeatNumbers[i].ToString(), key);
            }

            foreach (SortedDetailBase detail in listOfSortedDetails)
            {
                if (seatToCheckList.ContainsKey(detail.Seat.ToString()))
                {
                    key = seatToCheckList[detail.Seat.ToString()];
                    this._primaryCheck.SelectedSortedDetails.Add(detail);
                    // `allItems` is true, so no quantity prompt is shown and whole lines move. The
                    // selection is cleared after each line so the moves stay one line at a time.
                    MoveCheckDetail(key, true);
                    this._primaryCheck.SelectedSortedDetails.Clear();
                }
            }
            this.SourceKey = null;
        }

        /// <summary>
        /// Numbers every parent item of the live check 1, 2, 3… in order, ignoring the seat filter,
        /// and copies each one into `_savedCheck`. The numbers are written onto the live items too.
        /// `GetMatchingCheckDetailItem` compares these `SortIndex` values when parts of one item
        /// are recombined.
        /// </summary>
        private void SaveCheckDetail()
        {
            _savedCheck = new GuestCheck();
            _savedCheck.Detail = new CheckDetail();
            // This flag stays set on the shared copy options, so later copies in `AddDetailItem`
            // also keep their original inclusive taxes.
            _detailCopyParameters.keepOriginalInclusiveTaxes = true;
            int sortIndex = 1;
            foreach (CheckDetailItem item in this.OpsProcessor.CheckSession.GuestCheck.Detail.GetParentListIgnoringSeatFilter())
            {
                item.SortIndex = sortIndex++;
                _savedCheck.Detail.AddCopyOfParentItem(item, this.OpsProcessor.CheckSession.GuestCheck, _detailCopyParameters);
            }
        }
        /// <summary>
        /// Replaces the live check's detail with the copy made at construction and rebuilds item
        /// numbering and totals. It depends on `SaveCheckDetail` having run.
        /// </summary>
        private void RestoreCheckDetail()
        {
            this.OpsProcessor.CheckSession.GuestCheck.Detail = _savedCheck.Detail;
            this.OpsProcessor.CheckSession.GuestCheck.Detail.InitializeNextItemIdAndComboMealNum();
            this.OpsProcessor.CheckSession.CalculateTotals();
        }
        /// <summary>
        /// Registers the primary check under its check number and prepares its manual subtotal
        /// discount allocations. Split mode then switches the primary to split sort mode and adds
        /// one empty split. Seat mode distributes the lines into per-seat checks.
        /// </summary>
        private void AddChecks()
        {
            String originalCheckKey = this.OpsProcessor.CheckSession.GuestCheck.CheckNumber.ToString();
            List<String> origKeys = new List<String>();
            // The primary entry wraps the live `CheckSession` itself, so its changes are changes
            // to the real check. This is why cancel restores the saved copy.
            AddCheckToUI(originalCheckKey, this.OpsProcessor.CheckSession, NEW_SEAT, originalCheckKey);
            _primaryCheck = _allChecks[originalCheckKey];
            SetUnitPriceForManualSubtotalDiscountsOnThePrimaryCheck(_primaryCheck.GuestCheck, true);
            if (_splitType == SplitType.SplitCheck)
            {
                _primaryCheck.CS.IsSplitCheckSortMode = true;
                _primaryCheck.CS.SortCheckDetailForSplitCheck();
                AddNewCheck(NEW_SEAT);
            }
            else
            {
                AddSeatChecks(origKeys);
            }
        }

        /// <summary>
        /// Creates one check per seat, taken from the seat filter when filtering is active and
        /// otherwise from the open seats. It moves every non-discount parent line and every
        /// item-level discount line with a matching nonzero seat onto its seat check. Seat-0 lines
        /// and subtotal discounts stay on the primary.
        /// </summary>
        private void AddSeatChecks(List<String> origKeys)
        {
            List<int> seats;
            if (_primaryCheck.GuestCheck.FilteringActive)
            {
                seats = _primaryCheck.GuestCheck.Detail.SeatFilter;
            }
            else
            {
                seats = _primaryCheck.GuestCheck.GetOpenSeats();
            }
            // When filtering is active, `seats` refers to the check's own `SeatFilter` list, so
            // this also sorts the filter itself.
            seats.Sort();
            foreach (int seat in seats)
            {
                AddNewCheck(seat);
            }
            foreach (String key in origKeys)
            {
                int seat = GetSeatFromDictionaryKey(key);
                if (seat != NEW_SEAT)
                {
                    AddNewCheck(seat);
                }
            }
            List<CheckDetailItem> parentItems = new List<CheckDetailItem>();
            // Lines are only collected here and removed after the loop, so the active parent list
            // is not changed while it is being read.
            foreach (CheckDetailItem child in _primaryCheck.GuestCheck.Detail.GetActiveParentList())
            {
                if (child.Seat != 0)
                {
                    if (!child.IsDsc || (child.IsDsc && child.ItemDsc))
                    {
                        if (seats.Contains(child.Seat))
                        {
                            String key = GetSeatDictionaryKey(child.Seat);
                            _allChecks[key].GuestCheck.Detail.AddParentItem(child);
                            parentItems.Add(child);
                        }
                    }
                }
            }
            foreach (CheckDetailItem item in parentItems)
            {
                _primaryCheck.GuestCheck.Detail.RemoveItemForSplitCheck(item);
            }

            // Seat checks need a minimum of 3
            if (_allChecks.Count < 3)
            {
                // The count includes the primary. A `NEW_SEAT` check takes the next free seat; for
                // example, with no filter and only Seat 2 present, the new check becomes Seat 1.
                AddNewCheck(NEW_SEAT);
            }

            SortAllChecksForDisplay();
        }
        private void RefreshSplitChecks()
        {
            RefreshSplitChecks(false);
        }

        /// <summary>
        /// Rebuilds the page and notifies each slot that now holds a check. Passing true also
        /// notifies empty slots, which is needed when a page shrinks, for example from 4 checks to
        /// 2, so slots 3 and 4 pick up the hidden placeholder.
        /// </summary>
        private void RefreshSplitChecks(bool refreshAllChecks)
        {
            UpdateSplitChecks();
            OnPropertyChanged("SplitChecks");

            if (refreshAllChecks || (_splitChecks.Count >= 1))
            {
                OnPropertyChanged("SplitCheckItem1");
                OnPropertyChanged("SplitCheckItem1SortedDetail");
                OnPropertyChanged("SplitCheckItem1Visible");
            }
            if (refreshAllChecks || (_splitChecks.Count >= 2))
            {
                OnPropertyChanged("SplitCheckItem2");
                OnPropertyChanged("SplitCheckItem2SortedDetail");
                OnPropertyChanged("SplitCheckItem2Visible");
            }
            if (refreshAllChecks || (_splitChecks.Count >= 3))
            {
                OnPropertyChanged("SplitCheckItem3");
                OnPropertyChanged("SplitCheckItem3SortedDetail");
                OnPropertyChanged("SplitCheckItem3Visible");
            }
            if (refreshAllChecks || (_splitChecks.Count >= 4))
            {
                OnPropertyChanged("SplitCheckItem4");
                OnPropertyChanged("SplitCheckItem4SortedDetail");
                OnPropertyChanged("SplitCheckItem4Visible");

            }
        }

        /// <summary>
        /// Recalculates totals and re-sorts every working check. In seat mode the primary is
        /// skipped because it is not displayed.
        /// </summary>
        private void SortAllChecksForDisplay()
        {
            foreach (KeyValuePair<String, SplitCheckItem> checkItem in _allChecks)
            {
                if (checkItem.Key == _primaryCheck.CheckID && _splitType == SplitType.SplitBySeat)
                {
                    continue;
                }
                checkItem.Value.CS.CalculateTotals();
                checkItem.Value.CS.SortCheckDetailForSplitCheck();
            }
        }
        /// <summary>
        /// Moves ahead one page and clamps to the last full page. For example, with 6 checks, 3 per
        /// page and index 1, the index becomes 4, which is above 6 − 3 = 3, so
        /// `SetLastPageStartIndex` sets it to 3.
        /// </summary>
        public void NextPage()
        {
            if (!hasNext)
            {
                return;
            }

            startIndex += checksPerPage;
            if (startIndex > _allChecks.Count - checksPerPage)
            {
                SetLastPageStartIndex();
            }
            OnPaginationChanged();

        }
        /// <summary>
        /// Moves back one page without going below position 1.
        /// </summary>
        public void PreviousPage()
        {
            if (!hasPrevious)
            {
                return;
            }
            startIndex -= checksPerPage;
            if (startIndex < 1)
            {
                startIndex = 1;
            }
            OnPaginationChanged();
        }
        /// <summary>
        /// Does nothing when the index is already at or below 1.
        /// </summary>
        public void FirstPage()
        {
            if (!hasPrevious)
            {
                return;
            }
            startIndex = 1;
            OnPaginationChanged();
        }
        public void LastPage()
        {
            // While a refresh is in progress, adding checks does not jump to the last page.
            if (_justDoingARefresh)
            {
                return;
            }
            SetLastPageStartIndex();
            OnPaginationChanged();
        }
        /// <summary>
        /// When true, `AddNewCheck` and `AddCheckToUI` skip their notifications and the jump to the
        /// last page.
        /// </summary>
        private bool _justDoingARefresh = false;
        /// <summary>
        /// Places the last page so it ends on the last check. For example, 5 checks with 3 per page
        /// gives index 2 (positions 2–4). Seat mode subtracts one more for the pinned seat: the
        /// primary plus Seats 1–5 gives 6 − 3 − 1 = 2, which shows Seats 3–5 after Seat 1. The
        /// result is never below 1.
        /// </summary>
        internal void SetLastPageStartIndex()
        {
            startIndex = _allChecks.Count - checksPerPage;
            if (_splitType == SplitType.SplitBySeat)
            {
                startIndex--;
            }
            if (startIndex < 1)
            {
                startIndex = 1;
            }
        }
        /// <summary>
        /// Notifies all paging properties and forces every slot to refresh.
        /// </summary>
        internal void OnPaginationChanged()
        {
            OnPropertyChanged("hasNext");
            OnPropertyChanged("hasPrevious");
            OnPropertyChanged("checksPerPage");
            OnPropertyChanged("startIndex");
            RefreshSplitChecks(true);

        }
        /// <summary>
        /// Creates an empty working check that takes its total-calculation settings and menu levels
        /// from the primary. In split mode it also gets the primary's configurable detail lines and
        /// a numbered key such as "1234/3". In seat mode the key and label come from the seat: the
        /// given seat if positive, otherwise the next free one.
        /// </summary>
        internal void AddNewCheck(int seat)
        {
            CheckSession lcs = new CheckSession(this.OpsProcessor);
            AppOfflineInfo2 lofflineInfo = new AppOfflineInfo2(this.OpsProcessor.OfflineState);
            lcs.GuestCheck.CopyForTotalCalculationsFromSource(_primaryCheck.GuestCheck);
            lcs.ActiveMainLevel = _primaryCheck.CS.ActiveMainLevel;
            lcs.ActiveSubLevel = _primaryCheck.CS.ActiveSubLevel;
            if (_splitType == SplitType.SplitCheck)
            {
                CopyConfigurableDetailsToSplitCheck(lcs.GuestCheck);
            }

            lcs.InitSortedDetail();
            String key = GetCheckDictionaryKey(_primaryCheck.CheckID);
            String checkText = key;
            if (_splitType == SplitType.SplitBySeat)
            {
                // Both 0 and `NEW_SEAT` count as "no seat" and get the next free seat.
                seat = seat > 0 ? seat : GetNextSeatInAllChecks();
                key = GetSeatDictionaryKey(seat);
                checkText = GetSeatText(seat);
            }

            AddCheckToUI(key, lcs, seat, checkText);
            if (!_justDoingARefresh)
            {
                RefreshSplitChecks();
            }
        }
        /// <summary>
        /// Wraps a session in a `SplitCheckItem` and adds it under the given key. A key that the
        /// comparer treats as already present is skipped silently. After a real add, the view jumps
        /// to the last page so the new check is visible.
        /// </summary>
        private void AddCheckToUI(String CheckIdentifier, CheckSession cs, int seat, String checkText)
        {
            SplitCheckItem item = new SplitCheckItem();
            item.CheckID = CheckIdentifier;
            item.CheckText = checkText;
            item.OpsContext = this.OP.OpsContext;
            item.CheckCurrencySymbol = this.OpsContext.CheckCurrencySymbol;
            item.CS = cs;
            item.SeatVisibilty = this.SeatVisibility;
            item.Seat = seat;
            if (!_allChecks.ContainsKey(CheckIdentifier))
            {
                _allChecks.Add(CheckIdentifier, item);
                if (!_justDoingARefresh)
                {
                    OnPropertyChanged("hasNext");
                }
                LastPage();
            }
        }
        /// <summary>
        /// Finds the most recent SRM reference list among the primary's extensibility data by its
        /// timestamp. It restamps that list with the current time and attaches it to the new split
        /// check. If none is found, an empty list with the current time is attached.
        /// </summary>
        private void CopySRMReferences(GuestCheck splitCheck)
        {
            ListOfQuebecSRMReferences srmRefs = new ListOfQuebecSRMReferences(); // no extensibility in the list
            DateTime latest = System.DateTime.MinValue;
            foreach (DbExtensibilityDataDetail ext in _primaryCheck.GuestCheck.Detail.GetReverseExtensibilityList())
            {
                if (ListOfQuebecSRMReferences.EqualsExtensibilityAppName(ext.ExtensibilityAppName))
                {
                    ListOfQuebecSRMReferences srms = ListOfQuebecSRMReferences.FromExtensibility(ext);
                    if (srms.ExtTime > latest)
                    {
                        srmRefs = srms;
                        latest = srms.ExtTime;
                    }
                }
            }
            srmRefs.ExtTime = DateTime.Now;
            splitCheck.AddNewExtensibilityData(null, srmRefs.ToExtensibility());
        }

        /// <summary>
        /// Clears the line selection of one check and refreshes the page. The refresh also happens
        /// when the key is null or unknown.
        /// </summary>
        internal void ClearSelectedDetailItem(String checksKey)
        {
            if (checksKey != null && _allChecks.ContainsKey(checksKey))
            {
                _allChecks[checksKey].SelectedParents = string.Empty;
                _allChecks[checksKey].SelectedSortedDetails = new List<Object>();
                checksKey = "";
            }
            RefreshSplitChecks();
        }
        /// <summary>
        /// The newest split always has the highest number, which equals the number of checks. For
        /// example, 3 checks gives "1234/3". With only the primary present, "1234/1" does not exist
        /// and nothing is deleted.
        /// </summary>
        private void DeleteLastSplitCheck()
        {
            String removeThisKey = _primaryCheck.CheckID + "/" + _allChecks.Count;
            DeleteSplitCheck(removeThisKey);
            LastPage();
        }
        /// <summary>
        /// Moves any lines on the check back to the primary before removing it, so no line is lost.
        /// It then clears the source selection and refreshes the paging.
        /// </summary>
        private void DeleteSplitCheck(String checkKey)
        {
            if (!_allChecks.ContainsKey(checkKey))
            {
                return;
            }
            if (_allChecks[checkKey].SortedDetail.List.Count > 0)
            {
                MoveAllItemsToMainCheck(checkKey);
            }
            _allChecks.Remove(checkKey);
            this.SourceKey = null;
            OnPaginationChanged();
        }
        /// <summary>
        /// Switches automatic discounts on or off for all working checks. Turning off removes the
        /// current round's automatic discounts. Turning on renumbers each check's items and
        /// searches for discounts again. Only checks where something changed are recalculated and
        /// re-sorted. The flag flips after the loop, so the loop acts on the old state.
        /// </summary>
        private void ToggleAutoDiscount()
        {
            if (this._isAutoDiscountOn)
            {
                foreach (SplitCheckItem item in _allChecks.Values)
                {
                    if (item.CS.RemoveCurrentRoundAutomaticDiscounts())
                    {
                        item.CS.CalculateTotals();
                        item.CS.SortCheckDetailForSplitCheck();
                    }
                }
            }
            else
            {
                foreach (SplitCheckItem item in _allChecks.Values)
                {
                    item.GuestCheck.Detail.InitializeNextItemIdAndComboMealNum();
                    if (item.CS.FindAndAddAutomaticDiscounts(500, this.OP))
                    {
                        item.CS.CalculateTotals();
                        item.CS.SortCheckDetailForSplitCheck();
                    }
                }
            }

            this._isAutoDiscountOn = !this._isAutoDiscountOn;
            RefreshSplitChecks();
            OnPropertyChanged("ToggleAutoDiscountButtonText");
        }
        /// <summary>
        /// Selects every sorted line of the source check and moves it with `allItems` true, so the
        /// whole quantity moves without a prompt. Always returns true.
        /// </summary>
        private bool MoveAllItemsToMainCheck(String source)
        {
            this.SourceKey = source;
            SplitCheckItem src = _allChecks[this.SourceKey];
            src.SelectedSortedDetails = new List<object>();
            for (int i = 0; i < src.SortedDetail.List.Count; i++)
            {
                src.SelectedSortedDetails.Add(src.SortedDetail.List[i]);
            }
            // Move all items
            MoveCheckDetail(_primaryCheck.CheckID, true);
            this.SourceKey = null;
            return true;

        }
        /// <summary>
        /// Timer ticks are ignored. Operation commands are dispatched by their text. Other commands
        /// are dispatched by type, and `Close` runs the cancel path. Unknown text or types show an
        /// error and return `Cancelled`.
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
                    case "FirstPage":
                        FirstPage();
                        break;
                    case "PreviousPage":
                        PreviousPage();
                        break;
                    case "NextPage":
                        NextPage();
                        break;
                    case "LastPage":
                        LastPage();
                        break;
                    case "AddNewCheck":
                        AddNewCheck(NEW_SEAT);
                        break;
                    case "ShareDetailItem":
                        ShareDetailItem();
                        break;
                    case "ClearSelectedDetailItem":
                        ClearSelectedDetailItem(SourceKey);
                        break;
                    case "DeleteLastSplitCheck":
                        DeleteLastSplitCheck();
                        break;
                    case "ToggleAutoDiscount":
                        ToggleAutoDiscount();
                        break;
                    default:
                        OP.ShowError(string.Format(OP.Text.GetString(OpsText.ECommandErrorsIds.UndefinedOpSequence), command.Text));
                        return CommandResult.Cancelled;
                }
                return CommandResult.Success;
            }
            switch (command.Command)
            {
                case OpsCommandType.DetailSelected:
                    {
                        OnCheckDetailItemSelection(command);
                        break;
                    }
                case OpsCommandType.CheckAreaSelected:
                    {
                        return OnCheckDetailAreaSelection(command);
                    }
                case OpsCommandType.SaveSplitChecks:
                    {
                        return SaveSplitChecks(command);
                    }
                case OpsCommandType.LocalActivity:
                    break;
                case OpsCommandType.NotImplemented:
                default:
                    {
                        OP.ShowError(string.Format(OP.Text.GetString(OpsText.ECommandErrorsIds.UnkownCommandType), command.Command.ToString()));
                        return CommandResult.Cancelled;
                    }
                case OpsCommandType.Close:
                    return CancelOperation(command);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Tapping a check area while lines are selected on another check moves them there. The
        /// result's `Data` carries `MoveCheckDetail`'s flag, and senders that are not a working
        /// check are ignored.
        /// </summary>
        internal virtual CommandResult OnCheckDetailAreaSelection(OpsCommand command)
        {
            CommandResult result = CommandResult.Success;
            if (!_allChecks.ContainsKey(command.Sender.ToString()))
            {
                return result;
            }

            if (SourceKey != null && SourceKey.Length > 0)
            {
                result.Data = MoveCheckDetail(command.Sender.ToString(), false);
            }

            return result;
        }

        /// <summary>
        /// Handles a tap on a line of a check. If a selection is already pending, it first tries to
        /// move it to the tapped check. `MoveCheckDetail` returns false only after a completed
        /// move, and that ends the tap. In the no-move cases (same check, prompt aborted, empty
        /// selection) the tapped check becomes the new source and its selection is replaced.
        /// </summary>
        internal virtual void OnCheckDetailItemSelection(OpsCommand command)
        {
            if (!_allChecks.ContainsKey(command.Sender.ToString()))
            {
                return;
            }

            if (SourceKey != null && SourceKey.Length > 0)
            {
                if (!MoveCheckDetail(command.Sender.ToString(), false))
                {
                    return;
                }
            }

            SourceKey = command.Sender.ToString();

            if (_allChecks.ContainsKey(SourceKey))
            {
                _allChecks[command.Sender.ToString()].SelectedSortedDetails = new List<Object>();
                if (command.Data is Object[])
                {
                    Object[] sortedDetails = command.Data as Object[];
                    if (sortedDetails == null)
                    {
                        return;
                    }

                    // Decoration lines are dropped from an array selection. Only real sorted
                    // detail lines are kept.
                    foreach (Object selected in sortedDetails.Where(item => (!(item is DecorationSortedDetail))))
                    {
                        if (selected is SortedDetailBase)
                        {
                            _allChecks[command.Sender.ToString()].SelectedSortedDetails.Add(selected);
                        }
                    }
                }
                else if (command.Data is String)
                {
                    // A string selection is a comma list of detail links, for example "12,15". It
                    // selects the lines whose detail link is 12 or 15. Parts that do not parse are
                    // ignored, and a repeated link makes `Dictionary.Add` throw.
                    _allChecks[command.Sender.ToString()].SelectedParents = command.Data as String;
                    string[] items = _allChecks[command.Sender.ToString()].SelectedParents.Split(',');
                    Dictionary<int, int> selectedParents = new Dictionary<int, int>();
                    for (int i = 0; i < items.Length; i++)
                    {
                        int parentDetailLink;

                        if (CF.TryParse(items[i], out parentDetailLink) == true)
                        {
                            selectedParents.Add(parentDetailLink, parentDetailLink);
                        }
                    }

                    foreach (SortedDetailBase sortedDetail in _allChecks[command.Sender.ToString()].SortedDetail.List)
                    {
                        if (selectedParents.ContainsKey(sortedDetail.DetailItem.DetailLink))
                        {
                            _allChecks[command.Sender.ToString()].SelectedSortedDetails.Add(sortedDetail);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For a menu-item line, collects its item-level discount rows. Each row is inserted at the
        /// front, so the list ends up in reverse order. Other line types give an empty list.
        /// </summary>
        internal List<CheckDetailItem> FindItemDiscount(SortedDetailBase sortedDetail)
        {
            List<CheckDetailItem> dscItems = new List<CheckDetailItem>();

            if (sortedDetail is MiSortedDetail)
            {
                foreach (DscSortedDetail item in (sortedDetail as MiSortedDetail).Discounts)
                {
                    foreach (DbDiscountDetail dsc in item.DetailList)
                    {
                        if (dsc.ItemDsc)
                        {
                            dscItems.Insert(0,dsc);
                        }
                    }
                }
            }
            return dscItems;
        }


        /// <summary>
        /// Moves the source selection to the destination check. Returns true when nothing moved
        /// (same check, prompt aborted, empty selection) and false after a move. A whole-item move
        /// passes `nCount` -1. A partial move asks for a quantity; for example, moving 2 of 5
        /// coffees leaves 3 on the source. Afterwards both checks are merged, have their discounts
        /// rebuilt, are recalculated and re-sorted, and lose their selections.
        /// </summary>
        private bool MoveCheckDetail(String destinationkey, bool allItems)
        {
            if (SourceKey == destinationkey)
            {
                return true;
            }

            SplitCheckItem destination = _allChecks[destinationkey];
            SplitCheckItem src = _allChecks[this.SourceKey];

            int nCount = -1;

            if (!allItems)
            {
                // The prompt is skipped when no selected line can be split. The -1 returned then
                // means the whole quantity moves.
                nCount = GetSplitCount(src);

                if (nCount == 0)
                {
                    // Operator has Aborted
                    return true;
                }
            }

            if (src.SelectedSortedDetails.Count() == 0)
            {
                // Nothing was selected
                return true;
            }

            if (_isAutoDiscountOn)
            {
                // The current round's automatic discounts are stripped from both checks before
                // lines move. They are searched again after the move.
                src.CS.RemoveCurrentRoundAutomaticDiscountsPermanently();
                destination.CS.RemoveCurrentRoundAutomaticDiscountsPermanently();
            }

            // Fills per-unit prices on manual subtotal discount allocations before any count
            // changes.
            SetUnitPriceOnManualSubtotalDiscountAllocations(src.GuestCheck);
            foreach (Object item in src.SelectedSortedDetails)
            {
                if (item is SortedDetailBase)
                {
                    List<CheckDetailItem> itemsToMove = new List<CheckDetailItem>();
                    SortedDetailBase sortedDetailItem = item as SortedDetailBase;
                    CheckDetailItem dtl = sortedDetailItem.DetailItem;
                    // Discount rows and child lines are not moved on their own. Children go with
                    // their parent, and item discounts go through the discount list below.
                    if (dtl is DbDiscountDetail || !dtl.IsParentItem)
                    {
                        continue;
                    }

                    // Tender lines and voucher extensibility lines are paired here, so a payment
                    // and its voucher move together.
                    AddOtherLinkedItems(src, dtl, itemsToMove);

                    bool isFullyDiscounted =
                        sortedDetailItem is DscSortedDetail &&
                        (sortedDetailItem as DscSortedDetail).DetailItem.AutoDiscount;
                    if (isFullyDiscounted)
                    {
                        continue;
                    }

                    // Item-level discount rows move as whole rows with their item, even when only
                    // part of the item's quantity moves.
                    List<CheckDetailItem> discounts = FindItemDiscount(sortedDetailItem);
                    // An automatic discount of an earlier round was posted and is not stripped or
                    // searched again (only this round's are), so it goes with the item it discounts.
                    discounts.AddRange(src.GuestCheck.Detail.GetActiveDiscountList().Where(d => d.AutoDiscount && d.DiscAllocations.Any(a => a.MenuItemDetail == dtl || a.MenuItemDetailLink == dtl.DetailLink)));

                    // All copies are made before any removal. `RemoveDetailItem` reduces the count
                    // on the source item, so copying afterwards would carry the reduced count.
                    foreach (CheckDetailItem li in itemsToMove)
                    {
                        if (_splitType == SplitType.SplitBySeat)
                        {
                            // The seat is set on the source item before the copy, so the copy
                            // carries the destination seat.
                            li.Seat = destination.Seat;
                        }

                        AddDetailItem(destination.GuestCheck, li, nCount, src.GuestCheck);
                    }

                    foreach (CheckDetailItem li in itemsToMove)
                    {
                        RemoveDetailItem(src.GuestCheck, li, nCount);
                    }

                    foreach (CheckDetailItem dsc in discounts)
                    {
                        destination.GuestCheck.Detail.AddParentItem(dsc);
                        src.GuestCheck.Detail.RemoveItemForSplitCheck(dsc);
                    }
                }
            }

            // Merges lines that now appear twice on a check, for example when part of an item is
            // moved back to where the rest of it is.
            CombineCheckDetails(src.GuestCheck);
            CombineCheckDetails(destination.GuestCheck);
            // Service charge originals are rescaled only after a partial-quantity move.
            if (nCount > 0)
            {
                SplitOriginalInclusiveTaxesServiceChargeDetail(src.GuestCheck, nCount);
                SplitOriginalInclusiveTaxesServiceChargeDetail(destination.GuestCheck, nCount);
            }


            if (_isAutoDiscountOn)
            {
                src.CS.FindAndAddAutomaticDiscounts(500, this.OP);
                destination.CS.FindAndAddAutomaticDiscounts(500, this.OP);
            }

            // Manual subtotal discounts are cleaned up and recalculated per check only in split
            // mode. In seat mode they stay on the primary until save.
            if (_splitType == SplitType.SplitCheck)
            {
                src.GuestCheck.Detail.CleanUpSplitCheckManualSubtotalDiscounts();
                destination.GuestCheck.Detail.CleanUpSplitCheckManualSubtotalDiscounts();
                src.GuestCheck.CalculateManualSubtotalDiscountsForSplitCheck();
                destination.GuestCheck.CalculateManualSubtotalDiscountsForSplitCheck();
            }

            destination.CS.ExecuteBakeryRule(OP.MIGroupDetailList, OP.OverrideTaxClassList);
            destination.GuestCheck.CalculateTotals(OP.TransactionState.CurrencyParm, OP.TransactionState.TaxParm);
            src.CS.ExecuteBakeryRule(OP.MIGroupDetailList, OP.OverrideTaxClassList);
            src.GuestCheck.CalculateTotals(OP.TransactionState.CurrencyParm, OP.TransactionState.TaxParm);
            src.SortedDetail.List.DeferNotification = destination.SortedDetail.List.DeferNotification = true;
            destination.SortedDetail.SortConfigurableDetail = true;
            src.SortedDetail.Sort(src.GuestCheck, OP.TransactionState.RvcParm, DS, OP.TransactionState.BaseCurrencyDP);
            destination.SortedDetail.Sort(destination.GuestCheck, OP.TransactionState.RvcParm, DS, OP.TransactionState.BaseCurrencyDP);
            ClearSelectedDetailItem(this.SourceKey);
            ClearSelectedDetailItem(destinationkey);
            _changesMade = true;
            // False tells the selection handler that a move took place.
            return false;
        }

        /// <summary>
        /// Rescales the original tax values of every service charge on the check to the moved
        /// count.
        /// </summary>
        private void SplitOriginalInclusiveTaxesServiceChargeDetail(GuestCheck gs, int newItemCount)
        {
            foreach (DbServiceChargeDetail svc in gs.Detail.GetServiceChargeList())
            {
                SplitOriginalsOfDetail(svc, newItemCount);
            }
        }

        /// <summary>
        /// Scales the original inclusive tax and VAT values to `count` units pro rata. For example,
        /// 3.00 over 5 units with `count` 2 gives 3.00 / 5 × 2 = 1.20. Lines with a sales count of
        /// 0 are left unchanged.
        /// </summary>
        private void SplitOriginalsOfDetail(CheckDetailItem cdi, int count)
        {
            if (cdi.SalesCount == 0)
            {
                return;
            }
            cdi.OriginalInclusiveTax = cdi.OriginalInclusiveTax / cdi.AbsoluteSalesCount * count;
            cdi.OriginalVat = cdi.OriginalVat / cdi.AbsoluteSalesCount * count;
            cdi.OriginalVatExt = cdi.OriginalVatExt / cdi.AbsoluteSalesCount * count;
        }
        /// <summary>
        /// Returns the lines that must move together with the selected line. A tender brings its
        /// matching voucher, and a voucher used for payment brings its tender. Any other line moves
        /// alone.
        /// </summary>
        internal void AddOtherLinkedItems(SplitCheckItem splitCheckItem, CheckDetailItem dtl, List<CheckDetailItem> itemsToMove)
        {
            if (dtl is DbTenderMediaDetail)
            {
                AddExtraTenderMedia(dtl as DbTenderMediaDetail, splitCheckItem, itemsToMove);
                return;
            }

            if (dtl is DbExtensibilityDataDetail)
            {
                AddExtraExtensibility(dtl as DbExtensibilityDataDetail, splitCheckItem, itemsToMove);
                return;
            }

            itemsToMove.Add(dtl);
        }


        /// <summary>
        /// For a voucher used for payment, looks for a tender whose executed card payment has the
        /// voucher's card alias. It adds both lines and stops at the first match. Voucher data that
        /// cannot be read throws, and the exception reaches the caller of the move. Without a
        /// match, only the extensibility line is added.
        /// </summary>
        private void AddExtraExtensibility(DbExtensibilityDataDetail extDtl, SplitCheckItem splitCheckItem,
            List<CheckDetailItem> itemsToMove)
        {
            if (extDtl.VoucherUsedForPayment)
            {
                var obj = CreditAuthorizationUtilities.DeSerializePaymentVoucher(extDtl);

                if (obj == null)
                {
                    throw new Exception(OP.Text.GetString(OpsText.EErrorIds.InvalidVoucherData));
                }

                foreach (DbTenderMediaDetail tender in splitCheckItem.GuestCheck.Detail.GetTenderMediaList().Where(x => x.ExtensibilityData != null))
                {
                    foreach (var Data in tender.ExtensibilityData.Where(x => x.PaymentExecuted))
                    {
                        var pay = CreditAuthorizationUtilities.DeserializePayableBase(Data.StringData) as Payment.PayableCCDebit;

                        if ((pay != null) && (pay.CardAlias == obj.CardAlias))
                        {
                            itemsToMove.Add(extDtl);
                            itemsToMove.Add(tender);
                            return;
                        }

                    }
                }

            }
            itemsToMove.Add(extDtl);
        }
        /// <summary>
        /// For each executed card payment on the tender, adds the first voucher on the check with
        /// the same card alias. The tender itself is added after its vouchers in every case.
        /// </summary>
        private void AddExtraTenderMedia(DbTenderMediaDetail tmedDtl, SplitCheckItem splitCheckItem,
            List<CheckDetailItem> itemsToMove)
        {
            if (tmedDtl.ExtensibilityData != null)
            {
                foreach (DbExtensibilityDataDetail extDtl in tmedDtl.ExtensibilityData.Filter(
                    elem => elem.PaymentExecuted))
                {
                    Payment.PayableCCDebit deserializedPayable =
                        CreditAuthorizationUtilities.DeserializePayableBase(extDtl.StringData) as Payment.PayableCCDebit;

                    if (deserializedPayable == null)
                    {
                        continue;
                    }

                    var vouchers =
                        CreditAuthorizationUtilities.GetVouchersFromDetail(splitCheckItem.GuestCheck);
                    foreach (KeyValuePair<DbExtensibilityDataDetail, Payment.PaymentVoucherData> entry in vouchers)
                    {
                        if (entry.Value.CardAlias == deserializedPayable.CardAlias)
                        {
                            itemsToMove.Add(entry.Key);
                            break;
                        }
                    }
                }
            }

            itemsToMove.Add(tmedDtl);
        }

        /// <summary>
        /// Returns 0 when nothing is selected or the prompt is cancelled, and `MoveCheckDetail`
        /// treats that as an abort. A largest splittable count of 1 or less (-1 when nothing is
        /// splittable) is returned without a prompt. Otherwise the operator picks a number from 0
        /// to that count.
        /// </summary>
        internal int GetSplitCount(SplitCheckItem item)
        {
            if (item.SelectedSortedDetails.Count < 1)
            {
                return 0;
            }

            int max = GetMaxItemCount(item);
            if (max <= 1)
            {
                return max;
            }
            int itemCount = 0;
            if (OP.GetNumberFromUser(OpsText.ESplitCheckIds.SplitCheck, OpsText.EPromptsIds.SplitCheckCount, 0, max, out itemCount))
            {
                return itemCount;
            }

            return 0;
        }

        /// <summary>
        /// Largest quantity among the selected lines that can be split, or -1 when none can.
        /// </summary>
        private int GetMaxItemCount(SplitCheckItem item)
        {
            int count = -1;

            foreach (Object detail in item.SelectedSortedDetails)
            {
                if (detail is SortedDetailBase)
                {
                    SortedDetailBase sortedDetailItem = detail as SortedDetailBase;
                    if (IsItemSplittable(sortedDetailItem))
                    {
                        if (count < sortedDetailItem.Count)
                        {
                            count = sortedDetailItem.Count;
                        }
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// A line can be split only when its top-level item has an absolute sales count above 1 and
        /// is not a fraction. For example, 3/2 fails because 3 % 2 = 1, while 4/2 passes. On top of
        /// that, a menu item must have no condiments, combo sides or item discounts. Discounts and
        /// service charges must be fixed-amount and not open-priced. Every other type is refused.
        /// </summary>
        private bool IsItemSplittable(SortedDetailBase sortedDetailItem)
        {
            CheckDetailItem detail = sortedDetailItem.DetailItem;

            // Goes up two parent levels so the test uses the main item, not a condiment or side.
            if (detail.Parent != null)
            {
                detail = detail.Parent;
            }

            if (detail.Parent != null)
            {
                // this is not a main item
                detail = detail.Parent;
            }

            int amt = Math.Abs(detail.SalesCount);
            if (amt <= 1)
            {
                return false;
            }

            if (detail.Denominator != 0 && detail.Numerator != 0 && detail.Numerator % detail.Denominator != 0)
            {
                // We do not allow splitting of partial items
                return false;
            }

            switch (detail.DetailType)
            {
                case DtlType.MenuItem:
                    {
                        DbMenuItemDetail m = detail as DbMenuItemDetail;
                        if (m.HasCondiments || m.ComboSides.Count > 0)
                        {
                            return false;
                        }

                        List<CheckDetailItem> items = FindItemDiscount(sortedDetailItem);
                        if (items.Count > 0)
                        {
                            return false;
                        }

                        return true;
                    }
                case DtlType.Discount:
                    if (!(detail as DbDiscountDetail).Open)
                    {
                        if ((detail as DbDiscountDetail).Amt)
                        {
                            return true;
                        }
                    }
                    break;
                case DtlType.ServiceCharge:
                    if (!(detail as DbServiceChargeDetail).Open)
                    {
                        if ((detail as DbServiceChargeDetail).Amt)
                        {
                            return true;
                        }
                    }
                    break;
            }
            return false;
        }
        /// <summary>
        /// Finds the first active parent line that is the same item as `item`: same `SortIndex`,
        /// runtime type and detail link. For menu items the object number and the condiment and
        /// combo-side counts must also match. Mismatched menu items are logged and skipped.
        /// `excludeSelf` keeps the item from matching itself while merging.
        /// </summary>
        private CheckDetailItem GetMatchingCheckDetailItem(GuestCheck check, CheckDetailItem item, int seat,
            bool excludeSelf)
        {
            CheckDetailItem matchedDtl = null;
            foreach (CheckDetailItem dtl in check.Detail.GetActiveParentList())
            {
                if (dtl.SortIndex != item.SortIndex)
                {
                    continue;
                }

                if (excludeSelf && dtl == item)
                {
                    continue;
                }

                if (dtl.GetType() != item.GetType())
                {
                    continue;
                }

                if (dtl.DetailLink != item.DetailLink)
                {
                    continue;
                }

                // Same sort code
                // Same Type
                // Same detail link
                DbMenuItemDetail origMi = dtl as DbMenuItemDetail;
                DbMenuItemDetail newMi = item as DbMenuItemDetail;
                if (origMi != null)
                {
                    if (origMi.MiObjNum != newMi.MiObjNum ||
                        origMi.Condiments.Count != newMi.Condiments.Count ||
                        origMi.ComboSides.Count != newMi.ComboSides.Count)
                    {
                        OpsLogger.LogAlways(
                            string.Format(
                                "Attempting to combine different items: Mi {0} with {1} condiments and Mi {2} with {3} condiments",
                                origMi.MiObjNum,
                                origMi.Condiments.Count,
                                newMi.MiObjNum,
                                newMi.Condiments.Count));

                        continue;
                    }
                }

                matchedDtl = dtl;
                break;
            }

            return matchedDtl;
        }

        /// <summary>
        /// Copies the item onto the destination check. `count` 0 copies nothing. A count of at
        /// least the item's sales count, or -1, copies the whole item. A smaller count sets the
        /// copy's quantity and scales its original taxes; for example, 2 of 5 gives a copy of 2. A
        /// menu item with a manual subtotal discount on the source also gets its subtotal detail
        /// copied.
        /// </summary>
        internal void AddDetailItem(GuestCheck check, CheckDetailItem item, int count, GuestCheck sourceCheck)
        {
            if (count == 0)
            {
                return;
            }
            if (item.SalesCount <= count)
            {
                count = -1;
            }
            CheckDetailItem newItem = check.Detail.AddCopyOfParentItem(item, check, _detailCopyParameters);
            if (item.IsMi && sourceCheck.Detail.HasManualSubtotalDiscount(item))
            {
                check.AddSubtotalDetailItem(sourceCheck, item, _detailCopyParameters);
            }
            if (count > 0)
            {
                SplitOriginalsOfDetail(newItem, count);
            }
            if (count != -1)
            {
                newItem.SetCountOnParentAndChildren(count);
            }
        }

        /// <summary>
        /// Gives each manual subtotal discount allocation of a menu item a per-unit price when it
        /// has none: total divided by sales count, or the total itself when the count is 0. For
        /// example, an allocation of -2.00 on 4 items gets -0.50. Allocations that already have a
        /// price are kept.
        /// </summary>
        internal void SetUnitPriceOnManualSubtotalDiscountAllocations(GuestCheck check)
        {
            foreach (CheckDetailItem item in check.Detail.GetFlattenedMenuItemList())
            {
                foreach (DbDiscountDetail discDetail in check.Detail.GetManualSubtotalDiscountList())
                {
                    DiscountAllocation discAlloc =
                        discDetail.DiscAllocations.Find(
                            delegate(DiscountAllocation match) { return match.MenuItemDetailLink == item.DetailLink; });
                    if (discAlloc != null)
                    {
                        if (discAlloc.UnitPrice == 0)
                        {
                            if (item.SalesCount != 0)
                            {
                                discAlloc.UnitPrice = discAlloc.Total / item.SalesCount;
                            }
                            else
                            {
                                discAlloc.UnitPrice = discAlloc.Total;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets per-unit prices on the primary's manual subtotal discount allocations. Unlike the
        /// method above, it also redoes allocations whose denominator is above 1. At the start, a
        /// fractional item divides by its fraction: a total of -3.00 on an item of 3/2 gives -3.00
        /// × 2 / 3 = -2.00. Otherwise it divides by the sales count.
        /// </summary>
        private static void SetUnitPriceForManualSubtotalDiscountsOnThePrimaryCheck(GuestCheck check, bool atTheBegining)
        {
            foreach (CheckDetailItem item in check.Detail.GetFlattenedMenuItemList())
            {
                foreach (DbDiscountDetail discDetail in check.Detail.GetManualSubtotalDiscountList())
                {
                    DiscountAllocation discAlloc =
                        discDetail.DiscAllocations.Find(
                            delegate(DiscountAllocation match) { return match.MenuItemDetailLink == item.DetailLink; });
                    if (discAlloc == null)
                    {
                        continue;
                    }

                    if (discAlloc.UnitPrice == 0 || (discAlloc.UnitPrice != 0 && discAlloc.Denominator > 1))
                    {
                        if (item.Numerator != 0 && atTheBegining)
                        {
                            discAlloc.UnitPrice = discAlloc.Total * item.Denominator / item.Numerator;
                        }
                        else
                        {
                            discAlloc.UnitPrice = discAlloc.Total / item.SalesCount;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the moved quantity from the source. A whole move removes the item. A partial
        /// move reduces the matching line and rescales its original taxes to what remains; for
        /// example, 5 minus 2 leaves 3. If nothing would remain or no match is found, the item is
        /// removed.
        /// </summary>
        internal void RemoveDetailItem(GuestCheck check, CheckDetailItem item, int count)
        {
            if (count == 0)
            {
                return;
            }
            if (item.SalesCount <= count)
            {
                count = -1;
            }

            if (count == -1)
            {
                check.Detail.RemoveItemForSplitCheck(item);
            }
            else
            {
                CheckDetailItem matchedDtl = GetMatchingCheckDetailItem(check, item, item.Seat, false);
                if (matchedDtl != null && matchedDtl.SalesCount - count > 0)
                {
                    SplitOriginalsOfDetail(matchedDtl, matchedDtl.AbsoluteSalesCount - count);
                    matchedDtl.SetCountOnParentAndChildren(matchedDtl.SalesCount - count);
                }
                else
                {
                    check.Detail.RemoveItemForSplitCheck(item);
                }
            }
        }

        /// <summary>
        /// Repeatedly finds an item that has a duplicate line. It combines the two, removes the
        /// matched line and starts over, and stops after a full pass finds no pair. The pass is
        /// left before the removal, so the collection is never changed while it is being
        /// enumerated.
        /// </summary>
        internal void CombineCheckDetails(GuestCheck check)
        {
            CheckDetailItem itemToMergeOn = null;
            while (true)
            {
                foreach (CheckDetailItem item in check.Detail.Items)
                {
                    itemToMergeOn = GetMatchingCheckDetailItem(check, item, item.Seat, true);
                    if (itemToMergeOn != null)
                    {
                        SplitShareCheckUtilities.CombineParentAndChildren(itemToMergeOn, item, check);
                        break;
                    }
                }
                if (itemToMergeOn == null)
                {
                    break;
                }
                check.Detail.Items.Remove(itemToMergeOn);
            }
        }

        /// <summary>
        /// Shares the selected lines across several checks the operator picks, which may include
        /// the source. Every selected line must pass `CanShareItem` and at least two destinations
        /// are required, or nothing is shared. Afterwards the destinations are merged and, in split
        /// mode, get their manual subtotal discounts recalculated. All checks are then re-sorted.
        /// </summary>
        private void ShareDetailItem()
        {
            if (String.IsNullOrEmpty(this.SourceKey))
            {
                OP.ShowError(OpsText.EErrorIds.ItemNotSelected);
                return;
            }

            if (!_allChecks.ContainsKey(this.SourceKey))
            {
                return; // We can't find you!
            }

            // The split-check transaction privilege is checked before anything changes.
            if (!OP.CheckEmployeeTransAuth(Elmetor.PosCore.DataStore.TransactionPrivileges.SplitCheck,
                OpsText.EAuthorizationIds.SplitCheck))
            {
                OP.ShowError(OpsText.EErrorIds.NoPrivForRepriceItemPromo);
                return;
            }

            SplitCheckItem src = _allChecks[this.SourceKey];
            SetUnitPriceOnManualSubtotalDiscountAllocations(src.GuestCheck);
            foreach (Object item in src.SelectedSortedDetails)
            {
                if (!(item is SortedDetailBase))
                {
                    continue;
                }
                SortedDetailBase sortedDetailItem = item as SortedDetailBase;
                CheckDetailItem det = sortedDetailItem.DetailItem;
                if (det.Parent != null)
                {
                    det = det.Parent;
                }

                if (!CanShareItem(sortedDetailItem))
                {
                    OP.ShowError(OpsText.EErrorIds.UnableToShareItems, sortedDetailItem.Name);

                    return;
                }
            }
            List<SplitCheckItem> destChecks = GetShareCheckList();

            if (destChecks == null)
            {
                // We simply got nothing because the operator probably hit Cancel!
                return;
            }
            // A share needs at least two destination checks. With fewer, an error specific to the
            // mode is shown.
            if (destChecks.Count <= 1)
            {
                OP.ShowError(
                    _splitType == SplitType.SplitCheck
                        ? OpsText.EErrorIds.ShareActionCanceledSelectOneMoreCheck
                        : OpsText.EErrorIds.ShareActionCanceledSelectOneMoreSeat);
                return;
            }

            List<GuestCheck> destGuestChecks = new List<GuestCheck>();
            foreach (SplitCheckItem destCheck in destChecks)
            {
                destGuestChecks.Add(destCheck.GuestCheck);
            }
            // Move all items
            foreach (Object item in src.SelectedSortedDetails)
            {
                if (!(item is SortedDetailBase))
                {
                    continue;
                }
                SortedDetailBase sortedDetailItem = item as SortedDetailBase;
                CheckDetailItem dtl = sortedDetailItem.DetailItem;
                // Child lines are skipped because they are shared together with their parent.
                if (dtl.Parent != null)
                {
                    continue;
                }
                CommandResult shareResult = ShareDetailAcrossChecks(destGuestChecks, src.GuestCheck, dtl,
                    OP.TransactionState.CurrencyParm.BaseCurrency.ScaleFactor);
                // A failed share stops the loop. Lines shared before the failure stay shared, and
                // the merge and sort steps are skipped.
                if (shareResult.IsFailed)
                {
                    OP.ShowError(shareResult);
                    return;
                }
            }
            foreach (SplitCheckItem destCheck in destChecks)
            {
                destCheck.CS.ExecuteBakeryRule(OP.MIGroupDetailList, OP.OverrideTaxClassList);
            }
            //Combine them 
            foreach (GuestCheck destGuestCheck in destGuestChecks)
            {
                CombineCheckDetails(destGuestCheck);
                if (_splitType == SplitType.SplitCheck)
                {
                    destGuestCheck.CalculateManualSubtotalDiscountsForSplitCheck();
                }
            }

            // A source that is not among the destinations gets its manual subtotal discounts
            // cleaned up.
            if (!destChecks.Contains(src))
            {
                src.GuestCheck.Detail.CleanUpSplitCheckManualSubtotalDiscounts();
            }

            SortAllChecksForDisplay();
            ClearSelectedDetailItem(this.SourceKey);
        }

        /// <summary>
        /// Shares menu items and service charges through the shared utility. Lines marked not
        /// shareable and other types return success without any change.
        /// </summary>
        private CommandResult ShareDetailAcrossChecks(List<GuestCheck> checks, GuestCheck sourceCheck,
            CheckDetailItem detailItem, int currencyScaleFactor)
        {
            if (!detailItem.IsSharable)
            {
                return CommandResult.Success;
            }

            if (detailItem is DbMenuItemDetail)
            {
                return SplitShareCheckUtilities.ShareDetailAcrossChecks(checks, sourceCheck, detailItem as DbMenuItemDetail,
                    currencyScaleFactor);
            }

            if (detailItem is DbServiceChargeDetail)
            {
                return SplitShareCheckUtilities.ShareDetailAcrossChecks(checks, sourceCheck, detailItem as DbServiceChargeDetail,
                    currencyScaleFactor);
            }

            return CommandResult.Success;
        }


        /// <summary>
        /// A null line passes. Menu items need the shareable flag, no item discount, no hold and no
        /// timed fire. Service charges need their item-share flag. Discounts, tenders and other
        /// non-info lines are refused, and info lines pass.
        /// </summary>
        private bool CanShareItem(SortedDetailBase detail)
        {
            bool result = true;
            if (detail != null)
            {
                CheckDetailItem det = detail.DetailItem;
                if (det is DbMenuItemDetail)
                {
                    if (!(det as DbMenuItemDetail).IsSharable)
                    {
                        result = false;
                    }
                    if (result && FindItemDiscount(detail).Count > 0)
                    {
                        result = false;
                    }
                    if (det.MiHold == true)
                    {
                        result = false;
                    }
                    if ((det as DbMenuItemDetail).TimedFireTimeSpan > TimeSpan.Zero)
                    {
                        result = false;
                    }
                }
                else if (det is DbDiscountDetail)
                {
                    result = false;
                }
                else if (det is DbServiceChargeDetail)
                {
                    if (!(det as DbServiceChargeDetail).ItemShareable)
                    {
                        result = false;
                    }
                }
                else if (det is DbTenderMediaDetail)
                {
                    result = false;
                }
                else if (!det.IsInfoType())
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Offers the raw keys of the working checks, such as "1234/2" or "Seat 3", in a
        /// multi-select dialog, and maps the chosen indexes back to checks. Seat mode leaves out
        /// the primary. Returns null when the dialog is cancelled.
        /// </summary>
        private List<SplitCheckItem> GetShareCheckList()
        {
            List<SplitCheckItem> selectedChecks = null;
            List<String> checkList = new List<string>();
            checkList.AddRange(_allChecks.Keys.Filter(key => !(_splitType == SplitType.SplitBySeat && key == this._primaryCheck.CheckID)));
            OpsMultipleSelectionDialogRequest request = new OpsMultipleSelectionDialogRequest(checkList);
            InitDialogRequest(request);
            if (OP.RunRequest(request))
            {
                selectedChecks = new List<SplitCheckItem>();
                foreach (int idx in request.SelectedIndexes)
                {
                    String key = checkList[idx];
                    selectedChecks.Add(_allChecks[key]);
                }
            }
            return selectedChecks;
        }

        private void InitDialogRequest(OpsMultipleSelectionDialogRequest request)
        {
            if (_splitType == SplitType.SplitCheck)
            {
                request.InitTransText(OP.Text, OpsText.ESplitCheckIds.SplitCheck, OpsText.ESplitCheckIds.ShareAcrossChecks);
            }
            else
            {
                request.InitTransText(OP.Text, OpsText.ESplitCheckIds.SplitBySeat, OpsText.ESplitCheckIds.ShareAcrossSeats);
            }
        }

        /// <summary>
        /// Asks for confirmation only after a move. Without a seat filter it closes the page and
        /// restores the saved detail. With a filter it rebuilds `SelectedSeats` from the filter,
        /// restores the detail and applies the filter again. In both cases the original
        /// automatic-discount setting is restored, discounts are reapplied if enabled, and the
        /// primary leaves split sort mode.
        /// </summary>
        private CommandResult CancelOperation(OpsCommand command)
        {
            if (_changesMade)
            {
                if (!OP.AskQuestion(OpsText.EConfirmIds.ConfirmCancelSplitCheck))
                {
                    return CommandResult.Cancelled;
                }
            }

            if (!CS.GuestCheck.FilteringActive)
            {
                this.ClosePage();
                RestoreCheckDetail();
            }
            else if (CS.GuestCheck.FilteringActive)
            {
                SelectedSeats.Clear();
                // The seats are read before `RestoreCheckDetail` replaces the detail, because the
                // seat filter belongs to the detail.
                SelectedSeats = GetInitialSelectedSeats() != string.Empty ? GetInitialSelectedSeats().Split(',').Select(int.Parse).ToList() : SelectedSeats;
                SelectedSeats.AddRange(InitialFilteredSeats);
                RestoreCheckDetail();
                KeepSplitCheckDetails();
            }

            CS.GuestCheck.AutomaticDiscountsDisabled = this.Saved_AutoDiscountState;
            this._primaryCheck.CS.GuestCheck.AutomaticDiscountsDisabled = this.Saved_AutoDiscountState;
            if (HasAutoDiscount && this._primaryCheck.CS.ReapplyAutomaticDiscounts(OP))
            {
                this._primaryCheck.CS.CalculateTotals();
            }
            this._primaryCheck.CS.IsSplitCheckSortMode = false;
            this._primaryCheck.CS.SortCheckDetail();
            return CommandResult.Success;
        }

        /// <summary>
        /// Asks for confirmation and, in split mode, refuses if any check has tender lines and
        /// nothing due. Then it closes the page. Split mode writes each non-empty split as a new
        /// check. Seat mode folds the seat checks back into the primary and updates the kitchen
        /// display. The primary is then re-sorted, renumbered and, in split mode, flushed to the
        /// database. Finally its automatic-discount setting is restored.
        /// </summary>
        private CommandResult SaveSplitChecks(OpsCommand command)
        {
            if (!OP.AskQuestion(OpsText.EConfirmIds.ConfirmSplitCheck))
            {
                return CommandResult.Cancelled;
            }

            if (_splitType == SplitType.SplitCheck)
            {
                //Look for split checks with tendered media and no Due
                foreach (KeyValuePair<string, SplitCheckItem> splitCheck in _allChecks)
                {
                    // For example, a split holding a payment line with a total due of 0 blocks the
                    // save, and the error names that split's key.
                    if ((splitCheck.Value.GuestCheck.Detail.GetTenderMediaList().ToList().Count > 0) && (splitCheck.Value.GuestCheck.TotalDue <= 0m))
                    {
                        OP.ShowError(OpsText.EErrorIds.AllTendersVoidedTransferPayment, splitCheck.Key.ToString());
                        return CommandResult.Cancelled;
                    }

                }
            }


            // The page is closed before any check is written, so a failure below returns with the
            // page already closed.
            this.ClosePage();
            CommandResult result;
            if (_splitType == SplitType.SplitCheck)
            {
                result = SaveSplitChecks();
                if (result.IsFailed)
                {
                    return result;
                }
            }
            else if (_splitType == SplitType.SplitBySeat)
            {
                // Seat checks exist only in this screen, so their lines must go back onto the
                // primary before it is saved.
                MoveSplitSharedItemsToPrimaryCheck();
                UpdateKds(OP, DS);
                _primaryCheck.GuestCheck.Detail.CleanUpSplitCheckManualSubtotalDiscounts();
                SetUnitPriceOnManualSubtotalDiscountAllocations(_primaryCheck.GuestCheck);
                _primaryCheck.GuestCheck.CalculateManualSubtotalDiscountsForSplitCheck();
                if (CS.GuestCheck.FilteringActive)
                {
                    RemoveEmptySeats();
                }
            }
            _primaryCheck.GuestCheck.Detail.Sort();
            _primaryCheck.GuestCheck.SetCurrentRoundSeat(OP.CheckSession.RvcParm.General.DefltSeat1);
            _primaryCheck.GuestCheck.Detail.InitializeNextItemIdAndComboMealNum();

            List<CGwMenuItem> miInclTaxChangedList = new List<CGwMenuItem>();
            List<CGwServiceCharge> svcChgInclTaxChangedList = new List<CGwServiceCharge>();
            // Only menu items are collected into these lists, and only from the split checks.
            GetListOfInclTaxChangedItems(miInclTaxChangedList, svcChgInclTaxChangedList);
            if (_splitType == SplitType.SplitCheck)
            {
                // convert Original Inclusive Tax for the primarry check
                new FlushCheckToDatabase { MiInclTaxChangeList = miInclTaxChangedList, SvcChgInclTaxChangeList = svcChgInclTaxChangedList }.Execute(CS, OP, GetDummyCommandHandler(), true, true);
                if (CheckIsRoundByRound)
                {
                    AddSplitToLinesToOriginalCheck();
                }
            }

            CS.GuestCheck.AutomaticDiscountsDisabled = this.Saved_AutoDiscountState;
            this._primaryCheck.CS.GuestCheck.AutomaticDiscountsDisabled = this.Saved_AutoDiscountState;
            if (HasAutoDiscount)
            {
                this._primaryCheck.CS.CalculateTotals();
                this._primaryCheck.CS.DoCalculateTotals = false;
                if (this._primaryCheck.CS.ReapplyAutomaticDiscounts(OP))
                {
                    this._primaryCheck.CS.CalculateTotals();
                    this._primaryCheck.CS.DoCalculateTotals = false;
                }
            }
            this.CS.ResetCurrentParentAndChildItem();
            this._primaryCheck.CS.IsSplitCheckSortMode = false;
            this._primaryCheck.CS.SortCheckDetail();
            return CommandResult.Success;
        }

        /// <summary>
        /// When a session exists, waste mode is off and the kitchen display option is enabled, it
        /// updates the kitchen display state for each parent menu item on the check. It flushes the
        /// order once if at least one item was found.
        /// </summary>
        internal static void UpdateKds(OpsProcessor op, DataStoreClient ds)
        {
            CheckSession cs = op.CheckSession;
            if (cs != null && !cs.GuestCheck.IsWasteActive && cs.RvcParm.General.EnableDom)
            {
                if (cs.GuestCheck != null && ds != null)
                {
                    KeyboardData kbd = new KeyboardData(); // use this only for data storage
                    bool newItems = false;
                    foreach (CheckDetailItem item in cs.GuestCheck.Detail.GetParentList())
                    {
                        if (item is DbMenuItemDetail)
                        {
                            DbMenuItemDetail miItem = (DbMenuItemDetail)item;
                            cs.KdsState.Update(miItem);
                            newItems = true;
                        }
                    }
                    if (newItems)
                    {
                        cs.KdsState.FlushOrder();
                        cs.UpdateKds(false);
                    }
                }
            }
        }

        /// <summary>
        /// Collects posting totals for menu items whose inclusive taxes changed on the non-empty
        /// split checks. They are posted net of VAT when VAT is in use and the property posts menu
        /// items net of VAT.
        /// </summary>
        private void GetListOfInclTaxChangedItems(
            List<CGwMenuItem> miInclTaxChangeList,
            List<CGwServiceCharge> svcChgInclTaxChangeList)
        {
            foreach (KeyValuePair<string, SplitCheckItem> item in _allChecks)
            {
                if (item.Key == _primaryCheck.CheckID)
                {
                    continue;
                }

                SplitCheckItem splitCheckItem = item.Value;

                if (splitCheckItem.GuestCheck.Detail.Count == 0)
                {
                    continue;
                }

                bool postVatNetItem = CS.TaxParm.TaxOpVat && splitCheckItem.GuestCheck.TransState.PropertyParm.Posting.PostMiNetofVat;

                IEnumerable<CheckDetailItem> listOfCheckDetailItems = splitCheckItem.GuestCheck.Detail.GetFlattenedList();

                for (int iDetail = 0; iDetail < listOfCheckDetailItems.Count(); iDetail++)
                {
                    CheckDetailItem checkDetailItem = listOfCheckDetailItems.ElementAt(iDetail);
                    if (checkDetailItem is DbMenuItemDetail)
                    {
                        if (checkDetailItem.InclusiveTaxesChanged)
                        {
                            CGwMenuItem miInclTaxChanged = PostSaleTotals.GetPostableMenuItemTotal((DbMenuItemDetail)checkDetailItem, null, postVatNetItem);
                            miInclTaxChangeList.Add(miInclTaxChanged);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides once whether the splits will print and collects their covers. It makes sure the
        /// primary check is still owned before any split is written.
        /// </summary>
        private CommandResult SaveSplitChecks()
        {
            mPrintSplitChecks = NeedToPrintCheck();

            GetCoverCounts();

            CommandResult result = _primaryCheck.CS.StillOwnCheck();
            if (result.IsFailed)
            {
                return result;
            }

            return CreateAndWriteSplitChecks();
        }

        /// <summary>
        /// Marks each check as having a card authorization outstanding when it carries vouchers. It
        /// then writes every non-empty split and counts each one on the primary. A failed write
        /// stops the loop, and splits already written stay written. Afterwards automatic discounts
        /// are reapplied to the primary and its guest count may be prompted.
        /// </summary>
        private CommandResult CreateAndWriteSplitChecks()
        {
            CommandResult result = CommandResult.Success;

            foreach (KeyValuePair<String, SplitCheckItem> item in _allChecks)
            {
                item.Value.GuestCheck.CaOutstanding =
                    CreditAuthorizationUtilities.GetVouchersFromDetail(item.Value.GuestCheck).Count > 0;

                String key = item.Key;
                SplitCheckItem check = item.Value;
                if ((key != _primaryCheck.CheckID) && (check.GuestCheck.Detail.Count > 0))
                {
                    result = TakeSplitDetailCreateNewChecks(check);
                    if (result.IsFailed)
                    {
                        return result;
                    }
                    _primaryCheck.GuestCheck.GeneralTotals.SplitCheckOpenCount++;
                }
            }

            if (HasAutoDiscount && this._primaryCheck.CS.ReapplyAutomaticDiscounts(OP))
            {
                this._primaryCheck.CS.CalculateTotals();
            }

            if (this.CS.RvcParm.Confirm.PromptForNumberOfGuestsOnOriginalCheckWhenSplit)
            {
                SetGuestCountForPrimaryCheck();              
            }

            return result;

        }

        /// <summary>
        /// Asks for the primary's guest count from 0 to 9999. If it exceeds a configured maximum
        /// and the operator does not confirm, it asks again. The value is then stored as manual
        /// covers, covers and guest count, with the cover-key flag set.
        /// </summary>
        protected void SetGuestCountForPrimaryCheck()
        {
            Int32 guestCover = 0;

            OP.GetNumberFromKeyboardAreaOrUser(OpsText.ETitlesIds.Covers, OpsText.EPromptsIds.NumberOfGuests, null, 0, 9999, out guestCover);

            if (
                (CS.RvcParm.Confirm.MaxGuest > 0)
                    && (guestCover > CS.RvcParm.Confirm.MaxGuest)
                    && (OP.AskQuestion(OpsText.EConfirmIds.ExceedMaxGuest, CS.RvcParm.Confirm.MaxGuest) == false)
                )
            {
                SetGuestCountForPrimaryCheck();
                return;
            }

            CS.GuestCheck.ManualCovers = guestCover;
            CS.GuestCheck.TF_COVER_KEY_USED = true;
            CS.GuestCheck.Covers = guestCover;
            CS.GuestCheck.CurrentBaseTotals.GuestCount = guestCover;
        }


        /// <summary>
        /// Gets the covers for each non-primary check that has lines, before any check is written.
        /// </summary>
        private void GetCoverCounts()
        {
            foreach (KeyValuePair<String, SplitCheckItem> item in _allChecks)
            {
                String key = item.Key;
                SplitCheckItem check = item.Value;

                if ((key != _primaryCheck.CheckID) && (check.GuestCheck.Detail.Count > 0))
                {
                    GetNumbeOfCoversForTheSplitCheck(check, false);
                }
            }
        }

        /// <summary>
        /// Seat-mode save. Every line of a seat check is stamped with that check's seat and then
        /// added to the primary. A line whose detail link already exists on the primary gets
        /// `SortIndex` 0. A parent whose link collides with a primary parent gets new links for
        /// itself and all its descendants, and its manual subtotal discount allocation is added
        /// again under the old link.
        /// </summary>
        private void MoveSplitSharedItemsToPrimaryCheck()
        {
            foreach (KeyValuePair<String, SplitCheckItem> item in _allChecks)
            {
                String key = item.Key;
                SplitCheckItem check = item.Value;
                // Put all the items back on the main check
                if (key == _primaryCheck.CheckID)
                {
                    continue;
                }

                foreach (CheckDetailItem child in check.GuestCheck.Detail.GetFlattenedList())
                {
                    child.Seat = check.Seat;

                    if (_primaryCheck.GuestCheck.Detail.GetItemFromDetailLink(child.DetailLink) != null)
                    {
                        child.SortIndex = 0;
                    }
                }

                foreach (CheckDetailItem parent in check.GuestCheck.Detail.GetParentList())
                {
                    if (DetailLinkInUse(parent.DetailLink))
                    {
                        int detailLink = parent.DetailLink;
                        // Read with the old link, before
                        // `FixupDetailLinksForItemsSplitToAnotherSeat` replaces it.
                        bool detailHasHasManualSubtotalDiscount = _primaryCheck.GuestCheck.Detail.HasManualSubtotalDiscount(parent);

                        FixupDetailLinksForItemsSplitToAnotherSeat(parent);
                        if (parent is DbMenuItemDetail && detailHasHasManualSubtotalDiscount)
                        {
                            _primaryCheck.GuestCheck.AddDiscountAllocation(parent as DbMenuItemDetail, detailLink);
                        }

                        foreach (CheckDetailItem second in parent.GetFlattenedList())
                        {
                            FixupDetailLinksForItemsSplitToAnotherSeat(second);
                            if ((second is DbMenuItemDetail) && detailHasHasManualSubtotalDiscount)
                            {
                                _primaryCheck.GuestCheck.AddDiscountAllocation(second as DbMenuItemDetail, detailLink);
                            }
                        }
                        SplitShareCheckUtilities.FixParentLink(parent);
                    }
                    _primaryCheck.GuestCheck.AddParentItem(parent);
                }
            }
        }

        /// <summary>
        /// Gives the item a fresh link from the primary's numbering and clears its copy and kitchen
        /// display links, so it is no longer tied to the original item.
        /// </summary>
        private void FixupDetailLinksForItemsSplitToAnotherSeat(CheckDetailItem item)
        {
            item.DetailLink = _primaryCheck.CS.GuestCheck.Detail.NextItemId();
            item.CopiedFromLink = 0;
            item.CopiedToLink = 0;
            item.KDSDetailLink = 0;
        }

        /// <summary>
        /// Checks only the primary's parent lines, not child lines.
        /// </summary>
        private bool DetailLinkInUse(int detailLink)
        {
            foreach (CheckDetailItem parent in _primaryCheck.GuestCheck.Detail.GetParentList())
            {
                if (parent.DetailLink == detailLink)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Prepares one split for writing: sorted detail, default round seat, fresh numbering, the
        /// original automatic-discount setting and the normal sort. It copies SRM references when
        /// they are enabled outside waste mode. On success it counts the split on the primary and
        /// sets the round's split flag.
        /// </summary>
        private CommandResult TakeSplitDetailCreateNewChecks(SplitCheckItem check)
        {
            check.GuestCheck.Detail.Sort();
            check.GuestCheck.SetCurrentRoundSeat(OP.CheckSession.RvcParm.General.DefltSeat1);
            check.GuestCheck.Detail.InitializeNextItemIdAndComboMealNum();
            CS.GuestCheck.AutomaticDiscountsDisabled = this.Saved_AutoDiscountState;
            check.CS.GuestCheck.AutomaticDiscountsDisabled = this.Saved_AutoDiscountState;
            check.CS.IsSplitCheckSortMode = false;
            check.CS.SortCheckDetail();
            AppOfflineInfo offlineInfo = new AppOfflineInfo(OP);
            if (!CS.GuestCheck.IsWasteActive && (CS.PropertyParm.General.EnableQuebecSRM))
            {
                CopySRMReferences(check.GuestCheck);
            }

            check.CS.GuestCheck.TeamObjectNum = _primaryCheck.CS.GuestCheck.TeamObjectNum;

            PosCoreResult result = CreateNewCheck(check);   // In case the guest wants a new check.
            if (result.IsSuccess)
            {
                _primaryCheck.GuestCheck.SplitOutCheckCount++;
                _primaryCheck.CS.TF_SPLIT_CHECK_THIS_ROUND = true;
            }
            else
            {
                return new CommandResult(result);
            }
            return CommandResult.Success;
        }
        /// <summary>
        /// Starts the split as a new check from the primary, then copies the round, table and
        /// service flags. When printing, it formats the print job while automatic discounts are on
        /// the check, then removes them. It marks the check on hold, writes it and only then
        /// submits the print job. Finally it journals the split and takes its covers, due and
        /// totals off the primary.
        /// </summary>
        private PosCoreResult CreateNewCheck(SplitCheckItem check)
        {
            AppOfflineInfo offlineInfo = new AppOfflineInfo(this.OP);
            check.CS.SetServingPeriod();
            bool FromTrainingMenu = false;
            CopyTeamInfoItemsToSplitCheck(check);

            if (_primaryCheck.GuestCheck.AutoSvcTurnedOff)
            {
                check.GuestCheck.AutoSvcTurnedOff = true;
            }

            if (_primaryCheck.GuestCheck.TF_SPRD_JAPAN_THR_ACTIVE)
            {
                check.GuestCheck.JapanThreshActive = true;
            }

            PosCoreResult result = PosCoreResult.Success;
            if (!FromTrainingMenu)
            {
                result = check.GuestCheck.InitNewSplitCheck(CS.GuestCheck.CheckEmployee, OP.EmplSession.Cashier, check.CS.CurrentServingPeriod.Def, _primaryCheck.GuestCheck, offlineInfo);
                if (result.IsFailed)
                {
                    OpsLogger.LogAlways(string.Format("Error {0} creating a split check", result.ToString()));
                    return result;
                }
            }

            // Added only when automatic discounts are enabled but not already applied through the
            // toggle.
            AddAutomaticDiscountsToCheck(check);
            check.GuestCheck.RoundNumber = _primaryCheck.GuestCheck.RoundNumber;
            check.GuestCheck.PageNumber = 0;
            check.GuestCheck.LineFind = 0;
            check.GuestCheck.DiningTableNum = _primaryCheck.GuestCheck.DiningTableNum;
            PrintJob job = null;
            check.CS.CalculateTotals();
            GuestCheckPrintParameters gcpp = null;
            if (mPrintSplitChecks)
            {
                gcpp = CreateGuestCheckPrintJob(check, ref job);
                if (CheckIsRoundByRound)
                {
                    check.GuestCheck.PrintedRoundNumber = _primaryCheck.GuestCheck.RoundNumber;
                }
            }
            // The discount amount removed here is kept as the check's pending automatic discount.
            RemoveAutomaticDiscountFromCheck(check);

            // Mark this check as being "on hold"
            check.GuestCheck.SetHoldCheckStatusBit();

            result = WriteCheck.Write(OP.TransactionState, check.GuestCheck, offlineInfo, FromTrainingMenu, false);
            if (result.IsFailed)
            {
                OpsLogger.LogAlways(string.Format("WriteCheck failure {0} when saving a Split Check", result.ToString()));
                return result;
            }

            if (job != null)
            {
                // A fiscal print job is waited on before the next split is handled.
                PrintManager.SubmitUnsupervisedJob(job, false, 1);
                if (job.QuebecFiscalDocument && gcpp != null)
                {
                    PrintManager.WaitForPrintJobToComplete(gcpp, job);
                }
            }

            OP.Journal.LogSplitCheckJournal(_primaryCheck.GuestCheck, check.GuestCheck, CS.EmplSession.Employee, check.CS);

            // For example, a primary with 4 manual covers and a split of 3 keeps 1. A split of 6
            // would leave 0, not -2.
            _primaryCheck.GuestCheck.ManualCovers -= check.GuestCheck.ManualCovers;
            if (_primaryCheck.GuestCheck.ManualCovers < 0)
            {
                _primaryCheck.GuestCheck.ManualCovers = 0;
            }
            // The primary's previous balance drops by the split's total due, and its split totals
            // accumulate the split's totals.
            _primaryCheck.GuestCheck.PreviousBalance -= check.GuestCheck.TotalDue;
            _primaryCheck.GuestCheck.SplitBaseTotals = check.GuestCheck.CurrentBaseTotals + _primaryCheck.GuestCheck.SplitBaseTotals;
            _primaryCheck.GuestCheck.SumTtlsPrinted = false;

            return result;
        }

        /// <summary>
        /// Sets a split's covers. Without a cover key on the primary, they come from the split's
        /// guest count. In split mode, with the prompt option and at least one manual cover, the
        /// operator picks 0 up to the primary's covers and the remainder is kept. In seat-filter
        /// mode, covers follow the selected seats: for example, 6 covers, 4 open seats and 2
        /// selected give 2 covers and leave 2.
        /// </summary>
        public void GetNumbeOfCoversForTheSplitCheck(SplitCheckItem check, bool seatFiltering)
        {
            Enum operationId = OpsText.ESplitCheckIds.SplitCheck;
            if (check.GuestCheck.FilteringActive == true)
            {
                if (check.GuestCheck.IsMemoSplit == true)
                {
                    this._primaryCheck.GuestCheck.ManualCovers = check.GuestCheck.TempPrimaryCheckManualCovers;
                    operationId = OpsText.ETitlesIds.MemoSplit;
                }
                else
                {
                    this._primaryCheck.GuestCheck.ManualCovers = check.GuestCheck.PrimaryCheckManualCovers;
                    operationId = OpsText.ESplitCheckIds.SplitCheck;
                }
            }

            if (!_primaryCheck.GuestCheck.TF_COVER_KEY_USED)
            {
                check.GuestCheck.Covers = check.GuestCheck.CurrentBaseTotals.GuestCount;
            }
            else if (_splitType == SplitType.SplitCheck && this.OpsProcessor.CheckSession.RvcParm.Confirm.PrmtSplitChkCovers && this._primaryCheck.GuestCheck.ManualCovers >= 1)
            {

                // The processor's session is switched to the split for the prompt and switched
                // back to the primary afterwards, whether or not a number was entered.
                this.OpsProcessor.CheckSession = check.CS;
                this.OpsProcessor.OpsContext.UpdateData();
                int nNumber = 0;
                if (this.OpsProcessor.GetNumberFromUser(operationId, OpsText.EPromptsIds.NumberOfGuests,
                          0, this._primaryCheck.GuestCheck.ManualCovers, out nNumber))
                {
                    int remainingCovers = this._primaryCheck.GuestCheck.ManualCovers - nNumber;
                    check.GuestCheck.TempPrimaryCheckManualCovers = remainingCovers > 0 ? remainingCovers : 0;
                    check.GuestCheck.CurrentBaseTotals.GuestCount = nNumber;
                    check.GuestCheck.ManualCovers = nNumber;
                    check.GuestCheck.Covers = nNumber;
                    check.GuestCheck.TF_COVER_KEY_USED = true;
                }
                this.OpsProcessor.CheckSession = this._primaryCheck.CS;
            }

            if (_splitType == SplitType.SeatFilter && this._primaryCheck.GuestCheck.ManualCovers >= 1)
            {
                check.GuestCheck.IsMemoSplit = true;
                if (check.GuestCheck.TempPrimaryCheckManualCovers < 1)
                {
                    check.GuestCheck.TempPrimaryCheckManualCovers = this._primaryCheck.GuestCheck.ManualCovers;
                }
                int selectedSeats = check.GuestCheck.Detail.SeatFilter.Count;
                int openSeats = check.GuestCheck.GetOpenSeats().Count;
                int remainingSeatCovers = openSeats - selectedSeats;
                if (check.GuestCheck.TempPrimaryCheckManualCovers > openSeats)
                {
                    // When every open seat is selected, the split takes all remaining covers. For
                    // example, 6 covers and 4 of 4 seats selected gives 6.
                    if (selectedSeats == openSeats)
                    {
                        check.GuestCheck.CurrentBaseTotals.GuestCount = check.GuestCheck.TempPrimaryCheckManualCovers;
                        check.GuestCheck.ManualCovers = check.GuestCheck.TempPrimaryCheckManualCovers;
                        check.GuestCheck.Covers = check.GuestCheck.TempPrimaryCheckManualCovers;
                    }
                    else
                    {
                        check.GuestCheck.TempPrimaryCheckManualCovers = remainingSeatCovers > 0 ? remainingSeatCovers : 0;
                        check.GuestCheck.CurrentBaseTotals.GuestCount = selectedSeats;
                        check.GuestCheck.ManualCovers = selectedSeats;
                        check.GuestCheck.Covers = selectedSeats;
                    }
                }
                else
                {
                    check.GuestCheck.CurrentBaseTotals.GuestCount = selectedSeats;
                    check.GuestCheck.ManualCovers = selectedSeats;
                    check.GuestCheck.Covers = selectedSeats;
                    check.GuestCheck.TempPrimaryCheckManualCovers = remainingSeatCovers > 0 ? remainingSeatCovers : 0;
                }
            }
        }

        private void CopyTeamInfoItemsToSplitCheck(SplitCheckItem check)
        {
        }

        /// <summary>
        /// Adds the primary's configurable extensibility lines to a new split check.
        /// </summary>
        private void CopyConfigurableDetailsToSplitCheck(GuestCheck check)
        {
            foreach (CheckDetailItem item in _primaryCheck.GuestCheck.Detail.Items)
            {
                if ((item is DbExtensibilityDataDetail) && ((item as DbExtensibilityDataDetail).ConfigurableDetail))
                {
                    check.AddParentItem(item);
                }
            }
        }

        private void AddAutomaticDiscountsToCheck(SplitCheckItem check)
        {
            if (HasAutoDiscount && !_isAutoDiscountOn)
            {
                check.CS.GuestCheck.AutomaticDiscountsDisabled = false;
                if (check.CS.FindAndAddAutomaticDiscounts(500, this.OP))
                {
                    check.CS.CalculateTotals();
                }
            }
        }

        /// <summary>
        /// Takes the current round's automatic discounts off before the write. For example, a due
        /// of 18.00 that becomes 20.00 stores -2.00 as the pending discount, and the session is
        /// flagged to add automatic discounts again.
        /// </summary>
        private void RemoveAutomaticDiscountFromCheck(SplitCheckItem check)
        {
            if (HasAutoDiscount)
            {
                decimal dueBeforeRemoval = check.CS.GuestCheck.TotalDue;
                if (check.CS.GuestCheck.Detail.RemoveCurrentRoundAutomaticDiscounts())
                {
                    check.CS.AddAutomaticDiscounts = true;
                    check.CS.CalculateTotals();
                    check.CS.GuestCheck.PendingAutoDiscount = dueBeforeRemoval - check.CS.GuestCheck.TotalDue;
                }
            }
        }

        /// <summary>
        /// Switches the processor to the split's session and formats (without printing) a guest
        /// check print job using the reprint tender. Round-by-round printing covers rounds 1
        /// through the primary's current round. A formatting error is logged and shown and leaves
        /// `job` null. The session is switched back in every case.
        /// </summary>
        private GuestCheckPrintParameters CreateGuestCheckPrintJob(SplitCheckItem check, ref PrintJob job)
        {
            OP.CheckSession = check.CS;
            DbTenderMedia media = DS.ReadTenderMediaByNum(OP.CheckSession.RvcParm.ChargeTender.ReprintTenderObjNum);
            GuestCheckPrintParameters gcpp = OP.GetGuestCheckPrintParameters(media);
            gcpp.FormatOnly = true;
            gcpp.SplitCheckPrint = true;
            if (CheckIsRoundByRound)
            {
                gcpp.RoundByRound = true;
                gcpp.StartRoundNumber = 1;
                gcpp.EndRoundNumber = _primaryCheck.GuestCheck.RoundNumber;
            }

            try
            {
                GuestCheckPrinting.ForcePrint(gcpp);
                job = gcpp.FormattedJob;
            }
            catch (Exception ex)
            {
                OP.LogException(ex, "Exception thrown while printing a split check");
                OP.ShowException(OP.Text.GetString(OpsText.EErrorIds.SplitCheckPrintException), ex);
            }

            OP.CheckSession = _primaryCheck.CS;
            return gcpp;
        }

        /// <summary>
        /// Prints lines onto the original check listing each split's check number and total due.
        /// The list is filled from `_splitChecks`, the currently displayed page, leaving out the
        /// primary. Errors are logged and shown, not rethrown.
        /// </summary>
        private void AddSplitToLinesToOriginalCheck()
        {
            try
            {
                GuestCheckPrintParameters gcpp = OP.GetGuestCheckPrintParameters(null);
                gcpp.AppendingRoundByRoundLinesOnly = true;

                gcpp.SplitChecksList = new SplitCheckData[_splitChecks.Count - 1];
                int i = 0;

                foreach (SplitCheckItem checkItem in _splitChecks)
                {
                    if (checkItem.CheckID != _primaryCheck.CheckID)
                    {
                        gcpp.SplitChecksList[i].CheckNumber = checkItem.GuestCheck.CheckNumber;
                        gcpp.SplitChecksList[i].Amount = checkItem.GuestCheck.TotalDue;
                        i++;
                    }
                }

                gcpp.RoundByRound = true;
                GuestCheckPrinting.ForcePrint(gcpp);
            }
            catch (Exception ex)
            {
                OP.LogException(ex, "Exception thrown while printing a split check");
                OP.ShowException(OP.Text.GetString(OpsText.EErrorIds.SplitCheckPrintException), ex);
            }
        }

        private Boolean CheckIsRoundByRound
        {
            get
            {
                // True for round-by-round or on-demand operators, and for temporary on-demand
                // operators once the check has a printed page.
                return OP.CheckSession.EmplSession.Operator.RoundbyRound || OP.CheckSession.EmplSession.Operator.SpecialOnDemand || (OP.CheckSession.EmplSession.Operator.TempOnDemand && _primaryCheck.GuestCheck.PageNumber > 0);
            }
        }
        /// <summary>
        /// Printing is forced for round-by-round checks or table-0 checks when that option is set.
        /// Otherwise the operator may be asked. On-demand operators lose printing once the print
        /// limit is reached unless they have reprint authority. If any seat from 1 to 64 was
        /// already printed, printing needs print authority.
        /// </summary>
        private Boolean NeedToPrintCheck()
        {
            bool printCheck = false;
            if (CheckIsRoundByRound || (_primaryCheck.GuestCheck.DiningTableID.Value == 0 && OP.CheckSession.RvcParm.General.PrintSplitIfTbl0))
            {
                printCheck = true;
            }
            else if (OP.CheckSession.RvcParm.Confirm.PromptSplitChkPrnt)
            {
                printCheck = OP.AskQuestion(OpsText.EPromptsIds.PromptCheckPrint);
            }

            if (printCheck)
            {
                if (OP.CheckSession.EmplSession.Operator.OnDemand || (OP.CheckSession.EmplSession.Operator.TempOnDemand && _primaryCheck.GuestCheck.LineFind == 0))
                {
                    if (_primaryCheck.GuestCheck.PrintCount >= OP.CheckSession.RvcParm.Confirm.MaxCheckPrint && !OP.CheckEmployeeTransAuth(Elmetor.PosCore.DataStore.TransactionPrivileges.AllowReprint, Ops.OpsText.EAuthorizationIds.ReprintCheck))
                    {
                        printCheck = false;
                    }
                }
            }

            if (printCheck)
            {
                for (Int32 s = 1; s <= 64; s++)
                {
                    if (_primaryCheck.GuestCheck.SeatPrinted(s) && !OP.CheckEmployeeTransAuth(Elmetor.PosCore.DataStore.TransactionPrivileges.PrintCheck, Ops.OpsText.EAuthorizationIds.Any))
                    {
                        printCheck = false;
                        break;
                    }
                }

            }
            return printCheck;
        }
        /// <summary>
        /// Set once per save by `NeedToPrintCheck` and read by each `CreateNewCheck`.
        /// </summary>
        private Boolean mPrintSplitChecks = false;

        /// <summary>
        /// Resets the seat filter and adds back only the seats of non-primary checks that still
        /// have lines, so seats emptied during the split drop out.
        /// </summary>
        private void RemoveEmptySeats()
        {
            CS.GuestCheck.ResetSeatFilter();
            foreach (KeyValuePair<string, SplitCheckItem> chkItem in _allChecks)
            {
                if (!ReferenceEquals(chkItem.Value, _primaryCheck) && chkItem.Value.GuestCheck.Detail.Items.Count > 0)
                {
                    CS.GuestCheck.PutSeatInFilter(chkItem.Value.Seat);
                }
            }
        }

    }
}
