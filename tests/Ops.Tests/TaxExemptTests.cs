using Xunit;

namespace Ops.Tests
{
    public class TaxExemptTests
    {
        /// <summary>
        /// Employee 2 (no tax exempt privilege) orders a soda (2.25, taxed 8%: 2.43 with tax) and
        /// exempts tax rate 1; the manager authorizes with their id number, and the check is paid
        /// with the 2.25 left: the posted check shows no tax and that payment. The next check's soda is
        /// taxed again (2.43 paid).
        /// </summary>
        [Fact]
        public void ExemptedCheckIsPaidWithoutTax()
        {
            string printed = ShellSession.Run(string.Join("\n",
                "AsciiData 0 2222",
                "SignIn",
                "BeginCheck",
                "DialogOk",
                "MenuItem 103",
                "TaxExempt 1",
                // the authorization asks for an employee id number: the manager's, then OK
                "AsciiData 0 1111",
                "DialogOk",
                "AsciiData 0 2.25",
                "Payment 1 Cash:Cash",
                "BeginCheck",
                "DialogOk",
                "MenuItem 103",
                "Payment 1 Cash:Cash",
                "SignOut",
                ""));

            Assert.Contains("? Request NumericEntry: Authorization", printed);
            foreach (string command in new[] { "TaxExempt", "Payment", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"SubTotal\": 2.25,", posted);
            Assert.Contains("\"Tax\": 0.0", posted);
            Assert.Contains("\"Due\": 0.00,", posted);
            Assert.Contains("\"Payment\": 2.25,", posted);
            Assert.Contains("\"Payment\": 2.43,", posted);
        }
    }
}
