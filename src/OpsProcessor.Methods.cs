/*
 * Turns the processor's typed input and display requests into concrete OPS dialog requests, opens
 * them, and copies the results back onto the caller's request object. Most overloads follow one
 * pattern: build a dialog request, copy the title and prompt, show the translate button only when
 * more than one language is defined and the title or prompt has a translation, attach OpsContext,
 * call Initialize, open the dialog, then read Success or DialogResult. The alpha and amount
 * overloads loop and re-open a fresh dialog after an error until the input is acceptable or the
 * user cancels. The overloads that take a CLogger wrap another overload between UserWait and
 * EndUserWait. The file also resolves the workstation's revenue center and an employee's display
 * language, and keeps prompted language choices in EmployeeLanguageList.
 */
using ELMETOR.ElmetorFingerPrintDeviceSupport;
using Elmetor.Engage.Hosting;
using Elmetor.Ops.CommandHandlers;
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsRequests;
using Elmetor.Ops.SIM.Input;
using Elmetor.Ops.State;
using Elmetor.PosCore;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Transaction;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
namespace Elmetor.Ops
{
    internal partial class OpsProcessor: IOpsProcessor, IPrintStateProvider, IHostApplication
    {
        #region Properties

        /// <summary>
        /// Fetches the revenue center ID that is used for this workstation.
        /// This value could be changed by an Employee Sign In.
        /// </summary>
        internal RevCtrID CurrentWsRvcId
        {
            // Resolves the revenue center in a fixed priority order. With no workstation
            // definition it returns an empty ID. With no signed-in employee it returns the
            // workstation default. Within a check session it returns the check's revenue center
            // when the check transaction is active and that value is nonzero, or whenever
            // PopupRvcId is valid. In every other case it returns the signed-in employee's revenue
            // center.
            get
            {
                // This test comes first because the next branch reads DefaultRevCtrID from UwsDef.
                if (TransactionState.UwsDef == null)
                {
                    // A default-constructed RevCtrID is returned instead of null, so callers
                    // always receive an object.
                    return new RevCtrID();
                }
                // if there isn't a signed in employee then we go with the workstation id
                if (EmplSession == null || !EmplSession.EmployeeSignedIn)
                {
                    return TransactionState.UwsDef.DefaultRevCtrID;
                }
                // This is reached only when an employee is signed in, because the earlier branch
                // has already returned in every other case.
                if (CheckSession != null)
                {
                    //For common transaction(Other Transaction -> Add Guest Check ), here we use check's revCtrId, 
                    //since employee has not signed in. Or Start a order base on tender check lookup.
                    if (CheckSession.GuestCheck.CheckTransactionIsActive)
                    {
                        // A zero revenue center on an active check falls through to the PopupRvcId
                        // test and does not end the lookup here.
                        if (CheckSession.GuestCheck.RevenueCenterID != 0)
                        {
                            return CheckSession.GuestCheck.RevenueCenterID;
                        }
                    }
                    
                    // When PopupRvcId is valid, the check's revenue center is returned even if the
                    // check is not active or its value is zero.
                    if (PopupRvcId.Valid)
                    {
                        return CheckSession.GuestCheck.RevenueCenterID;
                    }
                }

                // This is the fallback for a signed-in employee with no check session, or one
                // whose check gave no answer through either test above.
                return EmplSession.Employee.RevCtrID;
            }
        }

        #endregion
        

