// Stand-in for the labor service behind the labor proxy: it records clock in/out punches and terminations per payroll id
// (in memory and in Output/LaborPunches.log, whose punches are read back at the first request of a start) and answers clock
// status and labor details from them. Jobs an employee may
// clock in to come from setting "Labor.Jobs" ("id:name;id:name"), the break rules from setting "Labor.Breaks" (the same form);
// with break rules, clock-out asks about the break and its name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;
using Elmetor.TotalsPosting;
using ELMETOR.myLabor.Proxy.Parameters;

namespace ELMETOR.myLabor.Proxy
{
    public static class LaborService
    {
        private class EmployeeLabor
        {
            public bool ClockedIn;
            public int JobCode;
            public int RevenueCenter;
            public DateTime LastStatusChange;
            public bool Terminated;
            public string AssignedId;
            public readonly List<LaborDetails> Punches = new List<LaborDetails>();
        }

        private static readonly Dictionary<string, EmployeeLabor> sEmployees = new Dictionary<string, EmployeeLabor>(StringComparer.OrdinalIgnoreCase);
        private static bool sPunchesRead;

        /// <summary>
        /// Answers one labor request (XML of its parameters) with the XML of its result.
        /// </summary>
        public static string Handle(CGwLaborMessageType messageType, string data, out CGwErrorCode rc)
        {
            rc = CGwErrorCode.OK;
            lock (sEmployees)
            {
                ReadPunches();
                switch (messageType)
                {
                    case CGwLaborMessageType.GetEmplInfo:
                        return ToXml(GetEmployeeInfo(FromXml<EmployeeInfoRequestParams>(data)));
                    case CGwLaborMessageType.eLaborEmployeeInfoMessage:
                        return ToXml(GetClockInState(FromXml<EmployeeInfoRequestParams>(data)));
                    case CGwLaborMessageType.PunchInEmployee:
                    case CGwLaborMessageType.PunchOutEmployee:
                        return Punch(messageType, FromXml<ClockInOutInfo>(data));
                    case CGwLaborMessageType.GetEmplSummaryLabor:
                        return ToXml(GetSummaryLabor(FromXml<EmployeeLaborRequestParams>(data)));
                    case CGwLaborMessageType.eLaborEmployeeLaborRequestMessage:
                        return ToXml(GetLaborDetails(FromXml<EmployeeLaborRequestParams>(data)));
                    case CGwLaborMessageType.EmployeeTermination:
                        return ToXml(Terminate(FromXml<EmployeeTerminationInfo>(data)));
                    case CGwLaborMessageType.mtLaborAssignIDToEmployee:
                        return ToXml(AssignId(FromXml<AssignIDToAllEmployeeLocationsParams>(data)));
                    default:
                        rc = CGwErrorCode.CGwInvalidRequest;
                        return null;
                }
            }
        }

        private static EmployeeLabor Employee(string payrollId)
        {
            EmployeeLabor labor;
            string key = payrollId ?? string.Empty;
            if (!sEmployees.TryGetValue(key, out labor))
            {
                labor = new EmployeeLabor();
                sEmployees[key] = labor;
            }
            return labor;
        }

