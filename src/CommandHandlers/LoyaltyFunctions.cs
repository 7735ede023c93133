using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using Elmetor.PosCore.Extensibility;
using Elmetor.Ops.Input;
using Elmetor.Ops;
using Elmetor.PosCore.Text;
using System.Data;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using ExtensibilityDataInfo = Elmetor.PosCore.DataStore.DbRecords.ExtensibilityDataInfo;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.DataStore;
using Elmetor.LES.EGateway;
using Elmetor.Payment;
using Elmetor.PosCore.Checks;
using Elmetor.CommandModule;
using Elmetor.EGatewayHandlerCommon;

namespace Elmetor.Ops.CommandHandlers
{
    class LoyaltyFunctions : CommandHandlerBase
    {
        private CheckClosingListener _checkClosingListener = null;
        private const string TP_22239 = "TP# 22239";
        private const string TP_22815 = "TP# 22815";
        private const string TP_24382 = "TP# 24382";
        private const string TP_26614 = "TP# 26614";
        private const string TP_26710 = "TP# 26710";
        private const string TP_26729 = "TP# 26729";

        /// <summary>
        /// Default constructor for the LoyaltyFunctions
        /// this is intended for dynamic loading
        /// </summary>
        public LoyaltyFunctions()
        {
            // Logging for the loyalty helper is a static setting. Creating any instance turns it
            // on for all instances.
            LoyaltyFunctionsHelper.IsLoggingEnabled = true;
        }

        /// <summary>
        /// Used to construct a new instance of the LoyaltyFunctions
        /// object using the OpsProcessor.
        /// </summary>
        /// <param name="opsProcessor">LoyaltyFunctions built on this Ops Processor</param>
        /// <param name="commandProcessorBase">Command processor used by this handler</param>
        public LoyaltyFunctions(OpsProcessor opsProcessor, CommandProcessorBase commandProcessorBase)
        {
            LoyaltyFunctionsHelper.IsLoggingEnabled = true;
            this.OpsProcessor = opsProcessor;
            this.CommandProcessor = commandProcessorBase;
        }

        /// <summary>
        /// Determines whether extensibility data is present that was added by this module.
        /// </summary>
        /// <param name="parentCheckDetailItem">Parent CheckDetalItem</param>
        /// <returns>A bool stating if extensibility data is present that was added by this module.</returns> 
        public static bool IsLoyaltyExtensibilityDataPresent(CheckDetailItem parentCheckDetailItem)
        {
            return CommandModuleCommonHelper.ContainsCommandModuleData(parentCheckDetailItem, LoyaltyFunctionsHelper.ExtensibilityDataName);
        }

        /// <summary>
        /// Returns true only when the first extensibility entry of the item whose name starts with
        /// the loyalty extensibility name was written by IssuePoints or ApplyCardToCheck and holds
        /// the same account number. Any other first loyalty entry, or no extensibility data, gives
        /// false.
        /// </summary>
        public bool IsFunctionNotAllowedAgain(CheckDetailItem parentCheckDetailItem, string accountNumber)
        {
            if (parentCheckDetailItem.ExtensibilityData != null)
            {
                foreach (DbExtensibilityDataDetail dbExtensibilityDataDetail in parentCheckDetailItem.ExtensibilityData)
                {

                    if (dbExtensibilityDataDetail.ExtensibilityDataName.StartsWith(LoyaltyFunctionsHelper.ExtensibilityDataName))
                    {
                        // The extensibility data type is a '|' separated record, and field index 5
                        // holds the loyalty function name. A record with fewer than six fields
                        // throws IndexOutOfRangeException here.
                        String[] enumTypeMatch = dbExtensibilityDataDetail.ExtensibilityDataType.Split(new char[] { '|' });
                        if (enumTypeMatch[5] == Elmetor.CommandModule.Loyalty.LoyaltyFunction.IssuePoints.ToString() || enumTypeMatch[5] == Elmetor.CommandModule.Loyalty.LoyaltyFunction.ApplyCardToCheck.ToString())
                        {
                            CommandModuleData configData = LoyaltyFunctionsHelper.ExtractCommandModuleData(parentCheckDetailItem, OP.OpsContext.OpsProcessor);
                            Elmetor.CommandModule.Loyalty.LoyaltyModuleData loyaltyModuleData = (Elmetor.CommandModule.Loyalty.LoyaltyModuleData)configData;
                            // Account numbers are compared as SafeByteArray values rather than as
                            // strings, so the plain text is wrapped before comparing.
                            if (Elmetor.PosCore.Common.Classes.SafeByteArray.Compare(loyaltyModuleData.AccountNumber, new SafeByteArray(accountNumber)))
                            {
                                return true;
                            }
                            // A match on function but not on account still goes on to the next
                            // entry. Every other path through this loop returns after looking at a
                            // single entry.
                            continue;
                        }
                        return false;
                    }
                    return false;
                }
            }
            else
                return false;

            return false;
        }