        /// <summary>
        /// Calls the OPS Alpha input dialog.
        /// </summary>
        /// <param name="request">Supplies a description of the data to return </param>
        /// <returns>True if a value is returned</returns>
        internal bool RunRequest(AlphaRequestExtensibility request)
        {
            // A null TransactionState only disables the translate button here. With no open check
            // session, caps lock is not turned on at start.
            bool translationEnabled = TransactionState == null ? false : TransactionState.Languages.MoreThanOneDefined;
            // Caps lock starts on only when a check session exists and its revenue center format
            // enables it. The value is computed once before the loop, so every re-prompt uses the
            // same setting.
            bool isCapsLockLock = OpsContext.OpsProcessor.CheckSession != null && OpsContext.OpsProcessor.CheckSession.RvcParm.Format.EnableCapsLockOnStart;
            // The loop ends in only two ways: a return false when the dialog is cancelled, or a
            // break once CheckWorkstationAuthenticationNeeds returns true. Every continue shows an
            // error first and then opens a new dialog.
            while (true) // We need this while loop so that if the user enter more than one source for the data, like scanner and manual input. We will take the first one we get.
            {
                // A new dialog request is built on each pass, so an entry that was rejected on an
                // earlier attempt leaves no state in this object.
                OpsAlphaEntryRequest opsRequest = new OpsAlphaEntryRequest(isCapsLockLock);
                opsRequest.TranslatableTitle = request.Title;
                opsRequest.TranslatablePrompt = request.Prompt;
                opsRequest.ShowTranslateButton = translationEnabled &&
                    (request.Title.HasTranslation || request.Prompt.HasTranslation);
                opsRequest.IsPassword = request.IsPassword;
                opsRequest.AllowMagCard = request.AllowMagCard;
                opsRequest.AllowBarcode = request.AllowBarcode;
                opsRequest.AllowFingerPrintReader = request.AllowFingerPrintReader;
                opsRequest.AllowManualEntry = request.AllowManualEntry;
                opsRequest.AllowElmetorEmployeeCard = request.AllowElmetorEmployeeCard;
                // Without manual entry, the dialog uses a different resource layout, while the
                // device flags set above still decide which inputs are taken.
                if (!request.AllowManualEntry)
                {
                    opsRequest.ResourceName = "NonManualEntryDialog";
                }
                
                opsRequest.OpsContext = OpsContext;
                if (request.InitialValue != null)
                {
                    // The initial value is stuffed into the buffer again on every pass, so a
                    // re-prompt shows the caller's initial value and not the text that was
                    // rejected.
                    opsRequest.StuffBuffer(request.InitialValue);
                }
                ((ICommandProcessor)opsRequest).Initialize();
                // This clears the fingerprint device's last conversion before the dialog opens. A
                // leftover result from earlier input cannot then make the fingerprint branch run
                // for this entry.
                ElmetorFingerPrintDeviceSupport.Instance.ResultConversionRawImageToFmd = null;
                OpenRequest(opsRequest);
                // On cancel, request.Value and request.EnteredMethod are left as they were from
                // any earlier pass, and the caller gets false.
                if (!opsRequest.Success)
                {
                    return false;
                }
                // Manual is the default. The branches below overwrite it with the source that
                // actually supplied the data.
                request.EnteredMethod = Input.ResponseEntryMethod.Manual;
                // Sources are checked in a fixed order: mag stripe, then scanner, then
                // fingerprint, then typed text. The first one present decides how the entry is
                // handled.
                if (opsRequest.MagStripeData != null)
                {
                    // Each device branch checks the matching Allow flag again. Data from a source
                    // that is not allowed gets an error and a fresh dialog instead of being
                    // accepted.
                    if (!opsRequest.AllowMagCard)
                    {
                        ShowError(OpsText.EErrorIds.InvalidCardNoMagCard);
                        continue;
                    }
                    // The login id comes from the out parameter below. The typed buffer is
                    // therefore replaced for every card swipe, and the card itself reaches the
                    // caller through request.MagStripeData.
                    string empLoginID = string.Empty;
                    request.EnteredMethod = Input.ResponseEntryMethod.MagCard;
                    request.MagStripeData = opsRequest.MagStripeData;
                    // Track 2 data decides whether the swipe is an employee card. Only then is the
                    // separate employee-card permission checked.
                    if (MagCardUtils.IsElmetorEmplCard(opsRequest.MagStripeData.Track2Data, out empLoginID))
                    {
                        if (!opsRequest.AllowElmetorEmployeeCard)
                        {
                            ShowError(OpsText.EErrorIds.InvalidEmployeeCardDisabled);
                            continue;
                        }
                        // This narrows the entry method from a generic mag card to an employee mag
                        // card, so callers can tell the two apart.
                        request.EnteredMethod = Input.ResponseEntryMethod.ElmetorEmployeeMagCard;
                    }
                    opsRequest.Result = empLoginID;
                }
                else if (opsRequest.ScannerData != null)
                {
                    if (!opsRequest.AllowBarcode)
                    {
                        ShowError(OpsText.EErrorIds.InvalidBarcodeDisabled);
                        continue;
                    }
                    // For a scan, the result is the barcode string and the raw scanner data is
                    // also handed back on the request.
                    request.EnteredMethod = Input.ResponseEntryMethod.BarCode;
                    string bardCode = string.Empty;
                    bardCode = opsRequest.ScannerData.BarcodeString;
                    opsRequest.Result = bardCode;
                    request.ScannerData = opsRequest.ScannerData;
                }
                else if (opsRequest.FingerPrintData != null || ElmetorFingerPrintDeviceSupport.Instance.ResultConversionRawImageToFmd != null)
                {
                    // This branch also runs when only the device singleton holds a converted
                    // image, even if the dialog's FingerPrintData is null.
                    if (!opsRequest.AllowFingerPrintReader)
                    {
                        ShowError(OpsText.EErrorIds.InvalidFingerPrintDisabled);
                        continue;
                    }
                    request.EnteredMethod = Input.ResponseEntryMethod.FingerPrint;
                    string empLoginID = String.Empty;
                    // The fingerprint is matched against both the new and the old template sets,
                    // and on a match empLoginID is filled by ref. No match shows the command's
                    // error and re-prompts.
                    CommandResult commandResult = FingerPrintReaderUtils.LookupFPInBothNewAndOldTemplates(opsRequest.FingerPrintData, ref empLoginID, this);
                    if (commandResult.IsFailed)
                    {
                        ShowError(commandResult);
                        continue;
                    }
                    // The found login id is validated next and may be rewritten by ref, for
                    // example to an alternate login ID, before it becomes the dialog result.
                    commandResult = FingerPrintReaderUtils.ValidateEmployeeLoginIDAndAlternateLoginID(OpsContext.OpsProcessor, ref empLoginID);
                    if (commandResult.IsFailed)
                    {
                        ShowError(commandResult);
                        continue;
                    }
                    opsRequest.Result = empLoginID;
                    request.FingerPrintData = opsRequest.FingerPrintData;
                }
                else
                {
                    // This branch is reached only when no device data is present, so the typed
                    // text already in Result is the value returned.
                    if (!opsRequest.AllowManualEntry)
                    {
                        ShowError(OpsText.EErrorIds.InvalidManualInputDisabled);
                        continue;
                    }
                    request.EnteredMethod = Input.ResponseEntryMethod.Manual;
                }
                // Value and EnteredMethod are written before the authentication check. If that
                // check fails and the loop runs again, they hold this attempt's data until a later
                // pass overwrites them.
                request.Value = opsRequest.Result;
                // A false result re-opens the entry dialog and does not return, so the method
                // returns true only after this check has passed.
                if (CheckWorkstationAuthenticationNeeds())
                {
                    break;
                }
            }

            return true;

        }

        internal bool RunRequest(SimpleNumericInput request)
        {
            // This overload checks for a null TransactionState, so it can run before a transaction
            // exists. It copies Result only when the dialog succeeds.
            bool translationEnabled = TransactionState == null ? false : TransactionState.Languages.MoreThanOneDefined;
            OpsNumericEntryRequest opsRequest = new OpsNumericEntryRequest();
            opsRequest.TranslatableTitle = request.Title;
            opsRequest.TranslatablePrompt = request.Prompt;
            opsRequest.ShowTranslateButton = translationEnabled &&
                (request.Title.HasTranslation || request.Prompt.HasTranslation);
            opsRequest.OpsContext = OpsContext;
            ((ICommandProcessor)opsRequest).Initialize();
            OpenRequest(opsRequest);
            if (opsRequest.Success)
            {
                request.Value = opsRequest.Result;
                return true;
            }
            else { return false; }
        }

        internal bool RunRequest(CLogger logger, AmountRequest request)
        {
            // UserWait and EndUserWait bracket the whole interactive entry, so the time spent
            // waiting on the user is marked in the logger.
            logger.UserWait();
            bool retVal = RunRequest(request);
            logger.EndUserWait();
            return retVal;
        }

