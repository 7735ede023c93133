using System.IO;
using Xunit;

namespace Ops.Tests
{
    public class SimScriptTests
    {
        /// <summary>
        /// The sample extension application "Sample" (src/Data/Sample.isl) is loaded at start; its
        /// inquire 1, run from the SIM inquire key on an open check, reads the check number and the
        /// check employee (@CkNum, @TrEmp) and shows them with InfoMessage; the check then pays as usual.
        /// </summary>
        [Fact]
        public void InquireKeyRunsTheScriptEvent()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndBeginCheck +
                "MenuItem 101\n" +
                "SimInquire 0 Sample:1\nDialogOk\n" +
                "AsciiData 0 20.00\nPayment 1 Cash:Cash\n" +
                "SignOut\n");

            Assert.Contains("? Request Error: Check 1 employee 1", printed);
            Assert.Contains("< SimInquire: OK", printed);
            Assert.Contains("< Payment: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
        }

        /// <summary>
        /// A script line printed with the red codes (19 on, 20 off) around a word, by a copy of the sample script with
        /// an inquire 4 that prints it on the receipt printer: the codes switch red on and off and are not printed.
        /// </summary>
        [Fact]
        public void PrintedScriptLineLeavesOutTheRedCodes()
        {
            string script = Path.Combine(ShellSession.Folder, "Data", "Sample.isl");
            string original = File.ReadAllText(script);
            try
            {
                File.WriteAllText(script, original + "\nevent inq : 4\n    StartPrint 1\n    PrintLine \"Total \u0013DUE\u0014 now\"\n    EndPrint\nendevent\n");
                string printed = ShellSession.Run(
                    ShellSession.SignInAndBeginCheck +
                    "SimInquire 0 Sample:4\n" +
                    "SignOut\n");

                Assert.Contains("< SimInquire: OK", printed);
                string[] lines = File.ReadAllLines(Path.Combine(ShellSession.Folder, "Printers", "Receipt Printer.txt"));
                Assert.Contains("Total DUE now", lines);
            }
            finally
            {
                File.WriteAllText(script, original);
            }
        }

        /// <summary>
        /// Inquire 3 of the sample script shows @Filter_Mask: with items on seats 2 and 5 and both
        /// seats put in the seat filter, the mask has bits 2 and 5 set (bit n for seat n), not the
        /// first two bits.
        /// </summary>
        [Fact]
        public void FilterMaskHasTheBitsOfTheFilteredSeats()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndBeginCheck +
                "AsciiData 0 2\nSeatNumber\nMenuItem 101\n" +
                "AsciiData 0 5\nSeatNumber\nMenuItem 102\n" +
                "AsciiData 0 2\nAddToSeatFilter\n" +
                "AsciiData 0 5\nAddToSeatFilter\n" +
                "SimInquire 0 Sample:3\nDialogOk\n" +
                "ClearSeatFilter\n" +
                "AsciiData 0 20.00\nPayment 1 Cash:Cash\n" +
                "SignOut\n");

            Assert.Contains("? Request Error: Seats 01001" + new string('0', 59), printed);
            Assert.Contains("< SimInquire: OK", printed);
            Assert.Contains("< Payment: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
        }
    }
}
