/*
 * Implements an edit page for one menu item definition and its prices. Init fixes the
 * revenue-center id, builds the print-class choices and copies the selected database record into a
 * MenuItemData plus separate Amount arrays that the page binds to. Property setters change only
 * that in-memory copy and raise change notifications. The availability flags reset each other and
 * the special count. On OK, or on a confirmed cancel when the copy differs from a fresh database
 * read, Save copies the Amount values back, then updates the definition in place or creates a
 * revenue-center copy through the posting interface, and finally applies pending local database
 * updates.
 */
namespace Elmetor.Ops.Operations.MenuItem
{
    using System;
    using System.Collections.Generic;
    using Elmetor.TotalsPosting;
    using Elmetor.LES.EGateway;
    using Elmetor.PosCore.Common;
    using Elmetor.PosCore.Common.Classes;
    using System.Collections.ObjectModel;
    using Elmetor.PosCore.DataStore.DbRecords;
    using System.Text;
    using Elmetor.Ops.Communications;
    using Elmetor.PosCore.DataStore.DbRecords.DbKey;

    internal class EditMenuItem : BaseOperations
    {
        #region Data Members

        /// <summary>
        /// Revenue-center id used for every data-store read on this page; resolved once in Init,
        /// before any record is loaded.
        /// </summary>
        private int m_RevCtrId = 0;
        
        /// <summary>
        /// Bound surcharge amount; the page edits this object, and its value reaches
        /// m_MenuItemData.Surcharge only when ReadSurchargeAndTareWeight runs during Save.
        /// </summary>
        private Amount m_Surcharge;
        
        /// <summary>
        /// Bound tare weight, created as a weight Amount; it is copied back to m_MenuItemData only
        /// in Save.
        /// </summary>
        private Amount m_TareWeight;
        
        /// <summary>
        /// Eight price slots indexed like MenuItemPriceList; unused slots hold zero amounts.
        /// </summary>
        private Amount[] m_Prices;

        /// <summary>
        /// Eight prep-cost slots, kept parallel to m_Prices and MenuItemPriceList.
        /// </summary>
        private Amount[] m_PrepCosts;

        /// <summary>
        /// True for each of the eight slots that was filled from a database price row; the other
        /// slots stay false.
        /// </summary>
        private bool[] m_PricesVisibility;

        /// <summary>
        /// Set while loading: true when the definition belongs to this revenue center's hierarchy
        /// or the role may edit the original definition.
        /// </summary>
        private bool m_ShowMenuItemAvailabilitySetting = false;

        /// <summary>
        /// Working copy that setters change and that Save serializes; it stays null if no
        /// definition could be found.
        /// </summary>
        private MenuItemData m_MenuItemData;
        
        private MenuItemInfo m_MenuItemInfo;
        
        /// <summary>
        /// Selection page that opened this editor; the selected list row is read from it and
        /// refreshed through it, and it is flagged after a successful save.
        /// </summary>
        private SelectMenuItem m_SelectMenuItem = null;

        private ObservableCollection<OpsSelectionEntry> m_MenuItemPrintClassList;

        #endregion Data Members

        #region Constructors

        /// <summary>
        /// Only stores the arguments; nothing is loaded until Init runs.
        /// </summary>
        public EditMenuItem( MenuItemInfo menuItemInfo, SelectMenuItem selectMenuItem )
        {
            m_SelectMenuItem = selectMenuItem;
            m_MenuItemInfo = menuItemInfo;
        }

        #endregion Constructors

        #region BaseOperations 

        /// <summary>
        /// Order matters: m_RevCtrId must be final before the print classes and the menu item data
        /// are read, because both reads are scoped by it.
        /// </summary>
        public override void Init()
        {
            base.Init();
            // Get correct Rvc
            if ((m_SelectMenuItem != null) && (m_SelectMenuItem.MenuItemList != null) && (m_SelectMenuItem.MenuItemList.Filter != null))
            {
                // The selection list's filter takes precedence over the workstation's revenue
                // center.
                m_RevCtrId = m_SelectMenuItem.MenuItemList.Filter.RevCtrId;
            }
            if (m_RevCtrId <= 0) // If other means did not provide, use the current workstation Rvc Id.
            {
                m_RevCtrId = (int)(OP.CurrentWsRvcId);
            }

            // Print classes load first; SetMenuItemData does not depend on them, but both need the
            // resolved m_RevCtrId.
            SetMenuItemPrintClassList();
            SetMenuItemData();
        }

        #endregion BaseOperations 

        #region Properties

        public override string SystemTemplate
        {
            get
            {
                return "Operations.MenuItem.EditMenuItem";
            }
        }

        public override string Title
        {
            get
            {
                return OP.Text.GetString(OpsText.EEditMenuItemIds.OPS_EDIT_MENU_ITEM_TITLE, OP.CurrentLangId);
            }
        }
        
        /// <summary>
        /// Each of the simple properties below writes straight into m_MenuItemData and raises
        /// PropertyChanged only when the value actually changes, so rebinding the same value sends
        /// no notification.
        /// </summary>
        public int MenuItemMasterObjNumber
        {
            get
            {
                return m_MenuItemData.MenuItemMasterObjectNumber;
            }
            set
            {
                if (m_MenuItemData.MenuItemMasterObjectNumber != value)
                {
                    m_MenuItemData.MenuItemMasterObjectNumber = value;
                    OnPropertyChanged("MenuItemMasterObjNumber");
                }
            }
        }

        public int SequenceNumber
        {
            get
            {
                return m_MenuItemData.SequenceNumber;
            }
            set
            {
                if (m_MenuItemData.SequenceNumber != value)
                {
                    m_MenuItemData.SequenceNumber = value;
                    OnPropertyChanged("SequenceNumber");
                }
            }
        }