        internal bool RunRequest(OpsTipEditRequest request)
        {
            // The tip edit request comes fully built. Only its DialogResult decides the return
            // value.
            OpenRequest(request);
            return request.DialogResult;
        }

        internal bool RunRequest(AmountRequest request)
        {
            // TransactionState is read without a null check here, so it must be set before this
            // overload is called.
            bool translationEnabled = TransactionState.Languages.MoreThanOneDefined;
            while (true)
            {
                OpsNumericEntryRequest opsRequest = new OpsNumericEntryRequest();
                opsRequest.TranslatableTitle = request.Title;
                opsRequest.TranslatablePrompt = request.Prompt;
                // Decimal entry lets the keypad accept a fractional amount, which is parsed below.
                opsRequest.EntryType = OpsNumericEntryRequest.RequestEntryType.Decimal;
                opsRequest.ShowTranslateButton = translationEnabled &&
                    (request.Title.HasTranslation || request.Prompt.HasTranslation);
                opsRequest.OpsContext = OpsContext;
                if (request.InitialValue != null)
                {
                    // The initial amount is formatted with the context's current currency decimal
                    // places, while parsing below uses request.DecimalPlaces.
                    opsRequest.StuffBuffer(CurrencyToString(request.InitialValue.Value, m_OpsContext.CurrentCurrencyDp));
                }
                ((ICommandProcessor)opsRequest).Initialize();
                OpenRequest(opsRequest);
                if (!opsRequest.Success)
                {
                    return false;
                }
                // The typed text is parsed with request.DecimalPlaces and OpsNumberFormatInfo
                // straight into request.Value by ref. A failure shows the error and opens a new
                // entry dialog.
                CommandResult result = Utility.ReadCurrencyValue(opsRequest.Result,
                                                          request.DecimalPlaces,
                                                          ref request.Value,
                                                          OpsNumberFormatInfo);
                if (result.IsFailed == false)
                {
                    // A successful parse is the only way out of the loop other than cancelling the
                    // dialog.
                    break;
                }
                ShowError(result);
            }
            return true;
        }

        /// <summary>
        /// Show the OpsTextRequest with the title.
        /// Each entry must be given a separate entry in the list and the caller must perform
        /// all of the text formatting.
        /// </summary>
        /// <param name="title">The title of the text list</param>
        /// <param name="text">The list entries</param>
        /// <returns>true</returns>
        internal bool ShowTextList(string title, IList<string> text)
        {
            // The caller's entries are joined into one text block for the dialog, and the method
            // always returns true.
            OpsTextRequest opsRequest = new OpsTextRequest();
            opsRequest.Title = title;
            StringBuilder builder = new StringBuilder();
            foreach (string textEntry in text)
            {
                builder.Append(textEntry);
                // A newline follows every entry, including the last one. An empty list gives empty
                // text.
                builder.Append(NewLine);
            }
            opsRequest.Text = builder.ToString();
            OpenRequest(opsRequest);
            return true;
        }

        internal bool ShowHoldAndFireFinalTenderNotification(IList<CheckDetailItem> itemsOnHold)
        {
            OpsHoldAndFireFinalTenderRequest opsRequest = new OpsHoldAndFireFinalTenderRequest();
            // The label and title come from the OPS text tables, so they appear in the current
            // language.
            opsRequest.SendInLable = this.GetOpsText(OpsText.ETitlesIds.OpsSentInLbl);

            opsRequest.Title = this.GetOpsText(OpsText.ETitlesIds.OpsItemHeldAndFinalTenderSentIn);
            IList<string> itemsNmaes = new List<string>();
            foreach (CheckDetailItem itemOnHold in itemsOnHold)
            {
                // Only each held item's name is passed to the dialog, as a string.
                itemsNmaes.Add(itemOnHold.Name.ToString());
            }
            opsRequest.ItemsOnHold = itemsNmaes;

            OpenRequest(opsRequest);
            // The result is true unless the user cancelled the notification.
            return (!opsRequest.IsCanceled);
        }

        public bool RunRequest(KeyboardRequest request)
        {
            // TransactionState must be set, because its language list is read without a null
            // check.
            bool translationEnabled = TransactionState.Languages.MoreThanOneDefined;
            OpsKeyboardEntryRequest opsRequest = new OpsKeyboardEntryRequest();
            // The title is always the fixed keyboard-entry text. The translate button still looks
            // at request.Title, which this dialog does not show.
            opsRequest.TranslatableTitle = new TransTextString(OpsText.EKeyboardDialogIds.KeyboardEntryTitle, m_OpsContext.OpsProcessor.Text);
            opsRequest.TranslatablePrompt = request.Prompt;
            opsRequest.ShowTranslateButton = translationEnabled &&
                (request.Title.HasTranslation || request.Prompt.HasTranslation);
            opsRequest.OpsContext = OpsContext;
            if (request.Value != null)
            {
                // An existing value is placed in the entry area so the user edits it instead of
                // starting empty.
                opsRequest.EntryArea = request.Value;
            }
            ((ICommandProcessor)opsRequest).Initialize();
            OpenRequest(opsRequest);
            if (opsRequest.Success)
            {
                request.Value = opsRequest.Result;
                return true;
            }
            else { return false; }
        }

        internal bool RunRequest(SearchRequest request)
        {
            // TransactionState must be set here; unlike the alpha overload, nothing is checked for
            // null.
            bool translationEnabled = TransactionState.Languages.MoreThanOneDefined;
            OpsSearchRequest opsRequest = new OpsSearchRequest();
            opsRequest.TranslatableTitle = request.Title;
            opsRequest.TranslatablePrompt = request.Prompt;
            // Each entry is linked back to this dialog. If several entries are marked selected,
            // the last one enumerated becomes SelectedEntry.
            foreach (SelectionRequestEntry entry in request.Entries.Values)
            {
                entry.OpsRequest = opsRequest;
                if (entry.IsSelected)
                {
                    opsRequest.SelectedEntry = entry;
                }
                opsRequest.m_SelectionList.Add(entry); //Reducing the number of loops for faster access

            }
            // Entries is set to the same list that was just filled, not to a copy.
            opsRequest.Entries = opsRequest.m_SelectionList;
            opsRequest.ShowTranslateButton = translationEnabled &&
                (request.Title.HasTranslation || request.Prompt.HasTranslation);
            OpenRequest(opsRequest);
            // Success alone is not enough. A null selected entry also returns false and leaves
            // request.SelectedEntry unchanged.
            if (opsRequest.Success && opsRequest.ResultingSelectedEntry != null)
            {
                request.SelectedEntry = opsRequest.ResultingSelectedEntry;
                return true;
            }
            else { return false; }
        }

