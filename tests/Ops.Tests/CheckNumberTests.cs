using System.Diagnostics;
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

            string second = RunAgain(OneCheck);
            Assert.Contains("[display] Check 2", second);
            Assert.DoesNotContain("[display] Check 1", second);
            ShellSession.AssertAllSucceeded(second);

            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"CheckNumber\": 1,", posted);
            Assert.Contains("\"CheckNumber\": 2,", posted);
        }

        /// <summary>
        /// Starts the shell as ShellSession.Run does, but on the Output the last start left.
        /// </summary>
        private static string RunAgain(string commands)
        {
            var start = new ProcessStartInfo("mono", "Shell.exe")
            {
                WorkingDirectory = ShellSession.Folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using (Process shell = Process.Start(start))
            {
                shell.StandardInput.Write(commands);
                shell.StandardInput.Close();
                string printed = shell.StandardOutput.ReadToEnd();
                Assert.True(shell.WaitForExit(60000));
                return printed;
            }
        }
    }
}
