/*
 * Returns GetDetailQty for the detail at the index, which is SalesCount for the four priced detail
 * types and 0 otherwise.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Dtl_Qty : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                int qty = 0;

                if (GetDetailValue(index))
                {
                    qty = GetDetailQty(checkDetailItem);
                }
                return new value_type(qty);
            }
        }
    }
}