        internal bool RunRequest(SearchRequest request, string requestType)
        {
            // The requestType string chooses the dialog class. A null, empty or unrecognized value
            // gives the plain search dialog.
            bool translationEnabled = TransactionState.Languages.MoreThanOneDefined;
            OpsSearchRequest opsRequest = null;
            if (!String.IsNullOrEmpty(requestType))
            {
                // This is an exact, case-sensitive match. Only this string switches to one of the
                // NLU dialogs, chosen by IsEnhancedNLU.
                if (requestType == "OpsNluSearchRequest")
                {
                    // Enhanced NLU requests (several items picked) get the enhanced NLU dialog.
                    if (!request.IsEnhancedNLU)
                    {
                        opsRequest = new OpsNluSearchRequest();
                    }
                    else
                    {
                        opsRequest = new OpsEnhancedNluSearchRequest();
                    }
                }
                else
                {
                    opsRequest = new OpsSearchRequest();
                }
            }
            else
            {
                opsRequest = new OpsSearchRequest();
            }
            opsRequest.TranslatableTitle = request.Title;
            opsRequest.TranslatablePrompt = request.Prompt;
            foreach (SelectionRequestEntry entry in request.Entries.Values)
            {
                entry.OpsRequest = opsRequest;
                if (entry.IsSelected)
                {
                    opsRequest.SelectedEntry = entry;
                }
                opsRequest.m_SelectionList.Add(entry); //Reducing the number of loops for faster access

            }
            opsRequest.Entries = opsRequest.m_SelectionList;
            opsRequest.ShowTranslateButton = translationEnabled &&
                (request.Title.HasTranslation || request.Prompt.HasTranslation);
            OpenRequest(opsRequest);
            // Enhanced NLU requests return a list through SelectedEntries. All other requests
            // return a single ResultingSelectedEntry.
            if (!request.IsEnhancedNLU)
            {
                if (opsRequest.Success && opsRequest.ResultingSelectedEntry != null)
                {
                    request.SelectedEntry = opsRequest.ResultingSelectedEntry;
                    return true;
                }
            }
            else
            {
                if (opsRequest.Success && opsRequest.SelectedEntries != null)
                {
                    request.SelectedEntries = opsRequest.SelectedEntries;
                    return true;
                }
            }
            return false;
        }

        internal bool RunRequest(CLogger logger, SelectionRequest request)
        {
            // The user-wait markers bracket the selection dialog so the logger records the time
            // spent waiting on the user.
            logger.UserWait();
            bool retVal = RunRequest(request);
            logger.EndUserWait();
            return retVal;
        }

        internal bool RunRequest(SelectionRequest request)
        {
            bool translationEnabled = TransactionState.Languages.MoreThanOneDefined;
            OpsSelectionRequest opsRequest = new OpsSelectionRequest();
            // Select2LineItems makes the dialog draw each choice at double height.
            opsRequest.DoubleHeightSelectionItems = request.Select2LineItems;
            opsRequest.TranslatableTitle = request.Title;
            opsRequest.TranslatablePrompt = request.Prompt;
            opsRequest.ShowNumericButtons = request.ShowNumericButtons;
            // Entries are added in the order of request.Entries.Values. When several are marked
            // selected, the last one wins.
            foreach (SelectionRequestEntry entry in request.Entries.Values)
            {
                entry.OpsRequest = opsRequest;
                if (entry.IsSelected)
                {
                    opsRequest.SelectedEntry = entry;
                }
                opsRequest.Entries.Add(entry);
            }
            opsRequest.OpsContext = OpsContext;
            opsRequest.ShowTranslateButton = translationEnabled &&
                (request.Title.HasTranslation || request.Prompt.HasTranslation);
            ((ICommandProcessor)opsRequest).Initialize();
            OpenRequest(opsRequest);
            // A successful dialog with no selected entry still returns false and leaves
            // request.SelectedEntry as it was.
            if (opsRequest.Success && opsRequest.ResultingSelectedEntry != null)
            {
                request.SelectedEntry = opsRequest.ResultingSelectedEntry;
                return true;
            }
            else { return false; }
        }

        internal bool RunRequest(SelectionRequest request, string requestType)
        {
            // The requestType string chooses the dialog class. Only an exact match on the
            // workstation-control name changes it; anything else gives the plain selection dialog.
            bool translationEnabled = TransactionState.Languages.MoreThanOneDefined;
            OpsSelectionRequest opsRequest = null;
            if (!String.IsNullOrEmpty(requestType))
            {
                if (requestType == "OpsWorkStationControlRequest")
                {
                    opsRequest = new OpsWorkStationControlRequest();
                }
                else
                {
                    opsRequest = new OpsSelectionRequest();
                }
            }
            else
            {
                opsRequest = new OpsSelectionRequest();
            }
            opsRequest.TranslatableTitle = request.Title;
            opsRequest.TranslatablePrompt = request.Prompt;
            opsRequest.ShowNumericButtons = request.ShowNumericButtons;
            foreach (SelectionRequestEntry entry in request.Entries.Values)
            {
                entry.OpsRequest = opsRequest;
                if (entry.IsSelected)
                {
                    opsRequest.SelectedEntry = entry;
                }
                opsRequest.Entries.Add(entry);
            }
            opsRequest.OpsContext = OpsContext;
            opsRequest.ShowTranslateButton = translationEnabled &&
                (request.Title.HasTranslation || request.Prompt.HasTranslation);
            ((ICommandProcessor)opsRequest).Initialize();
            OpenRequest(opsRequest);
            // The return value follows the same rule as the plain overload: it needs both success
            // and a non-null selected entry.
            if (opsRequest.Success && opsRequest.ResultingSelectedEntry != null)
            {
                request.SelectedEntry = opsRequest.ResultingSelectedEntry;
                return true;
            }
            else { return false; }
        }

