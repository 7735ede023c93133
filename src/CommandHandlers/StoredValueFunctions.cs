namespace Elmetor.Ops.CommandHandlers
{
    using System;
    using Elmetor.CommandModule;
    using Elmetor.CommandModule.Loyalty;
    using Elmetor.CommandModule.StoredValue;
    using Elmetor.EGatewayHandlerCommon;
    using Elmetor.LES.EGateway;
    using Elmetor.Ops.Input;
    using Elmetor.PosCore.DataStore;
    using Elmetor.PosCore.DataStore.DbRecords;
    using Elmetor.PosCore.DataStore.DbRecords.DbKey;
    using Elmetor.PosCore.Text;

    /// <summary>
    /// Operation command path for Class 3, Category 2, SVC issuance and redemption for ELMETOR.
    /// </summary>
    /// <remarks>
    /// This is the Ops command handler for Class 3, Category 2.  Class 3 SVC provides no support for accounts but supports
    /// challenge/response mechanisms for card authentication.  Category 2 SVC supports partial service totals and voids
    /// during a guest check. This implementation provides support to work with "controllablestoredvalueservice.svc"
    /// from the Platform Web Services Library by way of calls through the StoredValueController.
    /// </remarks>
    internal class StoredValueFunctions : CommandHandlerBase
    {
        #region Constants

        /// <summary>
        /// Function name for BalanceInquiry.
        /// </summary>
        public const string BalanceInquiryFunctionName = "BalanceInquiry";

        /// <summary>
        /// Display name for BalanceInquiry.
        /// </summary>
        public const string BalanceInquiryFunctionDisplayName = "Query Stored Value Balance";

        /// <summary>
        /// Function name for IssueCard.
        /// </summary>
        public const string IssueCardFunctionName = "IssueCard";

        /// <summary>
        /// Display name for IssueCard.
        /// </summary>
        public const string IssueCardFunctionDisplayName = "Issue Stored Value Card";

        /// <summary>
        /// Function name for ActivateCard.
        /// </summary>
        public const string ActivateCardFunctionName = "ActivateCard";

        /// <summary>
        /// Display name for ActivateCard.
        /// </summary>
        public const string ActivateCardFunctionDisplayName = "Activate Stored Value Card";

        /// <summary>
        /// Function name for ReloadCard.
        /// </summary>
        public const string ReloadCardFunctionName = "ReloadCard";

        /// <summary>
        /// Display name for ReloadCard.
        /// </summary>
        public const string ReloadCardFunctionDisplayName = "Reload Stored Value Card";

        /// <summary>
        /// Function name for CashOutCard.
        /// </summary>
        public const string CashOutCardFunctionName = "CashOutCard";

        /// <summary>
        /// Display name for CashOutCard.
        /// </summary>
        public const string CashOutCardFunctionDisplayName = "Cash Out Stored Value Card";

        /// <summary>
        /// Function name for RedeemCard.
        /// </summary>
        public const string RedeemCardFunctionName = "RedeemCard";

        /// <summary>
        /// Display name for RedeemCard.
        /// </summary>
        public const string RedeemCardFunctionDisplayName = "Redeem Stored Value Card";

        /// <summary>
        /// Function name for AuthorizeCard.
        /// </summary>
        public const string AuthorizeCardFunctionName = "AuthorizeCard";

        /// <summary>
        /// Display name for AuthorizeCard.
        /// </summary>
        public const string AuthorizeCardFunctionDisplayName = "Authorize Stored Value Card";

        /// <summary>
        /// Function name for BalanceTransferCard.
        /// </summary>
        public const string BalanceTransferCardFunctionName = "BalanceTransfer";

        /// <summary>
        /// Display name for BalanceTransferCard.
        /// </summary>
        public const string BalanceTransferCardFunctionDisplayName = "Balance Transfer";

        /// <summary>
        /// Function name for StoredValueRedeemAndLoyaltyPointsIssueCombo.
        /// </summary>
        public const string StoredValueRedeemAndLoyaltyPointsIssueComboFunctionName = "StoredValueRedeemAndLoyaltyPointsIssueCombo";

        /// <summary>
        /// Display name for StoredValueRedeemAndLoyaltyPointsIssueCombo.
        /// </summary>
        public const string StoredValueRedeemAndLoyaltyPointsIssueComboFunctionDisplayName = "SVC Redeem and Loyalty Points Issue";

        /// <summary>
        /// Function name for IssueMultipleCardsCombo.
        /// </summary>
        public const string IssueMultipleCardsComboFunctionName = "IssueMultipleCardsCombo";

        /// <summary>
        /// Display name for IssueMultipleCardsCombo.
        /// </summary>
        public const string IssueMultipleCardsComboFunctionDisplayName = "Issue multiple cards";

        /// <summary>
        /// Function name for ActivateMultipleCardsCombo.
        /// </summary>
        public const string ActivateMultipleCardsComboFunctionName = "ActivateMultipleCardsCombo";

        /// <summary>
        /// Display name for ActivateMultipleCardsCombo.
        /// </summary>
        public const string ActivateMultipleCardsComboFunctionDisplayName = "Activate multiple cards";

        /// <summary>
        /// Format string to use when extracting floating point values.
        /// </summary>
        private const string FloatingPointFormat = "F";

        /// <summary>
        /// String identifier used as a FGCOMMAND sent to the payment driver to distinguish
        /// the internal difference between a StoredValueAuth and a StoredValueRedeem FG.
        /// </summary>
        private const string StoredValueAuthIdentifier = "<CurrentFunction>AuthorizeCard</CurrentFunction>";

        /// <summary>
        /// Delimiter character proposed to be used to separate the args passed in from OpsData.xml path to OPS, which is then relayed to the module with the given args.
        /// </summary>
        protected const char InitiatingCommandLoyaltyArgumentsDelimiter = ':';

        /// <summary>
        /// Number of loyalty settings values that will be extracted from the InitiatingCommand.Text attribute.
        /// </summary>
        protected const int InitiatingCommandLoyaltySettingsCount = 2;

        /// <summary>
        /// Position of the LoyaltyModuleName value found in the InitiatingCommand.Text parsed arguments.
        /// </summary>
        protected const int InitiatingCommandLoyaltyModuleNamePosition = 0;

        /// <summary>
        /// Position of the LoyaltySettingsObjectNumber value found in the InitiatingCommand.Text parsed arguments.
        /// </summary>
        protected const int InitiatingCommandLoyaltySettingsObjectNumberPosition = 1;

        #endregion Constants

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StoredValueFunctions"/> class.
        /// </summary>
        public StoredValueFunctions()
            : base()
        {
            StoredValueFunctionsHelper.IsLoggingEnabled = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StoredValueFunctions"/> class with the specified parameters.
        /// </summary>
        /// <remarks>
        /// Please see note in OpsProcessor.RunCommand method.
        /// </remarks>
        /// <param name="opsProcessor">SVC implementation of the OpsProcessor class used to perform Core Data tasks.</param>
        /// <param name="commandProcessorBase">SVC implementation of the CommandProcessorBase class used for common Ops tasks.</param>
        /// <param name="initiatingCommand">SVC implementation of the OpsCommand class to fire off for Ops command routing.</param>
        public StoredValueFunctions(OpsProcessor opsProcessor, CommandProcessorBase commandProcessorBase, OpsCommand initiatingCommand)
        {
            StoredValueFunctionsHelper.IsLoggingEnabled = true;

            this.OpsProcessor = opsProcessor;
            this.CommandProcessor = commandProcessorBase;
            this.InitiatingCommand = initiatingCommand;
        }

        #endregion Constructors

        /// <summary>
        /// Determines the module function to execute and calls out to the Stored Value Router to retrieve the
        /// StoredValueModuleData object to call the appropriate function.
        /// </summary>
        /// <param name="data">Stored value module data object containing settings and runtime values.</param>
        /// <returns>CommandResult indicating the course of the function.</returns>
        private CommandResult RunCommand(StoredValueModuleData data)
        {
            CommandResult commandResult = CommandResult.Failure;

            string moduleName;
            string functionName;

            if (data != null)
            {
                moduleName = data.ModuleName.ModuleID;
                functionName = data.CurrentFunction.ToString();
            }
            else
            {
                // With no module data attached, the command arguments must hold
                // "moduleName:functionName"; fewer than two colon-separated parts throws
                // IndexOutOfRangeException here.
                string[] moduleNameAndArgs = this.InitiatingCommand.Arguments.Split(InitiatingCommandLoyaltyArgumentsDelimiter);
                moduleName = moduleNameAndArgs[0];
                functionName = moduleNameAndArgs[1];
            }

            // Parsing ignores case, but an unknown function name throws ArgumentException, which
            // the CommandModuleException handler in the called overload does not catch.
            StoredValueFunction storedValueFunction = (StoredValueFunction)Enum.Parse(typeof(StoredValueFunction), functionName, true);
            commandResult = this.RunCommand(data, storedValueFunction, moduleName);

            return commandResult;
        }

        /// <summary>
        /// Determines the module function to execute and calls out to the Stored Value Router to retrieve the
        /// StoredValueModuleData object to call the appropriate function.
        /// </summary>
        /// <param name="data">Stored value module data object containing settings and runtime values.</param>
        /// <param name="function">Function to perform for the given module.</param>
        /// <param name="moduleName">Name of the module to call the function for.</param>
        /// <returns>CommandResult indicating the course of the function.</returns>
        internal CommandResult RunCommand(StoredValueModuleData data, StoredValueFunction function, string moduleName)
        {
            CommandResult functionResult = CommandResult.Failure;
            Elmetor.CommandModule.StoredValue.IStoredValueModule storedValueModule;

            try
            {
                storedValueModule = OP.StoredValueRouter.GetStoredValueModule(moduleName);
                DbStoredValueSettings storedValueSettings = null;

                // Data built from the initiating command already carries its settings, so only
                // caller-supplied data has its settings record read from the database and merged.
                if (data == null)
                {
                    data = OP.OpsContext.GetStoredValueModuleData(moduleName, (int)this.InitiatingCommand.Number);
                }
                else
                {
                    storedValueSettings = DS.ReadStoredValueSettingsByID(new StoredValueConfigID(data.ConfigSettingsID));
                }

                // Merging a null settings record does nothing, so data fetched from the Ops
                // context keeps its own settings.
                this.MergeStoredValueSettingsIntoData(storedValueSettings, data);

                // The function chosen by the caller overrides whatever function the data object
                // carried in.
                data.CurrentFunction = function;

                // Subscription is tracked by one static flag, so only the first handler to
                // subscribe attaches its handlers until an unsubscribe clears the flag.
                this.SubscribeToOpsEvents(storedValueModule);

                // A function value with no case here leaves the result as Failure.
                switch (function)
                {
                    case StoredValueFunction.BalanceInquiry:
                        functionResult = this.BalanceInquiry(storedValueModule, data);
                        break;
                    case StoredValueFunction.IssueCard:
                        functionResult = this.IssueCard(storedValueModule, data);
                        break;
                    case StoredValueFunction.ActivateCard:
                        functionResult = this.ActivateCard(storedValueModule, data);
                        break;
                    case StoredValueFunction.ReloadCard:
                        functionResult = this.ReloadCard(storedValueModule, data);
                        break;
                    case StoredValueFunction.VoidIssueCard:
                        functionResult = this.VoidIssueCard(storedValueModule, data);
                        break;
                    case StoredValueFunction.VoidActivateCard:
                        functionResult = this.VoidActivateCard(storedValueModule, data);
                        break;
                    case StoredValueFunction.VoidReloadCard:
                        functionResult = this.VoidReloadCard(storedValueModule, data);
                        break;
                    case StoredValueFunction.CashOutCard:
                        functionResult = this.CashOutCard(storedValueModule, data);
                        break;
                    case StoredValueFunction.RedeemCard:
                        functionResult = this.RedeemCard(storedValueModule, data);
                        break;
                    case StoredValueFunction.AuthorizeCard:
                        functionResult = this.AuthorizeCard(storedValueModule, data);
                        break;
                    case StoredValueFunction.VoidRedeemCard:
                        functionResult = this.VoidRedeemCard(storedValueModule, data);
                        break;
                    case StoredValueFunction.VoidAuthorizeCard:
                        functionResult = this.VoidAuthorizeCard(storedValueModule, data);
                        break;
                    case StoredValueFunction.BalanceTransfer:
                        functionResult = this.BalanceTransfer(storedValueModule, data);
                        break;
                    case StoredValueFunction.StoredValueRedeemAndLoyaltyPointsIssueCombo:
                        functionResult = this.StoredValueRedeemAndLoyaltyPointsIssueCombo(storedValueModule, data);
                        break;
                    case StoredValueFunction.IssueMultipleCardsCombo:
                        functionResult = this.IssueMultipleCardsCombo(storedValueModule, data);
                        break;
                    case StoredValueFunction.ActivateMultipleCardsCombo:
                        functionResult = this.ActivateMultipleCardsCombo(storedValueModule, data);
                        break;
                }
            }
            catch (CommandModuleException cmdex)
            {
                functionResult = CommandResult.Failure;

                CommandModuleCommonHelper.LogError("Run", string.Format("Error during run: {0}", cmdex.Message), StoredValueFunctionsHelper.IsLoggingEnabled);
            }
            finally
            {
                // Runs even on failure so the static subscription flag is cleared and the next
                // command can subscribe its own handlers; when data is null or has no module name,
                // nothing is unsubscribed and the flag stays set.
                this.UnsubscribeFromOpsEvents(data);
            }

            return functionResult;
        }

        /// <summary>
        /// Merge StoredValueSettings data read from the database into the given storedValueModuleData object.
        /// </summary>
        /// <param name="storedValueSettings">StoredValueSettings record detail extracted from the database.</param>
        /// <param name="data">Stored value module data object containing settings and runtime values.</param>
        private void MergeStoredValueSettingsIntoData(DbStoredValueSettings storedValueSettings, StoredValueModuleData data)
        {
            if (storedValueSettings != null)
            {
                data.SupportOfflineTransactions = storedValueSettings.SupportOfflineTransactions;
                data.AlwaysPrintStoredValueResults = storedValueSettings.AlwaysPrintStoredValueResults;
                data.NeverDisplayStoredValueResults = storedValueSettings.NeverDisplayStoredValueResults;
                data.ShowVoidOnGuestCheck = storedValueSettings.ShowVoidOnGuestCheck;
                data.RemoveGuestNameLookupButton = storedValueSettings.RemoveGuestNameLookupButton;
                data.RemoveStoredValueResultsPrintButton = storedValueSettings.RemoveStoredValueResultsPrintButton;
                data.RemovePhoneNumberLookupButton = storedValueSettings.RemovePhoneNumberLookupButton;
            }
        }

        /// <summary>
        /// Specifies whether or not a transaction is allowed or not to process.
        /// </summary>
        /// <returns>true if transaction is allowed; otherwise, false.</returns>
        protected override bool AllowedWithNoTransaction()
        {
            bool transactionAllowed = false;

            // Same "moduleName:functionName" argument format as RunCommand; a missing function
            // part throws here.
            string[] moduleNameAndArgs = this.InitiatingCommand.Arguments.Split(InitiatingCommandLoyaltyArgumentsDelimiter);
            string moduleName = moduleNameAndArgs[0];
            string functionName = moduleNameAndArgs[1];

            switch (functionName)
            {
                // Only balance inquiry, balance transfer and cash out may run without an open
                // transaction; every other function, including unknown names, requires one.
                case StoredValueFunctions.BalanceInquiryFunctionName:
                case StoredValueFunctions.BalanceTransferCardFunctionName:
                case StoredValueFunctions.CashOutCardFunctionName:
                    transactionAllowed = true;
                    break;

                case IssueCardFunctionName:
                case ActivateCardFunctionName:
                case ReloadCardFunctionName:
                case "VoidIssueCard":
                case "VoidActivateCard":
                case "VoidReloadCard":
                case RedeemCardFunctionName:
                case AuthorizeCardFunctionName:
                case "VoidRedeemCard":
                case "VoidAuthorizeCard":
                case StoredValueRedeemAndLoyaltyPointsIssueComboFunctionName:
                    transactionAllowed = false;
                    break;

                default:
                    transactionAllowed = false;
                    break;
            }

            return transactionAllowed;
        }

        /// <summary>
        /// Validate if the operation executed by RunCommand can be approved or not.
        /// </summary>
        /// <returns>CommandResult success if permission is granted; otherwise, failure.</returns>
        protected override CommandResult AllowCommand()
        {
            // No stored value function may run while waste is active on the check.
            if (CS.GuestCheck.IsWasteActive)
            {
                return new CommandResult(Elmetor.Ops.OpsText.EErrorIds.OPERATION_CANNOT_BE_PERFORMED_DURING_WASTE);
            }
            else
            {
                bool allowRedeem = false;
                bool allowedReturn = false;
                bool allowAuthorized = false;

                string[] moduleNameAndArgs = this.InitiatingCommand.Arguments.Split(InitiatingCommandLoyaltyArgumentsDelimiter);
                // The module name is not needed for permission checks, but indexing it first still
                // throws when the arguments are empty.
                _ = moduleNameAndArgs[0];
                string functionName = moduleNameAndArgs[1];

                switch (functionName)
                {
                    case StoredValueRedeemAndLoyaltyPointsIssueComboFunctionName:
                        allowRedeem = true;
                        break;
                    case CashOutCardFunctionName:
                        allowedReturn = true;
                        break;
                    case RedeemCardFunctionName:
                    case AuthorizeCardFunctionName:
                        allowAuthorized = true;
                        break;
                }

                if (allowedReturn)
                {
                    // Cash out returns money from a card, so it is permitted only before a
                    // transaction has begun.
                    return this.TestState(TestTransNotBegun);
                }
                else if (allowAuthorized)
                {
                    // Redeem and authorize tender against the check, so they are refused on return
                    // transactions.
                    return this.TestState(TestReturnNotAllowed | TestNotTransReturn);
                }

                // The combo redeem flag is set but never tested, so it falls through to Success
                // like any unlisted function.
                return CommandResult.Success;
            }
        }

        /// <summary>
        /// Entry point into the command handler for the functions.
        /// </summary>
        /// <returns>CommandResult for the given command.</returns>
        protected override CommandResult RunCommand()
        {
            object move = null;
            // Any other type of command data is treated as absent, and the function is taken from
            // the command arguments instead.
            if (this.InitiatingCommand.Data is StoredValueModuleData)
            {
                move = this.InitiatingCommand.Data as StoredValueModuleData;
            }

            return this.RunCommand(move as StoredValueModuleData);
        }

        #region Event subscriptions

        /// <summary>
        /// Subscribes to the Ops events for an IStoredValueModule implementation.
        /// </summary>
        /// <param name="storedValueModule">IStoredValueModule object to get event coverage on.</param>
        /// <returns>True if success; otherwise false.</returns>
        protected bool SubscribeToOpsEvents(Elmetor.CommandModule.StoredValue.IStoredValueModule storedValueModule)
        {
            bool subscribeSuccess = true;

            if (storedValueModule != null)
            {
                // The flag is static, so this guard applies across all handler instances, not just
                // this one.
                if (StoredValueFunctionsHelper.IsSubscribedToModule == false)
                {
                    // Subscribe to module events.
                    storedValueModule.SubscribeToDisplayStoredValueUIEvent(this.HandleDisplayStoredValueUI);
                    storedValueModule.SubscribeToStoredValueAmountEntryEvent(this.HandleDisplayStoredValueAmountUI);
                    storedValueModule.SubscribeToStoredValueErrorEvent(this.HandleStoredValueError);
                    storedValueModule.SubscribeToStoredValueExtensibilityEvent(this.HandleStoredValueExensibility);
                    storedValueModule.SubscribeToDisplayStoredValueSelectionEvent(this.HandleDisplayStoredValueSelection);
                    storedValueModule.SubscribeToDisplayStoredValueAskYesNoEvent(this.HandleDisplayStoredValueAskYesNoUI);
                    storedValueModule.SubscribeToStoredValueProcessOffline(this.HandleStoredValueProcessOffline);
                    storedValueModule.SubscribeToStoredValueQuantityEntryEvent(this.HandleDisplayStoredValueQuantityUI);
                    storedValueModule.SubscribeToRetrieveStoredValueOpsLanguageEvent(this.HandleRetrieveStoredValueOpsLanguage);
                    storedValueModule.SubscribeToOpsProcessingEvent(this.HandleStoredValueOpsProcessingEvent);
                    storedValueModule.SubscribeToSaveDataEvent(this.HandleStoredValueSaveDataEvent);
                    storedValueModule.SubscribeToLoyaltyOperationRequestEvent(this.HandleLoyaltyOperationRequestEvent);
                    storedValueModule.SubscribeToProcessPickupItemEvent(this.HandleProcessPickupItemEvent);
                    storedValueModule.SubscribeToPrintDataEvent(this.HandlePrintData);
                    storedValueModule.SubscribeToCurrencyDataEvent(this.HandleCurrencyLocalization);
                    storedValueModule.SubscribeToStoredValuePromptForPINEvent(this.HandlePromptForPINEvent);
                    storedValueModule.SubscribeToLookUpItemEvent(this.HandleLookUpItemEvent);

                    // Bookkeeping.
                    StoredValueFunctionsHelper.IsSubscribedToModule = true;
                }
            }
            else
            {
                // A null module is reported as a failure but does not change the subscription
                // flag.
                subscribeSuccess = false;
            }

            return subscribeSuccess;
        }

        /// <summary>
        /// Unsubscribes from the Ops events for an IStoredValueModule implementation.
        /// </summary>
        /// <param name="storedValueModuleData">StoredValueModuleData object to get event coverage on based on .ModuleName.ModuleID property.</param>
        /// <returns>True if success; otherwise false.</returns>
        protected bool UnsubscribeFromOpsEvents(StoredValueModuleData storedValueModuleData)
        {
            bool unsubscribeSuccess = true;

            // Null data, a null module name or an empty module ID returns true without
            // unsubscribing; only a module the router cannot find returns false.
            if (storedValueModuleData != null && storedValueModuleData.ModuleName != null)
            {
                string moduleName = storedValueModuleData.ModuleName.ModuleID;

                if (!string.IsNullOrEmpty(moduleName))
                {
                    Elmetor.CommandModule.StoredValue.IStoredValueModule storedValueModule = OP.StoredValueRouter.GetStoredValueModule(moduleName);

                    if (storedValueModule != null)
                    {
                        // Unsubscribe from module events.
                        storedValueModule.UnsubscribeFromDisplayStoredValueUIEvent(this.HandleDisplayStoredValueUI);
                        storedValueModule.UnsubscribeFromStoredValueAmountEntryEvent(this.HandleDisplayStoredValueAmountUI);
                        storedValueModule.UnsubscribeFromStoredValueErrorEvent(this.HandleStoredValueError);
                        storedValueModule.UnsubscribeFromStoredValueExtensibilityEvent(this.HandleStoredValueExensibility);
                        storedValueModule.UnsubscribeFromDisplayStoredValueSelectionEvent(this.HandleDisplayStoredValueSelection);
                        storedValueModule.UnsubscribeFromDisplayStoredValueAskYesNoEvent(this.HandleDisplayStoredValueAskYesNoUI);
                        storedValueModule.UnsubscribeFromStoredValueProcessOffline(this.HandleStoredValueProcessOffline);
                        storedValueModule.UnsubscribeFromStoredValueQuantityEntryEvent(this.HandleDisplayStoredValueQuantityUI);
                        storedValueModule.UnsubscribeFromRetrieveStoredValueOpsLanguageEvent(this.HandleRetrieveStoredValueOpsLanguage);
                        storedValueModule.UnsubscribeFromOpsProcessingEvent(this.HandleStoredValueOpsProcessingEvent);
                        storedValueModule.UnsubscribeFromSaveDataEvent(this.HandleStoredValueSaveDataEvent);
                        storedValueModule.UnsubscribeFromLoyaltyOperationRequestEvent(this.HandleLoyaltyOperationRequestEvent);
                        storedValueModule.UnsubscribeFromProcessPickupItemEvent(this.HandleProcessPickupItemEvent);
                        storedValueModule.UnsubscribeFromPrintDataEvent(this.HandlePrintData);
                        storedValueModule.UnsubscribeFromCurrencyDataEvent(this.HandleCurrencyLocalization);
                        storedValueModule.UnsubscribeFromStoredValuePromptForPINEvent(this.HandlePromptForPINEvent);
                        storedValueModule.UnsubscribeFromLookUpItemEvent(this.HandleLookUpItemEvent);

                        // Bookkeeping.
                        StoredValueFunctionsHelper.IsSubscribedToModule = false;
                    }
                    else
                    {
                        unsubscribeSuccess = false;
                    }
                }
            }

            return unsubscribeSuccess;
        }

        #endregion Event subscription

        /// <summary>
        /// Performs a BalanceInquiry action through the module.
        /// </summary>
        /// <param name="storedValueModule">IStoredValueModule object assigned.</param>
        /// <param name="data">IStoredValueModule data used to process the request.</param>
        /// <returns>CommandResult indicating if the operation was successful.</returns>
        [CommandHandlerTypeFunctionAttributes(BalanceInquiryFunctionName, BalanceInquiryFunctionDisplayName)]
        public CommandResult BalanceInquiry(Elmetor.CommandModule.StoredValue.IStoredValueModule storedValueModule, StoredValueModuleData data)
        {
            this.SetCurrentFunction(data, StoredValueFunction.BalanceInquiry);

            return StoredValueFunctionsHelper.ExecuteService(storedValueModule, data, this);
        }

        /// <summary>
        /// Performs a IssueCard action through the module.
        /// </summary>
        /// <param name="storedValueModule">IStoredValueModule object assigned.</param>
        /// <param name="data">IStoredValueModule data used to process the request.</param>
        /// <returns>CommandResult indicating if the operation was successful.</returns>
        [CommandHandlerTypeFunctionAttributes(IssueCardFunctionName, IssueCardFunctionDisplayName)]
        public CommandResult IssueCard(Elmetor.CommandModule.StoredValue.IStoredValueModule storedValueModule, StoredValueModuleData data)
        {
            this.SetCurrentFunction(data, StoredValueFunction.IssueCard);

            return StoredValueFunctionsHelper.ExecuteService(storedValueModule, data, this);
        }

        /// <summary>
        /// Performs an ActivateCard action through the module.
        /// </summary>
        /// <param name="storedValueModule">IStoredValueModule object assigned.</param>
        /// <param name="data">IStoredValueModule data used to process the request.</param>
        /// <returns>CommandResult indicating if the operation was successful.</returns>
        [CommandHandlerTypeFunctionAttributes(ActivateCardFunctionName, ActivateCardFunctionDisplayName)]
        public CommandResult ActivateCard(Elmetor.CommandModule.StoredValue.IStoredValueModule storedValueModule, StoredValueModuleData data)
        {
            this.SetCurrentFunction(data, StoredValueFunction.ActivateCard);

            return StoredValueFunctionsHelper.ExecuteService(storedValueModule, data, this);
        }

        /// <summary>
        /// Performs a ReloadCard action through the module.
        /// </summary>
        /// <param name="storedValueModule">IStoredValueModule object assigned.</param>
        /// <param name="data">IStoredValueModule data used to process the request.</param>
        /// <returns>CommandResult indicating if the operation was successful.</returns>
        [CommandHandlerTypeFunctionAttributes(ReloadCardFunctionName, ReloadCardFunctionDisplayName)]
        public CommandResult ReloadCard(Elmetor.CommandModule.StoredValue.IStoredValueModule storedValueModule, StoredValueModuleData data)
        {
            // Reloading during a transaction void has no effect and the module is never called.
            if (CS.TF_TRANS_VOID)
            {
                return new CommandResult(Elmetor.Ops.OpsText.EErrorIds.NO_EFFECT);
            }

            this.SetCurrentFunction(data, StoredValueFunction.ReloadCard);

            return StoredValueFunctionsHelper.ExecuteService(storedValueModule, data, this);
        }

        /// <summary>
        /// Performs a VoidIssueCard action through the module.
        /// </summary>
        /// <param name="storedValueModule">IStoredValueModule object assigned.</param>
        /// <param name="data">IStoredValueModule data used to process the request.</param>
        /// <returns>CommandResult indicating if the operation was successful.</returns>
        /// <remarks>Typically called through the CommandHandlerBase.Void method.</remarks>
        public CommandResult VoidIssueCard(Elmetor.CommandModule.StoredValue.IStoredValueModule storedValueModule, StoredValueModuleData data)
        {
            this.SetCurrentFunction(data, StoredValueFunction.VoidIssueCard);

            return StoredValueFunctionsHelper.ExecuteService(storedValueModule, data, this);
        }

        /// <summary>
        /// Performs a VoidActivateCard action through the module.
        /// </summary>
        /// <param name="storedValueModule">IStoredValueModule object assigned.</param>
        /// <param name="data">IStoredValueModule data used to process the request.</param>
        /// <returns>CommandResult indicating if the operation was successful.</returns>
        /// <remarks>Typically called through the CommandHandlerBase.Void method.</remarks>
        public CommandResult VoidActivateCard(Elmetor.CommandModule.StoredValue.IStoredValueModule storedValueModule, StoredValueModuleData data)
        {
            this.SetCurrentFunction(data, StoredValueFunction.VoidActivateCard);

            return StoredValueFunctionsHelper.ExecuteService(storedValueModule, data, this);
        }

        /// <summary>
        /// Performs a VoidReloadCard action through the module.
        /// </summary>
        /// <param name="storedValueModule">IStoredValueModule object assigned.</param>
        /// <param name="data">IStoredValueModule data used to process the request.</param>
        /// <returns>CommandResult indicating if the operation was successful.</returns>
        /// <remarks>Typically called through the CommandHandlerBase.Void method.</remarks>
        public CommandResult VoidReloadCard(Elmetor.CommandModule.StoredValue.IStoredValueModule storedValueModule, StoredValueModuleData data)
        {
            this.SetCurrentFunction(data, StoredValueFunction.VoidReloadCard);

            return StoredValueFunctionsHelper.ExecuteService(storedValueModule, data, this);
        }

        /// <summary>
        /// Performs a CashOutCard action through the module.
        /// </summary>
        /// <param name="storedValueModule">IStoredValueModule object assigned.</param>
        /// <param name="data">IStoredValueModule data used to process the request.</param>
        /// <returns>CommandResult indicating if the operation was successful.</returns>
        [CommandHandlerTypeFunctionAttributes(CashOutCardFunctionName, CashOutCardFunctionDisplayName)]
        public CommandResult CashOutCard(Elmetor.CommandModule.StoredValue.IStoredValueModule storedValueModule, StoredValueModuleData data)
        {
            this.SetCurrentFunction(data, StoredValueFunction.CashOutCard);

            return StoredValueFunctionsHelper.ExecuteService(storedValueModule, data, this);
        }

        /// <summary>
        /// Performs a RedeemCard action through the module.
        /// </summary>
        /// <param name="storedValueModule">IStoredValueModule object assigned.</param>
        /// <param name="data">IStoredValueModule data used to process the request.</param>
        /// <returns>CommandResult indicating if the operation was successful.</returns>
        [CommandHandlerTypeFunctionAttributes(RedeemCardFunctionName, RedeemCardFunctionDisplayName)]
        public CommandResult RedeemCard(Elmetor.CommandModule.StoredValue.IStoredValueModule storedValueModule, StoredValueModuleData data)
        {
            this.SetCurrentFunction(data, StoredValueFunction.RedeemCard);

            return StoredValueFunctionsHelper.ExecuteService(storedValueModule, data, this);
        }

        /// <summary>
        /// Performs an AuthorizeCard action through the module.
        /// </summary>
        /// <param name="storedValueModule">IStoredValueModule object assigned.</param>
        /// <param name="data">IStoredValueModule data used to process the request.</param>
        /// <returns>CommandResult indicating if the operation was successful.</returns>
        [CommandHandlerTypeFunctionAttributes(AuthorizeCardFunctionName, AuthorizeCardFunctionDisplayName)]
        public CommandResult AuthorizeCard(Elmetor.CommandModule.StoredValue.IStoredValueModule storedValueModule, StoredValueModuleData data)
        {
            this.SetCurrentFunction(data, StoredValueFunction.AuthorizeCard);

            return StoredValueFunctionsHelper.ExecuteService(storedValueModule, data, this);
        }

        /// <summary>
        /// Performs a VoidRedeemCard action through the module.
        /// </summary>
        /// <param name="storedValueModule">IStoredValueModule object assigned.</param>
        /// <param name="data">IStoredValueModule data used to process the request.</param>
        /// <returns>CommandResult indicating if the operation was successful.</returns>
        /// <remarks>Typically called through the CommandHandlerBase.Void method.</remarks>
        public CommandResult VoidRedeemCard(Elmetor.CommandModule.StoredValue.IStoredValueModule storedValueModule, StoredValueModuleData data)
        {
            this.SetCurrentFunction(data, StoredValueFunction.VoidRedeemCard);

            return StoredValueFunctionsHelper.ExecuteService(storedValueModule, data, this);
        }

        /// <summary>
        /// Performs a VoidAuthorizeCard action through the module.
        /// </summary>
        /// <param name="storedValueModule">IStoredValueModule object assigned.</param>
        /// <param name="data">IStoredValueModule data used to process the request.</param>
        /// <returns>CommandResult indicating if the operation was successful.</returns>
        /// <remarks>Typically called through the CommandHandlerBase.Void method.</remarks>
        public CommandResult VoidAuthorizeCard(Elmetor.CommandModule.StoredValue.IStoredValueModule storedValueModule, StoredValueModuleData data)
        {
            this.SetCurrentFunction(data, StoredValueFunction.VoidAuthorizeCard);

            return StoredValueFunctionsHelper.ExecuteService(storedValueModule, data, this);
        }

        /// <summary>
        /// Performs a BalanceTransfer action through the module.
        /// </summary>
        /// <param name="storedValueModule">IStoredValueModule object assigned.</param>
        /// <param name="data">IStoredValueModule data used to process the request.</param>
        /// <returns>CommandResult indicating if the operation was successful.</returns>
        [CommandHandlerTypeFunctionAttributes(BalanceTransferCardFunctionName, BalanceTransferCardFunctionDisplayName)]
        public CommandResult BalanceTransfer(Elmetor.CommandModule.StoredValue.IStoredValueModule storedValueModule, StoredValueModuleData data)
        {
            this.SetCurrentFunction(data, StoredValueFunction.BalanceTransfer);

            return StoredValueFunctionsHelper.ExecuteService(storedValueModule, data, this);
        }

        /// <summary>
        /// Performs a StoredValueRedeemAndLoyaltyPointsIssueCombo action through the module and then perform a Loyalty Points Issue action through the Loyalty module.
        /// </summary>
        /// <param name="storedValueModule">IStoredValueModule object assigned.</param>
        /// <param name="data">IStoredValueModule data used to process the request.</param>
        /// <returns>CommandResult indicating if the operation was successful.</returns>
        [CommandHandlerTypeFunctionAttributes(StoredValueRedeemAndLoyaltyPointsIssueComboFunctionName, StoredValueRedeemAndLoyaltyPointsIssueComboFunctionDisplayName)]
        public CommandResult StoredValueRedeemAndLoyaltyPointsIssueCombo(Elmetor.CommandModule.StoredValue.IStoredValueModule storedValueModule, StoredValueModuleData data)
        {
            this.SetCurrentFunction(data, StoredValueFunction.StoredValueRedeemAndLoyaltyPointsIssueCombo);

            return StoredValueFunctionsHelper.ExecuteService(storedValueModule, data, this);
        }

        /// <summary>
        /// Performs a IssueMultipleCardsCombo action through the module.
        /// </summary>
        /// <param name="storedValueModule">IStoredValueModule object assigned.</param>
        /// <param name="data">IStoredValueModule data used to process the request.</param>
        /// <returns>CommandResult indicating if the operation was successful.</returns>
        [CommandHandlerTypeFunctionAttributes(IssueMultipleCardsComboFunctionName, IssueMultipleCardsComboFunctionDisplayName)]
        public CommandResult IssueMultipleCardsCombo(Elmetor.CommandModule.StoredValue.IStoredValueModule storedValueModule, StoredValueModuleData data)
        {
            this.SetCurrentFunction(data, StoredValueFunction.IssueMultipleCardsCombo);

            return StoredValueFunctionsHelper.ExecuteService(storedValueModule, data, this);
        }

        /// <summary>
        /// Performs a ActivateMultipleCardsCombo action through the module.
        /// </summary>
        /// <param name="storedValueModule">IStoredValueModule object assigned.</param>
        /// <param name="data">IStoredValueModule data used to process the request.</param>
        /// <returns>CommandResult indicating if the operation was successful.</returns>
        [CommandHandlerTypeFunctionAttributes(ActivateMultipleCardsComboFunctionName, ActivateMultipleCardsComboFunctionDisplayName)]
        public CommandResult ActivateMultipleCardsCombo(Elmetor.CommandModule.StoredValue.IStoredValueModule storedValueModule, StoredValueModuleData data)
        {
            this.SetCurrentFunction(data, StoredValueFunction.ActivateMultipleCardsCombo);

            return StoredValueFunctionsHelper.ExecuteService(storedValueModule, data, this);
        }

        #region Event handling and processing methods

        /// <summary>
        /// Sets the current function in the data structure.
        /// </summary>
        /// <param name="data">StoredValue data structure that will contain the current function to execute.</param>
        /// <param name="storedValueFunction">StoredValue function to perform.</param>
        private void SetCurrentFunction(StoredValueModuleData data, StoredValueFunction storedValueFunction)
        {
            if (data != null)
            {
                data.CurrentFunction = storedValueFunction;
            }
        }

        /// <summary>
        /// Handles errors raised from the module.
        /// </summary>
        /// <param name="source">Source object raising the event.</param>
        /// <param name="eventArgs">Custom event arguments containing details of the event.</param>
        protected virtual void HandleStoredValueError(object source, StoredValueErrorEventArgs eventArgs)
        {
            string functionId = "HandleStoredValueError";

            CommandModuleCommonHelper.LogDebug(functionId, "Handling error from module.", StoredValueFunctionsHelper.IsLoggingEnabled);

            if (eventArgs != null)
            {
                if (eventArgs.StoredValueException != null)
                {
                    StoredValueFunctionsHelper.DisplayErrorUserInterface(eventArgs.Data, eventArgs.StoredValueException.Message, this);
                }
                else
                {
                    OP.ShowError(Elmetor.Ops.OpsText.ECommandErrorsIds.UNKNOWN_ERROR);
                }
            }
            else
            {
                OP.ShowError(Elmetor.Ops.OpsText.ECommandErrorsIds.UNKNOWN_ERROR);
            }
        }

        /// <summary>
        /// Handles the operation to called when value entry is required for a stored value amount entry.
        /// </summary>
        /// <param name="source">Source object raising the event.</param>
        /// <param name="eventArgs">Custom event arguments containing details of the event.</param>
        public virtual void HandleDisplayStoredValueAmountUI(object source, DisplayAmountStoredValueUIEventArgs eventArgs)
        {
            string functionId = "HandleDisplayStoredValueAmountUI";

            CommandModuleCommonHelper.LogDebug(functionId, "Retrieve amount input from user.", StoredValueFunctionsHelper.IsLoggingEnabled);

            if (eventArgs != null)
            {
                StoredValueFunctionsHelper.DisplayAmountEntryUserInterface(eventArgs.Data, eventArgs.AmountInputTitle, eventArgs.AmountInputPrompt, this);
            }
            else
            {
                CommandModuleCommonHelper.LogError(functionId, "Event argument is null.  Aborting user input request for amount.", StoredValueFunctionsHelper.IsLoggingEnabled);
            }
        }

        /// <summary>
        /// Handles the operation to called when value entry is required for a stored value quantity entry.
        /// </summary>
        /// <param name="source">Source object raising the event.</param>
        /// <param name="eventArgs">Custom event arguments containing details of the event.</param>
        protected virtual void HandleDisplayStoredValueQuantityUI(object source, DisplayQuantityStoredValueUIEventArgs eventArgs)
        {
            string functionId = "HandleDisplayStoredValueQuantityUI";

            CommandModuleCommonHelper.LogDebug(functionId, "Retrieve quantity input from user.", StoredValueFunctionsHelper.IsLoggingEnabled);

            if (eventArgs != null)
            {
                StoredValueFunctionsHelper.DisplayQuantityEntryUserInterface(eventArgs.Data, eventArgs.QuantityInputTitle, eventArgs.QuantityInputPrompt, this);
            }
            else
            {
                CommandModuleCommonHelper.LogError(functionId, "Event argument is null.  Aborting user input request for quantity.", StoredValueFunctionsHelper.IsLoggingEnabled);
            }
        }

        /// <summary>
        /// Handles the operation to called when value entry is required for a stored value yes/no selection.
        /// </summary>
        /// <param name="source">Source object raising the event.</param>
        /// <param name="eventArgs">Custom event arguments containing details of the event.</param>
        protected virtual void HandleDisplayStoredValueAskYesNoUI(object source, DisplayStoredValueAskYesNoEventArgs eventArgs)
        {
            string functionId = "HandleDisplayStoredValueAskYesNoUI";

            CommandModuleCommonHelper.LogDebug(functionId, "Retrieve confirmation input from user.", StoredValueFunctionsHelper.IsLoggingEnabled);

            if (eventArgs != null)
            {
                StoredValueFunctionsHelper.DisplayConfirmationEntryUserInterface(eventArgs.Data, eventArgs.ConfirmationMessage, this);
            }
            else
            {
                CommandModuleCommonHelper.LogError(functionId, "Event argument is null.  Aborting user input request for confirmation.", StoredValueFunctionsHelper.IsLoggingEnabled);
            }
        }

        /// <summary>
        /// Handles the operation to call when ops processing is required for an stored value operation, such as
        /// AddCheckTenderMedia, AddCheckDetailItem, etc.
        /// </summary>
        /// <param name="sender">Source object raising the event.</param>
        /// <param name="eventArgs">Custom event arguments containing details of the event.</param>
        protected virtual void HandleStoredValueOpsProcessingEvent(object sender, StoredValueOpsProcessingEventArgs eventArgs)
        {
            string functionId = "HandleStoredValueOpsProcessingEvent";

            CommandModuleCommonHelper.LogDebug(functionId, "Ops processing requested from the module.", StoredValueFunctionsHelper.IsLoggingEnabled);

            if (eventArgs != null)
            {
                if (eventArgs.Data != null)
                {
                    if (StoredValueFunctionsHelper.PerformOpsCheckDetailProcessing(eventArgs.Data, this))
                    {
                        // Result codes used throughout: 0 success, -2 user cancelled, -3
                        // processing failed.
                        eventArgs.Data.ResultCode = 0;
                    }
                    else
                    {
                        eventArgs.Data.ResultCode = -3;
                        CommandModuleCommonHelper.LogError(functionId, "Ops processing request has failed. See logs for errors.", StoredValueFunctionsHelper.IsLoggingEnabled);
                    }
                }
                else
                {
                    CommandModuleCommonHelper.LogError(functionId, "Data argument is null.  Aborting ops processing request.", StoredValueFunctionsHelper.IsLoggingEnabled);
                }
            }
            else
            {
                CommandModuleCommonHelper.LogError(functionId, "Event argument is null.  Aborting ops processing request.", StoredValueFunctionsHelper.IsLoggingEnabled);
            }
        }

        /// <summary>
        /// Handles the operation to call when save check database operation is required for an stored value operation.
        /// </summary>
        /// <param name="sender">Source object raising the event.</param>
        /// <param name="eventArgs">Custom event arguments containing details of the event.</param>
        protected virtual void HandleStoredValueSaveDataEvent(object sender, StoredValueSaveDataEventArgs eventArgs)
        {
            string functionId = "HandleStoredValueOpsProcessingEvent";

            CommandModuleCommonHelper.LogDebug(functionId, "Ops processing requested from the module.", StoredValueFunctionsHelper.IsLoggingEnabled);

            if (eventArgs != null)
            {
                if (eventArgs.Data != null)
                {
                    // The stored value data is persisted by saving the whole order through the Ops
                    // command pipeline.
                    OpsCommand saveCheckCommand = new OpsCommand(OpsCommandType.SaveOrder);

                    // Only the save result is reported back; data that was not saved surfaces to
                    // the module as -3.
                    if (this.OpsProcessor.ProcessCommand(saveCheckCommand).IsSuccess)
                    {
                        eventArgs.Data.ResultCode = 0;
                    }
                    else
                    {
                        eventArgs.Data.ResultCode = -3;
                        CommandModuleCommonHelper.LogError(functionId, "Stored value data save in the database has failed. See logs for errors.", StoredValueFunctionsHelper.IsLoggingEnabled);
                    }
                }
                else
                {
                    CommandModuleCommonHelper.LogError(functionId, "Data argument is null.  Aborting ops processing request.", StoredValueFunctionsHelper.IsLoggingEnabled);
                }
            }
            else
            {
                CommandModuleCommonHelper.LogError(functionId, "Event argument is null.  Aborting ops processing request.", StoredValueFunctionsHelper.IsLoggingEnabled);
            }
        }

        /// <summary>
        /// Method called from IStoredValueModule that is required to an AddCheckTenderMedia Ops Command handler operation via a .Pickup() tender.
        /// </summary>
        /// <param name="sender">Source object raising the event.</param>
        /// <param name="eventArgs">Custom event arguments containing details of the event.</param>
        /// <remarks>Typically called from a driver if it wants to perform a "pickup" tender operation in Ops through the Pickup tender media item.</remarks>
        protected virtual void HandleProcessPickupItemEvent(object sender, ProcessPickupItemEventArgs eventArgs)
        {
            string functionId = "HandleProcessPickupItemEvent";

            CommandModuleCommonHelper.LogDebug(functionId, "Process a 'pickup' tender media item in Ops.", StoredValueFunctionsHelper.IsLoggingEnabled);

            if (eventArgs != null)
            {
                if (eventArgs.Data != null)
                {
                    DbTenderMedia tenderMedia = DS.ReadTenderMediaByNum(eventArgs.Data.ItemNumber);

                    if (tenderMedia != null)
                    {
                        // Only tender media configured as pickup type may be posted through this
                        // event; any other type is rejected with -3 instead of tendering.
                        if (tenderMedia.TendMedType == TenderTypes.PICKUP)
                        {
                            OpsCommand opsCommand = new OpsCommand(OpsCommandType.TenderMedia);
                            opsCommand.Number = eventArgs.Data.ItemNumber;
                            // The amount is first formatted with the invariant culture so it
                            // always uses '.' as decimal separator, which is what
                            // ConvertToLocalizedCurrency expects as input; 12.5 becomes "12.50"
                            // and, under a comma separator, "12,50".
                            opsCommand.Text = this.ConvertToLocalizedCurrency(eventArgs.Data.Amount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));

                            if (this.OpsProcessor.ProcessCommand(opsCommand).IsSuccess)
                            {
                                eventArgs.Data.ResultCode = 0;
                            }
                            else
                            {
                                eventArgs.Data.ResultCode = -3;
                                CommandModuleCommonHelper.SetOpsProcessingError(functionId, "Ops processing request has failed. See logs for errors.", StoredValueFunctionsHelper.IsLoggingEnabled);
                                CommandModuleCommonHelper.LogError(functionId, "Ops processing request has failed. See logs for errors.", StoredValueFunctionsHelper.IsLoggingEnabled);
                            }
                        }
                        else
                        {
                            eventArgs.Data.ResultCode = -3;
                            CommandModuleCommonHelper.SetOpsProcessingError(functionId, string.Format("{0} is an invalid tender media item number for pickup types.", eventArgs.Data.ItemNumber), StoredValueFunctionsHelper.IsLoggingEnabled);
                            CommandModuleCommonHelper.LogError(functionId, string.Format("{0} is an invalid tender media item number for pickup types.", eventArgs.Data.ItemNumber), StoredValueFunctionsHelper.IsLoggingEnabled);
                        }
                    }
                    else
                    {
                        eventArgs.Data.ResultCode = -3;
                        CommandModuleCommonHelper.SetOpsProcessingError(functionId, string.Format("{0} is an invalid tender media item number.", eventArgs.Data.ItemNumber), StoredValueFunctionsHelper.IsLoggingEnabled);
                        CommandModuleCommonHelper.LogError(functionId, string.Format("{0} is an invalid tender media item number.", eventArgs.Data.ItemNumber), StoredValueFunctionsHelper.IsLoggingEnabled);
                    }
                }
                else
                {
                    CommandModuleCommonHelper.SetOpsProcessingError(functionId, "Data argument is null.  Aborting ops processing request.", StoredValueFunctionsHelper.IsLoggingEnabled);
                    CommandModuleCommonHelper.LogError(functionId, "Data argument is null.  Aborting ops processing request.", StoredValueFunctionsHelper.IsLoggingEnabled);
                }
            }
            else
            {
                CommandModuleCommonHelper.SetOpsProcessingError(functionId, "Event argument is null.  Aborting ops processing request.", StoredValueFunctionsHelper.IsLoggingEnabled);
                CommandModuleCommonHelper.LogError(functionId, "Event argument is null.  Aborting ops processing request.", StoredValueFunctionsHelper.IsLoggingEnabled);
            }
        }

        /// <summary>
        /// Method to call out and perform a Loyalty operation.
        /// </summary>
        /// <param name="sender">Source object raising the event.</param>
        /// <param name="eventArgs">Custom event arguments containing details of the event.</param>
        protected virtual void HandleLoyaltyOperationRequestEvent(object sender, StoredValueLoyaltyOperationRequestEventArgs eventArgs)
        {
            string functionId = "HandleLoyaltyOperationRequestEvent";

            CommandModuleCommonHelper.LogDebug(functionId, "Call out to the Loyalty command handler and perform a loyalty operation.", StoredValueFunctionsHelper.IsLoggingEnabled);

            if (eventArgs != null)
            {
                // eventArgs.Data is dereferenced below without a null check, unlike the other
                // handlers.
                CommandResult performLoyaltyOperationResult = this.PerformLoyaltyOperation(eventArgs.Data, eventArgs.LoyaltyFunctionName);

                if (performLoyaltyOperationResult.IsSuccess)
                {
                    eventArgs.Data.ResultCode = 0;
                }
                else if (performLoyaltyOperationResult.IsCancelled)
                {
                    // A cancelled loyalty operation is reported as -2 so the module can tell a
                    // user cancel from a failure.
                    eventArgs.Data.ResultCode = -2;
                }
                else
                {
                    eventArgs.Data.ResultCode = -3;
                    CommandModuleCommonHelper.SetDriverProcessingError(functionId, "Loyalty operation request has failed. See logs for errors.", StoredValueFunctionsHelper.IsLoggingEnabled);
                    CommandModuleCommonHelper.LogError(functionId, "Loyalty operation request has failed. See logs for errors.", StoredValueFunctionsHelper.IsLoggingEnabled);
                }
            }
            else
            {
                CommandModuleCommonHelper.LogError(functionId, "Event argument is null.  Aborting loyalty operation request.", StoredValueFunctionsHelper.IsLoggingEnabled);
            }
        }

        /// <summary>
        /// Method to call out and display stored value output results from the IStoredValueModule.
        /// </summary>
        /// <param name="source">Source object raising the event.</param>
        /// <param name="eventArgs">Custom event arguments containing details of the event.</param>
        protected virtual void HandleDisplayStoredValueUI(object source, DisplayStoredValueUIEventArgs eventArgs)
        {
            // Simple message events only show text, suppressed in silent mode, and always report
            // success; every other display event runs a full custom UI request.
            if ((eventArgs as DisplaySimpleStoredValueUIEventArgs) != null)
            {
                if (!StoredValueFunctionsHelper.IsSilentModeEnabled(eventArgs.Data))
                {
                    var simpledEventArgs = eventArgs as DisplaySimpleStoredValueUIEventArgs;

                    OP.ShowMessage(simpledEventArgs.Message);
                }

                // Success is reported even when the message was suppressed, so silent voids never
                // stall waiting on the operator.
                eventArgs.Data.ResultCode = 0;
            }
            else
            {
                // The lookup callbacks are attached before the UI runs so its lookup buttons can
                // fill in the account from Ops prompts.
                eventArgs.Data.GuestNameLookup = this.LookupGuestName;
                eventArgs.Data.PhoneNumberLookup = this.LookupPhoneNumber;

                CustomRequest uiRequest = new CustomRequest();

                uiRequest.Init(eventArgs.UIElement, eventArgs.UIData, eventArgs.Data, eventArgs.Data.CurrentPropertyName, eventArgs.Data.CurrentPropertyName);

                if (OP.RunRequest(uiRequest))
                {
                    eventArgs.Data.ResultCode = 0;
                }
                else
                {
                    eventArgs.Data.ResultCode = -2; // -2 means user cancelled an operation.
                }
            }
        }

        /// <summary>
        /// Performs a guest name lookup from the driver through Ops.
        /// </summary>
        /// <param name="data">Data containing command module settings and populated through Ops.</param>
        /// <remarks>Typically called from a driver if it wants to perform a guest name lookup in Ops.</remarks>
        private void LookupGuestName(CommandModuleData data)
        {
            StoredValueModuleData extendedModuleData = data as StoredValueModuleData;

            if (extendedModuleData != null)
            {
                AlphaRequestExtensibility accountNumberEntryRequest = new AlphaRequestExtensibility();

                accountNumberEntryRequest.Init(OP.Text, Elmetor.Ops.OpsText.ETitlesIds.GREETING_LOOKUP_SEARCH, Elmetor.Ops.OpsText.EPromptsIds.PROMPT_ENTER_GREETING);

                if (OP.RunRequest(accountNumberEntryRequest))
                {
                    // An empty entry leaves the account untouched, so the module sees no lookup
                    // result.
                    if (!string.IsNullOrEmpty(accountNumberEntryRequest.Value))
                    {
                        extendedModuleData.AccountNumberMasked = accountNumberEntryRequest.Value;
                        extendedModuleData.AccountNumberContentValue = AccountNumberContent.AlphaString;
                    }
                }
            }
        }

        /// <summary>
        /// Performs a phone number lookup from the driver through Ops.
        /// </summary>
        /// <param name="data">Data containing command module settings and populated through Ops.</param>
        /// <remarks>Typically called from a driver if it wants to perform a phone number lookup in Ops.</remarks>
        private void LookupPhoneNumber(CommandModuleData data)
        {
            StoredValueModuleData extendedModuleData = data as StoredValueModuleData;

            if (extendedModuleData != null)
            {
                NumberRequestExtensibility accountNumberEntryRequest = new NumberRequestExtensibility();

                accountNumberEntryRequest.Init(OP.Text, Elmetor.Ops.OpsText.ETitlesIds.PHONE_LOOKUP_SEARCH, Elmetor.Ops.OpsText.EPromptsIds.PROMPT_ENTER_PHONE_SEARCH);

                if (OP.RunRequest(accountNumberEntryRequest))
                {
                    if (!string.IsNullOrEmpty(accountNumberEntryRequest.Text))
                    {
                        // The leading "#" together with NumberString marks the masked account text
                        // as a phone search value.
                        extendedModuleData.AccountNumberMasked = "#" + accountNumberEntryRequest.Text;
                        extendedModuleData.AccountNumberContentValue = AccountNumberContent.NumberString;
                    }
                }
            }
        }

        /// <summary>
        /// Method to call out and display a selection from the IStoredValueModule to drive the logic for the continuation of processing.
        /// </summary>
        /// <param name="source">Source object raising the event.</param>
        /// <param name="eventArgs">Custom event arguments containing details of the event.</param>
        protected virtual void HandleDisplayStoredValueSelection(
            object source,
            DisplayStoredValueSelectionEventArgs eventArgs)
        {
            SelectionRequest sr = new SelectionRequest();
            long number = 0;

            sr.Init(OP.Text, Elmetor.Ops.OpsText.ETitlesIds.GREETING_LOOKUP_SEARCH, Elmetor.Ops.OpsText.EPromptsIds.PROMPT_GREETING_SEARCH_RESULT);

            // Entries are numbered from 1 in result order, and the number doubles as the selection
            // key.
            foreach (AccountLookupDetails account in eventArgs.Data.AccountLookupDetailsResults)
            {
                number++;
                FixedString accountDisplay = new FixedString(string.Format("{0}\r\n{1}\r\n{2}", account.GuestName, account.PhoneNumber, account.PostalCode));
                sr.Add(number, accountDisplay, number, account);
            }

            // A cancelled selection returns -2 and leaves the account number unchanged.
            if (OP.RunRequest(sr))
            {
                AccountLookupDetails selectedAccount = sr.SelectedEntry.Data as AccountLookupDetails;

                eventArgs.Data.AccountNumber = selectedAccount.AccountNumber;
                eventArgs.Data.ResultCode = 0;
            }
            else
            {
                eventArgs.Data.ResultCode = -2;
            }
        }

        /// <summary>
        /// Receives notification of the actions the IStoredValueModule has initiated.
        /// </summary>
        /// <param name="source">Source object raising the event.</param>
        /// <param name="eventArgs">Custom event arguments containing details of the event.</param>
        protected virtual void HandleStoredValueExensibility(object source, Elmetor.CommandModule.StoredValue.StoredValueExtensibilityEventArgs eventArgs)
        {
            // This event is used by the module to inform the Ops layer what type of actions it has initiated, in case the provider
            // needs specific visibility of these operations. It is not necessary for Ops to respond to this event, but it is
            // available for visibility.
        }

        /// <summary>
        /// Method to call out and request information back from the driver if the system gets into a mode where the current operation needs to be processed offline
        /// versus logging or continuing processing of the operation.
        /// </summary>
        /// <param name="source">Source object raising the event.</param>
        /// <param name="eventArgs">Custom event arguments containing details of the event.</param>
        /// <remarks>
        /// Using this event, a module can return to that module what the next transaction should be to check for triggertype = "625" and
        /// if it has new data in the extensiblity token value we set.  If new data does exist in that token "ElmetorCommandWebStoreAndForwardResponse",
        /// the driver calling the method which raised this event should be able to know what to query.
        /// </remarks>
        protected virtual void HandleStoredValueProcessOffline(object source, StoredValueProcessOfflineEventArgs eventArgs)
        {
            string functionId = "HandleStoredValueProcessOffline";

            foreach (CheckDetailItem checkDetailItem in CS.GuestCheck.Detail.GetDetailList())
            {
                if (checkDetailItem.Reprocess)
                {
                    if (IsStoredValueExtensibilityDataPresent(checkDetailItem))
                    {
                        // Extract all the data from the stored value extensibility.
                        StoredValueModuleData moduleData = StoredValueFunctionsHelper.ExtractCommandModuleData(checkDetailItem, OP.OpsContext.OpsProcessor);

                        // Determine if we should process it from the arguments for the operation.
                        if (eventArgs.LoyaltyFunctionsToProcess.Contains(moduleData.CurrentFunction))
                        {
                            StoredValueFunctionsHelper.ExecuteService(OP.StoredValueRouter.GetStoredValueModule(moduleData.ModuleName.ModuleID), moduleData, this);

                            // Replace the token and detail item in the database.
                            // Call out to the module and see if reprocessing is required (module bookkeeping again).
                            if (!moduleData.ReprocessRequired)
                            {
                                // The refreshed module data is written back with the reprocess
                                // flag cleared, so this item is not picked up again on the next
                                // pass.
                                StoredValueFunctionsHelper.ReplaceCommandModuleData(moduleData, checkDetailItem, false, OP.OpsContext.OpsProcessor);

                                // We can safely turn off the reprocess flag for all the token types.  We only support one tender type to offline.
                                eventArgs.Data.ReprocessRequired = false;

                                CommandModuleCommonHelper.LogDebug(functionId, "Process is online finding next transaction.", StoredValueFunctionsHelper.IsLoggingEnabled);
                            }
                            else
                            {
                                // Setting the flag true and breaking leaves the remaining
                                // reprocess items untouched; the module is expected to raise this
                                // event again once the current transaction can go online.
                                eventArgs.Data.ReprocessRequired = true;

                                CommandModuleCommonHelper.LogDebug(functionId, "Process it offline alerting statemachine to process current transaction offline.", StoredValueFunctionsHelper.IsLoggingEnabled);

                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Specifies an OpsProcessor language ID matching the Simphony Platform language ID to use.
        /// </summary>
        /// <param name="source">Source object raising the event.</param>
        /// <param name="eventArgs">Custom event arguments containing details of the event.</param>
        protected virtual void HandleRetrieveStoredValueOpsLanguage(object source, RetrieveStoredValueOpsLanguageEventArgs eventArgs)
        {
            eventArgs.Data.LanguageId = OP.CurrentLangId;
        }

        /// <summary>
        /// Handles Print Data Event Arguments raised by the module to send print data to a print driver.
        /// </summary>
        /// <param name="source">Source object raising the event.</param>
        /// <param name="eventArgs">Custom event arguments containing details of the event.</param>
        protected virtual void HandlePrintData(object source, PrintDataEventArgs eventArgs)
        {
            CommandModuleCommonHelper.SubmitPrintJob(eventArgs.PrintTexts, this, StoredValueFunctionsHelper.IsLoggingEnabled);
        }

        /// <summary>
        /// Handles Currency Data Event Arguments raised by the module to return a localized amount string.
        /// </summary>
        /// <param name="source">Source object raising the event.</param>
        /// <param name="eventArgs">Custom event arguments containing details of the event.</param>
        protected virtual void HandleCurrencyLocalization(object source, CurrencyDataEventArgs eventArgs)
        {
            eventArgs.Data.LocalizedAmount = CommandModuleCommonHelper.CurrencyToString(eventArgs.Amount, this, StoredValueFunctionsHelper.IsLoggingEnabled);
        }

        /// <summary>
        /// Method called by the module to ask Ops to prompt the user for a PIN number for a single transaction. This
        /// method intimately knows what the data attribute will be for the extensibility token so we know what to
        /// query back out.
        /// </summary>
        /// <param name="source">Source object raising the event.</param>
        /// <param name="eventArgs">Custom event arguments containing details of the event.</param>
        protected virtual void HandlePromptForPINEvent(object source, StoredValuePromptForPINEventArgs eventArgs)
        {
            AlphaRequestExtensibility accountNumberEntryRequest = new AlphaRequestExtensibility();
            accountNumberEntryRequest.Init(eventArgs.DisplayMessage, eventArgs.DisplayMessage);

            // A null value counts as cancelled, but an empty string is accepted and passed on as
            // the PIN.
            if (OP.RunRequest(accountNumberEntryRequest) && accountNumberEntryRequest.Value != null)
            {
                eventArgs.Data.PinNumber = accountNumberEntryRequest.Value;
                eventArgs.Data.ResultCode = 0;
            }
            else
            {
                eventArgs.Data.ResultCode = -2;
            }
        }

        /// <summary>
        /// Method to call out and see if Ops has a matching tender revenue center and return the amount required, if it exists.
        /// </summary>
        /// <param name="source">Source object raising the event.</param>
        /// <param name="eventArgs">Custom event arguments containing details of the event.</param>
        protected virtual void HandleLookUpItemEvent(object source, LookUpItemEventArgs eventArgs)
        {
            // ReturnValid stays false unless a tender type "T" with a positive number resolves to
            // an existing tender media record.
            eventArgs.ReturnValid = false;

            if (!string.IsNullOrEmpty(eventArgs.Data.ItemType) && eventArgs.Data.ItemType == "T" && eventArgs.Data.ItemNumber > 0)
            {
                DbTenderMedia tenderMedia = DS.ReadTenderMediaByNum(eventArgs.Data.ItemNumber);

                if (tenderMedia != null)
                {
                    eventArgs.AmountRequired = tenderMedia.AmtReqd;
                    eventArgs.AssumePaidInFull = tenderMedia.AssumePaidInFull;
                    eventArgs.ReturnValid = true;
                }
            }
        }

        #endregion Event handling and processing methods

        #region Static methods

        /// <summary>
        /// Determines whether or not stored value card extensibility data is present based on given parent check detail item.
        /// </summary>
        /// <param name="parentCheckDetailItem">Check detail item to check extensibility data for.</param>
        /// <returns>Boolean true if data is present, otherwise, false.</returns>
        public static bool IsStoredValueExtensibilityDataPresent(CheckDetailItem parentCheckDetailItem)
        {
            return CommandModuleCommonHelper.ContainsCommandModuleData(parentCheckDetailItem, StoredValueFunctionsHelper.ExtensibilityDataName);
        }

        /// <summary>
        /// Method to automatically void the stored value service total tender media detail item.
        /// </summary>
        /// <param name="parentCheckDetailItem">Parent check detail item to extract the command module data from to run the appropriate void.</param>
        /// <param name="commandHandlerBase">Base command handler to retrieve configurable options and Ops command tree objects from.</param>
        /// <returns>CommandModule.CommandResult value indicating success or failure.</returns>
        public static CommandResult Void(CheckDetailItem parentCheckDetailItem, CommandHandlerBase commandHandlerBase)
        {
            string functionId = "Void";
            CommandResult returnResult = CommandResult.Failure;

            try
            {
                if (parentCheckDetailItem != null)
                {
                    if (commandHandlerBase != null)
                    {
                        // The void runs on a fresh handler built from the caller's processor,
                        // command processor and initiating command, so it does not depend on the
                        // caller's own subscription state.
                        StoredValueFunctions storedValueFunctions = new StoredValueFunctions(commandHandlerBase.OpsProcessor, commandHandlerBase.CommandProcessor, commandHandlerBase.InitiatingCommand);

                        if (storedValueFunctions != null)
                        {
                            // TestNotClosedCheckAdjust is passed so the void is checked against
                            // closed-check adjustment rules.
                            returnResult = StoredValueFunctionsHelper.RunVoidCommand(parentCheckDetailItem, storedValueFunctions, TestNotClosedCheckAdjust, commandHandlerBase.OpsProcessor);
                        }
                        else
                        {
                            throw new Exception("Could not instantiate a StoredValueFunctions class object.");
                        }
                    }
                    else
                    {
                        throw new ArgumentNullException("CommandHandlerBase commandHandlerBase");
                    }
                }
                else
                {
                    throw new ArgumentNullException("CheckDetailItem parentCheckDetailItem");
                }
            }
            catch (Exception ex)
            {
                // Null arguments and void errors are logged as warnings and reported as Failure;
                // nothing is thrown to the caller.
                LogUtils.Log(ELogLevel.WARNING, string.Format("{0}: Fatal error occurred during void operation: {1}", functionId, ex.Message), ErrorCode.OK);
                returnResult = CommandResult.Failure;
            }

            return returnResult;
        }

        /// <summary>
        /// Reset the StoredValueService total flag upon check closure to ensure future checks do not get
        /// incorrect results if operator decides to add more items to the guest check after the 
        /// sales total has been made.
        /// </summary>
        /// <param name="guestCheck">Guestcheck to check.</param>
        /// <param name="commandHandlerBase">Base command handler to retrieve configurable options and Ops command tree objects from.</param>
        public static void ResetStoredValueServiceTotalFlag(GuestCheck guestCheck, CommandHandlerBase commandHandlerBase)
        {
            // Any null argument or missing detail list makes this a silent no-op.
            if (guestCheck != null && commandHandlerBase != null && guestCheck.Detail != null && guestCheck.Detail.Items != null)
            {
                foreach (CheckDetailItem checkDetailItem in guestCheck.Detail.Items)
                {
                    if (StoredValueFunctions.IsStoredValueExtensibilityDataPresent(checkDetailItem))
                    {
                        // Clearing StatusExtraValue on every stored value item keeps a service
                        // total flag from one check from affecting later sales on the same items
                        // after further ordering.
                        checkDetailItem.StatusExtraValue = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Method to automatically void unredeemed stored value card authorization.
        /// </summary>
        /// <param name="guestCheck">GuestCheck to examine for unredeemed authorizations.</param>
        /// <param name="tenderType">Tender media type that is currently being attempted to apply to the guest check.</param>
        /// <param name="commandHandlerBase">Base command handler to retrieve configurable options and Ops command tree objects from.</param>
        /// <returns>CommandModule.CommandResult value indicating success or failure.</returns>
        public static StoredValueVoidAuthStatusEnum AutoVoidUnRedeemedSVCAuths(GuestCheck guestCheck, TenderTypes tenderType, CommandHandlerBase commandHandlerBase)
        {
            string functionId = "StoredValueFunctions.AutoVoidUnRedeemedSVCAuths";
            StoredValueVoidAuthStatusEnum returnStatus = StoredValueVoidAuthStatusEnum.Successful;

            try
            {
                // The check is considered open, and an operator is attempting to do another service total tender on the check, auto void the card(s) that are authorized but unredeemed.
                // We need to auto-void here because it may not be intuitive to the operator that they need to explicitly void the last tender before the next transaction.
                if (tenderType != TenderTypes.SERVICE_TOTAL)
                {
                    if (guestCheck.SvcAuthPending == true)
                    {
                        bool foundSVCAuthOnCheck = false;

                        foreach (CheckDetailItem checkDetailItem in guestCheck.Detail.Items)
                        {
                            // Get the vector of pending auth. 
                            // Next, see what the last StatusExtraValue to see if it equals 0 or 1 to know if we need to void it.  1 means it has not been processed yet.
                            if (StoredValueFunctionsHelper.IsStoredValueAuthExtensibilityDataPresent(checkDetailItem))
                            {
                                foundSVCAuthOnCheck = true;

                                // Each failed void marks the overall status as Failure but the
                                // loop continues, so one failure does not prevent voiding the
                                // other authorizations on the check.
                                if (!EnableSilentModeVoid(checkDetailItem, commandHandlerBase).IsSuccess)
                                {
                                    LogUtils.Log(ELogLevel.WARNING, string.Format("{0}: An automatic void operation for unredeemed stored value authorization has failed.", functionId), ErrorCode.OK);
                                    returnStatus = StoredValueVoidAuthStatusEnum.Failure;
                                }
                                else
                                {
                                    // Both void flags are set only after the module-level void
                                    // succeeds, so a failed void leaves the detail item live on
                                    // the check.
                                    checkDetailItem.Void = true;
                                    checkDetailItem.LineNumVoid = true;

                                    LogUtils.Log(ELogLevel.INFORMATION, string.Format("{0}: An automatic void operation for unredeemed stored value authorization has succeeded.", functionId), ErrorCode.OK);
                                }
                            }
                        }

                        // The pending flag is set but no detail item carries authorization data;
                        // this is reported separately from success so callers can tell the two
                        // apart.
                        if (!foundSVCAuthOnCheck)
                        {
                            LogUtils.Log(ELogLevel.WARNING, string.Format("{0}: Stored value card auth pending flag was set to true but no stored value auth data was found.", functionId), ErrorCode.OK);
                            returnStatus = StoredValueVoidAuthStatusEnum.StoredValueAuthDataNotFound;
                        }
                    }
                    else
                    {
                        returnStatus = StoredValueVoidAuthStatusEnum.NoStoredValueCardAuthsPending;
                    }
                }
                else
                {
                    returnStatus = StoredValueVoidAuthStatusEnum.NoActionRequiredDuringServiceTotal;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a null guest check or detail list, is logged and
                // reported as Failure instead of propagating to the tendering path.
                LogUtils.Log(ELogLevel.WARNING, string.Format("{0}: Error occurred while attempting to void stored value card authorization: {1}.", functionId, ex.Message), ErrorCode.OK);
                returnStatus = StoredValueVoidAuthStatusEnum.Failure;
            }

            return returnStatus;
        }

        /// <summary>
        /// Method to set the command module data and set the silent mode flag before calling out to the command handler and issue a void.
        /// </summary>
        /// <param name="checkDetailItem">CheckDetailItem which contains the stored value card auth extensibility data.</param>
        /// <param name="commandHandlerBase">Base command handler to retrieve configurable options and Ops command tree objects from.</param>
        /// <returns>Return value containing the results of the operation.</returns>
        /// <remarks>The silent mode flag will alert the driver to not alert the user and processing should continue normally and void out the previous SV service total operation before we call Platform and pre-auth for another service total amount.</remarks>
        private static CommandResult EnableSilentModeVoid(CheckDetailItem checkDetailItem, CommandHandlerBase commandHandlerBase)
        {
            string functionId = "StoredValueFunctions.EnableSilentModeVoid";

            try
            {
                StoredValueFunctions storedValueFunctions = new StoredValueFunctions(commandHandlerBase.OpsProcessor, commandHandlerBase.CommandProcessor, commandHandlerBase.InitiatingCommand);
                StoredValueModuleData storedValueModuleData = StoredValueFunctionsHelper.ExtractCommandModuleData(checkDetailItem, commandHandlerBase.OpsProcessor);
                // Silent mode is stored into the item's extensibility data before the void runs,
                // because the void reads the module data back from the check detail item, not from
                // this local object.
                storedValueModuleData.IsSilentModeEnabled = true; // Enable silent mode.
                // The existing reprocess flag is passed through unchanged so that enabling silent
                // mode does not alter the item's offline reprocessing state.
                StoredValueFunctionsHelper.ReplaceCommandModuleData(storedValueModuleData, checkDetailItem, storedValueModuleData.ReprocessRequired, commandHandlerBase.OpsProcessor);

                // Auto-void the current tender.
                return StoredValueFunctionsHelper.RunVoidCommand(checkDetailItem, storedValueFunctions, TestNotClosedCheckAdjust, commandHandlerBase.OpsProcessor);
            }
            catch (Exception ex)
            {
                LogUtils.Log(ELogLevel.WARNING, string.Format("{0}: Error occurred while attempting to perform stored value card void operation: {1}.", functionId, ex.Message), ErrorCode.OK);
            }

            // Reached only when an exception was caught; the void result is otherwise returned
            // directly from the try block.
            return CommandResult.Failure;
        }

        /// <summary>
        /// Method to perform a loyalty operation through the StoredValueFunctions method.
        /// </summary>
        /// <param name="storedValueModuleData">Stored Value Module data object used to configure the Stored Value module for processing (mainly from the RedeemAndLoyaltyPointsAndIssue command mapping in OpsData.xml).</param>
        /// <param name="loyaltyFunctionName">Loyalty function name to perform from the operation.</param>
        /// <returns>Boolean value indicating course of action of this method.  If false, abort cleanly and return and error that loyalty rules prevent completion of this operation.</returns>
        private CommandResult PerformLoyaltyOperation(StoredValueModuleData storedValueModuleData, string loyaltyFunctionName)
        {
            string functionId = "PerformLoyaltyOperation";

            CommandModuleCommonHelper.LogDebug(functionId, "Attempt to perform loyalty operation.", StoredValueFunctionsHelper.IsLoggingEnabled);

            string loyaltyModuleName = null;
            long loyaltySettingsObjectNumber = -1;

            // This method will intimately know what values are required to perform a loyalty operation, which is why we have a string parse in this method for now.
            if (storedValueModuleData != null)
            {
                if (!string.IsNullOrEmpty(this.InitiatingCommand.Text))
                {
                    // InitiatingCommand.Text is expected as
                    // "loyaltyModuleName:settingsObjectNumber"; extra parts beyond the second are
                    // ignored.
                    string[] loyaltySettingsArguments = this.InitiatingCommand.Text.Split(InitiatingCommandLoyaltyArgumentsDelimiter);

                    if (loyaltySettingsArguments.Length >= InitiatingCommandLoyaltySettingsCount)
                    {
                        loyaltyModuleName = loyaltySettingsArguments[InitiatingCommandLoyaltyModuleNamePosition];

                        if (!string.IsNullOrEmpty(loyaltyFunctionName))
                        {
                            try
                            {
                                // A non-numeric object number throws here and is caught by the
                                // handler that logs the conversion error.
                                loyaltySettingsObjectNumber = Convert.ToInt64(loyaltySettingsArguments[InitiatingCommandLoyaltySettingsObjectNumberPosition]);

                                if (!string.IsNullOrEmpty(loyaltyModuleName))
                                {
                                    // Zero or negative object numbers are rejected, so the -1
                                    // default never reaches the loyalty module.
                                    if (loyaltySettingsObjectNumber > 0)
                                    {
                                        try
                                        {
                                            return LoyaltyFunctions.RunLoyaltyCommand(this, storedValueModuleData, loyaltyModuleName, loyaltyFunctionName, loyaltySettingsObjectNumber);
                                        }
                                        catch (System.Exception ex)
                                        {
                                            CommandModuleCommonHelper.LogError(functionId, string.Format("An exception was thrown while attempting to perform LoyaltyFunction.{0}: {1}", loyaltyFunctionName, ex.Message), StoredValueFunctionsHelper.IsLoggingEnabled);
                                        }
                                    }
                                    else
                                    {
                                        CommandModuleCommonHelper.LogError(functionId, "The loyalty settings object number is invalid. Aborting the loyalty operation.", StoredValueFunctionsHelper.IsLoggingEnabled);
                                    }
                                }
                                else
                                {
                                    CommandModuleCommonHelper.LogError(functionId, "The loyalty module name is null. Aborting the loyalty operation.", StoredValueFunctionsHelper.IsLoggingEnabled);
                                }
                            }
                            catch (System.Exception ex)
                            {
                                CommandModuleCommonHelper.LogError(functionId, string.Format("Loyalty settings object number argument in InitiatingCommand.Text caused a conversion exception while parsing the value: {0}", ex.Message), StoredValueFunctionsHelper.IsLoggingEnabled);
                            }
                        }
                        else
                        {
                            CommandModuleCommonHelper.LogError(functionId, "Loyalty function name is null.  Aborting the loyalty operation.", StoredValueFunctionsHelper.IsLoggingEnabled);
                        }
                    }
                    else
                    {
                        CommandModuleCommonHelper.LogError(functionId, "InitiatingCommand.Text does not contain all the delimited arguments needed to call out to a loyalty module. Aborting the loyalty operation.", StoredValueFunctionsHelper.IsLoggingEnabled);
                    }
                }
                else
                {
                    CommandModuleCommonHelper.LogError(functionId, "InitiatingCommand.Text is null. Cannot determine the loyalty module and loyalty configuration settings object number to use. Aborting the loyalty operation.", StoredValueFunctionsHelper.IsLoggingEnabled);
                }
            }
            else
            {
                CommandModuleCommonHelper.LogError(functionId, "The given stored value module data is null.  Aborting the loyalty operation.", StoredValueFunctionsHelper.IsLoggingEnabled);
            }

            // Every validation failure and caught exception ends here as Failure, never Cancelled.
            return CommandResult.Failure;
        }

        /// <summary>
        /// Method to setup the StoredValue Module from a Loyalty function and perform an operation.
        /// </summary>
        /// <param name="loyaltyFunctions">StoredValueFunctions class object to do all the Ops common task functionality in.</param>
        /// <param name="loyaltyData">LoyaltyModuleData object to apply loyalty operations to.</param>
        /// <param name="storedValueModuleName">Name of the module to perform a stored value service operation with.</param>
        /// <param name="storedValueFunctionName">Stored Value Function to use for the operation.</param>
        /// <param name="storedValueSettingsObjectNumber">Stored Value settings object number to use from the Stored Value settings database servlet for the operation to run.</param>
        /// <returns>Operations command return status.</returns>
        public static CommandResult RunStoredValueCommand(LoyaltyFunctions loyaltyFunctions, LoyaltyModuleData loyaltyData, string storedValueModuleName, string storedValueFunctionName, long storedValueSettingsObjectNumber)
        {
            string functionId = "StoredValueFunctions:RunStoredValueCommand";

            LogUtils.Log(ELogLevel.INFORMATION, string.Format("{0}: Attempt to perform a Stored Value operation.", functionId), ErrorCode.OK);

            CommandResult returnResult = CommandResult.Failure;

            try
            {
                // Check for null args.
                if (loyaltyFunctions != null)
                {
                    if (loyaltyData != null)
                    {
                        if (!string.IsNullOrEmpty(storedValueModuleName))
                        {
                            // Initialize a new instance of stored value module.
                            StoredValueFunctions storedValueFunctions = new StoredValueFunctions(loyaltyFunctions.OpsProcessor, loyaltyFunctions.CommandProcessor, loyaltyFunctions.InitiatingCommand);
                            
                            if (storedValueFunctions != null)
                            {
                                // The initiating command is replaced so that only the settings
                                // object number is carried; the loyalty command's arguments and
                                // text are not visible to the stored value functions.
                                storedValueFunctions.InitiatingCommand = new OpsCommand();
                                storedValueFunctions.InitiatingCommand.Number = storedValueSettingsObjectNumber;

                                // Always get the stored value module from router, never use what the driver provides.
                                var storedValueModule = storedValueFunctions.OpsProcessor?.StoredValueRouter?.GetStoredValueModule(storedValueModuleName);
                                if (storedValueModule != null)
                                {
                                    if (!string.IsNullOrEmpty(storedValueFunctionName))
                                    {
                                        StoredValueModuleData storedValueModuleData = storedValueModule.GetNewDataObject<StoredValueModuleData>();
                                        // The module object itself must implement ITranslator,
                                        // otherwise this cast throws and the whole call returns
                                        // Failure.
                                        storedValueModuleData.Translator = (Elmetor.Payment.ITranslator)storedValueModule;
                                        storedValueModuleData.LanguageId = loyaltyData.LanguageId;
                                        storedValueModuleData.ModuleName = new CommandModuleName(CommandModuleClassType.STORED_VALUE, CommandModuleCategoryType.ACCOUNT, storedValueModuleName);
                                        storedValueModuleData.AccountNumber = loyaltyData.AccountNumber;
                                        storedValueModuleData.AccountNumberEntry = loyaltyData.AccountNumberEntry;
                                        storedValueModuleData.AccountNumberEntryRetention = loyaltyData.AccountNumberEntryRetention;
                                        storedValueModuleData.AccountNumberModified = loyaltyData.AccountNumberModified;
                                        storedValueModuleData.AccountNumberRetention = loyaltyData.AccountNumberRetention;
                                        storedValueModuleData.Track1Retention = loyaltyData.Track1Retention;
                                        storedValueModuleData.Track2 = loyaltyData.Track2;
                                        storedValueModuleData.Track2Retention = loyaltyData.Track2Retention;
                                        storedValueModuleData.Track3 = loyaltyData.Track3;
                                        storedValueModuleData.Track3Retention = loyaltyData.Track3Retention;
                                        storedValueModuleData.Track4 = loyaltyData.Track4;
                                        storedValueModuleData.Track4Retention = loyaltyData.Track4Retention;
                                        storedValueModuleData.IsLoyaltyInitiatedOperation = true; // Very important in Stored Value to check this in drivers if the operation is initiated from Loyalty to get this chain of events to work.

                                        // An unknown function name throws ArgumentException here
                                        // and is caught below as a failure.
                                        StoredValueFunction storedValueFunction = (StoredValueFunction)Enum.Parse(typeof(StoredValueFunction), storedValueFunctionName, true);

                                        if (storedValueModuleData != null)
                                        {
                                            LogUtils.Log(ELogLevel.INFORMATION, string.Format("{0}: Beginning RunCommand for LoyaltyFunction.{1}.", functionId, storedValueFunction.ToString()), ErrorCode.OK);
                                            // Data is passed in, so RunCommand reads the stored
                                            // value settings by the data's config ID, not by the
                                            // object number set above.
                                            returnResult = storedValueFunctions.RunCommand(storedValueModuleData, storedValueFunction, storedValueModuleName);
                                            // The stored value result code is copied back so the
                                            // loyalty caller sees the same 0, -2 or -3 outcome.
                                            loyaltyData.ResultCode = storedValueModuleData.ResultCode;
                                        }
                                        else
                                        {
                                            throw new Exception("Could not create a StoredValueModuleData object.");
                                        }
                                    }
                                    else
                                    {
                                        throw new ArgumentNullException("string storedValueFunctionName");
                                    }
                                }
                                else
                                {
                                    throw new Exception("Could not retrieve the StoredValueModule object.");
                                }
                            }
                            else
                            {
                                throw new Exception("Could not create a StoredValueFunctions object.");
                            }
                        }
                        else
                        {
                            throw new ArgumentNullException("string storedValueModuleName");
                        }
                    }
                    else
                    {
                        throw new ArgumentNullException("loyaltyModuleData loyaltyData");
                    }
                }
                else
                {
                    throw new ArgumentNullException("loyaltyFunctions loyaltyFunctions");
                }
            }
            catch (Exception ex)
            {
                // Every argument and lookup failure is thrown inside the try and reported here as
                // Failure, so callers never see these exceptions.
                LogUtils.Log(ELogLevel.WARNING, string.Format("{0}: Fatal error occurred during operation: {1}", functionId, ex.Message), ErrorCode.OK);
                returnResult = CommandResult.Failure;
            }

            return returnResult;
        }

        #endregion Static methods

        /// <summary>
        /// Method to convert double numeric currency format to other potential localized currency decimal formats.
        /// This method was created because there is no dynamic changing numeric conversion extensions for base
        /// C# that we found meets all the international currency usage and conversion cases that we can find.
        /// </summary>
        /// <param name="amount">Currency amount to convert to a specific base decimal separator format.</param>
        /// <returns>Converted currency amount as a string.</returns>
        private string ConvertToLocalizedCurrency(string amount)
        {
            if (OP.OpsContext.CurrentDecimalSeparator == ",")
            {
                // Swaps the two separators through a placeholder character: with a comma decimal
                // separator "1,234.50" becomes "1R234.50", then "1R234,50", then "1.234,50".
                // Replacing '.' with ',' directly would merge both separators into commas. The
                // placeholder must never occur in the amount text.
                amount = amount.Replace(',', 'R');
                amount = amount.Replace('.', ',');
                amount = amount.Replace('R', '.');
            }
            return amount;
        }

        /// <summary>
        /// Return status from an AutoVoidUnRedeemedSVCAuths call.
        /// </summary>
        public enum StoredValueVoidAuthStatusEnum
        {
            /// <summary>
            /// Unknown.
            /// </summary>
            Unknown,

            /// <summary>
            /// Operation was satisfactory.
            /// </summary>
            Successful,

            /// <summary>
            /// Operation failed.
            /// </summary>
            Failure,

            /// <summary>
            /// No stored value card authorizations were pending.
            /// </summary>
            NoStoredValueCardAuthsPending,

            /// <summary>
            /// No stored value card authorizations were pending plus no void was required during a service total cashout.
            /// </summary>
            NoActionRequiredDuringServiceTotal,

            /// <summary>
            /// Stored value card auth pending flag was set to true but no stored value auth detail item was found.
            /// </summary>
            StoredValueAuthDataNotFound,
        }
    }
}
