/*
 * Gives the open check's open time as whole seconds since the Unix epoch, or 0 when no check
 * transaction is active.
 */
using System;

using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class Chk_Open_Time_T : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                int openSeconds = 0;
                if (OP.CheckTransactionIsActive && OP.CheckSession != null &&
                    OP.CheckSession.GuestCheck != null)
                {
                    // Subtracting the epoch and casting to int drops fractions, so an open time
                    // 90.7 seconds after the epoch yields 90.
                    openSeconds = (int)(OP.CheckSession.GuestCheck.CheckOpenTime - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
                }
                return new value_type(openSeconds);
            }
        }
    }
}
