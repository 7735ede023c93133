/*
 * Attaches an extensibility data detail to a guest check, either by firing an ops command (service
 * charge, discount or payment) and attaching the data to the item that command posts, or by adding
 * the data to the check directly. The static AddExtensibilityDataToCheckDetail builds an instance,
 * and its constructor runs a chain of initialization steps that throws if any step fails. The
 * entry point then calls PerformCheckProcessing. During processing, OnParentDetailChanged listens
 * to the check's ParentDetailChangedEvent and sets _extensibilityDataAdded once the data is
 * attached, and PerformCheckProcessing reads that flag after the command returns to decide whether
 * to print a voucher and sort the check. Errors are kept in ErrorMessage and ProcessingError and
 * handed back to the input data object through SetCheckDetailItemModifierUtilityError.
 */
using System;
using System.Text;
using System.Globalization;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Common.Classes;
using Elmetor.Ops;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Printing;

namespace Elmetor.Ops.CommandHandlers
{
    // This helper class has been created to assist with modifying check detail in the context of
    // a service charge or discount that has a tender item associated with it. Currently, there is not
    // enough convenuity in the API to achieve this goal!
    // This current implementation provides the basic functionality required to make the changes
    // in a fully robust fashion. Hopefully, this will not needed to be done once the proper changes
    // are made to the API or ops.

    internal class CheckDetailItemModifierUtility
    {
        // Propertie and logic to know the what type of check item processing needs to be done.
        public enum CheckProcessingEnum
        {
            /// <summary>
            /// Rejected by both InitializeExpectedCheckDetailType and InitializeOpsCommand, so
            /// constructing with this mode always throws.
            /// </summary>
            None,
            /// <summary>
            /// ServiceCharge, Discount and Payment each build an OpsCommand and go through
            /// PerformOpsProcessing; the data is attached in the POST event of the item the command
            /// adds.
            /// </summary>
            ServiceCharge,
            Discount,
            Payment,
            /// <summary>
            /// This mode and AddOfflineAutoVoidData build no OpsCommand and expect an Extensibility
            /// detail type; they go through DirectlyAppendExtensibilityDataToCheckDetail.
            /// </summary>
            AddExtensibilityDataDirectly, // Bypass all Ops processing and just add the extensibility data detail to the check.
            /// <summary>
            /// Same path as AddExtensibilityDataDirectly, but
            /// SetupExtensibilityDatalDetailDisplayName gives the detail hidden print option bits
            /// and the fixed name "Auto Voided Item.".
            /// </summary>
            AddOfflineAutoVoidData
        }

        /// <summary>
        /// InitializationError is set by SetInitializationError, and the three posting privilege
        /// values are set by PerformOpsProcessing when the command result is cancelled, one per
        /// command mode.
        /// </summary>
        public enum ProcessingErrorEnum
        {
            None,
            Unknown,
            InitializationError,
            ServiceChargePostingPrivilegeFailure,
            DiscountPostingPrivilegeFailure,
            PaymentPostingPrivilegeFailure
        }

        /// <summary>
        /// A voucher printer id equal to this value makes IsPrinterConfigured return false, and the
        /// voucher is then skipped.
        /// </summary>
        private const int PrinterNotConfiguredValue = 0;
        /// <summary>
        /// This value and Reprint are passed unchanged as the tip line and reprint flags of
        /// VoucherPrinting.Print.
        /// </summary>
        private const bool PrintTipLine = true;
        private const bool Reprint = false;
        private const string FloatingPointFormat = "F";
        /// <summary>
        /// Print option bit strings used by SetupExtensibilityDatalDetailDisplayName: "1" for
        /// ordinary direct adds and a single space for offline auto void data.
        /// </summary>
        private const string ShowExtensibilityDisplayName = "1";
        private const string HideExtensibilityDisplayName = " ";
        /// <summary>
        /// Fallback display name when the input's ExtensibilityDisplayName is null or empty.
        /// </summary>
        private const string DefaultParentExtensibilityDisplayName = "Custom Extensibilty Display Name.";

        /// <summary>
        /// Aliases assigned to _expectedCheckDetailType so that the event handler can compare
        /// against a fixed DtlType.
        /// </summary>
        private const DtlType DetailType_ServiceCharge = DtlType.ServiceCharge;
        private const DtlType DetailType_MenuItem = DtlType.MenuItem;
        private const DtlType DetailType_Discount = DtlType.Discount;
        private const DtlType DetailType_Tender = DtlType.Tender;
        private const DtlType DetailType_Extensibility = DtlType.Extensibility;

        /// <summary>
        /// Reset in Initialize and set true only in OnParentDetailChanged, after AddExtensibility
        /// returns an item. It stops a second Post event from attaching the data twice, decides in
        /// PerformCheckProcessing whether the voucher is printed and the check sorted, and gates
        /// the payment fix.
        /// </summary>
        protected bool _extensibilityDataAdded = false;

        /// <summary>
        /// Assigned only after every null check in InitializeCheckDetailItemModifierData passes, so
        /// while it is null the error setters skip the callback to the data object.
        /// </summary>
        protected CheckDetailItemModifierUtilityDataBase _checkDetailItemModifierData;
        /// <summary>
        /// Built once during initialization from the converter data. The event handler attaches
        /// this same instance to the posted item, and the payment fix adds it again. The direct-add
        /// path does not use it and instead builds a separate detail in
        /// SetupExtensibilityDatalDetailDisplayName.
        /// </summary>
        protected DbExtensibilityDataDetail _dbExtensibilityDataDetail;
        /// <summary>
        /// Every item raised by ParentDetailChangedEvent is compared with this type, and items of
        /// any other type are ignored by the handler.
        /// </summary>
        private DtlType _expectedCheckDetailType;
        /// <summary>
        /// Stays null for the two direct-add modes, because only PerformOpsProcessing uses it.
        /// </summary>
        private OpsCommand _opsCommand;

