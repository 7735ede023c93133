/*
 * Shows Ops entry forms that ask the user yes/no questions or ask for numbers, percents, text,
 * dates, times and fire-time changes, and copies the answers back into the caller's request
 * objects. Each method follows the same steps: copy the caller's fields onto a new Ops form
 * request, call Initialize, call OpenRequest, then read Success and the entered values once it
 * returns. The numeric overloads run in a loop. Rejected input shows an error and opens a fresh
 * form, and cancelling returns false. The NumericRequest overload also records how the ID was
 * supplied in the shared m_AuthenticationType list and can journal it against the current guest
 * check.
 */
using System;
using System.Threading;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops
{
    using Elmetor.Ops.CommandHandlers;
    using Elmetor.Ops.Communications;
    using ELMETOR.ElmetorFingerPrintDeviceSupport;
    using OpsText;
    using State;
    using Input;

    /// <summary>
    /// This partial class is part of the OpsProcessor that
    /// contains methods that Ops uses to ask user questions.
    /// </summary>
    internal partial class OpsProcessor
    {
        #region Asking requests using Ops forms

        /// <summary>
        /// Returns the form's result value once OpenRequest returns. Unlike AskQuestion, the
        /// translate button here depends only on whether more than one language is defined, not on
        /// whether the texts have translations.
        /// </summary>
        internal Result AskYesNoSendNowCancelQuestion(ITranslatableString FireTimeText, ITranslatableString ChangeQuestion, bool bEnableSendNow)
        {
            // TransactionState is read without a null test, so it must be set before this is
            // called.
            bool bShowTranslateButton = this.TransactionState.Languages.MoreThanOneDefined;
            OpsAskYesNoSendNowCancelRequest request = new OpsAskYesNoSendNowCancelRequest();
            request.TranslatableFireTimeText = FireTimeText;
            request.TranslatableQuestion = ChangeQuestion;
            request.ShowTranslateButton = bShowTranslateButton;

            // The send-now flag goes to the form unchanged, and the form decides how it is shown.
            request.EnableSendNow = bEnableSendNow;

            this.OpenRequest(request);

            return request.result;
        }

        /// <summary>
        /// Brackets OpenRequest with UserWait and EndUserWait on the caller's logger, so the time
        /// spent waiting for the user is marked in that log, then returns the form's Yes flag.
        /// </summary>
        internal bool AskQuestion(CLogger logger, ITranslatableString s)
        {
            bool bShowTranslateButton = this.TransactionState.Languages.MoreThanOneDefined;

            OpsAskYesNoRequest request = new OpsAskYesNoRequest();
            request.TranslatableQuestion = s;
            // The translate button needs both conditions: more than one language defined and a
            // translation for this question. A question with no translation never shows it.
            request.ShowTranslateButton = (s.HasTranslation && bShowTranslateButton);

            logger.UserWait();

            OpenRequest(request);

            logger.EndUserWait();

            return request.Yes;
        }

        // Wrapper functions to allow formatted parameters, etc without converting to the translated type first.
        internal bool AskQuestion(CLogger logger, System.Enum e)
        {
            // Turns the enum into translatable text from this.Text, so callers can pass a text ID
            // directly.
            return this.AskQuestion(logger, new TransTextString(e, this.Text));
        }

        internal bool AskQuestion(CLogger logger, System.Enum e, string s)
        {
            // The enum is looked up as the translatable template, and s becomes the formatter's
            // only argument, wrapped as a FixedString.
            ITranslatableString template = new TransTextString(e, this.Text);
            TranslatableFormatter formattedTemplate = new TranslatableFormatter(template, new FixedString(s));
            return this.AskQuestion(logger, formattedTemplate);
        }

        internal bool AskQuestion(CLogger logger, System.Enum e, int checkNumber, String openTime, String salesTotal, String checkName)
        {
            ITranslatableString template = new TransTextString(e, this.Text);
            // The arguments go to the formatter in the order check number, open time, sales total
            // and check name. The template's placeholders must follow that order. The check number
            // is passed as an int, and the others are wrapped as FixedString.
            TranslatableFormatter formattedTemplate = new TranslatableFormatter(template, checkNumber, new FixedString(openTime), new FixedString(salesTotal), new FixedString(checkName));
            return this.AskQuestion(logger, formattedTemplate);
        }


        /// <summary>
        /// Adds the user-wait markers around the NumericRequest overload below and passes its
        /// result through unchanged.
        /// </summary>
        internal bool RunRequest(CLogger logger, NumericRequest request)
        {
            logger.UserWait();

            bool success = RunRequest(request);

            logger.EndUserWait();

            return success;
        }

        /// <summary>
        /// Does nothing when OpenAndConnectPinPad returns false. Otherwise it queues one work item
        /// on the thread pool and returns at once, so the caller is not held up while the pin pad
        /// waits for a card.
        /// </summary>
        internal void StartListeningForSpecialPinPadIfInstalled()
        {
            if (this.DeviceManager.OpenAndConnectPinPad())
            {
                // Start listening on the thread pool for card swipes
                ThreadPool.QueueUserWorkItem((ignored) =>
                {
                    // This call will block this thread until card data comes in from the special pin pad
                    this.DeviceManager.GetMagCardFromPinPad();
                });
            }
        }

        /// <summary>
        /// Asks for an integer that can come from a mag card, a barcode, a fingerprint or the
        /// keypad. The first non-null device data, checked in that order, wins. An accepted entry
        /// is parsed into request.Value within Minimum..Maximum, and request.Text gets the raw
        /// entry. For an EmployeeIDNumberRequest, the entry may also be journalled with the way it
        /// was supplied. Returns false only when the form is cancelled.
        /// </summary>
        internal bool RunRequest(NumericRequest request)
        {
            bool bShowTranslateButton = this.TransactionState.Languages.MoreThanOneDefined;
            // m_AuthenticationType is cleared once per call, not on each pass of the loop. A
            // manual entry that fails the range check keeps its record, and the next pass adds
            // another. So a second typed attempt that succeeds leaves two ManualEntry records, and
            // both are listed in the journal text.
            string allAuthenticationTypes = "";
            m_AuthenticationType.Clear();

            bool allowMagCard = request.AllowMagCard;

            OpsNumericEntryRequest Nrequest;
            while (true)
            {
                // Clears the fingerprint device's converted image before each form. The
                // fingerprint branch below is also taken when only this singleton value is set, so
                // a value left from an earlier scan would otherwise send a keyed entry there.
                ElmetorFingerPrintDeviceSupport.Instance.ResultConversionRawImageToFmd = null;
                Nrequest = new OpsNumericEntryRequest();
                Nrequest.TranslatableTitle = request.Title;
                Nrequest.TranslatablePrompt = request.Prompt;
                // The form is always an integer entry. The percent and decimal overloads use other
                // entry types.
                Nrequest.EntryType = OpsNumericEntryRequest.RequestEntryType.Integer;
                Nrequest.ShowTranslateButton = bShowTranslateButton &&
                    (request.Title.HasTranslation || request.Prompt.HasTranslation);
                Nrequest.IsPassword = request.IsPassword;
                Nrequest.AllowMagCard = request.AllowMagCard;
                Nrequest.AllowBarcode = request.AllowBarcode;
                Nrequest.AllowFingerPrintReader = request.AllowFingerPrintReader;
                Nrequest.OpsContext = OpsContext;

                // A zero or negative length leaves the form's default buffer length in place.
                if (request.BufferLength > 0)
                    Nrequest.SetBufferLength(request.BufferLength);

                // A missing initial value, or a generic request whose initial value is 0, opens
                // with an empty buffer. For example, InitialValue 0 shows "0" when IsGeneric is
                // false and an empty field when it is true. Any other value is shown as its
                // digits.
                if (request.InitialValue == null || (request.IsGeneric && request.InitialValue == 0))
                {
                    Nrequest.StuffBuffer(String.Empty);
                }
                else if (request.InitialValue != null)
                {
                    Nrequest.StuffBuffer(request.InitialValue.Value.ToString());
                }
                ((ICommandProcessor)Nrequest).Initialize();
                    // Initialize runs through ICommandProcessor after every property and the
                    // buffer are set, and before the form is opened. Success, Result and the
                    // device data fields are read only after OpenRequest returns.
                    OpenRequest(Nrequest);

                // A form that did not succeed means the user backed out. The method then returns
                // false without setting Text or writing a journal entry.
                if (Nrequest.Success)
                {
                    // BEGIN A004 PDTS #185, 186, 188, 189:
                    AuthenticationRecord AuthenticationRecord = new AuthenticationRecord();
                    if (Nrequest.MagStripeData != null)
                    {
                        string empID = String.Empty;
                        // A swiped card must decode from track 2 as an employee card. If it
                        // doesn't, the error is shown, no authentication record is added, and the
                        // form is shown again.
                        if (!MagCardUtils.IsElmetorEmplCard(Nrequest.MagStripeData.Track2Data, out empID))
                        {
                                ShowError(new CommandResult(EErrorIds.Failed_READ_INVALID_EMPLID));
                                continue;
                        }
                        // Replaces the form's result with the employee ID from the card, so the
                        // range check below tests that ID rather than any typed digits.
                        Nrequest.Result = empID;
                        // track mag card authentication for the audit log.
                        AuthenticationRecord.AuthenticationType = EAuthenticationTypeIds.MagCard;
                        AuthenticationRecord.AuthenticationID = empID;
                        m_AuthenticationType.Add(AuthenticationRecord);
                    }
                    else if (Nrequest.ScannerData != null)
                    {
                        // The barcode is checked against the current check session and data store.
                        // Only a successful check is accepted, and the barcode string itself
                        // becomes the entry.
                        BarcodeValidationData validatedData = BarcodeProcessor.ValidateBarcodeData(Nrequest.ScannerData, this.CheckSession, this.DataStore);
                        if (validatedData.ValidationResult.IsSuccess)
                        {
                            string barcode = string.Empty;
                            barcode = Nrequest.ScannerData.BarcodeString;
                            Nrequest.Result = barcode;

                            // track barcode authentication for the audit log.
                            AuthenticationRecord.AuthenticationType = EAuthenticationTypeIds.BarCode;
                            AuthenticationRecord.AuthenticationID = barcode;
                            m_AuthenticationType.Add(AuthenticationRecord);
                        }
                        else
                        {
                            ShowError(validatedData.ValidationResult);
                            continue;
                        }
                    }
                    // Added for Fingerprint
                    else if (Nrequest.FingerPrintData != null || ElmetorFingerPrintDeviceSupport.Instance.ResultConversionRawImageToFmd != null)
                    {
                        string base64IDStr = String.Empty;
                       // The fingerprint is matched in two steps that share base64IDStr by ref.
                       // The lookup fills it, and the login-ID validation may rewrite it. A
                       // failure in either step shows its result and shows the form again.
                       var result = FingerPrintReaderUtils.LookupFPInBothNewAndOldTemplates(Nrequest.FingerPrintData,
                            ref base64IDStr, this);
                        if (result.IsFailed)
                        {
                            ShowError(result);
                            continue;
                        }
                        result = FingerPrintReaderUtils.ValidateEmployeeLoginIDAndAlternateLoginID(
                          this.OpsContext.OpsProcessor, ref base64IDStr);
                        if (result.IsFailed)
                        {
                            ShowError(result);
                            continue;
                        }
                        // The ID found from the fingerprint becomes the entry, so it goes through
                        // the same range check as a typed ID.
                        Nrequest.Result = base64IDStr;

                        // track fingerprint authentication for the audit log.
                        AuthenticationRecord.AuthenticationType = EAuthenticationTypeIds.FingerPrint;
                        AuthenticationRecord.AuthenticationID = base64IDStr;
                        m_AuthenticationType.Add(AuthenticationRecord);
                    }
                    else
                    {
                        // track manual ID entry authentication for the audit log.
                       AuthenticationRecord.AuthenticationType = EAuthenticationTypeIds.ManualEntry;
                       // For a keyed entry, the recorded ID is the text as typed, before any
                       // numeric parsing.
                       AuthenticationRecord.AuthenticationID = Nrequest.Result;
                       m_AuthenticationType.Add(AuthenticationRecord);
                    }
                    // END PDTS #185, 186, 188, 189.

                    CommandResult validationResult = Utility.ReadLongNumericValue(
                        Nrequest.Result, request.Minimum, request.Maximum, ref request.Value, OpsNumberFormatInfo);
                    // ReadLongNumericValue parses the entry, checks it against Minimum and
                    // Maximum, and writes it into request.Value by ref. A generic request is
                    // accepted even when this check fails. A non-generic one shows the error and
                    // asks again.
                    if ((!request.IsGeneric) && (validationResult.IsFailed))
                    {
                        ShowError(validationResult);
                        continue;
                    }

                    // Convert AuthenticationType Enum into a String.
                    allAuthenticationTypes = "";
                    // Builds a space-separated list of the translated names of every recorded
                    // type, each followed by a space. For example, one card swipe gives the card
                    // word plus a trailing space. This string goes to the journal.
                    foreach (AuthenticationRecord authRecord in m_AuthenticationType)
                    {
                        ITranslatableString authEnumWord = new TransTextString((System.Enum)authRecord.AuthenticationType, Text);
                        allAuthenticationTypes += authEnumWord.ToString();
                        allAuthenticationTypes += " ";
                    }

                    // Passwords must also meet the workstation authentication requirements.
                    if (Nrequest.IsPassword)
                    {
                        // Only password entries must also pass the workstation authentication
                        // check. If it fails, the form is shown again without a new error message
                        // here.
                        bool authenticationSatisfied = CheckWorkstationAuthenticationNeeds();
                        if (!authenticationSatisfied) continue;
                    }
                    // Leaves the loop with Nrequest holding the accepted form, which the code
                    // below reads.
                    break;
                }
                else
                {
                    return false;
                }
            }

            AppOfflineInfo appOfflineInfo = new AppOfflineInfo(this);

            // CheckSession, its guest check and its employee session are read for every request
            // type, so CheckSession and EmplSession must be set even when nothing is journalled.
            CheckSession ckssn = this.CheckSession;
            GuestCheck gck = ckssn.GuestCheck;
            DbEmployee emp = ckssn.EmplSession.Employee;
            DbEmployee authEmp = null;

            // Only an employee ID request looks up the employee by the parsed value. Journalling
            // also needs that employee to exist and a journal to be present. The entry records the
            // current employee, the prompt, the type list and the authorizing employee. The
            // returned journal text is not used here.
            if (request is EmployeeIDNumberRequest)
            {
                authEmp = this.DataStore.ReadEmployeeByIdNumber(request.Value);
                if (authEmp != null)
                {
                        if (this.Journal != null)
                        {
                            string journalEntries;
                            Journal.LogAuthorizationType(gck, emp, Nrequest.TranslatablePrompt, allAuthenticationTypes, authEmp, out journalEntries);
                        }
                }
            }
            // Text gets the raw entry, whether that is a card ID, a barcode, a fingerprint ID or
            // typed text. Value holds the parsed number.
            request.Text = Nrequest.Result;
                return true;
        }

        /// <summary>
        /// Asks for a percent. The only check is that ReadDecimalValue can parse the entry into
        /// request.Value; there is no range check. Parse failures show the error and open a new
        /// form, and a cancel returns false.
        /// </summary>
        internal bool RunRequest(PercentRequest request)
        {
            bool bShowTranslateButton = this.TransactionState.Languages.MoreThanOneDefined;

            OpsNumericEntryRequest Nrequest;
            while (true)
            {
                Nrequest = new OpsNumericEntryRequest();
                Nrequest.TranslatableTitle = request.Title;
                Nrequest.TranslatablePrompt = request.Prompt;
                Nrequest.EntryType = OpsNumericEntryRequest.RequestEntryType.Percent;
                Nrequest.ShowTranslateButton = bShowTranslateButton &&
                    (request.Title.HasTranslation || request.Prompt.HasTranslation);
                Nrequest.OpsContext = OpsContext;

                if (request.InitialValue != null)
                {
                    // The initial value is shown using WeightToString, the same formatting used
                    // for weights. With no initial value, the buffer keeps the form's default.
                    Nrequest.StuffBuffer(WeightToString(request.InitialValue.Value));
                }
                ((ICommandProcessor)Nrequest).Initialize();
                OpenRequest(Nrequest);

                if (Nrequest.Success)
                {
                    CommandResult validationResult = Utility.ReadDecimalValue(
                        Nrequest.Result, ref request.Value, OpsNumberFormatInfo);
                    if (validationResult.IsFailed)
                    {
                        ShowError(validationResult);
                        continue;
                    }
                    break;
                }
                else
                {
                    return false;
                }
            }

            // Text keeps the string as entered, alongside the parsed decimal in Value.
            request.Text = Nrequest.Result;

            return true;
        }

        /// <summary>
        /// Asks once for free text, with no retry loop. Value is set only when the form succeeds,
        /// and a cancel returns false with Value unchanged.
        /// </summary>
        internal bool RunRequest(AlphaRequest request)
        {
            // A null TransactionState is allowed here and simply turns the translate button off.
            bool bShowTranslateButton = this.TransactionState != null && this.TransactionState.Languages.MoreThanOneDefined;
            // Whether caps lock starts on comes from the revenue center format settings, reached
            // through the processor's check session. That session must exist even when
            // TransactionState is null.
            bool capsLockOnStart = this.OpsContext.OpsProcessor.CheckSession.RvcParm.Format.EnableCapsLockOnStart;
            var opsContextKeyboardState = this.OpsContext.DefaultKeyboardState;

            OpsAlphaEntryRequest Nrequest = new OpsAlphaEntryRequest(capsLockOnStart);
            Nrequest.TranslatableTitle = request.Title;
            Nrequest.TranslatablePrompt = request.Prompt;
            Nrequest.ShowTranslateButton = bShowTranslateButton &&
                (request.Title.HasTranslation || request.Prompt.HasTranslation);

            Nrequest.OpsContext = OpsContext;

            // MaxLength and BufferLength are applied only when positive. Zero keeps the form's
            // defaults.
            if (request.MaxLength > 0)
                Nrequest.MaxLength = request.MaxLength;

            if (request.BufferLength > 0)
                Nrequest.SetBufferLength(request.BufferLength);

            // The initial text is placed in the buffer with the request's ResetAfterFirstKey flag,
            // which decides how the first key press treats the preset text.
            if (request.InitialValue != null)
                Nrequest.StuffBuffer(request.InitialValue, request.ResetAfterFirstKey);

            ((ICommandProcessor)Nrequest).Initialize();

            OpenRequest(Nrequest);

            if (Nrequest.Success)
            {
                request.Value = Nrequest.Result;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the system keyboard form. Both the translate button and caps lock are fixed to off,
        /// so the translation test below is always false.
        /// </summary>
        internal bool RunRequest(SysKbdRequest request)
        {
            bool bShowTranslateButton = false;
            bool capsLockOnStart = false;
            var opsContextKeyboardState = this.OpsContext.DefaultKeyboardState;

            OpsSysKbdRequest Nrequest = new OpsSysKbdRequest(capsLockOnStart, this.OpsContext);
            Nrequest.TranslatableTitle = request.Title;
            Nrequest.TranslatablePrompt = request.Prompt;
            Nrequest.ShowTranslateButton = bShowTranslateButton &&
                (request.Title.HasTranslation || request.Prompt.HasTranslation);
            Nrequest.OpsContext = OpsContext;
            Nrequest.IsPassword = request.IsPassword;
            ((ICommandProcessor)Nrequest).Initialize();

            OpenRequest(Nrequest);

            if (Nrequest.Success)
            {
                // On an HTML display the answer is taken from EntryArea. Other displays use
                // Result.
                if (Nrequest.OpsContext.GetDisplayType() == DisplayType.HTML)
                    request.Value = Nrequest.EntryArea;
                else
                    request.Value = Nrequest.Result;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Asks once for an entry shaped by a format. The note-field flag, UI element and data are
        /// given to the form's constructor rather than set afterwards.
        /// </summary>
        internal bool RunRequest(FormattedRequest request)
        {
            bool bShowTranslateButton = this.TransactionState != null && this.TransactionState.Languages.MoreThanOneDefined;

            OpsFormattedEntryRequest Nrequest = new OpsFormattedEntryRequest(request.IsNoteField, request.UIElement, request.Data);
            Nrequest.TranslatableTitle = request.Title;
            Nrequest.TranslatablePrompt = request.Prompt;
            Nrequest.ShowTranslateButton = bShowTranslateButton &&
                (request.Title.HasTranslation || request.Prompt.HasTranslation);

            Nrequest.OpsContext = OpsContext;

            // A null DisplayedFormat keeps the form's own default format.
            if (request.DisplayedFormat != null)
                Nrequest.SetDisplayedFormat(request.DisplayedFormat);

            // The initial value is placed in the buffer with false for the flag that the alpha
            // overload takes from ResetAfterFirstKey.
            if (request.InitialValue != null)
                Nrequest.StuffBuffer(request.InitialValue, false);

            ((ICommandProcessor)Nrequest).Initialize();

            OpenRequest(Nrequest);

            if (Nrequest.Success)
            {
                request.Value = Nrequest.Result;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Asks once for a date. The initial value preselects it, and on success the selected date
        /// becomes request.Value.
        /// </summary>
        internal bool RunRequest(DateRequest request)
        {
            bool bShowTranslateButton = this.TransactionState != null && this.TransactionState.Languages.MoreThanOneDefined;

            OpsDateEntryRequest Nrequest = new OpsDateEntryRequest();
            Nrequest.TranslatableTitle = request.Title;
            Nrequest.TranslatablePrompt = request.Prompt;
            Nrequest.ShowTranslateButton = bShowTranslateButton &&
                (request.Title.HasTranslation || request.Prompt.HasTranslation);

            Nrequest.OpsContext = OpsContext;

            if (request.InitialValue != null)
                Nrequest.SelectedDate = request.InitialValue;

            ((ICommandProcessor)Nrequest).Initialize();

            OpenRequest(Nrequest);

            if (Nrequest.Success)
            {
                request.Value = Nrequest.SelectedDate;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Works like the date overload but uses the large date form. It also sets IsCancelled on
        /// both paths, so callers can tell a cancel apart from the return value alone.
        /// </summary>
        internal bool RunRequest(LargeDateRequest request)
        {
            bool bShowTranslateButton = this.TransactionState != null && this.TransactionState.Languages.MoreThanOneDefined;

            OpsLargeDateEntryRequest Nrequest = new OpsLargeDateEntryRequest();
            Nrequest.TranslatableTitle = request.Title;
            Nrequest.TranslatablePrompt = request.Prompt;
            Nrequest.ShowTranslateButton = bShowTranslateButton &&
                (request.Title.HasTranslation || request.Prompt.HasTranslation);

            Nrequest.OpsContext = OpsContext;

            if (request.InitialValue != null)
                Nrequest.SelectedDate = request.InitialValue;

            ((ICommandProcessor)Nrequest).Initialize();

            OpenRequest(Nrequest);

            if (Nrequest.Success)
            {
                request.Value = Nrequest.SelectedDate;
                request.IsCancelled = false;
                return true;
            }

            request.IsCancelled = true;
            return false;
        }

        /// <summary>
        /// Asks for a date chosen from supplied month, date and year lists, with their current
        /// selections and a back-date flag. The translate button depends only on the language
        /// count.
        /// </summary>
        internal bool RunRequest(PeriodDateRequest request)
        {
            bool bShowTranslateButton = this.TransactionState != null && this.TransactionState.Languages.MoreThanOneDefined;

            OpsPeriodDateSelectRequest Nrequest = new OpsPeriodDateSelectRequest();
            Nrequest.TranslatableTitle = request.Title;
            Nrequest.TranslatablePrompt = request.Prompt;
            Nrequest.Months = request.Months;
            Nrequest.CurrentMonth = request.CurrentMonth;
            Nrequest.Dates = request.Dates;
            Nrequest.CurrentDate = request.CurrentDate;
            Nrequest.Years = request.Years;
            Nrequest.CurrentYear = request.CurrentYear;
            Nrequest.AllowBackDate = request.AllowBackDate;

            Nrequest.ShowTranslateButton = bShowTranslateButton;
            Nrequest.OpsContext = OpsContext;

            if (request.InitialValue != null)
                Nrequest.SelectedDate = request.InitialValue;

            ((ICommandProcessor)Nrequest).Initialize();

            OpenRequest(Nrequest);

            if (Nrequest.Success)
            {
                request.Value = Nrequest.SelectedDate;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Asks once for a time. The minute interval and 12/24-hour format are set before
        /// Initialize so the form is built with them.
        /// </summary>
        internal bool RunRequest(TimeRequest request)
        {
            bool bShowTranslateButton = this.TransactionState != null && this.TransactionState.Languages.MoreThanOneDefined;

            OpsTimeEntryRequest Nrequest = new OpsTimeEntryRequest();
            Nrequest.TranslatableTitle = request.Title;
            Nrequest.TranslatablePrompt = request.Prompt;
            Nrequest.ShowTranslateButton = bShowTranslateButton &&
                (request.Title.HasTranslation || request.Prompt.HasTranslation);

            Nrequest.OpsContext = OpsContext;

            if (request.InitialValue != null)
                Nrequest.SelectedTime = request.InitialValue;

            Nrequest.MinuteInterval = request.MinuteInterval;
            Nrequest.Is24HrTimeFmt = request.Is24HrTimeFmt;
            ((ICommandProcessor)Nrequest).Initialize();

            OpenRequest(Nrequest);

            if (Nrequest.Success)
            {
                request.Value = Nrequest.SelectedTime;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Round-trips hour, minute and AM/PM through the selector, which has a title but no
        /// prompt. request.Success is set to true on success and left unchanged on cancel.
        /// </summary>
        internal bool RunRequest(TimeSelectorRequest request)
        {
            bool bShowTranslateButton = this.TransactionState != null && this.TransactionState.Languages.MoreThanOneDefined;

            OpsTimeSelectorRequest Nrequest = new OpsTimeSelectorRequest(request.Is24HrTimeFmt);
            Nrequest.TranslatableTitle = request.Title;
            Nrequest.ShowTranslateButton = bShowTranslateButton &&
                request.Title.HasTranslation;

            Nrequest.OpsContext = OpsContext;
            Nrequest.Hour = request.Hour;
            Nrequest.Minute = request.Minute;
            Nrequest.AMPM = request.AMPM;
            ((ICommandProcessor)Nrequest).Initialize();

            OpenRequest(Nrequest);

            if (Nrequest.Success)
            {
                request.Hour = Nrequest.Hour;
                request.Minute = Nrequest.Minute;
                request.AMPM = Nrequest.AMPM;
                request.Success = true;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Asks for a date and time, starting from request.Value when it is set. On success, the
        /// selection is written back and then checked against an allowed window. A selection
        /// outside the window shows an error and returns false without reopening the form.
        /// </summary>
        internal bool RunRequest(DateTimeRequest request)
        {
            bool bShowTranslateButton = this.TransactionState != null && this.TransactionState.Languages.MoreThanOneDefined;

            OpsDateTimeSelectorRequest Nrequest = new OpsDateTimeSelectorRequest();
            Nrequest.TranslatableTitle = request.Title;
            Nrequest.TranslatablePrompt = request.Prompt;
            Nrequest.MaxDaysToAutoFire = request.MaxDaysToAutoFire;
            Nrequest.MinDaysToAutoFire = request.MinDaysToAutoFire;
            Nrequest.Is24HrTimeFmt = request.Is24HrTimeFmt;
            Nrequest.TimeEnabled = request.TimeEnabled;
            Nrequest.ShowAsapButton = request.ShowAsapButton;
            Nrequest.ShowTodayButton = request.ShowTodayButton;
            Nrequest.ShowTomorrowButton = request.ShowTomorrowButton;
            Nrequest.ShowNowButton = request.ShowNowButton;
            Nrequest.MaxEndDateTime = request.MaxEndDateTime;

            Nrequest.ShowTranslateButton = bShowTranslateButton &&
                (request.Title.HasTranslation || request.Prompt.HasTranslation);

            Nrequest.OpsContext = OpsContext;

            if (request.Value != null)
                Nrequest.SelectedDateTime = request.Value;

            ((ICommandProcessor)Nrequest).Initialize();

            OpenRequest(Nrequest);

            if (Nrequest.Success)
            {
                // The selection is written into request.Value before the window check, so a
                // rejected selection still leaves the out-of-range value in the request.
                request.Value = Nrequest.SelectedDateTime;
                // The latest allowed time defaults to now plus MaxDaysToAutoFire days. With 7, a
                // selection more than a week ahead is refused.
                DateTime MaxEndDateTime = DateTime.Now.AddDays(request.MaxDaysToAutoFire);

                // An explicit maximum end time overrides the day limit.
                if (request.MaxEndDateTime != DateTime.MinValue)
                {
                    MaxEndDateTime = request.MaxEndDateTime;
                }

                // The earliest allowed time is now minus MinDaysToAutoFire days. With 2, a
                // selection from three days ago is refused.
                DateTime MinDateTime = DateTime.Now.AddDays(request.MinDaysToAutoFire * -1);
                if (Nrequest.SelectedDateTime > MaxEndDateTime)
                {
                    // The limit is shown in the general short date and time pattern ("g") of the
                    // transaction culture. TransactionState must therefore be set whenever a
                    // selection is rejected.
                    string MaxDateTime = MaxEndDateTime.ToString("g",
                        this.TransactionState.TransCultureInfo.DateTimeFormat);
                    this.ShowError(StringUtils.SafeStringFormat(OpsContext.OpsTranslatedText.GetString(
                        (System.Enum)EDialogIds.DATESELECTOR_NO_MORE_THAN), new Object[] { MaxDateTime }));
                    request.Success = false;
                    return false;
                }
                else if (Nrequest.SelectedDateTime < MinDateTime)
                {
                    string dateTime = MinDateTime.ToString("g",
                        this.TransactionState.TransCultureInfo.DateTimeFormat);

                    this.ShowError(StringUtils.SafeStringFormat(OpsContext.OpsTranslatedText.GetString(
                        (System.Enum)EDialogIds.DATESELECTOR_NO_EARLIER_THAN), new Object[] { dateTime }));
                    request.Success = false;
                    return false;
                }

                // Success is set explicitly on both outcomes of the check, so a caller reading
                // request.Success sees the result of the window test as well as the form's.
                request.Success = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Asks for a start and end date and time. The bounds and all picker lists and current
        /// values are copied to the form, and only the chosen start and end come back on success.
        /// </summary>
        internal bool RunRequest(DateTimeRangeRequest request)
        {
            bool bShowTranslateButton = this.TransactionState != null && this.TransactionState.Languages.MoreThanOneDefined;

            OpsDateTimeRangeRequest Nrequest = new OpsDateTimeRangeRequest();
            Nrequest.TranslatableTitle = request.Title;
            Nrequest.TranslatablePrompt = request.Prompt;
            Nrequest.ShowTranslateButton = bShowTranslateButton;

            Nrequest.OpsContext = OpsContext;

            Nrequest.StartDateTime = request.StartDateTime;
            Nrequest.EndDateTime = request.EndDateTime;
            Nrequest.MinStartDateTime = request.MinStartDateTime;
            Nrequest.MaxEndDateTime = request.MaxEndDateTime;
            Nrequest.CurrentMonth = request.CurrentMonth;
            Nrequest.Months = request.Months;
            Nrequest.CurrentDate = request.CurrentDate;
            Nrequest.Dates = request.Dates;
            Nrequest.CurrentYear = request.CurrentYear;
            Nrequest.Years = request.Years;
            Nrequest.CurrentMinute = request.CurrentMinute;
            Nrequest.Minutes = request.Minutes;
            Nrequest.CurrentHour = request.CurrentHour;
            Nrequest.Hours = request.Hours;
            ((ICommandProcessor)Nrequest).Initialize();

            OpenRequest(Nrequest);

            if (Nrequest.Success)
            {
                request.StartDateTime = Nrequest.StartDateTime;
                request.EndDateTime = Nrequest.EndDateTime;

                request.Success = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows the fire-time change form and returns its return code in request.Value on success.
        /// </summary>
        internal bool RunRequest(FireTimeChangeRequest request)
        {
            bool bShowTranslateButton = this.TransactionState != null && this.TransactionState.Languages.MoreThanOneDefined;

            OpsFireTimeChangeRequest Nrequest = new OpsFireTimeChangeRequest();
            Nrequest.TranslatableTitle = request.Title;
            Nrequest.TranslatablePrompt = request.Prompt;
            Nrequest.ShowTranslateButton = bShowTranslateButton &&
                (request.Title.HasTranslation || request.Prompt.HasTranslation);
            Nrequest.OpsContext = OpsContext;
            ((ICommandProcessor)Nrequest).Initialize();

            OpenRequest(Nrequest);

            if (Nrequest.Success)
            {
                request.Value = Nrequest.RetCode;
                request.Success = true;
                return true;
            }

            return false;
        }


        /// <summary>
        /// Asks for a decimal number that may be entered manually or read from a mag card,
        /// a barcode or a fingerprint reader, as far as the request allows each of them.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        internal bool RunRequest(NumberRequestExtensibility request)
        {
            // Asks for a decimal from a card, a barcode, a fingerprint or the keypad, and rejects
            // any source the request does not allow. Only keyed entries are parsed into
            // request.Value; the other sources pass their ID back through Text and the matching
            // device data field. Every accepted entry, not just passwords, must pass the
            // workstation authentication check before the loop ends.
            bool bShowTranslateButton = this.TransactionState.Languages.MoreThanOneDefined;

            OpsNumericEntryRequest Nrequest;
            while (true)
            {
                Nrequest = new OpsNumericEntryRequest();
                Nrequest.TranslatableTitle = request.Title;
                Nrequest.TranslatablePrompt = request.Prompt;
                Nrequest.DecimalSeparator = request.DecimalSeparator;
                Nrequest.EntryType = OpsNumericEntryRequest.RequestEntryType.Decimal;
                Nrequest.ShowTranslateButton = bShowTranslateButton &&
                    (request.Title.HasTranslation || request.Prompt.HasTranslation);
                Nrequest.IsPassword = request.IsPassword;
                Nrequest.AllowMagCard = request.AllowMagCard;
                Nrequest.AllowBarcode = request.AllowBarcode;
                Nrequest.AllowFingerPrintReader = request.AllowFingerPrintReader;
                // The allowed sources are copied onto the form, and the checks below read them
                // back from the form rather than from the request.
                Nrequest.AllowManualEntry = request.AllowManualEntry;
                Nrequest.AllowElmetorEmployeeCard = request.AllowElmetorEmployeeCard;
                if (!request.AllowManualEntry)
                {
                    // Without manual entry, the form uses the resource named here instead of its
                    // default.
                    Nrequest.ResourceName = "NonManualEntryDialog";
                }

                Nrequest.OpsContext = OpsContext;

                if (request.InitialValue != null)
                {
                    Nrequest.StuffBuffer(request.InitialValue.Value.ToString());
                }
                ((ICommandProcessor)Nrequest).Initialize();
                // The separator is set again after Initialize, so the form opens with the
                // request's separator whatever Initialize left in place.
                Nrequest.DecimalSeparator = request.DecimalSeparator;
                // Here the fingerprint device's converted image is cleared after Initialize and
                // just before the form opens. This keeps a stale image from selecting the
                // fingerprint branch.
                ElmetorFingerPrintDeviceSupport.Instance.ResultConversionRawImageToFmd = null;
                OpenRequest(Nrequest);

                if (Nrequest.Success)
                {
                    // Starts as Manual, and each branch below overwrites it with the source
                    // actually used.
                    request.EnteredMethod = ResponseEntryMethod.Manual;
                    if (Nrequest.MagStripeData != null)
                    {
                        // A source the request does not allow gets its own error message, and the
                        // form is shown again.
                        if (!Nrequest.AllowMagCard)
                        {
                            ShowError(EErrorIds.Failed_MAGCARD_RECEIVED);
                            continue;                               // to re-run
                        }

                        var empID = string.Empty;
                        request.EnteredMethod = ResponseEntryMethod.MagCard;
                        request.MagStripeData = Nrequest.MagStripeData;
                        // Any card is accepted when mag cards are allowed. An employee card also
                        // needs AllowElmetorEmployeeCard and is reported with its own entry
                        // method.
                        if (MagCardUtils.IsElmetorEmplCard(Nrequest.MagStripeData.Track2Data, out empID))
                        {
                            if (!Nrequest.AllowElmetorEmployeeCard)
                            {
                                ShowError(EErrorIds.Failed_EMPLOYEE_ON_MAGCARD_RECEIVED);
                                continue;
                            }
                            request.EnteredMethod = ResponseEntryMethod.ElmetorEmployeeMagCard;
                        }

                        // The result becomes the out value from the employee card check in both
                        // cases. Callers that need the stripe itself read request.MagStripeData.
                        Nrequest.Result = empID;
                    }
                    else if (Nrequest.ScannerData != null)
                    {
                        if (!Nrequest.AllowBarcode)
                        {
                            ShowError(EErrorIds.Failed_BARCODE_RECEIVED);
                            continue;                               // to re-run
                        }
                        request.EnteredMethod = ResponseEntryMethod.BarCode;
                        string barcode = string.Empty;
                        barcode = Nrequest.ScannerData.BarcodeString;
                        Nrequest.Result = barcode;
                        // The full scanner data is handed back as well as the barcode string,
                        // which becomes the entry text.
                        request.ScannerData = Nrequest.ScannerData;
                    }

                    else if ((Nrequest.FingerPrintData != null) || (ElmetorFingerPrintDeviceSupport.Instance.ResultConversionRawImageToFmd != null))
                    {
                        if (!Nrequest.AllowFingerPrintReader)
                        {
                            ShowError(EErrorIds.Failed_FINGERPRINT_RECEIVED);
                            continue;                               // to re-run
                        }

                        request.EnteredMethod = ResponseEntryMethod.FingerPrint;
                        string base64IDStr = string.Empty;
                        // Uses the same two-step lookup and validation as the NumericRequest
                        // overload. base64IDStr is filled by the first step and may be rewritten
                        // by the second.
                        var result = FingerPrintReaderUtils.LookupFPInBothNewAndOldTemplates(Nrequest.FingerPrintData,
                            ref base64IDStr, this);
                        if (result.IsFailed)
                        {
                            ShowError(result);
                            continue;
                        }
                        result = FingerPrintReaderUtils.ValidateEmployeeLoginIDAndAlternateLoginID(
                          this.OpsContext.OpsProcessor, ref base64IDStr);
                        if (result.IsFailed)
                        {
                            ShowError(result);
                            continue;
                        }
                        Nrequest.Result = base64IDStr;
                        request.FingerPrintData = Nrequest.FingerPrintData;
                    }

                    else
                    {
                        if (!Nrequest.AllowManualEntry)
                        {
                            ShowError(EErrorIds.Failed_ATTEMPT_MANUAL_ENTRY);
                            continue;                               // to re-run
                        }
                        request.EnteredMethod = ResponseEntryMethod.Manual;
                        // Only keyed entries are parsed into request.Value, with no range limit. A
                        // parse failure shows the error and asks again.
                        CommandResult validationResult = Utility.ReadDecimalValue(
                            Nrequest.Result, ref request.Value, OpsNumberFormatInfo);
                        if (validationResult.IsFailed)
                        {
                            ShowError(validationResult);
                            continue;
                        }
                    }

                    // The entry is accepted once the workstation authentication requirements are met.
                    if (CheckWorkstationAuthenticationNeeds()) break;
                }
                else
                {
                    return false;
                }
            }

            // Text carries the entry for every source. For card, barcode and fingerprint entries
            // it is the only form of the answer, because Value is not parsed for them.
            request.Text = Nrequest.Result;
            return true;
        }

        /// <summary>
        /// Asks for a whole number that may be entered manually or read from a mag card,
        /// a barcode or a fingerprint reader, as far as the request allows each of them.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        internal bool RunRequest(NumericRequestExtensibility request)
        {
            // Works like the decimal overload above but asks for an integer and sets no decimal
            // separator. A keyed entry is parsed over the full long range, so only unparsable
            // input is rejected.
            bool bShowTranslateButton = this.TransactionState.Languages.MoreThanOneDefined;

            OpsNumericEntryRequest Nrequest;
            while (true)
            {
                Nrequest = new OpsNumericEntryRequest();
                Nrequest.TranslatableTitle = request.Title;
                Nrequest.TranslatablePrompt = request.Prompt;
                Nrequest.EntryType = OpsNumericEntryRequest.RequestEntryType.Integer;
                Nrequest.ShowTranslateButton = bShowTranslateButton &&
                    (request.Title.HasTranslation || request.Prompt.HasTranslation);
                Nrequest.IsPassword = request.IsPassword;
                Nrequest.AllowMagCard = request.AllowMagCard;
                Nrequest.AllowBarcode = request.AllowBarcode;
                Nrequest.AllowFingerPrintReader = request.AllowFingerPrintReader;
                Nrequest.AllowManualEntry = request.AllowManualEntry;
                Nrequest.AllowElmetorEmployeeCard = request.AllowElmetorEmployeeCard;
                if (!request.AllowManualEntry)
                {
                    Nrequest.ResourceName = "NonManualEntryDialog";
                }

                Nrequest.OpsContext = OpsContext;

                if (request.InitialValue != null)
                {
                    Nrequest.StuffBuffer(request.InitialValue.Value.ToString());
                }
                ((ICommandProcessor)Nrequest).Initialize();
                // Clears the fingerprint device's converted image after Initialize and just before
                // the form opens, for the same reason as in the decimal overload.
                ElmetorFingerPrintDeviceSupport.Instance.ResultConversionRawImageToFmd = null;
                OpenRequest(Nrequest);

                if (Nrequest.Success)
                {
                    request.EnteredMethod = ResponseEntryMethod.Manual;
                    if (Nrequest.MagStripeData != null)
                    {
                        if (!Nrequest.AllowMagCard)
                        {
                            ShowError(EErrorIds.Failed_MAGCARD_RECEIVED);
                            continue;                               // to re-run
                        }

                        var empID = string.Empty;
                        request.EnteredMethod = ResponseEntryMethod.MagCard;
                        request.MagStripeData = Nrequest.MagStripeData;
                        // An employee card needs AllowElmetorEmployeeCard and is reported as
                        // ElmetorEmployeeMagCard. Other cards stay as MagCard, and the stripe is
                        // returned in request.MagStripeData.
                        if (MagCardUtils.IsElmetorEmplCard(Nrequest.MagStripeData.Track2Data, out empID))
                        {
                            if (!Nrequest.AllowElmetorEmployeeCard)
                            {
                                ShowError(EErrorIds.Failed_EMPLOYEE_ON_MAGCARD_RECEIVED);
                                continue;
                            }
                            request.EnteredMethod = ResponseEntryMethod.ElmetorEmployeeMagCard;
                        }

                        Nrequest.Result = empID;
                    }

                    else if (Nrequest.ScannerData != null)
                    {
                        if (!Nrequest.AllowBarcode)
                        {
                            ShowError(EErrorIds.Failed_BARCODE_RECEIVED);
                            continue;                               // to re-run
                        }
                        request.EnteredMethod = ResponseEntryMethod.BarCode;
                        string barcode = string.Empty;
                        barcode = Nrequest.ScannerData.BarcodeString;
                        Nrequest.Result = barcode;
                        request.ScannerData = Nrequest.ScannerData;
                    }

                    else if ((Nrequest.FingerPrintData != null) || (ElmetorFingerPrintDeviceSupport.Instance.ResultConversionRawImageToFmd != null))
                    {
                        if (!Nrequest.AllowFingerPrintReader)
                        {
                            ShowError(EErrorIds.Failed_FINGERPRINT_RECEIVED);
                            continue;                               // to re-run
                        }

                        request.EnteredMethod = ResponseEntryMethod.FingerPrint;
                        string base64IDStr = string.Empty;
                        var result = FingerPrintReaderUtils.LookupFPInBothNewAndOldTemplates(Nrequest.FingerPrintData,
                            ref base64IDStr, this);
                        if (result.IsFailed)
                        {
                            ShowError(result);
                            continue;
                        }
                        result = FingerPrintReaderUtils.ValidateEmployeeLoginIDAndAlternateLoginID(
                          this.OpsContext.OpsProcessor, ref base64IDStr);
                        if (result.IsFailed)
                        {
                            ShowError(result);
                            continue;
                        }
                        Nrequest.Result = base64IDStr;
                        request.FingerPrintData = Nrequest.FingerPrintData;
                    }

                    else
                    {
                        if (!Nrequest.AllowManualEntry)
                        {
                            ShowError(EErrorIds.Failed_ATTEMPT_MANUAL_ENTRY);
                            continue;                               // to re-run
                        }
                        request.EnteredMethod = ResponseEntryMethod.Manual;
                        // The bounds are long.MinValue and long.MaxValue, so this call rejects
                        // only text that cannot be read as a whole number.
                        CommandResult validationResult = Utility.ReadLongNumericValue(
                            Nrequest.Result, long.MinValue, long.MaxValue, ref request.Value, OpsNumberFormatInfo);
                        if (validationResult.IsFailed)
                        {
                            ShowError(validationResult);
                            continue;
                        }
                    }

                    //    Things were successful, exit the while loop.
                    if (CheckWorkstationAuthenticationNeeds()) break;
                }
                else
                {
                    return false;
                }
            }

            // As in the decimal overload, Text is the answer for every source, and Value is set
            // only for keyed entries.
            request.Text = Nrequest.Result;
            return true;
        }

        #endregion  // Asking requests using Ops forms
    }
}
