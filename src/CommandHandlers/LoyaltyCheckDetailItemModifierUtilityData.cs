/*
 * Supplies the check detail modifier with values taken from loyalty module data. Validation
 * rejects only null data, logging is always on, and voucher printing is off with no voucher data.
 * The item type letter decides which command runs, while the item number, amount and payment
 * module name pass straight through. A converter built from the data and the check session
 * produces the extensibility record. A second constructor lets a posting item replace the command
 * type, amount and number, and the post-processing step marks the added detail item before
 * extensibility data is attached.
 */
using System;
using System.Text;

using Elmetor.CommandModule.Loyalty;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;
using Elmetor.Ops;
using Elmetor.Ops.State;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Implementation class for the <seealso cref="CheckDetailItemModifierUtilityData{Data}"/> class
    /// </summary>
    class LoyaltyCheckDetailItemModifierUtilityData : CheckDetailItemModifierUtilityData<LoyaltyModuleData>
    {
        protected const string DefaultPaymentModule = "Cash:Cash";

        public LoyaltyCheckDetailItemModifierUtilityData(CommandHandlerBase commandHandlerBase, LoyaltyModuleData loyaltyModuleData) : base(commandHandlerBase, loyaltyModuleData)
        { }

        /// <summary>
        /// Runs after the base constructor has filled every field from the module data, so a
        /// non-null posting item overrides the type, amount and number, while a null posting item
        /// leaves the module values. Unlike RetrieveOpsCommandTypeToProcess, a null posting item
        /// type falls to the default case and gives None, not AddExtensibilityDataDirectly.
        /// </summary>
        public LoyaltyCheckDetailItemModifierUtilityData(CommandHandlerBase commandHandlerBase, LoyaltyModuleData loyaltyModuleData, LoyaltyPostingItem postingItem) : base(commandHandlerBase, loyaltyModuleData)
        {
            if (postingItem != null)
            {
                switch (postingItem.ItemType)
                {
                    case "D":
                        _opsCommandTypeToProcess = CheckDetailItemModifierUtility.CheckProcessingEnum.Discount;
                        break;
                    case "T":
                        _opsCommandTypeToProcess = CheckDetailItemModifierUtility.CheckProcessingEnum.Payment;
                        break;
                    case "S":
                        _opsCommandTypeToProcess = CheckDetailItemModifierUtility.CheckProcessingEnum.ServiceCharge;
                        break;
                    default:
                        _opsCommandTypeToProcess = CheckDetailItemModifierUtility.CheckProcessingEnum.None;
                        break;
                }
                _opsCommandAmount = postingItem.Amount;
                _opsCommandNumber = postingItem.ItemNumber;
            }
        }

        protected override bool RetrieveVoucherPrintSetting(LoyaltyModuleData loyaltyModuleData)
        {
            return false; // no voucher printing in this command.
        }

        protected override IVoucherData RetrieveVoucherData(LoyaltyModuleData loyaltyModuleData)
        {
            return null; // no voucher data to pass back
        }

        /// <summary>
        /// Always true, so LogError and LogDebug write for loyalty data.
        /// </summary>
        protected override bool RetrieveLoggingSetting(LoyaltyModuleData loyaltyModuleData)
        {
            return true;
        }

        protected override string RetrieveStringForCheckDisplay(LoyaltyModuleData loyaltyModuleData)
        {
            string checkDisplayString = string.Empty;

            // Display text is built only while issuing points, with or without a signature; every
            // other function gets an empty string.
            if(loyaltyModuleData.CurrentFunction == LoyaltyFunction.IssuingPoints ||
                loyaltyModuleData.CurrentFunction == LoyaltyFunction.IssuingPointsForSignature)
            {
                checkDisplayString = CreateIssuePointsStringForCheckDisplay(loyaltyModuleData);
            }
            return checkDisplayString;
        }

        protected override string RetrieveAppName(LoyaltyModuleData loyaltyModuleData)
        {
            string appName = loyaltyModuleData.ModuleName.ToString();
            return appName;
        }

        protected override int RetrieveOpsCommandNumber(LoyaltyModuleData loyaltyModuleData)
        {
            return loyaltyModuleData.ItemNumber;
        }

        protected override CheckDetailItemModifierUtility.CheckProcessingEnum RetrieveOpsCommandTypeToProcess(LoyaltyModuleData loyaltyModuleData)
        {
            CheckDetailItemModifierUtility.CheckProcessingEnum checkProcessingEnum = CheckDetailItemModifierUtility.CheckProcessingEnum.None;

            // Letter codes: "D" is discount, "T" is payment, "S" is service charge, and any other
            // value gives None; a null item type instead selects AddExtensibilityDataDirectly.
            if (loyaltyModuleData.ItemType != null)
            {
                switch (loyaltyModuleData.ItemType)
                {
                    case "D":
                        checkProcessingEnum = CheckDetailItemModifierUtility.CheckProcessingEnum.Discount;
                        break;
                    case "T":
                        checkProcessingEnum = CheckDetailItemModifierUtility.CheckProcessingEnum.Payment;
                        break;
                    case "S":
                        checkProcessingEnum = CheckDetailItemModifierUtility.CheckProcessingEnum.ServiceCharge;
                        break;
                    default:
                        checkProcessingEnum = CheckDetailItemModifierUtility.CheckProcessingEnum.None;
                        break;
                }
            }
            else
            {
                checkProcessingEnum = CheckDetailItemModifierUtility.CheckProcessingEnum.AddExtensibilityDataDirectly;
            }

            return checkProcessingEnum;
        }

        protected override decimal RetrieveOpsCommandAmount(LoyaltyModuleData loyaltyModuleData)
        {
            return loyaltyModuleData.Amount;
        }

        protected override string RetrieveOpsCommandPaymentModuleName(LoyaltyModuleData loyaltyModuleData)
        {
           return loyaltyModuleData.PaymentModuleNameForOpsProcessing;
        }

        protected override IExtensibilityDetailConverterData RetrieveExtensibilityDataDetailConverterData(LoyaltyModuleData loyaltyModuleData, CheckSession checkSession)
        {
            // this class implementats the IExtensibilityDataDetailConverterData interface.
            return new LoyaltyModuleDataExtensibilityDataDetailConverterData(loyaltyModuleData, checkSession);
        }

        protected override bool RetrieveCheckReprocessingFlag(LoyaltyModuleData loyaltyModuleData)
        {
            return loyaltyModuleData.ReprocessRequired;
        }

        /// <summary>
        /// Called from the parent-detail-changed handler before data is attached: a non-null item
        /// gets its status extra value and reprocess flag set and true is returned, while a null
        /// item is logged and false is returned, so no data is attached.
        /// </summary>
        internal override bool PerformPostOpsProcessingTasks(CheckDetailItem parentCheckDetailItem)
        {
            if (parentCheckDetailItem != null)
            {
                parentCheckDetailItem.StatusExtraValue = 6;
                // Reprocess mirrors ReprocessRequired as captured from the module data at
                // construction.
                parentCheckDetailItem.Reprocess = IsCheckReprocessingEnabled;
                return true;
            }
            LogError("PerformPostOpsProcessingTasks", "Aborting post ops processing tasks because the check detail item is null.");
            return false;
        }

        protected override bool IsDataValid(LoyaltyModuleData loyaltyModuleData)
        {
            bool isLoyaltyModuleDataValid = false;

            // Only null is rejected; the base constructor throws when this returns false.
            if (loyaltyModuleData != null)
            {
                isLoyaltyModuleDataValid = true;
            }

            return isLoyaltyModuleDataValid;
        }

        /// <summary>
        /// Builds one line per message body record, then a seat line made of "S:" followed by the
        /// comma-separated seat numbers. For example, seats 1 and 3 give "S:1,3", and no seats give
        /// "S:"; each line ends with the environment newline.
        /// </summary>
        private string CreateIssuePointsStringForCheckDisplay(LoyaltyModuleData loyaltyModuleData)
        {
            string checkDisplayString = "";
            if (loyaltyModuleData != null)
            {
                StringBuilder checkDisplayStringBuilder = new StringBuilder();
                foreach(var loyaltyMessageBodyRecord in loyaltyModuleData.MessageBody)
                {
                    checkDisplayStringBuilder.AppendLine(loyaltyMessageBodyRecord);
                }

                string seatNumberString = @"S:";
                foreach (var seatNumber in loyaltyModuleData.SeatNumbers)
                {
                    seatNumberString = seatNumberString + seatNumber.ToString() + @",";
                }
                // Removes the trailing comma that the loop leaves, so "S:1,3," becomes "S:1,3".
                seatNumberString = seatNumberString.TrimEnd(',');
                checkDisplayStringBuilder.AppendLine(seatNumberString);

                string finalCheckDisplayString = checkDisplayStringBuilder.ToString();
                if (!string.IsNullOrEmpty(finalCheckDisplayString))
                {
                    checkDisplayString = finalCheckDisplayString;
                }
                else
                    throw new Exception(OpsProcessor.Text.GetString(OpsText.ECommandErrorsIds.eCheckStringForCheckDisplayIsEmpty));
            }
            else
                throw new Exception(OpsProcessor.Text.GetString(OpsText.ECommandErrorsIds.eLoyaltyModuleDataIsNull));

            return checkDisplayString;
        }
    }
}
