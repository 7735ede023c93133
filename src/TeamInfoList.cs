/*
 * Holds a list of TeamInfo objects and raises PropertyChanged notifications that a bound view uses
 * to refresh selection state and list contents. Selection is stored on each TeamInfo, and
 * IsAllSelected and IsAllUnselected are worked out on every read by walking the list. TeamInfo
 * calls Update when its Selected flag changes and its Container is this list, and Update raises
 * both of those names. The list is sorted only when SortOrder is set to a new value, so items
 * added later are not re-sorted.
 */
using System;
using System.Collections.Generic;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using System.ComponentModel;

namespace Elmetor.Ops
{
    /// <summary>
    /// Implements a simple list class that can be used to enumerate the Team Info.
    /// </summary>
    public class TeamInfoList : List<TeamInfo>, INotifyPropertyChanged
    {
        private TeamInfoListSortOrder _sortOrder;

        /// <summary>
        /// Stored as given with no range check against Count; it starts at -1 and nothing in this
        /// class changes it.
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set { _selectedIndex = value; }
        }





        /// <summary>
        /// Matches by TeamObjectNumber, not by reference, so a different TeamInfo with the same
        /// object number counts as present. This method hides List&lt;TeamInfo&gt;.Contains, so a
        /// call made through a List&lt;TeamInfo&gt; reference uses the base reference check
        /// instead.
        /// </summary>
        public bool Contains(TeamInfo item)
        {
            if (this != null)
            {
                foreach (TeamInfo ti in this)
                {
                    if (ti.TeamObjectNumber.Equals(item.TeamObjectNumber))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the index of the first team whose name matches teamName by an ordinal,
        /// case-sensitive comparison, or -1 when none does.
        /// </summary>
        public int ContainsTeamNameAtIndex(String teamName)
        {
            if(this != null)
            {
                for (int i = 0; i < this.Count; i++)
                {
                    TeamInfo ti = this[i];
                    if (ti.TeamName.Equals(teamName))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        public void SelectAll()
        {
            // Each change of Selected raises Selected on that team and, when its Container is set,
            // raises both IsAllUnselected and IsAllSelected on this list; the notification after
            // the loop is raised even when nothing changed.
            foreach (TeamInfo ti in this)
            {
                ti.Selected = true;
            }
            this.OnPropertyChanged("IsAllUnselected");
        }

        public void UnselectAll()
        {
            foreach (TeamInfo ti in this)
            {
                ti.Selected = false;
            }
            this.OnPropertyChanged("IsAllSelected");
        }

        /// <summary>
        /// An empty list reports true here and also for IsAllUnselected.
        /// </summary>
        public bool IsAllSelected
        {
            get
            {
                foreach (TeamInfo ti in this)
                {
                    if (ti.Selected == false)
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
                foreach (TeamInfo ti in this)
                {
                    if (ti.Selected == true)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Builds new rows on every read, so changes to a returned row are not kept; each row's id
        /// is the team's object number as text and its single column is the team name.
        /// </summary>
        public List<DataGridRow> TeamDataGridList
        {
            get
            {
                List<DataGridRow> ltdg = new List<DataGridRow>();
                foreach (TeamInfo ti in this)
                {
                    DataGridRow dgr = new DataGridRow();
                    dgr.id = ti.TeamObjectNumber.ToString();
                    dgr.columns.Add(ti.TeamName);
                    ltdg.Add(dgr);
                }

                return ltdg;
            }
        }

        /// <summary>
        /// Uses an enumeration to sort the group info list by group name or objects number.
        /// </summary>
        public TeamInfoListSortOrder SortOrder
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
                    this.Sort(CompareTeamInfo);
                }
            }
        }

        /// <summary>
        /// Null entries sort before non-null ones. Object numbers compare as numbers, so with
        /// ObjectNumber the teams 12 and 3 end up in the order 3, 12. Names compare with
        /// string.CompareTo, which is culture-sensitive. Any other sort order value returns 0 for
        /// every pair.
        /// </summary>
        private int CompareTeamInfo(TeamInfo x, TeamInfo y)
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
                else
                {
                    switch (_sortOrder)
                    {
                        case TeamInfoListSortOrder.ObjectNumber:
                            return x.TeamObjectNumber.CompareTo(y.TeamObjectNumber);
                        case TeamInfoListSortOrder.TeaName:
                            return x.TeamName.CompareTo(y.TeamName);
                        default:
                            break;
                    }
                }
            }
            return 0;
        }
        internal void Update()
        {
            OnPropertyChanged("IsAllUnselected");
            OnPropertyChanged("IsAllSelected");
        }
        /// <summary>
        /// This and the three methods below only raise a notification name; listeners must match
        /// these exact strings.
        /// </summary>
        internal void UpdateList()
        {
            OnPropertyChanged("NewTeamAdded");
        }

        internal void TeamCheckEditExistingTeamUpdateList()
        {
            OnPropertyChanged("TeamCheckEditExistingTeam");
        }

        internal void RenderTheListTeamJustDeleted()
        {
            OnPropertyChanged("ATeamDeleted");
        }

        internal void RenderTheListAllTeamsJustDeleted()
        {
            OnPropertyChanged("AllTeamsDeleted");
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }

        private int _selectedIndex = -1;
    }
}
