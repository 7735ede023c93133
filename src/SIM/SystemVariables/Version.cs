/*
 * Returns OpsContext.Version as a read-only variable; no setter is overridden here.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class Version : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                return new value_type(OP.OpsContext.Version);
            }
        }
    }
}
