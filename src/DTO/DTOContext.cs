/*
 * Turns check summaries into the bindable lists a check-tracking screen shows, and keeps a few
 * alert times current. UpdateDTOCheckList combines peer summaries stored as offline checks with
 * the OpsContext full summary list. It keeps only the checks that pass the revenue center, order
 * method, waste and unassigned rules as the master list. From that list it builds ChecksList (all
 * checks, one list per order type, future checks) and then the delivery dispatch list. While
 * building, it records the next quoted pickup time and the next unpicked-alert time. Periodic
 * calls to CheckForLateChecks and CheckForUnpickedChecks rely on those times, so they do nothing
 * until UpdateDTOCheckList has run.
 */
using Elmetor.Ops.DTO.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.CheckSharing;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.FulfillmentOrderTypes;
using System.Collections.ObjectModel;

namespace Elmetor.Ops.DTO
{
    /// <summary>
    /// Context object for the screen's bindings, holding check lists, courier lists and view
    /// models; PropertyChanged is raised only through OnPropertyChanged, for the selected check
    /// list, the selected courier list, the dispatch list, CouriersList and CourierControlText.
    /// </summary>
    public class DTOContext : System.ComponentModel.INotifyPropertyChanged
    {
        private OpsProcessor _opsProcessor;
        /// <summary>
        /// Set by HandleRvcOrLangOrStringTableChange; while true, every call to
        /// GetSortedOrderTypeList reads the order types again and re-sorts them instead of reusing
        /// _sortedOrderTypeList.
        /// </summary>
        private bool _refreshCache;
        /// <summary>
        /// Earliest quoted pickup time still in the future among master checks; DateTime.MinValue
        /// means none is pending, which makes CheckForLateChecks return at once.
        /// </summary>
        private DateTime _nextCheckPickupDateTime;
        /// <summary>
        /// Earliest moment at which a master check's quoted pickup plus its order method's unpicked
        /// alert minutes falls due; DateTime.MinValue means nothing is pending.
        /// </summary>
        private DateTime _nextUnpickedCheckAlertDateTime;
        private DTOText _text;
        private List<DbOrderType> _sortedOrderTypeList;
        /// <summary>
        /// Every check that passed the filters in UpdateDTOCheckList; all entries of ChecksList and
        /// the dispatch list are built from subsets of this list.
        /// </summary>
        private List<DTOCheck> _masterChecksList = new List<DTOCheck>();
        private DTOCheckList _selectedCheckList;
        private bool _orderInfoModifyCancel;
        private Elmetor.EGatewayHandlerCommon.BusinessDateTimes _currentBusinessDateTime;
        private bool _scheduledDateTimeChanged;
        /// <summary>
        /// Starts true so the courier lists count as stale until UpdateDTOCourierList runs; set
        /// true again after each check rebuild and on each change of the selected courier list key.
        /// </summary>
        private bool _selectedCourierChanged = true;
        /// <summary>
        /// Stays null until at least one non-future delivery check is seen; after that it is
        /// rebuilt on every UpdateDTOCheckList, even when empty.
        /// </summary>
        private DTOCheckList  _deliveryDispatchCheckList;
        private DTOCourierList _selectedCourierList;

        /// <summary>
        /// Creates the child view models and empty collections; CheckInformationViewModel receives
        /// this context, and the lists stay empty until UpdateDTOCheckList and UpdateDTOCourierList
        /// run.
        /// </summary>
        internal DTOContext(OpsProcessor opsProcessor)
        {
            _opsProcessor = opsProcessor;
            _text = new DTOText(opsProcessor);
            CurrentOpenDTOCheckInfo = new DTOCheckContext(opsProcessor);
            ChecksList = new ObservableCollection<DTOCheckList>();
            GuestInfoViewModel = new GuestInformationViewModel();
            CheckInfoViewModel = new CheckInformationViewModel(this);
            CheckFilterViewModel = new CheckFilterViewModel();
            DeliveryCheckFilterViewModel = new CheckFilterViewModel();
            CouriersList = new ObservableCollection<DTOCourierList>();
        }

