// Stand-in for the labor proxy's employee information helper: break, schedule and punch checks worked out from the
// employee information the labor service returned (times in UTC; grace periods and break lengths in minutes).
using System;
using System.Linq;

namespace ELMETOR.myLabor.Proxy.Parameters
{
    public static class EmplInfoHelper
    {
        /// <summary>Whether the employee is on a break now.</summary>
        public static bool OnBreak(ValidatedEmployeeInfo info)
        {
            return info != null && (info.Status == ValidateEmpIDStatus.ON_BREAK || info.ClockInOutStatus == EmployeeClockInOutStatus.ON_UNPAID_BREAK);
        }

        /// <summary>Whether clocking in ends a break whose return time must be checked.</summary>
        public static bool NeedClockingInFromBreakChecks(ValidatedEmployeeInfo info)
        {
            return OnBreak(info) && info.SelectedBreak != null;
        }

        /// <summary>When the break the employee is on ends, in local time.</summary>
        public static DateTime GetExpectedBreakReturnTimeLocal(ValidatedEmployeeInfo info)
        {
            return ExpectedBreakReturnUtc(info).ToLocalTime();
        }

        /// <summary>
        /// Compares the return from break with its expected time: Off when earlier than its grace allows,
        /// ClockInLongerThanSched when later, else OnTime. beforeScheduledTime tells whether the break
        /// configuration asks for an authorization for that.
        /// </summary>
        public static EmployeeClockInOutStatus CheckBreakReturnTime(ValidatedEmployeeInfo info, BreakConfig config, DateTime timeUtc, ref bool beforeScheduledTime)
        {
            BreakRule rule = info.SelectedBreak;
            DateTime expected = ExpectedBreakReturnUtc(info);
            if (timeUtc < expected.AddMinutes(-rule.GraceEarlyClockIn))
            {
                beforeScheduledTime = config != null && (rule.PaidBreak ? config.authReqdEarlyInPaidBreak : config.authReqdEarlyInUnpaidBreak);
                return EmployeeClockInOutStatus.Off;
            }
            if (timeUtc > expected.AddMinutes(rule.GraceLateClockIn))
            {
                beforeScheduledTime = config != null && (rule.PaidBreak ? config.authReqdLateInPaidBreak : config.authReqdLateInUnpaidBreak);
                return EmployeeClockInOutStatus.ClockInLongerThanSched;
            }
            return EmployeeClockInOutStatus.OnTime;
        }

        /// <summary>
        /// Compares going on the break with the scheduled break of that name (its start is the clock out time):
        /// Off when earlier than its grace allows, ClockInLongerThanSched when later, else OnTime (also when
        /// no such break is scheduled).
        /// </summary>
        public static EmployeeClockInOutStatus GoingOnBreakCheck(ValidatedEmployeeInfo info, DateTime timeUtc, BreakRule rule, out DateTime clockOutTime)
        {
            clockOutTime = timeUtc;
            ScheduleDetail shift = info.CurrentScheduledShift ?? info.ScheduledPunchShift;
            BreakDetail scheduled = info.ScheduledPunchBreak
                ?? (shift != null && rule != null ? shift.Breaks.FirstOrDefault(b => b.Name == rule.Name) : null);
            if (scheduled == null || rule == null)
            {
                return EmployeeClockInOutStatus.OnTime;
            }
            clockOutTime = scheduled.Start;
            if (timeUtc < scheduled.Start.AddMinutes(-rule.GraceEarlyClockOut))
            {
                return EmployeeClockInOutStatus.Off;
            }
            if (timeUtc > scheduled.Start.AddMinutes(rule.GraceLateClockOut))
            {
                return EmployeeClockInOutStatus.ClockInLongerThanSched;
            }
            return EmployeeClockInOutStatus.OnTime;
        }

        /// <summary>Whether the employee is clocked in at other stores (listed in OtherStoresClockedIn).</summary>
        public static bool ClockedInAtOtherStores(ValidatedEmployeeInfo info, ref bool beforeScheduledTime)
        {
            return info.OtherStoresClockedIn != null && info.OtherStoresClockedIn.Count > 0;
        }

        /// <summary>
        /// Whether the clock in is scheduled: always when the time clock schedule is not used, else when a shift is
        /// scheduled now. A scheduled clock in is on time.
        /// </summary>
        public static bool ClockInScheduled(ValidatedEmployeeInfo info, BreakConfig config, ref EmployeeClockInOutStatus status, object logger)
        {
            if (!info.EnableTimeClockSchedule || info.CurrentScheduledShift != null || info.ScheduledPunchShift != null)
            {
                status = EmployeeClockInOutStatus.OnTime;
                return true;
            }
            return false;
        }

        /// <summary>Whether the clock out is scheduled: always when the time clock schedule is not used, else when the employee is on a scheduled shift.
        /// A scheduled clock out is on time; one going on break keeps its break status.</summary>
        public static bool ClockOutScheduled(ValidatedEmployeeInfo info, BreakConfig config, ref EmployeeClockInOutStatus status, object logger)
        {
            if (!info.EnableTimeClockSchedule || info.CurrentScheduledShift != null)
            {
                if (status != EmployeeClockInOutStatus.GoingOnBreak && status != EmployeeClockInOutStatus.GoingOnPaidBreak)
                {
                    status = EmployeeClockInOutStatus.OnTime;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// False when the selected job is not one of the employee's jobs. unscheduledJob tells that the schedule is
        /// used and no shift is scheduled for the job now (unless the employee may override the scheduled job).
        /// </summary>
        public static bool ClockInJobScheduled(ValidatedEmployeeInfo info, object logger, ref bool unscheduledJob)
        {
            if (info.SelectedJob == null)
            {
                return true;
            }
            if (info.Jobs != null && info.Jobs.Count > 0 && !info.Jobs.Any(j => j.JobID == info.SelectedJob.JobID))
            {
                return false;
            }
            unscheduledJob = info.EnableTimeClockSchedule && info.CurrentScheduledShift == null && !info.AllowScheduledJobOverride;
            return true;
        }

        /// <summary>The earliest the employee may clock in again: the last clock out plus the minimum clocked-out interval, in local time.</summary>
        public static DateTime GetNextClockInTimeLocalForMinimumClockedOutInterval(ValidatedEmployeeInfo info)
        {
            return DateTime.SpecifyKind(info.LastStatusChange, DateTimeKind.Utc).AddMinutes(info.MinimumClockedOutInterval).ToLocalTime();
        }

        /// <summary>The time worked since the last clock in.</summary>
        public static TimeSpan GetPunchHours(ValidatedEmployeeInfo info, DateTime timeUtc)
        {
            TimeSpan span = timeUtc - info.LastStatusChange;
            return span < TimeSpan.Zero ? TimeSpan.Zero : span;
        }

        /// <summary>The time rounded to the nearest hundredth of an hour (36 seconds).</summary>
        public static DateTime RoundToHundredthOfHour(DateTime time)
        {
            long unit = TimeSpan.FromSeconds(36).Ticks;
            return new DateTime((time.Ticks + unit / 2) / unit * unit, time.Kind);
        }

        private static DateTime ExpectedBreakReturnUtc(ValidatedEmployeeInfo info)
        {
            int minutes = info.SelectedBreak != null ? info.SelectedBreak.BreakDuration : 0;
            return DateTime.SpecifyKind(info.LastStatusChange, DateTimeKind.Utc).AddMinutes(minutes);
        }
    }
}
