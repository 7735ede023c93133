/*
 * Runs a paged dialog for choosing a check. RefreshCurrentPage asks the posting layer for one page
 * of check totals using ReadCheckParams, turns each total into a CheckSummaryData and assigns
 * CheckList. The CheckList setter splits that page into autofire, regular and held lists, and the
 * DataGridList properties build display rows from those lists. ProcessCommand moves between pages,
 * restarts on a new sort, switches which list is shown and records the selected row. The page
 * number, page count, page size and last-page size live in fields and are filled on the first
 * successful read, which asks the host for extended info including the total count.
 * ReadCheckParams must be assigned before the processor is initialized, because Initialize loads
 * the first page at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Elmetor.Ops.CommandHandlers;
using Elmetor.Ops.Communications;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops
{
    public class OpsCheckRequest : OpsRequest, ICommandProcessor
    {
        #region Public Members
        /// <summary>
        /// Key-event callbacks for the pick-up check area; CloseCurrentRequest sets both to null
        /// before asking OpsContext to close the request.
        /// </summary>
        internal delegate void PickupCheckArea_PreviewKeyDown();
        internal PickupCheckArea_PreviewKeyDown OnPickupCheckArea_PreviewKeyDown;
        internal delegate void PickupCheckArea_PreviewKeyUp();
        internal PickupCheckArea_PreviewKeyUp OnPickupCheckArea_PreviewKeyUp;
        /// <summary>
        /// ProcessCommand sets this to true at the start of every command, and only DialogCancel
        /// sets it to false.
        /// </summary>
        public bool DialogResult;
        public bool NextPage;
        public bool PrevPage;
        public bool _showNextButton;
        public bool _showPrevButton;
        public string _strTotalChecks;
        public bool _hostSortEvent;
        /// <summary>
        /// Only the REPRINT constructor sets these, sorting by check open time with the newest
        /// first.
        /// </summary>
        public string SortColumn;
        public ListSortDirection SortDirection;
        public CLosedCheckTask ClosedCheckPurpose;
        /// <summary>
        /// These three flags act as one group: each Get*Checks command sets one of them true and
        /// the other two false. Regular checks are shown by default.
        /// </summary>
        public bool _showAutoFireChecksOnly;
        public bool _showHeldChecksOnly;
        public bool _showRegularChecks = true;

        #endregion

        #region Private Members
        /// <summary>
        /// The current page number, counted from 1. It is set to 1 on the first read and on every
        /// sort change.
        /// </summary>
        private int currentPageNum;
        /// <summary>
        /// The total reported by the host on the extended-info read. While it is 0, each refresh
        /// repeats the extended-info read from page 1.
        /// </summary>
        private int totalCount;
        /// <summary>
        /// RefreshCurrentPage derives the page count and the size of the last page. For example, 23
        /// checks at 10 per page gives 3 pages with 3 checks on the last. With 20 checks there is
        /// no remainder, so it gives 2 pages with 10 on the last.
        /// </summary>
        private int totalPageCount;
        private int lastPageCheckNum;
        /// <summary>
        /// The configured page size, taken on the first read. ChecksPerPage is restored from it
        /// after being shrunk to lastPageCheckNum for the last page.
        /// </summary>
        private int pageSize;
        /// <summary>
        /// Created on the first ListSortEvent and reused for every later one.
        /// </summary>
        private OpsSortEventParameters sortInfo; // Column sorting parameters
        /// <summary>
        /// Holds only the checks of the page currently loaded, in the order the host returned them.
        /// </summary>
        private List<CheckSummaryData> _CheckList;
        private List<CheckSummaryData> _AutofireCheckList;
        private List<CheckSummaryData> _RegularCheckList;
        private TranslatedText _TranslatedText;
        private List<CheckSummaryData> _HeldCheckList;
        /// <summary>
        /// Sent as ReadCheckParams.LangId on every read. The TranslatedText constructor leaves it
        /// at 1; the context constructors take it from the context.
        /// </summary>
        private int langId = 1;
        #endregion

        private ITranslatableString _DialogTitle;
        private ITranslatableString _CheckNumberHeader;
        private ITranslatableString _TableNameHeader;
        private ITranslatableString _CheckNameHeader;
        private ITranslatableString _CheckOpenHeader;
        private ITranslatableString _AmountDueHeader;
        private ITranslatableString _EmployeeHeader;
        private ITranslatableString _CheckHoldItemHeader;
        private ITranslatableString _CheckIdHeader;

        #region Constructor
        /// <summary>
        /// Sets up the dialog from translated text alone. OpsContext is not assigned here, langId
        /// stays 1, and the regular and held lists stay null until CheckList is assigned.
        /// </summary>
        public OpsCheckRequest(TranslatedText tt)
        {
          
            RequestType = OpsRequestType.Check;
            ResourceName = @"CheckDialog";
            if (OpsProcessor.IsHandheldStatic)
            {
                ResourceName = @"HHTDialogs.HHTCheckDialog";
            }
            TemplateName = @"Request.Check";
            _CheckList = new List<CheckSummaryData>();
            _AutofireCheckList = new List<CheckSummaryData>();
            _TranslatedText = tt;
            InitTranslatableContent();
        }

        public OpsCheckRequest(OpsContext opCt)
        {
            CreateOpsCheckRequest(opCt);
        }

        /// <summary>
        /// Only REPRINT changes the sort fields and ClosedCheckPurpose. Any other purpose leaves
        /// them at their defaults.
        /// </summary>
        public OpsCheckRequest(OpsContext opCt, CLosedCheckTask closedCheckPurpose)
        {
            CreateOpsCheckRequest(opCt);

            if (closedCheckPurpose == CLosedCheckTask.REPRINT)
            {
                SortColumn = "rbCheckOpen";
                SortDirection = ListSortDirection.Descending;
                ClosedCheckPurpose = CLosedCheckTask.REPRINT;
            }
        }

        /// <summary>
        /// This is the setup shared by the context constructors. On a handheld it picks the
        /// handheld dialog resource, and it creates the empty page and autofire lists. It takes the
        /// text and language from the context before building the headers, because
        /// InitTranslatableContent needs _TranslatedText already set.
        /// </summary>
        private void CreateOpsCheckRequest(OpsContext opCt)
        {
            RequestType = OpsRequestType.Check;
            ResourceName = @"CheckDialog";
            if (OpsProcessor.IsHandheldStatic)
            {
                ResourceName = @"HHTDialogs.HHTCheckDialog";
            }
            TemplateName = @"Request.Check";
            _CheckList = new List<CheckSummaryData>();
            _AutofireCheckList = new List<CheckSummaryData>();
            _TranslatedText = opCt.OpsProcessor.Text;
            OpsContext = opCt;
            langId = opCt.CurrentLangId;
            InitTranslatableContent();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Also gates DialogNext: the command is ignored while this is false.
        /// </summary>
        public bool ShowNextButton
        {
            get { return _showNextButton; }
            set { _showNextButton = value;
            OnPropertyChanged("ShowNextButton");
            }
        }

        /// <summary>
        /// Also gates DialogPrev: the command is ignored while this is false, which keeps the page
        /// from going below 1.
        /// </summary>
        public bool ShowPrevButton
        {
            get { return _showPrevButton; }
            set { _showPrevButton = value;
            OnPropertyChanged("ShowPrevButton");
            }
        }

        /// <summary>
        /// Holds the number of checks on the current page followed by the translated check-count
        /// label. It is rewritten after each successful refresh.
        /// </summary>
        public string TotalCheckCount
        {
            get { return _strTotalChecks; }
            set
            {
                _strTotalChecks = value;
                OnPropertyChanged("TotalCheckCount");
            }
        }

        /// <summary>
        /// RefreshCurrentPage sets this true once a page has loaded with a nonzero total.
        /// </summary>
        public bool HostSortEvents
        {
            get { return _hostSortEvent; }
            set
            {
                _hostSortEvent = value;
                OnPropertyChanged("HostSortEvents");
            }
        }

        public bool ShowAutoFireChecksOnly
        {
            get { return _showAutoFireChecksOnly; }
            set
            {
                _showAutoFireChecksOnly = value;
                OnPropertyChanged("ShowAutoFireChecksOnly");
            }
        }

        public bool ShowHeldChecksOnly
        {
            get { return _showHeldChecksOnly; }
            set
            {
                _showHeldChecksOnly = value;
                OnPropertyChanged("ShowHeldChecksOnly");
            }
        }

        public bool ShowRegularChecks
        {
            get { return _showRegularChecks; }
            set
            {
                _showRegularChecks = value;
                OnPropertyChanged("ShowRegularChecks");
            }
        }

        /// <summary>
        /// When true, assigning CheckList also rebuilds AutofireCheckList and RegularCheckList.
        /// When false, those two lists keep whatever they held before.
        /// </summary>
        public bool IsRVCAutofireEnabled { get; set; }

        /// <summary>
        /// Each header is looked up from its translatable string on every read, so the text follows
        /// the current LanguageId without rebuilding anything.
        /// </summary>
        public string Title { get { return _DialogTitle.GetString(LanguageId); } }
        public string CheckNumberHeader { get { return _CheckNumberHeader.GetString(LanguageId); } }
        public string TableNameHeader { get { return _TableNameHeader.GetString(LanguageId); } }
        public string CheckNameHeader { get { return _CheckNameHeader.GetString(LanguageId); } }
        public string CheckOpenHeader { get { return _CheckOpenHeader.GetString(LanguageId); } }
        public string AmountDueHeader { get { return _AmountDueHeader.GetString(LanguageId); } }
        public string EmployeeHeader { get { return _EmployeeHeader.GetString(LanguageId); } }
        public string CheckHoldItemHeader { get { return _CheckHoldItemHeader.GetString(LanguageId); } }

        public string CheckIdHeader { get { return _CheckIdHeader.GetString(LanguageId); } }

        public List<CheckSummaryData> CheckList
        {
            get { return _CheckList; }
            set
            {
                // A new list reference rebuilds the derived lists. Assigning the same reference
                // again only raises the change notification below.
                if (_CheckList != value) // Avoid if we are expecting to see an event 
                {
                    _CheckList = value;
                    if (IsRVCAutofireEnabled)
                    {
                        var autofireCheckList = new List<CheckSummaryData>();
                        var regularCheckList = new List<CheckSummaryData>();
                        foreach (var check in _CheckList)
                        {
                            if (check.IsAutofireCheck)
                            {
                                autofireCheckList.Add(check);
                            }
                            else
                            {
                                regularCheckList.Add(check);
                            }
                        }
                        AutofireCheckList = autofireCheckList;
                        RegularCheckList = regularCheckList;
                    }
                    // Held checks are taken from the whole page regardless of autofire, so a check
                    // can sit in two lists. For example, take a page where check A is autofire and
                    // held, B is held, and C and D are neither. With autofire enabled that gives
                    // autofire [A], regular [B, C, D] and held [A, B].
                    var heldChecks = new List<CheckSummaryData>();
                    foreach (var check in _CheckList)
                    {
                        if (check.IsMenuItemOnHold)
                        {
                            heldChecks.Add(check);
                        }
                    }
                    HeldCheckList = heldChecks;
                }
                // This is raised even when the reference did not change, so assigning the same
                // list again still notifies listeners.
                OnPropertyChanged("CheckList");
            }
        }

        public List<CheckSummaryData> AutofireCheckList
        {
            get { return _AutofireCheckList; }

            set
            {
                if (_AutofireCheckList != value)
                {
                    _AutofireCheckList = value;
                }
                OnPropertyChanged("AutofireCheckList");
            }
        }

        public List<CheckSummaryData> HeldCheckList
        {
            get { return _HeldCheckList; }

            set
            {
                if (_HeldCheckList != value)
                {
                    _HeldCheckList = value;
                }
                OnPropertyChanged("HeldCheckList");
            }
        }

        public List<CheckSummaryData> RegularCheckList
        {
            get { return _RegularCheckList; }

            set
            {
                if (_RegularCheckList != value)
                {
                    _RegularCheckList = value;
                }
                OnPropertyChanged("RegularCheckList");
            }
        }

        /// <summary>
        /// Each row is keyed by the check Guid and has seven columns in a fixed order: hold marker,
        /// name, number, open time, amount due, employee and table. A null or empty page gives no
        /// rows.
        /// </summary>
        public List<DataGridRow> CheckDataGridList
        {
            get
            {
                var checkDataGridList = new List<DataGridRow>();
                var checkListByDate = new List<CheckSummaryData>();
                if (_CheckList != null && _CheckList.Count > 0)
                {
                    // Rows keep the order the page came back in from the host.
                    checkListByDate = _CheckList;
                }

                foreach (CheckSummaryData check in checkListByDate)
                {
                    DataGridRow row = new DataGridRow();

                    row.id = check.Guid;

                    // The first column shows the held-item header text only when hold and fire is
                    // enabled in RvcParm.General and the check has an item on hold. Otherwise an
                    // empty string is still added, so the later columns keep their positions.
                    if (OpsContext.OpsProcessor.CheckSession.RvcParm.General.EnableHoldAndFire)
                    {
                        row.columns.Add(check.IsMenuItemOnHold ? PosCoreTransText.Text.GetString(PosCoreText.ESortedDetailFormattingIds.CheckHeldItemHeader) : string.Empty);
                    }
                    else
                    {
                        row.columns.Add(string.Empty);
                    }

                    if (!string.IsNullOrEmpty(check.CheckName))
                    {
                        row.columns.Add(check.CheckName);
                    }
                    else
                    {
                        row.columns.Add(string.Empty);
                    }
                    row.columns.Add(check.CheckNumber);
                    row.columns.Add(check.CheckOpenTime.ToString());
                    row.columns.Add(check.AmountDue);
                    row.columns.Add(check.EmployeeName);
                    row.columns.Add(check.TableTextAndGroup);

                    checkDataGridList.Add(row);
                }
                return checkDataGridList;
            }
        }

        /// <summary>
        /// Autofire rows always leave the hold column blank, but they keep the same seven-column
        /// layout as the other grids.
        /// </summary>
        public List<DataGridRow> AutoFireCheckDataGridList
        {
            get
            {
                var autoFireCheckDataGridList = new List<DataGridRow>();
                foreach (CheckSummaryData check in _AutofireCheckList)
                {
                    DataGridRow row = new DataGridRow();
                    row.id = check.Guid;

                    row.columns.Add(string.Empty);
                    row.columns.Add(check.CheckName);
                    row.columns.Add(check.CheckNumber);
                    row.columns.Add(check.CheckOpenTime.ToString());
                    row.columns.Add(check.AmountDue);
                    row.columns.Add(check.EmployeeName);
                    row.columns.Add(check.TableTextAndGroup);

                    autoFireCheckDataGridList.Add(row);
                }
                return autoFireCheckDataGridList;
            }
        }

        /// <summary>
        /// Uses the same row layout as CheckDataGridList, built from RegularCheckList. That list is
        /// filled only by the CheckList setter, and only while IsRVCAutofireEnabled is true.
        /// </summary>
        public List<DataGridRow> RegularCheckDataGridList
        {
            get
            {
                var regularCheckDataGridList = new List<DataGridRow>();
                foreach (CheckSummaryData check in _RegularCheckList)
                {
                    DataGridRow row = new DataGridRow();
                    row.id = check.Guid;

                    if (OpsContext.OpsProcessor.CheckSession.RvcParm.General.EnableHoldAndFire)
                    {
                        row.columns.Add(check.IsMenuItemOnHold ? PosCoreTransText.Text.GetString(PosCoreText.ESortedDetailFormattingIds.CheckHeldItemHeader) : string.Empty);
                    }
                    else
                    {
                        row.columns.Add(string.Empty);
                    }

                    if (!string.IsNullOrEmpty(check.CheckName))
                    {
                        row.columns.Add(check.CheckName);
                    }
                    else
                    {
                        row.columns.Add(string.Empty);
                    }
                    row.columns.Add(check.CheckNumber);
                    row.columns.Add(check.CheckOpenTime.ToString());
                    row.columns.Add(check.AmountDue);
                    row.columns.Add(check.EmployeeName);
                    row.columns.Add(check.TableTextAndGroup);

                    regularCheckDataGridList.Add(row);
                }
                return regularCheckDataGridList;
            }
        }

        /// <summary>
        /// Every check in this list has an item on hold. The first column therefore shows the held
        /// marker for every row whenever hold and fire is enabled.
        /// </summary>
        public List<DataGridRow> HeldCheckDataGridList
        {
            get
            {
                var heldCheckDataGridList = new List<DataGridRow>();
                foreach (CheckSummaryData check in _HeldCheckList)
                {
                    DataGridRow row = new DataGridRow();
                    row.id = check.Guid;

                    if (OpsContext.OpsProcessor.CheckSession.RvcParm.General.EnableHoldAndFire)
                    {
                        row.columns.Add(check.IsMenuItemOnHold ? PosCoreTransText.Text.GetString(PosCoreText.ESortedDetailFormattingIds.CheckHeldItemHeader) : string.Empty);
                    }
                    else
                    {
                        row.columns.Add(string.Empty);
                    }

                    if (!string.IsNullOrEmpty(check.CheckName))
                    {
                        row.columns.Add(check.CheckName);
                    }
                    else
                    {
                        row.columns.Add(string.Empty);
                    }
                    row.columns.Add(check.CheckNumber);
                    row.columns.Add(check.CheckOpenTime.ToString());
                    row.columns.Add(check.AmountDue);
                    row.columns.Add(check.EmployeeName);
                    row.columns.Add(check.TableTextAndGroup);

                    heldCheckDataGridList.Add(row);
                }
                return heldCheckDataGridList;
            }
        }

        /// <summary>
        /// Set by DataGridRowSelected. DialogOk closes the dialog only when this is non-null.
        /// </summary>
        public CheckSummaryData SelectedCheck { get; set; }

        /// <summary>
        /// This request object is sent to the host on every read. RefreshCurrentPage and the paging
        /// and sort commands change its fields in place, so the values carry over from one page to
        /// the next.
        /// </summary>
        public ReadCheckParameters ReadCheckParams { get; set; }
        #endregion

        #region Command processor methods
        void ICommandProcessor.Initialize()
        {
            RefreshCurrentPage();
        }

        void ICommandProcessor.Shutdown()
        {
        }

        /// <summary>
        /// DialogResult and the returned result start as true and Success, and only DialogCancel
        /// changes them. Any command not matched here is passed to HandleCommonCommands.
        /// </summary>
        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            DialogResult = true;
            CommandResult result = CommandResult.Success;
            if (command.Command == OpsCommandType.DialogCancel)
            {
                DialogResult = false;
                result = CommandResult.Cancelled;
                CloseCurrentRequest();
            }
            else if (command.Command == OpsCommandType.DialogOk)
            {
                // OK without a selected row leaves the dialog open.
                if (SelectedCheck != null)
                {
                    CloseCurrentRequest();
                }
            }
            else if (command.Command == OpsCommandType.DialogNext)
            {
                if (!ShowNextButton)
                    return result;

                currentPageNum++;
                // On reaching the last page, the read is told how many checks that page holds and
                // Next is hidden. For example, with 3 pages, Next from page 2 loads page 3 and
                // hides Next.
                if (currentPageNum == totalPageCount)
                {
                    ReadCheckParams.LastPageChecks = lastPageCheckNum;
                    ShowNextButton = false;
                }
                ShowPrevButton = true;
                RefreshCurrentPage();
            }
            else if (command.Command == OpsCommandType.DialogPrev)
            {
                if (!ShowPrevButton)
                    return result;

                // Stepping back to page 1 hides Prev again. RefreshCurrentPage shows Next again
                // because the page number is now below totalPageCount.
                ReadCheckParams.EndingCheckCloseTime = DateTime.MinValue;
                currentPageNum--;
                if (currentPageNum == 1)
                {
                    ShowPrevButton = false;
                }
                RefreshCurrentPage();
            }
            else if (command.Command == OpsCommandType.GetAutoFireCheckOnly)
            {
                // The filter commands only change which of the already built lists is shown. No
                // new read is made.
                ShowHeldChecksOnly = false;
                ShowRegularChecks = false;
                ShowAutoFireChecksOnly = true;

            }
            else if (command.Command == OpsCommandType.GetRegularChecks)
            {
                ShowAutoFireChecksOnly = false;
                ShowHeldChecksOnly = false;
                ShowRegularChecks = true;
            }
            else if (command.Command == OpsCommandType.GetHeldChecks)
            {
                ShowAutoFireChecksOnly = false;
                ShowRegularChecks = false;
                ShowHeldChecksOnly = true;
            }
            else if (command.Command == OpsCommandType.ListSortEvent)
            {
                // A sort event that arrives before ReadCheckParams is assigned is ignored.
                if (ReadCheckParams == null)
                    return result;

                if (sortInfo == null)
                    sortInfo = new OpsSortEventParameters();

                // command.Data must be an OpsSortEventParameters. The column and direction are
                // kept in sortInfo and copied into ReadCheckParams for the host.
                sortInfo.ColumnName = ((OpsSortEventParameters)command.Data).ColumnName;
                sortInfo.SortDir = ((OpsSortEventParameters)command.Data).SortDir;

                ReadCheckParams.SortColumnName = sortInfo.ColumnName;
                ReadCheckParams.SortDirection = sortInfo.SortDir;
                // A new sort restarts at page 1 with Prev hidden. The refresh shows Next again if
                // there is more than one page.
                currentPageNum = 1;
                ShowPrevButton = false;
                RefreshCurrentPage();
            }
            else if (command.Command == OpsCommandType.DataGridRowSelected)
            {
                // Matches the row id, which is the check Guid, against the current page only. If
                // nothing matches, SelectedCheck keeps its previous value.
                if (command.Arguments != null)
                {
                    foreach (var check in CheckList)
                    {
                        if (check.Guid == command.Arguments)
                        {
                            SelectedCheck = check;
                            break;
                        }
                    }
                }
            }
            else
            {
                HandleCommonCommands(command);
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Clears the key-event callbacks first, then asks OpsContext to close this request.
        /// </summary>
        private void CloseCurrentRequest()
        {
            if (this != null)
            {
                OnPickupCheckArea_PreviewKeyDown = null;
                OnPickupCheckArea_PreviewKeyUp = null;
            }
            OpsContext.CloseCurrentRequest();
        }

        /// <summary>
        /// Reads one page and rebuilds CheckList. The first call, while totalCount is 0, asks for
        /// extended info from page 1 to learn the total; later calls read currentPageNum. It
        /// returns a failed read's result unchanged, or an error result when the host reports no
        /// checks.
        /// </summary>
        public CommandResult RefreshCurrentPage()
        {
            CheckTotalListContext vCheckCollection;

            if (totalCount == 0)
            {
                ReadCheckParams.GetExtendedInfo = true;
                ReadCheckParams.bLastPage = false;
                currentPageNum = 1;
                pageSize = ReadCheckParams.ChecksPerPage;
            }
            else
            {
                ReadCheckParams.GetExtendedInfo = false;
            }

            ReadCheckParams.PageNum = currentPageNum;
            // The last page asks for exactly lastPageCheckNum checks and every other page asks for
            // pageSize. On the very first read totalPageCount is still 0, so the else branch is
            // taken.
            if (currentPageNum == totalPageCount)
            {
                ReadCheckParams.bLastPage = true;
                ReadCheckParams.ChecksPerPage = lastPageCheckNum;
            }
            else
            {
                ReadCheckParams.bLastPage = false;
                ReadCheckParams.ChecksPerPage = pageSize;
            }
            ReadCheckParams.LangId = langId;
            CommandResult result = GetCheckTotals(ReadCheckParams, out vCheckCollection);
            if (result.IsFailed)
            {
                return result;
            }
            // Only the extended-info read sets the totals. For example, 45 checks at 20 per page
            // gives 45 % 20 = 5 checks on the last page and 45 / 20 + 1 = 3 pages. With 40 checks
            // the remainder is 0, so it gives 2 pages and a full last page of 20.
            if (ReadCheckParams.GetExtendedInfo)
            {
                totalCount = vCheckCollection.TotalCheckCount;
                lastPageCheckNum = vCheckCollection.TotalCheckCount % ReadCheckParams.ChecksPerPage;
                if (lastPageCheckNum != 0)
                {
                    totalPageCount = vCheckCollection.TotalCheckCount / ReadCheckParams.ChecksPerPage + 1;
                }
                else
                {
                    totalPageCount = vCheckCollection.TotalCheckCount / ReadCheckParams.ChecksPerPage;
                    lastPageCheckNum = ReadCheckParams.ChecksPerPage;
                }
            }
            // Display error if no list is returned.
            if (totalCount == 0)
            {
                // totalCount stays 0 here, so the next refresh again starts with an extended-info
                // read.
                return new CommandResult(OpsText.EErrorIds.NoMoreUnclosedChecksForThisAffinity);
            }

            HostSortEvents = true;
            // Next is only ever shown here and never hidden here. DialogNext hides it on reaching
            // the last page.
            if (currentPageNum < totalPageCount)
            {
                ShowNextButton = true;
            }

            var checkList = new List<CheckSummaryData>();
            for (int i = 0; i < vCheckCollection.vCheckTotals.Count; ++i)
            {
                // Each host total becomes a CheckSummaryData using the workstation id from
                // ReadCheckParams, keeping the host's order.
                CheckSummaryData checkSummaryData = OpsContext.OpsProcessor.GetCheckSummaryData(ReadCheckParams.WorkstationId.Value, vCheckCollection.vCheckTotals[i]);
                checkList.Add(checkSummaryData);
            }
            CheckList = checkList;

            // Counts only the checks on this page. For example, a page of 10 gives "10 " followed
            // by the translated check-count label.
            TotalCheckCount = CheckList.Count.ToString() + @" " + new TransTextString(OpsText.EPmcReportIds.RptIdCheckCount, _TranslatedText);

            return CommandResult.Success;
        }

        /// <summary>
        /// Replaces the dialog title with another text id. It does nothing when no translated text
        /// is held.
        /// </summary>
        public void SetTitle(Enum title)
        {
            if (_TranslatedText != null)
            {
                _DialogTitle = new TransTextString(title, _TranslatedText);
            }
        }

        /// <summary>
        /// Reads the check totals through the posting interface of the current transaction state. A
        /// failed PosCoreResult is wrapped as a failed CommandResult, and checkTotals is set by the
        /// out parameter either way.
        /// </summary>
        protected CommandResult GetCheckTotals(ReadCheckParameters parameters, out CheckTotalListContext checkTotals)
        {
            PosCoreResult result = PostTotals.ReadCheckTotals(new AppOfflineInfo(OpsContext.OpsProcessor), OpsContext.OpsProcessor.TransactionState.PostingInterface, parameters, out checkTotals);
            if (result.IsFailed)
                return new CommandResult(result);

            return CommandResult.Success;
        }

        /// <summary>
        /// Builds every header as a translatable string bound to _TranslatedText, and resolves them
        /// later by language. The handheld build uses a different check-number header id.
        /// </summary>
        private void InitTranslatableContent()
        {
            _DialogTitle = new TransTextString(OpsText.ETitlesIds.CheckDialogTitle, _TranslatedText);

            if (OpsProcessor.IsHandheldStatic)
            {
                _CheckNumberHeader = new TransTextString(OpsText.EPickupCheckAreaHeaderIds.CheckNumHeaderHandheld, _TranslatedText);
            }
            else
            {
                _CheckNumberHeader = new TransTextString(OpsText.EPickupCheckAreaHeaderIds.CheckNumHeader, _TranslatedText);
            }
            
            _TableNameHeader = new TransTextString(OpsText.EPickupCheckAreaHeaderIds.TableNameHeader, _TranslatedText);
            _CheckNameHeader = new TransTextString(OpsText.EPickupCheckAreaHeaderIds.GuestNameHeader, _TranslatedText);
            _CheckOpenHeader = new TransTextString(OpsText.EPickupCheckAreaHeaderIds.TimeHeader, _TranslatedText);
            _AmountDueHeader = new TransTextString(OpsText.EPickupCheckAreaHeaderIds.AmountHeader, _TranslatedText);
            _EmployeeHeader = new TransTextString(OpsText.EPickupCheckAreaHeaderIds.EmployeeHeader, _TranslatedText);
            _CheckHoldItemHeader = new TransTextString(OpsText.EPickupCheckAreaHeaderIds.CheckHoldItemHeader, _TranslatedText);
            _CheckIdHeader = new TransTextString(OpsText.EPickupCheckAreaHeaderIds.CheckIdHeader, _TranslatedText);

        }

    }
}