        /// <summary>
        /// Reloads the localized strings first, so each check list then rebuilds its own text from
        /// the new values.
        /// </summary>
        internal void RefreshText()
        {
            Text.Refresh();

            foreach (DTOCheckList dtoCheckList in this.ChecksList)
            {
                dtoCheckList.RefreshText();
            }
        }

        /// <summary>
        /// A language change refreshes text at once; any of the three changes marks the sorted
        /// order type cache stale for the next rebuild. Because the flag is assigned rather than
        /// combined, a call with all three false clears a refresh still pending.
        /// </summary>
        internal void HandleRvcOrLangOrStringTableChange(bool rvcChanged, bool langChanged, bool StringTableUpdated)
        {
            if (langChanged)//It's invariant for RVC
            {
                RefreshText();
            }
            _refreshCache = (rvcChanged || langChanged || StringTableUpdated);
        }

        /// <summary>
        /// Refilters each check list in place, then has OpsContext take up the new current list.
        /// </summary>
        internal void RefreshFilteredCheckLists()
        {
            foreach (DTOCheckList dtoCheckList in this.ChecksList)
            {
                dtoCheckList.RefreshFilteredList();
            }
            _opsProcessor.OpsContext.UpdateDTOCurrentChecksList();
        }

        /// <summary>
        /// Linear search of the master list by guid; returns null when no check matches and the
        /// first match when guids repeat.
        /// </summary>
        public DTOCheck FetchDtoCheckFromMasterList(string checkGuid)
        {
            return _masterChecksList.FirstOrDefault(check => check.CheckSummaryData.Guid == checkGuid);
        }

        /// <summary>
        /// Does nothing until the dispatch list exists.
        /// </summary>
        internal void RefreshFilteredDeliveryCheckLists()
        {
            if (DeliveryDispatchCheckList != null)
            {
                DeliveryDispatchCheckList.RefreshFilteredList();
                _opsProcessor.OpsContext.UpdateCurrentDTODispatchChecksList();
            }
        }

