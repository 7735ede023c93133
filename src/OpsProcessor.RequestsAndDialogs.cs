/*
 * Hosts the processor's extensibility event dispatch, its periodic timer work, the stack of
 * command processors that decides which request receives commands, and a wide family of message,
 * error and question dialog helpers. The stack m_CommandProcessors is the shared state:
 * OpenRequest pushes the request for as long as ApplicationContext.OpenRequest runs and pops it in
 * a finally block, while stackable requests stay pushed until PopCurrentStackableRequest. Dialog
 * helpers turn an enum id plus arguments into an ITranslatableString, wrap it in a request, open
 * it, and read the answer fields from the request once OpenRequest returns. Timer ticks flow
 * through ProcessTimerCommand, which forwards the tick to the top processor and then does
 * housekeeping.
 */
namespace Elmetor.Ops {
    using System;
    using System.Text;
    using System.Diagnostics;
    using System.Threading;
    using System.Runtime.InteropServices;

    using SimphonyUtilities;
    using Elmetor.PosCore.Common;
    using Elmetor.PosCore.Printing;
    using Elmetor.PosCore.Text;
    using Elmetor.PosCore.DataStore;
    using Elmetor.PosCore.Common.Classes;
    using Elmetor.PosCore.Transaction;
    using Elmetor.PosCore.Extensibility;
    using Elmetor.Ops.State;
    using System.Management;
    using Elmetor.EGatewayHandlerCommon;
    using Ionic.Zip;
    using Elmetor.Ops.CommandHandlers;
    using Elmetor.PosCore.DataStore.DbRecords;
    using Elmetor.PosCore.EventNotifications;
    using Elmetor.PosCore.Extensibility.Implementation;
    using SimphonyUtilities.Tracking.Messaging;

    using Elmetor.Ops.AutomatedTesting;


    using Elmetor.Engage.Hosting;

    using EventUtil = Elmetor.PosCore.Extensibility.SIM.EventUtil;
    using CreditCard = Elmetor.PosCore.Transaction.CreditCard;
    using ElmetorPayment = Elmetor.Payment;

    internal partial class OpsProcessor : IOpsProcessor, Elmetor.PosCore.DataStore.DbRecords.IPrintStateProvider, IHostApplication
    {
        /// <summary>
        /// Dispatches an extensibility event to the execution environments. When none has the event
        /// active it returns true without refreshing context data or dispatching. Command and
        /// command-preview events are left out of the diagnostic logging on both sides of the
        /// dispatch.
        /// </summary>
        protected bool RaiseEvent(object sender, Elmetor.PosCore.Extensibility.EventMonitorArgs args)
        {
            if (m_ShowExtensibilityEvents && !(args is OpsCommandPreviewEventArgs) && !(args is OpsCommandEventArgs))
            {
                OpsLogger.LogAlways(String.Format("OPS EXTENSIBILITY EVENT: [{0}], args [{1}]", args.EventID, args.GetType().Name));
            }

            if (!OpsExecutionEnvironments.EventActive(args))
            {
                return true;
            }

            if (args is OpsCommandPreviewEventArgs)
            {
                _ = ((OpsCommandPreviewEventArgs)args).Command;
            }
            else if (args is OpsCommandEventArgs)
            {
                _ = ((OpsCommandEventArgs)args).Command;
            }

            // Context data is refreshed just before dispatch so handlers read the processor's
            // current state.
            OpsContext.UpdateData();

            // The handlers' combined result is returned to the caller unchanged.
            bool result = OpsExecutionEnvironments.RaiseEvent(sender, args);

            if (m_ShowExtensibilityEvents && !(args is OpsCommandPreviewEventArgs) && !(args is OpsCommandEventArgs))
            {
                OpsLogger.LogAlways(String.Format("OPS EXTENSIBILITY EVENT: [{0}], args [{1}], result [{2}]", args.EventID, args.GetType().Name, result.ToString()));
            }

            return result;
        }

        /// <summary>
        /// Hands an asynchronous gateway message to a single application, which fills in rsp.
        /// </summary>
        internal void ProcessAsyncExtensibilityMessage(CGwExtensibilityApplicationMessageReq req, CGwExtensibilityApplicationMessageRsp rsp)
        {          
            OpsAsyncExtensibilityMessageArgs args = new OpsAsyncExtensibilityMessageArgs(req, rsp);

            // With no listener the response is still marked kNoError, so the sender gets a normal
            // reply rather than an unset status.
            if (!OpsExecutionEnvironments.EventActive(args))
            {
                rsp.Status = CGwExtensibilityApplicationMessageStatus.kNoError;
                return;
            }

            OpsExecutionEnvironments.RaiseEventOnOneApplication(this, args, req, rsp);
        }

