/*
 * Handles messages posted by Engage clients and provides a set of Ops services on the partial
 * OpsProcessor class. PostMessage dispatches on each message's runtime type. Commands go to
 * OpsContext.ProcessCommand, and reports and cash-management queries are built through
 * ReportHandler. Fingerprint requests use the fingerprint device support, and the replies go back
 * through EngageClientApplication.PostMessage. The remaining methods cover workstation
 * authentication, check-summary filtering and resuming suspended checks, where GetSuspendedCheck
 * or GetFollowMeCheck feeds FillSuspendedCheck. They also cover translation loading with per-RVC
 * text overrides, shutdown, path mapping, transaction-state resets and the prompt area. Many of
 * them read and write shared OpsProcessor state such as CheckSession, TransactionState, the
 * suspended-check fields and PromptArea.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

using ELMETOR.ElmetorFingerPrintDeviceSupport;

using Elmetor.Engage.Hosting;
using Elmetor.Engage.Hosting.Messages;
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.CommandHandlers;
using Elmetor.Ops.Common;
using Elmetor.Ops.Communications;
using Elmetor.Ops.Hardware;
using Elmetor.Ops.Operations;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.Reports;
using Elmetor.Ops.State;

using Elmetor.PosCore.CheckSharing;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.State;
using Elmetor.PosCore.Text;

using Elmetor.TotalsPosting;

using Elmetor.LES.EGateway;

using SimphonyUtilities.CPCPlatform;
using SimphonyUtilities.Settings;



namespace Elmetor.Ops {
   /// <summary>
   /// OpsProcessor is the starting point for all Ops Services. All the properties and methods defined in IOpsProcessor
   //  can be accessed within Ops.
   //  OpsProcessor implements following interfaces: IHostApplication, IPrintStateProvider, IOpsProcessor.
   /// IHostApplication, IPrintStateProvider are Internal to Ops only - No access for ECMs or any other consumers.
   /// IOpsProcessor can be accessed internally as well as by ECMs for services of Ops
   /// </summary>
   internal partial class OpsProcessor : IOpsProcessor, IPrintStateProvider, IHostApplication {


      #region --------- IHostApplication  ---------

      /// <summary>
      /// Dispatches on the runtime type of message, and the first matching branch handles it.
      /// Request messages are filled in place, or answered with a new message, and sent back
      /// through EngageClientApplication.PostMessage. PosCommand, LogMessage and
      /// WidgetActiveStatusMessage only update the passed object or local state. A message of any
      /// other type passes through every test with no effect.
      /// </summary>
      public void PostMessage(EngageMessage message) {
         if (message is PosCommand) {
            PosCommand command = message as PosCommand;
            try {
               OpsCommand opsCommand = new OpsCommand();
               // The command text must name an OpsCommandType member exactly, since Enum.Parse
               // with two arguments is case-sensitive. If parsing throws, Result keeps whatever
               // value it already had, because -1 is assigned only after the parse.
               opsCommand.Command = (OpsCommandType)Enum.Parse(typeof(OpsCommandType), command.Command);
               opsCommand.Text = command.Text;
               opsCommand.Number = command.Number;
               opsCommand.Arguments = command.Arguments;
               opsCommand.Index = command.Index;
               // Result starts at -1 and becomes 0 only on success, so an exception from
               // ProcessCommand and a failed CommandResult both leave -1 for the caller to read.
               command.Result = -1;
               CommandResult result = OpsContext.ProcessCommand(opsCommand);
               if (result.IsSuccess) {
                  command.Result = 0;
               }
            }
            catch (Exception ex) {
               // Every exception in the PosCommand path ends here and is shown as an error rather
               // than rethrown.
               ShowError(String.Format("error parsing engage message: {0}", ex.Message));
            }
            return;
         }

         if (message is LogMessage) {
            LogMessage inLogMsg = (LogMessage)message;

            // The text is handed over as a delegate, and the message's level is cast directly to
            // ELogLevel, so the two map by number.
            OpsLogger.Log((ELogLevel)inLogMsg.LogLevel, () => {
               return inLogMsg.Text;
            });

            return;
         }

         if (message is DeactivationMessage) {
            DeactivationMessage msg = message as DeactivationMessage;

            if (msg != null) {
               // PayrollId and DeactivationDate identify the employee, and the outcome is written
               // back onto the same message object.
               PosCoreResult result = LaborSupport.DeactivateEmployee(this, msg.PayrollId, msg.DeactivationDate);

               if (result.IsSuccess) {
                  msg.Status = true;
                  msg.ErrorCode = DeactivationMessage.Error.success;
               }
               else {
                  msg.Status = false;
                  // On failure, the string form of result.Data must name a
                  // DeactivationMessage.Error member for the parse to succeed. For example, a Data
                  // value whose ToString() is "success" maps to Error.success.
                  msg.ErrorCode = (DeactivationMessage.Error)Enum.Parse(typeof(DeactivationMessage.Error), result.Data.ToString());
               }

            }

            // The same message object, now carrying Status and ErrorCode, is posted back as the
            // reply.
            EngageClientApplication.PostMessage(msg);
            return;
         }

         if (message is GetGeneralizedFingerFeatureMessage) {
            GetGeneralizedFingerFeatureMessage actionMessage = message as GetGeneralizedFingerFeatureMessage;

            ELMETOR.ElmetorFingerPrintDeviceSupport.FingerCellFeatureSet fingerFeatureSet = new ELMETOR.ElmetorFingerPrintDeviceSupport.FingerCellFeatureSet();

            DeviceDataMessage returnMessage = new DeviceDataMessage();
            // A generalize request is answered by a separate DeviceDataMessage tagged FINGERPRINT,
            // not by the request object.
            returnMessage.DeviceType = "FINGERPRINT";

            // Features are placed at consecutive indices in the order the request lists them. For
            // example, three strings fill slots 0, 1 and 2.
            int count = 0;
            foreach (string feature in actionMessage.FeatureSet) {
               fingerFeatureSet[count++] = new FingerCellFeature(feature);
            }

            ELMETOR.ElmetorFingerPrintDeviceSupport.FingerCellFeature generalizeFingerFeature = new ELMETOR.ElmetorFingerPrintDeviceSupport.FingerCellFeature();

            int enrollGeralizeStatus =
                ElmetorFingerPrintDeviceSupport.Instance.GeneralizeFeatures(
                    fingerFeatureSet,
                    ref generalizeFingerFeature);

            // Statuses 0, 1 and 2 all count as success. Any other value gives Status false with no
            // Data.
            if (enrollGeralizeStatus != 0 && enrollGeralizeStatus != 1 && enrollGeralizeStatus != 2) {
               returnMessage.Status = false;
            }
            else {
               returnMessage.Status = true;
               // The generalized feature bytes travel as Base64 text in Data.
               returnMessage.Data = Convert.ToBase64String(generalizeFingerFeature.data);
            }

            EngageClientApplication.PostMessage(returnMessage);
            return;
         }

         if (message is FingerprintDataVerifyMessage) {
            string matchedEmpId = string.Empty;
            FingerprintDataVerifyMessage msg = message as FingerprintDataVerifyMessage;

            // Matches the incoming feature against stored employee templates. matchedEmpId is
            // filled by reference, but only the yes/no outcome is sent back.
            if (FingerPrintReaderUtils.GetEmployeeNeurotechTemplate(new FingerCellFeature(msg.FingerFeature), this.OpsContext.OpsProcessor.DataStore, ref matchedEmpId)) {
               // Only a match produces a reply; with no match the method ends without posting
               // anything.
               msg.IsFeatureExist = true;
               EngageClientApplication.PostMessage(msg);

               return;
            }
         }
         else if (message is WidgetActiveStatusMessage) {
            WidgetActiveStatusMessage statusMessage = message as WidgetActiveStatusMessage;
            // These flags and LastActivity are OpsProcessor state read elsewhere, and this message
            // gets no reply.
            IsEmcWidgetInUse = statusMessage.IsEmcWidgetInUse;
            IsEmcWidget = statusMessage.IsEmcWidget;
            // Idle widgets do not refresh LastActivity, so only activity reported from a non-idle
            // hub page counts.
            if (!statusMessage.IsIdleWidget) {
               LastActivity = statusMessage.HubPageLastActivityTime;
            }
            return;
         }
         else if (message is ECMCashOnHandMessage) {
            ECMCashOnHandMessage reportMessage = message as ECMCashOnHandMessage;
            // When the application is offline, no report is built and the message is returned at
            // once with IsCAPSOffline set.
            reportMessage.IsCAPSOffline = false;
            AppOfflineInfo offlineInfo = new AppOfflineInfo(this.OpsContext.OpsProcessor);
            if (offlineInfo.IsOffline) {
               reportMessage.IsCAPSOffline = true;
               EngageClientApplication.PostMessage(reportMessage);
               return;
            }

            // ReportHandler is configured through these setters immediately before each report
            // call, which is why every report branch repeats them.
            ReportHandler.SetOpsProcessor(this);
            ReportHandler.SetCheckSession(CheckSession); //Checksession to append workstation ID and filter for per Workstation setting
            // Both IDs are passed as -1 here, whereas the session-detail branch passes the IDs
            // carried by its message.
            string ewService = ReportHandler.GetSessionDetailReport(-1, -1);

            if (!string.IsNullOrEmpty(ewService)) {
               // PopulateOutput fills the message from the report text; a null or empty report
               // leaves the message fields as they were.
               reportMessage.PopulateOutput(ewService);
            }
            if (reportMessage.ReceptacleTypeDetails != null && reportMessage.ReceptacleTypeDetails.Count > 0) {
               // Each receptacle type detail gets a display name translated from its numeric
               // ReceptacleTypeID.
               for (int count = 0; count <= reportMessage.ReceptacleTypeDetails.Count - 1; count++) {
                  reportMessage.ReceptacleTypeDetails[count].ReceptacleTypeName = ReceptacleHelper.TranslateCmRecetacleType(this, (int)reportMessage.ReceptacleTypeDetails[count].ReceptacleTypeID);
               }
            }
            EngageClientApplication.PostMessage(reportMessage);
            return;
         }
         else if (message is ECMSessionDetailMessage) {
            ECMSessionDetailMessage reportMessage = message as ECMSessionDetailMessage;

            ReportHandler.SetOpsProcessor(this);
            ReportHandler.SetCheckSession(CheckSession); //Checksession to append workstation ID and filter for per Workstation setting
            string ewService = ReportHandler.GetSessionDetailReport(reportMessage.ReceptacleTypeID, reportMessage.ClassID);
            if (!string.IsNullOrEmpty(ewService)) {
               reportMessage.PopulateOutput(ewService);
            }
            if (reportMessage.ReceptacleDetails != null && reportMessage.ReceptacleDetails.Count > 0) {
               for (int count = 0; count <= reportMessage.ReceptacleDetails.Count - 1; count++) {
                  //Check the below condition 
                  //if workstation is Offline and ReceptacleType is Employee and WorkstationID <> 0 OR 
                  //ReceptacleType is User, display "Offline".                  
                  if (((reportMessage.ReceptacleDetails[count].ReceptacleTypeID == 2 &&
                      reportMessage.ReceptacleDetails[count].WorkstationID != 0) ||
                      reportMessage.ReceptacleDetails[count].ReceptacleTypeID == 3)) {
                     // IsWorkstationOffline answers from this workstation's own offline state or
                     // from the connection of the matching check repository client. Details that
                     // fail the test keep their OfflineIndicator unchanged.
                     reportMessage.ReceptacleDetails[count].OfflineIndicator = IsWorkstationOffline((int)reportMessage.ReceptacleDetails[count].WorkstationID);
                  }
               }
            }
            EngageClientApplication.PostMessage(reportMessage);
            return;
         }
         else if (message is EventSummaryDetailMessage) {
            EventSummaryDetailMessage reportMessage = message as EventSummaryDetailMessage;
            // Uses the same offline short-circuit as the cash-on-hand branch, so no event report
            // is built while offline.
            reportMessage.IsCAPSOffline = false;
            AppOfflineInfo offlineInfo = new AppOfflineInfo(this.OpsContext.OpsProcessor);
            if (offlineInfo.IsOffline) {
               reportMessage.IsCAPSOffline = true;
               EngageClientApplication.PostMessage(reportMessage);
               return;
            }

            ReportHandler.SetOpsProcessor(this);
            ReportHandler.SetCheckSession(CheckSession); //Checksession to append workstation ID and filter for per Workstation setting
            // The event report takes no IDs and relies only on the processor and check session set
            // just above.
            string ewService = ReportHandler.GetEventDetailsReport();

            if (!string.IsNullOrEmpty(ewService)) {
               reportMessage.PopulateOutput(ewService);
            }
            EngageClientApplication.PostMessage(reportMessage);
            return;
         }
         else if (message is ReportDataMessage) {
            ReportDataMessage reportMessage = message as ReportDataMessage;
            CommandResult result;
            bool isReportFromECMWidget = false;
            // The message's parameters are converted into ReportHandler's
            // AdditionalReportParameter type; only the ad hoc report path uses them.
            List<AdditionalReportParameter> additionalReportParameters = new List<AdditionalReportParameter>();
            if (reportMessage.AdditionalReportParameters != null && reportMessage.AdditionalReportParameters.Count > 0) {
               foreach (var item in reportMessage.AdditionalReportParameters) {
                  AdditionalReportParameter parameter = new AdditionalReportParameter();
                  parameter.Name = item.Name;
                  parameter.AllowMultipleValues = item.AllowMultipleValues;
                  parameter.ParameterValues = item.ParameterValues;
                  additionalReportParameters.Add(parameter);
               }
            }

            // An ad hoc ID takes precedence over a custom ID: with AdHocReportID 5 and
            // CustomReportID 7, the ad hoc report runs. If neither ID is above zero, no report
            // runs and the result is Cancelled.
            if (reportMessage.AdHocReportID > 0) {
               ReportHandler.SetOpsProcessor(this);
               result = ReportHandler.GetAdHocReportData(reportMessage.AdHocReportID, additionalReportParameters);
               isReportFromECMWidget = true;
            }
            else if (reportMessage.CustomReportID > 0) {
               ReportHandler.SetOpsProcessor(this);
               result = ReportHandler.GetCustomReportData(reportMessage.CustomReportID);
               isReportFromECMWidget = true;
            }
            else {
               result = CommandResult.Cancelled;
            }

            // After a failed report that was actually attempted, its output is still returned,
            // with null turned into an empty string. When no report was attempted, the output is
            // empty.
            if (result == CommandResult.Success) {
               reportMessage.ReportOutput = ReportHandler.ReportOutput;
            }
            else {
               if (isReportFromECMWidget) {
                  reportMessage.ReportOutput = string.IsNullOrEmpty(ReportHandler.ReportOutput) ? string.Empty : ReportHandler.ReportOutput;
               }
               else {
                  reportMessage.ReportOutput = string.Empty;
               }
            }
            EngageClientApplication.PostMessage(reportMessage);
         }

      }
      #endregion



      /// <summary>
      /// Creates the Authentication object on the first call only, from the DataStore database
      /// settings, the workstation ID and the default gateway URL; later calls reuse it. A failed
      /// check, or a NOT_AUTHENTICATED state afterwards, is logged and thrown as an exception with
      /// translated text, so callers must expect the throw.
      /// </summary>
      public void CheckAuthentication(bool reAuthenticate) {
         var _dbSettings = DatabaseSettings.GetDbSettings(DatabaseSettings.DatabaseAlias.DataStore);

         if (_opsAuthentication == null) {
            _opsAuthentication = new Elmetor.Ops.Operations.Authentication(this,
                                                                          DataStoreClient.GetWorkstationServiceID(_dbSettings),
                                                                          DataStoreClient.GetWorkstationID(),
                                                                          EGatewaySettings.DefaultEGatewayUrl);
         }

         if (_opsAuthentication.Check(OpsAuthenticationState, reAuthenticate, false).IsFailed || OpsAuthenticationState.AuthenticationStatus == AuthenticationStatus.NOT_AUTHENTICATED) {
            OpsLogger.LogAlways("Not authenticated - please use CAL to authenticate WS");
            throw new Exception(Text.GetString(EOpsProcessorErrorsIds.InternalWSAuthenticationFailureText));
         }
      }

      #region --------- IOpsProcessor Services ---------

      //method get IP address
      private string GetIPAddress() {
         return IPConfiguration.GetIPAddress();
      }

      /// <summary>
      /// Reacts to check repository property changes by pushing the repository's check lists to
      /// SetCheckSummaries.
      /// </summary>
      private void CheckInfoRepository_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
         P2PCheckInfoRepository.LogCheckSharingMsg(() => {
            return string.Format("CheckInfoRepository_PropertyChanged calling SetCheckSummaries");
         });

         // Commit & Exchange checks are being deleted immediately (Should NOT be changed to AllChecks)

         bool doImmediately = (!CheckSession.GuestCheck.CheckTransactionIsActive);

         // doImmediately is true only when no guest check transaction is active, which makes
         // SetCheckSummaries also schedule the summary update right away.
         SetCheckSummaries(CheckInfoRepository.Checks, CheckInfoRepository.AllChecks, doImmediately);
      }

      /// <summary>
      /// Filters the repository's checks and hands the filtered list, together with newFullArray,
      /// to OpsContext.
      /// </summary>
      public void SetCheckSummaries(List<CGwCheckSummary> newArray, List<CGwCheckSummary> newFullArray, bool doImmediately) {

         // The filter receives the current DataStore and, when a TransactionState exists, a
         // team-lookup delegate, both for use during GetFilteredList.
         if (Filter != null) {
            Filter.DS = DataStore;
            if (TransactionState != null) {
               // Required to find the team for that rvcobjectnumber. 
               // Teams from any other CAS which is not defined or not used in Simphony database.
               Filter.OnPerformLookupTeamByObjectNumberAtCAPPerRvc = TransactionState.LookupTeamByObjectNumberAtCAPPerRvc;
            }
         }

         OpsContext.SetCheckSummaries(CheckInfoRepository.GetFilteredList(Filter), newFullArray);

         if (Filter != null) {
            // The delegate is detached right after filtering, so it stays attached only for the
            // span of this call.
            Filter.OnPerformLookupTeamByObjectNumberAtCAPPerRvc = null;
         }
         // When doImmediately is false, the new summaries are stored but no update is scheduled
         // here.
         if (doImmediately) {
            OpsContext.CheckSummaryUpdater.ScheduleNow();
         }
      }

      /// <summary>
      /// Scans the suspended-check summaries and returns the GUID of the first match, or null. With
      /// Follow Me on, a check matches when its suspending employee is the signed-in employee and
      /// its RVC is this workstation's. Otherwise, the check's employee must be the signed-in one
      /// and its owner workstation must be this one. A match also sets IsAnySuspendedCheck,
      /// SuspendedCheckNo and SuspendedCheckEmployeeId; the flag is cleared first, so a null result
      /// leaves it false.
      /// </summary>
      public CGwDruid GetSuspendedCheck() {
         IsAnySuspendedCheck = false;

         List<CGwCheckSummary> suspendedChecks = OpsContext.GetSuspendedChecks();
   
         if (suspendedChecks != null) {
            foreach (CGwCheckSummary checkSummary in suspendedChecks) {
               #region Follow Me
               // Unlike GetFollowMeCheck, this path takes the first Follow Me match without asking
               // the user to choose among several.
               if (CheckSession.RvcParm.General.EnableFollowMe) {
                  if (checkSummary.mCheckSuspendEmployee != EmplSession.Employee.EmployeeID ||
                     checkSummary.mRevCtrDbId != (int)CurrentWsRvcId) {
                     continue;
                  }
                  IsAnySuspendedCheck = true;
                  SuspendedCheckNo = checkSummary.mCheckNumber;
                  SuspendedCheckEmployeeId = checkSummary.mEmployeeDbId;
                  return checkSummary.mGuid;
               }
               #endregion
               else if (checkSummary.mEmployeeDbId == EmplSession.Employee.EmployeeID &&
                  checkSummary.mChkOwnerWsDbId == m_WorkstationID) {
                  IsAnySuspendedCheck = true;
                  SuspendedCheckNo = checkSummary.mCheckNumber;
                  SuspendedCheckEmployeeId = checkSummary.mEmployeeDbId;
                  return checkSummary.mGuid;
               }
            }
         }
         return null;
      }

      /// <summary>
      /// Finds a suspended check for the signed-in employee, reads it from the database and picks
      /// it up into CheckSession. Returns true only when the pickup succeeds; a null GUID, a failed
      /// or empty read, or a failed pickup each return false.
      /// </summary>
      public bool FillSuspendedCheck(CommandHandlerBase commandHandler) {
         CGwDruid checkGuidToSuspend;

         // With Follow Me on, the user may be asked to choose when several checks qualify;
         // otherwise the first match is used.
         if (CheckSession.RvcParm.General.EnableFollowMe) {
            checkGuidToSuspend = GetFollowMeCheck();
         }
         else {
            checkGuidToSuspend = GetSuspendedCheck();
         }

         if (checkGuidToSuspend == null) {
            return false;
         }

         CGwCheck dbCheck = null;
         CommandResult result = CommandResult.Success;
         CLogger logger;
         string checkGuid = checkGuidToSuspend.ToString();
         const bool isCaptive = true;
         bool isCheckOwner;
         bool isCheckEmployee;

         // Suspend/Resume is tested before Follow Me, so when both are enabled the check is read
         // as the employee's own check. With neither enabled, the read is skipped and the method
         // returns false.
         if (CheckSession.RvcParm.General.EnableSuspendResume) {
            result = PickUpCheckUtils.GetOwnCheckFromDatabase(commandHandler, checkGuidToSuspend, out dbCheck, out logger);
            logger.End(result);
         }
         else if (CheckSession.RvcParm.General.EnableFollowMe) {
            result = PickUpCheckUtils.GetCheckFromDatabase(commandHandler, checkGuid, out dbCheck, out isCheckOwner, out isCheckEmployee, out logger, isCaptive);
            logger.End(result);
         }
         else {
            result = CommandResult.Cancelled;
         }

         // check result
         if (result.IsFailed || dbCheck == null) {
            CoreLogging.LogAlways(String.Format("Failed to read check, result {0} GUID {1}", result.Format(), checkGuid));
            return false;
         }

         // The same offlineState object serves the pickup and, on failure, the cancel call below.
         var offlineState = new AppOfflineInfo(this);

         // Go to the main menu screen before pickup the suspended check         
         CheckSession.ActiveMainLevel = 1;
         CheckSession.ActiveSubLevel = 1;
         CheckSession.SelectAutoMenuLevel();

         // Training mode is read before pickup and handed to InitializeStateOnCheckPickup, so that
         // call sees the value in effect before the check was loaded.
         bool trainingModeWas = CheckSession.TransState.TrainingModeActive;

      
         const bool isWalkInApp = false;

         result = CheckSession.PickUpCheckAndSetCheckEmployee(offlineState, dbCheck, this.DataStore, isWalkInApp);
         if (result.IsFailed) {
            offlineState.AppCanCancel = false;
            // Cancel check open flag on system
            CancelCheckOpenOnSystem(offlineState, CheckSession.GuestCheck, false);
            return false;
         }

         const bool updateCheckLink = false;
         // State is initialised from the pickup result and the earlier training-mode value before
         // the suspend/resume journal entry is written.
         PickUpCheckUtils.InitializeStateOnCheckPickup(commandHandler, trainingModeWas, result, updateCheckLink, false);
         Journal.LogCheckSuspendResume(CheckSession.GuestCheck, false);

         return true;

      }

      /// <summary>
      /// Collects every suspended check whose suspending employee is the signed-in employee and
      /// whose RVC is this workstation's. No candidates returns null, and a single candidate is
      /// returned directly. Several candidates go to the user through a selection request titled
      /// SUSPEND_RESUME, and a failed request result returns null. Any returned check also sets
      /// IsAnySuspendedCheck, SuspendedCheckNo and SuspendedCheckEmployeeId.
      /// </summary>
      private CGwDruid GetFollowMeCheck() {
         IsAnySuspendedCheck = false;

         List<CGwCheckSummary> suspendedChecks = OpsContext.GetSuspendedChecks();
         List<CGwCheckSummary> possibleSuspendedChecks = null;

         if (suspendedChecks != null) {
            foreach (var checkSummary in suspendedChecks) {
               if ((checkSummary.mCheckSuspendEmployee != EmplSession.Employee.EmployeeID) ||
                  checkSummary.mRevCtrDbId != (int)CurrentWsRvcId) {
                  continue;
               }
               // The list is created only on the first match, so null afterwards means no
               // candidate was found.
               if (possibleSuspendedChecks == null) {
                  possibleSuspendedChecks = new List<CGwCheckSummary>();
               }
               possibleSuspendedChecks.Add(checkSummary);
            }
         }
         if (possibleSuspendedChecks == null) {
            return null;
         }

         if (possibleSuspendedChecks.Count == 1) {
            IsAnySuspendedCheck = true;
            SuspendedCheckNo = possibleSuspendedChecks[0].mCheckNumber;
            SuspendedCheckEmployeeId = possibleSuspendedChecks[0].mEmployeeDbId;
            return possibleSuspendedChecks[0].mGuid;
         }

         CGwCheckSummary suspendedCheck = null;
         CommandResult result = PickUpCheckUtils.RunRequestAndCheckUserResponse(this, ref suspendedCheck, possibleSuspendedChecks, ETitlesIds.SUSPEND_RESUME);
         if (result.IsFailed) {
            return null;
         }

         IsAnySuspendedCheck = true;
         SuspendedCheckNo = suspendedCheck.mCheckNumber;
         SuspendedCheckEmployeeId = suspendedCheck.mEmployeeDbId;

         return suspendedCheck.mGuid;
      }

      /// <summary>
      /// Builds a TenderMedia command whose Number is the object number of the RVC's suspend-order
      /// tender. A missing tender, or an object number of 0, shows SUSPEND_ORDER_TENDER_NOT_DEFINED
      /// and leaves Number at 0. The command is returned in every case, so callers must check
      /// Number.
      /// </summary>
      public OpsCommand GetSuspendCommand() {
         OpsCommand chargeTender = new OpsCommand(OpsCommandType.TenderMedia);
         DbTenderMedia tender = DataStore.ReadTenderMediaByNum(CheckSession.RvcParm.ChargeTender.SuspendOrderTenderObjNum);
         if (tender == null) {
            ShowError(EErrorIds.SUSPEND_ORDER_TENDER_NOT_DEFINED);
            chargeTender.Number = 0;
            return chargeTender;
         }
         chargeTender.Number = tender.ObjectNumber;
         if (chargeTender.Number == 0) {
            ShowError(EErrorIds.SUSPEND_ORDER_TENDER_NOT_DEFINED);
         }
         return chargeTender;
      }

    /// <summary>
    /// Loads the Ops and then the PosCore translations, shows any load errors, publishes both text
    /// sets to OpsContext and hooks the per-RVC override handlers. Each error list is joined with
    /// NewLine after every entry, so two errors give "a", NewLine, "b", NewLine, shown through
    /// ShowErrorNoTranslation.
    /// </summary>
    private void InitializeTransText() {
         TranslatedText textPrimary = new TranslatedText();
         List<string> errLog = LoadTranslations(textPrimary);
         if (errLog.Count != 0) {
            StringBuilder sb = new StringBuilder();
            foreach (string str in errLog) {
               sb.Append(str + NewLine);
            }
            ShowErrorNoTranslation(sb.ToString());
         }
         errLog.Clear();

         errLog = PosCoreTransText.LoadTranslations(DataStore);
         if (errLog.Count != 0) {
            StringBuilder sb = new StringBuilder();
            foreach (string str in errLog) {
               sb.Append(str + NewLine);
            }
            ShowErrorNoTranslation(sb.ToString());
         }

         // The same Ops and PosCore text objects are assigned to both the plain and the Ws slots
         // of OpsContext.
         OpsContext.OpsTranslatedText.TransText = Text;
         OpsContext.PosCoreTranslatedText.TransText = PosCoreTransText.Text;
         OpsContext.OpsTranslatedTextWs.TransText = Text;
         OpsContext.PosCoreTranslatedTextWs.TransText = PosCoreTransText.Text;

         // Ops strings are overridden from OPSPRIMARY application text and PosCore strings from
         // OPSSECONDARY.
         Text.StringOverrideByText += new TranslatedText.StringOverrideByTextHandler(OpsTextTextStringOverrideByTextHandler);
         PosCoreTransText.Text.StringOverrideByText += new TranslatedText.StringOverrideByTextHandler(PosCoreTextStringOverrideByTextHandler);
      }

    /// <summary>
    /// Reloads only the PosCore translations for the given language, republishes them to OpsContext
    /// and hooks the PosCore override handler, leaving the Ops text as it was.
    /// </summary>
    private void InitializeTransText(int langID) {         
         List<string> errLog = PosCoreTransText.LoadTranslations(langID);
         if (errLog.Count != 0) {
            StringBuilder sb = new StringBuilder();
            foreach (string str in errLog) {
               sb.Append(str + NewLine);
            }
            ShowErrorNoTranslation(sb.ToString());
         }
         errLog.Clear();        

         OpsContext.PosCoreTranslatedText.TransText = PosCoreTransText.Text;
         OpsContext.PosCoreTranslatedTextWs.TransText = PosCoreTransText.Text;

         PosCoreTransText.Text.StringOverrideByText += new TranslatedText.StringOverrideByTextHandler(PosCoreTextStringOverrideByTextHandler);
      }

      private bool OpsTextTextStringOverrideByTextHandler(string enumName, int langID, ref string text) {
         return StringOverrideByTextHandler(ApplicationTextAppKey.OPSPRIMARY, enumName, langID, ref text);
      }

      private bool PosCoreTextStringOverrideByTextHandler(string enumName, int langID, ref string text) {
         return StringOverrideByTextHandler(ApplicationTextAppKey.OPSSECONDARY, enumName, langID, ref text);
      }

      /// <summary>
      /// Replaces text with a database override when one exists for the current RVC, the given
      /// application key and the enum name, taking the record's text for langID and returning true.
      /// Without a TransactionState or DataStore, or with no record, it returns false and text is
      /// untouched.
      /// </summary>
      private bool StringOverrideByTextHandler(ApplicationTextAppKey appkey, string enumName, int langID, ref string text) {
         if (TransactionState == null || DataStore == null) {
            return false;
         }

         int revCntrID = (int)TransactionState.GetRvcIdSafe();

         DbApplicationText textRec = this.DataStore.ReadAppTextByName(revCntrID, (byte)appkey, enumName);
         if (textRec != null) {
            text = textRec.Text.GetText(langID);
            return true;
         }
         return false;
      }

      /// <summary>
      /// Stops background work in a fixed order: extensibility, the playback job, the
      /// authentication job, the status-bits job, backup check posting, the check repository,
      /// alerts and the scheduler. The top command processor is shut down last. Members that can be
      /// null are checked first.
      /// </summary>
      public void Stop() {
         DeInitExtensibility();
         LazyPlaybackJob.Instance.StopJob();
         if (_opsAuthentication != null) {
            _opsAuthentication.StopJob();
         }
         UpdateStatusBitsJob.StopJob(mUpdateStatusBitsJobQueueItem);
         if (mBackuCheckPostingJobQueueItem != null) mBackuCheckPostingJobQueueItem.StopJob();
         if (CheckInfoRepository != null) {
            CheckInfoRepository.Stop();
         }
         if (AlertsProcessor != null) {
            AlertsProcessor.Stop();
         }
         if (mScheduler != null) {
            mScheduler.StopScheduler();

         }
         ICommandProcessor topCP = this.TopCommandProcessor;
         if (topCP != null) {
            topCP.Shutdown();
         }
      }

      internal string HoldIndicator {
         get { return m_HoldIndicator; }
         set { m_HoldIndicator = value; }
      }

      /// <summary>
      /// Every assignment, even of an unchanged value, pushes fresh data to the customer display.
      /// </summary>
      internal LastAction LastAction {
         get { return m_LastAction; }
         set {
            m_LastAction = value;
            CustomerDisplay.UpdateData(this);
         }
      }

      /// <summary>
      /// Updates the customer display data only.
      /// </summary>
      internal void UpdateLastAction() {
         CustomerDisplay.UpdateData(this);
      }

      /// <summary>
      /// Provides a mechanism for mapping file paths.
      /// </summary>
      /// <param name="strFile">The file path</param>
      /// <returns>The complete path</returns>
      internal string MapPath(string strFile) {
         string path = null;
         if (SimphonyEnvironment.CPCPlatform.OsPlatformType == EOsPlatformType.WINCE ||
                 SimphonyEnvironment.CPCPlatform.OsPlatformType == EOsPlatformType.ANDROID
                 ) {
            path = System.IO.Path.Combine(SimphonySettings.DefaultRootPath, "Handlers");
         }
         else {
            // CodeBase is a URI, so it is turned into a local file path before the directory name
            // is taken.
            path = System.IO.Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
         }

         if (strFile == null || strFile == String.Empty) {
            return path;
         }

         //File is rooted, meaning a uri or absolute path so we don't need to prepend the base.
         //Otherwise, the file isn't rooted and an extra prepend of the base is required.
         if (System.IO.Path.IsPathRooted(strFile)) {
            return strFile;
         }
         //We don't want to use "/", as this is for path that are rooted or base on the current drive
         //We don't want to use "~", which is a valid file name in Windows, and thus wouldn't be resolved
         return System.IO.Path.Combine(path, strFile);
      }

      /// <summary>
      /// Fully clears the transaction state and loads definitions for this workstation, then resets
      /// the prompt without an immediate refresh. It then sets the language from employee language
      /// 0 and the workstation's language, and applies the property number format.
      /// </summary>
      internal void InitTransState() {
         TransactionState.Clear(true);
         TransactionState.PostingInterface = PostingInterface;
         TransactionState.InitializeDefinitions(DataStore, DbWorkstationID);
         SetReadyPrompt(false);
         SetCurrentLanguageId(DataStore, 0, (int)TransactionState.UwsDef.LangID);
         SetNumberFormatFromPropertyLocale();
      }

      /// <summary>
      /// Starts a new transaction with a partial clear, refreshing definitions and using the
      /// employee's language, then calls IslNewTransaction last.
      /// </summary>
      internal void NewTransState() {
         // Read before Clear(false), so RefreshDefinitions gets the RVC that was current before
         // the reset.
         DbKey.RevCtrID revCtrDbId = CurrentWsRvcId;
         TransactionState.Clear(false);
         TransactionState.PostingInterface = PostingInterface;
         TransactionState.RefreshDefinitions(DataStore, DbWorkstationID, revCtrDbId);
         SetReadyPrompt(false);
         SetCurrentLanguageId(DataStore, TransactionState.EmployeeLanguageId, (int)TransactionState.UwsDef.LangID);
         SetNumberFormatFromPropertyLocale();
         IslNewTransaction();
      }

      /// <summary>
      /// Update PromptArea depending on check and employee status with refresh Delay
      /// </summary>
      internal void SetReadyPrompt() {
         SetReadyPrompt(true);
      }

      /// <summary>
      /// Update PromptArea depending on check and employee status
      /// </summary>
      /// <param name="refreshNow">If True, do a deterministic refresh now.</param>
      internal void SetReadyPrompt(bool refreshNow) {
         ITranslatableString prompt = new TransTextString(EPromptsIds.READY_PROMPT, Text);
         if (!EmplSession.EmployeeSignedIn) {
            prompt = new TransTextString(EPromptsIds.ENTER_EMPLOYEE_ID_PROMPT, Text);
         }
         else if (CheckTransactionIsActive) {
            if (CheckSession.GuestCheck.Seat > 0) {
               prompt = new TranslatableFormatter(new TransTextString(EPromptsIds.SELECTING_SEAT_PROMPT, Text), CheckSession.GuestCheck.Seat);
            }

            CheckDetailItem ci;
            CheckDetailItem cp = CheckSession.GuestCheck.Detail.GetItemFromDetailLink(CheckSession.CurrentChildItem);

            // A combo meal main or side child item is checked itself; for any other or missing
            // child, the parent item is checked instead.
            if (cp != null && cp is DbMenuItemDetail && ((DbMenuItemDetail)cp).IsComboMealMainOrSide)  // Current item is the combo meal main or side item
               ci = cp;
            else   // Else current item is the menu item or child item
               ci = CheckSession.GuestCheck.Detail.GetItemFromDetailLink(CheckSession.CurrentParentItem);

            if (ci != null && ci is DbMenuItemDetail) {
               // GetPrompt returning true means the combo meal supplied the prompt; item
               // completeness is checked only otherwise.
               if (!CheckSession.ComboMeal.GetPrompt(this, ref prompt)) {
                  int buttonToFlash = 0;
                  // For an incomplete item, buttonToFlash is an SLU index, and the first screen
                  // lookup with that index supplies the name shown. For example, buttonToFlash 3
                  // matching a lookup named X gives CHECK_ITEM_SELECTION_PROMPT with X. No
                  // matching lookup keeps the earlier prompt.
                  if (!MICompleteness.IsItemComplete(this, (DbMenuItemDetail)ci, true, ref buttonToFlash).IsSuccess) {
                     foreach (DbScreenLookup lookup in DataStore.ReadAllScreenLookupsCached((int)CheckSession.RvcConfig.RevCtrID, 4, WsDeviceType)) {
                        if (lookup.SluIndex == buttonToFlash) {
                           prompt = new TranslatableFormatter(new TransTextString(EPromptsIds.CHECK_ITEM_SELECTION_PROMPT, Text), lookup.Name);
                           break;
                        }
                     }
                  }
               }
            }
         }
         else {
            prompt = new TransTextString(EPromptsIds.READY_PROMPT, Text);
         }

         if (refreshNow) {
            SetPromptArea(prompt, true);
         }
         else {
            SetPromptArea(prompt, false);
         }
      }

      internal void SetPromptArea(Enum id, object[] args) {
         SetPromptArea(new TranslatableFormatter(new TransTextString(id, Text), args), true);
      }

      internal void SetPromptArea(Enum id) {
         SetPromptArea(new TransTextString(id, Text), true);
      }

      internal void SetPromptArea(String s) {
         // A null string is ignored; any other string is shown verbatim as a FixedString and
         // refreshed at once.
         if (s == null) {
            return;
         }
         SetPromptArea(new FixedString(s), true);
      }

      /// <summary>
      /// Compares the old and new prompts as strings in the current language and returns early when
      /// they are equal, so an unchanged prompt is neither stored nor refreshed, even with
      /// refreshNow. A changed prompt is stored and, only when refreshNow is true, pushed to the
      /// display with an application refresh.
      /// </summary>
      private void SetPromptArea(ITranslatableString prompt, bool refreshNow) {
         if (prompt.GetString(CurrentLangId).Equals(PromptArea.GetString(CurrentLangId))) {
            return;
         }
         PromptArea = prompt;
         if (refreshNow) {
            OpsContext.UpdatePromptAreaNow();
            ApplicationContext.Refresh();
         }
      }

      /// <summary>
      /// Returns the translated string for the specified id.
      /// </summary>
      /// <param name="id">Identifies the string to be returned</param>
      /// <returns>Translated string</returns>
      public string GetOpsText(Enum id) {
         return Text.GetString(id, CurrentLangId);
      }

      /// <summary>
      /// This workstation's status comes from its own offline state. Another workstation counts as
      /// offline when the check repository has no client for it or that client is not connected, so
      /// wsID 5 with no client returns true.
      /// </summary>
      public bool IsWorkstationOffline(int wsID) {
         if (wsID == OpsContext.WorkstationID) {
            return OfflineState.IsOfflineState;
         }
         else {
            return (CheckRepositoryWsSet.GetClient(wsID) == null || (!CheckRepositoryWsSet.GetClient(wsID).Connected));
         }
      }

      #endregion
   }
}
