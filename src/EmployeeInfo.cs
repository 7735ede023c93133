using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Common.Classes;
using Elmetor.Ops.CommandHandlers;


namespace Elmetor.Ops
{
    /// <summary>
    /// Describes an employee
    /// </summary>
    public class EmployeeInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Database unique ID of the employee
        /// </summary>
        private long m_employeeId;

        /// <summary>
        /// User-visible object number of the employee
        /// </summary>
        private int m_employeeObjNum;

        /// <summary>
        /// Language ID to use in string encoding/decoding
        /// </summary>
        private int m_langId;

        /// <summary>
        /// Employee selected in list?
        /// </summary>
        private bool m_selected;

        /// <summary>
        /// Employee UWS for all RVC.
        /// </summary>
        private List<int> m_empRevCtrs;

        /// <summary>
        /// Hold all the UWS names for all the RVC's that the emp is linked to.
        /// </summary>
        private List<string> m_empRevCtrNames;

        /// <summary>
        /// Data store reference for instances of this class that contain data store references rather
        /// than actual data record references
        /// </summary>
        private DataStoreClient m_ds;

        /// <summary>
        /// Operations Processor reference for access to wait states, etc.
        /// </summary>
        private OpsProcessor m_op;

        /// <summary>
        /// Employee revenue center information
        /// </summary>
        private EmployeeRevenueCenter m_empRevCtr;

        /// <summary>
        /// Employee data record reference
        /// </summary>
        internal DbEmployee m_emplDef;

        /// <summary>
        /// Revenue center definition storage
        /// </summary>
        internal DbRevenueCenterParameter m_rvcParm;

        /// <summary>
        /// Container holding this employee info object
        /// </summary>
        internal EmployeeInfoList Container;

        /// <summary>
        /// String format for the employee tip amount
        /// </summary>
        private string _tipAmount;

        /// <summary>
        /// Constructor using the employee ID and object number
        /// </summary>
        /// <param name="employeeId">DataStore unique employee ID</param>
        /// <param name="employeeObjNum">User-visible object number</param>
        /// <param name="ds">Data store reference</param>
        /// <param name="langId">Current language ID for text string encoding</param>
        public EmployeeInfo(long employeeId, int employeeObjNum, DataStoreClient ds, int langId)
        {
            // Only the id and number are kept here. The employee record is loaded later by
            // GetEmployeeInfo through the data store.
            m_employeeId = employeeId;
            m_employeeObjNum = employeeObjNum;
            m_langId = langId;
            m_ds = ds;
        }

        /// <summary>
        /// Constructor using the employee business record object
        /// </summary>
        /// <param name="emplDef"></param>
        /// <param name="ds"></param>
        /// <param name="langId"></param>
        public EmployeeInfo(DbEmployee emplDef, DataStoreClient ds, int langId)
        {
            // emplDef must be non-null, because its fields are read immediately.
            m_emplDef = emplDef;
            m_employeeId = emplDef.EmployeeID;
            m_employeeObjNum = emplDef.ObjectNumber;
            m_langId = langId;
            m_ds = ds;
        }

        /// <summary>
        /// Constructor with employee record and reference to the operations processor object
        /// </summary>
        /// <param name="emplDef"></param>
        /// <param name="op"></param>
        internal EmployeeInfo(DbEmployee emplDef, OpsProcessor op)
        {
            // This is the only constructor that stores the operations processor, so GetShiftInfo
            // does nothing for instances made any other way. When op is null there is no data
            // store and the language stays 0.
            m_emplDef = emplDef;
            m_employeeId = emplDef.EmployeeID;
            m_employeeObjNum = emplDef.ObjectNumber;
            m_op = op;
            if (op != null)
            {
                m_ds = op.DataStore;
                m_langId = op.CurrentLangId;
            }
        }