        /// <summary>
        /// Raises the SIM form of an event. Returns false on null args or when the event maps to no
        /// SIM event type; otherwise returns what the environments report.
        /// </summary>
        public bool RaiseSimEvent(Elmetor.PosCore.Extensibility.EventMonitorArgs args)
        {
            if (args == null)
            {
                return false;
            }

            bool result = false;

            // The command, if any, serves only to label the timing log entry.
            OpsCommand cmd = null;

            if (args is OpsCommandPreviewEventArgs)
            {
                cmd = ((OpsCommandPreviewEventArgs)args).Command;
            }
            else if (args is OpsCommandEventArgs)
            {
                cmd = ((OpsCommandEventArgs)args).Command;
            }

            // Times the whole dispatch; End below closes the measurement after the result is
            // known.
            CLogger LogTime = new CLogger(cmd == null ? "SIM Event: " + args.EventID :
                                          "SIM Event: " + args.EventID + ": " + cmd.Command);                
            OpsContext.UpdateData();

            // Zero is the "no type" sentinel; GetSimEventInfo overwrites it through the ref
            // parameter when the event has a SIM counterpart, and also returns the event string.
            PosCore.Extensibility.EventTypes eventType = (PosCore.Extensibility.EventTypes)0;
            string se = args.GetSimEventInfo(ref eventType);

            if (eventType == (PosCore.Extensibility.EventTypes)0)
            {
                OpsLogger.LogAlways("No Sim Event Type defined for " + args.Description);
            }
            else
            {
                // alwaysLog comes from EventUtil.MustProcess for this event type.
                result = OpsExecutionEnvironments.RaiseSimEvent(
                    eventType: eventType,
                    simEventString: se,
                    alwaysLog: EventUtil.MustProcess(eventType),
                    opsEvent: args);
            }
            LogTime.End();
            return result;
        }

        public void IslNewTransaction()
        {
            OpsExecutionEnvironments.IslNewTransaction();
        }
        /// <summary>
        /// Runs on each timer command and returns Success on every path. It first advances any
        /// macro playback or replay, forwards the tick to the top processor, and then does periodic
        /// housekeeping. An empty processor stack ends the tick early, so none of the housekeeping
        /// below runs.
        /// </summary>
        private CommandResult ProcessTimerCommand(OpsCommand command)
        {
            CommandResult result = CommandResult.Success;

            // Before initialization completes the tick is ignored entirely.
            if (!m_Initialized)
            {
                return result;
            }

            if (AutoTest.PlaybackInProgress)
            {
                // A failed playback step shows an error unless suppressed and can close the
                // application; the tick carries on afterwards.
                if (!AutoTest.Step())
                {
                    if (!AutoTest.SuppressErrorMessage)
                    {
                        ShowError(OpsText.EErrorIds.MACRO_PLAYBACK_ERROR);
                    }

                    if (AutoTest.CloseAppOnError)
                    {
                        CloseApplication();
                    }
                }
            }

            if (ReplayActive)
            {
                AutoTestRun.RunTest(this);
            }

            ICommandProcessor processor = TopCommandProcessor;
            if (processor != null)
            {
                processor.ProcessCommand(command);
            }
            else
            {
                OpsLogger.LogAlways(String.Format("Elmetor.Ops.OpsProcessor.ProcessTimerCommand could not process {0} because the command Processor stack is empty", command.ToStringForExceptionLogging()));
                return CommandResult.Success;
            }

            // elapsedTime is taken before m_LastTime moves, so the one-second check further down
            // measures from the previous update, not from this tick.
            DateTime currentTime = DateTime.Now;
            TimeSpan elapsedTime = currentTime - m_LastTime;
            if (elapsedTime.TotalSeconds != 0)
            {
                m_LastTime = currentTime;
                OpsContext.UpdateTimerData();
            }

            try
            {
                // Extensibility is reloaded only when no employee is signed in, so the reload
                // never happens under a working employee.
                if (m_CheckToReloadExtensibility && !EmplSession.EmployeeSignedIn)
                {
                    ReloadExtensibilityIfRequired();
                    m_CheckToReloadExtensibility = false;
                }
            }
            catch (System.Exception)
            {
                // The flag is cleared on failure too, so a reload that throws is not retried on
                // every tick.
                m_CheckToReloadExtensibility = false;
            }

            // Payment configuration changes wait until no check transaction is active; the pending
            // flag is cleared before the reinit runs.
            if (IsPaymentConfigurationUpdatePending && (!CheckTransactionIsActive))
            {
                IsPaymentConfigurationUpdatePending = false;
                ReInitializePaymentConfig();
            }

            // At most one queued command runs per tick, and only when the base processor alone is
            // on the stack, meaning no request or dialog is open.
            if ((m_QueuedCommands.Count > 0) && (m_CommandProcessors.Count == 1))
            {
                OpsCommand Qcommand = m_QueuedCommands.Dequeue();

                this.ProcessCommand(Qcommand);
            }

            // The SIM timer event is raised only when at least a second has passed, no request is
            // stacked, and some environment has a timer pending.
            if (elapsedTime.TotalSeconds >= 1 && m_CommandProcessors.Count == 1 &&
                OpsExecutionEnvironments.TimerPending())
            {
                Elmetor.PosCore.Extensibility.Ops.OpsTimerEventArgs args = new Elmetor.PosCore.Extensibility.Ops.OpsTimerEventArgs();
                RaiseSimEvent(args);
            }

            ThreadTracker.ProcessOneSecondTick();
            MessageLog.ProcessOneSecondTick();

            return result;
        }

