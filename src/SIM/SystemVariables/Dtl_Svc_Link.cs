/*
 * Returns StoredValueCardID of the detail at the index for any detail type, or 0 when the index
 * lookup fails.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Dtl_Svc_Link : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                int svcLink = 0;

                if (GetDetailValue(index))
                {
                    svcLink = checkDetailItem.StoredValueCardID;
                }
                return new value_type(svcLink);
            }
        }
    }
}
