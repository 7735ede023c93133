/*
 * Orders check summaries by an effective time, which is the autofire time for autofire checks and
 * the open time otherwise. Ties are broken by check number.
 */
using System;
using System.Collections.Generic;

namespace Elmetor.Ops
{
    // Utility class to sort Open Checks.
    class CheckSummaryDataComparer : IComparer<CheckSummaryData>
    {
        int IComparer<CheckSummaryData>.Compare(CheckSummaryData data1, CheckSummaryData data2)
        {
            // For example, an autofire check set for 14:00 sorts after a check opened at 13:30,
            // whenever it was opened.
            DateTime time1 = data1.IsAutofireCheck ? data1.AutofireDateTime.Value : data1.CheckOpenTime;
            DateTime time2 = data2.IsAutofireCheck ? data2.AutofireDateTime.Value : data2.CheckOpenTime;
            if (time1 != time2)
                return time1.CompareTo(time2);
            else
                return data1.CheckNumber.CompareTo(data2.CheckNumber);
        }
    }
}
