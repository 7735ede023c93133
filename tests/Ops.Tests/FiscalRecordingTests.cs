/*
 * Runs a shell session against the test data folder with Quebec SRM turned on and checks that each
 * paid check is recorded in Fiscal/SRM.txt and numbered on the printed receipt.
 */
using System.IO;
using Xunit;

namespace Ops.Tests
{
    public class FiscalRecordingTests
    {
        /// <summary>
        /// With Quebec SRM on for the property, each paid check's receipt goes through the sales recording module of
        /// the receipt printer: the module records the transaction (Fiscal/SRM.txt) and answers with its sequence
        /// number, which is printed on the receipt.
        /// </summary>
        [Fact]
        public void PaidChecksAreRecordedBySrmAndNumberedOnTheReceipt()
        {
            string parameters = Path.Combine(ShellSession.Folder, "Data", "DbPropertyParameter.json");
            string fiscal = Path.Combine(ShellSession.Folder, "Fiscal");
            // The original parameters are kept so that the finally block can restore them, even
            // when an assertion fails.
            string original = File.ReadAllText(parameters);
            try
            {
                // Inserts EnableQuebecSRM as the first field of the General object; this works
                // only if the file contains exactly "\"General\": {".
                File.WriteAllText(parameters, original.Replace("\"General\": {", "\"General\": { \"EnableQuebecSRM\": true,"));
                // Removes earlier records so that SRM.txt holds only this run's transactions and
                // numbering starts at 1.
                if (Directory.Exists(fiscal))
                {
                    Directory.Delete(fiscal, true);
                }
                // One paid check: open it, confirm the dialog, ring items 101 and 102, enter 20.00
                // and pay in cash; the trailing empty string ends the script with a newline.
                string paidCheck = string.Join("\n",
                    "BeginCheck",
                    "DialogOk",
                    "MenuItem 101",
                    "MenuItem 102",
                    "AsciiData 0 20.00",
                    "Payment 1 Cash:Cash",
                    "");
                // Two checks in one session between sign-in and sign-out give two consecutive SRM
                // sequence numbers.
                string printed = ShellSession.Run(ShellSession.SignIn + paidCheck + paidCheck + "SignOut\n");

                ShellSession.AssertAllSucceeded(printed);
                Assert.Contains("SRM Receipt Printer: transaction 1", printed);
                Assert.Contains("SRM Receipt Printer: transaction 2", printed);
                string[] recorded = File.ReadAllLines(Path.Combine(fiscal, "SRM.txt"));
                Assert.Equal(2, recorded.Length);
                // Records are tab-separated lines that start with a six-digit, zero-padded
                // sequence number.
                Assert.StartsWith("000001\t", recorded[0]);
                Assert.StartsWith("000002\t", recorded[1]);
                Assert.Contains("\tReceipt Printer\t", recorded[0]);
                // The first record holds the cash payment as a signed, zero-padded amount of
                // 12.25, which is what the test expects for items 101 and 102.
                Assert.Contains("\tCash\t+000012.25\t", recorded[0]);
                string receipt = File.ReadAllText(Path.Combine(ShellSession.Folder, "Printers", "Receipt Printer.txt"));
                Assert.Contains("SRM 000001", receipt);
                Assert.Contains("SRM 000002", receipt);
            }
            finally
            {
                File.WriteAllText(parameters, original);
                if (Directory.Exists(fiscal))
                {
                    Directory.Delete(fiscal, true);
                }
            }
        }
    }
}
