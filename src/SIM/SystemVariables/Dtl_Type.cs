/*
 * Returns the one-letter code from GetDetailType for the detail at the index, or an empty string
 * when the lookup fails.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Dtl_Type : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                string type = string.Empty;

                if (GetDetailValue(index))
                {
                    type = GetDetailType(checkDetailItem);
                }
                return new value_type(type);
            }
        }
    }
}
