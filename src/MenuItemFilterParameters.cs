/*
 * Holds the criteria for filtering a menu item list and reports each change through
 * INotifyPropertyChanged so bound controls can refresh. Each setter stores a value and raises the
 * event only when the new value differs from the stored one. Clear pushes every criterion back
 * through those setters to its unset value, and the revenue center returns to the default supplied
 * at construction. IsClear compares the current values against the unset values, and
 * IsFilterActive is its negation; both are recomputed on every read.
 */
using Elmetor.PosCore.DataStore.DbManager;
using System;
using System.ComponentModel;

namespace Elmetor.Ops
{
    public class MenuItemFilterParameters : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        #region fields
        private string m_MenuItemName = null;
        /// <summary>
        /// The numeric criteria use -1 as unset, but IsClear also accepts 0 for these four, so
        /// either value leaves the filter inactive.
        /// </summary>
        private int m_MenuItemClassObjNum = -1;
        private int m_MenuItemSluIndex = -1;
        private int m_MenuItemFamGrpObjNum = -1;
        private int m_MenuItemMajGrpObjNum = -1;
        /// <summary>
        /// Zero is the unset display option, and any other value makes the filter active.
        /// </summary>
        private int m_SelectedDisplayOption = 0;
        private int m_RevCtrId;
        /// <summary>
        /// This is fixed at construction and has no setter; Clear restores RevCtrId to it and
        /// IsClear compares against it.
        /// </summary>
        private int m_DefaultRevCtrId;
        /// <summary>
        /// The nullable flags start at false, and a null value counts as set because IsClear
        /// requires exactly false.
        /// </summary>
        private bool? m_SelectOutOfMenuItem = false;
        private bool? m_SelectSpecialCount = false;
        #endregion
        #region constructor
        /// <summary>
        /// Both revenue-center fields start at the same value, so a fresh instance reports IsClear
        /// as true.
        /// </summary>
        internal MenuItemFilterParameters(int defaultRvcId)
        {
            m_DefaultRevCtrId = defaultRvcId;
            m_RevCtrId = defaultRvcId;
        }
        #endregion
        #region properties
        public String MenuItemName
        {
            get
            {
                return m_MenuItemName;
            }
            set
            {
                // An equal value raises no event, but null and "" differ here, so switching
                // between them raises one even though IsClear treats both as empty.
                if (value != m_MenuItemName)
                {
                    m_MenuItemName = value;
                    OnPropertyChanged("MenuItemName");
                }
            }
        }
        public int MenuItemClassObjNum
        {
            get
            {
                return m_MenuItemClassObjNum;
            }
            set
            {
                if (value != m_MenuItemClassObjNum)
                {
                    m_MenuItemClassObjNum = value;
                    OnPropertyChanged("MenuItemClassObjNum");
                }
            }
        }
        public int MenuItemSluIndex
        {
            get
            {
                return m_MenuItemSluIndex;
            }
            set
            {
                if (value != m_MenuItemSluIndex)
                {
                    m_MenuItemSluIndex = value;
                    OnPropertyChanged("MenuItemSluIndex");
                }
            }
        }
        public int MenuItemFamGrpObjNum
        {
            get
            {
                return m_MenuItemFamGrpObjNum;
            }
            set
            {
                if (value != m_MenuItemFamGrpObjNum)
                {
                    m_MenuItemFamGrpObjNum = value;
                    OnPropertyChanged("MenuItemFamGrpObjNum");
                }
            }
        }
        public int MenuItemMajGrpObjNum
        {
            get
            {
                return m_MenuItemMajGrpObjNum;
            }
            set
            {
                if (value != m_MenuItemMajGrpObjNum)
                {
                    m_MenuItemMajGrpObjNum = value;
                    OnPropertyChanged("MenuItemMajGrpObjNum");
                }
            }
        }
        public int SelectedDisplayOption
        {
            get
            {
                return m_SelectedDisplayOption;
            }
            set
            {
                if (m_SelectedDisplayOption != value)
                {
                    m_SelectedDisplayOption = value;
                    OnPropertyChanged("SelectedDisplayOption");
                }
            }
        }
        public int RevCtrId
        {
            get
            {
                return m_RevCtrId;

            }
            set
            {
                if (value != m_RevCtrId)
                {
                    m_RevCtrId = value;
                    OnPropertyChanged("RevCtrId");

                }
            }
        }
        public int DefaultRevCtrId
        {
            get
            {
                return m_DefaultRevCtrId;
            }
        }

        public bool? SelectOutOfMenuItem
        {
            get
            {
                return m_SelectOutOfMenuItem;
            }
            set
            {
                // The lifted comparison on bool? treats null as different from both true and
                // false, so a change from null to false raises an event.
                if (value != m_SelectOutOfMenuItem)
                {
                    m_SelectOutOfMenuItem = value;
                    OnPropertyChanged("SelectOutOfMenuItem");
                }
            }
        }

        public bool? SelectSpecialCount
        {
            get
            {
                return m_SelectSpecialCount;
            }
            set
            {
                if (value != m_SelectSpecialCount)
                {
                    m_SelectSpecialCount = value;
                    OnPropertyChanged("SelectSpecialCount");
                }
            }
        }

        #endregion

        /// <summary>
        /// Clear goes through the public setters rather than the fields, so PropertyChanged fires
        /// once for each criterion that actually changes and not for those already unset.
        /// </summary>
        public void Clear()
        {
            MenuItemName = null;
            MenuItemClassObjNum = -1;
            MenuItemSluIndex = -1;
            MenuItemFamGrpObjNum = -1;
            MenuItemMajGrpObjNum = -1;
            SelectedDisplayOption = 0;
            RevCtrId = m_DefaultRevCtrId;
            SelectOutOfMenuItem = false;
            SelectSpecialCount = false;
        }
        /// <summary>
        /// For example, MenuItemSluIndex 0 with everything else unset still yields true, while a
        /// RevCtrId other than the default, or a null flag, yields false.
        /// </summary>
        public bool IsClear
        {
            get
            {
                if (String.IsNullOrEmpty(MenuItemName) &&
                (MenuItemClassObjNum == -1 ||
                 MenuItemClassObjNum == 0) &&
                (MenuItemSluIndex == -1 ||
                 MenuItemSluIndex == 0) &&
                 (MenuItemFamGrpObjNum == -1 ||
                  MenuItemFamGrpObjNum == 0) &&
                (MenuItemMajGrpObjNum == -1 ||
                 MenuItemMajGrpObjNum == 0) &&
                SelectedDisplayOption == 0 &&
                RevCtrId == m_DefaultRevCtrId &&
                SelectOutOfMenuItem == false &&
                SelectSpecialCount == false)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsFilterActive
        {
            get
            {
                return !IsClear;
            }
        }
        /// <summary>
        /// The null check skips raising the event when nothing is subscribed.
        /// </summary>
        protected virtual void OnPropertyChanged(String strPropertyName)
        {
            if (PropertyChanged != null)
            {
                // Raise event which informs the controls that a property has changed
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }
    }
}