        /// <summary>
        /// Display a selection request that takes only the 
        /// CheckPromptSelectionRequest. Selection validation is skipped
        /// when the request does not require an entry.
        /// </summary>
        /// <param name="request"></param>
        internal bool RunRequest(CheckPromptSelectionRequest request)
        {
            bool translationEnabled = TransactionState.Languages.MoreThanOneDefined;
            OpsSelectionRequest opsRequest = new OpsSelectionRequest();

            opsRequest.TranslatableTitle = request.Title;
            opsRequest.TranslatablePrompt = request.Prompt;
            opsRequest.ShowNumericButtons = request.ShowNumericButtons;
            // When an entry is not required, selection validation is turned off, so the dialog can
            // succeed with nothing chosen.
            opsRequest.DontDoSelectionValidation = !request.IsEntryRequired;

            foreach (SelectionRequestEntry entry in request.Entries.Values)
            {
                entry.OpsRequest = opsRequest;
                if (entry.IsSelected)
                {
                    opsRequest.SelectedEntry = entry;
                }
                opsRequest.Entries.Add(entry);
            }
            opsRequest.OpsContext = OpsContext;
            opsRequest.ShowTranslateButton = translationEnabled &&
                (request.Title.HasTranslation || request.Prompt.HasTranslation);
            ((ICommandProcessor)opsRequest).Initialize();
            OpenRequest(opsRequest);
            // Unlike the other selection overloads, success alone returns true, so
            // request.SelectedEntry may be set to null here.
            if (opsRequest.Success)
            {
                request.SelectedEntry = opsRequest.ResultingSelectedEntry;
                return true;
            }
            else { return false; }
        }

        internal bool RunRequest(ChangeDueRequest request)
        {
            // While QuebecSrmCertification is above zero, the change-due dialog is not shown and
            // the method reports success at once.
            if (QuebecSrmCertification > 0)
            {
                return true;
            }
            bool translationEnabled = TransactionState.Languages.MoreThanOneDefined;
            OpsChangeDueRequest opsRequest = new OpsChangeDueRequest();

            opsRequest.TranslatableTitle = request.Title;
            opsRequest.TranslatablePrompt1 = request.Prompt;
            opsRequest.TranslatablePrompt2 = request.Prompt2;
            opsRequest.TranslatablePrompt3 = request.Prompt3;
            opsRequest.LanguageId = CurrentLangId;
            // The fourth prompt appears only when there is a positive cash drawer number;
            // otherwise that line is blank.
            if (request.CashDrawerNumber > 0)
            {
                opsRequest.TranslatablePrompt4 = request.Prompt4;
            }
            else
            {
                opsRequest.TranslatablePrompt4 = new FixedString("");
            }
            opsRequest.TranslatablePrompt5 = request.Prompt5;
            opsRequest.TranslatablePrompt6 = request.Prompt6;
            opsRequest.TranslatablePrompt7 = request.Prompt7;
            opsRequest.ShowTranslateButton = translationEnabled && (request.Title.HasTranslation || request.Prompt.HasTranslation || request.Prompt2.HasTranslation || request.Prompt3.HasTranslation || request.Prompt6.HasTranslation || request.Prompt7.HasTranslation);

            // Every amount is formatted with request.DecimalPlaces, so all amounts in the dialog
            // show the same number of decimals.
            opsRequest.AmountTendered = CurrencyToString(request.AmountTendered, request.DecimalPlaces);
            opsRequest.TotalDue = CurrencyToString(request.TotalDue, request.DecimalPlaces);
            opsRequest.ChangeDue = CurrencyToString(request.ChangeDue, request.DecimalPlaces);
            opsRequest.CheckTotal = CurrencyToString(request.CheckTotal, request.DecimalPlaces);
            opsRequest.PreviousPaymentTotal = CurrencyToString(request.PreviousPaymentTotal, request.DecimalPlaces);
            opsRequest.AllPaymentTotal = CurrencyToString(request.AmountTendered, request.DecimalPlaces);
            opsRequest.CashDrawerNumber = request.CashDrawerNumber;

            // The with-currency variants wrap strings that are already formatted, so they carry
            // the same decimals as the plain ones.
            opsRequest.AmountTenderedWithCurrency = FormatAmountWithCurrency(opsRequest.AmountTendered);
            opsRequest.TotalDueWithCurrency = FormatAmountWithCurrency(opsRequest.TotalDue);
            opsRequest.ChangeDueWithCurrency = FormatAmountWithCurrency(opsRequest.ChangeDue);
            opsRequest.ChangeDispensedInBills = CurrencyToString(request.ChangeDispensedInBills, request.DecimalPlaces);

            opsRequest.PaymentAmount = CurrencyToString(request.PaymentAmount, request.DecimalPlaces);
            opsRequest.PaymentAmountWithCurrency = FormatAmountWithCurrency(opsRequest.PaymentAmount);

            opsRequest.RoundingTotal = CurrencyToString(request.RoundingTotal, request.DecimalPlaces);
            opsRequest.RoundingTotalWithCurrency = FormatAmountWithCurrency(opsRequest.RoundingTotal);
            // The rounding line is shown only when the rounding total is nonzero.
            opsRequest.ShowRoundingTotal = request.RoundingTotal != 0;

            OpenRequest(opsRequest);
            // The dialog only reports to the user, so the method returns true whatever the dialog
            // does.
            return true;
        }