        /// <summary>
        /// Rebuilds the master list, ChecksList and dispatch list from scratch, keeps the selected
        /// list and selected check by key and guid, and resets the pickup and unpicked alert times.
        /// </summary>
        internal void UpdateDTOCheckList()
        {
            // Peer summaries are converted first, so their entries take priority over the full
            // summary list further down.
            List<CheckSummaryData> otherCheckSummaryData = new List<CheckSummaryData>();
            if (P2PCheckInfoRepository.Instance.OtherCheckSummaries != null)
            {
                // Other checks save as Offline checks in the file system
                foreach (var summary in P2PCheckInfoRepository.Instance.OtherCheckSummaries)
                {
                    // Each repository summary is marked with the offline payment method before
                    // conversion; this changes the repository's own object.
                    summary.mIntendedPaymentMethod = Elmetor.PosCore.Payments.NetPayment.NET_PAYMENT_METHOD.kPaymentMethodOffline;
                    var tempCheckSummaryFromRepo = _opsProcessor.GetCheckSummaryData(_opsProcessor.OpsContext.WorkstationID,
                        summary);
                    // Converted summaries get the current language, and their open time is turned
                    // to local time for display.
                    tempCheckSummaryFromRepo.LangID = _opsProcessor.CurrentLangId;
                    tempCheckSummaryFromRepo.CheckOpenTime = tempCheckSummaryFromRepo.CheckOpenTime.ToLocalTime();

                    otherCheckSummaryData.Add(tempCheckSummaryFromRepo);
                }
            }

            //populate Master List
            _masterChecksList.Clear();
            // Order types come from the cache unless _refreshCache is set or nothing is cached
            // yet.
            List<DbOrderType> sortedOrderTypeList = GetSortedOrderTypeList();

            // Refreshes CurrentBusinessDateTime on every rebuild.
            ReadCurrentBusinessDateTime();

            // One snapshot of the clock is used for all comparisons below, so every check is
            // judged against the same instant.
            DateTime currentDateTime = DateTime.Now;

            // Both times start at DateTime.MinValue, which means none, and only checks that pass
            // the filters below can set them.
            this._nextUnpickedCheckAlertDateTime = this._nextCheckPickupDateTime = DateTime.MinValue;

            if (_opsProcessor.OpsContext.FullCheckSummaryDataList != null)
            {
                // Entries of the full list whose guid already appears among the peer summaries are
                // skipped. Example: peer A, full list A and B, combined list is peer A then full
                // B.
                List<string> otherCheckGuids = otherCheckSummaryData.Select(item => item.Guid).ToList();
                IEnumerable<CheckSummaryData> compiledCheckSummaries = _opsProcessor.OpsContext.FullCheckSummaryDataList.Where(summary => !otherCheckGuids.Contains(summary.Guid));
                otherCheckSummaryData.AddRange(compiledCheckSummaries);
            }

            if (_opsProcessor != null && _opsProcessor.OpsContext != null)
            {
                foreach (CheckSummaryData summaryData in otherCheckSummaryData)
                {
                    // Use OrderMethod instead of OrderTypes
                    // OrderType defines a category and given UI location for them on the Ordering screen
                    // But OrderMethod defines if it is takeout/Delivery etc
                    if (summaryData.OrderMethodObjNum != 0 && !(summaryData.CheckSummary.mIsWasteCheck))
                    {
                        // Only checks of this workstation's revenue center are kept; unassigned
                        // checks are kept only when the employee's role allows unassigned checks.
                        if (summaryData.RevCtrId == (int)_opsProcessor.CurrentWsRvcId
                            && (!summaryData.CheckSummary.mCheckIsUnassigned || _opsProcessor.EmplSession.RolePrivileges.AllowUnassignedChecks))
                        {
                            DTOCheck dtoCheck = new DTOCheck(summaryData, this);

                            _masterChecksList.Add(dtoCheck);

                            // Keeps the earliest future pickup. Example: at 12:00 with quotes
                            // 12:10, 12:05 and 11:50, the 11:50 check is skipped and the result is
                            // 12:05.
                            if (dtoCheck.QuotedPickupDateTimeLocal > currentDateTime)
                            {
                                if (_nextCheckPickupDateTime == DateTime.MinValue || dtoCheck.QuotedPickupDateTimeLocal < _nextCheckPickupDateTime)
                                {
                                    _nextCheckPickupDateTime = dtoCheck.QuotedPickupDateTimeLocal;
                                }
                            }

                            // The alert time is the quote plus UnpickedOrderAlertTime minutes.
                            // Example: quote 11:50 with 15 minutes gives 12:05, which is later
                            // than 12:00, so it becomes a candidate.
                            if (dtoCheck.QuotedPickupDateTimeLocal.AddMinutes(dtoCheck.CheckSummaryData.OrderMethod.UnpickedOrderAlertTime) > currentDateTime)
                            {
                                if (_nextUnpickedCheckAlertDateTime == DateTime.MinValue || dtoCheck.QuotedPickupDateTimeLocal.AddMinutes(dtoCheck.CheckSummaryData.OrderMethod.UnpickedOrderAlertTime) < _nextUnpickedCheckAlertDateTime)
                                {
                                    _nextUnpickedCheckAlertDateTime = dtoCheck.QuotedPickupDateTimeLocal.AddMinutes(dtoCheck.CheckSummaryData.OrderMethod.UnpickedOrderAlertTime);
                                }
                            }
                        }
                    }
                }
            }

            //Populate ChecksList
            int currentlySelectedKey = (this.SelectedCheckList != null) ? this.SelectedCheckList.Key : 100;

            // The guid is saved now because assigning SelectedCheckList below sets the selected
            // check to null.
            string currentlySelectedCheckGuid = (this.CheckInfoViewModel.SelectedCheck != null && this.CheckInfoViewModel.SelectedCheck.CheckSummaryData != null) ? this.CheckInfoViewModel.SelectedCheck.CheckSummaryData.Guid : null;

            // Clearing ChecksList leaves SelectedCheckList pointing at an old list until the
            // reselection below replaces it.
            this.ChecksList.Clear();

            // ALL
            this.ChecksList.Add(new DTOCheckList(this, 100, Text.AllChecks, DTOCheckListWorkflowType.None, _masterChecksList));

            if (sortedOrderTypeList != null)
            {
                //By Order Type
                foreach (DbOrderType dbOrderType in sortedOrderTypeList)
                {
                    // Order types are sorted by localized name; each one is resolved to the
                    // revenue center's own order type by index and skipped when that returns null.
                    RvcOrderType rvcOrderType = _opsProcessor.TransactionState.RvcParm.OrderTypes.GetByIndex((int)dbOrderType.OrdTypeIndex);
                    if (rvcOrderType != null)
                    {
                        // When several method flags are set, Delivery wins over Takeout, and
                        // Takeout wins over Curbside.
                        DTOCheckListWorkflowType workflowType = DTOCheckListWorkflowType.None;
                        if (rvcOrderType.OrderMethodActive && rvcOrderType.OrderMethod.Delivery)
                        {
                            workflowType = DTOCheckListWorkflowType.Delivery;
                        }
                        else if (rvcOrderType.OrderMethodActive && rvcOrderType.OrderMethod.Takeout)
                        {
                            workflowType = DTOCheckListWorkflowType.Takeout;
                        }
                        else if (rvcOrderType.OrderMethodActive && rvcOrderType.OrderMethod.Curbside)
                        {
                            workflowType = DTOCheckListWorkflowType.Curbside;
                        }

                        // Lazy query, evaluated once by Any and again by ToList.
                        IEnumerable<DTOCheck> checksForOrderType = _masterChecksList.Where(check => check.CheckSummaryData.OrderType.OrdTypeIndex == rvcOrderType.OrdTypeIndex);

                        // A list is added for an active order type that either has a delivery,
                        // takeout or curbside workflow (shown even when empty) or has at least one
                        // check.
                        if (workflowType != DTOCheckListWorkflowType.None || checksForOrderType.Any())
                        {
                            //Add only OrderType for which there are checks or OrderMethod of Delivery/Takeout/Curbside
                            if (rvcOrderType.IsActive)
                            {
                                this.ChecksList.Add(new DTOCheckList(this, rvcOrderType.OrdTypeIndex, dbOrderType.Name.GetText(_opsProcessor.CurrentLangId), workflowType, checksForOrderType.ToList()));
                            }
                        }
                    }

                }
            }

            //Postponed
            IEnumerable<DTOCheck> futureChecks = _masterChecksList.Where(check => check.CheckSummaryData.IsAutofireCheck);
            // Autofire checks also stay in the All list and their order type list; the future list
            // with key 200 is added only when at least one exists.
            if (futureChecks.Any())
            {
                this.ChecksList.Add(new DTOCheckList(this, 200, Text.FutureChecks, DTOCheckListWorkflowType.None, futureChecks.ToList()));
            }

            //Select the most appropriate
            this.SelectedCheckList = this.ChecksList.FirstOrDefault(list => list.Key == currentlySelectedKey);
            if (this.SelectedCheckList == null)
            {
                this.SelectedCheckList = this.ChecksList.First();
            }

            //Goofy, but not sure the safety, need to assign selectedcheck before re-hydrating
            this.CheckInfoViewModel.SelectedCheck = currentlySelectedCheckGuid != null ? this.SelectedCheckList.FirstOrDefault(c => c.CheckSummaryData != null && c.CheckSummaryData.Guid == currentlySelectedCheckGuid) : null;
            
            // Populate delivery dispatch check list
            PopulateDeliveryDispatchCheckList();

            // Invalidate couriers
            _selectedCourierChanged = true;

        }

