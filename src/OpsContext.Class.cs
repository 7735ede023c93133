using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Elmetor.Ops.CashManagement.Dashboard;
using Elmetor.Ops.ComboMeal;
using Elmetor.Ops.Extensibility;
using Elmetor.Ops.Input;
using Elmetor.Ops.TableManagement;
using Elmetor.PosCore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Printing;
using Elmetor.PosCore.Text;
using TextAlignment = Elmetor.PosCore.Extensibility.Printing.PosPrinterData.TextAlignment;
using TextAttribute = Elmetor.PosCore.Extensibility.Printing.PosPrinterData.TextAttribute;
using TextSize = Elmetor.PosCore.Extensibility.Printing.PosPrinterData.TextSize;

namespace Elmetor.Ops
{
    /// <summary>
    /// Marks a context property that the workstation shell shows, with the kind of state it
    /// belongs to. OpsContext.UpdateData compares the marked properties with the values it last
    /// reported and announces the ones that changed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class OpsContextIndicatorAttribute : Attribute
    {
        public OpsContextIndicatorAttribute(OpsContextIndicatorType indicatorType)
        {
            this.IndicatorType = indicatorType;
        }

        public OpsContextIndicatorType IndicatorType { get; private set; }
    }

    /// <summary>
    /// The state of the workstation as the shell shows it, and the calls the operations code makes
    /// back into the shell. Created once by OpsProcessor.Start; most values are read live from the
    /// processor, the check session and the data store. Values marked with OpsContextIndicator are
    /// compared on every UpdateData, and the names of those that changed are raised through
    /// PropertyChanged and BulkPropertiesChanged (see BulkPropertiesChangedManager).
    /// </summary>
    public partial class OpsContext : INotifyPropertyChanged, IBulkNotifyPropertiesChanged
    {
        private readonly OpsProcessor m_OpsProcessor;
        private readonly DateTime m_StartTime;

        // Last reported value of every indicator property, by name.
        private readonly Dictionary<string, object> m_ReportedValues = new Dictionary<string, object>();
        // Names announced by the Set...Changed calls, reported on the next UpdateData.
        private readonly List<string> m_PendingChanges = new List<string>();
        private readonly object m_UpdateLock = new object();
        private bool m_Updating;

        private static PropertyInfo[] s_IndicatorProperties;

        // Flags reported once and then cleared (see SetPulse).
        private bool m_StringTableUpdated;
        private bool m_KdsControllerBackupStateChanged;
        private bool m_UpdateCurrentSelectedItem;

        // Revenue center and language last seen by UpdateData.
        private int m_LastRvcId = -1;
        private int m_LastLangId = -1;

        private readonly List<IOpsContextExtender> m_Extenders = new List<IOpsContextExtender>();
        private AlertContext m_AlertContext;
        private TableManagementContext m_TableManagement;
        private ComboMealContext m_ComboMealContext;
        private CheckContext m_CheckContext;
        private DTO.DTOContext m_DeliveryTakeoutInfo;
        private CashManagementDashboardContext m_CashManagementInfo;
        private Platform m_Platform;

        private readonly LinkedList<CommandLogEntry> m_CommandLog = new LinkedList<CommandLogEntry>();
        private readonly LinkedList<string> m_MenuItemOrdererLog = new LinkedList<string>();
        private readonly LinkedList<OpsActivityLogEntry> m_ActivityLog = new LinkedList<OpsActivityLogEntry>();
        private const int MaxActivityLogEntries = 500;

        public event PropertyChangedEventHandler PropertyChanged;
        public event BulkPropertiesChangedEventHandler BulkPropertiesChanged;