        /// <summary>
        /// Reads the stack depth under its lock; a null stack counts as zero.
        /// </summary>
        internal int CommandProcessorCount
        {
            get
            {
                int count = 0;

                if (this.m_CommandProcessors != null)
                {
                    lock (this.m_CommandProcessors)
                    {
                        count = this.m_CommandProcessors.Count;
                    }
                }
                else
                {
                    return 0;
                }

                return count;
            }
        }
        /// <summary>
        /// Routes a command to the processor under the current top one. The top entry is popped for
        /// the call and pushed back in finally, so the stack is restored even when ProcessCommand
        /// throws. With one or zero entries the command is not processed and Success is returned.
        /// </summary>
        internal CommandResult ProcessCommandPriorProcessor(OpsCommand command)
        {
            lock (this.m_CommandProcessors)
            {
                if (m_CommandProcessors.Count > 1)
                {
                    // This pop bypasses PopCommandProcessor, so the removed and exposed processors
                    // get no Deactivated or Reactivated calls.
                    CommandProcessorStackEntry entry = m_CommandProcessors.Pop();
                    RestartMacroIfPausedForInput();
                    try
                    {
                        // Page changes are blocked while the lower processor handles the command,
                        // and allowed again in finally.
                        _pageChangeAllowed = false;
                        // The lock is held across ProcessCommand; Monitor locks are re-entrant, so
                        // nested locking of the stack on this thread does not block.
                        return ProcessCommand(command);
                    }
                    finally
                    {
                        _pageChangeAllowed = true;
                        m_CommandProcessors.Push(entry);
                    }
                }
            }

            return CommandResult.Success;
        }

        private CommandResult ProcessPrintStatusCommand(OpsCommand command)
        {
            // The command data is passed unchanged to the print manager with the current check
            // session.
            PrintManager.UpdateJob(CheckSession, command.Data);
            return CommandResult.Success;
        }

        private CommandResult ProcessReloadInfoFromAsyncUpdate(OpsCommand command)
        {
            return CommandResult.Success;
        }

        /// <summary>
        /// Reloads database data named by a notification. A data value of "*" refreshes the whole
        /// database; anything else is a separator-joined file list reloaded one file at a time.
        /// Non-string data is ignored.
        /// </summary>
        private CommandResult ProcessEventNotifyCommand(OpsCommand command)
        {
            if (command.Data is System.String)
            {
                String fileList = command.Data as System.String;

                if (fileList.Equals("*"))
                {
                    this.DataStore.RefreshDatabase(false);
                }
                else
                {
                    // Split keeps empty entries, so an empty list still yields one empty name that
                    // is passed to ReloadFile as is.
                    String[] files = fileList.Split(EventNotifications.RefreshDatabaseEvent.SEPARATOR);
                    foreach (String file in files)
                    {
                        this.DataStore.ReloadFile(file);
                    }
                }
            }

            return CommandResult.Success;
        }


        /// <summary>
        /// Broadcasts a refresh event tagged with this workstation's id.
        /// </summary>
        public void SendRefreshDatabaseToWorkstations(string[] files)
        {
            RefreshDatabaseNotifySet.RaiseEvent(new EventNotifications.RefreshDatabaseEvent(TransactionState.UwsDef.WorkstationID.Value, files));
        }

        public void SendRefreshDatabaseToWorkstations(string file)
        {
            SendRefreshDatabaseToWorkstations(new string[] { file });
        }

        /// <summary>
        /// Shuts down in order: set the shutdown flag, stop the database flush thread, raise the
        /// stop and workstation-down events, and only then request the close.
        /// </summary>
        internal void CloseApplication()
        {
            // Indicate shutting down.
            AutoFireCheckProcessor.Shutdown = true;
            DbUtils.StopFlushThread();

            RaiseEvents(new Elmetor.PosCore.Extensibility.Ops.OpsStopSimEventArgs());
            RaiseEvents(new Elmetor.PosCore.Extensibility.Ops.OpsWorkstationDownEventArgs());

            // The close is queued on a thread-pool thread, so CloseApplication returns to its
            // caller, which may be inside a request handler, before the application context
            // closes.
            ThreadPool.QueueUserWorkItem(ClosMe);
        }

        /// <summary>
        /// Matches the WaitCallback signature; the state argument is unused.
        /// </summary>
        void ClosMe(object obj)
        {
            ApplicationContext.CloseApplication();
        }

        internal void UpdateContextImmediate()
        {
            ApplicationContext.StartingLongOperation();
        }

