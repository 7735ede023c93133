// Stand-in for the labor proxy's parameter and result types (clock in/out, breaks, jobs, employee labor details).
using System;
using System.Collections;
using System.Collections.Generic;

namespace ELMETOR.myLabor.Proxy.Parameters
{
    public class AssignIDToAllEmployeeLocationsParams
    {
        public string IDToAssign { get; set; }
        public string PayrollID { get; set; }
        public string posID { get; set; }
    }

    public enum AssignIDToEmployeeStatus
    {
        InvalidParameters,
        RecordExistsOnTimeclock,
        RecordNotFoundOnTimeclock,
        Success,
        UnknownError,
    }

    public class BreakConfig
    {
        public bool authReqdEarlyInPaidBreak { get; set; }
        public bool authReqdEarlyInUnpaidBreak { get; set; }
        public bool authReqdEarlyOutPaidBreak { get; set; }
        public bool authReqdEarlyOutUnpaidBreak { get; set; }
        public bool authReqdLateInPaidBreak { get; set; }
        public bool authReqdLateInUnpaidBreak { get; set; }
        public bool authReqdLateOutPaidBreak { get; set; }
        public bool authReqdLateOutUnpaidBreak { get; set; }
        public bool enforceScheduledBreaks { get; set; }
        public bool promptForBreak { get; set; }
        public bool promptForBreakName { get; set; }
    }

    public class BreakDetail
    {
        public string Name { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }

    public class BreakDetailCollection : List<BreakDetail>
    {
    }

    public class BreakRuleCollection : List<BreakRule>
    {
    }

    public class JobCollection : List<Job>
    {
    }