        internal OpsContext(OpsProcessor opsProcessor)
        {
            m_OpsProcessor = opsProcessor;
            m_StartTime = DateTime.Now;

            m_CheckSummaryUpdater = new CheckSummaryListUpdater(this);
            OpsTranslatedText = new TranslatedTextSource(() => m_OpsProcessor.CurrentLangId);
            PosCoreTranslatedText = new TranslatedTextSource(() => m_OpsProcessor.CurrentLangId);
            OpsTranslatedTextWs = new TranslatedTextSource(() => m_OpsProcessor.GuestCheckAndCustomerDisplayLangId);
            PosCoreTranslatedTextWs = new TranslatedTextSource(() => m_OpsProcessor.GuestCheckAndCustomerDisplayLangId);

            DefaultKeyboardState = true;
            AutoPickupNextCheck = true;
            ShowCALUrl = true;
            ShowIPAddress = true;
            DetailDragMode = DetailDragMode.Default;

            m_AlertContext = new AlertContext(this);
            m_TableManagement = new TableManagementContext(opsProcessor);
            m_ComboMealContext = new ComboMealContext(opsProcessor);
            m_CheckContext = new CheckContext(this);

            m_Extenders.Add(m_AlertContext);
            m_Extenders.Add(m_TableManagement);
            m_Extenders.Add(m_ComboMealContext);
            m_Extenders.Add(m_CheckContext);
        }

        #region Processor and sub-contexts

        internal OpsProcessor OpsProcessor
        {
            get { return m_OpsProcessor; }
        }

        public DataStoreClient DataStore
        {
            get { return m_OpsProcessor.DataStore; }
        }

        /// <summary>
        /// Set once the processor has finished its start-up; until then UpdateData reports nothing
        /// unless forced.
        /// </summary>
        public bool Initialized { get; set; }

        /// <summary>
        /// Set when the processor is ready to take commands from the shell.
        /// </summary>
        [OpsContextIndicator(OpsContextIndicatorType.State)]
        public bool OpsReady { get; set; }

        public AlertContext AlertContext
        {
            get { return m_AlertContext; }
        }

        internal TableManagementContext TableManagement
        {
            get { return m_TableManagement; }
        }

        /// <summary>
        /// Name reported by the table management context when table management is turned on or off.
        /// </summary>
        internal TableManagementContext TableManagementState
        {
            get { return m_TableManagement; }
        }

        /// <summary>
        /// Name reported by the combo meal context when the combo flow changes.
        /// </summary>
        internal ComboMealContext ComboMealState
        {
            get { return m_ComboMealContext; }
        }

        public CheckContext CheckContext
        {
            get { return m_CheckContext; }
        }

        public DTO.DTOContext DeliveryTakeoutInfo
        {
            get
            {
                if (m_DeliveryTakeoutInfo == null)
                {
                    m_DeliveryTakeoutInfo = new DTO.DTOContext(m_OpsProcessor);
                }
                return m_DeliveryTakeoutInfo;
            }
        }

        public CashManagementDashboardContext CashManagementInfo
        {
            get
            {
                if (m_CashManagementInfo == null)
                {
                    m_CashManagementInfo = new CashManagementDashboardContext(m_OpsProcessor);
                }
                return m_CashManagementInfo;
            }
        }

        public Platform Platform
        {
            get
            {
                if (m_Platform == null)
                {
                    m_Platform = new Platform(this);
                }
                return m_Platform;
            }
        }

        public OperatingSystem OperatingSystem
        {
            get { return OperatingSystem.GetInstance(); }
        }

        internal EmployeeColorAssign empColorAssign { get; set; }

        #endregion

        #region Logs

        /// <summary>
        /// The last commands processed, oldest first. OpsProcessor trims it to 500 entries.
        /// </summary>
        public LinkedList<CommandLogEntry> CommandLog
        {
            get { return m_CommandLog; }
        }

        /// <summary>
        /// Trace lines of the menu item orderer; the orderer trims it to 1000 lines.
        /// </summary>
        public LinkedList<string> MenuItemOrdererLog
        {
            get { return m_MenuItemOrdererLog; }
        }

        /// <summary>
        /// Log lines of the last discount engine run.
        /// </summary>
        public IList<string> DiscountEngineLog { get; set; } = new List<string>();

        /// <summary>
        /// Operator activity, oldest first, at most 500 entries.
        /// </summary>
        internal LinkedList<OpsActivityLogEntry> ActivityLog
        {
            get { return m_ActivityLog; }
        }

