/*
 * Returns the transaction employee's check name from the ops context, or an empty string when that
 * name is null.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class TrEmp_ChkName : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                if (OP.OpsContext.TransEmployeeCheckName != null)
                {
                    return new value_type(OP.OpsContext.TransEmployeeCheckName);
                }
                return new value_type(string.Empty);
            }
        }
    }
}
