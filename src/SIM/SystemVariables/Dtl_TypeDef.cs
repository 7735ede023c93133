/*
 * Returns a detail's OptionBits as text, right-padded with spaces to a width fixed per detail
 * type.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Dtl_TypeDef : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                string dtlTypeDef = string.Empty;

                if (GetDetailValue(index))
                {
                    // The width depends on the type: 64 for menu items, 48 for discounts and
                    // service charges, and 88 for tenders.
                    switch (checkDetailItem.DetailType)
                    {
                        case DtlType.MenuItem:
                            DbMenuItemDetail mi = checkDetailItem as DbMenuItemDetail;
                            if (mi != null)
                            {
                                dtlTypeDef = mi.OptionBits.ToString();
                                // PadRight only adds spaces and never truncates. Text "1010"
                                // becomes "1010" followed by 60 spaces, while text longer than 64
                                // characters stays as it is.
                                dtlTypeDef = dtlTypeDef.PadRight(64);
                            }
                            break;

                        case DtlType.Discount:
                            DbDiscountDetail disc = checkDetailItem as DbDiscountDetail;
                            if (disc != null)
                            {
                                dtlTypeDef = disc.OptionBits.ToString();
                                dtlTypeDef = dtlTypeDef.PadRight(48);
                            }
                            break;

                        case DtlType.ServiceCharge:
                            DbServiceChargeDetail svc = checkDetailItem as DbServiceChargeDetail;
                            if (svc != null)
                            {
                                dtlTypeDef = svc.OptionBits.ToString();
                                dtlTypeDef = dtlTypeDef.PadRight(48);
                            }
                            break;

                        case DtlType.TenderMedia:
                            DbTenderMediaDetail tender = checkDetailItem as DbTenderMediaDetail;
                            if (tender != null)
                            {
                                dtlTypeDef = tender.OptionBits.ToString();
                                dtlTypeDef = dtlTypeDef.PadRight(88);
                            }
                            break;

                        // References, other types, a runtime type that does not match DetailType,
                        // or a failed lookup return an empty string with no padding.
                        default:
                            break;
                    }
                }

                return new value_type(dtlTypeDef);
            }
        }
    }
}
