/*
 * Returns the object number chosen by GetDetailObjNum for the detail at the index, narrowed from
 * long to int before wrapping.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Dtl_ObjNum : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                long objnum = 0;
                if (GetDetailValue(index))
                {
                    objnum = GetDetailObjNum(checkDetailItem);
                }
                return new value_type((int)objnum);
            }
        }
    }
}
