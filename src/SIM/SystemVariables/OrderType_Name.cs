/*
 * Returns the current order type name, or an empty string when the ops context or its name is
 * null.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class OrderType_Name : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                string orderTypeName = "";
                if (OP.OpsContext != null && OP.OpsContext.OrderTypeName != null)
                {
                    orderTypeName = OP.OpsContext.OrderTypeName;
                }
                return new value_type(orderTypeName);
            }
        }
    }
}