        /// <summary>
        /// Completes an activity entry with the time, the transaction employee, the revenue center
        /// and the open check, and keeps it in the activity log.
        /// </summary>
        internal void AddActivityLog(OpsActivityLogEntry entry, OpsCommand command)
        {
            if (entry == null)
                return;

            entry.TimeStamp = DateTime.UtcNow;
            entry.EmployeeID = TransEmployeeID;
            entry.RevCtrID = RvcID;
            if (CheckActive)
            {
                entry.CheckGuid = m_OpsProcessor.CheckSession.GuestCheck.Guid.ToString();
            }
            if (string.IsNullOrEmpty(entry.Text) && command != null)
            {
                entry.Text = command.ToStringForActivityLog();
            }

            lock (m_ActivityLog)
            {
                m_ActivityLog.AddLast(entry);
                while (m_ActivityLog.Count > MaxActivityLogEntries)
                {
                    m_ActivityLog.RemoveFirst();
                }
            }
        }

        #endregion

        #region Calls into the processor and the shell

        /// <summary>
        /// Runs a command as if it came from the shell.
        /// </summary>
        internal CommandResult ProcessCommand(OpsCommand command)
        {
            return m_OpsProcessor.ProcessCommand(command);
        }

        /// <summary>
        /// Queues a command to run after the current one.
        /// </summary>
        internal void QueueCommand(OpsCommand command)
        {
            m_OpsProcessor.QueueCommand(command);
        }

        public void ShowMessage(string message)
        {
            m_OpsProcessor.ShowMessage(message);
        }

        public void ShowError(string message)
        {
            m_OpsProcessor.ShowError(message);
        }

        public void CloseCurrentRequest()
        {
            m_OpsProcessor.CloseCurrentRequest();
        }

        /// <summary>
        /// Asks the operator for text. Returns null when the entry is cancelled.
        /// </summary>
        public string RequestAlphaEntry(string prompt, string title)
        {
            AlphaRequest request = new AlphaRequest();
            request.Init(title, prompt);
            if (!m_OpsProcessor.RunRequest(request))
            {
                return null;
            }
            return request.Value;
        }

        /// <summary>
        /// Asks the operator for a number. Returns null when the entry is cancelled.
        /// </summary>
        public long? RequestNumericEntry(string prompt, string title)
        {
            NumericRequest request = new NumericRequest();
            request.Init(title, prompt);
            if (!m_OpsProcessor.RunRequest(request))
            {
                return null;
            }
            return request.Value;
        }

        /// <summary>
        /// Raises an extensibility event on behalf of the context.
        /// </summary>
        internal bool RaiseEvent(OpsNextPagePanelCommandEventArgs args)
        {
            return m_OpsProcessor.RaiseEvent(args);
        }

        /// <summary>
        /// Maps a path relative to the application root to a full path.
        /// </summary>
        public string MapRootPath(string fileName)
        {
            return m_OpsProcessor.ApplicationContext.MapRootPath(fileName);
        }

        /// <summary>
        /// Prints the lines on the printer with the given object number, falling back to the
        /// printer with the given id when it fails.
        /// </summary>
        internal PrinterStatus SubmitPrintJob(int printerNumber, int backupPrinterId, string title, List<string> lines)
        {
            DbPrinter printer = DataStore.ReadPrinterByNumber(printerNumber);
            if (printer == null)
            {
                return PrinterStatus.InvalidPrinter;
            }

            DbPrinter backupPrinter = null;
            if (backupPrinterId != 0)
            {
                backupPrinter = DataStore.ReadPrinterByID(new PrinterID(backupPrinterId));
            }

            try
            {
                PrintGeneric printJob = new PrintGeneric(DataStore, printer, backupPrinter, m_OpsProcessor.UwsDef, m_OpsProcessor.CurrentLangId, title);
                if (lines != null)
                {
                    printJob.Add(lines.ToArray(), TextAttribute.NORMAL, TextAlignment.LEFT, TextSize.STANDARD);
                }
                printJob.BAddFullCut = true;
                PrintManager.SubmitUnsupervisedJob(printJob, false);
            }
            catch (Exception ex)
            {
                OpsLogger.LogAlways(string.Format("OpsContext.SubmitPrintJob [{0}] failed: {1}", title, ex.Message));
                return PrinterStatus.InvalidPrinter;
            }

            return PrinterStatus.Success;
        }

