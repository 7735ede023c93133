using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Ops.Tests
{
    /// <summary>
    /// Runs the start (stubs/Shell) on fresh output, printer and service log folders with the given command lines and
    /// returns what it printed.
    /// </summary>
    internal static class ShellSession
    {
        internal static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>Employee 1 (id number 1111) signed in.</summary>
        internal const string SignIn = "AsciiData 0 1111\nSignIn\n";

        /// <summary>Signed in, then a new check begun ("Create a new check?" - yes).</summary>
        internal const string SignInAndBeginCheck = SignIn + "BeginCheck\nDialogOk\n";

        /// <summary>Signed in, then till 1 put on the cash drawer (till 1 picked, then "Assign the till?" - yes).</summary>
        internal const string SignInAndAssignTill = SignIn + "AssignTillToCashDrawer\nAsciiData 0 1\nDialogOk\nDialogOk\n";

        internal static string Run(string commands)
        {
            ClearOutput();
            return RunOnLastOutput(commands);
        }

        private static void ClearOutput()
        {
            foreach (string folder in new[] { "Output", "Printers", "ServiceLogQueue" })
            {
                string path = Path.Combine(Folder, folder);
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
        }

        /// <summary>Runs the start as Run does, but on the output folders the last start left.</summary>
        internal static string RunOnLastOutput(string commands)
        {
            return RunAMinuteApartOnLastOutput(commands);
        }

        /// <summary>
        /// Runs the start as Run does, each part of the input handed to it more than a minute (65 s) after the one
        /// before, as the time passes at a workstation: a part after the first finds the workstation's once-a-minute
        /// jobs (its poll for workstation actions) due again.
        /// </summary>
        internal static string RunAMinuteApart(params string[] parts)
        {
            ClearOutput();
            return RunAMinuteApartOnLastOutput(parts);
        }

        /// <summary>Runs the start as RunAMinuteApart does, but on the output folders the last start left.</summary>
        internal static string RunAMinuteApartOnLastOutput(params string[] parts)
        {
            var start = new ProcessStartInfo("mono", "Shell.exe")
            {
                WorkingDirectory = Folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using (Process shell = Process.Start(start))
            {
                Task<string> output = shell.StandardOutput.ReadToEndAsync();
                for (int i = 0; i < parts.Length; i++)
                {
                    if (i > 0)
                    {
                        Thread.Sleep(65000);
                    }
                    shell.StandardInput.Write(parts[i]);
                    shell.StandardInput.Flush();
                }
                shell.StandardInput.Close();
                string printed = output.Result;
                Assert.True(shell.WaitForExit(60000));
                return printed;
            }
        }

        /// <summary>The checks the check and posting service stand-in keeps (Output/Checks.json), as text.</summary>
        internal static string PostedChecks()
        {
            return File.ReadAllText(Path.Combine(Folder, "Output", "Checks.json"));
        }

        /// <summary>Every request the check and posting service stand-in was sent (Output/Posted.log), as text.</summary>
        internal static string PostingLog()
        {
            return File.ReadAllText(Path.Combine(Folder, "Output", "Posted.log"));
        }

        /// <summary>Every command's result line reads OK.</summary>
        internal static void AssertAllSucceeded(string printed)
        {
            foreach (string line in printed.Split('\n'))
            {
                if (line.StartsWith("< "))
                {
                    Assert.EndsWith(": OK", line.TrimEnd());
                }
            }
        }
    }
}
