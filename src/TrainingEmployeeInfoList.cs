/*
 * Keeps the employees for training-mode selection together with a filter, a sort order and the
 * list of revenue centre choices. FilteredList applies Filter through ListFilter and sorts the
 * matches by SortOrder, and any Filter property change is forwarded as FilteredList and Filter
 * notifications. Entries whose Container is this list call Update when their selection changes, so
 * IsAllSelected and IsAllUnselected are re-announced. PopulateRevenueCenters builds the revenue
 * centre choices from the OpsProcessor, and EmployeeDataGridList projects each entry into a grid
 * row.
 */
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using System;
using System.Collections.Generic;
using System.ComponentModel;


namespace Elmetor.Ops
{
    public class TrainingEmployeeInfoList : List<TrainingEmployeeInfo>, INotifyPropertyChanged
    {
        private TrainingEmployeeFilterParameters _filter;
        /// <summary>
        /// Created and subscribed on first read, so Filter is never null when read. Replacing it
        /// unsubscribes the old object before subscribing the new one, so a discarded filter no
        /// longer raises list notifications; assigning null makes the next read create a fresh
        /// clear filter.
        /// </summary>
        public TrainingEmployeeFilterParameters Filter
        {
            get
            {
                if (_filter == null)
                {
                    _filter = new TrainingEmployeeFilterParameters();
                    _filter.PropertyChanged += new PropertyChangedEventHandler(_filter_PropertyChanged);
                }
                return _filter;
            }

            set
            {
                if (value != _filter)
                {
                    if (_filter != null)
                    {
                        _filter.PropertyChanged -= new PropertyChangedEventHandler(_filter_PropertyChanged);
                    }

                    _filter = value;

                    if (_filter != null)
                    {
                        _filter.PropertyChanged += new PropertyChangedEventHandler(_filter_PropertyChanged);
                    }

                    OnPropertyChanged("FilteredList");
                    OnPropertyChanged("Filter");
                }
            }
        }

        public void SelectAll()
        {
            foreach (TrainingEmployeeInfo entry in this)
            {
                entry.Selected = true;
            }
            // Raised once more after the loop so listeners are told even when no entry changed or
            // entries have no Container.
            Update();
        }

        public void UnselectAll()
        {
            foreach (TrainingEmployeeInfo entry in this)
            {
                entry.Selected = false;
            }
            Update();
        }

