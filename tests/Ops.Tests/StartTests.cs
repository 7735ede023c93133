using System.IO;
using Xunit;

namespace Ops.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Runs the start with the README's example: sign in, begin a check, order two items, pay
        /// in cash, sign out; the start shows no error and logs no exception, every command succeeds and the
        /// closed check is posted from workstation 1.
        /// </summary>
        [Fact]
        public void ExampleSessionClosesAndPostsACheck()
        {
            string example = Path.Combine(ShellSession.Folder, "..", "..", "..", "..", "..", "stubs", "Shell", "example.txt");
            string printed = ShellSession.Run(File.ReadAllText(example));

            foreach (string command in new[] { "SignIn", "BeginCheck", "MenuItem", "Payment", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            Assert.DoesNotContain("? Request Error", printed);
            Assert.DoesNotContain("Exception", printed);
            ShellSession.AssertAllSucceeded(printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"Payment\": 12.25,", posted);
            Assert.Contains("\"WorkstationID\": 1,", posted);
        }
    }
}
