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
    }
}
