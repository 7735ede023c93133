/*
 * Returns the Total of the detail at the index, but only for menu item, discount, service charge
 * and tender details.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Dtl_Ttl : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                decimal ttl = 0.0m;

                if (GetDetailValue(index))
                {
                    // Reference and any other detail types fall through to 0 even if their Total
                    // is set, and a failed lookup also yields 0.
                    switch (checkDetailItem.DetailType)
                    {
                        case DtlType.MenuItem:
                        case DtlType.Discount:
                        case DtlType.ServiceCharge:
                        case DtlType.TenderMedia:
                            ttl = checkDetailItem.Total;
                            break;

                        default:
                            break;
                    }
                }
                return new value_type(ttl);
            }
        }
    }
}
