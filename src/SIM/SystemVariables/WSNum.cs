/*
 * Returns the workstation number held in the ops context, read on each access.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class WSNum : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                return new value_type(OP.OpsContext.WorkstationNumber);
            }
        }
    }
}
