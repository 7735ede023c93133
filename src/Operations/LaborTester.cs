/*
 * Supplies canned labor responses so the clock-in, clock-out and break flows can be exercised
 * without a labor server. SendClockIn and SendClockOut return fixed successful results stamped
 * with the current UTC time. CreateFakeData builds a fresh employee, break configuration and
 * break-rule collection, then advances the static mTestNumber to pick one of twelve scenarios and
 * announce it through ops.ShowMessage. The private helpers fill in the defaults that each scenario
 * then overrides, so they run before the scenario switch. Because the counter is static,
 * successive calls across the process step through the scenarios in order and then wrap back to
 * the first.
 */
using ELMETOR.myLabor.Proxy.Parameters;
using System;
using System.Collections;

namespace Elmetor.Ops.Operations
{
    internal class LaborTester
    {
        #region Methods

        /// <summary>
        /// Always reports a successful clock-in at the current UTC time.
        /// </summary>
        public static ClockResult SendClockIn(ClockInOutInfo clockInfo)
        {
            return new ClockResult(DateTime.UtcNow, ClockErrorCode.ERR_SUCCESS);
        }

        /// <summary>
        /// Always reports a successful clock-out at the current UTC time, with the fixed values
        /// 3.5m and true.
        /// </summary>
        public static ClockOutResult SendClockOut(ClockInOutInfo clockInfo)
        {
            return new ClockOutResult(DateTime.UtcNow, 3.5m, true, ClockErrorCode.ERR_SUCCESS);

        }

