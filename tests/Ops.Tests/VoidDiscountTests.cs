using Xunit;

namespace Ops.Tests
{
    public class VoidDiscountTests
    {
        /// <summary>
        /// Orders a burger with its condiment and fries, voids the fries, applies the 10% discount
        /// to the burger and pays the 8.40 left in cash (the check would be 12.25 with neither the
        /// void nor the discount): the check closes and is posted paid with that amount.
        /// </summary>
        [Fact]
        public void VoidAndDiscountLeaveTheirTotalToPay()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndBeginCheck +
                "MenuItem 101\nMenuItem 102\n" +
                "Void\n" +
                "Discount 1\n" +
                "AsciiData 0 8.40\nPayment 1 Cash:Cash\n" +
                "SignOut\n");

            foreach (string command in new[] { "Void", "Discount", "Payment", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"Due\": 0.00,", posted);
            Assert.Contains("\"Payment\": 8.40,", posted);
        }

        /// <summary>
        /// The 20% item discount applied to the selected burger takes 1.70 (its 8.50, not the cheese): 10.55 in cash
        /// closes the check of burger and fries.
        /// </summary>
        [Fact]
        public void ItemDiscountTakesItsShareOfTheSelectedItem()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck +
                "MenuItem 101\nMenuItem 102\nDetailSelected 1\nDiscount 5\nAsciiData 0 10.55\nPayment 1 Cash:Cash\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("[printer Receipt Printer] Item 20% Off -1.70", printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"SubTotal\": 10.55,", posted);
            Assert.Contains("\"Due\": 0.00,", posted);
        }
    }
}
