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
                ShellSession.SignIn +
                // pick till 1, then "Assign the till?" - yes
                "AssignTillToCashDrawer\nAsciiData 0 1\nDialogOk\nDialogOk\n" +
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
                ShellSession.SignIn +
                "AssignTillToCashDrawer\nAsciiData 0 1\nDialogOk\nDialogOk\n" +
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
                ShellSession.SignIn +
                "AssignTillToCashDrawer\nAsciiData 0 1\nDialogOk\nDialogOk\n" +
                "EmployeeTraining\nDataGridChanged 0 @2 Training True\nDialogOk\nSignOut\n" +
                "AsciiData 0 2222\nSignIn\nBeginCheck\nDialogOk\nMenuItem 101\nAsciiData 0 20.00\nPayment 1 Cash:Cash\nSignOut\n" +
                "AsciiData 0 1111\nSignIn\nBeginCheck\nDialogOk\nMenuItem 101\nAsciiData 0 20.00\nPayment 1 Cash:Cash\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.DoesNotContain(" balance 118.50", printed);
            Assert.Contains(" balance 109.25", printed);
        }
    }
}
