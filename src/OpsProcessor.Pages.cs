/*
 * Sets the operator and guest-check/customer-display languages and their number separators, picks
 * and shows pages for the login, home and transaction states, hosts the Engage welcome screen,
 * keeps a page trail for back navigation, and sets up and tears down extensibility applications.
 * UpdateCurrentPage works out the state, and on a state change or a forced call it runs
 * SetLoginPage, SetHomePage or SetTransactionPage. Each of those tries a conditional page from
 * FindDefaultPage, falls back to the page assignment record, then calls SystemSetPage, which
 * resets m_PageTrail and displays through SetCurrentPage. SetCurrentPage also hides Engage when
 * _EngageDisplayed is set. Separator changes from SetNumberFormatFromPropertyLocale must run after
 * the CultureInfo fields are created, because it edits those instances in place.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;


#region ELMETOR Namespaces
using Elmetor.LES.EGateway;
using Elmetor.Ops.Common;
using Elmetor.Ops.Extensibility;
using Elmetor.Ops.DetailedTiming;
using Elmetor.Ops.Hardware;
using Elmetor.PosCore.Common;
using Elmetor.Ops.State;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.DataStore;
using Elmetor.PosCore.Extensibility.Implementation;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Printing;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Transaction;
#endregion




namespace Elmetor.Ops
{
    internal partial class OpsProcessor : IOpsProcessor, IPrintStateProvider, Elmetor.Engage.Hosting.IHostApplication
    {
        //********************************************************************************************************************

        // Ops Processor 

        //********************************************************************************************************************
        #region Ops Processor

        //****************************************************************************************
        #region Transaction Methods

        internal void SetGuestCheckAndCustomerDisplayLanguage(int langId, bool transactionOverride)
        {
            // A language id of 0 means none was given, so the default EN_US_LANGID is used from
            // here on.
            if (langId == 0) langId = EN_US_LANGID;

            this.GuestCheckAndCustomerDisplayLangId = langId;

            // Keeps the language only when it was chosen as a transaction override; 0 here means
            // no override is active.
            this.PopupGuestCheckAndCustomerDisplayLangId = transactionOverride ? langId : 0;

            // The locale id comes from the language id, and a fresh CultureInfo is built from that
            // locale.
            this.CurrentGuestCheckAndCustomerDisplayLocaleId = this.GetLanguagesLocaleID(langId);
            this.CurrentGuestCheckAndCustomerDisplayCultureInfo = new CultureInfo(this.CurrentGuestCheckAndCustomerDisplayLocaleId);
            // Must run after the culture above is assigned, because it overwrites that instance's
            // separators with the property locale's separators. Without it the new culture would
            // keep its built-in separators.
            this.SetNumberFormatFromPropertyLocale();
            this.DeviceManager.SetCustomerDisplayFont(this.GuestCheckAndCustomerDisplayLangId);
            // The customer display is refreshed only while a check session exists; otherwise only
            // the stored language and culture change.
            if (CheckSession != null)
            {
                CustomerDisplay.UpdateData(this);
            }
        }

        /// <summary>
        /// Sets the operator-facing language and culture, which also become the transaction's
        /// culture.
        /// </summary>
        internal void SetDisplayLanguage(int langId)
        {
            if (langId == 0) langId = EN_US_LANGID;

            // As with the guest check language, 0 falls back to EN_US_LANGID before the locale and
            // culture are derived.
            this.CurrentLangId = langId;
            this.CurrentLocaleId = this.GetLanguagesLocaleID(langId);

            this.CurrentCultureInfo = new System.Globalization.CultureInfo(this.CurrentLocaleId);
            this.SetNumberFormatFromPropertyLocale();

            // TransactionState receives the same CultureInfo reference, so any later in-place
            // separator edits on CurrentCultureInfo also show through it.
            TransactionState.TransCultureInfo = this.CurrentCultureInfo;
        }

        /// <summary>
        /// Reads the property record for the transaction state's property id. Nothing changes when
        /// the record or its locale info is missing, or when LocaleInfoID is 0, so the cultures
        /// keep their default separators.
        /// </summary>
        internal void SetNumberFormatFromPropertyLocale()
        {
            DbProperty property = DataStore.ReadPropertyByID(this.TransactionState.PropertyParm.HierUnit.PropertyID.Value);

            if (property != null)
            {
                DbLocaleInformation locale = property.LocaleInfo;
                if (locale != null && locale.LocaleInfoID.Value != 0)
                {
                    // Updates OpsNumberFormatInfo first; the copies below take their values from
                    // it, so this order matters.
                    PrintInfo.ReplaceSeparators(this.OpsNumberFormatInfo, locale);

                    // Each culture is checked on its own because either may still be unset, for
                    // example when the operator language is set before any guest check language.
                    if (CurrentCultureInfo != null)
                    {
                        SetNumberFormatInsideCultureInfo(ref CurrentCultureInfo);
                    }
                    if (CurrentGuestCheckAndCustomerDisplayCultureInfo != null)
                    {
                        SetNumberFormatInsideCultureInfo(ref CurrentGuestCheckAndCustomerDisplayCultureInfo);
                    }
                }
            }
            
        }

        /// <summary>
        /// Copies only the four decimal and group separators into the given culture's NumberFormat,
        /// editing the instance in place. Currency symbol, digits and patterns are left as they
        /// were.
        /// </summary>
        private void SetNumberFormatInsideCultureInfo(ref CultureInfo cultureInfo)
        {
            cultureInfo.NumberFormat.CurrencyDecimalSeparator = OpsNumberFormatInfo.CurrencyDecimalSeparator;
            cultureInfo.NumberFormat.CurrencyGroupSeparator = OpsNumberFormatInfo.CurrencyGroupSeparator;
            cultureInfo.NumberFormat.NumberDecimalSeparator = OpsNumberFormatInfo.NumberDecimalSeparator;
            cultureInfo.NumberFormat.NumberGroupSeparator = OpsNumberFormatInfo.NumberGroupSeparator;
        }
        #endregion

        #region Check messages

        /// <summary>
        /// Reads through CheckSession.GuestCheck, so CheckSession must be set before this is read.
        /// </summary>
        internal bool CheckTransactionIsActive
        {
            get { return this.CheckSession.GuestCheck.CheckTransactionIsActive; }
        }
        #endregion

        #region Interface Methods

        /// <summary>
        /// Looks up the localized text for the enum value and shows it as an untitled message
        /// dialog.
        /// </summary>
        internal object ShowStatusPopup(Enum message)
        {
            return this.ShowStatusPopup(this.GetOpsText(message));
        }

        internal object ShowStatusPopup(string text)
        {
            // The returned object identifies the dialog; pass it to EndStatusPopup to close that
            // dialog.
            return this.ApplicationContext.StartMessageDialogExt(string.Empty, text);            
        }

        /// <summary>
        /// Ends the message dialog that ShowStatusPopup opened, identified by the object it
        /// returned.
        /// </summary>
        internal void EndStatusPopup(object dialogId = null)
        {
            this.ApplicationContext.EndMessageDialog(dialogId);
        }

        #endregion

        #endregion

        //********************************************************************************************************************

        // Page Management

        //********************************************************************************************************************
        #region Page Management

        internal void GoToLoginPage()
        {
            // Passes force as false, so a repeated failure does not pop up the "still invalid"
            // error.
            SetLoginPage(false);
        }

        /// <summary>
        /// Chooses the login screen. On newer Windows it tries the Engage welcome page first, then
        /// the sign-in page. Any failure ends on the application's default error page, with the
        /// reason text.
        /// </summary>
        private void SetLoginPage(bool force)
        {
            // Stays true until an Engage welcome page has been shown, and means the sign-in page
            // still has to be chosen.
            bool DefaultPage = true;
            string reason = null;
            // Read once and may be null; every use below checks for null before reading its
            // default page numbers.
            DbPageAssignment pa = this.DataStore.ReadPageAssignment(this.CurrentWsRvcId);
            // The Engage welcome path is tried only when WindowsVersion is 6.3 or higher; older
            // versions go straight to the sign-in lookup below.
            if (WindowsVersion >= 6.3)
            {
                // EngageDisabled is tested only after this call has run.
                CheckToInitializeEngage();
                if (!EngageDisabled)
                {
                    try
                    {
                        // Returns 0 when no LoginIfEngage condition matches, and the page
                        // assignment's DefaultWelcomePageObjNum is then used if it is non-zero.
                        int pageNumber = FindDefaultPage(EMC.Data.Constants.StateType.LoginIfEngage);
                        if (pageNumber == 0)
                        {
                            if (pa != null && pa.DefaultWelcomePageObjNum != 0)
                            {
                                pageNumber = pa.DefaultWelcomePageObjNum;
                                // The welcome message is posted before the flag is set, so
                                // _EngageDisplayed is only true once the page was requested. A
                                // later SetCurrentPage relies on that flag to post the hide
                                // message.
                                SetEngageWelcomePage(pageNumber);
                                DefaultPage = false;
                                SetEngageDisplayed();
                            }
                        }
                        else
                        {
                            SetEngageWelcomePage(pageNumber);
                            DefaultPage = false;
                            SetEngageDisplayed();
                        }
                        // Reached only when no welcome page was found; after an exception before
                        // this point, Engage is disabled and the sign-in page is set below.
                        if (DefaultPage)
                        {
                            // Conditional Login page first, then DefaultSignInPageObjNum. For
                            // example, with no matching condition and a default of 12, page 12 is
                            // shown; with both 0, only the reason text is set.
                            pageNumber = FindDefaultPage(EMC.Data.Constants.StateType.Login);
                            if (pageNumber == 0 && pa != null && pa.DefaultSignInPageObjNum != 0)
                            {
                                pageNumber = pa.DefaultSignInPageObjNum;
                            }
                            if (pageNumber == 0)
                            {
                                reason = "Unable to find valid login page in page assignment.";
                            }
                            else
                            {
                                // SystemSetPage returns null on success and a reason text on
                                // failure, which drives the outcome handling at the end of this
                                // method.
                                reason = SystemSetPage(pageNumber, string.Empty);
                            }
                        }
                    }
                    catch (UriFormatException ex)
                    {
                        // A separate handler for a bad Uri, which SetEngageWelcomePage raises when
                        // it parses EGatewayURL. The operator sees the error text, the exception
                        // message and the Engage switch message.
                        OpsLogger.LogAlwaysError(string.Format("Invalid EmcService URL: {0}", ex));

                        var message = new StringBuilder();
                        message.AppendLine(Text.GetString(OpsText.EEngageIds.ErrorMessage));
                        message.AppendLine();
                        message.AppendLine(ex.Message);
                        message.AppendLine();
                        message.AppendLine(Text.GetString(OpsText.EEngageIds.EngageSwitchMessage));

                        this.ShowError(message.ToString());
                        // Disabling Engage here lets the block below show the sign-in page in this
                        // same call.
                        this.EngageDisabled = true;
                    }
                    catch (Exception ex)
                    {
                        // Any other failure, including one in the sign-in lookup inside the try,
                        // is reported the same way. Because DefaultPage is still true, the lookup
                        // below then runs again.
                        OpsLogger.LogAlwaysError(string.Format("Engage enabled, unable to show welcome: {0}", ex));

                        var message = new StringBuilder();
                        message.AppendLine(Text.GetString(OpsText.EEngageIds.ErrorMessage));
                        message.AppendLine();
                        message.AppendLine(ex.Message);
                        message.AppendLine();
                        message.AppendLine(Text.GetString(OpsText.EEngageIds.EngageSwitchMessage));

                        this.ShowError(message.ToString());
                        this.EngageDisabled = true;
                    }
                }
                // Runs when Engage was disabled from the start or was just disabled by a handler
                // above, as long as no welcome page was shown.
                if (EngageDisabled && DefaultPage)
                {
                    int pageNumber = FindDefaultPage(EMC.Data.Constants.StateType.Login);
                    if (pageNumber == 0 && pa != null && pa.DefaultSignInPageObjNum != 0)
                    {
                        pageNumber = pa.DefaultSignInPageObjNum;
                    }
                    if (pageNumber == 0)
                    {
                        reason = "Unable to find valid login page in page assignment.";
                    }
                    else
                    {
                        reason = SystemSetPage(pageNumber, String.Empty);
                    }
                }
            }
            else if (DefaultPage)
            {
                // On older Windows DefaultPage is always still true, so this is the same two-step
                // sign-in lookup without Engage.
                int pageNumber = FindDefaultPage(EMC.Data.Constants.StateType.Login);
                if (pageNumber == 0 && pa != null && pa.DefaultSignInPageObjNum != 0)
                {
                    pageNumber = pa.DefaultSignInPageObjNum;
                }
                if (pageNumber == 0)
                {
                    reason = "Unable to find valid login page in page assignment.";
                }
                else
                {
                    reason = SystemSetPage(pageNumber, String.Empty);
                }
            }
            
            // A non-null reason means no login page could be shown, whichever branch was taken.
            if (reason != null)
            {
                // The popup appears only on a forced retry that follows an earlier failure, so a
                // broken assignment does not raise the error on every state check.
                if (_PreviousLoginFailed && force)
                {
                    ShowError("Login page assignment still invalid. Continuing to display error page.");
                }
                // Remembered so that the next forced attempt that also fails shows the popup.
                _PreviousLoginFailed = true;

                // Continue to show the error screen by defaulting to it after defaulting fails
                ApplicationContext.DisplayDefaultPage("Login", reason);
            }
            else
            {
                // Success, including a shown Engage welcome page, clears the failure memory.
                _PreviousLoginFailed = false;
            }
        }

        /// <summary>
        /// Shows the Engage welcome page. In simulated mode it shows a local container and posts
        /// nothing. Otherwise it posts a ShowWelcomeScreenMessage and shows the "Engage" page
        /// container.
        /// </summary>
        private void SetEngageWelcomePage(int welcomePage)
        {
            if (EngageSimulated)
            {
                ApplicationContext.SetEngagePage(EngageContainer, "Welcome");
                ApplicationContext.DisplayPageContainer("Engage");
                return;
            }

            var engageMessage = new Elmetor.Engage.Hosting.Messages.ShowWelcomeScreenMessage();
            // ConfigData is filled only when OpsContext exists; the message is posted either way.
            if (this.OpsContext != null)
            {
                engageMessage.ConfigData = new Elmetor.Engage.Hosting.Messages.ConfigData();
                engageMessage.ConfigData.DeviceId = this.OpsContext.WorkstationID.ToString();
                engageMessage.ConfigData.PropertyId = this.OpsContext.PropertyID.ToString();
                engageMessage.ConfigData.LocationId = this.OpsContext.LocationId.ToString();
                engageMessage.ConfigData.ResolvedWelcomePage = welcomePage.ToString();

                string egateway = string.Empty;
                // The Uri constructor throws UriFormatException for a malformed EGatewayURL, and
                // SetLoginPage catches and reports that case.
                Uri uri = new Uri(EGatewayURL);
                // We can always use the host, because windows integrated security does not allow 
                // a host with a hostname to connect. Options are localhost and local IP addresses.
                // Use https if the secure port is configured.
                if (EGatewaySecurePort != 0)
                {
                    egateway = "https://" + uri.Host + ":" + EGatewaySecurePort + "/";
                }
                else
                {
                    egateway = uri.Scheme + "://" + uri.Host + ":" + uri.Port + "/";
                }

                UriBuilder builder = new UriBuilder(egateway);
                // Spa only handles default ports
                builder.Port = builder.Port == 443 || builder.Port == 80 ? -1 : builder.Port;
                engageMessage.ConfigData.EgatewayUrl = builder.ToString();

                // set revenue center specific params from db.
                
                DbRevenueCenterParameter RevenueCenterParm = this.DataStore.ReadRevenueCenterParameter(this.OpsContext.RvcID);
                // With no revenue center parameter record, the organization code and Engage API
                // URL are sent as empty strings.
                engageMessage.ConfigData.OrganizationCode = (RevenueCenterParm != null) ? RevenueCenterParm.General.EngageOrgCode : string.Empty;
                engageMessage.ConfigData.EngageAPIUrl = (RevenueCenterParm != null) ? RevenueCenterParm.General.EngageURL : string.Empty;
                // Only the culture's Name is sent, so the currency settings GetEngagementCulture
                // applies do not travel in this message.
                engageMessage.ConfigData.Culture = GetEngagementCulture().Name;
            }
            EngageClientApplication.PostMessage(engageMessage);
            ApplicationContext.DisplayPageContainer("Engage");
        }

        /// <summary>
        /// Builds a culture for Engage from a clone of CurrentCultureInfo, or of the thread's
        /// current culture when that is null. Cloning keeps the currency changes below out of the
        /// shared instances.
        /// </summary>
        internal CultureInfo GetEngagementCulture()
        {
            CultureInfo culture;
            if (CurrentCultureInfo == null)
            {
                culture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            }
            else
            {
                culture = (CultureInfo)CurrentCultureInfo.Clone();
            }
            // The base currency from TransactionState overrides the symbol, and its ScaleFactor
            // becomes the number of currency decimal digits.
            culture.NumberFormat.CurrencySymbol = TransactionState.CurrencyParm.BaseCurrency.Symbol.ToString();
            culture.NumberFormat.CurrencyDecimalDigits = TransactionState.CurrencyParm.BaseCurrency.ScaleFactor;
            if (!TransactionState.CurrencyParm.BaseCurrency.UseThousandChar)
            {
                // When the base currency does not use a thousands character, the group separator
                // is cleared, so 1234.5 prints without grouping.
                culture.NumberFormat.CurrencyGroupSeparator = "";
            }
            // Pattern 1 puts the symbol after the amount ("1.00$") and pattern 0 before it
            // ("$1.00"), following the currency's TrailingSymbol flag.
            culture.NumberFormat.CurrencyPositivePattern = TransactionState.CurrencyParm.BaseCurrency.TrailingSymbol ? 1 : 0;
            return culture;
        }

        /// <summary>
        /// Chooses the signed-in, not-in-check page. Training mode uses the TrainingMenu condition
        /// and DefaultTrainingPageObjNum; otherwise it uses NotInCheck and
        /// DefaultTransactionPageObjNum.
        /// </summary>
        private void SetHomePage(bool force)
        {
            int pageNumber;
            if (!EmplSession.EmployeeTrainingMode)
            {
                pageNumber = FindDefaultPage(EMC.Data.Constants.StateType.NotInCheck);
            }
            else
            {
                pageNumber = FindDefaultPage(EMC.Data.Constants.StateType.TrainingMenu);
            }
            if (pageNumber == 0)
            {
                // The page assignment is read only when no conditional page matched; a null record
                // leaves pageNumber at 0.
                DbPageAssignment pa = this.DataStore.ReadPageAssignment(this.CurrentWsRvcId);
                if (pa != null)
                {
                    if (!EmplSession.EmployeeTrainingMode)
                    {
                        pageNumber = pa.DefaultTransactionPageObjNum;
                    }
                    else
                    {
                        pageNumber = pa.DefaultTrainingPageObjNum;
                    }
                }
            }
            string reason = null;
            if (pageNumber == 0)
            {
                reason = "Unable to find valid home page in page assignment.";
            }
            else
            {
                reason = SystemSetPage(pageNumber, String.Empty);
            }
            // Same failure handling as the login page, tracked in its own _PreviousHomeFailed
            // flag, so home and login failures are remembered apart.
            if (reason != null)
            {
                if (_PreviousHomeFailed && force)
                {
                    ShowError("Home page assignment still invalid. Continuing to display error page.");
                }
                _PreviousHomeFailed = true;

                // Continue to show the error screen by defaulting to it after defaulting fails
                ApplicationContext.DisplayDefaultPage("Home", reason);
            }
            else
            {
                _PreviousHomeFailed = false;
            }
        }

        /// <summary>
        /// Chooses the in-check page: InCheck or TrainingCheck conditions first, then
        /// DefaultInTransactionPageObjNum or DefaultTrainingTransPageObjNum.
        /// </summary>
        private void SetTransactionPage()
        {
            int pageNumber;
            if (!EmplSession.EmployeeTrainingMode)
            {
                pageNumber = FindDefaultPage(EMC.Data.Constants.StateType.InCheck);
            }
            else
            {
                pageNumber = FindDefaultPage(EMC.Data.Constants.StateType.TrainingCheck);
            }
            if (pageNumber == 0)
            {
                DbPageAssignment pa = this.DataStore.ReadPageAssignment(this.CurrentWsRvcId);
                if (pa != null)
                {
                    if (!EmplSession.EmployeeTrainingMode)
                    {
                        pageNumber = pa.DefaultInTransactionPageObjNum;
                    }
                    else
                    {
                        pageNumber = pa.DefaultTrainingTransPageObjNum;
                    }
                }
            }
            // When no page is found nothing is shown and no error page is used, unlike login and
            // home.
            if (pageNumber != 0)
            {
                // Forced, so the page changes even when the guest check's
                // FastTransactionIfPayInFull is set; the returned reason is not used.
                SystemSetPage(pageNumber, string.Empty, true);
            }
        }

        /// <summary>
        /// Unforced overload, so the FastTransactionIfPayInFull check below can block the change.
        /// </summary>
        string SystemSetPage(int newPage, string panel)
        {
            return SystemSetPage(newPage, panel, false);
        }

        /// <summary>
        /// Displays a page chosen by the system and returns null on success or a reason text on
        /// failure. It also starts the page trail afresh at that page.
        /// </summary>
        string SystemSetPage(int newPage, string panel, bool force)
        {
            string reason = null;
            // True when the guest check's FastTransactionIfPayInFull is false; an unforced page
            // change goes ahead only then.
            bool FastTransactionIfPayInFullActive = !CheckSession.GuestCheck.FastTransactionIfPayInFull;
            CommandResult result = CommandResult.Success;
            bool isSplitCheck = CheckSession.GuestCheck.IsSplit;
            // The three default pages are looked up on every call, for the split-check test below.
            int loginPage = FindDefaultPage(EMC.Data.Constants.StateType.Login);
            int inTransPage = FindDefaultPage(EMC.Data.Constants.StateType.InCheck);
            int defaultPage = FindDefaultPage(EMC.Data.Constants.StateType.NotInCheck);
            // On a split check with the covers prompt enabled and covers required for the
            // operator, a current page other than those three defaults is kept. The requested page
            // is replaced by the current one.
            if (isSplitCheck
                && OpsContext.PageNumber != loginPage
                && OpsContext.PageNumber != inTransPage
                && OpsContext.PageNumber != defaultPage
                && CheckSession.RvcParm.Confirm.PrmtSplitChkCovers
                && EmplSession.Operator.CoversEntryReqd)
            {
                newPage = OpsContext.PageNumber;
            }
            
            // When blocked, nothing is shown and reason stays null, so callers treat the call as a
            // success.
            if (newPage != 0 && (FastTransactionIfPayInFullActive || force))
            {
                // Clearing before adding leaves the trail holding only this page, so
                // GoToPreviousPage cannot step back past a page the system set.
                m_PageTrail.Clear();
                m_PageTrail.Add(newPage, panel);

                try
                {
                    // SetCurrentPage can return Success without showing anything when
                    // PageChangeAcceptable refuses the change.
                    result = SetCurrentPage(newPage, panel);

                    if (!result.IsSuccess)
                    {
                        reason = result.Format().ToString();
                    }
                }
                catch (Exception ex)
                {
                    // A thrown exception is turned into a reason text and shown, so callers still
                    // fall back to the default error page.
                    reason = "Unable to generate page";
                    ShowException(reason, ex);
                }
            }

            // This check runs after the display attempt and covers a 0 that came from the caller
            // or from the split-check substitution.
            if (newPage == 0)
            {
                reason = "Page is not specified for this workstation/revenue center";
            }

            return reason;
        }

        /// <summary>
        /// Reads the page assignment conditions for the current revenue center and state type on
        /// every call. Returns the first condition in list order that has a non-zero page and a
        /// passing conditional test; otherwise returns 0, which also covers a null list.
        /// </summary>
        internal int FindDefaultPage(EMC.Data.Constants.StateType stateType)
        {
            List<DbPageAssignmentCondition> conditionList = DbPageAssignmentCondition.ReadPageAssignmentCondition(DataStore, this.OpsContext.RvcID, (int)stateType);
            if(conditionList != null)
            {
                foreach (DbPageAssignmentCondition condition in conditionList)
                {
                    if (condition.PageNum != 0 && Elmetor.Ops.Common.Configuration.ConditionalsDefinitionList.TestConditional(OpsContext, condition.ConditionField, condition.ConditionValue))
                    {
                        return condition.PageNum;
                    }

                }
            }

            return 0;
        }

        /// <summary>
        /// Page changes are refused while m_CommandProcessors holds more than one entry; with zero
        /// or one entry they are allowed.
        /// </summary>
        internal bool PageChangeAcceptable()
        {
            return m_CommandProcessors.Count <= 1;
        }

        internal CommandResult SetCurrentPage(int pageObjectNumber, string nextPanel)
        {
            return SetCurrentPage(pageObjectNumber, nextPanel, true);
        }

        /// <summary>
        /// Returns Success without showing anything when the change is refused. It returns an error
        /// naming the page number when DisplayPage returns null.
        /// </summary>
        internal CommandResult SetCurrentPage(int pageObjectNumber, string nextPanel, bool alwaysDisplayNextPagePanel)
        {
            if (PageChangeAcceptable())
            {
                if (ApplicationContext.DisplayPage(pageObjectNumber, nextPanel, alwaysDisplayNextPagePanel) == null)
                {
                    return new CommandResult(OpsText.EErrorIds.FailedToShowPageWithObjNum, pageObjectNumber);
                }
                // Any successful display of a regular page also hides Engage if it was showing.
                SetEngageHidden();
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// The flag records that the Engage welcome page was requested; SetEngageHidden reads it.
        /// </summary>
        internal void SetEngageDisplayed()
        {
            _EngageDisplayed = true;
        }

        internal bool GetEngageDisplayed()
        {
            return _EngageDisplayed;
        }

        /// <summary>
        /// Posts the hide message at most once per display, because the flag is cleared before
        /// posting. The widget details are cleared as well.
        /// </summary>
        internal void SetEngageHidden()
        {
            if (_EngageDisplayed)
            {
                _EngageDisplayed = false;
                SetEngageVisibility(false, true);
            }
        }

        /// <summary>
        /// In simulated mode no message is posted and IsHubPageDisplayed is left unchanged.
        /// </summary>
        private void SetEngageVisibility(bool visible, bool clearWidgetDetails = false)
        {
            if (EngageSimulated)
            {
                return;
            }
            if (visible)
            {
                var engageMessage = new Elmetor.Engage.Hosting.Messages.EngageDisplayingMessage();
                EngageClientApplication.PostMessage(engageMessage);
            }
            else
            {
                var engageMessage = new Elmetor.Engage.Hosting.Messages.EngageHidingMessage();
                engageMessage.ClearWidgetDetails = clearWidgetDetails;
                EngageClientApplication.PostMessage(engageMessage);
                // Hiding Engage also marks the hub page as not displayed.
                this.IsHubPageDisplayed = false;
            }
        }

        /// <summary>
        /// Maps a page ID in a revenue center to its object number. Returns 0 when the page is not
        /// found or the read throws, and shows the exception in the latter case.
        /// </summary>
        internal int GetPageNumberByPageID(int rvcID, int pageID)
        {
            int pageNumber = 0;
            try
            {
                DbPage page = DataStore.ReadPageByID(rvcID, new Elmetor.PosCore.DataStore.DbRecords.DbKey.PageID(pageID));
                if (page != null)
                {
                    pageNumber = page.ObjectNumber;
                }
            }
            catch (Exception ex)
            {
                ShowException("Get page number failed", ex);
            }
            return pageNumber;
        }

        internal void SetDefaultPage()
        {
            ApplicationContext.DisplayDefaultPage();
        }

        internal PagePanel GetCurrentPagePanel()
        {
            // The top of the trail is the most recently added page and panel.
            return m_PageTrail.Top;
        }

        internal void GoToPagePanel(PagePanel pagePanel)
        {
            // Navigates again through GoToNextPage, so the page and panel are pushed onto the
            // trail once more and the next-page event is raised.
            GoToNextPage(pagePanel.page, pagePanel.panel);
        }

        /// <summary>
        /// Drops the current entry and redisplays the one below it. With one entry or fewer the
        /// trail is left unchanged and Cancelled is returned.
        /// </summary>
        internal CommandResult GoToPreviousPage()
        {
            if (m_PageTrail.Count > 1)
            {
                m_PageTrail.Pop();
                PagePanel pagePanel = m_PageTrail.Top;

                SetCurrentPage(pagePanel.page, pagePanel.panel);

                return CommandResult.Success;
            }
            return CommandResult.Cancelled;
        }

        /// <summary>
        /// Only records the entry; nothing is displayed.
        /// </summary>
        internal void AddToPageTrail(int number, string nextPage)
        {
            m_PageTrail.Add(number, nextPage);
        }

        /// <summary>
        /// A null menu item class means no navigation and counts as success.
        /// </summary>
        internal CommandResult GoToNextPage(DbMenuItemClass miClass)
        {
            if (miClass == null)
            {
                return CommandResult.Success;
            } 

            return GoToNextPage(miClass.NextPage, miClass.NextPanel);
        }

        internal CommandResult GoToNextPage(int pageNumber, string nextPanel)
        {
            // Defaults to not forcing the next panel's display and to no triggering command.
            return GoToNextPage(pageNumber, nextPanel, false, null);
        }

        /// <summary>
        /// The OpsNextPagePanelCommandEventArgs event is raised only for a successful result, and a
        /// refused change also counts as success.
        /// </summary>
        internal CommandResult GoToNextPage(int pageNumber, string nextPanel, bool alwaysDisplayNextPagePanel, OpsCommand command)
        {
            CommandResult result = RunNextPage(pageNumber, nextPanel, alwaysDisplayNextPagePanel);

            if (result.IsSuccess)
            {
                OpsNextPagePanelCommandEventArgs eventArgs = new OpsNextPagePanelCommandEventArgs(pageNumber, nextPanel, command);
                OpsContext.RaiseEvent(eventArgs);
            }

            return result;
        }

        /// <summary>
        /// Page 0 with a blank panel is a no-op. A panel name with page 0 still gets pushed and
        /// displayed.
        /// </summary>
        private CommandResult RunNextPage(int pageNumber, string nextPanel)
        {
            if (pageNumber == 0 && StringUtils.IsBlank(nextPanel))
            {
                return CommandResult.Success;
            }

            // The entry is pushed before the display attempt, so it stays on the trail even if the
            // display fails.
            m_PageTrail.Add(pageNumber, nextPanel);

            return SetCurrentPage(pageNumber, nextPanel);
        }

        /// <summary>
        /// Same as the overload above, but passes alwaysDisplayNextPagePanel through to
        /// SetCurrentPage.
        /// </summary>
        private CommandResult RunNextPage(int pageNumber, string nextPanel, bool alwaysDisplayNextPagePanel)
        {
            if (pageNumber == 0 && StringUtils.IsBlank(nextPanel))
            {
                return CommandResult.Success;
            }

            m_PageTrail.Add(pageNumber, nextPanel);

            return SetCurrentPage(pageNumber, nextPanel, alwaysDisplayNextPagePanel);
        }

        #endregion

        //********************************************************************************************************************

        // Mutltiplexing

        //********************************************************************************************************************
        #region Multiplexing

        void UpdateCurrentPage(int nextPageNumber, string nextPanel)
        {
            // A page number of -1 forces the state's page to be chosen again even when the state
            // has not changed. That forced choice also turns on the "still invalid" popups.
            bool forcePage = (nextPageNumber == -1);

            // Table management has priority when in the table management context.
            if (this.OpsContext.TableManagement.LockScreen)
            {
                // While table management locks the screen, no page change is made here, even a
                // forced one.
                return;
            }

            if (!PageChangeAcceptable())
            {
                return;
            }
            
            if (EmplSession == null)
            {
                // With no employee session the state cannot be worked out, so nothing is done.
                return;
            }

            DbUserExpAssignment ua = this.DataStore.ReadUserExpAssignment(this.OpsContext.RvcID);
            // Only a positive object number replaces the stored default; otherwise
            // m_DefaultUserExp keeps its earlier value.
            if (ua != null && ua.DefaultUserExpObjectNumber > 0)
            {
                m_DefaultUserExp = ua.DefaultUserExpObjectNumber;
            }

            OpsTransitionState currentState = GetCurrentState();
            // A state change, for example from Login to Home after sign-in, picks that state's
            // page once; later calls in the same state skip this unless forced.
            if (!(currentState == m_PreviousOpsTransitionState) || forcePage)
            {
                m_PreviousOpsTransitionState = currentState;
                switch (m_PreviousOpsTransitionState)
                {
                    case OpsTransitionState.Login:
                        SetLoginPage(forcePage);
                        break;

                    case OpsTransitionState.Home:
                        SetHomePage(forcePage);
                        break;

                    case OpsTransitionState.Transaction:
                        SetTransactionPage();
                        break;
                    default:
                        break;
                }
            }
            else if (nextPageNumber != 0 && m_CommandProcessors.Count == 1)
            {
                SetCurrentPage(nextPageNumber, nextPanel);
            }
        }

        /// <summary>
        /// An active check wins over a signed-in employee, so Transaction is returned whenever a
        /// check is open. Login is returned when there is neither.
        /// </summary>
        private OpsTransitionState GetCurrentState()
        {
            if (OpsContext.CheckActive)
            {
                return OpsTransitionState.Transaction;
            }
            else if (EmplSession.EmployeeSignedIn)
            {
                return OpsTransitionState.Home;
            }
            return OpsTransitionState.Login;
        }
        #endregion

        //********************************************************************************************************************

        // Extensibility

        //********************************************************************************************************************
        #region Extensibility

        internal Hashtable BuildExtensibilityAppExecutionEnvironment()
        {
            // The named entries give each extension application access to the context, the data
            // store, the logger, the state and this processor. EventContext is a new empty table
            // on every build.
            Hashtable executionEnvironment = new Hashtable();
            executionEnvironment["PropertyBag"] = OpsContext.PropertyBag;
            executionEnvironment["ObjectPropertyBag"] = OpsContext.ObjectPropertyBag;
            executionEnvironment["DataStore"] = m_ExtensibilityDataStore;
            executionEnvironment["Logger"] = ExtensibilityAppLogger.CurrentInstance;
            executionEnvironment["State"] = m_ExtensibilityOpsState;
            executionEnvironment["OpsProcessor"] = this;
            executionEnvironment["Context"] = OpsContext;
            executionEnvironment["EGateway"] = m_ExtensibilityEGatewayRequestSender;
            executionEnvironment["GlobalApplicationCache"] = this.GlobalApplicationCache;
            executionEnvironment["EventContext"] = new Hashtable();

            // Side effect: the shared extensibility state object is pointed at the current
            // CheckSession each time an environment table is built.
            m_ExtensibilityOpsState.CS = CheckSession;

            return executionEnvironment;
        }

        private List<string> LoadTranslations(TranslatedText finalText)
        {
            // The base OpsText translations are loaded first and become CommandResult.TransText,
            // so a failing custom load still leaves usable text.
            var warningMessages = m_TranslatedTextInitializer.LoadTranslations(this.DataStore, "OpsText", "OpsText.xml", 0.85m);
            var OPSTranslatedText = m_TranslatedTextInitializer.Text;
            CommandResult.TransText = OPSTranslatedText;

            // load custom OPS Text translations if it exists.  
            // implement this using the ".Combine" method so we don't have problems in the 
            // case the original OPS text cannot be loaded from a PMI or RDCX file for some reason. 
            TranslatedTextInitalizer CustomOpsTextTableInitializer = new TranslatedTextInitalizer();
            // Looks for the custom file in a "Text" folder beside the first module of the calling
            // assembly; the file's presence only decides whether the custom load runs.
            string AssemblyDirectory = Path.Combine(Path.GetDirectoryName(Assembly.GetCallingAssembly().GetModules()[0].FullyQualifiedName), "Text");
            string CustomOpsTextFile = "CustomOpsText.xml";

            if (File.Exists(Path.Combine(AssemblyDirectory, CustomOpsTextFile)))
            {
                {
                    var customWarningMessages = CustomOpsTextTableInitializer.LoadTranslations(this.DataStore, "CustomOpsText", "CustomOpsText.xml", 0.85m);
                    var CustomOPSTranslatedText = CustomOpsTextTableInitializer.Text;

                    finalText = OPSTranslatedText;
                    // finalText is reassigned locally; the merged text is passed on through
                    // CommandResult.TransText and is not returned to the caller.
                    finalText.ProcessText(OPSTranslatedText, CustomOPSTranslatedText);
                    CommandResult.TransText = finalText;

                    // Warnings from the custom load are appended to the base load's list, so the
                    // caller gets both.
                    foreach (var item in customWarningMessages)
                    {
                        warningMessages.Add(item);
                    }
                }
            }

            return warningMessages;
        }

        /// <summary>
        /// The exit event is raised before the environments are destroyed, so applications are
        /// still loaded when they receive it. Any exception is logged and not rethrown.
        /// </summary>
        private void DeInitExtensibility()
        {
            try
            {
                RaiseEvent(new OpsExitEventArgs());
                m_ExtensibilityEnvironments.Destroy();
            }
            catch (Exception ex)
            {
                OpsLogger.Log("OpsProcessor - Error in DeInitExtensibility(). Exception: ", ex);
            }
        }

        /// <summary>
        /// Handles an exception thrown by an extensibility application's event handler. It sends
        /// the details to the enterprise log and shows the operator a list with the application,
        /// the event, the message and one stack trace line per entry.
        /// </summary>
        private void ExtensibilityEventExceptionCallback(string appName, EventMonitorArgs args, Exception ex)
        {
            StringBuilder title = new StringBuilder();
            title.AppendLine("An extensibility application threw an exception");
            title.AppendFormat("Application: {0}\n", appName);
            title.AppendFormat("Event: {0}\n", args.EventID);
            title.AppendFormat("Event Arg Type: {0}\n", args.GetType().FullName);

            this.SendExceptionToEnterprise(ex, "Application: " + appName, title.ToString(), "Extensibility Exception");

            List<string> messages = new List<string>();
            messages.Add("An extensibility application threw an exception");
            messages.Add(string.Format("Application: {0}", appName));
            messages.Add(string.Format("Event: {0}", args.EventID));
            messages.Add(string.Format("Exception: {0}", ex.Message));
            messages.Add("");
            messages.Add("This exception has been sent to the service log and can be accessed EMC");
            messages.Add("");
            messages.Add("Stack Trace:");
            // Carriage returns are removed before splitting on '\n', so Windows line endings give
            // one clean entry per stack frame.
            foreach (string s in ex.StackTrace.Replace("\r", "").Split('\n'))
            {
                messages.Add(s);
            }
            this.ShowTextList("Extensibility Exception", messages);
        }

        private void InitExtensibility()
        {
            // The start time is recorded before the registry switch check, so it is set even when
            // extensibility is disabled.
            this.ExtInitializeDateTime = DateTime.Now;
            
            m_ExtensibilityEnvironments.EventExceptionCallback += ExtensibilityEventExceptionCallback;

            // Compares the number of EventTypes entries with a fixed expected count and only shows
            // an error on mismatch; initialization continues.
            if (EnumUtils.CountEnumEntries(typeof(Elmetor.PosCore.Extensibility.EventTypes)) != 89)
            {
                ShowError("Internal error: SIM Events type mismatch\n\nSee OpsProcessor.cs:InitExtensibility() for details");
            }

            ExecutionEnvironmentRepository.ExpectedEventMonitorArgsType = typeof(OpsEventMonitorArgs);

            OpsExtensibilityApplication.VerifyAutoGeneration(this.OpsContext);

            // When the client registry disables extensibility, the method stops here, after the
            // callback subscription and auto-generation check but before any application loads.
            if (SimphonyUtilities.Common.RegistryUtils.GetPosClientBoolValue(
                SimphonyUtilities.Common.RegistryKeyConstants.DISABLE_EXTENSIBILITY, false))
            {
                return;
            }

            string reloadValueStr = EGatewayEnvironment.Instance.GetConfigValue.Invoke(AUTO_RELOAD_EXTENSIBILITY, "0");
            // Only the exact value "1" turns on the reload timestamp set in the finally block.
            bool opsExtensibilityTimerActivated = (!string.IsNullOrEmpty(reloadValueStr) && reloadValueStr == "1");

            TimingWrapper timing = new TimingWrapper();
            int timingKey = timing.StartTiming("OpsProcessor.InitExtensibility");
            
            try
            {
                // Returning inside the try still runs the finally block, so timing stops and
                // m_ignoreAppList is cleared.
                if (UwsDef == null)
                {
                    return;
                }

                // One environment table is built and shared by every application loaded in this
                // pass.
                Hashtable env = BuildExtensibilityAppExecutionEnvironment();

                // An application name seen in an earlier revenue center already has an execution
                // environment, so it is loaded only once. Unnamed applications are logged and
                // skipped.
                foreach (DbRevCtrTouchscreen RevCtr in UwsDef.RevenueCenters)
                {
                    foreach (DbExtensionApplication extApp in this.DataStore.ReadAllExtensionApplications((int)RevCtr.RevCtrID))
                    {
                        if (string.IsNullOrEmpty(extApp.Name))
                        {
                            OpsLogger.LogAlways(string.Format("Extensibility app has no name, not loaded: ExtensibilityID - {0} and HierStrucID - {1}", extApp.ExtensionApplicationID, extApp.HierStrucID));
                        }
                        else if (m_ExtensibilityEnvironments.GetExistingExecutionEnvironment(extApp.Name) == null &&
                            !this.DisableExtensibilityApplication(extApp))
                        {
                            ExecutionEnvironment exEnv = m_ExtensibilityEnvironments.GetExecutionEnvironment(extApp.Name,
                                extApp.InterfaceID.Value, env, null);
                            this.LoadExtensionApp(extApp, exEnv, true);
                        }
                    }
                }

                // Start and workstation-up events are raised before the init event.
                RaiseEvents(new OpsStartSimEventArgs());

                RaiseEvents(new OpsWorkstationUpEventArgs());

                try
                {
                    // Only the init event is guarded here: an argument type mismatch is shown to
                    // the operator and other exceptions are only logged.
                    RaiseEvent(new OpsInitEventArgs());
                }
                catch (Elmetor.PosCore.Extensibility.Implementation.ExecutionEnvironmentArgTypeException ex)
                {
                    this.OpsContext.ShowError(ex.Message);
                }
                catch (Exception ex)
                {
                    OpsLogger.Log("OpsProcessor - Error Executing OpsInitEvent. Exception: ", ex);
                }
            }
            finally
            {
                timing.StopTiming(timingKey, "OpsProcessor.InitExtensibility");
                // Cleared whether loading finished or returned early, so the list does not outlive
                // this initialization.
                m_ignoreAppList = null;
                if (opsExtensibilityTimerActivated)
                {
                    m_LastExtTime = DateTime.Now;
                }
            }
        }
        #endregion
    }
}
