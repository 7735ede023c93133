/*
 * Starts the workstation's operations processor and answers locale, numeral, currency and printing
 * queries for it. Start must run first, on the thread that later calls VerifyAccess. It loads
 * resource thresholds, checks the local database, starts the data store, translated text and
 * extensibility data, and then wires communications, posting, data distribution and background
 * jobs. It throws if no posting service URL is configured. The locale helpers read language rows
 * from the same DataStore. ConvertNumerals uses the nativeNumerals field that HasNativeNumerals
 * last set, so the two calls depend on their order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.Engage.Hosting;
using Elmetor.GMSDataService;
using Elmetor.GroupEventHandler;
using Elmetor.LES.EGateway;
using Elmetor.LES.EGateway.EGatewayClient;
using Elmetor.LES.MWS.SystemServices.Jobs;
using Elmetor.LES.MWS.Utils;
using Elmetor.Ops.CommandHandlers;
using Elmetor.Ops.Communications;
using Elmetor.Ops.DetailedTiming;
using Elmetor.Ops.Extensibility;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.Posting;
using Elmetor.Ops.TableManagement;
using Elmetor.PosCore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.EventNotifications;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Text;
using Newtonsoft.Json;
using SimphonyUtilities.Common;
using SimphonyUtilities.CPCPlatform;
using SimphonyUtilities.Settings;

namespace Elmetor.Ops
{
    internal partial class OpsProcessor : IOpsProcessor, IPrintStateProvider, IHostApplication
    {
        ///
        /// Calls the services in the associated data store and returns when all services are initialized.
        ///

        public void Start()
        {
            // The thread that calls Start becomes the owning thread, and VerifyAccess throws for
            // any other caller, so Start must run on the thread that will keep using this
            // instance.
            m_ThreadId = Thread.CurrentThread.ManagedThreadId;

            // The exchange model data store must first be initialized as it will reload any changed files which have
            // not been processed.
            OpsLogger.LogGCSweepTime("OpsProcessor - Start");
            OpsLogger.LogAlways("OPS Workstation ID: " + m_WorkstationID + " ThreadID: " + m_ThreadId);

            // The timing wrapper and start index are kept in fields rather than locals, so another
            // member can end this timing span.
            t = new TimingWrapper();
            startIndex = t.StartTiming("OpsProcessor.Start");

            //[Tablet] tablet mode initialization. TabletMode is a readonly static variable.
            if (SimphonyEnvironment.CPCPlatform.TargetPlatform == ETargetPlatform.CPC_M_TABLET)
            {
                IsHandheldStatic = true;
            }

            //for testing
            const string isHhtEGwEnv = "Debug.IsHht";
            // When the config key is present, its boolean value replaces the platform-based
            // setting in either direction, so a value of false turns handheld mode off even on a
            // tablet platform; when the key is absent the platform result stands.
            string ishhtEnVVar = EGatewayEnvironment.Instance.GetConfigValue(isHhtEGwEnv, null);
            if (ishhtEnVVar != null)
            {
                IsHandheldStatic = EGatewayEnvironment.Instance.GetBoolConfigValue(isHhtEGwEnv, false);
            }

            // The context, communication state and offline state are created before any later
            // step, because those steps and the event handlers they register read them.
            m_OpsContext = new OpsContext(this);
            CommState = new CommState();
            OfflineState = new OfflineState(this);

            // set DB settings for OPS, which is the Services section, retrieved from mws.dll.config
            DatabaseSettings dbSettings = DatabaseSettings.GetDbSettings(DatabaseSettings.DatabaseAlias.Services);

            // Without the Services database settings nothing else can start, so Start aborts here
            // with a translated error.
            if (dbSettings == null)
            {
                throw new Exception(this.Text.GetString(EOpsProcessorErrorsIds.EdataStoreNotInitialized));
            }

            try
            {
                // Each lookup passes the field's current value as the default text, so a missing
                // key leaves the built-in threshold unchanged. A value that does not parse jumps
                // to the catch, which keeps the fields already parsed and leaves the rest at their
                // defaults.
                mWarnDisk = ulong.Parse(EGatewayEnvironment.Instance.GetConfigValue("OpsWarnDiskThreshold", mWarnDisk.ToString()));
                mErrorDisk = ulong.Parse(EGatewayEnvironment.Instance.GetConfigValue("OpsErrorDiskThreshold", mErrorDisk.ToString()));

                mWarnMemoryThreshold = uint.Parse(EGatewayEnvironment.Instance.GetConfigValue("OpsWarnMemoryThreshold", mWarnMemoryThreshold.ToString()));
                mErrorMemoryThreshold = uint.Parse(EGatewayEnvironment.Instance.GetConfigValue("OpsErrorMemoryThreshold", mErrorMemoryThreshold.ToString()));

                mWarnMemoryMinPhysicalMemory = ulong.Parse(EGatewayEnvironment.Instance.GetConfigValue("OpsWarnMemoryMinPhysical", mWarnMemoryMinPhysicalMemory.ToString()));
                mErrorMemoryMinPhysicalMemory = ulong.Parse(EGatewayEnvironment.Instance.GetConfigValue("OpsErrorMemoryMinPhysical", mErrorMemoryMinPhysicalMemory.ToString()));

                mErrorMinInstalledPhysicalMemory = ulong.Parse(EGatewayEnvironment.Instance.GetConfigValue("OpsErrorMinInstalledPhysicalMemory", mErrorMinInstalledPhysicalMemory.ToString()));
            }
            catch (Exception ex)
            {
                OpsLogger.LogAlways(string.Format("OPS: Exception parsing resources monitoring settings in web.config.txt: [{0}]", ex.Message));
            }

            OpsLogger.LogAlways(string.Format("OPS: Resource monitoring settings: WarnDiskKB [{0}] ErrorDiskKB [{1}] WarnMemoryThreshold [{2}] ErrorMemoryThreshold [{3}] WarnMemoryMinPhysicalMemory[{4}] ErrorMemoryMinPhysicalMemory[{5}] WarnMSRBatteryLevel[{6}]",
                mWarnDisk, mErrorDisk, mWarnMemoryThreshold, mErrorMemoryThreshold, mWarnMemoryMinPhysicalMemory, mErrorMemoryMinPhysicalMemory, mWarnMSRBatteryLevel));

            mDbResourceInfo.mDbSettings = dbSettings;
            mDbResourceInfo.mErrorDiskThreshold = 0;
            mDbResourceInfo.mErrorMemoryThreshold = 0;
            mDbResourceInfo.mErrorMemoryMinPhysical = 0;
            mDbResourceInfo.mErrorMemoryMinInstalledPhysical = mErrorMinInstalledPhysicalMemory;


            // InitDbResourceInfo is called only for providers that are neither SQLite nor SqlCe3,
            // and on success it supplies the file name and growth that are logged. For those two
            // providers only the catalog name is logged.
            if (!mDbResourceInfo.mDbSettings.ProviderIsSQLite &&
                mDbResourceInfo.mDbSettings.DatabaseType != DatabaseSourceType.SqlCe3)
            {
                if (ManagedRequestsUtils.InitDbResourceInfo(mDbResourceInfo))
                {
                    OpsLogger.LogAlways(string.Format("OPS: Local DB file name is [{0}] growth [{1}]", mDbResourceInfo.mDbFileName, mDbResourceInfo.mGrowth));
                }
                else
                {
                    OpsLogger.LogAlways("OPS: Failed to get Local DB resource info");
                }
            }
            else
            {
                OpsLogger.LogAlways(string.Format("OPS: Local DB file name is [{0}]", mDbResourceInfo.mDbSettings.DBCatalog));
            }

            Boolean dbvalid = true;
            // The return value says whether the size check could run at all, and dbvalid holds its
            // result. An oversized database only logs and shows a warning, and startup goes on.
            if (ManagedRequestsUtils.IsDbSizeValid(mDbResourceInfo.mDbSettings.GetAlias().ToString(), out dbvalid))
            {
                if (dbvalid == false)
                {
                    OpsLogger.LogAlways("OPS:LocalDB has exceeded recommended maximum size");

                    // Display a warning message, with text conveying the need to deactivate non-essential 
                    // signal packs and consider archiving older transactions if not already live.
                    ShowMessage(this.Text.GetString(EOpsProcessorErrorsIds.DbLimitExceeded));
                }
            }
            else
            {
                OpsLogger.LogAlways("Could not validate if LocalDB has exceeded the recommended maximum size");
            }

            // From here on the resource info carries the warning thresholds for later resource
            // checks. The installed-memory minimum is reset to 0, so only the pass above applies
            // it.
            mDbResourceInfo.mErrorDiskThreshold = mWarnDisk;
            mDbResourceInfo.mErrorMemoryThreshold = mWarnMemoryThreshold;
            mDbResourceInfo.mErrorMemoryMinPhysical = mWarnMemoryMinPhysicalMemory;
            mDbResourceInfo.mErrorMemoryMinInstalledPhysical = 0;


            // Initializing this before dataStore reset language to TDO's language ID.
            // This is to ensure we have resources during startup journaling
            InitializeTransText(DataStoreClient.GetKdsControllerLanguageID());
            // ReplaceViews is set on the shared settings object before StartDataStore receives it.
            dbSettings.ReplaceViews = true;

            // The status string returned here is passed on to the extensibility data store's
            // Initialize below.
            string dbStatus = StartDataStore(dbSettings);
            OpsLogger.LogGCSweepTime("OpsProcessor - DataStore started");

            // When this workstation's row exists, its service host ID selects which posting and
            // backup URLs are looked up. Its service ID is written to the gateway settings only
            // when the config has no WSTATIONServiceID value yet.
            DbWorkstation DbUws = DataStore.ReadWorkstationByID(DbWorkstationID);
            DbKey.ServiceHostID uwsSHostId = new DbKey.ServiceHostID();

            if (DbUws != null)
            {
                uwsSHostId = DbUws.ServiceHostID;

                if (EGatewayEnvironment.Instance.GetConfigValue("WSTATIONServiceID", null) == null)
                {
                    AppSettings.GetInstance().SetValue(AppSettings.EAppSettingFileChoice.EGatewayConfig,
                        AppSettingsKeyConstants.WSTATION_SERVICE_ID, DbUws.ServiceID.ToString());
                }
            }

            ApplicationContext.UpdateStartupProgress(StartupMessages.InitializingTranslatedText);

            // Translated text is initialized a second time, now with no language argument, after
            // the data store has started.
            InitializeTransText();

            UpdateStartupProgress(StartupMessages.InitializingExtensibilityData);
            m_ExtensibilityDataStore.Initialize(dbSettings, dbStatus, m_WorkstationID, DataStore.Property_HierStrucID());
            m_ExtensibilityEGatewayRequestSender = new ExtensibilityEGatewayRequestSender(DataStore);

            // Look in the context data store to get the COMM URL
            long postingCheckServiceID;
            // The posting URL is required. A null result shows an error, logs it and throws, so
            // none of the communication, posting or distribution setup below runs.
            string postingCheckUrl = DataStore.GetPostingServiceUrl(out postingCheckServiceID, uwsSHostId);

            if (postingCheckUrl != null)
            {
                CheckAndPostingConfigured = true;
                OpsLogger.LogAlways(string.Format("*** Posting URL **** OPS will post transactions to C+P service id [{0}] at URL [{1}]", postingCheckServiceID, postingCheckUrl));
            }
            else
            {
                ShowError(this.Text.GetString(EOpsProcessorErrorsIds.PostingServiceNotConfigured));
                OpsLogger.LogAlways(string.Format("A Check and Posting Service (CAPS) Service Host is required to start operations. Please configure a CAPS service host."));
                throw new Exception(this.Text.GetString(EOpsProcessorErrorsIds.PostingServiceNotConfigured));
            }

            UpdateStartupProgress(StartupMessages.InitializingCommunications);

            // CommState's EGatewayClient, created from the posting URL and the two service IDs, is
            // then used by the posting interface and by totals recovery.
            CommState.Initialize(postingCheckUrl, DbUws.ServiceID.Value, postingCheckServiceID);  // For the communications

            // Update check data stores
            List<long> saveToRvcIDList = new List<long>();

            UpdateStartupProgress(StartupMessages.InitializingCheckData);
            Action<string> progressDelegate = new Action<string>(UpdateStarupDialog);

            // Use the posting interface to update/process the check data stores
            PostingInterface = new PostingInterface();
            // The notification handler is attached before Init, so notifications raised while Init
            // processes the check data stores already reach this instance.
            PostingInterface.NotificationCallback += PostingInterfaceNotificationCallback; // handle notification - need to stop posting while loading property data, for example
            PostingInterface.Init(CommState.EGatewayClient, UpdateStatusDataSet.GetClient,
                dbSettings, this.DataStore, m_WorkstationID, DbUws.ServiceID.Value, progressDelegate, saveToRvcIDList);

            CheckInfoRepository.MyWorkstationId = m_WorkstationID;

            // Inits the event notification
            StatusNotifications.Instance.OnPrintStatus += HandlePrintStatus;

            StatusNotifications.Instance.OnReloadKitchenTheme += ReloadKitchenTheme;

            StatusNotifications.Instance.OnDatabaseUpdateMessage += HandleDatabaseRefresh;

            StatusNotifications.Instance.OnCheckOwnerChanged += HandleCheckOwnerChanged;

            StatusNotifications.Instance.OnActiveControllerChanged += ActiveControllerChanged;

            UpdateStartupProgress(StartupMessages.InitializingPosting);
            // The lazy playback job receives the posting interface, so it is started only after
            // Init has completed.
            mLazyPlaybackJobQueueItem = LazyPlaybackJob.StartJob(PostingInterface, PostingErrorDelegate);

            // Start up the data distribution and attach the check data stores
            DataDistributionClient distClient = new DataDistributionClient(m_WorkstationID, dbSettings,
                this.DataStore, GenerateTransTypeWriteDataAccesors(dbSettings));

            // Initialize GMS objects
            GMSPropertyDataService gmsPropertyDataService = new GMSPropertyDataService(dbSettings, this.DataStore,null);
            // The distribution client gets write accessors for GMS and OPS data. When no revenue
            // center has GMS enabled, a dummy client is created instead, so code that uses
            // GMSDataServiceClient has an instance in both cases.
            gmsPropertyDataService.GetGMSConfigurationsByRVC();

            if (gmsPropertyDataService.OneorMoreGMSEnabled == true)
            {
                OpsLogger.LogAlways("GMS is enabled");
                GMSDataServiceClient = GMSDataServiceClient.CreateWorkstationClient(dbSettings,
                    this.DataStore, postingCheckUrl, distClient);     
            }
            else
            {
                OpsLogger.LogAlways("GMS is not enabled ... will not perform any GMS functions");
                GMSDataServiceClient = GMSDataServiceClient.CreateDummyClient();
            }

            // Incoming OPS-type distribution data is routed to HandleGroupEventNotifications.
            distClient.RegisterForDataType(TransactionalDataType.OPS, this, null, HandleGroupEventNotifications);

            // The backup posting job starts only when a non-empty backup URL exists; otherwise
            // only a log line is written.
            string backupPostingCheckUrl = this.DataStore.GetBackupPostingServiceUrl(uwsSHostId);
            if (!String.IsNullOrEmpty(backupPostingCheckUrl))
            {
                OpsLogger.LogAlways(string.Format("*** Backup Posting URL **** OPS will post transactions to backup C+P service at URL [{0}]", backupPostingCheckUrl));
                mBackuCheckPostingJobQueueItem = SaveMRequestsBakJob.StartJob(dbSettings, backupPostingCheckUrl);
            }
            else
            {
                OpsLogger.LogAlways(string.Format("No backup C+P service configured"));
            }

            Druid.Initialize(m_WorkstationID);

            //GH1080	Balance BUG:  Out of balance after changing goods taxes
            TotalsRecoveryProcessor trp = new TotalsRecoveryProcessor(dbSettings, this.DataStore, CommState.EGatewayClient);
            trp.ResyncTotals();

            m_OpsContext.empColorAssign = new Elmetor.Ops.TableManagement.EmployeeColorAssign(this);

            // The same CommandProcessor instance becomes the bottom of the processor stack and
            // also the async command processor.
            CommandProcessor cp = new CommandProcessor(this);
            CommandProcessorStackEntry cpsEntry = new CommandProcessorStackEntry();
            cpsEntry.CommandProcessor = cp;
            m_CommandProcessors.Push(cpsEntry);
            m_AsyncCommandProcessor = cp;

            DataStore.OnReloadFile += DataStore_OnReloadFile;  // Will re-initialize extensibility data if reload required

            mUpdateStatusBitsJobQueueItem = UpdateStatusBitsJob.StartJob(PostingInterface, distClient) as JobQueueItem;

            //Must set a flag to indicate that startup is complete because Ops Engine is still sending commands to the ops processor.
            mStartUpCompleted = true;

            // The lock status is set only when the context and its processor reference exist.
            if (m_OpsContext != null && m_OpsContext.OpsProcessor != null)
                m_OpsContext.SetWorkstationLockStatus(Utility.GetWorkstationControlDescription(WorkstationActionType.Open, m_OpsContext.OpsProcessor));

            DefaultVisualState();

            //Get The User Experience ID and Update the context if the User Experience Assignment is available for the Rvc
            DbUserExpAssignment dbUeAssignment = DataStore.ReadUserExpAssignment(DbUws.DefaultRevCtrID.Value);
            // Only an assignment with a positive user experience object number replaces
            // m_DefaultUserExp, so 0 or a missing row leaves the default as it was.
            if (dbUeAssignment != null && dbUeAssignment.DefaultUserExpObjectNumber > 0)
            {
                m_DefaultUserExp = dbUeAssignment.DefaultUserExpObjectNumber;

                if (this.OpsContext != null)
                {
                    OpsContext.DefaultUserExpId = m_DefaultUserExp;
                }
            }

            /* Allow viscon MGR Operations - set viscon mangager invoice print status */
            this.OpsContext.TableManagement.GMSUpdateController.OC = this.OpsContext;

            // With this registration, the printer layer calls GetStateInfoForPrinting for state
            // info and raises RequestPrinterFromGroup, which GetPrinterFromGroup handles.
            WorkstationPrinters.AddStateProvider(this);
            WorkstationPrinters.RequestPrinterFromGroup += GetPrinterFromGroup;

            // When offline and at least one revenue center is loaded, the first revenue center's
            // controller is asked directly for its backup status. If the answer differs from the
            // stored BackupIsActive flag, ActiveControllerChanged brings the data in line.
            if (!CommState.IsConnected() && this.DataStore.RvcIdList.Any())
            {
                DbKdsController campsController = this.DataStore.ReadCurrentKDSController((int)this.DataStore.RvcIdList.First());
                if (campsController != null)
                {
                    string backupUrl = this.DataStore.GetServiceUrl(campsController.BackupServiceID);
                    if (!String.IsNullOrEmpty(backupUrl))
                    {
                        bool isBackupActive = false;
                        Elmetor.Ops.CommandHandlers.ActiveBackupRestorePrimaryKdsController.GetKdsBackupActiveStatus(backupUrl, ref isBackupActive);

                        //update the DB if the status is different from the current active status
                        if (campsController.BackupIsActive != isBackupActive)
                        {
                            ActiveControllerChanged((campsController.KdsControllerID), isBackupActive, true, true);
                        }
                    }
                }
            }
            // Only Android-platform or PMI10 devices subscribe to runtime events, so
            // HandleStateChangedEvent runs only on those devices.
            if (SimphonyEnvironment.CPCPlatform.TargetPlatform == ETargetPlatform.CPC_ANDROID ||
                          SimphonyEnvironment.CPCPlatform.DeviceDetailType.Equals(EDeviceTypeDetail.PMI10)) // [HHT stablization] register for the DockStateChanged
            {
                SimphonyEnvironment.CPCRuntime.CPCRuntimeEventTriggered += HandleStateChangedEvent;

                OpsLogger.LogAlways("MTablet Workstation Id (" + m_WorkstationID + ") with IP address (" + GetIPAddress() +
                    ") Init completed.");
            }

            // Auto-fire processing runs on its own thread, started after all other setup. A new
            // Thread is a foreground thread by default, so it can keep the process alive until Run
            // returns.
            Thread autoFireThread = new Thread(() =>
            {
                AutoFireCheckProcessor.Run(DataStore, this.PostingInterface, DbUws, this.IsOnline, this.DatastoreAccess);
            });
            autoFireThread.Start();

            OpsLogger.LogGCSweepTime("OpsProcessor - Start done");
        }

        /// <summary>
        /// The job that send export_reliability set of data to WebService CAPS to Reporting.
        ///  The idea that if we have info in OPS then only run the thread.
        /// </summary>
        public void RunExportReliabilityWS()
        {
            // One export-reliability status is built for this workstation and sent through
            // Posting.Update. The same three message types feed both the last transaction
            // timestamp and the pending queue count.
            OpsLogger.LogAlways("########### EXPORT_RELIABILITY WS scheduled call #############");
            // get the list of message types
            var messageTypeList = new List<long> { (long)TransactionMessageType.Check, (long)TransactionMessageType.CheckDailyItemCountReset, (long)TransactionMessageType.PropertyDailyItemCountReset };
            // The payload dictionary is sent empty, and CapsAgg is false for this
            // workstation-level status.
            var PayloadmReq = new SerializableDictionary<string, PayloadERStatus>();
            var statusExample = new ExportReliabilityStatus(ERStatus.OPS)
            {
                Workstationid = DataStore.WorkstationID,
                ServiceHostid = DataStore.mSvcHostId.GetValueOrDefault(),
                PayloadMReq = PayloadmReq,
                CapsAgg = false,
                MinUtcTimeStamp = ManagedRequestsUtils.GetLastTransactionTimeStamp(this.DataStore.DbSettings, messageTypeList),
                HierStrucID = this.DataStore.Property_HierStrucID(),
                TransactionQueue = ManagedRequestsUtils.GetPendingQueueCountByMessageType(this.DataStore.DbSettings, messageTypeList, true),
                StrVal = DataStore.WorkstationID.ToString(),
            };
            OpsLogger.LogDetailFlow(() => string.Format("Sending the object to StatusEvent table with LastTransactionTimeStamp: {0}, QueueSize: {1}",
                statusExample.MinUtcTimeStamp, statusExample.TransactionQueue));

            var StatusERWS = new List<ExportReliabilityStatus> { statusExample };
            Posting.Update.UpdateStatusEventERWS(this, StatusERWS);
        }

        /// <summary>
        /// Handles the printer layer's RequestPrinterFromGroup event by opening a
        /// destination-printer request that carries the candidate printers, the defined printer and
        /// the group selection data.
        /// </summary>
        private void GetPrinterFromGroup(PrinterType printerType,
            List<DbPrinter> printers, DbKey.PrinterID definedPrinter, PrinterGroupSelection data)
        {
            OpsDestinationPrinterRequest request =
                new OpsDestinationPrinterRequest(Text, printerType, printers, definedPrinter, data)
                {
                    OpsContext = OpsContext
                };
            OpenRequest(request);
        }

        /// <summary>
        /// Fills the printer-group state with the business date, computed from financial data for
        /// the current workstation revenue center. The employee and operator IDs are added only
        /// while an employee session exists.
        /// </summary>
        public void GetStateInfoForPrinting(PrinterGroupStateInfo stateInfo)
        {
            FinancialCalendarData financialData = new FinancialCalendarData(DataStore);
            InitHierStrucIDs(financialData, CurrentWsRvcId.ToString());

            stateInfo.CurrentBusinessDate = GetCurrentBusinessDate(financialData);

            if (EmplSession != null)
            {
                stateInfo.CurrentEmployeeID = EmplSession.EmployeeId;
                stateInfo.CurrentOperatorID = EmplSession.OperatorId;
            }

            if (DeviceManager.IsDellTablet())
            {
                // The inner if is the only body of this if. NoPrompt is set from the refreshed
                // docked state only when the workstation definition does not ask for a destination
                // printer while docked and an MStation object exists.
                if (UwsDef != null && !UwsDef.PromptForDestPrtWhenDocked)

                    if (MStation != null)
                    {
                        MStation.SetDockedState();
                        stateInfo.NoPrompt = MStation.IsInDockedState;
                    }
            }
        }

        /// <summary>
        /// Supports dynamic generation of IDistributionWriteDataAccess objects for specified Tran Types.
        /// </summary>
        /// <param name="dbSettings">DB Settings</param>
        /// <returns>Tran Type Write Accessors Dictionary</returns>
        private Dictionary<TransactionalDataType, IDistributionWriteDataAccess> GenerateTransTypeWriteDataAccesors(
            DatabaseSettings dbSettings)
        {
            // Maps GMS data to the GMS write accessor and OPS data to the group-event write
            // accessor. Dictionary.Add throws if a type is added twice, so each transaction type
            // may appear only once.
            Dictionary<TransactionalDataType, IDistributionWriteDataAccess> resultDictionary =
              new Dictionary<TransactionalDataType, IDistributionWriteDataAccess>();

            IDistributionWriteDataAccess gmsDistributionWriteDataAccess = new GMSDistributionWriteDataAccess(dbSettings);
            resultDictionary.Add(TransactionalDataType.GMS, gmsDistributionWriteDataAccess);

            IDistributionWriteDataAccess groupEventWriteDataAccess = new
                                GroupEventDistributionWriteDataAccess(dbSettings);

            resultDictionary.Add(TransactionalDataType.OPS, groupEventWriteDataAccess);

            // Other tran type accessors should be added here.

            return resultDictionary;
        }


        ///<summary>
        /// Any new GMCATDA notifications are processed if they are applicable to the current WS.
        ///</summary>
        private void HandleGroupEventNotifications(ArrayList notifications)
        {
            // After the notifications are applied, the OPS context is refreshed, so the screens
            // reflect any group-event changes.
            GroupEventPostingHelper.HandleGroupEventNotifications(notifications, this);
            this.OpsContext.UpdateData();
        }

        /// <summary>
        /// Reads the offline threshold and the reconnect threshold for this workstation and falls
        /// back to the property-wide rows (workstation 0) when the workstation threshold is 0. It
        /// then compares the measured signal strength against them and moves the offline state. If
        /// reading fails before the values are assigned, both stay 0.
        /// </summary>
        private WirelessState HandleWirelessMonitor()
        {
            int wirelessthreshold = 0;
            int wirelesshysteresis = 0;
            try
            {
                DbWsHeuAlgConfig dbThreshold = DataStore.ReadPropertyWSConfig(DataStore.Property_HierStrucID(), m_WorkstationID,
                    "WirelessThreshold");
                DbWsHeuAlgConfig dbHysteresis = DataStore.ReadPropertyWSConfig(DataStore.Property_HierStrucID(), m_WorkstationID,
                      "WirelessHysteresis");

                if (dbThreshold.ConfigValue == 0)
                {
                    dbThreshold = DataStore.ReadPropertyWSConfig(DataStore.Property_HierStrucID(), 0, "WirelessThreshold");
                    dbHysteresis = DataStore.ReadPropertyWSConfig(DataStore.Property_HierStrucID(), 0, "WirelessHysteresis");
                }
                wirelessthreshold = dbThreshold.ConfigValue;
                wirelesshysteresis = dbHysteresis.ConfigValue;
                string dbConfigInfo = string.Format("From EMC Config: Offline Threshold = {0}, Reconnect Threshold = {1}.", wirelessthreshold, wirelesshysteresis);
                OpsLogger.Log(ELogLevel.DETAILED, () => dbConfigInfo);

                WirelessQuality.Run();


                string realTimeInfo = string.Format("From real time detection: Wireless Quality = {0}.", WirelessQuality.WLanSignalStrength);
                OpsLogger.Log(ELogLevel.DETAILED, () => realTimeInfo);

            }
            catch (Exception e)
            {
                OpsLogger.Log(ELogLevel.DETAILED, () => "Handle Wireless Monitor Exception occured: " + e);
            }

            // Example with threshold 40 and reconnect 60: a strength of 30 forces offline. A
            // strength of 50 while offline stays offline and returns UNKNOWN. A strength of 65
            // while offline goes online and returns UP.
            if (WirelessQuality.WLanSignalStrength > wirelessthreshold)
            {
                if (OfflineState.IsOfflineState == true)
                {
                    //previous state is Offline/Disconnected, need to check whether the wireless is recovered.
                    if (WirelessQuality.WLanSignalStrength >= wirelesshysteresis)
                    {
                        OfflineState.GoOnline();
                        OpsLogger.Log(ELogLevel.DETAILED, () => "Back to Online from Offline as wireless quality recovered.");
                        return WirelessState.WIRELESS_UP;
                    }
                    else
                    {
                        OpsLogger.Log(ELogLevel.DETAILED, () => "Keep Offline/Disconnected due to instable wireless quality.");
                        //Wireless condition is not stablizied.
                        return WirelessState.WIRELESS_UNKNOWN;
                    }
                }
                else
                {//on or disconnected (cannot go onloche if disconnected)
                    // When not offline, a signal above the threshold needs no change and reports
                    // UP.
                    return WirelessState.WIRELESS_UP;
                }
            }
            else
            {
                OfflineState.GoOfflineWithoutPermission();
                OpsLogger.Log(ELogLevel.DETAILED, () => "Go Offline due to poor wireless quality.");
                return WirelessState.WIRELESS_UNKNOWN;
            }
        }

        /// <summary>
        /// [Tablet] Handle docked / undocked state for MTablet using Runtime event.
        /// </summary>
        /// <param name="sender">Who send the event</param>
        /// <param name="e">Argument of the event</param>
        private void HandleStateChangedEvent(object sender, EventArgs e)
        {
            // if FloatingTablet is true then we should not use this to determine whether the device is docked
            // or not. The device does not have an operationally oriented docking state but uses this property
            // to denote certain device/app behavior
            if (UwsDef.FloatingTablet)
                return;

            // Only MTablet state-change arguments are handled, and other event types are ignored.
            // Each dock change writes a journal line and then passes the change to DeviceManager
            // for device activation handling.
            OpsLogger.LogAlways("TABLET: In HandleStateChangedEvent");

            if (e is CPCMTabletStateChangedEventArgs)
            {
                CPCMTabletStateChangedEventArgs args = e as CPCMTabletStateChangedEventArgs;
                OpsLogger.LogAlways(" MTablet Docked :: " + args.IsDocked());

                string stateBoolean;
                if (args.IsDocked())
                {
                    // The docked text also includes the station serial number, while the undocked
                    // text takes only the workstation, IP address and tablet ID.
                    stateBoolean = string.Format(PosCoreTransText.Text.GetString(PosCoreText.EJournalIds.tabletdock), m_WorkstationID, GetIPAddress(), TabletID, DeviceManager.GetStationSerialNumber());
                }
                else
                {
                    stateBoolean = string.Format(PosCoreTransText.Text.GetString(PosCoreText.EJournalIds.tabletundock), m_WorkstationID, GetIPAddress(), TabletID);
                }

                Journal.LogMTabletState(EmplSession.Employee, stateBoolean);
                bool result = DeviceManager.HandleTabletStateChanged(m_WorkstationID, DataStore.DefaultLangID, args.IsDocked(), TabletID);
                OpsLogger.LogAlways("Device Activation/Deactivation process completed successfully :: " + result);
            }
        }
        /// <summary>
        /// Sets the visual state on Ops app startup to default
        /// </summary>
        public void DefaultVisualState()
        {
            //Default to Item/Value views
            ActiveVisualState = VisualStates.ItemValue;
        }

        /// <summary>
        /// Verifies that the calling thread is the same one that started this instance
        /// of OpsProcessor.
        /// </summary>
        private void VerifyAccess()
        {
            // Compares the caller's thread with the one recorded in Start. A mismatch is logged
            // with its stack trace and then thrown.
            if (m_ThreadId != Thread.CurrentThread.ManagedThreadId)
            {
                InvalidOperationException ex =
                    new InvalidOperationException(
                        ("OpsProcessor cannot be accessed by a thread other than the one it" + " was started on."));

                OpsLogger.LogAlways(ex.Message + ("\n" + ex.StackTrace));
                throw ex;
            }
        }

        #region ITransactionState Interface

        /// <summary>
        /// Returns the locale ID of the first language row matching langid, but only if a
        /// CultureInfo can be built from it. A LocaleID of 0 or one that CultureInfo rejects ends
        /// the search and falls back to EN_US_LOCALEID, as does a langid with no matching row.
        /// </summary>
        public int GetLanguagesLocaleID(int langid)
        {
            foreach (DbLanguageInformation langinfo in this.DataStore.ReadLanguages().Values)
            {
                if (langinfo.LangID.Value == langid)
                {
                    if (langinfo.LocaleID == 0)
                        break;

                    try
                    {
                        CultureInfo ci = new CultureInfo(langinfo.LocaleID);
                        return langinfo.LocaleID;
                    }
                    catch { break; }//Silently catch the exception. If a language is not valid any more use the default
                }
            }

            return EN_US_LOCALEID;
        }

        /// <summary>
        /// Returns the first matching language's non-empty WsReportsLanguage. A null or empty value
        /// does not stop the search, and when nothing qualifies the result is DEFAULT_CULTURE.
        /// </summary>
        public string GetLanguageCulture(int langid)
        {
            foreach (DbLanguageInformation langinfo in this.DataStore.ReadLanguages().Values)
            {
                if (langinfo.LangID.Value == langid && langinfo.WsReportsLanguage != null
                    && langinfo.WsReportsLanguage.Length > 0)
                    return langinfo.WsReportsLanguage;
            }

            return DEFAULT_CULTURE;
        }

        public string ConvertNumerals(string Input)
        {
            // nativeNumerals is the field set by the latest HasNativeNumerals call, so that call
            // must come first for the intended language. When it is null or empty, the input is
            // returned unchanged.
            char[] inputChars = Input.ToCharArray();
            // Are Native digits defined in DB ?
            if (String.IsNullOrEmpty(nativeNumerals))
                return Input;

            char[] nativeDigits = nativeNumerals.ToCharArray();
            StringBuilder sConvertedStr = new StringBuilder();

            // Convert to internal language. Both digits and other language characters conversion are valid.
            foreach (Char inputCharAtIndex in inputChars)
            {
                if (Char.IsDigit(inputCharAtIndex))
                {
                    // The digit's numeric value indexes into the native digit string. For example,
                    // with ten native digits set, "A12" becomes 'A' followed by native[1] and
                    // native[2]. Non-digits are copied as they are.
                    sConvertedStr.Append(nativeNumerals[Convert.ToInt32(inputCharAtIndex.ToString())]);
                }
                else
                {
                    // Use both digits and language characters as displayed in journal view.
                    sConvertedStr.Append(inputCharAtIndex);
                }
            }

            return sConvertedStr.ToString();
        }

        /// <summary>
        /// As a side effect, this replaces the shared nativeNumerals field with the language's
        /// Digits value. A language ID of 0 returns false without touching the field.
        /// </summary>
        public bool HasNativeNumerals(int CurrentLangId)
        {
            if (CurrentLangId == 0)
                return false;

            const string BASE_Numerals = "0123456789";
            nativeNumerals = String.Empty;

            DbLanguageInformation DbLangInfo = DataStore.ReadLanguageInformationByID(DbKey.LangID.FromValue(CurrentLangId));
            if (DbLangInfo != null)
                nativeNumerals = DbLangInfo.Digits;

            if (nativeNumerals == null)
                return false;

            //Check for the base numerals to see if they are all substituted by the 
            //Native Digits (true if yes)
            //If the base 1 in the baseNumeral is not substituted (indexOf returns -1)
            //the digits are not native
            for (int iCounter = 0; iCounter < nativeNumerals.Length; iCounter++)
            {
                // Any position whose native character equals the ASCII digit at that same position
                // means the digits are not fully substituted. For example, Digits beginning with
                // '0' returns false at once, and only when every position differs does the method
                // return true.
                if (nativeNumerals[iCounter] == BASE_Numerals[iCounter])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A language is right-to-left only when its row exists and RightToLeft is true. An ID of 0
        /// or a missing row gives false.
        /// </summary>
        public bool isRtl(int CurrentLangId)
        {
            if (CurrentLangId == 0)
                return false;

            DbLanguageInformation DbLangInfo = DataStore.ReadLanguageInformationByID(DbKey.LangID.FromValue(CurrentLangId));
            if ((DbLangInfo != null) && (DbLangInfo.RightToLeft == true))
                return true;

            return false;
        }

        /// <summary>
        /// Formats with the base currency's decimal places and thousands-separator setting, using
        /// this processor's number format info.
        /// </summary>
        public string CurrencyToString(Decimal data)
        {
            return Elmetor.PosCore.Common.MathUtils.CurrencyToString(data, TransactionState.BaseCurrencyDP, TransactionState.CurrencyParm.BaseCurrency.UseThousandChar, OpsNumberFormatInfo);
        }
        // Override in case of Tax Inclusive. BaseCurrencyDP + 2
        public string CurrencyToString(Decimal data, int decimalPlace)
        {
            // Same formatting as the overload above, but with the caller's decimal places in place
            // of BaseCurrencyDP.
            return Elmetor.PosCore.Common.MathUtils.CurrencyToString(data, decimalPlace, TransactionState.CurrencyParm.BaseCurrency.UseThousandChar, OpsNumberFormatInfo);
        }

        /// <summary>
        /// Weights share the percentage-or-weight formatter with this processor's number format.
        /// </summary>
        public string WeightToString(Decimal data)
        {
            return Elmetor.PosCore.Common.MathUtils.PercentageOrWeightToString(data, OpsNumberFormatInfo);
        }

        public string PercentageToString(Decimal data)
        {
            return Elmetor.PosCore.Common.MathUtils.PercentageToString(data, OpsNumberFormatInfo);

        }

        /// <summary>
        /// Calls the two-reference overload and discards the second value it returns, so callers
        /// get only the error ID and the fatal flag.
        /// </summary>
        public OpsText.EErrorIds CheckForInsufficientResources(ref bool fatal)
        {
            ulong dummy = 0;
            return CheckForInsufficientResources(ref fatal, ref dummy);
        }
        #endregion
    }
}
