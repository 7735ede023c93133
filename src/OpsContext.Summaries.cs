using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.CommandModule;
using Elmetor.CommandModule.StoredValue;
using Elmetor.Ops.DTO;
using Elmetor.Ops.TableManagement;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.LES.EGateway;
using Elmetor.TableManagement.Common;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops
{
    /// <summary>
    /// Open check summaries, dining table summaries, wait and reservation lists and the delivery
    /// and take-out dashboard, as the shell shows them.
    /// </summary>
    public partial class OpsContext
    {
        private readonly CheckSummaryListUpdater m_CheckSummaryUpdater;
        private readonly object m_SummaryLock = new object();

        // The summaries last received from the check repository.
        private List<CGwCheckSummary> m_FilteredSummaries = new List<CGwCheckSummary>();
        private List<CGwCheckSummary> m_FullSummaries = new List<CGwCheckSummary>();

        private List<CheckSummaryData> m_CheckSummaryDataList = new List<CheckSummaryData>();
        private List<CheckSummaryData> m_FullCheckSummaryDataList = new List<CheckSummaryData>();

        // Checks closed here, by guid, with the time they closed; a closed check can still be in
        // the repository's next list.
        private readonly Dictionary<string, DateTime> m_RecentlyClosedChecks = new Dictionary<string, DateTime>();
        private static readonly TimeSpan RecentlyClosedSpan = TimeSpan.FromMinutes(5);

        private readonly Dictionary<int, TableSummaryEntry> m_TableSummaryData = new Dictionary<int, TableSummaryEntry>();
        private bool m_TableSummariesLoaded;

        private SafeDictionary<string, BindableValue<string>> m_PropertyBag = new SafeDictionary<string, BindableValue<string>>();
        private SafeDictionary<string, BindableValue<object>> m_ObjectPropertyBag = new SafeDictionary<string, BindableValue<object>>();

        #region Check summaries

        /// <summary>
        /// The open checks this workstation's filter lets through.
        /// </summary>
        public List<CheckSummaryData> CheckSummaryDataList
        {
            get { return m_CheckSummaryDataList; }
        }

        /// <summary>
        /// Every open check known to the workstation.
        /// </summary>
        public List<CheckSummaryData> FullCheckSummaryDataList
        {
            get { return m_FullCheckSummaryDataList; }
        }

        /// <summary>
        /// Rebuilds the summary lists, at once or after the deferral interval.
        /// </summary>
        public CheckSummaryListUpdater CheckSummaryUpdater
        {
            get { return m_CheckSummaryUpdater; }
        }

        /// <summary>
        /// Takes new summaries from the check repository; the displayed lists are rebuilt by the
        /// summary updater.
        /// </summary>
        internal void SetCheckSummaries(IEnumerable<CGwCheckSummary> filtered, List<CGwCheckSummary> full)
        {
            lock (m_SummaryLock)
            {
                m_FilteredSummaries = filtered == null ? new List<CGwCheckSummary>() : filtered.ToList();
                m_FullSummaries = full == null ? new List<CGwCheckSummary>() : new List<CGwCheckSummary>(full);
            }
            m_CheckSummaryUpdater.Schedule();
        }

        /// <summary>
        /// The suspended checks among all open checks.
        /// </summary>
        internal List<CGwCheckSummary> GetSuspendedChecks()
        {
            lock (m_SummaryLock)
            {
                return m_FullSummaries.Where(s => s.mIsSuspendedCheck).ToList();
            }
        }

        /// <summary>
        /// Another workstation took over (or gave back) a check: its summary gets the new owner.
        /// </summary>
        internal void ChangeCheckOwner(CGwDruid guid, long workstationOwner)
        {
            if (guid == null)
                return;

            string key = guid.ToString();
            bool found = false;
            lock (m_SummaryLock)
            {
                foreach (CGwCheckSummary summary in m_FullSummaries.Concat(m_FilteredSummaries))
                {
                    if (summary.mGuid != null && summary.mGuid.ToString() == key)
                    {
                        summary.mChkOwnerWsDbId = (int)workstationOwner;
                        found = true;
                    }
                }
            }

            if (found)
            {
                m_CheckSummaryUpdater.ScheduleNow();
            }
        }

        /// <summary>
        /// The check closed on this workstation: it leaves the lists at once and stays marked as
        /// closed for a few minutes.
        /// </summary>
        internal void CheckHasClosed(string guid)
        {
            if (string.IsNullOrEmpty(guid))
                return;

            lock (m_RecentlyClosedChecks)
            {
                m_RecentlyClosedChecks[guid] = DateTime.UtcNow;
            }

            lock (m_SummaryLock)
            {
                m_FilteredSummaries.RemoveAll(s => s.mGuid != null && s.mGuid.ToString() == guid);
                m_FullSummaries.RemoveAll(s => s.mGuid != null && s.mGuid.ToString() == guid);
            }
            m_CheckSummaryUpdater.ScheduleNow();
        }

        internal bool HasCheckClosedRecently(string guid)
        {
            if (string.IsNullOrEmpty(guid))
                return false;

            lock (m_RecentlyClosedChecks)
            {
                DateTime closed;
                if (!m_RecentlyClosedChecks.TryGetValue(guid, out closed))
                    return false;
                if (DateTime.UtcNow - closed > RecentlyClosedSpan)
                {
                    m_RecentlyClosedChecks.Remove(guid);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// A delivery or take-out check changed on this workstation: its summary in the lists is
        /// replaced and the dashboard lists are refilled.
        /// </summary>
        internal void UpdateCheckSummary(DTOCheck dtoCheck)
        {
            if (dtoCheck == null || dtoCheck.CheckSummaryData == null)
                return;

            CheckSummaryData updated = dtoCheck.CheckSummaryData;
            lock (m_SummaryLock)
            {
                ReplaceSummary(m_CheckSummaryDataList, updated);
                ReplaceSummary(m_FullCheckSummaryDataList, updated);
            }
            SetChanged(nameof(CheckSummaryDataList));
            SetChanged(nameof(FullCheckSummaryDataList));

            if (m_DeliveryTakeoutInfo != null)
            {
                m_DeliveryTakeoutInfo.UpdateDTOCheckList();
                SetChanged(nameof(DeliveryTakeoutInfo));
            }
        }

        private static void ReplaceSummary(List<CheckSummaryData> list, CheckSummaryData updated)
        {
            int index = list.FindIndex(s => s.Guid == updated.Guid);
            if (index >= 0)
            {
                list[index] = updated;
            }
        }

        /// <summary>
        /// Builds the displayed lists from the summaries last received.
        /// </summary>
        private void RebuildCheckSummaryLists()
        {
            List<CGwCheckSummary> filtered;
            List<CGwCheckSummary> full;
            lock (m_SummaryLock)
            {
                filtered = new List<CGwCheckSummary>(m_FilteredSummaries);
                full = new List<CGwCheckSummary>(m_FullSummaries);
            }

            List<CheckSummaryData> filteredData = new List<CheckSummaryData>();
            List<CheckSummaryData> fullData = new List<CheckSummaryData>();
            Dictionary<string, CheckSummaryData> built = new Dictionary<string, CheckSummaryData>();

            foreach (CGwCheckSummary summary in full)
            {
                string guid = summary.mGuid == null ? string.Empty : summary.mGuid.ToString();
                if (HasCheckClosedRecently(guid))
                    continue;
                CheckSummaryData data = m_OpsProcessor.GetCheckSummaryData(WorkstationID, summary);
                built[guid] = data;
                fullData.Add(data);
            }

            foreach (CGwCheckSummary summary in filtered)
            {
                string guid = summary.mGuid == null ? string.Empty : summary.mGuid.ToString();
                if (HasCheckClosedRecently(guid))
                    continue;
                CheckSummaryData data;
                if (!built.TryGetValue(guid, out data))
                {
                    data = m_OpsProcessor.GetCheckSummaryData(WorkstationID, summary);
                }
                filteredData.Add(data);
            }

            lock (m_SummaryLock)
            {
                m_CheckSummaryDataList = filteredData;
                m_FullCheckSummaryDataList = fullData;
            }

            SetChanged(nameof(CheckSummaryDataList));
            SetChanged(nameof(FullCheckSummaryDataList));

            // Table states follow the checks open on them.
            if (m_TableSummariesLoaded)
            {
                bool tablesChanged = false;
                foreach (TableSummaryEntry entry in m_TableSummaryData.Values)
                {
                    UpdateOneTableStatus(entry, ref tablesChanged);
                }
                if (tablesChanged)
                {
                    SetChanged(nameof(TableSummaryData));
                }
            }

            if (m_DeliveryTakeoutInfo != null
                && (m_OpsProcessor.IsCurrentPageDTOHomePage() || m_OpsProcessor.IsCurrentPageDTODeliveryDispatchPage()))
            {
                m_DeliveryTakeoutInfo.UpdateDTOCheckList();
                SetChanged(nameof(DeliveryTakeoutInfo));
            }
        }

        /// <summary>
        /// Rebuilds the check summary lists after new summaries arrive. During a transaction the
        /// rebuild waits for the deferral interval, so a burst of updates is rebuilt once;
        /// ScheduleNow rebuilds at once.
        /// </summary>
        public class CheckSummaryListUpdater
        {
            private readonly OpsContext m_Context;
            private readonly object m_Lock = new object();
            private TimeSpan m_DeferInterval = TimeSpan.Zero;
            private DateTime m_DueTime = DateTime.MaxValue;

            internal CheckSummaryListUpdater(OpsContext context)
            {
                m_Context = context;
            }

            /// <summary>
            /// The delay, in seconds, between new summaries and the rebuild of the lists.
            /// </summary>
            public void SetDeferInterval(int seconds)
            {
                m_DeferInterval = TimeSpan.FromSeconds(seconds < 0 ? 0 : seconds);
            }

            /// <summary>
            /// Rebuilds the lists now.
            /// </summary>
            public void ScheduleNow()
            {
                lock (m_Lock)
                {
                    m_DueTime = DateTime.MaxValue;
                }
                m_Context.RebuildCheckSummaryLists();
            }

            /// <summary>
            /// Asks for a rebuild after the deferral interval, unless one is already waiting.
            /// </summary>
            internal void Schedule()
            {
                lock (m_Lock)
                {
                    if (m_DueTime == DateTime.MaxValue)
                    {
                        m_DueTime = DateTime.UtcNow + m_DeferInterval;
                    }
                }
            }

            /// <summary>
            /// Called on the timer: rebuilds when the waiting rebuild is due.
            /// </summary>
            internal void RunIfDue()
            {
                bool due;
                lock (m_Lock)
                {
                    due = m_DueTime != DateTime.MaxValue && DateTime.UtcNow >= m_DueTime;
                }
                if (due)
                {
                    ScheduleNow();
                }
            }
        }

        #endregion

        #region Dining tables

        /// <summary>
        /// The dining tables of the revenue center by table number, with their current state.
        /// </summary>
        public Dictionary<int, TableSummaryEntry> TableSummaryData
        {
            get
            {
                if (!m_TableSummariesLoaded)
                {
                    LoadTableSummaries();
                }
                return m_TableSummaryData;
            }
        }

        /// <summary>
        /// The dining table status list was read again: every table is brought up to date.
        /// </summary>
        internal void SetTablesSummariesChanged()
        {
            LoadTableSummaries();
            SetChanged(nameof(TableSummaryData));
        }

        /// <summary>
        /// Some table entries were changed in place; only the entries marked as changed need to
        /// be redrawn.
        /// </summary>
        internal void SetTablesSummariesChangedSpecific()
        {
            SetChanged(nameof(TableSummaryDataChanged));
        }

        /// <summary>
        /// The table entries changed in place since the last report.
        /// </summary>
        public List<TableSummaryEntry> TableSummaryDataChanged
        {
            get
            {
                List<TableSummaryEntry> changed = new List<TableSummaryEntry>();
                foreach (TableSummaryEntry entry in m_TableSummaryData.Values)
                {
                    if (entry.DataChanged)
                    {
                        changed.Add(entry);
                    }
                }
                return changed;
            }
        }

        internal void SetEmployeeTableLinesAreaChanged()
        {
            SetChanged(nameof(ShowEmployeeTableLines));
            SetChanged(nameof(TableSummaryData));
        }

        /// <summary>
        /// Lines from each employee to the tables they serve are drawn on the table layout.
        /// </summary>
        public bool ShowEmployeeTableLines
        {
            get { return m_TableManagement.ShowEmployeeLines; }
        }

        internal void SetSeatingSectionChanged()
        {
            SetChanged(nameof(TableSummaryData));
        }

        internal void UpdateSeatingSectionLayoutList()
        {
            SetChanged(nameof(SeatingSectionLayoutList));
        }

        /// <summary>
        /// The seating section layouts read from the check and posting service.
        /// </summary>
        public List<SectionLayoutTable> SeatingSectionLayoutList
        {
            get { return m_OpsProcessor.SeatingSectionLayoutList.Values.ToList(); }
        }

        internal void SetWaitListDataChanged()
        {
            SetChanged(nameof(WaitListData));
        }

        internal void SetReservationListDataChanged()
        {
            SetChanged(nameof(ReservationListData));
        }

        public List<TableRequestDO> WaitListData
        {
            get { return m_TableManagement.WaitList; }
        }

        public List<TableRequestDO> ReservationListData
        {
            get { return m_TableManagement.ReservationList; }
        }

        internal void RefreshWaitListContext()
        {
            m_TableManagement.RefreshWaitListContextFromLocalDB();
        }

        internal void RefreshReservationListContext()
        {
            m_TableManagement.RefreshReservationListContextFromLocalDB();
        }

        /// <summary>
        /// Suggests tables for the waiting parties.
        /// </summary>
        internal void TableSuggestionProcess()
        {
            TableManagementContext.TableSuggestion.Process(this, RvcID, null);
        }

        /// <summary>
        /// The menu item availability (out of stock, special counts) changed.
        /// </summary>
        internal void SetMenuItemSummariesChanged()
        {
            SetChanged(nameof(MenuItemSummaryList));
        }

        public Dictionary<long, MenuItemSummaryEntry> MenuItemSummaryList
        {
            get { return m_OpsProcessor.MenuItemSummaryList; }
        }

        /// <summary>
        /// Reads the dining tables of the revenue center and brings each entry up to date; entries
        /// already known keep their identity.
        /// </summary>
        private void LoadTableSummaries()
        {
            m_TableSummariesLoaded = true;

            List<DbDiningTable> tables = DataStore.ReadAllDiningTables(m_OpsProcessor.CurrentWsRvcId);
            if (tables == null)
                return;

            HashSet<int> numbers = new HashSet<int>();
            foreach (DbDiningTable table in tables)
            {
                int number = (int)table.ObjectNumber;
                numbers.Add(number);

                TableSummaryEntry entry;
                if (!m_TableSummaryData.TryGetValue(number, out entry))
                {
                    entry = new TableSummaryEntry();
                    m_TableSummaryData[number] = entry;
                }
                entry.DiningTableID = table.DiningTableID;
                entry.TableNumber = number;
                entry.TableName = TextOf(table.Name);
                entry.RvcID = RvcID;
                entry.MaximumCovers = table.MaximumCovers;
                entry.MinimumCovers = table.MinimumCovers;

                bool changed = false;
                UpdateOneTableStatus(entry, ref changed);
            }

            foreach (int number in m_TableSummaryData.Keys.Where(n => !numbers.Contains(n)).ToList())
            {
                m_TableSummaryData.Remove(number);
            }
        }

        /// <summary>
        /// Brings one table entry up to date with the table status read from the check and
        /// posting service and the checks open on the table. The entry is marked as changed, and
        /// changed set, when anything differs.
        /// </summary>
        internal void UpdateOneTableStatus(TableSummaryEntry entry, ref bool changed)
        {
            if (entry == null)
                return;

            bool entryChanged = false;

            CGwDiningTableStatus status;
            if (m_OpsProcessor.DiningTableStatusList.TryGetValue((int)entry.DiningTableID, out status) && status != null)
            {
                object before;

                before = entry.State;
                entry.State = status.mState;
                entryChanged |= !object.Equals(before, entry.State);

                before = entry.Progress;
                entry.Progress = status.mProgress;
                entryChanged |= !object.Equals(before, entry.Progress);

                before = entry.IsDirty;
                entry.IsDirty = status.mIsDirty;
                entryChanged |= !object.Equals(before, entry.IsDirty);

                before = entry.EmployeeID;
                entry.EmployeeID = status.mEmployeeID;
                entryChanged |= !object.Equals(before, entry.EmployeeID);

                before = entry.SectionID;
                entry.SectionID = status.mSectionID;
                entryChanged |= !object.Equals(before, entry.SectionID);

                before = entry.CoverCount;
                entry.CoverCount = status.mCurrentCoverCount;
                entryChanged |= !object.Equals(before, entry.CoverCount);

                before = entry.CourseNum;
                entry.CourseNum = status.mCourseNum;
                entryChanged |= !object.Equals(before, entry.CourseNum);

                before = entry.CheckOpenTime;
                entry.CheckOpenTime = status.mCheckOpenTime;
                entryChanged |= !object.Equals(before, entry.CheckOpenTime);

                before = entry.MergedWithDiningTableID;
                entry.MergedWithDiningTableID = status.mMergedWithDiningTableID;
                entryChanged |= !object.Equals(before, entry.MergedWithDiningTableID);

                before = entry.MergeParentTableCount;
                entry.MergeParentTableCount = status.mMergeParentTableCount;
                entryChanged |= !object.Equals(before, entry.MergeParentTableCount);

                before = entry.GMSAltMAximumCovers;
                entry.GMSAltMAximumCovers = status.mGMSAltMaximumCovers;
                entryChanged |= !object.Equals(before, entry.GMSAltMAximumCovers);

                entry.StatusDefSetNumber = status.mStatusDefSetNumber;
                entry.StatusDefIndex = status.mStatusDefIndex;
                entry.CustomStates = status.mCustomStates;
            }

            // The server shown on the table is the one of the first check open on it.
            CheckSummaryData openCheck = m_FullCheckSummaryDataList.FirstOrDefault(c => c.TableNumber == entry.TableNumber && c.IsOpenCheck);
            string checkName = openCheck == null ? string.Empty : openCheck.CheckEmployeeCheckName;
            if (entry.EmployeeCheckName != checkName)
            {
                entry.EmployeeCheckName = checkName;
                entryChanged = true;
            }

            if (entryChanged)
            {
                entry.DataChanged = true;
                changed = true;
            }
        }

        /// <summary>
        /// Colours a seated table by how far it is into its target turn time: none below three
        /// quarters, amber from three quarters, red once the turn time has passed.
        /// </summary>
        internal void DetermineAlertColor(DateTime now, TableSummaryEntry table)
        {
            if (table == null)
                return;

            int alertColor = 0;
            if (table.CheckOpenTime != DateTime.MinValue)
            {
                int targetMinutes = m_TableManagement.GetTargetTurnTime((int)table.RvcID, table.CheckOpenTime, table.CoverCount);
                if (targetMinutes > 0)
                {
                    double elapsed = (now - table.CheckOpenTime).TotalMinutes;
                    if (elapsed >= targetMinutes)
                    {
                        alertColor = unchecked((int)0xFFFF0000);
                    }
                    else if (elapsed >= targetMinutes * 0.75)
                    {
                        alertColor = unchecked((int)0xFFFFBF00);
                    }
                }
            }

            if (table.AlertColor != alertColor)
            {
                table.AlertColor = alertColor;
                table.DataChanged = true;
            }
        }

        #endregion

        #region Delivery and take-out

        /// <summary>
        /// Set when the dashboard is to be rebuilt from scratch (after sign-out); carried out on
        /// the next full update.
        /// </summary>
        public bool ResetDTODashboard { get; set; }

        /// <summary>
        /// The filtered check lists of the dashboard were refilled.
        /// </summary>
        internal void UpdateDTOCurrentChecksList()
        {
            SetChanged(nameof(DeliveryTakeoutInfo));
        }

        /// <summary>
        /// The dispatch list of the delivery page was refilled.
        /// </summary>
        internal void UpdateCurrentDTODispatchChecksList()
        {
            SetChanged(nameof(DeliveryTakeoutInfo));
        }

        /// <summary>
        /// The counts and quotes shown on the dashboard home page were refreshed.
        /// </summary>
        internal void UpdateDTODashboardHomeProperties()
        {
            if (m_DeliveryTakeoutInfo != null)
            {
                m_DeliveryTakeoutInfo.RefreshActiveChecksCount();
                m_DeliveryTakeoutInfo.RefreshLateChecksCount();
            }
            SetChanged(nameof(DeliveryTakeoutInfo));
        }

        /// <summary>
        /// Rebuilds the courier lists of the delivery dispatch page.
        /// </summary>
        internal void UpdateCourierList()
        {
            DeliveryTakeoutInfo.UpdateDTOCourierList();
            SetChanged(nameof(DeliveryTakeoutInfo));
        }

        /// <summary>
        /// True when the operator picked another courier list since the lists were last built.
        /// </summary>
        internal bool SelectedCourierListUpdated()
        {
            return m_DeliveryTakeoutInfo != null && m_DeliveryTakeoutInfo.SelectedCourierChanged;
        }

        #endregion

        #region Screen lookups, stored value and extensibility

        /// <summary>
        /// The groups of records a screen lookup filter selects. Master menu records are all the
        /// menu item definitions with a valid price on the revenue center.
        /// </summary>
        internal List<OpsScreenLookupGroupData> GetScreenLookup(ScreenLookupFilter filter)
        {
            List<OpsScreenLookupGroupData> groups = new List<OpsScreenLookupGroupData>();
            if (filter == null)
                return groups;

            ScreenDefinitionLookup lookup = new ScreenDefinitionLookup(m_OpsProcessor);
            if (filter.Selection == ScreenLookupFilterType.MasterMenuRecords)
            {
                OpsScreenLookupGroupData group = lookup.ReadAllMenuItems();
                if (group != null)
                {
                    groups.Add(group);
                }
            }
            return groups;
        }

        /// <summary>
        /// A new data object of the stored value module, with the settings of the stored value
        /// configuration given by number. Null when the module is not loaded.
        /// </summary>
        internal StoredValueModuleData GetStoredValueModuleData(string moduleName, int configNumber)
        {
            if (m_OpsProcessor.StoredValueRouter == null)
                return null;

            IStoredValueModule module = m_OpsProcessor.StoredValueRouter.GetStoredValueModule(moduleName);
            if (module == null)
                return null;

            StoredValueModuleData data = module.GetNewDataObject<StoredValueModuleData>();
            data.Translator = module as Elmetor.Payment.ITranslator;
            data.LanguageId = CurrentLangId;
            data.ModuleName = new CommandModuleName(CommandModuleClassType.STORED_VALUE, CommandModuleCategoryType.ACCOUNT, moduleName);

            DbStoredValueSettings settings = DataStore.ReadStoredValueSettingsByID(new StoredValueConfigID(configNumber));
            if (settings != null)
            {
                data.SupportOfflineTransactions = settings.SupportOfflineTransactions;
                data.AlwaysPrintStoredValueResults = settings.AlwaysPrintStoredValueResults;
                data.NeverDisplayStoredValueResults = settings.NeverDisplayStoredValueResults;
                data.ShowVoidOnGuestCheck = settings.ShowVoidOnGuestCheck;
                data.RemoveGuestNameLookupButton = settings.RemoveGuestNameLookupButton;
                data.RemoveStoredValueResultsPrintButton = settings.RemoveStoredValueResultsPrintButton;
                data.RemovePhoneNumberLookupButton = settings.RemovePhoneNumberLookupButton;
            }
            return data;
        }

        /// <summary>
        /// Values shared by all extensibility applications of the workstation.
        /// </summary>
        public SafeDictionary<string, BindableValue<string>> PropertyBag
        {
            get { return m_PropertyBag; }
        }

        public SafeDictionary<string, BindableValue<object>> ObjectPropertyBag
        {
            get { return m_ObjectPropertyBag; }
        }

        #endregion
    }
}
