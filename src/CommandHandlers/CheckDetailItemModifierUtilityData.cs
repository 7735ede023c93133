/*
 * Captures, once and at construction, every value the check detail modifier needs from a source
 * object of type Data, so the modifier reads plain properties instead of the source. The
 * constructor first asks the derived class whether the data is valid. It then takes the session
 * objects from the command handler and calls each abstract Retrieve method, storing the results in
 * private fields that the overriding properties return unchanged. A derived class supplies the
 * Retrieve methods and may adjust the protected command fields afterward, because its own
 * constructor body runs after this one.
 */
using System;
using System.Text;

using Elmetor.CommandModule.Loyalty;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;
using Elmetor.Ops;
using Elmetor.Ops.State;
using Elmetor.Ops.Void;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// A class used to extract data needed by the <seealso cref="CheckDetailItemModifierUtility"/> class from different source objects (e.g. from LoyaltyModuleData)
    /// </summary>
    abstract class CheckDetailItemModifierUtilityData<Data> : CheckDetailItemModifierUtilityDataBase
    {
        #region Format field(s)
        /// <summary>
        /// Standard .NET numeric format strings for derived classes: "F" is fixed-point with the
        /// culture's default number of decimals, and "F02" is fixed-point with two decimals, so
        /// 3.5m formats as "3.50".
        /// </summary>
        protected const string FloatingPointFormat = "F";
        protected const string VersionFormat = "F02";
        #endregion

        #region Fields
        private bool _isCheckReprocessingEnabled;
        private bool _isLoggingEnabled;
        private GuestCheck _guestCheck;
        private OpsProcessor _opsProcessor;
        private DataStoreClient _dataStoreClient;
        private OpsContext _opsContext;
        private CheckSession _checkSession;
        /// <summary>
        /// Protected, unlike the other fields, so a derived constructor can overwrite the command
        /// type, number and amount after the retrieval below; the type stays None until the
        /// constructor sets it.
        /// </summary>
        protected CheckDetailItemModifierUtility.CheckProcessingEnum _opsCommandTypeToProcess = CheckDetailItemModifierUtility.CheckProcessingEnum.None;
        protected int _opsCommandNumber;
        protected decimal _opsCommandAmount;
        private string _opsCommandPaymentModule = string.Empty;
        private IVoucherData _voucherData;
        private bool _isVoucherPrintingEnabled;
        private string _extensibilityDisplayName = string.Empty;
        private string _extensibilityAppName = string.Empty;
        private IExtensibilityDetailConverterData _extensibilityDataDetailConverterData;
        #endregion

        #region Constructor
        /// <summary>
        /// The Retrieve calls run while the derived object is only partly built, before any derived
        /// constructor body has run, so overrides must rely only on their argument and not on
        /// fields the derived class sets itself.
        /// </summary>
        internal CheckDetailItemModifierUtilityData(CommandHandlerBase commandHandlerBase, Data data)
        {
            try
            {
                // Invalid data throws before any field is assigned, so the catch below runs with
                // every field still at its default.
                if (IsDataValid(data))
                {
                    _isCheckReprocessingEnabled = RetrieveCheckReprocessingFlag(data);
                    _isLoggingEnabled = RetrieveLoggingSetting(data);
                    _dataStoreClient = commandHandlerBase.DS;
                    _opsProcessor = commandHandlerBase.OP;
                    // The processor, context, check and session references are captured here once;
                    // if the handler later replaces its processor or session, these properties
                    // still return the earlier objects.
                    _opsContext = commandHandlerBase.OP.OpsContext;
                    _guestCheck = commandHandlerBase.CS.GuestCheck;
                    _checkSession = commandHandlerBase.CS;

                    _opsCommandNumber = RetrieveOpsCommandNumber(data);
                    _opsCommandTypeToProcess = RetrieveOpsCommandTypeToProcess(data);
                    _opsCommandAmount = RetrieveOpsCommandAmount(data);
                    _opsCommandPaymentModule = RetrieveOpsCommandPaymentModuleName(data);

                    _voucherData = RetrieveVoucherData(data);
                    _isVoucherPrintingEnabled = RetrieveVoucherPrintSetting(data);

                    _extensibilityDisplayName = RetrieveStringForCheckDisplay(data);
                    _extensibilityAppName = RetrieveAppName(data);
                    // The converter data receives the session stored above, so this call must stay
                    // after _checkSession is assigned.
                    _extensibilityDataDetailConverterData = RetrieveExtensibilityDataDetailConverterData(data, _checkSession);
                }
                else
                    throw new Exception(OpsContext.OpsProcessor.Text.GetString(OpsText.ECommandErrorsIds.eInvalidDataForCommand));
            }
            catch(Exception e)
            {
                // LogError writes only when IsLoggingEnabled is true, and that property returns
                // this field, so forcing it on makes constructor failures get logged whatever
                // RetrieveLoggingSetting would have returned.
                _isLoggingEnabled = true; // log an exception if we are logging for CheckDetailModifierUtility.
                LogError("CheckDetailItemModifierData", string.Format("An error occurred in the constructor for CheckDetailItemModifierData: {0}",e.Message));
                // Rethrowing makes construction fail and hands the error to the caller, so an
                // object with partly filled fields is never returned.
                throw e; // rethrow the error so we can send this info back to the CheckDetailModifierUtility
            }
        }
        #endregion

        #region IAddExtensibilityData methods
        /// <summary>
        /// These overrides only return fields filled in the constructor; none of them rereads the
        /// source data, so they reflect the data as it was when this object was built.
        /// </summary>
        internal override bool IsCheckReprocessingEnabled
        {
            get { return _isCheckReprocessingEnabled; }
        }

        internal override bool IsLoggingEnabled
        {
            get { return _isLoggingEnabled; }
        }

        internal override string ExtensibilityDisplayName
        {
            get { return _extensibilityDisplayName; }
        }

        /// <summary>
        /// This is the string name of the app that is being used to create an extensibility data for the check detail object.
        /// Generally the name of the app + the name of the command not using the fully qualified name.
        /// </summary>
        internal override string ExtensibilityAppName
        {
            get { return _extensibilityAppName; }
        }

        internal override bool IsVoucherPrintingEnabled
        {
            get { return _isVoucherPrintingEnabled; }
        }

        internal override IVoucherData VoucherData
        {
            get { return _voucherData; }
        }

        internal override int OpsCommandNumber
        {
            get { return _opsCommandNumber; }
        }

        internal override decimal OpsCommandAmount
        {
            get { return _opsCommandAmount; }
        }

        internal override string OpsCommandPaymentModule
        {
            get { return _opsCommandPaymentModule; }
        }

        internal override CheckDetailItemModifierUtility.CheckProcessingEnum OpsCommandTypeToProcess
        {
            get { return _opsCommandTypeToProcess; }
        }

        internal override IExtensibilityDetailConverterData ExtensibilityDataDetailConverterData
        {
            get { return _extensibilityDataDetailConverterData; }
        }

        internal override CheckSession CheckSession
        {
            get { return _checkSession; }
        }

        internal override DataStoreClient DataStoreClient
        {
            get { return _dataStoreClient; }
        }

        internal override OpsProcessor OpsProcessor
        {
            get { return _opsProcessor; }
        }

        internal override OpsContext OpsContext
        {
            get { return _opsContext; }
        }

        internal override GuestCheck GuestCheck
        {
            get { return _guestCheck; }
        }
        #endregion

        #region Protected abstract method(s)
        /// <summary>
        /// Each Retrieve method maps one value from the source data; the constructor calls them
        /// only after IsDataValid has returned true, so overrides may assume validated data.
        /// </summary>
        protected abstract bool RetrieveCheckReprocessingFlag(Data data);
        protected abstract bool RetrieveLoggingSetting(Data data);
        protected abstract IVoucherData RetrieveVoucherData(Data data);
        protected abstract bool RetrieveVoucherPrintSetting(Data data);
        protected abstract int RetrieveOpsCommandNumber(Data data);
        protected abstract CheckDetailItemModifierUtility.CheckProcessingEnum RetrieveOpsCommandTypeToProcess(Data data);
        protected abstract decimal RetrieveOpsCommandAmount(Data data);
        protected abstract string RetrieveOpsCommandPaymentModuleName(Data data);
        protected abstract string RetrieveStringForCheckDisplay(Data data);
        protected abstract string RetrieveAppName(Data data);
        protected abstract IExtensibilityDetailConverterData RetrieveExtensibilityDataDetailConverterData(Data data, CheckSession checkSession);
        /// <summary>
        /// Gatekeeper for the constructor: returning false makes construction throw with the
        /// invalid-data message.
        /// </summary>
        protected abstract bool IsDataValid(Data data);
        #endregion
    }
}
