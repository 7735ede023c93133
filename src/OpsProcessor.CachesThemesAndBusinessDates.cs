/*
 * Keeps per-workstation caches and settings in step with configuration, and supplies the
 * formatting, printing, business-date and prompting helpers that OPS commands call. The combo-side
 * and menu-item-group caches, the user-experience setting and the kitchen theme are rebuilt
 * through refresh or reload entry points. These decline to run while a check is active: the caches
 * keep their refresh flags, and the reloads set pending flags instead. The combo-side list is kept
 * sorted because lookups binary-search it. Journal text is captured by subscribing to the
 * journal's Intercept event only for the length of one logging call. Business dates come from the
 * context's calendar lookup when it answers, otherwise from the clock and the period start minute.
 */
#region using
using Elmetor.EGatewayHandlerCommon;
using Elmetor.Engage.Hosting;
using Elmetor.LES.MWS.Utils;
using Elmetor.Ops.Communications;
using Elmetor.Ops.Hardware;
using Elmetor.Ops.Input;
using Elmetor.Ops.KdsTheme;
using Elmetor.Ops.Posting;
using Elmetor.Ops.Reports;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.EventNotifications;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Payments;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Printing;
using Elmetor.PosCore.Text;
using Elmetor.TotalsPosting;
using SimphonyUtilities.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using Task = System.Threading.Tasks.Task;
#endregion

namespace Elmetor.Ops
{
    internal partial class OpsProcessor : IOpsProcessor, IPrintStateProvider, IHostApplication
    {
        #region Input Accelerators

        /// <summary>
        /// Collects, for each revenue center with AutoComboOnTheFly set, the master object numbers
        /// of its combo group menu items into mComboSidesList. Nothing runs when the workstation
        /// disables auto combo on the fly. The list is not cleared here, so
        /// RefreshComboSidesListIfRequired clears it first.
        /// </summary>
        private void CacheComboSidesList()
        {
            if (!UwsDef.DisableAutoComboOnTheFly)
            {
                foreach (DbKey.RevCtrID rvcID in this.DataStore.RvcIdList)
                {
                    DbRevenueCenterParameter rvcParm = this.DataStore.ReadRevenueCenterParameter(rvcID);
                    // A revenue center whose parameter record reads back as null is skipped.
                    if (rvcParm != null && rvcParm.General.AutoComboOnTheFly)
                    {
                        foreach (DbComboGroupMenuItem item in this.DataStore.ReadAllComboGroupMenuItems(rvcID))
                        {
                            // Contains is a linear scan, so each object number is stored once even
                            // when several revenue centers or groups share an item.
                            if (!mComboSidesList.Contains(item.MenuItemMasterObjNum))
                            {
                                mComboSidesList.Add(item.MenuItemMasterObjNum);
                            }
                        }
                    }
                }
                // PotentialComboSide binary-searches this list, which only works on sorted data;
                // for example, items read as 12, 5, 12 become [12, 5] and are sorted to [5, 12].
                mComboSidesList.Sort();
            }
        }
        /// <summary>
        /// Keeps the current workstation revenue center's menu item groups of GroupType 2 in
        /// MIGroupDetailList. It adds the tax class of each to OverrideTaxClassList once. When the
        /// read returns null or nothing, MIGroupDetailList keeps whatever it held before. Any
        /// exception ends the loop and is swallowed, so the tax class list holds only the classes
        /// added before the failure.
        /// </summary>
        private void CacheMIGroupList()
        {
            try
            {
                List<DbMenuItemGroup> menuItemGroupDetailList = this.DataStore.ReadAllMenuItemGroups((int)CurrentWsRvcId);
                if (menuItemGroupDetailList != null && menuItemGroupDetailList.Count > 0)
                {
                    // FindAll returns a new list, so the field is replaced rather than appended
                    // to.
                    MIGroupDetailList = menuItemGroupDetailList.FindAll(x => x.GroupType == 2);
                }

                if (MIGroupDetailList != null && MIGroupDetailList.Count > 0)
                {
                    foreach (DbMenuItemGroup group in MIGroupDetailList)
                    {
                        // Matching on ObjectNumber keeps one entry per tax class when several
                        // groups point at the same class.
                        if (OverrideTaxClassList.Find(x => x.ObjectNumber == group.TaxClassObjNum) == null)
                            OverrideTaxClassList.Add(this.DataStore.ReadTaxClassByNum(group.TaxClassObjNum));
                    }
                }
            }
            catch (Exception)
            {
                //Invalid tax class for group
            }
        }

        /// <summary>
        /// Rebuilds only when a refresh was requested and no check transaction is active. Otherwise
        /// the flag stays set, so a later call does the work. The list is cleared before rebuilding
        /// because CacheComboSidesList only appends.
        /// </summary>
        internal void RefreshComboSidesListIfRequired()
        {
            if (mRefreshComboSidesCacheRequired && !CheckTransactionIsActive)
            {
                mRefreshComboSidesCacheRequired = false;
                mComboSidesList.Clear();
                CacheComboSidesList();
            }
        }

        /// <summary>
        /// Same deferral rule as the combo-side refresh. Both lists are cleared because
        /// CacheMIGroupList appends to OverrideTaxClassList and only replaces MIGroupDetailList
        /// when groups are found.
        /// </summary>
        internal void RefreshMIGroupListIfRequired()
        {
            if (mRefreshMIGroupCacheRequired && !CheckTransactionIsActive)
            {
                mRefreshMIGroupCacheRequired = false;
                MIGroupDetailList.Clear();
                OverrideTaxClassList.Clear();
                CacheMIGroupList();
            }
        }

