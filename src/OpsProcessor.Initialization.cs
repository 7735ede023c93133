/*
 * Startup sequence and periodic health checks for the OPS processor. Initialize runs the main
 * startup chain: it requires a MAC address and a top command processor, then sets up power and
 * wireless monitors, repositories, event sets, payments, printers, command modules, extensibility
 * and the journal, and finally raises the ready event and sets OpsReady. StartDataStore is a
 * separate step that reads app settings, initializes the workstation database and starts the
 * scheduler, wiring reload events in both directions. CheckForInsufficientResources turns disk,
 * battery, MSR battery and memory readings into a single error id, where later checks override
 * earlier ones. The Engage methods decide from page assignments and the Windows version read from
 * the registry whether to create a page container and client application.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Timers;
using System.Windows.Forms;
using Microsoft.Win32;
using Elmetor.Ops.AutomatedTesting;
using Elmetor.Ops.Operations;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.Hardware;
using Elmetor.PosCore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Printing;
using Elmetor.PosCore.Transaction;
using Elmetor.Ops.Communications;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.Ops.Extensibility;
using SimphonyUtilities.Common;
using SimphonyUtilities.Settings;
using EGatewayDefs;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;
using Elmetor.LES.EGateway.EGatewayClient;
using Elmetor.LES.MWS.Utils;
using Elmetor.PosCore.CheckSharing;
using SimphonyUtilities.CPCPlatform;
using Elmetor.DataStore;
using Elmetor.TotalsPosting;
using Elmetor.Engage.Hosting;
using Elmetor.Engage.Hosting.Messages;
using SimphonyUtilities.Security;
using Elmetor.PosCore.Posting;


namespace Elmetor.Ops
{
    internal partial class OpsProcessor : IOpsProcessor, IPrintStateProvider, IHostApplication
    {
        #region Memory/Disk based warning/error thresholds and callback from CPC

        /// <summary>
        /// Returns one error id for the caller to show. Because each test below overwrites rc, the
        /// last matching test wins rather than the most severe one. For example, a disk error
        /// together with a low MSR battery returns MSR_BATTERY_STATUS_LOW, and fatal stays as the
        /// caller passed it. fatal is only ever set to true here, never cleared. installedPhysical
        /// is zeroed first and then filled in by the resource helper.
        /// </summary>
        public OpsText.EErrorIds CheckForInsufficientResources(
            ref bool fatal, ref ulong installedPhysical)
        {
            ulong fastAvail = 0;
            uint totalPhysical = 0;
            ulong availPhysical = 0;
            installedPhysical = 0;

            string mesg = "";
            bool warn = false;
            OpsText.EErrorIds rc = OpsText.EErrorIds.NONE;

            long msrChargeLevel = 0;

            // When the helper cannot read the resources, NONE is returned at once and fatal is not
            // touched, so a failed read never shuts anything down.
            if (!ManagedRequestsUtils.AreResourcesLow(mDbResourceInfo,
                ref fastAvail, ref totalPhysical, ref availPhysical,
                ref installedPhysical, ref warn, ref mesg))
            {
                OpsLogger.LogAlways("OPS: Could not check resources");
                return rc;
            }

            // A low or critical system battery forces warn on its own, so power problems reach the
            // classification below even when the helper reported no shortage.
            if (PowerStatus != null && PowerStatus.HasBattery)
            {
                if (PowerStatus.IsBatteryLow
                    || PowerStatus.IsBatteryCritical)
                {
                    warn = true;
                }
            }

            // Only a reading in the range (0, mWarnMSRBatteryLevel] counts. With a threshold of
            // 20, a level of 15 warns, while a level of 0 is ignored as having no reading.
            if ( DeviceManager != null && DeviceManager.WsHasBatteryEnabledMSR() )
            {
                msrChargeLevel = DeviceManager.GetCurrentMSRBatteryLevel();
                if ( msrChargeLevel > 0 && msrChargeLevel <= mWarnMSRBatteryLevel )
                {
                    warn = true;
                }
            }

            // Without the warn flag none of the individual thresholds below are checked. Even free
            // disk space under mErrorDisk yields NONE unless the helper or a battery raised warn.
            if ( !warn )
            {
                return rc;
            }

            OpsLogger.LogAlways(string.Format(
                "OPS: Insufficient resources [{0}]", mesg));

            //Setup the immediate notice.  
            if (fastAvail < mWarnDisk)
            {
                rc = OpsText.EErrorIds.DISK_SPACE_WARNING;
            }
            if (fastAvail < mErrorDisk)
            {
                rc = OpsText.EErrorIds.DISK_SPACE_ERROR;
            }

            if (PowerStatus != null && PowerStatus.HasBattery)
            {
                if (PowerStatus.IsBatteryLow)
                {
                    rc = OpsText.EErrorIds.BATTERY_STATUS_LOW;
                }
                if (PowerStatus.IsBatteryCritical)
                {
                    rc = OpsText.EErrorIds.BATTERY_STATUS_CRITICAL;
                }
            }

            // This runs after the system battery tests, so a low MSR battery replaces
            // BATTERY_STATUS_CRITICAL, and in that case fatal is not set for the battery.
            if ( msrChargeLevel > 0 && msrChargeLevel <= mWarnMSRBatteryLevel )
            {
                rc = OpsText.EErrorIds.MSR_BATTERY_STATUS_LOW;
            }

            // A nonzero mWarnMemoryThreshold switches to treating totalPhysical as an amount that
            // must stay under the thresholds. Exceeding mWarnMemoryThreshold gives a warning, and
            // exceeding mErrorMemoryThreshold gives an error.
            if (mWarnMemoryThreshold != 0) //Over ride
            {
                // Use Threshold provided by service, rather than what the Configurator
                // managed to scamble together...
                if (totalPhysical > mWarnMemoryThreshold)
                {
                    rc = OpsText.EErrorIds.RESOURCES_LOW_WARNING;
                }
                if (totalPhysical > mErrorMemoryThreshold)
                {
                    rc = OpsText.EErrorIds.RESOURCES_LOW_ERROR;
                }
            }
            else 
            {
                // Manage it ourselves, ala DbResourceInfo
                if (mWarnMemoryMinPhysicalMemory != 0)
                {
                    // In the other mode, available physical memory is compared against minimums,
                    // but only when the warning minimum is nonzero. Falling under the error
                    // minimum replaces the warning.
                    if (availPhysical < mWarnMemoryMinPhysicalMemory)
                    {
                        rc = OpsText.EErrorIds.RESOURCES_LOW_WARNING;
                    }
                    if (availPhysical < mErrorMemoryMinPhysicalMemory)
                    {
                        rc = OpsText.EErrorIds.RESOURCES_LOW_ERROR;
                    }
                }
            }

            // This is the last test, so too little installed memory overrides every earlier
            // result. RESOURCES_LOW_INSTALLED_ERROR is not in the fatal set below, so it reports
            // without shutting down.
            if (mErrorMinInstalledPhysicalMemory != 0)
            {
                if (installedPhysical < mErrorMinInstalledPhysicalMemory)
                {
                    rc = OpsText.EErrorIds.RESOURCES_LOW_INSTALLED_ERROR;
                }
            }

            // Panic - better close it down
            if (
                rc == OpsText.EErrorIds.DISK_SPACE_ERROR
                || rc == OpsText.EErrorIds.RESOURCES_LOW_ERROR
                || rc == OpsText.EErrorIds.BATTERY_STATUS_CRITICAL
                )
            {
                // Only these three final ids set fatal. A disk error that a later test replaced
                // therefore does not make the result fatal.
                fatal = true;
            }

            return rc;
        }

        #endregion

        /// <summary>
        /// Check CAPS Posting job queue item, for post operation error. 
        /// Used to allow application to alert user of such 
        /// errors, since it is unable to show messages from the 
        /// context of the posting thread, and by checking for error
        /// we won't show misleading missing data.
        /// </summary>
        public OpsText.EErrorIds CheckForCAPSPostingErrors()
        {
            // The flag is read from a static member of the playback job, so the result does not
            // depend on any state held by this processor instance.
            if (Elmetor.PosCore.Common.LazyPlaybackJob.GetPostingResourceError())
            {                
                return OpsText.EErrorIds.POSTING_STORAGE_ERR;
            }
            else
            {
                return OpsText.EErrorIds.NONE;
            }
        }

        /// <summary>
        /// Check CAPS Backup PostingJobQueueItem for posting error, used to allow 
        /// the application to report such errors to the user.
        /// </summary>
        public OpsText.EErrorIds CheckForBackupCAPSPostingErrors()
        {
            //The mBackuCheckPostingJobQueueItem is not initialized until 
            //server is initialized and is online and the backup device
            //was there, we need to check for null to be safe.
            if (mBackuCheckPostingJobQueueItem != null &&
                Elmetor.PosCore.Common.SaveMRequestsBakJob.GetPostingResourceError())
            {
                // Reports the critical variant, so the user can tell a backup-queue failure apart
                // from the POSTING_STORAGE_ERR of the primary queue.
                return OpsText.EErrorIds.POSTING_STORAGE_ERR_CRITICAL;
            }
            else
            {
                return OpsText.EErrorIds.NONE;
            }
        }

        /// <summary>
        /// Progress can be reported before the text resources are loaded. Until Text exists, the
        /// enum name itself is shown as the message.
        /// </summary>
        private void UpdateStartupProgress(OpsText.EStartupIds id)
        {
            string text = (this.Text != null) ? GetOpsText(id) : id.ToString();
            this.ApplicationContext.UpdateStartupProgress(text);
        }

        private void UpdateStartupProgress(string text)
        {
            this.ApplicationContext.UpdateStartupProgress(text);
        }
        /// <summary>
        /// Prepares the data store and returns the default eGateway URL. The workstation id is
        /// assigned before InitDataStore, and the data store is initialized before the app settings
        /// are read, because later steps read its default language. Boolean settings turn on only
        /// for the exact string "true", so a value of "True" leaves the feature off.
        /// mDelayDockEventHandling is set on every call, whatever the settings say.
        /// </summary>
        private string StartDataStore(DatabaseSettings localDbSettings)
        {
            this.UpdateStartupProgress(Elmetor.PosCore.Text.StartupMessages.InitializingData);
            string eGatewayUrl = EGatewaySettings.DefaultEGatewayUrl;
            this.EGatewayURL = eGatewayUrl;
            // When the port text does not parse, int.TryParse stores 0 in EGatewaySecurePort
            // rather than leaving an earlier value.
            int.TryParse(DataStoreClient.GetGatewaySecurePort(), out this.EGatewaySecurePort);
            this.DataStore.WorkstationID = this.m_WorkstationID;
            this.DataStore.InitDataStore(localDbSettings, eGatewayUrl, false, new DataStoreClient.ShowErrorMessage(this.ShowErrorMessageDlg));
            this.CurrentLangId = this.DataStore.DefaultLangID;
            AppSettings appSettings = AppSettings.GetInstance();
            this.ForceDbDownloadOnStartup = appSettings.GetValue(AppSettingsKeyConstants.OPS_DB_DOWNLOAD_ON_STARTUP, "false") == "true";
            this.FakeWeightFromScale = appSettings.GetValue(AppSettingsKeyConstants.OPS_FAKE_WEIGHT_FROM_SCALE, "false") == "true";
            this.CashManagementData.AllowCashManagmentOnCE = appSettings.GetValue(AppSettingsKeyConstants.ALLOW_CASH_MANAGEMENT_ON_CE, "false") == "true";
            this.OpsNoCMLite = appSettings.GetValue(AppSettingsKeyConstants.OPS_NO_CM_LITE, "false") == "true";
            this.mSendDocEventsToFilePrinters = appSettings.GetValue(AppSettingsKeyConstants.OPS_SEND_DOC_EVENTS_TO_FILE_PRINTERS, "false") == "true";
            this.mDelayDockEventHandling = true;
            this.DebugQuebecSrm = appSettings.GetValue(AppSettingsKeyConstants.OPS_DEBUG_QUEBEC_SRM, 0);
            this.QuebecSrmCertification = appSettings.GetValue(AppSettingsKeyConstants.OPS_QUEBEC_SRM_CERTIFICATION, 0);
            this.JournalPrinterNumber = appSettings.GetValue(AppSettingsKeyConstants.OPS_JOURNAL_PRINTER, 0);
            GuestCheckPrintParameters.PretendPrinterIsASlipPrinter = appSettings.GetValue(AppSettingsKeyConstants.OPS_PRETEND_PRINTER_IS_A_SLIP_PRINTER, "false") == "true";
            // The deferral interval for check summary updates falls back to the default number of
            // seconds when the setting is absent.
            this.OpsContext.CheckSummaryUpdater.SetDeferInterval(appSettings.GetValue(AppSettingsKeyConstants.OPEN_CHECK_SLU_DELAY, AppSettingsKeyConstants.DEFAULT_OPEN_CHECK_SLU_DELAY_SECONDS));
            this.CheckAuthentication(false);
            this.UpdateStartupProgress(Elmetor.PosCore.Text.StartupMessages.CheckingDatabaseVersion);
            OpsLogger.LogGCSweepTime("OpsProcessor - Before DB download");
            // The timing uses Environment.TickCount milliseconds and integer division. For
            // example, 2500 ms is logged as 2 seconds.
            int tickCount = Environment.TickCount;
            // ForceDbDownloadOnStartup comes from the setting read above, so the download decision
            // is made before this call. The returned id is the key for reading the workstation
            // record next.
            this.DbWorkstationID = this.DataStore.InitializeForWorkstation(this.m_WorkstationID, this.ApplicationContext, new DataStoreClient.ShowErrorMessage(this.ShowErrorMessageDlg), true, this.ForceDbDownloadOnStartup, true, true);
            int elapsedMs = Environment.TickCount - tickCount;
            OpsLogger.LogAlways(string.Format("OPS initialize datastore: {0} seconds", elapsedMs / 1000));
            OpsLogger.LogGCSweepTime("OpsProcessor - After DB download");
            DbWorkstation dbworkstation = this.DataStore.ReadWorkstationByID(this.DbWorkstationID);
            int? defaultRevCtrId = dbworkstation.DefaultRevCtrID.Value;
            // Maps scheduler event names to handlers in this process, so the scheduler can run
            // end-of-day settlement and the reliability export without an external host.
            Dictionary<string, Delegate> inprocEventHandlers = new Dictionary<string, Delegate>()
      {
        {
          "EOD_SETTLEMENT",
          new RunGenericHandler(this.DataStore.RunEODSettlement)
        },
        {
          "EXPORT_RELIABILITY",
          new RunGenericHandler(this.RunExportReliabilityWS)
        }
      };
            this.mScheduler = new DataStoreScheduler();
            // The scheduler is tied to the service host of this workstation record, which must
            // therefore have a ServiceHostID value.
            this.mScheduler.StartScheduler(localDbSettings, dbworkstation.ServiceHostID.Value, (short)7, inprocEventHandlers);
            // The wiring runs in both directions. File reloads in the data store refresh the
            // scheduler's content, and the end of each scheduler event refreshes check information
            // in the data store.
            this.DataStore.OnReloadFile += new DataStoreClientFileChangedHandler(this.mScheduler.OnRefreshContent);
            this.mScheduler.OnDataStoreSchedulerEventEnd += new DataStoreScheduler.DataStoreSchedulerEvent(this.DataStore.RefreshCheckInformations);
            OpsLogger.LogAlways("OPS datastore scheduler started");
            this.UpdateStartupProgress(Elmetor.PosCore.Text.StartupMessages.ReadingResources);
            return eGatewayUrl;
        }
   
        /// <summary>
        /// Initializes the processor.
        /// </summary>
        public void Initialize()
        {
            OpsLogger.LogGCSweepTime("OpsProcessor - Initialize");

            // A MAC address is required before anything else starts. Without one, startup aborts
            // with an exception, and no later subsystem is initialized.
            string macAddress;
            //Need to ensure we can get a mac address up front
            if (!this.DeviceManager.GetMACAddress(out macAddress))
            {
                OpsLogger.LogAlways("OPS failed read network MAC address - make sure the ElmetorDevices and ElmetorDevicesBridge DLLs are installed and working.");
                throw new Exception(this.Text.GetString(EOpsProcessorErrorsIds.ERROR_MAC_ADDRESS));
            }

            string egatewayUrl = SimphonyUtilities.Settings.EGatewaySettings.DefaultEGatewayUrl;

            ICommandProcessor top = this.TopCommandProcessor;

            // Without a top command processor nothing can handle input, so startup stops here with
            // a localized error.
            if (top == null)
            {
                throw new Exception(this.Text.GetString(EOpsProcessorErrorsIds.ERROR_NO_COMMAND_PROCESSOR));
            }

            top.Initialize();

            //Initialize the auto test driver.
            AutoTest.Initialize(this);

            //Init last activity.
            LastActivity = DateTime.UtcNow;

            // The power monitor created here is what CheckForInsufficientResources reads. That
            // method skips the battery tests while PowerStatus is still null.
            PowerStatus = PowerStatusFactory.GetPowerStatusInstance();
            WirelessQuality = WirelessQualityFactory.GetWirelessQualityInstance();

            //We need the event only on one monitor.
            if (WirelessQuality.WLanSignalStrength == 100)
            {
                // The subscription happens only when the signal strength reads exactly 100. Any
                // other reading leaves the wireless state event unhandled.
                EGatewayClientWS.GetWirelessStateEvent += new WirelessStateEventHandler(HandleWirelessMonitor);
                OpsLogger.LogAlways("Wireless Event is subscribed.");
            }

            // Marks the context as initialized before the repository and event sets are set up,
            // which may depend on the flag.
            this.OpsContext.Initialized = true;

            //Initialize the repository
            CheckRepositoryWsSet = P2PCheckInfoRepository.Instance.Initialize(m_WorkstationID, 
                this.DataStore, this.PostingInterface);

            //Early init event handling subsystem.
            ((RvcEventNotifyWsSet)UpdateStatusDataSet).Init(m_WorkstationID, this.DataStore);
            ((RvcEventNotifyWsSet)RefreshDatabaseNotifySet).Init(m_WorkstationID, this.DataStore);

            //Update our local data from the app model.
            int updateDataToken = t.StartTiming("OpsProcessor.Start.UpdateData");
            // Pulls the current model data into the local context. The timing tokens bracket this
            // call for the startup timing log.
            this.OpsContext.UpdateData();
            t.StopTiming(updateDataToken, "OpsProcessor.Start.UpdateData");
            t.StopTiming(startIndex, "OpsProcessor.Start");

            // m_Initialized is set here, before payment, printers and extensibility, so a failure
            // in those later steps leaves the processor marked initialized.
            this.m_Initialized = true;

            if (OpsContext.LaunchKDSDisplay)
            {
                m_OpsContext.OpsProcessor.StartKDSDisplayClientUI();
            }

            ServiceLogPoster = new Posting.ServiceLog.ServiceLogPoster(this);

            //Initializing Cash Management Lite.  Lots of dependencies...
            DbWorkstation ws = this.DataStore.ReadWorkstationByID(DbWorkstationID);
            // If the workstation record cannot be read, a default ServiceHostID is passed on to
            // cash management lite.
            ServiceHostID defHostID = new ServiceHostID();
            if (ws != null)
            {
                defHostID = ws.ServiceHostID;
            }

            //Dock info saved int he core object. 
            if (DeviceManager.IsDellTablet())
            {
                // On tablets the docked state is queried once and cached in mDocked. Other
                // workstations only log their model.
                this.MStation.SetDockedState();
                mDocked = this.MStation.IsInDockedState;
                if (mDocked)
                {
                    OpsLogger.LogAlways("Dell Tablet is docked");
                }
                else
                {
                    OpsLogger.LogAlways("Dell Tablet is not docked");
                }
            }
            else
            {
                OpsLogger.LogAlways(string.Format(
                    "PCWS Model [{0}]", DeviceManager.GetPcwsModel()));
            }
 
            this.UpdateStartupProgress(EStartupIds.TOGGLING_DISCONNECTED_MODE);

            // OpsNoCMLite comes from app settings read in StartDataStore, so that method must have
            // run for the setting to take effect.
            if (!OpsNoCMLite)
            {
                InitCashManagementLite(defHostID);
            }

            this.UpdateStartupProgress(EStartupIds.INITIALIZING_PAYMENTS);

            InitPayment();
          
            // ws may be null here. InitPrinterInterface then skips the Bluetooth search but still
            // initializes the printer themes.
            InitPrinterInterface(ws);

            InitCommandModules();

            this.UpdateStartupProgress(EStartupIds.INITIALIZE_EXTENSIBILITY);

            //Init extensibility
            InitExtensibility();
            // Signals the named platform event only after InitExtensibility has returned.
            CPCEvents.GetEvent("OpsExtensibilityLoaded").Set();
            this.UpdateStartupProgress(EStartupIds.INITIALIZING_NAME_MATCHING);


            //The repository object will be updated with incoming data request by worker thread
            this.CheckInfoRepository.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(CheckInfoRepository_PropertyChanged);
            this.UpdateStartupProgress(EStartupIds.INITIALIZING_CHECKSRVC);

            //Update the current workstations Media status if exists
            UpdateDiningTableStatus();

            //Party Matcher needed by ops engage subscription
            TableManagement.PartyMatcher.Initialize(this);

            // The journal printer is attached only for a nonzero JournalPrinterNumber, which comes
            // from an app setting that defaults to 0.
            Journal = new JournalFormatter(TransactionState);
            if (JournalPrinterNumber != 0)
            {
                Journal.JournalPrinter = DataStore.ReadPrinterByNumber(JournalPrinterNumber);
            }

            MenuItemAvailabilityFunctions.GetUpdatedMenuItemStatusfromCAPS(this);

            UpdateSeatingSectionList();

            this.OpsContext.IPaddress = GetIPAddress();

            OpsCommandManager.TestInternalState(this);

            Operations.MenuItemOrderer.Initialize(this);

            CacheComboSidesList();

            // When online, a reset sign-in message for this workstation is posted with mDontNotify
            // set. When offline, no message is sent.
            AppOfflineInfo aoi = new AppOfflineInfo(this.OpsContext.OpsProcessor);
            if (!aoi.IsOffline)
            {
                CGwResetSignInWSId rs = new CGwResetSignInWSId();
                rs.mWSDbId = m_WorkstationID;
                rs.mDontNotify = true;
                CGwRsp rsp = new CGwRsp();

                //Set the state to 0.
                PostingInterface.SendToCheckAndPosting(EMsgTypes.E_EGMT_CGwPushResetSignInWSId,
                    rs, rsp, aoi);
            }

            InitKitchenTheme(false);

            // Ready listeners are notified before WindowsVersion is read and before OpsReady is
            // set, so they must not rely on either value.
            RaiseEvents(new OpsReadyEventArgs());
            // WindowsVersion set here is what IsEngageConfigured and CheckToInitializeEngage
            // compare against 6.3.
            WindowsVersion = GetWindowsVersion();

            // The security file path text is passed as a delegate, so it is built only when the
            // light-flow log asks for it.
            OpsLogger.LogLightFlow(()=> {
                return SecFilePaths();
            });

            OpsLogger.LogGCSweepTime("OpsProcessor - Initialize done");

            this.OpsContext.OpsReady = true;

            //Set device tablet id for access control
            if (SimphonyEnvironment.CPCPlatform.DeviceDetailType.Equals(EDeviceTypeDetail.SimphonyPosTablet))
            {
                // The tablet serial is read only on the POS tablet device type. On other devices
                // TabletID is not set here.
                this.TabletID = DeviceManager.GetTabletSerialNumber();
            }

            //Register Employee Available Action in SODPosting
            Elmetor.EGatewayHandlerCommon.StartofDay.EmpAvailAction = new Action(RegisterSODEmpAvail);
        }
        private void RegisterSODEmpAvail()
        {
            DbEmployee.ReloadFile(DataStore);
        }

        /// <summary>
        /// Each path is followed by a semicolon. For example, paths p1 and p2 give "SecFilePath(s)
        /// = p1;p2;". When the security call does not return OK, the result is an empty string.
        /// </summary>
        private string SecFilePaths()
        {
            string path = string.Empty;
            string[] secFilePaths = null;
            if (SecurityApi.SecFilePaths(out secFilePaths) == ESECRc.OK)
            {
                path = "SecFilePath(s) = ";
                foreach (string filePath in secFilePaths)
                {
                    path = path + filePath + ";";
                }
            }
            return path;
        }
        /// <summary>
        /// Sends one interface-only print job to the first Bluetooth printer assigned to the
        /// workstation. After printJob is set, no further printers are tried. If the PrintJob
        /// constructor throws, printJob stays null and the next Bluetooth printer is tried. If the
        /// submit throws, printJob is already set and no retry happens. Printer themes are
        /// initialized in every case.
        /// </summary>
        private void InitPrinterInterface(DbWorkstation Dbws)
        {
            OpsLogger.LogAlways("Checking for available Bluetooth printers on this Workstation.");
            List<int> pids = new List<int>();
            PrintJob printJob = null;
            if (Dbws != null && Dbws.Printers != null && Dbws.Printers.Count > 0)
            {

                for (int i = 0; i < Dbws.Printers.Count; i++)
                {
                    int pid = Dbws.Printers[i].PrinterID.Value;
                    // pids skips printer ids the workstation lists more than once, so each printer
                    // record is read only once.
                    if (!pids.Contains(pid))
                    {
                        pids.Add(pid);
                        DbPrinter dbPrinter = DataStore.ReadPrinterByID(Dbws.Printers[i].PrinterID);
                        if (dbPrinter != null && dbPrinter.IsBlueToothPrinter)
                        {
                            OpsLogger.LogAlways("Found and Initializing Bluetooth printer id: " + pid);
                            if (printJob == null)
                            {
                                try
                                {
                                    printJob = new PrintJob(this.CurrentLangId, string.Empty);
                                    printJob.Printers.Add(new PrinterInfo(dbPrinter));
                                    printJob.Workstation = Dbws;
                                    printJob.OnlyInitializeInterface = true;
                                    PrintManager.SubmitUnsupervisedJob(printJob, false);
                                }
                                catch (Exception ex)
                                {
                                    OpsLogger.LogAlways("Initializing Bluetooth printer failed: " + ex.Message);
                                }
                            }
                        }
                    }
                }
            }
            InitPrinterThemes();

        }

        /// <summary>
        /// This method initializes the printer themes
        /// </summary>
        private void InitPrinterThemes()
        {
            OpsLogger.Log(ELogLevel.INFO, () => "Started initializing printer themes");
            // Each multimedia record that has data is written out in its own try block, so one
            // failing record is logged and the loop goes on with the rest.
            DbCollection<DbMultiMedia> multimedialist = this.DataStore.ReadAllMultiMedia();
            foreach (DbMultiMedia multimediarow in multimedialist)
            {
                try
                {
                    if (multimediarow.Data != null)
                    {
                        SavePrintLogoImage(multimediarow);
                    }
                }
                catch (System.Exception ex)
                {
                    OpsLogger.LogAlways("Error Initializing Printer Theme {0} " + ex.ToString());
                }
            }
            OpsLogger.Log(ELogLevel.INFO, () => "Finished initializing printer themes");
        }

        /// <summary>
        /// This method saves the print logo from Multimedia file to drive  
        /// </summary>
        /// <param name="multimediaTable"></param>
        private void SavePrintLogoImage(DbMultiMedia multimediaTable)
        {
            // The target folder is two levels above the directory of DefaultRootPath, plus
            // "Bitmaps". For example, if DefaultRootPath is R\A\B\file, then GetDirectoryName
            // gives R\A\B, Parent.Parent gives R, and files go to R\Bitmaps.
            FileStream fileStream = null;
            try
            {
                //Save this image to the one corresponding to this check's ObjectNum.
                //BI shares the drive so there isn't a "Data" folder anymore. Add "Bitmaps" folder to CAL log files path.
                DirectoryInfo dir = new DirectoryInfo(Path.GetDirectoryName(SimphonyUtilities.Settings.SimphonySettings.DefaultRootPath));
                string calSaveLocation = dir.Parent.Parent.FullName;
                calSaveLocation = (!string.IsNullOrEmpty(calSaveLocation)) ? Path.Combine(calSaveLocation, "Bitmaps") : "";
                if (!Directory.Exists(calSaveLocation))
                {
                    Directory.CreateDirectory(calSaveLocation);
                }
                foreach (DbMultiMediaData multimediaData in multimediaTable.Data)
                {
                    if (multimediaData.MediaData != null)
                    {
                        int objectNumber = 0;
                        try
                        {
                            // Only Logo records get their object number. Other types keep 0 and
                            // are skipped. For example, object 3 is written as PL3.bmp. Every data
                            // entry of a record writes to the same name, so the last non-null
                            // entry is the one left on disk.
                            if (EMC.Data.Constants.MultimediaType.Logo == (EMC.Data.Constants.MultimediaType)multimediaTable.MediaType)
                            {
                                objectNumber = multimediaTable.ObjectNumber;
                            }
                            if (objectNumber > 0)
                            {
                                string fileName = Path.Combine(calSaveLocation, "PL" + objectNumber.ToString() + ".bmp");
                                // File.Delete does not throw for a missing file, so the first save
                                // of a logo goes straight on to creating the file.
                                File.Delete(fileName);
                                fileStream = new FileStream(fileName, FileMode.Create);
                                fileStream.Write(multimediaData.MediaData, 0, multimediaData.MediaData.Length);
                                fileStream.Close();
                            }
                        }
                        catch (System.Exception)
                        {

                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Closes a stream left open when the outer block throws before the normal Close is
                // reached.
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                OpsLogger.LogAlways(string.Format("Exception thrown saving print logo file to disk: {0} {1}", ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// Log the exception and show an error.
        /// Disable Engage.
        /// </summary>
        private void ProcessEngageLoadError()
        {
            string errMsg = this.Text.GetString(Elmetor.Ops.OpsText.EEngageIds.HOST_INIT_ERROR);
            ProcessEngageLoadError(errMsg);
        }

        /// <summary>
        /// Only the first load error is shown, because _EngageLoadError latches. EngageConfigured
        /// is forced to false on every call, including repeats.
        /// </summary>
        private void ProcessEngageLoadError(string text)
        {
            if (!_EngageLoadError)
            {
                //Only allow one error
                this._EngageLoadError = true;
                ShowError(text);
            }

            //Ensure false is shown.
            this.EngageConfigured = false;
        }
        /// <summary>
        /// Check if Engage is configured.
        /// </summary>
        internal bool IsEngageConfigured()
        {
            // The flag is reset to false first. On Windows versions below 6.3 the method also sets
            // EngageDisabled and returns false without reading page assignments. Otherwise it
            // returns true if any of the four page ids is nonzero; for example, only a database
            // hub page of 5 is enough.
            EngageConfigured = false;

            if (this.WindowsVersion < 6.3)
            {
                EngageDisabled = true;
                return EngageConfigured; //If XP , don't continue checking
            }

            DbPageAssignment pageAssignment = DataStore.ReadPageAssignment(CurrentWsRvcId);
            int welcomePageId = FindDefaultPage(EMC.Data.Constants.StateType.WELCOME);
            int hubPageId = FindDefaultPage(EMC.Data.Constants.StateType.HOME);
            int dbWelcomePageId = pageAssignment.DefaultWelcomePageObjNum;
            int dbHubPageId = pageAssignment.DefaultHubPageObjNum;

            //Check if at least one Engage Page has been defined
            if (welcomePageId != 0 || hubPageId != 0 || dbWelcomePageId != 0 || dbHubPageId != 0)
            {
                EngageConfigured = true;
            }
            return EngageConfigured;
        }
        /// <summary>
        /// Load the OpsController,  and create an EngageContainer
        /// </summary>
        internal void CheckToInitializeEngage()
        {
            // The simulated setting is read before the configured check returns, so
            // EngageSimulated is current even when Engage is not configured.
            EngageConfigured = IsEngageConfigured();

            //Check if we emulate the engage application
            EngageSimulated = AppSettings.GetInstance().GetValue(
                AppSettingsKeyConstants.ENGAGE_SIMULATED, false);

            if (!EngageConfigured)
            {
                return;
            }

            //Engage is XAML based on Windows 6.3 (8.1)
            if (this.WindowsVersion < 6.3)
            {
                OpsLogger.LogAlwaysInfo(string.Format(
                    "CheckToInitializeEngage - Not Loading Engagement : The current TargetPlatform '{0}' is not '{1}'",
                    SimphonyEnvironment.CPCPlatform.TargetPlatform.ToString(),
                    ETargetPlatform.SimphonyPOS.ToString()));
                EngageDisabled = true;
                EngageConfigured = false;
                return;
            }

            //If not compiled in and not simulated, return
            if (!EngageCompiledIn && !EngageSimulated)
            {
                // When Engage is neither compiled in nor simulated, this is treated as a load
                // error, which shows one message and clears EngageConfigured.
                OpsLogger.LogAlwaysInfo(string.Format(
                    "CheckToInitializeEngage - Not Loading Engagement : EngageCompiledIn = {0} and EngageSimulated = {1}", 
                    EngageCompiledIn.ToString(),
                    EngageSimulated.ToString()));
                ProcessEngageLoadError();
                return;
            }

            //Get container
            if (EngageContainer == null)
            {
                // The container is created only once and kept. Later calls reuse it, and a null
                // result is reported as a load error.
                EngageContainer = this.ApplicationContext.CreatePageContainer("Engage", false);

                if (EngageContainer == null)
                {
                    OpsLogger.LogAlwaysInfo("CheckToInitializeEngage - Not Loading Engagement : EngageContainer is null");
                    ProcessEngageLoadError();
                    return;
                }
            }

            //load Engage CasualTouch
            if (!EngageSimulated)
            {
                try
                {
                    // The client application is created only when Engage is not simulated.
                    // Simulated mode stops after the container exists.
                    EngageClientApplication = EngageHost.CreateApplication(EngageContainer, this);

                    if (null == EngageClientApplication)
                    {
                        OpsLogger.LogAlwaysInfo("CheckToInitializeEngage - Not Loading Engagement : EngageClientApplication is null");
                        throw new Exception(this.Text.GetString(EEngageIds.ENGAGE_INIT_FAILED));
                    }
                }
                catch (Exception err)
                {
                    // Creation failures are logged, shown to the user and clear EngageConfigured,
                    // but they do not set the _EngageLoadError latch.
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("Cannot create Engage: assembly error");
                    sb.AppendLine();
                    sb.AppendLine(err.Message);
                    OpsLogger.Log(sb.ToString(), err);
                    ShowError(sb.ToString());
                    EngageConfigured = false;
                }
            }
        }

        /// <summary>
        /// This method will get the Windows version 
        /// </summary>
        /// <returns>Returns the Windows version as a double</returns>
        internal double GetWindowsVersion()
        {
            // Reads the CurrentVersion string from HKLM, trying the Wow6432Node path only when the
            // first key is missing. Invariant culture parsing makes "6.3" become 6.3 whatever the
            // local decimal separator is. If neither key nor value exists, the result is 0.
            double os = 0;
            string key = "Software\\Microsoft\\Windows NT\\CurrentVersion";
            string x64key = @"SOFTWARE\Wow6432Node\Microsoft\Windows NT\CurrentVersion";
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(key);
            if (rk == null)
                rk = Registry.LocalMachine.OpenSubKey(x64key);
            if (rk != null)
            {
                object o = rk.GetValue("CurrentVersion");
                if (o != null)
                {
                    os = Convert.ToDouble(o, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            return os;
        }

        public void PostAsyncMessage(EngageMessage message)
        {
        }
    }
}
