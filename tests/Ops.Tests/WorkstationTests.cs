using Xunit;

namespace Ops.Tests
{
    public class WorkstationTests
    {
        /// <summary>
        /// The lock key offers the workstation actions (the signed-in employee's role holds the
        /// privilege); the action picked (1, lock) queues the choice of workstations, shown on the
        /// next tick. The keys carrying Lock and Unlock publish each action to the check and
        /// posting service and journal it.
        /// </summary>
        [Fact]
        public void LockAndUnlockArePublished()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "WsLockUnlock\nAsciiData 0 1\nDialogOk\n" +
                "Timer\nDialogCancel\n" +
                "WsLockUnlock 0 Lock\n" +
                "WsLockUnlock 0 Unlock\n" +
                "SignOut\n");

            Assert.Contains("? Request Selection: LABEL_CAPRPT_SELCOMMANDS", printed);
            Assert.Contains("? Request MultipleSelection", printed);
            Assert.Contains("LogWorkstationControlFromOps | Lock", printed);
            Assert.Contains("LogWorkstationControlFromOps | Unlock", printed);
            Assert.Equal(2, printed.Split(new[] { "[posting] CheckAndPosting egwMtWorkstationAction" }, System.StringSplitOptions.None).Length - 1);
            ShellSession.AssertAllSucceeded(printed);
        }

        /// <summary>
        /// Reload and refresh read the configuration again, reload the kitchen display's too; a check
        /// is then begun, ordered and paid from the tables read anew.
        /// </summary>
        [Fact]
        public void ReloadAndRefreshKeepTheWorkstationSelling()
        {
            string printed = ShellSession.Run(
                "ReloadDatabase\nDialogOk\n" +
                "RefreshDatabase\n" +
                "AsciiData 0 1111\nSignIn\n" +
                "BeginCheck\nDialogOk\n" +
                "MenuItem 101\nMenuItem 102\n" +
                "AsciiData 0 20.00\nPayment 1 Cash:Cash\n" +
                "SignOut\n");

            Assert.Contains("~ READ_DB: LOADING_DB", printed);
            Assert.Contains("< ReloadDatabase: OK", printed);
            Assert.Contains("[kds] ReloadConfigFile", printed);
            Assert.Contains("~ REFRESH_DB: REFRESHING_DB", printed);
            Assert.Contains("< RefreshDatabase: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"Payment\": 12.25,", posted);
        }

        /// <summary>
        /// The second language, picked at the prompt for the guest check and customer display,
        /// shows the fries under their French name; language 1 brings the English name back.
        /// </summary>
        [Fact]
        public void GuestLanguageNamesItemsOnTheCustomerDisplay()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "ChangeToLanguage2\n" +
                "PromptForPrintLanguage\nAsciiData 0 2\nDialogOk\n" +
                "BeginCheck\nDialogOk\n" +
                "MenuItem 102\n" +
                "ChangeToPrintLanguage1\n" +
                "MenuItem 102\n" +
                "AsciiData 0 20.00\nPayment 1 Cash:Cash\n" +
                "SignOut\n");

            Assert.Contains("? Request Selection: SelectLanguageForEJ", printed);
            int french = printed.IndexOf("[display] Frites");
            Assert.True(french > 0);
            Assert.True(printed.IndexOf("[display] Fries", french) > french);
            ShellSession.AssertAllSucceeded(printed);
        }
    }
}
