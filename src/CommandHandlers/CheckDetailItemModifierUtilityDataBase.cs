/*
 * Defines the contract that the check detail modifier reads: abstract properties for settings,
 * command values and session objects, one abstract post-processing step, and a slot into which the
 * modifier's error message and processing error are copied. It also gives derived data classes
 * shared helpers. These turn a byte container into a string, mask all but the last four characters
 * of an account number, and write error or debug log lines only while IsLoggingEnabled is true.
 */
using System;
using System.Xml.Serialization;

using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;
using Elmetor.CommandModule.Loyalty;
using Elmetor.Ops;
using Elmetor.Ops.State;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.Extensibility.Ops;
using System.Text;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Encapsulates a set of methods used to add extensibility data to check detail objects it uses a set of classes which extract data from
    /// source objects (e.g. <seealso cref="LoyaltyModuleData"/>.  An object holding and getting that data is passed
    /// into the constructor.  Other Sut's have a related class to LoyaltyModuleData that extracts data for this class.
    /// </summary>
    abstract class CheckDetailItemModifierUtilityDataBase
    {
        private string _checkDetailItemModifierUtilityError;
        /// <summary>
        /// Internal rather than private, so code in the same assembly can set it directly;
        /// SetCheckDetailItemModifierUtilityError also copies it from a modifier.
        /// </summary>
        internal CheckDetailItemModifierUtility.ProcessingErrorEnum _utilityProcessingError = CheckDetailItemModifierUtility.ProcessingErrorEnum.None;

        internal abstract bool IsCheckReprocessingEnabled { get; }
        internal abstract bool IsLoggingEnabled { get; }
        internal abstract bool IsVoucherPrintingEnabled { get; }
        internal abstract string ExtensibilityDisplayName { get; }
        internal abstract string ExtensibilityAppName { get; }
        internal abstract IVoucherData VoucherData { get; }
        internal abstract int OpsCommandNumber { get; }
        internal abstract decimal OpsCommandAmount { get; }
        internal abstract string OpsCommandPaymentModule { get; }
        internal abstract CheckDetailItemModifierUtility.CheckProcessingEnum OpsCommandTypeToProcess { get; }
        internal abstract IExtensibilityDetailConverterData ExtensibilityDataDetailConverterData { get; }
        internal abstract CheckSession CheckSession { get; }
        internal abstract DataStoreClient DataStoreClient { get; }
        internal abstract OpsProcessor OpsProcessor { get;}
        internal abstract OpsContext OpsContext { get;}
        internal abstract GuestCheck GuestCheck { get;}

        /// <summary>
        /// Called from the parent-detail-changed handler with the newly added detail item;
        /// returning false stops extensibility data from being attached to that item.
        /// </summary>
        internal abstract bool PerformPostOpsProcessingTasks(CheckDetailItem parentCheckDetailItem);

        internal string CheckDetailItemModifierUtilityError
        {
            get { return _checkDetailItemModifierUtilityError; }
        }

        internal CheckDetailItemModifierUtility.ProcessingErrorEnum UtilityProcessingError
        {
            get { return _utilityProcessingError; }
        }

        /// <summary>
        /// Copies the modifier's error message and processing error, so callers holding only this
        /// data object can inspect the outcome; a null modifier leaves both unchanged.
        /// </summary>
        internal void SetCheckDetailItemModifierUtilityError(CheckDetailItemModifierUtility checkDetailItemModifierUtility)
        {
            if (checkDetailItemModifierUtility != null)
            {
                _checkDetailItemModifierUtilityError = checkDetailItemModifierUtility.ErrorMessage;
                _utilityProcessingError = checkDetailItemModifierUtility.ProcessingError;
            }
        }

        /// <summary>
        /// Each byte becomes the char with the same code value, so bytes 0x31 0x32 give "12"; no
        /// text encoding is applied, and a null container throws instead of returning an empty
        /// string.
        /// </summary>
        protected virtual string SafeByteArrayToString(SafeByteArray safeByteArray)
        {
            StringBuilder stringBuilder = new StringBuilder();

            if(safeByteArray != null)
            {
                for (int i = 0; i < safeByteArray.Length; i++)
                {
                    stringBuilder.Append((char)safeByteArray[i]);
                }
            }
            else
                throw new Exception(OpsContext.OpsProcessor.Text.GetString(OpsText.ECommandErrorsIds.eSafeBytearrayisnull));

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Get a string that contains a masked account number
        /// <paramref name="safeByteArray">Contains data for the account number</paramref>
        /// </summary>
        protected virtual string GetMaskedAccountNumber(SafeByteArray safeByteArray)
        {
            // Replaces every character except the last four with '*'. For "1234567890" the masked
            // length is 10 - 4 = 6, giving "******7890"; a value of four or fewer characters, such
            // as "1234", is returned unmasked.
            string maskedNumber = "";
            const int AccountNumberMaskLength = 4;
            string accountNumberString = SafeByteArrayToString(safeByteArray);

            // An empty conversion result throws rather than producing an empty mask.
            if (string.IsNullOrEmpty(accountNumberString))
            {
                throw new Exception(OpsContext.OpsProcessor.Text.GetString(OpsText.ECommandErrorsIds.eAccountNumberStringEmpty));
            }

            if (accountNumberString.Length > AccountNumberMaskLength) // length of the last 4 values in full double digit account numbers.
            {
                int maskedLength = accountNumberString.Length - AccountNumberMaskLength;
                string maskedNumberEnd = accountNumberString.Substring(maskedLength);

                for (int i = 0; i < maskedLength; i++)
                {
                    maskedNumber = maskedNumber + "*";
                }

                maskedNumber = maskedNumber + maskedNumberEnd;
            }
            else // a masked length of less than four
            {
                maskedNumber += accountNumberString;
            }

            return maskedNumber;
        }

        protected void LogError(string methodName, string errorReason)
        {
            if (IsLoggingEnabled)
            {
                // Lines are prefixed with the runtime type name, so a loyalty data object logs as
                // "LoyaltyCheckDetailItemModifierUtilityData.Method: reason".
                string formattedErrorStringForLog = string.Format("{0}.{1}: {2}", GetType().Name, methodName, errorReason);
                const ELogLevel logLevel = ELogLevel.Error;
                // This is a one-off error, so we're just going to log the info and return.
                LogUtils.Log(logLevel, formattedErrorStringForLog, (ErrorCode)0);
            }
        }

        /// <summary>
        /// Uses the same format as LogError at debug level; both write nothing when
        /// IsLoggingEnabled is false.
        /// </summary>
        protected void LogDebug(string methodName, string info)
        {
            if (IsLoggingEnabled)
            {
                string formattedErrorStringForLog = string.Format("{0}.{1}: {2}", GetType().Name, methodName, info);
                const ELogLevel logLevel = ELogLevel.Debug;
                LogUtils.Log(logLevel, formattedErrorStringForLog, (ErrorCode) 0);
            }
        }
    }
}
