/*
 * Reports 1 while the workstation's offline state says it is online, and 0 otherwise.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class Client_Online : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                return new value_type(OP.OfflineState.IsOnline ? 1 : 0);
            }
        }
    }
}
