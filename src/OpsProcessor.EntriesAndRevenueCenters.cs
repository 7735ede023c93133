using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using Elmetor.EGateway;
using Elmetor.EGatewayHandlerUtils;
using Elmetor.Engage.Hosting;
using Elmetor.Les.PosDevices;
using Elmetor.LES.EGateway;
using Elmetor.PosCore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.Commands;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Printing;
using Elmetor.PosCore.Text;
using Elmetor.Ops;
using Elmetor.Ops.CommandHandlers;
using Elmetor.Ops.Hardware;
using Elmetor.Ops.Input;
using Elmetor.Ops.State;
using Elmetor.Portability.Independent;
using Elmetor.Analytics;
using Elmetor.Analytics.Events;
using Elmetor.TotalsPosting;
using SimphonyUtilities.Common;

using POSCOMMON = Elmetor.PosCore;
using COMMANDMODULE = Elmetor.PosCore.Extensibility.Commands.CommandModule;
using Elmetor.LES.MWS.Utils;
using EventService = Elmetor.Analytics.Events.EventService;

namespace Elmetor.Ops
{
    /// <summary>
    /// Highest level for business functionality
    /// </summary>
    internal partial class OpsProcessor : IOpsProcessor, IPrintStateProvider, IHostApplication
    {

        internal int GetSeatNumberFromUser(KeyboardData keyboardData)
        {
            CheckSession checkSession = CheckSession;
            int seatNumber = 0;
            // When a seat is required the minimum is 1, otherwise 0 is accepted. Seats range up to
            // 64.
            int seatRequired = checkSession.EmplSession.Operator.SeatReqd ? 1 : 0;

            // Get the seat number from the keyboard or from the user.
            if (GetNumberFromKeyboardAreaOrUser(OpsText.ETitlesIds.Seat, OpsText.EPromptsIds.SeatNumberPrompted,
                                                keyboardData, seatRequired, 64, out seatNumber))
            {
                return seatNumber;
            }

            // Cancelling the seat prompt aborts the whole command through this exception, not
            // through a return value.
            throw new Elmetor.Ops.CommandHandlers.CommandResultException(CommandResult.Cancelled);
        }
        /// <summary>
        /// Gets the table number (object number) from the keyboard or by prompting the user. 
        /// </summary>
        /// <param name="tableNumber">The table number (Object number).</param>
        /// <param name="diningTable"></param>
        /// <param name="title">Title of the menu item.</param>
        /// <param name="prompt">Prompt text in the keyboard area. Use null if you do not want the default prompt displayed in the list entry view.</param>
        /// <param name="keyboardData">The keyboard input.</param>
        /// <returns> Returns the dining table. </returns>
        internal bool GetTableNumber(out int tableNumber, out DbDiningTable diningTable, Enum title,
                                     Enum prompt, KeyboardData keyboardData)
        {
            tableNumber = 0;
            diningTable = null;
            // This also returns false when a number was entered but no table exists for it in the
            // workstation's revenue centre.
            if (GetTableNumber(out tableNumber, title, prompt, keyboardData))
            {
                diningTable = DataStore.ReadDiningTableByNum((int)CurrentWsRvcId, tableNumber);
            }
            return diningTable != null;
        }
        /// <summary>
        /// Gets the table number (object number) from the keyboard or by prompting the user. 
        /// </summary>
        /// <param name="tableNumber">The table number (Object number).</param>
        /// <param name="title">Title of the menu item.</param>
        /// <param name="prompt">Prompt text in the keyboard area. Use null if you do not want the default prompt displayed in the list entry view.</param>
        /// <param name="keyboardData">The keyboard input.</param>
        /// <param name="tableRvcId">The revenue center the table is in, where not the transaction's (add/transfer from another one).</param>
        internal bool GetTableNumber(out int tableNumber, Enum title, Enum prompt, KeyboardData keyboardData, int tableRvcId = 0)
        {
            CheckSession checkSession = CheckSession;
            DataStoreClient dsc = DataStore;
            string tableName;
            DbDiningTable diningTable;
            int rvcId = tableRvcId != 0 ? tableRvcId : (int)checkSession.TransState.RvcId;

            // The loop keeps prompting until a valid table is found or the user cancels. The
            // keyboard data is cleared on the first read, so every retry prompts the user.
            for (; ; )
            {
                // Two cases here: first get the table number if the config is set to always use the object number.
                // This means we go directly to get the table number as opposed to the table name ...
                if (checkSession.RvcParm.General.UseTblObjNum)
                {
                    // Table object numbers must lie between 1 and 999999999.
                    if (!GetNumberFromKeyboardAreaOrUser(title, prompt, keyboardData, 1, 999999999, out tableNumber))
                    {
                        return false;
                    }
                    if (dsc.ReadDiningTableByNum(rvcId, tableNumber) == null)
                    {
                        ShowError(OpsText.EErrorIds.DiningTableNotFound);
                        continue;
                    }
                    return true;
                }
                // ... or else find the table by name.
                else
                {
                    // By name, the number is taken from the matched table after the loop.
                    tableNumber = 0;
                    if (!GetStringFromKeyboardAreaOrUser(title, prompt, keyboardData, out tableName))
                    {
                        return false;
                    }
                    if (Elmetor.PosCore.Common.StringUtils.IsEmpty(tableName))
                    {
                        ShowError(OpsText.EErrorIds.InvalidTableName);
                        continue;
                    }
                    diningTable = dsc.ReadDiningTableByName(tableName, rvcId, CurrentLangId);
                    if (diningTable == null)
                    {
                        ShowError(OpsText.EErrorIds.DiningTableNotFound);
                        continue;
                    }
                    break;
                }
            }
            tableNumber = diningTable.ObjectNumber;
            return true;
        }
        /// <summary>
        /// Prompts the user to select an item from the list.
        /// </summary>
        /// <typeparam name="T">Any class that matches the db record struct of ObjectNumber and Name.</typeparam>
        /// <param name="list">List of items to select from.</param>
        /// <param name="title">Title of the calling function.</param>
        /// <param name="prompt">Error displayed if no items are in list.</param>
        /// <param name="displayListWhenSingleItem">Set to false if you always want to return the first item in list without prompting user.</param>
        /// <param name="selectedObject">The selected item.</param>
        /// <returns>The result of the command (Success, failure, Cancelled, etc.).</returns>
        internal CommandResult GetSelectionFromList<T>(IList<T> list, OpsText.ETitlesIds title, OpsText.EPromptsIds prompt, bool displayListWhenSingleItem, out T selectedObject)
            where T : DbRecordBase
        {
            selectedObject = default(T);
            CommandResult commandResult = CommandResult.Success;

            // If nothing to choose from, just return
            if (list.Count == 0)
            {
                // An empty list always cancels, whatever displayListWhenSingleItem is set to.
                return CommandResult.Cancelled;
            }
            // If only one item to choose from return that item.
            if (!displayListWhenSingleItem && list.Count == 1)
            {
                selectedObject = list[0];
                return CommandResult.Success;
            }
            // Else run the list request.
            SelectionRequest listRequest = new SelectionRequest();
            listRequest.Init(Text, title, prompt);
            int itemNumber = 1;
            foreach (T dbo in list)
            {
                // Entries are numbered from 1 in list order, and line 243 maps the selected number
                // back by subtracting 1.
                listRequest.Add(itemNumber++, dbo.GetName());
            }
            if (RunRequest(listRequest) && listRequest.SelectedEntry != null)
            {
                int index = (int)listRequest.SelectedEntry.Number - 1; // Request input is 1 based.
                selectedObject = list[index];
            }
            else
            {
                commandResult = CommandResult.Cancelled;
            }
            return commandResult;
        }
        /// <summary>
        /// Gets the first number out of the keyboard area.  If there is none there, it returns
        /// the result of GetNumberFromUser.
        /// </summary>
        internal bool GetNumberFromKeyboardAreaOrUser(Enum title, Enum prompt, KeyboardData keyboardData, int min, int max, out int result)
        {
            result = 0;
            // A null or empty keyboard buffer goes straight to the prompt. An invalid or
            // out-of-range value is cleared, its error shown, and the user is then prompted.
            if (keyboardData != null && !keyboardData.IsEmpty)
            {
                if (keyboardData.Read(out result, min, max, OpsNumberFormatInfo))
                {
                    keyboardData.Clear();
                    return true;
                }

                keyboardData.Clear();
                ShowError(keyboardData.LastReadResult);
            }
            return GetNumberFromUser(title, prompt, min, max, null, out result);
        }
        /// <summary>
        /// Gets a string from the keyboard area or from user.
        /// </summary>
        /// <param name="title">Title of the base view.</param>
        /// <param name="prompt">Prompt to display for next view.</param>
        /// <param name="keyboardData">The keyboard data.</param>
        /// <param name="data">Keyboard data or string returned.</param>
        protected bool GetStringFromKeyboardAreaOrUser(Enum title, Enum prompt, KeyboardData keyboardData, out string data)
        {
            data = string.Empty;
            // keyboardData must not be null here. Any text in the buffer is accepted as is,
            // including text the caller may reject later.
            if (!keyboardData.IsEmpty)
            {
                data = keyboardData.Text;
                keyboardData.Clear();
                return true;
            }

            return GetStringFromUser(title, prompt, false, out data);
        }
        /// <summary>
        /// Prompts the user to enter in a string in the alpha request.
        /// </summary>
        internal CommandResult GetReferenceEntry(Enum title, ITranslatableString text, out string reference)
        {
            AlphaRequest alphaRequest = new AlphaRequest();
            alphaRequest.Init(Text, title, OpsText.EPromptsIds.EnterInformation, text);

            return GetReferenceEntryInternal(alphaRequest, out reference, true);
        }
        /// <summary>
        /// Prompts the user to enter in a string in the alpha request.   Allow for an override of the default Formatting.
        /// </summary>
        internal CommandResult GetReferenceEntry(Enum title, Enum text, out string reference)
        {
            return GetReferenceEntry(title, OpsText.EPromptsIds.EnterInformation, text, out reference, true);
        }
        /// <summary>
        /// Prompts the user to enter in a string in the alpha request.   Allow for an override of the default Formatting.
        /// </summary>
        internal CommandResult GetReferenceEntry(Enum title, Enum formatText, Enum text, out string reference, bool allowBlankReference)
        {
            AlphaRequest alphaRequest = new AlphaRequest();
            if (formatText != null)
            {
                alphaRequest.Init(Text, title, formatText, text);
            }
            else
            {
                alphaRequest.Init(Text, title, text);
            }

            return GetReferenceEntryInternal(alphaRequest, out reference, allowBlankReference);
        }
        /// <summary>
        /// Prompts the user to enter in a string in the alpha request.
        /// </summary>
        internal CommandResult GetReferenceEntry(Enum title, ITranslatableString titleParameter, Enum prompt, out string reference)
        {
            AlphaRequest alphaRequest = new AlphaRequest();
            alphaRequest.Init(Text, title, prompt);
            alphaRequest.Title = new TranslatableFormatter(title, Text, titleParameter);

            return GetReferenceEntryInternal(alphaRequest, out reference, false);
        }
        /// <summary>
        /// Prompts the user to enter in a string in the alpha request.
        /// </summary>
        internal CommandResult GetFormattedEntry(Enum title, Enum text, Enum displayedFormat, string initialValue, out string reference, bool isNoteField)
        {
            FormattedRequest formattedRequest = new FormattedRequest();
            formattedRequest.InitialValue = initialValue;
            formattedRequest.DisplayedFormat = OpsContext.OpsTranslatedText.GetString(displayedFormat);
            formattedRequest.IsNoteField = isNoteField;
            formattedRequest.Init(Text, title, OpsText.EPromptsIds.EnterInformation, text);

            return GetFormattedEntryInternal(formattedRequest, out reference);
        }
        /// <summary>
        /// Prompts the user to enter in a string in the alpha request.
        /// </summary>
        internal CommandResult GetReferenceEntry(Enum title, DbStringEntry name, int maxLength, out string reference)
        {
            AlphaRequest alphaRequest = new AlphaRequest();
            alphaRequest.Init(Text, title, OpsText.EPromptsIds.EnterInformation, name);
            alphaRequest.MaxLength = maxLength;
            return GetReferenceEntryInternal(alphaRequest, out reference, true);
        }
        private CommandResult GetReferenceEntryInternal(AlphaRequest request, out string reference, bool allowBlankReference)
        {
            reference = string.Empty;
            for (; ; )
            {
                if (!RunRequest(request))
                {
                    return CommandResult.Cancelled;
                }
                reference = request.Value;
                // When blank references are not allowed, an empty entry shows an error and prompts
                // again until a value is entered or the user cancels.
                if (allowBlankReference || !string.IsNullOrEmpty(reference))
                {
                    break;
                }
                ShowError(OpsText.EErrorIds.ReferenceReqd);
            }
            return CommandResult.Success;
        }
        private CommandResult GetFormattedEntryInternal(FormattedRequest request, out string reference)
        {
            reference = string.Empty;

            if (!RunRequest(request))
            {
                return CommandResult.Cancelled;
            }

            reference = request.Value;

            return CommandResult.Success;
        }
        /// <summary>
        /// Ask to popup the operator after transaction is complete
        /// </summary>
        internal void OptionallyPopUpOperatorAfterTransaction(OpsSignOutPreviewEventArgs.SignOutEventRaisedFrom opsSignOutEventRaisedFrom)
        {
            OptionallyPopUpOperatorAfterTransaction(opsSignOutEventRaisedFrom, 0);
        }
        internal void OptionallyPopUpOperatorAfterTransaction(OpsSignOutPreviewEventArgs.SignOutEventRaisedFrom opsSignOutEventRaisedFrom, int tenderMediaObjectNumber)
        {
            // Nothing happens unless the employee may pop out. The revenue centre is restored
            // before sign-out, so the next operator starts in the workstation's own centre.
            if (IsEmployeeReadyToPopOut())
            {
                PopupRevenueCenterIfNecessary();
                if (PopupOperatorSignedIn())
                {
                    // Only popup operators are signed out here; the tender media number is passed
                    // to the sign-out for its event.
                    Elmetor.Ops.CommandHandlers.SignOut.SignOutSupport(this, EmplSession.Employee.EmployeeID, tenderMediaObjectNumber, opsSignOutEventRaisedFrom);
                }
            }
        }
        /// <summary>
        /// Changes the RVC if necessary.
        /// </summary>
        internal void PopupRevenueCenterIfNecessary()
        {
            // The saved centre is applied once and then reset, so a later call does nothing until
            // SetPopUpTransactionRevenueCenter saves one again.
            if (PopupRvcId.Valid && (PopupRvcId != CurrentWsRvcId))
            {
                ChangeActiveRvc(PopupRvcId, false);
                PopupRvcId = default(DbKey.RevCtrID);
            }
        }
        /// <summary>
        /// Update OCB Basket values(send OCB message)
        /// </summary>
        /// <param name="onTender">On Tender mode?</param>
        /// <param name="bClearWithDelay">Clear OCB with Delay</param>
        internal void SendOCBMessage(bool onTender, bool bClearWithDelay)
        {
            OCB.UpdateData(this, onTender, bClearWithDelay);
        }

