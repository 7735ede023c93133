/*
 * Models the order device list shown for output redirection, with revenue-center filtering and
 * grid rows. OrderDeviceInfoList holds OrderDeviceInfo entries and an OrderDeviceFilterParameters.
 * A filter change is re-raised as FilteredList and Filter notifications, and an entry's Selected
 * change calls back into its Container's Update. Each OrderDeviceInfo wraps one DbOrderDevice and
 * works out its display, redirect and override names through the data store and the processor's
 * text. OrderDeviceRevenueCenter identifies a revenue center by id, which is what filtering and
 * equality compare.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops
{
    /// <summary>
    /// Used by Ops to represent an OrderDevice
    /// 
    /// Represents an entry in the OutputRedirection list.
    /// It contains the device name, the PMC name, and the override name. 
    /// It also has a selected property for indicating in the UI whether the entry is selected.
    /// Lastly, it has an index property for easy display.
    /// </summary>
    public class OrderDeviceInfoList : List<OrderDeviceInfo>, INotifyPropertyChanged
    {
        /// <summary>
        /// Created lazily on first read of Filter and subscribed at once, so Filter never returns
        /// null and every filter change reaches the list's own listeners.
        /// </summary>
        private OrderDeviceFilterParameters _filter;
        public OrderDeviceFilterParameters Filter
        {
            get
            {
                if (_filter == null)
                {
                    _filter = new OrderDeviceFilterParameters();
                    _filter.PropertyChanged += _filter_PropertyChanged;
                }
                return _filter;
            }
            // Moves the subscription from the old filter to the new one, so a replaced filter no
            // longer raises notifications here. Assigning null is allowed, and the next read then
            // creates a fresh, clear filter.
            set
            {
                if (value != _filter)
                {
                    if (_filter != null)
                    {
                        _filter.PropertyChanged -= _filter_PropertyChanged;
                    }
                    _filter = value;
                    if (_filter != null)
                    {
                        _filter.PropertyChanged += _filter_PropertyChanged;
                    }
                    OnPropertyChanged("FilteredList");
                    OnPropertyChanged("Filter");
                }
            }
        }
        

       
        /// <summary>
        /// Lazily created and never null; PopulateRevenueCenters fills it once.
        /// </summary>
        private List<OrderDeviceRevenueCenter> _orderDeviceRevenueCenters;
        public List<OrderDeviceRevenueCenter> OrderDeviceRevenueCenters
        {
            get
            {
                if (_orderDeviceRevenueCenters == null)
                {
                    _orderDeviceRevenueCenters = new List<OrderDeviceRevenueCenter>();
                }
                return _orderDeviceRevenueCenters;
            }
        }

        /// <summary>
        /// A clear filter returns the list itself as a live view. An active filter returns a new
        /// List from FindAll that does not follow later changes.
        /// </summary>
        public List<OrderDeviceInfo> FilteredList
        {
            get
            {
                if (Filter.IsClear)
                {
                    return this;
                }
                return FindAll(ListFilter);
            }
        }

        /// <summary>
        /// Linear search of the filtered view by Index. It returns null when no entry has that
        /// index or when the matching entry is filtered out.
        /// </summary>
        internal OrderDeviceInfo FindByIndexFromFilter(int index)
        {
            foreach (OrderDeviceInfo orderDevice in FilteredList)
            {
                if (orderDevice.Index == index)
                {
                    return orderDevice;
                }
            }
            return null;
        }

        /// <summary>
        /// Covers every entry regardless of the filter. The row id is the device's OrderDeviceID
        /// value, and the columns are index, device name, redirect name, override name and revenue
        /// center name. Each read rebuilds the rows and may hit the data store for redirect,
        /// override and revenue center names.
        /// </summary>
        public List<DataGridRow> OrderDeviceDataGridList
        {
            get
            {
                List<DataGridRow> retList = new List<DataGridRow>();
                foreach (OrderDeviceInfo orderDevice in this)
                {
                    DataGridRow newRow = new DataGridRow();
                    newRow.id = orderDevice.GetOrderDevice().OrderDeviceID.Value.ToString();
                    newRow.columns.Add(orderDevice.Index);
                    newRow.columns.Add(orderDevice.DeviceName);
                    newRow.columns.Add(orderDevice.RedirectName);
                    newRow.columns.Add(orderDevice.OverrideName);
                    newRow.columns.Add(orderDevice.RevenueCenter.RevenueCenterName);
                    retList.Add(newRow);
                }
                return retList;
            }

        }

        internal void PopulateRevenueCenters(OpsProcessor op)
        {
            // Fills the list once: a null processor or an already populated list makes this a
            // no-op, so later calls never refresh it.
            if (op == null || (this.OrderDeviceRevenueCenters != null && this.OrderDeviceRevenueCenters.Count > 0))
            {
                return;
            }

            foreach (DbRevCtrTouchscreen revenuecenter in op.TransactionState.UwsDef.RevenueCenters)
            {
                if (revenuecenter != null)
                {
                    // Adds one entry per non-null revenue center of op.TransactionState.UwsDef,
                    // named in the processor's current language at the time of the call.
                    OrderDeviceRevenueCenter orderDeviceRevCtr = new OrderDeviceRevenueCenter(op.DataStore,(int) revenuecenter.RevCtrID,op.CurrentLangId);
                    OrderDeviceRevenueCenters.Add(orderDeviceRevCtr);
                }
            }
        }

        /// <summary>
        /// Called when an entry's Selected changes, so bindings re-read the values named
        /// IsAllUnselected and IsAllSelected.
        /// </summary>
        internal void Update()
        {
            OnPropertyChanged("IsAllUnselected");
            OnPropertyChanged("IsAllSelected");
        }

        /// <summary>
        /// Any filter property change, such as a new revenue center, is reported as a change to
        /// both FilteredList and Filter.
        /// </summary>
        void _filter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("FilteredList");
            OnPropertyChanged("Filter");
        }

        /// <summary>
        /// An entry passes when the filter has no revenue center, or when the entry's revenue
        /// center equals it by RevenueCenterID. For example, a filter for id 3 keeps only entries
        /// whose device maps to revenue center 3.
        /// </summary>
        private bool ListFilter(OrderDeviceInfo entry)
        {
            if (Filter.RevenueCenter != null && !entry.RevenueCenter.Equals(Filter.RevenueCenter))
                return false;

            return true;
        }

        private bool StringsDiffer(String entry, String filter)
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

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
        }
        #endregion
    }

    /// <summary>
    /// Used by Ops to represent an OrderDevice
    /// 
    /// This class hides a lot of the ugliness associated with dealing with the relationships between an OrderDevice, RedirectTarget, and Override Target.
    /// This class wraps the DbOrderDevice and presents simple fields.
    /// </summary>
    public class OrderDeviceInfo : INotifyPropertyChanged
    {
        private int m_Index
        { get; set; }
        public int Index
		{
            get { return m_Index; }
		}

        private int m_OrderDeviceIDInt
        { get; set; }

        private String m_DeviceName
        { get; set; }

        private String m_BackupDeviceName
        { get; set; }

        public String ArrowSpacer = "-->";
        int m_langId;
        /// <summary>
        /// Setting a different language re-raises the name properties that depend on it; setting
        /// the same id raises nothing.
        /// </summary>
        public int LangId
        {
            get
            {
                return m_langId;
            }
            set
            {
                if (value != m_langId)
                {
                    m_langId = value;
                    OnPropertyChanged("LangId");
                    OnPropertyChanged("DeviceName");
                    OnPropertyChanged("BackupDeviceName");
                    OnPropertyChanged("RevenueCenterName");
                }
            }
        }

        bool m_selected;
        OpsProcessor m_OP;
        DataStoreClient m_ds;
        OrderDeviceRevenueCenter m_orderDeviceRevCtr;

        // translated name of the device
        public String DeviceName
        {
            get
            {
                if (m_OrderDeviceDef != null)
                {
                    return m_OrderDeviceDef.Header.GetText(m_langId);
                }
                return String.Empty;
            }
        }

        // name of the device currently receiving the output
        public String RedirectName
        {
            get
            {
                if (m_OrderDeviceDef != null)
                {
                    // RedirectOrderDeviceID 0 means there is no redirect target, so the none text
                    // is shown. The none text uses the processor's current language, while device
                    // headers use LangId.
                    if (m_OrderDeviceDef.RedirectOrderDeviceID == 0)
                    {
                        return m_OP.Text.GetString(OpsText.EPMCTEXTIds.NonePmcText, m_OP.CurrentLangId);
                    }
                    else if (m_OrderDeviceDef.OrderDeviceID == m_OrderDeviceDef.RedirectOrderDeviceID)
                    {
                        return m_OrderDeviceDef.Header.GetText(m_langId);
                    }
                    else
                    {
                        // A redirect to another device is looked up in this entry's revenue
                        // center. If that device cannot be read, the none text is shown instead.
                        DbOrderDevice redirectOrderDevice = m_ds.ReadOrderDeviceByID(RevenueCenter.RevenueCenterID, m_OrderDeviceDef.RedirectOrderDeviceID);
                        if (redirectOrderDevice == null)
                        {
                            return m_OP.Text.GetString(OpsText.EPMCTEXTIds.NonePmcText, m_OP.CurrentLangId);
                        }
                        return redirectOrderDevice.Header.GetText(m_langId);
                    }
                }
                return String.Empty;
            }
        }

        public String OverrideName
        {
            get
            {
                if (m_OrderDeviceDef != null)
                {
                    // Without an active temporary redirect there is no override and the name is
                    // empty, which OutputRedirected and OutputDisabled both read as false.
                    if (!m_OrderDeviceDef.TempRedirectActive)
                    {
                        return string.Empty;
                    }
                    else if (m_OrderDeviceDef.PmcRedirectOrderDeviceID == 0)
                    {
                        return m_OP.Text.GetString(OpsText.EPMCTEXTIds.NonePmcText, m_OP.CurrentLangId);
                    }
                    else if ((int)m_OrderDeviceDef.OrderDeviceID == m_OrderDeviceDef.PmcRedirectOrderDeviceID)
                    {
                        return m_OrderDeviceDef.Header.GetText(m_langId);
                    }
                    else
                    {
                        // The override id is an int and is wrapped in an OrderDeviceID key for the
                        // lookup. A missing device shows the none text.
                        DbOrderDevice overridenOrderDevice = m_ds.ReadOrderDeviceByID(RevenueCenter.RevenueCenterID, new PosCore.DataStore.DbRecords.DbKey.OrderDeviceID(m_OrderDeviceDef.PmcRedirectOrderDeviceID));
                        if (overridenOrderDevice == null)
                        {
                            return m_OP.Text.GetString(OpsText.EPMCTEXTIds.NonePmcText, m_OP.CurrentLangId);
                        }
                        return overridenOrderDevice.Header.GetText(m_langId);
                    }
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// True when an override exists and names a device. For example, an active temporary
        /// redirect to a device named Bar gives Bar, which differs from the none text.
        /// </summary>
        public bool OutputRedirected
        {
            get
            {
                string overrideName = OverrideName;
                string noneName = m_OP.Text.GetString(OpsText.EPMCTEXTIds.NonePmcText, m_OP.CurrentLangId);
                if (!string.IsNullOrEmpty(overrideName) && overrideName != noneName)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// True when an active temporary redirect points to no device, since OverrideName then
        /// returns the none text. With PmcRedirectOrderDeviceID 0 this is true and OutputRedirected
        /// is false.
        /// </summary>
        public bool OutputDisabled
        {
            get
            {
                string overrideName = OverrideName;
                string noneName = m_OP.Text.GetString(OpsText.EPMCTEXTIds.NonePmcText, m_OP.CurrentLangId);
                if (!string.IsNullOrEmpty(overrideName) && overrideName == noneName)
                {
                    return true;
                }
                return false;
            }
        }

        public OrderDeviceRevenueCenter RevenueCenter
        {
            get
            {
                // Created on first read and cached. The revenue center id comes from the device's
                // HierStrucID, or is 0 without a device, and the language is LangId at that
                // moment.
                if (m_orderDeviceRevCtr == null)
                {
                    int revenueCenterId = 0;
                    if (m_OrderDeviceDef != null)
                    {
                        revenueCenterId = m_ds.HierStrucID_To_RevCtrID(m_OrderDeviceDef.HierStrucID);
                    }
                    m_orderDeviceRevCtr = new OrderDeviceRevenueCenter(m_ds, revenueCenterId, this.LangId);
                }
                return m_orderDeviceRevCtr;
            }
        }

        public bool Selected
        {
            get { return m_selected; }
            set
            {
                if (m_selected != value)
                {
                    m_selected = value;
                    OnPropertyChanged("Selected");
                    // Notifies the owning list, when one is set, so it can refresh its aggregate
                    // selection notifications.
                    if (Container != null)
                    {
                        Container.Update();
                    }
                }
            }
        }

        public override String ToString()
        {
            // Separates index, device name, redirect name and override name with spaces, so with
            // no override the string ends in a trailing space.
            return String.Format("{0} {1} {2} {3}", Index, DeviceName, RedirectName, OverrideName);
        }
        internal DbOrderDevice m_OrderDeviceDef;
        internal DbRevenueCenterParameter m_rvcParm;
        internal OrderDeviceInfoList Container;

        /// <summary>
        /// op must not be null: the starting language is copied from op.CurrentLangId, and the name
        /// properties use op for the none text.
        /// </summary>
        internal OrderDeviceInfo(int index, DbOrderDevice orderDevice, DataStoreClient ds, OpsProcessor op)
        {
            m_Index = index;
            m_OrderDeviceDef = orderDevice;
            m_OP = op;
            m_langId = op.CurrentLangId;
            m_ds = ds;
        }

        internal DbOrderDevice GetOrderDevice()
        {
            return m_OrderDeviceDef;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
        }
        #endregion
    }

    /// <summary>
    /// Identifies a revenue center by id for filtering and display.
    /// </summary>
    public class OrderDeviceRevenueCenter
    {
        internal DataStoreClient m_ds;
        internal DbRvcConfiguration m_rvcConfig;
        internal DbRevenueCenterParameter m_rvcParm;
        internal int m_langId = 1;

        /// <summary>
        /// Reads the revenue center configuration immediately when a data store is given. With a
        /// null store, or no record for rvcId, the id later reads as 0.
        /// </summary>
        internal OrderDeviceRevenueCenter(DataStoreClient ds, int rvcId, int langId)
        {
            m_ds = ds;

            m_rvcConfig = m_ds != null ? m_ds.ReadRvcConfigurationByID(new PosCore.DataStore.DbRecords.DbKey.RevCtrID(rvcId)) : null;
            m_langId = langId;
        }

        public int RevenueCenterID
        {
            get
            {
                // Returns 0 when the configuration is missing or its id is not valid.
                if (m_rvcConfig != null && m_rvcConfig.RevCtrID.Valid)
                {
                    return (int)m_rvcConfig.RevCtrID;
                }
                return 0;
            }
        }

        public String RevenueCenterName
        {
            get
            {
                // The parameter record is read on first use and cached. While it is still null
                // each read tries again, and with no record the name is empty.
                if (m_rvcParm == null && m_ds != null)
                {
                    m_rvcParm = m_ds.ReadRevenueCenterParameter(RevenueCenterID);
                }
                if (m_rvcParm != null)
                {
                    return m_rvcParm.Name.GetText(m_langId);
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// Equality is by RevenueCenterID alone, so separate instances for the same revenue center
        /// match, and any two with id 0 also match.
        /// </summary>
        public override bool Equals(Object obj)
        {
            return obj != null && obj is OrderDeviceRevenueCenter && this.RevenueCenterID == (obj as OrderDeviceRevenueCenter).RevenueCenterID;
        }

        public override int GetHashCode()
        {
            return this.RevenueCenterID.GetHashCode();
        }

        /// <summary>
        /// Displays as the revenue center name, or as an empty string when none could be read.
        /// </summary>
        public override string ToString()
        {
            return this.RevenueCenterName;
        }
    }

    public class OrderDeviceFilterParameters : INotifyPropertyChanged
    {
        private OrderDeviceRevenueCenter _revenueCenter;

        public OrderDeviceRevenueCenter RevenueCenter
        {
            get
            {
                return this._revenueCenter;
            }
            set
            {
                // Uses reference comparison, not the id-based Equals, so assigning a different
                // instance for the same revenue center still raises RevenueCenter.
                if (value != this._revenueCenter)
                {
                    this._revenueCenter = value;
                    OnPropertyChanged("RevenueCenter");
                }
            }
        }
        /// <summary>
        /// Removing the revenue center raises RevenueCenter when one was set, which the owning list
        /// turns into FilteredList and Filter notifications.
        /// </summary>
        public void Clear()
        {
            this.RevenueCenter = null;
        }
        /// <summary>
        /// The revenue center is the only criterion, so the filter is clear exactly when it is
        /// null.
        /// </summary>
        public bool IsClear
        {
            get
            {
                return this.RevenueCenter == null;
            }
        }
        public bool IsFilterActive
        {
            get
            {
                return !IsClear;
            }
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
        }
        #endregion
    }
}
