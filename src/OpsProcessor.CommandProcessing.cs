using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Elmetor.Ops.DTO.ViewModels;
using Elmetor.Ops.Extensibility;
using Elmetor.Ops.Input;
using Elmetor.Ops.Posting;
using Elmetor.Ops.Posting.ServiceLog;
using Elmetor.Engage.Hosting;
using Elmetor.LES.EGateway;
using Elmetor.Portability;
using Elmetor.PosCore;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Text;
using SimphonyUtilities.Common;

namespace Elmetor.Ops
{
    /// <summary>
    /// Class for FTO POS Ops command processor.
    /// </summary>
    internal partial class OpsProcessor : IOpsProcessor, IPrintStateProvider, IHostApplication
    {
        /// <summary>
        /// Process command.
        /// </summary>
        internal CommandResult ProcessCommand(OpsCommand command)
        {
            bool disablePerformanceLogging = false;
            var commandType= command.Command;
            // Activity-log and local-activity commands are never profiled, and Timer is profiled
            // only when timer logging is turned on.
            if ((commandType == OpsCommandType.LocalActivity)||(commandType == OpsCommandType.ActivityLog))
            {
                disablePerformanceLogging = true;
            }
            else if (command.Command == OpsCommandType.Timer)
            {
                disablePerformanceLogging = !ApplicationProfilerLogger.TimerLoggingEnabled;
            }

            using (new ApplicationProfilerEvent("ProcessCommand", command.ToStringForActivityLog(), disablePerformanceLogging))
            {
                return RunProcessCommand(command);
            }
        }

        /// <summary>
        /// Processes the guest information entered for the order.
        /// </summary>
        internal CommandResult ProcessDTOOrderCommand(OpsCommand command)
        {
            // Needs at least 11 ';'-separated fields in the order below, or an
            // IndexOutOfRangeException comes out of this method. Extra fields are ignored.
            string[] splitText;
            splitText = command.Text.Split(';');

            if (OpsContext.DeliveryTakeoutInfo.GuestInfoViewModel == null)             
                OpsContext.DeliveryTakeoutInfo.GuestInfoViewModel = new GuestInformationViewModel();
            OpsContext.DeliveryTakeoutInfo.GuestInfoViewModel.PhoneNumber = splitText[0];
            OpsContext.DeliveryTakeoutInfo.GuestInfoViewModel.FirstName = splitText[1];
            OpsContext.DeliveryTakeoutInfo.GuestInfoViewModel.LastName = splitText[2];
            OpsContext.DeliveryTakeoutInfo.GuestInfoViewModel.VehicleDescription = splitText[3];
            OpsContext.DeliveryTakeoutInfo.GuestInfoViewModel.VehiclePlate = splitText[4];
            OpsContext.DeliveryTakeoutInfo.GuestInfoViewModel.PostalCode = splitText[5];
            OpsContext.DeliveryTakeoutInfo.GuestInfoViewModel.City = splitText[6];
            OpsContext.DeliveryTakeoutInfo.GuestInfoViewModel.Address1 = splitText[7];
            OpsContext.DeliveryTakeoutInfo.GuestInfoViewModel.Address2 = splitText[8];
            OpsContext.DeliveryTakeoutInfo.GuestInfoViewModel.State = splitText[9];
            OpsContext.DeliveryTakeoutInfo.GuestInfoViewModel.Country = splitText[10];

            return CommandResult.Success;
        }

        /// <summary>
        /// Stores the order notes and reports that their maximum length was reached.
        /// </summary>
        internal CommandResult ProcessDTOOrderNotesLengthCheck (OpsCommand command)
        {
            OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.OrderNotes = command.Text;
            // The notes are stored first and the max-length error is shown afterwards, so the
            // shortened text is kept even though an error appears.
            ShowError(GetOpsText(OpsText.EErrorIds.OrderNotesMaxLengthReache));
            return CommandResult.Success; 
        }

