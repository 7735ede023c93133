using System.IO;
using Xunit;

namespace Ops.Tests
{
    public class CashManagementTests
    {
        /// <summary>
        /// Employee 1 signs in, assigns till 1 (start amount 100.00) to the cash drawer, pays 25.00
        /// into it, then sells a burger (10.75) paid with 20.00 in cash: the till's balance follows
        /// each posting.
        /// </summary>
        [Fact]
        public void TillBalanceFollowsAssignPayInAndCashSale()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndAssignTill +
                // the amount, then the reference
                "PayInTill\nAsciiData 0 25.00\nDialogOk\nDialogOk\n" +
                "BeginCheck\nDialogOk\nMenuItem 101\nAsciiData 0 20.00\nPayment 1 Cash:Cash\n" +
                "SignOut\n");

            foreach (string command in new[] { "AssignTillToCashDrawer", "PayInTill", "Payment" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains(" balance 100.00", printed);
            Assert.Contains(" balance 125.00", printed);
            Assert.Contains(" balance 134.25", printed);

            string posted = ShellSession.PostingLog();
            Assert.Contains("CGwICMAssignTillToCashDrawerReq", posted);
            Assert.Contains("CGwICMTransferReq", posted);
        }

        /// <summary>
        /// Till 1 is assigned, then removed from the cash drawer (the manager needs no one's
        /// authorization): the till is off the drawer and a cash sale after it does not reach it.
        /// </summary>
        [Fact]
        public void RemovedTillTakesNoSale()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndAssignTill +
                // "Remove the till?" - yes
                "RemoveTillFromCashDrawer\nDialogOk\n" +
                "BeginCheck\nDialogOk\nMenuItem 101\nAsciiData 0 20.00\nPayment 1 Cash:Cash\n" +
                "SignOut\n");

            Assert.Contains("< RemoveTillFromCashDrawer: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            Assert.DoesNotContain("Authorization", printed);
            Assert.Contains(" off the drawer", printed);
            Assert.DoesNotContain(" balance 109.25", printed);
        }