        /// <summary>
        /// Adds a request that stays on the processor stack until PopCurrentStackableRequest.
        /// Requests that are not also command processors are rejected with an exception.
        /// </summary>
        internal void PushStackableRequest(IOpsStackableRequest request)
        {
            if (!(request is ICommandProcessor))
            {
                throw new System.Exception(Text.GetString(OpsText.EOpsProcessorErrorsIds.STACKABLE_REQUEST_IS_NOT_AN_ICOMMAND_PROCESSOR));
            }

            // Nothing is pushed or activated if the application context declines the request.
            if (ApplicationContext.PushStackableRequest(request))
            {
                CommandProcessorStackEntry entry = new CommandProcessorStackEntry();
                entry.CommandProcessor = (ICommandProcessor)request;
                m_CommandProcessors.Push(entry);

                // Activated runs after the push, so the request is already the top processor when
                // it starts.
                request.Activated();
                // While the Engage view is shown, each stacked request adds one nesting level and
                // hides it; for example two stacked requests give a nesting of 2, the first pop
                // leaves it hidden at 1, and the second pop shows it again at 0.
                if (_EngageDisplayed)
                {
                    _EngageNesting++;
                    SetEngageVisibility(false);
                }
            }
        }

        /// <summary>
        /// Pops both the UI request and its processor entry, then restores Engage visibility once
        /// the last nested request is gone.
        /// </summary>
        internal void PopCurrentStackableRequest()
        {
            ApplicationContext.PopCurrentStackableRequest();
            PopCommandProcessor();
            if (_EngageNesting > 0)
            {
                _EngageNesting--;
                if (_EngageNesting == 0)
                {
                    SetEngageVisibility(true);
                }
            }
        }

        /// <summary>
        /// Pops the top entry under the lock, deactivates it if it is a stackable request, and
        /// reactivates the newly exposed top one in the same way. Returns the removed entry.
        /// </summary>
        private CommandProcessorStackEntry PopCommandProcessor()
        {
            CommandProcessorStackEntry oldEntry = null;
            lock (m_CommandProcessors)
            {
                oldEntry = m_CommandProcessors.Pop();
                RestartMacroIfPausedForInput();
                if (oldEntry.CommandProcessor is IOpsStackableRequest)
                {
                    ((oldEntry.CommandProcessor) as IOpsStackableRequest).Deactivated();
                }

                if (m_CommandProcessors.Count > 0)
                {
                    CommandProcessorStackEntry entry = m_CommandProcessors.Peek();
                    if (entry.CommandProcessor is IOpsStackableRequest)
                    {
                        ((entry.CommandProcessor) as IOpsStackableRequest).Reactivated();
                    }
                }
            }

            return oldEntry;
        }

        /// <summary>
        /// Once only the base processor remains, no dialog can still be waiting for input, so a
        /// paused macro is allowed to continue.
        /// </summary>
        private void RestartMacroIfPausedForInput()
        {
            if (m_CommandProcessors.Count == 1)
            {
                m_MacroWaitingForInput = false;
            }
        }


        /// <summary>
        /// Returns the cycle of the top processor, or an empty string when the stack is empty or
        /// the top entry is not a CommandProcessor.
        /// </summary>
        internal string GetCycle()
        {
            string cycle = String.Empty;

            lock (m_CommandProcessors)
            {
                if (m_CommandProcessors.Count > 0)
                {
                    CommandProcessorStackEntry entry = m_CommandProcessors.Peek();
                    if (entry.CommandProcessor is CommandProcessor)
                    {
                        cycle = (entry.CommandProcessor as CommandProcessor).GetCycle();
                    }
                }
            }

            return cycle;
        }

        /// <summary>
        /// Marks the top entry closed before the application context closes the request, so the
        /// entry is already flagged when the close is processed.
        /// </summary>
        internal void CloseCurrentRequest()
        {
            if (this.m_CommandProcessors.Count > 0)
            {
                CommandProcessorStackEntry entry = this.m_CommandProcessors.Peek();
                entry.Closed = true;
            }

            ApplicationContext.CloseCurrentRequest();
        }

        internal void ShowSystemInformation()
        {
            OpenRequest(new OpsSystemInformationRequest());
        }

        /// <summary>
        /// Display exception information to user. Includes the exception message (first line) and the call stack
        /// </summary>
        /// <param name="ex">exception to display</param>
        internal void ShowException(string s, Exception ex)
        {
            OpsExceptionRequest req = new OpsExceptionRequest();

            req.Exception = ex;

            // get the first line of the exception
            string[] values = ex.Message.Split('\n');
            // Only the first line becomes the message, with any carriage return left by CRLF
            // endings removed; for "A\r\nB" the split gives "A\r" and "B", and the message is "A".
            req.Message = values[0].Replace("\r", "");

            // get the call stack
            StringBuilder sb = new StringBuilder();
            if (ex.InnerException != null)
                sb.AppendFormat("(Exception contains inner exceptions)\n\n");

            // The full message is repeated only when it spans several lines, since otherwise the
            // first line already holds it.
            if (values.Length > 1)
            {
                sb.AppendLine("Full message:");
                sb.AppendLine();
                sb.AppendLine(ex.Message);
                sb.AppendLine();
                sb.AppendLine(ex.StackTrace);
            }
            else
            {
                sb.AppendLine(ex.StackTrace);
            }
            sb.AppendFormat("Exception type: {0}\n", ex.GetType().ToString());
            // Walks the whole inner-exception chain down to the deepest one, adding a separated
            // message, stack trace and type for each.
            for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
            {
                sb.AppendLine();
                sb.AppendLine("================================");
                sb.AppendLine("Inner exception message:");
                sb.AppendLine();
                sb.AppendLine(inner.Message);
                sb.AppendLine();
                sb.AppendLine(inner.StackTrace);
                sb.AppendFormat("Inner exception type: {0}\n", inner.GetType().ToString());
            }
            req.StackTrace = sb.ToString();

            OpenRequest(req);
        }


