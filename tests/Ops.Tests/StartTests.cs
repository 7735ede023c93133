using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Ops.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Runs the start with the README's example: sign in, begin a check, order two items, pay
        /// in cash, sign out; every command succeeds and the closed check is posted.
        /// </summary>
        [Fact]
        public void ExampleSessionClosesAndPostsACheck()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string example = Path.Combine(folder, "..", "..", "..", "..", "..", "stubs", "Shell", "example.txt");
            string posted = Path.Combine(folder, "Output", "Checks.json");
            if (File.Exists(posted))
            {
                File.Delete(posted);
            }

            var start = new ProcessStartInfo("mono", "Shell.exe")
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            string output;
            using (Process shell = Process.Start(start))
            {
                shell.StandardInput.Write(File.ReadAllText(example));
                shell.StandardInput.Close();
                output = shell.StandardOutput.ReadToEnd();
                Assert.True(shell.WaitForExit(60000));
            }

            foreach (string command in new[] { "SignIn", "BeginCheck", "MenuItem", "Payment", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", output);
            }
            foreach (string line in output.Split('\n'))
            {
                if (line.StartsWith("< "))
                {
                    Assert.EndsWith(": OK", line.TrimEnd());
                }
            }
            Assert.True(File.Exists(posted));
            Assert.Contains("20.0", File.ReadAllText(posted));
        }
    }
}
