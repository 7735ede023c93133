/*
 * Loads payment configuration and translated payment texts from the database, and turns
 * database-change and workstation notifications into cache clears, flags and queued commands. It
 * also checks transaction authorization privileges and can prompt for another employee's ID.
 * Callbacks from the posting interface do no work themselves: they wrap their data in an
 * OpsCommand and pass it to QueueCommand. ProcessWorkstationNotification reads that data back from
 * a WorkstationNotification command and runs the table, availability, status-bit and list
 * refreshes. The CheckEmployeeTransAuth overloads all lead to the six-parameter form. It pauses
 * the macro, tries explicit privileges, then the signed-in employee, then falls back to the
 * GetAuthorization prompt loop.
 */
namespace Elmetor.Ops
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Xml;
    using Elmetor.Engage.Hosting;
    using Elmetor.LES.EGateway;
    using Elmetor.Ops.Communications;
    using Elmetor.Ops.DetailedTiming;
    using Elmetor.Ops.Input;
    using Elmetor.Ops.Operations;
    using Elmetor.Ops.State;
    using Elmetor.Payment;
    using Elmetor.PosCore.Common;
    using Elmetor.PosCore.Common.Classes;
    using Elmetor.PosCore.DataStore;
    using Elmetor.PosCore.DataStore.DbRecords;
    using Elmetor.PosCore.Extensibility;
    using Elmetor.PosCore.Extensibility.Ops;
    using Elmetor.PosCore.Text;
    using Elmetor.Printing;
    using Elmetor.TableManagement.Common;
    using Elmetor.TotalsPosting;
    using ELMETOR.myLabor.Proxy.Parameters;
    using SimphonyUtilities;

    internal partial class OpsProcessor : IOpsProcessor, IPrintStateProvider, IHostApplication
    {
        /// <summary>
        /// Builds a new PaymentConfig rooted at the given directory and fills it from the database
        /// in three reads: payment, driver and device settings. Each read is scoped to the current
        /// workstation revenue center. The device read also receives the router and two logging
        /// delegates.
        /// </summary>
        private void InitializePaymentConfig(string configurationDir)
        {
            OpsLogger.LogAlways("Ops Processor - Reloading Payment configuration");
            var config = new PaymentConfig(configurationDir);

            OpsLogger.LogLightFlow(() =>
            {
                return string.Format("Payment Configuration is being read from {0}", configurationDir);
            });

            PaymentConfigurationHelpers.ReadPaymentConfigFromDb(config, DataStore, (int)CurrentWsRvcId);
            PaymentConfigurationHelpers.ReadPaymentDriverConfigFromDb(config, DataStore, (int)CurrentWsRvcId, UwsDef);
            PaymentConfigurationHelpers.ReadPaymentDeviceConfigFromDb(config, DataStore, CurrentWsRvcId, OpsLogger.LogAlways, OpsLogger.Log, m_PaymentRouter);

            // The router is initialized only after all three database reads have filled the
            // config, so it never sees a partly populated configuration.
            m_PaymentRouter.Initialize(config);
        }

        /// <summary>
        /// Reloads from the directory the router already holds, so a reload reads from the same
        /// location as the previous initialization.
        /// </summary>
        private void ReInitializePaymentConfig()
        {
            var directory = m_PaymentRouter.Directory;
            InitializePaymentConfig(directory);
        }

        /// <summary>
        /// Collects the language's translated texts for payment, skipping the MainLibrary and
        /// MainSira text types. A file is added only if it parses as XML; files that fail are
        /// logged, shown to the user and skipped, and the loop goes on. A language with no
        /// translated texts yields an empty list.
        /// </summary>
        private List<PaymentTranslatedText> GetTranslatedTextForPayment(DbLanguageInformation language)
        {
            var translatedText = new List<PaymentTranslatedText>();

            for (int i = 0; i < language.TranslatedTexts.Count; i++)
            {
                DbLanguageText dbLangText = language.TranslatedTexts[i];

                if (dbLangText.TextType != TranslatedTextType.MainLibrary.ToString() && dbLangText.TextType != TranslatedTextType.MainSira.ToString())
                {
                    try
                    {
                        // The empty while loop reads the whole document just to prove it parses.
                        // Any reader exception jumps to the catch, so a malformed file is never
                        // added to the list.
                        using (XmlReader reader = SimphonyUtilities.Settings.XmlSettings.GetXMLReaderfromStream(new MemoryStream(dbLangText.TextFile)))
                        {
                            while (reader.Read()) ;
                            // Cloning the byte array gives each PaymentTranslatedText its own
                            // copy, independent of the DbLanguageText buffer it came from.
                            var tempText = new PaymentTranslatedText(dbLangText.Description, dbLangText.TextFile.Clone() as byte[]);
                            translatedText.Add(tempText);
                            OpsLogger.LogAlways(String.Format("Translation file found in db for language {0} module {1}", language.Name.ToString(), dbLangText.Description));
                        }
                    }
                    catch (Exception ex)
                    {
                        string errorString = String.Format("Error loading XML file for language {0} module {1}. {2}Exception: {3}", language.Name.ToString(), dbLangText.Description, Environment.NewLine, ex.Message);
                        OpsLogger.LogAlways(errorString);
                        // The error is both logged and shown, and the loop then moves on to the
                        // next text, so one bad file does not block the others.
                        ShowErrorNoTranslation(errorString);
                    }
                }
            }

            return translatedText;
        }

        /// <summary>
        /// Database has been updated.
        /// </summary>
        private void DataStore_OnReloadFile(object source, Elmetor.DataStore.SubscribeFileEventArgs args)
        {
            OpsLogger.Log(ELogLevel.Debug, () =>
            {
                return "OpsProcessor: Started handling database update notifications";
            });
            // Keyed by file name, this keeps only the first element seen for each table. The
            // ContainsKey checks further down use it instead of scanning the full event list.
            var unique = new Dictionary<string, Elmetor.DataStore.SubscribeFileEventArgsElement>();

            foreach (Elmetor.DataStore.SubscribeFileEventArgsElement arg in args.EventArgs)
            {
                if (!unique.ContainsKey(arg.mFileName))
                {
                    unique.Add(arg.mFileName, arg);
                }
            }

            // A HIERARCHY entry whose mHierStrucID equals long.MinValue triggers a full database
            // reload and returns at once. None of the flags below are set in that case, and no
            // tables-changed event is raised. HIERARCHY entries with any other ID fall through to
            // the normal handling.
            if (args.EventArgs.Find(x => x.mFileName == "HIERARCHY" && x.mHierStrucID == long.MinValue) != null)
            {
                OpsLogger.LogAlways("Detected a Hierarchy change hence reloading the database");
                DataStore.ReloadDatabase();
                return;
            }

            // Clears the cached DbApplicationText objects, so the next read of that type comes
            // from the reloaded data.
            if (args.EventArgs.Find(x => x.mFileName == "APPLICATION_TEXT") != null)
            {
                DataStore.ClearCachedObjectThread(typeof(DbApplicationText));
            }

            // A change to employee roles drops the cached role privilege sets, which the
            // authorization checks below read through the employee session and the DataStore.
            if (args.EventArgs.Find(x => x.mFileName == "ROLE_EMPLOYEE") != null)
            {
                DataStore.ClearCachedObjectThread(typeof(DbRolePrivilegeSet));
            }

            // The next few checks only raise flags on the context or on this processor. No reload
            // happens here.
            if (args.EventArgs.Find(x => x.mFileName == "CM_RECEPTACLE_TEMPLATE") != null ||
                args.EventArgs.Find(x => x.mFileName == "CM_TEMPLATE_CLASS") != null)
            {
                m_OpsContext.CMReceptacleTemplateUpdated = true;
            }

            if (args.EventArgs.Find(x => x.mFileName == "KDS_CONTROLLER") != null)
            {
                m_OpsContext.KdsControllerBackupStateChanged = true;
            }

            if (args.EventArgs.Find(x => x.mFileName == "STRING_TABLE") != null)
            {
                m_OpsContext.StringTableUpdated = true;
            }

            if (args.EventArgs.Find(x => x.mFileName == "ASSEMBLY_CONFIG") != null)
            {
                // Payment configuration is not reloaded inside this handler; only the pending flag
                // is set.
                IsPaymentConfigurationUpdatePending = true;
            }

            if (args.EventArgs.Find(x => x.mFileName == "CONTENT_DATA") != null ||
                args.EventArgs.Find(x => x.mFileName == "EXTENSION_APPLICATION") != null ||
                args.EventArgs.Find(x => x.mFileName == "EXTENSION_APPLICATION_CONTENT") != null)
            {
                m_CheckToReloadExtensibility = true;
            }
            // Any change to dining tables, to any GMS table or to OPERATOR marks table management
            // as having database updates available.
            if (unique.ContainsKey("DINING_TABLE") ||
                unique.ContainsKey("DINING_TABLE_CLASS") ||
                unique.ContainsKey("DINING_TABLE_STATUS_DEF") ||
                unique.ContainsKey("DINING_TABLE_STATUS_DEF_SET") ||
                unique.ContainsKey("GMS_ACCEPTANCE_LIMIT") ||
                unique.ContainsKey("GMS_CHECK_ALERT") ||
                unique.ContainsKey("GMS_OCCUPANCY_LIMIT") ||
                unique.ContainsKey("GMS_PARAMETER") ||
                unique.ContainsKey("GMS_REASON") ||
                unique.ContainsKey("GMS_RESERVATION_PERIOD") ||
                unique.ContainsKey("GMS_SEATING_LIMIT") ||
                unique.ContainsKey("GMS_SECTION") ||
                unique.ContainsKey("GMS_SECTION_TEMPLATE") ||
                unique.ContainsKey("GMS_WAIT_QUOTE_TIME") ||
                unique.ContainsKey("GMS_SECTION_TEMPLATE_TBL") ||
                unique.ContainsKey("GMS_SERVICE_ALERT") ||
                unique.ContainsKey("GMS_SUGGESTION_FACTOR") ||
                unique.ContainsKey("GMS_TARGET_TURN_TIME") ||
                unique.ContainsKey("GMS_TBL_PREF_ASSIGN") ||
                unique.ContainsKey("GMS_TBL_PREF_ATTR_DEF") ||
                unique.ContainsKey("GMS_TBL_PREF_CAT_DEF") ||
                unique.ContainsKey("OPERATOR"))
            {
                OpsContext.TableManagement.GMSDatabaseUpdatesAvailable = true;
            }

            if (unique.ContainsKey("MULTIMEDIA") ||
                unique.ContainsKey("MULTIMEDIA_DATA"))
            {
                // Unlike the flags around it, printer themes are rebuilt right away, inside this
                // handler.
                InitPrinterThemes();
            }

            if (unique.ContainsKey("COMBO") ||
                unique.ContainsKey("COMBO_GROUP") ||
                unique.ContainsKey("COMBO_SIDE") ||
                unique.ContainsKey("COMBO_GROUP_DETAIL") ||
                unique.ContainsKey("COMBO_GROUP_PRICE") ||
                unique.ContainsKey("COMBO_GROUP_DETAIL_PRICE") ||
                unique.ContainsKey("COMBO_GROUP_SUBSTITUTIONS"))
            {
                // Any combo-related table change marks the combo sides cache for refresh.
                mRefreshComboSidesCacheRequired = true;
            }

            if (unique.ContainsKey("MENU_ITEM_GROUP") ||
                unique.ContainsKey("MENU_ITEM_GROUP_DETAIL") ||
                unique.ContainsKey("TAX") ||
                unique.ContainsKey("TAX_CLASS") ||
                unique.ContainsKey("TAX_CLASS_TAX") ||
                unique.ContainsKey("TAX_BREAKPOINT"))
            {
                // Menu item group changes and tax changes both mark the menu item group cache for
                // refresh.
                mRefreshMIGroupCacheRequired = true;
            }

            // This is a plain assignment, so the flag reflects only the current batch. A batch
            // without WORKSTATION sets it back to false.
            _workstationDefinitionNeedsRefresh = unique.ContainsKey("WORKSTATION");

            // The change list is built from the full event list, not from the de-duplicated
            // dictionary. It therefore holds one entry per element, keeping each element's
            // hierarchy ID, even when a table name repeats.
            var changes = new List<DatabaseTableData>();
            foreach (Elmetor.DataStore.SubscribeFileEventArgsElement ele in args.EventArgs)
            {
                changes.Add(new DatabaseTableData(ele.mFileName, ele.mHierStrucID));
            }

            EventMonitorArgs eventMonitorArgs = new OpsDatabaseTablesChangedEventArgs(changes);
            RaiseEvent(eventMonitorArgs);

            OpsLogger.Log(ELogLevel.Debug, () =>
            {
                return "OpsProcessor: Finished handling database update notifications";
            });
        }

        /// <summary>
        /// Forwards router log messages to OpsLogger. A non-empty zone goes to the zoned log, and a
        /// null or empty zone falls back to the plain log at the same level.
        /// </summary>
        private void m_PaymentRouter_LogMessage(object sender, LogLevel level, string zone, string message)
        {
            if (zone != null && zone.Length > 0)
            {
                OpsLogger.LogZone(level, zone, () => message);
            }
            else
            {
                OpsLogger.Log(level, () => message);
            }
        }

        private void m_PaymentRouter_RegisterExtensibility(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Starts cash management only when the DataStore returns a URL for this service host. A
        /// null or empty URL returns at once, without logging or timing.
        /// </summary>
        private void InitCashManagementLite(DbKey.ServiceHostID localServiceHostId)
        {
            long cashManagementPostingServiceObjNum;
            var url = DataStore.GetCashManagementUrl(out cashManagementPostingServiceObjNum, localServiceHostId);
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            OpsLogger.LogAlways(string.Format("*** Cash Management Posting URL **** OPS will post transactions to Cash Management service id [{0}] at URL [{1}]", cashManagementPostingServiceObjNum, url));

            var tempTimingData = new TimingWrapper();
            var timingId = tempTimingData.StartTiming("OpsProcessor.InitCashManagement");
            // An exception while constructing CashManagement is logged and swallowed, so the
            // caller continues and CashManagement is not assigned by this call. The exception path
            // records an extra timing stop under the Exception label before the normal stop below.
            try
            {
                CashManagement = new CashManagement.CashManagement(url);
                OpsLogger.LogAlways("Started Cash Management");
            }
            #region Catch
            catch (Exception e)
            {
                OpsLogger.Log("OpsProcessor - Error initializing cash management. Exception: ", e);
                tempTimingData.StopTiming(timingId, "OpsProcessor.InitCashManagement.Exception");
            }
            #endregion

            tempTimingData.StopTiming(timingId, "OpsProcessor.InitCashManagement");
        }
        /// <summary>
        /// Does no work on the calling thread. It queues a WorkstationNotification command whose
        /// Data is the notification info that ProcessWorkstationNotification reads back with an
        /// "as" cast.
        /// </summary>
        private void PostingInterfaceNotificationCallback(WorkstationNotificationInfo nInfo)
        {
            var msg = new OpsCommand();
            msg.Command = OpsCommandType.WorkstationNotification;
            msg.Data = nInfo;
            QueueCommand(msg);
        }

        /// <summary>
        /// Queues the print status response as a PrintStatus command instead of handling it on the
        /// caller's thread.
        /// </summary>
        private void HandlePrintStatus(PrintStatusRsp req)
        {
            OpsCommand cmd = new OpsCommand(OpsCommandType.PrintStatus);
            cmd.Data = req;
            QueueCommand(cmd);
        }

        /// <summary>
        /// Passes the file list string as the Data of an EventNotify command for queued processing.
        /// </summary>
        private void HandleDatabaseRefresh(string files)
        {
            OpsCommand cmd = new OpsCommand(OpsCommandType.EventNotify);
            cmd.Data = files;
            QueueCommand(cmd);
        }

        /// <summary>
        /// Unlike the handlers around it, this one is not queued: it changes the check owner on the
        /// context directly on the calling thread.
        /// </summary>
        private void HandleCheckOwnerChanged(CGwDruid guid, long wsOwner)
        {
            m_OpsContext.ChangeCheckOwner(guid, wsOwner);
        }

        private void HandleUpdateStatusBits()
        {
            // Hands the status bit update to a thread pool thread, so the caller does not wait on
            // the posting interface.
            ThreadPool.QueueUserWorkItem(new WaitCallback(RunStatusBitUpdate));
        }

        private void RunStatusBitUpdate(object obj)
        {
            // The null check runs on the pool thread when the work item executes. If there is no
            // PostingInterface at that moment, nothing is updated. Otherwise UpdateStatusData runs
            // through ThreadTracker under the name StatusBitUpdate.
            if (PostingInterface == null) return;
            ThreadTracker.RunThreadPool("StatusBitUpdate", () =>

            {
                PostingInterface.UpdateStatusData();
            });
        }

        /// <summary>
        /// Works in two passes. The first pass turns every notification type into boolean requests,
        /// so each action runs at most once however many types ask for it. The second pass runs the
        /// actions in a fixed order. For example, WAITER_CALLED, TABLE_SWAP and DB_NEEDS_REFRESH
        /// give one UpdateDiningTableStatus, one status bit update, one RefreshDatabase(false) and
        /// then the per-table status pass. Missing data and types not listed are ignored. Every
        /// path returns Success.
        /// </summary>
        private CommandResult ProcessWorkstationNotification(OpsCommand command)
        {
            WorkstationNotificationInfo notificationInfo = command.Data as WorkstationNotificationInfo;

            if (notificationInfo == null || notificationInfo.NotificationTypes == null)
            {
                return CommandResult.Success;
            }

            bool refetchTable = false;
            bool updateStatusBits = false;
            bool notifyDatabaseRefresh = false;
            bool updateMenuItemAvailability = false;
            bool updateWaitList = false;
            bool updateReservationList = false;
            bool refreshTableStatus = false;

            foreach (CGwWksNotificationType item in notificationInfo.NotificationTypes)
            {
                switch (item)
                {
                    case CGwWksNotificationType.WKSNTFY_BUMP_CHKS_TO_WS:
                    case CGwWksNotificationType.WKSNTFY_TRACK_TABLE_REQUEST:
                        {
                            updateStatusBits = true;
                            break;
                        }
                    case CGwWksNotificationType.WKSNTFY_SHIFT_CLOSE:
                    case CGwWksNotificationType.WKSNTFY_EMPLOYEE_TIPPED_OUT_REQUEST:
                    case CGwWksNotificationType.WKSNTFY_WAITER_CALLED:
                    case CGwWksNotificationType.WKSNTFY_CHECK_SENT_TO_KITCHEN_PRINTER:
                    case CGwWksNotificationType.WKSNTFY_TABLE_SWAP:
                    case CGwWksNotificationType.WKSNTFY_PENDING_RECEIPTS:
                    case CGwWksNotificationType.WKSNTFY_POST_CHECK_NUMBER_INFO:
                    case CGwWksNotificationType.WKSNTFY_3_TOUCH_PAYMENT_COMPLETED:
                    case CGwWksNotificationType.WKSNTFY_CASH_MANAGEMENTY_POST_FAILURE:
                    case CGwWksNotificationType.WKSNTFY_DPS_CGWY_EVENT_OCCURRED:
                    case CGwWksNotificationType.TABLE_STATUS_UPDATE_EVENT:
                    case CGwWksNotificationType.WKSNTFY_UPDATE_DT_STATUS:
                        {
                            refetchTable = true;
                            refreshTableStatus = true;
                            break;
                        }
                    case CGwWksNotificationType.WKSNTFY_CHECK_POST_FAILURE:
                        {
                            // This case acts immediately inside the loop, once for each
                            // occurrence. It therefore runs before any of the collected actions
                            // below.
                            InformUserCheckAndPostingServiceNotRunning();
                            break;
                        }
                    case CGwWksNotificationType.WKSNTFY_DB_NEEDS_REFRESH:
                        {
                            updateStatusBits = true;
                            notifyDatabaseRefresh = true;
                            break;
                        }
                    case CGwWksNotificationType.WKSNTFY_MENU_ITEM_AVAILABILITY_CHANGE:
                        {
                            updateMenuItemAvailability = true;
                            break;
                        }
                    case CGwWksNotificationType.WKSNTFY_UPDATE_WAIT_LIST:
                        {
                            updateWaitList = true;
                            break;
                        }
                    case CGwWksNotificationType.WKSNTFY_UPDATE_RESERVATION_LIST:
                        {
                            updateReservationList = true;
                            break;
                        }
                }
            }

            // Dining table status is fetched first. The availability, status bit, database, wait
            // list and reservation steps follow, and the per-table status refresh comes last.
            if (refetchTable)
            {
                UpdateDiningTableStatus();
            }

            if (updateMenuItemAvailability)
            {
                // Availability is cleared and then rebuilt from this notification, so statuses
                // missing from it do not carry over.
                MenuItemAvailabilityFunctions.ClearMenuItemAvailabilityStatus(this);
                MenuItemAvailabilityFunctions.UpdateMenuItemAvailabilityStatus(notificationInfo, this);
            }

            if (updateStatusBits)
            {
                // Runs on the thread pool, so the status bit update may finish after this method
                // returns.
                HandleUpdateStatusBits();
            }

            if (notifyDatabaseRefresh)
            {
                DataStore.RefreshDatabase(false);
            }

            if (updateWaitList)
            {
                UpdateWaitList();
            }

            if (updateReservationList)
            {
                UpdateReservationList();
            }
            if (refreshTableStatus)
            {
                // Walks every table summary entry and calls UpdateOneTableStatus on each one. It
                // then signals the specific table summary change once, whatever tablesChanged ends
                // up as.
                var tablesChanged = false;
                foreach (TableSummaryEntry tableSummaryEntry in OpsContext.TableSummaryData.Values)
                {
                    OpsContext.UpdateOneTableStatus(tableSummaryEntry, ref tablesChanged);
                }
                OpsContext.SetTablesSummariesChangedSpecific();
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// When EventActive reports the CAPSStartFailureNotificationEvent as active, only that
        /// event is raised. Otherwise the user sees three errors in a row: TRANS_RECOVER_ERROR,
        /// CHKPOST_NOT_RUNNING, then TRANS_RECOVER_ERROR again.
        /// </summary>
        private void InformUserCheckAndPostingServiceNotRunning()
        {
            var args = new EventMonitorArgs("CAPSStartFailureNotificationEvent");
            if (OpsExecutionEnvironments.EventActive(args))
            {
                RaiseEvent(new CAPSStartFailureNotificationEventArgs());
            }
            else
            {
                ShowError(OpsText.EErrorIds.TRANS_RECOVER_ERROR);

                ShowError(OpsText.EErrorIds.CHKPOST_NOT_RUNNING);

                ShowError(OpsText.EErrorIds.TRANS_RECOVER_ERROR);
            }
        }

        public void UpdateDiningTableStatus()
        {
            // The list is cleared before the request. If the response carries no status list, the
            // list stays empty, but the summaries are still marked changed.
            DiningTableStatusList.Clear();
            CGwReadDiningTableStatusReq DiningTableStatusReq = new CGwReadDiningTableStatusReq();
            bool retVal;
            CGwReadDiningTableStatusRsp DiningTableStatusRsp = new CGwReadDiningTableStatusRsp();
            PostingInterface.SendMessage(EMsgTypes.POSTING_READ_DINING_TABLE_STATUS_REQ, DiningTableStatusReq, DiningTableStatusRsp, new AppOfflineInfo(this), out retVal);
            if (DiningTableStatusRsp.mDiningTableStatusList != null)
            {
                foreach (CGwDiningTableStatus DiningTableStatus in DiningTableStatusRsp.mDiningTableStatusList)
                {
                    // Keyed by dining table DbId. If the response repeats an ID, the first entry
                    // wins and later ones are dropped.
                    if (!DiningTableStatusList.ContainsKey(DiningTableStatus.mDiningTableDbId))
                    {
                        DiningTableStatusList.Add(DiningTableStatus.mDiningTableDbId, DiningTableStatus);
                    }
                }
            }
            m_OpsContext.SetTablesSummariesChanged();
        }

        /// <summary>
        /// updates seating section list
        /// </summary>
        public void UpdateSeatingSectionList()
        {
            // MethodEntry and MethodExit bracket the body in try/finally, so the exit is logged
            // even when the request or unpacking throws.
            OpsLogger.MethodEntry();
            try
            {
                // The list is cleared before the request. A null layout list in the response
                // leaves it empty, and both context notifications still run.
                SeatingSectionLayoutList.Clear();
                var seatingSectionLayoutReq = new CGwReadSeatingSectionReq();
                var seatingSectionLayoutRsp = new CGwReadSeatingSectionRsp();
                var onlineInfo = new AppOfflineInfo(this);
                OpsLogger.LogVerbose("Sending SendLocally(POSTING_READ_SEATING_SECTION_REQ)");
                // The return code is written into the response object's own mReturnCode field
                // through the ref argument.
                PostingInterface.SendLocally(EMsgTypes.POSTING_READ_SEATING_SECTION_REQ, seatingSectionLayoutReq, seatingSectionLayoutRsp,
                    ref seatingSectionLayoutRsp.mReturnCode);
                OpsLogger.LogVerbose("Return from SendLocally(POSTING_READ_SEATING_SECTION_REQ)");
                if (seatingSectionLayoutRsp.mSeatingSectionLayoutList != null)
                {
                    foreach (var seatingSectionLayout in seatingSectionLayoutRsp.mSeatingSectionLayoutList)
                    {
                        var layoutTable = new SectionLayoutTable();
                        // Each layout package is unpacked into a new SectionLayoutTable and keyed
                        // by its RecordGuid. If a GUID repeats, the first layout wins.
                        GMSSerialize.Unpack(seatingSectionLayout.Package, ref layoutTable);
                        if (!SeatingSectionLayoutList.ContainsKey(layoutTable.RecordGuid))
                        {
                            SeatingSectionLayoutList.Add(layoutTable.RecordGuid, layoutTable);
                        }
                    }
                }
                m_OpsContext.SetSeatingSectionChanged();
                m_OpsContext.UpdateSeatingSectionLayoutList();
            }
            finally
            {
                OpsLogger.MethodExit();
            }
        }

        /// <summary>
        /// Updates wait list
        /// </summary>
        public void UpdateWaitList()
        {
            m_OpsContext.TableSuggestionProcess();
            m_OpsContext.SetWaitListDataChanged();
        }

        /// <summary>
        /// Updates reservation list
        /// </summary>
        public void UpdateReservationList()
        {
            // Does the same work as UpdateWaitList and also flags the reservation list as changed.
            m_OpsContext.TableSuggestionProcess();
            m_OpsContext.SetWaitListDataChanged();
            m_OpsContext.SetReservationListDataChanged();
        }

        /// <summary>
        /// Check the signed-in employee for a transaction authorization privilege.
        /// </summary>
        /// <param name="tp">Required authorization code.</param>
        /// <param name="authId">Required authorization description.</param>
        public bool CheckEmployeeTransAuth(
            TransactionPrivileges tp,
            int tpIndex,
            OpsText.EAuthorizationIds authId)
        {
            // Adds the index to the privilege's enum value to pick a related privilege. For
            // example, if tp's value were 40 and tpIndex 2, the privilege checked would be the one
            // with value 42. The check uses the signed-in employee's group.
            return CheckEmployeeTransAuth(tp + tpIndex, authId);
        }

        public bool CheckEmployeeTransAuth(
            TransactionPrivileges tp,
            OpsText.EAuthorizationIds authId,
            out DbKey.EmployeeID authorizingEmployeeId)
        {
            // Checks against the signed-in employee's own group, with no extra privilege set and
            // no group-check skip. It returns the authorizing employee's ID to the caller.
            return CheckEmployeeTransAuth(
                tp,
                authId,
                CheckSession.EmplSession.Employee.EmplGroup,
                null,
                false,
                out authorizingEmployeeId);
        }

        public bool CheckEmployeeTransAuth(
            TransactionPrivileges tp,
            OpsText.EAuthorizationIds authId)
        {
            DbKey.EmployeeID authorizingEmployeeId;
            // Same as the overload above, except the authorizing employee's ID is thrown away.
            return CheckEmployeeTransAuth(
                tp,
                authId,
                CheckSession.EmplSession.Employee.EmplGroup,
                null,
                false,
                out authorizingEmployeeId);
        }

        public bool CheckEmployeeTransAuth(
            TransactionPrivileges tp,
            OpsText.EAuthorizationIds authId,
            int emplGroup)
        {
            DbKey.EmployeeID authorizingEmployeeId;
            // Lets the caller name the employee group to check against instead of the signed-in
            // employee's group. The authorizing employee's ID is thrown away.
            return CheckEmployeeTransAuth(
                tp,
                authId,
                emplGroup,
                null,
                false,
                out authorizingEmployeeId);
        }

        /// <summary>
        /// Check the signed-in employee for a transaction authorization privilege. If the signed-in employee does not have the
        /// desired privilege, get an IDNumber from the user and look that employee up, getting their privileges.
        /// </summary>
        /// <param name="transPrivCodeNumber">Required authorization code.</param>
        /// <param name="privDescriptionNumber">Required authorization description.</param>
        /// <param name="employeeGroup">Employee group authorization needed for.</param>
        /// <param name="privileges">Optional privileges to use above and beyond signed-in and swiped employee's privileges.</param>
        /// <param name="skipGroupCheck">Should we skip the group check?</param>
        public bool CheckEmployeeTransAuth(
            TransactionPrivileges transPrivCodeNumber,
            OpsText.EAuthorizationIds privDescriptionNumber,
            int employeeGroup,
            DbRolePrivilegeSet privileges,
            bool skipGroupCheck,
            out DbKey.EmployeeID authorizingEmployeeId)
        {
            // Macro playback is paused for the whole check, including any ID prompt, and resumed
            // afterwards. A denied or canceled check also resets the macro with ResetMacro(false).
            PauseMacro();

            var retVal = DoCheckEmployeeTransAuth(transPrivCodeNumber,
                privDescriptionNumber,
                employeeGroup,
                privileges, ref skipGroupCheck,
                out authorizingEmployeeId);

            UnpauseMacro();

            if (retVal == false)
            {
                ResetMacro(false);
            }
            return retVal;
        }

        private bool DoCheckEmployeeTransAuth(
            TransactionPrivileges transPrivCodeNumber,
            OpsText.EAuthorizationIds privDescriptionNumber,
            int employeeGroup,
            DbRolePrivilegeSet privileges,
            ref bool skipGroupCheck,
            out DbKey.EmployeeID authorizingEmployeeId)
        {
            // Only a successful prompt in GetAuthorization sets a real ID. When no privilege is
            // needed, or when the explicit set or the signed-in employee grants it, the caller
            // gets this default ID.
            authorizingEmployeeId = new DbKey.EmployeeID();

            if (transPrivCodeNumber == 0)
            {
                // No privilege required, return immediately.
                return true;
            }

            // Capture the CheckSession locally.  Asynchronous requests coming in from eGateway can mess us up.
            CheckSession cs = CheckSession;
            // With nobody signed in, the group check on the prompted employee is skipped in
            // GetAuthorization.
            if (cs.EmplSession.EmployeeSignedIn == false)
            {
                skipGroupCheck = true;
            }

            // An explicit privilege set is checked first. If it grants the privilege, there is no
            // prompt and no authorization event.
            if (privileges != null && privileges.GetPrivilege(transPrivCodeNumber))
            {
                return true;
            }

            // The signed-in employee's role counts only if their group is 0 or equals
            // employeeGroup. For example, an employee in group 2 asked about group 3 is prompted
            // even if their role holds the privilege.
            if ((cs.EmplSession.EmployeeSignedIn == true) && (cs.EmplSession.Employee.EmplGroup == 0 || cs.EmplSession.Employee.EmplGroup == employeeGroup))
            {
                if (cs.EmplSession.RolePrivileges.GetPrivilege(transPrivCodeNumber))
                {
                    return true;
                }
            }

            return GetAuthorization(transPrivCodeNumber, privDescriptionNumber, employeeGroup, skipGroupCheck, ref authorizingEmployeeId);
        }

        /// <summary>
        /// Keeps prompting for an employee ID until the lookups pass, and returns false only on
        /// cancel or on a failed final check. Every lookup failure shows an error and prompts
        /// again. After the loop the code checks the employee's group, the employee's privilege and
        /// RaiseAuthEvent, and sets authorizingEmployeeId only when all three pass.
        /// </summary>
        private bool GetAuthorization(TransactionPrivileges transPrivCodeNumber, OpsText.EAuthorizationIds privDescriptionNumber, int employeeGroup, bool skipGroupCheck, ref DbKey.EmployeeID authorizingEmployeeId)
        {
            DbEmployee employee = null;
            DbRolePrivilegeSet rolePrivileges = null;

            while (true)
            {
                var idRequest = new EmployeeIDNumberRequest();
                idRequest.Title = new TransTextString(OpsText.ETitlesIds.Authorization,
                    Text);
                idRequest.Prompt = new TransTextString(privDescriptionNumber,
                    Text);
                bool isCanceled = !RunRequest(idRequest);
                if (isCanceled)
                {
                    return false;
                }

                // An ID with no matching employee shows EMPID_NOT_EXIST and prompts again.
                employee = DataStore.ReadEmployeeByIdNumber(idRequest.Value);
                if (employee == null)
                {
                    ShowError(OpsText.EErrorIds.EMPID_NOT_EXIST);
                    continue;
                }
                // When the revenue center parameter requires it, the employee must also have an
                // operator record in the transaction's revenue center.
                if (TransactionState.RvcParm.General.CheckForOptrRecord)
                {
                    var retval = DataStore.ReadOperatorByEmployeeID((int)TransactionState.RvcId, employee.EmployeeID);
                    if (retval == null)
                    {
                        ShowError(OpsText.EErrorIds.NO_OPTR_REC);
                        continue;
                    }
                }
                rolePrivileges = DataStore.ReadRolePrivilegesByEmployee(employee.EmployeeID);
                // Clock-in is verified only when all three hold: the time clock is enabled, the
                // property requires clock-in for authorization, and the employee's role has
                // AuthorizationRequiresClockIn. If any of them is false, the loop exits without
                // checking clock-in.
                if (CheckSession.PropertyParm.Timeclock.TimeClockEnabled == false || CheckSession.PropertyParm.General.EnableClockInRequiredForAuthorization == false || rolePrivileges.GetPrivilege(TransactionPrivileges.AuthorizationRequiresClockIn) == false)
                {
                    break;
                }

                bool loggedIn = false;
                EmployeeClockInState employeeClockInState = null;
                var result = Operations.LaborSupport.CheckClockedIn(this, employee, out loggedIn, ref employeeClockInState);
                // A failed labor lookup is treated as unverifiable: an error is shown and the user
                // is prompted again.
                if (result.IsSuccess == false)
                {
                    ShowError(OpsText.EErrorIds.MYLABOR_FAILED_TO_VERIFY_SHIFT_STATE); // TCN 583 - Could not validate authorization employee clock status.
                    continue;
                }

                // If no clock-in state comes back, the employee is accepted without a clock-in
                // check.
                if (employeeClockInState == null)
                {
                    break;
                }
                if (employeeClockInState.Status == ValidateEmpIDStatus.EMP_ID_NOT_FOUND)
                {
                    ShowError(OpsText.EErrorIds.EMPID_NOT_EXIST);
                    continue;
                }
                // An offline labor service is accepted just like a confirmed clock-in. Any other
                // status falls through to the error below, and the loop prompts again.
                if (employeeClockInState.Status == ValidateEmpIDStatus.EMP_ID_MYLABOR_OFFLINE
                || employeeClockInState.ClockedIn == true)
                {
                    break;
                }
                ShowError(OpsText.EErrorIds.MYLABOR_FAILED_TO_VERIFY_SHIFT_STATE);
            }

            if (skipGroupCheck == false)
            {
                // Group 0 passes for any requested group. Any other group must equal employeeGroup
                // exactly, or the check fails with no new prompt.
                if (employee.EmplGroup != 0 && employee.EmplGroup != employeeGroup)
                {
                    ShowError(OpsText.EErrorIds.EMP_GRP_INVALID);
                    return false;
                }
            }

            // A null privilege set skips the privilege check, so only the group check and the
            // authorization event decide the outcome.
            if (rolePrivileges != null)
            {
                if (!rolePrivileges.GetPrivilege(transPrivCodeNumber))
                {
                    ShowError(OpsText.EErrorIds.NO_AUTH_EMP_ID);
                    return false;
                }
            }

            // The authorization event can still refuse the employee. In that case false is
            // returned and authorizingEmployeeId keeps its default value.
            if (RaiseAuthEvent(employee, transPrivCodeNumber) == false)
            {
                return false;
            }
            authorizingEmployeeId = employee.EmployeeID;
            return true;
        }
    }
}