        /// <summary>
        /// Opens a request and runs it as the top command processor. The request is pushed before
        /// ApplicationContext.OpenRequest so commands arriving while it is open reach it, and it is
        /// popped in finally so the stack is restored whether the call returns or throws.
        /// </summary>
        internal void OpenRequest(OpsRequest request)
        {
            VerifyAccess();

            // A macro playback mismatch shows an error or closes the application, but the request
            // is still opened afterwards.
            if (!AutoTest.ProcessRequest(request))
            {
                if (!AutoTest.SuppressErrorMessage)
                {
                    ShowError(OpsText.EErrorIds.MACRO_PLAYBACK_ERROR);
                }
                if (AutoTest.CloseAppOnError)
                {
                    CloseApplication();
                }
            }

            AutoTestRun.ProcessRequest(request, this);

            request.OpsContext = OpsContext;
            request.LanguageId = this.CurrentLangId;

            CommandProcessorStackEntry entry = new CommandProcessorStackEntry();
            entry.CommandProcessor = (ICommandProcessor)request;
            m_CommandProcessors.Push(entry);
            try
            {
                ApplicationContext.OpenRequest(request);
            }
            catch (Exception ex)
            {
                // Failures are logged and rethrown unchanged; the finally pop still runs.
                OpsLogger.LogAlways(String.Format("OPS: OpenRequest failed with exception [{0}]", ex.Message));
                throw;
            }
            finally
            {
                PopCommandProcessor();
            }
        }

        /// <summary>
        /// Opens a request like OpenRequest but without the access check, the test-run hook, or any
        /// push, so commands keep going to the current top processor while it is open.
        /// </summary>
        internal void OpenGMSRequest(OpsRequest request)
        {
            if (!AutoTest.ProcessRequest(request))
            {
                if (!AutoTest.SuppressErrorMessage)
                {
                    ShowError(OpsText.EErrorIds.MACRO_PLAYBACK_ERROR);
                }
                if (AutoTest.CloseAppOnError)
                {
                    CloseApplication();
                }
            }

            request.OpsContext = OpsContext;
            request.LanguageId = this.CurrentLangId;
            try
            {
                ApplicationContext.OpenRequest(request);
            }
            catch (Exception ex)
            {
                OpsLogger.LogAlways(String.Format("OPS: OpenRequestWithCurrnetProcessor failed with exception [{0}]", ex.Message));
                throw;
            }
        }

        /// <summary>
        /// Starts a request asynchronously; context data is refreshed with the true argument first,
        /// and nothing is pushed on the processor stack.
        /// </summary>
        private void OpenAsyncRequest(OpsRequest request)
        {
            if (!AutoTest.ProcessRequest(request))
            {
                if (!AutoTest.SuppressErrorMessage)
                {
                    ShowError(OpsText.EErrorIds.MACRO_PLAYBACK_ERROR);
                }
                if (AutoTest.CloseAppOnError)
                {
                    CloseApplication();
                }
            }

            OpsContext.UpdateData(true);

            request.OpsContext = OpsContext;
            request.LanguageId = CurrentLangId;
            ApplicationContext.StartAsyncRequest(request);
        }

      
        /// <summary>
        /// Sets the sticky auto-sign-out flag, pops every stacked request until only the base
        /// processor remains, then hands the command to that processor.
        /// </summary>
        internal void PerformAutoSignOutFromPMC(OpsCommand command)
        {
            AutoSignOutTimeExpiredStickyFlag = true;
            while (m_CommandProcessors.Count > 1)
            {
                PopCurrentStackableRequest();
            }

            ICommandProcessor processor = TopCommandProcessor;
            if (processor != null)
            {
                processor.ProcessCommand(command);
            }
        }

        /// <summary>
        /// Shows the text in an error-style request but, unlike ShowErrorNoTranslation, raises no
        /// error event and does not pause a macro.
        /// </summary>
        internal void ShowMessageNoTranslation(String message)
        {
            OpsErrorRequest req = new OpsErrorRequest();
            req.TranslatableErrorText = new FixedString(message);
            OpenRequest(req);
        }

        internal void ShowMessage(String message)
        {
            // The overloads below all reduce to ShowMessage(ITranslatableString): enum ids are
            // resolved through Text, and any arguments are filled in by TranslatableFormatter.
            ShowMessage(new FixedString(message));
        }

        internal void ShowMessage(System.Enum e)
        {
            ShowMessage(new TransTextString(e, Text));
        }

        internal void ShowMessage(System.Enum e, ITranslatableString s)
        {
            object[] args = { s };
            ShowMessage(new TranslatableFormatter(new TransTextString(e, Text), args));
        }

