/*
 * Returns the sub menu level index of the detail at the index, or 0 when the lookup fails or the
 * detail is not a menu item.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Dtl_SLvl : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                int slvl = 0;

                if (GetDetailValue(index))
                {
                    slvl = GetDetailSLvl(checkDetailItem);
                }

                return new value_type(slvl);
            }
        }
    }
}