        /// <summary>
        /// Runs the void through a new handler built on the caller's processor. Null arguments and
        /// any other errors are logged and returned as Failure, not thrown.
        /// </summary>
        public static CommandResult Void(CheckDetailItem parentCheckDetailItem, CommandHandlerBase commandHandlerBase)
        {
            String functionName = "Void";

            CommandResult opsResult = CommandResult.Failure;

            try
            {
                if (parentCheckDetailItem != null)
                {
                    if (commandHandlerBase != null)
                    {
                        LoyaltyFunctions loyaltyFunction = new LoyaltyFunctions(commandHandlerBase.OpsProcessor, commandHandlerBase.CommandProcessor);
                        if (loyaltyFunction != null)
                        {
                            opsResult = LoyaltyFunctionsHelper.RunVoidCommand(parentCheckDetailItem, loyaltyFunction, commandHandlerBase.OpsProcessor);
                        }
                        else
                        {
                            throw new Exception("Could not instantiate a LoyaltyFunctions class object.");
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
            catch (Exception e)
            {
                LogUtils.Log(ELogLevel.CS_ERROR, String.Format("{0}: Fatal error occurred during void operation: {1}",
                    functionName, e.Message), Elmetor.LES.EGateway.ErrorCode.UNKNOWN);
                opsResult = CommandResult.Failure;

            }

            return opsResult;
        }


        /// <summary>
        /// Called when Ops' command processor subsystem determines
        /// if it is OK to proceed with the execution of this command in the absence
        /// of an active transaction.
        /// </summary>
        /// <returns>bool value indicating if command is allowed in this command context</returns>
        protected override bool AllowedWithNoTransaction()
        {
            bool retvalue = false;
            // Arguments are expected as "Module:Function". A value with no ':' throws
            // IndexOutOfRangeException. Function names not listed below, and names in another
            // letter case, give false.
            string[] loyaltyCommand = InitiatingCommand.Arguments.Split(new char[] { ':' });
            switch (loyaltyCommand[1])
            {
                case "IssuePoints":
                    retvalue = false;
                    break;

                case "IssueCoupons":
                    retvalue = true;
                    break;

                case "AcceptCoupons":
                    retvalue = false;
                    break;

                case "BalanceTransfer":
                    retvalue = true;
                    break;

                case "RedeemPoints":
                    retvalue = false;
                    break;

                case "RedeemIssuePointsCombo":
                    retvalue = false;
                    break;

                case "RequestAvailableBalance":
                    retvalue = true;
                    break;

                case "RequestAvailableCoupons":
                    retvalue = true;
                    break;

                case "RequestUniqueItems":
                    retvalue = true;
                    break;

                case "ApplyCardToCheck":
                    retvalue = false;
                    break;

                case "LookUpPatron":
                    retvalue = true;
                    break;

                case "LoadConfiguration":
                    retvalue = true;
                    break;

            }
           
            return retvalue;
        }

        /// <summary>
        /// Called by the Command Processor subsystem to determie if a command should be
        /// allowed to execute against the current transaction state.  This routine is called
        /// immediately before RunCommand() and, as such, represents the last opportunity
        /// to reject a command prior to it's execution.
        /// </summary>
        /// <returns>Success if operation is allowed</returns> 
        protected override CommandResult AllowCommand()
        {
            // Loyalty commands are refused while a waste transaction is active, before any
            // function runs.
            if (CS.GuestCheck.IsWasteActive)
            {
                return new CommandResult(OpsText.EErrorIds.WASTE_TRANSACTION_ACTIVE);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Runs the Preformance command
        /// </summary>
        /// <returns>Result</returns>
        protected override CommandResult RunCommand()
        {
            object LoyaltyData = null;
            // Data from the initiating command is used only when it is loyalty module data.
            // Otherwise the module and function are taken from the command arguments.
            if (InitiatingCommand.Data is Elmetor.CommandModule.Loyalty.LoyaltyModuleData)
                LoyaltyData = InitiatingCommand.Data as Elmetor.CommandModule.Loyalty.LoyaltyModuleData;
            return this.RunCommand(LoyaltyData as Elmetor.CommandModule.Loyalty.LoyaltyModuleData);
        }

        /// <summary>
        /// Entry point into the Ops Performance functions.  This function accepts the name of a
        /// loyaltyModuleData and the name of the performance function to be called.
        /// </summary>
        /// <param name="data">The Performance Module data that will be passed to the module.</param>
        /// <returns>Result</returns>
        private CommandResult RunCommand(Elmetor.CommandModule.Loyalty.LoyaltyModuleData data)
        {

            string loyaltyModuleName = null;
            string loyaltyFunctionName = null;
            if (data == null)
            {
                // Same "Module:Function" layout as in AllowedWithNoTransaction. This path is taken
                // only when no data came with the command.
                string[] loyaltyCommand = InitiatingCommand.Arguments.Split(new char[] { ':' });
                loyaltyModuleName = loyaltyCommand[0];
                loyaltyFunctionName = loyaltyCommand[1];
            }
            else
            {
                loyaltyModuleName = data.ModuleName.ModuleID;
                loyaltyFunctionName = data.CurrentFunction.ToString();
            }

            // The parse ignores case, so for example "issuepoints" is accepted here.
            // AllowedWithNoTransaction matches case exactly, so it would treat the same text as
            // not allowed without a transaction. An unknown name throws ArgumentException, which
            // is not caught in RunCommand.
            Elmetor.CommandModule.Loyalty.LoyaltyFunction function = (Elmetor.CommandModule.Loyalty.LoyaltyFunction)Enum.Parse(typeof(Elmetor.CommandModule.Loyalty.LoyaltyFunction), loyaltyFunctionName, true);

            return RunCommand(data, function, loyaltyModuleName);
        }

        /// <summary>
        /// Called to run the desired loyalty function from the configured loyalty module.
        /// </summary>
        /// <param name="data">The Loyalty Module data that will be passed to the module.</param>
        /// <param name="function">The loyalty function the handler will call.</param>
        /// <param name="moduleID">The ID of the loyalty module to use.</param>
        /// <returns>CommandResult</returns>
        internal CommandResult RunCommand(Elmetor.CommandModule.Loyalty.LoyaltyModuleData data, Elmetor.CommandModule.Loyalty.LoyaltyFunction function, string moduleID)
        {
            CommandResult opsResult = CommandResult.Failure;
            // A new listener is made for every run, and its module is set just below. The
            // subscribe and unsubscribe calls for the close check event go through this instance,
            // so it must exist before SubscribeToOpsEvents runs.
            _checkClosingListener = new CheckClosingListener(OP);

            try
            {
                // Get the loyalty module
                Elmetor.CommandModule.Loyalty.ILoyaltyModule loyaltyModule = OP.LoyaltyRouter.GetLoyaltyModule(moduleID);
                // The listener forwards the close check event to this module. If it were left
                // unset, the forwarding call in LocalOpsTransactionCancelPreviewEvent would fail
                // on null.
                _checkClosingListener.LoyaltyModule = loyaltyModule;

                DbLoyaltySettings loyaltySettings = null;
                // With no data supplied, the settings are looked up by the command number. With
                // data supplied, they are looked up by the config ID already stored in that data.
                if (data == null)
                {
                    data = loyaltyModule.GetNewDataObject<Elmetor.CommandModule.Loyalty.LoyaltyModuleData>();
                    data.LanguageId = OP.CurrentLangId;
                    data.Translator = loyaltyModule;
                    data.ModuleName = new CommandModuleName(CommandModuleClassType.Performance, CommandModuleCategoryType.Service, moduleID);

                    loyaltySettings = DS.ReadLoyaltySettingsByNum((int)InitiatingCommand.Number);
                    if (loyaltySettings != null)
                    {
                        data.ConfigSettingsID = (int)loyaltySettings.LoyaltyConfigID.Value;
                    }
                }
                else
                {
                    loyaltySettings = DS.ReadLoyaltySettingsByID(new DbKey.LoyaltyConfigID(data.ConfigSettingsID));
                }
                // Settings are merged on every run, so the flags below always reflect the stored
                // settings rather than any values carried in the supplied data.
                MergeLoyaltySettingsIntoData(loyaltySettings, data);

                // Set after the settings load so that the function passed in wins over any
                // function already stored in the supplied data.
                data.CurrentFunction = function;

                // Call the module so it can call back into Ops
                SubscribeToOpsEvents(loyaltyModule);

                switch (data.CurrentFunction)
                {
                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.IssuePoints:
                        opsResult = IssuePoints(loyaltyModule, data);
                        break;

                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.VoidIssuePoints:
                        opsResult = VoidIssuePoints(loyaltyModule, data);
                        break;

                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.RequestAvailableBalance:
                        opsResult = RequestAvailableBalance(loyaltyModule, data);
                        break;

                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.IssueCoupons:
                        opsResult = IssueCoupons(loyaltyModule, data);
                        break;

                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.AcceptCoupons:
                        opsResult = AcceptCoupons(loyaltyModule, data);
                        break;

                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.VoidAcceptCoupons:
                        opsResult = VoidAcceptCoupons(loyaltyModule, data);
                        break;

                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.RequestAvailableCoupons:
                        opsResult = RequestAvailableCoupons(loyaltyModule, data);
                        break;

                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.BalanceTransfer:
                        opsResult = BalanceTransfer(loyaltyModule, data);
                        break;
                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.RequestUniqueItems:
                        opsResult = RequestUniqueItems(loyaltyModule, data);
                        break;
                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.VoidRedeemPoints:
                        opsResult = VoidRedeemPoints(loyaltyModule, data);
                        break;
                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.ApplyCardToCheck:
                        opsResult = ApplyCardToCheck(loyaltyModule, data);
                        break;
                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.LookUpPatron:
                        opsResult = LookUpPatron(loyaltyModule, data);
                        break;
                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.LoadConfiguration:
                        opsResult = LoadConfiguration(loyaltyModule, data);
                        break;
                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.SelectAccount:
                        opsResult = SelectAccount(loyaltyModule, data);
                        break;
                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.AddAccountToCheck:
                        opsResult = AddAccountToCheck(loyaltyModule, data);
                        break;
                }
            }
            catch (Elmetor.CommandModule.CommandModuleException commandModuleException)
            {
                CommandModuleCommonHelper.LogError("RunCommand", 
                    string.Format("Error occurred in the Run command Exception Message: {0} Exception Error: {1}", commandModuleException.Message, commandModuleException.Error.ToString()), 
                    LoyaltyFunctionsHelper.IsLoggingEnabled);

                return CommandResult.Failure;
            }
            finally
            {
                // Unsubscribing runs even on failure. It looks the module up again from
                // data.ModuleName, so this works only if data and its module name were set before
                // the failure.
                UnsubscribeFromOpsEvents(data);
            }

            return opsResult;
        }

        /// <summary>
        /// Entry point into the Ops Performance functions.  This function accepts the name of a
        /// loyaltyModuleData and the name of the performance function to be called.
        /// </summary>
        /// <param name="data">The Performance Module data that will be passed to the module.</param>
        /// <returns>Result</returns>
        private CommandResult RunCommandReEnter(Elmetor.CommandModule.Loyalty.LoyaltyModuleData data, Elmetor.CommandModule.Loyalty.LoyaltyFunction function, string moduleName)
        {
            CommandResult opsResult = CommandResult.Failure;

            try
            {
                // Get the loyalty module
                Elmetor.CommandModule.Loyalty.ILoyaltyModule loyaltyModule = OP.LoyaltyRouter.GetLoyaltyModule(moduleName);

                DbLoyaltySettings loyaltySettings = null;
                if (data == null)
                {
                    data = loyaltyModule.GetNewDataObject<Elmetor.CommandModule.Loyalty.LoyaltyModuleData>();
                    data.LanguageId = OP.CurrentLangId;
                    data.Translator = loyaltyModule;
                    data.ModuleName = new CommandModuleName(CommandModuleClassType.Performance, CommandModuleCategoryType.Service, moduleName);

                    loyaltySettings = DS.ReadLoyaltySettingsByNum((int)InitiatingCommand.Number);
                    if (loyaltySettings != null)
                    {
                        data.ConfigSettingsID = (int)loyaltySettings.LoyaltyConfigID.Value;
                    }
                }
                else
                {
                    loyaltySettings = DS.ReadLoyaltySettingsByID(new DbKey.LoyaltyConfigID(data.ConfigSettingsID));
                }
                MergeLoyaltySettingsIntoData(loyaltySettings, data);

                data.CurrentFunction = function;

                // Unlike RunCommand there is no LoadConfiguration case here, so that function
                // leaves opsResult as Failure on re-entry.
                switch (data.CurrentFunction)
                {
                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.IssuePoints:
                        opsResult = IssuePoints(loyaltyModule, data);
                        break;

                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.VoidIssuePoints:
                        opsResult = VoidIssuePoints(loyaltyModule, data);
                        break;

                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.RequestAvailableBalance:
                        opsResult = RequestAvailableBalance(loyaltyModule, data);
                        break;

                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.IssueCoupons:
                        opsResult = IssueCoupons(loyaltyModule, data);
                        break;

                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.AcceptCoupons:
                        opsResult = AcceptCoupons(loyaltyModule, data);
                        break;

                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.VoidAcceptCoupons:
                        opsResult = VoidAcceptCoupons(loyaltyModule, data);
                        break;

                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.RequestAvailableCoupons:
                        opsResult = RequestAvailableCoupons(loyaltyModule, data);
                        break;

                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.BalanceTransfer:
                        opsResult = BalanceTransfer(loyaltyModule, data);
                        break;
                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.RequestUniqueItems:
                        opsResult = RequestUniqueItems(loyaltyModule, data);
                        break;
                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.VoidRedeemPoints:
                        opsResult = VoidRedeemPoints(loyaltyModule, data);
                        break;
                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.ApplyCardToCheck:
                        opsResult = ApplyCardToCheck(loyaltyModule, data);
                        break;
                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.LookUpPatron:
                        opsResult = LookUpPatron(loyaltyModule, data);
                        break;
                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.SelectAccount:
                        opsResult = SelectAccount(loyaltyModule, data);
                        break;
                    case Elmetor.CommandModule.Loyalty.LoyaltyFunction.AddAccountToCheck:
                        opsResult = AddAccountToCheck(loyaltyModule, data);
                        break;
                }
            }
            catch (Elmetor.CommandModule.CommandModuleException commandModuleException)
            {
                CommandModuleCommonHelper.LogError("RunCommand", 
                    string.Format("Error occurred in the Run command Exception Message: {0} Exception Error: {1}", commandModuleException.Message, commandModuleException.Error.ToString()), 
                    LoyaltyFunctionsHelper.IsLoggingEnabled);

                return CommandResult.Failure;
            }

            return opsResult;
        }

        /// <summary>
        /// Populates the loyalty module's data object with the loaded loyalty settings.
        /// </summary>
        /// <param name="loyaltySettings">Loaded loyalty settings</param>
        /// <param name="data">Local loyalty moduel data object</param>
        private void MergeLoyaltySettingsIntoData(DbLoyaltySettings loyaltySettings, Elmetor.CommandModule.Loyalty.LoyaltyModuleData data)
        {
            if (loyaltySettings != null)
            {
                data.SupportOfflineTransactions = loyaltySettings.SupportOfflineTransactions;
                data.AlwaysPrintLoyaltyResults = loyaltySettings.AlwaysPrintLoyaltyResults;
                data.NeverDisplayLoyaltyResults = loyaltySettings.NeverDisplayLoyaltyResults;
                data.ShowVoidOnGuestCheck = loyaltySettings.ShowVoidOnGuestCheck;
                data.RemoveGuestNameLookupButton = loyaltySettings.RemoveGuestNameLookupButton;
                data.RemoveLoyaltyResultsPrintButton = loyaltySettings.RemoveLoyaltyResultsPrintButton;
                data.RemovePhoneNumberLookupButton = loyaltySettings.RemovePhoneNumberLookupButton;
            }
        }

        /// <summary>
        /// Subscribes to the loyalty module so it can call back into Ops to complete the operation.
        /// </summary>
        /// <param name="loyaltyModule">Loyalty module to subscribe to.</param>
        /// <returns>Return true if succeeded and false if the module is null</returns>
        protected bool SubscribeToOpsEvents(Elmetor.CommandModule.Loyalty.ILoyaltyModule loyaltyModule)
        {
            bool retValue = true;
            if (loyaltyModule != null)
            {
                // The subscription state is a static flag in LoyaltyFunctionsHelper rather than
                // per instance. A second handler instance therefore skips subscribing while
                // another run is active, and the module keeps calling the first instance's
                // handlers.
                if (!LoyaltyFunctionsHelper.IsSubscribedToModule)
                {
                    // Subscribe to events
                    loyaltyModule.SubscribeToDisplayLoyaltyUIEvent(HandleDisplayLoyaltyUI);
                    loyaltyModule.SubscribeToLoyaltyErrorEvent(HandleLoyaltyError);
                    loyaltyModule.SubscribeToLoyaltyExtensibilityEvent(HandleLoyaltyExensibility);
                    loyaltyModule.SubscribeToDisplayLoyaltySelectionEvent(HandleDisplayLoyaltySelection);
                    loyaltyModule.SubscribeToDisplayLoyaltyMultipleSelectionEvent(HandleDisplayLoyaltyMultipleSelection);
                    loyaltyModule.SubscribeToDisplayLoyaltyAskYesNoEvent(HandleDisplayLoyaltyAskYesNoUI);
                    loyaltyModule.SubscribeToLoyaltyPrintDataEvent(HandleLoyaltyPrintData);
                    loyaltyModule.SubscribeToDisplayLoyaltyCouponNumberEvent(HandleDisplayLoyaltyCouponNumberUI);
                    loyaltyModule.SubscribeToLoyaltyProcessOffline(HandleLoyaltyProcessOffline);
                    loyaltyModule.SubscribeToRetrieveLoyaltyOpsLanguageEvent(HandleRetrieveLoyaltyOpsLanguage);
                    loyaltyModule.SubscribeToLoyaltyAmountEntryEvent(HandleDisplayLoyaltyAmountUI);
                    loyaltyModule.SubscribeToDisplayLoyaltyNumberEntryEvent(HandleDisplayLoyaltyNumberEntryUI);
                    loyaltyModule.SubscribeToLoyaltyModifyCheckDetailEvent(HandleLoyaltyModifyCheckDetail);
                    loyaltyModule.SubscribeToLoyaltyProcessSVCRequestedFunction(HandleLoyaltyProcessSVCRequestedFunctionEvent);
                    loyaltyModule.SubscribeToLoyaltyProcessLoyaltyFunction(HandleProcessLoyaltyFunction);
                    loyaltyModule.SubscribeToCurrencyDataEvent(HandleCurrencyLocalization);
                    // The close check subscription sits inside the same guard as the module
                    // events. When the guard is already set, this instance's listener is never
                    // subscribed.
                    _checkClosingListener.SubscribeToCloseCheckEvent();
                    loyaltyModule.SubscribeToLoyaltyPromptForPINEvent(HandlePromptForPINEvent);
                    loyaltyModule.SubscribeToRetrieveTransactionStatusEvent(HandleRetrieveTransactionStatus);
                    loyaltyModule.SubscribeToDisplayAccountSelectionEvent(HandleDisplayAccountSelection);
                    loyaltyModule.SubscribeToRetrieveSeatAvailabilityEvent(HandleRetrieveSeatAvailability);
                    loyaltyModule.SubscribeToDisplaySeatSelectionEvent(HandleDisplaySeatSelection);
                    loyaltyModule.SubscribeToFindAccountNumberInCheckEvent(HandleFindAccountNumberInCheck);
                    loyaltyModule.SubscribeToAddCRMLinkDataToCheckDetailEvent(HandleAddCRMLinkDataToCheckDetail);
                    loyaltyModule.SubscribeToDisplayPatronSelectionEvent(HandleDisplayPatronSelection);
                    loyaltyModule.SubscribeToAddLoyaltyPOSOptionsToCheckEvent(HandleAddLoyaltyPOSOptionsToCheck);
                    loyaltyModule.SubscribeToRetrieveLoyaltyPOSOptionsFromCheckEvent(HandleRetrieveLoyaltyPOSOptionsFromCheck);
                    LoyaltyFunctionsHelper.IsSubscribedToModule = true;
                }                
            }
            else
            {
                retValue = false;
            }

            return retValue;
        }

        /// <summary>
        /// Unsubscribes from the loyalty module so that it will not call back into Ops to process any more operation.
        /// </summary>
        /// <param name="loyaltyModuleData">Loyalty module data naming the module to unsubscribe from</param>
        /// <returns>Return true if succeeded and false if failed</returns>
        protected bool UnsubscribeFromOpsEvents(Elmetor.CommandModule.Loyalty.LoyaltyModuleData loyaltyModuleData)
        {
            bool retValue = true;
            // Data with no module name, or an empty module ID, returns true without unsubscribing
            // anything.
            if (loyaltyModuleData != null && loyaltyModuleData.ModuleName != null)
            {
                string loyaltyModuleId = loyaltyModuleData.ModuleName.ModuleID;

                if (!string.IsNullOrEmpty(loyaltyModuleId))
                {
                    Elmetor.CommandModule.Loyalty.ILoyaltyModule loyaltyModule = OP.LoyaltyRouter.GetLoyaltyModule(loyaltyModuleId);
                    if (loyaltyModule != null)
                    {
                        // Unsubscribe from events
                        loyaltyModule.UnsubscribeFromDisplayLoyaltyUIEvent(HandleDisplayLoyaltyUI);
                        loyaltyModule.UnsubscribeFromLoyaltyErrorEvent(HandleLoyaltyError);
                        loyaltyModule.UnsubscribeFromLoyaltyExtensibilityEvent(HandleLoyaltyExensibility);
                        loyaltyModule.UnsubscribeFromDisplayLoyaltySelectionEvent(HandleDisplayLoyaltySelection);
                        loyaltyModule.UnsubscribeFromDisplayLoyaltyMultipleSelectionEvent(HandleDisplayLoyaltyMultipleSelection);
                        loyaltyModule.UnsubscribeFromDisplayLoyaltyAskYesNoEvent(HandleDisplayLoyaltyAskYesNoUI);
                        loyaltyModule.UnsubscribeFromLoyaltyPrintDataEvent(HandleLoyaltyPrintData);
                        loyaltyModule.UnsubscribeFromDisplayLoyaltyCouponNumberEvent(HandleDisplayLoyaltyCouponNumberUI);
                        loyaltyModule.UnsubscribeFromLoyaltyProcessOffline(HandleLoyaltyProcessOffline);
                        loyaltyModule.UnsubscribeFromRetrieveLoyaltyOpsLanguageEvent(HandleRetrieveLoyaltyOpsLanguage);
                        loyaltyModule.UnsubscribeFromLoyaltyAmountEntryEvent(HandleDisplayLoyaltyAmountUI);
                        loyaltyModule.UnsubscribeFromDisplayLoyaltyNumberEntryEvent(HandleDisplayLoyaltyNumberEntryUI);
                        loyaltyModule.UnsubscribeFromLoyaltyModifyCheckDetailEvent(HandleLoyaltyModifyCheckDetail);
                        loyaltyModule.UnsubscribeFromLoyaltyProcessSVCRequestedFunction(HandleLoyaltyProcessSVCRequestedFunctionEvent);
                        loyaltyModule.UnsubscribeFromLoyaltyProcessLoyaltyFunction(HandleProcessLoyaltyFunction);
                        loyaltyModule.UnsubscribeFromCurrencyDataEvent(HandleCurrencyLocalization);
                        // The listener is unsubscribed through this instance's field. This assumes
                        // the same instance subscribed it in SubscribeToOpsEvents.
                        _checkClosingListener.UnSubscribeToCloseCheckEvent();
                        loyaltyModule.UnsubscribeFromLoyaltyPromptForPINEvent(HandlePromptForPINEvent);
                        loyaltyModule.UnsubscribeFromRetrieveTransactionStatusEvent(HandleRetrieveTransactionStatus);
                        loyaltyModule.UnsubscribeFromDisplayAccountSelectionEvent(HandleDisplayAccountSelection);
                        loyaltyModule.UnsubscribeFromRetrieveSeatAvailabilityEvent(HandleRetrieveSeatAvailability);
                        loyaltyModule.UnsubscribeFromDisplaySeatSelectionEvent(HandleDisplaySeatSelection);
                        loyaltyModule.UnsubscribeFromFindAccountNumberInCheckEvent(HandleFindAccountNumberInCheck);
                        loyaltyModule.UnsubscribeFromAddCRMLinkDataToCheckDetailEvent(HandleAddCRMLinkDataToCheckDetail);
                        loyaltyModule.UnsubscribeFromDisplayPatronSelectionEvent(HandleDisplayPatronSelection);
                        loyaltyModule.UnsubscribeFromAddLoyaltyPOSOptionsToCheckEvent(HandleAddLoyaltyPOSOptionsToCheck);
                        loyaltyModule.UnsubscribeFromRetrieveLoyaltyPOSOptionsFromCheckEvent(HandleRetrieveLoyaltyPOSOptionsFromCheck);
                        // Clearing the static flag lets the next command subscribe again. If the
                        // module cannot be found, the flag stays set and later runs skip
                        // subscription.
                        LoyaltyFunctionsHelper.IsSubscribedToModule = false;
                    }
                    else
                    {
                        retValue = false;
                    }
                }
            }


            return retValue;
        }

        /// <summary>
        /// Handles the issuapoints method
        /// </summary>
        /// <param name="loyaltyModule">Loyalty module used to perform operation</param>
        /// <param name="loyaltyModuleData">Loyalty module data for the operation.</param>
        /// <returns>Returns success if the operation is a success otherwise returns failure.</returns> 
        [CommandHandlerTypeFunctionAttributes("IssuePoints", "Issue Loyalty Points")]
        public CommandResult IssuePoints(Elmetor.CommandModule.Loyalty.ILoyaltyModule loyaltyModule, Elmetor.CommandModule.Loyalty.LoyaltyModuleData loyaltyModuleData)
        {
            SetCurrentFunction(loyaltyModuleData, Elmetor.CommandModule.Loyalty.LoyaltyFunction.IssuePoints);
            CommandResult result = LoyaltyFunctionsHelper.ExecuteService(loyaltyModule, loyaltyModuleData, this);

            if (result.IsSuccess)
            {
                StringBuilder localBalanceString = new StringBuilder();
                // When LocalBalance is null the points are taken to have been issued offline. One
                // journal line is written per programme, for example "Program Name: X  Points
                // Issued: 50  New Balance: 250".
                if (loyaltyModuleData.LocalBalance != null)
                {
                    foreach (Elmetor.CommandModule.Loyalty.LoyaltyLocalBalance localBalance in loyaltyModuleData.LocalBalance)
                    {
                        localBalanceString.AppendLine(string.Format("Loyalty Points issued. Program Name: {0}  Points Issued: {1}  New Balance: {2}", localBalance.ProgramName, localBalance.LastTransactionAmount, localBalance.Balance));
                    }
                }
                else
                {
                    localBalanceString.AppendLine("Loyalty Points issues offline.");
                }

                // The journal entry is written only when the service call succeeds.
                OP.Journal.LogLoyaltyJournal(CS.GuestCheck, localBalanceString.ToString());
            }

            return result;
        }

        [CommandHandlerTypeFunctionAttributes("ApplyCardToCheck", "Apply Loyalty Card To Check")]
        public CommandResult ApplyCardToCheck(Elmetor.CommandModule.Loyalty.ILoyaltyModule loyaltyModule, Elmetor.CommandModule.Loyalty.LoyaltyModuleData loyaltyModuleData)
        {
            SetCurrentFunction(loyaltyModuleData, Elmetor.CommandModule.Loyalty.LoyaltyFunction.ApplyCardToCheck);
            return LoyaltyFunctionsHelper.ExecuteService(loyaltyModule, loyaltyModuleData, this);
        }

        /// <summary>
        /// Handles the void issuapoints method
        /// </summary>
        /// <param name="loyaltyModule">Loyalty module used to perform operation</param>
        /// <param name="data">Loyalty module data for the operation.</param>
        /// <returns>Returns success if the operation is a success otherwise returns failure.</returns> 
        public CommandResult VoidIssuePoints(Elmetor.CommandModule.Loyalty.ILoyaltyModule loyaltyModule, Elmetor.CommandModule.Loyalty.LoyaltyModuleData data)
        {
            SetCurrentFunction(data, Elmetor.CommandModule.Loyalty.LoyaltyFunction.VoidIssuePoints);
            return LoyaltyFunctionsHelper.ExecuteService(loyaltyModule, data, this);
        }

        /// <summary>
        /// Handles the void redeem points method
        /// </summary>
        /// <param name="loyaltyModule">Loyalty module used to perform operation</param>
        /// <param name="data">Loyalty module data for the operation.</param>
        /// <returns>Returns success if the operation is a success otherwise returns failure.</returns> 
        public CommandResult VoidRedeemPoints(Elmetor.CommandModule.Loyalty.ILoyaltyModule loyaltyModule, Elmetor.CommandModule.Loyalty.LoyaltyModuleData data)
        {
            SetCurrentFunction(data, Elmetor.CommandModule.Loyalty.LoyaltyFunction.VoidRedeemPoints);
            return LoyaltyFunctionsHelper.ExecuteService(loyaltyModule, data, this);
        }

        /// <summary>
        /// Handles the requestavailablebalance method
        /// </summary>
        /// <param name="loyaltyModule">Loyalty module used to perform operation</param>
        /// <param name="data">Loyalty module data for the operation.</param>
        /// <returns>Returns success if the operation is a success otherwise returns failure.</returns>
        [CommandHandlerTypeFunctionAttributes("RequestAvailableBalance", "Request the current point balance")]
        public CommandResult RequestAvailableBalance(Elmetor.CommandModule.Loyalty.ILoyaltyModule loyaltyModule, Elmetor.CommandModule.Loyalty.LoyaltyModuleData data)
        {
            SetCurrentFunction(data, Elmetor.CommandModule.Loyalty.LoyaltyFunction.RequestAvailableBalance);
            return LoyaltyFunctionsHelper.ExecuteService(loyaltyModule, data, this);
        }

        /// <summary>
        /// Handles the issuecoupons method
        /// </summary>
        /// <param name="loyaltyModule">Loyalty module used to perform operation</param>
        /// <param name="data">Loyalty module data for the operation.</param>
        /// <returns>Returns success if the operation is a success otherwise returns failure.</returns>
        [CommandHandlerTypeFunctionAttributes("IssueCoupons", "Issue Coupons")]
        public CommandResult IssueCoupons(Elmetor.CommandModule.Loyalty.ILoyaltyModule loyaltyModule, Elmetor.CommandModule.Loyalty.LoyaltyModuleData data)
        {
            SetCurrentFunction(data, Elmetor.CommandModule.Loyalty.LoyaltyFunction.IssueCoupons);
            return LoyaltyFunctionsHelper.ExecuteService(loyaltyModule, data, this);
        }

        /// <summary>
        /// Handles the acceptcoupons method
        /// </summary>
        /// <param name="loyaltyModule">Loyalty module used to perform operation</param>
        /// <param name="data">Loyalty module data for the operation.</param>
        /// <returns>Returns success if the operation is a success otherwise returns failure.</returns>
        [CommandHandlerTypeFunctionAttributes("AcceptCoupons", "Accept Coupons")]
        public CommandResult AcceptCoupons(Elmetor.CommandModule.Loyalty.ILoyaltyModule loyaltyModule, Elmetor.CommandModule.Loyalty.LoyaltyModuleData data)
        {
            SetCurrentFunction(data, Elmetor.CommandModule.Loyalty.LoyaltyFunction.AcceptCoupons);
            return LoyaltyFunctionsHelper.ExecuteService(loyaltyModule, data, this);
        }

        /// <summary>
        /// Handles the void accept coupons method
        /// </summary>
        /// <param name="loyaltyModule">Loyalty module used to perform operation</param>
        /// <param name="data">Loyalty module data for the operation.</param>
        /// <returns>Returns success if the operation is a success otherwise returns failure.</returns>
        public CommandResult VoidAcceptCoupons(Elmetor.CommandModule.Loyalty.ILoyaltyModule loyaltyModule, Elmetor.CommandModule.Loyalty.LoyaltyModuleData data)
        {
            SetCurrentFunction(data, Elmetor.CommandModule.Loyalty.LoyaltyFunction.VoidAcceptCoupons);
            return LoyaltyFunctionsHelper.ExecuteService(loyaltyModule, data, this);
        }

        /// <summary>
        /// Handles the requestavailablecoupons method
        /// </summary>
        /// <param name="loyaltyModule">Loyalty module used to perform operation</param>
        /// <param name="data">Loyalty module data for the operation.</param>
        /// <returns>Returns success if the operation is a success otherwise returns failure.</returns>
        [CommandHandlerTypeFunctionAttributes("RequestAvailableCoupons", "Request the currently available coupons")]
        public CommandResult RequestAvailableCoupons(Elmetor.CommandModule.Loyalty.ILoyaltyModule loyaltyModule, Elmetor.CommandModule.Loyalty.LoyaltyModuleData data)
        {
            SetCurrentFunction(data, Elmetor.CommandModule.Loyalty.LoyaltyFunction.RequestAvailableCoupons);
            return LoyaltyFunctionsHelper.ExecuteService(loyaltyModule, data, this);
        }

        /// <summary>
        /// Handles the requestuniqueitems method
        /// </summary>
        /// <param name="loyaltyModule">Loyalty module used to perform operation</param>
        /// <param name="data">Loyalty module data for the operation.</param>
        /// <returns>Returns success if the operation is a success otherwise returns failure.</returns>
        [CommandHandlerTypeFunctionAttributes("RequestUniqueItems", "Request the unique items")]
        public CommandResult RequestUniqueItems(Elmetor.CommandModule.Loyalty.ILoyaltyModule loyaltyModule, Elmetor.CommandModule.Loyalty.LoyaltyModuleData data)
        {
            SetCurrentFunction(data, Elmetor.CommandModule.Loyalty.LoyaltyFunction.RequestUniqueItems);
            return LoyaltyFunctionsHelper.ExecuteService(loyaltyModule, data, this);
        }

        /// <summary>
        /// Handles the balancetransfer method
        /// </summary>
        /// <param name="loyaltyModule">Loyalty module used to perform operation</param>
        /// <param name="data">Loyalty module data for the operation.</param>
        /// <returns>Returns success if the operation is a success otherwise returns failure.</returns>
        [CommandHandlerTypeFunctionAttributes("BalanceTransfer", "Balance Transfer")]
        public CommandResult BalanceTransfer(Elmetor.CommandModule.Loyalty.ILoyaltyModule loyaltyModule, Elmetor.CommandModule.Loyalty.LoyaltyModuleData data)
        {
            SetCurrentFunction(data, Elmetor.CommandModule.Loyalty.LoyaltyFunction.BalanceTransfer);
            return LoyaltyFunctionsHelper.ExecuteService(loyaltyModule, data, this);
        }

        /// <summary>
        /// Handles the loadConfiguration method
        /// </summary>
        /// <param name="loyaltyModule">Loyalty module used to perform operation</param>
        /// <param name="data">Loyalty module data for the operation.</param>
        /// <returns>Always returns command not found.</returns>
        public CommandResult LoadConfiguration(Elmetor.CommandModule.Loyalty.ILoyaltyModule loyaltyModule, Elmetor.CommandModule.Loyalty.LoyaltyModuleData data)
        {
            // Always returns COMMAND_NOT_FOUND without calling the module, even though
            // AllowedWithNoTransaction permits LoadConfiguration.
            return new CommandResult(OpsText.EErrorIds.COMMAND_NOT_FOUND);
        }

        /// <summary>
        /// Handles the lookupPatron method
        /// </summary>
        /// <param name="loyaltyModule">Loyalty module used to perform operation</param>
        /// <param name="loyaltyModuleData">Loyalty module data for the operation.</param>
        /// <returns>Returns success if the operation is a success otherwise returns failure.</returns>
        public CommandResult LookUpPatron(Elmetor.CommandModule.Loyalty.ILoyaltyModule loyaltyModule, Elmetor.CommandModule.Loyalty.LoyaltyModuleData loyaltyModuleData)
        {
            SetCurrentFunction(loyaltyModuleData, Elmetor.CommandModule.Loyalty.LoyaltyFunction.LookUpPatron);
            CommandResult result = LoyaltyFunctionsHelper.ExecuteService(loyaltyModule, loyaltyModuleData, this);

            if (result.IsSuccess)
            {
                // On success the first patron found becomes the command's data. This is the object
                // a later RunCommand sees, and since it is not LoyaltyModuleData, that run falls
                // back to the command arguments.
                if (loyaltyModuleData.PatronList != null && loyaltyModuleData.PatronList.Count > 0)
                {
                    InitiatingCommand.Data = loyaltyModuleData.PatronList[0];
                }
            }

            return result;
        }

        /// <summary>
        /// Sets the current function in the data object that is passed in
        /// </summary>
        /// <param name="data">Data object we set the funtion on</param>
        /// <param name="loyaltyFunction">Function we are setting</param>
        private void SetCurrentFunction(Elmetor.CommandModule.Loyalty.LoyaltyModuleData data, Elmetor.CommandModule.Loyalty.LoyaltyFunction loyaltyFunction)
        {
            if (data != null)
            {
                data.CurrentFunction = loyaltyFunction;
            }
        }

        /// <summary>
        /// Displays the line amount entry user interface.
        /// </summary>
        /// <param name="source">Source of event that called the method</param>
        /// <param name="eventArgs">Event arguments for the method</param>
        protected virtual void HandleDisplayLoyaltyAmountUI(object source, Elmetor.CommandModule.Loyalty.DisplayAmountLoyaltyUIEventArgs eventArgs)
        {
            string methodName = "HandleDisplayLoyaltyAmountUI";
            CommandModuleCommonHelper.LogDebug(methodName, "Retrieve amount input from user.", LoyaltyFunctionsHelper.IsLoggingEnabled);

            if (eventArgs != null)
            {
                LoyaltyFunctionsHelper.DisplayAmountEntryUserInterface(eventArgs.Data, eventArgs.AmountInputTitle, eventArgs.AmountInputPrompt, this);
            }
            else
            {
                CommandModuleCommonHelper.LogError(methodName, "Event argument is null.  Aborting user input request for amount.", LoyaltyFunctionsHelper.IsLoggingEnabled);
            }
        }

        protected virtual void HandleDisplayLoyaltyUI(object source, Elmetor.CommandModule.Loyalty.DisplayLoyaltyUIEventArgs eventArgs)
        {
            if (eventArgs is Elmetor.CommandModule.Loyalty.DisplaySimpleLoyaltyUIEventArgs)
            {
                Elmetor.CommandModule.Loyalty.DisplaySimpleLoyaltyUIEventArgs displaySimpleLoyaltyUIEventArgs = eventArgs as Elmetor.CommandModule.Loyalty.DisplaySimpleLoyaltyUIEventArgs;
                OP.ShowMessage(displaySimpleLoyaltyUIEventArgs.Message);
                // Result codes used by these handlers are 0 for done, -2 for cancelled by the
                // user, and -3 for failed or unsupported.
                eventArgs.Data.ResultCode = 0;
            }
            else
            {
                // The lookup delegates are attached before the custom request runs, so its guest
                // name and phone buttons can call back into LookupGuestName and LookupPhoneNumber.
                eventArgs.Data.GuestNameLookup = LookupGuestName;
                eventArgs.Data.PhoneNumberLookup = LookupPhoneNumber;
                CustomRequest req = new CustomRequest();
                req.Init(eventArgs.UIElement, eventArgs.UIData, eventArgs.Data, eventArgs.Data.CurrentPropertyName, eventArgs.Data.CurrentPropertyName);

                if (OP.RunRequest(req))
                {
                    eventArgs.Data.ResultCode = 0;
                }
                else
                {
                    eventArgs.Data.ResultCode = -2;
                }
            }
        }

        /// <summary>
        /// Keys start at 1 and follow list order. The matching list item is stored with each entry
        /// and read back from SelectedEntry after the request.
        /// </summary>
        protected virtual void HandleDisplayLoyaltySelection(object source, Elmetor.CommandModule.Loyalty.DisplayLoyaltySelectionEventArgs eventArgs)
        {
            // Display the list to the guest
            SelectionRequest req = new SelectionRequest();
            bool result = true;
            long key = 0;

            if (eventArgs.DisplayData is List<Elmetor.CommandModule.Loyalty.LoyaltyLookup>)
            {
                req.Init(OP.Text, OpsText.ETitlesIds.SELECT_GUEST, OpsText.EPromptsIds.SELECT_GUEST);
                foreach (Elmetor.CommandModule.Loyalty.LoyaltyLookup lookupItem in (eventArgs.DisplayData as List<Elmetor.CommandModule.Loyalty.LoyaltyLookup>))
                {
                    key++;
                    // Each lookup row shows three lines: guest name, phone number and postal code.
                    FixedString text2Display = new FixedString(RemoveUnwantedChars(lookupItem.GuestName) + "\r\n" + RemoveUnwantedChars(lookupItem.PhoneNumber) + "\r\n" + RemoveUnwantedChars(lookupItem.PostalCode));
                    req.Add(key, text2Display, key, lookupItem);                             
                }
            }
            else if (eventArgs.DisplayData is List<Elmetor.CommandModule.Loyalty.LoyaltyActionItem>)
            {
                req.Init(OP.Text, OpsText.ETitlesIds.SELECT_COUPON, OpsText.EPromptsIds.SELECT_COUPON);
                foreach (Elmetor.CommandModule.Loyalty.LoyaltyActionItem actionItem in eventArgs.DisplayData as List<Elmetor.CommandModule.Loyalty.LoyaltyActionItem>)
                {
                    key++;
                    string actionItemText = actionItem.Text;
                    actionItemText = RemoveUnwantedChars(actionItemText);
                    FixedString text2Display = new FixedString(actionItemText);
                    req.Add(key, text2Display, key, actionItem);
                }
            }
            else
            {
                // Any other display data type is reported as -3 without showing anything.
                result = false;
            }

            if (result)
            {
                if (OP.RunRequest(req))
                {
                    if (eventArgs.DisplayData is List<Elmetor.CommandModule.Loyalty.LoyaltyLookup>)
                    {
                        Elmetor.CommandModule.Loyalty.LoyaltyLookup loyaltyLookup = req.SelectedEntry.Data as Elmetor.CommandModule.Loyalty.LoyaltyLookup;
                        eventArgs.Data.AccountNumber = loyaltyLookup.AccountNumber;
                        eventArgs.Data.SelectedLoyaltyLookup = loyaltyLookup;
                    }
                    else if (eventArgs.DisplayData is List<Elmetor.CommandModule.Loyalty.LoyaltyActionItem>)
                    {
                        eventArgs.Data.SelectedActionItem = req.SelectedEntry.Data as Elmetor.CommandModule.Loyalty.LoyaltyActionItem;
                    }

                    eventArgs.Data.ResultCode = 0;
                }
                else
                {
                    eventArgs.Data.ResultCode = -2; //Input Cancelled
                }
            }
            else
            {
                eventArgs.Data.ResultCode = -3;
            }
        }

        private void LookupGuestName(CommandModuleData data)
        {
            Elmetor.CommandModule.Loyalty.LoyaltyModuleData loyaltyModuleData = data as Elmetor.CommandModule.Loyalty.LoyaltyModuleData;
            if(loyaltyModuleData != null)
            {
                // Request input from the guest
                AlphaRequestExtensibility alphaRequest = new AlphaRequestExtensibility();
                if (loyaltyModuleData.CRMLookupSearch == null)
                {
                    loyaltyModuleData.CRMLookupSearch = new Elmetor.CommandModule.Loyalty.LoyaltyModulePatron();
                }
                if (loyaltyModuleData.CRMLookupSearch.GuestName != null && loyaltyModuleData.CRMLookupSearch.GuestName != "")
                {
                    alphaRequest.InitialValue = loyaltyModuleData.CRMLookupSearch.GuestName;
                }

                alphaRequest.Init(OP.Text, OpsText.ETitlesIds.SELECT_GUEST, OpsText.EPromptsIds.SEARCH_GUEST);
                if (OP.RunRequest(alphaRequest))
                {
                    if (!string.IsNullOrEmpty(alphaRequest.Value))
                    {
                        // The typed name is put in the masked account number field, and the
                        // content type is set to GuestName so the module treats it as a search
                        // term rather than an account.
                        loyaltyModuleData.AccountNumberMasked = alphaRequest.Value;
                        loyaltyModuleData.AccountNumberContentValue = AccountNumberContent.GuestName;
                        loyaltyModuleData.CRMLookupSearch.GuestName = alphaRequest.Value;
                    }                  
                }
            }
        }

        private void LookupPhoneNumber(CommandModuleData data)
        {
            Elmetor.CommandModule.Loyalty.LoyaltyModuleData loyaltyModuleData = data as Elmetor.CommandModule.Loyalty.LoyaltyModuleData;
            if(loyaltyModuleData != null)
            {
                // Request input from the guest
                NumberRequestExtensibility numberRequest = new NumberRequestExtensibility();

                numberRequest.Init(OP.Text, OpsText.ETitlesIds.SEARCH_PHONE, OpsText.EPromptsIds.SEARCH_PHONE);

                if (loyaltyModuleData.CRMLookupSearch == null)
                {
                    loyaltyModuleData.CRMLookupSearch = new Elmetor.CommandModule.Loyalty.LoyaltyModulePatron();
                }
                if (loyaltyModuleData.CRMLookupSearch.PhoneNumber != null && loyaltyModuleData.CRMLookupSearch.PhoneNumber != "")
                {
                    decimal amount;
                    // The stored phone number is parsed with currency number styles to seed the
                    // numeric prompt. Text that is not numeric throws FormatException here.
                    amount = decimal.Parse(loyaltyModuleData.CRMLookupSearch.PhoneNumber, System.Globalization.NumberStyles.Currency);
                    numberRequest.InitialValue = amount;
                }

                // Run it - this sends it through the operations pipeline
                if (OP.RunRequest(numberRequest))
                {
                    if (!string.IsNullOrEmpty(numberRequest.Text))
                    {
                        // A '#' prefix goes in front of the entered digits, for example "5551234"
                        // becomes "#5551234". The search value keeps the plain digits.
                        loyaltyModuleData.AccountNumberMasked = ("#" + numberRequest.Text);
                        loyaltyModuleData.AccountNumberContentValue = AccountNumberContent.PhoneNumber;
                        loyaltyModuleData.CRMLookupSearch.PhoneNumber = numberRequest.Text;
                    }                   
                }
            }
        }

        protected virtual void HandleDisplayLoyaltyMultipleSelection(object source, Elmetor.CommandModule.Loyalty.DisplayLoyaltyMultipleSelectionEventArgs eventArgs)
        {
            // The selection indexes returned follow the order of LoyaltyActionItems, so the module
            // can map them back to its items.
            List<string> PointsCouponSelectionList = new List<string>();
            foreach (Elmetor.CommandModule.Loyalty.LoyaltyActionItem actionItem in eventArgs.Data.LoyaltyActionItems)
            {
                PointsCouponSelectionList.Add(actionItem.Text);
            }

            OpsMultipleSelectionDialogRequest req = new OpsMultipleSelectionDialogRequest(PointsCouponSelectionList);

            req.TranslatableTitle = new TransTextString(OpsText.ETitlesIds.APPLY_COUPONS_TO_CHECK, OP.Text);

            // The prompt wording depends on whether a check is open.
            if (OP.OpsContext.CheckActive)
            {
                req.TranslatablePrompt = new TransTextString(OpsText.EActionIds.PAYINFO_OK, OP.Text);
            }
            else
            {
                req.TranslatablePrompt = new TransTextString(OpsText.EActionIds.CLOSE, OP.Text);
            }

            req.OpsContext = OP.OpsContext;
            ((ICommandProcessor)req).Initialize();

            if (OP.RunRequest(req))
            {
                eventArgs.Data.ResultCode = 0;

                // When the user confirms with nothing selected, the result is still 0 and
                // SelectedCoupons is not set.
                if (req.SelectedIndexes.Count > 0)
                {
                    eventArgs.Data.SelectedCoupons = new List<int>();
                    foreach (int selectedIndex in req.SelectedIndexes)
                    {
                        eventArgs.Data.SelectedCoupons.Add(selectedIndex);
                    }
                }
            }
            else
            {
                eventArgs.Data.ResultCode = -2; //Input Cancelled
            }
        }

        protected virtual void HandleDisplayLoyaltyAskYesNoUI(object source, Elmetor.CommandModule.Loyalty.DisplayLoyaltyAskYesNoEventArgs eventArgs)
        {
            string methodName = "HandleDisplayLoyaltyAskYesNoUI";
            StringBuilder displayMessageText = new StringBuilder();
            if (eventArgs.Data.UIDisplayMessage != null)
            {
                foreach (string displayMessage in eventArgs.Data.UIDisplayMessage)
                {
                    displayMessageText.AppendLine(displayMessage);
                }
            }
            else
            {
                CommandModuleCommonHelper.LogError(methodName, "UIDisplayMessage was null", LoyaltyFunctionsHelper.IsLoggingEnabled);
                // An empty line is still asked, so the user can confirm or cancel even when the
                // module sent no message.
                displayMessageText.AppendLine("");
            }

            if (OP.AskQuestion(displayMessageText.ToString()))
            {
                eventArgs.Data.ResultCode = 0;
            }
            else
            {
                eventArgs.Data.ResultCode = -2; //Input Cancelled
            }
        }

        protected virtual void HandleLoyaltyPrintData(object source, Elmetor.CommandModule.Loyalty.LoyaltyPrintDataEventArgs eventArgs)
        {
            CommandModuleCommonHelper.SubmitPrintJob(eventArgs.PrintTexts, this, LoyaltyFunctionsHelper.IsLoggingEnabled);                
        }

        protected virtual void HandleLoyaltyProcessOffline(object source, Elmetor.CommandModule.Loyalty.LoyaltyProcessOfflineEventArgs eventArgs)
        {
            string methodName = "HandleLoyaltyProcessOffline";
            // Walks every check line flagged for reprocessing that carries loyalty data, and
            // retries the listed functions in check order.
            foreach (CheckDetailItem item in CS.GuestCheck.Detail.GetDetailList())
            {
                // Check to see if its the right function to process online
                if (item.Reprocess && CommandModuleCommonHelper.ContainsCommandModuleData(item, LoyaltyFunctionsHelper.ExtensibilityDataName))
                {
                    Elmetor.CommandModule.Loyalty.LoyaltyModuleData loyaltyData = LoyaltyFunctionsHelper.ExtractCommandModuleData(item, OP.OpsContext.OpsProcessor);
                    foreach (Elmetor.CommandModule.Loyalty.LoyaltyFunction loyaltyFunction in eventArgs.LoyaltyFunctionsToProcess)
                    {
                        // If current function is in the functions to be processed
                        if (loyaltyData.CurrentFunction == loyaltyFunction)
                        {
                            //Process current record
                            LoyaltyFunctionsHelper.ExecuteService(OP.LoyaltyRouter.GetLoyaltyModule(loyaltyData.ModuleName.ModuleID), loyaltyData, this);

                            // If it did get processed and no long requires reprocessing. Zero out the record so we dont have to search for a non-processed transaction
                            if (!loyaltyData.ReprocessRequired)
                            {
                                // The stored data on the line is replaced with the processed copy
                                // so the line is no longer found as pending. Lines that stay
                                // pending stop the scan at the first one still offline.
                                LoyaltyFunctionsHelper.ReplaceCommandModuleData(loyaltyData, item, false, OP.OpsContext.OpsProcessor);
                                eventArgs.Data.ReprocessRequired = false;
                                CommandModuleCommonHelper.LogDebug(methodName, "Process is online finding next transaction.", LoyaltyFunctionsHelper.IsLoggingEnabled);
                            }
                            // Else alert the state machine that the record needs to be processed offline.
                            else
                            {
                                eventArgs.Data.ReprocessRequired = true;
                                CommandModuleCommonHelper.LogDebug(methodName, "Process is offline alerting statemachine to process current transaction offline.", LoyaltyFunctionsHelper.IsLoggingEnabled);
                                // Returning here stops all further lines, so later pending
                                // transactions wait for the next offline run.
                                return; // Break from the outer foreach.
                            }
                        }
                    }
                }
            }
        }

        protected virtual void HandleDisplayLoyaltyCouponNumberUI(object source, Elmetor.CommandModule.Loyalty.DisplayLoyaltyCouponNumberEventArgs eventArgs)
        {
            // Request input from the guest            

            AlphaRequestExtensibility req = new AlphaRequestExtensibility();
            
            req.Init(OP.Text, OpsText.ETitlesIds.REDEEM_COUPON, OpsText.EPromptsIds.REDEEM_COUPON);
            req.AllowBarcode = true;

            // Run it - this sends it through the operations pipeline
            if (OP.RunRequest(req) && !string.IsNullOrEmpty(req.Value))
            {
                eventArgs.Data.CouponCode = req.Value;
                eventArgs.Data.ResultCode = 0;
            }
            else
            {
                eventArgs.Data.ResultCode = -2;
            }
        }
        protected virtual void HandleDisplayLoyaltyNumberEntryUI(object source, Elmetor.CommandModule.Loyalty.DisplayLoyaltyNumberEntryEventArgs eventArgs)
        {
            // Request input from the guest            
            NumberRequestExtensibility req = new NumberRequestExtensibility();
            // An empty entry counts as cancelled.
            req.Init(eventArgs.AmountInputTitle, eventArgs.AmountInputPrompt);

            // Run it - this sends it through the operations pipeline
            if (OP.RunRequest(req) && !string.IsNullOrEmpty(req.Text))
            {
                eventArgs.Data.LoyaltyNumberEntryResult = req.Text;
                eventArgs.Data.ResultCode = 0;
            }
            else
            {
                eventArgs.Data.ResultCode = -2;
            }
        }       

        /// <summary>
        /// Handles the loyalty error event for the ops module. Displays the message on the OP 
        /// interface and also sets the result code indicating a success/failure.
        /// </summary>
        /// <param name="source">The event source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void HandleLoyaltyError(object source, Elmetor.CommandModule.Loyalty.LoyaltyErrorEventArgs eventArgs)
        {
            OP.ShowError(eventArgs.LoyaltyException.ToString());
            // The result code is set to 0 after the error is shown. This tells the module the
            // message was displayed, not that the operation succeeded.
            eventArgs.Data.ResultCode = 0;
        }

        /// <summary>
        /// Handles the loyalty extensibility event.
        /// </summary>
        /// <param name="source">The event source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void HandleLoyaltyExensibility(object source, Elmetor.CommandModule.Loyalty.LoyaltyExtensibilityEventArgs eventArgs)
        {
        }

        /// <summary>
        /// Handles the retrieve loyalty ops language event. Sets the language in the
        /// event argument to the one that Ops is currently using.
        /// </summary>
        /// <param name="source">The event source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void HandleRetrieveLoyaltyOpsLanguage(object source, Elmetor.CommandModule.Loyalty.RetrieveLoyaltyOpsLanguageEventArgs eventArgs)
        {
            eventArgs.Data.LanguageId = OP.CurrentLangId;
        }

        /// <summary>
        /// Handles a request from the loyalty module to run a further loyalty function.
        /// </summary>
        /// <param name="source">The event source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void HandleProcessLoyaltyFunction(object source, Elmetor.CommandModule.Loyalty.LoyaltyProcessLoyaltyFunctionEventArgs eventArgs)
        {
            // InitiatingCommand.Number of this handler is passed on as the loyalty settings object
            // number. The nested call therefore reads the same settings record as the command that
            // started the module.
            if (ProcessLoyaltyCommand(this, eventArgs.Data, eventArgs.Data.ModuleName.ModuleID, eventArgs.Data.CurrentFunction, InitiatingCommand.Number).IsSuccess)
            {
                eventArgs.Data.ResultCode = 0;
            }
            else
            {
                eventArgs.Data.ResultCode = -3;
            }
        }

        /// <summary>
        /// Prompts the user for a PIN and stores it in the loyalty module data.
        /// </summary>
        /// <param name="source">The event source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void HandlePromptForPINEvent(object source, Elmetor.CommandModule.Loyalty.LoyaltyPromptForPINEventArgs eventArgs)
        {
            AlphaRequestExtensibility req = new AlphaRequestExtensibility();
            req.Init(eventArgs.DisplayMessage, eventArgs.DisplayMessage);

            // Unlike the coupon and number prompts, an empty PIN is accepted here. Only a null
            // value counts as cancelled.
            if (OP.RunRequest(req) && req.Value != null)
            {
                eventArgs.Data.PinNumber = req.Value;
                eventArgs.Data.ResultCode = 0;
            }
            else
            {
                eventArgs.Data.ResultCode = -2; //Input Cancelled
            }
        }

        /// <summary>
        /// Performs the check detail processing requested by the loyalty module.
        /// </summary>
        /// <param name="source">The event source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void HandleLoyaltyModifyCheckDetail(object source, Elmetor.CommandModule.Loyalty.LoyaltyModifyCheckDetialEventArgs eventArgs)
        {
            string methodName = "HandleStoredValueOpsProcessingEvent";
            CommandModuleCommonHelper.LogDebug(methodName, "Ops processing requested from the module.", LoyaltyFunctionsHelper.IsLoggingEnabled);

            if (eventArgs != null)
            {
                if (eventArgs.Data != null)
                {
                    if (LoyaltyFunctionsHelper.PerformOpsCheckDetailProcessing(eventArgs.Data, this))
                    {
                        if (OP.OpsContext.CheckActive)
                        {
                            // The amount due is copied back only while a check is open, after the
                            // module's check changes have been applied.
                            eventArgs.Data.CheckSummaryTotalsAmountDue = OP.OpsContext.CheckTotalDue;
                        }
                        eventArgs.Data.ResultCode = 0;
                    }
                    else
                    {
                        // When eventArgs or eventArgs.Data is null, the error is only logged and
                        // no result code is set.
                        eventArgs.Data.ResultCode = -3;
                        CommandModuleCommonHelper.LogError(methodName, "Ops processing request has failed. See logs for errors.", LoyaltyFunctionsHelper.IsLoggingEnabled);
                    }
                }
                else
                {
                    CommandModuleCommonHelper.LogError(methodName, "Data argument is null.  Aborting ops processing request.", LoyaltyFunctionsHelper.IsLoggingEnabled);
                }
            }
            else
            {
                CommandModuleCommonHelper.LogError(methodName, "Event argument is null.  Aborting ops processing request.", LoyaltyFunctionsHelper.IsLoggingEnabled);
            }
        }

        /// <summary>
        /// Performs the stored value operation requested by the loyalty module.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void HandleLoyaltyProcessSVCRequestedFunctionEvent(object sender, Elmetor.CommandModule.Loyalty.LoyaltyStoredValueOperationRequestEventArgs eventArgs)
        {
            string methodName = "HandleLoyaltyProcessSVCRequestedFunctionEvent";
            CommandModuleCommonHelper.LogDebug(methodName, "Call out to the Stored Value command handler and perform a stored value operation.", LoyaltyFunctionsHelper.IsLoggingEnabled);

            if (eventArgs != null)
            {
                // A failure that left no failure code (the stored value command copies its 0, -2
                // or -3 back when it runs) is reported as -3.
                if (!PerformStoredValueOperation(eventArgs.Data, eventArgs.StoredValueFunctionName) && eventArgs.Data != null && eventArgs.Data.ResultCode == 0)
                {
                    eventArgs.Data.ResultCode = -3;
                }
            }
            else
            {
                CommandModuleCommonHelper.LogError(methodName, "Event argument is null.  Aborting stored value operation request.", LoyaltyFunctionsHelper.IsLoggingEnabled);
            }
        }

        /// <summary>
        /// Formats the requested amount as a localized currency string.
        /// </summary>
        /// <param name="source">The event source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void HandleCurrencyLocalization(object source, Elmetor.CommandModule.Loyalty.LoyaltyCurrencyDataEventArgs eventArgs)
        {
            eventArgs.Data.LocalizedAmount = CommandModuleCommonHelper.CurrencyToString(eventArgs.Amount, this, LoyaltyFunctionsHelper.IsLoggingEnabled);
        }

        /// <summary>
        /// Reports whether a transaction is currently in progress.
        /// </summary>
        /// <param name="source">The event source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void HandleRetrieveTransactionStatus(object source, Elmetor.CommandModule.Loyalty.RetrieveTransactionStatusEventArgs eventArgs)
        {
            if (TestState(CommandHandlerBase.TestTransNotBegun).Id == OpsText.EErrorIds.TRANSACTION_IN_PROGRESS)
            {
                eventArgs.Data.TransactionStatus = Elmetor.CommandModule.Loyalty.LoyaltyModuleData.TransactionStatusEnum.TransactionInProgress;
            }
            else
            {
                eventArgs.Data.TransactionStatus = Elmetor.CommandModule.Loyalty.LoyaltyModuleData.TransactionStatusEnum.NoTransactionInProgress;
            }
        }

        /// <summary>
        /// Displays the loyalty account selection if another account may be added to the check.
        /// </summary>
        /// <param name="source">The event source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void HandleDisplayAccountSelection(object source, Elmetor.CommandModule.Loyalty.DisplayAccountSelectionEventArgs eventArgs)
        {
            try
            {
                IList<Elmetor.PosCore.Checks.CRMLink> CRMLinkDataList = RetrieveCRMLinkDataList(CS.GuestCheck);
                // Another account may be added when the check has no linked accounts, or when the
                // revenue centre allows more than one account per check.
                bool enableAddNewAccountButton = CRMLinkDataList.Count == 0 || OP.TransactionState.RvcParm.GMS.EnableMultipleAccountsOnCheck;
                if (enableAddNewAccountButton)
                {
                    DisplayAccountSelectionScreen(CRMLinkDataList, eventArgs.Data, enableAddNewAccountButton, eventArgs.PerformIssuePointsAllowedCheck);
                }
                else
                {
                    eventArgs.Data.ResultCode = -2;
                    OP.ShowError(OP.OpsContext.OpsTranslatedText.GetString(OpsText.ELoyaltyIds.MULTIPLE_ACCOUNTS_NOT_ALLOWED));
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Determines the seat availability for loyalty accounts on the check.
        /// </summary>
        /// <param name="source">The event source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void HandleRetrieveSeatAvailability(object source, Elmetor.CommandModule.Loyalty.RetrieveSeatAvailabilityEventArgs eventArgs)
        {
            // Defaults to SeatsNotAvailable so that an exception leaves a defined state.
            eventArgs.Data.SeatAvailability = Elmetor.CommandModule.Loyalty.LoyaltyModuleData.SeatAvailabilityEnum.SeatsNotAvailable;
            try
            {
                if (OP.TransactionState.RvcParm.GMS.EnableMultipleAccountsOnCheck)
                {
                    if (AreSeatsAvailableOnCheck())
                    {
                        eventArgs.Data.SeatAvailability = Elmetor.CommandModule.Loyalty.LoyaltyModuleData.SeatAvailabilityEnum.SeatsAvailable;
                    }
                }
                else if (AreLoyaltyGuestsPresentOnCheck())
                {
                    eventArgs.Data.SeatAvailability = Elmetor.CommandModule.Loyalty.LoyaltyModuleData.SeatAvailabilityEnum.SingleAccountPresentOnCheck;
                }
                else
                {
                    eventArgs.Data.SeatAvailability = Elmetor.CommandModule.Loyalty.LoyaltyModuleData.SeatAvailabilityEnum.SingleAccountNotPresentOnCheck;
                }
            }
            catch (Exception exception)
            {
                eventArgs.Data.ResultCode = -3;
                throw exception;
            }
        }

        /// <summary>
        /// Displays the seat selection or assigns the whole check to a single account.
        /// </summary>
        /// <param name="source">The event source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void HandleDisplaySeatSelection(object source, Elmetor.CommandModule.Loyalty.DisplaySeatSelectionEventArgs eventArgs)
        {
            try
            {
                if (OP.TransactionState.RvcParm.GMS.EnableMultipleAccountsOnCheck)
                {
                    DisplayMultiSeatSelectionScreen(eventArgs.Data);
                }
                else if (AreLoyaltyGuestsPresentOnCheck())
                {
                    eventArgs.Data.ResultCode = -2;
                    OP.ShowError(OP.OpsContext.OpsTranslatedText.GetString(OpsText.ELoyaltyIds.MULTIPLE_ACCOUNTS_NOT_ALLOWED));
                }
                else
                {
                    // With no guest linked and multiple accounts disabled, the whole check is
                    // linked to seat 1 and all menu items are sent.
                    eventArgs.Data.SeatNumbers = new List<int>() { 1 };
                    eventArgs.Data.SendAllMenuItemsOnCheck = true;
                }
            }
            catch (Exception exception)
            {
                eventArgs.Data.ResultCode = -2;
                throw exception;
            }
        }

        /// <summary>
        /// Determines whether the account number is already linked to the check.
        /// </summary>
        /// <param name="source">The event source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void HandleFindAccountNumberInCheck(object source, Elmetor.CommandModule.Loyalty.FindAccountNumberInCheckEventArgs eventArgs)
        {
            // Defaults to NotFound. A match on any non-voided link sets Found, and the loop keeps
            // scanning.
            eventArgs.Data.AccountNumberFoundInCheckStatus = Elmetor.CommandModule.Loyalty.LoyaltyModuleData.AccountNumberFoundInCheckStatusEnum.NotFound;
            try
            {
                foreach (Elmetor.PosCore.Checks.CRMLink CRMLinkData in RetrieveCRMLinkDataList(CS.GuestCheck))
                {
                    if (SafeByteArray.Compare(new SafeByteArray(CRMLinkData.AccountNumber), eventArgs.Data.AccountNumber))
                    {
                        eventArgs.Data.AccountNumberFoundInCheckStatus = Elmetor.CommandModule.Loyalty.LoyaltyModuleData.AccountNumberFoundInCheckStatusEnum.Found;
                    }
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Links the selected patron to each selected seat on the check.
        /// </summary>
        /// <param name="source">The event source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void HandleAddCRMLinkDataToCheckDetail(object source, Elmetor.CommandModule.Loyalty.AddCRMLinkDataToCheckDetailEventArgs eventArgs)
        {
            try
            {
                // An empty patron list is reported as -3 without linking anything.
                if (eventArgs.Data.PatronList.Count > 0)
                {
                    // A separate CRMUpdateLink command is processed for each seat, all using the
                    // first patron in the list. An empty seat list still returns 0 with nothing
                    // linked.
                    foreach (int seatNumber in eventArgs.Data.SeatNumbers)
                    {
                        OpsCommand crmUpdateLinkCommand = new OpsCommand(OpsCommandType.CRMUpdateLink);
                        CRMLinkData crmLinkData = new CRMLinkData();
                        crmLinkData.SeatNum = (short)seatNumber;
                        crmLinkData.CRMRecordID = eventArgs.Data.PatronList[0].CRMCustomerID;
                        crmLinkData.DisplayText = eventArgs.Data.PatronList[0].GuestName;
                        crmLinkData.AccountNumber = eventArgs.Data.PatronList[0].AccountNumber;
                        crmUpdateLinkCommand.Data = crmLinkData;
                        OP.OpsContext.ProcessCommand(crmUpdateLinkCommand);
                    }
                    eventArgs.Data.ResultCode = 0;
                }
                else
                {
                    eventArgs.Data.ResultCode = -3;
                }
            }
            catch (Exception exception)
            {
                eventArgs.Data.ResultCode = -3;
                throw exception;
            }
        }

        /// <summary>
        /// Displays the patron selection.
        /// </summary>
        /// <param name="source">The event source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void HandleDisplayPatronSelection(object source, Elmetor.CommandModule.Loyalty.DisplayPatronSelectionEventArgs eventArgs)
        {
            try
            {
                DisplayPatronSelectionScreen(eventArgs.Data);
            }
            catch (Exception exception)
            {
                eventArgs.Data.ResultCode = -2;
                throw exception;
            }
        }

        /// <summary>
        /// Adds the loyalty POS options to the check.
        /// </summary>
        /// <param name="source">The event source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void HandleAddLoyaltyPOSOptionsToCheck(object source, Elmetor.CommandModule.Loyalty.AddLoyaltyPOSOptionsToCheckEventArgs eventArgs)
        {
            try
            {
                if (InsertLoyaltyPOSOptionToGuestCheck(eventArgs.Data))
                {
                    eventArgs.Data.ResultCode = 0;
                }
                else
                {
                    // A false result, meaning no linked line matched the account, is turned into
                    // an exception. The catch below then sets -3 and rethrows.
                    throw new Exception(OP.Text.GetString(OpsText.ECommandErrorsIds.LOYALTY_POS_OPTION_ADD_TO_CHECK_FAILED));
                }
            }
            catch (Exception exception)
            {
                eventArgs.Data.ResultCode = -3;
                throw exception;
            }
        }

        /// <summary>
        /// Retrieves the loyalty POS options from the check.
        /// </summary>
        /// <param name="source">The event source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void HandleRetrieveLoyaltyPOSOptionsFromCheck(object source, Elmetor.CommandModule.Loyalty.RetrieveLoyaltyPOSOptionsFromCheckEventArgs eventArgs)
        {
            try
            {
                List<Elmetor.CommandModule.Loyalty.LoyaltyPOSOption> loyaltyPOSOptionList = RetrieveLoyaltyPOSOptionFromGuestCheck(eventArgs.Data);
                if (loyaltyPOSOptionList != null && loyaltyPOSOptionList.Count > 0)
                {
                    eventArgs.Data.LoyaltyPOSOptions = loyaltyPOSOptionList;
                    eventArgs.Data.ResultCode = 0;
                }
                else
                {
                    // An empty or missing options list is reported as -3.
                    eventArgs.Data.ResultCode = -3;
                }
            }
            catch (Exception exception)
            {
                eventArgs.Data.ResultCode = -3;
                throw exception;
            }
        }

        /// <summary>
        /// Performs a stored value operation using the stored value module and settings named in InitiatingCommand.Text.
        /// </summary>
        /// <param name="loyaltyModuleData">The loyalty module data.</param>
        /// <param name="storedValueFunctionName">The stored value function to run.</param>
        /// <returns>True if the stored value operation succeeded.</returns>
        private bool PerformStoredValueOperation(Elmetor.CommandModule.Loyalty.LoyaltyModuleData loyaltyModuleData, string storedValueFunctionName)
        {
            string methodName = "PerformLoyaltyOperation";
            CommandModuleCommonHelper.LogDebug(methodName, "Attempt to perform loyalty operation.", LoyaltyFunctionsHelper.IsLoggingEnabled);

            bool success = false;
            string storedValueModuleName = null;
            long storedValueSettingsObjectNumber = -1;

            if (loyaltyModuleData != null)
            {
                if (!string.IsNullOrEmpty(InitiatingCommand.Text))
                {
                    // InitiatingCommand.Text must be "StoredValueModule:SettingsNumber". For
                    // example, "SVC:12" runs the function on module SVC with settings 12. The
                    // number must be a positive Int64.
                    string[] arguments = InitiatingCommand.Text.Split(new char[] { ':' });
                    if (arguments.Length >= 2)
                    {
                        storedValueModuleName = arguments[0];
                        if (!string.IsNullOrEmpty(storedValueFunctionName))
                        {
                            try
                            {
                                storedValueSettingsObjectNumber = Convert.ToInt64(arguments[1]);
                                if (!string.IsNullOrEmpty(storedValueModuleName))
                                {
                                    if (storedValueSettingsObjectNumber > 0)
                                    {
                                        try
                                        {
                                            // The result is logged and returned. The handler that
                                            // calls this method sets -3 on a failure that left no
                                            // failure code.
                                            if (StoredValueFunctions.RunStoredValueCommand(this, loyaltyModuleData, storedValueModuleName, storedValueFunctionName, storedValueSettingsObjectNumber).IsSuccess)
                                            {
                                                success = true;
                                            }
                                            else
                                            {
                                                CommandModuleCommonHelper.LogError(methodName, "The stored value operation was not successful.", LoyaltyFunctionsHelper.IsLoggingEnabled);
                                            }
                                        }
                                        catch (Exception exception)
                                        {
                                            CommandModuleCommonHelper.LogError(methodName, string.Format("An exception was thrown while attempting to perform LoyaltyFunction.{0}: {1}", storedValueFunctionName, exception.Message), LoyaltyFunctionsHelper.IsLoggingEnabled);
                                        }
                                    }
                                    else
                                    {
                                        CommandModuleCommonHelper.LogError(methodName, "The stored value settings object number is invalid. Aborting the stored value operation.", LoyaltyFunctionsHelper.IsLoggingEnabled);
                                    }
                                }
                                else
                                {
                                    CommandModuleCommonHelper.LogError(methodName, "The stored value module name is null. Aborting the stored value operation.", LoyaltyFunctionsHelper.IsLoggingEnabled);
                                }
                            }
                            catch (Exception exception)
                            {
                                CommandModuleCommonHelper.LogError(methodName, string.Format("Stored value settings object number argument in InitiatingCommand.Text caused a conversion exception while parsing the value: {0}", exception.Message), LoyaltyFunctionsHelper.IsLoggingEnabled);
                            }
                        }
                        else
                        {
                            CommandModuleCommonHelper.LogError(methodName, "Stored value function name is null.  Aborting the stored value operation.", LoyaltyFunctionsHelper.IsLoggingEnabled);
                        }
                    }
                    else
                    {
                        CommandModuleCommonHelper.LogError(methodName, "InitiatingCommand.Text does not contain all the delimited arguments needed to call out to a stored value module. Aborting the stored value operation.", LoyaltyFunctionsHelper.IsLoggingEnabled);
                    }
                }
                else
                {
                    CommandModuleCommonHelper.LogError(methodName, "InitiatingCommand.Text is null. Cannot determine the stored value module and stored value configuration settings object number to use. Aborting the stored value operation.", LoyaltyFunctionsHelper.IsLoggingEnabled);
                }
            }
            else
            {
                CommandModuleCommonHelper.LogError(methodName, "The given loyaly module data is null.  Aborting the stored value operation.", LoyaltyFunctionsHelper.IsLoggingEnabled);
            }

            return success;
        }

        /// <summary>
        /// Process Loyalty Command
        /// Initiated by HandleProcessLoyaltyFunction(),and supports further loyalty operations called from the loyalty module
        /// </summary>
        /// <param name="callerloyatlyFunctions">Calling LoyaltyFunctions instance</param>
        /// <param name="loyaltyData">Data used for loyalty operation</param>
        /// <param name="loyaltyModuleName">name of the loyalty module to use in the operation</param>
        /// <param name="loyaltyFunction">LoyaltyFunction to execute</param>
        /// <param name="loyaltySettingsObjectNumber">Number of loyalty settings to use</param>
        /// <returns>Result of the operation</returns>
        public static CommandResult ProcessLoyaltyCommand(LoyaltyFunctions callerloyatlyFunctions, Elmetor.CommandModule.Loyalty.LoyaltyModuleData loyaltyData, string loyaltyModuleName, 
            Elmetor.CommandModule.Loyalty.LoyaltyFunction loyaltyFunction, long loyaltySettingsObjectNumber)
        {
            // This method is static and builds a fresh LoyaltyFunctions with its own
            // InitiatingCommand. The nested function then runs without disturbing the caller's
            // command, its CheckClosingListener, or its event subscriptions.
            String functionName = "LoyaltyFunctions:ProcessLoyaltyCommand";

            LogUtils.Log(ELogLevel.CS_INFO, string.Format("{0}: Attempt to perform a Loyalty operation.", functionName), ErrorCode.UNKNOWN);
            DbLoyaltySettings loyaltySettings = null;
            CommandResult opsResult = CommandResult.Failure;

            try
            {
                if (callerloyatlyFunctions != null)
                {
                    if (loyaltyData != null)
                    {
                        if (!string.IsNullOrEmpty(loyaltyModuleName))
                        {
                            LoyaltyFunctions loyaltyFunctions = new LoyaltyFunctions(callerloyatlyFunctions.OpsProcessor, callerloyatlyFunctions.CommandProcessor);
                            if (loyaltyFunctions != null)
                            {
                                loyaltyFunctions.InitiatingCommand = new OpsCommand();
                                loyaltyFunctions.InitiatingCommand.Number = loyaltySettingsObjectNumber;

                                // Get the loyalty module
                                Elmetor.CommandModule.Loyalty.ILoyaltyModule loyaltyModule = callerloyatlyFunctions.OpsProcessor.LoyaltyRouter.GetLoyaltyModule(loyaltyModuleName);
                                if (loyaltyModule != null)
                                {
                                    // Only the language, the account number and the track data are
                                    // copied from the caller's data. Results, seat numbers and
                                    // patron lists start empty in the new object.
                                    Elmetor.CommandModule.Loyalty.LoyaltyModuleData functionLoyaltyData = loyaltyModule.GetNewDataObject<Elmetor.CommandModule.Loyalty.LoyaltyModuleData>();
                                    functionLoyaltyData.LanguageId = loyaltyData.LanguageId;
                                    functionLoyaltyData.Translator = loyaltyModule;
                                    functionLoyaltyData.ModuleName = new CommandModuleName(CommandModuleClassType.Performance, CommandModuleCategoryType.Service, loyaltyModuleName);

                                    functionLoyaltyData.AccountNumber = loyaltyData.AccountNumber;
                                    functionLoyaltyData.AccountNumberEntry = loyaltyData.AccountNumberEntry;
                                    functionLoyaltyData.AccountNumberEntryRetention = loyaltyData.AccountNumberEntryRetention;
                                    functionLoyaltyData.AccountNumberModified = loyaltyData.AccountNumberModified;
                                    functionLoyaltyData.AccountNumberRetention = loyaltyData.AccountNumberRetention;
                                    functionLoyaltyData.Track1Retention = loyaltyData.Track1Retention;
                                    functionLoyaltyData.Track2 = loyaltyData.Track2;
                                    functionLoyaltyData.Track2Retention = loyaltyData.Track2Retention;
                                    functionLoyaltyData.Track3 = loyaltyData.Track3;
                                    functionLoyaltyData.Track3Retention = loyaltyData.Track3Retention;
                                    functionLoyaltyData.Track4 = loyaltyData.Track4;
                                    functionLoyaltyData.Track4Retention = loyaltyData.Track4Retention;

                                    loyaltySettings = callerloyatlyFunctions.DS.ReadLoyaltySettingsByNum((int)loyaltySettingsObjectNumber);
                                    if (loyaltySettings != null)
                                    {
                                        functionLoyaltyData.ConfigSettingsID = (int)loyaltySettings.LoyaltyConfigID.Value;
                                    }

                                    if (loyaltyData != null)
                                    {
                                        LogUtils.Log(ELogLevel.CS_INFO, string.Format("{0}: Beginning RunCommand for LoyaltyFunction.{1}.",
                                            functionName, loyaltyFunction.ToString()), ErrorCode.UNKNOWN);

                                        // RunCommandReEnter is used instead of RunCommand because
                                        // the module's events are already subscribed by the outer
                                        // call. RunCommand would replace _checkClosingListener and
                                        // would unsubscribe in its finally block, cutting off the
                                        // outer operation.
                                        opsResult = loyaltyFunctions.RunCommandReEnter(functionLoyaltyData, loyaltyFunction, loyaltyModuleName);
                                    }
                                    else
                                    {
                                        throw new Exception("Could not create a LoyaltyModuleData object.");
                                    }
                                }
                                else
                                {
                                    throw new Exception("Could not retrieve the LoyaltyModule object.");
                                }
                            }
                            else
                            {
                                throw new Exception("Could not create a LoyaltyFunctions object.");
                            }
                        }
                        else
                        {
                            throw new ArgumentNullException("string loyaltyModuleName");
                        }
                    }
                    else
                    {
                        // Any failure thrown in this try block is logged and turned into
                        // CommandResult.Failure. Callers never see an exception from this method.
                        throw new ArgumentNullException("StoredValueModuleData storedValueData");
                    }
                }
                else
                {
                    throw new ArgumentNullException("StoredValueFunctions storedValueFunctions");
                }

            }
            catch (Exception e)
            {
                LogUtils.Log(ELogLevel.CS_ERROR, string.Format("{0}: Fatal error occurred during operation: {1}",
                    functionName, e.Message), ErrorCode.UNKNOWN);
                opsResult = CommandResult.Failure;
            }

            return opsResult;
        }

        /// <summary>
        /// Run Loyalty Command 
        /// Called by the stored value functions to run a loyalty function
        /// </summary>
        /// <param name="storedValueFunctions">Calling StoredValueFunction</param>
        /// <param name="storedValueData">Data used for loyalty operation</param>
        /// <param name="loyaltyModuleName">Loyalty Module to use in the operation</param>
        /// <param name="loyaltyFunctionName">Loyalty Operation name to process</param>
        /// <param name="loyaltySettingsObjectNumber">Loyalty settings id to use</param>
        /// <returns>Result of the operation</returns>
        public static CommandResult RunLoyaltyCommand(
            StoredValueFunctions storedValueFunctions,
            Elmetor.CommandModule.StoredValue.StoredValueModuleData storedValueData,
            string loyaltyModuleName,
            string loyaltyFunctionName,
            long loyaltySettingsObjectNumber)
        {
            String functionName = "LoyaltyFunctions:RunLoyaltyCommand";

            LogUtils.Log(ELogLevel.CS_INFO, string.Format("{0}: Attempt to perform a Loyalty operation.", functionName), ErrorCode.UNKNOWN);
            DbLoyaltySettings loyaltySettings = null;
            CommandResult opsResult = CommandResult.Failure;

            try
            {
                if (storedValueFunctions != null)
                {
                    if (storedValueData != null)
                    {
                        if (!string.IsNullOrEmpty(loyaltyModuleName))
                        {
                            LoyaltyFunctions loyaltyFunctions = new LoyaltyFunctions(storedValueFunctions.OpsProcessor, storedValueFunctions.CommandProcessor);

                            if (loyaltyFunctions != null)
                            {
                                loyaltyFunctions.InitiatingCommand = new OpsCommand();
                                loyaltyFunctions.InitiatingCommand.Number = loyaltySettingsObjectNumber;

                                // Get the loyalty module
                                Elmetor.CommandModule.Loyalty.ILoyaltyModule loyaltyModule = storedValueFunctions.OpsProcessor.LoyaltyRouter.GetLoyaltyModule(loyaltyModuleName);
                                if (loyaltyModule != null)
                                {
                                    if (!string.IsNullOrEmpty(loyaltyFunctionName))
                                    {
                                        Elmetor.CommandModule.Loyalty.LoyaltyModuleData loyaltyData = loyaltyModule.GetNewDataObject<Elmetor.CommandModule.Loyalty.LoyaltyModuleData>();
                                        loyaltyData.LanguageId = storedValueFunctions.OpsProcessor.CurrentLangId;
                                        loyaltyData.Translator = loyaltyModule;
                                        loyaltyData.ModuleName = new CommandModuleName(CommandModuleClassType.Performance, CommandModuleCategoryType.Service, loyaltyModuleName);

                                        loyaltyData.AccountNumber = storedValueData.AccountNumber;
                                        loyaltyData.AccountNumberEntry = storedValueData.AccountNumberEntry;
                                        loyaltyData.AccountNumberEntryRetention = storedValueData.AccountNumberEntryRetention;
                                        loyaltyData.AccountNumberModified = storedValueData.AccountNumberModified;
                                        loyaltyData.AccountNumberRetention = storedValueData.AccountNumberRetention;
                                        loyaltyData.Track1Retention = storedValueData.Track1Retention;
                                        loyaltyData.Track2 = storedValueData.Track2;
                                        loyaltyData.Track2Retention = storedValueData.Track2Retention;
                                        loyaltyData.Track3 = storedValueData.Track3;
                                        loyaltyData.Track3Retention = storedValueData.Track3Retention;
                                        loyaltyData.Track4 = storedValueData.Track4;
                                        loyaltyData.Track4Retention = storedValueData.Track4Retention;
                                        // Seats already linked to this account on the current
                                        // check are passed to the module with the request.
                                        loyaltyData.SeatNumbers = loyaltyFunctions.RetrieveAssociatedSeatNumbers(loyaltyData.AccountNumber);

                                        loyaltySettings = storedValueFunctions.DS.ReadLoyaltySettingsByNum((int)loyaltySettingsObjectNumber);
                                        if (loyaltySettings != null)
                                        {
                                            loyaltyData.ConfigSettingsID = (int)loyaltySettings.LoyaltyConfigID.Value;
                                        }

                                        // Case is ignored in the parse. An unknown name throws and
                                        // is caught below as a logged failure.
                                        Elmetor.CommandModule.Loyalty.LoyaltyFunction loyaltyFunction = 
                                            (Elmetor.CommandModule.Loyalty.LoyaltyFunction)Enum.Parse(typeof(Elmetor.CommandModule.Loyalty.LoyaltyFunction), loyaltyFunctionName, true);

                                        if (loyaltyData != null)
                                        {
                                            LogUtils.Log(ELogLevel.CS_INFO, string.Format("{0}: Beginning RunCommand for LoyaltyFunction.{1}.",
                                                functionName, loyaltyFunction.ToString()), ErrorCode.UNKNOWN);

                                            opsResult = loyaltyFunctions.RunCommand(loyaltyData, loyaltyFunction, loyaltyModuleName);

                                            // Account data is copied back to the stored value data
                                            // only after a successful SelectAccount.
                                            RetrieveAccountData(loyaltyData, storedValueData, loyaltyFunction);

                                            // A -2 result code from any handler becomes Cancelled,
                                            // even when the service result itself was a success.
                                            if (loyaltyData.ResultCode == -2)
                                            {
                                                opsResult = CommandResult.Cancelled;
                                            }
                                        }
                                        else
                                        {
                                            throw new Exception("Could not create a LoyaltyModuleData object.");
                                        }
                                    }
                                    else
                                    {
                                        throw new ArgumentNullException("string loyaltyFunctionName");
                                    }
                                }
                                else
                                {
                                    throw new Exception("Could not retrieve the LoyaltyModule object.");
                                }
                            }
                            else
                            {
                                throw new Exception("Could not create a LoyaltyFunctions object.");
                            }
                        }
                        else
                        {
                            throw new ArgumentNullException("string loyaltyModuleName");
                        }
                    }
                    else
                    {
                        throw new ArgumentNullException("StoredValueModuleData storedValueData");
                    }
                }
                else
                {
                    throw new ArgumentNullException("StoredValueFunctions storedValueFunctions");
                }

            }
            catch (Exception e)
            {
                LogUtils.Log(ELogLevel.CS_ERROR, string.Format("{0}: Fatal error occurred during operation: {1}",
                    functionName, e.Message), ErrorCode.UNKNOWN);
                opsResult = CommandResult.Failure;
            }

            return opsResult;

        }

        /// <summary>
        /// Retrieves account data from loyalty data and set to stored value data
        /// </summary>
        /// <param name="loyaltyData">LoyaltyModuleData class instanse from loyalty module</param>
        /// <param name="svcData">StoredValueModuleData class instanse from stored value module</param>
        /// <param name="loyaltyFunction">Loyalty function name</param>
        private static void RetrieveAccountData(Elmetor.CommandModule.Loyalty.LoyaltyModuleData loyaltyData, Elmetor.CommandModule.StoredValue.StoredValueModuleData svcData, Elmetor.CommandModule.Loyalty.LoyaltyFunction loyaltyFunction)
        {
            // If select account successful it will set result property within loyalty data, so update result account number in stored value data
            // otherwise result account number will be empty
            if (loyaltyFunction == Elmetor.CommandModule.Loyalty.LoyaltyFunction.SelectAccount && loyaltyData.ResultCode == 0)
            {
                svcData.AccountNumber = loyaltyData.AccountNumber;
                svcData.AccountNumberEntry = loyaltyData.AccountNumberEntry;
                svcData.AccountNumberEntryRetention = loyaltyData.AccountNumberEntryRetention;
                svcData.AccountNumberModified = loyaltyData.AccountNumberModified;
                svcData.AccountNumberRetention = loyaltyData.AccountNumberRetention;
                svcData.Track1Retention = loyaltyData.Track1Retention;
                svcData.Track2 = loyaltyData.Track2;
                svcData.Track2Retention = loyaltyData.Track2Retention;
                svcData.Track3 = loyaltyData.Track3;
                svcData.Track3Retention = loyaltyData.Track3Retention;
                svcData.Track4 = loyaltyData.Track4;
                svcData.Track4Retention = loyaltyData.Track4Retention;
            }
        }

        /// <summary>
        /// Reset Extensibility (Service) Total flag for items associated with Loyalty Extensibility
        /// </summary>
        /// <param name="guestCheck">Guestcheck to operate on</param>
        /// <param name="commandHandlerBase">For translations</param>
        public static void ResetLoyaltyServiceTotalFlag(GuestCheck guestCheck, CommandHandlerBase commandHandlerBase)
        {
            if (guestCheck != null && commandHandlerBase != null && guestCheck.Detail != null && guestCheck.Detail.Items != null)
            {
                foreach (CheckDetailItem item in guestCheck.Detail.Items)
                {
                    if (IsLoyaltyExtensibilityDataPresent(item))
                    {
                        // Clears the extra status value on every loyalty line. Lines without
                        // loyalty data keep theirs.
                        item.StatusExtraValue = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves the list of available seats and returns it.
        /// </summary>
        /// <returns>The list of available seats.</returns> 
        protected virtual List<int> RetrieveAvailableSeatList()
        {
            IList<int> allSeatList = GetAllSeatsFromCheckDetailItems();
            IEnumerable<int> occupiedSeatList = RetrieveOccupiedLoyaltySeats();
            // Except returns distinct values, so each seat appears once. Seats already linked to a
            // non-voided loyalty account are removed. For example, seats {1,1,2,3} with seat 2
            // linked give {1,3}.
            return allSeatList.Except(occupiedSeatList).ToList();
        }

        /// <summary>
        /// Prepares the multiseat selection request object.
        /// </summary>
        /// <param name="availableSeatList">The list of available seats.</param>
        /// <returns>The multiseat selection request object.</returns> 
        protected virtual OpsMultipleSelectionDialogRequest PrepareMultiSeatSelectionRequest(List<int> availableSeatList)
        {
            List<string> seatList = new List<string>();
            foreach (int seat in availableSeatList)
            {
                seatList.Add(seat.ToString());
            }

            OpsMultipleSelectionDialogRequest multiSeatSelectionRequest = new OpsMultipleSelectionDialogRequest(seatList);

            multiSeatSelectionRequest.TranslatableTitle = new TransTextString(OpsText.EConfirmIds.SELECT_SEAT, OP.Text);
            multiSeatSelectionRequest.TranslatablePrompt = new TransTextString(OpsText.EConfirmIds.SELECT_SEAT, OP.Text);
            multiSeatSelectionRequest.OpsContext = OP.OpsContext;
            ((ICommandProcessor)multiSeatSelectionRequest).Initialize();

            return multiSeatSelectionRequest;
        }

        /// <summary>
        /// Displays the multiple seat selection screen and sets/returns the selected seats.
        /// </summary>
        /// <param name="data">The data object that the data should be loaded into.</param>
        protected virtual void DisplayMultiSeatSelectionScreen(Elmetor.CommandModule.Loyalty.LoyaltyModuleData data)
        {
            List<int> seatList = RetrieveAvailableSeatList();
            OpsMultipleSelectionDialogRequest multiSeatSelectionRequest = PrepareMultiSeatSelectionRequest(seatList);

            if (OP.RunRequest(multiSeatSelectionRequest))
            {
                if (multiSeatSelectionRequest.SelectedIndexes != null && multiSeatSelectionRequest.SelectedIndexes.Count > 0)
                {
                    data.SeatNumbers = new List<int>();
                    foreach (int selectedIndex in multiSeatSelectionRequest.SelectedIndexes)
                    {
                        // SelectedIndexes index into the list shown, which is in the same order as
                        // seatList.
                        data.SeatNumbers.Add(Convert.ToInt32(seatList[selectedIndex]));
                    }
                    data.ResultCode = 0;
                }
                else
                {
                    data.ResultCode = -2; //Input Cancelled
                }
            }
            else
            {
                data.ResultCode = -2; //Input Cancelled
            }
        }

        /// <summary>
        /// Applies filters logic to the account selection list and returns the filtered list.
        /// </summary>
        /// <param name="CRMLinkDataList">The original list of CRM Link Data objects.</param>
        /// <param name="performIssuePointsAllowedCheck">Should perform issue points allowed check.</param>
        /// <returns>The filtered list of CRM Link Data objects.</returns> 
        protected virtual IList<CRMLink> FilterAccountSelectionList(IList<Elmetor.PosCore.Checks.CRMLink> CRMLinkDataList, bool performIssuePointsAllowedCheck)
        {
            IList<Elmetor.PosCore.Checks.CRMLink> filteredCRMLinkDataList = new List<Elmetor.PosCore.Checks.CRMLink>();
            List<string> existingAccountNumberList = new List<string>();

            foreach (Elmetor.PosCore.Checks.CRMLink CRMLinkData in CRMLinkDataList)
            {
                // Accounts that appear on several lines are listed once. The first link for each
                // account in check order is kept, and when checking is on, only accounts that can
                // still receive points are kept.
                if (!existingAccountNumberList.Contains(CRMLinkData.AccountNumber))
                {
                    if (performIssuePointsAllowedCheck)
                    {
                        if (CanIssuePointsBePerformed(CRMLinkData.AccountNumber))
                        {
                            existingAccountNumberList.Add(CRMLinkData.AccountNumber);
                            filteredCRMLinkDataList.Add(CRMLinkData);
                        }
                    }
                    else
                    {
                        existingAccountNumberList.Add(CRMLinkData.AccountNumber);
                        filteredCRMLinkDataList.Add(CRMLinkData);
                    }
                }
            }

            return filteredCRMLinkDataList;
        }

        /// <summary>
        /// Prepares the account selection request object.
        /// </summary>
        /// <param name="CRMLinkDataList">The list of CRM Link Data objects.</param>
        /// <param name="data">The loyalty module data object.</param>
        /// <param name="enableAddNewAccountButton">Should add new account button be displayed.</param>
        /// <param name="performIssuePointsAllowedCheck">Should perform issue points allowed check.</param> 
        /// <returns>The account selection request object.</returns> 
        protected virtual SelectionRequest PrepareAccountSelectionRequest(IList<Elmetor.PosCore.Checks.CRMLink> CRMLinkDataList, 
            Elmetor.CommandModule.Loyalty.LoyaltyModuleData data, bool enableAddNewAccountButton, bool performIssuePointsAllowedCheck)
        {
            SelectionRequest accountSelectionRequest = new SelectionRequest();
            long key = 0;
            accountSelectionRequest.Init(OP.OpsContext.OpsTranslatedText.GetString(OpsText.ELoyaltyIds.ACCOUNT_LIST), OP.OpsContext.OpsTranslatedText.GetString(OpsText.ELoyaltyIds.ACCOUNT_LIST));
            accountSelectionRequest.ShowNumericButtons = false;
            foreach (Elmetor.PosCore.Checks.CRMLink CRMLinkData in FilterAccountSelectionList(CRMLinkDataList, performIssuePointsAllowedCheck))
            {
                key++;
                FixedString text2Display = new FixedString(string.Format("{0}\r\n{1}", CRMLinkData.DisplayText, CRMLinkData.AccountNumber));
                accountSelectionRequest.Add(key, text2Display, key, CRMLinkData);
            }

            // The add-new entry uses the translated ADD_NEW_ACCOUNT text as both its display text
            // and account number. The selection screen recognises it by that display text.
            if (enableAddNewAccountButton)
            {
                key++;
                Elmetor.PosCore.Checks.CRMLink CRMLinkData = new CRMLink();
                CRMLinkData.DisplayText = OP.OpsContext.OpsTranslatedText.GetString(OpsText.ELoyaltyIds.ADD_NEW_ACCOUNT);
                CRMLinkData.AccountNumber = OP.OpsContext.OpsTranslatedText.GetString(OpsText.ELoyaltyIds.ADD_NEW_ACCOUNT);
                FixedString text2Display = new FixedString(string.Format("{0}\r\n", CRMLinkData.DisplayText));
                accountSelectionRequest.Add(key, text2Display, key, CRMLinkData);
            }
            
            return accountSelectionRequest;
        }

        /// <summary>
        /// Displays the account selection screen and sets/returns the selected account.
        /// </summary>
        /// <param name="CRMLinkDataList">The list of CRM Link Data objects.</param>
        /// <param name="data">The data object that the data should be loaded into.</param>
        /// <param name="enableAddNewAccountButton">Should add new account button be displayed.</param>
        /// <param name="performIssuePointsAllowedCheck">Should perform issue points allowed check.</param>
        protected virtual void DisplayAccountSelectionScreen(IList<Elmetor.PosCore.Checks.CRMLink> CRMLinkDataList, Elmetor.CommandModule.Loyalty.LoyaltyModuleData data, bool enableAddNewAccountButton, bool performIssuePointsAllowedCheck)
        {
            SelectionRequest accountSelectionRequest = PrepareAccountSelectionRequest(CRMLinkDataList, data, enableAddNewAccountButton, performIssuePointsAllowedCheck);
            if (OP.RunRequest(accountSelectionRequest))
            {
                Elmetor.PosCore.Checks.CRMLink selectedCRMLinkData = accountSelectionRequest.SelectedEntry.Data as Elmetor.PosCore.Checks.CRMLink;
                // Recognised by text, so a real link whose display text equals the translated
                // add-new label would be treated as the add-new option.
                if (string.Equals(selectedCRMLinkData.DisplayText, OP.OpsContext.OpsTranslatedText.GetString(OpsText.ELoyaltyIds.ADD_NEW_ACCOUNT)))
                {
                    data.AccountNumber = null;
                    data.AccountNumberSelectionStatus = Elmetor.CommandModule.Loyalty.LoyaltyModuleData.AccountNumberSelectionStatusEnum.AddNewAccountOption;
                }
                else
                {
                    data.AccountNumber = new SafeByteArray(selectedCRMLinkData.AccountNumber);
                    // An account picked from the check is marked with the Void entry method
                    // because it was chosen from a list, not swiped or typed.
                    data.AccountNumberEntry = AccountNumberEntryMethod.Void;
                    data.AccountNumberSelectionStatus = Elmetor.CommandModule.Loyalty.LoyaltyModuleData.AccountNumberSelectionStatusEnum.SelectedAccount;
                    data.SeatNumbers = RetrieveAssociatedSeatNumbers(selectedCRMLinkData.AccountNumber);
                }

                data.ResultCode = 0; // we have selected an account
            }
            else
            {
                data.ResultCode = -2; //Aborted
            }
        }

        /// <summary>
        /// Displays the patron selection screen and sets/returns the selected patron.
        /// </summary>
        /// <param name="data">The data object that the data should be loaded into.</param>
        protected virtual void DisplayPatronSelectionScreen(Elmetor.CommandModule.Loyalty.LoyaltyModuleData data)
        {
            // No patrons gives -2 with an error message. Exactly one patron is selected without a
            // prompt. Only two or more patrons show the list.
            if (data.PatronList.Count == 0)
            {
                data.ResultCode = -2; // Aborted
                OP.ShowError(OP.OpsContext.OpsTranslatedText.GetString(OpsText.ELoyaltyIds.NO_MATCHING_ACCOUNTS));
            }
            else if (data.PatronList.Count == 1)
            {
                data.AccountNumber = new SafeByteArray(data.PatronList[0].AccountNumber);
                data.ResultCode = 0; // we have selected an account
            }
            else
            {
                SelectionRequest patronSelectionRequest = new SelectionRequest();
                long key = 0;
                patronSelectionRequest.Init(OP.OpsContext.OpsTranslatedText.GetString(OpsText.ELoyaltyIds.PATRON_LIST), OP.OpsContext.OpsTranslatedText.GetString(OpsText.ELoyaltyIds.PATRON_LIST));
                patronSelectionRequest.ShowNumericButtons = false;
                foreach (Elmetor.CommandModule.Loyalty.LoyaltyModulePatron patron in data.PatronList)
                {
                    key++;
                    FixedString text2Display = new FixedString(string.Format("{0}\r\n{1}", patron.GuestName, patron.PhoneNumber));
                    patronSelectionRequest.Add(key, text2Display, key, patron);
                }

                if (OP.RunRequest(patronSelectionRequest))
                {
                    Elmetor.CommandModule.Loyalty.LoyaltyModulePatron selectedPatron = patronSelectionRequest.SelectedEntry.Data as Elmetor.CommandModule.Loyalty.LoyaltyModulePatron;
                    // Remove all unselected accounts
                    data.PatronList = new List<Elmetor.CommandModule.Loyalty.LoyaltyModulePatron>();
                    data.PatronList.Add(selectedPatron);
                    data.AccountNumber = new SafeByteArray(selectedPatron.AccountNumber);
                    data.ResultCode = 0; // we have selected an account
                }
                else
                {
                    data.ResultCode = -2; // Aborted
                }

            }
        }

        /// <summary>
        /// Retrieves the CRM Link Data List from the check detail items on the guest check specified.
        /// </summary>
        /// <param name="guestCheck">A reference to a guest check.</param>
        /// <returns>A list of CRM Link Data objects.</returns>
        protected IList<Elmetor.PosCore.Checks.CRMLink> RetrieveCRMLinkDataList(GuestCheck guestCheck)
        {
            IList<Elmetor.PosCore.Checks.CRMLink> CRMLinkDataList = new List<Elmetor.PosCore.Checks.CRMLink>();
            foreach (CheckDetailItem checkDetailItem in guestCheck.Detail.Items)
            {
                try
                {
                    // Cast the check detail item to an extensibility detail item
                    var ext = checkDetailItem as DbExtensibilityDataDetail;
                    // Only lines whose extensibility app name is "CRMLink" are taken, and voided
                    // ones are dropped. The empty catch skips lines whose conversion throws.
                    if (ext != null && string.Equals(ext.ExtensibilityAppName, "CRMLink"))
                    {
                        // Convert to CRM link data object
                        Elmetor.PosCore.Checks.CRMLink CRMLinkData = CRMLink.FromExtensibility(ext);
                        if (CRMLinkData != null)
                        {
                            if (!IsCheckDetailItemVoided(checkDetailItem))
                            {
                                CRMLinkDataList.Add(CRMLinkData);
                            }
                        }
                    }
                }
                catch { /* not all checkDetailItems are loyalty items */ }                
            }

            return CRMLinkDataList;
        }

        /// <summary>
        /// Inserts the loyalty POS option object as an extensibility into the guest check.
        /// </summary>
        /// <param name="data">The loyalty module data.</param>
        /// <returns>True on success.</returns> 
        protected virtual bool InsertLoyaltyPOSOptionToGuestCheck(Elmetor.CommandModule.Loyalty.LoyaltyModuleData data)
        {
            bool success = false;
            foreach (CheckDetailItem checkDetailItem in CS.GuestCheck.Detail.Items)
            {
                var ext = checkDetailItem as DbExtensibilityDataDetail;
                if (ext != null && string.Equals(ext.ExtensibilityAppName, "CRMLink"))
                {
                    Elmetor.PosCore.Checks.CRMLink CRMLinkData = Elmetor.PosCore.Checks.CRMLink.FromExtensibility(ext);
                    if (CRMLinkData != null && SafeByteArray.Compare(new SafeByteArray(CRMLinkData.AccountNumber), data.AccountNumber))
                    {
                        DbExtensibilityDataDetail loyaltyPosOptionCheckDetailExtensibility = CreateLoyaltyPOSOptionDbExtensibilityDataDetail(data.LoyaltyPOSOptions);
                        if (loyaltyPosOptionCheckDetailExtensibility != null)
                        {
                            // The options are attached to every non-voided or voided link line of
                            // the matching account. Success is true if at least one was found.
                            checkDetailItem.ExtensibilityData.Add(loyaltyPosOptionCheckDetailExtensibility);
                            success = true;
                        }
                        else
                        {
                            throw new Exception(OP.Text.GetString(OpsText.ECommandErrorsIds.LOYALTY_POS_OPTION_EXTENSIBILITY_CREATION_FAILED));
                        }
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Creates the loyalty POS option check detail db extensibility object based on the loyalty POS option data object.
        /// </summary>
        /// <param name="loyaltyPOSOptionList">The loyalty POS option data.</param>
        /// <returns>The loyalty POS option check detail db extensibility object or null on failure.</returns> 
        protected virtual DbExtensibilityDataDetail CreateLoyaltyPOSOptionDbExtensibilityDataDetail(IList<Elmetor.CommandModule.Loyalty.LoyaltyPOSOption> loyaltyPOSOptionList)
        {
            DbExtensibilityDataDetail dbExtensibilityDataDetail = null;
            if (loyaltyPOSOptionList != null && loyaltyPOSOptionList.Count > 0)
            {
                try
                {
                    // Options are stored as XML in one extensibility entry. The display name and
                    // print bits are a single space.
                    dbExtensibilityDataDetail = new DbExtensibilityDataDetail(new ExtensibilityDataInfo()
                    { 
                        StringData = Serializer.ObjectToXml(loyaltyPOSOptionList),
                        ExtensibilityDataName = "LoyaltyPOSOptions",
                        ExtensibilityAppName = "LoyaltyPOSOptions",
                        PrintOptionBits = " ",
                        DisplayName = " " 
                    });
                }
                catch
                {
                    throw new Exception(OP.Text.GetString(OpsText.ECommandErrorsIds.LOYALTY_POS_OPTION_EXTENSBIILTY_CREATION_ERROR_SERIALIZATION));
                }
            }
            return dbExtensibilityDataDetail;
        }

        /// <summary>
        /// Retrieves the loyalty POS option from the guest check.
        /// </summary>
        /// <param name="data">The loyalty module data.</param>
        /// <returns>The loyalty POS option list or null.</returns> 
        protected virtual List<Elmetor.CommandModule.Loyalty.LoyaltyPOSOption> RetrieveLoyaltyPOSOptionFromGuestCheck(Elmetor.CommandModule.Loyalty.LoyaltyModuleData data)
        {
            foreach (CheckDetailItem checkDetailItem in CS.GuestCheck.Detail.Items)
            {
                var ext = checkDetailItem as DbExtensibilityDataDetail;
                if (ext != null && string.Equals(ext.ExtensibilityAppName, "CRMLink"))
                {
                    Elmetor.PosCore.Checks.CRMLink CRMLinkData = Elmetor.PosCore.Checks.CRMLink.FromExtensibility(ext);
                    if (CRMLinkData != null && SafeByteArray.Compare(new SafeByteArray(CRMLinkData.AccountNumber), data.AccountNumber))
                    {
                        if (checkDetailItem.ExtensibilityData != null && checkDetailItem.ExtensibilityData.Count > 0)
                        {
                            // Only the first extensibility entry of the matching line is read. It
                            // gives options only if its app name is "LoyaltyPOSOptions", and null
                            // otherwise.
                            return DeserializeLoyaltyPOSOption(checkDetailItem.ExtensibilityData[0]);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Deserialize the loyalty POS option db extensibility data detail object.
        /// </summary>
        /// <param name="loyaltyPOSOptionDbExtensibilityDataDetail">The loyalty POS option db ext.</param>
        /// <returns>The deserialized loyalty POS option object or null on failure.</returns> 
        protected virtual List<Elmetor.CommandModule.Loyalty.LoyaltyPOSOption> DeserializeLoyaltyPOSOption(DbExtensibilityDataDetail loyaltyPOSOptionDbExtensibilityDataDetail)
        {
            if (loyaltyPOSOptionDbExtensibilityDataDetail != null)
            {
                try
                {
                    if (string.Equals("LoyaltyPOSOptions", loyaltyPOSOptionDbExtensibilityDataDetail.ExtensibilityAppName))
                    {
                        return (List<Elmetor.CommandModule.Loyalty.LoyaltyPOSOption>)Serializer.XmlToObject(loyaltyPOSOptionDbExtensibilityDataDetail.StringData,
                            typeof(List<Elmetor.CommandModule.Loyalty.LoyaltyPOSOption>));
                    }
                }
                catch
                {
                    throw new Exception(OP.Text.GetString(OpsText.ECommandErrorsIds.LOYALTY_POS_OPTION_EXTENSBIILTY_CREATION_ERROR_DESERIALIZATION));
                }
            }

            return null;
        }

        /// <summary>
        /// Retrieves the associated seat numbers associated with the account number from the guest check.
        /// </summary>
        /// <param name="accountNumber">The account number.</param>
        /// <returns>The associated seat number list.</returns> 
        protected virtual List<int> RetrieveAssociatedSeatNumbers(string accountNumber)
        {
            SafeByteArray accountNumberSBA = new SafeByteArray(accountNumber);
            return RetrieveAssociatedSeatNumbers(accountNumberSBA);
        }

        /// <summary>
        /// Select a loyalty account from outside the loyalty module.
        /// </summary>
        /// <param name="loyaltyModule">The loyalty module.</param>
        /// <param name="loyaltyModuleData">The loyalty module data.</param>
        /// <returns>Command result.s</returns> 
        internal CommandResult SelectAccount(Elmetor.CommandModule.Loyalty.ILoyaltyModule loyaltyModule, Elmetor.CommandModule.Loyalty.LoyaltyModuleData loyaltyModuleData)
        {
            SetCurrentFunction(loyaltyModuleData, Elmetor.CommandModule.Loyalty.LoyaltyFunction.SelectAccount);
            return LoyaltyFunctionsHelper.ExecuteService(loyaltyModule, loyaltyModuleData, this);
        }

        /// <summary>
        /// Retrieves the associated seat numbers associated with the account number from the guest check.
        /// </summary>
        /// <param name="accountNumber">The account number.</param>
        /// <returns>The associated seat number list.</returns> 
        protected virtual List<int> RetrieveAssociatedSeatNumbers(SafeByteArray accountNumber)
        {
            List<int> seatList = new List<int>();
            foreach (CheckDetailItem checkDetailItem in CS.GuestCheck.Detail.Items)
            {
                try
                {
                    var ext = checkDetailItem as DbExtensibilityDataDetail;
                    if (ext != null && string.Equals(ext.ExtensibilityAppName, "CRMLink"))
                    {
                        // Convert to CRM link data object
                        Elmetor.PosCore.Checks.CRMLink CRMLinkData = Elmetor.PosCore.Checks.CRMLink.FromExtensibility(ext);
                        if (CRMLinkData != null)
                        {
                            SafeByteArray extensibilityAccountNumber = new SafeByteArray(CRMLinkData.AccountNumber);
                            if (SafeByteArray.Compare(accountNumber, extensibilityAccountNumber))
                            {
                                if (!IsCheckDetailItemVoided(checkDetailItem))
                                {
                                    // Every non-voided link line for the account adds its seat, so
                                    // a seat can appear more than once.
                                    seatList.Add(checkDetailItem.Seat);
                                }
                            }
                        }
                    }
                }
                catch { /* not all checkDetailItems are loyalty items */ }
            }
            
            return seatList;
        }

        /// <summary>
        /// Determines whether is guest move allowed.
        /// </summary>
        /// <param name="checkDetailItem">The check detail item.</param>
        /// <param name="opsProcessor">The ops processor.</param>
        /// <param name="commandProcessorBase">The command processor base.</param>
        /// <returns> True if guest move is allowed.</returns>
        public static bool IsGuestMoveAllowed(CheckDetailItem checkDetailItem, OpsProcessor opsProcessor, CommandProcessorBase commandProcessorBase)
        {
            try
            {                
                LoyaltyFunctions loyaltyFunctions = new LoyaltyFunctions(opsProcessor, commandProcessorBase);
                var ext = checkDetailItem as DbExtensibilityDataDetail;
                // Lines that are not CRM links, or links with no account number, are always
                // allowed to move.
                if (ext != null && string.Equals(ext.ExtensibilityAppName, "CRMLink"))
                {
                    Elmetor.PosCore.Checks.CRMLink CRMLinkData = Elmetor.PosCore.Checks.CRMLink.FromExtensibility(ext);
                    if (CRMLinkData != null)
                    {
                        if (!string.IsNullOrEmpty(CRMLinkData.AccountNumber))
                        {
                            // check to see if the loyalty card is applied more than once to the check detail
                            // Move / Void is only allowed when the card is applied only once
                            return loyaltyFunctions.CanIssuePointsBePerformed(CRMLinkData.AccountNumber);
                        }
                    }
                }
            }
            catch(Exception exception)
            { 
                throw exception; 
            }
            return true;
        }

        /// <summary>
        /// Determines whether is guest void allowed.
        /// </summary>
        /// <param name="checkDetailItem">The check detail item.</param>
        /// <param name="opsProcessor">The ops processor.</param>
        /// <param name="commandProcessorBase">The command processor base.</param>
        /// <returns> True if guest void is allowed.</returns>
        public static bool IsGuestVoidAllowed(CheckDetailItem checkDetailItem, OpsProcessor opsProcessor, CommandProcessorBase commandProcessorBase)
        {
            // Void follows exactly the same rule as move.
            return LoyaltyFunctions.IsGuestMoveAllowed(checkDetailItem, opsProcessor, commandProcessorBase);
        }

        /// <summary>
        /// Retrieves occupied loyalty seats from the guest check detail items.
        /// </summary>
        /// <returns>A list of occupied loyalty seats.</returns> 
        protected virtual IEnumerable<int> RetrieveOccupiedLoyaltySeats()
        {
            IList<int> seatList = new List<int>();
            foreach (CheckDetailItem checkDetailItem in CS.GuestCheck.Detail.Items)
            {
                try
                {
                    var ext = checkDetailItem as DbExtensibilityDataDetail;
                    if (ext != null && string.Equals(ext.ExtensibilityAppName, "CRMLink"))
                    {
                        Elmetor.PosCore.Checks.CRMLink CRMLinkData = Elmetor.PosCore.Checks.CRMLink.FromExtensibility(ext);
                        if (CRMLinkData != null)
                        {
                            if (!IsCheckDetailItemVoided(checkDetailItem))
                            {
                                seatList.Add(checkDetailItem.Seat);
                            }
                        }
                    }
                }
                catch { /* not all checkDetailItems are loyalty items */ }
            }

            return seatList.AsEnumerable();
        }

        /// <summary>
        /// Retrieves the seat list from all check detail items on the guest check.
        /// </summary>
        /// <returns>The seat list.</returns> 
        protected virtual IList<int> GetAllSeatsFromCheckDetailItems()
        {
            IList<int> allSeatList = new List<int>();
            foreach (CheckDetailItem checkDetailItem in CS.GuestCheck.Detail.Items)
            {
                // Seat 0 and below are ignored. Duplicates remain until Except in
                // RetrieveAvailableSeatList removes them.
                if (checkDetailItem.Seat > 0)
                {
                    allSeatList.Add(checkDetailItem.Seat);
                }
            }
            return allSeatList.OrderBy(x => x).ToList();
        }

        /// <summary>
        /// Adds the loyalty account to the check
        /// </summary>
        /// <param name="loyaltyModule">The loyalty module which initiated the request.</param>
        /// <param name="loyaltyModuleData">The loyalty data associated with the request.</param>
        /// <returns> Result of the add account to check operation</returns>
        internal CommandResult AddAccountToCheck(Elmetor.CommandModule.Loyalty.ILoyaltyModule loyaltyModule, Elmetor.CommandModule.Loyalty.LoyaltyModuleData loyaltyModuleData)
        {
            SetCurrentFunction(loyaltyModuleData, Elmetor.CommandModule.Loyalty.LoyaltyFunction.AddAccountToCheck);
            return LoyaltyFunctionsHelper.ExecuteService(loyaltyModule, loyaltyModuleData, this);
        }

        /// <summary>
        /// Determines if there are seats available on the check.
        /// </summary>
        /// <returns>True if there are seats available or false.</returns>
        protected virtual bool AreSeatsAvailableOnCheck()
        {
            List<int> availableSeatList = RetrieveAvailableSeatList();
            if (availableSeatList != null && availableSeatList.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines if there are loyalty guests already present on the check.
        /// </summary>
        /// <returns>True if there are loyalty guests on the check or false.</returns>
        protected virtual bool AreLoyaltyGuestsPresentOnCheck()
        {
            IList<Elmetor.PosCore.Checks.CRMLink> CRMLinkDataList = RetrieveCRMLinkDataList(CS.GuestCheck);
            if (CRMLinkDataList.Count > 0)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Determines whether checkDetailItem is void or not.
        /// </summary>
        /// <param name="checkDetailItem">Check Detail item.</param>
        /// <returns> True if check detail item is void.</returns>
        protected virtual bool IsCheckDetailItemVoided(CheckDetailItem checkDetailItem)
        {
            // A line counts as voided if either its own void flag or its line number void flag is
            // set.
            return checkDetailItem.Void || checkDetailItem.LineNumVoid;
        }

        protected virtual string RemoveUnwantedChars(string displayText)
        {
            // Only the first apostrophe is removed. For example, "O'Brien's" becomes "OBrien's". A
            // null text throws here.
            int startLocation = 0;
            if (displayText.Contains("'"))
            {
                startLocation = displayText.IndexOf("'");
                displayText = displayText.Remove(startLocation, 1);
            }
            return displayText;
        }

        /// <summary>
        /// Issue points is refused for an account when any item that is not voided, by either void
        /// flag, already carries an IssuePoints or ApplyCardToCheck record for that account. Voided
        /// items are skipped, so once the earlier line is voided the account can be used again.
        /// </summary>
        protected virtual bool CanIssuePointsBePerformed(string accountNumber)
        {
            foreach (CheckDetailItem parentCheckItem in CS.GuestCheck.Detail.Items)
            {
                // Both void flags are tested here as well as in IsCheckDetailItemVoided, so an
                // override of that method does not change this rule.
                if (IsFunctionNotAllowedAgain(parentCheckItem, accountNumber) && !parentCheckItem.Void && !parentCheckItem.LineNumVoid)
                {

                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Listens for ops event check closed and gives modules an opportunity to call TransNotBegun() prior to the OpsContext being set to null.
        /// </summary>
        private class CheckClosingListener
        {
            /// <summary>
            /// Operation to listen for.
            /// </summary>
            private EventMonitorDelegate _checkForAllowCloseCheck;
            /// <summary>
            /// Operations Processor.
            /// </summary>
            private OpsProcessor _opsProcessor;
            /// <summary>
            /// Execuration Environment name.
            /// </summary>
            private ExecutionEnvironment _executionEnvironment;
            /// <summary>
            /// Loyalty Moedule
            /// </summary>
            private Elmetor.CommandModule.Loyalty.ILoyaltyModule _loyaltyModlue;

            /// <summary>
            /// Initialize a new listener for check closing
            /// </summary>
            /// <param name="opsProcessor">Ops Processor</param>
            public CheckClosingListener(OpsProcessor opsProcessor)
            {
                _opsProcessor = opsProcessor;
                _checkForAllowCloseCheck = LocalOpsTransactionCancelPreviewEvent;
            }


            /// <summary>
            /// Ops event close preview event is on the eventSubscriptions.
            /// </summary>
            public void SubscribeToCloseCheckEvent()
            {
                // The execution environment is registered under the fixed name
                // "CheckClosingListener". Only one listener can be registered at a time, and
                // unsubscribing destroys it by that name.
                Hashtable eventHandlerExecutionEnvironment = _opsProcessor.BuildExtensibilityAppExecutionEnvironment();
                _executionEnvironment = ExecutionEnvironment.Create("CheckClosingListener", eventHandlerExecutionEnvironment);
                _opsProcessor.OpsExecutionEnvironments.AddExecutionEnvironment("CheckClosingListener", _executionEnvironment);

                _executionEnvironment.Context.SubscribeToEvent("OpsCloseCheckEvent", _checkForAllowCloseCheck);
            }

            /// <summary>
            /// Ops event close preview event is removed from the eventSubscriptions.
            /// </summary>
            public void UnSubscribeToCloseCheckEvent()
            {
                // Does nothing unless SubscribeToCloseCheckEvent has created _executionEnvironment.
                if (_executionEnvironment == null)
                {
                    return;
                }
                _executionEnvironment.Context.UnSubscribeFromEvent("OpsCloseCheckEvent", _checkForAllowCloseCheck);
                _opsProcessor.OpsExecutionEnvironments.DestroyExecutionEnvironment("CheckClosingListener");
            }

            /// <summary>
            /// Listens for the close check event and notifies the loyalty module so it can process any data before Ops clears data objects on CS.GuestCheck.
            /// </summary>
            /// <param name="sender">Object that is passing this operation to CheckClosingListener.LocalOpsTransactionCancelPreviewEvent.</param>
            /// <param name="args">EventMonitorArgs passed along with sender object</param>
            /// <returns>Returns EventProcessingInstruction.ContinueProcessing.</returns>
            public EventProcessingInstruction LocalOpsTransactionCancelPreviewEvent(object sender, EventMonitorArgs args)
            {
                _loyaltyModlue.NotifyOpsEventFired(sender, args);

                // Always lets the close continue. The module is notified but cannot stop the check
                // from closing.
                return EventProcessingInstruction.ContinueProcessing;
            }


            /// <summary>
            /// A reference to the implementor of Elmetor.CommandModule.Loyalty.LoyaltyModule
            /// </summary>
            public Elmetor.CommandModule.Loyalty.ILoyaltyModule LoyaltyModule
            {
                set
                {
                    this._loyaltyModlue = value;
                }
                get
                {
                    return this._loyaltyModlue;
                }
            }
        }

       

    }
}