        public string FirstName
        {
            get
            {
                return m_MenuItemData.FirstName;
            }
            set
            {
                // The comparison calls Equals on the current name, so it expects the loaded text
                // to be a string; a change is noticed only when the text differs by ordinal value.
                if (m_MenuItemData.FirstName.Equals(value) == false)
                {
                    m_MenuItemData.FirstName = value;
                    OnPropertyChanged("FirstName");
                }
            }
        }

        public string SecondName
        {
            get
            {
                return m_MenuItemData.SecondName;
            }
            set
            {
                if (m_MenuItemData.SecondName.Equals(value) == false)
                {
                    m_MenuItemData.SecondName = value;
                    OnPropertyChanged("SecondName");
                }
            }
        }

        public int MenuItemClassObjectNumber
        {
            get
            {
                return m_MenuItemData.MenuItemClassObjectNumber;
            }
            set
            {
                if (m_MenuItemData.MenuItemClassObjectNumber != value)
                {
                    m_MenuItemData.MenuItemClassObjectNumber = value;
                    OnPropertyChanged("MenuItemClassObjectNumber");
                }
            }
        }

        public string LongDescriptor
        {
            get
            {
                return m_MenuItemData.LongDescriptor;
            }
            set
            {
                if (m_MenuItemData.LongDescriptor.Equals(value) == false)
                {
                    m_MenuItemData.LongDescriptor = value;
                    OnPropertyChanged("LongDescriptor");
                }
            }
        }

        public int MenuItemPrintClassObjectNumber
        {
            get
            {
                return m_MenuItemData.MenuItemPrintClassObjectNumber;
            }
            set
            {
                if (m_MenuItemData.MenuItemPrintClassObjectNumber != value)
                {
                    m_MenuItemData.MenuItemPrintClassObjectNumber = value;
                    OnPropertyChanged("MenuItemPrintClassObjectNumber");
                }
            }
        }

        public int SLUIndex
        {
            get
            {
                return m_MenuItemData.SLUIndex;
            }
            set
            {
                if (m_MenuItemData.SLUIndex != value)
                {
                    m_MenuItemData.SLUIndex = value;
                    OnPropertyChanged("SLUIndex");
                }
            }
        }

        /// <summary>
        /// Read-only reference; the page changes the Amount's Value, not the reference, so IsDirty
        /// and Save see the edit through m_TareWeight.
        /// </summary>
        public Amount TareWeight
        {
            get { return m_TareWeight; }
        }

        public Amount Surcharge
        {
            get { return m_Surcharge; }
        }

        public int SluSortPriority
        {
            get
            {
                return m_MenuItemData.SluSortPriority;
            }
            set
            {
                if (m_MenuItemData.SluSortPriority != value)
                {
                    m_MenuItemData.SluSortPriority = value;
                    OnPropertyChanged("SluSortPriority");
                }
            }
        }

        /// <summary>
        /// Availability checking and the unavailable flag cannot both be true; each setter clears
        /// the other, and both raise CanEditMenuItemAvailableCount because that derived flag reads
        /// them.
        /// </summary>
        public bool CheckMenuItemAvailability
        {
            get
            {
                return m_MenuItemData.CheckMenuItemAvailability;
            }
            set
            {
                if (m_MenuItemData.CheckMenuItemAvailability != value)
                {
                    m_MenuItemData.CheckMenuItemAvailability = value;
                    // Setting Unavailable to false through its setter does not call back into this
                    // property, so the cascade stops after one step.
                    if (m_MenuItemData.CheckMenuItemAvailability == true) // Do not let them set to unavailable and CheckAvailability both true.
                    {
                        MenuItemUnavailable = false;
                    }
                    else
                    {
                        // Turning off the check also drops any remaining count; for example, a
                        // count of 5 becomes 0.
                        SpecialCount = 0; // Clear special count
                    }
                    OnPropertyChanged("CheckMenuItemAvailability");
                    OnPropertyChanged("CanEditMenuItemAvailableCount");
                }
            }
        }

        /// <summary>
        /// When set to true, this also zeroes SpecialCount and sets CheckMenuItemAvailability to
        /// false. That setter's false branch then sets SpecialCount to 0 again, which is a no-op
        /// because of the equality guard.
        /// </summary>
        public bool MenuItemUnavailable
        {
            get
            {
                return m_MenuItemData.MenuItemUnavailable;
            }
            set
            {
                if (m_MenuItemData.MenuItemUnavailable != value)
                {
                    m_MenuItemData.MenuItemUnavailable = value;
                    if (m_MenuItemData.MenuItemUnavailable == true) // Do not let them set to unavailable and CheckAvailability both true.
                    {
                        SpecialCount = 0; // Clear special count
                        CheckMenuItemAvailability = false;
                    }
                    OnPropertyChanged("MenuItemUnavailable");
                    OnPropertyChanged("CanEditMenuItemAvailableCount");
                }
            }
        }

        /// <summary>
        /// Remaining count for an item whose availability is checked; the availability setters
        /// reset it to 0.
        /// </summary>
        public int SpecialCount
        {
            get
            {
                return m_MenuItemData.SpecialCount;
            }
            set
            {
                if (m_MenuItemData.SpecialCount != value)
                {
                    m_MenuItemData.SpecialCount = value;
                    OnPropertyChanged("SpecialCount");
                }
            }
        }

        /// <summary>
        /// Gets or sets the KDS prep time minutes property which is a bound property.
        /// </summary>
        public decimal KdsPrepMinutes
        {
            get
            {
                return m_MenuItemData.KdsPrepMinutes;
            }
            set
            {
                // The minutes, seconds and sign are stored separately; IsDirty rebuilds the same
                // three values from the record's signed seconds to compare them.
                if (m_MenuItemData.KdsPrepMinutes != value)
                {
                    m_MenuItemData.KdsPrepMinutes = value;
                    OnPropertyChanged("KdsPrepMinutes");
                }
            }
        }

