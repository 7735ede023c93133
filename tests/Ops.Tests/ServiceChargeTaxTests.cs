using Xunit;

namespace Ops.Tests
{
    public class ServiceChargeTaxTests
    {
        /// <summary>
        /// Orders fries (3.00, untaxed) and a soda (2.25, taxed at the sample 8% rate), applies the
        /// 15% service charge (0.79 on 5.25) and pays the exact 6.22 in cash: the check closes and
        /// is posted with its subtotal, service charge and tax.
        /// </summary>
        [Fact]
        public void ServiceChargeAndTaxAreAddedToTheTotal()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndBeginCheck +
                "MenuItem 102\nMenuItem 103\n" +
                "ServiceCharge 1\n" +
                "AsciiData 0 6.22\nPayment 1 Cash:Cash\n" +
                "SignOut\n");

            foreach (string command in new[] { "ServiceCharge", "Payment", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"SubTotal\": 5.25,", posted);
            Assert.Contains("\"ServiceCharge\": 0.79,", posted);
            Assert.Contains("\"Tax\": 0.18,", posted);
            Assert.Contains("\"Due\": 0.00,", posted);
            Assert.Contains("\"Payment\": 6.22,", posted);
        }
    }
}
