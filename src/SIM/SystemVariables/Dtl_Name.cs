/*
 * Returns the detail's name in OP.CurrentLangId, using GetDetailName's reference and extensibility
 * data overrides, or an empty string on a failed lookup.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Dtl_Name : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                string dtlname = string.Empty;
                if (GetDetailValue(index))
                {
                    dtlname = GetDetailName(checkDetailItem, OP.CurrentLangId);
                }
                return new value_type(dtlname);
            }
        }
    }
}
