/*
 * Supplies the stored value module's answers to the hooks of the generic check detail item
 * modifier. These cover voucher and logging settings, check display text, command number, amount,
 * payment module name, the reprocessing flag and the converter data for extensibility detail. The
 * central decision is RetrieveOpsCommandTypeToProcess, which maps the module's current function
 * and item type string to a processing kind. It does this through a chain of predicate methods
 * tested in a fixed order. After Ops processing, PerformPostOpsProcessingTasks stamps the parent
 * check detail item with the reprocessing state.
 */
using Elmetor.CommandModule.StoredValue;
using Elmetor.Ops.State;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using System;
using System.Globalization;
using System.Text;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Each Retrieve override reads its value straight from the module data it is given and does no
    /// null check of its own; IsDataValid is the only override here that tests for null.
    /// </summary>
    internal class StoredValueCheckDetailItemModifierUtilityData : CheckDetailItemModifierUtilityData<StoredValueModuleData>
    {
        public StoredValueCheckDetailItemModifierUtilityData(CommandHandlerBase commandHandlerBase, StoredValueModuleData storedValueModuleData)
            : base(commandHandlerBase, storedValueModuleData)
        {
        }

        protected override bool RetrieveVoucherPrintSetting(StoredValueModuleData storedValueModuleData)
        {
            return storedValueModuleData.PrintCheckVoucher;
        }

        /// <summary>
        /// Returns null whenever PrintCheckVoucher is false, matching RetrieveVoucherPrintSetting,
        /// so a voucher object exists only when printing is requested.
        /// </summary>
        protected override IVoucherData RetrieveVoucherData(StoredValueModuleData storedValueModuleData)
        {
            if (storedValueModuleData.PrintCheckVoucher)
            {
                return new StoredValueVoucherData(storedValueModuleData, OpsProcessor);
            }
            return null;
        }

        protected override bool RetrieveLoggingSetting(StoredValueModuleData storedValueModuleData)
        {
            // currently always logging stored value transactions.
            return true;
        }

        protected override string RetrieveStringForCheckDisplay(StoredValueModuleData storedValueModuleData)
        {
            // Only gift card authorization gets display text; every other function yields an empty
            // string, not null.
            if (storedValueModuleData.CurrentFunction == StoredValueFunction.Authorization)
            {
                return CreateAuthCardStringForCheckDisplay(storedValueModuleData);
            }
            else
            {
                return string.Empty;
            }
        }

        protected override string RetrieveAppName(StoredValueModuleData storedValueModuleData)
        {
            return storedValueModuleData.ModuleName.ToString();
        }

        protected override int RetrieveOpsCommandNumber(StoredValueModuleData storedValueModuleData)
        {
            return storedValueModuleData.ItemNumber;
        }

        protected override CheckDetailItemModifierUtility.CheckProcessingEnum RetrieveOpsCommandTypeToProcess(StoredValueModuleData storedValueModuleData)
        {
            // Offline auto-void is tested before any function or item type check, so it wins even
            // for data that would otherwise map to payment or discount.
            if (IsOfflineAutoVoidData(storedValueModuleData))
            {
                return CheckDetailItemModifierUtility.CheckProcessingEnum.AddOfflineAutoVoidData;
            }
            else if (IsValidNonProcessingType(storedValueModuleData))
            {
                return CheckDetailItemModifierUtility.CheckProcessingEnum.None;
            }
            else if (IsValidAuthorizationProcessingType(storedValueModuleData))
            {
                return CheckDetailItemModifierUtility.CheckProcessingEnum.AddExtensibilityDataDirectly;
            }
            else if (IsValidPaymentProcessingType(storedValueModuleData))
            {
                // RedeemCheckAmount or RedeemDetailAmount with item type "T" lands here, while the
                // same functions with "D" give Discount below; predicates sharing a function set
                // differ only in item type, so at most one of them can match.
                return CheckDetailItemModifierUtility.CheckProcessingEnum.Payment;
            }
            else if (IsValidServiceChargeProcessingType(storedValueModuleData))
            {
                return CheckDetailItemModifierUtility.CheckProcessingEnum.ServiceCharge;
            }
            else if (IsValidDiscountProcessingType(storedValueModuleData))
            {
                return CheckDetailItemModifierUtility.CheckProcessingEnum.Discount;
            }
            else if (IsValidMenuItemProcessingType(storedValueModuleData))
            {
                // not supporting modifications of type Menu Item.

                string error = OpsProcessor.Text.GetString(OpsText.ECommandErrorsIds.eInvalidModification);
                // Menu item data uses the same function set as service charge but item type "M".
                // Instead of returning a kind, it logs, records InvalidModification in the
                // module's LastError and throws, so the caller receives an exception.
                LogError("RetrieveOpsCommandTypeToProcess", error);
                storedValueModuleData.LastError = new Elmetor.CommandModule.CommandModuleException(Elmetor.CommandModule.CommandModuleError.InvalidModification,
                                                                                           string.Empty);
                throw new System.Exception(error);
            }
            else
            {
                // Anything unmatched falls back to no processing, including a null item type on
                // functions other than Reserved_0 or SVAddValue.
                return CheckDetailItemModifierUtility.CheckProcessingEnum.None;
            }
        }

        protected override decimal RetrieveOpsCommandAmount(StoredValueModuleData storedValueModuleData)
        {
            return storedValueModuleData.Amount;
        }

        protected override string RetrieveOpsCommandPaymentModuleName(StoredValueModuleData storedValueModuleData)
        {
            return storedValueModuleData.PaymentModuleNameForOpsProcessing;
        }

        protected override IExtensibilityDetailConverterData RetrieveExtensibilityDataDetailConverterData(StoredValueModuleData storedValueModuleData, CheckSession checkSession)
        {
            return new StoredValueExtensibilityDetailConverterData(storedValueModuleData, checkSession);
        }

        protected override bool RetrieveCheckReprocessingFlag(StoredValueModuleData storedValueModuleData)
        {
            return storedValueModuleData.ReprocessRequired;
        }

        internal override bool PerformPostOpsProcessingTasks(CheckDetailItem parentCheckDetailItem)
        {
            if (parentCheckDetailItem != null)
            {
                // mark check detail to indicate whether this tender has been reprocessed instead of original (true = used reprocessed, false = used original).  the check is
                // being closed so we know that any reprocessed items will be used.
                parentCheckDetailItem.StatusExtraValue = 6;
                // Reprocess takes the base class's IsCheckReprocessingEnabled value; the method
                // returns false only when the parent item is null.
                parentCheckDetailItem.Reprocess = IsCheckReprocessingEnabled;

                return true;
            }
            else
            {
                LogError("PerformPostOpsProcessingTasks", "Aborting post ops processing tasks because the check detail item is null.");
                return false;
            }
        }

        /// <summary>
        /// Rejects only null; no field of the module data is checked.
        /// </summary>
        protected override bool IsDataValid(StoredValueModuleData storedValueModuleData)
        {
            if (storedValueModuleData != null)
            {
                return true;
            }
            return false;
        }

        // Format for card Authorization string for check display
        // "masked card number" "amount"
        // "Program Name: Authorization Code"
        // "Gift Card Authorization"
        private string CreateAuthCardStringForCheckDisplay(StoredValueModuleData storedValueModuleData)
        {
            // Produces up to three lines, each ending in a newline: the masked number with the
            // amount, then the program name with the authorization code only when both are
            // non-empty, then the fixed description.
            string maskedAccountNumber =
                GetMaskedAccountNumber(storedValueModuleData.AccountNumber);
            // Invariant formatting always uses a point as the decimal separator, for example 25
            // becomes "25.00". ConvertToLocalizedCurrency then turns it into "25,00" when the
            // terminal uses commas.
            string amount = ConvertToLocalizedCurrency(storedValueModuleData.Amount.ToString("0.00", CultureInfo.InvariantCulture));
            string programName = storedValueModuleData.ProgramName;
            string authorizationCode = storedValueModuleData.AuthorizationCode;
            string description = "Gift Card Authorization";

            // The description is a non-empty literal and the formatted amount cannot be empty, so
            // the exception below is reached only when the masked account number is null or empty.
            if (!string.IsNullOrEmpty(maskedAccountNumber) && !string.IsNullOrEmpty(amount) && !string.IsNullOrEmpty(description))
            {
                StringBuilder checkDisplayText = new StringBuilder();

                checkDisplayText.AppendLine(string.Format("{0} {1}", maskedAccountNumber, amount));
                if (!string.IsNullOrEmpty(programName) && !string.IsNullOrEmpty(authorizationCode))
                {
                    checkDisplayText.AppendLine(string.Format("{0}: {1}", programName, authorizationCode));
                }
                checkDisplayText.AppendLine(string.Format("{0}", description));

                return checkDisplayText.ToString();
            }
            else
            {
                throw new System.Exception(OpsProcessor.Text.GetString(OpsText.ECommandErrorsIds.eConstructCheckDisplayError));
            }
        }


        /// <summary>
        /// Determines whether this tendering event is an offline auto void.
        /// </summary>
        /// <param name="storedValueModuleData">
        /// The data from the stored value module.
        /// </param>
        /// <returns>
        /// True if the stored value data is marked as an offline auto void; otherwise false.
        /// </returns>
        private bool IsOfflineAutoVoidData(StoredValueModuleData storedValueModuleData)
        {
            if (storedValueModuleData.IsOfflineAutoVoid)
            {
                return true;
            }

            return false;
        }

        // Gift card authorization
        private bool IsValidAuthorizationProcessingType(StoredValueModuleData storedValueModuleData)
        {
            // string.Equals accepts a null ItemType, so a missing item type just fails the match
            // here instead of throwing.
            if (storedValueModuleData.CurrentFunction == StoredValueFunction.Authorization &&
                string.Equals(storedValueModuleData.ItemType, "T"))
            {
                return true;
            }

            return false;
        }

        // No Operation (NOP).
        private bool IsValidNonProcessingType(StoredValueModuleData storedValueModuleData)
        {
            // Reserved_0 and SVAddValue count as no-ops only when ItemType is null or empty; with
            // an item type set, they fall through the remaining checks.
            if ((storedValueModuleData.CurrentFunction == StoredValueFunction.Reserved_0 ||
                 storedValueModuleData.CurrentFunction == StoredValueFunction.SVAddValue))
            {
                if (string.IsNullOrEmpty(storedValueModuleData.ItemType))
                {
                    return true;
                }
            }

            return false;
        }

        // Discount redemption
        private bool IsValidDiscountProcessingType(StoredValueModuleData storedValueModuleData)
        {
            if (storedValueModuleData.CurrentFunction == StoredValueFunction.RedeemCheckAmount ||
                storedValueModuleData.CurrentFunction == StoredValueFunction.RedeemDetailAmount)
            {
                if (string.Equals(storedValueModuleData.ItemType, "D"))
                {
                    return true;
                }
            }

            return false;
        }
        // Sale amount with service charge redemption
        private bool IsValidServiceChargeProcessingType(StoredValueModuleData storedValueModuleData)
        {
            // The same five functions appear in IsValidMenuItemProcessingType, so item types "S"
            // and "M" are judged on one function set and must be kept in step.
            if (storedValueModuleData.CurrentFunction == StoredValueFunction.SaleAmountWithServiceCharge ||
                storedValueModuleData.CurrentFunction == StoredValueFunction.SingleItemSaleWithServiceCharge ||
                storedValueModuleData.CurrentFunction == StoredValueFunction.SaleAmountWithMultipleServiceCharge ||
                storedValueModuleData.CurrentFunction == StoredValueFunction.SingleItemSaleWithMultipleServiceCharge ||
                storedValueModuleData.CurrentFunction == StoredValueFunction.PricedItemSale
                )
            {
                if (string.Equals(storedValueModuleData.ItemType, "S"))
                {
                    return true;
                }
            }

            return false;

        }

        private bool IsValidMenuItemProcessingType(StoredValueModuleData storedValueModuleData)
        {
            if (storedValueModuleData.CurrentFunction == StoredValueFunction.SaleAmountWithServiceCharge ||
                storedValueModuleData.CurrentFunction == StoredValueFunction.SingleItemSaleWithServiceCharge ||
                storedValueModuleData.CurrentFunction == StoredValueFunction.SaleAmountWithMultipleServiceCharge ||
                storedValueModuleData.CurrentFunction == StoredValueFunction.SingleItemSaleWithMultipleServiceCharge ||
                storedValueModuleData.CurrentFunction == StoredValueFunction.PricedItemSale
                )
            {
                if (string.Equals(storedValueModuleData.ItemType, "M"))
                {
                    return true;
                }
            }

            return false;

        }

        // Tender payment with authorization
        private bool IsValidPaymentProcessingType(StoredValueModuleData storedValueModuleData)
        {
            if (storedValueModuleData.CurrentFunction == StoredValueFunction.RedeemCheckAmount ||
                storedValueModuleData.CurrentFunction == StoredValueFunction.RedeemDetailAmount)
            {
                if (string.Equals(storedValueModuleData.ItemType, "T"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Swaps commas and points through a temporary 'R' so neither replacement overwrites the
        /// other, e.g. "1,234.50" becomes "1.234,50"; with any separator other than a comma the
        /// text is returned unchanged.
        /// </summary>
        private string ConvertToLocalizedCurrency(string amount)
        {
            if (OpsProcessor.OpsContext.CurrentDecimalSeparator == ",")
            {
                amount = amount.Replace(',', 'R');
                amount = amount.Replace('.', ',');
                amount = amount.Replace('R', '.');
            }

            return amount;
        }
    }
}