        internal void ShowMessage(System.Enum e, object arg1, object arg2)
        {
            object[] args = { arg1, arg2 };

            ShowMessage(new TranslatableFormatter(new TransTextString(e, Text), args));
        }

        internal void ShowMessage(System.Enum e, params object[] args)
        {
            ShowMessage(new TranslatableFormatter(new TransTextString(e, Text), args));
        }

        /// <summary>
        /// Opens a plain message request. Unlike the question helpers, this one tolerates a missing
        /// TransactionState or language list by treating them as single-language.
        /// </summary>
        internal void ShowMessage(ITranslatableString s)
        {
            bool multiLang = false;

            if (TransactionState != null && TransactionState.Languages != null)
            {
                multiLang = TransactionState.Languages.MoreThanOneDefined;
            }

            OpsMessageRequest req = new OpsMessageRequest();
            req.TranslatableQuestion = s;
            // The translate button appears only if the text has a translation and more than one
            // language is defined.
            req.ShowTranslateButton = s.HasTranslation && multiLang;

            OpenRequest(req);
        }

        internal void ShowMessage(CommandResult result)
        {
            // Successful, cancelled and no-message results show nothing.
            if (result.IsSuccess || result.IsCancelled || result.IsNoMessage)
            {
                return;
            }

            ShowMessage(result.Format());
        }

        /// <summary>
        /// Raises the error event with the raw text first, then pauses any macro while the dialog
        /// is open.
        /// </summary>
        internal void ShowErrorNoTranslation(String message)
        {
            RaiseEvents(new Elmetor.PosCore.Extensibility.Ops.OpsErrorMessageEventArgs(message));
            PauseMacro();
            OpsErrorRequest req = new OpsErrorRequest();
            req.TranslatableErrorText = new FixedString(message);
            OpenRequest(req);
            UnpauseMacro();
        }


        internal void ShowError(string message)
        {
            ShowError(new FixedString(message));
        }
        internal void ShowError(System.Enum e)
        {
            ShowError(new TransTextString(e, Text));
        }

        internal void ShowError(System.Enum e, DbStringEntry s)
        {
            object[] args = { s };
            ShowError(new TranslatableFormatter(new TransTextString(e, Text), args));
        }

        internal void ShowError(System.Enum e, params object[] args)
        {
            ShowError(new TranslatableFormatter(new TransTextString(e, Text), args));
        }

        /// <summary>
        /// The string is wrapped in FixedString, so it is inserted into the translated text without
        /// being translated itself.
        /// </summary>
        internal void ShowError(System.Enum e, String s)
        {
            ITranslatableString ts = new TransTextString(e, Text);
            object[] args = { new FixedString(s) };

            ShowError(new TranslatableFormatter(ts, args));
        }

        /// <summary>
        /// All error overloads end here: the error event carries the text in the current language,
        /// then the dialog is shown with the macro paused around it.
        /// </summary>
        internal void ShowError(ITranslatableString s)
        {
            RaiseEvents(new Elmetor.PosCore.Extensibility.Ops.OpsErrorMessageEventArgs(s.GetString(CurrentLangId)));

            PauseMacro();
            bool multiLang = false;

            if (TransactionState != null && TransactionState.Languages != null)
            {
                multiLang = TransactionState.Languages.MoreThanOneDefined;
            }

            OpsErrorRequest req = new OpsErrorRequest();
            req.TranslatableErrorText = s;
            req.ShowTranslateButton = s.HasTranslation && multiLang;

            OpenRequest(req);
            UnpauseMacro();
        }

        internal void ShowError(CommandResult result)
        {
            if (result.IsSuccess || result.IsCancelled || result.IsNoMessage)
            {
                return;
            }

            // Formats the failure into a translatable message; successes, cancels and no-message
            // results are skipped.
            ShowError(result.Format());
        }

        internal bool AskQuestion(String message)
        {
            return AskQuestion(new FixedString(message));
        }

        internal bool AskQuestion(System.Enum e)
        {
            return AskQuestion(new TransTextString(e, Text));
        }

        internal bool WsLockUnlockDialog(System.Enum e)
        {
            return WsLockUnlockDialog(new TransTextString(e, Text));
        }
        internal bool RvcLockUnlockDialog(System.Enum e,int rvcId)
        {
            return RvcLockUnlockDialog((ITranslatableString)(new TransTextString(e, Text)),rvcId);
        }

        /// <summary>
        /// Passes the dismissal time and the dialog id for the No button through to the timed
        /// AskQuestion.
        /// </summary>
        internal bool AskQuestionWithTimer(System.Enum e, int autoDismissSeconds, OpsText.EDialogIds NoButtonTextDialogId)
        {
            return AskQuestion(new TransTextString(e, Text), autoDismissSeconds, NoButtonTextDialogId);
        }

        internal OpsAskYesNoCancelRequest.Result AskYesNoCancelQuestion(System.Enum e)
        {
            return AskYesNoCancelQuestion(new TransTextString(e, Text));
        }
        internal Result AskYesNoQuestion(System.Enum e)
        {
            return AskYesNoQuestion(new TransTextString(e, Text));
        }

