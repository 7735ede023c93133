/*
 * Shows a filterable list of menu items for a revenue center and opens the follow-on page chosen
 * at construction: the availability editor, the menu item editor, or a barcode page that receives
 * the chosen item. On Ok the selected row is turned into a MenuItemInfo and a child page is
 * opened. The availability editor shares this page's list and index and reports back through
 * m_availabilityChanged and ChangedMenuItemDefIDs. On Cancel or Close the page raises Closing,
 * closes, and flags the menu item summaries as changed if any availability was saved. It can also
 * clear availability settings for all items, first at the gateway when online, then locally.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Elmetor.LES.EGateway;
using Elmetor.Portability;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.Operations.MenuItem
{
    internal class SelectMenuItem : BaseOperations
    {
        #region Constructors

        /// <summary>
        /// Uses op.CurrentWsRvcId as the revenue center and no parent. Using EditBarcode as the
        /// next page needs the parent passed through the other constructor.
        /// </summary>
        public SelectMenuItem(OpsProcessor op, NextPageType nextPage, MenuItemInfoListType displayType)
        {
            Initialize(op, nextPage, displayType, (int)op.CurrentWsRvcId, null);
        }

        public SelectMenuItem(OpsProcessor op, NextPageType nextPage, MenuItemInfoListType displayType, int revCtrId, BaseOperations parent)
        {
            Initialize(op, nextPage, displayType, revCtrId, parent);
        }
        #endregion

        #region Functions
        #region public

        /// <summary>
        /// Runs when this page becomes active again, such as after a child editor closes, so the
        /// list is refreshed to show saved changes.
        /// </summary>
        public override void Reactivated()
        {
            base.Reactivated();

            m_MenuItemList.Refresh();
            OnPropertyChanged("MenuItemListChanged");
        }

        /// <summary>
        /// Raises change notifications only on filtered items whose ids a child page recorded. It
        /// then drops the set, so a repeat call does nothing until the next Ok creates a new one.
        /// </summary>
        private void RefreshChangedItems()
        {
            if (ChangedMenuItemDefIDs != null && ChangedMenuItemDefIDs.Count > 0)
            {
                foreach (MenuItemInfo mi in MenuItemList.FilteredList)
                {
                    if (ChangedMenuItemDefIDs.Contains(mi.MenuItemDefId))
                    {
                        mi.AllPropertiesChanged();
                    }
                }

                ChangedMenuItemDefIDs = null;
            }
        }

        public override string SystemTemplate
        {
            get
            {
                if (UseLegacy)
                {
                    return "Operations.MenuItem.SelectMenuItemLegacy";
                }

                return "Operations.MenuItem.SelectMenuItem";
            }
        }

        /// <summary>
        /// In the legacy layout the header is joined with the next page's header as "{0}: {1}".
        /// Outside legacy, UseLegacy guarantees that NextPage is EditMenuItemAvailability, so that
        /// case always matches. Any next page not listed falls through to the plain header.
        /// </summary>
        public override string Title
        {
            get
            {
                if (UseLegacy)
                {
                    switch (NextPage)
                    {
                        case NextPageType.EditMenuItem:
                            return StringUtils.SafeStringFormat("{0}: {1}", 
                                OP.Text.GetString(OpsText.ESelectMenuItemIds.Header, OP.CurrentLangId), 
                                OP.Text.GetString(Elmetor.Ops.OpsText.EEditMenuItemIds.Header, OP.CurrentLangId));

                        case NextPageType.EditMenuItemAvailability:
                            return StringUtils.SafeStringFormat("{0}: {1}", 
                                OP.Text.GetString(OpsText.ESelectMenuItemIds.Header, OP.CurrentLangId), 
                                OP.Text.GetString(Elmetor.Ops.OpsText.EEditMenuItemAvailabilityIds.Header, OP.CurrentLangId));

                        case NextPageType.EditBarcode:
                            return StringUtils.SafeStringFormat("{0}: {1}", 
                                OP.Text.GetString(OpsText.ESelectMenuItemIds.Header, OP.CurrentLangId), 
                                OP.Text.GetString(Elmetor.Ops.OpsText.EEditBarcodeIds.Header, OP.CurrentLangId));
                    }
                }
                else
                {
                    switch (NextPage)
                    {
                        case NextPageType.EditMenuItemAvailability:
                            return StringUtils.SafeStringFormat("{0}", OP.Text.GetString(Elmetor.Ops.OpsText.EEditMenuItemAvailabilityIds.Header, OP.CurrentLangId));
                    }
                }

                return OP.Text.GetString(OpsText.ESelectMenuItemIds.Header, OP.CurrentLangId);
            }
        }

        /// <summary>
        /// The barcode page picks an item, so its button reads Select; every other next page edits.
        /// </summary>
        public string EditButtonText
        {
            get
            {
                switch (NextPage)
                {
                    case NextPageType.EditBarcode:
                        return OP.Text.GetString(OpsText.EPMCTEXTIds.Select, OP.CurrentLangId);

                    default:
                        return OP.Text.GetString(OpsText.EPMCTEXTIds.CBEDIT, OP.CurrentLangId);
                }
            }
        }

        public VirtualMenuItemInfoList MenuItemList
        {
            get { return m_MenuItemList; }
            set
            {
                m_MenuItemList = value;
                OnPropertyChanged("MenuItemList");
            }
        }

        /// <summary>
        /// Bound to the list selection. GetSelectedMenuItemAndOpenNewPage treats a negative value
        /// as no selection.
        /// </summary>
        public int SelectedMenuItemIndex
        {
            get { return m_SelectedIndex; }
            set
            {
                if (m_SelectedIndex != value)
                {
                    m_SelectedIndex = value;
                    OnPropertyChanged("SelectedMenuItemIndex");
                }
            }
        }

        /// <summary>
        /// Entries are built in SetDisplayOption with ids 0 to 3.
        /// </summary>
        public ObservableCollection<OpsSelectionEntry> DisplayOptionsList
        {
            get { return m_DisplayOptionsList; }
            set { m_DisplayOptionsList = value; }
        }

        public NextPageType NextPage
        {
            get { return m_NextPage; }
        }

        public bool IsNextPageEditMenuItemAvailability
        {
            get { return m_NextPage == NextPageType.EditMenuItemAvailability; }
        }

        public bool IsNextPageEditMenuItem
        {
            get { return m_NextPage == NextPageType.EditMenuItem; }
        }

        /// <summary>
        /// The revenue center choice is disabled only when picking an item for a barcode.
        /// </summary>
        public bool EnableRevenueCenter
        {
            get { return m_NextPage != NextPageType.EditBarcode; }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Handles keyboard search, Ok, closing and the named operation commands. Every path other
        /// than clearing all settings returns success.
        /// </summary>
        public override CommandResult HandleCommand(OpsCommand command)
        {
            switch (command.Command)
            {
                case OpsCommandType.PopupAlphaNumericKeyboard:
                    Elmetor.Ops.Input.AlphaRequest ar = new Ops.Input.AlphaRequest();
                    ar.Init(OP.Text, OpsText.ESelectMenuItemIds.Header,OpsText.ESelectMenuItemIds.PMSearchHint);
                    if (OP.RunRequest(ar))
                    {
                        // An empty entry leaves the current filter as it is; SearchClear is the
                        // way to reset it.
                        if (!string.IsNullOrEmpty(ar.Value))
                        {
                            MenuItemList.Filter.MenuItemName = ar.Value;
                        }
                    }

                    break;

                case OpsCommandType.DialogOk:
                    GetSelectedMenuItemAndOpenNewPage();
                    break;

                case OpsCommandType.DialogCancel:
                case OpsCommandType.Close:
                    // Closing is raised before the page closes. The summaries flag is set
                    // afterwards, and only when a child editor saved an availability change while
                    // this page was open.
                    if (Closing != null)
                    {
                        Closing(this, new EventArgs());
                    }

                    ClosePage();

                    if (m_availabilityChanged)
                    {
                        OP.OpsContext.SetMenuItemSummariesChanged();
                    }

                    break;

                case OpsCommandType.OperationCommand:
                    switch (command.Text)
                    {
                        case "ClearAvailSettingsSelectedItems":
                            break;

                        case "ClearAvailSettingsAllItems":
                            // Returns Cancelled if the user declines, or the posting failure so it
                            // can be displayed.
                            return ClearAllMenuItemAvailabilitySettings();

                        case "ExpandFilter":
                            FilterExpanded = true;
                            break;

                        case "CollapseFilter":
                            FilterExpanded = false;
                            break;

                        case "SearchClear":
                            MenuItemList.Filter.MenuItemName = String.Empty;
                            break;

                        case "SearchKeyboard":
                            SearchKeyboard();
                            break;
                    }
                    break;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// As with the alpha keyboard command, empty or null text keeps the current filter instead
        /// of clearing it.
        /// </summary>
        private void SearchKeyboard()
        {
            string text = OP.OpsContext.RequestAlphaEntry("Enter search text", "Search Menu Items");


            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            MenuItemList.Filter.MenuItemName = text;
        }

        /// <summary>
        /// Raised both by the Cancel and Close commands and by the Close override.
        /// </summary>
        public event EventHandler Closing;

        public override void Close()
        {
            if (Closing != null)
            {
                Closing(this, EventArgs.Empty);
            }
            base.Close();
        }
        public bool FilterExpanded
        {
            get { return _FilterExpanded; }
            set
            {
                if (_FilterExpanded != value)
                {
                    _FilterExpanded = value;
                    OnPropertyChanged("FilterExpanded");
                }
            }
        }
        /// <summary>
        /// Holds the ids of items saved by a child editor. It is recreated on each Ok before the
        /// child opens and set to null by RefreshChangedItems.
        /// </summary>
        public UniqueSet<long> ChangedMenuItemDefIDs;

        #endregion

        #region Helper Functions
        /// <summary>
        /// The parent is kept only when supplied. The display options are built before the list,
        /// and the list is told whether the next page is EditMenuItem.
        /// </summary>
        private void Initialize(OpsProcessor op, NextPageType nextPage, MenuItemInfoListType displayType, int revCtrId, BaseOperations parent)
        {
            OpsProcessor = op;
            m_NextPage = nextPage;
            m_DisplayType = displayType;
            m_RevCtrId = revCtrId;
            if (parent != null)
            {
                m_parent = parent;
            }
            SetDisplayOption();
            m_MenuItemList = new VirtualMenuItemInfoList(DS, m_RevCtrId, OpsContext.CurrentLangId, m_DisplayType, m_NextPage == NextPageType.EditMenuItem, op.WsDeviceType);
        }

        private void SetDisplayOption()
        {
            m_DisplayOptionsList = new ObservableCollection<OpsSelectionEntry>();

            m_DisplayOptionsList.Add(new OpsSelectionEntry(0, OP.GetOpsText(OpsText.ESelectMenuItemIds.SoldItems)));
            m_DisplayOptionsList.Add(new OpsSelectionEntry(1, OP.GetOpsText(OpsText.ESelectMenuItemIds.Unsold)));
            m_DisplayOptionsList.Add(new OpsSelectionEntry(2, OP.GetOpsText(OpsText.ESelectMenuItemIds.DisplayHidden)));
            m_DisplayOptionsList.Add(new OpsSelectionEntry(3, OP.GetOpsText(OpsText.ESelectMenuItemIds.All)));
        }

        private void GetSelectedMenuItemAndOpenNewPage()
        {
            // A new change set is created before anything else, so a child page opened from here
            // can always add to it.
            ChangedMenuItemDefIDs = new UniqueSet<long>();

            MenuItemInfo info = null;

            if (SelectedMenuItemIndex >= 0 && this.MenuItemList != null)
            {
                DbMenuItemDefinition mi = m_MenuItemList.GetSelectedMenuItemDef(m_SelectedIndex);

                if (mi == null)
                {
                    return;
                }

                // The info uses the filter's current revenue center, not the one given at
                // construction.
                info = new MenuItemInfo(mi, OP.DataStore, OP.CurrentLangId, m_MenuItemList.Filter.RevCtrId);
            }

            if (info == null)
            {
                return;
            }

            switch (m_NextPage)
            {
                case NextPageType.EditMenuItemAvailability:
                    // The editor gets this page's list and index so that its Prev and Next walk
                    // the same filtered items. It also gets this page as owner so it can report
                    // changes.
                    EditMenuItemAvailability eMiP = new EditMenuItemAvailability(SelectedMenuItemIndex, info, MenuItemList, this);
                    OpenNewPage(OP, eMiP);
                    break;

                case NextPageType.EditMenuItem:
                    EditMenuItem eMi = new Operations.MenuItem.EditMenuItem(info, this);
                    OpenNewPage(OP, eMi);
                    break;

                case NextPageType.EditBarcode:
                    // Closes this page and hands the chosen item to the parent, which must be an
                    // EditBarcode.
                    ClosePage();
                    ((EditBarcode)m_parent).MenuItemInfo = info;
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// Asks first. When online it sends the clear request to the gateway as an XML-serialized
        /// parameter inside an envelope, and a gateway failure stops before any local change. The
        /// local clear follows in both modes, then the definition file is reloaded and the
        /// in-memory list is cleared to match.
        /// </summary>
        private CommandResult ClearAllMenuItemAvailabilitySettings()
        {
            if (!OP.AskQuestion(OP.GetOpsText(OpsText.ESelectMenuItemIds.RecallMenuAvailabilityCount)))
            {
                return CommandResult.Cancelled;
            }

            PostingInterface posting = OP.TransactionState.PostingInterface;
            Communications.AppOfflineInfo oli = new Communications.AppOfflineInfo(OP);

            ClearMenuItemAvailStatusParameter req = new ClearMenuItemAvailStatusParameter();
            req.DontNotify = false;
            req.WorkstationID = (int)OP.UwsDef.WorkstationID;

            if (!oli.IsOffline)
            {
                CGwObjEnvelope reqEnv = new CGwObjEnvelope();
                reqEnv.serializedObject = Serializer.ObjectToXml(req);

                CGwObjEnvelope rspEnv = new CGwObjEnvelope();

                PosCoreResult checkResult = posting.SendToCheckAndPosting(EMsgTypes.GwClearMenuItemAvailStatusReq, reqEnv, rspEnv, oli);
                if (checkResult.IsFailed)
                {
                    return new CommandResult(checkResult); //must return to posting UI to display error message
                }
            }

            PosCoreResult result = MenuItemAvailabilityFunctions.ClearMenuItemAvailabilityStatus(OP);
            if (result.IsFailed)
            {
                return new CommandResult(result);
            }

            DbMenuItemDefinition.ReloadFile(OP.DataStore);
            m_MenuItemList.ClearAllAvailabilitySetting();

            return CommandResult.Success;
        }

        /// <summary>
        /// Same platform and Engage rule as the availability editor, and also legacy for every next
        /// page other than EditMenuItemAvailability.
        /// </summary>
        private bool UseLegacy
        {
            get
            {
                return SimphonyUtilities.CPCPlatform.SimphonyEnvironment.CPCPlatform.TargetPlatform != SimphonyUtilities.CPCPlatform.ETargetPlatform.P16 ||
                    !OP.IsEngageConfigured() ||
                    NextPage != NextPageType.EditMenuItemAvailability;
            }
        }
        #endregion
        #endregion

        #region Variables
        /// <summary>
        /// Selects which items the list shows and is passed to VirtualMenuItemInfoList when the
        /// list is built.
        /// </summary>
        internal MenuItemInfoListType m_DisplayType;
        private int m_SelectedIndex;
        private int m_RevCtrId;
        private NextPageType m_NextPage;
        private ObservableCollection<OpsSelectionEntry> m_DisplayOptionsList;
        private VirtualMenuItemInfoList m_MenuItemList;
        private BaseOperations m_parent;
        /// <summary>
        /// Set by EditMenuItemAvailability.Save through its owner reference and read on Cancel or
        /// Close.
        /// </summary>
        internal bool m_availabilityChanged;
        private bool _FilterExpanded;

        #endregion

     
    }
}
