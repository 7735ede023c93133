using System;
using System.Collections.Generic;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Common.Classes;
using System.ComponentModel;

namespace Elmetor.Ops
{
    /// <summary>
    /// Implements a single selection within the list.
    /// </summary>
    public class TeamInfo : INotifyPropertyChanged
    {
        #region Private Members
        private int m_teamId;
        private Int64 m_teamHierID;
        private int m_teamNumber;
        private string m_teamName;        
        private int m_ObjNum;
        private bool m_selected;
        private DataStoreClient m_ds;
        private EmployeeInfoList m_TeamMemberList = new EmployeeInfoList();
        /// <summary>
        /// This field is static, so every constructor call replaces it for all instances, and the
        /// most recently built team's processor wins.
        /// </summary>
        private static OpsProcessor m_op;


        /// <summary>
        /// The cached fields are copied at construction, so later changes to this record do not
        /// show through TeamId, TeamName and the other properties.
        /// </summary>
        internal DbTeamDef m_teamDef;

        #endregion Private Members

        #region Internal Classes

        /// <summary>
        /// op may be null here, and m_ds then stays null.
        /// </summary>
        internal TeamInfo(DbTeamDef tmDef, OpsProcessor op)
        {
            m_teamDef = tmDef;
            m_teamId = tmDef.TeamID;
            m_teamHierID = tmDef.HierStrucID;
            m_teamNumber = tmDef.TeamNumber;
            m_teamName = tmDef.TeamName;
            m_ObjNum = tmDef.ObjectNumber;
            m_op = op;
            if (op != null)
            {
                m_ds = op.DataStore;
            }
           
        }

        /// <summary>
        /// Unlike the base constructor, this one dereferences op for every member, so op must not
        /// be null. A null tmmDefList throws.
        /// </summary>
        internal TeamInfo(DbTeamDef tmDef, List<DbTeamMemberDef> tmmDefList, OpsProcessor op)
            : this(tmDef, op)
        {
            foreach (DbTeamMemberDef tmm in tmmDefList)
            {
                // One data store read per member. Members whose employee is not found are skipped
                // without notice.
                DbEmployee emp = op.DataStore.ReadEmployeeByID(DataStoreClient.DbKeyEmployeeId(tmm.EmployeeID));
                if (emp != null)
                {
                    EmployeeInfo empInfo = new EmployeeInfo(emp.EmployeeID, emp.ObjectNumber, op.DataStore, op.CurrentLangId);

                    TeamMemberList.Add(empInfo);
                }
            }
        }

        #endregion Internal Classes

        #region Public Properties
        /// <summary>
        /// Gets id of team.
        /// </summary>
        public int TeamId
        {
            get { return m_teamId; }
        }

        /// <summary>
        /// Gets hier id of team
        /// </summary>
        public Int64 TeamHierId
        {
            get { return m_teamHierID; }
        }

        /// <summary>
        /// Gets the number of the team.
        /// </summary>
        public int TeamNumber
        {
            get { return m_teamNumber; }
        }

        /// <summary>
        /// Gets the name of the team.
        /// </summary>
        public string TeamName
        {
            get { return m_teamName;  }
        }


        /// <summary>
        /// Gets the object number of the team
        /// </summary>
        public int TeamObjectNumber
        {
            get { return m_ObjNum; }
        }

        /// <summary>
        /// List of team member employee
        /// </summary>
        public EmployeeInfoList TeamMemberList
        {
            get { return m_TeamMemberList;}
            set { m_TeamMemberList = value;}
        }

        /// <summary>
        /// Gets or sets whether or not this is selection is checked.
        /// </summary>
        public bool Selected
        {
            get { return m_selected; }
            // Events fire only on a real change. The item's own event goes first, then the list
            // flags are refreshed.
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

        #endregion Public Properties
        #region Overrides

        /// <summary>
        /// Return a string representation of this object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return String.Format("{0}: {1}", TeamObjectNumber, TeamName);
        }

        #endregion
        #region Internals
        /// <summary>
        /// Null until a list sets it. While it is null, selection changes do not refresh the list's
        /// flags.
        /// </summary>
        internal TeamInfoList Container;

        #endregion


        #region Events

        /// <summary>
        /// Implements the only member of the INotifyPropertyChanged interface.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event for a synchronous event.
        /// </summary>
        /// <param name="strPropertyName"></param>
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }
        

        #endregion Events
    }
}
