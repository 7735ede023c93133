using Xunit;

namespace Ops.Tests
{
    public class CancelTests
    {
        /// <summary>
        /// On an open check with a burger, the cancel transaction question answered No, a price
        /// inquiry answered No, the open discounts' amount and percentage, the NLU list and the menu
        /// level lists cancelled: each ends with nothing done and no error; the fries ordered after
        /// and the 12.25 paid close the check with no discount and nothing cancelled.
        /// </summary>
        [Fact]
        public void DeclinedStepsLeaveTheCheckAsItWas()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "MenuItem 101",
                "TransactionCancel", "DialogCancel",
                "PriceInquire", "MenuItem 102", "DialogCancel",
                "Discount 3", "DialogCancel",
                "Discount 4", "DialogCancel",
                "OrderMenuItemByNLU 0 1", "DialogCancel",
                "MainMenuLevelNlu", "DialogCancel",
                "SubMenuLevelNlu", "DialogCancel",
                "MenuItem 102",
                "AsciiData 0 12.25",
                "Payment 1 Cash:Cash",
                "SignOut",
                ""));

            foreach (string command in new[] { "TransactionCancel", "MenuItem", "Discount", "OrderMenuItemByNLU", "MainMenuLevelNlu", "SubMenuLevelNlu" })
            {
                Assert.Contains("< " + command + ": NoMessage", printed);
            }
            Assert.DoesNotContain("? Request Error", printed.Substring(printed.IndexOf("< SignIn: OK")));
            Assert.DoesNotContain("PostTransCancel", printed);
            Assert.Contains("< SignOut: OK", printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"SubTotal\": 12.25,", posted);
            Assert.Contains("\"Due\": 0.00,", posted);
        }

        /// <summary>
        /// The employee prompts of clock-in and timecard, the check number of reopen, adjust and
        /// void closed check, the till list, the serving period and revenue center lists and the
        /// sign-in id, each cancelled, end quietly; the session then signs in and begins a check.
        /// </summary>
        [Fact]
        public void CancelledPromptsEndQuietly()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "ClockIn", "DialogCancel",
                "PrintTimecard", "DialogCancel",
                "ReopenClosedCheck", "DialogCancel",
                "AdjustClosedCheck", "DialogCancel",
                "VoidClosedCheck", "DialogCancel",
                "AssignTillToCashDrawer", "DialogCancel",
                "ChangeRvcServingPeriod", "DialogCancel",
                "TransactionRvc", "DialogCancel",
                "SignOut",
                "SignIn", "DialogCancel",
                "AsciiData 0 1111", "SignIn",
                "BeginCheck", "DialogOk",
                ""));

            foreach (string command in new[] { "ClockIn", "PrintTimecard", "ReopenClosedCheck", "AdjustClosedCheck", "VoidClosedCheck",
                "AssignTillToCashDrawer", "ChangeRvcServingPeriod", "TransactionRvc", "SignIn" })
            {
                Assert.Contains("< " + command + ": NoMessage", printed);
            }
            string afterSignIn = printed.Substring(printed.IndexOf("< SignIn: OK"));
            Assert.DoesNotContain("? Request Error", afterSignIn);
            Assert.DoesNotContain("? Request Exception", afterSignIn);
            Assert.Contains("< BeginCheck: OK", printed);
        }

        /// <summary>
        /// Authorizations refused (an employee without the privilege) or cancelled do nothing: the
        /// till stays assigned and takes a pay-in (balance 105.00), no safe pay-in or pay-out is
        /// begun, the pay-in whose reference is cancelled posts nothing, a clock-out is not done and
        /// a void-mode item is not ordered.
        /// </summary>
        [Fact]
        public void RefusedAuthorizationsDoNothing()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "AssignTillToCashDrawer", "AsciiData 0 1", "DialogOk", "DialogOk",
                "ClockIn", "AsciiData 0 2222", "DialogOk",
                "SignOut",
                "AsciiData 0 2222", "SignIn",
                "RemoveTillFromCashDrawer", "AsciiData 0 4444", "DialogOk", "DialogOk",
                "PayInSafe", "AsciiData 0 4444", "DialogOk", "DialogOk",
                "PayOutSafe", "AsciiData 0 4444", "DialogOk", "DialogOk",
                "SignOut",
                "AsciiData 0 1111", "SignIn",
                "PayInTill", "AsciiData 0 25.00", "DialogOk", "DialogCancel",
                "PayInTill", "AsciiData 0 5.00", "DialogOk", "DialogOk",
                "SignOut",
                "AsciiData 0 2222", "SignIn",
                "ClockOut", "AsciiData 0 2222", "DialogOk", "DialogOk", "AsciiData 0 4444", "DialogOk", "DialogOk",
                "BeginCheck", "DialogOk",
                "Void", "MenuItem 101", "DialogCancel",
                ""));

            Assert.Contains("? Request Error: NO_AUTH_EMP_ID", printed);
            Assert.Contains("< RemoveTillFromCashDrawer: NoMessage", printed);
            Assert.Contains("< PayInSafe: NoMessage", printed);
            Assert.Contains("< PayOutSafe: NoMessage", printed);
            Assert.DoesNotContain("Paid In Safe", printed);
            Assert.DoesNotContain("Paid Out Safe", printed);
            Assert.Contains("< PayInTill: NoMessage", printed);
            Assert.Contains(" balance 105.00", printed);
            Assert.Contains("? Request Error: EmpNotPermitToAuthThisAction", printed);
            Assert.Contains("< ClockOut: NoMessage", printed);
            Assert.DoesNotContain("Clock Out", printed);
            Assert.Contains("< MenuItem: NoMessage", printed);
            Assert.DoesNotContain("Burger", printed);
        }

        /// <summary>
        /// The redirect list of an order device cancelled ends the redirection quietly with nothing
        /// posted; a redirection chosen after (suspend output) is posted once.
        /// </summary>
        [Fact]
        public void CancelledRedirectPostsNothing()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "RedirectOrderDevice", "DataGridRowSelected 0 1", "DialogOk", "DialogCancel",
                "RedirectOrderDevice", "DataGridRowSelected 0 1", "DialogOk", "AsciiData 0 99", "DialogOk", "DialogCancel",
                ""));

            string[] redirects = printed.Split(new[] { "> RedirectOrderDevice" }, System.StringSplitOptions.None);
            Assert.Equal(3, redirects.Length);
            Assert.DoesNotContain("UpdateOrderDeviceTempRedirection", redirects[1]);
            Assert.Contains("UpdateOrderDeviceTempRedirection", redirects[2]);
            ShellSession.AssertAllSucceeded(printed);
        }

        /// <summary>
        /// Cancel order without a question on a new check with a burger: the check is cancelled and the employee signs
        /// out.
        /// </summary>
        [Fact]
        public void CancelOrderNoPromptCancelsANewCheck()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + "MenuItem 101\nCancelOrderNoPrompt\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("< CancelOrderNoPrompt: OK", printed);
            Assert.Contains("< SignOut: OK", printed);
        }
    }
}
