/*
 * Returns the number of the check that the open guest check was reopened from, or 0 when there is
 * no session or guest check.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class LastCkNum : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                if (OP.CheckSession != null && OP.CheckSession.GuestCheck != null)
                {
                    return new value_type(OP.CheckSession.GuestCheck.ReopenedFromCheckNum);
                }
                return new value_type(0);
            }
        }
    }
}
