/*
 * Returns the group number of the open guest check in the current check session.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class GrpNum : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                return new value_type(OP.CheckSession.GuestCheck.GroupNum);
            }
        }
    }
}