        /// <summary>
        /// An empty list counts as both all selected and all unselected.
        /// </summary>
        public bool IsAllSelected
        {
            get
            {
                foreach (TrainingEmployeeInfo entry in this)
                {
                    if (!entry.Selected)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public bool IsAllUnselected
        {
            get
            {
                foreach (TrainingEmployeeInfo entry in this)
                {
                    if (entry.Selected)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        private List<TrainingEmployeeRevenueCenter> _employeeRevenueCenters;
        public List<TrainingEmployeeRevenueCenter> EmployeeRevenueCenters
        {
            get
            {
                if (_employeeRevenueCenters == null)
                {
                    _employeeRevenueCenters = new List<TrainingEmployeeRevenueCenter>();
                }
                return _employeeRevenueCenters;
            }
        }

        /// <summary>
        /// Builds new rows on each read, with columns in the order number, last name, first name,
        /// revenue centre name and training flag; reading RevenueCenter may load each employee's
        /// record.
        /// </summary>
        public List<DataGridRow> EmployeeDataGridList
        {
            get
            {
                List<DataGridRow> dataGridListArray = new List<DataGridRow>();

                foreach (TrainingEmployeeInfo entry in this)
                {
                    DataGridRow item = new DataGridRow();
                    item.id = entry.EmployeeId.ToString();
                    item.columns.Add(entry.EmployeeNumber);
                    item.columns.Add(entry.LastName);
                    item.columns.Add(entry.FirstName);
                    item.columns.Add(entry.RevenueCenter.RevenueCenterName);
                    item.columns.Add(entry.TrainingMode);

                    dataGridListArray.Add(item);
                }

                return dataGridListArray;
            }
        }

        /// <summary>
        /// With a clear filter the list itself is returned, in the order left by the last SortOrder
        /// change; otherwise a new list of matching entries is sorted before it is returned.
        /// </summary>
        public List<TrainingEmployeeInfo> FilteredList
        {
            get
            {
                if (Filter.IsClear)
                {
                    return this;
                }
                List<TrainingEmployeeInfo> entries = this.FindAll(ListFilter);
                if (_sortOrder != TrainingEmployeeInfoListSortOrder.None)
                {
                    entries.Sort(CompareEmployeeInfo);
                }
                return entries;
            }
        }

        private TrainingEmployeeInfoListSortOrder _sortOrder;
        public TrainingEmployeeInfoListSortOrder SortOrder
        {
            get
            {
                return _sortOrder;
            }

            // Sorts the list in place; List.Sort is not stable, so with None, where every
            // comparison is 0, entries may still change order.
            set
            {
                if (value != _sortOrder)
                {
                    _sortOrder = value;
                    Sort(CompareEmployeeInfo);
                    OnPropertyChanged("FilteredList");
                    OnPropertyChanged("Filter");
                }
            }
        }

        /// <summary>
        /// Runs only while no choices exist yet, and the lazy getter makes EmployeeRevenueCenters
        /// non-null, so only the count decides.
        /// </summary>
        internal void PopulateRevenueCenters(OpsProcessor op)
        {
            if (op == null || (EmployeeRevenueCenters != null && EmployeeRevenueCenters.Count > 0))
            {
                return;
            }

            // Entry -1 is the "all revenue centres" choice and is always first. Selecting it leaves
            // Filter clear, as it restricts no revenue centre.
            EmployeeRevenueCenters.Add(new TrainingEmployeeRevenueCenter(op.Text, op.CurrentLangId, -1));
            // Assigning the -1 entry raises a FilteredList notification through the filter's
            // PropertyChanged.
            Filter.RevenueCenter = EmployeeRevenueCenters[0];

            // One choice is added per non-null entry of UwsDef.RevenueCenters, in that order;
            // names are looked up later from the data store.
            foreach (DbRevCtrTouchscreen revCtrTS in op.TransactionState.UwsDef.RevenueCenters)
            {
                if (null != revCtrTS)
                {
                    TrainingEmployeeRevenueCenter revCtr = new TrainingEmployeeRevenueCenter(op.DataStore, (int)revCtrTS.RevCtrID, op.CurrentLangId);
                    EmployeeRevenueCenters.Add(revCtr);
                }
            }
        }

        /// <summary>
        /// Null entries sort first. Names are never null from TrainingEmployeeInfo, and
        /// string.CompareTo uses the current culture; e.g. with LastName, "Lee" against "Smith"
        /// gives a negative result. Any other order, including None, treats all entries as equal.
        /// </summary>
        private int CompareEmployeeInfo(TrainingEmployeeInfo x, TrainingEmployeeInfo y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (y == null)
                {
                    return 1;
                }
            }

            switch (_sortOrder)
            {
                case TrainingEmployeeInfoListSortOrder.FirstName:
                    return x.FirstName.CompareTo(y.FirstName);
                case TrainingEmployeeInfoListSortOrder.LastName:
                    return x.LastName.CompareTo(y.LastName);
                case TrainingEmployeeInfoListSortOrder.ObjectNumber:
                    return x.EmployeeNumber.CompareTo(y.EmployeeNumber);
                default:
                    return 0;
            }
        }

        internal void Update()
        {
            OnPropertyChanged("IsAllUnselected");
            OnPropertyChanged("IsAllSelected");
        }

        /// <summary>
        /// Any filter property change is re-raised here so views rebuild FilteredList.
        /// </summary>
        void _filter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("FilteredList");
            OnPropertyChanged("Filter");
        }

        /// <summary>
        /// An entry must pass every set criterion: names match as case-insensitive prefixes, and
        /// the revenue centre restricts only when its ID is positive, so the -1 and 0 entries pass
        /// all. An empty FirstName passes every entry too, as StringsDiffer finds an empty prefix
        /// in any name. SignedIn is not checked here.
        /// </summary>
        private bool ListFilter(TrainingEmployeeInfo entry)
        {
            if (Filter.LastName != null && Filter.LastName.Length > 0 && StringsDiffer(entry.LastName, Filter.LastName))
            {
                return false;
            }
            if (Filter.FirstName != null && StringsDiffer(entry.FirstName, Filter.FirstName))
            {
                return false;
            }
            if (Filter.RevenueCenter != null && Filter.RevenueCenter.RevenueCenterID > 0)
            {
                bool found = false;
                foreach (int id in entry.RevenueCenters)
                {
                    if (Filter.RevenueCenter.RevenueCenterID == id)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when filter is not a case-insensitive prefix of entry; filter must not be null.
        /// E.g. filter "sm" and entry "Smith" compare "sm" with "sm" and return false, while
        /// "smithson" is longer than "Smith" and returns true.
        /// </summary>
        private bool StringsDiffer(string entry, string filter)
        {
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

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }
    }
}
