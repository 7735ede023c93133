using System;
using System.Collections.Generic;
using Elmetor.Ops.CommandHandlers;
using SimphonyUtilities.Common;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Printing;
using Elmetor.Portability;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Threading;
using SimphonyUtilities;
using Elmetor.PosCore.Common.Classes;
using System.Linq;
using Elmetor.Ops.Input;
using Elmetor.LES.EGateway;
using Elmetor.TotalsPosting;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.State;
using Elmetor.Ops.Posting;
using Elmetor.PosCore.Common;
using Elmetor.Ops.KdsTheme;
using Elmetor.Ops.Operations.Check;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops
{
    class CommandProcessor : CommandProcessorBase, ICommandProcessor
    {
        /// <summary>
        /// RA2-7489: Exception to defer and retry command processing.
        /// </summary>
        internal class StackableCommandHandlerException : Exception
        {
            public StackableCommandHandlerException( string error ) : base( error )
            {
            } 
        }

        #region Constructor

        public CommandProcessor(OpsProcessor opsProcessor)
        {
            this.OpsProcessor = opsProcessor;
            this.mDbUpdatesStopwatch.Start();
            this.mStaleChecksStopwatch.Start();
            this.mPrintStatusStopwatch.Start();
            this.mActiveKitchenThemeStopwatch.Start();
            this.mServingPeriodStopwatch.Start();
            this.mAutofireStopwatch.Start();
            this.mWsActionStopwatch.Start();
            this.mAutoEventStopwatch.Start();
            this.mDTOCurrentQuoteTimeStopwatch.Start();
            this.mDTOCourierListStopwatch.Start();
        }
        #endregion

        #region Instance data

        /// <summary>
        /// This is read once per process from the registry. A value of 0 or less disables auto
        /// sign-in.
        /// </summary>
        static int mAutoSignInId = RegistryUtils.GetPosClientIntValue(RegistryKeyConstants.AUTO_SIGN_IN, 0);
        private KeyboardBuffer m_KeyboardBuffer = new KeyboardBuffer();
        Stopwatch mStaleChecksStopwatch = new Stopwatch(); // To cancel old orders once in a while
        Stopwatch mDbUpdatesStopwatch = new Stopwatch(); // To apply pending DB updates once in a while
        Stopwatch mPrintStatusStopwatch = new Stopwatch(); // To show printer error(s)
        Stopwatch mActiveKitchenThemeStopwatch = new Stopwatch(); // To Activate according to schedule
        Stopwatch mServingPeriodStopwatch = new Stopwatch();
        Stopwatch mAutofireStopwatch = new Stopwatch();
        Stopwatch mWsActionStopwatch = new Stopwatch();
        Stopwatch mAutoEventStopwatch = new Stopwatch();
        Stopwatch mDTOCurrentQuoteTimeStopwatch = new Stopwatch();
        Stopwatch mDTOCourierListStopwatch = new Stopwatch();
        Dictionary<short, string> workstationActions = new Dictionary<short,string>();

        bool IsOpsStartUpInProgress = true;
        object _commandHandlerStackProtector = new object(); // RA2-7489: Guards against stacking command handler calls.
        #endregion
        #region Properties

        public PosCore.Transaction.EmployeeSession Session
        {
            get { return OP.TransactionState.EmployeeSession; }
        }

        public object Data { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Method for initializing our state, therefore it must be executed after all
        /// services/objects are created and ready, otherwise some calls may fail 
        /// (specially RefreshDefinitions().
        /// </summary>

        public void Initialize()
        {
            InitTransProcessing();
            int id = mAutoSignInId;
            if (id > 0)
            {
                // A fixed employee is configured for auto-signin, construct sign-in command and execute it now
                m_KeyboardBuffer.Add(id.ToString());
                OpsCommand command = new OpsCommand();
                command.Command = OpsCommandType.SignIn;
                ProcessCommand(command);
            }
        }

        /// <summary>
        /// Method for clean up.
        /// </summary>
        public void Shutdown()
        {
        }

        public CommandResult ProcessCommand(OpsCommand command)
        {
            CommandHandlerBase commandHandler = null;
            CommandResult result = CommandResult.Failure;
            bool exclusiveCommandHandlerAccessGranted = false;
            // The raw buffer is captured before processing because handlers reset it. Masked
            // entries such as an employee number being typed at sign-in are logged only as
            // asterisks.
            string stringPri = m_KeyboardBuffer.Text;
            if (m_KeyboardBuffer.KeyboardMasked)
            {
                stringPri = "*******";
            }
            try
            {
                if (CheckForDirectFunctionEntry(command) == DirectEntryType.Ignore)
                {
                    return CommandResult.Success;
                }
                if (m_KeyboardBuffer.IsKeyboardCommand(command, false)) //The pri should change too when press softkey for real keyboard
                {   //Handle keyboard command(numeric/M/C)
                    m_KeyboardBuffer.ProcessCommand(command);
                    return CommandResult.Success;// Finished processing this command
                }

                if (command.Command == OpsCommandType.Timer)
                {
                    DoTimedActivities(command);
                    return CommandResult.Success;
                }

                if (command.Command == OpsCommandType.MagCard && Data is IAcceptsData)
                {
                    if (command.Data is MagStripeReaderData)
                    {
                        // Forward to UI controls, well at least to the data-context
                        (Data as IAcceptsData).SetData(command.Data as MagStripeReaderData);
                    }
                    else if (command.Data is MagStripeReaderError)
                    {
                        if ((command.Data as MagStripeReaderError).IsFailedSwipe())
                        {
                            OP.ShowError(OpsText.EErrorIds.MAGCARD_READ_FAILED);
                        }
                        else
                        {
                            OP.ShowError(OpsText.EErrorIds.MAGCARD_TRACK_ERROR);
                        }
                    }
                    return CommandResult.Success;
                }

                result = CreateCommandHandler(ref commandHandler, ref command);
                if (result.IsSuccess)
                    result = RunCommand(ref commandHandler, ref command, ref exclusiveCommandHandlerAccessGranted);
            }
            catch ( StackableCommandHandlerException stackableException ) // RA2-7489: Catch an incorrectly processed command that might be stackable on top of another command handler.
            {
                OP.LogException(stackableException, "Stacking Command Handler");
            }
            catch (Exception ex)
            {
                string cmd = "<invalid>";
                if (commandHandler != null) cmd = commandHandler.ToString();
                OpsLogger.LogAlways(String.Format("Exception in CommandProcessor.ProcessCommand(): {0}, Command: {1}, Keyboard: {2}, Handler: {3}", ex.Message, command.ToString(), stringPri, cmd));
                throw;
            }
            finally
            {
                // This runs even on early returns and exceptions, so the entry area on screen
                // always matches the buffer.
                OP.EntryArea = m_KeyboardBuffer.DisplayedText;
                OP.UnmaskedEntryArea = m_KeyboardBuffer.Text;
                OP.LastKeyBoardEntry = m_KeyboardBuffer.Text;

                // The lock is released only when this call acquired it. Exiting a monitor that
                // this thread does not hold throws SynchronizationLockException.
                if ( exclusiveCommandHandlerAccessGranted )
                {
                    System.Threading.Monitor.Exit(_commandHandlerStackProtector); // RA2-7489: We're out of the command handler code so we're not stacking any command handler calls anymore.
                }
            }

            return result;
        }


        /// <summary>
        /// This path runs without going through ProcessCommand. A lock taken in RunCommand is
        /// released here, using the local flag.
        /// </summary>
        void AbortTransaction()
        {
            CommandHandlerBase commandHandler = null;
            OpsCommand command = new OpsCommand(OpsCommandType.TransactionCancel);
            bool exclusiveCommandHandlerAccessGranted = false;

            commandHandler = new TransactionCancel();
            ((TransactionCancel)commandHandler).NoUserConfirmation = true;

            InitCommandHandler(commandHandler, command);
            try
            {
                RunCommand(ref commandHandler, ref command, ref exclusiveCommandHandlerAccessGranted);
            }
            finally
            {
                if (exclusiveCommandHandlerAccessGranted)
                    System.Threading.Monitor.Exit(_commandHandlerStackProtector);
            }
        }


        CommandResult CreateCommandHandler(ref CommandHandlerBase commandHandler, ref OpsCommand command)
        {
            // Get a handler for the command
            commandHandler = CommandHandlerBase.CreateCommandHandler(command);
            if (commandHandler == null)
            {
                OpsLogger.LogAlways(String.Format("Command handler ' {0} ' not implemented", command.Command.ToString()).ToString());
                return CommandResult.Cancelled;
            }

            // Give handler all references it needs
            InitCommandHandler(commandHandler, command);

            // Ask handler to process the command, and give keyboard/command data
            // Note: in case of doubt, derive the handler from CommandHandlerWithSimpleParsing
            if (!commandHandler.SetKeyboardBuffer(command, m_KeyboardBuffer.Text))
            {
                // Bad command
                m_KeyboardBuffer.Reset();
                OP.ShowError(OpsText.EErrorIds.INVALID_ENTRY);
                return CommandResult.Cancelled;
            }
            // Clear the keyboard
            m_KeyboardBuffer.Reset();

            // Did we have to do some input processing that read the DB?
            AfterKeyDbReads();
            return CommandResult.Success;
        }


        CommandResult RunCommand(ref CommandHandlerBase commandHandler, ref OpsCommand command, ref bool exclusiveCommandHandlerAccessGranted)
        {
            // TryEnter does not block. If another handler already holds the lock, the caller gets
            // a StackableCommandHandlerException instead of waiting. The lock is reentrant for the
            // same thread, so a nested ProcessCommand on the owning thread still gets in.
            exclusiveCommandHandlerAccessGranted = System.Threading.Monitor.TryEnter(_commandHandlerStackProtector); // RA2-7489: Don't allow later command handler calls to stack on top of this one.
            CommandResult result;
            if ( exclusiveCommandHandlerAccessGranted )
            {
                result = commandHandler.Run();
            }
            else // RA2-7489: Defer this command being stacked on top of another command because the latter is processing and needs to complete first.
            {
                throw new StackableCommandHandlerException( string.Format( "{0} tried to run on top of another command", commandHandler.ToString() ) );
            }
            OP.OpsContext.UpdateData();//update UI data
            OP.CheckSession.UpdateKds(false);

            bool isEmvTender = false;
            // Only for a TenderMedia command is the tender definition read, so that the OCB update
            // knows whether this was a credit tender.
            if (command.Command == OpsCommandType.TenderMedia)
            {
                TenderInfo tenderInfo = new TenderInfo();
                tenderInfo.TmedDef = DS.ReadTenderMediaByNum((int)command.Number);
                if (tenderInfo.TmedDef != null && tenderInfo.TmedDef.TendMedType == TenderTypes.CREDIT)
                {
                    isEmvTender = true;
                }
            }
            OP.CheckSession.UpdateOCB(isEmvTender);

            if ((command.Command == OpsCommandType.SignIn || command.Command == OpsCommandType.MagCard
                || command.Command == OpsCommandType.FingerPrintReaderCommand
                || command.Command == OpsCommandType.SignInRvcIndex || command.Command == OpsCommandType.SignInRvcPrompt) &&
                OP.EmplSession.EmployeeSignedIn && result.IsSuccess)
            {
                // A suspended check loaded after sign-in unmasks the keyboard. Otherwise the
                // employee number stays masked.
                if (OP.FillSuspendedCheck(commandHandler)) // Suspended check found for employee, don't include the number in any future command
                    m_KeyboardBuffer.KeyboardMasked = false;
            }
            if (result.IsFailed)
            {
                OP.ShowError(result);
            }

            // The handler's TransState chooses between a full transaction reset, a line reset, or
            // nothing. AssembleLine is currently empty.
            if (commandHandler.TransState == CommandHandlerBase.ETransState.NewTransInit)
            {
                NewTransInit();
            }
            else if (commandHandler.TransState == CommandHandlerBase.ETransState.NewLineInit)
            {
                NewLineInit();
            }
            else
            {
                AssembleLine();
            }

            return result;
        }

        void DoTimedActivities(OpsCommand command)
        {
            try
            {
                // Jobs for the no-transaction state run only when no check is open. The
                // transaction-active jobs then run on every tick regardless.
                if (!OP.CheckSession.GuestCheck.CheckTransactionIsActive)
                {
                    DoTimedActivitiesWhenNoTransactionActive(command);
                }
                DoTimedActivitiesWhenTransactionActive(command);
            }
            catch (Exception ex)
            {
                OP.LogException(ex, "TimedActivities", false);
            }
        }

        void DoTimedActivitiesWhenTransactionActive(OpsCommand command)
        {
            // Check state of our various display's screen savers
            OP.CheckForAndHandleTabletStationDockingEvent();
            // Printer checks and error display run only when there is at most one command
            // processor.
            if (OP.CommandProcessorCount <= 1)
            {
                OP.ShowAnyCheckAndPostingErrors();
                if (mPrintStatusStopwatch.ElapsedMilliseconds >= 5000)
                {
                    PrintManager.CheckPrintJobs(OP.CheckSession);
                    // This drains every queued printer failure. A null entry is skipped, but the
                    // loop still relies on HavePrinterFailures eventually returning false.
                    while (PrintManager.HavePrinterFailures())
                    {
                        ITranslatableString translatableText = PrintManager.GetNextPrinterFailure();
                        if (translatableText != null)
                        {
                            OP.ShowError(translatableText);
                        }
                    }
                    mPrintStatusStopwatch.Reset();
                    mPrintStatusStopwatch.Start();
                }
            }
            if (OP.ApplicationContext.ProcessNonCloseableRequest())
            {
                CommandResult result = CommandResult.Success;
                // On inactivity, LastActivity is reset first so the prompt or suspend is not
                // triggered again on the next tick.
                if (OP.CheckSession.GuestCheck.CheckTransactionIsActive && OP.CheckInactivityTimeoutExpired())
                {
                    OP.LastActivity = DateTime.UtcNow;
                    // check if we are allowed to follow-me automatically
                    // if the check has to post family-events, we must not follow-me, because the user
                    // has to decide what to do: waste, reprint, post events, whatever. 
                    // TTIP/TTIP4: Don't offer FM if the check has already TTIP Frames, because posting another change to the check might change the check total
                    if ((OP.CheckSession.RvcParm.General.EnableFollowMe ||
                        OP.CheckSession.RvcParm.General.EnableSuspendResume)
                        && !OP.CheckSession.GuestCheck.DoNotPostTtl)
                    {
                        OpsCommand cmd2 = OP.GetSuspendCommand();
                        // This returns without running auto sign-out or the 30-second auto-event
                        // check for this tick.
                        if (cmd2.Number == 0) // Something went wrong
                            return;
                        result = OP.ProcessCommand(cmd2);
                    }
                    else
                    {
                        // The transaction is aborted only if the timed confirmation returns false,
                        // which covers both a No answer and a timeout.
                        if (!(OP.AskQuestionWithTimer(OpsText.EPromptsIds.TRANSACTION_CANCEL_CONFIRMATION, OP.UwsDef.InactivityDialogTimeout, OpsText.EDialogIds.INACTIVITY)))
                        {
                            AbortTransaction();
                        }
                    }
                }
                if (result.IsSuccess)
                    DoAutoSignOut(command);
            }

            // Auto-events are checked every 30000 ms, 30 seconds. The stopwatch is restarted from
            // zero, so drift builds up by the time each tick arrives late.
            if (mAutoEventStopwatch.ElapsedMilliseconds >= 30000)
            {
                // we might have some change with events
                // check for new or updated auto-events and issue corresponding event commands
                TriggerAutoEventCommands();
                // reset the watch to run again in 30sec
                mAutoEventStopwatch.Reset();
                mAutoEventStopwatch.Start();
            }
        }

        /// <summary>
        /// Collect potential auto-trigger events and issue commands for each of
        /// those that should be processed now.
        /// </summary>
        void TriggerAutoEventCommands()
        {
            try
            {
                // Only if events reporting is activated do we look for auto-triggers
                // Probably not a resource issue, a select based on message receipt date
                // in the database.
                if (OP.TransactionState.PropertyParm.General.EnableEventsReporting)
                {
                    List<GroupEventDef> autoEvents;
                    ResultBase readResult = GroupEventPostingHelper.GetAutoTriggerEvents(CS.PropertyParm.HierStrucID, CS.RvcConfig.RevCtrID, OP, out autoEvents);
                    if (readResult.IsSuccess && autoEvents != null)
                    {
                        OpsLogger.LogAlwaysInfo(String.Format("Events ready to auto trigger = '{0}'", autoEvents.Count));
                        // Local time is compared directly with the event start and end times.
                        DateTime now = DateTime.Now; // No time zone concept implemented
                        foreach (GroupEventDef evt in autoEvents)
                        {
                            // Each event is wrapped in its own try block, so one failing event
                            // does not stop the others.
                            try
                            {
                                // Only INCOMING events with auto-start enabled are started, and
                                // only ACTIVE events with auto-end enabled are ended. Each one
                                // needs its scheduled time to be at or before now.
                                if (evt.Status == (int)OpsText.EGroupEventStatus.INCOMING &&
                                    evt.StartAutoTrigger &&
                                    evt.StartDateTime <= now)
                                {
                                    // Scheduled and time has come, start the event right away
                                    OpsLogger.LogAlwaysInfo(String.Format("Auto-start event: '{0}' at {1}", evt.Name, evt.StartDateTime));
                                    OpsCommand command = new OpsCommand(OpsCommandType.EventStartCmd);
                                    command.Number = evt.GroupEventDefID;
                                    command.Data = evt;
                                    if (CommandResult.Success != OP.ProcessCommand(command))
                                    {
                                        OpsLogger.LogAlwaysError(String.Format("Auto start event failed, ID={0}", evt.GroupEventDefID));
                                    }
                                }
                                else if (evt.Status == (int)OpsText.EGroupEventStatus.ACTIVE &&
                                    evt.EndAutoTrigger &&
                                    evt.EndDateTime <= now)
                                {
                                    // Completion scheduled and time has come, end the event now
                                    OpsLogger.LogAlwaysInfo(String.Format("Auto-end event: '{0}' at {1}", evt.Name, evt.EndDateTime));
                                    OpsCommand command = new OpsCommand(OpsCommandType.EventEndCmd);
                                    command.Number = evt.GroupEventDefID;
                                    command.Data = evt;
                                    if (CommandResult.Success != OP.ProcessCommand(command))
                                    {
                                        OpsLogger.LogAlwaysError(String.Format("Auto end event failed, ID={0}", evt.GroupEventDefID));
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                OP.LogException(exc, String.Format("Failed auto-trigger for group-event ID={0}", evt.GroupEventDefID), false);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                OP.LogException(exc, "Auto trigger event(s)", false);
            }            
        }

        void DoTimedActivitiesWhenNoTransactionActive(OpsCommand command)
        {
            CheckWeAreAuthenticated();

            // Cancel old orders once in a while, only when no transaction is active!
            if (mStaleChecksStopwatch.ElapsedMilliseconds >= 300300)
            {
                CancelOldOrders.Run(OP);
                mStaleChecksStopwatch.Reset();
                mStaleChecksStopwatch.Start();
            }

            // 60120 ms is roughly one minute, offset slightly from the other one-minute jobs.
            if (mActiveKitchenThemeStopwatch.ElapsedMilliseconds >= 60120)
            {
                AutoActivateKitchenTheme.Run(OP);
                mActiveKitchenThemeStopwatch.Reset();
                mActiveKitchenThemeStopwatch.Start();
            }

            // Apply pending DB updates once in a while
            if (mDbUpdatesStopwatch.ElapsedMilliseconds >= 2000)
            {
                // When UpdateCacheWhenSignedOut is set, updates apply only while nobody is signed
                // in. Otherwise they apply every 2000 ms regardless.
                if (OP.TransactionState.RvcParm.Confirm.UpdateCacheWhenSignedOut && !Session.EmployeeSignedIn)
                    ApplyPendingDatabaseUpdates();
                if (!OP.TransactionState.RvcParm.Confirm.UpdateCacheWhenSignedOut)
                    ApplyPendingDatabaseUpdates();
                mDbUpdatesStopwatch.Reset();
                mDbUpdatesStopwatch.Start();
            }
            if (mServingPeriodStopwatch.ElapsedMilliseconds >= 20060)
            {
                CheckServingPeriod();
                mServingPeriodStopwatch.Reset();
                mServingPeriodStopwatch.Start();
            }
            // A revenue-center switch clears the lock display and re-arms the startup lock checks
            // for this tick.
            if (OpsProcessor.SwitchedRevenueCenter)
            {
                IsOpsStartUpInProgress = true;
                OpsProcessor.SwitchedRevenueCenter = false;
                OP.OpsContext.SetWorkstationLockStatus(Utility.GetWorkstationControlDescription(WorkstationActionType.WS_ACTION_UNLOCK, OP));
            }

            // The startup lock checks are tried in order and at most one of them applies. Right
            // after, the startup flag is cleared, so these checks run only on the first eligible
            // tick.
            if (IsOpsStartUpInProgress && OP.DataStore.CheckLockUnlockStatus(OP.OpsContext.WorkstationID, 0, QueryIndex.WS_LOCKUNLOCK_STARTUP_CHECK))
            {
                OP.OpsContext.SetWorkstationLockStatus(Utility.GetWorkstationControlDescription(WorkstationActionType.WS_ACTION_LOCK, OP));
                IsOpsStartUpInProgress = false;
                ManageWorkstationLockUnlock();
            }
            else if (IsOpsStartUpInProgress && OP.DataStore.CheckLockUnlockStatus(0, (int)OP.CurrentWsRvcId, QueryIndex.ALLWSLOCK_REVENUECENTER_CHECK))
            {
                OP.OpsContext.SetWorkstationLockStatus(Utility.GetWorkstationControlDescription(WorkstationActionType.WS_ACTION_LOCK, OP));
                IsOpsStartUpInProgress = false;
                ThreadTracker.RunThread("RunOpsLockScreenRevenueCenterThread", (RunOpsLockScreenRevenueCenterThread));
            }
            else if (IsOpsStartUpInProgress && OP.DataStore.CheckLockUnlockStatus(OP.OpsContext.WorkstationID, 0, QueryIndex.WS_UNLOCKBYMANAGER_STARTUP_CHECK))
            {
                OP.OpsContext.SetWorkstationLockStatus(Utility.GetWorkstationControlDescription(WorkstationActionType.WS_LOCK_STATUS_MANAGERLOCK, OP));
                IsOpsStartUpInProgress = false;
            }

            IsOpsStartUpInProgress = false;

            if (mWsActionStopwatch.ElapsedMilliseconds >= 60000)
            {
                GetWorkstationActions();
                mWsActionStopwatch.Reset();
                mWsActionStopwatch.Start();
            }

            if(mDTOCurrentQuoteTimeStopwatch.ElapsedMilliseconds >= 60000)
            {
                UpdateDTOCurrentQuoteTime();
                mDTOCurrentQuoteTimeStopwatch.Reset();
                mDTOCurrentQuoteTimeStopwatch.Start();
            }

            // The courier list refreshes every 30 s, or right away when the selected list changes.
            if (mDTOCourierListStopwatch.ElapsedMilliseconds >= 30000 || OP.OpsContext.SelectedCourierListUpdated())
            {
                UpdateDTOCourierList();
                mDTOCourierListStopwatch.Reset();
                mDTOCourierListStopwatch.Start();
            }

            MemoryUsageTracker.LogMemoryUsage();
        }

        void GetWorkstationActions()
        {
            // The workstation's pending actions are keyed by action code. The numeric cases below
            // use the codes as they are returned.
            workstationActions = OP.DataStore.GetWorkstationActions(OP.OpsContext.WorkstationID, (short)WorkstationActionType.WS_ACTION_UNLOCK);
            foreach (KeyValuePair<short, string> workStationAction in workstationActions)
            {
                // Each action is isolated, so one failure is logged and the rest still run.
                try
                {
                    switch (workStationAction.Key)
                    {
                        case 71:
                            // Code 71 starts the lock screen only if the workstation is not
                            // already in the startup-locked state, which avoids a second lock
                            // thread.
                            if (!OP.DataStore.CheckLockUnlockStatus(OP.OpsContext.WorkstationID, 0, QueryIndex.WS_LOCKUNLOCK_STARTUP_CHECK))
                            {
                                ManageWorkstationLockUnlock();
                            }
                            break;
                        case 72:
                            ManageRevenueCenterLockUnlock(workStationAction.Value, true, QueryIndex.ALLWSLOCK_REVENUECENTER);
                            break;
                        case 73:
                            ManageTransactionLock(true, QueryIndex.WS_LOCKBYMANAGER);
                            break;
                        case 78:
                            ManageTransactionLock(false, QueryIndex.WS_UNLOCKBYMANAGER);
                            break;
                        case 74:
                            // The lock-screen thread is given up to 1000 ms to exit before the DB
                            // lock state is cleared and the dialog closed.
                            ThreadTracker.Exit("RunOpsLockScreenThread", 1000);
                            OP.DataStore.UpdateLockUnlockStatus(OP.OpsContext.WorkstationID, null, false, QueryIndex.WS_LOCKUNLOCK_COMPLETE);
                            OP.OpsContext.CloseCurrentRequest();
                            OP.OpsContext.SetWorkstationLockStatus(Utility.GetWorkstationControlDescription(WorkstationActionType.WS_ACTION_UNLOCK, OP));
                            break;
                        case 75:
                            ApplyDatabaseReload();
                            break;
                        case 76:
                            ThreadTracker.Exit("RunOpsLockScreenRevenueCenterThread", 1000);
                            ManageRevenueCenterLockUnlock(workStationAction.Value, false, QueryIndex.ALLWSUNLOCK_REVENUECENTER);
                            OP.OpsContext.CloseCurrentRequest();
                            break;
                        case 77:
                            ApplyPendingDatabaseUpdates();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    OP.LogException(ex, String.Format("Workstation Action Id: {0}", workStationAction.Key), false);
                }
            }
        }

        void ManageWorkstationLockUnlock()
        {
            ThreadTracker.RunThread("RunOpsLockScreenThread", RunOpsLockScreenThread);
        }

        void ManageTransactionLock(bool isLocked, QueryIndex queryIndex)
        {
            OP.DataStore.UpdateLockUnlockStatus(OP.OpsContext.WorkstationID, null, isLocked, queryIndex);
            var wsActionType = isLocked ? WorkstationActionType.WS_LOCK_STATUS_MANAGERLOCK : WorkstationActionType.WS_ACTION_UNLOCK;
            OP.OpsContext.SetWorkstationLockStatus(Utility.GetWorkstationControlDescription(wsActionType, OP));
        }

        void RunOpsLockScreenThread()
        {
            // The lock is recorded in the DB first, then any signed-in employee is signed out, and
            // only then is the blocking dialog shown.
            OP.DataStore.UpdateLockUnlockStatus(OP.OpsContext.WorkstationID, null, true, QueryIndex.WS_LOCKUNLOCK_START);
            if (OP.OpsContext.EmployeeSignedIn)
            {
                OpsCommand cmd = new OpsCommand();
                cmd.Command = OpsCommandType.SignOut;
                OP.ProcessCommand(cmd);
            }
            OP.OpsContext.SetWorkstationLockStatus(Utility.GetWorkstationControlDescription(WorkstationActionType.WS_ACTION_LOCK, OP));
            OP.WsLockUnlockDialog(OpsText.EErrorIds.WORKSTATION_LOCKED);
        }

        void ManageRevenueCenterLockUnlock(string recLogicId, bool isLocked, QueryIndex queryIndex)
        {
            if (!string.IsNullOrEmpty(recLogicId))
            {
                List<string> activeRevenueCenterParams = Utility.ManageRevenueCenterLockUnlock(OP, recLogicId, isLocked, queryIndex);
                OP.OpsContext.SetWorkstationLockStatus(Utility.GetWorkstationControlDescription(WorkstationActionType.WS_ACTION_UNLOCK, OP));
                if (isLocked && activeRevenueCenterParams != null && activeRevenueCenterParams.Count > 0)
                {
                    foreach (string revenueCenterParam in activeRevenueCenterParams)
                    {
                        // Int32.Parse throws on a non-numeric parameter. That is caught by the
                        // per-action handler in GetWorkstationActions, and the remaining
                        // parameters are skipped.
                        if (Int32.Parse(revenueCenterParam) == (int)OP.CurrentWsRvcId && !OP.DataStore.CheckLockUnlockStatus(OP.OpsContext.WorkstationID, 0, QueryIndex.WS_LOCKUNLOCK_STARTUP_CHECK))
                        {
                            ThreadTracker.RunThread("RunOpsLockScreenRevenueCenterThread", RunOpsLockScreenRevenueCenterThread);
                        }
                    }
                }
            }
        }

        void RunOpsLockScreenRevenueCenterThread()
        {
            // The revenue-center ID is captured before sign-out, so the dialog shows the center
            // that was locked.
            int recLogicIndexId = (int)OP.CurrentWsRvcId;

            if (OP.OpsContext.EmployeeSignedIn)
            {
                OpsCommand cmd = new OpsCommand();
                cmd.Command = OpsCommandType.SignOut;
                OP.ProcessCommand(cmd);
            }
            
            OP.OpsContext.SetWorkstationLockStatus(Utility.GetWorkstationControlDescription(WorkstationActionType.WS_ACTION_LOCK_REVENUECENTER, OP));

            OP.RvcLockUnlockDialog(OpsText.EErrorIds.REVENUE_CENTER_LOCKED, recLogicIndexId);
        }

        /// <summary>
        /// Use defined serving period (determined by current local time) to set RVC level and item visibility/availability flags.
        /// </summary>
        void CheckServingPeriod()
        {
            if (OP.CheckSession != null)
            {
                // The context refresh happens only when the serving period number actually
                // changed.
                int prevServingPeriod = OP.CheckSession.CurrentServingPeriod.Number;
                OP.CheckSession.SetRvcServingPeriodAndMenuLevels();
                if (prevServingPeriod != OP.CheckSession.CurrentServingPeriod.Number && OP.OpsContext != null)
                {
                    OP.OpsContext.UpdateData();
                }
            }
        }

        /// <summary>
        /// Check if we should sign-out employee automatically, if so create command to do it and process it.
        /// Auto sign-out happens only when no transaction is active!
        /// </summary>
        void DoAutoSignOut(OpsCommand command)
        {
            // The suspend command and the sign-out command share one access flag, but each
            // RunCommand call sets its own copy. A lock taken for sign-out is released by this method.
            CommandResult result;
            bool exclusiveCommandHandlerAccessGranted = false;

            if (OP.ShouldDoAutoSignOut()) // Auto signout
            {
                if(OP.AutoSignOutTimeExpiredStickyFlag)
                    OP.AutoSignOutTimeExpiredStickyFlag = false;

                OP.UpdateOccuredInTimer = true;
                result = CommandResult.Success;
                // If TTIP frame insertion done, do not insert any frame
                // If transaction is not active then no need to follow me or suspend the check
                if ((OP.CheckSession.RvcParm.General.EnableSuspendResume || OP.CheckSession.RvcParm.General.EnableFollowMe) &&
                    !OP.CheckSession.GuestCheck.DoNotPostTtl &&
                    OP.CheckSession.GuestCheck.CheckTransactionIsActive)
                    result = CreateAndRunSuspendCommand(exclusiveCommandHandlerAccessGranted);

                if (result.IsSuccess && OP.EmplSession.EmployeeSignedIn)
                {
                    if (!OP.CheckSession.GuestCheck.CheckTransactionIsActive && OP.CheckInactivityTimeoutExpired())
                    {
                        CS.LineFlags.TF_VOID = false;
                    }
                    if (OP.GetEngageDisplayed() && !OP.IsEmcWidget)
                    {
                        // Make sure Customer Interface widget is hidden first
                        var msg = new Elmetor.Engage.Hosting.Messages.EngageHidingMessage();
                        msg.ClearWidgetDetails = true;
                        OP.EngageClientApplication.PostMessage(msg);
                        OP.IsEmcWidgetInUse = false;
                    }

                    CommandHandlerBase commandHandler = null;

                    commandHandler = null;
                    {
                        commandHandler = new SignOut();
                        InitCommandHandler(commandHandler, command);
                        try
                        {
                            RunCommand(ref commandHandler, ref command, ref exclusiveCommandHandlerAccessGranted);
                        }
                        finally
                        {
                            if (exclusiveCommandHandlerAccessGranted)
                                System.Threading.Monitor.Exit(_commandHandlerStackProtector);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// The flag is passed by value, so any lock state it ends up with stays inside this method.
        /// A zero Number from GetSuspendCommand means no suspend target was found, and the result
        /// is reported as NO_AUTO_SUSPEND_TEAM.
        /// </summary>
        CommandResult CreateAndRunSuspendCommand(bool exclusiveCommandHandlerAccessGranted)
        {
            CommandResult result = CommandResult.Success;

            CommandHandlerBase commandHandler = null;

            OpsCommand command = OP.GetSuspendCommand();
            // A Number of 0 means the suspend command could not be built, so no handler is
            // created.
            if (command.Number == 0) // Something went wrong
                return new CommandResult(OpsText.EErrorIds.NO_AUTO_SUSPEND_TEAM);

            // The CreateCommandHandler result is ignored. A null handler would make RunCommand
            // throw.
            CreateCommandHandler(ref commandHandler, ref command);
            try
            {
                result = RunCommand(ref commandHandler, ref command, ref exclusiveCommandHandlerAccessGranted);
            }
            finally
            {
                if (exclusiveCommandHandlerAccessGranted)
                    System.Threading.Monitor.Exit(_commandHandlerStackProtector);
            }
            commandHandler = null; // Destroy the handler right away
            return result;
        }

        void ApplyPendingDatabaseUpdates()
        {
            int updateCount = OP.DataStore.PendingUpdateCount;
            // TryEnter skips this tick if another thread holds datastore access, instead of
            // blocking the UI. Monitor.Exit sits in finally, so it runs only when the lock was
            // acquired.
            if (updateCount > 0 && System.Threading.Monitor.TryEnter(OP.DatastoreAccess))
            {
                object progress = null;
                try
                {
                    OpsLogger.LogLightFlow(() => "Applying database updates...");
                    progress = OP.ApplicationContext.StartMessageDialogExt(OP.GetOpsText(OpsText.ETitlesIds.SAVING_TITLE), OP.GetOpsText(OpsText.ETitlesIds.DATA_UPDATE_IN_BACKGROUND_PROMPT));
                    OP.DataStore.ApplyPendingDbUpdates();
                }
                finally
                {
                    OP.ApplicationContext.EndProgress(progress);
                    // For example, with 12 pending updates and 3 arriving during the apply, the
                    // log reads "Applied 12 database updates, 3 remaining".
                    OpsLogger.LogLightFlow(() => string.Format("Applied {0} database updates, {1} remaining", updateCount, OP.DataStore.PendingUpdateCount));
                    System.Threading.Monitor.Exit(OP.DatastoreAccess);
                }
            }
        }

        void ApplyDatabaseReload()
        {
            object progress = null;
            try
            {
                progress = OP.ApplicationContext.StartMessageDialogExt(OP.GetOpsText(OpsText.ETitlesIds.LOADING_TITLE), OP.GetOpsText(OpsText.ETitlesIds.LOADING_TITLE));
                OP.DataStore.ReloadDatabase();          
            }
            finally
            {
                OP.ApplicationContext.EndProgress(progress);
                OpsLogger.LogLightFlow(() => string.Format("Applied database reload"));
            }
        }

        void CheckWeAreAuthenticated()
        {
            // If we are notified that we were forcefully logged off due to
            // a new WS was added to the TWS installation, then we must
            // immediately shut down, because 1 TWS per WS is the license.
            if (OP.OpsAuthenticationState.AuthenticationStatus == AuthenticationStatus.FAIL_WS_NUM_EXCEEDED)
            {
                OP.ShowError(OpsText.EErrorIds.MAX_TERMINALS);
                OP.AutoTest.OnCloseApplication();
                OP.CloseApplication();
            }
        }

        void RestartServiceHost()
        {
            try
            {
                // [SOFEVSUP-27145] - Restart Elmetor.Ops.ServiceHost.exe
                int opsProcessId = Process.GetCurrentProcess().Id;
                // The current process ID is passed after "-R" to the entry executable. Any failure
                // to start it is ignored.
                string arguments = "-R " + opsProcessId;
                string exePath = Framework.Current.GetEntryAssemblyName();
                string workingDir = Path.GetDirectoryName(exePath);
                ProcessStartInfo serviceHostProcessInfo = new ProcessStartInfo();
                serviceHostProcessInfo.FileName = exePath;
                serviceHostProcessInfo.WorkingDirectory = workingDir;
                serviceHostProcessInfo.Arguments = arguments;
                try
                {
                    Process.Start(serviceHostProcessInfo);
                }
                catch
                {
                    // If the service host fails to start we cant do anything here
                    // It won't be critical to OPS
                }
            }
            catch
            {
                // If failed to get current process details or entry assembly
                // can't be located then nothing to do
                // Service host won't be critical
            }
        }

        void UpdateDTOCurrentQuoteTime()
        {
            if (OP.IsCurrentPageDTOHomePage() || 
                OP.IsCurrentPageTabbedTransactionPage())
            {
                OP.OpsContext.DeliveryTakeoutInfo.RefreshCurrentQuote();
                OP.OpsContext.UpdateDTODashboardHomeProperties();
            }
        }

        void UpdateDTOCourierList()
        {
            if (OP.IsCurrentPageDTODeliveryDispatchPage())
                OP.OpsContext.UpdateCourierList();
        }
        #endregion

        #region Elmetor.Ops special keyboard entry handling

        enum DirectEntryType { None, Ignore, CommandModified }
        enum SIStateType { Idle, Have1, Have2 }
        SIStateType SIState;

        string m_StartingKey;
        DateTime m_WhenThisBusinessStarted = DateTime.MinValue;

        DirectEntryType CheckForDirectFunctionEntry(OpsCommand command)
        {
            DirectEntryType result = DirectEntryType.None;
            // An unfinished diagnostic sequence times out 3 seconds after it started. This check
            // runs before the Timer early return, so timer ticks also expire a stale sequence.
            if (SIState != SIStateType.Idle) // Time-out the special key sequence
            {
                if ((DateTime.Now - m_WhenThisBusinessStarted).TotalSeconds > 3)
                {
                    SIState = SIStateType.Idle;
                }
            }

            if (command.Command == OpsCommandType.Timer)
                return DirectEntryType.None;

            // Any key other than Clear breaks the sequence. Only Clear presses can move the state
            // from Idle to Have1, Have2, then run the action.
            if (command.Command != OpsCommandType.ClearKey)
            {
                SIState = SIStateType.Idle;
            }
            else
            {
                if (SIState == SIStateType.Idle)
                {
                    // Only these buffer contents start a diagnostic sequence: the code followed by
                    // three presses of Clear, all within 3 seconds of the first, runs the matching
                    // action.
                    if (m_KeyboardBuffer.Text == "411" ||
                        m_KeyboardBuffer.Text == "999" ||
                        m_KeyboardBuffer.Text == "1001" ||
                        m_KeyboardBuffer.Text == "1002" ||
                        m_KeyboardBuffer.Text == "3131014" ||
                        m_KeyboardBuffer.Text == "2112" ||
                        m_KeyboardBuffer.Text == "1226" ||
                        m_KeyboardBuffer.Text == "333")
                    {
                        m_StartingKey = m_KeyboardBuffer.Text;
                        SIState = SIStateType.Have1;
                        m_WhenThisBusinessStarted = DateTime.Now;
                    }
                }
                else if (SIState == SIStateType.Have1)
                {
                    SIState = SIStateType.Have2;
                }
                else if (SIState == SIStateType.Have2)
                {
                    SIState = SIStateType.Idle;
                    // Only the 999/411, 1001 and 1002 cases return Ignore, which ends command
                    // processing. 3131014 rewrites the command to PMC, which is then handled
                    // normally. The other cases leave the result as None, so the Clear key is
                    // still processed as usual.
                    switch (m_StartingKey)
                    {
                        case "999":
                        case "411":
                            // hide the CAL URL and IP address while showing the system information
                            OP.OpsContext.ShowCALUrl = false;
                            OP.OpsContext.ShowIPAddress = false;
                            OP.ShowSystemInformation();
                            OP.OpsContext.ShowCALUrl = true;
                            OP.OpsContext.ShowIPAddress = true;
                            result = DirectEntryType.Ignore;
                            break;
                        case "3131014":
                            command.Command = OpsCommandType.PMC;
                            result = DirectEntryType.CommandModified;
                            break;
                        case "1001":
                            // The log is copied into an array sized from Count before the loop. If
                            // the log grows while it is being enumerated, arr[p++] would overrun.
                            string[] arr = new string[OP.OpsContext.MenuItemOrdererLog.Count];
                            int p = 0;
                            foreach (var item in OP.OpsContext.MenuItemOrdererLog)
                            {
                                arr[p++] = item;
                            }
                            OP.ShowTextList("Menu Item Orderer Log", arr);
                            result = DirectEntryType.Ignore;
                            break;

                        case "1002":
                            OP.ShowTextList("Discount Engine Log", OP.OpsContext.DiscountEngineLog);
                            result = DirectEntryType.Ignore;
                            break;

                        case "1226":
                            ShowCycles();
                            break;

                        case "333":
                            OP.ClearCaches();
                            break;

                        case "2112":
                            OP.ClearBDSCaches();
                            break;

                        default:
                            break;
                    }
                }
            }

            return result;
        }

        void ShowCycles()
        {
            // Display code cycle and any cal partial install infromation
            string cycleToDisplay = GetCycle();
            if (!string.IsNullOrEmpty(cycleToDisplay))
            {
                OP.OpsContext.ShowMessage(cycleToDisplay);
            }
        }

        /// <summary>
        /// Returns cycle (version) number
        /// </summary>
        internal string GetCycle()
        {
            // GetCallingAssembly gives the caller of GetCycle, not the entry assembly, despite the
            // variable name.
            Assembly entryAssembly = Assembly.GetCallingAssembly();
            string binLoc = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(entryAssembly.Location);
            string[] productVersionparts = versionInfo.ProductVersion.Split(new char[] { '.' });
            // For example, ProductVersion "5.2.0.1234" returns "1234", and a five-part version
            // returns its fifth part. Any other part count returns an empty string, and ShowCycles
            // then shows nothing.
            if (productVersionparts.Length == 4)           // 4 parts to version number:  Major, minor, reserved, internal
                return productVersionparts[3];
            else if (productVersionparts.Length == 5)      // Brazil's version number has 5th part and internal is 4th
                return productVersionparts[4];
            else
                return string.Empty;
        }

        #endregion

        void InitTransProcessing()
        {
            OP.InitTransState();
            NewTransInit();
        }

        /// <summary>
        /// When new transaction was signaled.
        /// </summary>
        void NewTransInit()
        {
            // The keyboard stays masked while nobody is signed in, so a typed employee number is
            // not shown.
            m_KeyboardBuffer.KeyboardMasked = !Session.EmployeeSignedIn;

            // Potential issue, Check and employee may be different, at time 
            // when old check was posted host should know that check balance is zero and 
            // cashier sold it, check PAPI doc!
            if (OP.CheckSession != null && OP.CheckSession.TF_CHK_CSHR_ACTIVE)
            {
                // cashier sold this check, we should make sure that our current employee does not have any cashier
                // attached to him at this time (this also prevents software managers from logging into this check)!
                OP.EmplSession.Cashier = null;
            }

            OP.NewTransState();
            OP.CheckSession = new State.CheckSession(OP);
            // A fresh CheckSession needs its change handler attached again on every new
            // transaction.
            OP.CheckSession.CheckDetailChanged += OnCheckDetailChanged;
            // Without a signed-in employee there is no training mode, accounting method, event or
            // line init to set up.
            if (!OP.EmplSession.EmployeeSignedIn)
            {
                return;
            }

            OP.CheckSession.TransState.TrainingModeActive = OP.EmplSession.EmployeeTrainingMode;

            // Propagate which accounting method we're using (only really used by OpsContext.CanSplitCheck())
            if (OP.EmplSession.Operator.CMAccountingMethodID == CMAccountingMethod.PERSON_AT_SAME_PRICE)
            {
                OP.CheckSession.GuestCheck.AccountingMethod = CMAccountingMethod.PERSON_AT_SAME_PRICE;
            }

            CLogger eventNewTransaction = new CLogger("Event: OpsNewTransactionEvent", ELogLevel.SBSL_ERROR, ELogLevel.SBSL_ERROR);
            // This event was moved down from OP.NewTransState() due to the need
            // to have the EmplSession set up correctly for third party system's to
            // to check for training mode etc.
            OP.RaiseEvent(new PosCore.Extensibility.Ops.OpsNewTransactionEventArgs());
            eventNewTransaction.End();
            // Continue as if the cashier had pressed clear.
            NewLineInit();
        }

        void NewLineInit()
        {
            m_KeyboardBuffer.KeyboardMasked = !Session.EmployeeSignedIn;
            OP.CheckSession.LineTotals.Clear();
            OP.CheckSession.LineFlags.Clear();
            if (OP.CheckSession.GuestCheck != null)
                OP.CheckSession.GuestCheck.ResetLineItemState();

            if (!CS.TF_CC_REQUIRED)
                OP.SetReadyPrompt(false);

            AssembleLine();
        }

        /// <summary>
        /// Assembles totals display, ready prompt and other text.
        /// Called when it is known that a keyboard command does NOT change
        /// line totals.
        /// </summary>
        void AssembleLine()
        {
            // Nothing to do here now
            // We used to have a lot of code here, however all files are changed to new API, so we don't need to do anything
            // This function is still here for further improvements and it doesn't harm to have an empty function here
            // when it is possibly going to use again.
        }

        // Chance to do extra reads before a real key is processed.
        void AfterKeyDbReads()
        {
            // The definitions for the workstation's RVC are refreshed only when no transaction is
            // open and no RVC popup is active.
            if (OP.CheckTransactionIsActive || OP.PopupRvcId.Valid)
            {
                // If transaction active or if we're in a RVC-popup, the RVC is
                // already set to whichever was desired, we don't need to reset it here
                return;
            }
            OP.RefreshDefinitions(OP.CurrentWsRvcId);
        }

        /// <summary>
        /// Callback when a parameter in OP.CheckSession.GuestCheck has been modified.
        /// This is used to show updated CHECK TIMER info when appropriate.
        /// </summary>
        public void OnCheckDetailChanged()
        {
            OP.CheckDetailChanged = true;
        }
    }
}