        private string _errorMessage;
        private ProcessingErrorEnum _processingError;
        /// <summary>
        /// Set before the initialization chain so its errors are logged; it stays false when the
        /// input is null.
        /// </summary>
        private bool _isLoggingEnabled;

        /// <summary>
        /// Logging is set up first so that failures inside Initialize can be logged. When any step
        /// fails, the reason is already in ErrorMessage, and the thrown exception only carries a
        /// text from the ops text table.
        /// </summary>
        protected CheckDetailItemModifierUtility(CheckDetailItemModifierUtilityDataBase checkDetailItemModifierData)
        {
            InitializeLogging(checkDetailItemModifierData);

            if (!Initialize(checkDetailItemModifierData))
            {
                throw new Exception(checkDetailItemModifierData.OpsContext.OpsProcessor.Text.GetString(Elmetor.Ops.OpsText.ECommandErrorsIds.CheckWasConflictingEditedByAnother));
            }
        }

        /// <summary>
        /// Returns true only when the instance's PerformCheckProcessing returns true. A failed
        /// initialization throws from the constructor and lands in the catch, so the result is
        /// false. The instance is not kept, so callers learn the reason only through the callback
        /// on the data object.
        /// </summary>
        internal static bool AddExtensibilityDataToCheckDetail(CheckDetailItemModifierUtilityDataBase checkDetailItemModifierData)
        {
            string methodName = "CheckDetailItemModifier.AddExtensibilityDataToCheckDetail";

            // Writes through LogUtils directly, so this line and the catch's error line are logged
            // even when IsLoggingEnabled is false.
            Elmetor.EGatewayHandlerCommon.LogUtils.Log(Elmetor.LES.EGateway.ELogLevel.ELOG_DEBUG, "" + methodName + " Attempt to add extensiblity data to check detail.");

            bool operationSucceeded = false;

            try
            {
                operationSucceeded = (new CheckDetailItemModifierUtility(checkDetailItemModifierData)).PerformCheckProcessing();
            }
            catch (Exception exception)
            {
                string errorString = String.Format("{0}: Error occurred: {1}", methodName, exception.Message);
                Elmetor.EGatewayHandlerCommon.LogUtils.Log(Elmetor.LES.EGateway.ELogLevel.ELOG_ERROR, errorString);
            }

            return operationSucceeded;
        }