        /// <summary>
        /// Creates fake data for labor operation testing
        /// </summary>
        public static CommandResult CreateFakeData(OpsProcessor ops, ref ValidatedEmployeeInfo emplInfo, ref BreakConfig breakConfig, ref BreakRuleCollection breakRules)
        {
            // All three ref arguments are replaced with new objects on every call, so nothing from
            // the caller's earlier values or from a previous scenario carries over.
            emplInfo = new ValidatedEmployeeInfo();
            breakConfig = new BreakConfig();
            breakRules = new BreakRuleCollection();

            // Order matters here. CreateFakeEmplInfo sets Jobs to an empty collection, which the
            // next line replaces with the two fake jobs. CreateFakeBreakData creates
            // SelectedBreak, which scenarios 7 to 9 write into.
            CreateFakeEmplInfo(emplInfo);
            emplInfo.Jobs = CreateFakeJobs();
            CreateFakePrivileges(emplInfo);
            CreateFakeBreakData(emplInfo);
            // SelectedJob is a separate Job instance with the same values as the first list entry
            // (JobID 999), not a reference into Jobs.
            emplInfo.SelectedJob = CreateFakeJob();
            BreakRule breakData = new BreakRule();
            breakData.EntRef = 1;
            breakData.Minor = false;
            breakData.Name = "Break Time";
            breakData.PaidBreak = false;

            // Trace: mTestNumber starts at 0, so the first call increments it to 1. Case 1 has no
            // label, so it goes to default without the completion message. Calls two through
            // twelve hit cases 2 to 12. The thirteenth call reaches 13, shows the completion
            // message and resets the counter to 1. The counter is a plain static int with no
            // locking.
            switch (++mTestNumber)
            {
                case 2:
                    // Removing index 1 leaves only the first fake job, JobID 999, which matches
                    // the single-job, no-prompt scenario.
                    emplInfo.Jobs.RemoveAt(1);
                    ops.ShowMessage("TEST " + mTestNumber.ToString() + ": Clock in - single job code (no prompt)");
                    break;
                case 3:
                    ops.ShowMessage("TEST " + mTestNumber.ToString() + ": Should clock out successfully");
                    emplInfo.ClockedIn = true;
                    // ClockOutWithOpenChecks is granted alongside ClockedIn, which matches the
                    // expected successful clock-out.
                    emplInfo.Privileges.ClockOutWithOpenChecks = true;
                    break;
                case 4:
                    ops.ShowMessage("TEST " + mTestNumber.ToString() + ": Clock in - fail - no jobs assigned");
                    // No jobs assigned is modelled as an empty JobCollection, not null.
                    emplInfo.Jobs = new JobCollection();
                    break;
                case 5:
                    ops.ShowMessage("TEST " + mTestNumber.ToString() + ": Clock in - fail - can't log in for 30 minutes");
                    emplInfo.Status = ValidateEmpIDStatus.FAIL_CLOCKED_OUT_SINCE;
                    emplInfo.LastStatusChange = DateTime.UtcNow.AddMinutes(-30);
                    emplInfo.MinimumClockedOutInterval = 1;
                    break;
                case 6:
                    ops.ShowMessage("TEST " + mTestNumber.ToString() + ": Clock in - clocked in at 3 other stores");
                    // OtherStoresClockedIn was created empty by CreateFakeEmplInfo, so these adds
                    // leave exactly three entries.
                    emplInfo.OtherStoresClockedIn.Add("Honolulu");
                    emplInfo.OtherStoresClockedIn.Add("Columbia");
                    emplInfo.OtherStoresClockedIn.Add("Florida");
                    break;
                case 7:
                    ops.ShowMessage("TEST " + mTestNumber.ToString() + ": Clock in from unpaid break - late returning");
                    breakConfig.authReqdLateInUnpaidBreak = true;
                    breakConfig.authReqdEarlyInUnpaidBreak = true;
                    emplInfo.ClockedIn = false;
                    emplInfo.ClockInOutStatus = EmployeeClockInOutStatus.ON_UNPAID_BREAK;
                    // Worked numbers: a break of 15 with 5 of late grace closes grace at 20, and
                    // the status change 30 minutes ago puts the return 10 past that.
                    emplInfo.SelectedBreak.BreakDuration = 15;
                    emplInfo.LastStatusChange = DateTime.UtcNow.AddMinutes(-30);
                    emplInfo.SelectedBreak.GraceEarlyClockIn = 5;
                    emplInfo.SelectedBreak.GraceLateClockIn = 5;
                    break;
                case 8:
                    ops.ShowMessage("TEST " + mTestNumber.ToString() + ": Clock in from unpaid break - late but within grace");
                    breakConfig.authReqdLateInUnpaidBreak = true;
                    breakConfig.authReqdEarlyInUnpaidBreak = true;
                    emplInfo.ClockedIn = false;
                    emplInfo.ClockInOutStatus = EmployeeClockInOutStatus.ON_UNPAID_BREAK;
                    emplInfo.SelectedBreak.BreakDuration = 15;
                    // Here 20 minutes since the status change is inside 15 plus 10 late grace,
                    // which is 25.
                    emplInfo.LastStatusChange = DateTime.UtcNow.AddMinutes(-20);
                    emplInfo.SelectedBreak.GraceEarlyClockIn = 10;
                    emplInfo.SelectedBreak.GraceLateClockIn = 10;
                    break;
                case 9:
                    ops.ShowMessage("TEST " + mTestNumber.ToString() + ": Clock in from paid break - late returning");
                    breakConfig.authReqdLateInUnpaidBreak = true;
                    breakConfig.authReqdEarlyInUnpaidBreak = true;
                    emplInfo.ClockedIn = false;
                    emplInfo.ClockInOutStatus = EmployeeClockInOutStatus.ON_UNPAID_BREAK;
                    emplInfo.SelectedBreak.BreakDuration = 15;
                    emplInfo.LastStatusChange = DateTime.UtcNow.AddMinutes(-30);
                    emplInfo.SelectedBreak.GraceEarlyClockIn = 5;
                    emplInfo.SelectedBreak.GraceLateClockIn = 5;
                    // The values are the same as in scenario 7, with SelectedBreak.PaidBreak
                    // turned on; ClockInOutStatus stays ON_UNPAID_BREAK.
                    emplInfo.SelectedBreak.PaidBreak = true;
                    break;
                case 10:
                    ops.ShowMessage("TEST " + mTestNumber.ToString() + ": Going on break 10 minutes early");
                    emplInfo.ClockedIn = true;
                    emplInfo.ClockInOutStatus = EmployeeClockInOutStatus.ON_DUTY;
                    // Twenty minutes on duty against the rule's DurationBeforeBreak of 30 gives
                    // the 10 minutes early named in the message.
                    emplInfo.LastStatusChange = DateTime.UtcNow.AddMinutes(-20);
                    ConfigureASingleBreakRule(emplInfo, breakConfig, breakRules);
                    break;
                case 11:
                    ops.ShowMessage("TEST " + mTestNumber.ToString() + ": should have gone on break 30 minutes ago");
                    emplInfo.ClockedIn = true;
                    emplInfo.ClockInOutStatus = EmployeeClockInOutStatus.ON_DUTY;
                    // 150 minutes on duty is 30 past the rule's MaxDurationBeforeBreak of 120.
                    emplInfo.LastStatusChange = DateTime.UtcNow.AddMinutes(-150);
                    ConfigureASingleBreakRule(emplInfo, breakConfig, breakRules);
                    break;
                case 12:
                    ops.ShowMessage("TEST " + mTestNumber.ToString() + ": Go on break within grace");
                    emplInfo.ClockedIn = true;
                    emplInfo.ClockInOutStatus = EmployeeClockInOutStatus.ON_DUTY;
                    // 60 minutes on duty falls between DurationBeforeBreak 30 and
                    // MaxDurationBeforeBreak 120.
                    emplInfo.LastStatusChange = DateTime.UtcNow.AddMinutes(-60);
                    ConfigureASingleBreakRule(emplInfo, breakConfig, breakRules);
                    break;
                default:
                    // Skipping the completion message while the counter is still 1 keeps it off
                    // the very first call.
                    if (mTestNumber != 1)
                    {
                        ops.ShowMessage("ALL TESTS COMPLETED - RESTARTING TESTS");
                    }
                    mTestNumber = 1;
                    ops.ShowMessage("TEST " + mTestNumber.ToString() + ": Clock in - prompt for job code (2 of them)");
                    break;
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Turns on break prompting, every early and late authorization flag for paid and unpaid
        /// breaks, and scheduled-break enforcement. It then adds one unpaid rule with a 30 to 120
        /// window and 10 of grace on each side. Scenarios 10 to 12 time the on-duty period against
        /// that window.
        /// </summary>
        private static void ConfigureASingleBreakRule(ValidatedEmployeeInfo emplInfo,
                                                    BreakConfig breakConfig,
                                                    BreakRuleCollection breakRules)
        {
            breakConfig.promptForBreak = true;
            breakConfig.promptForBreakName = true;
            breakConfig.authReqdEarlyInPaidBreak = true;
            breakConfig.authReqdEarlyInUnpaidBreak = true;
            breakConfig.authReqdEarlyOutPaidBreak = true;
            breakConfig.authReqdEarlyOutUnpaidBreak = true;
            breakConfig.authReqdLateInPaidBreak = true;
            breakConfig.authReqdLateInUnpaidBreak = true;
            breakConfig.authReqdLateOutPaidBreak = true;
            breakConfig.authReqdLateOutUnpaidBreak = true;
            breakConfig.enforceScheduledBreaks = true;
            breakConfig.authReqdLateInUnpaidBreak = true;
            breakConfig.authReqdEarlyInUnpaidBreak = true;
            BreakRule data = new BreakRule();
            data.DurationBeforeBreak = 30;
            data.MaxDurationBeforeBreak = 120;
            data.PaidBreak = false;
            data.GraceEarlyClockIn = 10;
            data.GraceEarlyClockOut = 10;
            data.GraceLateClockIn = 10;
            data.GraceLateClockOut = 10;
            breakRules.Add(data);
        }

        /// <summary>
        /// Baseline employee: not clocked in, with status ACTIVE_WITHOUT_REPORT_FIRST_PROMPT. Each
        /// nested schedule and break object is created, and each schedule gets an empty Breaks
        /// collection rather than null, so scenarios can set fields or add entries without
        /// allocating them first.
        /// </summary>
        private static void CreateFakeEmplInfo(ValidatedEmployeeInfo emplInfo)
        {
            emplInfo.AllowScheduledJobOverride = false;
            emplInfo.CheckName = "My Check Name";
            emplInfo.ClockedIn = false;
            emplInfo.ClockInOutStatus = EmployeeClockInOutStatus.NOT_CLOCKED_IN;
            emplInfo.CurrentScheduledShift = new ScheduleDetail();
            emplInfo.CurrentScheduledShift.Breaks = new BreakDetailCollection();
            emplInfo.DirectTips = 0.0;
            emplInfo.EarlyFromBreak = new BreakDetail();
            emplInfo.EarlyToBreak = new BreakDetail();
            emplInfo.EmpSeq = 1;
            emplInfo.EnableTimeClockSchedule = false;
            emplInfo.EnforceScheduledBreaks = false;
            emplInfo.FirstName = "First";
            emplInfo.IndirectTips = 0.0;
            emplInfo.IsMinor = false;
            emplInfo.Jobs = new JobCollection();
            emplInfo.LastName = "Last";
            // Scenarios that do not set LastStatusChange keep this value of 30 minutes before the
            // call.
            emplInfo.LastStatusChange = DateTime.UtcNow.AddMinutes(-30);
            emplInfo.LateFromBreak = new BreakDetail();
            emplInfo.LateToBreak = new BreakDetail();
            emplInfo.MiddleName = "Middle";
            emplInfo.MinimumClockedOutInterval = 0;
            emplInfo.NextScheduledShift = new ScheduleDetail();
            emplInfo.NextScheduledShift.Breaks = new BreakDetailCollection();
            emplInfo.OtherStoresClockedIn = new ArrayList();
            emplInfo.PayrollID = "1";
            emplInfo.ReqAuthEarlyClockIn = false;
            emplInfo.ReqAuthEarlyClockOut = false;
            emplInfo.ReqAuthLateClockIn = false;
            emplInfo.ReqAuthLateClockOut = false;
            emplInfo.ScheduledPunchBreak = new BreakDetail();
            emplInfo.ScheduledPunchShift = new ScheduleDetail();
            emplInfo.ScheduledPunchShift.Breaks = new BreakDetailCollection();
            emplInfo.Status = ValidateEmpIDStatus.ACTIVE_WITHOUT_REPORT_FIRST_PROMPT;
            emplInfo.Suffix = "Dr";
        }

        /// <summary>
        /// Each CreateFakeJob call returns a new instance, so changing the second job's JobID, name
        /// and EntPosRef leaves the first job at 999.
        /// </summary>
        private static JobCollection CreateFakeJobs()
        {
            JobCollection jobs = new JobCollection();
            Job job = CreateFakeJob();
            jobs.Add(job);
            job = CreateFakeJob();
            job.JobID = 2222;
            job.JobName = "Fake Job 2";
            job.EntPosRef = 2;
            jobs.Add(job);

            return jobs;
        }

        /// <summary>
        /// This shared job template is used both for the two list entries and for SelectedJob.
        /// </summary>
        private static Job CreateFakeJob()
        {
            Job job = new Job();
            job.DeclareDirectTips = true;
            job.DeclareIndirectTips = true;
            job.EntPosRef = 999;
            job.JobCategory = 0;
            job.JobID = 999;
            job.JobName = "My Cook";
            job.LaborCategory = 1;
            job.OverrideEmpClass = 0;
            job.PrintTips = false;
            job.RevenueCenter = 1;
            job.Type = "Job Type";
            return job;
        }

        /// <summary>
        /// Every privilege starts off; only scenario 3 later grants ClockOutWithOpenChecks.
        /// </summary>
        private static void CreateFakePrivileges(ValidatedEmployeeInfo emplInfo)
        {
            emplInfo.Privileges.AuthClockInOutOutsideSchedule = false;
            emplInfo.Privileges.AuthClockOutWithOpenChecks = false;
            emplInfo.Privileges.AuthClockOutWithOpenTills = false;
            emplInfo.Privileges.AuthorizeClockIns = false;
            emplInfo.Privileges.ClockInOutOutsideSchedule = false;
            emplInfo.Privileges.ClockOutWithOpenChecks = false;
            emplInfo.Privileges.ClockOutWithOpenTills = false;
            emplInfo.Privileges.OverrideClockInOutGrace = false;
            emplInfo.Privileges.OverrideScheduledJob = false;
            emplInfo.Privileges.PayrollID = "1";
            emplInfo.Privileges.PerformClockIn = false;
            emplInfo.Privileges.ReprintTimeCard = false;
        }

        /// <summary>
        /// Replaces SelectedBreak with a zeroed rule named My Break; scenarios 7 to 9 then set its
        /// duration, grace and paid flag.
        /// </summary>
        private static void CreateFakeBreakData(ValidatedEmployeeInfo emplInfo)
        {
            emplInfo.SelectedBreak = new BreakRule();
            emplInfo.SelectedBreak.AutoScheduleBreaks = false;
            emplInfo.SelectedBreak.AvailableForManualSchedule = false;
            emplInfo.SelectedBreak.BreakDuration = 0;
            emplInfo.SelectedBreak.DurationBeforeBreak = 0;
            emplInfo.SelectedBreak.EntRef = 1;
            emplInfo.SelectedBreak.GraceEarlyClockIn = 0;
            emplInfo.SelectedBreak.GraceEarlyClockOut = 0;
            emplInfo.SelectedBreak.GraceLateClockIn = 0;
            emplInfo.SelectedBreak.GraceLateClockOut = 0;
            emplInfo.SelectedBreak.MaxDurationBeforeBreak = 0;
            emplInfo.SelectedBreak.Minor = false;
            emplInfo.SelectedBreak.Name = "My Break";
            emplInfo.SelectedBreak.PaidBreak = false;
        }

        #endregion

        #region Data
        /// <summary>
        /// This scenario counter is shared by every CreateFakeData call in the process. It holds 0
        /// until the first call and 1 to 12 afterwards.
        /// </summary>
        static int mTestNumber;
        #endregion
    }
}
