using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elmetor.TotalsPosting;
using Newtonsoft.Json;
using Xunit;

namespace Ops.Tests
{
    public class ReopenClosedCheckTests
    {
        /// <summary>
        /// Pays a check exactly in cash, reopens it by its number, orders one more item and pays the
        /// difference: the reopened check is posted with the new payment total.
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

        /// <summary>
        /// Reopens paid check 1, adds a burger and pays: the reopened check is check 2 with its own guid, check 1
        /// stays posted as it was, marked reopened to check 2, and a second reopen of check 1 is refused.
        /// </summary>
        [Fact]
        public void ReopenedCheckIsACheckOfItsOwnAndTheClosedOneCannotBeReopenedAgain()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + @"MenuItem 102
MenuItem 103
Payment 1 Cash:Cash
ReopenClosedCheck
AsciiData 0 1
DialogOk
DialogOk
MenuItem 101
AsciiData 0 9.25
Payment 1 Cash:Cash
ReopenClosedCheck
AsciiData 0 1
DialogOk
DialogOk
");
            Assert.Contains("< ReopenClosedCheck: OK", printed);
            Assert.Contains("< ReopenClosedCheck: CheckReopened", printed);

            List<CGwCheck> checks = JsonConvert.DeserializeObject<List<CGwCheck>>(ShellSession.PostedChecks());
            Assert.Equal(2, checks.Count);
            CGwCheckTotal closed = checks.Single(c => c.total.CheckNumber == 1).total;
            CGwCheckTotal reopened = checks.Single(c => c.total.CheckNumber == 2).total;
            Assert.Equal(2, closed.ReopenedToCheckNum);
            Assert.Equal(5.43m, closed.Payment);
            Assert.Equal(14.50m, reopened.SubTotal);
            Assert.NotEqual(closed.Guid.ToGuid(), reopened.Guid.ToGuid());
        }

        /// <summary>
        /// Check 1, service totalled, is added to check 2, which is service totalled in turn: reopening check 1 (added to
        /// check 2, not paid) is refused with the number of check 2 to call first.
        /// </summary>
        [Fact]
        public void CheckAddedToAnotherIsRefusedWithTheCheckToCallFirst()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + @"MenuItem 101
TenderMedia 3
BeginCheck
DialogOk
AsciiData 0 1
AddTransferCheckByNumber
DialogOk
TenderMedia 3
ReopenClosedCheck
AsciiData 0 1
DialogOk
DialogOk
DialogOk
");
            Assert.Contains("? Request Error: CheckAlreadyCallFirst 2", printed);
            Assert.Contains("< ReopenClosedCheck: CheckAlreadyCallFirst", printed);
        }
    }
}