        /// <summary>
        /// BinarySearch returns a non-negative index only on a match. With the list [5, 12],
        /// searching 12 gives 1 (true), while searching 7 gives -2 (false).
        /// </summary>
        internal bool PotentialComboSide(int miObjectNumber)
        {
            return mComboSidesList.BinarySearch(miObjectNumber) >= 0;
        }

        #endregion
        /// <summary>
        /// Clears unconditionally, since the transaction-state check is off, and also idles the
        /// customer display.
        /// </summary>
        internal void ClearDetailOnScreen()
        {
            ClearDetailOnScreenWhenWorkstationOptionSaysNotTo(false);
        }

        /// <summary>
        /// Same as the two-argument form with clearCustomerDisplay set to true.
        /// </summary>
        internal void ClearDetailOnScreenWhenWorkstationOptionSaysNotTo(bool checkTransactionStateInactive)
        {
            ClearDetailOnScreenWhenWorkstationOptionSaysNotTo(checkTransactionStateInactive, true);
        }

        /// <summary>
        /// When checkTransactionStateInactive is true and the session, guest check and workstation
        /// definition all exist, the detail is cleared only if the transaction is inactive and
        /// NoClearTransScrn is set. If the flag is false or any of those objects is null, the
        /// detail is cleared outright.
        /// </summary>
        internal void ClearDetailOnScreenWhenWorkstationOptionSaysNotTo(bool checkTransactionStateInactive, bool clearCustomerDisplay)
        {
            if (OpsContext.SortedDetail != null)
            {
                if (checkTransactionStateInactive && CheckSession != null && CheckSession.GuestCheck != null && UwsDef != null)
                {
                    if (!CheckSession.GuestCheck.CheckTransactionIsActive && UwsDef.NoClearTransScrn && OpsContext.SortedDetail != null)
                    {
                        OpsContext.SortedDetail.ClearDetail();
                    }
                }
                else
                {
                    OpsContext.SortedDetail.ClearDetail();
                }
            }
            // Runs even when SortedDetail is null or nothing was cleared, so the screen is
            // refreshed on every call.
            OpsContext.UpdateSortedDetailNow();
            if (clearCustomerDisplay)
            {
                CustomerDisplay.SetIdle();
            }
        }
        /// <summary>
        /// Raises the status-update event for this workstation, then logs the message. The
        /// formatting sits inside a delegate, so string.Format runs only when the logger invokes
        /// it.
        /// </summary>
        internal void UpdateStatusData(string fmt, params object[] args)
        {
            UpdateStatusDataSet.RaiseEvent(new UpdateStatusDataEvent(m_WorkstationID));
            OpsLogger.LogDetailFlow(
                delegate
                {
                    return string.Format(fmt, args);
                });
        }
        #region wait list / reservation monitoring
        /// <summary>
        /// Looks up the application container and, if it is a DispatcherObject, queues the callback
        /// on its dispatcher at Normal priority with a null argument. BeginInvoke returns at once,
        /// so callers do not wait. When the container is not a DispatcherObject, the callback is
        /// dropped without notice.
        /// </summary>
        private void DispatchDelegate(DispatcherOperationCallback docb)
        {
            object wndWaitList = Elmetor.PosCore.ApplicationContext.GetContainer();
            if (wndWaitList is DispatcherObject)
            {
                (wndWaitList as DispatcherObject).Dispatcher.BeginInvoke(DispatcherPriority.Normal, docb, null);
            }
        }
        /// <summary>
        /// Moves the wait-list update onto the container's dispatcher thread. The callback returns
        /// null because DispatcherOperationCallback must return an object.
        /// </summary>
        private void WaitListChanged()
        {
            DispatchDelegate(
                delegate
                {
                    UpdateWaitList();
                    return null;
                }
            );
        }

        /// <summary>
        /// Same dispatch pattern as WaitListChanged, for the reservation list.
        /// </summary>
        private void ReservationListChanged()
        {
            DispatchDelegate(
                delegate
                {
                    UpdateReservationList();
                    return null;
                }
            );
        }
        #endregion

        #region Check the Role Function Setting in the cached  value due Cross Revenue Center.
        /// <summary>
        /// Does nothing before initialization. While a check is active it records the request in
        /// ReloadUserExPending and returns. The pending flag is cleared only after a reload
        /// actually runs.
        /// </summary>
        internal void ReloadUserExpResources()
        {
            if (!m_Initialized) return;
            
            if (OpsContext.CheckActive)
            {
                ReloadUserExPending = true;
                return;
            }
            
            ReloadResources();
            ReloadUserExPending = false;
        }

        /// <summary>
        /// Runs only for a positive workstation revenue center, and only when neither the tile
        /// interface nor a theme is configured in the app settings. For example, with tile 0, no
        /// theme, an assignment default of 7 and a current value of 3, m_DefaultUserExp becomes 7.
        /// </summary>
        private void ReloadResources()
        {
            if (CurrentWsRvcId > 0)
            {
                // The default of 0 means a missing tile setting counts as not configured.
                bool isTileThemeConfigured = Elmetor.LES.MWS.Utils.AppSettings.GetInstance().GetValue(AppSettingsKeyConstants.TILE_USER_INTERFACE, 0) == 1;
                // A missing THEME setting comes back as the null default and counts as not
                // configured.
                bool isNewThemeConfigured = Elmetor.LES.MWS.Utils.AppSettings.GetInstance().GetValue(AppSettingsKeyConstants.THEME, (string)null) != null;
                if (!isTileThemeConfigured && !isNewThemeConfigured)
                {
                    DbUserExpAssignment dbUserExpAssignment = DataStore.ReadUserExpAssignment(CurrentWsRvcId);
                    // A missing assignment or a non-positive default leaves the current default
                    // user experience unchanged.
                    if (dbUserExpAssignment != null && dbUserExpAssignment.DefaultUserExpObjectNumber > 0 && dbUserExpAssignment.DefaultUserExpObjectNumber != m_DefaultUserExp)
                    {
                        m_DefaultUserExp = dbUserExpAssignment.DefaultUserExpObjectNumber;
                    }
                }
            }
        }