        /// <summary>The "id:name" entries of the setting (the jobs, or as jobs the break rules).</summary>
        private static JobCollection ConfiguredJobs(string setting = "Labor.Jobs")
        {
            JobCollection jobs = new JobCollection();
            string text = EGatewayEnvironment.Instance.GetConfigValue(setting, string.Empty);
            foreach (string entry in text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = entry.Split(new[] { ':' }, 2);
                int id;
                if (int.TryParse(parts[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                {
                    jobs.Add(new Job { JobID = id, EntPosRef = id, JobName = parts.Length > 1 ? parts[1].Trim() : parts[0].Trim() });
                }
            }
            return jobs;
        }

        private static BreakRuleCollection ConfiguredBreaks()
        {
            BreakRuleCollection breaks = new BreakRuleCollection();
            breaks.AddRange(ConfiguredJobs("Labor.Breaks").Select(j => new BreakRule { EntRef = j.JobID, Name = j.JobName }));
            return breaks;
        }

        private static ValidatedEmployeeInfoExt GetEmployeeInfo(EmployeeInfoRequestParams request)
        {
            EmployeeLabor labor = Employee(request == null ? null : request.EmpID);
            ValidatedEmployeeInfo info = new ValidatedEmployeeInfo();
            info.PayrollID = request == null ? null : request.EmpID;
            info.ClockedIn = labor.ClockedIn;
            info.ClockInOutStatus = labor.ClockedIn ? EmployeeClockInOutStatus.ON_DUTY : EmployeeClockInOutStatus.NOT_CLOCKED_IN;
            info.LastStatusChange = labor.LastStatusChange;
            info.Jobs = ConfiguredJobs();
            info.SelectedJob = info.Jobs.FirstOrDefault(j => j.JobID == labor.JobCode);
            info.Privileges = new EmployeePrivileges();
            info.OtherStoresClockedIn = new System.Collections.ArrayList();
            info.Status = labor.Terminated ? ValidateEmpIDStatus.Inactive
                : info.Jobs.Count == 0 ? ValidateEmpIDStatus.NO_ACTIVE_JOBS
                : labor.ClockedIn ? ValidateEmpIDStatus.CLOCKED_IN
                : ValidateEmpIDStatus.ACTIVE_WITHOUT_REPORT;

            ValidatedEmployeeInfoExt ext = new ValidatedEmployeeInfoExt();
            ext.EmployeeInformation = info;
            ext.TimeclockTimeUtc = DateTime.UtcNow;
            ext.BreakRules = ConfiguredBreaks();
            ext.BreakConfig = new BreakConfig { promptForBreak = ext.BreakRules.Count > 0, promptForBreakName = ext.BreakRules.Count > 0 };
            return ext;
        }

        private static EmployeeClockInState GetClockInState(EmployeeInfoRequestParams request)
        {
            EmployeeLabor labor = Employee(request == null ? null : request.EmpID);
            EmployeeClockInState state = new EmployeeClockInState();
            state.ClockedIn = labor.ClockedIn;
            state.JobCode = labor.JobCode;
            state.RevenueCenter = labor.RevenueCenter;
            state.Status = labor.ClockedIn ? ValidateEmpIDStatus.CLOCKED_IN
                : ConfiguredJobs().Count == 0 ? ValidateEmpIDStatus.NO_ACTIVE_JOBS
                : ValidateEmpIDStatus.ACTIVE_WITHOUT_REPORT;
            return state;
        }

        private static string Punch(CGwLaborMessageType messageType, ClockInOutInfo info)
        {
            if (info == null)
            {
                return ToXml(new ClockResult(DateTime.UtcNow, ClockErrorCode.Technical));
            }
            EmployeeLabor labor = Employee(info.PayrollID);
            DateTime time = info.Time == DateTime.MinValue ? DateTime.UtcNow : info.Time;
            bool clockIn = messageType == CGwLaborMessageType.PunchInEmployee;
            File.AppendAllText(PunchesFile,
                string.Format(CultureInfo.InvariantCulture, "{0:o}\t{1}\t{2}\tjob {3}\trvc {4}\tshift {5}\tcash tips {6}\tindirect tips {7}{8}{9}",
                    time, info.PayrollID, clockIn ? "IN" : "OUT", info.JobCode, info.RevenueCenter, info.ShiftNumber,
                    info.CashTips, info.IndirectTips, info.SelectedBreak != null && !string.IsNullOrEmpty(info.SelectedBreak.Name)
                    ? "\t" + info.ClockInOutStatus + " " + info.SelectedBreak.Name : string.Empty, Environment.NewLine));
            if (!Apply(labor, clockIn, time, info.JobCode, info.RevenueCenter))
            {
                return clockIn ? ToXml(new ClockResult(time, ClockErrorCode.Logical)) : ToXml(new ClockOutResult(time, 0m, false, ClockErrorCode.Logical));
            }
            if (clockIn)
            {
                return ToXml(new ClockResult(time, ClockErrorCode.Successful));
            }
            decimal hours = (decimal)labor.Punches.Where(p => p.clockOutDateTime != DateTime.MinValue && p.businessDate > time.Date.AddDays(-7))
                .Sum(p => (p.clockOutDateTime - p.clockInDateTime).TotalHours);
            return ToXml(new ClockOutResult(time, Math.Round(hours, 2), true, ClockErrorCode.Successful));
        }

        /// <summary>A punch on the employee's labor: false when it does not fit (in while clocked in, out while not).</summary>
        private static bool Apply(EmployeeLabor labor, bool clockIn, DateTime time, int jobCode, int revenueCenter)
        {
            if (clockIn == labor.ClockedIn)
            {
                return false;
            }
            labor.ClockedIn = clockIn;
            labor.LastStatusChange = time;
            if (clockIn)
            {
                labor.JobCode = jobCode;
                labor.RevenueCenter = revenueCenter;
                labor.Punches.Add(new LaborDetails { businessDate = time.Date, clockInDateTime = time, jobCode = jobCode });
                return true;
            }
            LaborDetails open = labor.Punches.LastOrDefault(p => p.clockOutDateTime == DateTime.MinValue);
            if (open != null)
            {
                open.clockOutDateTime = time;
            }
            return true;
        }

        private static string PunchesFile
        {
            get { return Path.Combine(CheckAndPostingService.OutputFolder, "LaborPunches.log"); }
        }

        /// <summary>
        /// Once a start: the punches an earlier start logged ("time, payroll id, IN/OUT, job n, rvc n, ...") are applied
        /// again, so who is clocked in and the timecards go on from them.
        /// </summary>
        private static void ReadPunches()
        {
            if (sPunchesRead)
            {
                return;
            }
            sPunchesRead = true;
            if (!File.Exists(PunchesFile))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(PunchesFile))
            {
                string[] f = line.Split('\t');
                DateTime time;
                int job, rvc;
                if (f.Length > 4 && DateTime.TryParse(f[0], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out time)
                    && int.TryParse(f[3].Replace("job ", string.Empty), out job) && int.TryParse(f[4].Replace("rvc ", string.Empty), out rvc))
                {
                    Apply(Employee(f[1]), f[2] == "IN", time, job, rvc);
                }
            }
        }

        private static EmployeeLaborDetails GetLaborDetails(EmployeeLaborRequestParams request)
        {
            EmployeeLaborDetails details = new EmployeeLaborDetails();
            EmployeeLabor labor = Employee(request == null ? null : request.payrollIdent);
            DateTime start = request == null ? DateTime.MinValue : request.startBusinessDate.Date;
            DateTime end = request == null ? DateTime.MaxValue : request.endBusinessDate.Date;
            // Without dates the pay period asked for gives the range: a pay period is the week (as the weekly hours
            // at clock out), "1" the current one ending today, "0" the one before it.
            if (request != null && start == DateTime.MinValue && end == DateTime.MinValue && !string.IsNullOrEmpty(request.payPeriod))
            {
                end = DateTime.UtcNow.Date.AddDays(request.payPeriod == "0" ? -7 : 0);
                start = end.AddDays(-6);
            }
            details.details = labor.Punches
                .Where(p => p.businessDate >= start && p.businessDate <= end)
                .ToList();
            return details;
        }

        /// <summary>
        /// The employee's summary labor for the pay period asked: one line per finished punch with its hours. All hours
        /// count as regular: no overtime rule (hours a week or day after which overtime starts) is configured here.
        /// </summary>
        private static global::Elmetor.PosCore.DataStore.DbRecords.SummaryLaborInfo GetSummaryLabor(EmployeeLaborRequestParams request)
        {
            global::Elmetor.PosCore.DataStore.DbRecords.SummaryLaborInfo summary = new global::Elmetor.PosCore.DataStore.DbRecords.SummaryLaborInfo();
            foreach (LaborDetails punch in GetLaborDetails(request).details.Where(p => p.clockOutDateTime != DateTime.MinValue))
            {
                summary.details.Add(new global::Elmetor.PosCore.DataStore.DbRecords.SummaryLaborDetails
                {
                    regularHours = Math.Round((decimal)(punch.clockOutDateTime - punch.clockInDateTime).TotalHours, 2),
                });
            }
            return summary;
        }

        private static EmployeeTerminationResult Terminate(EmployeeTerminationInfo info)
        {
            EmployeeTerminationResult result = new EmployeeTerminationResult();
            if (info == null)
            {
                return result;
            }
            EmployeeLabor labor = Employee(info.PayrollID);
            labor.Terminated = true;
            labor.ClockedIn = false;
            labor.LastStatusChange = info.TerminationDate;
            result.Successful = true;
            return result;
        }

        private static AssignIDToEmployeeStatus AssignId(AssignIDToAllEmployeeLocationsParams parameters)
        {
            if (parameters == null || string.IsNullOrEmpty(parameters.PayrollID) || string.IsNullOrEmpty(parameters.IDToAssign))
            {
                return AssignIDToEmployeeStatus.InvalidParameters;
            }
            if (sEmployees.Values.Any(e => e.AssignedId == parameters.IDToAssign))
            {
                return AssignIDToEmployeeStatus.RecordExistsOnTimeclock;
            }
            Employee(parameters.PayrollID).AssignedId = parameters.IDToAssign;
            return AssignIDToEmployeeStatus.Success;
        }

        private static T FromXml<T>(string xml) where T : class
        {
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            try
            {
                using (StringReader reader = new StringReader(xml))
                {
                    return new XmlSerializer(typeof(T)).Deserialize(reader) as T;
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.LogException("Labor request of " + typeof(T).Name + " not readable", ex, ErrorCode.Exception);
                return null;
            }
        }

        private static string ToXml(object value)
        {
            using (StringWriter writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                new XmlSerializer(value.GetType()).Serialize(writer, value);
                return writer.ToString();
            }
        }
    }
}