        private string FormatAmountWithCurrency(string amount)
        {
            // The symbol and its side come from the context, so every amount in one dialog uses
            // the same layout.
            string currencySymbol = m_OpsContext.CheckCurrencySymbol;
            bool currencySymbolOnRight = m_OpsContext.CurrencySymbolOnRight;

            StringBuilder builder = new StringBuilder();
            // With the symbol on the left, "$" and "12.50" become "$  12.50"; on the right they
            // become "12.50  $". Two spaces always separate the symbol from the amount.
            if (currencySymbol.Length > 0 && currencySymbolOnRight == false)
            {
                builder.Append(currencySymbol);
                builder.Append("  ");
            }

            builder.Append(amount);

            // An empty currency symbol skips both branches, so the amount is returned unchanged.
            if (currencySymbol.Length > 0 && currencySymbolOnRight)
            {
                builder.Append("  ");
                builder.Append(currencySymbol);
            }

            return builder.ToString();
        }

        internal bool RunRequest(OpsCurrencyConversionRequest request)
        {
            // We don't worry about translation.
            OpenRequest(request);
            // This request arrives fully built and is opened as given. The method returns true
            // whatever the dialog does.
            return true;
        }

               
        internal bool RunRequest(OpsChangeDueCurrencyRequest request)
        {
            // We don't worry about translation.
            OpenRequest(request);
            // This request is opened as given, and the method returns true regardless of the
            // user's action.
            return true;
        }

        internal bool RunRequest(OpsAutoComboRequest request)
        {
            // We don't worry about translation.
            OpenRequest(request);
            // The result is the user's yes or no answer from the combo prompt, not whether the
            // dialog opened.
            return request.Yes;
        }

		internal bool RunRequest(OpsComboSelectionRequest request)
		{
			OpenRequest(request);
			// The result is the dialog's Success flag as set when the dialog closes.
			return request.Success;
		}

        internal bool RunRequest(OpsCashDrawerClosureDetectionRequest request)
        {
            // This one is opened through OpenAsyncRequest. The method returns true without reading
            // any result from the request.
            OpenAsyncRequest(request);
            return true;
        }

        internal bool RunRequest(OpsServerUnAvailabilityDialogRequest request)
        {
            // This group of dialogs is opened through OpenGMSRequest instead of OpenRequest, and
            // each of them returns true without reading a result.
            OpenGMSRequest(request);
            return true;
        }

        internal bool RunRequest(OpsWaitQuoteDialogRequest request)
        {
            OpenGMSRequest(request);
            return true;
        }

        internal bool RunRequest(OpsWaitListDialogRequest request)
        {
            OpenGMSRequest(request);
            return true;
        }

        internal bool RunRequest(OpsReservationListDialogRequest request)
        {
            OpenGMSRequest(request);
            return true;
        }

        internal bool RunRequest(OpsLegendAreaDialogRequest request)
        {
            OpenGMSRequest(request);
            return true;
        }

        internal bool RunRequest(OpsQuickSeatDialogRequest request)
        {
            OpenGMSRequest(request);
            return true;
        }

        internal bool RunRequest(EmployeeTotalsDialogRequest request)
        {
            OpenGMSRequest(request);
            return true;
        }
        internal bool RunRequest(OpsTableEstWaitTimeDialogRequest request)
        {
            OpenGMSRequest(request);
            return true;
        }

        internal bool RunRequest(OpsSummaryAreaRequest request)
        {
            OpenGMSRequest(request);
            return true;
        }

        internal bool RunRequest(OpsCheckRequest request)
        {
            // We don't worry about translation.
            OpenRequest(request);
            // The check request is opened as given, and its DialogResult is returned.
            return request.DialogResult;
        }

        internal bool RunRequest(OpsCheckConfirmationRequest request)
        {
            // We don't worry about translation.
            OpenRequest(request);
            return request.DialogResult;
        }

        internal bool RunRequest(CLogger logger, OpsEmployeeRequest request)
        {
            logger.UserWait();
            // This wraps the employee dialog between UserWait and EndUserWait so the logger marks
            // the user wait.
            bool retVal = RunRequest(request);
            logger.EndUserWait();
            return retVal;
        }

        internal bool RunRequest(OpsDeliveryEmpAvailabilityRequest request)
        {
            OpenRequest(request);
            return request.DialogResult;
        }


        internal bool RunRequest(OpsTeamMemberRequest request)
        {
            // We don't worry about translation.
            OpenRequest(request);
            return request.DialogResult;
        }

        internal bool RunRequest(OpsEditTipTrackRequest request)
        {
            // We don't worry about translation.
            OpenRequest(request);
            return request.DialogResult;
        }

        internal bool RunRequest(OpsEmployeeRequest request)
        {
            // We don't worry about translation.
            OpenRequest(request);
            // The employee request is opened as given, and the outcome is its DialogResult.
            return request.DialogResult;
        }

        internal bool RunRequest(OpsCashierRequest request)
        {
            OpenRequest(request);
            return request.DialogResult;
        }

        internal bool RunRequest(CLogger logger, OpsEmployeeTrainingRequest request)
        {
            logger.UserWait();
            // The training dialog is wrapped the same way as the other logger overloads.
            bool retVal = RunRequest(request);
            logger.EndUserWait();
            return retVal;
        }

        internal bool RunRequest(OpsEmployeeTrainingRequest request)
        {
            // We don't worry about translation.
            OpenRequest(request);
            return request.DialogResult;
        }

        internal bool RunRequest(OpsEditEmpPinRequest request)
        {
            // We don't worry about translation.
            request.OpsContext = OpsContext;
            // Unlike most prebuilt requests, this one gets the context and is initialized here
            // before it opens.
            request.Initialize();
            OpenRequest(request);
            return request.DialogResult;
        }

        internal List<QuebecSRMPrinterList> RunRequest(OpsQuebecSRMControlRequest request)
        {
            OpenRequest(request);
            // The printer list the dialog leaves on the request is returned, instead of a success
            // flag.
            return request.PrinterList;
        }

        internal bool RunRequest(OpsApplyDepositRequest request)
        {
            OpenRequest(request);
            // Deposit dialogs report through Success, not DialogResult.
            return request.Success;
        }

        internal bool RunRequest(OpsEditDepositRequest request)
        {
            OpenRequest(request);
            return request.Success;
        }

        internal bool RunRequest(OpsTMSSectionLayoutRequest request)
        {
            // The table and section dialogs below are opened as given, and each returns its
            // DialogResult.
            OpenRequest(request);
            return request.DialogResult;
        }