        #endregion

        #region KDS manual linking
        /// <summary>
        /// Follows the same deferral rule as ReloadUserExpResources, using ReloadKdsThemePending,
        /// and tells InitKitchenTheme that this is a reload.
        /// </summary>
        internal void ReloadKitchenTheme()
        {
            if (!m_Initialized) return;

            if (OpsContext.CheckActive)
            {
                ReloadKdsThemePending = true;
                return;
            }

            InitKitchenTheme(true);
            ReloadKdsThemePending = false;
        }

        /// <summary>
        /// Resolves the revenue center's active kitchen theme, first from CAPS and then from the
        /// stored record. It applies the theme only when the theme's hierarchy matches this revenue
        /// center, then always runs auto-activation, except when the revenue center ID is 0.
        /// </summary>
        private void InitKitchenTheme(bool fromReload)
        {
            if (CurrentWsRvcId == 0)  // No Revenue Center ID?
                return;

            m_KitchenThemePeriodNumber = 0;

            ActiveKdsThemeData activeKdsTheme = KdsThemeFuctions.GetActiveThemeFromCAPS(this);

            if (activeKdsTheme == null)  // Didn't get it from CAPS, look for it in DT instead
            {
                // Copies the stored record's fields into the same shape the CAPS lookup returns,
                // so the checks below treat both sources alike.
                DbActiveKdsTheme dbActiveKdsTheme = DataStore.ReadActiveKdsThemeByID(new ActiveKdsThemeID(OpsContext.RvcID));

                if (dbActiveKdsTheme != null)
                {
                    activeKdsTheme = new ActiveKdsThemeData();
                    activeKdsTheme.HierStrucID = dbActiveKdsTheme.HierStrucID;
                    activeKdsTheme.KdsThemeID = dbActiveKdsTheme.KdsThemeID;
                    activeKdsTheme.KdsThemePeriodID = dbActiveKdsTheme.KdsThemePeriodID;
                    activeKdsTheme.LastUpdateTime = dbActiveKdsTheme.LastChangeTime;
                }
            }

            // A theme whose hierarchy ID is zero or belongs to a different hierarchy is ignored,
            // though auto-activation still runs below.
            if (activeKdsTheme != null && 
                activeKdsTheme.HierStrucID > 0 && 
                activeKdsTheme.HierStrucID == DataStore.RevCtrID_To_HierStrucID(OpsContext.RvcID))
            {
                if (activeKdsTheme.KdsThemeID > 0)
                {
                    DbKdsTheme dbKdsTheme = DataStore.ReadKdsThemeByID(new KdsThemeID(activeKdsTheme.KdsThemeID));

                    if (dbKdsTheme == null)  // Theme has been deleted since being read from DT or CAPS
                    {
                        // The missing theme's ID is passed back to UpdateActiveKitchenTheme with
                        // the current time, instead of being applied.
                        KdsThemeFuctions.UpdateActiveKitchenTheme(this, activeKdsTheme.KdsThemeID, DateTime.Now, true);
                    }
                    else
                    {
                        SetActiveKitchenTheme(dbKdsTheme, -1, activeKdsTheme.LastUpdateTime, fromReload);
                    }
                }
                else if (activeKdsTheme.KdsThemeID == 0)
                {
                    // A theme ID of 0 applies a null theme. A negative ID matches neither branch
                    // and changes nothing.
                    SetActiveKitchenTheme(null, -1, activeKdsTheme.LastUpdateTime, fromReload);
                }
            }

            // Runs whether or not a theme was applied above.
            AutoActivateKitchenTheme.Run(this);
        }

