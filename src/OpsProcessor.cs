/*
 * Holds the workstation state of an OPS processor and a few helpers that read or change it. The
 * constructor stops Windows ghosting of hung windows, creates the alert processor and reads a
 * delay setting. SetActiveKitchenTheme records which KDS theme is active and logs when its ID
 * changes. UpdateDisplayProperties takes an employee and locale, sets the UI language, the guest
 * check and customer display language and culture, and the AM/PM designators of the current
 * culture, may clear the check session, and then starts journal logging. Other helpers test the
 * current page template, build the employee color pool from TMS sections, map WinForms message box
 * results, list the command processor stack and forward startup progress text.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Management;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Ionic.Zip;
using Elmetor.Engage.Hosting;
using Elmetor.Ops.AutomatedTesting;
using Elmetor.Ops.DetailedTiming;
using Elmetor.Ops.Operations;
using Elmetor.Payment;
using Elmetor.PosCore;
using Elmetor.PosCore.CheckSharing;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.DataStore;
using Elmetor.PosCore.Extensibility.Implementation;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Printing;
using Elmetor.PosCore.Transaction;
using SimphonyUtilities;
using Elmetor.PosCore.Text;
using Loyalty = Elmetor.CommandModule.Loyalty;
using Printers = Simphony.PosManagedDevices.Printers;
using Elmetor.Ops.Hardware;
using System.Linq;
using Elmetor.Ops.State;
using Elmetor.Ops.CommandHandlers;
using Newtonsoft.Json;

using SimphonyUtilities.Common;
namespace Elmetor.Ops
{
    /// <summary>
    /// Processes Commands and AppControlEvents and communicates with OPCs
    /// read all records on startup
    /// </summary>
    internal partial class OpsProcessor : IOpsProcessor, IPrintStateProvider, IHostApplication
    {
        /// <summary>
        /// Names of configuration settings, kept as constants; the extra spaces only line up the
        /// values.
        /// </summary>
        private const string OPS_DB_DOWNLOAD_ON_STARTUP =      "OpsDbDownloadOnStartup";
        private const string OPS_SHOW_DOCKING_EVENTS =         "OpsShowDockingEvents";
        private const string OPS_DELAY_DOCK_EVENT_HANDLING =   "DelayDockEventHandling";

        /// <summary>
        /// 1033 is the Windows locale ID for English (United States), the same culture as
        /// DEFAULT_CULTURE; EN_US_LANGID is the language number paired with it here.
        /// </summary>
        private const int EN_US_LOCALEID = 1033;
        private const int EN_US_LANGID = 1;
        private const string DEFAULT_CULTURE = "EN-US";
         
        /// <summary>
        /// Path to KDSDisplay executable
        /// </summary>
        public const string KDS_DISPLAY_PATH = @"ELMETOR\KDS\BIN\KDSDisplay.exe";


        private int m_ThreadId;
        /// <summary>
        /// Static, so its value is shared by every OpsProcessor in the process rather than held per
        /// instance.
        /// </summary>
        internal static string nativeNumerals;
        /// <summary>
        /// Static like nativeNumerals, so one threshold applies to all instances.
        /// </summary>
        internal static int MaxPrintJobThreshold;

        #region Member Fields

        /// <summary>
        /// UpdateDisplayProperties clears this session's check calculation and sets it to null when
        /// RequireUIUpdate and isClear are both set; code that reads it afterwards must allow for
        /// null.
        /// </summary>
        internal Elmetor.Ops.State.CheckSession CheckSession;
        internal CultureInfo CurrentCultureInfo;            // culture used by the OPS application
        /// <summary>
        /// Holds the LCID of the culture built from the employee's language in
        /// UpdateDisplayProperties; it stays 0 until that method has run past its
        /// EnableUpdateDisplayProperties gate.
        /// </summary>
        internal int CurrentGuestCheckAndCustomerDisplayLocaleId = 0;
        internal CultureInfo CurrentGuestCheckAndCustomerDisplayCultureInfo; // culture used by caps                          
        internal DbKey.WorkstationID DbWorkstationID;
        /// <summary>
        /// IsOnline reads IsOnline from this object without a null check, so it must be assigned
        /// before IsOnline is called.
        /// </summary>
        internal Communications.OfflineState OfflineState;           // Capture the Online/Offline status of the Workstation
        internal Communications.CommState CommState;
        internal Elmetor.PosCore.Common.PostingInterface PostingInterface;                     // interface to batch service
        internal Elmetor.Ops.Posting.ServiceLog.ServiceLogPoster ServiceLogPoster;
        /// <summary>
        /// Starts as null, meaning no on-demand customer receipt job is held.
        /// </summary>
        internal Elmetor.PosCore.Printing.PrintJob OnDemandCustomerReceiptPrintJob = null;

        /// <summary>
        /// UpdateDisplayProperties only considers clearing the check session when this flag is
        /// true.
        /// </summary>
        internal bool RequireUIUpdate;
        internal bool CheckDetailChanged;
        internal int EGatewaySecurePort;
        internal int DbVersion;

        internal bool ForceDbDownloadOnStartup;

        private int m_WorkstationID;
        internal bool IsMenuItemStatusDownloadedFromCAPS;
        internal bool FakeWeightFromScale;
        internal int JournalPrinterNumber;
        internal bool OpsNoCMLite;
        internal bool mSendDocEventsToFilePrinters;
        private bool mDelayDockEventHandling;
        internal bool AuthReversalEnabled;
        internal DateTime ExtInitializeDateTime;
        /// <summary>
        /// Starts false; SuspendedCheckNo and SuspendedCheckEmployeeId sit next to it and have no
        /// meaning set here.
        /// </summary>
        internal bool IsAnySuspendedCheck = false;
        internal int SuspendedCheckNo;
        internal long SuspendedCheckEmployeeId;
        /// <summary>
        /// Unsigned, so it counts up from 0 and cannot go negative.
        /// </summary>
        internal uint NumberOfCaOfflineAuths = 0;
        /// <summary>
        /// Static, so the flag is shared by every instance in the process.
        /// </summary>
        internal static Boolean SwitchedRevenueCenter;   // indicates whether this Ops is in a switched revenue center
        internal CashManagementData CashManagementData;
        /// <summary>
        /// Changed only through SetActiveKitchenTheme, which compares theme IDs before replacing
        /// it.
        /// </summary>
        private DbKdsTheme m_ActiveKitchenTheme = null;                 // non-null means there is an alternate KDS theme
        private int m_KitchenThemePeriodNumber;                          // -1 means that the kitchen theme was set from the domain event viewer (that overrides the periods)
                                                                        // >=0 means the theme was activated from periods.
                                                                        // Either way, this is the period number that controls the active theme.
        
        internal bool ReloadKdsThemePending;
        internal bool ReloadUserExPending;
        internal int m_DefaultUserExp;
        internal bool PmcHomePageActivated;
        internal bool CashManagementDashboardPageActivated;
        internal bool mDocked;
        internal bool mDockedStatusChanged;
        internal bool mDockedDeviceInitialized;
        /// <summary>
        /// Created with the processor, so it is never null at start.
        /// </summary>
        private Elmetor.Ops.State.LastAction m_LastAction = new Elmetor.Ops.State.LastAction();
        #endregion

        #region Public Members
        #region Properties
        internal bool AutoSignOutTimeExpiredStickyFlag { get; set; }

        internal bool EngageConfigured { get; private set; }
        internal bool EngageSimulated { get; private set; }
        internal bool IsEngageSupported { get; private set; }
        internal object EngageContainer { get; set; }
        internal bool EngageDisabled { get; set; }
        
        internal bool IsHubPageDisplayed { get; set; }
        internal bool IsEmcWidgetInUse { get; set; }
        internal bool IsEmcWidget { get; set; }

        internal double WindowsVersion { get; set; }
        internal bool PATTBehavior { get; set; }

        internal IClientApplication EngageClientApplication;

        private int? _savedMainLevelIndex;
        /// <summary>
        /// Plain pass-through to _savedMainLevelIndex; null means no index is held.
        /// </summary>
        internal int? SavedMainLevelIndex
        {
            get
            {
                return _savedMainLevelIndex;
            }
            set
            {
                _savedMainLevelIndex = value;
            }
        }

        private int? _savedSubLevelIndex;
        /// <summary>
        /// Plain pass-through to _savedSubLevelIndex, nullable in the same way as
        /// SavedMainLevelIndex.
        /// </summary>
        internal int? SavedSubLevelIndex
        {
            get
            {
                return _savedSubLevelIndex;
            }
            set
            {
                _savedSubLevelIndex = value;
            }
        }

        /// <summary>
        /// Set once by the constructor from GetDelay.
        /// </summary>
        private int PPSDelay { get; set; }
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// The steps run in order: ghosting is turned off before any window work, AlertsProcessor
        /// gets a reference to this instance, and PPSDelay is read last. If GetDelay throws, the
        /// object is not created.
        /// </summary>
        public OpsProcessor()
        {
            DisableWindowsGhosting();
            AlertsProcessor = new AlertProcessor(this);
            PPSDelay = GetDelay();
        }

        /// <summary>
        /// Returns the IsOnline flag of OfflineState; a null OfflineState throws
        /// NullReferenceException.
        /// </summary>
        public bool IsOnline()
        {
            return this.OfflineState.IsOnline;
        }

        /// <summary>
        /// Binds the Win32 DisableProcessWindowsGhosting call, which stops Windows from replacing
        /// this process's unresponsive windows with a ghost window for the rest of the process's
        /// life.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "DisableProcessWindowsGhosting")]
        public static extern void DisableProcessWindowsGhosting();

        private void DisableWindowsGhosting()
        {
            try
            {
                int winVerMajor = Environment.OSVersion.Version.Major;
                int winVerminor = Environment.OSVersion.Version.Minor;
                // Windows 7 reports version 6.1, so the test passes for 6.1 and later and for any
                // major version above 6; for example 6.0 is skipped, while 6.1 and 10.0 make the
                // call.
                if (winVerMajor > 6 || (winVerMajor == 6 && winVerminor > 0)) // For Windows 7 or above
                {
                    DisableProcessWindowsGhosting();
                }
            }
            catch {
                // ignore
            }
        }

        /// <summary>
        /// Reads the PCD_DELAY app setting with "0" as the default; int.Parse throws
        /// FormatException when the stored value is not a whole number, which makes the constructor
        /// fail.
        /// </summary>
        private int GetDelay()
        {
            return int.Parse(Elmetor.LES.MWS.Utils.AppSettings.GetInstance().GetValue(AppSettingsKeyConstants.PCD_DELAY, "0"));
        }


        #endregion

        internal DbKdsTheme ActiveKitchenTheme
        {
            get
            {
                return m_ActiveKitchenTheme;
            }
        }

        /// <summary>
        /// True when the recorded period number is -1, per the meaning given on
        /// m_KitchenThemePeriodNumber.
        /// </summary>
        internal bool IsActiveKitchenThemeManual
        {
            get
            {
                return m_KitchenThemePeriodNumber == -1;
            }
        }

        internal DateTime ActiveKitchenThemeUpdateTime
        {
            get
            {
                return m_ActiveKitchenThemeUpdateTime;
            }
        }
        
        /// <summary>
        /// DateTime.MinValue until the first SetActiveKitchenTheme call.
        /// </summary>
        private DateTime m_ActiveKitchenThemeUpdateTime = DateTime.MinValue;
        

        /// <summary>
        /// Same as the four-argument overload with notification on, so KdsDom is told when the
        /// theme ID changes.
        /// </summary>
        internal void SetActiveKitchenTheme(DbKdsTheme newTheme, int themePeriodNumber, DateTime updateTime)
        {
            SetActiveKitchenTheme(newTheme, themePeriodNumber, updateTime, false);
        }

        /// <summary>
        /// A null theme is treated as ID 0, so old and new are compared as numbers. The update time
        /// and period number are always stored, even when the theme is the same. Only when the IDs
        /// differ is the theme replaced, KdsDom notified (unless skipped) and the change logged.
        /// Example: no active theme (0) and a new theme with ID 5 replaces it and logs; calling
        /// again with ID 5 only updates the time and period. A theme whose ID value is 0 compares
        /// equal to having no theme.
        /// </summary>
        internal void SetActiveKitchenTheme(DbKdsTheme newTheme, int themePeriodNumber, DateTime updateTime, bool skipNotifyHanlder)
        {
            long oldId = m_ActiveKitchenTheme == null ? 0 : m_ActiveKitchenTheme.KdsThemeID.Value;
            long newId = newTheme == null ? 0 : newTheme.KdsThemeID.Value;
            
            m_ActiveKitchenThemeUpdateTime = updateTime;
            m_KitchenThemePeriodNumber = themePeriodNumber;

            if (oldId != newId)
            {
                m_ActiveKitchenTheme = newTheme;
                if (!skipNotifyHanlder)
                {
                    KdsDom.KdsThemeActivated(CheckSession, newId);
                }
                // Runs after the field is replaced, so it logs the new theme, or 0 and "None" when
                // the new theme is null.
                OpsLogger.LogAlways(string.Format("Active Kitchen Theme changed to {0} {1} at {2}. Theme Period Number:{3}. RVC:{4}",
                                                       m_ActiveKitchenTheme == null ? 0 : m_ActiveKitchenTheme.ObjectNumber,
                                                       m_ActiveKitchenTheme == null ? "None" : m_ActiveKitchenTheme.Name.GetText(1),
                                                       updateTime.ToString(),
                                                       themePeriodNumber,
                                                       OpsContext.RvcName
                                                       ));

            }
          
        }

        internal bool IsHandheldTerminal
        {
            get
            {
                return IsHandheldStatic;
            }
        }

        /// <summary>
        /// Returns 2 when IsHandheldTerminal is true and 1 otherwise.
        /// </summary>
        internal Int32 WsDeviceType
        {
            get
            {
                if (IsHandheldTerminal)
                {
                    return 2;
                }
                return 1;
            }
        }

        /// <summary>
        /// Anyone can set this, but only code in this assembly can read it; UpdateStarupDialog
        /// depends on it being set.
        /// </summary>
        public IOpsApplicationContext ApplicationContext { internal get; set; }

        public OpsContext OpsContext
        {
            get
            {
                return m_OpsContext;
            }
        }

        /// <summary>
        /// Check if OPS is on the DT_homepage
        /// </summary>
        /// <returns>Check if OPS is on the DT_homepage</returns>
        public bool IsCurrentPageDTOHomePage()
        {

            if (this.OpsContext == null)
            {
                return false;
            }

            if (this.OpsContext.PageTemplateID != null)
            {
                bool isMatchingTemplate = this.OpsContext.PageTemplateID.Contains("General.DTOHome");
                return isMatchingTemplate;
            }

            return false;
        }
        /// <summary>
        /// Check if OPS if on the Dispatch Page
        /// </summary>
        /// <returns>Check if OPS if on the Dispatch Page</returns>
        public bool IsCurrentPageDTODeliveryDispatchPage()
        {

            if (this.OpsContext == null)
            {
                return false;
            }

            if (this.OpsContext.PageTemplateID != null)
            {
                bool isMatchingTemplate = this.OpsContext.PageTemplateID.Contains("General.DTODeliveryDispatch");
                return isMatchingTemplate;
            }

            return false;
        }

        /// <summary>
        /// Matches the small, medium or large tabbed top-navigation detail template. Null context
        /// or null template gives false.
        /// </summary>
        public bool IsCurrentPageTabbedTransactionPage()
        {

            if (OpsContext == null)
            {
                return false;
            }

            if (OpsContext.PageTemplateID != null)
            {
                bool isMatchingTemplate = OpsContext.PageTemplateID.Contains("Tabbed.TabbedNavBarTopDetailSmall") || OpsContext.PageTemplateID.Contains("Tabbed.TabbedNavBarTopDetailMedium") || OpsContext.PageTemplateID.Contains("Tabbed.TabbedNavBarTopDetailLarge");
                return isMatchingTemplate;
            }

            return false;
        }
        /// <summary>
        /// Pool of colors for table assignment for Single Server Employees
        /// </summary>
        public List<Int32> EmployeeColorPool
        {
            get { return GetEmployeeColorPool(); }
        }

        /// <summary>
        /// The same list instance is returned every time and refilled in place, so a caller holding
        /// it sees its contents change on the next read of EmployeeColorPool.
        /// </summary>
        private List<Int32> employeeColorPool = new List<Int32>();
        
        /// <summary>
        /// Color pool is based on TMS Sections at MWS Level
        /// </summary>
        /// <returns>Employee color pool</returns>
        private List<Int32> GetEmployeeColorPool()
        {
            // Read TMS Sections from MWS
            List<DbTMSSection> allSections = this.OpsContext.DataStore.ReadAllTMSSections(this.CurrentWsRvcId);

            // When the store returns null or no sections, the previous colors are kept as they
            // were. Otherwise the list is cleared and gets one color per section in the order
            // returned. Example: three sections read, then none: the pool still has the three old
            // colors. OpsContext must be set, because it is dereferenced before this test.
            if (allSections != null && allSections.Count > 0)
            {
                this.employeeColorPool.Clear();
                foreach (DbTMSSection section in allSections)
                {
                    this.employeeColorPool.Add(section.SectionColor);
                }
            }
            return this.employeeColorPool;
        }
                
        public Dictionary<Int32, Int32> colorUsageMap = new Dictionary<Int32, Int32>();
        /// <summary>
        /// This property maintains the current assignment of the color for particular employees
        /// </summary>
        public Dictionary<Int64, TableManagement.EmployeeTableAssignment> empColorMap = new Dictionary<Int64, TableManagement.EmployeeTableAssignment>();
        internal Dictionary<Int32, TotalsPosting.CGwDiningTableStatus> DiningTableStatusList = new Dictionary<int, TotalsPosting.CGwDiningTableStatus>();
        internal Dictionary<Int64, MenuItemSummaryEntry> MenuItemSummaryList = new Dictionary<Int64, MenuItemSummaryEntry>();
        /// <summary>
        /// Keyed by employee ID and holding a language ID for each.
        /// </summary>
        internal Dictionary<DbKey.EmployeeID, DbKey.LangID> EmployeeLanguageList = new Dictionary<DbKey.EmployeeID, DbKey.LangID>();
        internal Dictionary<DbKey.CmReceptacleTemplateID, Dictionary<DbKey.CmItemID, DbCmCashPullThreshold>> ReceptacleTemplateList = new Dictionary<DbKey.CmReceptacleTemplateID, Dictionary<DbKey.CmItemID, DbCmCashPullThreshold>>();
        internal Dictionary<string, Elmetor.TableManagement.Common.SectionLayoutTable> SeatingSectionLayoutList = new Dictionary<string, Elmetor.TableManagement.Common.SectionLayoutTable>();
  

        internal Elmetor.PosCore.State.PosAuthenticationState OpsAuthenticationState = new Elmetor.PosCore.State.PosAuthenticationState();

        internal RvcEventNotify UpdateStatusDataSet = new Elmetor.PosCore.Common.RvcEventNotify();
        internal RvcEventNotify RefreshDatabaseNotifySet = new RvcEventNotify();
        /// <summary>
        /// Takes the repository's shared Instance, so it is the same object that other users of
        /// P2PCheckInfoRepository.Instance see.
        /// </summary>
        internal Elmetor.PosCore.CheckSharing.P2PCheckInfoRepository CheckInfoRepository = P2PCheckInfoRepository.Instance;

        /// <summary>
        /// Read from the POS client registry when the processor is constructed, with 0 when the
        /// value is absent.
        /// </summary>
        public int DebugQuebecSrm = RegistryUtils.GetPosClientIntValue(RegistryKeyConstants.DEBUG_QUEBEC_SRM, 0);
        public int QuebecSrmCertification;

        #region Private Members
        /// <summary>
        /// UpdateDisplayProperties resets this to OpsTransitionState.Initial when it clears the
        /// check session.
        /// </summary>
        private OpsTransitionState m_PreviousOpsTransitionState;
        private string m_HoldIndicator;

        private OpsContext m_OpsContext = null;

        private bool m_Initialized = false;        
        private bool m_UIReady = false;

        LazyPlaybackJob mLazyPlaybackJobQueueItem = null;
        Elmetor.LES.MWS.SystemServices.Jobs.JobQueueItem mUpdateStatusBitsJobQueueItem = null;
        SaveMRequestsBakJob mBackuCheckPostingJobQueueItem = null;

        /// <summary>
        /// These router fields are exposed read-only through PaymentRouter, LoyaltyRouter and
        /// StoredValueRouter, and they return null until assigned.
        /// </summary>
        private Elmetor.Payment.PaymentRouter m_PaymentRouter = null;
        private Elmetor.CommandModule.Loyalty.LoyaltyRouter m_LoyaltyRouter = null;
        private Elmetor.CommandModule.StoredValue.StoredValueRouter m_StoredValueRouter;

        private PosCore.Extensibility.ExtensibilityEGatewayRequestSender m_ExtensibilityEGatewayRequestSender = null;
        private bool m_CheckToReloadExtensibility = false;
        private const string PERFORMANCE_TEST_KEY = "PerformanceTest";
        private const string AUTO_RELOAD_EXTENSIBILITY = "AutoReloadExtensibility";
        /// <summary>
        /// A fixed carriage return and line feed, unlike Environment.NewLine, which
        /// GetCommandProcessorsState uses.
        /// </summary>
        private const string NewLine = "\r\n";

        private bool m_MacroActive;
        private bool m_MacroPaused;
        private bool m_MacroWaitingForInput;
        private IList<OpsCommand> m_MacroCommandList;
        private int m_NextMacroCommand;
        #endregion

        #region Public Members
        #region Properties       
        /// <summary>
        /// Starts true for a newly created processor.
        /// </summary>
        public bool m_FirstSignIn = true;

        public List<AuthenticationRecord> m_AuthenticationType = new List<AuthenticationRecord>();

        public PosCore.DataStore.DataStoreClient DataStore { get; set; }
        public Hardware.IPosDevices DeviceManager { get; set; }

        
        /// <summary>
        /// Returns the router through its IPayment interface only.
        /// </summary>
        public IPayment PaymentRouter
        {
            get { return m_PaymentRouter; }
        }

        public Loyalty.ILoyaltyRouter LoyaltyRouter
        {
            get { return m_LoyaltyRouter; }
        }

        public CommandModule.StoredValue.IStoredValueRouter StoredValueRouter
        {
            get
            {
                return m_StoredValueRouter;
            }
        }

        /// <summary>
        /// These properties have private setters, so only this class can assign them.
        /// </summary>
        public PosCore.Common.Classes.OpsCashManagement CashManagement { get; private set; }

        public PosManagedDevices.PowerStatus PowerStatus { get; private set; }

        public PosManagedDevices.WirelessQuality WirelessQuality { get; private set; }

        public DisplayOrientation CurrentOrientation { get; set; }

        public Elmetor.GMSDataService.IGMSDataServiceClient GMSDataServiceClient { get; set; }

        public string TabletID { get; private set; }
        
        #endregion

        #region Fields
        #endregion
        #endregion
        #region Public Methods     
        #region Initiazliers
        #region Care Handler
       
      
        #endregion

        #region Etc
        public List<DbMenuItemGroup> MIGroupDetailList = new List<DbMenuItemGroup>();
        public List<DbDepositDetail> m_DepositDetails = new List<DbDepositDetail>();
        public List<DbTaxClass> OverrideTaxClassList = new List<DbTaxClass>();

        private const int ROLLING_ADDEND_OFFSET = 77;
        private const string FILE_TEXT_S = "ELMETOR Encrypted ISL Script File";
        private const int StartFieldContentLength = 3;
        private const char StartFieldContentChar = '!';
        private const int CommentFieldStartPos = 3;
        private const int SizeFieldLength = 4;
        #endregion
        #endregion
        #endregion	

        #region Global Application Cache
        /// <summary>
        /// Non-generic Hashtable, so keys and values are untyped objects and readers must cast
        /// them.
        /// </summary>
        private Hashtable GlobalApplicationCache = new Hashtable();
        #endregion

        #region Private/Protected Methods
        #region Initiazliers
        #endregion

        #endregion	

        #region Implementation        
        #endregion

        #region Merged From NewOpsProcessor


        /// <summary>
        /// Write-only: it stores the number in m_WorkstationID and offers no getter.
        /// </summary>
        public int WorkstationID
        {
            set
            {
                m_WorkstationID = value;
            }
        }

        #endregion

        #region PCD Profiling
        private CreateClearPCDJob Clearjob;
        #endregion
        #region Core Posting

        private OpsProcessor.PostingError mPostingError;
        /// <summary>
        /// Upper limit on how many posting errors are reported.
        /// </summary>
        private const int MAX_POSTING_ERRORS_TO_REPORT = 10;
        #region ColorAssignment

        #endregion

        #endregion

       
        #region EngageCallbackHandlers
        
        #endregion

        /// <summary>
        /// Local time, taken by the field initializer before the constructor body runs.
        /// </summary>
        internal System.DateTime StartTime = System.DateTime.Now;

        #region AutoTest
        internal AutoTest AutoTest = new AutoTest();
        #endregion

        internal Elmetor.PosCore.Transaction.TransactionState TransactionState = new TransactionState();
        #region System Properties

        /// <summary>
        /// Forwards to the text initializer; UpdateDisplayProperties sets the language and active
        /// employee on this object.
        /// </summary>
        internal TranslatedText Text
        {
            get { return m_TranslatedTextInitializer.Text; }
        }

        private TranslatedTextInitalizer m_TranslatedTextInitializer = new TranslatedTextInitalizer();
        #endregion

        #region UserManagement

        /// <summary>
        /// Unlike EmplSession, this does not check TransactionState for null.
        /// </summary>
        internal DbWorkstation UwsDef
        {
            get
            {
                return TransactionState.UwsDef;
            }
        }

        /// <summary>
        /// Returns null when TransactionState is null instead of throwing.
        /// </summary>
        internal EmployeeSession EmplSession
        {
            get
            {
                if (TransactionState != null)
                {
                    return TransactionState.EmployeeSession;
                }
                return null;
            }
        }
        #endregion

        #region Keyboard Processing

       
        
        #endregion

        #region Other Handlers
       

        #endregion

        #region MSD
               
        #endregion

        #region Receipts

    

        private PageTrail m_PageTrail = new PageTrail();

        #endregion

        /// <summary>
        /// UpdateDisplayProperties replaces this with the translated NEEDS_INITIALIZATION text.
        /// </summary>
        internal string EntryArea = "";
        internal string UnmaskedEntryArea = "";
        internal ITranslatableString PromptArea = new FixedString(string.Empty);

        #region Operations
        internal Elmetor.Ops.Reports.ReportDataHandler ReportHandler = new Reports.ReportDataHandler();

        #endregion

        #region Window Management
        #endregion

        #region Hardware Support
        internal MStation MStation = new Elmetor.Ops.Hardware.MStation();

        private bool _pageChangeAllowed = true;

        #endregion

        #region Region Store and Forward

        /// <summary>
        /// Created signaled, so the first wait passes at once and the event then resets itself
        /// until Set is called again.
        /// </summary>
        private AutoResetEvent handle = new AutoResetEvent(true);

        #endregion

        internal LinkedList<String> ExtAppLoadLog = new LinkedList<string>();

        internal DateTime ExtLastReinitDateTime = DateTime.MinValue;

        /// <summary>
        /// Holds "?" until a real URL is assigned.
        /// </summary>
        internal String EGatewayURL = "?";              

        #region CompLieMonitor

        /// <summary>
        /// An object with no state of its own; it is only useful as a lock target.
        /// </summary>
        internal object DatastoreAccess = new object();

        #endregion

        internal String LastKeyBoardEntry = "";

        /// <summary>
        /// Stored in UTC, while StartTime is local time, so they should not be compared without
        /// converting one of them.
        /// </summary>
        internal DateTime LastActivity = DateTime.UtcNow;

        #region DataStore
        
        /// <summary>
        /// Clone gives a writable copy of the number format current at construction, so changing it
        /// does not change the thread culture's own NumberFormatInfo.
        /// </summary>
        internal System.Globalization.NumberFormatInfo OpsNumberFormatInfo = (System.Globalization.NumberFormatInfo)System.Globalization.NumberFormatInfo.CurrentInfo.Clone();

        


        #region Container Tracking Properties
        
        #endregion

        #endregion


        #region Handled Exceptions
         #endregion        

        #region SystemDownGrpa
         #endregion

        #region Report Data
         #endregion
        /// <summary>
        /// When false, UpdateDisplayProperties returns at once and changes nothing.
        /// </summary>
        internal bool EnableUpdateDisplayProperties = true;

        private bool EngageCompiledIn = true;

        /// <summary>
        /// Starts at zero nesting depth.
        /// </summary>
        private int _EngageNesting = 0;

        private bool _EngageLoadError = false;

        #region OpsAuthentication
        private Elmetor.Ops.Operations.Authentication _opsAuthentication;
        #endregion
        #region Suspend Printer Store Helper

        #endregion
        #region Ops Errors

        /// <summary>
        /// Opens a modal WinForms box and waits for an answer. Ok gives an OK button and any other
        /// button type gives Yes and No; Error gives the error icon and any other icon type gives
        /// the warning icon. The answer is mapped back, for example a YesNo box answered No returns
        /// StdDlgButtonType.No.
        /// </summary>
        private PosCore.DataStore.DataStoreClient.StdDlgButtonType ShowErrorMessageDlg(string formCaption, string errorMessage, PosCore.DataStore.DataStoreClient.StdDlgButtonType buttonType, PosCore.DataStore.DataStoreClient.StdDlgIconType iconType)
        {
            MessageBoxButtons buttons = buttonType == PosCore.DataStore.DataStoreClient.StdDlgButtonType.Ok ? MessageBoxButtons.OK : MessageBoxButtons.YesNo;
            MessageBoxIcon icon = iconType == PosCore.DataStore.DataStoreClient.StdDlgIconType.Error ? MessageBoxIcon.Error : MessageBoxIcon.Warning;

            DialogResult result = MessageBox.Show(errorMessage, formCaption, buttons, icon, MessageBoxDefaultButton.Button1);
            switch (result)
            {
                case DialogResult.OK:
                    return PosCore.DataStore.DataStoreClient.StdDlgButtonType.Ok;
                case DialogResult.Yes:
                    return PosCore.DataStore.DataStoreClient.StdDlgButtonType.Yes;
                case DialogResult.No:
                    return PosCore.DataStore.DataStoreClient.StdDlgButtonType.No;
            }

            // Reached only if the dialog returns something other than OK, Yes or No; the message
            // comes from the translated text table.
            throw new Exception(Text.GetString(OpsText.EOpsProcessorErrorsIds.UNEXPECTED_DIALOG_RESULT));
        }

        #endregion

        #region EngageText

        #endregion
        /// <summary>
        /// Cleared to null by UpdateDisplayProperties when it resets the check session.
        /// </summary>
        internal OpsCommand popupStoredCommand;
        internal DbMenuItemClass popupStoredMiClass;
        #region Condiments Popup
        internal bool CondimentGroupDone;
        internal bool PopupCondimentRecalled;
        internal decimal DscOverride;
        #endregion

        #region Workstation Definition processing
        private bool _workstationDefinitionNeedsRefresh;
        #endregion


        #region Log Fetched App Properties

        #endregion

        #region Exported App Properties

        #endregion

        #region UIReady
       
     
        #endregion

        private Elmetor.Portability.UniqueSet<OpsCommandType> m_InternalCommands;


        #region Transfer Check

        /// <summary>
        /// Transfer range values stored as from/to pairs for check, revenue center, table and
        /// group.
        /// </summary>
        internal int AddXferCheckFrom;
        internal int AddXferCheckTo;
        internal int AddXferRvcFrom;
        internal int AddXferRvcTo;
        internal int AddXferTableFrom;
        internal int AddXferTableTo;
        internal int AddXferGroupFrom;
        internal int AddXferGroupTo;
        #endregion

        #region Card Payment Dialog
        private bool m_InExtCommand;

        #endregion

        #region EGateway Certification
        #endregion

        internal DbKey.RevCtrID PopupRvcId;
        internal int ActiveVisualState;
        internal int prevVisualState;
        #region Online Capture

        #endregion

        #region Online Payment
        private bool _PreviousLoginFailed;
        private bool _PreviousHomeFailed;

        private bool _EngageDisplayed;

        internal decimal initialAuthAmount;

        #endregion
        #region Requisition

        #endregion

        #region system

        /// <summary>
        /// Read and reset to false by UpdateDisplayProperties when it clears the check session.
        /// </summary>
        private bool isClear;

        #endregion

        internal FilterMenuItem FilterMI;

        #region EmployeeShifts

        #endregion

        /// <summary>
        /// List of Combo sides Cached from receipe 
        /// </summary>
        private List<int> mComboSidesList = new List<int>();
        private bool mRefreshComboSidesCacheRequired;
        private bool mRefreshMIGroupCacheRequired;
        private object mPostingErrorLock = new object();
        
        #region RefreshDatabase
        /// <summary>
        /// Public getter and setter with no logic.
        /// </summary>
        public bool UpdateOccuredInTimer { get; set; }
        #endregion



        #region BEO
        #endregion


        #region Summary Evaluation

        

        #endregion

        #region Message Handling & Routing



        #endregion

        #region LoyaltyEAT

        #region LoyaltyTickets

        #endregion

        #region  Loyalty_Tender Discount
        #endregion
        #endregion

        #region DiagnosticCommandHandler

        #endregion

        #region Check Reopen
        #endregion
        #region Cache Managment
       
        #endregion

        #region Damage

        #endregion

        #region Undo

        #endregion

        #region appliedtax
        #endregion

        #region Send Check Info

        #endregion

        #region Suspend Check
       
        #endregion

        #region Filter Lines
       
        #endregion

        #region Fire Dump
        private bool IsPaymentConfigurationUpdatePending;
        #endregion
        
        #region AfterSales
        #endregion

        #region Duke CAPS

        #endregion


        #region Duke GMS

        #endregion

        #region Duke EGateway

        #endregion

        #region DPT Enhancement
        #endregion

        #region Combo Pricing


        #endregion

        #region Journaling

        /// <summary>
        /// Null until assigned; UpdateDisplayProperties calls StartLogging on it, so it must be set
        /// before that method runs with the gate open.
        /// </summary>
        internal PosCore.Posting.JournalFormatter Journal = null;

        private string _journalText;
        private bool _recordActive;

        #endregion

        /// <summary>
        /// Assigned in the constructor with a reference back to this processor.
        /// </summary>
        internal AlertProcessor AlertsProcessor = null;

        #region PMC service
        
        #endregion

        #region Refused EMV card
        #endregion

        #region Item Availability
        #endregion Item Availability

                
        #region CustomerDetails
        #endregion CustomerDetails

        #region AvoidDupicateProcessingofPersistentCommands
        #endregion

        #region Wtih Tax Adjustments
        #endregion

        internal bool CheckAndPostingConfigured = false;
                                

        #region OpsStoringFailed
        #endregion

        #region Context Menu
        #endregion

        #region LanguageSelection
        /// <summary>
        /// These four language properties have private setters and are filled by
        /// UpdateDisplayProperties.
        /// </summary>
        internal int CurrentLocaleId { get; private set; }
        internal int CurrentLangId { get; private set; }
        internal int GuestCheckAndCustomerDisplayLangId { get; private set; }
        internal int PopupGuestCheckAndCustomerDisplayLangId { get; private set; }
        
        /// <summary>
        /// Sets the UI language from the given locale, then the guest check and customer display
        /// language from the employee. It copies that culture's AM/PM designators into the current
        /// culture, may clear the check session, and finally starts journal logging. Both guest
        /// language properties get the same ID here.
        /// </summary>
        internal void UpdateDisplayProperties(int employeeId, int currentLocaleId, bool ignoreJournalLocale )
        {
            if (EnableUpdateDisplayProperties == false)
            {
                return;
            }

            // The locale is mapped to a language ID before either property is stored, so both
            // properties always come from the same locale.
            int currentLangId = DbLanguage.GetLangIdForLocaleId(currentLocaleId);
            CurrentLocaleId = currentLocaleId;
            CurrentLangId = currentLangId;

            DbLanguage guestCheckAndCustomerDisplayLangId = GetEmployeeLanguage(employeeId); 
            this.PopupGuestCheckAndCustomerDisplayLangId = guestCheckAndCustomerDisplayLangId.Id;
            this.GuestCheckAndCustomerDisplayLangId = guestCheckAndCustomerDisplayLangId.Id;

            // new CultureInfo throws CultureNotFoundException when TextLocaleName is not a culture
            // name known to .NET, leaving the remaining steps undone.
            CultureInfo guestCheckAndCustomerDisplayCultureInfo = new CultureInfo(guestCheckAndCustomerDisplayLangId.TextLocaleName);
            this.CurrentGuestCheckAndCustomerDisplayCultureInfo = guestCheckAndCustomerDisplayCultureInfo;
            this.CurrentGuestCheckAndCustomerDisplayLocaleId = guestCheckAndCustomerDisplayCultureInfo.LCID;
            
            // Writes into the thread's current culture, so all later time formatting on this
            // thread uses the guest language's AM/PM text while other formats stay; if that
            // culture is read-only, the assignments throw InvalidOperationException.
            var currentDateTimeFormat = CultureInfo.CurrentCulture.DateTimeFormat;
            var guestCheckAndCustomerDisplayCultureDateTimeFormat = guestCheckAndCustomerDisplayCultureInfo.DateTimeFormat;
            currentDateTimeFormat.AMDesignator = guestCheckAndCustomerDisplayCultureDateTimeFormat.AMDesignator;
            currentDateTimeFormat.PMDesignator = guestCheckAndCustomerDisplayCultureDateTimeFormat.PMDesignator;            

            // The UI language comes from the locale passed in, not from the employee's guest check
            // language.
            Text.SetLanguageCode(currentLangId);      // so the text will come out in the correct language
            Text.SetCurrentActiveEmployee(employeeId);

            // The reset needs all three conditions: RequireUIUpdate, an existing session, and
            // isClear. The check calculation is cleared before the session reference is dropped,
            // and isClear is reset so the next call does not repeat it.
            if (this.RequireUIUpdate)
            {
                if (CheckSession != null && isClear)
                {
                    CheckSession.ClearCheckCalc(this);
                    this.CheckSession = null;

                    this.TransactionState.OperationsActive = false;
                    this.TransactionState.RepeatingCommand = false;
                    this.TransactionState.CheckResult = 0;
                    this.popupStoredCommand = null;
                    m_PreviousOpsTransitionState = OpsTransitionState.Initial;
                    isClear = false;
                }
            }

            this.EntryArea = Text.GetString(OpsText.EOpsProcessorErrorsIds.NEEDS_INITIALIZATION);    // displayed on the design time click screen

            // Runs last, after the languages and culture have been set.
            this.Journal.StartLogging(ignoreJournalLocale);

        }



        #endregion


        #region Login Page

        #endregion

        #region TableLayout
        #endregion
 


        #region Loyalty
        #region MagstripeLookup
        #endregion

        #region Loyalty Expiration Store and Forward
        #endregion

        #region IncomingRequestHandler


        #endregion
        #region PaymentRequestHandler
       
       
        #endregion

        #region Doc Event Envelope Processor

        #endregion
        #region M-Station

        #endregion

        #region CIANDA

        #endregion
        #region Offline Sales Cleared

        #endregion 

        #region RecoveryMode
        #endregion

        #region SpecifiedPaymentTotal
        #endregion

        #region Loyalty Reprints

        #endregion


        #region Offline Authorizations Processing
        #endregion Offline Authorizations
        #endregion

        private uint mWarnMemoryThreshold = 0;

        private uint mErrorMemoryThreshold = 0;

        private ulong mErrorMinInstalledPhysicalMemory = 0;

        private Elmetor.EGatewayHandlerCommon.ManagedRequestsUtils.DbResourceInfo mDbResourceInfo = new Elmetor.EGatewayHandlerCommon.ManagedRequestsUtils.DbResourceInfo();

        /// <summary>
        /// 5*1024*1024*2 is 10485760, twice mErrorDisk's 5242880; the products are computed as int
        /// and then widened to ulong, and all fit.
        /// </summary>
        private ulong mWarnDisk = 5 * 1024 * 1024 * 2;

        private ulong mErrorDisk = 5 * 1024 * 1024;

        /// <summary>
        /// 15*1024*1024 is 15728640 for the warning level, against 10485760 for the error level
        /// below.
        /// </summary>
        private ulong mWarnMemoryMinPhysicalMemory = 15 * 1024 * 1024;

        private ulong mErrorMemoryMinPhysicalMemory = 10 * 1024 * 1024;

        /// <summary>
        /// Warning level for the MSR battery, set to 30.
        /// </summary>
        private long mWarnMSRBatteryLevel = 30;
       

        #region BatteryNotification
        #endregion

        #region Table Service Mode

        #endregion

        #region SignatureCapture

        #endregion

        #region ExtensibilityEMV
        #endregion

        #region Extensibility
        #region Keys

        private string[] m_ignoreAppList;
       
        #endregion
        #region Logging
        #endregion
        #endregion

        #region Extensibility Events

        /// <summary>
        /// Read from the gateway configuration when the processor is built, defaulting to false.
        /// </summary>
        private bool m_ShowExtensibilityEvents = Elmetor.LES.EGateway.EGatewayEnvironment.Instance.GetBoolConfigValue("Debug.ShowExtensibilityEvents", false);

     

        #endregion
        // A list of the nested processors in LIFO order
        private Stack<CommandProcessorStackEntry> m_CommandProcessors = new Stack<CommandProcessorStackEntry>();
        /// <summary>
        /// First in, first out, unlike the LIFO stack of command processors above.
        /// </summary>
        private Queue<OpsCommand> m_QueuedCommands = new Queue<OpsCommand>();

        /// <summary>
        /// A Stack enumerates from the top, so the most recently pushed processor is listed first.
        /// Each line is the position from 1, a dot and the processor's full type name. Example: A
        /// pushed and then B gives "1. B" then "2. A". An empty stack gives an empty string.
        /// </summary>
        internal string GetCommandProcessorsState()
        {
            StringBuilder state = new StringBuilder();
            int position = 1;
            foreach (CommandProcessorStackEntry entry in m_CommandProcessors)
            {
                state.AppendFormat("{0}. {1}{2}", position++, entry.CommandProcessor.GetType().FullName, Environment.NewLine);
            }
            return state.ToString();
        }

        #region Exception Command logging
        /// <summary>
        /// Read from configuration at construction, with 50 when the setting is absent.
        /// </summary>
        private int m_ExceptionCommandLogCount = Elmetor.LES.EGateway.EGatewayEnvironment.Instance.GetIntConfigValue("ExceptionCommandLogCount", 50);
        #endregion
        

        #region DiagnosticMode
        #endregion

        #region ExtensibilityExceptionLock
        #endregion

        #region Extensibility operations
        /// <summary>
        /// Created with the processor and exposed read-only through OpsExecutionEnvironments.
        /// </summary>
        private PosCore.Extensibility.Implementation.ExecutionEnvironmentRepository m_ExtensibilityEnvironments = new ExecutionEnvironmentRepository();

        private PosCore.Extensibility.DataStore.DataStoreClient m_ExtensibilityDataStore = new PosCore.Extensibility.DataStore.DataStoreClient();

        private OpsSessionState m_ExtensibilityOpsState = new OpsSessionState();

        /// <summary>
        /// Returns the same session state object for the life of the processor, since nothing here
        /// replaces it.
        /// </summary>
        internal OpsSessionState OpsExtensibilityState
        {
            get
            {
                return m_ExtensibilityOpsState;
            }
        }

        internal PosCore.Extensibility.DataStore.DataStoreClient ExtensibilityDataStore
        {
            get
            {
                return m_ExtensibilityDataStore;
            }
        }

        internal ExecutionEnvironmentRepository OpsExecutionEnvironments
        {
            get
            {
                return m_ExtensibilityEnvironments;
            }
        }
        #endregion
        #region PerformanceTestKey
        #endregion

        #region ExecutionNode Timing
        #endregion


        #region internal Methods

       
                

        
        private DateTime m_LastTime = DateTime.MinValue;



        #endregion

        public TotalsPosting.CheckListFilter Filter { get; set; }

        internal Elmetor.PosCore.Common.RvcEventNotify CheckRepositoryWsSet;
        #region FiscalCertification
        private DateTime m_LastExtTime = DateTime.Now;
        /// <summary>
        /// Number of seconds, read at construction with 15 as the default; m_LastExtTime starts at
        /// the local time of construction.
        /// </summary>
        private int m_extReloadSecs = LES.EGateway.EGatewayEnvironment.Instance.GetIntConfigValue("Debug.CheckToReloadExtensibilitySeconds", 15); 

        #endregion
        #region Card Coupon Interface
        #endregion 

        #region Wellness Services
        #endregion

        #region BumpBar

        #endregion
        
        #region Split Page Detail Service
        #endregion

        #region UI Refresh
        #endregion

        #region GuestSpeedoMeter
        #endregion 

        #region Menu Item Search
        #endregion

        #region PaymentProcess
        #endregion

        #region Performance
        private List<Decimal> lstPCDData = new List<Decimal>();
        #endregion
        #region MDIClient
        #endregion
        #region Self Ordering Flow
        #endregion

        #region Loss Prevention



        #endregion

        #region eatecRestaurant
        #endregion


        #region Invoice transaction
        #endregion Invoice Transaction


        #region Cash Payout

        #endregion



        #region Fiscal Printer
        #endregion

        #region AsyncCommands
        private ICommandProcessor m_AsyncCommandProcessor = null;
        #endregion

        #region GmsDatabase

        #endregion

                


        #region SaveTenderTip

        #endregion

        #region Wildcard Prefix Handling
        #endregion



        #region FiscalBarcode
        private string mUnitDesc = String.Empty;

        #endregion
        #region Online Payment Before Send
        #endregion

        #region RecoveryMode_ReturnToState
        /// <summary>
        /// Starts empty.
        /// </summary>
        internal List<OpsCommand> OpsCommandsToReplay = new List<OpsCommand>();
        #endregion

        #region Finalize Initialization
        private TimingWrapper t;
        private int startIndex;
        private Elmetor.DataStore.DataStoreScheduler mScheduler;
        private bool mStartUpCompleted;

        /// <summary>
        /// Forwards the message to ApplicationContext, which must be set first or a
        /// NullReferenceException is thrown.
        /// </summary>
        private void UpdateStarupDialog(string message)
        {
            ApplicationContext.UpdateStartupProgress(message);
        }

        #endregion
    }
}