        /// <summary>
        /// The order matters: the later steps dereference _checkDetailItemModifierData, which only
        /// the first step sets, and the expected type is fixed before the command is built. Because
        /// &amp;&amp; short-circuits, the first failing step ends the chain and its error message
        /// is the one that stays.
        /// </summary>
        private bool Initialize(CheckDetailItemModifierUtilityDataBase checkDetailItemModifierData)
        {
            _extensibilityDataAdded = false;

            if (InitializeCheckDetailItemModifierData(checkDetailItemModifierData) &&
                InitializeDbExtensibilityDataDetail() &&
                InitializeExpectedCheckDetailType() &&
                InitializeOpsCommand() &&
                InitializeVoucherPrinting())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// With a null input, _isLoggingEnabled keeps its default false, so the null reported by
        /// the next step is not logged.
        /// </summary>
        private void InitializeLogging(CheckDetailItemModifierUtilityDataBase checkDetailItemModifierData)
        {
            if (checkDetailItemModifierData != null)
            {
                _isLoggingEnabled = checkDetailItemModifierData.IsLoggingEnabled;
            }
        }

        // Confirm and retain the given check detail item modifier data is valid.
        private bool InitializeCheckDetailItemModifierData(CheckDetailItemModifierUtilityDataBase checkDetailItemModifierData)
        {
            // The checks run in order: the input itself, the converter data, OpsContext,
            // GuestCheck, OpsProcessor, then DataStoreClient, and the first null found is
            // reported. CheckSession and VoucherData are not checked here; SortCheckDetail and
            // PrintVoucher use them inside try blocks.
            string methodName = "InitializeCheckDetailItemModifierData";
            LogDebug(methodName, "Begin initialization of CheckDetailItemModifierData.");

            bool initializationSucceeded = false;

            if (checkDetailItemModifierData != null)
            {
                if (checkDetailItemModifierData.ExtensibilityDataDetailConverterData != null)
                {
                    if (checkDetailItemModifierData.OpsContext != null)
                    {
                        if (checkDetailItemModifierData.GuestCheck != null)
                        {
                            if (checkDetailItemModifierData.OpsProcessor != null)
                            {
                                if (checkDetailItemModifierData.DataStoreClient != null)
                                {
                                    _checkDetailItemModifierData = checkDetailItemModifierData;

                                    initializationSucceeded = true;
                                }
                                else
                                {
                                    SetInitializationError(methodName, "DataStore client is null.");
                                }
                            }
                            else
                            {
                                SetInitializationError(methodName, "OpsProcessor is null.");
                            }
                        }
                        else
                        {
                            SetInitializationError(methodName, "Guest check is null.");
                        }
                    }
                    else
                    {
                        SetInitializationError(methodName, "OpsContext is null.");
                    }
                }
                else
                {
                    SetInitializationError(methodName, "The ExtensibilityDataDetailConverterData is null.");
                }
            }
            else
            {
                SetInitializationError(methodName, "The given checkDetailItemModifierData is null.");
            }

            return initializationSucceeded;
        }

        // Determine the expected check detail type to be added to the check.
        private bool InitializeExpectedCheckDetailType()
        {
            string methodName = "InitializeExpectedCheckDetailType";
            LogDebug(methodName, "Determine expected check detail type to be added.");

            bool initializationSucceeded = false;
            const string OpsCommandNotHandledByThisClass = "CheckDetailItemModifier will not handle OpsCommandType.{0}";

            // Maps the mode to the DtlType the event handler must see: Payment to Tender, Discount
            // to Discount, ServiceCharge to ServiceCharge, and both direct modes to Extensibility.
            // None falls to the default and fails.
            switch (_checkDetailItemModifierData.OpsCommandTypeToProcess)
            {
                case CheckProcessingEnum.Payment:
                    {
                        _expectedCheckDetailType = DetailType_Tender;
                        initializationSucceeded = true;
                    }
                    break;
                case CheckProcessingEnum.Discount:
                    {
                        _expectedCheckDetailType = DetailType_Discount;
                        initializationSucceeded = true;
                    }
                    break;
                case CheckProcessingEnum.ServiceCharge:
                    {
                        _expectedCheckDetailType = DetailType_ServiceCharge;
                        initializationSucceeded = true;
                    }
                    break;
                case CheckProcessingEnum.AddExtensibilityDataDirectly:
                case CheckProcessingEnum.AddOfflineAutoVoidData:
                    {
                        _expectedCheckDetailType = DetailType_Extensibility;
                        initializationSucceeded = true;
                    }
                    break;
                default:
                    {
                        SetInitializationError(methodName, String.Format(OpsCommandNotHandledByThisClass, _checkDetailItemModifierData.OpsCommandTypeToProcess.ToString()));
                    }
                    break;
            }

            return initializationSucceeded;
        }


        // Confirm that check voucher printing has valid data.
        private bool InitializeVoucherPrinting()
        {
            string methodName = "InitializeVoucherPrinting";
            LogDebug(methodName, "Initialize data for voucher printing.");

            bool printerState = true;

            // VoucherData is required only when voucher printing is enabled; with printing
            // disabled, a null voucher passes.
            if (_checkDetailItemModifierData.IsVoucherPrintingEnabled == true && _checkDetailItemModifierData.VoucherData == null)
            {
                SetInitializationError(methodName, "Check voucher printing is enabled but the given VoucherData object is null.");
                printerState = false;
            }

            return printerState;
        }

        // Create the check extensibility data detail item that will be added to the check.
        private bool InitializeDbExtensibilityDataDetail()
        {
            string methodName = "InitializeDbExtensibilityDataDetail";
            LogDebug(methodName, "Initialize extensibility data.");

            bool initializationSucceeded = false;

            if (_checkDetailItemModifierData.ExtensibilityDataDetailConverterData != null)
            {
                // The utility signals failure with null and may leave a message in
                // DbExtensibilityDataDetailUtilityError, which the error branch below prefers over
                // the generic text.
                _dbExtensibilityDataDetail = DbExtensibilityDetailUtility.CreateDbExtensibilityDataDetail(_checkDetailItemModifierData.ExtensibilityDataDetailConverterData);

                if (_dbExtensibilityDataDetail != null)
                {
                    initializationSucceeded = true;
                }
                else
                {
                    if (!String.IsNullOrEmpty(_checkDetailItemModifierData.ExtensibilityDataDetailConverterData.DbExtensibilityDataDetailUtilityError))
                    {
                        SetInitializationError(methodName, String.Format("An error occurred while attempting to create the extensibility data: {0}", _checkDetailItemModifierData.ExtensibilityDataDetailConverterData.DbExtensibilityDataDetailUtilityError));
                    }
                    else
                    {
                        SetInitializationError(methodName, "Failed to successfully create the extensibility data object.");
                    }
                }
            }
            else
            {
                SetInitializationError(methodName, "Cannot create the DbExtensibilityDataDetail object because the given ExtensibilityDataDetailConverterData is null.");
            }

            return initializationSucceeded;
        }

        // Create the OpsCommand that will be used to add the check detail item to the check.
        private bool InitializeOpsCommand()
        {
            string methodName = "InitializeOpsCommand";
            LogDebug(methodName, "Attempt to create the OpsCommand.");

            bool initializationSucceeded = false;

            // Only the three command modes build an OpsCommand. The direct modes succeed with
            // _opsCommand left null, and None fails like any unknown value.
            switch (_checkDetailItemModifierData.OpsCommandTypeToProcess)
            {
                case CheckProcessingEnum.ServiceCharge:
                    {
                        initializationSucceeded = InitializeOpsCommandForServiceCharge();
                    }
                    break;
                case CheckProcessingEnum.Discount:
                    {
                        initializationSucceeded = InitializeOpsCommandForDiscount();
                    }
                    break;
                case CheckProcessingEnum.Payment:
                    {
                        initializationSucceeded = InitializeOpsCommandForPayment();
                    }
                    break;
                case CheckProcessingEnum.AddExtensibilityDataDirectly:
                case CheckProcessingEnum.AddOfflineAutoVoidData:
                    {
                        initializationSucceeded = true;
                    }
                    break;
                case CheckProcessingEnum.None:
                    {
                        SetInitializationError(methodName, String.Format("CheckDetailItemModifier does not handle OpsCommandType {0}", _checkDetailItemModifierData.OpsCommandTypeToProcess.ToString()));
                    }
                    break;
                default:
                    {
                        SetInitializationError(methodName, String.Format("CheckDetailItemModifier does not handle OpsCommandType {0}", _checkDetailItemModifierData.OpsCommandTypeToProcess.ToString()));
                    }
                    break;
            }

            return initializationSucceeded;
        }

        private bool InitializeOpsCommandForServiceCharge()
        {
            string methodName = "InitializeOpsCommandForServiceCharge";
            LogDebug(methodName, "Attempt to create the OpsCommand for a service charge.");

            bool initializationSucceeded = false;

            // The number must name an existing service charge in the data store. The amount is
            // formatted with two decimals in invariant culture and then localized, so 12.5 becomes
            // "12.50", or "12,50" when the decimal separator is a comma.
            if (IsValidServiceCharge(_checkDetailItemModifierData.OpsCommandNumber))
            {
                OpsCommand opsCommand = new OpsCommand(OpsCommandType.ServiceCharge);
                opsCommand.Number = _checkDetailItemModifierData.OpsCommandNumber;
                opsCommand.Text = ConvertToLocalizedCurrency(_checkDetailItemModifierData.OpsCommandAmount.ToString("0.00", CultureInfo.InvariantCulture));

                if (opsCommand != null)
                {
                    _opsCommand = opsCommand;
                    initializationSucceeded = true;
                }
                else
                {
                    SetInitializationError(methodName, "Could not create the ops command object.");
                }
            }
            else
            {
                // IsValidServiceCharge has already recorded the initialization error, so this only
                // adds a debug line.
                LogDebug(methodName, String.Format("{0} is an invalid service charge number.", _checkDetailItemModifierData.OpsCommandNumber));
            }

            return initializationSucceeded;
        }

        // Determine if the given ops command number is a valid service charge number.
        private bool IsValidServiceCharge(int opsCommandNumber)
        {
            string methodName = "IsValidServiceCharge";
            LogDebug(methodName, "Validate the ops command number for service charge.");

            bool isValid = false;

            try
            {
                // Numbers of zero or below are rejected without a data store lookup. An exception
                // from the lookup is caught and recorded, so validation returns false instead of
                // throwing out of the constructor chain.
                if (opsCommandNumber > 0)
                {
                    if (_checkDetailItemModifierData.DataStoreClient != null)
                    {
                        DbServiceCharge serviceCharge = _checkDetailItemModifierData.DataStoreClient.ReadServiceChargeByNum(opsCommandNumber);

                        if (serviceCharge != null)
                        {
                            isValid = true;
                        }
                        else
                        {
                            SetInitializationError(methodName, String.Format("{0} is an invalid service charge item number.", _checkDetailItemModifierData.OpsCommandNumber));
                        }
                    }
                    else
                    {
                        SetInitializationError(methodName, "The DataStore client is null.");
                    }
                }
                else
                {
                    SetInitializationError(methodName, String.Format("{0} is an invalid service charge item number.", _checkDetailItemModifierData.OpsCommandNumber));
                }
            }
            catch (Exception exception)
            {
                SetInitializationError(methodName, String.Format("Error occurred during validation: {0}", exception.Message));
            }

            return isValid;
        }

        private bool InitializeOpsCommandForDiscount()
        {
            string methodName = "InitializeOpsCommandForDiscount";
            LogDebug(methodName, "Attempt to create the OpsCommand for a discount.");

            bool initializationSucceeded = false;

            // Same as the service charge path, except the number is looked up as a discount and
            // the command type is Discount.
            if (IsValidDiscount(_checkDetailItemModifierData.OpsCommandNumber))
            {
                OpsCommand opsCommand = new OpsCommand(OpsCommandType.Discount);
                opsCommand.Number = _checkDetailItemModifierData.OpsCommandNumber;
                opsCommand.Text = ConvertToLocalizedCurrency(_checkDetailItemModifierData.OpsCommandAmount.ToString("0.00", CultureInfo.InvariantCulture));

                if (opsCommand != null)
                {
                    _opsCommand = opsCommand;
                    initializationSucceeded = true;
                }
                else
                {
                    SetInitializationError(methodName, "Could not create the ops command object.");
                }
            }
            else
            {
                LogDebug(methodName, String.Format("{0} is an invalid discount number.", _checkDetailItemModifierData.OpsCommandNumber));
            }

            return initializationSucceeded;
        }

        // Determine if the given ops command number is a valid discount number.
        private bool IsValidDiscount(int opsCommandNumber)
        {
            string methodName = "IsValidDiscount";
            LogDebug(methodName, "Validate the ops command number for discount.");

            bool isValid = false;

            try
            {
                if (opsCommandNumber > 0)
                {
                    // DataStoreClient is known to be non-null here because
                    // InitializeCheckDetailItemModifierData required it before this step could
                    // run.
                    DbDiscount discount = _checkDetailItemModifierData.DataStoreClient.ReadDiscountByNum(opsCommandNumber);

                    if (discount != null)
                    {
                        isValid = true;
                    }
                    else
                    {
                        SetInitializationError(methodName, String.Format("{0} is an invalid discount item number.", _checkDetailItemModifierData.OpsCommandNumber));
                    }
                }
                else
                {
                    SetInitializationError(methodName, String.Format("{0} is an invalid discount item number.", _checkDetailItemModifierData.OpsCommandNumber));
                }
            }
            catch (Exception exception)
            {
                SetInitializationError(methodName, String.Format("Error occurred during validation: {0}", exception.Message));
            }

            return isValid;
        }

        private bool InitializeOpsCommandForPayment()
        {
            string methodName = "InitializeOpsCommandForPayment";
            LogDebug(methodName, "Attempt to create the OpsCommand for a payment.");

            bool initializationSucceeded = false;

            // The tender must exist and be of payment type before the module name is checked. The
            // non-empty module name is passed as the command's Arguments.
            if (IsValidPaymentTender(_checkDetailItemModifierData.OpsCommandNumber))
            {
                if (IsValidPaymentModule())
                {
                    OpsCommand opsCommand = new OpsCommand(OpsCommandType.Payment);
                    opsCommand.Number = _checkDetailItemModifierData.OpsCommandNumber;
                    opsCommand.Text = ConvertToLocalizedCurrency(_checkDetailItemModifierData.OpsCommandAmount.ToString("0.00", CultureInfo.InvariantCulture));
                    opsCommand.Arguments = _checkDetailItemModifierData.OpsCommandPaymentModule;

                    if (opsCommand != null)
                    {
                        _opsCommand = opsCommand;
                        initializationSucceeded = true;
                    }
                    else
                    {
                        SetInitializationError(methodName, "Could not create the ops command object.");
                    }
                }
                else
                {
                    SetInitializationError(methodName, "The payment module name given is null.");
                }
            }
            else
            {
                LogDebug(methodName, String.Format("{0} is an invalid payment number.", _checkDetailItemModifierData.OpsCommandNumber));
            }

            return initializationSucceeded;
        }

        private bool IsValidPaymentModule()
        {
            bool isValid = false;

            if (!String.IsNullOrEmpty(_checkDetailItemModifierData.OpsCommandPaymentModule))
            {
                isValid = true;
            }

            return isValid;
        }

        // Determine if the given ops command number is a valid payment number.
        private bool IsValidPaymentTender(int opsCommandNumber)
        {
            string methodName = "IsValidPaymentTender";
            LogDebug(methodName, "Validate the ops command number for payment.");

            bool isValid = false;

            try
            {
                if (opsCommandNumber > 0)
                {
                    DbTenderMedia tenderMedia = _checkDetailItemModifierData.DataStoreClient.ReadTenderMediaByNum(opsCommandNumber);

                    if (tenderMedia != null)
                    {
                        // A tender media record that exists but has any other TendMedType is
                        // rejected.
                        if (tenderMedia.TendMedType == TenderTypes.Payment)
                        {
                            isValid = true;
                        }
                        else
                        {
                            SetInitializationError(methodName, "The DbTenderMedia type is not a PaymentType.");
                        }
                    }
                    else
                    {
                        SetInitializationError(methodName, String.Format("{0} is an invalid tender media item number.", _checkDetailItemModifierData.OpsCommandNumber));
                    }
                }
                else
                {
                    SetInitializationError(methodName, String.Format("{0} is an invalid tender media item number.", _checkDetailItemModifierData.OpsCommandNumber));
                }
            }
            catch (Exception exception)
            {
                SetInitializationError(methodName, String.Format("Error occurred during validation: {0}", exception.Message));
            }

            return isValid;
        }

        /// <summary>
        /// Holds the reason from the most recent SetInitializationError or SetProcessingError call;
        /// each later call overwrites it.
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            protected set { _errorMessage = value; }
        }

