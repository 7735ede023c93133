using System.IO;
using System.Linq;
using Xunit;

namespace Ops.Tests
{
    public class ReopenClosedCheckTests
    {
        /// <summary>
        /// Pays a check exactly in cash, reopens it by its number, orders one more item and pays the
        /// difference: the check is posted again, under the same guid, with the new payment total.
        /// </summary>
        [Fact]
        public void ReopenedCheckTakesAnItemAndThePostedCheckShowsTheNewTotal()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + @"MenuItem 101
MenuItem 102
AsciiData 0 12.25
Payment 1 Cash:Cash
ReopenClosedCheck
AsciiData 0 1
DialogOk
DialogOk
MenuItem 103
AsciiData 0 2.43
Payment 1 Cash:Cash
SignOut
");
            Assert.Contains("? Request NumericEntry: REOPEN_CLOSED_CHECK", printed);
            Assert.Contains("< ReopenClosedCheck: OK", printed);
            Assert.Contains("< Payment: OK", printed);
            ShellSession.AssertAllSucceeded(printed);

            string log = ShellSession.PostingLog();
            Assert.Equal(2, log.Split('\n').Count(l => l.Contains("\tPostCheck\t")));
            string checks = ShellSession.PostedChecks();
            Assert.Contains("14.68", checks);
        }
    }
}
