/*
 * Returns StoredValueCardType of the detail at the index for any detail type, or 0 when the index
 * lookup fails.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Dtl_Svc_Type : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                int svctype = 0;

                if (GetDetailValue(index))
                {
                    svctype = checkDetailItem.StoredValueCardType;
                }
                return new value_type(svctype);
            }
        }
    }
}