        /// <summary>
        /// Records the reason, marks the error as an initialization error, and passes this instance
        /// to the data object so it can read ErrorMessage and ProcessingError. It then logs the
        /// reason.
        /// </summary>
        private void SetInitializationError(string methodName, string reason)
        {
            ErrorMessage = reason;
            ProcessingError = ProcessingErrorEnum.InitializationError;

            if (_checkDetailItemModifierData != null)
            {
                _checkDetailItemModifierData.SetCheckDetailItemModifierUtilityError(this);
            }

            LogError(methodName, reason);
        }

        // Perform the check processing which consists of firing the ops command to add the specified check detail item
        // to the check. Then within the POST event validate that the correct check detail item has been added and performing
        // any status updating that is required before adding the related check extensibility data detail item to the check item.
        // Afterwards print the voucher and sort the check detail.
        protected virtual bool PerformCheckProcessing()
        {
            // Success needs both a successful operation and the _extensibilityDataAdded flag set
            // by the event handler. Only then is the voucher printed, then the check sorted and
            // totals recalculated, and true returned; every other path, including a caught
            // exception, returns false. Modes other than the five listed cannot reach here,
            // because initialization rejects them.
            string methodName = "PerformCheckProcessing";
            LogDebug(methodName, "Begin ops processing.");

            bool operationSucceeded = false;

            try
            {
                if (_checkDetailItemModifierData.OpsCommandTypeToProcess == CheckProcessingEnum.Discount ||
                    _checkDetailItemModifierData.OpsCommandTypeToProcess == CheckProcessingEnum.ServiceCharge ||
                    _checkDetailItemModifierData.OpsCommandTypeToProcess == CheckProcessingEnum.Payment)
                {
                    operationSucceeded = PerformOpsProcessing();
                }
                else if (_checkDetailItemModifierData.OpsCommandTypeToProcess == CheckProcessingEnum.AddExtensibilityDataDirectly ||
                            _checkDetailItemModifierData.OpsCommandTypeToProcess == CheckProcessingEnum.AddOfflineAutoVoidData)
                {
                    operationSucceeded = DirectlyAppendExtensibilityDataToCheckDetail();
                }

                if (operationSucceeded)
                {
                    if (_extensibilityDataAdded)
                    {
                        PrintVoucher(_checkDetailItemModifierData.VoucherData);

                        SortCheckDetail();

                        LogDebug(methodName, "Successfully performed ops processing and added extensibility data to the check.");
                        return true;
                    }
                    else
                    {
                        LogError(methodName, "Check processing was successful but the extensiblity data wasn't added to the check.");
                    }
                }
                else
                {
                    // When the operation failed but the data had already been attached, this is
                    // only logged; the attached data is not removed.
                    if (_extensibilityDataAdded)
                    {
                        LogError(methodName, "Check processing failed and the extensiblity data was added to the check.");
                    }
                }
            }
            catch (Exception exception)
            {
                LogError(methodName, String.Format("An error occurred while attempting to process the check: {0}", exception.Message));
            }

            return false;
        }