        /// <summary>
        /// Gets or sets the KDS prep time seconds property which is a bound property.
        /// </summary>
        public decimal KdsPrepSeconds
        {
            get
            {
                return m_MenuItemData.KdsPrepSeconds;
            }
            set
            {
                if (m_MenuItemData.KdsPrepSeconds != value)
                {
                    m_MenuItemData.KdsPrepSeconds = value;
                    OnPropertyChanged("KdsPrepSeconds");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the KDS prep time property is negative or not.
        /// </summary>
        public bool IsKdsPrepTimeNegative
        {
            get
            {
                return m_MenuItemData.IsKdsPrepTimeNegative;
            }
            set
            {
                if (m_MenuItemData.IsKdsPrepTimeNegative != value)
                {
                    m_MenuItemData.IsKdsPrepTimeNegative = value;
                    OnPropertyChanged("IsKdsPrepTimeNegative");
                }
            }
        }

        /// <summary>
        /// The page edits the Amount objects inside this array; the array is null until a price
        /// list has been read.
        /// </summary>
        public Amount[] Prices
        {
            get { return m_Prices; }
        }

        public Amount[] PrepCosts
        {
            get { return m_PrepCosts; }
        }

        /// <summary>
        /// Always eight entries once loaded; entries beyond the stored rows have a MenuItemPriceID
        /// of zero.
        /// </summary>
        public List<MenuItemPrice> MenuItemPriceList
        {
            get
            {
                return m_MenuItemData.MenuItemPriceList;
            }
        }

        public ObservableCollection<OpsSelectionEntry> MenuItemPrintClassList
        {
            get { return m_MenuItemPrintClassList; }
        }

        /// <summary>
        /// Lets the page hide slots that had no stored price row.
        /// </summary>
        public bool[] PricesVisibility
        {
            get { return m_PricesVisibility; }
        }

        /// <summary>
        /// Checks privilege to edit menu item definition.
        /// </summary>
        public bool CanEditMenuItemDefinition
        {
            get
            {
                return RolePrivilegeSet.EditMenuItemDefinition;
            }
        }

        /// <summary>
        /// Checks privileges to edit Menu Item Definition Names and Class
        /// </summary>
        public bool CanEditDefNamesAndClasses
        {
            get
            {
                return RolePrivilegeSet.EditMenuItemDefinition && RolePrivilegeSet.EditMiDefNamesClass;
            }
        }

        /// <summary>
        /// Checks privilege to edit menu item price.
        /// </summary>
        public bool CanEditMenuItemPrices
        {
            get
            {
                return RolePrivilegeSet.EditMenuItemPrice;
            }
        }

        /// <summary>
        /// Checks privilege to edit menu item prep costs.
        /// </summary>
        public bool CanEditMenuItemPrepCosts
        {
            get
            {
                return RolePrivilegeSet.EditMenuItemPrepCost;
            }
        }

        /// <summary>
        /// Checks privilege to edit menu item availability.
        /// </summary>
        public bool CanEditMenuItemAvailability
        {
            get
            {
                // Only sequence number 1 of a menu item can have its availability changed,
                // whatever privileges the role has.
                return RolePrivilegeSet.ChangeMenuItemAvailability && (m_MenuItemData.SequenceNumber == 1);
            }
        }
        
        /// <summary>
        /// Checks privilege to edit menu item available count.
        /// </summary>
        public bool CanEditMenuItemAvailableCount
        {
            get
            {
                // The count is editable only while availability is checked and the item is not
                // marked unavailable; for example, Check=true with Unavailable=false gives true
                // when the privilege and the sequence rule also hold.
                return CanEditMenuItemAvailability && this.CheckMenuItemAvailability && !this.MenuItemUnavailable;
            }
        }

        /// <summary>
        /// Fixed at load time; the value is not recalculated when properties change.
        /// </summary>
        public bool ShowMenuItemAvailabilitySetting
        {
            get
            {
                return m_ShowMenuItemAvailabilitySetting;
            }
        }

        #endregion Properties

        #region Commands

        /// <summary>
        /// Commands other than OK and Cancel are ignored and reported as Success.
        /// </summary>
        public override CommandResult HandleCommand(OpsCommand command)
        {
            switch (command.Command)
            {
                case OpsCommandType.DialogOk:
                    // OK returns the save result without closing the page; a failed or cancelled
                    // save leaves the editor open.
                    return Save();

                // Cancel may still save, but only if a fresh database read differs from the edits
                // and the user confirms.
                case OpsCommandType.DialogCancel:
                    // Ask to save if dirty
                    CheckToSave();
                    
                    // make sure we're still displaying good data; the MenuItemDefinition record may have changed as a result of the save, 
                    // the CheckToSave, or a MenuItemDefinitionNotification.
                    if ((OP != null) && (m_SelectMenuItem != null) && (m_SelectMenuItem.MenuItemList != null) && (m_SelectMenuItem.SelectedMenuItemIndex >= 0) && (m_SelectMenuItem.SelectedMenuItemIndex < m_SelectMenuItem.MenuItemList.Count))
                    {  
                        // Reloads the selected row's definition so the list shows what the data
                        // store now holds, whether or not anything was saved.
                        m_SelectMenuItem.MenuItemList.UpdateSelectedMenuItemDef(m_SelectMenuItem.SelectedMenuItemIndex);
                    }
                    ClosePage();
                    break;

                default:
                    break;
            }

            return CommandResult.Success;
        }

        #endregion Commands

        #region Private Methods

        /// <summary>
        /// Prefers the definition currently selected in the list and falls back to the one passed
        /// in MenuItemInfo; if neither exists, the overload below leaves m_MenuItemData null.
        /// </summary>
        private void SetMenuItemData()
        {
            DbMenuItemDefinition menuItemDefinition = null;

            if (OP != null && m_SelectMenuItem != null && m_SelectMenuItem.MenuItemList != null && m_SelectMenuItem.SelectedMenuItemIndex >= 0 && m_SelectMenuItem.SelectedMenuItemIndex < m_SelectMenuItem.MenuItemList.Count)
            {
                // The index check above guards this call against an empty list or a stale
                // selection index.
                menuItemDefinition = m_SelectMenuItem.MenuItemList.GetSelectedMenuItemDef(m_SelectMenuItem.SelectedMenuItemIndex);
            }

            if (menuItemDefinition == null && m_MenuItemInfo != null)
            {
                menuItemDefinition = m_MenuItemInfo.MenuItemDefinition;
            }

            SetMenuItemData(menuItemDefinition);
        }
        
        /// <summary>
        /// Builds a new MenuItemData from the record, so edits from any earlier load are discarded;
        /// a null record changes nothing.
        /// </summary>
        private void SetMenuItemData( Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDefinition def )
        {
            if (def != null)
            {
                m_MenuItemData = new MenuItemData();

                m_MenuItemData.MenuItemDefID = (long)def.MenuItemDefID;
                // The record stores the master id, while the page shows the master's object
                // number, so it is looked up here.
                m_MenuItemData.MenuItemMasterObjectNumber = OP.DataStore.ReadMenuItemMasterObjNumByIDCached(def.MenuItemMasterID);
                m_MenuItemData.HierStrucID = (long)def.HierStrucID;

                // Stays 0 when no language has object number 1.
                m_MenuItemData.DefaultLangId = 0;
                foreach (DbLanguageInformation langInfo in OP.DataStore.ReadLanguageInformation())
                {
                    if (langInfo.ObjectNumber == 1) // Object Number 1 is the default language.
                    {
                        m_MenuItemData.DefaultLangId = (int)langInfo.LangID;
                        break;
                    }
                }

                // Names and the descriptor are read in the operator's current language; IsDirty
                // reads them with the same arguments so that the comparison matches.
                m_MenuItemData.LangId = OP.CurrentLangId;
                m_MenuItemData.SequenceNumber = def.SequenceNum;

                m_MenuItemData.FirstName = def.Name1.GetText(m_MenuItemData.LangId, true);
                m_MenuItemData.FirstNameStringNumberID = def.Name1.StringNumberID;

                m_MenuItemData.SecondName = def.Name2.GetText(m_MenuItemData.LangId, true);
                m_MenuItemData.SecondNameStringNumberID = def.Name2.StringNumberID;

                m_MenuItemData.LongDescriptor = def.LongDescriptor.GetText(m_MenuItemData.LangId, true);
                m_MenuItemData.LongDescriptorStringNumberID = def.LongDescriptor.StringNumberID;

                m_MenuItemData.MenuItemClassObjectNumber = def.MenuItemClassObjNum;
                m_MenuItemData.MenuItemPrintClassObjectNumber = def.PrintClassObjNum;

                m_MenuItemData.MenuItemMasterID = (long)def.MenuItemMasterID;

                m_MenuItemData.CheckMenuItemAvailability = def.CheckAvailability;
                m_MenuItemData.MenuItemUnavailable = def.OutOfMenuItem;
                m_MenuItemData.SpecialCount = def.SpecialCount;

                m_MenuItemData.SLUIndex = def.SluIndex;

                m_MenuItemData.TareWeight = def.Tare;
                // The tare gets a weight-formatted Amount, while the surcharge below uses the
                // currency's decimal places.
                m_TareWeight = new Amount(def.Tare, isWeight: true, numberFormatInfo: OP.OpsNumberFormatInfo);

                m_MenuItemData.Surcharge = def.Surcharge;
                // The raw values are also stored in m_MenuItemData, but the bound Amounts are what
                // Save copies back.
                m_Surcharge = new Amount(def.Surcharge, OP.OpsContext.CurrentCurrencyDp, OP.OpsNumberFormatInfo);

                m_MenuItemData.SluSortPriority = def.SluSort;
                m_MenuItemData.HierStrucID = (long)def.HierStrucID;

                m_MenuItemData.MainLevel = def.MainLevels.ToString();
                m_MenuItemData.SubLevel = def.SubLevels.ToString();

                // KDS Prep Time fields
                int prepTime = (int)def.PrepTime;
                // The sign is taken from the text form because the minutes and seconds are stored
                // as absolute values. With SecondsPerMinute at 60, a stored -95 gives minutes 1,
                // seconds 35 and the negative flag true; -30 gives minutes 0, so the flag is the
                // only trace of the sign.
                string strPrepTime = prepTime.ToString();
                m_MenuItemData.IsKdsPrepTimeNegative = !StringUtils.IsEmpty(strPrepTime) && strPrepTime[0] == '-';
                // Integer division and remainder truncate toward zero, so both parts carry the
                // same sign before Math.Abs removes it.
                m_MenuItemData.KdsPrepMinutes = Math.Abs(prepTime / PrepTimeConstants.SecondsPerMinute);
                m_MenuItemData.KdsPrepSeconds = Math.Abs(prepTime % PrepTimeConstants.SecondsPerMinute);
                // The availability setting is shown when the definition lives at this revenue
                // center's hierarchy node, or when the role may edit the original definition even
                // though it sits elsewhere.
                if ((m_MenuItemData.HierStrucID == OP.DataStore.RevCtrID_To_HierStrucID(m_RevCtrId)) || 
                    RolePrivilegeSet.EditOriginalMenuItemDefinition)
                {
                    m_ShowMenuItemAvailabilitySetting = true;
                }
                else
                {
                    m_ShowMenuItemAvailabilitySetting = false;
                }

                // Get up to 8 prices from DB.
                List<DbMenuItemPrice> dbPriceList = OP.DataStore.ReadMenuItemPricesByDef(m_RevCtrId, def.MenuItemDefID);
                // If the price read returns null, the price list and the arrays are not rebuilt
                // and keep their earlier values, or null on a first load.
                if (dbPriceList != null)
                {
                    m_MenuItemData.MenuItemPriceList = new List<MenuItemPrice>();
                    // The eight slots are fixed; rows past the eighth are ignored. For example,
                    // three rows fill slots 0 to 2 and mark them visible, while slots 3 to 7 stay
                    // hidden with zero amounts.
                    m_PricesVisibility = new bool[8];
                    m_Prices = new Amount[8];
                    m_PrepCosts = new Amount[8];
                    for (int i = 0; i < 8; i++)
                    {
                        MenuItemPrice price = new MenuItemPrice();
                        m_Prices[i] = new Amount(decimal.Zero, OP.OpsContext.CurrentCurrencyDp, OP.OpsNumberFormatInfo);
                        m_PrepCosts[i] = new Amount(decimal.Zero, OP.OpsContext.CurrentCurrencyDp, OP.OpsNumberFormatInfo);
                        // Slots without a row keep a default MenuItemPrice whose id is 0, which
                        // CheckMenuItemPrices skips.
                        if (dbPriceList.Count > i)
                        {
                            DbMenuItemPrice dbPrice = dbPriceList[i];
                            price.MenuItemPriceID = (long)dbPrice.MenuItemPriceID;
                            price.SequenceNum = dbPrice.SequenceNum;
                            price.Price = dbPrice.Price;
                            price.PrepCost = dbPrice.PrepCost;
                            price.HierStrucID = (long)dbPrice.HierStrucID;

                            // Set Visibility (If there is a price set, we need to show it.)
                            m_PricesVisibility[i] = true;
                            m_Prices[i].Value = dbPrice.Price;
                            m_PrepCosts[i].Value = dbPrice.PrepCost;
                        }
                        // Every slot is added, so the list's indices always line up with m_Prices
                        // and m_PrepCosts.
                        m_MenuItemData.MenuItemPriceList.Add(price);
                    }
                }
            }
        }
       
        /// <summary>
        /// Each entry pairs the print class object number with its name in the current language and
        /// its id; a null result leaves an empty list.
        /// </summary>
        private void SetMenuItemPrintClassList()
        {
            m_MenuItemPrintClassList = new ObservableCollection<OpsSelectionEntry>();
            // Print classes are read for the resolved revenue center.
            List<DbPrintClass> printClasses = OP.DataStore.ReadAllPrintClasses(m_RevCtrId);
            if (printClasses != null)
            {
                foreach (DbPrintClass printClass in printClasses)
                {
                    m_MenuItemPrintClassList.Add(new OpsSelectionEntry(
                                                     printClass.ObjectNumber,
                                                     printClass.Name.GetText(OP.CurrentLangId),
                                                     printClass.PrintClassID));
                }
            }
        }

        /// <summary>
        /// The user is asked only when something differs; declining discards the edits, because the
        /// page closes after this call.
        /// </summary>
        private void CheckToSave()
        {
            if (IsDirty() && OP.AskQuestion(OpsText.ESelectMenuItemIds.OPS_SAVE_PRICE_EDIT))
            {
                Save();
            }
        }
        
        /// <summary>
        /// A null working copy means nothing was loaded, so there is nothing to save.
        /// </summary>
        private bool IsDirty()
        {
            if (m_MenuItemData == null)
            {
                return false;
            }

            // Definition fields are checked first; price rows are read from the store only if the
            // definition matches.
            return (CheckMenuItemDefinition(m_MenuItemData) || CheckMenuItemPrices(m_MenuItemData));
        }

        /// <summary>
        /// Compares the working copy against a fresh database read rather than against a snapshot
        /// taken at load time, so a record changed elsewhere also counts as a difference. A missing
        /// record reports no change.
        /// </summary>
        private bool CheckMenuItemDefinition( MenuItemData miData )
        {
            DbMenuItemDefinition def = null;

            if (OP != null)
            {
                // The record is read again for this revenue center by its definition id.
                def = OP.DataStore.ReadMenuItemDefinitionByID(m_RevCtrId, new MenuItemDefID(miData.MenuItemDefID));
            }

            if (def == null)
            {
                return false;
            }
            
            // A null edited name counts as unchanged; otherwise the text is compared in the same
            // language used when loading.
            if (miData.FirstName != null && (def.Name1.GetText(miData.LangId, true).Equals(miData.FirstName) == false))
            {
                return true;
            }

            if (miData.SecondName != null && (def.Name2.GetText(miData.LangId, true).Equals(miData.SecondName) == false))
            {
                return true;
            }

            if (miData.LongDescriptor != null && (def.LongDescriptor.GetText(miData.LangId, true).Equals(miData.LongDescriptor) == false))
            {
                return true;
            }

            if (miData.MenuItemClassObjectNumber != def.MenuItemClassObjNum)
            {
                return true;
            }

            if (miData.MenuItemPrintClassObjectNumber != def.PrintClassObjNum)
            {
                return true;
            }

            // KDS Prep Time
            int prepTime = (int)def.PrepTime;
            // The stored prep time is split the same way as in SetMenuItemData, so an unedited
            // value compares equal.
            string strPrepTime = prepTime.ToString();
            bool isKdsPrepTimeNegative = (!StringUtils.IsEmpty(strPrepTime) && strPrepTime[0] == '-');
            decimal kdsPrepMinutes = Math.Abs(prepTime / PrepTimeConstants.SecondsPerMinute);
            decimal kdsPrepSeconds = Math.Abs(prepTime % PrepTimeConstants.SecondsPerMinute);
            if (miData.KdsPrepMinutes != kdsPrepMinutes)
            {
                return true;
            }

            if (miData.KdsPrepSeconds != kdsPrepSeconds)
            {
                return true;
            }

            if (miData.IsKdsPrepTimeNegative != isKdsPrepTimeNegative)
            {
                return true;
            }

            if (miData.SLUIndex != def.SluIndex)
            {
                return true;
            }

            if (miData.SluSortPriority != def.SluSort)
            {
                return true;
            }

            // Tare and surcharge are compared through the bound Amounts, because m_MenuItemData
            // holds the edited values only after Save copies them.
            if (m_TareWeight != null && (m_TareWeight.Value != def.Tare))
            {
                return true;
            }

            if (m_Surcharge != null && (m_Surcharge.Value != def.Surcharge))
            {
                return true;
            }

            if (miData.MenuItemUnavailable != def.OutOfMenuItem)
            {
                return true;
            }

            if (miData.CheckMenuItemAvailability != def.CheckAvailability)
            {
                return true;
            }

            if (miData.SpecialCount != def.SpecialCount)
            {
                return true;
            }

            // All fields matched.
            return false;
        }

        /// <summary>
        /// Only slots backed by a stored row (id not 0) are compared, each against a fresh read;
        /// edits typed into a hidden, row-less slot are not counted as a change.
        /// </summary>
        private bool CheckMenuItemPrices( MenuItemData miData )
        {
            if (miData.MenuItemPriceList != null)
            {
                for (int i = 0; i < miData.MenuItemPriceList.Count; i++)
                {
                    MenuItemPrice price = miData.MenuItemPriceList[i];
                    // Padded slots created in SetMenuItemData have id 0 and are skipped.
                    if (price.MenuItemPriceID != 0)
                    {
                        DbMenuItemPrice dbPrice = OP.DataStore.ReadMenuItemPriceByID(m_RevCtrId, new MenuItemPriceID(price.MenuItemPriceID));
                        if (dbPrice != null)
                        {
                            // The bounds check keeps the list index in range of the arrays; both
                            // have eight entries when loaded together.
                            if (m_Prices != null && m_Prices.Length > i && m_Prices[i].Value != dbPrice.Price)
                            {
                                return true;
                            }
                            if (m_PrepCosts != null && m_PrepCosts.Length > i && m_PrepCosts[i].Value != dbPrice.PrepCost)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns Success when there is no working copy. Otherwise it returns the cancel or
        /// failure result of the level check or of the posting step, and Success after local
        /// updates have been applied.
        /// </summary>
        private CommandResult Save()
        {
            if (m_MenuItemData != null)
            {
                CLogger logger = 
                    new CLogger("Update Menu Item Definition and Prices");

                // The bound Amounts are copied into m_MenuItemData first, because the posting
                // calls serialize m_MenuItemData.
                ReadSurchargeAndTareWeight();
                ReadPrices();

                // Updates only from the original RVC should be considered as the primary menu item definition.
                // If this is not he case, then we need to add a new menu item def rather than updating.
                if (m_MenuItemData.HierStrucID != OP.DataStore.RevCtrID_To_HierStrucID(m_RevCtrId))
                {
                    // A definition from another hierarchy node is updated in place only with the
                    // privilege; without it, a new definition is created for this revenue center.
                    if (RolePrivilegeSet.EditOriginalMenuItemDefinition)
                    {
                        m_MenuItemData.EditOriginalMenuItemDef = true;
                    }
                    else
                    {
                        m_MenuItemData.EditOriginalMenuItemDef = false;
                    }
                }
                else
                {
                    m_MenuItemData.EditOriginalMenuItemDef = true;
                }
                // Workstation and requesting employee go out with the request.
                m_MenuItemData.WorkstationID = (int)(OP.UwsDef.WorkstationID);
                m_MenuItemData.RequestByEmployeeID = (long)(OP.EmplSession.Employee.EmployeeID);


                // The ancestor level is checked after the values were copied, so a cancelled save
                // still leaves them in m_MenuItemData. For example, a level of 3 shows the
                // restriction message and returns Cancelled.
                CommandResult result = CommandResult.Failure;

                // Clones limited to 2 levels transfer.
                if (CheckLevel() > 2)
                {
                    result = CommandResult.Cancelled;
                    OP.ShowMessage(OP.Text.GetString(OpsText.ESelectMenuItemIds.OPS_ADD_MenuItem_FAILED_2_LEVEL_RESTRICTION));
                    return result;
                }

                // EditOriginalMenuItemDef, set above, chooses between an in-place update and
                // creating a revenue-center copy.
                if (m_MenuItemData.EditOriginalMenuItemDef == true)
                {
                    result = UpdateMenuItemDefinitionAndPrices();
                }
                else
                {
                    result = AddMenuItemDefinitionAndPrices();
                }

                if (result.IsFailed)
                {
                    return result;
                }
                else
                {
                    // The queued updates are keyed by the definition's hierarchy id; for the add
                    // path, that id has already been restored to the original value.
                    OP.DataStore.AddPendingUpdate((long)m_MenuItemData.HierStrucID, "MENU_ITEM_DEFINITION");
                    OP.DataStore.AddPendingUpdate((long)m_MenuItemData.HierStrucID, "STRING_TABLE");
                    // Price rows can sit at different hierarchy nodes; each distinct node is
                    // queued once. For example, rows at nodes 10, 10 and 20 queue two price
                    // updates.
                    List<long> alreadyUpdatedPrices = new List<long>();
                    if (m_MenuItemData.MenuItemPriceList != null)
                    foreach (MenuItemPrice price in m_MenuItemData.MenuItemPriceList)
                    {
                        if (alreadyUpdatedPrices.Contains(price.HierStrucID) == false)
                        {
                            OP.DataStore.AddPendingUpdate((long)price.HierStrucID, "MENU_ITEM_PRICE");
                            alreadyUpdatedPrices.Add(price.HierStrucID);
                        }
                    }
                    // The queued updates are applied locally before the definition is read back
                    // below.
                    OP.DataStore.ApplyPendingDbUpdates();

                    // if availability, tell Totals to notify Portal if appropriate after origin menu item definition changes
                    DbMenuItemDefinition revCtrMenuItemDef = OP.DataStore.ReadMenuItemDefinitionByID(m_RevCtrId, new MenuItemDefID(m_MenuItemData.MenuItemDefID));
                    // The definition is read back for this revenue center, so the status update
                    // uses the stored result of the save.
                    if (revCtrMenuItemDef != null)
                    {
                        if (revCtrMenuItemDef.CheckAvailability || revCtrMenuItemDef.OutOfMenuItem)
                        {
                            MenuItemAvailabilityFunctions.UpdateOneMenuItemStatus(new MenuItemSummaryEntry(revCtrMenuItemDef), OP);
                        }
                    }

                    OP.LastAction = new State.Action(OP.Text, OpsText.EActionIds.OPS_ACTION_EditMenuItemSave);
                    // The flag tells the selection page to recheck availability after this edit.
                    if (m_SelectMenuItem != null)
                    {
                        // we may have just changed the availability, need to check on change in automatic mode
                        m_SelectMenuItem.m_availabilityChanged = true;
                    }
                    logger.End();
                }       
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Checks the level of the selected hierarchy.
        /// Editing disabled for more than 2 levels in a RVC.
        /// EMC Enterprise Menu Clone feature is limited to 2 levels.
        /// </summary>
        /// <returns></returns>
        private int CheckLevel()
        {
            // Ancestors of this revenue center's node come keyed and ordered by the sorted
            // dictionary. The count stops at the first key whose list holds the definition's
            // hierarchy id; if no key holds it, the count equals the number of keys. For example,
            // a match in the second key returns 2, which Save allows.
            SortedDictionary<int, List<long>> hierArchies = OP.DataStore.GetSortedAncestorHierarchies(OP.DataStore.RevCtrID_To_HierStrucID(m_RevCtrId));
            int revCtrTypeLevel = 0;
            // Find the level of VALID revCtrHierStrucId
            foreach (KeyValuePair<int, List<long>> kvPair in hierArchies)
            {
                // The counter is incremented before the test, so the first key counts as level 1.
                revCtrTypeLevel++;
                if (kvPair.Value.Contains(m_MenuItemData.HierStrucID))
                {
                    break;
                }
            }
            return revCtrTypeLevel;
        }

        /// <summary>
        /// The update goes out twice: first to the enterprise, then to check and posting or to the
        /// offline queue. The local data store is then updated. The first failing step ends the
        /// method with its result, and any exception becomes Failure.
        /// </summary>
        private CommandResult UpdateMenuItemDefinitionAndPrices()
        {
            try
            {
                Elmetor.PosCore.Common.PostingInterface posting = OP.TransactionState.PostingInterface;
                CGwObjEnvelope reqEnvelope = new CGwObjEnvelope();
                // audit trail functions in enterprise use extradata
                m_MenuItemData.CreateAuditTrailEntry = true;
                // The enterprise request carries both flags set to true; they are reset for the
                // later sends.
                m_MenuItemData.DontNotify = true;
                reqEnvelope.serializedObject = Serializer.ObjectToXml(m_MenuItemData);
                OpsLogger.LogLightFlow(() =>  
                    $"UpdateMenuItemDefinitionAndPrices: Ops updating MI in enterprise - MI hsid {m_MenuItemData.HierStrucID}, MI master id {m_MenuItemData.MenuItemMasterID} Seq {m_MenuItemData.SequenceNumber} LangId {m_MenuItemData.LangId} DefLangId {m_MenuItemData.DefaultLangId}");

                CGwObjEnvelope respEnvelope = new CGwObjEnvelope();
                // An enterprise failure is logged and returned before anything is sent to posting
                // or applied locally.
                PosCoreResult posCoreResult = posting.SendToEnterprise(EMsgTypes.CFW_EGATEWAY_MENU_ITEM_DEFINITION_UPDATE_NOTIFICATION,
                    reqEnvelope, respEnvelope);
                if (!posCoreResult.IsSuccess)
                {
                    OpsLogger.LogAlways("UpdateMenuItemDefinitionAndPrices: Error updating menu item definition and prices " + posCoreResult.ToString());
                    return new CommandResult(posCoreResult);
                }

                // the local update will have the audit trail information so there
                // is no need to audit it again.
                m_MenuItemData.CreateAuditTrailEntry = false;
                // The request is serialized again so that the posting message carries the reset
                // flags.
                m_MenuItemData.DontNotify = false;
                reqEnvelope.serializedObject = Serializer.ObjectToXml(m_MenuItemData);

                // When the application is offline, the message is queued instead of sent, and the
                // local update below still runs.
                AppOfflineInfo appOfflineInfo = new AppOfflineInfo(OP);
                if (!appOfflineInfo.IsOffline)
                {
                    posCoreResult = posting.SendToCheckAndPosting(EMsgTypes.CFW_EGATEWAY_MENU_ITEM_DEFINITION_UPDATE_NOTIFICATION,
                        reqEnvelope, respEnvelope, appOfflineInfo);
                    if (posCoreResult.IsFailed)
                    {
                        return new CommandResult(posCoreResult);
                    }
                }
                else
                {
                    // If client is offline, queue the message so that Totals can handle it
                    posting.QueueMessage(EMsgTypes.CFW_EGATEWAY_MENU_ITEM_DEFINITION_UPDATE_NOTIFICATION,
                                         reqEnvelope);
                }


                // The local update uses the same MenuItemData object that was sent.
                posCoreResult = posting.UpdateMenuItemDefinitionAndPrices(m_MenuItemData);
                if (posCoreResult.IsFailed)
                {
                    return new CommandResult(posCoreResult);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged only at detail level, and a generic Failure is returned.
                OpsLogger.LogDetailFlow(() =>
                    "UpdateMenuItemDefinitionAndPrices: Exception updating menu item definition and prices: " + ex.Message);
                return CommandResult.Failure;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Creates a copy of the definition at this revenue center's node in the enterprise, then
        /// runs the local update with the original node id. Failure handling matches
        /// UpdateMenuItemDefinitionAndPrices.
        /// </summary>
        private CommandResult AddMenuItemDefinitionAndPrices()
        {
            try
            {
                Elmetor.PosCore.Common.PostingInterface posting = OP.TransactionState.PostingInterface;

                // The original id is saved first because the next steps overwrite HierStrucID for
                // the enterprise request.
                long origHierStrucID = m_MenuItemData.HierStrucID; // store for local database update after enterprise update.
                CGwObjEnvelope reqEnvelope = new CGwObjEnvelope();

                // audit trail functions in enterprise use extradata
                m_MenuItemData.CreateAuditTrailEntry = true;
                m_MenuItemData.DontNotify = true;
                // The create request names this revenue center's node as the owner of the new
                // definition.
                m_MenuItemData.HierStrucID = OP.DataStore.RevCtrID_To_HierStrucID(m_RevCtrId); // Enterprise Def MI in posting part
                
                reqEnvelope.serializedObject = Serializer.ObjectToXml(m_MenuItemData);

                OpsLogger.LogLightFlow(() =>
                    $"AddMenuItemDefinitionAndPrices: Ops creating new RVC MI in enterprise - Prop hsid {origHierStrucID} RVC hsid {m_MenuItemData.HierStrucID}, MI master id {m_MenuItemData.MenuItemMasterID} Seq {m_MenuItemData.SequenceNumber} LangId {m_MenuItemData.LangId} DefLangId {m_MenuItemData.DefaultLangId}");

                CGwObjEnvelope respEnvelope = new CGwObjEnvelope();
                // If the enterprise call fails, HierStrucID is not restored and still holds the
                // revenue center's node.
                PosCoreResult posCoreResult = posting.SendToEnterprise(EMsgTypes.CFW_EGATEWAY_MENU_ITEM_DEFINITION_CREATE_NOTIFICATION,
                    reqEnvelope, respEnvelope);
                if (!posCoreResult.IsSuccess)
                {
                    OpsLogger.LogAlways("AddMenuItemDefinitionAndPrices: Error adding menu item definition and prices " + posCoreResult.ToString());
                    return new CommandResult(posCoreResult);
                }

                // Now do the local update
                // but remove audit trail functions since it was already held in enterprise
                m_MenuItemData.CreateAuditTrailEntry = false;
                // The original node id is restored, and Save then uses it to queue the pending
                // definition updates.
                m_MenuItemData.HierStrucID = origHierStrucID; // Reset local database rev ctr
                posCoreResult = posting.UpdateMenuItemDefinitionAndPrices(m_MenuItemData);
                if (posCoreResult.IsFailed)
                {
                    return new CommandResult(posCoreResult);
                }
            }
            catch (Exception ex)
            {
                // Like the update path, an exception yields Failure and only a detail-level log
                // entry.
                OpsLogger.LogDetailFlow(() =>
                    "AddMenuItemDefinitionAndPrices: Exception adding menu item definition and prices: " + ex.Message);
                return CommandResult.Failure;
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Copies the surcharge and tare weight to this.m_menuItemData
        /// We removed the binding in the UI to work around the ... checking a scaling factor.
        /// </summary>
        private void ReadSurchargeAndTareWeight()
        {
            // A null Amount leaves the loaded value in m_MenuItemData unchanged.
            if (m_Surcharge != null)
            {
                m_MenuItemData.Surcharge = m_Surcharge.Value;
            }
            if (m_TareWeight != null)
            {
                m_MenuItemData.TareWeight = m_TareWeight.Value;
            }
        }

        /// <summary>
        /// Copies the prices to the m_menuItemData.
        /// We removed the binding in the UI to work around the ... checking a scaling factor.
        /// </summary>
        private void ReadPrices()
        {
            // Without a price list there is nothing to copy; this happens when the price read
            // returned null at load time.
            if (m_MenuItemData.MenuItemPriceList == null)
            {
                return;
            }

            // All eight slots are copied, including the padded ones with id 0, so the serialized
            // list carries whatever values are in those slots.
            for (int i = 0; i < m_MenuItemData.MenuItemPriceList.Count; i++)
            {
                if (m_Prices != null && m_Prices.Length > i)
                {
                    m_MenuItemData.MenuItemPriceList[i].Price = m_Prices[i].Value;
                }

                if (m_PrepCosts != null && m_PrepCosts.Length > i)
                {
                    m_MenuItemData.MenuItemPriceList[i].PrepCost = m_PrepCosts[i].Value;
                }
            }
        }

        #endregion Private Methods
    }
}
