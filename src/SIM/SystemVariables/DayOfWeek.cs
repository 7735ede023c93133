/*
 * Returns today's weekday from the local clock as an integer, where Sunday is 0 and Saturday is 6,
 * following System.DayOfWeek.
 */
using System;

using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class DayOfWeek : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                DateTime now = DateTime.Now;
                System.DayOfWeek dayOfWeek = now.DayOfWeek;
                return new value_type((int)dayOfWeek);
            }
        }
    }
}
