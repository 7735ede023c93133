/*
 * Returns the property number held in the ops context, read fresh on every access.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class Property : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                return new value_type(OP.OpsContext.PropertyNumber);
            }
        }
    }
}
