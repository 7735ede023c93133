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
    }
}