        /// <summary>
        /// Casts the three-way answer to its underlying integer value.
        /// </summary>
        internal int AskYesNoCancelQuestionRetInt(System.Enum e)
        {
            return ((int)AskYesNoCancelQuestion(new TransTextString(e, Text)));
        }

        /// <summary>
        /// Each AskQuestion overload below builds the enum text, places its arguments in order in a
        /// formatter, and delegates to AskQuestion(ITranslatableString); plain strings are wrapped
        /// in FixedString so they stay untranslated.
        /// </summary>
        internal bool AskQuestion(System.Enum e, String s)
        {
            ITranslatableString ts = new TransTextString(e, Text);
            object[] args = { new FixedString(s) };

            return AskQuestion(new TranslatableFormatter(ts, args));
        }

        internal bool AskQuestion(System.Enum e, ITranslatableString s)
        {
            ITranslatableString ts = new TransTextString(e, Text);
            object[] args = { s };

            return AskQuestion(new TranslatableFormatter(ts, args));
        }

        internal bool AskQuestion(System.Enum e, int i)
        {
            ITranslatableString ts = new TransTextString(e, Text);
            object[] args = { i };

            return AskQuestion(new TranslatableFormatter(ts, args));
        }
        internal bool AskQuestion(System.Enum e, int i, ITranslatableString s)
        {
            ITranslatableString ts = new TransTextString(e, Text);
            object[] args = { i, s };

            return AskQuestion(new TranslatableFormatter(ts, args));
        }
        internal bool AskQuestion(System.Enum e, int i1, int i2, string s)
        {
            ITranslatableString ts = new TransTextString(e, Text);
            object[] args = { i1, i2, s };

            return AskQuestion(new TranslatableFormatter(ts, args));
        }
        internal bool AskQuestion(System.Enum e, int i1, Elmetor.PosCore.DataStore.DbRecords.DbStringEntry s, string amount)
        {
            ITranslatableString ts = new TransTextString(e, Text);
            object[] args = { i1, s, new FixedString(amount) };

            return AskQuestion(new TranslatableFormatter(ts, args));
        }
    
        internal bool AskQuestion(System.Enum e, ITranslatableString s1, ITranslatableString s2)
        {
            ITranslatableString ts = new TransTextString(e, Text);
            object[] args = { s1, s2 };

            return AskQuestion(new TranslatableFormatter(ts, args));
        }

        internal bool AskQuestion(System.Enum e, String s1, ITranslatableString s2)
        {
            ITranslatableString ts = new TransTextString(e, Text);
            object[] args = { new FixedString(s1), s2 };

            return AskQuestion(new TranslatableFormatter(ts, args));
        }

        internal bool AskQuestion(System.Enum e, ITranslatableString s1, int s2)
        {
            ITranslatableString ts = new TransTextString(e, Text);
            object[] args = { s1, s2 };

            return AskQuestion(new TranslatableFormatter(ts, args));
        }

        /// <summary>
        /// Requires TransactionState and its language list to be set. Returns the Yes flag read
        /// from the request after OpenRequest returns.
        /// </summary>
        internal bool AskQuestion(ITranslatableString s)
        {
            bool multiLang = TransactionState.Languages.MoreThanOneDefined;

            OpsAskYesNoRequest req = new OpsAskYesNoRequest();
            req.TranslatableQuestion = s;
            req.ShowTranslateButton = s.HasTranslation && multiLang;

            OpenRequest(req);

            return req.Yes;
        }

        /// <summary>
        /// Returns true whatever the user chose in the dialog.
        /// </summary>
        internal bool WsLockUnlockDialog(ITranslatableString s)
        {
            bool multiLang = TransactionState.Languages.MoreThanOneDefined;

            OpsLockUnlockWsRequest req = new OpsLockUnlockWsRequest();
            req.TranslatableQuestion = s;
            req.ShowTranslateButton = s.HasTranslation && multiLang;

            OpenRequest(req);

            return true;
        }
        /// <summary>
        /// Passes the revenue center id to the request and returns true regardless of the outcome.
        /// </summary>
        internal bool RvcLockUnlockDialog(ITranslatableString s, int rvcId)
        {
            bool multiLang = TransactionState.Languages.MoreThanOneDefined;

            OpsLockUnlockRvcRequest req = new OpsLockUnlockRvcRequest();

            req.TranslatableQuestion = s;
            req.ShowTranslateButton = s.HasTranslation && multiLang;
            req.RevenueCenterId = rvcId;
            OpenRequest(req);

            return true;
        }



