using Xunit;

namespace Ops.Tests
{
    public class SplitCheckTests
    {
        /// <summary>
        /// Orders two items, service totals and picks up the check, splits the second item off to
        /// a new check on the split check page, then pays each check in cash: two checks are
        /// posted, each with its item's total.
        /// </summary>
        [Fact]
        public void ItemSplitOffToANewCheckIsPostedOnItsOwnCheck()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "MenuItem 101",
                "MenuItem 102",
                "TenderMedia 3",
                "PickUpCheckByNumber 0 1",
                "DialogOk",
                "SplitCheck",
                // select the second item (detail line 3) on check 1, touch the new check 1/2, save
                "DetailSelected 0 @1 3",
                "CheckAreaSelected 0 @1/2",
                "SaveSplitChecks",
                "DialogOk",
                "AsciiData 0 10.00",
                "Payment 1 Cash:Cash",
                "PickUpCheckByNumber 0 2",
                "DialogOk",
                "AsciiData 0 3.00",
                "Payment 1 Cash:Cash",
                "SignOut",
                ""));

            foreach (string command in new[] { "SplitCheck", "DetailSelected", "CheckAreaSelected", "SaveSplitChecks", "Payment", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request AskYesNo: ConfirmSplitCheck", printed);

            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"CheckNumber\": 1,", posted);
            Assert.Contains("\"CheckNumber\": 2,", posted);
            Assert.Contains("\"SubTotal\": 9.25,", posted);
            Assert.Contains("\"SubTotal\": 3.00,", posted);
            Assert.Contains("\"Payment\": 9.25,", posted);
            Assert.Contains("\"Payment\": 3.00,", posted);
        }

        /// <summary>
        /// Shares the fries (3.00, detail line 3) between check 1 and the new check 1/2 picked on the multiple selection
        /// dialog: check 1 pays the burger, its cheese and half the fries (10.75), check 2 the other half (1.50).
        /// </summary>
        [Fact]
        public void ItemSharedBetweenTwoChecksIsPaidHalfOnEach()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "MenuItem 101", "MenuItem 102", "TenderMedia 3", "PickUpCheckByNumber 0 1", "DialogOk", "SplitCheck",
                "DetailSelected 0 @1 3", "OperationCommand 0 ShareDetailItem", "DialogOk 0 0,1", "SaveSplitChecks", "DialogOk",
                "AsciiData 0 10.75", "Payment 1 Cash:Cash", "PickUpCheckByNumber 0 2", "DialogOk", "AsciiData 0 1.50", "Payment 1 Cash:Cash", ""));

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request MultipleSelection", printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"SubTotal\": 10.75,", posted);
            Assert.Contains("\"SubTotal\": 1.50,", posted);
            Assert.Contains("\"Payment\": 1.50,", posted);
            Assert.Contains("\"Due\": 0.00,", posted);
        }

        /// <summary>
        /// Two fries (6.00) are service totalled, picked up again and one is split off to a line of its own: the check
        /// holds two lines of fries at 3.00 each and is still 6.00, and the kitchen is not sent the fries again.
        /// </summary>
        [Fact]
        public void ItemSplitOffToALineOfItsOwnKeepsItsPrice()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "AsciiData 0 2", "MenuItem 102", "TenderMedia 3", "PickUpCheckByNumber 0 1", "DialogOk",
                "DetailSelected 1", "SplitOffItem", "TenderMedia 3", ""));

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("< SplitOffItem: OK", printed);
            Assert.Contains("Fries 3.00\nFries 3.00\nSubtotal 6.00", printed.Replace("\r\n", "\n"));
            // The fries were sent with the first service total; the one split off is not sent again.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(printed, @"\[order device OrderDevice1\] .*Fries"));
        }

        /// <summary>
        /// Fries and a soda with the 10% discount (on the fries, -0.30), the soda split off to a new check: the check
        /// holding the fries keeps its -0.30 and pays 2.70; the soda, which takes no discount, pays 2.25 and its tax.
        /// </summary>
        [Fact]
        public void PercentDiscountStaysOnTheSplitCheckHoldingItsItem()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "MenuItem 102", "MenuItem 103", "Discount 1", "TenderMedia 3", "PickUpCheckByNumber 0 1", "DialogOk", "SplitCheck",
                "DetailSelected 0 @1 2", "CheckAreaSelected 0 @1/2", "SaveSplitChecks", "DialogOk",
                "AsciiData 0 10.00", "Payment 1 Cash:Cash", "PickUpCheckByNumber 0 2", "DialogOk", "AsciiData 0 10.00", "Payment 1 Cash:Cash", ""));

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("[printer Receipt Printer] Fries 3.00\n[printer Receipt Printer] 10% Off -0.30\n", printed.Replace("\r\n", "\n"));
            Assert.Contains("[printer Receipt Printer] Soda 2.25\n[printer Receipt Printer] Cash 10.00\n", printed.Replace("\r\n", "\n"));
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"Payment\": 2.70,", posted);
            Assert.Contains("\"Payment\": 2.43,", posted);
        }

        /// <summary>
        /// Fries, soda and a cookie with half price cookies (-1.00, kept by the service total), the soda and the cookie split
        /// off to a new check: the discount of the earlier round goes with the cookie, so check 1 pays 3.00, check 2 3.43.
        /// </summary>
        [Fact]
        public void AutomaticDiscountOfAnEarlierRoundGoesWithItsItem()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "MenuItem 102", "MenuItem 103", "MenuItem 107", "AutomaticDiscountApply", "TenderMedia 3", "PickUpCheckByNumber 0 1",
                "DialogOk", "SplitCheck", "DetailSelected 0 @1 2,3", "CheckAreaSelected 0 @1/2", "SaveSplitChecks", "DialogOk",
                "AsciiData 0 10.00", "Payment 1 Cash:Cash", "PickUpCheckByNumber 0 2", "DialogOk", "AsciiData 0 10.00", "Payment 1 Cash:Cash", ""));

            ShellSession.AssertAllSucceeded(printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"Payment\": 3.00,", posted);
            Assert.Contains("\"Payment\": 3.43,", posted);
        }
    }
}
