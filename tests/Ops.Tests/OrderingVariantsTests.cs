using System.Text.RegularExpressions;
using Xunit;

namespace Ops.Tests
{
    public class OrderingVariantsTests
    {
        /// <summary>
        /// Orders fries with cheese added as a condiment, two sodas by typing the count first, and
        /// a burger (with its default cheese) after a price inquiry whose question is confirmed:
        /// the check holds 17.50 and 0.36 tax on the sodas, and the 17.86 paid in cash closes it.
        /// </summary>
        [Fact]
        public void CondimentQuantityAndPriceInquireOrderTheirLines()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndBeginCheck +
                "MenuItem 102\nMenuItem 104\n" +
                "AsciiData 0 2\nMenuItem 103\n" +
                "PriceInquire\nMenuItem 101\nDialogOk\n" +
                "AsciiData 0 17.86\nPayment 1 Cash:Cash\n" +
                "SignOut\n");

            foreach (string command in new[] { "MenuItem", "PriceInquire", "Payment", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request AskYesNo: InquirePriceConfirm", printed);
            Assert.Contains(
                "[printer Receipt Printer] Fries 3.00\n" +
                "[printer Receipt Printer]   Cheese 0.75\n" +
                "[printer Receipt Printer] 2 Soda 4.50\n" +
                "[printer Receipt Printer] Burger 8.50\n",
                printed.Replace("\r\n", "\n"));
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"SubTotal\": 17.50,", posted);
            Assert.Contains("\"Tax\": 0.36,", posted);
            Assert.Contains("\"Due\": 0.00,", posted);
            Assert.Contains("\"Payment\": 17.86,", posted);
        }

        /// <summary>
        /// Switches to main menu level 8 and sub level 3, which the sample leaves unnamed, then back to main level 1:
        /// each switch is made, and the fries then ordered take their level 1 price.
        /// </summary>
        [Fact]
        public void UnnamedMenuLevelsCanBeSwitchedTo()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + "MainMenuLevel 8\nSubMenuLevel 3\nMainMenuLevel 1\nMenuItem 102\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("< SubMenuLevel: OK", printed);
            Assert.Contains("[display] Fries          $3.00", printed);
        }

        /// <summary>
        /// Hold is turned on before the check, so the soda is held; the burger and fries follow. Fire now with the
        /// burger chosen sends only the burger (with its cheese), and the fries set by timed fire to fire in five
        /// minutes are not sent by the service total that follows.
        /// </summary>
        [Fact]
        public void FireNowAndTimedFireSendOnlyTheItemsChosen()
        {
            string printed = ShellSession.Run(ShellSession.SignIn +
                "HoldMenuItem\nBeginCheck\nDialogOk\nMenuItem 103\nHoldMenuItem\nMenuItem 101\nMenuItem 102\n" +
                "FireNow 0 3\n@SelectedParentsText 2\nDetailSelected\nTenderMedia 0\n" +
                "TimedFire\n@SelectedParentsText 4\nDetailSelected\nSetTimedFireTime 0 INCREASEFIVEMIN\nDialogOk\n" +
                "TenderMedia 3\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Single(Regex.Matches(printed, @"\[order device OrderDevice1\] ==== Order"));
            Assert.Contains("[order device OrderDevice1] Burger", printed);
            Assert.DoesNotContain("[order device OrderDevice1] Fries", printed);
            Assert.DoesNotContain("[order device OrderDevice1] Soda", printed);
        }

        /// <summary>
        /// Fries and a soda are service totalled; the check picked up again, repeat round orders both once more, and
        /// they go to the order device as a new order: 10.86 in cash (10.50 and 0.36 tax) closes the check.
        /// </summary>
        [Fact]
        public void RepeatRoundOrdersThePreviousRoundAgain()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck +
                "MenuItem 102\nMenuItem 103\nTenderMedia 3\nPickUpCheckByNumber 0 1\nDialogOk\n" +
                "RepeatRound\nAsciiData 0 10.86\nPayment 1 Cash:Cash\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("< RepeatRound: OK", printed);
            Assert.Equal(2, Regex.Matches(printed, @"\[order device OrderDevice1\] Soda").Count);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"SubTotal\": 10.50,", posted);
            Assert.Contains("\"Due\": 0.00,", posted);
        }

        /// <summary>
        /// The burger, priced at main level 1 only, is service totalled; picked up again at main level 2, repeat round
        /// finds no burger price there: the error is shown and no second burger is put on the check, which stays 9.25.
        /// </summary>
        [Fact]
        public void RepeatRoundAddsNothingWhenTheItemHasNoPriceAtTheLevel()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck +
                "MenuItem 101\nTenderMedia 3\nPickUpCheckByNumber 0 1\nDialogOk\n" +
                "MainMenuLevel 2\nRepeatRound\nDialogOk\nTenderMedia 3\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request Error: MENUITEM_PRICE_NOT_AVAILABLE_AT_LEVEL Burger", printed);
            Assert.Single(Regex.Matches(printed, @"\[order device OrderDevice1\] Burger"));
            Assert.DoesNotContain("Total due 18.50", printed);
        }

        /// <summary>
        /// An open food item takes the 4.50 typed before it; the salad bar, weighed with no scale attached (the zero
        /// weight is refused), takes the 1.5 entered at 4.00: 10.50 in cash closes the check.
        /// </summary>
        [Fact]
        public void OpenPriceAndWeighedItemsTakeTheAmountAndWeightEntered()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck +
                "AsciiData 0 4.50\nMenuItem 108\nMenuItem 109\nDialogOk\nAsciiData 0 1.5\nDialogOk\n" +
                "AsciiData 0 10.50\nPayment 1 Cash:Cash\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request Error: WEIGHT_INVALID", printed);
            Assert.Contains("[printer Receipt Printer] Salad Bar 6.00", printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"SubTotal\": 10.50,", posted);
            Assert.Contains("\"Due\": 0.00,", posted);
        }

        /// <summary>
        /// The hot dog's class requires a topping and pops up condiment page 4 when ordered; with the cheese on it,
        /// RecallPopupCondimentOrderer opens that page again.
        /// </summary>
        [Fact]
        public void PopupCondimentPageIsRecalled()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + "MenuItem 111\nMenuItem 104\nRecallPopupCondimentOrderer\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("< RecallPopupCondimentOrderer: OK", printed);
            Assert.Contains("> RecallPopupCondimentOrderer\n= popup page 4", printed.Replace("\r\n", "\n"));
        }

        /// <summary>
        /// Order type 2 set on the fries a second time is taken back: the item already has it, nothing changes.
        /// </summary>
        [Fact]
        public void SameOrderTypeSetTwiceOnAnItemIsTakenBack()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + "MenuItem 102\nMenuItemOrderType 2\nMenuItemOrderType 2\n");

            Assert.Matches(new Regex(@"< MenuItemOrderType: OK\r?\n> MenuItemOrderType 2\r?\n< MenuItemOrderType: NoMessage"), printed);
        }

        /// <summary>
        /// Sub level 12 typed before the sub level lookup, past the sample's levels: it is refused as out of range and
        /// the list of sub levels opens, and the fries then ordered are rung up.
        /// </summary>
        [Fact]
        public void SubLevelTypedPastTheLevelsIsRefused()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + "AsciiData 0 12\nSubMenuLevelNlu\nDialogCancel\nDialogCancel\nMenuItem 102\n");

            Assert.Contains("? Request Error: VALUE_OUT_OF_RANGE 1 8", printed);
            Assert.DoesNotContain("? Request Exception", printed);
            Assert.Contains("< MenuItem: OK", printed);
        }
    }
}
