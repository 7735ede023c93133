/*
 * Returns the guest count of the current check as held in the ops context.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class Gst : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                return new value_type(OP.OpsContext.CheckGuestCount);
            }
        }
    }
}