        internal void UpdatePCDWithAmount(decimal totalDue)
        {
            if (isClear)
            {
                handle.Set();
                Elmetor.LES.MWS.SystemServices.Jobs.JobProcessor.CancelJob(Clearjob.ClearJobItem);
            }
            // A pending clear job holds the handle, so the handle is released and the queued clear
            // job cancelled first. Otherwise the wait below would block behind the clear job, and
            // the clear could wipe the amount about to be sent.
            handle.WaitOne();
            // The list is shared with the queued display jobs, so it is only rewritten while this
            // thread holds the handle. It is set again right after, before the job that reads it
            // is queued.
            lstPCDData.Clear();
            lstPCDData.Add(totalDue);
            handle.Set();
            CreateSetPCDJob job = new CreateSetPCDJob(this, handle, 0,
                               10000, lstPCDData, totalDue);
            LES.MWS.SystemServices.Jobs.JobQueueItem jobItem = Elmetor.LES.MWS.SystemServices.Jobs.JobProcessor.QueueJob(job);
            job.JobItem = jobItem;
        }
        internal void ClearPCD()
        {
            // The flag is raised before waiting so that a later UpdatePCDWithAmount knows a clear
            // job may be queued and must be cancelled before a new amount goes out.
            isClear = true;
            // The handle is not set again here; the clear job receives it and is left to release
            // it when it runs.
            handle.WaitOne();
            lstPCDData.Clear();
            Clearjob = new CreateClearPCDJob(this, handle, PPSDelay);
            Elmetor.LES.MWS.SystemServices.Jobs.JobQueueItem jobItem = Elmetor.LES.MWS.SystemServices.Jobs.JobProcessor.QueueJob(Clearjob);
            // The queued item is kept on the job so that UpdatePCDWithAmount can cancel it by
            // reference.
            Clearjob.ClearJobItem = jobItem;
        }

