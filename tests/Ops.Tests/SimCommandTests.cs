using Xunit;

namespace Ops.Tests
{
    public class SimCommandTests
    {
        /// <summary>
        /// Inquire 2 of the sample script (src/Data/Sample.isl) asks for a menu item number in a SIM
        /// window (answered 102, the fries), shows the amount due from @TtlDue (9.25: the burger with
        /// its condiment) and orders the item typed by a keyboard macro once the script ends: the
        /// check then holds both items and is posted paid at 12.25. Run again and cancelled at its window, the
        /// inquire orders nothing (the last run's macro is not played again).
        /// </summary>
        [Fact]
        public void InquireAsksForAnItemShowsTheDueAndOrdersIt()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndBeginCheck +
                "MenuItem 101\n" +
                "SimInquire 0 Sample:2\nAsciiData 0 102\nDialogOk\nDialogOk\n" +
                "SimInquire 0 Sample:2\nDialogCancel\n" +
                "AsciiData 0 20.00\nPayment 1 Cash:Cash\n" +
                "SignOut\n");

            Assert.Contains("? Request SimInput: Order", printed);
            Assert.Contains("? Request Error: Due 9.25", printed);
            Assert.Contains("TotalDue      $12.25", printed);
            Assert.Contains("< SimInquire: OK", printed);
            Assert.Contains("< Payment: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"SubTotal\": 12.25,", posted);
            Assert.Contains("\"Payment\": 12.25,", posted);
        }
    }
}
