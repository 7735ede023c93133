/*
 * Returns the transaction employee number held in the ops context, read on each access.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class TrEmp : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                return new value_type(OP.OpsContext.TransEmployeeNumber);
            }
        }
    }
}
