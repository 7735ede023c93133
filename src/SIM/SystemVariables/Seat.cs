/*
 * Returns the active seat, parsed from the ops context's text with int.Parse, or 0 when no seat is
 * set.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class Seat : OpsSystemVariable
    {
        internal override value_type Value {
            get {
                int activeSeatIndex = 0;
                if (OP.OpsContext.ActiveSeat != null)
                {
                    activeSeatIndex = int.Parse(OP.OpsContext.ActiveSeat);
                }
                return new value_type(activeSeatIndex);
            }
        }
    }
}
