using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Ops.Tests
{
    public class PmcFunctionTests
    {
        private const string PaidCheck =
            ShellSession.SignInAndBeginCheck + "MenuItem 101\nAsciiData 0 20.00\nPayment 1 Cash:Cash\n";

        /// <summary>
        /// The manager opens the routing group page, adds the expo device (list rows 0 and 1) to the workstation's
        /// routing group and saves: the mask 11 is posted, and at the next start the fries go to both order devices.
        /// </summary>
        [Fact]
        public void RoutingGroupMaskSavedIsPostedAndKept()
        {
            string printed = ShellSession.Run(ShellSession.SignIn +
                "EditRoutingGroups\n@OrderDevices\n@SelectedOrderDevices 0,1\nSave\nDialogOk\nClose\n");

            Assert.Contains("= stacked Operations.EditRoutingGroups", printed);
            Assert.Contains("= OrderDevices: Kitchen | Expo", printed);
            Assert.Contains("\"mOrderDeviceBitMask\":\"11\"", ShellSession.PostingLog());
            printed = ShellSession.RunOnLastOutput(ShellSession.SignInAndBeginCheck + "MenuItem 102\nTenderMedia 3\n");
            Assert.Contains("[order device OrderDevice1] Fries", printed);
            Assert.Contains("[order device OrderDevice2] Fries", printed);
        }

        /// <summary>
        /// A check is paid, then the PMC replay checks page asks the check and posting service for
        /// the checks of a wide time range and replays them: the paid check is posted once more
        /// than in the same session that only asks for the state.
        /// </summary>
        [Fact]
        public void ReplayChecksPostsThePaidCheckAgain()
        {
            const string replayPage =
                "PMC\nPMCCommand 0 ReplayChecks\n" +
                "@ServiceTypeIndex 1\n@StartFromDateText 2000-01-01 00:00\n@EndAtDateText 2100-01-01 00:00\n" +
                "PMCCommand 0 ViewTransactionsState\nDialogOk\n";
            string viewed = ShellSession.Run(PaidCheck + replayPage + "Close\nClose\nSignOut\n");
            int postedWhenViewed = PostCheckCount();
            string replayed = ShellSession.Run(PaidCheck + replayPage + "PMCCommand 0 ReplayChecks\nDialogOk\nClose\nClose\nSignOut\n");

            foreach (string printed in new[] { viewed, replayed })
            {
                ShellSession.AssertAllSucceeded(printed);
                Assert.Contains("= stacked PMC.Functions.ReplayChecks: cTitle", printed);
                Assert.Contains("< SignOut: OK", printed);
            }
            Assert.Contains("CGwViewReplayManagedRequestsStateReq", replayed);
            Assert.Contains("CGwReplayManagedRequestsReq", replayed);
            Assert.Contains("cReplayChecksIsSucceeful", replayed);
            Assert.Equal(postedWhenViewed + 1, PostCheckCount());
        }

        /// <summary>
        /// Start of day (the manager's role holds the privilege, the property has it on with its receipt) starts
        /// today's business date: the receipt, the journal line and SOD_COMPLETE; at the next start the check and
        /// posting service answers that the date was started already.
        /// </summary>
        [Fact]
        public void StartOfDayIsDoneOncePerBusinessDate()
        {
            const string startOfDay = ShellSession.SignIn + "StartOfDay\nDialogOk\nDialogOk\nSignOut\n";
            string first = ShellSession.Run(startOfDay);
            string second = ShellSession.RunOnLastOutput(startOfDay);

            Assert.Contains("[printer Receipt Printer] ==== Print Start of Day", first);
            Assert.Contains("LogStartOfDayFromOps", first);
            Assert.Contains("? Request Error: SOD_COMPLETE", first);
            ShellSession.AssertAllSucceeded(first);
            Assert.Contains("? Request Error: SOD_ALREADY_DONE_FOR_DATE", second);
            Assert.Contains("< StartOfDay: SOD_ALREADY_DONE_FOR_DATE", second);
        }

        /// <summary>
        /// A second start of day on the same business date is refused by the check and posting service: no start of
        /// day receipt is printed and no start of day is journaled for it.
        /// </summary>
        [Fact]
        public void StartOfDayAlreadyDoneIsNotPrintedOrJournaled()
        {
            const string startOfDay = ShellSession.SignIn + "StartOfDay\nDialogOk\nDialogOk\nSignOut\n";
            ShellSession.Run(startOfDay);
            string second = ShellSession.RunOnLastOutput(startOfDay);

            Assert.Contains("< StartOfDay: SOD_ALREADY_DONE_FOR_DATE", second);
            Assert.DoesNotContain("Print Start of Day", second);
            Assert.DoesNotContain("LogStartOfDayFromOps", second);
        }

        /// <summary>
        /// The PMC services page uploads the list of service hosts and workstations to the service
        /// log: the service log page shows one more entry afterwards.
        /// </summary>
        [Fact]
        public void ServicesUploadShowsOnTheServiceLogPage()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "PMC\n" +
                "LaunchSupportPage 0 Launch.State.ServiceLog\nPMCCommand 0 Refresh\nClose\n" +
                "LaunchSupportPage 0 Launch.Network.Services\n" +
                "Upload\nAsciiData 0 services\nDialogOk\nClose\n" +
                "LaunchSupportPage 0 Launch.State.ServiceLog\nPMCCommand 0 Refresh\nClose\n" +
                "Close\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("= stacked PMC.Support.Network.Services: SupMonServices", printed);
            Assert.Contains("< Upload: OK", printed);
            string[] status = printed.Split('\n').Where(l => l.StartsWith("= PMC.Support.State.ServiceLog.Data: ")).ToArray();
            Assert.Equal(2, status.Length);
            Assert.Equal(Entries(status[0]) + 1, Entries(status[1]));
        }

        /// <summary>
        /// Dana Dish (5555) is an employee of the enterprise with no operator in this revenue
        /// center, so cannot sign in. The PMC add employee page finds Dana by ID number and adds
        /// Dana (the enterprise numbers the new operator, written to the local data store): Dana
        /// signs in afterwards.
        /// </summary>
        [Fact]
        public void AddedEmployeeCanSignIn()
        {
            string printed = ShellSession.Run(
                "AsciiData 0 5555\nSignIn\nDialogOk\n" +
                "AsciiData 0 1111\nSignIn\n" +
                "PMC\nPMCCommand 0 AddEmployee\n" +
                "@EmployeeNumber 5555\nPMCCommand 0 SearchEmployee\n" +
                "@SelectedEmployee EmployeeList 0\nPMCCommand 0 AddEmployee\nDialogOk\nDialogOk\n" +
                "Close\nClose\nSignOut\n" +
                "AsciiData 0 5555\nSignIn\nSignOut\n");

            string[] signIns = printed.Split('\n').Where(l => l.StartsWith("< SignIn: ")).Select(l => l.TrimEnd()).ToArray();
            Assert.Equal(new[] { "< SignIn: SignInNotAllowedWithoutOperator", "< SignIn: OK", "< SignIn: OK" }, signIns);
            Assert.Contains("= PMC.Functions.AddEmployee.EmployeeList: 5: Dana Dish", printed);
            Assert.Contains("? Request AskYesNo: AddEmployeeMsg", printed);
            Assert.Contains("? Request Error: EmployeeAdded", printed);
            Assert.Contains("[posting] Enterprise AddEmployee 5", printed);
            Assert.DoesNotContain("< PMCCommand: Failure", printed);
            Assert.DoesNotContain("< touch: Failure", printed);
        }

        /// <summary>
        /// An ID number the enterprise does not know is answered as an error (the message log shows the
        /// request's result), and the add employee page says no employee is found.
        /// </summary>
        [Fact]
        public void UnknownEmployeeIsAnsweredAsAnError()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "PMC\nPMCCommand 0 AddEmployee\n@EmployeeNumber 9999\nPMCCommand 0 SearchEmployee\nDialogOk\nClose\n" +
                "LaunchSupportPage 0 Launch.Network.MessageStats\n@TxMessageLogText\nClose\n");

            Assert.Contains("? Request Error: NoEmployeeFound", printed);
            Assert.Contains(" type=EGW_GET_EMPLOYEE_INFO_REQ result=6 ", printed);
        }

        /// <summary>
        /// The PMC alerts page opens from its launch name and shows its alert log text.
        /// </summary>
        [Fact]
        public void AlertsPageShowsItsEvents()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "PMC\nLaunchSupportPage 0 Launch.State.Alerts\n@EventsText\nClose\nClose\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("= stacked PMC.Support.State.Alerts: ALERTS", printed);
            Assert.Contains("< touch: OK", printed);
            Assert.Contains("= EventsText:", printed);
            Assert.Contains("< SignOut: OK", printed);
        }

        private static int PostCheckCount()
        {
            return File.ReadAllLines(Path.Combine(ShellSession.Folder, "Output", "Posted.log")).Count(l => l.Contains("\tPostCheck\t"));
        }

        /// <summary>Entries in the queue folder plus those sent, as the service log page gives them.</summary>
        private static int Entries(string status)
        {
            return int.Parse(Regex.Match(status, @"Total files: (\d+)").Groups[1].Value)
                + int.Parse(Regex.Match(status, @"Total Sent: (\d+)").Groups[1].Value);
        }
    }
}
