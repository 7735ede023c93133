/*
 * Returns the object number of the employee who owns the open guest check, or 0 when there is no
 * check transaction or guest check.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class CkEmp : OpsSystemVariable
    {
        internal override value_type Value
        {
            get {
                if (OP.CheckTransactionIsActive && OP.CheckSession != null && OP.CheckSession.GuestCheck != null)
                {
                    return new value_type(OP.CheckSession.GuestCheck.CheckEmployee.ObjectNumber);
                }
                return new value_type(0);
            }
        }
    }
}
