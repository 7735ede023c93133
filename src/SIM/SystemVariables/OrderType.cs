using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class OrderType : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                // Enum value cast to its integer order type number.
                return new value_type((int)OP.OpsContext.OrderTypeNumber);
            }
        }
    }
}
