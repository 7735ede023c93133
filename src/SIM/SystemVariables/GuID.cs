/*
 * Returns the open guest check's GUID text, or an empty string when there is no session, no guest
 * check or no GUID.
 */
using System;

using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class GuID : OpsSystemVariable
    {
        internal override value_type Value {
            get {
                string Str = "";
                if (OP.CheckSession != null && OP.CheckSession.GuestCheck != null && OP.CheckSession.GuestCheck.Guid != null)
                {
                    Str = OP.CheckSession.GuestCheck.Guid;
                }
                return new value_type(Str);
            }
        }
    }
}
