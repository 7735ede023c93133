using System.IO;
using Xunit;

namespace Ops.Tests
{
    public class OfflineTests
    {
        /// <summary>
        /// With the check and posting service unreachable (setting "ServiceUnreachable"), beginning a check asks to
        /// go offline; the check paid offline is kept on the workstation, not posted. The next start, with the
        /// service reachable again, posts the kept check.
        /// </summary>
        [Fact]
        public void CheckClosedOfflineIsKeptAndPostedWhenServiceIsBack()
        {
            string settings = Path.Combine(ShellSession.Folder, "EGatewaySettings.json");
            string kept = Path.Combine(ShellSession.Folder, "OfflineChecks.json");
            string original = File.ReadAllText(settings);
            try
            {
                File.WriteAllText(settings, original.Replace("\"LogLevel\"", "\"ServiceUnreachable\": \"true\",\n  \"LogLevel\""));
                string offline = ShellSession.Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                    "DialogOk",
                    "MenuItem 101",
                    "AsciiData 0 20.00",
                    "Payment 1 Cash:Cash",
                    "SignOut",
                    ""));

                ShellSession.AssertAllSucceeded(offline);
                Assert.Contains("? Request AskYesNo: confirmGoOffline", offline);
                Assert.Contains("< Payment: OK", offline);
                Assert.Contains("PostSaleWriteCheck (kept offline) check 1", offline);
                Assert.False(File.Exists(Path.Combine(ShellSession.Folder, "Output", "Checks.json")));
                Assert.Contains("\"CheckNumber\": 1,", File.ReadAllText(kept));

                File.WriteAllText(settings, original);
                string online = ShellSession.Run(string.Empty);

                Assert.Contains("[posting] kept offline check 1 posted", online);
                Assert.False(File.Exists(kept));
                string posted = ShellSession.PostedChecks();
                Assert.Contains("\"CheckNumber\": 1,", posted);
                Assert.Contains("\"Due\": 0.00,", posted);
            }
            finally
            {
                File.WriteAllText(settings, original);
                File.Delete(kept);
            }
        }

        /// <summary>
        /// Going offline is refused while a check is open.
        /// </summary>
        [Fact]
        public void OfflineIsRefusedWithACheckOpen()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + "Offline\nDialogOk\n");

            Assert.Contains("< Offline: TransactionAlreadyActive", printed);
        }
    }
}
