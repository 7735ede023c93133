using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.Ops.Hardware;
using Elmetor.PosCore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Transaction;

namespace Elmetor.Ops
{
    /// <summary>
    /// The workstation, property, revenue center, employee, language and device state the shell
    /// shows, read live from the processor and its transaction state.
    /// </summary>
    public partial class OpsContext
    {
        private Networking m_Networking;

        private TransactionState TS
        {
            get { return m_OpsProcessor.TransactionState; }
        }

        #region Product and host

        public string Company
        {
            get { return AssemblyAttribute<AssemblyCompanyAttribute>(a => a.Company); }
        }

        public string Product
        {
            get { return AssemblyAttribute<AssemblyProductAttribute>(a => a.Product); }
        }

        public string Copyright
        {
            get { return AssemblyAttribute<AssemblyCopyrightAttribute>(a => a.Copyright); }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Environment)]
        public string Version
        {
            get
            {
                string version = AssemblyAttribute<AssemblyInformationalVersionAttribute>(a => a.InformationalVersion);
                if (string.IsNullOrEmpty(version))
                {
                    version = typeof(OpsContext).Assembly.GetName().Version.ToString();
                }
                return version;
            }
        }

        /// <summary>
        /// The address of this workstation, set by the processor at start-up.
        /// </summary>
        [OpsContextIndicator(OpsContextIndicatorType.Environment)]
        public string IPaddress { get; set; }

        public string HostName
        {
            get { return System.Net.Dns.GetHostName(); }
        }

        public string EGatewayURL
        {
            get { return m_OpsProcessor.EGatewayURL; }
        }

        /// <summary>
        /// Shown with the system information; turned off while the information is printed.
        /// </summary>
        [OpsContextIndicator(OpsContextIndicatorType.Environment)]
        public bool ShowCALUrl { get; set; }

        [OpsContextIndicator(OpsContextIndicatorType.Environment)]
        public bool ShowIPAddress { get; set; }

        public long TotalMemory
        {
            get { return Process.GetCurrentProcess().WorkingSet64 + AvailableMemory; }
        }

        public long UsedMemory
        {
            get { return GC.GetTotalMemory(false); }
        }

