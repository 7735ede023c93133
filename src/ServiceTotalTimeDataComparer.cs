using System;
using System.Collections.Generic;

namespace Elmetor.Ops
{
    /// <summary>
    /// Orders check summaries by service total time, then by check number.
    /// </summary>
    internal class ServiceTotalTimeDataComparer : IComparer<CheckSummaryData>
    {
        /// <summary>
        /// Assumes both summaries have a service total time; the Value read has no null check.
        /// Equal times fall back to check number so the order stays stable.
        /// </summary>
        int IComparer<CheckSummaryData>.Compare(CheckSummaryData data1, CheckSummaryData data2)
        {
            DateTime time1 = data1.ServiceTotalTimeDateTimeLocal.Value;
            DateTime time2 = data2.ServiceTotalTimeDateTimeLocal.Value;
            if (time1 != time2)
            {
                return time1.CompareTo(time2);
            }

            return data1.CheckNumber.CompareTo(data2.CheckNumber);
        }
    }
}
