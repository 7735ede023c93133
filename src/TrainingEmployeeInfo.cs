/*
 * Represents one employee in a training-mode employee list, keyed by employee ID and object
 * number. The name properties and RevenueCenter load the employee record from the DataStoreClient
 * on first use through GetEmployeeInfo and cache it, while the TrainingMode, IsChanged and
 * Selected flags live only in this object. SetEmployeeRevenueCenters fills in the IDs of revenue
 * centres where the employee has an operator record, which the list's filter later matches.
 * Changing Selected notifies the owning TrainingEmployeeInfoList through Container so it can
 * refresh its all-selected state.
 */
using Elmetor.Ops.CommandHandlers;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using System.Collections.Generic;
using System.ComponentModel;

namespace Elmetor.Ops
{
    public class TrainingEmployeeInfo : INotifyPropertyChanged
    {
        private long m_employeeId;
        private int m_employeeObjNum;
        private int m_langId;
        private bool m_selected;
        private bool m_isChanged;
        private bool m_isTraining;
        private List<int> m_empRevCtrs;
        private DataStoreClient m_ds = null;
        private TrainingEmployeeRevenueCenter m_empRevCtr;

        internal DbEmployee m_emplDef = null;
        internal DbRevenueCenterParameter m_rvcParm = null;
        internal TrainingEmployeeInfoList Container;

        /// <summary>
        /// Leaves the employee record unloaded until a name or revenue centre is read; TrainingMode
        /// starts false here because no Training flag is copied on this path.
        /// </summary>
        public TrainingEmployeeInfo(long employeeId, int employeeObjNum, DataStoreClient ds, int langId)
        {
            m_employeeId = employeeId;
            m_employeeObjNum = employeeObjNum;
            m_langId = langId;
            m_ds = ds;
        }

        /// <summary>
        /// emplDef must not be null, as its fields are read at once; this path also copies the
        /// record's Training flag.
        /// </summary>
        public TrainingEmployeeInfo(DbEmployee emplDef, DataStoreClient ds, int langId)
        {
            this.m_emplDef = emplDef;
            this.m_employeeId = emplDef.EmployeeID;
            this.m_employeeObjNum = emplDef.ObjectNumber;
            this.m_langId = langId;
            this.m_ds = ds;
            this.m_isTraining = emplDef.Training;
        }

        public long EmployeeId
        {
            get
            {
                return m_employeeId;
            }
        }

        public int EmployeeNumber
        {
            get
            {
                return m_employeeObjNum;
            }
        }

        public int LangId
        {
            get
            {
                return m_langId;
            }
            // Besides LangId, announces the name, revenue centre and training properties so bound
            // views reread them.
            set
            {
                if (value != m_langId)
                {
                    m_langId = value;
                    OnPropertyChanged("LangId");
                    OnPropertyChanged("EmployeeName");
                    OnPropertyChanged("FirstName");
                    OnPropertyChanged("LastName");
                    OnPropertyChanged("RevenueCenterName");
                    OnPropertyChanged("TrainingMode");
                }
            }
        }

        /// <summary>
        /// Returns the check name built by CommandHandlerBase.GetEmplCheckName from the loaded
        /// record, or an empty string when no record could be read.
        /// </summary>
        public string EmployeeName
        {
            get
            {
                GetEmployeeInfo();
                if (m_emplDef != null)
                {
                    return CommandHandlerBase.GetEmplCheckName(m_emplDef);
                }
                return string.Empty;
            }
        }

        public string FirstName
        {
            get
            {
                GetEmployeeInfo();
                if (m_emplDef != null && m_emplDef.FirstName != null)
                {
                    return m_emplDef.FirstName;
                }
                return string.Empty;
            }
        }

        public string LastName
        {
            get
            {
                GetEmployeeInfo();
                if (m_emplDef != null && m_emplDef.LastName != null)
                {
                    return m_emplDef.LastName;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Sets only the local flag; it raises no PropertyChanged and does not set IsChanged.
        /// </summary>
        public bool TrainingMode
        {
            get
            {
                return m_isTraining;
            }

            set
            {
                m_isTraining = value;
            }
        }

        public bool IsChanged
        {
            get
            {
                return m_isChanged;
            }
            set
            {
                m_isChanged = value;
            }
        }

        /// <summary>
        /// Built from FirstName and LastName, which are never null, so a missing last name gives a
        /// trailing space, e.g. "Ann ".
        /// </summary>
        public string FullName
        {
            get
            {
                return FirstName + " " + LastName;
            }
        }

        /// <summary>
        /// Created once and cached, using the employee's RevCtrID and the language in effect at
        /// that moment; the employee record must be readable, since its RevCtrID is read without a
        /// null check.
        /// </summary>
        public TrainingEmployeeRevenueCenter RevenueCenter
        {
            get
            {
                if (m_empRevCtr == null)
                {
                    GetEmployeeInfo();
                    m_empRevCtr = new TrainingEmployeeRevenueCenter(m_ds, (int)m_emplDef.RevCtrID, LangId);
                }
                return m_empRevCtr;
            }
        }

        /// <summary>
        /// Created empty on first read; if set to null, the next read starts a new empty list.
        /// </summary>
        public List<int> RevenueCenters
        {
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
            }
        }

        public bool Selected
        {
            get
            {
                return m_selected;
            }
            // Only a real change raises Selected and asks the Container, when set, to re-announce
            // its IsAllSelected and IsAllUnselected values.
            set
            {
                if (m_selected != value)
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

        /// <summary>
        /// For example, employee number 12 named Ann Lee gives "12: Ann Lee".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}: {1}", EmployeeNumber, FullName);
        }

        /// <summary>
        /// Adds each revenue centre in wsRevenueCenters for which the data store returns an
        /// operator record for this employee. Existing IDs are kept, so a second call appends them
        /// again. Does nothing without revenue centres or a data store.
        /// </summary>
        internal void SetEmployeeRevenueCenters(WsRevenueCenters wsRevenueCenters)
        {
            if (null == wsRevenueCenters || null == m_ds)
            {
                return;
            }
            foreach (DbRevCtrTouchscreen revCtr in wsRevenueCenters)
            {
                DbOperator op = m_ds.ReadOperatorByEmployeeID((int)revCtr.RevCtrID, new EmployeeID(m_employeeId));
                if (null != op)
                {
                    RevenueCenters.Add((int)revCtr.RevCtrID);
                }
            }
        }

        /// <summary>
        /// Reads the record until one read succeeds; a null result leaves m_emplDef null so the
        /// next call reads again. When no language was given (zero or less), the employee's own
        /// valid language is adopted, without raising LangId.
        /// </summary>
        internal void GetEmployeeInfo()
        {
            if (m_emplDef == null && m_ds != null)
            {
                m_emplDef = m_ds.ReadEmployeeByID(DataStoreClient.DbKeyEmployeeId(m_employeeId));
                if (m_emplDef != null && m_langId <= 0 && m_emplDef.LangID.Valid)
                {
                    m_langId = m_emplDef.LangID.Value;
                }
            }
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
