using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Ops.Tests
{
    public class PlaybackTests
    {
        /// <summary>
        /// Records a session (sign in, a check with two items paid in cash, sign out) into an AutoRecord file,
        /// then plays the recording back as Test1.txt ("AutoTestRun 1", one script line a timer tick) in a new
        /// session: every recorded command runs again with its recorded result, and the check is posted again.
        /// </summary>
        [Fact]
        public void RecordedSessionPlaysBackToTheSameCheck()
        {
            string folder = ShellSession.Folder;
            string script = Path.Combine(folder, "Test1.txt");
            try
            {
                string recorded = ShellSession.Run(string.Join("\n",
                    "AutoTestStartRecording",
                    "AsciiData 0 1111",
                    "SignIn",
                    "BeginCheck",
                    "DialogOk",
                    "MenuItem 101",
                    "MenuItem 102",
                    "AsciiData 0 20.00",
                    "Payment 1 Cash:Cash",
                    "SignOut",
                    "AutoTestStopRecording",
                    ""));
                ShellSession.AssertAllSucceeded(recorded);
                string recording = Directory.GetFiles(folder, "AutoRecord*.txt").Single();
                string text = File.ReadAllText(recording);
                Assert.Contains("command MenuItem|102|||0", text);
                Assert.Contains("request AskYesNo", text);
                File.Copy(recording, script, true);

                string played = ShellSession.Run("AutoTestRun 1\n"
                    + string.Concat(Enumerable.Repeat("Timer\n", 15)));

                ShellSession.AssertAllSucceeded(played);
                Assert.Contains("< AutoTestRun: OK", played);
                Assert.Contains("? Request AskYesNo: CreateNewCheck", played);
                string log = File.ReadAllText(Directory.GetFiles(folder, "AutoTestLog*.txt").Single());
                Assert.Contains("MenuItem, Number=102", log);
                Assert.Contains("Test1.txt Done", log);
                Assert.DoesNotContain("Aborted", log);
                string posted = File.ReadAllText(Path.Combine(folder, "Output", "Checks.json"));
                Assert.Single(Regex.Matches(posted, "\"CheckNumber\": 1,"));
            }
            finally
            {
                File.Delete(script);
                foreach (string file in Directory.GetFiles(folder, "AutoRecord*.txt").Concat(Directory.GetFiles(folder, "AutoTestLog*.txt")))
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// A test file that is not there: the error of opening it is left in the test's log.
        /// </summary>
        [Fact]
        public void MissingTestFileIsLogged()
        {
            try
            {
                ShellSession.Run("AutoTestRun 99\n");

                string log = File.ReadAllText(Directory.GetFiles(ShellSession.Folder, "AutoTestLog*.txt").Single());
                Assert.Contains("Error Opening Test99.txt", log);
            }
            finally
            {
                foreach (string file in Directory.GetFiles(ShellSession.Folder, "AutoTestLog*.txt"))
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// A silent test that includes a file that is not there: the run is aborted at the include, so the
        /// line after it is not played and the test's log ends.
        /// </summary>
        [Fact]
        public void MissingIncludedFileAbortsTheTest()
        {
            string script = Path.Combine(ShellSession.Folder, "Test98.txt");
            File.WriteAllText(script, "# !SILENT!\nfile Missing98.txt\n# !TEST-ABOUT! after\n");
            try
            {
                ShellSession.Run("AutoTestRun 98\nTimer\nTimer\nTimer\nTimer\n");

                string log = File.ReadAllText(Directory.GetFiles(ShellSession.Folder, "AutoTestLog*.txt").Single());
                Assert.Contains("Error Opening Missing98.txt", log);
                Assert.Contains("Test98.txt Aborted", log);
                Assert.DoesNotContain("after Purpose", log);
            }
            finally
            {
                File.Delete(script);
                foreach (string file in Directory.GetFiles(ShellSession.Folder, "AutoTestLog*.txt"))
                {
                    File.Delete(file);
                }
            }
        }
    }
}
