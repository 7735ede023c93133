/*
 * Returns the hex status text from GetDetailStatus for the detail at the index, or an empty string
 * when the lookup fails.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Dtl_Status : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                string dtlStatus = string.Empty;

                if (GetDetailValue(index))
                {
                    dtlStatus = GetDetailStatus(checkDetailItem);
                }
                return new value_type(dtlStatus);
            }
        }
    }
}
