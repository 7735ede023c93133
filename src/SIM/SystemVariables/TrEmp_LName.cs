/*
 * Returns the transaction employee's last name from the ops context, or an empty string when that
 * name is null.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class TrEmp_LName : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                if (OP.OpsContext.TransEmployeeLastName != null)
                {
                    return new value_type(OP.OpsContext.TransEmployeeLastName);
                }
                return new value_type(string.Empty);
            }
        }
    }
}