        /// <summary>
        /// Same as AskQuestion, plus an optional automatic dismissal and custom text for the No
        /// button.
        /// </summary>
        internal bool AskQuestion(ITranslatableString s, int autoDismissSeconds, OpsText.EDialogIds NoButtonTextDialogId)
        {
            bool multiLang = TransactionState.Languages.MoreThanOneDefined;

            OpsAskYesNoRequest req = new OpsAskYesNoRequest();
            req.TranslatableQuestion = s;
            req.ShowTranslateButton = s.HasTranslation && multiLang;
            req.NoTextDialogId = NoButtonTextDialogId;
            // The deadline is an Environment.TickCount value in milliseconds; 5 seconds gives
            // TickCount + 5000. Zero or negative means no deadline.
            if (autoDismissSeconds > 0)
                req.AutoDismissalTickCount =  Environment.TickCount + autoDismissSeconds * 1000;
            OpenRequest(req);

            return req.Yes;
        }

        /// <summary>
        /// Shows a message without Yes or No buttons, tied to a print job by its id, optionally
        /// dismissed after a time.
        /// </summary>
        internal void ShowMessageWithTimer(string s, decimal autoDismissSeconds, string jobGuid)
        {
            OpsMessageRequest req = new OpsMessageRequest();
            req.TranslatableQuestion = new FixedString(s);

            req.ShowNo = false;
            req.ShowYes = false;
            if (autoDismissSeconds > decimal.Zero)
            {
                // Fractional seconds are supported: 2.5 becomes 2500 ms, and Convert.ToInt32
                // rounds any fraction of a millisecond.
                req.AutoDismissalTickCount = Environment.TickCount + Convert.ToInt32(autoDismissSeconds * 1000);
            }
            req.printJobGuid = jobGuid;
            OpenRequest(req);
        }

        internal OpsAskYesNoCancelRequest.Result AskYesNoCancelQuestion(ITranslatableString s)
        {
            bool multiLang = TransactionState.Languages.MoreThanOneDefined;

            OpsAskYesNoCancelRequest req = new OpsAskYesNoCancelRequest();
            req.TranslatableQuestion = s;
            req.ShowTranslateButton = s.HasTranslation && multiLang;

            OpenRequest(req);

            return req.result;
        }

        internal Result AskYesNoQuestion(ITranslatableString s)
        {
            bool multiLang = TransactionState.Languages.MoreThanOneDefined;
            OpsAskYesNoRequest req = new OpsAskYesNoRequest();
            req.TranslatableQuestion = s;
            req.ShowTranslateButton = s.HasTranslation && multiLang;

            OpenRequest(req);

            return req.result;
        }

        /// <summary>
        /// isContinueMessage picks the continue/cancel/backup variant over retry/cancel/backup;
        /// both share the yes/no/cancel result type.
        /// </summary>
        internal OpsAskYesNoCancelRequest.Result AskRetryCancelBackupQuestion(Elmetor.PosCore.Text.ITranslatableString message,
                                                                              bool isContinueMessage)
        {

            bool multiLang = TransactionState.Languages.MoreThanOneDefined;

            OpsAskYesNoCancelRequest req;
            if (isContinueMessage)
            {
                req = new OpsAskContinueCancelBackupRequest();
            }
            else
            {
                req = new OpsAskRetryCancelBackupRequest();
            }
            req.TranslatableQuestion = message;
            // Unlike the other helpers, the translate button depends only on several languages
            // being defined, not on the message having a translation.
            req.ShowTranslateButton = multiLang;

            OpenRequest(req);

            return req.result;
        }

        /// <summary>
        /// Builds the formatted question inline rather than delegating, then returns the three-way
        /// result.
        /// </summary>
        internal OpsAskYesNoCancelRequest.Result AskYesNoCancelQuestion(System.Enum e, String s)
        {
            ITranslatableString ts = new TransTextString(e, Text);
            object[] args = { new FixedString(s) };

            ITranslatableString question = new TranslatableFormatter(ts, args);

            bool multiLang = TransactionState.Languages.MoreThanOneDefined;

            OpsAskYesNoCancelRequest req = new OpsAskYesNoCancelRequest();
            req.TranslatableQuestion = question;
            req.ShowTranslateButton = question.HasTranslation && multiLang;

            OpenRequest(req);

            return req.result;
        }

        /// <summary>
        /// isContinueMessage selects the continue/cancel variant; both return the Yes flag of the
        /// yes/no request they derive from.
        /// </summary>
        internal bool AskRetryCancelQuestion(ITranslatableString message, bool isContinueMessage)
        {
            bool multiLang = TransactionState.Languages.MoreThanOneDefined;

            OpsAskYesNoRequest req;
            if (isContinueMessage)
            {
                req = new OpsAskContinueCancelRequest();
            }
            else
            {
                req = new OpsAskRetryCancelRequest();
            }
            req.TranslatableQuestion = message;
            req.ShowTranslateButton = multiLang;

            OpenRequest(req);

            return req.Yes;
        }

        /// <summary>
        /// Returns true when the user picks the first choice, read from the Yes flag after the
        /// dialog closes.
        /// </summary>
        internal bool AskRetryBackupQuestion(ITranslatableString message)
        {
            bool multiLang = TransactionState.Languages.MoreThanOneDefined;

            OpsAskRetryBackupRequest req = new OpsAskRetryBackupRequest();
            req.TranslatableQuestion = message;
            req.ShowTranslateButton = multiLang;

            OpenRequest(req);

            return req.Yes;
        }
    }
}