        public long AvailableMemory
        {
            get
            {
                Process process = Process.GetCurrentProcess();
                long available = process.PeakWorkingSet64 - process.WorkingSet64;
                return available < 0 ? 0 : available;
            }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Environment)]
        public string CurrentDateTimeText
        {
            get { return DateTime.Now.ToString("G", m_OpsProcessor.CurrentCultureInfo ?? CultureInfo.CurrentCulture); }
        }

        public string StartTimeText
        {
            get { return m_StartTime.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture); }
        }

        public string UptimeText
        {
            get
            {
                TimeSpan uptime = DateTime.Now - m_StartTime;
                return string.Format(CultureInfo.InvariantCulture, "{0}d {1:00}:{2:00}:{3:00}", uptime.Days, uptime.Hours, uptime.Minutes, uptime.Seconds);
            }
        }

        private static string AssemblyAttribute<T>(Func<T, string> value) where T : Attribute
        {
            T attribute = typeof(OpsContext).Assembly.GetCustomAttributes(typeof(T), false).OfType<T>().FirstOrDefault();
            return attribute == null ? string.Empty : value(attribute);
        }

        #endregion

        #region Connection state

        [OpsContextIndicator(OpsContextIndicatorType.State)]
        public bool ConnectionStatusIsOnline
        {
            get { return m_OpsProcessor.OfflineState != null && m_OpsProcessor.OfflineState.IsOnline; }
        }

        /// <summary>
        /// "Online" or "Offline" for the check and posting service, as the service log shows it.
        /// </summary>
        public string CAPSConnectionStatus
        {
            get { return ConnectionStatusIsOnline ? "Online" : "Offline"; }
        }

        public string EnterpriseConnectionStatus
        {
            get
            {
                if (m_OpsProcessor.OfflineState == null)
                    return "Offline";
                return m_OpsProcessor.OfflineState.IsConnected() ? "Online" : "Offline";
            }
        }

        /// <summary>
        /// Sends messages to the check and posting service and other workstations for the alert
        /// processor and extensibility applications.
        /// </summary>
        public Networking Networking
        {
            get
            {
                if (m_Networking == null)
                {
                    m_Networking = new Networking();
                }
                return m_Networking;
            }
        }

        #endregion

        #region Workstation

        public int WorkstationID
        {
            get { return (int)m_OpsProcessor.DbWorkstationID.Value; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Environment)]
        public int WorkstationNumber
        {
            get { return m_OpsProcessor.UwsDef == null ? 0 : (int)m_OpsProcessor.UwsDef.ObjectNumber; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Environment)]
        public string WorkstationName
        {
            get { return m_OpsProcessor.UwsDef == null ? string.Empty : TextOf(m_OpsProcessor.UwsDef.Name); }
        }

        /// <summary>
        /// The device class of this workstation, for page conditions.
        /// </summary>
        public int WorkstationClass
        {
            get { return m_OpsProcessor.WsDeviceType; }
        }

        public bool IsHHT
        {
            get { return m_OpsProcessor.IsHandheldTerminal; }
        }

        internal IOSDeviceType iOSDeviceType
        {
            get
            {
                if (!OperatingSystem.IsIOS)
                    return IOSDeviceType.none;
                return m_OpsProcessor.IsHandheldTerminal ? IOSDeviceType.iPod : IOSDeviceType.iPad;
            }
        }

        public int WindowWidth
        {
            get { return m_OpsProcessor.ApplicationContext.GetWindowWidth(); }
        }

        public DisplayType GetDisplayType()
        {
            return m_OpsProcessor.ApplicationContext.GetDisplayType();
        }

        /// <summary>
        /// The KDS display client is started with the workstation when it is installed here.
        /// </summary>
        public bool LaunchKDSDisplay
        {
            get
            {
                if (!OperatingSystem.IsWin32)
                    return false;
                string opsPath = Process.GetCurrentProcess().MainModule.FileName;
                if (string.IsNullOrEmpty(opsPath))
                    return false;
                return File.Exists(Path.GetPathRoot(opsPath) + OpsProcessor.KDS_DISPLAY_PATH);
            }
        }

        /// <summary>
        /// Whether the on-screen keyboard starts in its default layout.
        /// </summary>
        public bool DefaultKeyboardState { get; set; }

        public int DefaultUserExpId { get; set; }

        [OpsContextIndicator(OpsContextIndicatorType.State)]
        public int VisualState
        {
            get { return m_OpsProcessor.ActiveVisualState; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.State)]
        public int CurrentOrderConfirmationBoard
        {
            get { return m_OpsProcessor.DeviceManager == null ? 0 : m_OpsProcessor.DeviceManager.OCBNumber(); }
        }

        [OpsContextIndicator(OpsContextIndicatorType.State)]
        public bool TillAssignedToWorkstation
        {
            get { return m_OpsProcessor.UwsDef != null && m_OpsProcessor.UwsDef.HasTillAssigned; }
        }

        /// <summary>
        /// The text shown in the workstation lock area; set on lock, unlock and manager lock.
        /// </summary>
        [OpsContextIndicator(OpsContextIndicatorType.State)]
        public string WorkstationLockStatus { get; private set; }

        internal void SetWorkstationLockStatus(string description)
        {
            WorkstationLockStatus = description;
            SetChanged(nameof(WorkstationLockStatus));
            UpdateData(false);
        }

        #endregion

        #region Printers

        [OpsContextIndicator(OpsContextIndicatorType.Environment)]
        public int ReceiptPrinterNum
        {
            get { return PrinterNumber(DataStore.ReadPrinterByID(m_OpsProcessor.UwsDef.Printers.ReceiptPrinterId())); }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Environment)]
        public int GuestCheckPrinterNum
        {
            get { return PrinterNumber(DataStore.ReadPrinterByID(m_OpsProcessor.UwsDef.Printers.GuestCheckPrinterId())); }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Environment)]
        public int ValidationPrinterNum
        {
            get { return PrinterNumber(DataStore.ReadPrinterByID(m_OpsProcessor.UwsDef.Printers.ValidationPrinterId())); }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Environment)]
        public int BackupPrinterNum
        {
            get { return PrinterNumber(DataStore.ReadPrinterByID(m_OpsProcessor.UwsDef.Printers.BackupPrinterId())); }
        }

        /// <summary>
        /// The journal printer set in the application settings, else the workstation's report
        /// printer.
        /// </summary>
        [OpsContextIndicator(OpsContextIndicatorType.Environment)]
        public int ReportPrinterNum
        {
            get
            {
                if (m_OpsProcessor.JournalPrinterNumber != 0)
                    return m_OpsProcessor.JournalPrinterNumber;
                return PrinterNumber(DataStore.ReadPrinterByID(m_OpsProcessor.UwsDef.Printers.ReportPrinterId()));
            }
        }

        private static int PrinterNumber(DbPrinter printer)
        {
            return printer == null ? 0 : (int)printer.ObjectNumber;
        }

        #endregion

        #region Property and revenue center

        public long PropertyID
        {
            get { return TS.PropertyParm.HierUnit.PropertyID.Value; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Environment)]
        public string PropertyNumber
        {
            get { return TS.PropertyParm == null ? null : TS.PropertyParm.ObjectNumber.ToString(CultureInfo.InvariantCulture); }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Environment)]
        public string PropertyName
        {
            get { return TS.PropertyParm == null ? string.Empty : TextOf(TS.PropertyParm.HierUnit.Name); }
        }

        public long PropHierStrucID
        {
            get { return DataStore.Property_HierStrucID(); }
        }

        /// <summary>
        /// The enterprise location of this workstation: the property's place in the hierarchy.
        /// </summary>
        public long LocationId
        {
            get { return PropHierStrucID; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Environment)]
        public int RvcID
        {
            get { return (int)m_OpsProcessor.CurrentWsRvcId.Value; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Environment)]
        public int RvcNumber
        {
            get { return TS.RvcConfig == null ? 0 : (int)TS.RvcConfig.ObjectNumber; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Environment)]
        public string RvcName
        {
            get
            {
                return TextOf(m_OpsProcessor.GetRevenueCenterName(m_OpsProcessor.CurrentWsRvcId));
            }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public string ServingPeriodNumber
        {
            get
            {
                CurrentServingPeriod period = CS == null ? null : CS.CurrentServingPeriod;
                if (period == null || !period.IsValid)
                    return null;
                return period.Number.ToString(CultureInfo.InvariantCulture);
            }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public string ServingPeriod
        {
            get
            {
                CurrentServingPeriod period = CS == null ? null : CS.CurrentServingPeriod;
                if (period == null || !period.IsValid || period.Def == null)
                    return null;
                return TextOf(period.Def.Name);
            }
        }

        public long ServingPeriodId
        {
            get
            {
                CurrentServingPeriod period = CS == null ? null : CS.CurrentServingPeriod;
                if (period == null || !period.IsValid)
                    return 0;
                return (long)period.DbId;
            }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public int MainMenuLevelIndex
        {
            get { return CS == null ? 0 : CS.ActiveMainLevel; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public int SubMenuLevelIndex
        {
            get { return CS == null ? 0 : CS.ActiveSubLevel; }
        }

        /// <summary>
        /// The cash management balancing class of the revenue center, 0 when none is set.
        /// </summary>
        public long ReceptacleBalancingItemID
        {
            get
            {
                DbCmItem item = DataStore.ReadCmItemByNum(RvcID, TS.RvcParm.CmParameter.ReceptacleBalancingItemObjNum);
                return item == null ? 0 : item.CmItemID.Value;
            }
        }

        /// <summary>
        /// The business day times of the calendar's business date; a date of MinValue asks for the
        /// current business day.
        /// </summary>
        public BusinessDateTimes GetBusinessDateTime(FinancialCalendarData calendarData)
        {
            return calendarData.GetBusinessDateTime(calendarData.BusinessDate == DateTime.MinValue ? DateTime.Now : calendarData.BusinessDate);
        }

        #endregion

        #region Language and text

        [OpsContextIndicator(OpsContextIndicatorType.Employee)]
        public int CurrentLangId
        {
            get { return m_OpsProcessor.CurrentLangId; }
        }

        public int CurrentLocaleId
        {
            get { return m_OpsProcessor.CurrentLocaleId; }
        }

        public int CurrentLangObjNum
        {
            get
            {
                DbLanguageInformation language = DataStore.ReadLanguageInformationByID(DbKey.LangID.FromValue(CurrentLangId));
                return language == null ? 0 : (int)language.ObjectNumber;
            }
        }

        /// <summary>
        /// Ops texts in the operator's language.
        /// </summary>
        public TranslatedTextSource OpsTranslatedText { get; private set; }

        /// <summary>
        /// POS core texts in the operator's language.
        /// </summary>
        public TranslatedTextSource PosCoreTranslatedText { get; private set; }

        /// <summary>
        /// Ops texts in the workstation's language (guest check and customer display).
        /// </summary>
        public TranslatedTextSource OpsTranslatedTextWs { get; private set; }

        public TranslatedTextSource PosCoreTranslatedTextWs { get; private set; }

        /// <summary>
        /// The prompt line the processor last set.
        /// </summary>
        public string PromptText
        {
            get { return m_OpsProcessor.PromptArea == null ? string.Empty : m_OpsProcessor.PromptArea.GetString(CurrentLangId); }
        }

        /// <summary>
        /// Set when the string table was reloaded. The next update refreshes the texts and
        /// reports the change once, then clears it.
        /// </summary>
        public bool StringTableUpdated
        {
            get { return m_StringTableUpdated; }
            set { SetPulse(ref m_StringTableUpdated, value, nameof(StringTableUpdated)); }
        }

        /// <summary>
        /// Set when the cash management templates changed, so receptacles reload them.
        /// </summary>
        public bool CMReceptacleTemplateUpdated { get; set; }

        /// <summary>
        /// Set when the KDS controller switched between primary and backup; reported once by the
        /// next update, then cleared.
        /// </summary>
        public bool KdsControllerBackupStateChanged
        {
            get { return m_KdsControllerBackupStateChanged; }
            set { SetPulse(ref m_KdsControllerBackupStateChanged, value, nameof(KdsControllerBackupStateChanged)); }
        }

        #endregion

        #region Employee

        [OpsContextIndicator(OpsContextIndicatorType.Employee)]
        public bool EmployeeSignedIn
        {
            get
            {
                EmployeeSession session = m_OpsProcessor.EmplSession;
                return session != null && session.EmployeeSignedIn;
            }
        }

        /// <summary>
        /// The signed-in employee as extensibility applications see it; null when nobody is signed
        /// in.
        /// </summary>
        public OpsEmployeeSession EmplSession
        {
            get
            {
                if (!EmployeeSignedIn || m_OpsProcessor.OpsExtensibilityState == null)
                    return null;
                return m_OpsProcessor.OpsExtensibilityState.EmplSession as OpsEmployeeSession;
            }
        }

        private DbEmployee TransEmployee
        {
            get { return EmployeeSignedIn ? m_OpsProcessor.EmplSession.Employee : null; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Employee)]
        public long TransEmployeeID
        {
            get { return TransEmployee == null ? 0 : (long)TransEmployee.EmployeeID.Value; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Employee)]
        public int TransEmployeeNumber
        {
            get { return TransEmployee == null ? 0 : (int)TransEmployee.ObjectNumber; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Employee)]
        public string TransEmployeeFirstName
        {
            get { return TransEmployee == null ? null : TransEmployee.FirstName; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Employee)]
        public string TransEmployeeLastName
        {
            get { return TransEmployee == null ? null : TransEmployee.LastName; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Employee)]
        public string TransEmployeeFullName
        {
            get { return TransEmployee == null ? null : TransEmployee.FullName; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Employee)]
        public string TransEmployeeCheckName
        {
            get { return TransEmployee == null ? null : TransEmployee.CheckNameOrFirstNameOrLastName; }
        }

        public int TransEmployeeClassNumber
        {
            get
            {
                if (!EmployeeSignedIn || m_OpsProcessor.EmplSession.EmployeeClass == null)
                    return 0;
                return (int)m_OpsProcessor.EmplSession.EmployeeClass.ObjectNumber;
            }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Employee)]
        public int TransCashierNumber
        {
            get
            {
                if (!EmployeeSignedIn || m_OpsProcessor.EmplSession.Cashier == null)
                    return 0;
                return (int)m_OpsProcessor.EmplSession.Cashier.ObjectNumber;
            }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Employee)]
        public string TransCashierName
        {
            get
            {
                if (!EmployeeSignedIn || m_OpsProcessor.EmplSession.Cashier == null)
                    return null;
                return TextOf(m_OpsProcessor.EmplSession.Cashier.Name);
            }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Employee)]
        public bool TrainingModeEnabled
        {
            get { return TS != null && TS.TrainingModeActive; }
        }

        /// <summary>
        /// The transaction is in return mode (the whole transaction is a return).
        /// </summary>
        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public bool TransReturnEnabled
        {
            get { return CS != null && CS.TF_TRANS_RETURN; }
        }

        /// <summary>
        /// The next item is a return.
        /// </summary>
        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public bool ReturnEnabled
        {
            get { return CS != null && CS.TF_RETURN; }
        }

        /// <summary>
        /// The transaction is being voided.
        /// </summary>
        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public bool TransVoidEnabled
        {
            get { return CS != null && CS.TF_TRANS_VOID; }
        }

        /// <summary>
        /// The next item is voided.
        /// </summary>
        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public bool VoidEnabled
        {
            get { return CS != null && CS.TF_PARENT_MI_VOID; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public bool TaxExemptEnabled
        {
            get { return ActiveCheck != null && ActiveCheck.TaxExempt != null && ActiveCheck.TaxExempt.AnyBitsSet; }
        }

        /// <summary>
        /// With automatic check pickup on, the next check is picked up after a tender; cleared
        /// while a check is picked up by hand.
        /// </summary>
        public bool AutoPickupNextCheck { get; set; }

        /// <summary>
        /// The customer display is cleared once the transaction ends.
        /// </summary>
        public bool ClearScreenAfterTransaction
        {
            get { return m_OpsProcessor.UwsDef == null || !m_OpsProcessor.UwsDef.NoClearTransScrn; }
        }

        #endregion

        #region Pages

        [OpsContextIndicator(OpsContextIndicatorType.State)]
        public int PageNumber
        {
            get { return m_OpsProcessor.GetCurrentPagePanel().page; }
        }

        /// <summary>
        /// The database id of the page shown; set by the shell when it displays a page.
        /// </summary>
        public int PageID { get; set; }

        /// <summary>
        /// The template of the page shown, e.g. "General.DTOHome"; set by the shell when it
        /// displays a page, since templates belong to the screen design.
        /// </summary>
        [OpsContextIndicator(OpsContextIndicatorType.State)]
        public string PageTemplateID { get; set; }

        /// <summary>
        /// The navigation panel named by the last command.
        /// </summary>
        [OpsContextIndicator(OpsContextIndicatorType.State)]
        public string CurrentNavigationPanel { get; set; }

        #endregion
    }
}
