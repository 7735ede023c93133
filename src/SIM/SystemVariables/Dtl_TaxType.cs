/*
 * Turns the tax settings of a detail into a hex string.
 */
using Elmetor.EGatewayHandlerCommon;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Dtl_TaxType : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                byte[] taxTypeBytes = null;
                string taxType = string.Empty;

                if (GetDetailValue(index))
                {
                    // Only menu items (TaxEnabled), discounts and service charges (Taxes) supply
                    // bytes; tenders, references and other types, or a runtime type that does not
                    // match DetailType, leave taxTypeBytes null.
                    switch (checkDetailItem.DetailType)
                    {
                        case DtlType.MenuItem:
                            var mi = checkDetailItem as DbMenuItemDetail;
                            if (mi != null)
                            {
                                taxTypeBytes = mi.TaxEnabled.GetBytes();
                            }
                            break;

                        case DtlType.Discount:
                            var disc = checkDetailItem as DbDiscountDetail;
                            if (disc != null)
                            {
                                taxTypeBytes = disc.Taxes.GetBytes();
                            }
                            break;

                        case DtlType.ServiceCharge:
                            var svc = checkDetailItem as DbServiceChargeDetail;
                            if (svc != null)
                            {
                                taxTypeBytes = svc.Taxes.GetBytes();
                            }
                            break;

                        default:
                            break;
                    }

                    // A null byte array skips the conversion, so the script gets an empty string
                    // instead of hex text; a failed index lookup also gives the empty string.
                    if (taxTypeBytes != null)
                    {
                        // The bytes from GetBytes are passed to ConvertUtils.BytesToHex together
                        // with the false argument, and the resulting text is returned unchanged.
                        taxType = ConvertUtils.BytesToHex(taxTypeBytes, false);
                    }

                }

                return new value_type(taxType);
            }
        }

    }
}
