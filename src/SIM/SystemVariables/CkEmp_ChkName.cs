/*
 * Returns the check name of the employee who owns the open guest check, or an empty string when
 * there is no check transaction or guest check.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class CkEmp_ChkName : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                if (OP.CheckTransactionIsActive && OP.CheckSession != null && OP.CheckSession.GuestCheck != null)
                {
                    return new value_type(OP.CheckSession.GuestCheck.CheckEmployee.CheckName);
                }
                return new value_type(string.Empty);
            }
        }
    }
}
