using Xunit;

namespace Ops.Tests
{
    public class CheckNumberTests
    {
        private const string OneCheck =
            ShellSession.SignInAndBeginCheck +
            "MenuItem 101\n" +
            "AsciiData 0 20.00\nPayment 1 Cash:Cash\n" +
            "SignOut\n";

        /// <summary>
        /// A check is paid in one start; the workstation is started again on the same Output (the
        /// checks the check and posting service keeps): the new check takes the number after the
        /// kept one (2, not 1 again), and both checks are kept.
        /// </summary>
        [Fact]
        public void NewCheckAfterARestartTakesTheNextNumber()
        {
            string first = ShellSession.Run(OneCheck);
            Assert.Contains("[display] Check 1", first);
            ShellSession.AssertAllSucceeded(first);

            string second = ShellSession.RunOnLastOutput(OneCheck);
            Assert.Contains("[display] Check 2", second);
            Assert.DoesNotContain("[display] Check 1", second);
            ShellSession.AssertAllSucceeded(second);

            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"CheckNumber\": 1,", posted);
            Assert.Contains("\"CheckNumber\": 2,", posted);
        }
    }
}