        internal bool RunRequest(OpsUpdateTable request)
        {
            OpenRequest(request);
            return request.DialogResult;
        }

        internal bool RunRequest(OpsUnassignTable request)
        {
            OpenRequest(request);
            return request.DialogResult;
        }
        
        internal bool RunRequest(OpsAssignSectionRequest request)
        {
            OpenRequest(request);
            return request.DialogResult;
        }

        internal bool RunRequest(OpsUnassignSectionRequest request)
        {
            OpenRequest(request);
            return request.DialogResult;
        }

        internal bool RunRequest(OpsAssignEmployeeSectionRequest request)
        {
            OpenRequest(request);
            return request.DialogResult;
        }

        internal bool RunRequest(OpsUnassignEmployeeSectionRequest request)
        {
            OpenRequest(request);
            return request.DialogResult;
        }

        internal bool RunRequest(OpsAssignEmployeeTableRequest request)
        {
            OpenRequest(request);
            return request.DialogResult;
        }

        internal bool RunRequest(OpsMoveTableRequest request)
        {
            OpenRequest(request);
            return request.DialogResult;
        }

        internal bool RunRequest(OpsOrderDeviceRequest request)
        {
            OpenRequest(request);
            return request.DialogResult;
        }

        internal bool RunRequest(OpsCountSheetRequest request)
        {
            // The translate button appears only when the title has a translation and more than one
            // language is defined; the prompt is not considered.
            request.ShowTranslateButton = (request.TranslatableTitle.HasTranslation && TransactionState.Languages.MoreThanOneDefined);
            OpenRequest(request);
            return request.Success;
        }

        internal bool RunRequest(OpsChangeOrderRequest request)
        {
            // This uses the same translate rule as the count sheet: title translation plus more
            // than one defined language.
            request.ShowTranslateButton = (request.TranslatableTitle.HasTranslation && TransactionState.Languages.MoreThanOneDefined);
            OpenRequest(request);
            return request.Success;
        }

        internal bool RunRequest(OpsReceptacleStatusRequest request)
        {
            OpenRequest(request);
            // The result is whether the receptacle status dialog's Result reports success.
            return request.Result.IsSuccess;
        }
        
        internal bool RunRequest(CustomRequest request)
        {
            OpsCustomRequest customRequest = new OpsCustomRequest(request.ResourceName, request.UIData,
                request.Data, request.DataPropertyName, request.OnAsciiInput);
            // The encrypted card entry dialog takes its title from the first UIData element's
            // translated text. With an empty array the title is left unset.
            if (request.ResourceName == "EncCardEntryDialog" && request.UIData is UIData[])
            {
                UIData[] uiData = request.UIData as UIData[];
                if (uiData.Length > 0)
                {
                    customRequest.TranslatableTitle = new FixedString(uiData[0].TranslatedText);
                }
            }
            else
            {
                customRequest.TranslatableTitle = request.Title;
            }
            customRequest.TranslatablePrompt = request.Prompt;
            customRequest.MonitorPropertyName = request.MonitorPropertyName;
            OpenRequest(customRequest);
            // Value is copied only on success, so a cancelled custom dialog leaves request.Value
            // untouched.
            if (customRequest.Success)
            {
                request.Value = customRequest.Result;
            }

            return customRequest.Success;
        }

        internal bool RunRequest(OpsCheckPreviewDialogRequest request)
        {
            // Passing null for the ASCII input handler means this preview dialog gets no ASCII
            // input callback.
            OpsCustomRequest customRequest = new OpsCustomRequest(
                request.ResourceName, request.UIData,
                request.Data, request.DataPropertyName, null);
            // We don't worry about translation.
            customRequest.TranslatableTitle = request.TranslatableTitle;
            customRequest.TranslatablePrompt = request.TranslatablePrompt;
            customRequest.MonitorPropertyName = request.MonitorPropertyName;
            OpenRequest(customRequest);
            return customRequest.Success;
        }

        internal bool RunRequest(OpsDTOCheckPreviewDialogRequest request)
        {
            // The DTO preview uses the same custom dialog path as the check preview, also with no
            // ASCII input handler.
            OpsCustomRequest customRequest = new OpsCustomRequest(
                request.ResourceName, request.UIData,
                request.Data, request.DataPropertyName, null);

            customRequest.TranslatableTitle = request.TranslatableTitle;
            customRequest.TranslatablePrompt = request.TranslatablePrompt;
            customRequest.MonitorPropertyName = request.MonitorPropertyName;
            OpenRequest(customRequest);
            return customRequest.Success;
        }

        internal List<int> RunRequest(OpCheckDetailSelectionRequest request)
        {
            OpenRequest(request);
            // This overload returns the parent indexes the user selected.
            return request.SelectedParents;
        }

        internal bool RunRequest(OpCheckDetailSelectionRequest request, bool unused)
        {
            OpenRequest(request);
            // The extra unused flag only sets this overload apart, so it can return Success
            // instead of the selected parents.
            return request.Success;
        }

        internal bool RunRequest(OpsMultipleSelectionDialogRequest request)
        {
            OpenRequest(request);
            // The multiple-selection dialog reports only Success; the chosen items stay on the
            // request.
            return request.Success;
        }

        internal bool RunRequest(OpsPopupNumericEntryRequest request)
        {
            request.OpsContext = OpsContext;
            // A decimal separator other than "." is used and the decimal key is shown. For
            // example, "," gives separator "," with the key visible, while "." hides the key.
            if (m_OpsContext.CurrentDecimalSeparator != ".")
            {
                request.CurrencySeparator = m_OpsContext.CurrentDecimalSeparator;
                request.DecimalVisibile = true;
            }
            else
            {
                request.CurrencySeparator = ".";
                request.DecimalVisibile = false;
            }
            ((ICommandProcessor)request).Initialize();
            OpenRequest(request);
            return request.Success;
        }

        internal bool RunRequest(OpsPopupAlphaNumericEntryRequest request)
        {
            OpenRequest(request);
            // The alpha-numeric popup is opened without setting a context or calling Initialize
            // here, and its Success flag is returned.
            return request.Success;
        }