        // Fire the ops command to add the desired check detail item to the check - which will result in the POST event being called.
        // Once that has occurred then perform the set up for the extensibility data detail to be added within that event.
        private bool PerformOpsProcessing()
        {
            LogDebug("PerformOpsProcessing", "Begin ops processing.");

            // Subscribing just before ProcessCommand lets OnParentDetailChanged see the events the
            // command raises, and unsubscribing right after keeps later check changes from
            // reaching the handler.
            SubscribeToCheckDetailEvents();
            CommandResult commandResult = _checkDetailItemModifierData.OpsProcessor.ProcessCommand(_opsCommand);
            UnsubscribeFromCheckDetailEvents();

            // A cancelled result is recorded as the posting privilege failure for the current
            // mode. The returned value is still IsSuccess, and the error is only reported through
            // the callback.
            if (commandResult.IsCancelled == true)
            {
                switch (_checkDetailItemModifierData.OpsCommandTypeToProcess)
                {
                    case CheckProcessingEnum.ServiceCharge:
                        {
                            SetProcessingError("PerformOpsProcessing", String.Format("Posting privilege validation has failed for {0}", _checkDetailItemModifierData.OpsCommandTypeToProcess.ToString()), ProcessingErrorEnum.ServiceChargePostingPrivilegeFailure);
                        }
                        break;
                    case CheckProcessingEnum.Discount:
                        {
                            SetProcessingError("PerformOpsProcessing", String.Format("Posting privilege validation has failed for {0}", _checkDetailItemModifierData.OpsCommandTypeToProcess.ToString()), ProcessingErrorEnum.DiscountPostingPrivilegeFailure);
                        }
                        break;
                    case CheckProcessingEnum.Payment:
                        {
                            SetProcessingError("PerformOpsProcessing", String.Format("Posting privilege validation has failed for {0}", _checkDetailItemModifierData.OpsCommandTypeToProcess.ToString()), ProcessingErrorEnum.PaymentPostingPrivilegeFailure);
                        }
                        break;
                    default:
                        break;
                }
            }

            return commandResult.IsSuccess;
        }