        #endregion
        /// <summary>
        /// Handles a KDS controller failover notification meant for OPS. It reads the controller
        /// and acts only when the stored backup state differs from the notified one, so a repeated
        /// notification with the same state does nothing. It posts the change, updates the cached
        /// record and the context flag, journals it, then queues a prompt command.
        /// </summary>
        private void ActiveControllerChanged(long kdsId, bool backupIsActive, bool autoActivated, bool forOps)
        {
            if (!forOps) return;
            Log(String.Format("OPS received KDS Controller notification. KdsControllerID={0} BackupIsActive={1} AutoActivated={2}", kdsId, backupIsActive, autoActivated));
            DbKdsController kdsController = DataStore.ReadKdsControllerByID(new DbKey.KdsControllerID(kdsId));
            if (kdsController != null && kdsController.BackupIsActive != backupIsActive)
            {
                CommandResult result = Elmetor.Ops.Posting.Update.UpdateActiveKdsController(this, kdsId, backupIsActive, autoActivated, false);
                // Returning before the local updates leaves the cached record and the context flag
                // showing the old state when posting fails.
                if (result.IsFailed) return;
                kdsController.BackupIsActive = backupIsActive;
                OpsContext.KdsControllerBackupStateChanged = true;

                // When Journal is still null, only a log line is written and the journal entry is
                // skipped.
                if (Journal != null)
                    Journal.LogUpdateActiveKdsJournal(kdsController, backupIsActive, autoActivated);
                else
                    OpsLogger.LogAlways("Journal not initialized yet. Skipping Journal Log.");

                // The command is queued rather than run here, so the prompt is shown through the
                // normal command flow.
                OpsCommand cmd = new OpsCommand(OpsCommandType.KdsControllerAutoActivated);

                if (backupIsActive)
                {
                    // The prompt text is filled with the controller's object number and name.
                    OpsText.EPromptsIds prompt = autoActivated ? OpsText.EPromptsIds.PROMPT_KDSCTRLR_PRIM_AUTO_DEACTIVATED : OpsText.EPromptsIds.PROMPT_KDSCTRLR_PRIM_MANUAL_DEACTIVATED;
                    cmd.Data = new TranslatableFormatter(new TransTextString(prompt, this.Text), kdsController.ObjectNumber, kdsController.Name);
                }
                else
                {
                    // The backup going inactive through auto-activation queues no prompt, although
                    // the journal entry above was already written.
                    if (autoActivated) return;
                    OpsText.EPromptsIds prompt = autoActivated ? OpsText.EPromptsIds.PROMPT_KDSCTRLR_BACK_AUTO_ACTIVATED : OpsText.EPromptsIds.PROMPT_KDSCTRLR_BACK_MANUAL_ACTIVATED;
                    cmd.Data = new TranslatableFormatter(new TransTextString(prompt, this.Text), kdsController.ObjectNumber, kdsController.Name);            
                }

                QueueCommand(cmd);
            }
        }

        #region Print functions Picked up from POSUtils (they were not being called)

        /// <summary>
        /// Builds the weight text for a weighed item. An optional manual-entry line comes first,
        /// then gross and "- tare" lines when there is a tare and the property does not hide tare
        /// weights. The last line has the form "net star-label total-label symbol+price/unit".
        /// mUnitDesc is shared with FormatWeightPlusUnitAndName, which passes it to FormatWeight by
        /// ref.
        /// </summary>
        internal String FormatWeightLines(DbMenuItemDetail item)
        {
            // Converts between the two printing enums by member name, so Enum.Parse throws if the
            // name returned for the property's weight unit is missing from EPrintingIds.
            PosCoreText.EPrintingIds unitAbrevId = (PosCoreText.EPrintingIds)Enum.Parse(typeof(PosCoreText.EPrintingIds), Elmetor.PosCore.Printing.PrintGuestCheck.GetWeightUnitPrintingId(TransactionState.PropertyParm).ToString());
            mUnitDesc = PosCoreTransText.Text.GetString(unitAbrevId, CurrentLangId);
            String IncludeSymbol = CheckSession.CurrencyParm.BaseCurrency.Symbol.GetText(CurrentLangId);
            Decimal UnitPrice = item.WeighedItemsUnitPrice;
            String tarePrompt;

            // Manually entered weights start with the manual-entered label on its own line.
            String bothPart = ((CheckDetailItem)item).ManEntered ? StringUtils.SafeStringFormat("{0}{1}", PosCoreTransText.Text.GetString(PosCoreText.EPrintingIds.PRINT_MANUAL_ENTERED), Environment.NewLine) : string.Empty;

            if ((item.TareWeight > Decimal.Zero) && !TransactionState.PropertyParm.General.DoNotShowShowTareWeights)
            {
                tarePrompt = StringUtils.SafeStringFormat("{0}{1}", FormatWeightPlusUnitAndName(item.ItemWeight, unitAbrevId, PosCoreText.EPrintingIds.PRINT_ITEM_WEIGHT), Environment.NewLine);
                bothPart += tarePrompt;

                tarePrompt = StringUtils.SafeStringFormat("- {0}{1}", FormatWeightPlusUnitAndName(item.TareWeight, unitAbrevId, PosCoreText.EPrintingIds.PRINT_TARE), Environment.NewLine);
                bothPart += tarePrompt;
            }

            // Arguments are evaluated left to right, so the mUnitDesc after "/" is the value left
            // by formatting the net weight, not the one read at the top.
            bothPart += StringUtils.SafeStringFormat("{0} {1} {2}{3}/{4}", FormatWeightPlusUnitAndName(item.NetWeight, unitAbrevId, PosCoreText.EPrintingIds.PRINT_STAR), 
                                      PosCoreTransText.Text.GetString(PosCoreText.EPrintingIds.PRINT_STAR_TOTAL), IncludeSymbol, CurrencyToString(UnitPrice), mUnitDesc);

            return (bothPart);
        }

        /// <summary>
        /// Joins FormatWeight's text with the translated label, for example "&lt;weight&gt;
        /// &lt;tare label&gt;". mUnitDesc goes in by ref, so FormatWeight may replace it.
        /// </summary>
        private String FormatWeightPlusUnitAndName(decimal weight, PosCoreText.EPrintingIds unitAbrevId, PosCoreText.EPrintingIds nameId)
        {
            return StringUtils.SafeStringFormat("{0} {1}", Elmetor.PosCore.Printing.PrintGuestCheck.FormatWeight(weight, unitAbrevId, ref mUnitDesc, OpsNumberFormatInfo), PosCoreTransText.Text.GetString(nameId));
        }

        #region Sorted Detail Formatting