        /// <summary>
        /// Processes the data to be updated in the DTOOrderInfo.
        /// </summary>
        internal CommandResult ProcessDTOUpdateOrderInfoDataCommand(OpsCommand command)
        {
            try
            {
                string[] splitText;
                // The text has the form "Field*value", and only the text up to the second '*' is
                // stored. A missing '*' fails the indexing and returns Failure, while an unknown
                // field name does nothing and still returns Success.
                splitText = command.Text.Split('*');

                switch (splitText[0])
                {
                    case "TelephoneO":
                        OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.PhoneNumber = splitText[1];
                        break;
                    case "FirstNameO":
                        OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.FirstName = splitText[1];
                        break;
                    case "LastNameO":
                        OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.LastName = splitText[1];
                        break;
                    case "VehicleDescriptionO":
                        OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.VehicleDescription = splitText[1];
                        break;
                    case "VehiclePlateO":
                        OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.VehiclePlate = splitText[1];
                        break;
                    case "PostCodeO":
                        OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.PostalCode = splitText[1];
                        break;
                    case "Address1O":
                        OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.Address1 = splitText[1];
                        break;
                    case "Address2O":
                        OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.Address2 = splitText[1];
                        break;
                    case "CityO":
                        OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.City = splitText[1];
                        break;
                    case "StateO":
                        OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.State = splitText[1];
                        break;
                    case "CountryO":
                        OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.Country = splitText[1];
                        break;
                    case "OrderNotesText":
                        OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.OrderNotes = splitText[1];
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
                return CommandResult.Failure;
            }
            return CommandResult.Success;
        }
        /// <summary>
        /// Processes the data to be updated in the Guest Info Tab.
        /// </summary>
        internal CommandResult ProcessDTOGuestInfoTabSaveCommand(OpsCommand command)
        {
            string[] splitText;
            // Needs at least 5 ';'-separated fields: phone, first name, last name, vehicle
            // description, plate.
            splitText = command.Text.Split(';');

            OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.PhoneNumber = splitText[0];
            OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.FirstName = splitText[1];
            OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.LastName = splitText[2];
            OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.VehicleDescription = splitText[3];
            OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.VehiclePlate = splitText[4];

            return CommandResult.Success;
        }

        /// <summary>
        /// Processes the data to be updated in the Delivery Info.
        /// </summary>
        internal CommandResult ProcessDTODeliveryTabSaveCommand(OpsCommand command)
        {
            string[] splitText;
            // Needs at least 6 fields. State comes before City here, which is not the order used
            // in ProcessDTOOrderCommand.
            splitText = command.Text.Split(';');

            OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.PostalCode = splitText[0];
            OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.Address1 = splitText[1];
            OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.Address2 = splitText[2];
            OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.State = splitText[3];
            OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.City = splitText[4];
            OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.Country = splitText[5];

            return CommandResult.Success;
        }

        /// <summary>
        /// Processes the data to be updated in the OrderInfo.
        /// </summary>
        internal CommandResult ProcessDTOOrderNotesTabSaveCommand(OpsCommand command)
        {
            OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.OrderNotes = command.Text;
            return CommandResult.Success;
        }

        /// <summary>
        /// Processes the data to be updated in the filters for all checks.
        /// </summary>
        internal CommandResult ProcessDTOFilterCommand(OpsCommand command)
        {
            OpsContext.DeliveryTakeoutInfo.CheckFilterViewModel.SearchString = command.Text;
            return CommandResult.Success;
        }

        /// <summary>
        /// Processes the data to be updated in the filters for delivery checks.
        /// </summary>
        internal CommandResult ProcessDTODeliveryFilterCommand(OpsCommand command)
        {
            OpsContext.DeliveryTakeoutInfo.CheckFilterViewModel.SearchString = command.Text;
            return CommandResult.Success;
        }

        /// <summary>
        /// Processes the data to be updated in the filters for courier checks.
        /// </summary>
        internal CommandResult ProcessDTOCourierFilterCommand(OpsCommand command)
        {
            OpsContext.DeliveryTakeoutInfo.CheckFilterViewModel.SearchString = command.Text;
            return CommandResult.Success;
        }
        /// <summary>
        /// Processes the data to be updated for the shown Quote.
        /// </summary>
        internal CommandResult ProcessDTOOrderQuoteShown(OpsCommand command)
        {
            // Only the text "0" clears the flag; any other text, even an empty one, sets it.
            OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.OrderQuoteShown = (command.Text == "0") ? false : true;
            return CommandResult.Success;
        }

        /// <summary>
        /// Runs the command, enabling error checking when only the base command processor is active.
        /// </summary>
        private CommandResult RunProcessCommand(OpsCommand command)
        {
            try
            {
                // Error checking is on only when the base processor is alone on the stack. The
                // finally block always turns it off, so the flag never stays on after this call.
                if (m_CommandProcessors.Count == 1)
                {
                    command.ErrorCheckingEnabled = true;
                }
                return DoProcessCommand(command);
            }
            finally
            {
                command.ErrorCheckingEnabled = false;
            }
        }

        public void ShowMem(string at)
        {
        }

        /// <summary>
        /// Do the actual command processing on a single command.
        /// </summary>
        /// <param name="command">The command to process. It can't be null.</param>
        /// <returns>The result of the command.</returns>
        private CommandResult DoProcessCommand(OpsCommand command)
        {
            VerifyAccess();

            if (command.Command == OpsCommandType.Ignore
                || command.Command == OpsCommandType.None)
            {
                return CommandResult.Success;
            }

            if (command.Command == OpsCommandType.Macro)
            {
                return InitiateMacroCommand(command);
            }

            if (command.Command == OpsCommandType.DirectCommandEntry)
            {
                if (!ProcessDirectCommandEntry(command))
                    return CommandResult.Cancelled;
            }

            // get the top command processor
            // Multiple threads from simulator or external application can try to enter here at the same time. 
            // Commands sent by external threads are usually not triggered by UI (e.g. running another external app from somewhere else)
            // Because external threads can change the stack of command processors, this check acts as a crude lock
            CommandProcessorStackEntry processorEntry = null;
            bool errorReported = false;
            // m_CommandProcessors is locked only to read the top entry and mark it busy; later
            // reads of Count and Peek in this method are made without the lock.
            lock (m_CommandProcessors)
            {
                if (m_CommandProcessors.Count == 0)
                {
                    OpsLogger.LogAlways(string.Format("Elmetor.Ops.OpsProcessor.DoProcessCommand could not process {0} because the command Processor stack is empty", command.ToStringForExceptionLogging()));
                    return CommandResult.Success;
                }
                else
                {
                    processorEntry = m_CommandProcessors.Peek();
                }
                // timer calls can potentially overlap timer 100 generated from idle loop.
                if (command.Command == OpsCommandType.Timer && processorEntry.InTimer)
                {
                    return CommandResult.Success;
                }
                // Set for every command, not only Timer, so a Timer arriving while any other
                // command is running on this processor is skipped until the finally block clears
                // the flag.
                processorEntry.InTimer = true;
            }

            DateTime commandStartTimestamp = DateTime.Now;
            // Environment.TickCount is a signed millisecond count that wraps about every 24.9
            // days; the subtraction in the finally block still gives the right elapsed time across
            // one wrap as long as the command takes under that span.
            int startTicks = Environment.TickCount; // has wrap around problems

            OpsContext.CommandLogEntry commandLogEntry = null;
            bool log = true;
            // Internal commands, Timer, LocalActivity and, below, AsciiData are kept out of the
            // command log; only other commands get an entry and a duration.
            if (!IsInternalcommand(command.Command)
                && command.Command != OpsCommandType.Timer
                && command.Command != OpsCommandType.LocalActivity)
            {
            }
            else
            {
                log = false;
            }

            if (command.Command == OpsCommandType.AsciiData)
            {
                log = false;
            }

            if (log)
            {

                // remove old entries
                while (OpsContext.CommandLog.Count > 500)
                {
                    OpsContext.CommandLog.RemoveFirst();
                }

                // log command entry
                commandLogEntry = new OpsContext.CommandLogEntry
                {
                    Number = (OpsContext.CommandLog.Count == 0) ? 1 : (OpsContext.CommandLog.Last.Value.Number + 1),
                    CommandType = command.Command,
                    DateTime = commandStartTimestamp,
                    Command = command.ToStringForActivityLog(),
                    Duration = @"processing",
                };
                OpsContext.CommandLog.AddLast(commandLogEntry);
            }
            CommandResult res = CommandResult.Success;
            // Before initialization every command except Timer goes straight to the top processor
            // and returns, so the extensibility preview, activity log, page change and the finally
            // bookkeeping below are all skipped, and InTimer stays set on the entry.
            if (!m_Initialized && command.Command != OpsCommandType.Timer)
            {
                // trying to initialize or process verifyAccess
                res = TopCommandProcessor.ProcessCommand(command);
                return res;
            }


            try
            {
                m_ExtensibilityOpsState.CS = CheckSession;

                // Extensibility handlers may cancel the command here; a cancel or failure returns
                // before any processing, though the finally block still runs.
                res = CheckExtCommandPreview(command);
                if (res.IsFailed)
                {
                    return res;
                }

                UpdateOccuredInTimer = false;

                if (command.Command == OpsCommandType.Timer)
                {
                    if (!mStartUpCompleted)
                    {
                        // startup is now entirely asynchronous which means commands can be run before PostSystemStartup is complete.
                        // While the system is starting up any timer command can cause crashes if people are not careful.  The command
                        // that PostSystemStartup runs isn't done from the timer, so just don't run in timer while starting up.
                        // This check is different from m_Initialized because m_Initialized is true the very second a Reset is requested, even though
                        // it doesn't complete for several seconds.  During this time there are many shortcuts in Ops.cs to try to mimic historic behavior.
                        return CommandResult.Success;
                    }
                    res = ProcessTimerCommand(command);

                    // if there are no command processors, need to process the timer
                    if (m_CommandProcessors.Count == 1)
                    {
                        // need to update the current page in case there are any external changes
                        // to cause a change in the page
                        // e.g.
                        //  a. Logging in an exiting an operator
                        //  b. Going between modes
                        //  c. FODs with Trackdown change
                        UpdateCurrentPage(0, "");
                    }
                    return res;
                }
                else if (command.Command == OpsCommandType.RedrawCurrentPage)
                {
                    if (m_CommandProcessors.Count == 1)
                    {
                        UpdateCurrentPage(-1, "");
                    }
                    return CommandResult.Success;

                }
                else if (command.Command == OpsCommandType.Invalid)
                {
                    ShowError(new CommandResult(OpsText.EErrorIds.InvalidCommand));
                    return CommandResult.Failure;
                }

                // Internal commands are not seen by AutoTest and not recorded for playback, which
                // keeps recorded macros free of generated commands.
                if (!IsInternalcommand(command.Command))
                {
                    AutoTest.ProcessCommand(command);
                    AddCommandToPlaybackList(command);
                }

                if (command.Command == OpsCommandType.PrintStatus)
                {
                    res = ProcessPrintStatusCommand(command);
                }
                else if (command.Command == OpsCommandType.EventNotify)
                {
                    res = ProcessEventNotifyCommand(command);
                }
                else if (command.Command == OpsCommandType.ReloadInfoFromAsyncUpdate)
                {
                    res = ProcessReloadInfoFromAsyncUpdate(command);
                }
                else if (command.Command == OpsCommandType.ExtensibilityCommand)
                {
                    res = CommandResult.Success; // Do Nothing!   
                }
                else if (command.Command == OpsCommandType.WorkstationNotification)
                {
                    res = ProcessWorkstationNotification(command);
                }
                else if (command.Command == OpsCommandType.LocalActivity)
                {
                    LastActivity = DateTime.UtcNow;
                    res = CommandResult.Success;
                }
                else if (command.Command == OpsCommandType.UIReady)
                {
                    res = ProcessUIReady();
                }
                else if (command.Command == OpsCommandType.NextPagePanelEvent)
                {
                    // change page without invoking other command processing
                    return ProcessNextPanelPage(command);
                }
                else if (command.Command == OpsCommandType.SetCurrentPagePanelEvent)
                {
                    // change page without invoking other command processing
                    return ProcessCurrentPanelPage(command);
                }
                else if (command.Command == OpsCommandType.KdsControllerAutoActivated)
                {
                    // With a check open the message would interrupt it, so the command is queued
                    // and handled again later.
                    if (!m_OpsContext.CheckActive)
                    {
                        // Send the message to the RVC page area
                        ShowMessage(command.Data as ITranslatableString);
                    }
                    else
                    {
                        // Send the command after check close
                        QueueCommand(command);
                    }
                }
                else
                {
                    if (m_CommandStackTrace)
                    {
                        LogCallStack("ProcessCommand Stack Trace: " + command.ToStringForActivityLog() + NewLine);
                    }
                    // Background extensibility apps do not count as operator activity, so they
                    // leave LastActivity unchanged.
                    if (command.Command != OpsCommandType.RunBackgroundExtensibilityApp)
                        LastActivity = DateTime.UtcNow;

                    // log activity entry
                    OpsContext.AddActivityLog(OpsActivityLogEntry.Create(this, command), command);

                    res = TopCommandProcessor.ProcessCommand(command);
                }

                if (!IsInternalcommand(command.Command))
                {
                    if (!AutoTest.ProcessResult(command, res))
                    {
                        if (!AutoTest.SuppressErrorMessage)
                        {
                            ShowError(OpsText.EErrorIds.AutoTestCommandFailed);
                        }

                        if (AutoTest.CloseAppOnError)
                        {
                            CloseApplication();
                        }
                    }
                }

                // CheckExtCommand runs only after success, so extensibility handlers see only
                // completed commands.
                if (res.IsSuccess)
                {
                    CheckExtCommand(command);
                }

                if (command.Command == OpsCommandType.Refresh)
                {
                    OpsContext.RefreshAll();
                    ApplicationContext.StartingLongOperation();
                }

                if (command.Command != OpsCommandType.Timer || UpdateOccuredInTimer)
                {
                    // No page change while a popup page is set; popups are handled after the
                    // finally block and saved in popupStoredCommand.
                    if (res.IsSuccess //m_CommandProcessors.Count, possibly zero, indicates if command completed
                        && m_UIReady
                        && command.PopupPage <= 0)
                    {
                        // donot do a page change if condiment page triggers a menu item command, which allows popup
                        // to appear and when an item's condiment page opens, it should not change to the new page set in the item
                        // Note: The MenuItem Page command is also fired when a condiment grp page opens, causing the page error to appear
                        if (!(command.Data is MenuItemCommandData && ((MenuItemCommandData)command.Data).CondimentGroup!= 0))
                        {
                            if (_pageChangeAllowed)
                                UpdateCurrentPage(command.NextPage, command.NextPanel);
                        }
                    }
                }
            }
            catch (Exception ex) // catch all for "nice" error recovery - so you can send bug reports out.
            {
                // ommitted error parameters since we can't know what they were in a general tab 
                // processing stack
                OpsLogger.LogAlways(string.Format("OpsProcessor caught exception - command {0}",
                                                  command.ToStringForExceptionLogging()));
                OpsLogger.LogAlways("OpsProcessor: exception - " + ex);
                string commandString = command.ToStringForExceptionLogging();

                SendExceptionToEnterprise(ex, commandString);
                ShowException(commandString, ex);

                res = CommandResult.Failure;

                // log the current tab state so we can diagnose the path to the bug. 
                OpsContext.UpdateData(true);

                // if this is the initialize, then something pretty bad has happened.  
                // This is a design decision to terminate the app on startup if there is no good place
                // to react to the crash.
                if (command.Command == OpsCommandType.Initialize)
                {
                    StringBuilder message = new StringBuilder();
                    message.Append("Unable to load application");
                    message.Append(NewLine);
                    // errorReported is never set in this method, so this extra line is not added
                    // from this path.
                    if (errorReported)
                    {
                        message.Append(NewLine);
                        message.Append("User interface configuration error");
                    }
                    ApplicationContext.DisplayErrorPage(message.ToString(), ex);
                }
            }
            finally
            {
                if (command.Command != OpsCommandType.Timer || UpdateOccuredInTimer)
                {
                    // update the data
                    OpsContext.UpdateData(true);
                }

                // if we have a command log entry - finish it off with a time entry.
                if (commandLogEntry != null)
                {
                    // Elapsed milliseconds, for example start 1000 and end 1250 gives 250;
                    // FormatTime turns this into the Duration text that replaces "processing".
                    int ticks = Environment.TickCount - startTicks;
                    // ticks is in milliseconds, so micro is microseconds; any command taking 1 ms
                    // or more gives at least 1000, which passes both thresholds below.
                    var micro = ticks * 1000; // 1000 microseconds = 1 millisecond
                    // ConcernLevel starts where the entry left it and rises by one per threshold
                    // passed, so its final value is its start plus 0, 1 or 2.
                    if (micro >= 1)
                    {
                        commandLogEntry.ConcernLevel++;
                    }
                    if (micro >= 5)
                    {
                        commandLogEntry.ConcernLevel++;
                    }
                    commandLogEntry.Duration = OpsContext.CommandLogEntry.FormatTime(ticks);
                }

                // processorEntry is non-null here because every path that leaves it null returns
                // before the try block; this clears the flag set under the lock so the next Timer
                // on this processor can run.
                processorEntry.InTimer = false;

                if (command.Command == OpsCommandType.Initialize)
                {
                    Journal.LogPowerCycleJournal();
                }

                // Any failed command ends a running macro and shows the macro error.
                if (!res.IsSuccess)
                {
                    ResetMacro(true);
                }

                // Macro playback is driven by Timer commands: InitiateMacroCommand sets the timer
                // to 10 and each Timer runs the next step unless the top processor is closed.
                if (command.Command == OpsCommandType.Timer && m_MacroActive)
                {
                    bool continueMacro = true;
                    if (m_CommandProcessors.Count == 0)
                    {
                        OpsLogger.LogAlways(string.Format("Elmetor.Ops.OpsProcessor.DoProcessCommand could not process {0} because the command Processor stack is empty", command.ToStringForExceptionLogging()));
                        res = CommandResult.Success;
                    }
                    else
                    {
                        if (m_CommandProcessors.Peek().Closed)
                            continueMacro = false;
                        if (continueMacro)
                            ExecuteNextMacroCommand();
                    }

                }
            }
            if (res.IsSuccess)
            {
                // the 'popup' property of command do the page change as well... 
                if (command.PopupPage > 0)
                {
                    // Stash the command in the 'store' for later...
                    if (popupStoredCommand == null)
                    {
                        popupStoredCommand = command;
                    }
                    // HTML display needs the popup page in the page trail; its panel is recorded
                    // as null.
                    if (ApplicationContext.GetDisplayType() == DisplayType.HTML)
                    {
                        m_PageTrail.Add(command.PopupPage, null);
                    }
                    ApplicationContext.DisplayPopupPage(command.PopupPage, false);
                }
                else
                {
                    // Spec says move to the next page.
                    DoPageChangeIfDefined(command);
                }
            }

            return res;
        }
        
        /// <summary>
        /// Runs the page change that was held back while a popup was open. A stored command wins
        /// over a stored menu-item class, and the stored value is cleared even if the page change
        /// throws.
        /// </summary>
        internal void PopupDoPageChangeIfDefined()
        {
            if (popupStoredCommand != null)
            {
                try
                {
                    DoPageChangeIfDefined(popupStoredCommand);
                }
                finally
                {
                    popupStoredCommand = null;
                }
            }
            else if (popupStoredMiClass != null)
            {
                try
                {
                    GoToNextPage(popupStoredMiClass);
                }
                finally
                {
                    popupStoredMiClass = null;
                }
            }
        }

        private void DoPageChangeIfDefined(OpsCommand command)
        {
            if (command == null)
            {
                return;
            }
            // A page change is needed only when a next page number or a panel name is given; page
            // 0 with an empty panel means no change.
            if ((command.NextPage != 0)
                || !string.IsNullOrEmpty(command.NextPanel))
            {
                if (PageChangeAcceptable() && IsPageChangeValid(command))
                {
                    // donot do a page change if condiment page triggers a menu item command, which allows popup
                    // to appear and when an item's condiment page opens, it should not change to the new page set in the item
                    // Note: The MenuItem Page command is also fired when a condiment grp page opens, causing the page error to appear
                    if (!(command.Data is MenuItemCommandData && ((MenuItemCommandData)command.Data).CondimentGroup != 0))
                    {
                        GoToNextPage(command.NextPage, command.NextPanel, true, command);
                    }
                }
            }

        }

        private bool IsPageChangeValid(OpsCommand command)
        {
            if (command.Command == OpsCommandType.TenderMedia
                || command.Command == OpsCommandType.Payment)
            {
                // if an employee is NOT signed in (maybe a duplicate login error occurred)
                // the tendering page should NOT be displayed and shouldn't be allowed to tender any items
                if (EmplSession.EmployeeSignedIn == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// This commands changes to next panel page
        /// </summary>
        private CommandResult ProcessNextPanelPage(OpsCommand command)
        {
            m_PageTrail.Add(command.NextPage, command.NextPanel);
            return CommandResult.Success;
        }

        /// <summary>
        /// Function that processes the SetCurrentPagePanelEvent command
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private CommandResult ProcessCurrentPanelPage(OpsCommand command)
        {
            this.OpsContext.CurrentNavigationPanel = command.NextPanel;

            return CommandResult.Success;
        }

        /// <summary>
        /// This command is sent and expected when the UI is up and running.
        /// </summary>
        private CommandResult ProcessUIReady()
        {
            m_UIReady = true;

            if (CashManagementData.AllowCashManagmentOnCE == true)
            {
                this.CashManagementData.AllowCashManagmentOnCE = AskQuestion(OpsText.EPromptsIds.AllowCashManagementOnCE);
            }
            return CommandResult.Success;
        }

        private bool ProcessDirectCommandEntry(OpsCommand command)
        {
            // The SortedDictionary orders commands by their readable name. Line numbers shown in
            // the list and matched below come from the same key order, so the two loops must stay
            // in step. Two enum names giving the same readable text keep only the later value.
            SortedDictionary<string, OpsCommandType> stringOperations = new SortedDictionary<string, OpsCommandType>();

            // build the list of commands with more human friendly strings.
            foreach (OpsCommandType oc in CF.GetEnumValues(typeof(OpsCommandType)))
            {
                stringOperations[TranslatedText.FixifyName(oc.ToString())] = oc;
            }

            // show the list page, let the user pick.
            Elmetor.Ops.Input.SearchRequest request = new Elmetor.Ops.Input.SearchRequest();
            request.Init("Direct Command Entry", "Find command");

            int line = 1;
            foreach (string s in stringOperations.Keys)
            {
                request.Add(line++, new FixedString(s));
            }

            if (!RunRequest(request))
            {
                return false;
            }

            // found what they picked, now get the command
            int nlineNum = (int)request.SelectedEntry.Number;
            line = 1;
            foreach (string key in stringOperations.Keys)
            {
                if (line == nlineNum)
                {
                    command.Command = stringOperations[key];
                    break;
                }
                line++;
            }

            if (!OpsCommandManager.AttributesMapping.ContainsKey(command.Command))
            {
                ShowError("Cannot find attributes for this command: " + command.Command.ToString());
                return false;
            }

            OpsCommandAttributeAttribute oca = OpsCommandManager.AttributesMapping[command.Command];

            string converted;

            // get the number if needed
            if (!ProcessDirectCommandEntryAttribute(command.Command, oca, 1, "number", out converted, true))
            {
                return false;
            }

            if (converted != null)
            {
                // NumericRequest gives an int that was turned into text, so int.Parse gets a
                // number produced by IntValue.ToString.
                command.Number = int.Parse(converted);
            }

            // get the index if needed
            if (!ProcessDirectCommandEntryAttribute(command.Command, oca, 4, "index", out converted, true))
            {
                return false;
            }

            if (converted != null)
            {
                command.Index = int.Parse(converted);
            }

            // get the text if needed
            if (!ProcessDirectCommandEntryAttribute(command.Command, oca, 8, "arguments", out converted, false))
            {
                return false;
            }

            if (converted != null)
            {
                command.Arguments = converted;
            }

            return true;
        }

        private bool ProcessDirectCommandEntryAttribute(OpsCommandType oc, OpsCommandAttributeAttribute attrib, int mask, string field, out string result, bool numeric)
        {
            result = null;

            // Masks 1, 4 and 8 pick number, index and arguments. A field neither allowed nor
            // required is not asked for, leaving result null so the caller keeps the command's
            // value.
            if ((((int)attrib.AllowedField) & mask) == 0
               &&
                (((int)attrib.RequiredField) & mask) == 0)
            {
                return true;
            }

            string prompt = "Enter " + field + " for " + oc.ToString();
            if (numeric)
            {
                NumericRequest nr = new NumericRequest();
                nr.Init("", prompt);

                if (!RunRequest(nr))
                {
                    return false;
                }

                result = nr.IntValue.ToString();
            }
            else
            {
                AlphaRequest ar = new AlphaRequest();
                ar.Init("", prompt);

                // Cancelled
                if (!RunRequest(ar))
                {
                    return false;
                }

                result = ar.Value;
            }

            return true;
        }


        public CommandResult CheckServingPeriodValid()
        {
            bool sessionExpired = false;
            bool autoStartPassed = false;
            // A serving period counts as invalid only if periods are set up for this revenue
            // center. No periods means the check always passes.
            if (!CheckSession.CurrentServingPeriod.PeriodValid(ref sessionExpired, ref autoStartPassed)
                && DataStore.ReadServingPeriods(CurrentWsRvcId).Count > 0)
            {
                // Expiry or a passed auto-start needs the operator to confirm; any other invalid
                // state returns ServingPeriodMissing as a failure.
                if (sessionExpired || autoStartPassed)
                {
                    if (autoStartPassed)
                    {
                        if (AskQuestion(OpsText.EErrorIds.ServingPeriodAutoStartExpired, CheckSession.CurrentServingPeriod.Def.Name) == false)
                        {
                            return CommandResult.Cancelled;
                        }
                    }
                    else
                    {
                        if (AskQuestion(OpsText.EErrorIds.ServingPeriodSessionExpired, CheckSession.CurrentServingPeriod.Def.Name) == false)
                        {
                            return CommandResult.Cancelled;
                        }
                    }
                    return CommandResult.Success;
                }
                else
                {
                    return new CommandResult(OpsText.EErrorIds.ServingPeriodMissing);
                }
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Initiates a macro and runs its first command.
        /// </summary>
        public CommandResult InitiateMacroCommand(OpsCommand command)
        {
            // Only one macro runs at a time; a nested macro command is refused.
            if (m_MacroActive)
            {
                return new CommandResult(OpsText.EErrorIds.MacroActive);
            }

            m_MacroCommandList = command.Data as IList<OpsCommand>;

            if (m_MacroCommandList == null)
            {
                return new CommandResult(OpsText.EErrorIds.InvalidMacro);
            }

            // The faster timer drives the macro steps until ResetMacro sets the frequency back to
            // 0.
            ApplicationContext.SetTimerFrequency(10);
            m_MacroActive = true;
            m_MacroPaused = false;
            m_NextMacroCommand = 0;
            ExecuteNextMacroCommand();
            return CommandResult.Success;
        }

        private void ExecuteNextMacroCommand()
        {
            if (m_MacroActive == false || m_MacroPaused == true || m_MacroWaitingForInput == true)
            {
                return;
            }

            if (m_NextMacroCommand >= m_MacroCommandList.Count)
            {
                ResetMacro(false);
                return;
            }

            // m_NextMacroCommand always points at the next unsent step. For example, a list of 3
            // after the first step holds 1.
            OpsCommand command = m_MacroCommandList[m_NextMacroCommand++];

            List<OpsCommand> macroData = new List<OpsCommand>();
            
            macroData.Add(command);

            // Consecutive AsciiData steps are sent together in one pass. With steps [Ascii, Ascii,
            // Key], one call sends both Ascii steps and leaves the index at 2.
            if (command.Command == OpsCommandType.AsciiData)
            {
                // special case - pack string(s) together
                while (m_NextMacroCommand < m_MacroCommandList.Count)
                {
                    if (m_MacroCommandList[m_NextMacroCommand].Command != OpsCommandType.AsciiData)
                    {
                        break;
                    }
                    
                    macroData.Add(m_MacroCommandList[m_NextMacroCommand]);
                    m_NextMacroCommand++;
                   
                }

                command.Data = new MacroText();
            }

            // The last step resets the macro before it runs, which makes m_MacroActive false, so a
            // failure in that step does not show the macro error.
            if (m_NextMacroCommand >= m_MacroCommandList.Count)
            {
                ResetMacro(false);
            }

            // DialogWaitForInput pauses playback until m_MacroWaitingForInput is cleared; the step
            // is consumed but never processed.
            if (command.Command == OpsCommandType.DialogWaitForInput)
            {
                m_MacroWaitingForInput = true;
            }
            else
            {
                foreach (OpsCommand commandInstance in macroData)
                {
                    CommandResult result = ProcessCommand(commandInstance);
                    if (m_MacroActive && !result.IsSuccess)
                    {
                        // if there is asynchronous processing active on the command this can be reversed before we get here.
                        // because an 'error' command will have displayed in the error frame, perhaps too fast to see, do 
                        // a 'full reset' with error.  Reseting the macro with false here causes the macro processing to hang
                        // waiting for something from purchase controller.
                        ResetMacro(true);
                        return;
                    }
                }
            }
        }

        private void ResetMacro(bool failure)
        {
            if (failure && m_MacroActive)
            {
                // The failed step is the one just taken, so the index goes back one. The error
                // text still shows the 1-based position, m_NextMacroCommand.
                int commandIndex = m_NextMacroCommand - 1;
                string commandText = null;
                if (commandIndex >= 0 && commandIndex < m_MacroCommandList.Count)
                {
                    commandText = m_MacroCommandList[commandIndex].Command.ToString();
                }
                else
                {
                    commandText = "?";
                }
                commandText = TranslatedText.FixifyName(commandText);
                // Cleared before ShowError so any commands run while the error is shown do not
                // step the macro or report a failure again.
                m_MacroActive = false;
                String errorText = String.Format(GetOpsText(OpsText.EErrorIds.MacroCommandFailed), commandText, m_NextMacroCommand);
                ShowError(errorText);
            }
            ApplicationContext.SetTimerFrequency(0);
            m_MacroActive = false;
            m_MacroPaused = false;
            m_MacroCommandList = null;
        }

        private void PauseMacro()
        {
            m_MacroPaused = true;
        }

        private void UnpauseMacro()
        {
            m_MacroPaused = false;
        }

        private void SendExceptionToEnterprise(Exception ex, string comment)
        {
            SendExceptionToEnterprise(ex, comment, null, "OPS Exception");
        }

        private void SendExceptionToEnterprise(Exception ex, string comment, string header, string description)
        {
            // Sending to the central service log is on unless the setting
            // "ServiceLog.AlwaysSendExceptions" turns it off.
            if (EGatewayEnvironment.Instance.GetBoolConfigValue("ServiceLog.AlwaysSendExceptions", true))
            {

                // A failure while posting is only written to the local log, so reporting an
                // exception never throws out of the command's catch block.
                try
                {
                    StringBuilder sb = new StringBuilder();
                    if (header != null)
                    {
                        sb.Append(header);
                    }

                    String exceptionMsg = ExceptionFormatter.Format(ex);

                    sb.Append(exceptionMsg);

                    ServiceLogEntry serviceLogEntry = ServiceLogPoster.Allocate(description, false, false, comment, sb.ToString());
                    ServiceLogEntryGenerator.AddEntryType(this, serviceLogEntry, ServiceLogType.CommandLog, m_ExceptionCommandLogCount, null);
                    ServiceLogSubmitStatus result = ServiceLogPoster.Post(serviceLogEntry);

                    if (result != ServiceLogSubmitStatus.Success)
                    {
                        OpsLogger.LogAlways("Exception unable to be posted: " + result.ToString());
                    }
                }
                catch (Exception exx)
                {
                    OpsLogger.LogAlways("Exception in posting an exception to service log: " + exx.Message);
                }
            }
        }

        internal void LogException(Exception ex, string title)
        {
            LogException(ex, title, true);
        }

        internal void LogException(Exception ex, string title, bool sendToEnterprise)
        {
            OpsLogger.LogAlways(String.Format("OpsProcessor.LogException - {0} - {1}", title, ex));
            if (sendToEnterprise)
            {
                SendExceptionToEnterprise(ex, title);
            }
        }

        internal void QueueCommand(OpsCommand command)
        {
            if (command != null)
            {
                lock (m_QueuedCommands)
                {
                    m_QueuedCommands.Enqueue(command);
                }
            }
        }

        private bool IsInternalcommand(OpsCommandType command)
        {
            // Built once on first use by finding enum fields marked
            // InternalOpsCommandTypeAttribute. Adding the attribute to an enum value changes
            // logging, playback and AutoTest handling for that command.
            if (m_InternalCommands == null)
            {
                m_InternalCommands = new UniqueSet<OpsCommandType>();
                Type en = typeof(OpsCommandType);
                Type und = Enum.GetUnderlyingType(en);

                FieldInfo[] finfo = en.GetFields(BindingFlags.Public
                    | BindingFlags.Static | BindingFlags.GetField);

                foreach (FieldInfo cfieldInfo in finfo)
                {
                    OpsCommandType commandOfInterest = (OpsCommandType)cfieldInfo.GetValue(null);
                    object[] attrs = cfieldInfo.GetCustomAttributes(true);
                    foreach (object attr in attrs)
                    {
                        if (attr is InternalOpsCommandTypeAttribute)
                        {
                            m_InternalCommands.Add(commandOfInterest);
                        }
                    }
                }
            }

            return (m_InternalCommands.Contains(command));
        }

        private void LogCallStack(string message)
        {
            StackTrace trace = new StackTrace(true);
            var stack = trace.GetFrames();
            // Starts at frame 1 to skip LogCallStack itself, reads at most 9 frames, and stops at
            // the first frame with no line information.
            for (int i = 1; i < Math.Min(10, stack.Length); i++)
            {
                if (stack[i].GetFileLineNumber() == 0) break;
                message += stack[i].ToString();
            }
            OpsLogger.LogAlways(message);
        }

        private CommandResult CheckExtCommandPreview(OpsCommand command)
        {
            if (!OkToRunExtCommand(command))
            {
                return CommandResult.Success;
            }

            try
            {
                // m_InExtCommand blocks re-entry: commands run by extensibility handlers during
                // the event are not raised again to those handlers.
                m_InExtCommand = true;

                // Cancellable event
                OpsCommandPreviewEventArgs cancelledArgs = new OpsCommandPreviewEventArgs(command);
                if (command.Command == OpsCommandType.AsciiData)
                {
                    cancelledArgs.SetAsciiDataEvent();
                }

                // The event is cancelled if RaiseEvent returns false or a handler sets Cancelled;
                // either returns Cancelled and the command is not run.
                if (!RaiseEvent(this, cancelledArgs) || cancelledArgs.Cancelled)
                {
                    return CommandResult.Cancelled;
                }
            }
            finally
            {
                m_InExtCommand = false;
            }

            return CommandResult.Success;
        }

        private void CheckExtCommand(OpsCommand command)
        {
            if (!OkToRunExtCommand(command))
            {
                return;
            }

            try
            {
                m_InExtCommand = true;

                OpsCommandEventArgs commandArgs = new OpsCommandEventArgs(command);
                if (command.Command == OpsCommandType.AsciiData)
                {
                    commandArgs.SetAsciiDataEvent();
                }

                RaiseEvent(this, commandArgs);
            }
            finally
            {
                m_InExtCommand = false;
            }
        }

        private bool OkToRunExtCommand(OpsCommand command)
        {
            // Timer, event, card swipe and extensibility-launch commands never go to extensibility
            // handlers, so handlers are not called for frequent internal traffic or recursive app
            // starts.
            if (m_InExtCommand
                || command.Command == OpsCommandType.Timer
                || command.Command == OpsCommandType.EventNotify
                || command.Command == OpsCommandType.MagCard
                || command.Command == OpsCommandType.ExtensibilityCommand
                || command.Command == OpsCommandType.RunExtensibilityAppFromFile
                || command.Command == OpsCommandType.RunExtensibilityApp)
            {
                return false;
            }
            return true;
        }

        internal bool RaisePreviewEvents(EventMonitorArgs args)
        {
            //if waste is active, then don't check for preview / sim scripts
            if(CheckSession != null && CheckSession.GuestCheck.IsWasteActive)
            {
                OpsContext.UpdateData();
                return true;
            }

            // Script handlers are asked first; a cancel there stops the event before SIM scripts
            // run.
            if (!RaiseEvent(args))
            {
                OpsLogger.LogAlways(args.Description + " Cancelled by Script");
                return false;
            }

            if (!RaiseSimEvent(args))
            {
                OpsLogger.LogAlways(args.Description + " Cancelled by SIM Script");
                return false;
            }

            return true;
        }

        internal void RaiseEvents(EventMonitorArgs args)
        {
            StopwatchExtensions.TimeThisActivity(() => { RaiseEvent(args); });
            StopwatchExtensions.TimeThisActivity(() => { RaiseSimEvent(args); });
        }

        public bool RaiseEvent(EventMonitorArgs args)
        {
            return RaiseEvent(this, args);
        }
    }
}
