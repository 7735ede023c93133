/*
 * Returns one detail's tax total from the guest check and then has the check session recalculate
 * its totals.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Dtl_TaxTtl : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                decimal taxTtl = 0.0m;

                if (GetDetailValue(index))
                {
                    // The detail tax is read before CalculateTotals runs, so the returned value
                    // reflects the state prior to that recalculation.
                    taxTtl = OP.CheckSession.GuestCheck.CalculateDetailTaxTotal(checkDetailItem, true);

                    //recalculate taxes.
                    OP.CheckSession.CalculateTotals();
                }

                return new value_type(taxTtl);
            }
        }
    }
}