        #endregion

        #region Change notification

        /// <summary>
        /// Reports the changed indicator properties and the changes announced since the last call.
        /// </summary>
        public void UpdateData()
        {
            UpdateData(false);
        }

        /// <summary>
        /// With includeExtenders the sub-contexts (alerts, table management, combo meals, check) are
        /// asked for their changes too, and a pending DTO dashboard reset is carried out. Before
        /// the processor is initialized nothing is reported unless includeExtenders is set.
        /// </summary>
        public void UpdateData(bool includeExtenders)
        {
            if (!Initialized && !includeExtenders)
                return;

            List<string> changed;
            lock (m_UpdateLock)
            {
                // A property getter can run a command that updates again; the outer call reports.
                if (m_Updating)
                    return;
                m_Updating = true;
            }

            try
            {
                if (includeExtenders && ResetDTODashboard && m_DeliveryTakeoutInfo != null)
                {
                    ResetDTODashboard = false;
                    m_DeliveryTakeoutInfo.UpdateDTOCheckList();
                    SetChanged(nameof(DeliveryTakeoutInfo));
                }

                ProcessEnvironmentChanges();

                changed = CollectChangedIndicators();

                lock (m_PendingChanges)
                {
                    foreach (string name in m_PendingChanges)
                    {
                        if (!changed.Contains(name))
                            changed.Add(name);
                    }
                    m_PendingChanges.Clear();
                }

                if (includeExtenders)
                {
                    foreach (IOpsContextExtender extender in m_Extenders)
                    {
                        List<PropertyChangedEventArgs> extenderChanges = null;
                        try
                        {
                            if (!extender.IsActive)
                                continue;
                            extenderChanges = extender.UpdateData();
                        }
                        catch (Exception ex)
                        {
                            OpsLogger.LogAlways(string.Format("OpsContext.UpdateData: {0} failed: {1}", extender.GetType().Name, ex.Message));
                        }

                        if (extenderChanges == null)
                            continue;
                        foreach (PropertyChangedEventArgs args in extenderChanges)
                        {
                            if (!changed.Contains(args.PropertyName))
                                changed.Add(args.PropertyName);
                        }
                    }
                }
            }
            finally
            {
                lock (m_UpdateLock)
                {
                    m_Updating = false;
                }
            }

            RaiseChanges(changed);
            ClearPulses();
        }

        /// <summary>
        /// A change of revenue center or language, or a reloaded string table, refreshes what
        /// depends on them: the texts, the dining tables of the revenue center and the cached
        /// lists of the delivery and take-out dashboard.
        /// </summary>
        private void ProcessEnvironmentChanges()
        {
            int rvcId;
            int langId;
            try
            {
                rvcId = RvcID;
                langId = CurrentLangId;
            }
            catch (Exception)
            {
                // No revenue center loaded yet.
                return;
            }

            bool rvcChanged = m_LastRvcId != -1 && rvcId != m_LastRvcId;
            bool langChanged = m_LastLangId != -1 && langId != m_LastLangId;
            bool stringTableUpdated = m_StringTableUpdated;
            m_LastRvcId = rvcId;
            m_LastLangId = langId;

            if (!rvcChanged && !langChanged && !stringTableUpdated)
                return;

            if (m_DeliveryTakeoutInfo != null)
            {
                m_DeliveryTakeoutInfo.HandleRvcOrLangOrStringTableChange(rvcChanged, langChanged, stringTableUpdated);
            }

            if (langChanged || stringTableUpdated)
            {
                SetChanged(nameof(OpsTranslatedText));
                SetChanged(nameof(PosCoreTranslatedText));
                SetChanged(nameof(OpsTranslatedTextWs));
                SetChanged(nameof(PosCoreTranslatedTextWs));
            }

            if (rvcChanged && m_TableSummariesLoaded)
            {
                m_TableSummaryData.Clear();
                LoadTableSummaries();
                SetChanged(nameof(TableSummaryData));
            }
        }

