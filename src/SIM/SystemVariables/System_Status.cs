/*
 * Exposes Global.SystemStatus wrapped in a value_type, read fresh on each access.
 */
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class System_Status : OpsSystemVariable
    {
        internal override value_type Value => new value_type(Global.SystemStatus);
    }
}
