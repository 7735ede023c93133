/*
 * Holds the cash management dashboard's five receptacle lists (bank deposit, petty cash, safe,
 * server bank, till) and rebuilds them from receptacle detail requests sent through the ops
 * processor. RefreshReceptacleLists and RefreshList pass each type to RefreshReceptacleList, which
 * rebuilds that list through BuildReceptacleList and PopulateReceptacleList only when its tab is
 * visible and, if asked, its refresh interval has passed. Each rebuild replaces the list, stamps
 * its last-updated time, and raises PropertyChanged under the list's property name so a bound view
 * reloads it. The row selection of receptacles that reappear is carried over by Guid.
 * SetPrimaryCurrencyClass supplies the currency class given to every row, so it should run before
 * the lists are built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.CashManagement;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.Common;
using System.Diagnostics;
using Elmetor.PosCore.Transaction;

namespace Elmetor.Ops.CashManagement.Dashboard
{
    /// <summary>
    /// Binding context for the dashboard view: tab visibility flags, grid layout switches, the
    /// receptacle lists and their refresh timing, plus the display text object whose counts it
    /// updates.
    /// </summary>
    public class CashManagementDashboardContext : INotifyPropertyChanged
    {
        /// <summary>
        /// Raises PropertyChanged for one property name, and does nothing when no handler is
        /// subscribed.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        private Elmetor.Ops.OpsProcessor _opsProcessor;
        private CashManagementDashboardText _text;
        /// <summary>
        /// Cash class id from SetPrimaryCurrencyClass, passed into each DashboardReceptacleDetail;
        /// it stays 0 until that method runs.
        /// </summary>
        private long _primaryCurrencyClass;

        /// <summary>
        /// Selects between the standard grid layout and the employee-first (DD) layout exposed by
        /// the layout properties below.
        /// </summary>
        private bool _displayEmployeeFirstForTillsOnDashboard;
        private bool _viewBankDepositTab = true;
        private bool _viewBlindTotals;
        private bool _viewPettyCashTab = true;
        private bool _viewSafeTab = true;
        private bool _viewServerBankTab = true;
        private bool _viewTillTab = true;

        private List<DashboardReceptacleDetail> _bankDepositList;
        private List<DashboardReceptacleDetail> _pettyCashList;
        private List<DashboardReceptacleDetail> _safeList;
        private List<DashboardReceptacleDetail> _serverBankList;
        private List<DashboardReceptacleDetail> _tillList;

        /// <summary>
        /// Minimum age in minutes a list must reach before a time-validated refresh rebuilds it;
        /// the constructor sets 5.
        /// </summary>
        private int _minutesBetweenRefreshOfDashboard;
        /// <summary>
        /// Per-list timestamps of the last rebuild. Starting at DateTime.MinValue makes the first
        /// time-validated check always pass.
        /// </summary>
        private DateTime _bankDepositListLastUpdated;
        private DateTime _pettyCashListLastUpdated;
        private DateTime _safeListLastUpdated;
        private DateTime _serverBankListLastUpdated;
        private DateTime _tillListLastUpdated;



        internal CashManagementDashboardContext(Elmetor.Ops.OpsProcessor OP)
        {
            _opsProcessor = OP;
            _text = new CashManagementDashboardText(OP);
            _bankDepositList = new List<DashboardReceptacleDetail>();
            _pettyCashList = new List<DashboardReceptacleDetail>();
            _safeList = new List<DashboardReceptacleDetail>();
            _serverBankList = new List<DashboardReceptacleDetail>();
            _tillList = new List<DashboardReceptacleDetail>();

            _minutesBetweenRefreshOfDashboard = 5;
            _bankDepositListLastUpdated = DateTime.MinValue;
            _pettyCashListLastUpdated = DateTime.MinValue;
            _safeListLastUpdated = DateTime.MinValue;
            _serverBankListLastUpdated = DateTime.MinValue;
            _tillListLastUpdated = DateTime.MinValue;
        }


        public CashManagementDashboardText Text { get { return _text; } }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters of this and the View flags store the value without raising PropertyChanged,
        /// so a bound view only sees the change when it next reads the property.
        /// </summary>
        public bool DisplayEmployeeFirstForTillsOnDashboard
        {
            get { return _displayEmployeeFirstForTillsOnDashboard; }
            set
            {
                if (_displayEmployeeFirstForTillsOnDashboard != value)
                {
                    _displayEmployeeFirstForTillsOnDashboard = value;
                }
            }
        }

        public bool ViewBankDepositTab
        {
            get { return _viewBankDepositTab; }
            set
            {
                if (_viewBankDepositTab != value)
                {
                    _viewBankDepositTab = value;
                }
            }
        }

        public bool ViewBlindTotals
        {
            get { return _viewBlindTotals; }
            set
            {
                if (_viewBlindTotals != value)
                {
                    _viewBlindTotals = value;
                }
            }
        }

        public bool ViewPettyCashTab
        {
            get { return _viewPettyCashTab; }
            set
            {
                if (_viewPettyCashTab != value)
                {
                    _viewPettyCashTab = value;
                }
            }
        }

        public bool ViewSafeTab
        {
            get { return _viewSafeTab; }
            set
            {
                if (_viewSafeTab != value)
                {
                    _viewSafeTab = value;
                }
            }
        }

        public bool ViewServerBankTab
        {
            get { return _viewServerBankTab; }
            set
            {
                if (_viewServerBankTab != value)
                {
                    _viewServerBankTab = value;
                }
            }
        }

        public bool ViewTillTab
        {
            get { return _viewTillTab; }
            set
            {
                if (_viewTillTab != value)
                {
                    _viewTillTab = value;
                }
            }
        }

        public List<DashboardReceptacleDetail> BankDepositList { get { return _bankDepositList; } }

        public List<DashboardReceptacleDetail> PettyCashList { get { return _pettyCashList; } }

        public List<DashboardReceptacleDetail> SafeList { get { return _safeList; } }

        public List<DashboardReceptacleDetail> ServerBankList { get { return _serverBankList; } }

        public List<DashboardReceptacleDetail> TillList { get { return _tillList; } }

        /// <summary>
        /// Exactly one of StandardGridLayout and DDGridLayout is true at any time; the Blind
        /// variants also need ViewBlindTotals.
        /// </summary>
        public bool StandardGridLayout { get { return !_displayEmployeeFirstForTillsOnDashboard; } }

        public bool DDGridLayout { get { return _displayEmployeeFirstForTillsOnDashboard; } }

        public bool StandardGridLayoutBlind { get { return !_displayEmployeeFirstForTillsOnDashboard && ViewBlindTotals; } }

        public bool DDGridLayoutBlind { get { return _displayEmployeeFirstForTillsOnDashboard && ViewBlindTotals; } }

        public int MinutesBetweenRefreshOfDashboard { get { return _minutesBetweenRefreshOfDashboard; } set { _minutesBetweenRefreshOfDashboard = value; } }


        /// <summary>
        /// Swaps in empty lists before refreshing, so PopulateReceptacleList finds no previous
        /// selections and every row starts unselected. The last-updated times are left as they are,
        /// so with validateRefreshTime true a list whose interval has not passed stays empty after
        /// this call.
        /// </summary>
        public void RebuildReceptacleLists(bool validateRefreshTime)
        {
            _bankDepositList = new List<DashboardReceptacleDetail>();
            _pettyCashList = new List<DashboardReceptacleDetail>();
            _safeList = new List<DashboardReceptacleDetail>();
            _serverBankList = new List<DashboardReceptacleDetail>();
            _tillList = new List<DashboardReceptacleDetail>();

            RefreshReceptacleLists(validateRefreshTime);
        }


        /// <summary>
        /// Refreshes all five types in a fixed order; each type is checked and refreshed
        /// independently, so one type failing its audit check does not stop the others.
        /// </summary>
        public void RefreshReceptacleLists(bool validateRefreshTime)
        {
            RefreshList(CMReceptacleType.BankDeposit, validateRefreshTime);
            RefreshList(CMReceptacleType.PettyCash, validateRefreshTime);
            RefreshList(CMReceptacleType.Safe, validateRefreshTime);
            RefreshList(CMReceptacleType.ServerBank, validateRefreshTime);
            RefreshList(CMReceptacleType.Till, validateRefreshTime);
        }


        /// <summary>
        /// Updates one list and then copies its row count into the matching Text count. The count
        /// is set even when the tab is hidden or the interval has not passed, in which case it
        /// reflects the existing list.
        /// </summary>
        public void RefreshList(CMReceptacleType receptacleType, bool validateRefreshTime)
        {
            Debug.Assert(_opsProcessor != null);

            // Returns early when the check for processed local audit requests on this receptacle
            // type fails, leaving both the list and its count untouched.
            if (ReceptacleHelper.CheckLocalMRequestsProcessed(_opsProcessor, receptacleType, CMTransactionType.Audit).IsFailed)
            {
                return;
            }

            if (receptacleType == CMReceptacleType.BankDeposit)
            {
                RefreshReceptacleList(receptacleType, ViewBankDepositTab, validateRefreshTime,
                    "BankDepositList", ref _bankDepositListLastUpdated, ref _bankDepositList);

                Text.BankDepositCount = _bankDepositList.Count;
            }
            if (receptacleType == CMReceptacleType.PettyCash)
            {
                RefreshReceptacleList(receptacleType, ViewPettyCashTab, validateRefreshTime,
                    "PettyCashList", ref _pettyCashListLastUpdated, ref _pettyCashList);

                Text.PettyCashCount = _pettyCashList.Count;
            }
            if (receptacleType == CMReceptacleType.Safe)
            {
                RefreshReceptacleList(receptacleType, ViewSafeTab, validateRefreshTime,
                    "SafeList", ref _safeListLastUpdated, ref _safeList);

                Text.SafeCount = _safeList.Count;
            }
            if (receptacleType == CMReceptacleType.ServerBank)
            {
                RefreshReceptacleList(receptacleType, ViewServerBankTab, validateRefreshTime,
                    "ServerBankList", ref _serverBankListLastUpdated, ref _serverBankList);

                Text.ServerBankCount = _serverBankList.Count;
            }
            if (receptacleType == CMReceptacleType.Till)
            {
                RefreshReceptacleList(receptacleType, ViewTillTab, validateRefreshTime,
                    "TillList", ref _tillListLastUpdated, ref _tillList);

                Text.TillCount = _tillList.Count;
            }
        }
        
        /// <summary>
        /// Reads the cash class id once and caches it; lists built before this call carry 0 as
        /// their currency class.
        /// </summary>
        public void SetPrimaryCurrencyClass()
        {
            _primaryCurrencyClass = ReceptacleHelper.GetCashCmClassId(_opsProcessor);
        }
        
        /// <summary>
        /// Builds a receptacle detail request shaped for the type, fetches active receptacles, and
        /// turns them into dashboard rows. Any failure returns an empty list, which the caller
        /// still stores and timestamps.
        /// </summary>
        private List<DashboardReceptacleDetail> BuildReceptacleList(CMReceptacleType receptacleType, List<DashboardReceptacleDetail> currentList)
        {
            List<DashboardReceptacleDetail> returnList = new List<DashboardReceptacleDetail>();

            bool restrictToAssignedReceptacles = false;
            int workstationID = 0; // Zero is everywhere.
            bool useOnlyAssignedWorkstation = false;
            if (receptacleType == CMReceptacleType.Till)
            {
                // Tills are limited to the signed-in employee's own receptacles unless the
                // operator is allowed assigned receptacle access; the session is then passed to
                // the request below.
                restrictToAssignedReceptacles = !_opsProcessor.EmplSession.Operator.AllowAssignedReceptacleAccess;
            }
            if (receptacleType == CMReceptacleType.ServerBank)
            {
                // Server banks are fetched with the assigned-workstation restriction turned on in
                // GetActiveReceptacleList.
                useOnlyAssignedWorkstation = true;
            }

            EmployeeSession employeeSession = restrictToAssignedReceptacles ? _opsProcessor.EmplSession : null;
            long restrictTillWorkstationID = workstationID == 0 ? 0 : (int)_opsProcessor.UwsDef.WorkstationID;
            bool useAssignedOrHeldTills = (receptacleType == CMReceptacleType.Till);

            CGwICMGetReceptacleDetailReq cgwICMGetReceptacleDetailReq =
                CashManagementHelper.GetReceptacleSessionRequest(_opsProcessor.DataStore, _opsProcessor.TransactionState, receptacleType,
                                                       CMReceptacleState.Unknown, employeeSession,
                                                       true, restrictTillWorkstationID, 0,
                                                       false, useAssignedOrHeldTills);

            // The flags below ask for only the fields each type displays: workstation for tills,
            // last counted amount for all but bank deposits, adjustments and deposit details for
            // bank deposits, opening employee for deposits, safes and petty cash, and cash pulled
            // for tills and server banks.
            if (receptacleType == CMReceptacleType.Till)
            {
                cgwICMGetReceptacleDetailReq.mReturnAssignedWorkstation = true;
            }

            if (receptacleType == CMReceptacleType.Till || receptacleType == CMReceptacleType.ServerBank ||
                receptacleType == CMReceptacleType.Safe || receptacleType == CMReceptacleType.PettyCash)
            {
                cgwICMGetReceptacleDetailReq.mReturnLastCountedAmount = true;
            }
            if (receptacleType == CMReceptacleType.BankDeposit)
            {
                cgwICMGetReceptacleDetailReq.mReturnAdjustmentsAmount = true;
                cgwICMGetReceptacleDetailReq.mReturnDepositDetails = true;
            }
            if (receptacleType == CMReceptacleType.BankDeposit ||
                receptacleType == CMReceptacleType.Safe ||
                receptacleType == CMReceptacleType.PettyCash)
            {
                cgwICMGetReceptacleDetailReq.mReturnOpeningEmployee = true;
            }
            if (receptacleType == CMReceptacleType.Till ||
                receptacleType == CMReceptacleType.ServerBank)
            {
                cgwICMGetReceptacleDetailReq.mReturnCashPulledAmount = true;
            }

            // Adds the assigned till Guids to the request before it is sent; a failure here ends
            // the build with an empty list.
            if (ReceptacleHelper.AddAssignedTillReceptacleGuids(_opsProcessor, cgwICMGetReceptacleDetailReq).IsFailed)
            {
                return returnList;
            }

            IList<CGwReceptacleDetail> receptacleDetailList;
            if (ReceptacleHelper.GetActiveReceptacleList(_opsProcessor, cgwICMGetReceptacleDetailReq, useOnlyAssignedWorkstation, out receptacleDetailList).IsFailed)
            {
                return returnList;
            }

            returnList = PopulateReceptacleList(receptacleType, receptacleDetailList, currentList);

            return returnList;
        }
        
        /// <summary>
        /// Returns Text.NotAssigned for IDs of zero or below, the employee's first and last name
        /// when the record is found, and an empty string when no record exists for a positive ID.
        /// </summary>
        private string GetEmployeeName(long employeeID)
        {
            string openingEmployeeName = Text.NotAssigned;

            if (employeeID > 0)
            {
                DbKey.EmployeeID eID = new DbKey.EmployeeID((int)employeeID);
                DbEmployee dbEmployee = _opsProcessor.DataStore.ReadEmployeeByID(eID);
                openingEmployeeName = dbEmployee != null ? dbEmployee.FirstNamePlusLastName : "";
            }

            return openingEmployeeName;
        }

        /// <summary>
        /// Maps a receptacle state to its display text. Unknown is shown as open, Countable is
        /// shown as the saved-count text, and any state not listed falls back to Text.UnknownState.
        /// </summary>
        private string GetReceptacleState(CMReceptacleState currentState)
        {
            string receptacleState = Text.UnknownState;

            switch (currentState)
            {
                case CMReceptacleState.Unknown:
                case CMReceptacleState.Open:
                    receptacleState = Text.OpenState;
                    break;
                case CMReceptacleState.Closed:
                    receptacleState = Text.ClosedState;
                    break;
                case CMReceptacleState.Counted:
                    receptacleState = Text.CountedState;
                    break;
                case CMReceptacleState.Deposited:
                    receptacleState = Text.DepositedState;
                    break;
                case CMReceptacleState.Countable:
                    receptacleState = Text.SavedCountState;
                    break;
            }

            return receptacleState;
        }

        /// <summary>
        /// Workstation IDs of zero or below show Text.NotAssigned; otherwise the name is read from
        /// the data store in the current language.
        /// </summary>
        private string GetWorkstationName(long workstationID)
        {
            string assignedWorkstationName = Text.NotAssigned;
            if (workstationID > 0)
            {
                assignedWorkstationName = DbWorkstation.GetWorkstationName(_opsProcessor.DataStore, workstationID).GetText(_opsProcessor.CurrentLangId);
            }

            return assignedWorkstationName;
        }

        /// <summary>
        /// Creates one dashboard row per receptacle detail, in the order received. A null or empty
        /// detail list gives an empty result.
        /// </summary>
        public List<DashboardReceptacleDetail> PopulateReceptacleList(CMReceptacleType receptacleType, IList<CGwReceptacleDetail> detailList, List<DashboardReceptacleDetail> currentReceptacleList)
        {
            List<DashboardReceptacleDetail> returnList = new List<DashboardReceptacleDetail>();

            // Checked once so the inner Guid search is skipped when there is nothing to carry
            // over.
            bool isCurrentListEmpty = currentReceptacleList.Count == 0;

            if (detailList == null || detailList.Count == 0)
            {
                return returnList;
            }

            foreach (CGwReceptacleDetail cgwReceptacleDetail in detailList)
            {
                bool selected = false;
                if (!isCurrentListEmpty)
                {
                    // Linear search by Guid to keep the previous IsSelected value. For example, if
                    // receptacle A was selected and is returned again, its new row is selected; a
                    // receptacle not seen before starts unselected. With n new and m old rows this
                    // costs up to n times m comparisons.
                    foreach (DashboardReceptacleDetail currentReceptacle in currentReceptacleList)
                    {
                        if (currentReceptacle.Guid == cgwReceptacleDetail.mGuid)
                        {
                            selected = currentReceptacle.IsSelected;
                            break;
                        }
                    }
                }

                DashboardReceptacleDetail dashboardReceptacleDetail;
                if (receptacleType == CMReceptacleType.Till)
                {
                    // A till shows only its first assigned employee; with no assigned employees
                    // the ID is 0, which GetEmployeeName turns into Text.NotAssigned.
                    long employeeID = cgwReceptacleDetail.mAssignedEmployeesCount != 0 ? cgwReceptacleDetail.mAssignedEmployees.First() : 0;

                    // Till rows use the constructor that also takes a state text and an assigned
                    // workstation name, which the other receptacle types do not pass.
                    dashboardReceptacleDetail = new DashboardReceptacleDetail(cgwReceptacleDetail,
                        ReceptacleHelper.GetReceptacleName(cgwReceptacleDetail, _opsProcessor, false, false).ToString(),
                        GetEmployeeName(employeeID), GetReceptacleState((CMReceptacleState)cgwReceptacleDetail.mState),
                        GetWorkstationName(cgwReceptacleDetail.mAssignedWorkstationID), selected,
                        _primaryCurrencyClass, _opsProcessor.TransactionState.BaseCurrencyDP,
                        _opsProcessor.TransactionState.CurrencyParm.BaseCurrency.UseThousandChar,
                        _opsProcessor.CurrentCultureInfo);
                }
                else if (receptacleType == CMReceptacleType.BankDeposit)
                {
                    // The opening business date is added to a bank deposit's name only when the
                    // revenue center's BusinessDateBankDeposit parameter is off.
                    bool showOpeningBusinessDate = (!_opsProcessor.CheckSession.RvcParm.CmParameter.BusinessDateBankDeposit);
                    dashboardReceptacleDetail = new DashboardReceptacleDetail(cgwReceptacleDetail,
                        ReceptacleHelper.GetReceptacleName(cgwReceptacleDetail, _opsProcessor, showOpeningBusinessDate, false).ToString(),
                        GetEmployeeName(cgwReceptacleDetail.mOpeningEmployeeID), selected,
                        _primaryCurrencyClass, _opsProcessor.TransactionState.BaseCurrencyDP,
                        _opsProcessor.TransactionState.CurrencyParm.BaseCurrency.UseThousandChar,
                        _opsProcessor.CurrentCultureInfo);
                }
                else if (receptacleType == CMReceptacleType.ServerBank)
                {
                    // Server bank rows always pass employee 0, so their employee column shows
                    // Text.NotAssigned.
                    dashboardReceptacleDetail = new DashboardReceptacleDetail(cgwReceptacleDetail,
                        ReceptacleHelper.GetReceptacleName(cgwReceptacleDetail, _opsProcessor, false, false).ToString(),
                        GetEmployeeName(0), selected,
                        _primaryCurrencyClass, _opsProcessor.TransactionState.BaseCurrencyDP,
                        _opsProcessor.TransactionState.CurrencyParm.BaseCurrency.UseThousandChar,
                        _opsProcessor.CurrentCultureInfo);
                }
                else
                {
                    // Safes and petty cash show the receptacle's opening employee.
                    dashboardReceptacleDetail = new DashboardReceptacleDetail(cgwReceptacleDetail,
                        ReceptacleHelper.GetReceptacleName(cgwReceptacleDetail, _opsProcessor, false, false).ToString(),
                        GetEmployeeName(cgwReceptacleDetail.mOpeningEmployeeID), selected,
                        _primaryCurrencyClass, _opsProcessor.TransactionState.BaseCurrencyDP,
                        _opsProcessor.TransactionState.CurrencyParm.BaseCurrency.UseThousandChar,
                        _opsProcessor.CurrentCultureInfo);
                }

                returnList.Add(dashboardReceptacleDetail);
            }

            return returnList;
        }


        /// <summary>
        /// Rebuilds one list when its tab is visible and either no time check is requested or the
        /// refresh interval has passed. The new list replaces the field through ref, so callers
        /// holding the old list instance keep stale data; the PropertyChanged name must match the
        /// public list property for bindings to update.
        /// </summary>
        private void RefreshReceptacleList(CMReceptacleType receptacleType, bool viewTab, bool validateTime, 
            string propertyName, ref DateTime lastUpdatedTime, ref List<DashboardReceptacleDetail> outputList)
        {
            if (viewTab)
            {
                if (!validateTime || (validateTime && RefreshTimeExceeded(lastUpdatedTime)))
                {
                    // The previous list is handed to the build so row selections survive the
                    // rebuild.
                    List<DashboardReceptacleDetail> previousList = outputList;
                    var tempList = BuildReceptacleList(receptacleType, previousList);

                    outputList = tempList;
                    // Stamped with local time after the build, whether or not the build succeeded,
                    // so a failed fetch still delays the next time-validated refresh.
                    lastUpdatedTime = DateTime.Now;

                    OnPropertyChanged(propertyName);
                }
            }
        }

        /// <summary>
        /// True once the stored time plus the interval is earlier than now. For example, with the
        /// default 5 minutes and a last update at 10:00, a check at 10:04 returns false and one at
        /// 10:06 returns true; at exactly 10:05 it is still false because the comparison is strict.
        /// </summary>
        private bool RefreshTimeExceeded(DateTime timeToValidate)
        {
            return timeToValidate.AddMinutes(_minutesBetweenRefreshOfDashboard) < DateTime.Now;
        }
    }
}