        /// <summary>
        /// Sets a flag that the shell sees once: raising it marks it changed, and the update that
        /// reports it clears it again.
        /// </summary>
        private void SetPulse(ref bool field, bool value, string propertyName)
        {
            field = value;
            if (value)
            {
                SetChanged(propertyName);
            }
        }

        private void ClearPulses()
        {
            m_StringTableUpdated = false;
            m_KdsControllerBackupStateChanged = false;
            m_UpdateCurrentSelectedItem = false;
        }

        /// <summary>
        /// Refreshes the values that move with the clock (times, pending check summaries, late
        /// delivery orders) and reports the changes.
        /// </summary>
        internal void UpdateTimerData()
        {
            m_CheckSummaryUpdater.RunIfDue();

            if (m_DeliveryTakeoutInfo != null)
            {
                m_DeliveryTakeoutInfo.CheckForLateChecks();
                m_DeliveryTakeoutInfo.CheckForUnpickedChecks();
            }

            SetChanged(nameof(CurrentDateTimeText));
            SetChanged(nameof(UptimeText));
            UpdateData(false);
        }

        /// <summary>
        /// Forgets every reported value, so the next update reports all indicators as changed.
        /// </summary>
        internal void RefreshAll()
        {
            lock (m_ReportedValues)
            {
                m_ReportedValues.Clear();
            }
            SetChanged(nameof(CheckSummaryDataList));
            SetChanged(nameof(FullCheckSummaryDataList));
            SetChanged(nameof(TableSummaryData));
            SetChanged(nameof(OpsTranslatedText));
            SetChanged(nameof(PosCoreTranslatedText));
            UpdateData(true);
        }

        /// <summary>
        /// Reports the prompt area at once, without waiting for the end of the command.
        /// </summary>
        internal void UpdatePromptAreaNow()
        {
            RaiseChanges(new List<string> { nameof(PromptText) });
        }

        /// <summary>
        /// Re-sorts the check detail and reports it at once.
        /// </summary>
        internal void UpdateSortedDetailNow()
        {
            if (m_OpsProcessor.CheckSession != null && m_OpsProcessor.CheckSession.SortedDetail != null)
            {
                m_OpsProcessor.CheckSession.SortCheckDetail();
            }
            RaiseChanges(new List<string> { nameof(SortedDetail) });
        }

        /// <summary>
        /// Marks a property as changed; it is reported on the next UpdateData.
        /// </summary>
        internal void SetChanged(string propertyName)
        {
            lock (m_PendingChanges)
            {
                if (!m_PendingChanges.Contains(propertyName))
                    m_PendingChanges.Add(propertyName);
            }
        }

        private List<string> CollectChangedIndicators()
        {
            List<string> changed = new List<string>();

            foreach (PropertyInfo property in IndicatorProperties)
            {
                object value;
                try
                {
                    value = property.GetValue(this, null);
                }
                catch (Exception)
                {
                    // Values that cannot be read yet (no revenue center or check loaded) count as
                    // empty.
                    value = null;
                }

                lock (m_ReportedValues)
                {
                    object previous;
                    if (!m_ReportedValues.TryGetValue(property.Name, out previous) || !object.Equals(previous, value))
                    {
                        m_ReportedValues[property.Name] = value;
                        changed.Add(property.Name);
                    }
                }
            }

            return changed;
        }

        private static IEnumerable<PropertyInfo> IndicatorProperties
        {
            get
            {
                if (s_IndicatorProperties == null)
                {
                    s_IndicatorProperties = typeof(OpsContext)
                        .GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .Where(p => p.CanRead && p.GetIndexParameters().Length == 0
                                    && p.GetCustomAttributes(typeof(OpsContextIndicatorAttribute), true).Length > 0)
                        .ToArray();
                }
                return s_IndicatorProperties;
            }
        }

