/*
 * Holds the cashiers offered for selection, with their revenue centers, filtering, ordering,
 * selection state and grid rows, all reported through PropertyChanged so bound views refresh.
 * CashierInfoList listens to its CashierFilterParameters and raises "FilteredList" and "Filter"
 * whenever the filter or SortOrder changes. PopulateRevenueCenters fills the revenue-center
 * choices with a leading entry of id -1 and selects it, which keeps the filter clear. Each
 * CashierInfo loads its DbCashier record lazily from the DataStoreClient by ID and builds its
 * revenue center on first use; when it has an OpsProcessor it also refreshes its shift number from
 * posting data. A cashier's Selected setter calls back into the list through Container, so the
 * IsAllSelected and IsAllUnselected notifications follow.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;

namespace Elmetor.Ops
{
    public class CashierInfoList : List<CashierInfo>, INotifyPropertyChanged
    {
        /// <summary>
        /// Created lazily by the Filter getter, which subscribes this list to its changes.
        /// </summary>
        private CashierFilterParameters _filter;
        private CashierInfoListSortOrder _sortOrder;
        /// <summary>
        /// Created on first access, so the getter never returns null.
        /// </summary>
        private List<EmployeeRevenueCenter> _cashierRevenueCenters;

        public CashierFilterParameters Filter
        {
            get 
            { 
                if (_filter == null)
                {
                    _filter = new CashierFilterParameters();
                    _filter.PropertyChanged += new PropertyChangedEventHandler(_filter_PropertyChanged);
                }
                return _filter; 
            }
            set 
            {
                // The handler is unsubscribed from the old filter before the new one is hooked, so
                // a replaced filter no longer raises list notifications; a null value leaves the
                // list without a filter until the getter creates a new one.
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
            foreach (CashierInfo Cashier in this )
            {
                Cashier.Selected = true;
            }
            // Raised once more after the loop, which also covers items whose Container is not set
            // or whose Selected did not change.
            Update();
        }

        public void UnselectAll()
        {
            foreach (CashierInfo Cashier in this )
            {
                Cashier.Selected = false;
            }
            Update();
        }


        /// <summary>
        /// True on an empty list; IsAllUnselected is also true then, so both can hold at once.
        /// </summary>
        public Boolean IsAllSelected
        {
            get
            {
                foreach (CashierInfo Cashier in this)
                {
                    if ( ! Cashier.Selected )
                        return false;
                }
                return true;
            }
        }

        public Boolean IsAllUnselected
        {
            get
            {
                foreach (CashierInfo Cashier in this)
                {
                    if (Cashier.Selected)
                        return false;
                }
                return true;
            }
        }

        public List<EmployeeRevenueCenter> CashierRevenueCenters
        {
            get
            {
                if ( _cashierRevenueCenters == null )
                {
                    _cashierRevenueCenters = new List<EmployeeRevenueCenter>();
                }
                return _cashierRevenueCenters;
            }
        }

        /// <summary>
        /// While the filter is clear (no name and no specific revenue center) the list itself is
        /// returned, not a copy. That list is already ordered by the SortOrder setter.
        /// </summary>
        public List<CashierInfo> FilteredList
        {
            get
            {
                // The live list is returned, so callers see later additions and edits to it.
                if (Filter.IsClear)
                {
                    return this;
                }
                // FindAll yields a new list, so it is sorted here because the SortOrder setter
                // only ordered this instance.
                List<CashierInfo> newlist = FindAll(ListFilter);

                // Sort the result
                if (_sortOrder != CashierInfoListSortOrder.None)
                {
                    newlist.Sort(CompareCashierInfo);
                }

                return newlist;
            }
        }

        /// <summary>
        /// Built fresh on every access from all cashiers, ignoring the filter; reading CashierName
        /// and RevenueCenter may trigger data store reads for each row.
        /// </summary>
        public List<DataGridRow> CashierDataGridList
        {
            get
            {
                List<DataGridRow> itemList = new List<DataGridRow>();

                foreach (CashierInfo cashier in this)
                {
                    DataGridRow row = new DataGridRow();
                    row.id = cashier.CashierId.ToString();
                    row.columns.Add(cashier.CashierNumber);
                    row.columns.Add(cashier.CashierName);
                    row.columns.Add(cashier.RevenueCenter.RevenueCenterName);
                    itemList.Add(row);
                }
                return itemList;
            }
        }

        /// <summary>
        /// Same rows as CashierDataGridList plus a shift column; each ShiftNumber read can query
        /// posting shift info for that row.
        /// </summary>
        public List<DataGridRow> CashierShiftDataGridList
        {
            get
            {
                List<DataGridRow> itemList = new List<DataGridRow>();
                foreach (CashierInfo cashier in this)
                {
                    DataGridRow row = new DataGridRow();
                    row.id = cashier.CashierId.ToString();
                    row.columns.Add(cashier.CashierNumber);
                    row.columns.Add(cashier.CashierName);
                    row.columns.Add(cashier.RevenueCenter.RevenueCenterName);
                    row.columns.Add(cashier.ShiftNumber);
                    itemList.Add(row);
                }
                return itemList;
            }
        }

        public CashierInfoListSortOrder SortOrder 
        {
            get { return _sortOrder; }
            set
            {
                if (value != _sortOrder)
                {
                    _sortOrder = value;
                    // The list itself is reordered in place before listeners are told; with None
                    // the comparer returns 0 for every pair, so no key drives the order.
                    Sort(CompareCashierInfo);
                    OnPropertyChanged("FilteredList");
                    OnPropertyChanged("Filter");
                }
            }
        }

        internal void PopulateRevenueCenters(OpsProcessor op)
        {
            // Runs only once: with a null processor or revenue centers already present it does
            // nothing.
            if (op == null || 
                (CashierRevenueCenters != null &&
                 CashierRevenueCenters.Count > 0))
                return;
            CashierRevenueCenters.Add(new EmployeeRevenueCenter(op.Text, op.CurrentLangId, -1));
            // Choosing the id -1 entry keeps IsClear true, and the assignment raises the filter
            // notifications through _filter_PropertyChanged.
            Filter.RevenueCenter = CashierRevenueCenters[0];
            // Adds one entry per non-null revenue center defined for the workstation, after the id
            // -1 entry at index 0.
            foreach (DbRevCtrTouchscreen rvcDef in op.TransactionState.UwsDef.RevenueCenters)
            {
                if (rvcDef != null)
                {
                    EmployeeRevenueCenter toadd = new EmployeeRevenueCenter(op.DataStore, (int)rvcDef.RevCtrID, op.CurrentLangId);
                    CashierRevenueCenters.Add(toadd);
                }
            }
        }

        
        // Compare for sorting
        private int CompareCashierInfo(CashierInfo x, CashierInfo y)
        {
            // Nulls order before any cashier.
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
                case CashierInfoListSortOrder.ObjectNumber:
                    // Object numbers compare numerically, e.g. 9 before 12.
                    return x.CashierNumber.CompareTo(y.CashierNumber);

                case CashierInfoListSortOrder.Name:
                    // Names compare with string.CompareTo, which is culture-sensitive.
                    return x.CashierName.CompareTo(y.CashierName);
            }
                
            // None, or any other sort order, treats all entries as equal.
            return 0;

        }

        /// <summary>
        /// Called by each CashierInfo whose Selected changes, and at the end of SelectAll and
        /// UnselectAll.
        /// </summary>
        internal void Update()
        {
            OnPropertyChanged("IsAllUnselected");
            OnPropertyChanged("IsAllSelected");
        }

        internal void UpdateSelected()
        {
            OnPropertyChanged("UpdateSelected");
        }

        private void _filter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any filter property change makes the filtered view stale, so both names are raised.
            OnPropertyChanged("FilteredList");
            OnPropertyChanged("Filter");
        }

        #region =-=-=-=-= INotifyPropertyChanged =-=-=-=-=

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string strPropertyName) 
        {
            if ( PropertyChanged != null )
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
        }

        #endregion


        private bool ListFilter(CashierInfo entry)
        {
            // The name filter is a case-insensitive prefix test: "jo" keeps "John" and "JOAN" but
            // drops "Ajo".
            if (Filter.Name != null &&
                Filter.Name.Length > 0 &&
                StringsDiffer(entry.CashierName, Filter.Name))
            {
                return false;
            }

            // Only a revenue center with an id above 0 filters; the id -1 entry lets every cashier
            // through.
            if ( Filter.RevenueCenter != null &&
                 Filter.RevenueCenter.RevenueCenterID >  0  &&
                 Filter.RevenueCenter.RevenueCenterID != entry.RevenueCenter.RevenueCenterID )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Expects a non-null filter, which ListFilter checks first. Returns true when the entry is
        /// null, shorter than the filter (entry "Jo", filter "Jon"), or when its first
        /// filter.Length characters differ after lower-casing.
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
        
    }


    public class CashierInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Null until loaded; set directly by two constructors or read on demand by GetCashierInfo.
        /// </summary>
        internal DbCashier m_cashierDef;
        private int m_cashierId;
        private int m_cashierObjNum;
        private int m_langId;
        private Boolean m_selected;
        private int m_rvcId;
        /// <summary>
        /// Only the OpsProcessor constructor sets this; without it GetShiftInfo does nothing.
        /// </summary>
        private OpsProcessor m_op;
        private EmployeeRevenueCenter m_cshRevCtr;
        DataStoreClient m_ds;
        /// <summary>
        /// Set from outside the class; when null, selection changes reach no list.
        /// </summary>
        internal CashierInfoList Container;

        /// <summary>
        /// Only IDs are stored; the cashier record is read from ds on first use of the name, shift
        /// or revenue center.
        /// </summary>
        public CashierInfo(int cashierId, int cashierObjNum, int rvcId, DataStoreClient ds, int langId)
        {
            m_cashierId = cashierId;
            m_cashierObjNum = cashierObjNum;
            m_langId = langId;
            m_rvcId = rvcId;
            m_ds = ds;
        }


        /// <summary>
        /// cashierDef is dereferenced at once, so it must not be null; its ID and object number are
        /// copied here.
        /// </summary>
        public CashierInfo(DbCashier cashierDef, int rvcId, DataStoreClient ds, int langId)
        {
            m_cashierDef = cashierDef;
            m_cashierId = (int)m_cashierDef.CashierID;
            m_cashierObjNum = m_cashierDef.ObjectNumber;
            m_langId = langId;
            m_rvcId = rvcId;
            m_ds = ds;
        }

        internal CashierInfo(DbCashier cashierDef, int rvcId, OpsProcessor op )
        {
            m_cashierDef = cashierDef;
            m_cashierId = (int)m_cashierDef.CashierID;
            m_cashierObjNum = m_cashierDef.ObjectNumber;
            m_rvcId = rvcId;
            m_op = op;
            // With a null processor there is no data store and the language id stays 0, so no lazy
            // reads happen.
            if (op != null)
            {
                m_ds = op.DataStore;
                m_langId = op.CurrentLangId;
            }
        }
        
        public int CashierId
        {
            get
            {
                return m_cashierId;
            }
        }

        public int CashierNumber
        {
            get
            {
                return m_cashierObjNum;
            }
        }

        public string CashierName
        {
            get
            {
                // Loads the record if needed; returns an empty string when it cannot be read.
                GetCashierInfo();
                if (m_cashierDef != null)
                {
                    return m_cashierDef.Name.GetText(m_langId);
                }
                return string.Empty;
            }
        }

        public int ShiftNumber
        {
            get
            {
                // Each read may re-query shift info and overwrite the stored shift number before
                // returning it; the result is 0 when no record exists.
                GetCashierInfo();
                if (m_cashierDef != null)
                {
                    GetShiftInfo();
                    return m_cashierDef.ShiftNumber;
                }

                return 0;
            }

            // Notifies even when there is no record or the value is unchanged.
            internal set
            {
                if (m_cashierDef != null )
                    m_cashierDef.ShiftNumber = value;
                OnPropertyChanged("ShiftNumber");
            }
        }

        internal ShiftInfo GetShiftInfo()
        {
            ShiftInfo shiftInfo = null;
            if (m_op != null && m_cashierDef != null)
            {
                // Asks posting for the cashier's shift info, passing the stored shift number; a
                // non-null result replaces that number.
                Posting.Update.GetCashierShiftInfo(m_op, (int)m_cashierDef.CashierID, m_cashierDef.ShiftNumber, out shiftInfo);
                if (shiftInfo != null)
                {
                    m_cashierDef.ShiftNumber =  shiftInfo.ShiftNumber;
                }
            }
            return shiftInfo;
        }

        public EmployeeRevenueCenter RevenueCenter
        {
            get
            {
                if ( m_cshRevCtr == null )
                {
                    // Called first so the record is loaded as a side effect; the revenue center
                    // itself is built from m_rvcId given to the constructor and then cached.
                    GetCashierInfo();
                    m_cshRevCtr = new EmployeeRevenueCenter( m_ds, m_rvcId, m_langId );
                }
                return m_cshRevCtr;
            }
        }

        public Boolean Selected
        {
            get
            {
                return m_selected;
            }
            set
            {
                // Notifications fire only on a real change, so repeated SelectAll calls do not
                // raise "Selected" again.
                if ( m_selected != value )
                {
                    m_selected = value;
                    OnPropertyChanged("Selected");
                    if (Container != null)
                    {
                        Container.Update();
                    }
                }
            }
        }
        
        #region =-=-=-=-= INotifyPropertyChanged =-=-=-=-=

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
        }

        #endregion

        public override string ToString()
        {
            // E.g. number 7 gives "7: " followed by the name in the current language.
            return string.Format("{0}: {1}", CashierNumber, CashierName);
        }

        internal void GetCashierInfo()
        {
            // A failed read leaves the record null, so the next access tries again.
            if (m_cashierDef == null && m_ds != null)
            {
                m_cashierDef = m_ds.ReadCashierByID( 0, new CashierID(m_cashierId)  );
            }
        }
    }
}
