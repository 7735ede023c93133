/*
 * Returns the transaction employee's first name from the ops context, or an empty string when that
 * name is null.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class TrEmp_FName : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                if (OP.OpsContext.TransEmployeeFirstName != null)
                {
                    return new value_type(OP.OpsContext.TransEmployeeFirstName);
                }
                return new value_type(string.Empty);
            }
        }
    }
}