        /// <summary>
        /// Builds the dispatch list from non-future delivery checks and carries each check's
        /// DeliveryCheckSelected flag over from the previous list by matching guid.
        /// </summary>
        private void PopulateDeliveryDispatchCheckList()
        {
            DTOCheckList previousDeliveryDispatchCheckList = this.DeliveryDispatchCheckList;
            IEnumerable<DTOCheck> deliveryChecksInMaster = _masterChecksList.Where(dtoCheck => (dtoCheck.IsDeliveryCheck && !dtoCheck.CheckSummaryData.IsAutofireCheck));
            // With no delivery checks and no previous dispatch list, the dispatch list stays unset.
            if (deliveryChecksInMaster.Any() || previousDeliveryDispatchCheckList != null)
            {
                // A new list object is made each time, so selections survive only through the guid
                // copy below.
                this.DeliveryDispatchCheckList = new DTOCheckList(this, 100, Text.AllChecks, DTOCheckListWorkflowType.Delivery, deliveryChecksInMaster.ToList(),true);
            }
            if (previousDeliveryDispatchCheckList != null && DeliveryDispatchCheckList != null)
            {
                // Example: if B was ticked in the old list and B is still a delivery check, the
                // new B is ticked; checks that were dropped lose their tick.
                foreach (DTOCheck check in previousDeliveryDispatchCheckList)
                {
                    if (check.DeliveryCheckSelected)
                    {
                        // same check found
                        for (int index = 0; index < this.DeliveryDispatchCheckList.Count;index++)
                        {
                            if (this.DeliveryDispatchCheckList[index].CheckSummaryData.Guid == check.CheckSummaryData.Guid)
                            {
                                this.DeliveryDispatchCheckList[index].DeliveryCheckSelected = true;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the stale flag and recreates three lists, keyed 0 for Any, 1 for Assigned and 2
        /// for Unassigned, then restores the previous selection by key or falls back to Any.
        /// </summary>
        internal void UpdateDTOCourierList()
        {
            _selectedCourierChanged = false;
            int currentlySelectedKey = this.SelectedCourierList != null ? this.SelectedCourierList.Key : 0;
            this.CouriersList.Clear();
            this.CouriersList.Add(new DTOCourierList(this, 0, DTOCourierListFilter.Any));
            this.CouriersList.Add(new DTOCourierList(this, 1, DTOCourierListFilter.Assigned));
            this.CouriersList.Add(new DTOCourierList(this, 2, DTOCourierListFilter.Unassigned));
            // The restored list is a new object with the same key, so the SelectedCourierList
            // setter raises no notification and leaves the stale flag false.
            this.SelectedCourierList = this.CouriersList.FirstOrDefault(list => list.Key == currentlySelectedKey);
            if (this.SelectedCourierList == null)
            {
                this.SelectedCourierList = this.CouriersList.First();
            }
        }

        /// <summary>
        /// Clears every dispatch selection; called from SignOutActions.
        /// </summary>
        private void DeselectDeliveryChecks()
        {
            if (DeliveryDispatchCheckList != null)
            {
                for (int index = 0; index < this.DeliveryDispatchCheckList.Count; index++)
                {
                    if (DeliveryDispatchCheckList[index].DeliveryCheckSelected)
                        DeliveryDispatchCheckList[index].DeliveryCheckSelected = false;
                }
            }
        }
        /// <summary>
        /// Runs only once the recorded next pickup time has passed, marks late checks, then moves
        /// the time forward.
        /// </summary>
        internal void CheckForLateChecks()
        {
            DateTime currentDateTime = DateTime.Now;

            if (_nextCheckPickupDateTime == DateTime.MinValue || _nextCheckPickupDateTime > currentDateTime)
                return;   //No checks here!

            List<DTOCheck> checksInMaster = _masterChecksList.Where(check => !check.CheckSummaryData.IsAutofireCheck).ToList();
            if (!checksInMaster.Any())
            {
                _nextCheckPickupDateTime = DateTime.MinValue;
                return;
            }

            // Only checks quoted at or after the time passed last, and now late, are flagged;
            // earlier ones were handled on previous passes.
            checksInMaster.FindAll(c => c.QuotedPickupDateTimeLocal >= _nextCheckPickupDateTime && c.IsLate).ForEach(c => c.IndicateCheckIsLate());

            // With no future quotes left, the next time falls back to the quoted time of a
            // default-constructed DTOCheck, so Min always has a value.
            _nextCheckPickupDateTime = checksInMaster.FindAll(c => c.QuotedPickupDateTimeLocal > currentDateTime).DefaultIfEmpty(new DTOCheck()).Min(c => c.QuotedPickupDateTimeLocal);

            RefreshLateChecksCount();
        }

        /// <summary>
        /// Runs only once the recorded unpicked alert time has passed; unlike CheckForLateChecks,
        /// every unpicked non-future check is flagged again on each pass.
        /// </summary>
        internal void CheckForUnpickedChecks()
        {
            DateTime currentDateTime = DateTime.Now;

            if (_nextUnpickedCheckAlertDateTime == DateTime.MinValue || _masterChecksList.Any() == false)
                return;   //No checks here!

            if (_nextUnpickedCheckAlertDateTime > currentDateTime)
                return;    //We are not yet at the point to deal with this

            List<DTOCheck> checksInMaster = _masterChecksList.Where(check => !check.CheckSummaryData.IsAutofireCheck).ToList();

            checksInMaster.FindAll(c => c.IsUnpicked).ForEach(c => c.IndicateCheckIsUnpicked());

            // The next alert is the smallest quote plus alert minutes still ahead of now, falling
            // back to a default-constructed DTOCheck's quoted time when none remain.
            _nextUnpickedCheckAlertDateTime = checksInMaster.FindAll(c => c.QuotedPickupDateTimeLocal.AddMinutes(c.CheckSummaryData.OrderMethod.UnpickedOrderAlertTime) > currentDateTime).Select(c => c.QuotedPickupDateTimeLocal.AddMinutes(c.CheckSummaryData.OrderMethod.UnpickedOrderAlertTime)).DefaultIfEmpty(new DTOCheck().QuotedPickupDateTimeLocal).Min();
        }

        
        internal void RefreshActiveChecksCount()
        {
            foreach (DTOCheckList dtoCheckList in this.ChecksList)
            {
                dtoCheckList.RefreshAllActiveChecksCountText();
            }
        }
        
        internal void RefreshLateChecksCount()
        {
            foreach (DTOCheckList dtoCheckList in this.ChecksList)
            {
                dtoCheckList.RefreshAllLateChecksCountText();
            }
        }

        internal void RefreshCurrentQuote()
        {
            foreach (DTOCheckList dtoCheckList in this.ChecksList)
            {
                dtoCheckList.RefreshCurrentQuoteText();
            }
        }

        internal OpsProcessor GetOpsProcessor()
        {
            return _opsProcessor;
        }

        /// <summary>
        /// Looks up the guid in the master list, not the selected list; an unknown guid or an empty
        /// master list leaves the selection as it was.
        /// </summary>
        internal void SetSelectedCheck(string guid)
        {
            if (this._masterChecksList.Any() == false)
                return;

            DTOCheck selected = this._masterChecksList.FirstOrDefault(c => c.CheckSummaryData.Guid == guid);
            if (selected != null)
            {
                this.CheckInfoViewModel.SelectedCheck = selected;
            }

        }

        /// <summary>
        /// Changes the Key of the current list objects rather than replacing them, so the next
        /// UpdateDTOCheckList selects the All list (100) and the next UpdateDTOCourierList selects
        /// Any (0). It also flags OpsContext to reset the dashboard.
        /// </summary>
        public void SignOutActions()
        {
            if (SelectedCheckList != null)
            {
                SelectedCheckList.Key = 100;
            }
            if (CheckInfoViewModel != null)
            {
                CheckInfoViewModel.SelectedCheck = null;                
            }
            _opsProcessor.OpsContext.ResetDTODashboard = true;

            if (SelectedCourierList != null)
            {
                SelectedCourierList.Key = 0;
            }
            DeselectDeliveryChecks();
        }

        /// <summary>
        /// Sorts by each order type's name in the current language using string CompareTo; returns
        /// the cached list unchanged when the processor is null.
        /// </summary>
        private List<DbOrderType> GetSortedOrderTypeList()
        {
            if (this._opsProcessor != null)
            {
                //the result could be already cached for any other rvce, so if not refreshed then can be reused
                if (this._refreshCache || this._sortedOrderTypeList == null)
                {
                    this._sortedOrderTypeList = this._opsProcessor.DataStore.ReadAllOrderType();
                    this._sortedOrderTypeList.Sort((x, y) =>
                    {
                        return x.Name.GetText(_opsProcessor.CurrentLangId).CompareTo(y.Name.GetText(_opsProcessor.CurrentLangId));
                    });
                }
            }
            return _sortedOrderTypeList;
        }

        /// <summary>
        /// Maps the workstation's revenue center to its hierarchy id and reads the property record;
        /// the financial calendar returned through the out parameter is not kept.
        /// </summary>
        private void ReadCurrentBusinessDateTime()
        {
            if (_opsProcessor != null && _opsProcessor.DataStore != null)
            {
                FinancialCalendarData currFinancialCalendarData;
                _currentBusinessDateTime = CommonFulfillmentUtils.GetCurrentBusinessDateTime(_opsProcessor.DataStore.RevCtrID_To_HierStrucID((int)_opsProcessor.CurrentWsRvcId), _opsProcessor.DataStore.ReadPropertyByID(_opsProcessor.OpsContext.PropertyID), _opsProcessor.DataStore, out currFinancialCalendarData );
            }
        }
        /// <summary>
        /// Raises the change notification and marks the courier lists stale.
        /// </summary>
        private void UpdateSelectedCourierList()
        {
            OnPropertyChanged("SelectedCourierList");
            _selectedCourierChanged = true;
        }

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Pack URIs for the order icons; each order kind has a plain icon and an "-info" icon for
        /// incomplete orders.
        /// </summary>
        public string AllOrdersIcon { get { return "/OpsUI;component\\Default\\Images\\DTO\\allOrders.png"; } }
        public string IncompleteAllOrdersIcon { get { return "/OpsUI;component\\Default\\Images\\DTO\\allOrders-info.png"; } }
        public string TakeoutIcon { get { return "/OpsUI;component\\Default\\Images\\DTO\\takeout.png"; } }
        public string IncompleteTakeoutIcon { get { return "/OpsUI;component\\Default\\Images\\DTO\\takeout-info.png"; } }
        public string CurbsideIcon { get { return "/OpsUI;component\\Default\\Images\\DTO\\curbside.png"; } }
        public string IncompleteCurbsideIcon { get { return "/OpsUI;component\\Default\\Images\\DTO\\curbside-info.png"; } }
        public string DeliveryIcon { get { return "/OpsUI;component\\Default\\Images\\DTO\\delivery.png"; } }
        public string IncompleteDeliveryIcon { get { return "/OpsUI;component\\Default\\Images\\DTO\\delivery-info.png"; } }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public DTOText Text
        {
            get { return _text; }
        }       

        /// <summary>
        /// Changing lists clears the selected check, because that check may not belong to the new
        /// list.
        /// </summary>
        public DTOCheckList SelectedCheckList
        {
            get { return _selectedCheckList; }
            set
            {
                if (_selectedCheckList != value)
                {
                    _selectedCheckList = value;
                    CheckInfoViewModel.SelectedCheck = null;
                    OnPropertyChanged("SelectedCheckList");
                }
            }
        }
        /// <summary>
        /// Notifies only when the new list's key differs from the old one. Example: changing from
        /// key 1 to key 2 notifies and marks couriers stale; swapping in a new object with key 1
        /// does not; setting null does not.
        /// </summary>
        public DTOCourierList SelectedCourierList
        {
            get { return _selectedCourierList; }
            set
            {
                if (_selectedCourierList != value)
                {
                    int currentlySelectedKey = this._selectedCourierList != null ? this._selectedCourierList.Key : -1;
                    _selectedCourierList = value;
                    if (_selectedCourierList != null && currentlySelectedKey != _selectedCourierList.Key)
                    {                        
                        UpdateSelectedCourierList();
                    }
                }
            }
        }

        public bool SelectedCourierChanged { get { return _selectedCourierChanged; } }
        /// <summary>
        /// Returns the live master list itself, and it is cleared and refilled on every
        /// UpdateDTOCheckList.
        /// </summary>
        public List<DTOCheck> MasterList { get { return _masterChecksList; } }
        
        /// <summary>
        /// Besides the notification, the newly assigned list refreshes its search result text.
        /// </summary>
        public DTOCheckList DeliveryDispatchCheckList
        {
            get { return _deliveryDispatchCheckList; }
            set
            {
                if (_deliveryDispatchCheckList != value)
                {
                    _deliveryDispatchCheckList = value;
                    OnPropertyChanged("DeliveryDispatchCheckList");
                    _deliveryDispatchCheckList.RefreshSearchResultText();
                }
            }
        }        
        public DTOCheckContext CurrentOpenDTOCheckInfo { get; set; }

        public ObservableCollection<DTOCheckList> ChecksList { get; set; }
        public GuestInformationViewModel GuestInfoViewModel { get; set; }
        public CheckInformationViewModel CheckInfoViewModel { get; set; }
        public CheckFilterViewModel CheckFilterViewModel { get; set; }
        public CheckFilterViewModel DeliveryCheckFilterViewModel { get; set; }
        public ObservableCollection<DTOCourierList> CouriersList { get; set; }
        public bool OrderInfoModifyCancel
        {
            get { return _orderInfoModifyCancel; }
            set { _orderInfoModifyCancel = value; }
        }

        public Elmetor.EGatewayHandlerCommon.BusinessDateTimes CurrentBusinessDateTime
        {
            get { return _currentBusinessDateTime; }
        }
        public bool ScheduledDateTimeChanged
        {
            get { return _scheduledDateTimeChanged; }
            set { _scheduledDateTimeChanged = value; }
        }

        /// <summary>
        /// Refreshes the search result text of the currently selected check list.
        /// </summary>
        public void RefreshSearchResultText()
        {
            _selectedCheckList.RefreshSearchResultText();
        }

        public void RefreshCourierSearchResultText()
        {
            if (_deliveryDispatchCheckList != null)
                _deliveryDispatchCheckList.RefreshSearchResultText();
        }
        /// <summary>
        /// Raises both notifications so bindings read the courier lists and the label again.
        /// </summary>
        public void RefreshCourierList()
        {
            OnPropertyChanged("CouriersList");
            OnPropertyChanged("CourierControlText");
        }
        /// <summary>
        /// Fills the localized label's placeholder with the FullList count of the Any list.
        /// Example: with 7 entries, "{0}" becomes 7. The count is 0 when no Any list exists, and
        /// the text is empty when the label is null.
        /// </summary>
        public string CourierControlText
        {
            get
            {
                string text = "";
                if (this.Text.CourierControlLabel != null)
                {
                    int allCount = 0;
                    foreach (DTOCourierList courierList in CouriersList)
                    {
                        if (courierList.CurrentListFilter == DTOCourierListFilter.Any)
                        {
                            allCount = courierList.FullList.Count;
                            break;
                        }
                    }
                    text = String.Format(this.Text.CourierControlLabel, allCount);
                }
                return text;
            }
        }
        /// <summary>
        /// Pairs a DTOCheck with the time it was updated, kept in UTC.
        /// </summary>
        public class DTOLocalCheck
        {
            public DateTime UpdateDateTimeUtc { get; set; }
            public DTOCheck DTOCheck { get; set; }
        }
    }
}
