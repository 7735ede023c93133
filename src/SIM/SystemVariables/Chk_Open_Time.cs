/*
 * Gives the open check's open time as local-time text in MM/dd/yy HH:mm:ss form, or an empty
 * string when there is no check session or guest check.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class Chk_Open_Time : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                string openTime = "";
                if (OP.CheckSession != null && OP.CheckSession.GuestCheck != null)
                {
                    openTime = $"{OP.CheckSession.GuestCheck.CheckOpenTime.ToLocalTime():MM/dd/yy HH:mm:ss}";
                }
                return new value_type(openTime);
            }
        }
    }
}
