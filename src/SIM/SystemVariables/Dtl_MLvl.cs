/*
 * Returns the main menu level index of the detail at the index, or 0 when the lookup fails or the
 * detail is not a menu item.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Dtl_MLvl : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                int mlvl = 0;

                if (GetDetailValue(index))
                {
                    mlvl = GetDetailMLvl(checkDetailItem);
                }

                return new value_type(mlvl);
            }
        }
    }
}