        /// <summary>
        /// Copy constructor that will create a new EmployeeInfo with duplicate employee record values
        /// </summary>
        /// <param name="ei">EmployeeInfo object to copy</param>
        public EmployeeInfo(EmployeeInfo ei)
        {
            m_emplDef = ei.m_emplDef; // Yes we use same reference since this is just reference to get employee data.  Changes are not committed to the DB in this method, so there shouldn't be an issue using the same reference.
            // Only the record, ids, language and data store are copied. Selection, revenue center
            // ids, container, processor and tip start empty.
            m_employeeId = ei.m_employeeId;
            m_employeeObjNum = ei.m_employeeObjNum;
            m_langId = ei.m_langId;
            m_ds = ei.m_ds;
        }

        /// <summary>
        /// Get employee database ID
        /// </summary>
        public long EmployeeId
        {
            get
            {
                return m_employeeId;
            }
        }

        /// <summary>
        /// Get employee object number
        /// </summary>
        public int EmployeeNumber
        {
            get
            {
                return m_employeeObjNum;
            }
        }

        /// <summary>
        /// Return the instance id of the current employee
        /// </summary>
        internal long EmplInstanceID
        {
            // This reads the record without loading it first, so the record must already be
            // present.
            get { return m_emplDef.EmployeeInstanceID.Value; }
        }