        private bool DirectlyAppendExtensibilityDataToCheckDetail()
        {
            LogDebug("DirectlyAppendExtensibilityDataToCheckDetail", "Attempt to add the extensibility data detail to the check directly.");

            // Subscribed here as well, so an event raised by AddNewExtensibilityData for an
            // Extensibility item reaches OnParentDetailChanged. Only that handler sets
            // _extensibilityDataAdded, which PerformCheckProcessing requires.
            SubscribeToCheckDetailEvents();

            DbExtensibilityDataDetail dbExtensibilityDataDetail = SetupExtensibilityDatalDetailDisplayName();

            // Adds a freshly built detail with a null parent. Success here means only that an item
            // came back; attaching _dbExtensibilityDataDetail is left to the event handler.
            CheckDetailItem newCheckDetailItem = _checkDetailItemModifierData.GuestCheck.AddNewExtensibilityData(null, dbExtensibilityDataDetail);

            UnsubscribeFromCheckDetailEvents();

            if (newCheckDetailItem != null)
            {
                return true;
            }

            return false;
        }

        public ProcessingErrorEnum ProcessingError
        {
            get { return _processingError; }
            protected set { _processingError = value; }
        }

        /// <summary>
        /// Same as SetInitializationError, except the caller chooses the error kind.
        /// </summary>
        private void SetProcessingError(string methodName, string reason, ProcessingErrorEnum processingError)
        {
            ErrorMessage = reason;
            ProcessingError = processingError;

            if (_checkDetailItemModifierData != null)
            {
                _checkDetailItemModifierData.SetCheckDetailItemModifierUtilityError(this);
            }

            LogError(methodName, reason);
        }

        // Establish subscription to the check detail events.
        private void SubscribeToCheckDetailEvents()
        {
            LogDebug("SubscribeToCheckDetailEvents", "Attempt to subscribe to check detail events.");
            // Removing with a new delegate at the unsubscribe step works because delegates with
            // the same target and method compare equal, so that handler is detached.
            _checkDetailItemModifierData.GuestCheck.Detail.ParentDetailChangedEvent += new EventHandler<ParentDetailChangedEventArgs>(OnParentDetailChanged);
        }

