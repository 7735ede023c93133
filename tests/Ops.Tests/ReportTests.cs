using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Ops.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// Runs the session and gives back what it printed and the last
        /// job on the report printer (the workstation's receipt printer). The report page is closed
        /// and the employee signs out at the end.
        /// </summary>
        private static string RunAndReadReport(string commands, out string printed)
        {
            printed = ShellSession.Run(commands + "Close\nSignOut\n");
            foreach (string command in new[] { "Run", "Print", "Close", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            string[] jobs = Regex.Split(File.ReadAllText(Path.Combine(ShellSession.Folder, "Printers", "Receipt Printer.txt")), "(?m)^==== ");
            return jobs.Last(j => j.Contains("----------"));
        }

        private const string SignInAndCloseACheck =
            ShellSession.SignInAndBeginCheck +
            "MenuItem 101\nMenuItem 102\n" +
            "AsciiData 0 20.00\nPayment 1 Cash:Cash\n";

        /// <summary>
        /// Employee 1 closes a check of 12.25 (burger, cheese, fries; 20.00 in cash, 7.75 change),
        /// employee 2 one of 6.00 (two fries, cash): the employee financial report (ad hoc report
        /// 62) run, then printed, by employee 1 gives each employee's sales and tenders.
        /// </summary>
        [Fact]
        public void EmployeeFinancialReportGivesEachEmployeesSalesAndTenders()
        {
            string printed;
            string report = RunAndReadReport(SignInAndCloseACheck +
                "SignOut\n" +
                "AsciiData 0 2222\nSignIn\n" +
                "BeginCheck\nDialogOk\n" +
                "MenuItem 102\nMenuItem 102\n" +
                "AsciiData 0 6.00\nPayment 1 Cash:Cash\n" +
                "SignOut\n" +
                "AsciiData 0 1111\nSignIn\n" +
                "AdHocReport 62\nRun\nPrint\n", out printed);

            Assert.Contains("< AdHocReport: OK", printed);
            Assert.Contains("Employee Financial", report);
            int first = report.IndexOf("1 Morgan Manager");
            int second = report.IndexOf("2 Sam Server");
            Assert.True(first >= 0 && second > first);
            string morgan = report.Substring(first, second - first);
            string sam = report.Substring(second);
            Assert.Matches(@"Checks closed +1\r?\n", morgan);
            Assert.Matches(@"Net sales +12\.25\r?\n", morgan);
            Assert.Matches(@"  Cash +12\.25\r?\n", morgan);
            Assert.Matches(@"Net sales +6\.00\r?\n", sam);
            Assert.Matches(@"  Cash +6\.00\r?\n", sam);
        }

        /// <summary>
        /// One check closed (12.25) and one left open at a service total (fries, 3.00): the system
        /// sales report (ad hoc report 39) counts the items sold on the closed check, its sales and
        /// tender, and the open check with what it still owes.
        /// </summary>
        [Fact]
        public void SystemSalesReportSumsThePostedChecks()
        {
            string printed;
            string report = RunAndReadReport(SignInAndCloseACheck +
                "BeginCheck\nDialogOk\n" +
                "MenuItem 102\nTenderMedia 3\n" +
                "AdHocReport 39\nRun\nPrint\n", out printed);

            Assert.Contains("< AdHocReport: OK", printed);
            Assert.Contains("System Sales", report);
            foreach (string line in new[]
            {
                @"Checks closed +1", @"  Burger +1  8\.50", @"  Cheese +1  0\.75", @"  Fries +1  3\.00",
                @"Net sales +12\.25", @"Total +12\.25", @"  Cash +12\.25", @"Open checks +1", @"Outstanding +3\.00"
            })
            {
                Assert.Matches(line + @"\r?\n", report);
            }
        }

        /// <summary>
        /// With the manager's role not allowed to run reports with checks open (a copy of the sample), the system sales
        /// report is refused while a check of hers is open at a service total.
        /// </summary>
        [Fact]
        public void ReportIsRefusedWithAnOpenCheckWithoutThePrivilege()
        {
            string data = Path.Combine(ShellSession.Folder, "Data", "DbRolePrivilegeSet.json");
            string original = File.ReadAllText(data);
            try
            {
                File.WriteAllText(data, original.Replace("\"runWithOpenChecks\": true,", string.Empty));
                string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck +
                    "MenuItem 102\nTenderMedia 3\nAdHocReport 39\nDialogOk\nSignOut\n");

                Assert.Contains("? Request Error: INSUFFICIENT_PRIVILEGE_TO_RUN_WITH_OPEN_CHECK", printed);
                Assert.Contains("< AdHocReport: INSUFFICIENT_PRIVILEGE_TO_RUN_WITH_OPEN_CHECK", printed);
            }
            finally
            {
                File.WriteAllText(data, original);
            }
        }

        /// <summary>
        /// Custom report 1 (tender summary) run after the check closed prints the check count, the
        /// total and the net cash tendered.
        /// </summary>
        [Fact]
        public void CustomReportPrintsItsDefinitionsFigures()
        {
            string printed;
            string report = RunAndReadReport(SignInAndCloseACheck + "CustomReport 1\nRun\nPrint\n", out printed);

            Assert.Contains("< CustomReport: OK", printed);
            Assert.Contains("Tender Summary", report);
            foreach (string line in new[] { @"Checks closed +1", @"Total +12\.25", @"  Cash +12\.25" })
            {
                Assert.Matches(line + @"\r?\n", report);
            }
        }

        /// <summary>
        /// The ad hoc report key with no number lists the reports defined (11, 62 and 39): each, picked from the list,
        /// runs (the time card, which needs its employee and dates, in TimeCardFromTheListPrintsThePunches).
        /// </summary>
        [Fact]
        public void AdHocReportListOffersTheDefinedReports()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Concat(new[] { "62", "39" }.Select(
                number => "AdHocReport\nAsciiData 0 " + number + "\nDialogOk\nRun\nClose\n")) + "SignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            foreach (string name in new[] { "Employee Financial", "System Sales" })
            {
                Assert.Contains("FortyColumnOutput: " + name + " |", printed);
            }
        }

        /// <summary>
        /// Employee 1 clocks in, then picks the time card (11, an employee labor detail report) from the ad hoc report
        /// list, with employee 1 and today on the report page: the printout lists the punch and the hours.
        /// </summary>
        [Fact]
        public void TimeCardFromTheListPrintsThePunches()
        {
            string printed;
            string report = RunAndReadReport("ClockIn\nAsciiData 0 1111\nDialogOk\n" + ShellSession.SignIn +
                "AdHocReport\nAsciiData 0 11\nDialogOk\n@ReportMetaData[EmplID] 1\n" +
                "@ReportMetaData[StartDateTime] " + System.DateTime.UtcNow.ToString("yyyy-MM-dd") + "\n" +
                "@ReportMetaData[EndDateTime] " + System.DateTime.UtcNow.AddDays(1).ToString("yyyy-MM-dd") + "\nRun\nPrint\n", out printed);

            Assert.Contains("Time Card", report);
            Assert.Matches(@"  \d\d/\d\d \d\d:\d\d- job 1", report);
            Assert.Matches(@"Total hours +0\.00", report);
        }

        /// <summary>
        /// With the data store on Oracle (setting "DatabaseProvider"), report 62 is looked up by its Oracle number,
        /// which the sample does not define: the report is not loaded, as a report number not defined is.
        /// </summary>
        [Fact]
        public void ReportWithNoOracleDefinitionIsNotLoaded()
        {
            string settings = Path.Combine(ShellSession.Folder, "EGatewaySettings.json");
            string original = File.ReadAllText(settings);
            try
            {
                File.WriteAllText(settings, original.Replace("\"DatabaseProvider\": \"SQLite\"", "\"DatabaseProvider\": \"Oracle\""));
                string printed = ShellSession.Run(ShellSession.SignIn + "AdHocReport 62\nDialogOk\nSignOut\n");

                Assert.Contains("? Request Error: REPORT_NOT_LOADED 62", printed);
                Assert.Contains("< AdHocReport: REPORT_NOT_LOADED", printed);
                Assert.Contains("< SignOut: OK", printed);
            }
            finally
            {
                File.WriteAllText(settings, original);
            }
        }
    }
}
