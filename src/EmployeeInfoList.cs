/*
 * Holds a list of EmployeeInfo objects and turns it into filtered, sorted and grid-row views for
 * data-bound screens. An EmployeeFilterParameters object drives ListFilter, and any change to it
 * or to the sort order raises FilteredList and Filter notifications so that bound views query the
 * list again. PopulateRevenueCenters should run before revenue-center filtering or the shift grid
 * is used. It builds the revenue-center choices, sets the filter to the "All" entry and stores the
 * operations processor that the shift read needs. Items whose Container points at this list call
 * Update when their selection changes, which refreshes the all-selected and all-unselected flags.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using Elmetor.LES.EGateway;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.Ops.CommandHandlers;
using Elmetor.Ops.Posting;

namespace Elmetor.Ops
{
    /// <summary>
    /// A List type that contains EmployeeInfo
    /// </summary>
    public class EmployeeInfoList : List<EmployeeInfo>, INotifyPropertyChanged
    {
        /// <summary>
        /// List of select employee IDs
        /// </summary>
        public List<long> EmployeeIds
        {
            // A new list is built on each read, in list order, from the whole collection rather
            // than the filtered view, so changing the returned list never changes this collection.
            get
            {
                List<long> employeeIds = new List<long>();
                foreach (EmployeeInfo item in this)
                {
                    employeeIds.Add(item.EmployeeId);
                }
                return employeeIds;
            }
        }

        /// <summary>
        /// List of employee revenue centers
        /// </summary>
        private List<EmployeeRevenueCenter> _employeeRevenueCenters;

        /// <summary>
        /// Operations processor used to read employee shift data
        /// </summary>
        private OpsProcessor _OpsProcessor;

        /// <summary>
        /// Whether RVC filtering considers all RVCs assigned to the employee
        /// </summary>
        private bool _allAssignedRVC;

        /// <summary>
        /// Default constructor; RVC filtering considers all RVCs assigned to the employee.
        /// </summary>
        public EmployeeInfoList()
        {
            _allAssignedRVC = true;
        }

        /// <summary>
        /// Constructor for RVC filtering
        /// </summary>
        /// <param name="showAllAssignedRVC">Whether to display all employees with an assigned RVC regardless of active RVC</param>
        public EmployeeInfoList(bool showAllAssignedRVC)
        {
            _allAssignedRVC = showAllAssignedRVC;
        }

        /// <summary>
        /// Set whether filtering by RVC should display all employess assigned to an RVC (including inactive RVCs) or just the current active RVC.
        /// </summary>
        /// <param name="showAllAssignedRVC"></param>
        public void SetRVCFilter(bool showAllAssignedRVC)
        {
            // Changing the mode raises no notification, so call UpdateList afterwards to make
            // bound views recompute FilteredList.
            _allAssignedRVC = showAllAssignedRVC;
        }

        /// <summary>
        /// Matches by EmployeeId rather than by reference, so a copy made with the EmployeeInfo
        /// copy constructor counts as contained, and the search stops at the first match. Calls
        /// made through a List&lt;EmployeeInfo&gt; reference still use the base Contains, which
        /// compares references.
        /// </summary>
        public bool Contains(EmployeeInfo item)
        {
            if (this != null)
            {
                foreach (EmployeeInfo i in this)
                {
                    if (i.EmployeeId.Equals(item.EmployeeId))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Containing class for all filter variables
        /// </summary>
        private EmployeeFilterParameters _filter;

        /// <summary>
        /// Get filter settings object
        /// </summary>
        public EmployeeFilterParameters Filter
        {
            get
            {
                // The filter is created on the first read and subscribed at once, so ListFilter
                // always has a filter object and no edit to it goes unnoticed.
                if (_filter == null)
                {
                    _filter = new EmployeeFilterParameters();
                    _filter.PropertyChanged += new PropertyChangedEventHandler(_filter_PropertyChanged);
                }
                return _filter;
            }
            set
            {
                if (value != _filter)
                {
                    // Unsubscribing keeps a replaced filter from raising this list's
                    // notifications. Removal with a newly built delegate works because delegates
                    // compare equal by target and method.
                    if (_filter != null)
                    {
                        _filter.PropertyChanged -= new PropertyChangedEventHandler(_filter_PropertyChanged);
                    }
                    _filter = value;
                    // Null may be assigned. The next read of Filter then creates a fresh default
                    // object.
                    if (_filter != null)
                    {
                        _filter.PropertyChanged += new PropertyChangedEventHandler(_filter_PropertyChanged);
                    }
                    OnPropertyChanged("FilteredList");
                    OnPropertyChanged("Filter");
                }
            }
        }

        /// <summary>
        /// Select all employees in collection
        /// </summary>
        public void SelectAll()
        {
            // Each setter call notifies through the item's Container when one is set. The final
            // Update covers items without a Container and the case where no item's value changed,
            // in which the setters raise nothing.
            foreach (EmployeeInfo item in this)
            {
                item.Selected = true;
            }

            Update();
        }

        /// <summary>
        /// Unselect all employees in collection
        /// </summary>
        public void UnselectAll()
        {
            foreach (EmployeeInfo item in this)
            {
                item.Selected = false;
            }

            Update();
        }

        /// <summary>
        /// Determine if all employees are selected
        /// </summary>
        public bool IsAllSelected
        {
            get
            {
                // On an empty list the loop never runs, so IsAllSelected and IsAllUnselected both
                // return true.
                foreach (EmployeeInfo item in this)
                {
                    if (!item.Selected)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Determine if all employees are unselected
        /// </summary>
        public bool IsAllUnselected
        {
            get
            {
                foreach (EmployeeInfo item in this)
                {
                    if (item.Selected)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public List<EmployeeRevenueCenter> EmployeeRevenueCenters
        {
            get
            {
                // Created on first read and never null afterwards. PopulateRevenueCenters fills
                // it.
                if (_employeeRevenueCenters == null)
                {
                    _employeeRevenueCenters = new List<EmployeeRevenueCenter>();
                }

                return _employeeRevenueCenters;
            }
        }

        /// <summary>
        /// Current courier filter selection
        /// </summary>
        private List<string> m_courierFilters;
        public List<string> CourierFilters
        {
            get { return m_courierFilters; }
            set { m_courierFilters = value; }
        }

        public List<EmployeeInfo> FilteredList
        {
            get
            {
                // When the filter is clear, the collection itself is returned, unfiltered and not
                // re-sorted. Otherwise FindAll builds a new list, so sorting it leaves this
                // collection's order unchanged.
                if (Filter.IsClear)
                {
                    return this;
                }

                List<EmployeeInfo> list = FindAll(ListFilter);

                if (_sortOrder != EmployeeInfoListSortOrder.None)
                {
                    list.Sort(CompareEmployeeInfo);
                }

                return list;
            }
        }

        static private bool? _FakeDataGridForHtml = null;
        static private int _FakeDataGridCount = 500;
        private bool FakeDataGrid()
        {
            // The flag is static, so the config value is read once and the result is shared by
            // every instance.
            if (!_FakeDataGridForHtml.HasValue)
            {
                // Because the flag is set to false before the read, an exception from the read
                // leaves it settled at false, and later calls do not retry.
                _FakeDataGridForHtml = false;
                // The config value, which defaults to "0", goes through CF.TryParse into
                // _FakeDataGridCount. A count above zero turns on generated rows.
                CF.TryParse(EGatewayEnvironment.Instance.GetConfigValue("Debug.FakeEmployeeDataGrid", "0"), out _FakeDataGridCount);
                _FakeDataGridForHtml = (_FakeDataGridCount > 0);
            }

            if (_FakeDataGridForHtml == true)
            {
                return true;
            }

            return false;
        }
 
        public List<DataGridRow> EmployeeDataGridList
        {
            get
            {
                List<DataGridRow> lst = new List<DataGridRow>();

                if (FakeDataGrid())
                {
                    // Generated rows use fixed texts. For example, i = 1 gives id "1", number
                    // "1002", and names "last 1" and "first 1", and every row gets the same RVC
                    // values.
                    string tempRevCtrName = "Current R";
                    List<string> tempNamesList = new List<string>() { "Rvc1, Rvc2" };

                    for (int i = 1; i <= _FakeDataGridCount; i++)
                    {
                        DataGridRow x = new DataGridRow();
                        x.id = i.ToString();
                        x.columns.Add((i + 1001).ToString());           // Employee Number 
                        x.columns.Add("last " + i.ToString());          // Last Name
                        x.columns.Add("first " + i.ToString());         // First Name
                        x.columns.Add(tempRevCtrName);                  // Current RVC
                        x.columns.Add(tempNamesList);                   // Rvc History
                        x.columns.Add("");                              // Is Courier
                        lst.Add(x);
                    }
                }
                else
                {
                    // Real rows come from the whole collection, not from FilteredList. The row id
                    // holds the database EmployeeId as text, while the first column holds the
                    // object number.
                    foreach (EmployeeInfo item in this)
                    {
                        DataGridRow x = new DataGridRow();
                        x.id = item.EmployeeId.ToString();

                        x.columns.Add(item.EmployeeNumber); // Employee Number 
                        x.columns.Add(item.LastName);   // Last Name
                        x.columns.Add(item.FirstName);  // First Name
                        x.columns.Add((item.RevenueCenter == null ? string.Empty : item.RevenueCenter.RevenueCenterName)); // Current RVC
                        x.columns.Add((item.RevenueCenterNames == null) ? new List<string>() : item.RevenueCenterNames); // Rvc History
                        // By this column, LastName has already called GetEmployeeInfo, which loads
                        // the employee record when a data store is available.
                        // IsAvailableForDelivery reads that record directly.
                        x.columns.Add(item.IsAvailableForDelivery ? "Yes" : "No"); // Is Courier

                        lst.Add(x);
                    }
                }

                return lst;
            }
        }
 

        public List<DataGridRow> EmployeeShiftDataGridList
        {
            get
            {
                List<DataGridRow> lst = new List<DataGridRow>();

                if (FakeDataGrid())
                {
                    string tempRevCtrName = "Current R";
                    List<string> tempNamesList = new List<string>() { "Rvc1, Rvc2" };

                    for (int i = 1; i <= _FakeDataGridCount; i++)
                    {
                        DataGridRow x = new DataGridRow();
                        x.id = i.ToString();
                        x.columns.Add((i + 1001).ToString());           // Employee Number 
                        x.columns.Add("last " + i.ToString());          // Last Name
                        x.columns.Add("first " + i.ToString());         // First Name
                        x.columns.Add(tempRevCtrName);                  // Current RVC
                        x.columns.Add(tempNamesList);                   // Rvc History
                        lst.Add(x);
                    }
                }
                else
                {
                    // The shift read is keyed by employee instance IDs, not by EmployeeId.
                    List<long> idList = new List<long>();
                    foreach (EmployeeInfo item in this)
                    {
                        idList.Add(item.EmplInstanceID);
                    }

                    List<Elmetor.TotalsPosting.CGwEmplShiftData> shiftDataList = new List<Elmetor.TotalsPosting.CGwEmplShiftData>();
                    // _OpsProcessor is assigned only in PopulateRevenueCenters. If the read does
                    // not succeed, no rows are added and an empty list is returned.
                    if (Elmetor.Ops.Posting.Update.ReadEmployeeShifts(_OpsProcessor, idList.ToArray(), shiftDataList).IsSuccess)
                    {
                        // Build a dictionary of the data
                        Dictionary<long, Elmetor.TotalsPosting.CGwEmplShiftData> dict = new Dictionary<long, Elmetor.TotalsPosting.CGwEmplShiftData>();
                        foreach (Elmetor.TotalsPosting.CGwEmplShiftData item in shiftDataList)
                        {
                            // Indexer assignment is used instead of Add, so a duplicate instance
                            // ID keeps the last entry instead of throwing.
                            dict[item.mEmplInstanceId] = item;
                        }

                        foreach (EmployeeInfo item in this)
                        {
                            DataGridRow x = new DataGridRow();
                            x.id = item.EmployeeId.ToString();

                            x.columns.Add(item.EmployeeNumber); // Employee Number 
                            x.columns.Add(item.LastName);   // Last Name
                            x.columns.Add(item.FirstName);  // First Name

                            // Employees with no returned shift data are shown with shift 1.
                            int tempShiftNumber = 1;
                            Elmetor.TotalsPosting.CGwEmplShiftData shiftData = null;
                            if (dict.TryGetValue(item.EmplInstanceID, out shiftData)) // use this b/c might not find it
                            {
                                tempShiftNumber = shiftData.mShiftNumber;
                            }

                            // The shift grid has five columns, with the shift number where the
                            // employee grid has the current RVC name, and with no courier column.
                            x.columns.Add(tempShiftNumber);   // Shift Number
                            x.columns.Add(item.RevenueCenterNames); // Rvc History
                            lst.Add(x);
                        }
                    }
                }

                return lst;
            }
        }

        /// <summary>
        /// Sort order of the list
        /// </summary>
        private EmployeeInfoListSortOrder _sortOrder;

        public EmployeeInfoListSortOrder SortOrder
        {
            get
            {
                return _sortOrder;
            }

            set
            {
                if (value != _sortOrder)
                {
                    _sortOrder = value;
                    // Sorts the collection itself in place before notifying. FilteredList sorts
                    // its own copy again whenever a filter is active.
                    Sort(CompareEmployeeInfo);
                    OnPropertyChanged("FilteredList");
                    OnPropertyChanged("Filter");
                }
            }
        }

        internal void PopulateRevenueCenters(OpsProcessor op)
        {
            // Only the first call with a non-null processor does anything, because later calls
            // find the choices already filled and keep the first processor.
            if (op == null || this.EmployeeRevenueCenters != null && this.EmployeeRevenueCenters.Count > 0)
            {
                return;
            }

            _OpsProcessor = op;
            // The first entry, with ID -1, is the "All" choice, and its name comes from op.Text
            // rather than the data store. Assigning it to Filter raises the filter's change event,
            // and through that the FilteredList notification.
            this.EmployeeRevenueCenters.Add(new EmployeeRevenueCenter(op.Text, op.CurrentLangId, -1));
            this.Filter.RevenueCenter = this.EmployeeRevenueCenters[0];
            foreach (DbRevCtrTouchscreen item in op.TransactionState.UwsDef.RevenueCenters)
            {
                if (item == null)
                {
                    continue;
                }

                // One choice is added per non-null workstation revenue center, and its name is
                // read from the data store only when first requested.
                EmployeeRevenueCenter erc = new EmployeeRevenueCenter(op.DataStore, (int)item.RevCtrID, op.CurrentLangId);
                this.EmployeeRevenueCenters.Add(erc);
            }
        }

        /// <summary>
        /// Compare two EmployeeInfo objects based on the current SortOrder value
        /// </summary>
        /// <param name="x">The first EmployeeInfo object to compare</param>
        /// <param name="y">The second EmployeeInfo object to compare</param>
        private int CompareEmployeeInfo(EmployeeInfo x, EmployeeInfo y)
        {
            // Null entries sort before any employee, and two nulls compare equal.
            if (x == null)
            {
                if (y == null)
                {
                    // If x is null and y is null, they're equal
                    return 0;
                }
                else
                {
                    // If x is null and y is not null, y is greater
                    return -1;
                }
            }
            else
            {
                if (y == null)
                {
                    // If x is not null and y is null, x is greater
                    return 1;
                }
            }

            // The name getters return an empty string rather than null, so CompareTo always has a
            // receiver. For None or any other order, 0 is returned, which leaves every pair
            // unordered.
            switch (_sortOrder)
            {
                case EmployeeInfoListSortOrder.FirstName:
                    return x.FirstName.CompareTo(y.FirstName);
                case EmployeeInfoListSortOrder.LastName:
                    return x.LastName.CompareTo(y.LastName);
                case EmployeeInfoListSortOrder.ObjectNumber:
                    return x.EmployeeNumber.CompareTo(y.EmployeeNumber);
                default:
                    return 0;
            }
        }

        internal void Update()
        {
            // Called by item Selected setters through Container, and once more by SelectAll and
            // UnselectAll.
            OnPropertyChanged("IsAllUnselected");
            OnPropertyChanged("IsAllSelected");
        }

        internal void UpdateSelected()
        {
            // No property of this name exists on the class. Listeners react to the string itself.
            OnPropertyChanged("UpdateSelected");
        }

        void _filter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any filter property change, including CourierFilter, makes bound views refresh the
            // filtered list.
            OnPropertyChanged("FilteredList");
            OnPropertyChanged("Filter");
        }

        internal void UpdateList()
        {
            OnPropertyChanged("FilteredList");
            OnPropertyChanged("Filter");
        }

        internal void RenderingUIListAfterEmployeeAddedRemovedAsTeamMember()
        {
            // Like UpdateSelected, this raises a name that listeners match on rather than a
            // property of the class.
            OnPropertyChanged("EmployeeAddedOrRemovedAsTeamMember");
        }

        internal void RenderingUIListAfterEmployeeAddedRemovedAsAvailable()
        {
            OnPropertyChanged("EmployeeAddedOrRemovedAsAvailable");
        }

        private bool ListFilter(EmployeeInfo entry)
        {
            // The last-name test runs only for a non-empty filter. The first-name test runs for
            // any non-null filter, but an empty one matches every entry because an empty prefix
            // never differs.
            if (Filter.LastName != null && Filter.LastName.Length > 0 && StringsDiffer(entry.LastName, Filter.LastName))
            {
                return false;
            }

            if (Filter.FirstName != null && StringsDiffer(entry.FirstName, Filter.FirstName))
                return false;

            if (Filter.RevenueCenter != null)
            {
                // IDs of zero (the default object) or -1 (the "All" entry) skip revenue-center
                // matching.
                if (Filter.RevenueCenter.RevenueCenterID > 0)
                {
                    bool revCenterFound = false;
                    // With _allAssignedRVC off, only the employee's current revenue center counts.
                    // Otherwise the entry's RevenueCenters list is searched. That list stays empty
                    // unless SetEmployeeRevenueCenters filled it, and such an employee never
                    // matches a specific RVC.
                    if (!_allAssignedRVC)
                    {
                        revCenterFound = entry.RevenueCenter != null && Filter.RevenueCenter.RevenueCenterID == entry.RevenueCenter.RevenueCenterID;
                    }
                    else
                    {
                        // Check in the revcenters assigned to the employee.
                        foreach (int empAssignedRevId in entry.RevenueCenters)
                        {
                            if (Filter.RevenueCenter.RevenueCenterID == empAssignedRevId)
                            {
                                revCenterFound = true;
                                break;
                            }
                        }
                    }
                    if (!revCenterFound)//if RVC is not found return false.
                    {
                        return false;
                    }
                }

                // Courier checks run only while a RevenueCenter is set, and they decide the
                // result. Index 0 keeps employees available for delivery, index 1 keeps those not
                // marked IsCourier, and any other index keeps everyone.
                if (!string.IsNullOrEmpty(Filter.CourierFilter))
                {
                    if (Filter.CourierFilterIndex == 0)
                    {
                        return entry.IsAvailableForDelivery;
                    }
                    else
                    {
                        return (Filter.CourierFilterIndex == 1) ? !entry.IsCourier : true;
                    }
                }
            }

            return true;
        }

        private bool StringsDiffer(string entry, string filter)
        {
            // This is a case-insensitive prefix test, and a null entry always counts as different.
            // For example, filter "sm" against entry "Smith" compares "sm" with "sm", returns
            // false and keeps the entry. Filter "smiths" is longer than "Smith", so they differ.
            if (entry == null)
            {
                return true;
            }

            if (filter.Length > entry.Length)
            {
                return true;
            }

            if (filter.ToLower() != entry.Substring(0, filter.Length).ToLower())
            {
                return true;
            }

            return false;
        }

        #region INotifyPropertyChanged stuff
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            // The event is raised only when at least one handler is subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }
        #endregion

        public string DisplayEmployeeInfoInListLinear()
        {
            string result = "";
            foreach (EmployeeInfo emp in this)
            {
                // Uses the same text as EmployeeInfo.ToString, wrapped in brackets and joined. For
                // example, employees 12 Ann Lee and 7 Bo Kim give "[12: Ann Lee][7: Bo Kim]", and
                // an empty list gives "".
                result = result + "[" + string.Format("{0}: {1}", emp.EmployeeNumber, emp.FullName) + "]";
            }
            return result;
        }

    }
}
