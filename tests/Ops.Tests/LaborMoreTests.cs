using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Ops.Tests
{
    public class LaborMoreTests
    {
        /// <summary>
        /// Employee 1 clocks in and out, then prints the timecard: it lists the punch the labor
        /// service kept for the current pay period, on the timecard printer.
        /// </summary>
        [Fact]
        public void TimecardPrintsThePunchesKeptByTheLaborService()
        {
            string printed = ShellSession.Run(
                "ClockIn\nAsciiData 0 1111\nDialogOk\n" +
                // the id, "Clock out?" - yes, "Going on break?" - no
                "ClockOut\nAsciiData 0 1111\nDialogOk\nDialogOk\nDialogCancel\n" +
                // the employee whose timecard is printed
                "PrintTimecard\nAsciiData 0 1111\nDialogOk\n");

            Assert.Contains("< PrintTimecard: OK", printed);
            ShellSession.AssertAllSucceeded(printed);

            string timecard = File.ReadAllText(Path.Combine(ShellSession.Folder, "Printers", "Receipt Printer.txt"));
            Assert.Contains("==== Print timecard", timecard);
            Assert.Matches(@"  \d\d/\d\d \d\d:\d\d-\d\d:\d\d job 1 +0\.00", timecard);
            Assert.Matches(@"Total hours +0\.00", timecard);
        }

        /// <summary>
        /// The signed-in employee declares 12.50 of direct tips: the tip is posted for the employee
        /// and the tip chit printed.
        /// </summary>
        [Fact]
        public void DirectTipsArePostedAndTheChitPrinted()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "DirectTips\nAsciiData 0 12.50\nDialogOk\n" +
                "SignOut\n");

            Assert.Contains("< DirectTips: OK", printed);
            ShellSession.AssertAllSucceeded(printed);

            string posted = ShellSession.PostingLog();
            Assert.Matches("\"mIsDirect\":true,.*\"mTipTotal\":12.50,\"mTransEmplDbId\":1,", posted);
            string chit = File.ReadAllText(Path.Combine(ShellSession.Folder, "Printers", "Chit.txt"));
            Assert.Contains("Morgan Manager", chit);
            Assert.Contains("Direct 12.50", chit);
        }

        /// <summary>
        /// Employee 1 tips out 5.00 to employee 2 (picked from the list, confirmed, no other
        /// employee), then edits their own tips: the tip service gives back the tip kept, the
        /// business date is worked out and the edit dialog opens on it.
        /// </summary>
        [Fact]
        public void OwnTipsKeptByTheServiceAreOfferedForEditing()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "TipTrackTipOut\nAsciiData 0 5.00\nDialogOk\nDataGridRowSelected 0 2\nDialogOk\nDialogOk\nDialogCancel\n" +
                "TipTrackEditOnlyMyTips\nDialogOk\n" +
                "SignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            string edit = printed.Substring(printed.IndexOf("> TipTrackEditOnlyMyTips"));
            Assert.Contains("EGWT_TIPTRACK_READ_TIP_EDITS", edit);
            Assert.Contains("? Request Employee", edit);
            Assert.Contains("< TipTrackEditOnlyMyTips: OK", edit);
        }

        /// <summary>
        /// The signed-in employee increments the current shift (confirmed): shift 1 becomes 2 at
        /// the check and posting service.
        /// </summary>
        [Fact]
        public void CurrentEmployeeShiftIsIncremented()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                // "Increment the current shift?" - yes, then the cashier message
                "IncrementCurrentEmployeeShift\nDialogOk\nDialogOk\n" +
                "SignOut\n");

            Assert.Contains("< IncrementCurrentEmployeeShift: OK", printed);
            ShellSession.AssertAllSucceeded(printed);

            string posted = ShellSession.PostingLog();
            Assert.Matches("\"mEmployeeInstanceID\":1,.*\"mIncrement\":true,.*\"mShiftNumber\":2,", posted);
        }

        /// <summary>
        /// The manager puts employee 2 in training in the training dialog (the Training cell of
        /// that row ticked, then saved); employee 2 then closes a check, which is a training check:
        /// the system sales report counts no sales.
        /// </summary>
        [Fact]
        public void ChecksOfAnEmployeeInTrainingAreNoSales()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "EmployeeTraining\nDataGridChanged 0 @2 Training True\nDialogOk\n" +
                "SignOut\n" +
                "AsciiData 0 2222\nSignIn\nBeginCheck\nDialogOk\nMenuItem 101\n" +
                "AsciiData 0 20.00\nPayment 1 Cash:Cash\nSignOut\n" +
                "AsciiData 0 1111\nSignIn\nAdHocReport 39\nRun\nPrint\nSignOut\n");

            Assert.Contains("< EmployeeTraining: OK", printed);
            Assert.Contains("< Payment: OK", printed);
            ShellSession.AssertAllSucceeded(printed);

            string posted = ShellSession.PostingLog();
            Assert.Contains("\"mEmployeeInstanceID\":2,\"mTraining\":true,", posted);
            string report = File.ReadAllText(Path.Combine(ShellSession.Folder, "Printers", "Receipt Printer.txt"));
            Assert.Contains("System Sales", report);
            Assert.Matches(@"Checks closed +0\r?\n", report);
            Assert.Matches(@"Net sales +0\.00\r?\n", report);
        }

        /// <summary>
        /// The current shift is incremented (1 to 2), and after a restart incremented again: it goes to 3.
        /// </summary>
        [Fact]
        public void ShiftIsKeptOverARestart()
        {
            const string increment = ShellSession.SignIn + "IncrementCurrentEmployeeShift\nDialogOk\nDialogOk\nSignOut\n";
            ShellSession.Run(increment);
            string printed = ShellSession.RunOnLastOutput(increment);

            Assert.Contains("< IncrementCurrentEmployeeShift: OK", printed);
            Assert.Contains("RevCtrID 1 ShiftNumber 3", printed);
        }

        /// <summary>
        /// Employee 1 tips out 5.00 to employee 2; after a restart the edit of their own tips still finds the tip.
        /// </summary>
        [Fact]
        public void TipsAreKeptOverARestart()
        {
            ShellSession.Run(
                ShellSession.SignIn +
                "TipTrackTipOut\nAsciiData 0 5.00\nDialogOk\nDataGridRowSelected 0 2\nDialogOk\nDialogOk\nDialogCancel\nSignOut\n");
            string printed = ShellSession.RunOnLastOutput(ShellSession.SignIn + "TipTrackEditOnlyMyTips\nDialogOk\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.DoesNotContain("NoTipsWithinTimePeriod", printed);
            Assert.Contains("< TipTrackEditOnlyMyTips: OK", printed);
        }

        /// <summary>
        /// The manager puts employee 2 in training; after a restart the check employee 2 pays is still a training
        /// check (its status carries the training bit, 0x02).
        /// </summary>
        [Fact]
        public void TrainingIsKeptOverARestart()
        {
            ShellSession.Run(ShellSession.SignIn + "EmployeeTraining\nDataGridChanged 0 @2 Training True\nDialogOk\nSignOut\n");
            string printed = ShellSession.RunOnLastOutput(
                "AsciiData 0 2222\nSignIn\nBeginCheck\nDialogOk\nMenuItem 102\nAsciiData 0 5.00\nPayment 1 Cash:Cash\nSignOut\n");

            Assert.Contains("< Payment: OK", printed);
            Assert.Contains("\"Status\": \"Bg==\",", ShellSession.PostedChecks());
        }

        /// <summary>
        /// The manager gives employee 2 (2222) the ID number 6666 (5555 is Dana's): employee 2 signs in with 6666, and
        /// after a restart 2222 is no longer known while 6666 still signs in.
        /// </summary>
        [Fact]
        public void AssignedIdNumberIsKeptOverARestart()
        {
            string assigned = ShellSession.Run(
                ShellSession.SignIn + "AssignEmployeeId\n@SelectedEmployee EmployeeList 1\nDialogOk\nAsciiData 0 6666\nDialogOk\nSignOut\n" +
                "AsciiData 0 6666\nSignIn\nSignOut\n");
            string printed = ShellSession.RunOnLastOutput("AsciiData 0 2222\nSignIn\nDialogOk\nAsciiData 0 6666\nSignIn\nSignOut\n");

            Assert.Contains("< AssignEmployeeId: OK", assigned);
            Assert.Equal(new[] { "< SignIn: OK", "< SignIn: OK" }, SignIns(assigned));
            Assert.Equal(new[] { "< SignIn: UnknownEmployeeIDNumber", "< SignIn: OK" }, SignIns(printed));
        }

        private static string[] SignIns(string printed)
        {
            return printed.Split('\n').Where(l => l.StartsWith("< SignIn: ")).Select(l => l.TrimEnd()).ToArray();
        }

        /// <summary>
        /// The manager runs the tip, cashier, kitchen controller and application jobs that need a privilege, each
        /// without an authorization: direct and indirect tips declared for Sam, all tips edited, cashier 1 assigned
        /// and its shift incremented, the kitchen controller's backup activated and the primary restored, the
        /// application minimized and closed.
        /// </summary>
        [Fact]
        public void ManagerRunsTheTipCashierKitchenAndApplicationJobs()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "DirectTipsOther", "AsciiData 0 4.00", "DialogOk", "AsciiData 0 2222", "DialogOk",
                "IndirectTipsOther", "AsciiData 0 3.00", "DialogOk", "AsciiData 0 2222", "DialogOk",
                "TipTrackEdit", "DialogOk",
                "AsciiData 0 1", "Cashier", "IncrementCurrentCashierShift", "DialogOk", "DialogOk",
                "ActivateBackupKdsController", "DialogOk", "RestorePrimaryKdsController", "DialogOk",
                "MinimizeApplication", "DialogOk", "CloseApplication", "DialogOk", ""));

            ShellSession.AssertAllSucceeded(printed);
            Assert.DoesNotContain("Request NumericEntry: Authorization", printed);
            Assert.Contains("LogDeclareTipJournal | 2 Sam Server | 4.00 | DeclaredDirectTips", printed);
            Assert.Contains("LogDeclareTipJournal | 2 Sam Server | 3.00 | DeclaredIndirectTips", printed);
            Assert.Matches(new Regex(@"> TipTrackEdit\r?\n(.*\r?\n)*\? Request Employee\r?\n"), printed);
            Assert.Contains("LogCashierJournal | 1 Cashier 1 | CashierAssign", printed);
            Assert.Contains("RevCtrID 1 ShiftNumber 2", printed);
            Assert.Matches(new Regex(@"\[kds\] controller 1 backup active\r?\n(.*\r?\n)*\[kds\] controller 1 primary active"), printed);
            Assert.Contains("* minimize application", printed);
            Assert.Contains("* close application", printed);
        }

        /// <summary>
        /// The manager assigns cashier 1 and signs out; at the next start the manager signs in with that cashier and
        /// increments its shift.
        /// </summary>
        [Fact]
        public void AssignedCashierIsKeptForTheNextStart()
        {
            ShellSession.AssertAllSucceeded(ShellSession.Run(ShellSession.SignIn + "AsciiData 0 1\nCashier\nSignOut\n"));

            string printed = ShellSession.RunOnLastOutput(ShellSession.SignIn + "IncrementCurrentCashierShift\nDialogOk\nDialogOk\n");

            Assert.Contains("< IncrementCurrentCashierShift: OK", printed);
            Assert.Contains("RevCtrID 1 ShiftNumber 2", printed);
        }

        /// <summary>
        /// Employee 1 tips out 5.00 to employee 2, then edits their own tip to 7.00: the reversal of the 5.00 and the
        /// 7.00 are both posted as edits.
        /// </summary>
        [Fact]
        public void OwnTipEditIsPostedAsAnEdit()
        {
            string printed = ShellSession.Run(ShellSession.SignIn +
                "TipTrackTipOut\nAsciiData 0 5.00\nDialogOk\nDataGridRowSelected 0 2\nDialogOk\nDialogOk\nDialogCancel\n" +
                "TipTrackEditOnlyMyTips\n@SelectedEmployee EmployeeList 0\n@SelectedTip EmployeeTipList 0\n@EditTipTotal\n" +
                "AsciiData 0 7.00\nDialogOk\nDialogOk\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            string edit = printed.Substring(printed.IndexOf("> TipTrackEditOnlyMyTips"));
            Assert.Equal(2, Regex.Matches(edit, @"\[posting\] PosTipDeclared \(edit\)").Count);
            Assert.DoesNotMatch(@"\[posting\] PosTipDeclared\r?\n", edit);
        }
    }
}
