/*
 * Exposes the ops context's order type number to scripts as a read-only value.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class OrderType : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                // The current order type number.
                return new value_type(OP.OpsContext.OrderTypeNumber);
            }
        }
    }
}