        /// <summary>
        /// Get/set language ID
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
                    // These are the properties whose text depends on the language, raised so
                    // bindings refresh them.
                    OnPropertyChanged("EmployeeName");
                    OnPropertyChanged("FirstName");
                    OnPropertyChanged("LastName");
                    OnPropertyChanged("RevenueCenterName");
                    OnPropertyChanged("CourierFilter");
                }
            }
        }

        /// <summary>
        /// Composite employee's name (first, spacing, last) based on system settings
        /// </summary>
        public string EmployeeName
        {
            get
            {
                GetEmployeeInfo();
                // Formatting employee's name based on settings. 
                // Note that CommandHandlerBase.GetEmplCheckName takes into consideration Operating Mode (PMS).
                if (m_emplDef != null)
                {
                    return CommandHandlerBase.GetEmplCheckName(m_emplDef);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Get employee first name
        /// </summary>
        public string FirstName
        {
            get
            {
                GetEmployeeInfo();
                if (m_emplDef != null && m_emplDef.FirstName != null)
                {
                    return m_emplDef.FirstName;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Get employee last name
        /// </summary>
        public string LastName
        {
            get
            {
                GetEmployeeInfo();
                if (m_emplDef != null && m_emplDef.LastName != null)
                {
                    return m_emplDef.LastName;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the full name of the employee
        /// </summary>
        public string FullName
        {
            get { return this.FirstName + " " + this.LastName; }
        }

        /// <summary>
        /// Get/set employee's shift number
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public int ShiftNumber
        {
            get
            {
                GetEmployeeInfo();
                if (m_emplDef != null)
                {
                    // Reading the shift number can overwrite the stored value with the processor's
                    // current shift, so this getter has a side effect.
                    GetShiftInfo();
                    return m_emplDef.ShiftNumber;
                }
                else
                {
                    return 0;
                }
            }
            internal set
            {
                if (m_emplDef != null)
                {
                    m_emplDef.ShiftNumber = value;
                }
                // This notifies even when there is no record and the value was dropped.
                OnPropertyChanged("ShiftNumber");
            }
        }

        /// <summary>
        /// Return an object that describes the current employee's shift type
        /// </summary>
        /// <returns></returns>
        internal Elmetor.PosCore.Common.Classes.ShiftInfo GetShiftInfo()
        {

            Elmetor.PosCore.Common.Classes.ShiftInfo shiftInfo = null;
            if ((m_op != null) && (m_emplDef != null))
            {
                // The stored shift number is passed in and replaced only when a result comes back.
                // Without a processor or a record this returns null.
                Ops.Posting.Update.GetEmployeeShiftInfo(m_op, EmplInstanceID, m_emplDef.ShiftNumber, out shiftInfo);
                if (shiftInfo != null)
                {
                    m_emplDef.ShiftNumber = shiftInfo.ShiftNumber;
                }
            }
            return shiftInfo;
        }

        /// <summary>
        /// Revenue center information for the employee
        /// </summary>
        public EmployeeRevenueCenter RevenueCenter
        {
            get
            {
                // This is created once and cached. The employee record must be loadable, because
                // its RevCtrID is read directly.
                if (m_empRevCtr == null)
                {
                    GetEmployeeInfo();
                    m_empRevCtr = new EmployeeRevenueCenter(m_ds, (int)m_emplDef.RevCtrID, LangId);
                }

                return m_empRevCtr;
            }
        }

        /// <summary>
        /// All the RVC's that this employee belongs to.
        /// </summary>
        public List<int> RevenueCenters
        {
            // This never returns null. Adding to the returned list does not reset the cached
            // names; only the setter does.
            get
            {
                if (m_empRevCtrs == null)
                {
                    m_empRevCtrs = new List<int>();
                }
                return m_empRevCtrs;
            }
            set
            {
                m_empRevCtrs = value;
                m_empRevCtrNames = null;//Setting names to null so that next the names repopulate during next retreivals.
            }
        }


        public List<string> RevenueCenterNames
        {
            get
            {
                // Names are built once and cached until RevenueCenters is assigned again. They are
                // translated with the language current at that time. A data store is required.
                if (m_empRevCtrNames == null)
                {
                    m_empRevCtrNames = new List<string>();

                    Dictionary<int, string> revCtrIds = new Dictionary<int, string>();

                    foreach (DbVHierarchy vh in m_ds.ReadAllVHierarchy().ToList())
                    {
                        if (!revCtrIds.Keys.Contains(vh.RevCtrID))//being defensive, in case there are duplicates that the select returns.
                        {
                            revCtrIds.Add(vh.RevCtrID, vh.Name.GetText(m_langId));//always get the translated name of the rvc to display.
                        }
                    }

                    if (m_empRevCtrs != null)
                    {
                        // Output follows the order of the employee's ids, and ids with no
                        // hierarchy record are skipped. For example, ids [3, 7] with only 3 in the
                        // hierarchy give one name.
                        foreach (int roleRevCtrId in m_empRevCtrs)
                        {
                            if (revCtrIds.Keys.Contains(roleRevCtrId))
                            {
                                m_empRevCtrNames.Add(revCtrIds[roleRevCtrId]);
                            }
                        }
                    }

                }
                return m_empRevCtrNames;
            }
        }

        #region Properties
        /// <summary>
        /// Get/set whether employee is selected in list
        /// </summary>
        public bool Selected
        {
            get
            {
                return m_selected;
            }

            set
            {
                if (m_selected != value)
                {
                    m_selected = value;

                    OnPropertyChanged("Selected");

                    // The list recomputes its all-selected and all-unselected flags only when the
                    // value really changes.
                    if (Container != null)
                    {
                        Container.Update();
                    }
                }
            }
        }
        #endregion

        #region Overridden methods
        /// <summary>
        /// Get object string representation
        /// </summary>
        /// <returns>Object string representation</returns>
        public override string ToString()
        {
            return string.Format("{0}: {1}", EmployeeNumber, FullName);
        }
        #endregion

        internal void SetEmployeeRevenueCenters(WsRevenueCenters wsRevenueCenters)
        {
            if (wsRevenueCenters == null || m_ds == null)
            {
                return;
            }

            // An id is added for each revenue center where the employee has an operator record.
            // Ids already present are not cleared, so a second call adds them again.
            foreach (DbRevCtrTouchscreen item in wsRevenueCenters)
            {
                DbOperator op = m_ds.ReadOperatorByEmployeeID((int)item.RevCtrID, new EmployeeID(m_employeeId));
                if (op != null)
                {
                    RevenueCenters.Add((int)item.RevCtrID);
                }

            }

        }

        internal void GetEmployeeInfo()
        {
            // The record is loaded at most once, unless the lookup returns null, in which case the
            // next call tries again. The record's language is used only when no language was
            // given.
            if (m_emplDef == null && m_ds != null)
            {
                m_emplDef = m_ds.ReadEmployeeByID(DataStoreClient.DbKeyEmployeeId(m_employeeId));
                if ((m_emplDef != null) && (m_langId <= 0) && m_emplDef.LangID.Valid)
                {
                    m_langId = m_emplDef.LangID.Value;
                }
            }
        }

        public string TipAmount
        {
            get
            {
                return _tipAmount;
            }
            set
            {
                _tipAmount = value;
                OnPropertyChanged("TipAmount");
            }
        }

        public object Tag { get; set; }

        public bool IsAvailableForDelivery
        {
            get
            {
                // This reads the record without loading it first, so the record must already be
                // present.
                return m_emplDef.AvailableForDelivery;
            }
        }

        public bool IsCourier { get; set; }

        #region INotifyPropertyChanged stuff
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }
        #endregion
    }

    /// <summary>
    /// Id -1 is the "All" entry, named from translated text. Positive ids are named from the
    /// hierarchy records. Any other id has an empty name.
    /// </summary>
    public class EmployeeRevenueCenter
    {
        internal DataStoreClient m_ds;

        internal Elmetor.PosCore.Text.ITranslatableString m_rvcName;

        internal Elmetor.PosCore.Common.Classes.TranslatedText m_translatedText;

        internal int m_rvcId;

        /// <summary>
        /// The default of 1 applies only to the parameterless constructor.
        /// </summary>
        internal int m_langId = 1;

        internal EmployeeRevenueCenter()
        {

        }

        internal EmployeeRevenueCenter(Elmetor.PosCore.Common.Classes.TranslatedText tt, int langId, int rvcId)
        {
            m_rvcId = rvcId;
            m_langId = langId;
            m_translatedText = tt;
        }

        internal EmployeeRevenueCenter(DataStoreClient ds, int rvcId, int langId)
        {
            m_ds = ds;
            m_rvcId = rvcId;
            m_langId = langId;
        }

        public int RevenueCenterID
        {
            get
            {
                return m_rvcId;
            }
        }

        public string RevenueCenterName
        {
            get
            {
                // A name is cached once found. When no record matches, the lookup repeats on every
                // read.
                if (m_rvcName == null)
                {
                    if (RevenueCenterID == -1 && m_translatedText != null)
                    {
                        m_rvcName = new Elmetor.PosCore.Text.TransTextString(OpsText.ESelectEmployeeIds.All, m_translatedText);
                    }
                    else if (RevenueCenterID > 0 && m_ds != null)
                    {
                        // We cannot filter the query by something other than a
                        // byte array, so iterate through all VHierarchies.
                        foreach (Elmetor.PosCore.DataStore.DbRecords.DbVHierarchy dbVHierarchyRecord in m_ds.ReadAllVHierarchy())
                        {
                            // Check for the correct RvcID.
                            if (dbVHierarchyRecord.RevCtrID == this.RevenueCenterID)
                            {
                                // If found, set the rvc name and break out.
                                m_rvcName = dbVHierarchyRecord.Name;
                                break;
                            }
                        }

                    }
                }

                if (m_rvcName != null)
                {
                    return m_rvcName.GetString(m_langId);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public override bool Equals(object obj)
        {
            // Two entries are equal when their ids match, whatever their names.
            if (obj != null && obj is EmployeeRevenueCenter)
            {
                return this.RevenueCenterID == (obj as EmployeeRevenueCenter).RevenueCenterID;
            }

            return false;
        }

        public override string ToString()
        {
            return this.RevenueCenterName;
        }

        public override int GetHashCode()
        {
            return this.RevenueCenterID.GetHashCode();
        }
    }
}
