using Xunit;

namespace Ops.Tests
{
    public class LoyaltyTests
    {
        /// <summary>
        /// Issues points to account 7001 for a 12.25 check that is then paid (12 points), looks the
        /// account up (balance 12), then on a second check redeems reward R10 (10 points for the
        /// 10% discount, Data/Modules/LOY.json): the burger's 8.50 less 0.85 is paid with 8.40 and
        /// the local loyalty host keeps 2 points.
        /// </summary>
        [Fact]
        public void AccruePointsLookUpAndRedeemReward()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndBeginCheck +
                "MenuItem 101\nMenuItem 102\n" +
                "LoyaltyFunctions 1 LOY:IssuePoints\nAsciiData 0 7001\nDialogOk\n" +
                "AsciiData 0 12.25\nPayment 1 Cash:Cash\n" +
                "LoyaltyFunctions 1 LOY:LookUpPatron\nAsciiData 0 7001\nDialogOk\n" +
                "BeginCheck\nDialogOk\n" +
                "MenuItem 101\n" +
                "LoyaltyFunctions 1 LOY:AcceptCoupons\nAsciiData 0 7001\nDialogOk\nAsciiData 0 R10\nDialogOk\n" +
                "AsciiData 0 8.40\nPayment 1 Cash:Cash\n" +
                "LoyaltyFunctions 1 LOY:LookUpPatron\nAsciiData 0 7001\nDialogOk\n" +
                "SignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("Points Issued: 12  New Balance: 12", printed);
            Assert.Contains("LookUpPatron account 7001: balance 12", printed);
            Assert.Contains("10% Off       $-0.85 | TotalDue       $8.40", printed);
            Assert.Contains("LookUpPatron account 7001: balance 2", printed);
            Assert.Contains("< SignOut: OK", printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"Payment\": 12.25,", posted);
            Assert.Contains("\"Payment\": 8.40,", posted);

            // The host keeps the account for the next start.
            printed = ShellSession.RunOnLastOutput(ShellSession.SignIn + "LoyaltyFunctions 1 LOY:LookUpPatron\nAsciiData 0 7001\nDialogOk\nSignOut\n");
            Assert.Contains("LookUpPatron account 7001: balance 2\n", printed.Replace("\r", ""));
        }

        /// <summary>A coupon account 7001 does not hold is refused with the module's error shown.</summary>
        [Fact]
        public void UnknownCouponShowsTheModuleError()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndBeginCheck +
                "MenuItem 101\n" +
                "LoyaltyFunctions 1 LOY:AcceptCoupons\nAsciiData 0 7001\nDialogOk\nAsciiData 0 XYZ\nDialogOk\nDialogOk\n");

            Assert.Contains("? Request Error: Elmetor.CommandModule.CommandModuleException: Coupon xyz is not held by account 7001", printed);
        }
    }
}