        /// <summary>
        /// Builds the display text for a sorted detail line. A preformatted name is used as is. A
        /// menu item uses its expanded name or check name, plus weight lines when weighed, and any
        /// other type uses its translated name. Then come the reason, any overridden order type in
        /// brackets, and each reference descriptor, each on its own line, for example "Burger",
        /// "Comp", "[To Go]", "No onion".
        /// </summary>
        internal String FormatSortedDetailName(SortedDetailBase sortedDetailItem, DbKey.OrdTypeID checkOrdTypeID)
        {
            Int32 intLangID = CurrentLangId;
            StringBuilder sb = new StringBuilder();

            if (sortedDetailItem.FormattedName)
            {
                sb.Append(sortedDetailItem.Name);
            }

            else if (sortedDetailItem.DetailItem.DetailType == DtlType.MenuItemDetail)
            {
                // The DetailType check guarantees this as-cast gives a menu item detail.
                DbMenuItemDetail mid = sortedDetailItem.DetailItem as DbMenuItemDetail;
                if (mid.ExpandedName1 != null)
                    sb.Append(mid.ExpandedName1);
                else
                    sb.Append((object)((CheckDetailItem)mid).Name);

                if (mid.WeighedItem)
                {
                    sb.AppendLine();
                    sb.Append(FormatWeightLines(mid));
                }
            }
            else
            {
                sb.Append(sortedDetailItem.Name.GetString(intLangID));     // Get the string for the group and show it
            }

            // Get the Reason Name
            if (sortedDetailItem.ReasonName != null)
            {
                string reason = sortedDetailItem.ReasonName.GetString(intLangID);
                // An empty translated reason adds no blank line.
                if (reason.Length > 0)
                {
                    sb.AppendLine();
                    sb.Append(reason);
                }
            }
            foreach (CheckDetailItem itemDtl in sortedDetailItem.DetailList)
            {
                // The order type and references are gathered from every check detail in the group,
                // not only the first one.
                string overriddenOrderTypeName = CheckSession.GuestCheck.ReturnOverriddenOrderTypeName(itemDtl,
                    CurrentLangId, false);
                if (!string.IsNullOrEmpty(overriddenOrderTypeName))
                {
                    sb.AppendLine();
                    sb.Append("[" + overriddenOrderTypeName + "]");
                }
                foreach (DbReferenceDetail detailReference in itemDtl.ReferenceEntries)
                {
                    sb.AppendLine();
                    sb.Append(detailReference.Descriptor);
                }
            }

            return sb.ToString();
        }

        #endregion

        #endregion

        #region Public/Internal Methods
        /// <summary>
        /// Bundles the check session, tender, cash drawer and event-raising delegates for the
        /// printing layer. The cash drawer is selected again on each call.
        /// </summary>
        internal GuestCheckPrintParameters GetGuestCheckPrintParameters (DbTenderMedia tender)
        {
            GuestCheckPrintParameters parms = new GuestCheckPrintParameters(
                            CheckSession,                               // IPrintInfo
                            tender,
                            Hardware.CashDrawers.SelectCashDrawer(this), // IDrawer
                            RaiseEvent,                                 // DelegateRaiseEvent
                            RaiseSimEvent                               // DelegateRaiseSimEvent
                            );

            return parms;
        }

        /// <summary>
        /// Builds the check image shown on KDS, but only when the revenue center names a KDS guest
        /// check tender. The print definitions are fetched before PrintKdsGuestCheck is set, and
        /// the doPrint and validateOnly outputs are ignored. When no print job is created, the
        /// guest check's existing chkImageBlock is left unchanged.
        /// </summary>
        internal void GenerateCheckImageForKds()
        {
            PrintJob chkPrintJob = null;
            if (CheckSession.RvcParm.ChargeTender.KdsGuestCheckTenderObjNum > 0)
            {
                DbTenderMedia tender = this.DataStore.ReadTenderMediaByNum(new TendMedID(CheckSession.RvcParm.ChargeTender.KdsGuestCheckTenderObjNum));
                GuestCheckPrintParameters parms = this.GetGuestCheckPrintParameters(tender);
                PrintDefinitions prtDefs = GuestCheckPrinting.GetPrintDefinitions(parms);
                parms.PrintKdsGuestCheck = true;
                PrintGuestCheck prtChk = new PrintGuestCheck(parms, prtDefs);
                prtChk.ForcePrintOnDemandForKDSDevice();
                bool doPrint, validateOnly;
                prtChk.CreatePrintJob(out chkPrintJob, out doPrint, out validateOnly);
            }
            if (chkPrintJob != null)
            {
                this.CheckSession.GuestCheck.chkImageBlock = chkPrintJob.PrintData.GenerateFormattedPrintOutputForKDS();
            }
        }

        /// <summary>
        /// Returns an empty string without a session. Otherwise it prints the check image against a
        /// new tender record with option bit 21 set, not formatted for the journal, prefixed by CR
        /// LF, and passes whether a check transaction is active.
        /// </summary>
        internal string GetDefaultCheckImage(int langId)
        {
            if (CheckSession == null)
            {
                return string.Empty;
            }
            var dbTenderMedia = new DbTenderMedia();
            dbTenderMedia.OptionBits.SetBit(21);
            GuestCheckPrintParameters parms = this.GetGuestCheckPrintParameters(dbTenderMedia);
            parms.FormatForJournal = false;

            var chkImage = new StringBuilder();
            chkImage.Append(CodePage.CR);
            chkImage.Append(CodePage.LF);
            chkImage.Append(GuestCheckPrinting.GetCheckImage(parms, langId, CheckTransactionIsActive));

            return chkImage.ToString();
        }