        // Remove subscription to the check detail events.
        private void UnsubscribeFromCheckDetailEvents()
        {
            LogDebug("UnsubscribeFromCheckDetailEvents", "Attempt to unsubscribe from check detail events.");
            _checkDetailItemModifierData.GuestCheck.Detail.ParentDetailChangedEvent -= new EventHandler<ParentDetailChangedEventArgs>(OnParentDetailChanged);
        }

        // The POST event on the check detail item resulting from the fired opscommand.
        // Here the check detail item is validated, updated as needed, and extensibility data 
        // is created and added.
        protected virtual void OnParentDetailChanged(object sender, ParentDetailChangedEventArgs parentDetailChangedEventArgs)
        {
            // Items of the wrong type are logged and ignored. On Post, the data object's
            // PerformPostOpsProcessingTasks decides whether to go on, and the flag is set only
            // when AddExtensibility returns an item, so later Posts are skipped. On Cancel, the
            // payment fix runs.
            string methodName = "OnParentDetailChanged";
            LogDebug(methodName, "The parent check detail changed event has been fired.");

            if (ValidateCheckDetailItemType(parentDetailChangedEventArgs.ParentItem))
            {
                if (parentDetailChangedEventArgs.Action == ParentDetailChangedEventArgs.ActionType.Post)
                {
                    if (!_extensibilityDataAdded)
                    {
                        if (_checkDetailItemModifierData.PerformPostOpsProcessingTasks(parentDetailChangedEventArgs.ParentItem))
                        {
                            if (_checkDetailItemModifierData.GuestCheck.Detail.AddExtensibility(parentDetailChangedEventArgs.ParentItem, _dbExtensibilityDataDetail) != null)
                            {
                                _extensibilityDataAdded = true;
                            }
                        }
                    }
                }
                else if (parentDetailChangedEventArgs.Action == ParentDetailChangedEventArgs.ActionType.Cancel)
                {
                    PerformExtensibilityDetailFixForPayment(parentDetailChangedEventArgs.ParentItem);
                }
            }
        }

        // Validate that the given check detail item is of the expected check detail type.
        protected bool ValidateCheckDetailItemType(CheckDetailItem checkDetailItem)
        {
            string methodName = "ValidateCheckDetailItemType";
            LogDebug(methodName, "Validate that the given check detail item is the expected check detail type.");

            bool validationSucceeded = false;

            // Equality with the expected DtlType is the only test; no other property of the item
            // is checked.
            if (checkDetailItem.DetailType == _expectedCheckDetailType)
            {
                validationSucceeded = true;
            }
            else
            {
                LogError(methodName, String.Format("Validation failed. The expected check detail type is {0} and the given check detail type is {1}", _expectedCheckDetailType.ToString(), checkDetailItem.DetailType.ToString()));
            }

            return validationSucceeded;
        }

        // Setup the display name and print option bits for the check extensibility data detail item that will be added to the check.
        // The extensiblity data detail consists of a display name and print option bits that allow to show the name and/or the item on the printed check.
        private DbExtensibilityDataDetail SetupExtensibilityDatalDetailDisplayName()
        {
            string methodName = "SetupExtensibilityDatalDetailDisplayName";
            LogDebug(methodName, "Setup extensibility data detail display name.");

            // Built from an empty ExtensibilityDataInfo rather than the converter data. Only the
            // option bits, display name and app name are filled in.
            DbExtensibilityDataDetail dbExtensibilityDataDetail = new DbExtensibilityDataDetail(new ExtensibilityDataInfo());

            if (_checkDetailItemModifierData.OpsCommandTypeToProcess == CheckProcessingEnum.AddOfflineAutoVoidData)
            {
                dbExtensibilityDataDetail.PrintOptionBits = HideExtensibilityDisplayName;
                dbExtensibilityDataDetail.DisplayName = "Auto Voided Item.";
            }
            else
            {
                dbExtensibilityDataDetail.PrintOptionBits = ShowExtensibilityDisplayName;
                if (!String.IsNullOrEmpty(_checkDetailItemModifierData.ExtensibilityDisplayName))
                {
                    dbExtensibilityDataDetail.DisplayName = _checkDetailItemModifierData.ExtensibilityDisplayName;
                }
                else
                {
                    dbExtensibilityDataDetail.DisplayName = DefaultParentExtensibilityDisplayName;
                }
            }

            // The app name is copied from the input in both branches.
            dbExtensibilityDataDetail.ExtensibilityAppName = _checkDetailItemModifierData.ExtensibilityAppName;

            return dbExtensibilityDataDetail;
        }

