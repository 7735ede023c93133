/*
 * Edits the availability settings of one menu item: whether it is marked out (OutOfMenuItem),
 * whether its availability is checked, and the count left. The constructor loads the item's stored
 * values into three pending fields. While the user edits, the setters of OutOfMenuItem,
 * CheckMiAvailability and CountAvailable keep those fields consistent with each other. Prev, Next,
 * Cancel and Close first offer to save when the pending values differ from the stored definition,
 * then move through the owner's filtered list or close. Saving sends the values to the gateway
 * when online, applies them locally, reloads the menu item definitions and tells the owning
 * selection page which item changed.
 */
using System;
using Elmetor.LES.EGateway;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.Operations.MenuItem
{
    internal class EditMenuItemAvailability : BaseOperations
    {
        #region Constructors

        /// <summary>
        /// Fields are assigned before SetMenuItemInfo because it reads the list and the index. When
        /// OP is not yet available it skips rebuilding the info and only loads the flags from
        /// menuItemInfo.
        /// </summary>
        public EditMenuItemAvailability(int selectedIndex, MenuItemInfo menuItemInfo, VirtualMenuItemInfoList menuItemList)
        {
            m_SelectedIndex = selectedIndex;
            m_FilteredMenuItemList = menuItemList;
            m_MenuItemInfo = menuItemInfo;
            SetMenuItemInfo();
        }
        #endregion

        #region internal
        /// <summary>
        /// SelectMenuItem uses this so that a successful Save can flag the owner's availability
        /// change and record the item id. With the public constructor m_owner stays null and those
        /// steps are skipped.
        /// </summary>
        internal EditMenuItemAvailability(int selectedIndex, MenuItemInfo menuItemInfo, VirtualMenuItemInfoList menuItemList, SelectMenuItem owner)
            : this(selectedIndex, menuItemInfo, menuItemList)
        {
            m_owner = owner;
        }
        #endregion

        #region Properties

        public MenuItemInfo MenuItemInfo
        {
            get { return m_MenuItemInfo; }
            set
            {
                m_MenuItemInfo = value;
                OnPropertyChanged("MenuItemInfo");
            }
        }

        public override string SystemTemplate
        {
            get
            {
                if (UseLegacy)
                {
                    return "Operations.MenuItem.EditMenuItemAvailabilityLegacy";
                }

                return "Operations.MenuItem.EditMenuItemAvailability";
            }
        }

        public override string Title
        {
            get { return OP.Text.GetString(OpsText.EEditMenuItemAvailabilityIds.Header, OP.CurrentLangId); }
        }

        /// <summary>
        /// True only when the item is neither marked out nor under availability checking. Any
        /// assignment, true or false, clears both flags, and clearing CheckMiAvailability also
        /// resets CountAvailable to 0.
        /// </summary>
        public bool Available
        {
            get { return !OutOfMenuItem && !CheckMiAvailability; }
            set
            {
                OutOfMenuItem = false;
                CheckMiAvailability = false;
                OnPropertyChanged("Available");
                OnPropertyChanged("CanEditMenuItemAvailableCount");
            }
        }

        public int CountAvailable
        {
            get { return m_CountAvailable; }
            set
            {
                if (m_CountAvailable != value)
                {
                    m_CountAvailable = value;
                    OnPropertyChanged("CountAvailable");
                    OnPropertyChanged("Available");
                }
            }
        }

        /// <summary>
        /// Marking the item out forces the count to 0 and turns checking off, so the two flags are
        /// never true together. Clearing the mark leaves the other values as they are.
        /// </summary>
        public bool OutOfMenuItem
        {
            get { return m_OutOfMenuItem; }
            set
            {
                if (m_OutOfMenuItem != value)
                {
                    m_OutOfMenuItem = value;
                    if (m_OutOfMenuItem)
                    {
                        CountAvailable = 0; //If this is 86'd, don't show anything in availability count
                        CheckMiAvailability = false;
                    }

                    OnPropertyChanged("OutOfMenuItem");
                    OnPropertyChanged("CanEditMenuItemAvailableCount");
                    OnPropertyChanged("Available");
                }
            }
        }

        /// <summary>
        /// The setter runs its side effects even when the value is unchanged. Turning checking on
        /// clears OutOfMenuItem, and turning it off resets CountAvailable to 0, so a count only
        /// survives while checking is on.
        /// </summary>
        public bool CheckMiAvailability
        {
            get { return m_CheckMiAvailability; }
            set
            {
                m_CheckMiAvailability = value;
                if (m_CheckMiAvailability)
                {
                    OutOfMenuItem = false;
                }
                else
                {
                    CountAvailable = 0;
                }

                OnPropertyChanged("CheckMiAvailability");
                OnPropertyChanged("CanEditMenuItemAvailableCount");
                OnPropertyChanged("Available");
            }
        }

        /// <summary>
        /// The count is editable only when checking is on and the item is not marked out, which is
        /// the one state in which the setters keep a non-zero count.
        /// </summary>
        public bool CanEditMenuItemAvailableCount
        {
            get { return !OutOfMenuItem && CheckMiAvailability; }
        }
        #endregion

        #region Functions
        #region Commands
        /// <summary>
        /// Prev, Next, Cancel and Close offer to save pending edits first and stay on the current
        /// item if that save fails. Ok saves without asking, keeps the page open and returns the
        /// save result.
        /// </summary>
        public override CommandResult HandleCommand(OpsCommand command)
        {
            CommandResult saveResult;
            switch (command.Command)
            {
                case OpsCommandType.DialogPrev:
                    saveResult = CheckToSave();
                    if (saveResult.IsFailed)
                    {
                        return saveResult;
                    }
                    PreviousMenuItem();
                    break;

                case OpsCommandType.DialogNext:
                    saveResult = CheckToSave();
                    if (saveResult.IsFailed)
                    {
                        return saveResult;
                    }
                    NextMenuItem();
                    break;

                case OpsCommandType.DialogOk:
                    return Save();

                case OpsCommandType.DialogCancel:
                case OpsCommandType.Close:
                    saveResult = CheckToSave();
                    if (saveResult.IsFailed)
                    {
                        return saveResult;
                    }
                    ClosePage();
                    break;

                case OpsCommandType.DialogWaitForInput:
                    break;

                case OpsCommandType.DialogNo:
                    break;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// The index stops at 0, so at the first item this reloads the same item from its
        /// definition.
        /// </summary>
        private void PreviousMenuItem()
        {
            if (m_FilteredMenuItemList != null)
            {
                if (m_SelectedIndex > 0)
                {
                    --m_SelectedIndex;
                }

                SetMenuItemInfo();
            }
        }

        /// <summary>
        /// The index stops at the last entry. Like PreviousMenuItem it always reloads, so pending
        /// values the user chose not to save are replaced by the stored ones.
        /// </summary>
        private void NextMenuItem()
        {
            if (m_FilteredMenuItemList != null)
            {
                if (m_SelectedIndex < m_FilteredMenuItemList.Count - 1)
                {
                    ++m_SelectedIndex;
                }

                SetMenuItemInfo();
            }
        }

        /// <summary>
        /// Rebuilds MenuItemInfo for the current index, then copies the stored values into the
        /// pending fields through their setters. Order matters because the count is set first and
        /// the flags may then zero it: SpecialCount 5 with CheckAvailability false ends with
        /// CountAvailable 0.
        /// </summary>
        private void SetMenuItemInfo()
        {
            if (OP != null && m_FilteredMenuItemList != null && m_SelectedIndex >= 0 && m_SelectedIndex < m_FilteredMenuItemList.Count)
            {
                DbMenuItemDefinition mi = m_FilteredMenuItemList.GetSelectedMenuItemDef(m_SelectedIndex);
                if (mi != null)
                {
                    MenuItemInfo = new MenuItemInfo(mi, OP.DataStore, OP.CurrentLangId, (int)OP.CurrentWsRvcId);
                }
            }

            if (m_MenuItemInfo != null)
            {
                CountAvailable = m_MenuItemInfo.MenuItemDefinition.SpecialCount;
                OutOfMenuItem = m_MenuItemInfo.MenuItemDefinition.OutOfMenuItem;
                CheckMiAvailability = m_MenuItemInfo.MenuItemDefinition.CheckAvailability;
            }
        }

        /// <summary>
        /// Writes the pending values into the in-memory definition and posts them. On success it
        /// refreshes the item's status entry, records the last action and reports the item id to
        /// the owner. A failed update returns its result without notifying the owner.
        /// </summary>
        private CommandResult Save()
        {
            if (MenuItemInfo != null)
            {
                MenuItemInfo.MenuItemDefinition.CheckAvailability = m_CheckMiAvailability;
                MenuItemInfo.MenuItemDefinition.OutOfMenuItem = m_OutOfMenuItem;
                MenuItemInfo.MenuItemDefinition.SpecialCount = m_CountAvailable;

                CLogger touch = new CLogger("Update Menu Item Special Count");
                CommandResult result = UpdateMenuItemAvailability(OP, MenuItemInfo.MenuItemDefinition.MenuItemDefID, m_CountAvailable, m_OutOfMenuItem, m_CheckMiAvailability);
                if (result.IsFailed)
                {
                    return result;
                }

                MenuItemInfo.MenuItemDefinition.CheckAvailability = m_CheckMiAvailability;
                MenuItemInfo.MenuItemDefinition.OutOfMenuItem = m_OutOfMenuItem;
                MenuItemInfo.MenuItemDefinition.SpecialCount = m_CountAvailable;
                MenuItemAvailabilityFunctions.UpdateOneMenuItemStatus(new MenuItemSummaryEntry(MenuItemInfo.MenuItemDefinition), OP);

                OP.LastAction = new Elmetor.Ops.State.Action(OP.Text, OpsText.EActionIds.UpdateMenuItemAvailability);
                if (m_owner != null)
                {
                    m_owner.m_availabilityChanged = true;
                }

                touch.End();
                if (m_owner != null)
                {
                    // The owner creates ChangedMenuItemDefIDs just before opening this page, so
                    // the set exists here.
                    m_owner.ChangedMenuItemDefIDs.Add(MenuItemInfo.MenuItemDefId);
                }
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// When online, the change first goes to the gateway through SendToCheckAndPosting, and a
        /// failure there stops before the local update. The local posting update runs whether
        /// online or offline, and the definition file is then reloaded so later reads see the new
        /// values.
        /// </summary>
        private CommandResult UpdateMenuItemAvailability(OpsProcessor OP, DbKey.MenuItemDefID menuItemDefId, int count, bool outOfMenuItem, bool checkMiAvailability)
        {
            PostingInterface posting = OP.TransactionState.PostingInterface;
            Communications.AppOfflineInfo oli = new Communications.AppOfflineInfo(OP);

            if (!oli.IsOffline)
            {
                CGwCheckMenuItemAvailableReq req = new CGwCheckMenuItemAvailableReq();
                req.mMenuItemDbId = (long)menuItemDefId;
                // The request carries the count as a short, so the value must fit in 16 bits.
                req.mOrderCount = (short)count;
                req.mCheckMenuItemAvailability = checkMiAvailability;
                req.mMenuItemUnavailable = outOfMenuItem;
                req.mWorkstationDbId = (int)CS.UwsDef.WorkstationID;

                CGwCheckMenuItemAvailableRsp rsp = new CGwCheckMenuItemAvailableRsp();

                PosCoreResult checkResult = posting.SendToCheckAndPosting(EMsgTypes.GwCheckMenuItemAvailableReq, req, rsp, oli);
                if (checkResult.IsFailed)
                {
                    return new CommandResult(checkResult);
                }
            }

            PosCoreResult result = posting.UpdateMenuItemAvailability((long)menuItemDefId, count, outOfMenuItem, checkMiAvailability, (int)CS.UwsDef.WorkstationID);
            if (result.IsFailed)
            {
                return new CommandResult(result);
            }

            DbMenuItemDefinition.ReloadFile(OP.DataStore);
            return CommandResult.Success;
        }

        /// <summary>
        /// Asks for confirmation only when something changed. If the user declines, it returns
        /// success so the caller goes on without saving.
        /// </summary>
        private CommandResult CheckToSave()
        {
            if (IsDirty() && OP.AskQuestion(OpsText.ESelectMenuItemIds.ConfirmUpdate))
            {
                return Save();
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Compares each pending field with the stored definition. With no MenuItemInfo there is
        /// nothing to save.
        /// </summary>
        private bool IsDirty()
        {
            if (m_MenuItemInfo != null)
            {
                if (m_MenuItemInfo.MenuItemDefinition.SpecialCount != m_CountAvailable ||
                    m_MenuItemInfo.MenuItemDefinition.OutOfMenuItem != m_OutOfMenuItem ||
                    m_MenuItemInfo.MenuItemDefinition.CheckAvailability != m_CheckMiAvailability)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the legacy layout on any platform other than P16, or when Engage is not configured.
        /// </summary>
        private bool UseLegacy
        {
            get
            {
                return SimphonyUtilities.CPCPlatform.SimphonyEnvironment.CPCPlatform.TargetPlatform != SimphonyUtilities.CPCPlatform.ETargetPlatform.P16 ||
                    !OP.EngageConfigured;
            }
        }
        #endregion
        #endregion

        #region Variables
        private int m_CountAvailable;
        /// <summary>
        /// Position within m_FilteredMenuItemList. When the page is opened from SelectMenuItem it
        /// starts at that page's selected index.
        /// </summary>
        private int m_SelectedIndex;
        private bool m_OutOfMenuItem;
        private bool m_CheckMiAvailability;

        private MenuItemInfo m_MenuItemInfo;
        private VirtualMenuItemInfoList m_FilteredMenuItemList;
        private SelectMenuItem m_owner;
        #endregion
    }
}