        /// <summary>
        /// Captures the text the journal would log for the current check by subscribing
        /// Journal_Intercept only while LogTransactionJournal runs. _journalText is reset first, so
        /// without a session or an intercepted string the result is empty rather than left over
        /// from an earlier call.
        /// </summary>
        internal string GetJournalCheckImage(int langId)
        {
            _journalText = String.Empty;
            if (CheckSession != null)
            {
                try
                {
                    Journal.Intercept += new EventHandler(Journal_Intercept);
                    Journal.LogTransactionJournal(langId, CheckSession.GuestCheck, CheckSession.EmplSession.Employee,
                        CheckSession, new DbTenderMedia(), null);
                }
                finally
                {
                    // The finally block unsubscribes even if logging throws. Removing a new
                    // delegate works because delegates compare equal on target and method.
                    Journal.Intercept -= new EventHandler(Journal_Intercept);
                }
            }
            return _journalText;
        }

        /// <summary>
        /// Only string senders are captured, with CR LF appended. Each call overwrites
        /// _journalText, so the last intercepted string wins.
        /// </summary>
        private void Journal_Intercept(object sender, EventArgs e)
        {
            if (sender is String)
            {
                StringBuilder journalBuilder = new StringBuilder(sender as String);
                journalBuilder.Append(CodePage.CR);
                journalBuilder.Append(CodePage.LF);
                _journalText = journalBuilder.ToString();
            }
        }

        /// <summary>
        /// Asks the context for the business date first. When it returns nothing, the date is
        /// worked out from the clock and the period start minute. BusinessDate on the caller's
        /// calendarData is left at MinValue in both cases.
        /// </summary>
        internal System.DateTime GetCurrentBusinessDate(FinancialCalendarData calendarData)
        {
            calendarData.BusinessDate = DateTime.MinValue;
            BusinessDateTimes dateTimes = this.m_OpsContext.GetBusinessDateTime(calendarData);

            if (dateTimes != null)
                return dateTimes.BusinessDate;

            DateTime busDate = DateTime.Now;

            // Ignore seconds at all for this computation
            int curSeconds = busDate.Hour * 60 + busDate.Minute;

            int curStartTime = calendarData.GetStartTimeForDate(busDate, 0);
            // A negative start begins the period before midnight, e.g. -120 is 22:00 (1320).
            if (curStartTime < 0)
                curStartTime += MINUTES_IN_DAY;
            // 720 is noon. A 22:00 start (1320) at 23:30 (1410) already belongs to tomorrow's
            // business date. A 04:00 start (240) at 02:00 (120) still belongs to yesterday's.
            if (curStartTime >= 12 * 60)
            {
                // Start time after noon, so if we are past the
                // current period start time we are already in tomorrow's period
                if (curSeconds >= curStartTime)
                    busDate = busDate.AddDays(1);
            }
            else
            {
                // Start time before noon, so if we are before the current
                // period start time we are still in yesterday's period
                if (curSeconds < curStartTime)
                    busDate = busDate.AddDays(-1);
            }

            // Date drops the time of day, so only the calendar day is returned.
            return busDate.Date;
        }

        /// <summary>
        /// 1440 minutes, used to move negative, before-midnight start times into the previous
        /// evening.
        /// </summary>
        private const int MINUTES_IN_DAY = 24 * 60;

        /// <summary>
        /// Gives the date and time at which the business date's period starts. For business date
        /// the 10th with a start of -120, the minute becomes 1320. If the calendar reports a start
        /// of day past noon for that date, the date moves back to the 9th, which is merged with
        /// 1320 minutes.
        /// </summary>
        internal DateTime ComputeStartTime(FinancialCalendarData calendarData, DateTime dtBusDate)
        {
            int targetStartPeriodMin = calendarData.GetStartTimeForDate(dtBusDate, 0 /*FCFlags*/);

            if (targetStartPeriodMin < 0)
                targetStartPeriodMin += MINUTES_IN_DAY; // Start time before midnight

            if (calendarData.StartOfDayIsPastNoon(dtBusDate))
                dtBusDate = dtBusDate.AddDays(-1.0);

            return FinancialCalendarData.MergeDateTime(dtBusDate, targetStartPeriodMin);
        }

        /// <summary>
        /// Uses the property hierarchy for the revenue center unless LookupID parses to a positive
        /// revenue center ID. int.Parse throws on non-numeric text. The time zone index stays -1
        /// when the property record is missing.
        /// </summary>
        internal void InitHierStrucIDs(FinancialCalendarData calendarData, string LookupID)
        {
            long rcHierStrucID = m_OpsContext.DataStore.Property_HierStrucID();
            if (!string.IsNullOrEmpty(LookupID))
            {
                int RevCtrId = int.Parse(LookupID);
                if (RevCtrId > 0)
                {
                    rcHierStrucID = m_OpsContext.DataStore.RevCtrID_To_HierStrucID(RevCtrId);
                }
            }
            long propHierStrucID = m_OpsContext.DataStore.Property_HierStrucID();
            DbProperty dbProperty = this.m_OpsContext.DataStore.ReadPropertyByID(this.m_OpsContext.PropertyID);
            int tzIndex = -1;
            if (dbProperty != null)
                tzIndex = dbProperty.TZIndex;
            calendarData.InitHierStrucIDs(rcHierStrucID, propHierStrucID, tzIndex);
        }

        /// <summary>
        /// Sets the requested date, with its time removed, on the caller's calendarData before
        /// querying the context, so that object is changed by the call.
        /// </summary>
        internal BusinessDateTimes GetBusinessDateTime(FinancialCalendarData calendarData, DateTime date)
        {
            calendarData.BusinessDate = date.Date;
            return this.m_OpsContext.GetBusinessDateTime(calendarData);
        }

        #region Other Invocations to Posting