        private void RaiseChanges(List<string> changed)
        {
            if (changed == null || changed.Count == 0)
                return;

            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                foreach (string name in changed)
                {
                    propertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }

            BulkPropertiesChangedEventHandler bulkChanged = BulkPropertiesChanged;
            if (bulkChanged != null)
            {
                bulkChanged(this, new BulkPropertiesChangedEventArgs(changed));
            }
        }

        #endregion

        #region Nested types

        /// <summary>
        /// One command in the command log. Duration is "processing" until the command finishes,
        /// then the elapsed time as FormatTime gives it.
        /// </summary>
        public class CommandLogEntry
        {
            public CommandLogEntry()
            {
                Tick = Environment.TickCount;
            }

            public int Number { get; set; }
            public OpsCommandType CommandType { get; set; }
            public DateTime DateTime { get; set; }
            public string Command { get; set; }
            public string Duration { get; set; }
            /// <summary>
            /// The millisecond tick count when the entry was made.
            /// </summary>
            public int Tick { get; set; }
            /// <summary>
            /// Time the caller (the shell) spent around the command, filled by the caller.
            /// </summary>
            public string CallerDuration { get; set; }
            /// <summary>
            /// Time the display took to show the result, filled by the shell.
            /// </summary>
            public string UIDuration { get; set; }
            /// <summary>
            /// Rises by one for each duration threshold passed.
            /// </summary>
            public int ConcernLevel { get; set; }

            /// <summary>
            /// Formats a duration in milliseconds: "850 ms" under a second, "2.345 s" from one
            /// second on.
            /// </summary>
            public static string FormatTime(int milliseconds)
            {
                if (milliseconds < 1000)
                {
                    return string.Format("{0} ms", milliseconds);
                }
                return string.Format("{0:0.000} s", milliseconds / 1000.0);
            }
        }

        /// <summary>
        /// Keeps the view-by modes of the check detail so they can be put back after a sort that
        /// changes them.
        /// </summary>
        public class PreserveViewByModeInfo
        {
            private readonly OpsContext m_Context;
            private readonly bool m_ViewBySeat;
            private readonly bool m_ViewByCourse;
            private readonly bool m_ViewByItemEntry;
            private readonly bool m_ViewByFamilyGroup;
            private readonly bool m_ViewFireTimes;

            public PreserveViewByModeInfo(OpsContext context)
            {
                m_Context = context;
                if (context != null)
                {
                    m_ViewBySeat = context.ViewBySeat;
                    m_ViewByCourse = context.ViewByCourse;
                    m_ViewByItemEntry = context.ViewByItemEntry;
                    m_ViewByFamilyGroup = context.ViewByFamilyGroup;
                    m_ViewFireTimes = context.ViewFireTimes;
                }
            }

            public void Restore()
            {
                if (m_Context == null)
                    return;

                m_Context.ViewBySeat = m_ViewBySeat;
                m_Context.ViewByCourse = m_ViewByCourse;
                m_Context.ViewByItemEntry = m_ViewByItemEntry;
                m_Context.ViewByFamilyGroup = m_ViewByFamilyGroup;
                m_Context.ViewFireTimes = m_ViewFireTimes;
            }
        }

        /// <summary>
        /// A text table as the shell binds it: set when the texts are (re)loaded, and looked up in
        /// the language the source gives.
        /// </summary>
        public class TranslatedTextSource
        {
            private readonly Func<int> m_LanguageId;

            internal TranslatedTextSource(Func<int> languageId)
            {
                m_LanguageId = languageId;
            }

            public TranslatedText TransText { get; set; }

            public string GetString(Enum id)
            {
                if (TransText == null)
                {
                    return Convert.ToString(id);
                }
                return TransText.GetString(id, m_LanguageId());
            }
        }

        #endregion
    }
}