        /// <summary>
        /// With till 1 assigned, employee 2 is put in training and closes a cash check (9.25): the
        /// till keeps 100.00, so the manager's cash check after it moves the till to 109.25, not
        /// 118.50.
        /// </summary>
        [Fact]
        public void TrainingSaleLeavesTheTill()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndAssignTill +
                "EmployeeTraining\nDataGridChanged 0 @2 Training True\nDialogOk\nSignOut\n" +
                "AsciiData 0 2222\nSignIn\nBeginCheck\nDialogOk\nMenuItem 101\nAsciiData 0 20.00\nPayment 1 Cash:Cash\nSignOut\n" +
                "AsciiData 0 1111\nSignIn\nBeginCheck\nDialogOk\nMenuItem 101\nAsciiData 0 20.00\nPayment 1 Cash:Cash\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.DoesNotContain(" balance 118.50", printed);
            Assert.Contains(" balance 109.25", printed);
        }

        /// <summary>
        /// With till 1 assigned, a no sale opens the drawer and posts no check: the sale after it is check 1.
        /// </summary>
        [Fact]
        public void NoSaleOpensTheDrawerAndPostsNoCheck()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndAssignTill +
                "NoSale\n" +
                "BeginCheck\nDialogOk\nMenuItem 101\nAsciiData 0 20.00\nPayment 1 Cash:Cash\n" +
                "SignOut\n");

            Assert.Contains("< NoSale: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("PostNoSaleTotals drawer 1", printed);
            Assert.Contains("PostSaleWriteCheck check 1 ", printed);
        }

        /// <summary>
        /// Till 1's start amount (100.00) is adjusted to 120.00, then to 130.00: the till holds what it starts with, and
        /// the journal keeps the amount before and after.
        /// </summary>
        [Fact]
        public void TillStartAmountIsAdjusted()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndAssignTill +
                "AdjustTillStartAmount\nAsciiData 0 120.00\nDialogOk\n" +
                "AdjustTillStartAmount\nAsciiData 0 130.00\nDialogOk\n" +
                "SignOut\n");

            Assert.Contains("< AdjustTillStartAmount: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains(" balance 120.00", printed);
            Assert.Contains(" balance 130.00", printed);
            Assert.Contains("PreviousAmount 120.00 StartAmount 130.00", printed);
        }

        /// <summary>
        /// A loan of 30.00 puts cash in till 1's drawer and a pickup of 12.00 takes it out; neither is a check.
        /// </summary>
        [Fact]
        public void LoanAndPickupMoveTheTillBalance()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndAssignTill +
                "AsciiData 0 30.00\nTenderMedia 7\nAsciiData 0 12.00\nTenderMedia 8\n" +
                "SignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains(" balance 130.00", printed);
            Assert.Contains(" balance 118.00", printed);
            Assert.DoesNotContain("PostPickupLoanTotals check", printed);
        }

        /// <summary>
        /// Till 1 is assigned and 25.00 paid into it; at the next start the drawer still holds the till, and 10.00 paid
        /// into it brings its balance from 125.00 to 135.00.
        /// </summary>
        [Fact]
        public void TillAndBalanceSurviveARestart()
        {
            ShellSession.Run(
                ShellSession.SignInAndAssignTill +
                "PayInTill\nAsciiData 0 25.00\nDialogOk\nDialogOk\n" +
                "SignOut\n");
            string printed = ShellSession.RunOnLastOutput(ShellSession.SignIn + "PayInTill\nAsciiData 0 10.00\nDialogOk\nDialogOk\nSignOut\n");

            Assert.Contains("< PayInTill: OK", printed);
            Assert.Contains(" balance 135.00", printed);
        }

        /// <summary>
        /// Till 1 is counted (100.00) and closed, its session reopened, and the till is put in the drawer again with
        /// the session's balance.
        /// </summary>
        [Fact]
        public void ClosedTillIsReopenedAndAssignedAgain()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndAssignTill +
                "CountTill\nDialogOk\nAsciiData 0 100\nDialogOk\nDialogExit\n" +
                // "Close?" - yes; then the till, its session and "Float the start amounts?" - no
                "CloseTill\nDialogOk\n" +
                "ReopenTillSession\nAsciiData 0 1\nDialogOk\nAsciiData 0 1\nDialogOk\nDialogCancel\n" +
                "AssignTillToCashDrawer\nAsciiData 0 1\nDialogOk\nDialogOk\n" +
                "SignOut\n");

            foreach (string command in new[] { "CloseTill", "ReopenTillSession" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            string again = printed.Substring(printed.IndexOf("> ReopenTillSession"));
            Assert.Contains("AssignTillQuestion Till 1 1", again);
            Assert.Contains(" balance 100.00", again);
        }

        /// <summary>
        /// Till 1 is counted and closed: its session is closed at the cash management service, so the dashboard lists
        /// no till and the receptacle status no longer counts it.
        /// </summary>
        [Fact]
        public void ClosedTillIsNoLongerOpen()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndAssignTill +
                "CountTill\nDialogOk\nAsciiData 0 100\nDialogOk\nDialogExit\n" +
                "CloseTill\nDialogOk\n" +
                "ViewReceptacleStatus\n@CashManagementStatus.ReceptacleStatusList.Count\nDialogOk\n" +
                "CashManagementDashboard\n@CashManagementInfo.TillList.Count\n" +
                "SignOut\n");

            Assert.Contains("< CloseTill: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains(" closed", printed);
            Assert.Contains("= CashManagementStatus.ReceptacleStatusList.Count: 0", printed);
            Assert.Contains("= CashManagementInfo.TillList.Count: 0", printed);
        }

        /// <summary>
        /// With till 1 on the drawer, employee 2 (row 1 of the employee list) is made a user of the till; at the next
        /// start the till still has that user, and unassigning users from the till reads and takes employee 2 off it.
        /// </summary>
        [Fact]
        public void TillUserIsKeptAndUnassigned()
        {
            ShellSession.Run(
                ShellSession.SignInAndAssignTill +
                // employee 2 picked in the list, then "Assign Sam Server to Till 1?" - yes
                "AssignUserToTill\nDialogOk 0 1\nDialogOk\n" +
                "SignOut\n");
            string printed = ShellSession.RunOnLastOutput(ShellSession.SignIn + "UnassignUsersFromTill\nDialogOk\nSignOut\n");

            Assert.Contains("< UnassignUsersFromTill: OK", printed);
            Assert.Contains("UnassignEmployeeFromTillQues Sam Server Till 1", printed);
            Assert.Contains(" users: \n", printed.Replace("\r", ""));
            Assert.Contains("CGwAssignEmployeeToTillReq", ShellSession.PostingLog());
        }

        /// <summary>
        /// In the Bar (revenue center 2, no cash management) the manager takes cash drawer 1, sets its till's starting
        /// amount to 75.00 (offered again at the next adjustment) and gives the drawer back with the ID number.
        /// </summary>
        [Fact]
        public void BarDrawerIsAssignedAdjustedAndUnassigned()
        {
            string printed = ShellSession.Run(
                "AsciiData 0 1111\nSignInRvcPrompt\nClearKey\nAsciiData 0 2\nDialogOk\n" +
                // "Assign cash drawer 1?" - yes
                "AssignCashDrawer\nDialogOk\n" +
                "AdjustTillStartingAmount\nAsciiData 0 75.00\nDialogOk\nAdjustTillStartingAmount\nDialogOk\n" +
                // "Unassign drawer 1 from Morgan?" - yes, then the ID number
                "UnassignCashDrawer\nDialogOk\nAsciiData 0 1111\nDialogOk\n" +
                "SignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            foreach (string command in new[] { "AssignCashDrawer", "AdjustTillStartingAmount", "UnassignCashDrawer" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            string adjusted = printed.Substring(printed.IndexOf("> AdjustTillStartingAmount"));
            Assert.Equal(2, adjusted.Split(new[] { "[cash management] till 1 starting balance 75.00" }, System.StringSplitOptions.None).Length - 1);
            Assert.Contains("CashDrawerAssignedToEmployee", printed);
            Assert.Contains("eidJournalTransCashMgmtJrnlUnassignCashDrawer", printed);
        }

        /// <summary>
        /// With the revenue center allowing one user per till (a copy of the sample), employee 2 is made the user of
        /// till 1, and assigning another user to the till is refused.
        /// </summary>
        [Fact]
        public void SecondTillUserIsRefusedWhenOneIsAllowed()
        {
            string data = Path.Combine(ShellSession.Folder, "Data", "DbRevenueCenterParameter.json");
            string original = File.ReadAllText(data);
            try
            {
                File.WriteAllText(data, original.Replace("\"CmParameter\": {", "\"CmParameter\": { \"RestrictASingleUserPerTill\": true,"));
                string printed = ShellSession.Run(
                    ShellSession.SignInAndAssignTill +
                    "AssignUserToTill\nDialogOk 0 1\nDialogOk\n" +
                    "AssignUserToTill\nDialogOk\n" +
                    "SignOut\n");

                Assert.Contains("< AssignUserToTill: OK", printed);
                Assert.Contains(" users: 2", printed);
                Assert.Contains("? Request Error: OneUserPerTill", printed);
                Assert.Contains("< AssignUserToTill: OneUserPerTill", printed);
            }
            finally
            {
                File.WriteAllText(data, original);
            }
        }

        /// <summary>
        /// With till 1 on the drawer, the till users dialog's allow all button allows all users on the till and closes
        /// the dialog: the command ends OK, and the next line (the sign-out) is no longer read by the dialog. After a
        /// restart the till still allows all users.
        /// </summary>
        [Fact]
        public void AllowAllUsersClosesTheTillUsersDialog()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndAssignTill + "AssignUserToTill\n@AllowAllClicked\nDialogOk\nSignOut\n");
            string restarted = ShellSession.RunOnLastOutput(ShellSession.SignIn + "AssignUserToTill\n@ReceptacleDetail.IsAllowUsers\nDialogCancel\n");

            Assert.Contains("? Request Error: AllUsersAllowed Till 1", printed);
            Assert.Contains("= AllowAllClicked: OK", printed);
            Assert.Contains("< AssignUserToTill: OK", printed);
            Assert.Contains("< SignOut: OK", printed);
            Assert.Contains("= ReceptacleDetail.IsAllowUsers: True", restarted);
        }
    }
}