        /// <summary>
        /// Wraps the OPS processor itself as the offline info and passes it to the main overload.
        /// </summary>
        internal CommandResult CancelCheckOpenOnSystem(GuestCheck check, bool isClosedCheck)
        {
            //AppCanCancel false because this is our AP, we can handle staging our self.
            AppOfflineInfo info = new AppOfflineInfo(this) { AppCanCancel = false };
            return CancelCheckOpenOnSystem(info, check, isClosedCheck);
        }

        /// <summary>
        /// Shows the posting-cancel prompt during the posting call, then returns to the ready
        /// prompt and converts the core result into a command result.
        /// </summary>
        internal CommandResult CancelCheckOpenOnSystem(IAppOfflineInfo info, GuestCheck check, bool isClosedCheck)
        {
            SetPromptArea(OpsText.EPromptsIds.PROMPT_POSTING_CANCEL);

            PosCoreResult result = PostTotals.CancelCheckOpenOnSystem(info, CheckSession.TransState.PostingInterface, check,
                isClosedCheck, UwsDef.WorkstationID);

            SetReadyPrompt();
            return new CommandResult(result);
        }

        #endregion

        #region Input operations

        /// <summary>
        /// voidReason is always set to a new record, so callers get a non-null, empty reason even
        /// on success without a prompt. Subscribers to the raised event decide through Prompt
        /// whether a reason is needed. The filtered reason list only decides whether any valid
        /// reason exists. The selection itself is built from the revenue center's full void, return
        /// and waste descriptor set.
        /// </summary>
        internal CommandResult GetVoidReasonCode(OpsVoidReasonEventArgs.ReasonType reasonType, bool isVoid, out DbVoidReason voidReason)
        {
            voidReason = new DbVoidReason();

            //Rasie Event
            OpsVoidReasonEventArgs revent = new OpsVoidReasonEventArgs(reasonType, this.CheckSession.RvcParm.Confirm.PrmtReasonCode);
            // The event carries the revenue center's prompt-for-reason setting, and handlers may
            // clear Prompt to skip the selection.
            RaiseEvent(revent);

            if (!revent.Prompt)
            {
                return CommandResult.Success;
            }

            SortedList<int, Descriptor> voidReasonList = this.GetVoidReasonList();
            if (voidReasonList == null || voidReasonList.Values.Count == 0)
            {
                return new CommandResult(OpsText.EErrorIds.ERROR_NO_VOIDREASON);
            }

            //Get Revenue Center Descriptor
            DbRevenueCenterDescriptor rvcDescriptor = this.m_OpsContext.DataStore.ReadRevenueCenterDescriptors(this.m_OpsContext.RvcID);

            //Title based on void or waste
            OpsText.ETitlesIds title = isVoid ?
                Elmetor.Ops.OpsText.ETitlesIds.TITLE_VOID_REASON_REQ :
                Elmetor.Ops.OpsText.ETitlesIds.TITLE_WASTE_REASON_REQ;


            DescriptorSelectionRequest voidReasonSelectionRequest = new DescriptorSelectionRequest(this,
                rvcDescriptor.VoidReturnWasteReason,
                title,
                OpsText.EPromptsIds.PROMPT_SELECTION,
                false);

            if (voidReasonSelectionRequest.Entries.Count > 0)
            {
                this.RunRequest(voidReasonSelectionRequest);
                if (voidReasonSelectionRequest.SelectedEntry == null)
                {
                    // A selection closed without choosing an entry returns Cancelled, leaving
                    // voidReason empty.
                    return CommandResult.Cancelled;
                }

                Descriptor descriptorItem = (Descriptor)voidReasonSelectionRequest.SelectedEntry.Data;
                DbKey.VoidReasonID voidReasonID = new DbKey.VoidReasonID(descriptorItem.DescID);
                voidReason.Name = descriptorItem.Name;
                voidReason.VoidReasonID = voidReasonID;
                // ReasonIndex is narrowed to short for the record.
                voidReason.VoidReasonIndex = (short)descriptorItem.ReasonIndex;

                return CommandResult.Success;
            }
            else
            {
                return new CommandResult(OpsText.EErrorIds.ERROR_NO_VOIDREASON);
            }
        }

        /// <summary>
        /// Offers only the order types that the current guest check's revenue center definitions
        /// mark active. A failed or cancelled selection passes its result straight back. The chosen
        /// type is looked up again, and a missing definition is reported as no order type.
        /// </summary>
        internal CommandResult GetOrderTypeFromUser(out RvcOrderType rvcOrderTypeX)
        {
            rvcOrderTypeX = null;

            List<DbOrderType> activeOrderTypes = new List<DbOrderType>();
            foreach (var dbOrderType in this.DataStore.ReadOrderTypes())
            {
                RvcOrderType rvcOrderType = CheckSession.GuestCheck.RvcParmDef.OrderTypes.GetById(this.DataStore, dbOrderType.OrdTypeID);
                if (rvcOrderType != null && rvcOrderType.IsActive)
                    activeOrderTypes.Add(dbOrderType);
            }

            if (activeOrderTypes.Count == 0)
                return new CommandResult(OpsText.EErrorIds.ERROR_NO_ORDERTYPE);

            IList<DbOrderType> ordertypelist = activeOrderTypes;
            DbOrderType dborderType;
            CommandResult result = this.GetSelectionFromList(ordertypelist, OpsText.ETitlesIds.TITLE_SELECT_ORDERTYPE,
                OpsText.EPromptsIds.PROMPT_PLEASE_SELECT, false, out dborderType);

            if (result.IsFailed)
                return result;

            rvcOrderTypeX = CheckSession.GuestCheck.RvcParmDef.OrderTypes.GetById(this.DataStore, dborderType.OrdTypeID);

            if (rvcOrderTypeX == null)
                return new CommandResult(OpsText.EErrorIds.ERROR_NO_ORDERTYPE);

            return CommandResult.Success;
        }

