using System.IO;
using Xunit;

namespace Ops.Tests
{
    public class CashManagementTransferTests
    {
        /// <summary>
        /// The safe is activated and till 1 (start amount 100.00) assigned; 30.00 is transferred from
        /// the till to the safe (till 70.00, safe 30.00), then 10.00 from the safe back to the till
        /// (till 80.00, safe 20.00).
        /// </summary>
        [Fact]
        public void FundsMoveBetweenTillAndSafe()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                // the safe picked (the first of the two)
                "ActivateSafe\nAsciiData 0 1\nDialogOk\n" +
                "AssignTillToCashDrawer\nAsciiData 0 1\nDialogOk\nDialogOk\n" +
                // the amount, then "Transfer?" - yes
                "TransferFromTillToSafe\nAsciiData 0 30.00\nDialogOk\nDialogOk\n" +
                "TransferFromSafeToTill\nAsciiData 0 10.00\nDialogOk\nDialogOk\n" +
                "SignOut\n");

            foreach (string command in new[] { "ActivateSafe", "AssignTillToCashDrawer", "TransferFromTillToSafe", "TransferFromSafeToTill" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            int toSafe = printed.IndexOf("> TransferFromTillToSafe");
            int toTill = printed.IndexOf("> TransferFromSafeToTill");
            string first = printed.Substring(toSafe, toTill - toSafe);
            string second = printed.Substring(toTill);
            Assert.Contains(" balance 30.00", first);
            Assert.Contains(" balance 70.00", first);
            Assert.Contains(" balance 20.00", second);
            Assert.Contains(" balance 80.00", second);

            string posted = ShellSession.PostingLog();
            Assert.Contains("CGwICMTransferReq", posted);
        }
    }
}
