using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Ops.Tests
{
    public class DiscountAndPeriodTests
    {
        /// <summary>
        /// Orders a burger and a cookie, has the automatic discounts searched (the half price cookie
        /// discount is triggered by the cookie group), then orders a second cookie, which the
        /// discount takes in by itself: 8.50 + 0.75 cheese + 2 x 2.00 less 2.00 leaves 11.25 to pay.
        /// </summary>
        [Fact]
        public void AutomaticDiscountTakesHalfOffEveryCookie()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndBeginCheck +
                "MenuItem 101\nMenuItem 107\n" +
                "AutomaticDiscountApply\n" +
                "MenuItem 107\n" +
                "Payment 1 Cash:Cash\n" +
                "SignOut\n");

            foreach (string command in new[] { "AutomaticDiscountApply", "MenuItem", "Payment", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"Due\": 0.00,", posted);
            Assert.Contains("\"Payment\": 11.25,", posted);
            string receipt = File.ReadAllText(Path.Combine(ShellSession.Folder, "Printers", "Receipt Printer.txt"));
            Assert.Contains("2 Half Price Cookies -2.00", receipt);
        }

        /// <summary>
        /// A burger and a cookie (half price cookies applied) are service totalled, picked up and service totalled
        /// again: the discount of the first round stays, the validation shows the 10.25 due, and the check picked up
        /// once more can be voided (nothing of the discount is left as new).
        /// </summary>
        [Fact]
        public void AutomaticDiscountOfAPickedUpCheckStaysFromTheEarlierRound()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck +
                "MenuItem 101\nMenuItem 107\nAutomaticDiscountApply\nTenderMedia 3\n" +
                "PickUpCheckByNumber 0 1\nDialogOk\nTenderMedia 3\nPickUpCheckByNumber 0 1\nDialogOk\nVoidCheck\n");

            Assert.Equal(2, Regex.Matches(printed, "Half Price Cookies -1.00\nSubtotal 10.25\nTax 0.00\nTotal due 10.25").Count);
            Assert.Equal(2, Regex.Matches(printed, "\\[printer Validation\\] 1 10.25").Count);
            Assert.Contains("< VoidCheck: OK", printed);
        }

        /// <summary>
        /// A cookie is service totalled in the dining room, which works out automatic discounts only on their key: picked
        /// up and service totalled again, it is still 2.00 (the check keeps its automatic discounts off, so no half price
        /// discount is added as new at pickup).
        /// </summary>
        [Fact]
        public void PickedUpCheckKeepsItsAutomaticDiscountsOff()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck +
                "MenuItem 107\nTenderMedia 3\nPickUpCheckByNumber 0 1\nDialogOk\nTenderMedia 3\n");

            Assert.DoesNotContain("Half Price Cookies", printed);
            Assert.Equal(2, Regex.Matches(printed, "\\[printer Validation\\] 1 2.00").Count);
        }

        /// <summary>
        /// The discount typed by its lookup number (1, the 10% discount) takes 0.85 off the burger: 8.40 is paid.
        /// </summary>
        [Fact]
        public void DiscountIsFoundByItsLookupNumber()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndBeginCheck +
                "MenuItem 101\nAsciiData 0 1\nDiscountNlu\nPayment 1 Cash:Cash\nSignOut\n");

            Assert.Contains("< DiscountNlu: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("\"Payment\": 8.40,", ShellSession.PostedChecks());
        }

        /// <summary>
        /// Changes the revenue center's serving period to Lunch (period 2, main menu level 2): the
        /// next check prices the cookie at its lunch price of 1.50 and is posted under that period.
        /// </summary>
        [Fact]
        public void ServingPeriodChangePricesTheNextCheck()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "ChangeRvcServingPeriod\nAsciiData 0 2\nDialogOk\n" +
                "BeginCheck\nDialogOk\n" +
                "MenuItem 107\n" +
                "Payment 1 Cash:Cash\n" +
                "SignOut\n");

            Assert.Contains("? Request Selection: EnterServingPeriod", printed);
            Assert.Contains("< ChangeRvcServingPeriod: OK", printed);
            Assert.Contains("[display] Cookie         $1.50", printed);
            ShellSession.AssertAllSucceeded(printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"ServingPeriodID\": 2,", posted);
            Assert.Contains("\"Payment\": 1.50,", posted);
        }

        /// <summary>
        /// Makes revenue center 2 (Bar) the workstation's default; the employee, whose own revenue
        /// center is 1, signs in again and takes the workstation's (the first entry), and the check
        /// begun there is posted under revenue center 2.
        /// </summary>
        [Fact]
        public void SignInFollowsTheChangedDefaultRevenueCenter()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "ChangeDefaultRevenueCenter\nClearKey\nAsciiData 0 2\nDialogOk\n" +
                "SignOut\n" +
                "AsciiData 0 1111\nSignIn\nDialogOk\n" +
                "BeginCheck\nDialogOk\n" +
                "TransactionCancel\nDialogOk\n" +
                "SignOut\n");

            Assert.Contains("? Request Selection: SelRevenueCenter", printed);
            Assert.Contains("? Request Selection: SignInWhere", printed);
            Assert.Contains("< ChangeDefaultRevenueCenter: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            string log = ShellSession.PostingLog();
            Assert.Contains("Workstation 1 default revenue center 2", log);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"rvcDbId\": 2,", posted);
        }

        /// <summary>A check begun after the revenue center key of index 2 is posted under revenue center 2.</summary>
        [Fact]
        public void TransactionRevenueCenterByIndex()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "TransactionRvcIndex 2\nBeginCheck\nDialogOk\nTransactionCancel\nDialogOk\n");

            Assert.Contains("< TransactionRvcIndex: OK", printed);
            Assert.Contains("\"rvcDbId\": 2,", ShellSession.PostedChecks());
        }

        /// <summary>
        /// The revenue center's serving period is changed to Lunch; after a restart the cookie is still priced at its
        /// lunch price of 1.50.
        /// </summary>
        [Fact]
        public void ServingPeriodIsKeptOverARestart()
        {
            ShellSession.Run(ShellSession.SignIn + "ChangeRvcServingPeriod\nAsciiData 0 2\nDialogOk\nSignOut\n");
            string printed = ShellSession.RunOnLastOutput(ShellSession.SignInAndBeginCheck + "MenuItem 107\nPayment 1 Cash:Cash\nSignOut\n");

            Assert.Contains("[display] Cookie         $1.50", printed);
            Assert.Contains("\"ServingPeriodID\": 2,", ShellSession.PostedChecks());
        }
    }
}
