/////////////////////////////////////////////////////////////////////////////////////////////////////////////
// Purpose: Helper class for the StoredValueFunctions class.
/////////////////////////////////////////////////////////////////////////////////////////////////////////////

using System;
using System.Collections.Generic;
using System.Globalization;
using Elmetor.LES.EGateway;
using Elmetor.CommandModule;
using Elmetor.CommandModule.StoredValue;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.Ops.Input;
using Elmetor.Payment;
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Helper class for the StoredValueFunctions class.
    /// </summary>
    /// <remarks>
    /// This class will contain all implementation methods related to StoredValueFunctions Command Handler.
    /// </remarks>
    internal class StoredValueFunctionsHelper
    {
        #region Constants

        // String used to identify the command module data that is stored in the extensibility data for a check detail item.
        private const String StoredValueExtensibilityDataName = "StoredValue:XmlSerializer";

        /// <summary>
        /// Check detail item type corresponding with service charges.
        /// </summary>
        protected const CheckDetailType DetailType_ServiceCharge = CheckDetailType.ServiceCharge;

        /// <summary>
        /// Check detail item type corresponding with menu items.
        /// </summary>
        protected const CheckDetailType DetailType_MenuItem = CheckDetailType.MenuItem;

        /// <summary>
        /// Check detail item type corresponding with discounts.
        /// </summary>
        protected const CheckDetailType DetailType_Discount = CheckDetailType.Discount;

        /// <summary>
        /// Check detail item type corresponding with tenders.
        /// </summary>
        protected const CheckDetailType DetailType_Tender = CheckDetailType.Tender;

        /// <summary>
        /// Check detail item type corresponding with none.
        /// </summary>
        protected const CheckDetailType DetailType_None = CheckDetailType.None;

        /// <summary>
        /// Decimal places used if needed for prompting the user the quantity to be entered
        /// </summary>
        protected const int UserInputDecimalPlacesForQuantity = 0;

        #endregion

        #region Property
        
        /// <summary>
        /// Flag to tell whether or not to log information in this class.
        /// </summary>
        internal static Boolean IsLoggingEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Permission denied error text
        /// </summary>
        internal static string PermissionDeniedError
        {
            get;
            set;
        }

        /// <summary>
        /// Extensibility data name 
        /// </summary>
        internal static string ExtensibilityDataName
        {
            get
            {
                // This is the fixed key that every read and write of stored value data on a check
                // item uses.
                return StoredValueExtensibilityDataName;
            }
        }
        
        /// <summary>
        /// Flag to indicate whether the PosSuite has been subscribed to a stored value module
        /// </summary>
        internal static bool IsSubscribedToModule
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// This method will perform the driver operation on the given module and data object in
        /// this call.
        /// </summary>
        /// <param name="storedValueModule">Module containing the driver implementation to perform the desired stored value operation</param>
        /// <param name="data">Object containing any data that the controller will pass to the driver</param>
        /// <param name="storedValueHandler">Reference to stored value function module object</param>
        /// <returns>CommandResult.Success if driver methods succeed. CommandResult.Failure if a driver method fails</returns>
        internal static CommandResult ExecuteService(IStoredValueModule storedValueModule, StoredValueModuleData data, StoredValueFunctions storedValueHandler)
        {
            const string methodName = "ExecuteService";
            CommandResult commandResult = CommandResult.Failure;
            // Authorization is decided before anything else, so a denied employee never reaches
            // data initialization or the driver.
            if (IsPrivilegeEnabled(data, storedValueHandler))
            {
                // A module that cannot handle the requested function is rejected before any check
                // data is gathered.
                if (IsOperationDefinedForModule(storedValueModule, data))
                {
                    if (InitializeTransactionData(data, storedValueModule, storedValueHandler))
                    {
                        // State and transition are reset to their starting values before every
                        // driver call, so nothing left over from an earlier run on the same data
                        // object carries into this one.
                        InitializeCurrentState(data);
                        InitializeCurrentTransition(data);
                        ExecuteServiceInternal(storedValueModule, data);
                        // After the driver runs, success, user cancel or failure is read back from
                        // the data object, because the driver reports its outcome there and not
                        // through a return value.
                        if (CommandModuleCommonHelper.IsDriverOperationSuccessful(data, IsLoggingEnabled))
                        {
                            commandResult = CommandResult.Success;
                        }
                        else if (CommandModuleCommonHelper.IsDriverOperationUserCanceled(data, IsLoggingEnabled))
                        {
                            commandResult = CommandResult.Cancelled;
                        }
                        else
                        {
                            CommandModuleCommonHelper.LogError(methodName, "The driver operation failed. Ops processing will not be performed.", IsLoggingEnabled);
                        }
                    }
                    else
                    {
                        CommandModuleCommonHelper.SetDriverProcessingError(methodName, "Cannot perform the driver operation because transaction data initialization failed.", IsLoggingEnabled);
                    }
                }
                else
                {
                    CommandModuleCommonHelper.LogError(methodName, "Module cannot handle this function.  Operation aborted.", IsLoggingEnabled);
                }
            }
            else
            {
                CommandModuleCommonHelper.SetPermissionDeniedError(methodName, data, IsLoggingEnabled, PermissionDeniedError);
            }
            // Every path, including permission denial and failed initialization, passes through
            // the same interpretation of the result before returning.
            commandResult = CommandModuleCommonHelper.InterpretCommandResult(commandResult);
            return commandResult;
        }

        /// <summary>
        /// This method will determine if privilege is enabled
        /// 
        /// We check whether privilege should be enabled for a data object with regards to whether it's dealing with a reprocess
        /// of a void due to an offline void and whether the EPosEngine is in silent mode or not.
        /// </summary>
        /// <param name="data">Data object</param>
        /// <param name="storedValueHandler">Reference to stored value function module object</param>
        /// <returns>Enabled flag.</returns>
        private static Boolean IsPrivilegeEnabled(StoredValueModuleData data, StoredValueFunctions storedValueHandler)
        {
            Boolean isEnabled = false;

            // Reprocessing and silent mode both bypass the employee privilege check completely,
            // and no prompt is shown.
            if (IsCheckReprocessorOperation(data))
            {
                isEnabled = true;
            }
            else if (IsSilentModeEnabled(data))
            {
                isEnabled = true;
            }
            else
            {
                isEnabled = PerformPrivilegeCheck(data, storedValueHandler);
            }
            
            return isEnabled;
        }

        /// <summary>
        /// Determine if the stored value operation is an operation called during the 
        /// Reprocessing of a check.
        /// </summary>
        private static Boolean IsCheckReprocessorOperation(StoredValueModuleData data)
        {
            // If this data object's ReprocessRequired flag is true, then we are reprocessing the check and the privilege check is skipped.
            Boolean isCheckReprocessOperation = false;
            if (data != null && data.ReprocessRequired == true)
            {
                isCheckReprocessOperation = true;
            }

            return isCheckReprocessOperation;
        }

        /// <summary>
        /// Determine if the EPosEngine is in silent mode or not.
        /// </summary>
        internal static Boolean IsSilentModeEnabled(StoredValueModuleData data)
        {
            Boolean isSilentModeOperation = false;
            if (data != null && data.IsSilentModeEnabled == true)
            {
                isSilentModeOperation = true;
            }

            return isSilentModeOperation;
        }

        /// <summary>
        /// Perform privilege check.
        /// </summary>
        /// <param name="data">Data.</param>
         /// <param name="storedValueHandler">Reference to stored value function module object</param>
        /// <returns>Whether privilege check has passed.</returns>
        internal static Boolean PerformPrivilegeCheck(StoredValueModuleData data, StoredValueFunctions storedValueHandler)
        {
            TransactionPrivileges transactionPrivilege = GetTransactionPrivilegeType(data);
            // A function with no mapped privilege (0) is always denied, so every new
            // StoredValueFunction needs a case in the mapping below.
            if (transactionPrivilege != 0)
            {
                OpsText.EAuthorizationIds eauthorizationId = GetEAuthorizationIdsType(data);
                DbKey.EmployeeID employeeId;
                int employeeGroupId = 0;
                bool isNeedOverridePrompt = true;
                // When an employee is signed in, that employee's group is checked without an
                // override prompt. Otherwise the override prompt is allowed so that another
                // employee can authorize.
                if (storedValueHandler.OP.EmplSession.EmployeeSignedIn)
                {
                    employeeGroupId = storedValueHandler.OP.TransactionState.EmployeeSession.Employee.EmplGroup;
                    isNeedOverridePrompt = false;
                }

                if (storedValueHandler.OP.CheckEmployeeTransAuth(transactionPrivilege, eauthorizationId, employeeGroupId, null, isNeedOverridePrompt, out employeeId))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// This method converts a StoredValueFunction type into a TransactionPrivileges type
        /// to be used for privilege checking.
        /// </summary>
        /// <param name="data">Data object to be passed into a stored value transaction method.</param>
        /// <returns>TransactionPrivileges object that matches the StoredValueFunction type</returns>
        private static TransactionPrivileges GetTransactionPrivilegeType(StoredValueModuleData data)
        {
            TransactionPrivileges transactionPrivilege = 0;
            if (data != null)
            {
                switch (data.CurrentFunction)
                {
                    case StoredValueFunction.AddValue:
                        transactionPrivilege = TransactionPrivileges.StoredValueAddValuePmt;
                        break;
                    case StoredValueFunction.AuthorizeValue:
                    // PublicKeyEncrypt shares the authorize privilege, but the authorization-id
                    // mapping below has no case for it and leaves it at 0.
                    case StoredValueFunction.PublicKeyEncrypt:
                        transactionPrivilege = TransactionPrivileges.StoredValueAuthorize;
                        break;
                    case StoredValueFunction.BalanceCard:
                        transactionPrivilege = TransactionPrivileges.StoredValueCheckBalance;
                        break;
                    case StoredValueFunction.Deactivate:
                        transactionPrivilege = TransactionPrivileges.StoredValueDeactivate;
                        break;
                    case StoredValueFunction.DecreaseValue:
                        transactionPrivilege = TransactionPrivileges.StoredValueSubtractValuePmt;
                        break;
                    case StoredValueFunction.IncreaseValue:
                        transactionPrivilege = TransactionPrivileges.StoredValueAddValue;
                        break;
                    case StoredValueFunction.ManualEntryRedeem:
                        transactionPrivilege = TransactionPrivileges.StoredValueManualRedemption;
                        break;
                    case StoredValueFunction.PointBalanceAndPromoCode:
                        transactionPrivilege = TransactionPrivileges.StoredValuePointCheckBalance;
                        break;
                    case StoredValueFunction.RedeemValue:
                        transactionPrivilege = TransactionPrivileges.StoredValueRedeemValue;
                        break;
                    case StoredValueFunction.RefundBalance:
                        transactionPrivilege = TransactionPrivileges.StoredValueRefund;
                        break;
                    case StoredValueFunction.RefundBalanceWithoutOwner:
                        transactionPrivilege = TransactionPrivileges.StoredValueRefundNotOwner;
                        break;
                    case StoredValueFunction.ReloadValue:
                        transactionPrivilege = TransactionPrivileges.StoredValueReload;
                        break;
                    case StoredValueFunction.ReloadWithoutAuth:
                        transactionPrivilege = TransactionPrivileges.StoredValueReloadNoAuth;
                        break;
                    case StoredValueFunction.ReloadError:
                        transactionPrivilege = TransactionPrivileges.StoredValueReloadOther;
                        break;
                    case StoredValueFunction.TransferBalance:
                        transactionPrivilege = TransactionPrivileges.StoredValueBalanceTransfer;
                        break;
                    case StoredValueFunction.LinkFromAddValue:
                        transactionPrivilege = TransactionPrivileges.StoredValueLinkFromAddValue;
                        break;
                    default:
                        break;
                }
            }
            return transactionPrivilege;
        }

        /// <summary>
        /// This method converts a StoredValueFunction type into a EAuthorizationIds type
        /// to be used for privilege checking.
        /// </summary>
        /// <param name="data">Data object to be passed into a stored value transaction method.</param>
        /// <returns>EAuthorizationIds value that matches the StoredValueFunction type</returns>
        private static OpsText.EAuthorizationIds GetEAuthorizationIdsType(StoredValueModuleData data)
        {
            OpsText.EAuthorizationIds eauthorizationId = 0;
            if (data != null)
            {
                switch (data.CurrentFunction)
                {
                    case StoredValueFunction.AddValue:
                        eauthorizationId = OpsText.EAuthorizationIds.StoredValueAddValuePmt;
                        break;
                    case StoredValueFunction.AuthorizeValue:
                        eauthorizationId = OpsText.EAuthorizationIds.StoredValueAuthorize;
                        break;
                    case StoredValueFunction.BalanceCard:
                        eauthorizationId = OpsText.EAuthorizationIds.StoredValueCheckBalance;
                        break;
                    case StoredValueFunction.Deactivate:
                        eauthorizationId = OpsText.EAuthorizationIds.StoredValueDeactivate;
                        break;
                    case StoredValueFunction.DecreaseValue:
                        eauthorizationId = OpsText.EAuthorizationIds.StoredValueSubtractValuePmt;
                        break;
                    case StoredValueFunction.IncreaseValue:
                        eauthorizationId = OpsText.EAuthorizationIds.StoredValueAddValue;
                        break;
                    case StoredValueFunction.ManualEntryRedeem:
                        eauthorizationId = OpsText.EAuthorizationIds.StoredValueManualRedemption;
                        break;
                    case StoredValueFunction.PointBalanceAndPromoCode:
                        eauthorizationId = OpsText.EAuthorizationIds.StoredValuePointCheckBalance;
                        break;
                    case StoredValueFunction.RedeemValue:
                        eauthorizationId = OpsText.EAuthorizationIds.StoredValueRedeemValue;
                        break;
                    case StoredValueFunction.RefundBalance:
                        eauthorizationId = OpsText.EAuthorizationIds.StoredValueRefund;
                        break;
                    case StoredValueFunction.RefundBalanceWithoutOwner:
                        eauthorizationId = OpsText.EAuthorizationIds.StoredValueRefundNotOwner;
                        break;
                    case StoredValueFunction.ReloadValue:
                        eauthorizationId = OpsText.EAuthorizationIds.StoredValueReload;
                        break;
                    case StoredValueFunction.ReloadWithoutAuth:
                        eauthorizationId = OpsText.EAuthorizationIds.StoredValueReloadNoAuth;
                        break;
                    case StoredValueFunction.ReloadError:
                        eauthorizationId = OpsText.EAuthorizationIds.StoredValueReloadOther;
                        break;
                    case StoredValueFunction.TransferBalance:
                        eauthorizationId = OpsText.EAuthorizationIds.StoredValueBalanceTransfer;
                        break;
                    case StoredValueFunction.LinkFromAddValue:
                        eauthorizationId = OpsText.EAuthorizationIds.StoredValueLinkFromAddValue;
                        break;
                    default:
                        // We don't map public key encrypt to a privilege
                        break;
               }
           }
            return eauthorizationId;
        }

        /// <summary>
        /// This method will determine if the given Stored Value command is defined for the stored value module
        /// being passed in.
        /// </summary>
        /// <param name="storedValueModule">Module that will be operating on desired function</param>
        /// <param name="data">Object containing any data that the driver will use</param>
        /// <returns>True if driver implements method and false if driver does not implement method</returns>
        private static bool IsOperationDefinedForModule(IStoredValueModule storedValueModule, StoredValueModuleData data)
        {
            // iCare modules accept every function. Other modules reject TransferBalance and
            // PublicKeyEncrypt and accept everything else.
            if (storedValueModule is iCareStoredValueModule)
            {
                return true;
            }

            switch (data.CurrentFunction)
            {
                case StoredValueFunction.TransferBalance:
                case StoredValueFunction.PublicKeyEncrypt:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Function will set up data that does not require the driver to do anything.
        /// </summary>
        /// <param name="data">Data to initialize</param>
         /// <param name="storedValueModule">Module containing the driver implementation to perform the desired stored value operation</param>
         /// <param name="storedValueHandler">Reference to stored value function module object</param>
        /// <returns>True if data was set up ok. False if an error has occured</returns>
        private static bool InitializeTransactionData(StoredValueModuleData data, IStoredValueModule storedValueModule, StoredValueFunctions storedValueHandler)
        {
            string methodName = "InitializeTransactionData";
            CommandModuleCommonHelper.LogDebug(methodName, "Begin setting up data.", IsLoggingEnabled);
            // The short-circuit && stops at the first failing step. The check summary and business
            // date are only built after the required fields have been filled in successfully.
            return InitializeRequiredTransactionData(data, storedValueModule, storedValueHandler)
                        && InitializeCheckSummaryData(data, storedValueHandler)
                        && InitializeBusinessDate(data, storedValueHandler);
        }

        /// <summary>
        /// Initializes any data that is required to complete the intended operation.
        /// </summary>
        /// <param name="data">Data to initialize</param>
        /// <param name="module">Module implementing the driver</param>
        /// <param name="storedValueHandler">StoredValueFunctions object used to interface with Ops and pos objects</param>
        /// <returns>Success indicating if the intialization of required fields was successful</returns>
        private static Boolean InitializeRequiredTransactionData(StoredValueModuleData data, IStoredValueModule module, StoredValueFunctions storedValueHandler)
        {
            const string methodName = "InitializeRequiredTransactionData";
            CommandModuleCommonHelper.LogDebug(methodName, "Begin adding common data.", IsLoggingEnabled);
            Boolean isSuccessful = true;

            data.GuestCheckTotalAmountDue = storedValueHandler.CS.GuestCheck.TotalDue;
            data.CurrentDecimalSeparator = storedValueHandler.OP.OpsContext.CurrentDecimalSeparator;
            data.TerminalID = storedValueHandler.OP.OpsContext.WorkstationNumber;
            // This is the local wall-clock time, not UTC.
            data.LocalDateTime = DateTime.Now;
            data.TransactionEmployee = storedValueHandler.OP.OpsContext.TransEmployeeID;
            data.RevenueCenter = storedValueHandler.OP.OpsContext.RvcID;

            data.TerminalType = "PCWS";

            // RegionInfo is built from the culture's LCID. A neutral or custom culture can make
            // this constructor throw, and nothing in this method catches it.
            RegionInfo pmsRegionInfo = new RegionInfo(storedValueHandler.OP.CurrentGuestCheckAndCustomerDisplayCultureInfo.LCID);

            // The "as" cast gives null for any other configuration type, and the next line
            // dereferences it, so every module used here must carry a
            // StoredValueModuleConfiguration.
            StoredValueModuleConfiguration config = module.Configuration as StoredValueModuleConfiguration;

            // Determine the currency id that should be provided.
            if (!String.IsNullOrEmpty(config.CurrencyISOCode))
            {
                data.LocalCurrency = config.CurrencyISOCode;
            }
            else
            {
                data.LocalCurrency = pmsRegionInfo.ISOCurrencySymbol;
            }
            
            // Determine the language that should be sent.
            if (!String.IsNullOrEmpty(config.LanguageISOCode))
            {
                data.Language = config.LanguageISOCode;
            }
            else
            {
                data.Language = storedValueHandler.OP.CurrentGuestCheckAndCustomerDisplayCultureInfo.Name;
            }

            data.CheckNumber = storedValueHandler.CS.GuestCheck.CheckNumber;

            return isSuccessful;
        }
        
        /// <summary>
        /// Method to initialize the stored value command module data object's check summary data.  If
        /// an active check exists, then the check summary would be added.
        /// </summary>
        /// <param name="data">The command module data object.</param>
        /// <param name="storedValueHandler">The stored value function check handler.</param>
        /// <returns>Success flag. TRUE = Method succeeded. FALSE = Method failed.</returns>
        private static Boolean InitializeCheckSummaryData(StoredValueModuleData data, StoredValueFunctions storedValueHandler)
        {
            const string methodName = "InitializeCheckSummaryData";
            CommandModuleCommonHelper.LogDebug(methodName, "Begin adding any check summary data.", IsLoggingEnabled);
            Boolean isSuccessful = true;

            if (storedValueHandler.OP.OpsContext.CheckActive)
            {
                data.IsCheckActive = true;
                Int32 initialCheckSummaryCollectionSize = 16;
                data.CheckSummary = new StoredValueCheckSummary(initialCheckSummaryCollectionSize);

                #region Update Check Summary Detail Collection
                IEnumerable<Elmetor.PosCore.Extensibility.Ops.CheckDetailItem> checkDetailCollection = storedValueHandler.OP.OpsContext.CheckDetail;

                foreach (Elmetor.PosCore.Extensibility.Ops.CheckDetailItem checkDetail in checkDetailCollection)
                {
                    switch (checkDetail.DetailType)
                    {
                        case CheckDetailType.MenuItem:
                            OpsMenuItemDetail menuItemDetail = checkDetail as OpsMenuItemDetail;
                            if (menuItemDetail != null)
                            {
                                data.CheckSummary.AddMenuItemCheckSummaryDetail(menuItemDetail.MiObjNum, menuItemDetail.SalesCount, menuItemDetail.Total, menuItemDetail.Status, menuItemDetail.Name, (int)menuItemDetail.MainMenuLvlIndex, (int)menuItemDetail.SubMenuLvlIndex);
                            }
                            break;
                        case CheckDetailType.Discount:
                            DiscountDetail discountDetail = checkDetail as DiscountDetail;
                            if (discountDetail != null)
                            {
                                data.CheckSummary.AddDiscountCheckSummaryDetail(discountDetail.ObjectNumber, discountDetail.SalesCount, discountDetail.Total, discountDetail.Status, discountDetail.Name);
                            }
                            break;
                        case CheckDetailType.ServiceCharge:
                            ServiceChargeDetail serviceChargeDetail = checkDetail as ServiceChargeDetail;
                            if (serviceChargeDetail != null)
                            {
                                data.CheckSummary.AddServiceChargeCheckSummaryDetail(serviceChargeDetail.ObjectNumber, serviceChargeDetail.SalesCount, serviceChargeDetail.Total, serviceChargeDetail.Status, serviceChargeDetail.Name);
                            }
                            break;
                        case CheckDetailType.Tender:
                            TenderMediaDetail tenderMediaDetail = checkDetail as TenderMediaDetail;
                            if (tenderMediaDetail != null)
                            {
                                data.CheckSummary.AddPaymentCheckSummaryDetail(tenderMediaDetail.ObjectNumber, tenderMediaDetail.SalesCount, tenderMediaDetail.Total, tenderMediaDetail.Status, tenderMediaDetail.Name);
                            }
                            break;
                        default:
                            // No action should be taken for the remaining detail types.
                            break;
                    }
                }

                #endregion Update Check Summary Detail Collection

                data.CheckSummary.SetCheckSummaryTotalAmountDue(storedValueHandler.OP.OpsContext.CheckTotalDue);
                data.CheckSummary.SetCheckSummaryTotalDiscounts(storedValueHandler.OP.OpsContext.CheckDiscount);
                data.CheckSummary.SetCheckSummaryTotalPayments(storedValueHandler.OP.OpsContext.CheckPayment);
                data.CheckSummary.SetCheckSummaryTotalServiceCharges(storedValueHandler.OP.OpsContext.CheckAutoServiceCharge);                
                data.CheckSummary.SetCheckSummaryTotalAmountTaxes(storedValueHandler.OP.OpsContext.CheckTax);       
                data.CheckSummary.SetCheckOpenTime(storedValueHandler.CS.GuestCheck.CheckOpenTime);
            }
            else
            {
                CommandModuleCommonHelper.LogDebug(methodName, "Check is not active.  No check summary detail data will be captured.", IsLoggingEnabled);
            }

            return isSuccessful;
        }

        /// <summary>
        /// Calculates and updates the business day using the given data info.
        /// </summary>
        /// <param name="data">Data object for the driver.</param>
        /// <param name="storedValueHandler">StoredValueFunctions object used to interface with Ops and pos objects.</param>
        /// <returns>True if business day is calculated successfully.</returns>
        private static Boolean InitializeBusinessDate(StoredValueModuleData data, StoredValueFunctions storedValueHandler)
        {
            try
            {
                // If this is not a reprocess operation.. then update the local datetime and business date.
                if (data.ReprocessRequired == false)
                {
	                var financialCalendarData = new FinancialCalendarData(storedValueHandler.DS);
	                // The start of day end time is maintained at the property level.
	                financialCalendarData.InitHierStrucIDs(storedValueHandler.OP.DataStore.RevCtrID_To_HierStrucID(storedValueHandler.OP.OpsContext.RvcID),
		                                                      storedValueHandler.OP.OpsContext.PropHierStrucID, 0);
	                var currentLocalTime = DateTime.Now;
                    // Convert the local time of day to minutes
	                int currentLocalTimeInMinutes = ((currentLocalTime.Hour * 60) + currentLocalTime.Minute);
	                int flsdEndTime = financialCalendarData.GetStartTimeForDate(currentLocalTime, 0);
	                if (flsdEndTime < 0)
	                {
		                // A negative start time means the business day begins before midnight, e.g.
		                // -120 is 22:00 the evening before; from then on the time belongs to the next
		                // business date.
		                if (currentLocalTimeInMinutes >= 1440 /*24hours * 60mins*/ + flsdEndTime)
			                currentLocalTime = currentLocalTime.AddDays(1);
	                }
	                else if (currentLocalTimeInMinutes < flsdEndTime)
	                {
		                // Before the business day's start time, the transaction still belongs to
		                // the previous business date. For example, at 02:00 (120) with a start of
		                // 04:00 (240), the business date is yesterday.
		                currentLocalTime = currentLocalTime.AddDays(-1);
	                }
	                data.BusinessDate = currentLocalTime;
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading the financial calendar makes the whole data
                // initialization fail, so the driver is never called.
                CommandModuleCommonHelper.SetCommandHandlerProcessingError("InitializeBusinessDate", string.Format("An error occurred while attempting to initialize the business date: {0}", ex.Message), IsLoggingEnabled);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets the current state of the command module
        /// </summary>
        /// <param name="data">Module data</param>
        private static bool InitializeCurrentState(StoredValueModuleData data)
        {
            bool isSuccessful = false;
            if (data != null)
            {
                data.CurrentState = StoredValueStates.NoState;
                isSuccessful = true;
            }
            return isSuccessful;
        }

        /// <summary>
        /// Sets the current transition of the command module
        /// </summary>
        /// <param name="data">Module data</param>
        private static bool InitializeCurrentTransition(StoredValueModuleData data)
        {
            bool isSuccessful = false;
            if (data != null)
            {
                data.CurrentTransition = StoredValueTransitions.NoTransition;
                isSuccessful = true;
            }
            return isSuccessful;
        }
        
        /// <summary>
        /// This method calls the Stored Value Module driver implementation for the desired operation.
        /// </summary>
        /// <param name="storedValueModule">Driver implemented module containing operation to be executed</param>
        /// <param name="data">The object containing the information required for the driver to perform its operation</param>
        private static void ExecuteServiceInternal(IStoredValueModule storedValueModule, StoredValueModuleData data)
        {
            const string methodName = "ExecuteServiceInternal";
            CommandModuleCommonHelper.LogDebug(methodName, "Call the driver and begin operations.", IsLoggingEnabled);
            
            if (storedValueModule != null)
            {
                if (data != null)
                {
                    try
                    {
                        // Assigning the driver's return value only changes the local parameter.
                        // The caller goes on using its own reference, so the driver's results have
                        // to be written into the object that was passed in.
                        data = storedValueModule.ExecuteService(data);
                    }
                    catch (Exception ex)
                    {
                        CommandModuleCommonHelper.SetDriverProcessingError(methodName, string.Format("An error occurred while performing the driver ExecuteService operation: {0}", ex.Message), IsLoggingEnabled);
                    }
                }
                else
                {
                    CommandModuleCommonHelper.SetDriverProcessingError(methodName, "ExecuteService is aborted because the given data object is null.", IsLoggingEnabled);
                    return;
                }
            }
            else
            {
                CommandModuleCommonHelper.SetDriverProcessingError(methodName, "ExecuteService is aborted because the command module object is null.", IsLoggingEnabled);
            }
        }
        
        /// <summary>
        /// Method to display the quantity user interface that will request a quantity amount from the patron using the POS
        /// and assign the output to the given data object.
        /// </summary>
        /// <param name="data">The command module's data object to assign the amount to.</param>
        /// <param name="quantityInputTitle">The amount input window's title.</param>
        /// <param name="quantityInputPrompt">The amount input window's prompt.</param>
        /// <param name="storedValueHandler">Reference to stored value function module object.</param>
        internal static void DisplayQuantityEntryUserInterface(StoredValueModuleData data, String quantityInputTitle, String quantityInputPrompt, StoredValueFunctions storedValueHandler)
        {
            const string methodName = "DisplayQuantityEntryUserInterface";
            if (data != null)
            {
                if (!String.IsNullOrEmpty(quantityInputTitle))
                {
                    if (!String.IsNullOrEmpty(quantityInputPrompt))
                    {
                        AmountRequest quantityRequest = new AmountRequest();
                        if (quantityRequest != null)
                        {
                            try
                            {
                                // Initialize the amount prompt..from 0 decimal places
                                quantityRequest.Init(quantityInputTitle, quantityInputPrompt, UserInputDecimalPlacesForQuantity);

                                if (storedValueHandler.OP.RunRequest(quantityRequest))
                                {
                                    // The amount prompt is set up with 0 decimal places and its
                                    // value is cast to int, so the quantity is always a whole
                                    // number.
                                    SetUserInputQuantity(data, (int)quantityRequest.Value, EResultCode.RESULT_SUCCESS);
                                }
                                else
                                {
                                    // A cancelled prompt records a quantity of 0 together with the
                                    // user-canceled result code.
                                    SetUserInputQuantity(data, 0, EResultCode.RESULT_USER_CANCELED);
                                }
                            }
                            catch (Exception e)
                            {
                                InterpretUserInputErrorResult(methodName, string.Format("Error occurred during quantity input request: {0}", e.Message), data);
                            }
                        }
                        else
                        {
                            InterpretUserInputErrorResult(methodName, "Input.AmountRequest object could not be created.  Aborting user input request for quantity.", data);
                            return;
                        }
                    }
                    else
                    {
                        InterpretUserInputErrorResult(methodName, "The UI prompt string is null.  Aborting user input request for quantity.", data);
                        return;
                    }
                }
                else
                {
                    InterpretUserInputErrorResult(methodName, "The UI title string is null.  Aborting user input request for quantity.", data);
                    return;
                }
            }
            else
            {
                CommandModuleCommonHelper.LogError(methodName, "Data argument is null.  Aborting user input request for quantity.", IsLoggingEnabled);
            }
        }

        /// <summary>
        /// Method to assign a quantity value to the given data object along with the UI Input result.
        /// </summary>
        /// <param name="data">The command module's data object to assign the amount to.</param>
        /// <param name="quantity">The amount to assign to the data object.</param>
        /// <param name="eResultCode">The UI Input result code.</param>
        protected static void SetUserInputQuantity(StoredValueModuleData data, int quantity, EResultCode eResultCode)
        {
            if (data != null)
            {
                data.ResultCode = (int) eResultCode;
                data.CardQuantity = quantity;
            }
        }
        
        /// <summary>
        /// Method to Update the UI Result Code.
        /// </summary>
        /// <param name="methodName">The method where the UI input processing results occured.</param>
        /// <param name="userInputErrorDescription">The user input error description.</param>
        /// <param name="data">The command module data object associated with the UI input request.</param>
        protected static void InterpretUserInputErrorResult(string methodName, string userInputErrorDescription, StoredValueModuleData data)
        {
            if (data != null)
            {
                data.ResultCode = (int)EResultCode.RESULT_OPERATION_FAILED;
                if (!String.IsNullOrEmpty(userInputErrorDescription))
                {
                    if (!String.IsNullOrEmpty(methodName))
                    {
                        CommandModuleCommonHelper.LogError(methodName, userInputErrorDescription, IsLoggingEnabled);
                    }
                    else
                    {
                        CommandModuleCommonHelper.LogError("InterpretUserInputErrorResult", userInputErrorDescription, IsLoggingEnabled);
                    }
                }
                else
                {
                    CommandModuleCommonHelper.LogError("InterpretUserInputErrorResult", "User input error occurred.", IsLoggingEnabled);
                }
            }
            else
            {
                CommandModuleCommonHelper.LogError("InterpretUserInputErrorResult", "User input error occurred.", IsLoggingEnabled);
            }
        }

        /// <summary>
        /// Method to display the amount user interface that will request an amount from the patron using the POS
        /// and assign the output to the given data object.
        /// </summary>
        /// <param name="data">The command module's data object to assign the amount to.</param>
        /// <param name="amountInputTitle">The amount input window's title.</param>
        /// <param name="amountInputPrompt">The amount input window's prompt.</param>
        /// <param name="storedValueHandler">Reference to stored value function module object.</param>
        internal static void DisplayAmountEntryUserInterface(StoredValueModuleData data, String amountInputTitle, String amountInputPrompt, StoredValueFunctions storedValueHandler)
        {
            const string methodName = "DisplayAmountEntryUserInterface";
            if (data != null)
            {
                if (!String.IsNullOrEmpty(amountInputTitle))
                {
                    if (!String.IsNullOrEmpty(amountInputPrompt))
                    {
                        AmountRequest amountRequest = new AmountRequest();
                        if (amountRequest != null)
                        {
                            try
                            {
                                // Initialize the amount prompt with the base currency decimal places
                                amountRequest.Init(amountInputTitle, amountInputPrompt, storedValueHandler.CS.BaseCurrencyDp);

                                if (storedValueHandler.OP.RunRequest(amountRequest))
                                {
                                    // The amount is entered using the base currency's decimal
                                    // places, so a currency with 2 places accepts a value such as
                                    // 12.50.
                                    SetUserInputDataAmount(data, (Decimal)amountRequest.Value, EResultCode.RESULT_SUCCESS);
                                }
                                else
                                {
                                    SetUserInputDataAmount(data, 0m, EResultCode.RESULT_USER_CANCELED);
                                }
                            }
                            catch (Exception e)
                            {
                                InterpretUserInputErrorResult(methodName, string.Format("Error occurred during amount input request: {0}", e.Message), data);
                            }
                        }
                        else
                        {
                            InterpretUserInputErrorResult(methodName, "Input.AmountRequest object could not be created.  Aborting user input request for amount.", data);
                            return;
                        }
                    }
                    else
                    {
                        InterpretUserInputErrorResult(methodName, "The UI prompt string is null.  Aborting user input request for amount.", data);
                        return;
                    }
                }
                else
                {
                    InterpretUserInputErrorResult(methodName, "The UI title string is null.  Aborting user input request for amount.", data);
                    return;
                }
            }
            else
            {
                CommandModuleCommonHelper.LogError(methodName, "Data argument is null.  Aborting user input request for amount.", IsLoggingEnabled);
            }
        }

        /// <summary>
        /// Method to assign an amount value to the given data object along with the UI Input result.
        /// </summary>
        /// <param name="data">The command module's data object to assign the amount to.</param>
        /// <param name="amount">The amount to assign to the data object.</param>
        /// <param name="eResultCode">The UI Input result code.</param>
        protected static void SetUserInputDataAmount(StoredValueModuleData data, Decimal amount, EResultCode eResultCode)
        {
            if (data != null)
            {
                data.ResultCode = (int)eResultCode;
                data.Amount = amount;
            }
        }

        /// <summary>
        /// Method to display the confirmation user interface that will request an answer to a question from the patron using the POS
        /// and assign the output to the given data object.
        /// </summary>
        /// <param name="data">The command module's data object to assign the amount to.</param>
        /// <param name="question">The question displayed to the patron.</param>
        /// <param name="storedValueHandler">Reference to stored value function module object.</param>
        internal static void DisplayConfirmationEntryUserInterface(StoredValueModuleData data, String question, StoredValueFunctions storedValueHandler)
        {
            const string methodName = "DisplayConfirmationEntryUserInterface";
            if (data != null)
            {
                if (!String.IsNullOrEmpty(question))
                {
                    try
                    {
                        // Note: AskQuestion() thru POS does not
                        // prompt user if silent mode is on, in this case it always returns false, pretending user answered NO.

                        // If we are not in silent mode, then display pos dialog...
                        // else, quit displaying and respond with no.
                        if (!IsSilentModeEnabled(data))
                        {
                            if (storedValueHandler.OP.AskQuestion(question))
                            {
                                SetUserInputConfirmationValue(data, EResultCode.RESULT_SUCCESS);
                            }
                            else
                            {
                                SetUserInputConfirmationValue(data, EResultCode.RESULT_USER_CANCELED);
                            }
                        }
                        else
                        {
                            // In silent mode no dialog is shown and the answer is treated as "no"
                            // by recording a user cancel.
                            SetUserInputConfirmationValue(data, EResultCode.RESULT_USER_CANCELED);
                        }
                    }
                    catch (Exception e)
                    {
                        InterpretUserInputErrorResult(methodName, string.Format("Error occurred during confirmation input request: {0}", e.Message), data);
                    }
                }
                else
                {
                    InterpretUserInputErrorResult(methodName, "The given confirmation question is null. Aborting confirmation input request.", data);
                    return;
                }
            }
            else
            {
                CommandModuleCommonHelper.LogError(methodName, "Data argument is null.  Aborting user input request for confirmation.", IsLoggingEnabled);
            }
        }

        /// <summary>
        /// Method to set the result code for a confirmation based input from the patron.
        /// </summary>
        /// <param name="data">The command module data structure.</param>
        /// <param name="eResultCode">The UI result code.</param>
        protected static void SetUserInputConfirmationValue(StoredValueModuleData data, EResultCode eResultCode)
        {
            if (data != null)
            {
                data.ResultCode = (int)eResultCode;
            }
        }

        /// <summary>
        /// Method to replace the command module data object stored in the extensibility data.
        /// </summary>
        /// <param name="data">Command module data object that will be replaced in the extensibility data.</param>
        /// <param name="parentCheckDetailItem">The parent check detail item where the extensibility data is stored.</param>
        /// <param name="isReprocessEnabled">Flag to tell whether reprocess is enabled or not.</param>
        /// <param name="opsProc">Reference to the ops processor object. This object is the means to access the text objects corresponding to the error text that may be displayed because this operation may throw an exception.</param>
        internal static void ReplaceCommandModuleData(StoredValueModuleData data, CheckDetailItem parentCheckDetailItem, Boolean isReprocessEnabled, OpsProcessor opsProc)
        {
            // The reprocess flag is written to the item before serialization. If serialization
            // then fails and the exception below is thrown, the flag has still been changed.
            parentCheckDetailItem.Reprocess = isReprocessEnabled;

            // Update the data object.
            DbExtensibilityDataDetail commandModuleExtensibilityDataDetailToUpdate = CommandModuleCommonHelper.RetrieveExtensibilityDataDetail(parentCheckDetailItem, ExtensibilityDataName, opsProc);

            String serializedXml = SerializeObjectToXml(data);
            if (!String.IsNullOrEmpty(serializedXml))
            {
                commandModuleExtensibilityDataDetailToUpdate.StringData = serializedXml;
            }
            else
            {
                // When serialization fails, the stored XML is cleared before throwing, so the item
                // never keeps stale module data that no longer matches its state.
                commandModuleExtensibilityDataDetailToUpdate.StringData = string.Empty;
                throw new Exception(opsProc.Text.GetString(OpsText.ECommandErrorsIds.FailedToObtainCMD));
            }
        }

        /// <summary>
        /// Method to serialize the stored value command module data object into xml.
        /// </summary>
        /// <param name="storedValueModuleData">The stored value command module data object to serialize.</param>
        /// <returns>The resulting xml string.</returns>
        protected static string SerializeObjectToXml(StoredValueModuleData storedValueModuleData)
        {
            string xmlString = null;
            try
            {
                xmlString = CommandModuleSerializer.ObjectToXml(storedValueModuleData);
            }
            catch (Exception ex)
            {
                CommandModuleCommonHelper.LogError("SerializeObjectToXml", string.Format("An error occurred while attempting to serialize the data object to xml: {0}", ex.Message), IsLoggingEnabled);
            }
            return xmlString;
        }

        /// <summary>
        /// Method to deserialize the stored value xml into a command module data object.
        /// </summary>
        /// <param name="stringData">The resulting xml string.</param>
        /// <param name="type">The type to deserialize into.</param>
        /// <returns>The stored value command module data object.</returns>
        protected static StoredValueModuleData DeserializeXmlToObject(string stringData, Type type)
        {
            StoredValueModuleData storedValueModuleData = null;
            try
            {
                storedValueModuleData = CommandModuleSerializer.XmlToObject(stringData, type) as StoredValueModuleData;
            }
            catch (Exception ex)
            {
                CommandModuleCommonHelper.LogError("DeserializeXmlToObject", string.Format("An error occurred while attempting to deserialize the data object from xml: {0}", ex.Message), IsLoggingEnabled);
            }
            return storedValueModuleData;
        }

        /// <summary>
        /// Method to replace the command module data object stored in the extensibility data.
        /// </summary>
        /// <param name="data">Command module data object that will be replaced in the extensibility data.</param>
        /// <param name="parentCheckDetailItem">The parent check detail item where the extensibility data is stored.</param>
        /// <param name="opsProc">Reference to the ops processor object. This object is the means to access the text objects corresponding to the error text that may be displayed because this operation may throw an exception.</param>
        protected static void ReplaceVoidedCommandModuleData(StoredValueModuleData data, CheckDetailItem parentCheckDetailItem, OpsProcessor opsProc)
        {
            // Update the data object.
            DbExtensibilityDataDetail commandModuleExtensibilityDataDetailToUpdate = CommandModuleCommonHelper.RetrieveExtensibilityDataDetail(parentCheckDetailItem, ExtensibilityDataName, opsProc);
            
            // PaymentExecuted is cleared before serialization, so it stays cleared even when the
            // exception below is thrown.
            commandModuleExtensibilityDataDetailToUpdate.PaymentExecuted = false;

            String serializedXml = SerializeObjectToXml(data);
            if (!String.IsNullOrEmpty(serializedXml))
            {
                commandModuleExtensibilityDataDetailToUpdate.StringData = serializedXml;
            }
            else
            {
                commandModuleExtensibilityDataDetailToUpdate.StringData = string.Empty;
                throw new Exception(opsProc.Text.GetString(OpsText.ECommandErrorsIds.FailedToObtainCMD));
            }
        }

        /// <summary>
        /// Method to extract the command module data object from the extensibility data detail stored in the check detail item.
        /// </summary>
        /// <param name="parentCheckDetailItem">The check detail item to extract the command module data object from.</param>
        /// <param name="opsProc">Reference to the ops processor object. This object is the means to access the text objects corresponding to the error text that may be displayed because this operation may throw an exception.</param>
        /// <returns>The command module data object or null if extraction failed.</returns>
        internal static StoredValueModuleData ExtractCommandModuleData(CheckDetailItem parentCheckDetailItem, OpsProcessor opsProc)
        {
            // Retrieve the command module extensibility data from the parent check detail item of the guest check detail item.
            DbExtensibilityDataDetail activeExtensibilityDataDetail = CommandModuleCommonHelper.RetrieveExtensibilityDataDetail(parentCheckDetailItem, ExtensibilityDataName, opsProc);

            // The stored type name is resolved with throwOnError false, so an unknown type yields
            // null rather than an exception, and deserialization then runs with a null type.
            Type t = Type.GetType(DbExtensibilityDetailUtility.ExtractFullyQualifiedAssemblyName(activeExtensibilityDataDetail), false);

            return DeserializeXmlToObject(activeExtensibilityDataDetail.StringData, t);
        }

        /// <summary>
        /// Method to void an offline transaction/check detail item.
        /// </summary>
        /// <param name="parentCheckDetailItem">The parent check detail item.</param>
        /// <param name="data">The command module data object that was assigned in the guest check detail items extensibility data.</param>
        /// <param name="storedValueHandler">The stored value function module data handler which provides access to the pos iteration functionality.</param>
        /// <param name="testNotClosedCheckAdjust">test not closed check adjust</param>
        /// <param name="opsProc">Reference to ops processor object.</param>
        /// <returns>The Command Result</returns>
        protected static CommandResult VoidOfflineTransaction(CheckDetailItem parentCheckDetailItem, StoredValueModuleData data, StoredValueFunctions storedValueHandler, ulong testNotClosedCheckAdjust, OpsProcessor opsProc)
        {
            CommandResult result = IsOfflineVoidAllowed(data, storedValueHandler, testNotClosedCheckAdjust);
            if (result.IsSuccess)
            {
                // Get extensibility data detail
                DbExtensibilityDataDetail commandModuleExtensibilityDataDetail = CommandModuleCommonHelper.RetrieveExtensibilityDataDetail(parentCheckDetailItem, ExtensibilityDataName, opsProc);
                // The offline void only clears the reprocess flag on the item. It makes no driver
                // call here, and the data detail fetched above is left unused.
                parentCheckDetailItem.Reprocess = false;
                
                return result;
            }

            CommandModuleCommonHelper.LogError("VoidOfflineTransaction", string.Format("Offline void attempt failed."), IsLoggingEnabled);
            return result;
        }
        
        /// <summary>
        /// Method to void an offline transaction/check detail item for any of the test state methods.
        /// </summary>
        /// <param name="storedValueModuleData">The stored value command module data object.</param>
        /// <param name="storedValueHandler">The stored value function module data handler which provides access to the pos iteration functionality.</param>
        /// <param name="testNotClosedCheckAdjust">test not closed check adjust</param>
        /// <returns>The command result.</returns>
        protected static CommandResult IsOfflineVoidAllowed(StoredValueModuleData storedValueModuleData, StoredValueFunctions storedValueHandler, ulong testNotClosedCheckAdjust)
        {
            const string methodName = "IsOfflineVoidAllowed";
            CommandModuleCommonHelper.LogDebug(methodName, "Verifying if offline void is allowed.", IsLoggingEnabled);
            
            // Stored value offline reprocess is not allowed during a void if the guest check is closed
            CommandResult result = storedValueHandler.TestState(testNotClosedCheckAdjust);
            // A failed state test blocks the void unless the function is AuthorizeValue. An
            // authorization can still be reversed when the check state test fails.
            if (!result.IsSuccess
                && storedValueModuleData.CurrentFunction !=
                   StoredValueFunction.AuthorizeValue)
            {
                return result;
            }

            // On a reopened check, only AuthorizeValue can be voided.
            if ((storedValueHandler.CS.GuestCheck.TF_REOPENED_CHECK)
                && (storedValueModuleData.CurrentFunction !=
                    StoredValueFunction.AuthorizeValue))
            {
                CommandModuleCommonHelper.LogError(methodName, string.Format("Closed check void attempt denied for {0}", storedValueModuleData.CurrentFunction.ToString()), IsLoggingEnabled);
                return new CommandResult(OpsText.EErrorIds.SVInvalidForClosedCheck);
            }

            // Verify the current function of the data object .. if this is a valid offline reprocess case, then modify the data accordingly 
            switch (storedValueModuleData.CurrentFunction)
            {
                case StoredValueFunction.AddValue:
                    storedValueModuleData.CurrentFunction = StoredValueFunction.DecreaseValue;
                    break;
                case StoredValueFunction.RedeemValue:
                    storedValueModuleData.CurrentFunction = StoredValueFunction.RefundBalance;
                    break;
                case StoredValueFunction.AuthorizeValue:
                case StoredValueFunction.PublicKeyEncrypt:
                    storedValueModuleData.CurrentFunction = StoredValueFunction.RefundBalanceWithoutOwner;
                    break;
                default:
                    CommandModuleCommonHelper.LogError(methodName, string.Format("Offline void not allowed for {0}", storedValueModuleData.CurrentFunction.ToString()), IsLoggingEnabled);
                    return new CommandResult(OpsText.EErrorIds.SVInvalidForClosedCheck);
            }

            // Perform priv check
            if (!IsSilentModeEnabled(storedValueModuleData)
                && PerformPrivilegeCheck(storedValueModuleData, storedValueHandler) == false)
            {
                // Void  not Accepted - Display error message in OpsProcessor class
                CommandModuleCommonHelper.SetPermissionDeniedError(methodName, storedValueModuleData, IsLoggingEnabled, PermissionDeniedError);
                // NoMessage is returned because the permission error has already been set, which
                // avoids a second message.
                return CommandResult.NoMessage;
            }

            return CommandResult.Success;
        }
        
        /// <summary>
        /// This method determines how to run a void Stored Value command to take place for the specified data object wired in the check detail
        /// item passed in.
        /// </summary>
        /// <param name="parentCheckDetailItem">The parent check detail item to assign to the data object being passed into the stored value function.</param>
        /// <param name="storedValueHandler">The stored value function check handler.</param>
        /// <param name="testNotClosedCheckAdjust">test not closed check adjust</param>
        /// <param name="opsProc">Reference to ops processor object.</param>
        /// <returns>The command result.</returns>
        internal static CommandResult RunVoidCommand(CheckDetailItem parentCheckDetailItem, StoredValueFunctions storedValueHandler, ulong testNotClosedCheckAdjust, OpsProcessor opsProc)
        {
            const string methodName = "RunVoidCommand";
            CommandResult result = CommandResult.Failure;
            try
            {
                StoredValueModuleData storedValueModuleData = ExtractCommandModuleData(parentCheckDetailItem, opsProc);
                // Items already marked for reprocess were done offline and take the offline void
                // path. All other items are voided through the driver.
                if (parentCheckDetailItem.Reprocess == false)
                {
                    result = RunVoidCommandInternal(storedValueModuleData, storedValueHandler, testNotClosedCheckAdjust);
                    if (result.IsSuccess)
                    {
                        // The item is marked for reprocess only when the void itself ran offline,
                        // so it can be replayed later.
                        parentCheckDetailItem.Reprocess = IsVoidOperationOffline(storedValueModuleData);

                        //Update Extensibility data with Command Module data
                        ReplaceVoidedCommandModuleData(storedValueModuleData, parentCheckDetailItem, opsProc);

                        //Reset guestcheck SvcAuthPending flag
                        ResetGuestCheckStoredValueCardAuthPending(storedValueModuleData, storedValueHandler);
                    }
                    else
                    {
                        CommandModuleCommonHelper.LogError(methodName, "An error occurred while performing the void operation.", IsLoggingEnabled);
                    }
                }
                else
                {
                    result = VoidOfflineTransaction(parentCheckDetailItem, storedValueModuleData, storedValueHandler, testNotClosedCheckAdjust, opsProc);

                    //Reset guestcheck SvcAuthPending flag as it is possible that check is marked pending already from single use authorized purchase.
                    ResetGuestCheckStoredValueCardAuthPending(storedValueModuleData, storedValueHandler);
                }
            }
            catch (Exception ex)
            {
                CommandModuleCommonHelper.LogError(methodName, string.Format("Fatal error occurred during void operation: {0}", ex.Message), IsLoggingEnabled);
                result = CommandResult.Failure;
            }

            return result;
        }

        /// <summary>
        /// Method to execute the the correct ops processor stored value function "RunCommand" API method to execute
        /// a void of the transactoin that performed originally.
        /// </summary>
        /// <param name="storedValueModuleData">The stored value module data object.</param>
        /// <param name="storedValueHandler">The stored value function module data handler which provides access to the pos iteration functionality.</param>
        /// <param name="testNotclosedCheckAdjust">test not closed check adjust</param>
        /// <returns>The command result.</returns>
        protected static CommandResult RunVoidCommandInternal(StoredValueModuleData storedValueModuleData, StoredValueFunctions storedValueHandler, ulong testNotclosedCheckAdjust)
        {
            const string methodName = "RunVoidCommandInternal";
            CommandModuleCommonHelper.LogDebug(methodName, "Perform a void.", IsLoggingEnabled);

            // Stored value void is not allowed if the guest check is closed
            CommandResult result = storedValueHandler.TestState(testNotclosedCheckAdjust);
            if (!result.IsSuccess
                && storedValueModuleData.CurrentFunction !=
                   StoredValueFunction.AuthorizeValue)
            {
                return result;
            }

            if ((storedValueHandler.CS.GuestCheck.TF_REOPENED_CHECK)
                    && (storedValueModuleData.CurrentFunction !=
                        StoredValueFunction.AuthorizeValue))
            {
                CommandModuleCommonHelper.LogError(methodName, string.Format("Closed check void attempt denied for {0}", storedValueModuleData.CurrentFunction.ToString()), IsLoggingEnabled);
                return new CommandResult(OpsText.EErrorIds.SVInvalidForClosedCheck);
            }

            // Each original function is voided by running its reversing function through the
            // handler. Any function not listed here cannot be voided and gets the closed-check
            // error.
            switch (storedValueModuleData.CurrentFunction)
            {
                case StoredValueFunction.IncreaseValue:
                case StoredValueFunction.LinkFromAddValue:
                    return storedValueHandler.RunCommand(storedValueModuleData, StoredValueFunction.Deactivate, storedValueModuleData.ModuleName.ModuleID);
                case StoredValueFunction.ReloadValue:
                case StoredValueFunction.ReloadWithoutAuth:
                    return storedValueHandler.RunCommand(storedValueModuleData, StoredValueFunction.ReloadError, storedValueModuleData.ModuleName.ModuleID);
                case StoredValueFunction.AddValue:
                    return storedValueHandler.RunCommand(storedValueModuleData, StoredValueFunction.DecreaseValue, storedValueModuleData.ModuleName.ModuleID);
                case StoredValueFunction.RedeemValue:
                    return storedValueHandler.RunCommand(storedValueModuleData, StoredValueFunction.RefundBalance, storedValueModuleData.ModuleName.ModuleID);
                case StoredValueFunction.AuthorizeValue:
                case StoredValueFunction.PublicKeyEncrypt:
                    return storedValueHandler.RunCommand(storedValueModuleData, StoredValueFunction.RefundBalanceWithoutOwner, storedValueModuleData.ModuleName.ModuleID);
            }

            return new CommandResult(OpsText.EErrorIds.SVInvalidForClosedCheck);
        }

        /// <summary>
        /// Method to determine if the given stored value command module data object is for an offline void operation or not.
        /// </summary>
        /// <param name="storedValueModuleData">The stored value command module data object.</param>
        /// <returns>The flag value indicating whether this is an offline void or not.</returns>
        protected static bool IsVoidOperationOffline(StoredValueModuleData storedValueModuleData)
        {
            Boolean isVoidOperationOffline = false;

            if (storedValueModuleData != null)
            {
                isVoidOperationOffline = storedValueModuleData.ReprocessRequired;
            }

            return isVoidOperationOffline;           
        }

        /// <summary>
        /// Method to reset the Stored Value Card SvcAuthPending flag.
        /// </summary>
        /// <param name="data">The stored value command module data object.</param>
        /// <param name="storedValueHandler">The stored value function module data handler which provides access to the pos iteration functionality.</param>
        internal static void ResetGuestCheckStoredValueCardAuthPending(StoredValueModuleData data, StoredValueFunctions storedValueHandler)
        {
            if (data != null)
            {
                if (data.CurrentFunction == StoredValueFunction.RedeemValue || data.CurrentFunction == StoredValueFunction.RefundBalance)
                {
                    //Update
                    if ((storedValueHandler.CS.GuestCheck != null) && (storedValueHandler.CS.GuestCheck.Detail != null) &&( storedValueHandler.CS.GuestCheck.Detail.Items != null))
                    {
                        // The flag is cleared first and then set again only if some check item
                        // still carries authorization data, so it ends up true exactly when at
                        // least one such item remains.
                        storedValueHandler.CS.GuestCheck.SvcAuthPending = false;
                        // Search for Stored Value Tender Media check detail items.
                        foreach (CheckDetailItem item in storedValueHandler.CS.GuestCheck.Detail.Items)
                        {
                            // Check to see if this check detail item indeed contains a stored value tender media command module data and that it is Authorized as SingleUsePurchase
                            if (IsStoredValueAuthExtensibilityDataPresent(item))
                            {
                                storedValueHandler.CS.GuestCheck.SvcAuthPending = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Method to check if the check detail item is a stored value tender media command module data object.
        /// </summary>
        /// <param name="parentCheckDetailItem">The check detail item to search the stored value tender media extensibility data for.</param>
        /// <returns>TRUE - Extensibility Data is Present FALSE - Extensibility Data is not present</returns>
        internal static Boolean IsStoredValueAuthExtensibilityDataPresent(CheckDetailItem parentCheckDetailItem)
        {
            try
            {
                // Voided and line-voided items are skipped, so an authorization that has already
                // been voided no longer keeps the check pending.
                if (!parentCheckDetailItem.Void && !parentCheckDetailItem.LineNumVoid)
                {
                    foreach (DbExtensibilityDataDetail item in parentCheckDetailItem.ExtensibilityData)
                    {
                        if (CommandModuleCommonHelper.IsCommandModuleData(item, ExtensibilityDataName))
                        {
                            // This is a plain substring test on the serialized XML, so it depends
                            // on the serializer writing the element with exactly this name, casing
                            // and no whitespace. An item only counts when its stored function
                            // serializes as AuthorizeCard.
                            if (item.StringData.Contains("<CurrentFunction>AuthorizeCard</CurrentFunction>"))
                            {
                               return true; 
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                #region Underhood Logging

                // The log entry is written with ErrorCode.SUCCESS even though this path handles an
                // exception.
                EGatewayHandlerCommon.LogUtils.Log(ELogLevel.TRANSACTION_LOG, string.Format("StoredValueFunctions.IsStoredValueAuthExtensibilityDataPresent: Error occurred while checking for stored value auth data: {0}", ex.Message), ErrorCode.SUCCESS);

                #endregion
                // Rethrowing with "throw ex" resets the stack trace to this method, so the
                // original throw site shows only in the logged message.
                throw ex;
            }

            return false;
        }
        /// <summary>
        /// Method to display a UI error message to the patron and assigns a result code to the data object 
        /// specifying the operation did not succeed.
        /// </summary>
        /// <param name="data">The command module's data object to assign to.</param>
        /// <param name="errorMessage">The error message the command module wishes to display.</param>
        /// <param name="storedValueHandler">Reference to stored value function module object.</param>
        internal static void DisplayErrorUserInterface(StoredValueModuleData data, String errorMessage, StoredValueFunctions storedValueHandler)
        {
            if (data != null)
            {
                if (!String.IsNullOrEmpty(errorMessage))
                {
                    if (!IsSilentModeEnabled(data))
                    {
                        storedValueHandler.OP.ShowError(errorMessage);
                    }
                    // Once an error has been reported, the result code is set to success so the
                    // caller's flow continues. In silent mode the message is not displayed at all.
                    SetUserInputConfirmationValue(data, EResultCode.RESULT_SUCCESS);
                }
                else
                {
                    // When there is no message text or no data object, a generic failure message
                    // is shown even in silent mode.
                    storedValueHandler.OP.ShowError(OpsText.ECommandErrorsIds.StoredValueOperationFailed);
                }
            }
            else
            {
                storedValueHandler.OP.ShowError(OpsText.ECommandErrorsIds.StoredValueOperationFailed);
            }
        }

        /// <summary>
        /// Method to modify the data object's ops processing related items, and then send the information to Ops.
        /// </summary>
        /// <param name="data">The data object written for SubsPlugins</param>
        /// <param name="storedValueHandler">The storedValueHandler object to manage POS state</param>
        /// <returns>Success flag.  TRUE = Ops processing accomplished successfully.  FALSE = Ops processing failed.</returns>
        internal static Boolean PerformOpsCheckDetailProcessing(StoredValueModuleData data, StoredValueFunctions storedValueHandler)
        {
            CommandModuleCommonHelper.LogDebug("PerformOpsCheckDetailProcessing", "Perform Ops check detail processing.", IsLoggingEnabled);
            Boolean isSuccessful = AddExtensibilityDataToCheckDetail(data, storedValueHandler);
            // The pending flag is recalculated even when adding the data failed, so it reflects
            // whatever authorization data is actually on the check.
            ResetGuestCheckStoredValueCardAuthPending(data, storedValueHandler);
            return isSuccessful;
        }

        /// <summary>
        /// Add the extensibility data to the check detail.
        /// </summary>
        /// <param name="data">The command module data object containing information about how to interface with the check detail and also containing the command module extensibility data to be added.</param>
        /// <param name="storedValueHandler">The stored value function check handler.</param>
        /// <returns>True if the data was successfully added to the check detail.</returns>
        protected static Boolean AddExtensibilityDataToCheckDetail(StoredValueModuleData data, StoredValueFunctions storedValueHandler)
        {
            const String methodName = "AddExtensibilityDataToCheckDetail";

            // Assume that the add operation will be unsuccessful.
            Boolean isAddSuccessful = false;
            // Creation failures are logged inside the factory method, which returns null, so this
            // method only has to check for null.
            CheckDetailItemModifierUtilityData<StoredValueModuleData> checkDetailItemModifierUtilityData = CreateCheckDetailItemModifierUtilityData(data, storedValueHandler);

            if (checkDetailItemModifierUtilityData != null)
            {
                if (CheckDetailItemModifierUtility.AddExtensibilityDataToCheckDetail(checkDetailItemModifierUtilityData))
                {
                    isAddSuccessful = true;
                }
                else
                {
                    InterpretCheckModifierUtilityError(data, checkDetailItemModifierUtilityData);
                }
            }
            else
            {
                CommandModuleCommonHelper.LogError(methodName, "Aborting operation because the CheckDetailItemModifierUtilityData object could not be created.", IsLoggingEnabled);
            }
          
            return isAddSuccessful;
        }

        /// <summary>
        /// Method to update the command module data object based upon the check detail item modifier utility data processing result.
        /// </summary>
        /// <param name="data">The command module data object to update based upon the check detail item modifier utility error.</param>
        /// <param name="checkDetailItemModifierUtilityData">The check detail item modifier utility data object.</param>
        protected static void InterpretCheckModifierUtilityError(StoredValueModuleData data, CheckDetailItemModifierUtilityData<StoredValueModuleData> checkDetailItemModifierUtilityData)
        {
            string checkDetailItemModifierUtilityError = string.Format("Error occurred while attempting to add extensibility data to the check.");
            // The utility's own error text replaces the generic message whenever it supplies one.
            if (!String.IsNullOrEmpty(checkDetailItemModifierUtilityData.CheckDetailItemModifierUtilityError))
            {
                checkDetailItemModifierUtilityError = checkDetailItemModifierUtilityData.CheckDetailItemModifierUtilityError;
            }
            
            CommandModuleCommonHelper.SetOpsProcessingError("InterpretCheckModifierUtilityError", checkDetailItemModifierUtilityError, IsLoggingEnabled);

            // Only posting-privilege failures are turned into a LastError on the data object.
            // Other utility errors are logged but leave LastError unchanged.
            switch (checkDetailItemModifierUtilityData.UtilityProcessingError)
            {
                case CheckDetailItemModifierUtility.ProcessingErrorEnum.ServiceChargePostingPrivilegeFailure:
                    data.LastError = new CommandModuleException(CommandModuleError.SvcChargePostingFailure, checkDetailItemModifierUtilityData.CheckDetailItemModifierUtilityError);
                    break;
                case CheckDetailItemModifierUtility.ProcessingErrorEnum.DiscountPostingPrivilegeFailure:
                    data.LastError = new CommandModuleException(CommandModuleError.DiscountPostingFailure, checkDetailItemModifierUtilityData.CheckDetailItemModifierUtilityError);
                    break;
                case CheckDetailItemModifierUtility.ProcessingErrorEnum.PaymentPostingPrivilegeFailure:
                    data.LastError = new CommandModuleException(CommandModuleError.PaymentPostingFailure, checkDetailItemModifierUtilityData.CheckDetailItemModifierUtilityError);
                    break;
                default:
                    // No action for the remaining processing errors.
                    break;
            }
        }

        /// <summary>
        /// Method to create a CheckDetailItemModifierUtilityData<StoredValueModuleData> object is the data structure used by the Utility
        /// to create, modify, or configure check detail items.
        /// </summary>
        /// <param name="data">The command module data object. It contains the command module ops instructions.</param>
        /// <param name="storedValueHandler">The stored value function module handler. It provides access to the POS/OPS interface methods and membebers.</param>
        /// <returns>The CheckDetailItemModifierUtilityData<StoredValueModuleData> object to be used by the CheckDetailItemModifierUtility class.</returns>
        protected static CheckDetailItemModifierUtilityData<StoredValueModuleData> CreateCheckDetailItemModifierUtilityData(StoredValueModuleData data, StoredValueFunctions storedValueHandler)
        {
            StoredValueCheckDetailItemModifierUtilityData checkDetailItemModifierUtilityData = null;
            try
            {
                checkDetailItemModifierUtilityData = new StoredValueCheckDetailItemModifierUtilityData(storedValueHandler, data);
            }
            catch (Exception ex)
            {
                CommandModuleCommonHelper.SetOpsProcessingError("CreateCheckDetailItemModifierUtilityData", string.Format("An error occurred while attempting to create the StoredValueCheckDetailItemModifierUtilityData object: {0}", ex.Message), IsLoggingEnabled);
            }
            return checkDetailItemModifierUtilityData;
        }
        
        /// <summary>
        /// Method to create a CheckDetailItemModifierUtilityData<StoredValueModuleData> item for each check detail item collection contained in the CommandModuleData item.
        /// </summary>
        protected static List<CheckDetailItemModifierUtilityData<StoredValueModuleData>> CreateCheckDetailPosItemsModifierUtilityData(StoredValueModuleData data)
        {
            // Every caller gets null back from this method.
            return null;
        }
    }
}
