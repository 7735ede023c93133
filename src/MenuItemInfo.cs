/*
 * Presents the menu item definitions stored for one m_RevCtrId value as a bindable, filterable
 * collection of MenuItemInfo view objects. VirtualMenuItemInfoList loads and caches definition ids
 * per m_RevCtrId from the data store, and on each FilteredList read runs every id through the
 * Filter criteria into a new list instance. Enumerating a list yields a
 * VirtualMenuItemInfoEnumerator, which reads each definition again as it is reached and wraps it
 * in a MenuItemInfo with its SLU name. MenuItemInfo loads its related class and master records on
 * demand and turns definition fields into display strings. Changes flow outward through
 * PropertyChanged events: filter edits raise "FilteredList" and "Filter" on the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml.Serialization;

using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops
{
    /// <summary>
    /// Caches are kept per instance: m_DefIdList maps each m_RevCtrId value to its definition ids,
    /// m_DefList holds definition records by id, and m_MenuItemClassList holds class records by
    /// class object number. Records are never evicted, so a long-lived list keeps whatever it has
    /// read until UpdateSelectedMenuItemDef replaces an entry.
    /// </summary>
    class VirtualMenuItemInfoList : ICollection, System.ComponentModel.INotifyPropertyChanged
    {
        #region Member Variables

        private int m_WsDeviceType;
        private int m_RevCtrId;
        private int m_LangId;
        /// <summary>
        /// Decides during loading whether only sequence-one definitions are kept; see
        /// PopulateMenuItemDefinitionsByRevCtrId.
        /// </summary>
        private MenuItemInfoListType m_DisplayType;
        /// <summary>
        /// When true, loading drops definitions whose master record is missing or has
        /// DisableDisplayOrEditInPmc set.
        /// </summary>
        private bool m_OnlyEditableMenuItemDefinitions;

        //filtered version of defid list
        private List<long> m_FilteredDefIdList;
        //List of menu item def id list, that can be used to enum the actual objects
        private Dictionary<int, List<long>> m_DefIdList;

        // Cache menu item classes
        Dictionary<long, DbMenuItemClass> m_MenuItemClassList = new Dictionary<long, DbMenuItemClass>();
        // Cached definition records
        Dictionary<long, DbMenuItemDefinition> m_DefList = new Dictionary<long, DbMenuItemDefinition>();

        // Reference to datastore
        private DataStoreClient m_DS;
        /// <summary>
        /// Stays null until the Filter getter creates it or a caller assigns one; ListFilter always
        /// reads it through Filter, so it is never null there.
        /// </summary>
        private MenuItemFilterParameters m_filter;

        #endregion

        #region Public Interface

        /// <summary>
        ///  Pass in the minimum filter criteria
        /// </summary>
        public VirtualMenuItemInfoList(DataStoreClient ds, int rvcId, int langId, MenuItemInfoListType displayType, bool onlyEditableMenuItemDefinitions, int wsDeviceType)
        {
            //List of menu item def id list, that can be used to enum the actual objects
            m_DefIdList = new Dictionary<int, List<long>>();

            //populate the internal lists
            m_DS = ds;
            // No data store reads happen in the constructor; the id list for a m_RevCtrId value is
            // loaded on the first FilteredList read that needs it.
            m_RevCtrId = rvcId;
            m_LangId = langId;
            m_WsDeviceType = wsDeviceType;
            m_DisplayType = displayType;
            m_OnlyEditableMenuItemDefinitions = onlyEditableMenuItemDefinitions;
        }

        /// <summary>
        /// Whichever filter is current has this list subscribed to its PropertyChanged, so any
        /// criterion change tells bound views to re-read FilteredList.
        /// </summary>
        public MenuItemFilterParameters Filter
        {
            get 
            {
                if (m_filter == null)
                {
                    // The default filter is seeded with the current m_RevCtrId, so a first
                    // FilteredList read keeps the revenue id the list was built with.
                    m_filter = new MenuItemFilterParameters(m_RevCtrId);
                    m_filter.PropertyChanged += new PropertyChangedEventHandler(m_filter_PropertyChanged);
                }
                return m_filter; 
            }
            set
            {
                if (value != m_filter)
                {
                    if (m_filter != null)
                    {
                        // Removing with a fresh delegate works because delegates compare equal
                        // when they share target and method, so this detaches the handler added
                        // earlier.
                        m_filter.PropertyChanged -= new PropertyChangedEventHandler(m_filter_PropertyChanged);
                    }

                    // Assigning null is allowed; the next Filter read then creates a new default
                    // filter.
                    m_filter = value;

                    if (m_filter != null)
                    {
                        m_filter.PropertyChanged += new PropertyChangedEventHandler(m_filter_PropertyChanged);
                    }
                    if (PropertyChanged != null)
                    {
                        // Both names are raised because a new filter changes the result set as
                        // well as the filter object itself.
                        OnPropertyChanged("FilteredList");
                        OnPropertyChanged("Filter");
                    }
                }
            }
        }

        
        /// <summary>
        /// Apply the filter criteria and return the resulting set
        /// </summary>
        public ICollection FilteredList
        {
            // Every read redoes the whole filtering pass and, unless the filter is clear, returns
            // a new list object, so callers should read it once per change rather than in a loop.
            get
            {
                // The filter's RevCtrId overrides the list's own value, so setting it on the
                // filter switches which revenue id is loaded, enumerated and counted.
                m_RevCtrId = Filter.RevCtrId;

                //List of menu item def id list, that can be used to enum the actual objects
                List<long> defIdList = GetMenuItemDefinitionsByRevCtrId(m_RevCtrId);
                // With no criteria set the list returns itself; m_FilteredDefIdList then points at
                // the cached full id list, so selected indexes map straight to the full set.
                if (Filter.IsClear)
                {
                    m_FilteredDefIdList = defIdList;
                    return this;
                }
                else
                {
                    // Indexes passed later to GetSelectedMenuItemDef and UpdateSelectedMenuItemDef
                    // refer to positions in this list, so it must stay in the same order as the
                    // returned collection.
                    m_FilteredDefIdList = new List<long>();
                    for (int i = 0; i < defIdList.Count; i++)
                    {
                        DbMenuItemDefinition defItem;
                        // Cached records from loading are used first; only ids missing from
                        // m_DefList trigger a per-item data store read.
                        if (m_DefList.ContainsKey(defIdList[i]))
                        {
                            defItem = m_DefList[defIdList[i]];
                        }
                        else
                        {
                            defItem = m_DS.ReadMenuItemDefinitionByID(m_RevCtrId, new DbKey.MenuItemDefID(defIdList[i]));
                        }
                        // A definition that can no longer be read is left out rather than failing
                        // the whole pass.
                        if (defItem != null && ListFilter(defItem))
                        {
                            m_FilteredDefIdList.Add(defItem.MenuItemDefID.Value);
                        }
                    }
                }

                //populate the internal lists
                VirtualMenuItemInfoList retList = new VirtualMenuItemInfoList(m_DS, m_RevCtrId, m_LangId, m_DisplayType, m_OnlyEditableMenuItemDefinitions, m_WsDeviceType);
                // The new list stores the filtered ids under the same m_RevCtrId key, so its Count
                // and enumeration cover only the matching items; it starts with empty record
                // caches of its own.
                retList.AddMenuItemDefinitionsByRevCtrId(m_RevCtrId, m_FilteredDefIdList);
                return retList;
            }
        }

        //Get read-only MenuItemDefinition object
        public DbMenuItemDefinition GetSelectedMenuItemDef(int selectedIndex)
        {
            // Needs FilteredList to have been read first, since that sets m_FilteredDefIdList; an
            // index outside that list returns null instead of throwing.
            if (selectedIndex >= 0 && selectedIndex < m_FilteredDefIdList.Count)
            {
                long menuItemDefId = m_FilteredDefIdList[selectedIndex];
                // The record comes from the cache, so it reflects what was loaded or last
                // refreshed, not necessarily the current data store contents.
                return m_DefList[menuItemDefId];
            }
            else
            {
                return null;
            }
        }

        //Refresh MenuItemDefinition object after submit
        public void UpdateSelectedMenuItemDef(int selectedIndex)
        {
            if (selectedIndex >= 0 && selectedIndex < m_FilteredDefIdList.Count)
            {
                long menuItemDefId = m_FilteredDefIdList[selectedIndex];
                // Re-reads the record so the cache holds what was just saved; if the read returns
                // null the old cached record is kept.
                DbMenuItemDefinition menuItemDef = m_DS.ReadMenuItemDefinitionByID(m_RevCtrId, new DbKey.MenuItemDefID(menuItemDefId));
                if (menuItemDef != null)
                {
                    m_DefList[menuItemDefId] = menuItemDef;
                }
            }
        }

        /// <summary>
        /// Return the filtered count
        /// </summary>
        public int FilteredCount
        {
            // Rebuilds the filtered set on every call, with the same cost as reading FilteredList.
            get { return FilteredList.Count; }
        }

        public void Refresh()
        {
            // Only raises the event; bound views re-read FilteredList, which redoes the filtering
            // with the current caches.
            OnPropertyChanged("FilteredList");
        }

        #endregion

        #region ICollection Members

        // Return the number of entries in the full list
        public int Count
        {
            get 
            {
                // Counts the ids stored for the current m_RevCtrId: the full list on an original
                // instance, the matching ids on one returned by FilteredList, and 0 before
                // anything is loaded.
                if (m_DefIdList != null && m_DefIdList.ContainsKey(m_RevCtrId))
                {
                    return m_DefIdList[m_RevCtrId].Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Only Count and enumeration are supported; the other ICollection members throw
        /// NotSupportedException.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            throw new NotSupportedException();
        }

        public bool IsSynchronized
        {
            get { throw new NotSupportedException(); }
        }

        public object SyncRoot
        {
            get { throw new NotSupportedException(); }
        }

        #endregion

        #region IEnumerable  Members

        /// <summary>
        /// Returns an enumerator to the filtered list
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            if (m_DefIdList.ContainsKey(m_RevCtrId))
            {
                // ToArray takes a snapshot, so replacing the id list for this m_RevCtrId while
                // enumerating does not affect an enumerator already handed out.
                return new VirtualMenuItemInfoEnumerator(m_DefIdList[m_RevCtrId].ToArray(), m_DS, m_RevCtrId, m_LangId, m_WsDeviceType);
            }
            else
            {
                return new VirtualMenuItemInfoEnumerator(null, m_DS, m_RevCtrId, m_LangId, m_WsDeviceType);
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        // Notifies UI about property changes
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }

        #region Private Methods

        /// <summary>
        /// This method is used to set all the definitions to (not available) and for the Should Check Availability flag to false also set Special Count to 0
        /// </summary>
        internal void ClearAllAvailabilitySetting()
        {
            // Only in-memory definition records already in m_DefList are changed; nothing in this
            // method writes to the data store.
            if (m_DefList == null)
            {
                return;
            }
            foreach (DbMenuItemDefinition def in m_DefList.Values)
            {
                // A new Bits object replaces the old one rather than changing the existing
                // object's bits.
                def.OptionBits = new Bits(2); // this clears all the bits
                def.SpecialCount = 0;
            }
            // Views re-read FilteredList, so items filtered on availability flags drop out of the
            // result straight away.
            OnPropertyChanged("FilteredList");
        }

        /// <summary>
        /// Loads every definition for the revenue id once, applies the display-type and editability
        /// rules, caches the records, and stores the resulting id list under that revenue id for
        /// later reads.
        /// </summary>
        private List<long> PopulateMenuItemDefinitionsByRevCtrId(int revCtrId)
        {
            // Get full list of menu items to display
            List<DbMenuItemDefinition> menuItems = m_DS.ReadAllMenuItemDefinitions(revCtrId);
            //List of menu items that match the selected DisplayType
            List<long> retList = new List<long>();

            if (menuItems == null)
            {
                // An empty list is returned but not stored, so a later read for this revenue id
                // tries the data store again.
                return retList;
            }
            // If only first sizes are to be displayed, go through list
            // and filter out items with sizes other than one.
            if (m_DisplayType == MenuItemInfoListType.OnlySequenceOne)
            {
                // Keeps only definitions with a positive id and SequenceNum 1; for example, ids 10
                // (sequence 1) and 11 (sequence 2) leave only 10.
                menuItems = menuItems.FindAll(delegate(DbMenuItemDefinition x)
                {
                    return (x.MenuItemDefID.Value > 0 && x.SequenceNum == 1);
                });
            }

            //Remove non-editable menu items if this list is used for editing
            if (m_OnlyEditableMenuItemDefinitions)
            {
                // This runs one master lookup per remaining definition, so it follows the sequence
                // filter to check fewer items.
                menuItems = GetEditableMenuItemDefinitions(menuItems);
            }

            // Collect the ids of the menu item definitions and cache the records
            foreach (DbMenuItemDefinition menuItem in menuItems)
            {
                // Ids of zero or below are skipped, so they never appear in the list or the cache.
                if (menuItem.MenuItemDefID.Value > 0)
                {
                    retList.Add(menuItem.MenuItemDefID.Value);
                    // If an id repeats, the first record is cached but the id is added each time,
                    // so it can appear twice in the list.
                    if (!m_DefList.ContainsKey(menuItem.MenuItemDefID.Value))
                    {
                        m_DefList.Add(menuItem.MenuItemDefID.Value, menuItem);
                    }
                }
            }
            // Stores the ids under the revenue id so that GetMenuItemDefinitionsByRevCtrId finds
            // them next time without reloading.
            AddMenuItemDefinitionsByRevCtrId(revCtrId, retList);
            return retList;
        }

        private List<DbMenuItemDefinition> GetEditableMenuItemDefinitions(List<DbMenuItemDefinition> menuItems)
        {
            List<DbMenuItemDefinition> modifiableMenuItems = new List<DbMenuItemDefinition>();
            foreach (var menuItem in menuItems)
            {
                // A definition whose master cannot be found is treated as not editable and
                // dropped.
                var masterDef = m_DS.ValidateMenuItemMaster(menuItem.MenuItemMasterID);
                if (masterDef != null && masterDef.DisableDisplayOrEditInPmc == false)
                {
                    modifiableMenuItems.Add(menuItem);
                }
            }

            return modifiableMenuItems;
        }

        /// <summary>
        /// Replaces any existing entry for the revenue id, which is how FilteredList installs its
        /// filtered ids on the new list.
        /// </summary>
        private void AddMenuItemDefinitionsByRevCtrId(int revCtrId, List<long> defIdList)
        {
            if (m_DefIdList == null)
            {
                m_DefIdList = new Dictionary<int, List<long>>();
            }

            if (m_DefIdList.ContainsKey(revCtrId))
            {
                m_DefIdList[revCtrId] = defIdList;
            }
            else
            {
                m_DefIdList.Add(revCtrId, defIdList);
            }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so callers share it with m_DefIdList.
        /// </summary>
        private List<long> GetMenuItemDefinitionsByRevCtrId(int revCtrId)
        {
            List<long> retList = new List<long>();
            if (m_DefIdList == null)
            {
                m_DefIdList = new Dictionary<int, List<long>>();
            }

            if (m_DefIdList.ContainsKey(revCtrId))
            {
                retList = m_DefIdList[revCtrId];
            }
            else
            {
                // The first request for a revenue id loads from the data store; later requests use
                // the cached ids even if the store has since changed.
                retList = PopulateMenuItemDefinitionsByRevCtrId(revCtrId);
            }
            // Raised on every call, loaded or cached, so views bound to Count refresh after each
            // FilteredList read.
            OnPropertyChanged("Count");
            return retList;
        }

        private void m_filter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change to a filter criterion invalidates the result, so both the list and the
            // filter are reported as changed.
            OnPropertyChanged("FilteredList");
            OnPropertyChanged("Filter");
        }

        /// <summary>
        /// Applies the criteria in order and returns false at the first that fails; a zero or
        /// negative number criterion and an empty name criterion are skipped, so a definition with
        /// no active criteria passes.
        /// </summary>
        private bool ListFilter(DbMenuItemDefinition menuItemDef)
        {
            string displayString;

            // Filter on name
            if (Filter.MenuItemName != null && Filter.MenuItemName.Length > 0)
            {
                displayString = "";

                // fetch classes, so that we can check Name2/3OnTs
                // Use cached value, if possible
                DbMenuItemClass menuItemClass = null;
                // Classes are cached by object number; a null result is not cached, so a missing
                // class is read again for each definition that uses it.
                if (m_MenuItemClassList.ContainsKey(menuItemDef.MenuItemClassObjNum))
                {
                    menuItemClass = m_MenuItemClassList[menuItemDef.MenuItemClassObjNum];
                }
                else
                {
                    menuItemClass = m_DS.ReadMenuItemClassByNum(m_RevCtrId, menuItemDef.MenuItemClassObjNum);
                    // Cache result
                    if (menuItemClass != null)
                    {
                        m_MenuItemClassList[menuItemDef.MenuItemClassObjNum] = menuItemClass;
                    }
                }

                // Name2 has priority over Name3 in case both are set
                if (menuItemClass != null && menuItemClass.Name2OnTs)
                {
                    // Matching is done on the name the terminal would show: Name2 when the class
                    // sets Name2OnTs, else Name3 when it sets Name3OnTs, else Name1, each falling
                    // back to Name1 if empty.
                    displayString = menuItemDef.Name2.GetString(m_LangId);
                    // in case menu item def doesn't have name2 filled
                    if (StringUtils.IsEmpty(displayString))
                    {
                        displayString = menuItemDef.Name1.GetString(m_LangId);
                    }
                }
                else if (menuItemClass != null && menuItemClass.Name3OnTs)
                {
                    displayString = menuItemDef.Name3.GetString(m_LangId);
                    // in case menu item def doesn't have name3 filled
                    if (StringUtils.IsEmpty(displayString))
                    {
                        displayString = menuItemDef.Name1.GetString(m_LangId);
                    }
                }
                else
                {
                    displayString = menuItemDef.Name1.GetString(m_LangId);
                }

                // For example, a displayed name "Cheeseburger" with filter "BURGER" matches, since
                // the comparison is case-insensitive and by substring.
                if (StringsDiffer(displayString, Filter.MenuItemName))
                {
                    return false;
                }
            }
            // Check the menu item class OBJ num
            if (Filter.MenuItemClassObjNum > 0 && menuItemDef.MenuItemClassObjNum != Filter.MenuItemClassObjNum)
            {
                return false;
            }
            // check the SLU index
            if (Filter.MenuItemSluIndex > 0 && menuItemDef.SluIndex != Filter.MenuItemSluIndex)
            {
                return false;
            }
            // Check the FamilyGroup OBJ Num
            if (Filter.MenuItemFamGrpObjNum > 0)
            {
                // The master record is read without caching, and the major group check below reads
                // it again; a missing master fails the item.
                DbMenuItemMaster menuItemMaster = m_DS.ReadMenuItemMasterByID(menuItemDef.MenuItemMasterID);
                if (menuItemMaster == null)
                {
                    return false;
                }
                if (menuItemMaster.FamGrpObjNum != Filter.MenuItemFamGrpObjNum)
                {
                    return false;
                }
            }
            // Check the Major Group OBJ Num
            if (Filter.MenuItemMajGrpObjNum > 0)
            {
                DbMenuItemMaster menuItemMaster = m_DS.ReadMenuItemMasterByID(menuItemDef.MenuItemMasterID);
                if (menuItemMaster == null)
                {
                    return false;
                }
                if (menuItemMaster.MajGrpObjNum != Filter.MenuItemMajGrpObjNum)
                {
                    return false;
                }
            }

            //Check the menuItem Availablity
            if (Filter.SelectedDisplayOption > 0)
            {
                // BY_COUNT needs CheckAvailability, OUT_OF_MENUITEM needs OutOfMenuItem, and BOTH
                // needs either; any other positive value applies no check here.
                switch (Filter.SelectedDisplayOption)
                {
                    case (int)DISPLAY_OPTION.BY_COUNT:
                        if (!menuItemDef.CheckAvailability)
                        {
                            return false;
                        }
                        break;
                    case (int)DISPLAY_OPTION.OUT_OF_MENUITEM:
                        if (!menuItemDef.OutOfMenuItem)
                        {
                            return false;
                        }
                        break;
                    case (int)DISPLAY_OPTION.BOTH:
                        if (!menuItemDef.CheckAvailability && !menuItemDef.OutOfMenuItem)
                        {
                            return false;
                        }
                        break;
                }
            }
            // The two flags combine as OR: with both set, an item passes if it is out of stock or
            // has availability checking, and fails only if neither holds.
            if(Filter.SelectOutOfMenuItem == true || Filter.SelectSpecialCount == true)
            {
                bool displayMenuItem = false;
                if(Filter.SelectOutOfMenuItem == true && menuItemDef.OutOfMenuItem)
                {
                    displayMenuItem = true;
                }
                if(Filter.SelectSpecialCount == true && menuItemDef.CheckAvailability)
                {
                    displayMenuItem = true;
                }
                if (!displayMenuItem) return false;
            }
            // Reached only when every active criterion has passed.
            return true;
        }

        /// <summary>
        /// Checks string match
        /// </summary>
        private bool StringsDiffer(string entry, string filter)
        {
            if (entry == null)
            {
                // A missing name never matches, even for a filter that would match anything.
                return true;
            }
            if (filter.Length > entry.Length)
            {
                // A filter longer than the entry can never be contained in it, so it fails without
                // the case-folding work.
                return true;
            }
            // Both strings are lower-cased with the current culture before the substring test.
            return (!entry.ToLower().Contains(filter.ToLower()));
        }

        #endregion
    }

    #region VirtualMenuItemInfoEnumerator

    /// <summary>
    /// Builds MenuItemInfo objects lazily: only the id array is held, and each definition is read
    /// from the data store when Current is read.
    /// </summary>
    class VirtualMenuItemInfoEnumerator : IEnumerator<MenuItemInfo>
    {
        #region Member Variables

        private long[] m_DefIdList;
        private int m_Cursor;
        private int m_RevCtrId;
        private int m_LangId;
        private int m_WsDeviceType;
        // Reference to datastore
        private DataStoreClient m_DS;
        //Dictionary of all menu item slu. m_SluList[m_Cursor].Name should be used instead of the net call to GetSLU name all the time
        private Dictionary<int, DbScreenLookup> m_SluList;

        #endregion

        public VirtualMenuItemInfoEnumerator(long[] defIdList, DataStoreClient ds, int rvcId, int langId, int wsDeviceType)
        {
            m_DefIdList = defIdList;
            // Starts before the first element, as IEnumerator requires, so MoveNext must be called
            // before Current.
            m_Cursor = -1;

            m_DS = ds;
            m_RevCtrId = rvcId;
            m_LangId = langId;
            m_WsDeviceType = wsDeviceType;
            // All SLU records for the revenue id are read once per enumerator, so each
            // GetEnumerator call costs one screen-lookup query.
            ReadMenuItemSlu();
        }

        #region IEnumerator<MenuItemInfo> Members

        /// <summary>
        /// Returns a MenuItemInfo object for the menu item definition at the current position
        /// </summary>
        public MenuItemInfo Current
        {
            get
            {
                // Throws before the first MoveNext, after the end, after Dispose, and for a null
                // id array.
                if (m_Cursor < 0 || m_DefIdList == null || m_Cursor == m_DefIdList.Length)
                    throw new InvalidOperationException();

                // Create MenuItemInfo object
                DbMenuItemDefinition menuItemDef = m_DS.ReadMenuItemDefinitionByID(m_RevCtrId, new DbKey.MenuItemDefID(m_DefIdList[m_Cursor]));
                DbStringEntry sluName = new DbStringEntry();
                // Definitions with no SLU index, or one missing from the cache, get an empty
                // string entry so SluName shows blank.
                if (menuItemDef != null && menuItemDef.SluIndex > 0 && m_SluList.ContainsKey(menuItemDef.SluIndex))
                {
                    sluName = m_SluList[menuItemDef.SluIndex].Name;
                }
                // Fetch MenuItemClass name
                return new MenuItemInfo(menuItemDef, m_DS, sluName, m_LangId, m_RevCtrId);
            }
        }

        #endregion

        #region IEnumerator Members

        object System.Collections.IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        /// <summary>
        /// Moves to the next element in the list
        /// </summary>
        public bool MoveNext()
        {
            if (m_DefIdList == null)
            {
                return false;
            }

            // The cursor stops at Length, so repeated calls past the end keep returning false;
            // with three ids it goes 0, 1, 2 (true) then 3 (false).
            if (m_Cursor < m_DefIdList.Length)
                m_Cursor++;

            return m_Cursor != m_DefIdList.Length;
        }

        /// <summary>
        /// Resets to the beginning of the set
        /// </summary>
        public void Reset()
        {
            m_Cursor = -1;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Clearing the array makes later MoveNext calls return false and Current throw.
            m_DefIdList = null;
        }

        #endregion

        #region Private Methods

        private void ReadMenuItemSlu()
        {
            // Read Sls
            List<DbScreenLookup> menuitemSLUs = m_DS.ReadAllScreenLookups(m_RevCtrId, (int)DbScreenLookup.DbScreenLookupType.eMenuItem, m_WsDeviceType);
            // Create cache for SLU records for faster lookup
            m_SluList = new Dictionary<int, DbScreenLookup>();
            foreach (DbScreenLookup entry in menuitemSLUs)
            {
                // Only entries with DeviceType 1 are kept, and for a repeated SluIndex the first
                // entry wins.
                if (entry.DeviceType == 1 && (!m_SluList.ContainsKey(entry.SluIndex)))
                {
                    m_SluList.Add(entry.SluIndex, entry);
                }
            }
        }
        #endregion
    }
    #endregion

    /// <summary>
    /// Wraps one menu item definition for display; related records are read on demand and cached in
    /// fields, and names are resolved for the current LangId on each read.
    /// </summary>
    public class MenuItemInfo : INotifyPropertyChanged
    {
        #region Private Variables

        private long m_MenuItemDefId;
        private int m_LangId;
        private bool m_Selected;
        private int m_RvcId;

        private Elmetor.PosCore.DataStore.DataStoreClient m_ds;
        private DbMenuItemDefinition m_MenuItemDef;

        private DbStringEntry m_MenuItemClassName;
        private DbStringEntry m_SluName;

        private DbMenuItemMaster m_MenuItemMaster;

        Boolean m_PrintName2OnTouchscreen;
        Boolean m_PrintName3OnTouchscreen;

        #endregion

        /// <summary>
        /// Reads the definition by id first; the remaining setup is shared with the other
        /// constructors through Initialize.
        /// </summary>
        public MenuItemInfo(long menuItemDefId, Elmetor.PosCore.DataStore.DataStoreClient ds, int langId, int rvcId)
        {
            DbMenuItemDefinition menuItemDef = ds.ReadMenuItemDefinitionByID(rvcId, new DbKey.MenuItemDefID(menuItemDefId));
            Initialize(menuItemDef, ds, langId, rvcId);
        }
        public MenuItemInfo(DbMenuItemDefinition menuItemDef, Elmetor.PosCore.DataStore.DataStoreClient ds, int langId, int rvcId)
        {
            Initialize(menuItemDef, ds, langId, rvcId);
        }
        /// <summary>
        /// Used by the enumerator with an SLU name from its cache; the other constructors leave
        /// m_SluName null, so SluName returns an empty string.
        /// </summary>
        public MenuItemInfo(DbMenuItemDefinition menuItemDef, Elmetor.PosCore.DataStore.DataStoreClient ds, DbStringEntry sluName, int langId, int rvcId)
        {
            m_SluName = sluName;
            Initialize(menuItemDef, ds, langId, rvcId);
        }

        public void Initialize(DbMenuItemDefinition menuItemDef, Elmetor.PosCore.DataStore.DataStoreClient ds, int langId, int rvcId)
        {
            m_MenuItemDef = menuItemDef;
            m_LangId = langId;
            m_RvcId = rvcId;
            m_ds = ds;

            // With a null definition only the data store, language and revenue ids are kept; the
            // lazy getters try to read the definition again later.
            if (menuItemDef != null)
            {
                m_MenuItemDefId = menuItemDef.MenuItemDefID;
                // The class decides which name field MenuItemName shows, so it is read once here
                // and its flags copied.
                DbMenuItemClass menuItemClass = m_ds.ReadMenuItemClassByNum(m_RvcId, menuItemDef.MenuItemClassObjNum);
                if (menuItemClass != null)
                {
                    m_MenuItemClassName = menuItemClass.Name;
                    m_PrintName2OnTouchscreen = menuItemClass.Name2OnTs;
                    m_PrintName3OnTouchscreen = menuItemClass.Name3OnTs;
                }
                else
                {
                    // A missing class yields an empty class name and Name1 for display.
                    m_MenuItemClassName = new DbStringEntry(String.Empty);
                    // menu class could not be found (this also happens for "unknown" category), so give defaults
                    m_PrintName2OnTouchscreen = false;
                    m_PrintName3OnTouchscreen = false;
                }
            }
        }

        #region Public Interface

        public long MenuItemDefId
        {
            get { return m_MenuItemDefId; }
        }

        public int LangId
        {
            get
            {
                return m_LangId;
            }
            set
            {
                // The name properties depend on the language, so views are told to re-read them
                // along with LangId.
                if (value != m_LangId)
                {
                    m_LangId = value;
                    OnPropertyChanged("LangId");
                    OnPropertyChanged("MenuItemName");
                    OnPropertyChanged("MenuItemClassName");
                    OnPropertyChanged("SluName");
                }
            }
        }

        /// <summary>
        /// Return OBJNUM of the item master
        /// </summary>
        public int MenuItemMasterNumber
        {
            get
            {
                GetMenuItemInfo();
                if (m_MenuItemDef != null && m_ds != null)
                {
                    // Returns -1 when no definition or data store is available, so callers can
                    // tell "no master" apart from a real object number.
                    return m_ds.ReadMenuItemMasterObjNumByIDCached(m_MenuItemDef.MenuItemMasterID);
                }
                return -1;
            }
        }

        /// <summary>
        /// Return Name in selected NLS
        /// </summary>
        public string MenuItemMasterName
        {
            get
            {
                GetMenuItemInfo();
                if (m_MenuItemDef != null && m_ds != null)
                {
                    // The master record is read on every access.
                    return m_ds.ReadMenuItemMasterByID(m_MenuItemDef.MenuItemMasterID).Name.GetText(LangId);
                }

                return string.Empty; ;
            }
        }

        /// <summary>
        /// Return menu item display name
        /// </summary>
        public string MenuItemName
        {
            get
            {
                // Makes sure the definition is loaded before choosing which name field to use.
                GetMenuItemInfo();
                if (m_MenuItemDef != null)
                {
                    DbStringEntry nameEntry;
                    // check if we should use Name2 out of the POS Class setting, in case name2 is 
                    // empty, use name1 instead
                    if (m_PrintName2OnTouchscreen)
                    {
                        nameEntry = m_MenuItemDef.Name2;
                        if (StringUtils.IsEmpty(nameEntry.GetText(LangId, true)))
                        {
                            nameEntry = m_MenuItemDef.Name1;
                        }
                    }
                    // Must be using Name3
                    else if (m_PrintName3OnTouchscreen)
                    {
                        nameEntry = m_MenuItemDef.Name3;
                        if (StringUtils.IsEmpty(nameEntry.GetText(LangId, true)))
                        {
                            nameEntry = m_MenuItemDef.Name1;
                        }
                    }
                    // Use Name1
                    else
                    {
                        nameEntry = m_MenuItemDef.Name1;
                    }
                    // The chosen entry is read in the current language; Name2 or Name3 is used
                    // only if it has text, otherwise Name1.
                    return nameEntry.GetText(LangId, true);
                }

                return string.Empty;; ;
            }
        }

        /// <summary>
        /// Menu item defintion Name1
        /// </summary>
        public string EditMenuItemAvailabilityName1
        {
            get
            {
                GetMenuItemInfo();
                if (m_MenuItemDef != null)
                {
                    // Always Name1, unlike MenuItemName, which can switch to Name2 or Name3 by
                    // class.
                    DbStringEntry nameEntry = m_MenuItemDef.Name1;
                    return nameEntry.GetText(LangId, true);
                }

                return string.Empty; ;
            }
        }

        /// <summary>
        /// Menu item defintion Name2
        /// </summary>
        public string EditMenuItemAvailabilityName2
        {
            get
            {
                GetMenuItemInfo();
                if (m_MenuItemDef != null)
                {
                    DbStringEntry nameEntry = m_MenuItemDef.Name2;
                    return nameEntry.GetText(LangId, true);
                }

                return string.Empty; ;
            }
        }

        /// <summary>
        /// Return menu item definition sequence number
        /// </summary>
        public int SequenceNumber
        {
            get
            {
                GetMenuItemInfo();
                if (m_MenuItemDef != null)
                {
                    return m_MenuItemDef.SequenceNum;
                }

                return 0;
            }
        }

        /// <summary>
        /// Return menu item
        /// </summary>
        public DbMenuItemDefinition MenuItemDefinition
        {
            get
            {
                // Loads the definition the first time it is needed; while the read returns null,
                // each later access tries again.
                if (m_MenuItemDef == null)
                {
                    m_MenuItemDef = m_ds.ReadMenuItemDefinitionByID (m_RvcId, new DbKey.MenuItemDefID (m_MenuItemDefId));
                }
                return m_MenuItemDef;
            }
        }

        /// <summary>
        /// Return menu item slu index
        /// </summary>
        public int SluIndex
        {
            get
            {
                if (MenuItemDefinition != null)
                {
                    return MenuItemDefinition.SluIndex;
                }
                return 0;
            }
        }

        /// <summary>
        /// Return menu item slu name
        /// </summary>
        public string SluName
        {
            get
            {
                // Uses m_LangId at read time, so a LangId change shows up on the next read.
                return m_SluName != null ? m_SluName.GetText(m_LangId) : string.Empty;
            }
        }

        /// <summary>
        /// Return menu item class objnum
        /// </summary>
        public int MenuItemClassObjNum
        {
            get
            {
                if (MenuItemDefinition != null)
                {
                    return MenuItemDefinition.MenuItemClassObjNum;
                }
                return 0;
            }
        }

        /// <summary>
        /// Return menu item class name
        /// </summary>
        public string MenuItemClassName
        {
            get
            {
                return m_MenuItemClassName.GetText(m_LangId);
            }
        }

        /// <summary>
        /// Return menu item family group objnum
        /// </summary>
        public int FamilyGroupObjNum
        {
            get
            {
                // The master record is shared with MajorGroupObjNum, so it is read at most once
                // when found; a null result is retried on each access.
                if (m_MenuItemMaster == null && MenuItemDefinition != null)
                {
                    m_MenuItemMaster = m_ds.ReadMenuItemMasterByID(MenuItemDefinition.MenuItemMasterID);
                }
                if (m_MenuItemMaster != null)
                {
                    return m_MenuItemMaster.FamGrpObjNum;
                }
                return 0;
            }
        }

        /// <summary>
        /// Return menu item major group objnum
        /// </summary>
        public int MajorGroupObjNum
        {
            get
            {
                if (m_MenuItemMaster == null && MenuItemDefinition != null)
                {
                    m_MenuItemMaster = m_ds.ReadMenuItemMasterByID(MenuItemDefinition.MenuItemMasterID);
                }
                if (m_MenuItemMaster != null)
                {
                    return m_MenuItemMaster.MajGrpObjNum;
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets/Sets the selected flag
        /// </summary>
        public bool Selected
        {
            get
            {
                return m_Selected;
            }
            set
            {
                if (m_Selected != value)
                {
                    m_Selected = value;
                    OnPropertyChanged("Selected");
                }
            }
        }

        /// <summary>
        /// Return string representation of the menuitem Availability setting only if the bit mapped flag for out of menuitem availability is true other wise its empty string
        /// </summary>
        public string OutOfMenuItem
        {
            get
            {
                GetMenuItemInfo();
                if (m_MenuItemDef != null)
                {
                    // Produces "Yes" or an empty string so a column shows a mark only for items
                    // flagged out of stock.
                    if (!m_MenuItemDef.OutOfMenuItem)
                        return String.Empty;
                    else
                        return "Yes";
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// Return menu item is SHAVailable set string, only if the corresponding bit wise flag is true otherwise return empty string
        /// </summary>
        public string CheckMenuItemAvailability
        {
            get
            {
                GetMenuItemInfo();
                if (m_MenuItemDef != null)
                {
                    if (!m_MenuItemDef.CheckAvailability)
                        return String.Empty;
                    else
                        return "Yes";
                }
                return String.Empty;
            }
        }

        public string CountAvailable
        {
            get
            {
                GetMenuItemInfo();
                if (m_MenuItemDef != null)
                {
                    // A zero or negative count shows as blank; for example, SpecialCount 5 gives
                    // "5" and 0 gives "".
                    if (m_MenuItemDef.SpecialCount <= 0)
                        return String.Empty;
                    else
                        return (m_MenuItemDef.SpecialCount.ToString());
                }
                return String.Empty;
            }
        }

        public string CountAvailableIfChecking
        {
            get
            {
                GetMenuItemInfo();
                if (m_MenuItemDef != null)
                {
                    // Unlike CountAvailable, this shows the count even when it is 0, but only when
                    // availability checking is on.
                    if (m_MenuItemDef.CheckAvailability == true)
                        return (m_MenuItemDef.SpecialCount.ToString());
                }
                return String.Empty;
            }
        }

        //Returns true if availability is checked for the menu item definition and a count down is active
        public bool UnavailableAndCountdownActive
        {
            get
            {
                bool aReturnValue = false;
                GetMenuItemInfo();
                if (m_MenuItemDef != null )
                {
                    // Both conditions are needed: CheckAvailability true with SpecialCount 0
                    // returns false.
                    if (m_MenuItemDef.CheckAvailability == true && m_MenuItemDef.SpecialCount > 0)
                    {
                        aReturnValue = true;
                    }
                }
                return aReturnValue;
            }
        }

        
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        //Useful for debug
        public override string ToString()
        {
            // For example, master object number 101 and name "Soup" give "101: Soup"; without a
            // definition the number part is -1.
            return String.Format("{0}: {1}", MenuItemMasterNumber, MenuItemName);
        }

        internal void GetMenuItemInfo()
        {
            // Reads the definition only if it is not yet loaded and a data store is set, so
            // repeated calls cost nothing once it is loaded.
            if (m_MenuItemDef == null && m_ds != null)
            {
                m_MenuItemDef = m_ds.ReadMenuItemDefinitionByID(m_RvcId, Elmetor.PosCore.DataStore.DataStoreClient.DbKeyMenuItemDefId(m_MenuItemDefId));
            }
        }

        #region Protected Methods

        // Notifies UI about property changes
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }

        #endregion

        #region Internal Methods

        internal void AllPropertiesChanged()
        {
            // A null property name is the data binding convention for "all properties changed", so
            // bound views re-read every property of this item.
            OnPropertyChanged(null);
        }

        #endregion

    }
}
