using System.Text.RegularExpressions;
using Xunit;

namespace Ops.Tests
{
    public class ServiceTotalPickupTests
    {
        /// <summary>
        /// Begins a check, orders an item, service totals it (tender media 3), picks it up again by
        /// its number, orders a second item and pays both in cash: the one posted check is closed
        /// with the two items' total paid.
        /// </summary>
        [Fact]
        public void ServiceTotaledCheckIsPickedUpByNumberAndPaidWithBothItems()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "MenuItem 101",
                "TenderMedia 3",
                "PickUpCheckByNumber 0 1",
                "DialogOk",
                "MenuItem 102",
                "AsciiData 0 12.25",
                "Payment 1 Cash:Cash",
                "SignOut",
                ""));

            foreach (string command in new[] { "TenderMedia", "PickUpCheckByNumber", "MenuItem", "Payment", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request CheckConfirmation", printed);
            // The service total validates the first item's amount due; the payment closes the check.
            Assert.Contains("[printer Validation] 1 9.25", printed);
            Assert.Contains("[kds] CheckClosed", printed);

            string posted = ShellSession.PostedChecks();
            Assert.Single(Regex.Matches(posted, "\"CheckNumber\": 1,"));
            Assert.Contains("\"Due\": 0.00,", posted);
            Assert.Contains("\"Payment\": 12.25,", posted);
        }

        /// <summary>
        /// Two checks are service totalled; pick up next check (no order types given: this workstation's, Dine In) takes
        /// up the first begun, which is paid, then the other: both are closed.
        /// </summary>
        [Fact]
        public void PickUpNextCheckTakesUpTheEarliestCheckOfTheWorkstationOrderType()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "MenuItem 102", "TenderMedia 3", "BeginCheck", "DialogOk", "MenuItem 101", "TenderMedia 3",
                "PickUpNextCheck", "DialogOk", "Payment 1 Cash:Cash", "PickUpNextCheck", "DialogOk", "Payment 1 Cash:Cash", ""));

            ShellSession.AssertAllSucceeded(printed);
            Assert.Equal(2, Regex.Matches(printed, "< PickUpNextCheck: OK").Count);
            Assert.DoesNotContain("\"CheckCloseTime\": \"0001-01-01T00:00:00\"", ShellSession.PostedChecks());
        }

        /// <summary>
        /// A check of two items (the burger with its cheese, fries) is service totalled; at the next start it is
        /// picked up by its number and paid 20.00 in cash: its lines came back with it, so it is posted with its
        /// 12.25 subtotal and 7.75 is given back.
        /// </summary>
        [Fact]
        public void ServiceTotaledCheckIsPickedUpWithItsLinesAfterARestart()
        {
            ShellSession.Run(ShellSession.SignInAndBeginCheck + "MenuItem 101\nMenuItem 102\nTenderMedia 3\nSignOut\n");
            string printed = ShellSession.RunOnLastOutput(ShellSession.SignIn + "PickUpCheckByNumber 0 1\nDialogOk\n" +
                "AsciiData 0 20.00\nPayment 1 Cash:Cash\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("[printer Receipt Printer] Change due 7.75", printed);
            Assert.Contains("\"SubTotal\": 12.25,", ShellSession.PostedChecks());
        }
    }
}
