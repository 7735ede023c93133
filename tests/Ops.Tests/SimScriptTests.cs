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
    }
}
