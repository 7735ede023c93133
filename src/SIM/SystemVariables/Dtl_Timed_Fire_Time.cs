/*
 * Reads and sets the timed fire delay of the indexed menu item detail in seconds, and keeps its
 * auto-fire moment in step when the delay is written.
 */
using System;

using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class Dtl_Timed_Fire_Time : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                int fireSeconds = 0;
                if (GetDetailValue(index) && checkDetailItem.DetailType == DtlType.MenuItem)
                {
                    // Convert.ToInt32 rounds the seconds to the nearest whole number rather than
                    // truncating them.
                    fireSeconds = Convert.ToInt32((checkDetailItem as DbMenuItemDetail).TimedFireTimeSpan.TotalSeconds);
                }
                return new value_type(fireSeconds);
            }
            set
            {
                // Non-integer values and details that are not menu items leave the detail
                // unchanged.
                if (GetDetailValue(index) && value.IsInteger && checkDetailItem.DetailType == DtlType.MenuItem)
                {
                    DbMenuItemDetail dbMenuItemDetail = checkDetailItem as DbMenuItemDetail;
                    TimeSpan maxSpan = TimeSpan.FromSeconds(Convert.ToDouble(value.Int));
                    // A value of 300 sets a five-minute delay and schedules firing five minutes
                    // after the current UTC time.
                    if (maxSpan > TimeSpan.Zero)
                    {
                        dbMenuItemDetail.TimedFireTimeSpan = maxSpan;
                        dbMenuItemDetail.AutoFireTime = DateTime.UtcNow.Add(maxSpan);
                    }
                    else
                    {
                        // Zero or a negative value clears the delay and resets the fire time to
                        // DateTime.MinValue.
                        dbMenuItemDetail.TimedFireTimeSpan = TimeSpan.Zero;
                        dbMenuItemDetail.AutoFireTime = DateTime.MinValue;
                    }
                    OP.CheckSession.DoSortCheckDetail = true;
                }
            }
        }
    }
}
