using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Ops.Tests
{
    public class PmcTests
    {
        /// <summary>
        /// Employee 1 opens the PMC, then its service log page (refreshed: the posting job's status
        /// with the queue folder's files), the directories page (whose listing is uploaded to the
        /// service log with a comment) and the service log page again: the upload is one more entry,
        /// queued or sent.
        /// </summary>
        [Fact]
        public void DirectoriesUploadShowsOnTheServiceLogPage()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "PMC\n" +
                "LaunchSupportPage 0 Launch.State.ServiceLog\nPMCCommand 0 Refresh\nClose\n" +
                "LaunchSupportPage 0 Launch.Workstation.Directories\n" +
                "Upload\nAsciiData 0 directories\nDialogOk\nClose\n" +
                "LaunchSupportPage 0 Launch.State.ServiceLog\nPMCCommand 0 Refresh\nClose\n" +
                "Close\nSignOut\n");

            foreach (string command in new[] { "PMC", "LaunchSupportPage", "PMCCommand", "Upload", "Close", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("= stacked PMC.HomePage: PROGRAM_MANAGEMENT_CONSOLE", printed);
            Assert.Contains("= stacked PMC.Support.Workstation.Directories: DIRECTORY_EXPLORER", printed);
            string[] status = printed.Split('\n').Where(l => l.StartsWith("= PMC.Support.State.ServiceLog.Data: ")).ToArray();
            Assert.Equal(2, status.Length);
            Assert.Contains("System is running", status[0]);
            Assert.Contains("ServiceLogQueue", status[0]);
            Assert.Equal(Entries(status[0]) + 1, Entries(status[1]));
        }

        /// <summary>The ping test page lists the service hosts under its column titles.</summary>
        [Fact]
        public void PingTestPageListsTheServiceHosts()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "PMC\nLaunchSupportPage 0 Launch.Network.PingTest\n@ServiceEntriesText\nClose\nClose\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("= ServiceEntriesText: #  ServiceHost  HostName    Success  Error", printed);
            Assert.Contains("< SignOut: OK", printed);
        }

        /// <summary>Each row of the ping test page gives the host's id under ServiceHost and its name under HostName.</summary>
        [Fact]
        public void PingTestRowsGiveTheHostIdUnderServiceHost()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "PMC\nLaunchSupportPage 0 Launch.Network.PingTest\n@ServiceEntriesText\nClose\nClose\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            string table = printed.Split('\n').First(l => l.StartsWith("= ServiceEntriesText: "));
            Assert.Matches(@"\| 1 +\d+ +localhost/ +0 +0", table);
        }

        /// <summary>The directories page lists the files of the folder walked into (Registry), not those of the root.</summary>
        [Fact]
        public void DirectoriesPageListsTheFilesOfTheFolderWalkedInto()
        {
            string open = ShellSession.SignIn + "PMC\nLaunchSupportPage 0 Launch.Workstation.Directories\n@ExplorerDirectories\n";
            string listed = ShellSession.Run(open + "Close\nClose\nSignOut\n");
            string folders = listed.Split('\n').First(l => l.StartsWith("= ExplorerDirectories: ")).Substring(23).TrimEnd('\r');
            int registry = System.Array.IndexOf(folders.Split(new[] { " | " }, System.StringSplitOptions.None), "Registry");

            string printed = ShellSession.Run(open + "@ExplorerCurrentDirectory " + registry + "\n@ExplorerDirectoryFiles\nClose\nClose\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            string files = printed.Split('\n').First(l => l.StartsWith("= ExplorerDirectoryFiles: "));
            Assert.Contains("FileName last-btime,", files);
            Assert.DoesNotContain("FileName Shell.exe,", files);
        }

        /// <summary>
        /// The developer tally of the objects reachable from the processor walks past the pointer fields it meets
        /// (a culture's) and shows its count; the workstation goes on to sign the employee out.
        /// </summary>
        [Fact]
        public void ObjectTallyShowsTheCount()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + "CmdDevRimantas 0 |TallyObjects\nDialogOk\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Matches(@"\? Request Error: OpsProcessor object count: \d+", printed);
            Assert.Contains("< SignOut: OK", printed);
        }

        /// <summary>Entries in the queue folder plus those sent, as the service log page gives them.</summary>
        private static int Entries(string status)
        {
            return int.Parse(Regex.Match(status, @"Total files: (\d+)").Groups[1].Value)
                + int.Parse(Regex.Match(status, @"Total Sent: (\d+)").Groups[1].Value);
        }
    }
}
