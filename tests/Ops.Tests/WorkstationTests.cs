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
        /// Revenue center 1 is locked from the lock key's prompt (1 ticked): at the workstation's next poll for its
        /// actions the employee signed in there is signed out and the lock shown. The next start shows the lock; OK
        /// (switch revenue center) starts again and the lock shows again while the employee is asked for, who signs in at
        /// the Bar (revenue center 2),
        /// not locked: a check is begun there. The Bar unlocks revenue center 1 (listed as locked): after the next
        /// poll the employee signs in at revenue center 1 and begins a check there.
        /// </summary>
        [Fact]
        public void RevenueCenterLockTakesEffectAtThePoll()
        {
            string first = ShellSession.RunAMinuteApart(
                ShellSession.SignIn +
                "WsLockUnlock\nAsciiData 0 3\nDialogOk\nTimer\nDialogOk 0 0\nTimer\n",
                "Timer\n");
            string printed = ShellSession.RunAMinuteApartOnLastOutput(
                "Timer\n" +
                "DialogOk\nTimer\nDialogOk\nAsciiData 0 1111\nDialogOk\nClearKey\nAsciiData 0 2\nDialogOk\n" +
                // The second switch asked for (by the lock shown again) finds the employee signed in.
                "Timer\nDialogOk\n" +
                "BeginCheck\nDialogOk\nTransactionCancel\nDialogOk\n" +
                "WsLockUnlock\nAsciiData 0 4\nDialogOk\nTimer\n@Data.Items\nDialogOk 0 0\nTimer\n",
                "Timer\n" +
                "SignOut\nAsciiData 0 1111\nSignInRvcPrompt\nClearKey\nAsciiData 0 1\nDialogOk\nTimer\n" +
                "BeginCheck\nDialogOk\nTransactionCancel\nDialogOk\nSignOut\n");

            int locked = first.IndexOf("? Request AskYesNo: REVENUE_CENTER_LOCKED");
            Assert.True(locked > first.IndexOf("LogWorkstationControlFromOps | LockRVC"));
            Assert.EndsWith("= page 1", first.Substring(0, locked).TrimEnd());
            Assert.Equal(1, first.Split(new[] { "? Request AskYesNo: REVENUE_CENTER_LOCKED" }, System.StringSplitOptions.None).Length - 1);
            int lockedAtStart = printed.IndexOf("? Request AskYesNo: REVENUE_CENTER_LOCKED");
            Assert.True(lockedAtStart >= 0 && lockedAtStart < printed.IndexOf("ChooseRevenueCenter"));
            Assert.Contains("= Data.Items: 1 - Dining Room : [MULTISELECT_LOCKED] | 2 - Bar", printed);
            Assert.Contains("LogWorkstationControlFromOps | UnlockRVC", printed);
            Assert.Equal(2, printed.Split(new[] { "< BeginCheck: OK" }, System.StringSplitOptions.None).Length - 1);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"rvcDbId\": 2,", posted);
            Assert.Contains("\"rvcDbId\": 1,", posted);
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
        /// Reload without a question reloads the configuration at once; the employee then signs in.
        /// </summary>
        [Fact]
        public void ReloadDatabaseNoPromptAsksNothing()
        {
            string printed = ShellSession.Run("ReloadDatabaseNoPrompt\n" + ShellSession.SignIn);

            Assert.DoesNotContain("? Request AskYesNo: Reload", printed);
            Assert.Contains("< ReloadDatabaseNoPrompt: OK", printed);
            Assert.Contains("< SignIn: OK", printed);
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

        /// <summary>
        /// Languages 3 and 4 are changed to by their keys, for the operator display (the language the main screens show is
        /// Spanish, then German) and for the guest check and customer display: the fries show under their Spanish, then
        /// their German name.
        /// </summary>
        [Fact]
        public void ThirdAndFourthLanguagesAreChangedTo()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "ChangeToLanguage3\n@CurrentLangObjNum\nChangeToLanguage4\n@CurrentLangObjNum\nChangeToPrintLanguage3\n" +
                "BeginCheck\nDialogOk\nMenuItem 102\nChangeToPrintLanguage4\n" +
                "TransactionCancel\nDialogOk\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("[display] Patatas fritas", printed);
            Assert.Contains("[display] Pommes frites", printed);
            Assert.Contains("= CurrentLangObjNum: 3", printed);
            Assert.Contains("= CurrentLangObjNum: 4", printed);
        }

        /// <summary>
        /// The check and posting service configured for the property on this workstation's host is reloaded (confirmed)
        /// and refreshed.
        /// </summary>
        [Fact]
        public void CheckAndPostingDataIsReloadedAndRefreshed()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + "ReloadCAPS\nDialogOk\nRefreshCAPS\nSignOut\n");

            Assert.Contains("? Request AskYesNo: ReloadCAPS", printed);
            Assert.Contains("< ReloadCAPS: OK", printed);
            Assert.Contains("< RefreshCAPS: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
        }
    }
}