        internal bool RunRequest(OpsSimInputRequest request)
        {
            OpenRequest(request);
            // The SIM input, system and exception requests below are opened as given, and each
            // returns its Success flag.
            return request.Success;
        }

        /// <summary>
        /// Runs the OpsSimSystemRequest.
        /// </summary>
        /// <param name="request">The request to run.</param>
        internal bool RunRequest(OpsSimSystemRequest request)
        {
            OpenRequest(request);
            return request.Success;
        }

        internal bool RunRequest(OpsSimExceptionRequest request)
        {
            OpenRequest(request);
            return request.Success;
        }

        #region Event

        internal bool RunRequest(EventDateSelectRequest request)
        {
            // This overload checks for a null TransactionState, so it can run without a
            // transaction.
            bool translationEnabled = TransactionState == null ? false : TransactionState.Languages.MoreThanOneDefined;
            OpsEventDateSelectRequest opsRequest = new OpsEventDateSelectRequest();
            opsRequest.TranslatableTitle = request.Title;
            opsRequest.TranslatablePrompt = request.Prompt;
            opsRequest.ShowTranslateButton = translationEnabled &&
                (request.Title.HasTranslation || request.Prompt.HasTranslation);
            opsRequest.OpsContext = OpsContext;
            // The date picker starts on the caller's initial value.
            opsRequest.SelectedDate = request.InitialValue;
            ((ICommandProcessor)opsRequest).Initialize();

            OpenRequest(opsRequest);
            // IsCancelled is set on both paths, so callers can read it instead of the return
            // value. Value changes only on success.
            if (opsRequest.Success)
            {
                request.Value = opsRequest.SelectedDate;
                request.IsCancelled = false;
                return true;
            }
            else
            {
                request.IsCancelled = true;
                return false;
            }
        }
        #endregion  

        #region ExternalOrder
        internal bool RunRequest(OpsDTOViewCourierDialogRequest request)
        {
            // The external order dialogs below are opened as given, and each returns its
            // DialogResult.
            OpenRequest(request);
            return request.DialogResult;
        }

        internal bool RunRequest(OpsChecksPrintFailedToOrderDeviceRequest request)
        {
            OpenRequest(request);
            return request.DialogResult;
        }

        internal bool RunRequest(OpsChecksItemsFailedToPrintRequest request)
        {
            OpenRequest(request);
            return request.DialogResult;
        }
        #endregion
        internal DbLanguage GetEmployeeLanguage(int employeeId)
        {
            // The employee is read by ID and resolved through the overload below, which may prompt
            // the user to pick a language.
            DbKey.LangID langId = GetEmployeeLanguage(DataStore.ReadEmployeeByID(new DbKey.EmployeeID(employeeId)));
            DbLanguageInformation langInfo = DataStore.ReadLanguageInformationByID(langId);
            // A missing language record gives an empty locale name, while the id from the
            // resolution is still returned.
            return new DbLanguage { Id = langId.Value, TextLocaleName = langInfo == null ? string.Empty : langInfo.LocaleString };
        }

        internal DbKey.LangID GetEmployeeLanguage(DbEmployee employee)
        {
            // Only languages that have a language property count as valid choices for the checks
            // below.
            List<DbLanguageProperty> languageProperties = DataStore.ReadLanguageProperty();

            foreach (DbLanguageProperty language in languageProperties)
            {
                // The employee's own language is returned at once when it is configured. The cache
                // and the prompt are then never touched.
                if (employee.LangID == language.LangID)
                {
                    return employee.LangID;
                }
            }

            //Check whether the selection is cached
            if (EmployeeLanguageList.ContainsKey(employee.EmployeeID))
            {
                // A cached choice from an earlier prompt is reused only if it is still among the
                // configured languages.
                DbKey.LangID selectedLanguage = EmployeeLanguageList[employee.EmployeeID];
                foreach (DbLanguageProperty language in languageProperties)
                {
                    if (selectedLanguage == language.LangID)
                    {
                        return selectedLanguage;
                    }
                }

                //The cached language is no longer a valid selection
                EmployeeLanguageList.Remove(employee.EmployeeID);
            }

            //The employee's language is not defined or is not supported in this context, prompt for a language
            DbStringEntry name = new DbStringEntry();
            // The prompt shows the name of the employee's configured language, or an empty entry
            // when that language has no information record.
            DbLanguageInformation langInfo = DataStore.ReadLanguageInformationByID(employee.LangID);
            if (langInfo != null)
            {
                name = langInfo.Name;
            }
            int retVal;
            // PromptForLanguage offers the configured languages and returns the chosen id as an
            // int.
            retVal = new ChangeLanguageBase() { OpsProcessor = this }.PromptForLanguage(OpsText.ETitlesIds.Language, OpsText.EPromptsIds.NoLangPropertyLsm, languageProperties, name);


            // Only a positive result is cached. A zero or negative result is not stored, so the
            // next call prompts again.
            if (retVal > 0)
            {
                //Cache the user selection
                EmployeeLanguageList[employee.EmployeeID] = new DbKey.LangID(retVal);
            }

            // The prompt result is returned even when it is not positive, wrapped as a LangID.
            return new DbKey.LangID(retVal);
        }

        /// <summary>
        /// This method attempts to set the display language used by OPS and CBD
        /// to the language requested by the employee or workstation.  If the language
        /// request is not supported, a suitable default is selected.
        /// </summary>
        /// <returns>The language id</returns>
        internal int SetCurrentLanguageId(DataStoreClient DS, int employeeLangId, int workstationLangId)
        {
            // The employee's language wins unless it is zero. For example, employee 0 with
            // workstation 3 gives 3, while employee 2 with workstation 3 gives 2.
            int langId = employeeLangId != 0 ? employeeLangId : workstationLangId;
            SetDisplayLanguage(langId);
            // The guest check and customer display always get the workstation language, whatever
            // the employee chose.
            SetGuestCheckAndCustomerDisplayLanguage(workstationLangId, false);
            // The value returned is CurrentLangId as read after both calls, not the chosen langId
            // itself.
            return CurrentLangId;
        }
    }
}
