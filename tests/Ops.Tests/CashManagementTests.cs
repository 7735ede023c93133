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

            string posted = File.ReadAllText(Path.Combine(ShellSession.Folder, "Output", "Posted.log"));
            Assert.Contains("CGwICMAssignTillToCashDrawerReq", posted);
            Assert.Contains("CGwICMTransferReq", posted);
        }
    }
}