        /// <summary>
        /// Keeps descriptors that have the prompt-on-post option, a non-zero ReasonIndex and a name
        /// in the current language, keyed and sorted by ReasonIndex. SortedList.Add throws
        /// ArgumentException if two descriptors share a ReasonIndex.
        /// </summary>
        private SortedList<int, Descriptor> GetVoidReasonList()
        {
            SortedList<int, Descriptor> voidReasons = new SortedList<int, Descriptor>();

            foreach (KeyValuePair<int, Descriptor> pair in this.m_OpsContext.DataStore.ReadRevenueCenterDescriptors(
                this.m_OpsContext.RvcID).VoidReturnWasteReason)
            {
                BitList bl = new BitList(pair.Value.OptionBits);
                if (bl.GetOption(ReasonOptions.PROMPT_FOR_RSN_ON_POST))
                {
                    if (pair.Value.ReasonIndex != 0)
                    {
                        if (!StringUtils.IsEmpty(pair.Value.Name.GetText(CurrentLangId)))
                        {
                            voidReasons.Add(pair.Value.ReasonIndex, pair.Value);
                        }
                    }
                }
            }

            return voidReasons;
        }

        /// <summary>
        /// A MinValue initial value becomes now. dateSelected starts at the initial value, so a
        /// cancelled request returns false with that value unchanged. HTML displays get a picker of
        /// genitive month names, years 1900 to 2100 and days 1 to 31, with back dates allowed.
        /// Other displays get a plain date select request.
        /// </summary>
        internal bool GetEventDateFromUser(Enum title, Enum prompt, DateTime initialValue, out DateTime dateSelected)
        {
            if (initialValue == DateTime.MinValue)
                initialValue = DateTime.Now;

            dateSelected = initialValue;
            if (this.OpsContext.GetDisplayType() == DisplayType.HTML)
            {
                PeriodDateRequest peRequest = new PeriodDateRequest();
                peRequest.Init(this.Text, title, prompt);
                peRequest.InitialValue = initialValue;
                List<String> monthnames = new List<String>(this.OpsContext.OpsProcessor.CurrentCultureInfo.DateTimeFormat.MonthGenitiveNames);
                // Month is 1-based and the list 0-based, so January maps to index 0. The picker's
                // current month, year and day come from the clock, not from the initial value.
                peRequest.CurrentMonth = monthnames[DateTime.Now.Month - 1];
                peRequest.Months = monthnames;

                List<int> years = new List<int>();
                for (int year = 1900; year <= 2100; year++)
                    years.Add(year);
                peRequest.Years = years;
                peRequest.CurrentYear = DateTime.Now.Year;

                List<int> dates = new List<int>();
                for (int day = 1; day <= 31; day++)
                    dates.Add(day);
                peRequest.Dates = dates;
                peRequest.CurrentDate = DateTime.Now.Day;

                peRequest.AllowBackDate = true;

                if (!RunRequest(peRequest))
                    return false;

                dateSelected = peRequest.Value;
            }
            else
            {
                EventDateSelectRequest edsRequest = new EventDateSelectRequest();
                edsRequest.Init(this.Text, title, prompt);
                edsRequest.InitialValue = initialValue;
                if (!RunRequest(edsRequest))
                    return false;

                dateSelected = edsRequest.Value;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Automation start, stop and run commands are never recorded. Other commands are added
        /// only while recording is on.
        /// </summary>
        internal void AddCommandToPlaybackList(OpsCommand cmd)
        {
            // Do not save record and playback for automation commands.
            if (cmd.Command == OpsCommandType.AutoTestRun || cmd.Command == OpsCommandType.AutoTestStartRecording
                || cmd.Command == OpsCommandType.AutoTestStopRecording)
                return;

            if (RecordActive)
                OpsCommandsToReplay.Add(cmd);
        }

        public bool ReplayActive { get; set; }
        /// <summary>
        /// Setting true always clears the stored commands, even when already recording. Setting
        /// false keeps them for replay.
        /// </summary>
        internal bool RecordActive
        {
            get { return _recordActive; }
            set
            {
                // Discard the commands for a new recording
                if (value == true)
                    OpsCommandsToReplay.Clear();

                _recordActive = value;

            }
        }

        /// <summary>
        /// Returns the request's DialogResult as read right after OpenRequest returns.
        /// </summary>
        internal bool RunRequest(OpsTeamServiceMainDialogRequest request)
        {
            this.OpenRequest(request);
            return request.DialogResult;
        }

        #region Static Screen Handling
        /// <summary>
        /// Looks for the KDS display client at the root of the running executable's path joined
        /// with KDS_DISPLAY_PATH. For an executable on C:\, that is "C:\" followed by
        /// KDS_DISPLAY_PATH. It starts the client if the file exists and returns a missing-file
        /// error otherwise.
        /// </summary>
        internal CommandResult StartKDSDisplayClientUI()
        {
            string opsPath = Process.GetCurrentProcess().MainModule.FileName;
            string filePath = string.Empty;

            if (!string.IsNullOrEmpty(opsPath))
                filePath = Path.GetPathRoot(opsPath) + KDS_DISPLAY_PATH;

            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                Process.Start(filePath);
            }
            else
            {
                return new CommandResult(OpsText.EErrorIds.ERROR_MISSING_FILE);
            }

            return CommandResult.Success;
        }

        #endregion

        #endregion
    }
}