        internal bool CheckInactivityTimeoutExpired()
        {
            if (UwsDef.InactivityTimeout == 0)
            {
                return false;
            }
            // Zero disables the timeout, and the value is in seconds. With 300, inactivity of 301
            // s returns true, while exactly 300 s returns false.
            return (DateTime.UtcNow - LastActivity).TotalSeconds > UwsDef.InactivityTimeout;
        }

        internal bool ShouldDoAutoSignOut()
        {
            if (!IsAutoSignOutCurrentlyEnabled())
                return false;

            // Once the sticky flag has been set, sign-out proceeds even if recent activity has
            // since reset LastActivity.
            if (AutoSignOutTimeExpiredStickyFlag)
                return true;

            // PopUpTimeout is in seconds. Zero never reaches this line because
            // IsAutoSignOutCurrentlyEnabled already returned false for it.
            return (DateTime.UtcNow - LastActivity).TotalSeconds > CheckSession.RvcParm.Confirm.PopUpTimeout;
        }

        /// <summary>
        /// Returns true if employee with popup or staydown this is ready to popup, false otherwise.
        /// </summary>
        internal bool IsAutoSignOutCurrentlyEnabled()
        {
            // The null checks come first because every later check dereferences these objects. A
            // null is logged and treated as sign-out disabled rather than allowed to throw on the
            // timer path.
            if (CheckSession == null)
            {
                OpsLogger.LogAlways("IsAutoSignOutCurrentlyEnabled CheckSession is NULL!!!");
                return false;
            }
            if (TransactionState == null)
            {
                OpsLogger.LogAlways("IsAutoSignOutCurrentlyEnabled TransactionState is NULL!!!");
                return false;
            }
            if (UwsDef == null)
            {
                OpsLogger.LogAlways("IsAutoSignOutCurrentlyEnabled UwsDef is NULL!!!");
                return false;
            }
            if (UwsDef.NoAutoSignoff)
            {
                return false;
            }
            if (CheckSession.RvcParm.Confirm.PopUpTimeout == 0)
            {
                return false;
            }
            if (!IsEmployeeReadyToPopOut())
            {
                return false;
            }
            // Auto sign-out applies only to popup or staydown operators. Both helpers return true
            // when no operator is active.
            if (!PopupOperatorSignedIn() && !StaydownOperatorSignedIn())
            {
                return false;
            }
            // While the EMC widget is open the operator is never signed out automatically.
            if (IsEmcWidgetInUse)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Checks popup operator signed in.
        /// </summary>
        internal bool PopupOperatorSignedIn()
        {
            // Check to see if this is a popup operator (standard case)
            if (EmplSession.OperatorActive)
            {
                if (!EmplSession.Operator.PopUp)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Checks staydown operator signed in.
        /// </summary>
        internal bool StaydownOperatorSignedIn()
        {
            // Check to see if this is a staydown operator (trainer)
            if (EmplSession.OperatorActive)
            {
                // A staydown operator here is one that is not popup but has auto sign-out set. Any
                // other non-popup operator returns false.
                if (!EmplSession.Operator.PopUp && !EmplSession.Operator.AutoSignout)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Checks whether employee signed in and is ready to popout or not.
        /// </summary>
        internal bool IsEmployeeReadyToPopOut()
        {            
            if (!EmplSession.EmployeeSignedIn)
            {
                return false;
            }            
            if (EmplSession.Operator == null)
            {
                return false;
            }
            // An open check blocks pop-out unless suspend/resume or follow-me is enabled, since
            // otherwise the check could not be picked up again after sign-out.
            if (CheckSession.GuestCheck.CheckTransactionIsActive && !CheckSession.RvcParm.General.EnableSuspendResume && !CheckSession.RvcParm.General.EnableFollowMe)
            {
                return false;
            }
            if (CheckSession.GuestCheck.CheckTransactionIsActive)
            {
                // Seat filtering on an open check also blocks pop-out, whether it is active now or
                // was active earlier.
                if (CheckSession.GuestCheck.FilteringActive || CheckSession.GuestCheck.WasSeatFilterActive)
                {
                    return false;
                }
            }
            if (CheckSession.OrderChainingActive)
            {
                return false;
            }
            // Send-and-stay keeps the operator on the open check, so it blocks pop-out.
            if (CheckSession.GuestCheck.CheckTransactionIsActive && CheckSession.GuestCheck.IsSendAndStay)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        ///    This method is called by the BCU and POS Scanners to insert the scanned text into 
        ///    the Operator Processor's queue as an AsciiData event.
        /// </summary>
        /// <param name="text">The text to be set into the Keyboard Buffer.</param>
        internal void SetKeyboardBuffer(string text)
        {
            // Re-STimulate a keyboard Event //
            OpsCommand opsCommand = new OpsCommand();
            opsCommand.Command = OpsCommandType.AsciiData;
            opsCommand.Text = text;

            // Get the current CommandProcessor
            ICommandProcessor cp = TopCommandProcessor;
            // Scanned text is dropped and logged when no command processor is active.
            if (cp != null)
            {
                cp.ProcessCommand(opsCommand);
            }
            else
            {
                OpsLogger.LogAlways(String.Format("Elmetor.Ops.OpsProcessor.SetKeyboardBuffer could not process {0} because the command Processor stack is empty",
                                                 opsCommand.ToStringForExceptionLogging()));
            }
        }
        /// <summary>
        /// Gets the command processor on top of the stack, or null if the stack is empty.
        /// </summary>
        internal ICommandProcessor TopCommandProcessor
        {
            get
            {
                // The stack may be empty, for example before the first processor is pushed;
                // callers must handle null.
                if (m_CommandProcessors.Count > 0)
                {
                    return m_CommandProcessors.Peek().CommandProcessor;
                }
                return null;
            }
        }
        internal void Sleep(int mSeconds)
        {
            Thread.Sleep(mSeconds);
        }
        /// <summary>
        /// Calls ClearCaches passing in prompting the user (true).
        /// </summary>
        internal void ClearCaches()
        {
            ClearCaches(true);
        }
        /// <summary>
        /// Clears the caches.
        /// </summary>
        /// <param name="prompt">if set to <c>true</c> the prompt will ask if you want to clear the cache.</param>
        internal void ClearCaches(bool prompt)
        {
            if (prompt)
            {
                if (AskQuestion(OpsText.EOpsProcessorPromptsIds.AreYouSureClearCaches))
                {
                    List<String> alreadyClearedBDSList = new List<String>();
                    // The same list is passed to the data store and then the client context,
                    // collecting the cache names that are shown to the user afterwards.
                    DataStore.ClearCaches(alreadyClearedBDSList);

                    // Clear the client caches
                    ApplicationContext.ClearCaches(alreadyClearedBDSList);

                    String cachesCleared = new TransTextString(OpsText.EOpsProcessorPromptsIds.CachesCleared, Text).ToString();
                    ShowTextList(cachesCleared, alreadyClearedBDSList);
                }
            }
            else
            {
                // Without a prompt, caches are cleared silently and no names are collected.
                DataStore.ClearCaches(null);
                ApplicationContext.ClearCaches(null);
            }
            //seed with rvc id list
            foreach (DbKey.RevCtrID rvcid in DataStore.RvcIdList)
            {
                DataStore.SeedMasterDefCache((int)rvcid);
            }
        }
        /// <summary>
        /// Clears the engine caches.
        /// </summary>
        internal void ClearBDSCaches()
        {
            if (AskQuestion(OpsText.EOpsProcessorPromptsIds.AreYouSureClearEngineCaches))
            {

                DataStore.ClearBinaryDataSets();

                ShowMessage(OpsText.EOpsProcessorPromptsIds.EngineCachesCleared);
            }
        }
        /// <summary>
        /// Checks whether the CAPS process has closed the specified check already.
        /// </summary>
        internal void CheckHasClosed(string guid)
        {
            m_OpsContext.CheckHasClosed(guid);
        }
        internal CheckSummaryData GetCheckSummaryData(int wsdId, CGwCheckSummary summary, DateTimeLocalTimeCache dtCache)
        {
            CheckSummaryData data = new CheckSummaryData(wsdId, summary, DataStore, CheckSession.BaseCurrencyDp, CheckSession.CurrencyParm.BaseCurrency.UseThousandChar, CurrentCultureInfo, dtCache);

            // The owner workstation ID arrives in another numeric type and is converted to int for
            // the owner comparison.
            SetCheckSummaryData(wsdId, data, Convert.ToInt32(summary.mChkOwnerWsDbId));

            return data;
        }
        internal CheckSummaryData GetCheckSummaryData(int wsdId, CGwCheckSummary summary)
        {
            CheckSummaryData data = new CheckSummaryData(wsdId, summary, DataStore, CheckSession.BaseCurrencyDp, CheckSession.CurrencyParm.BaseCurrency.UseThousandChar, CurrentCultureInfo);

            SetCheckSummaryData(wsdId, data, Convert.ToInt32(summary.mChkOwnerWsDbId));

            return data;
        }
        internal CheckSummaryData GetCheckSummaryData(int wsdId, CGwCheckTotal total)
        {
            CheckSummaryData data = new CheckSummaryData(wsdId, total, DataStore, CheckSession.BaseCurrencyDp, CheckSession.CurrencyParm.BaseCurrency.UseThousandChar, CurrentCultureInfo);

            SetCheckSummaryData(wsdId, data, total.LastWorkstationID);

            return data;
        }
        private void SetCheckSummaryData(int wsdId, CheckSummaryData csd, int ownerId)
        {
            // Only checks owned by another workstation are looked up in the repository for their
            // offline and other-service state, and they are marked as not CAPS checks. Checks
            // owned by this workstation keep the values they were built with.
            if (wsdId != ownerId)
            {
                CheckInfoRepository.SetCheckSummaryData(ownerId, ref csd.m_ownerWorkstationOffline, ref csd.m_isOtherService);

                csd.m_isCapsCheck = false;
            }
        }
        /// <summary>
        /// Set the Undocked State for the tablet
        /// </summary>
        internal void SetUndockedState()
        {
            // Floating tablets have no dock, so dock and undock events are ignored for them.
            if (UwsDef.FloatingTablet)
            {
                return;
            }
            // An undock while already undocked is logged but still handled, so devices and
            // printers are always told to close their ports.
            if (!mDocked)
            {
                OpsLogger.LogAlways("Got undock event when undocked!!!!");
            }
            mDocked = false;
            mDockedStatusChanged = true;

            OpsLogger.LogAlways("Tablet has been undocked - tell printers/devices to close any open COM ports");
            // clear the cash drawer and the till assignments
            UwsDef.ClearCashDrawerAndTillAssignments();
            // notify Station undocked
            MStation.Undocked();
            // inform the printers of undock
            SendSpecialEventToMyPrinters(ESpecialActivity.START_CLOSING_COM_PORTS);
            // notify MSD device of state change
            DeviceManager.HandleTabletStateChanged((int)UwsDef.WorkstationID, CurrentLangId, mDocked,string.Empty);
        }
        /// <summary>
        /// Sets the docked state for the tablet.
        /// </summary>
        internal void SetDockedState()
        {
            if (UwsDef.FloatingTablet)
            {
                return;
            }
            // A repeated dock event is ignored so printers are not asked to reopen ports that are
            // already open.
            if (mDocked)
            {
                OpsLogger.LogAlways("Ignoring Tablet dock event as already docked!!!");
                return;
            }
            mDocked = true;
            mDockedStatusChanged = true;

            OpsLogger.LogAlways("Tablet has been docked - inform printers/devices");
            // notify Station docked
            MStation.Docked(TransactionState.PropertyParm.ObjectNumber);

            // Some stations cannot take the device and printer notification at the moment of
            // docking. In that case it is sent later from
            // CheckForAndHandleTabletStationDockingEvent once the base station reports a non-zero
            // status.
            if (!mDelayDockEventHandling)
            {
                // check to see if we can send the dock event right away
                OpsLogger.LogAlways("Inform printers/devices (no delay) of dock event");
                mDockedDeviceInitialized = true;
                // notify MSD device of state change
                DeviceManager.HandleTabletStateChanged((int)UwsDef.WorkstationID, CurrentLangId, mDocked,string.Empty);
                // inform the printers of docked event
                SendSpecialEventToMyPrinters(ESpecialActivity.OPEN_COM_PORTS);
            }
            else
            {
                //we can't send the notification right away - might be too early
                //it is sent once CheckForAndHandleTabletStationDockingEvent()
                //gets called and the base station reports ready
            }
        }
        /// <summary>
        /// Look to see if tablet has (un)docked and act upon the event if true
        /// </summary>
        internal void CheckForAndHandleTabletStationDockingEvent()
        {
            if (UwsDef.FloatingTablet)
            {
                return;
            }
            // The flag is cleared first; it is raised again only when a delayed dock still has to
            // be retried.
            if (mDockedStatusChanged)
            {
                mDockedStatusChanged = false;
                if (mDocked)
                {
                    if (mDelayDockEventHandling)
                    {
                        int status = 0;
                        if (ElmetorMStation.GetBaseStatus(out status) && status != 0)
                        {
                            // check to see if we can send the dock event now
                            OpsLogger.LogAlways("Inform printers/devices (delayed notification) of dock event");
                            mDockedDeviceInitialized = true;
                            // notify MSD device of state change
                            DeviceManager.HandleTabletStateChanged((int)UwsDef.WorkstationID, CurrentLangId, mDocked,string.Empty);
                            // inform the printers of docked event
                            SendSpecialEventToMyPrinters(ESpecialActivity.OPEN_COM_PORTS);
                        }
                        else
                        {
                            // The base station is not ready yet, so the change flag is raised
                            // again and the next call retries the delayed dock notification.
                            mDockedStatusChanged = true;
                            OpsLogger.LogAlways("Tablet docked but not ready to re-initialize devices");
                        }
                    }
                }
                else
                {
                    WarnUserIfUndockAndRunningCriticalServices();
                }
            }
        }

        private void WarnUserIfUndockAndRunningCriticalServices()
        {
            var cpServiceId = AppSettings.GetInstance().GetValue(AppSettingsKeyConstants.CP_SERVICE_ID, 0);
            bool cpServiceRunning = (cpServiceId > 0);

            var kdsControllerServiceId = AppSettings.GetInstance().GetValue(AppSettingsKeyConstants.KDS_CONTROLLER_SERVICE_ID, 0);
            bool kdsControllerServiceRunning = (kdsControllerServiceId > 0);

            var dcalServiceId = AppSettings.GetInstance().GetValue(AppSettingsKeyConstants.DCAL_SERVICE_ID, 0);
            bool dcalServiceRunning = (dcalServiceId > 0);

            // Any service ID above zero counts as a service running on this station, and a single
            // warning covers all three.
            if (cpServiceRunning | kdsControllerServiceRunning | dcalServiceRunning)
            {
                ShowMessage(OpsText.EErrorIds.TabletUndockedSomeServicesStillOn);
            }
        }

        /// <summary>
        /// Sends the message to all printers.
        /// </summary>
        internal void SendSpecialEventToMyPrinters(ESpecialActivity specialActivity)
        {
            // an undock (to stop processing) or redock (to start processing)
            foreach (DbPrinter seedPrinter in DataStore.ReadPrinters())
            {
                // only send to printers attached to this station
                if (seedPrinter.ServiceHost.ServiceHostID == UwsDef.ServiceHostID)
                {
                    // only send dock status to "local" printers
                    if ((seedPrinter.ConnectionString.Contains("IDN")) || (seedPrinter.ConnectionString.Contains("RS232")) ||
                        (mSendDocEventsToFilePrinters && (seedPrinter.ConnectionString.Contains(".File"))))
                    {
                        PrintGeneric print = new PrintGeneric(DataStore, seedPrinter, null, UwsDef, CurrentLangId, "Dock Event");
                        print.Add("Dock Event");

                        PrintJob job = null;
                        print.Finish(out job);
                        // The special activity is set on the finished job, so the printer acts on
                        // the dock event rather than printing the placeholder text.
                        job.SpecialActivity = (int)specialActivity;
                        PrintManager.SubmitUnsupervisedJob(job, false);
                    }
                }
            }
        }
        /// <summary>
        /// Posting error delegate.
        /// </summary>
        private void PostingErrorDelegate(EMsgTypes msgType, EGatewayDefs.EGatewayRC rc)
        {
            // The callback can arrive off the UI thread, so the error is stored under the lock.
            // Only the latest error is kept; a newer one replaces an unshown older one.
            lock (mPostingErrorLock)
            {
                mPostingError = new PostingError(msgType, rc);
            }
        }
        /// <summary>
        /// Show the timer post erroro.
        /// </summary>
        public void ShowAnyCheckAndPostingErrors()
        {
            if (mPostingError != null)
            {
                Elmetor.EGatewayHandlerCommon.LogUtils.LogAlways(String.Format("CAPS error generated: {0}", mPostingError.Rc.ToString()), EGatewayAppParams.LOG_ZONE_INDEX.Debug5);


                //don't permit more than MAX_POSTING_ERRORS_TO_REPORT CAPS messages to be reported
                if (++mPostingErrorsReported <= MAX_POSTING_ERRORS_TO_REPORT)
                {
                    lock (mPostingErrorLock)
                    {
                        if (mPostingError.Rc == EGatewayDefs.EGatewayRC.ConnectionTimeoutExceeded)
                        {
                            ShowError(OpsText.EErrorIds.CheckAndPostingError);
                            ShowError(OpsText.EErrorIds.ForcedToCloseCheck);
                            ShowError(OpsText.EErrorIds.CheckNoLongerAccessible);
                        }
                        else if (mPostingError.Rc == EGatewayDefs.EGatewayRC.CheckNotFound)
                        {
                            ShowError(OpsText.EErrorIds.CheckAndPostingError);
                            ShowError(OpsText.EErrorIds.ForcedToCloseCheck);
                        }
                        else
                        {
                            //display generic post error message for any other error code
                            ShowError(OpsText.EErrorIds.CheckNoLongerAccessible);
                            ShowError(OpsText.EErrorIds.ForcedToCloseCheck);
                            ShowError(OpsText.EErrorIds.CheckNoLongerAccessible);
                        }
                        // The error is cleared only after its messages have been shown, and only
                        // inside the reporting branch.
                        mPostingError = null;
                    }
                }
            }
        }
        /// <summary>
        /// This function determinmes the revenue center name from the DSC.  If
        /// the rvc is not found in the list, a blank string is returned.
        /// </summary>
        internal DbStringEntry GetRevenueCenterName(DbKey.RevCtrID rvcId)
        {
            // All hierarchy entries are searched, disabled ones included. An unknown ID yields an
            // empty name entry instead of null.
            foreach (DbVHierarchy dvh in DataStore.ReadAllVHierarchy())
            {
                // Primarily to allow switching among Rvcs that are disabled
                // We use all, not just non-disabled.
                if (dvh.RevCtrID == (int)rvcId)
                {
                    return dvh.Name;
                }
            }
            return new DbStringEntry();
        }
        /// <summary>
        /// This function determines if the passed in rvc has a hierarchy structure entry.
        /// </summary>
        internal bool RvcExistsInDatabase(DbKey.RevCtrID rvcId)
        {
            // This will be 0 if the check isn't open yet;
            if ((int)rvcId == 0)
            {
                return false;
            }
            // A centre counts as existing only when the hierarchy lookup finds it and its
            // parameter record points to the same hierarchy entry. A zero ID, a missing entry or a
            // mismatch all return false.
            long hierStrucId = DataStore.RevCtrID_To_HierStrucID((int)rvcId);
            if (hierStrucId == 0L)
            {
                return false;
            }
            DbRevenueCenterParameter rvcParams = DataStore.ReadRevenueCenterParameter((int)rvcId);
            if (rvcParams == null || (long)rvcParams.HierStrucID != hierStrucId)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Called when starting up and after a new check, this function ensures that the correct
        /// definition are loaded.  With the exception of the RVC attribute parameters, 
        /// most change should cause no recalculation, however
        /// it is a little easier to keep track if we just reload everything all the time.
        /// </summary>
        internal void RefreshDefinitions(DbKey.RevCtrID rvcId)
        {
            bool workstationDefinitionNeedsRefresh = _workstationDefinitionNeedsRefresh;
            // A change of revenue centre always reloads workstation definitions and payment
            // configuration, even if no refresh was pending.
            if (TransactionState.RvcConfig.RevCtrID.Value != rvcId.Value)
            {
                ReInitializePaymentConfig();
                workstationDefinitionNeedsRefresh = true;
            }
            if (workstationDefinitionNeedsRefresh)
            {
                // The pending flag is cleared before the reload, so a refresh requested during it
                // is not lost.
                _workstationDefinitionNeedsRefresh = false;

                TransactionState.RefreshDefinitions(DataStore, DbWorkstationID, rvcId);
            }

            // Serving period and menu levels are recalculated on every call, not just when
            // definitions were reloaded.
            CheckSession.SetRvcServingPeriodAndMenuLevels();
        }
        /// <summary>
        /// Prompt the user for a revenue center entry
        /// </summary>
        internal CommandResult PromptForRvc(OpsText.ETitlesIds title, out DbKey.RevCtrID rvcId)
        {
            rvcId = new DbKey.RevCtrID(0);
            SelectionRequest rvcRequest = new SelectionRequest();
            rvcRequest.Init(Text, title, OpsText.EPromptsIds.ChooseRevenueCenter);
            foreach (DbRevCtrTouchscreen dbts in UwsDef.RevenueCenters)
            {
                // Each entry is numbered by its touchscreen index, and that index is what
                // FindByIndex resolves after selection.
                rvcRequest.Add(dbts.WkstaRvcTscrnIndex, GetRevenueCenterName(dbts.RevCtrID));
            }
            if (rvcRequest.Entries.Count == 0)
            {
                return new CommandResult(OpsText.EErrorIds.NotConfiguredForMultipleRvcs);
            }
            // The request result is not checked; a null selection is what signals cancellation.
            RunRequest(rvcRequest);
            if (rvcRequest.SelectedEntry == null)
            {
                return CommandResult.Cancelled;
            }
            int workstationFunctionId = (int)rvcRequest.SelectedEntry.Number;
            DbRevCtrTouchscreen revTouch = UwsDef.RevenueCenters.FindByIndex((short)workstationFunctionId);
            if (revTouch == null)
            {
                return new CommandResult(OpsText.EErrorIds.NotConfiguredForMultipleRvcs);
            }
            rvcId = revTouch.RevCtrID;
            return CommandResult.Success;
        }

        /// <summary>
        /// Attempts to pop the operator into he specified revenue center.
        /// It will do nothing if this is not a click and collect station, or
        /// if the revenue center doesn't exist on the specified station.
        /// </summary>
        internal CommandResult SetPopUpTransactionRevenueCenter(DbKey.RevCtrID checkRvcId)
        {
            if (!RvcExistsInDatabase(checkRvcId))
            {
                return new CommandResult(OpsText.EErrorIds.InvalidRevenueCenter);
            }
            // The previous popup centre is saved so it can be restored if the change fails. The
            // home centre is recorded only on the first pop, so nested pops still return to the
            // original centre.
            DbKey.RevCtrID oldPopupRvcId = PopupRvcId;
            if(!PopupRvcId.Valid)
            {
                PopupRvcId = CurrentWsRvcId;
            }
            CommandResult result = ChangeActiveRvc(checkRvcId, true);
            if (result.IsFailed)
            {
                PopupRvcId = oldPopupRvcId;
                return result;
            }
            return CommandResult.Success;
        }
        /// <summary>
        /// Change the active rvc for the check session to the rvc specified
        /// </summary>
        internal CommandResult ChangeActiveRvc(DbKey.RevCtrID rvcId, bool rejectIfOperatorNotFound)
        {
            if (TransactionState.EmployeeSession.Employee != null)
            {
                DbOperator optr;
                // A missing operator fails the change only when the caller asks for it. Otherwise
                // the session changes centre with a null operator and, through GetCashier, a null
                // cashier.
                CommandResult getOpResult = GetOperator(rvcId, out optr);
                if (getOpResult.IsFailed && rejectIfOperatorNotFound)
                {
                    return getOpResult;
                }
                DbCashier cashier = GetCashier(rvcId, optr);
                TransactionState.EmployeeSession.ChangeRvc(rvcId, optr, cashier);
            }

            // Reset the override flag & levels
            CheckSession.TF_OVERRIDE_MENU_LVL = false;
            CheckSession.ActiveMainLevel = 1;
            CheckSession.ActiveSubLevel = 1;
            // This must run after the session's centre has changed, because RefreshDefinitions
            // compares against the transaction's current centre configuration.
            RefreshDefinitions(rvcId);

            // Check if the employee is signed on before attempting to get the rvc filter but allow
            // the rvc change to succeed without it
            if (TransactionState.EmployeeSession.Employee != null)
            {
                Filter = Elmetor.Ops.CommandHandlers.SignIn.GetCheckFilter(EmplSession, rvcId, UwsDef.WorkstationID);
                // Force the list to show or this will show an error and the rvc will not change.
                SetCheckSummaries(CheckInfoRepository.Checks, CheckInfoRepository.AllChecks, true);
            }
            return CommandResult.Success;
        }
        /// <summary>
        /// Retrieve the operator object based upon the employee id.  If not found
        /// return a command result of invalid user to log on.
        /// </summary>
        private CommandResult GetOperator(DbKey.RevCtrID rvcId, out DbOperator optr)
        {
            optr = null;
            if (EmplSession.Employee == null)
            {
                return new CommandResult(OpsText.EErrorIds.InvalidUserLogon);
            }

            optr = DataStore.ReadOperatorByEmployeeID((int)rvcId, EmplSession.Employee.EmployeeID);
            if (optr == null)
            {
                return new CommandResult(OpsText.EErrorIds.InvalidUserLogon);
            }
            // Unless the operator overrides its employee class options, the class record for this
            // centre supplies the option bits. A missing class record rejects the logon.
            if (!optr.OverrideEmpClassOptions)
            {
                DbEmployeeClassOperator empClassOptr = DataStore.ReadEmployeeClassOperatorByID((int)rvcId, EmplSession.EmployeeClass.EmpClassID);
                if (empClassOptr == null)
                {
                    return new CommandResult(OpsText.EErrorIds.InvalidEmployeeClass, EmplSession.EmployeeClass.ObjectNumber, GetRevenueCenterName(rvcId));
                }
                // The class option bits overwrite the operator record's own bits for this session.
                optr.OptionBits = empClassOptr.OptionBits;
            }
            return CommandResult.Success;
        }
        /// <summary>
        /// Get the cashier based upon the RVC id and operator.
        /// </summary>
        private DbCashier GetCashier(DbKey.RevCtrID rvcId, DbOperator optr)
        {
            if (optr == null)
            {
                return null;
            }
            DbCashier cashier = null;
            // When the workstation assigns cashiers, only the workstation cashier number is used,
            // and a number of 0 means no cashier. Otherwise the operator's own cashier ID is used,
            // and 0 means none.
            if (CheckSession != null &&
                CheckSession.UwsDef != null && CheckSession.UwsDef.AssignCshr)
            {
                if (CheckSession.UwsDef.CashierNumber != 0)
                {
                    cashier = DataStore.ReadCashierByNum((int)rvcId, CheckSession.UwsDef.CashierNumber);
                }
            }
            else if (optr != null && (int)optr.CashierID != 0)
            {
                cashier = DataStore.ReadCashierByID((int)rvcId, optr.CashierID);
            }

            return cashier;
        }

    }
}