    /// <summary>
    /// A job an employee can clock in to.
    /// </summary>
    public class Job
    {
        public int JobID { get; set; }
        public string JobName { get; set; }
        public int EntPosRef { get; set; }
        public int JobCategory { get; set; }
        public int LaborCategory { get; set; }
        public int OverrideEmpClass { get; set; }
        public int RevenueCenter { get; set; }
        public bool DeclareDirectTips { get; set; }
        public bool DeclareIndirectTips { get; set; }
        public bool PrintTips { get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// One clock in/out of an employee's labor record.
    /// </summary>
    public class LaborDetails
    {
        public DateTime businessDate { get; set; }
        public DateTime clockInDateTime { get; set; }
        public DateTime clockOutDateTime { get; set; }
        public int jobCode { get; set; }
    }

    public class BreakRule
    {
        public int DurationBeforeBreak { get; set; }
        public int EntRef { get; set; }
        public int GraceEarlyClockIn { get; set; }
        public int GraceEarlyClockOut { get; set; }
        public int GraceLateClockIn { get; set; }
        public int GraceLateClockOut { get; set; }
        public int MaxDurationBeforeBreak { get; set; }
        public bool Minor { get; set; }
        public string Name { get; set; }
        public bool PaidBreak { get; set; }
        public bool AutoScheduleBreaks { get; set; }
        public bool AvailableForManualSchedule { get; set; }
        public int BreakDuration { get; set; }
    }

    public enum ClockErrorCode
    {
        ERR_SUCCESS = 0,
        Successful = 0,
        Logical,
        Technical,
    }

    public class ClockInOutInfo
    {
        public string AuthPayrollID { get; set; }
        public double CashTips { get; set; }
        public bool ClockIn { get; set; }
        public EmployeeClockInOutStatus ClockInOutStatus { get; set; }
        public double IndirectTips { get; set; }
        public int JobCode { get; set; }
        public string PayrollID { get; set; }
        public int RevenueCenter { get; set; }
        public BreakRule SelectedBreak { get; set; }
        public int ShiftNumber { get; set; }
        public DateTime Time { get; set; }
    }

    public class ClockOutResult
    {
        public ClockOutResult()
        {
        }

        public ClockOutResult(DateTime time, decimal accumulatedHours, bool accumulatedHoursAvailable, ClockErrorCode errorCode)
        {
            Time = time;
            AccumulatedHours = accumulatedHours;
            AccumlatedHoursAvailable = accumulatedHoursAvailable;
            ErrorCode = errorCode;
        }

        public DateTime Time { get; set; }
        public bool AccumlatedHoursAvailable { get; set; }
        public decimal AccumulatedHours { get; set; }
        public ClockErrorCode ErrorCode { get; set; }
    }

    public class ClockResult
    {
        public ClockResult()
        {
        }

        public ClockResult(DateTime time, ClockErrorCode errorCode)
        {
            Time = time;
            ErrorCode = errorCode;
        }

        public DateTime Time { get; set; }
        public ClockErrorCode ErrorCode { get; set; }
    }

    public enum EmployeeClockInOutStatus
    {
        ClockInLongerThanSched,
        ClockInUnscheduled,
        ClockOut,
        GoingOnBreak,
        GoingOnPaidBreak,
        NOT_CLOCKED_IN,
        ON_DUTY,
        ON_UNPAID_BREAK,
        Off,
        OnTime,
    }

    public class EmployeeClockInState
    {
        public bool ClockedIn { get; set; }
        public int JobCode { get; set; }
        public int RevenueCenter { get; set; }
        public ValidateEmpIDStatus Status { get; set; }
    }

    public class EmployeeInfoRequestParams
    {
        public string EmpID { get; set; }
        public string TypeString { get; set; }
    }

    public class EmployeeLaborDetails
    {
        public List<LaborDetails> details { get; set; }
    }

    public class EmployeeLaborRequestParams
    {
        public DateTime endBusinessDate { get; set; }
        public string payPeriod { get; set; }
        public string payrollIdent;
        public int revenueCenterPOSRef { get; set; }
        public DateTime startBusinessDate { get; set; }
    }

    public class EmployeePrivileges
    {
        public bool AuthClockInOutOutsideSchedule { get; set; }
        public bool AuthClockOutWithOpenChecks { get; set; }
        public bool AuthClockOutWithOpenTills { get; set; }
        public bool AuthorizeClockIns { get; set; }
        public bool ClockInOutOutsideSchedule { get; set; }
        public bool ClockOutWithOpenChecks { get; set; }
        public bool ClockOutWithOpenTills { get; set; }
        public bool OverrideClockInOutGrace { get; set; }
        public bool OverrideScheduledJob { get; set; }
        public string PayrollID { get; set; }
        public bool PerformClockIn { get; set; }
        public bool ReprintTimeCard { get; set; }
    }

    public class EmployeeTerminationInfo
    {
        public string PayrollID { get; set; }
        public DateTime TerminationDate { get; set; }
    }

    public class EmployeeTerminationResult
    {
        public string Messages { get; set; }
        public bool Successful { get; set; }
    }

    public class JobCodeTotalsRequestParams
    {
        public DateTime businessDate { get; set; }
        public int revenueCenterPOSRef { get; set; }
    }

    public class ScheduleDetail
    {
        public BreakDetailCollection Breaks { get; set; } = new BreakDetailCollection();
    }

    public enum ValidateEmpIDStatus
    {
        ACTIVE_REPORT_FIRST,
        ACTIVE_WITHOUT_REPORT,
        ACTIVE_WITHOUT_REPORT_FIRST_PROMPT,
        BeforeMinClockOutInterval,
        CHANGE_JOBS,
        CLOCKED_IN,
        EMP_ID_MYLABOR_OFFLINE,
        EMP_ID_NOT_FOUND,
        EmployeeIDInvalid,
        FAIL_CLOCKED_OUT_SINCE,
        IDNotUnique,
        Inactive,
        NO_ACTIVE_JOBS,
        NotAssigned,
        NotFound,
        NullJobCode,
        ON_BREAK,
        RequestedEmployeeClockStateNotPreferred,
    }

    public class ValidatedEmployeeInfo
    {
        public bool AllowScheduledJobOverride { get; set; }
        public string CheckName { get; set; }
        public EmployeeClockInOutStatus ClockInOutStatus { get; set; }
        public bool ClockedIn { get; set; }
        public ScheduleDetail CurrentScheduledShift { get; set; }
        public double DirectTips { get; set; }
        public BreakDetail EarlyFromBreak { get; set; }
        public BreakDetail EarlyToBreak { get; set; }
        public int EmpSeq { get; set; }
        public bool EnableTimeClockSchedule { get; set; }
        public bool EnforceScheduledBreaks { get; set; }
        public string FirstName { get; set; }
        public double IndirectTips { get; set; }
        public bool IsMinor { get; set; }
        public JobCollection Jobs { get; set; }
        public string LastName { get; set; }
        public DateTime LastStatusChange { get; set; }
        public BreakDetail LateFromBreak { get; set; }
        public BreakDetail LateToBreak { get; set; }
        public string MiddleName { get; set; }
        public int MinimumClockedOutInterval { get; set; }
        public ScheduleDetail NextScheduledShift { get; set; }
        public ArrayList OtherStoresClockedIn { get; set; }
        public string PayrollID { get; set; }
        public EmployeePrivileges Privileges { get; set; }
        public bool ReqAuthEarlyClockIn { get; set; }
        public bool ReqAuthEarlyClockOut { get; set; }
        public bool ReqAuthLateClockIn { get; set; }
        public bool ReqAuthLateClockOut { get; set; }
        public BreakDetail ScheduledPunchBreak { get; set; }
        public ScheduleDetail ScheduledPunchShift { get; set; }
        public BreakRule SelectedBreak { get; set; }
        public Job SelectedJob { get; set; }
        public ValidateEmpIDStatus Status { get; set; }
        public string Suffix { get; set; }
    }

    public class ValidatedEmployeeInfoExt
    {
        public BreakConfig BreakConfig { get; set; }
        public BreakRuleCollection BreakRules { get; set; }
        public ValidatedEmployeeInfo EmployeeInformation { get; set; }
        public DateTime TimeclockTimeUtc { get; set; }
    }

}