        // Account for the extra Payment Amount Extensibility Data that gets added to the check when payment has posted.
        // The !Payment Tender Extensibility Data Detail satisfies how IGC 611 Extensibility Data XML is written, but
        // is saved to the database and acted upon accordingly with the removal of the !Payment Amount Extensibility Data Detail.
        protected void PerformExtensibilityDetailFixForPayment(CheckDetailItem parentCheckDetailItem)
        {
            // Runs only after the data was attached and only in Payment mode. If the parent item
            // then holds more than one extensibility entry, its list is replaced by a new list
            // holding only _dbExtensibilityDataDetail, so two entries become one.
            LogDebug("PerformExtensibilityDetailFixForPayment", "Remove extra extensibility payment data from check.");

            if (_extensibilityDataAdded)
            {
                if (_checkDetailItemModifierData.OpsCommandTypeToProcess == CheckProcessingEnum.Payment)
                {
                    if (parentCheckDetailItem.ExtensibilityData.Count > 1)
                    {
                        parentCheckDetailItem.ExtensibilityData = null;
                        parentCheckDetailItem.ExtensibilityData = new DbExtensibilityDataDetailList();
                        parentCheckDetailItem.ExtensibilityData.Add(_dbExtensibilityDataDetail);
                    }
                }
            }
        }

        private void SortCheckDetail()
        {
            string methodName = "SortCheckDetail";

            try
            {
                // Totals are recalculated after sorting. Any exception is logged and not rethrown,
                // so PerformCheckProcessing still returns true after a sort failure.
                _checkDetailItemModifierData.CheckSession.SortedDetail.SortCheckDetail(_checkDetailItemModifierData.GuestCheck, _checkDetailItemModifierData.CheckSession.RvcParm, _checkDetailItemModifierData.OpsProcessor.DataStore, _checkDetailItemModifierData.CheckSession.BaseCurrencyDp, _checkDetailItemModifierData.CheckSession.MConsolidation, _checkDetailItemModifierData.OpsProcessor.OpsNumberFormatInfo);
                _checkDetailItemModifierData.CheckSession.CalculateTotals();
            }
            catch (Exception exception)
            {
                LogError(methodName, String.Format("An error occurred while the check was being sorted: {0}", exception.Message));
            }
        }

        private void PrintVoucher(IVoucherData voucherData)
        {
            string methodName = "PrintVoucher";
            LogDebug(methodName, "Attempt to print a check voucher.");

            // Printing needs the enabled flag, non-null voucher data and a voucher printer id
            // other than zero.
            if (_checkDetailItemModifierData.IsVoucherPrintingEnabled)
            {
                if (voucherData != null)
                {
                    try
                    {
                        // Exceptions from reading the printer id, printing or journaling are
                        // caught and logged. The journal entry is written only after Print
                        // returns, and no printing outcome changes the processing result.
                        if (IsPrinterConfigured(_checkDetailItemModifierData.CheckSession.UwsDef.Printers.VoucherPrinterId().Value))
                        {
                            VoucherPrinting.Print(_checkDetailItemModifierData.CheckSession, voucherData, PrintTipLine, Reprint);
                            _checkDetailItemModifierData.OpsProcessor.Journal.LogCaVoucherJournal(_checkDetailItemModifierData.CheckSession.GuestCheck, _checkDetailItemModifierData.CheckSession.EmplSession.Employee, _checkDetailItemModifierData.VoucherData);
                        }
                        else
                        {
                            LogError(methodName, "Voucher printing is aborted because the printer is not configured.");
                        }
                    }
                    catch (Exception exception)
                    {
                        LogError(methodName, String.Format("Voucher printing failed because an error occurred: {0}", exception.Message));
                    }
                }
                else
                {
                    LogError(methodName, "Voucher printing is aborted because the voucher data is null.");
                    return;
                }
            }
            else
            {
                LogDebug(methodName, "Voucher printing is aborted because the property for printing is false");
            }
        }

        // Determine if the voucher printer ID value given is valid.
        private bool IsPrinterConfigured(int voucherPrinterIdValue)
        {
            // Only the value zero counts as not configured; every other id, negative ones
            // included, is accepted.
            bool printerSetting = true;

            if (voucherPrinterIdValue == PrinterNotConfiguredValue)
            {
                printerSetting = false;
            }

            return printerSetting;
        }

        // ELMETOR uses "," for decimal separator and "." for thousand separator. This function swaps the two to allow for Euro to work properly.
        // "," is a known delimeter so we need an intermediary.
        private string ConvertToLocalizedCurrency(string amount)
        {
            // With a comma decimal separator, 'R' is a temporary placeholder for commas while dots
            // become commas: "1,234.50" becomes "1R234.50", then "1R234,50", then "1.234,50". The
            // "0.00" input never holds a comma, so "12.50" simply becomes "12,50".
            if (_checkDetailItemModifierData.OpsProcessor.OpsContext.CurrentDecimalSeparator == ",")
            {
                amount = amount.Replace(',', 'R');
                amount = amount.Replace('.', ',');
                amount = amount.Replace('R', '.');
            }

            return amount;
        }

        /// <summary>
        /// Both log helpers write nothing when logging is disabled, and they prefix the class and
        /// method name to each message.
        /// </summary>
        protected void LogError(string methodName, string errorReason)
        {
            if (_isLoggingEnabled)
            {
                string errorString = String.Format("CheckDetailItemModifierUtility.{0}: {1}", methodName, errorReason);
                Elmetor.EGatewayHandlerCommon.LogUtils.Log(Elmetor.LES.EGateway.ELogLevel.ELOG_ERROR, errorString);
            }
        }

        protected void LogDebug(string methodName, string info)
        {
            if (_isLoggingEnabled)
            {
                string debugString = String.Format("CheckDetailItemModifierUtility.{0}: {1}", methodName, info);
                Elmetor.EGatewayHandlerCommon.LogUtils.Log(Elmetor.LES.EGateway.ELogLevel.ELOG_DEBUG, debugString);
            }
        }
    }
}
