/*
 * Returns the Seat of the detail at the index for any detail type, or 0 when the index lookup
 * fails.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Dtl_Seat : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                int seat = 0;

                if (GetDetailValue(index))
                {
                    seat = checkDetailItem.Seat;
                }
                return new value_type(seat);

            }
        }
    }
}
