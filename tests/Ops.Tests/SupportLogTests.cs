using System.IO;
using System.Linq;
using Xunit;

namespace Ops.Tests
{
    public class SupportLogTests
    {
        private const string SupportPages =
            "PMC\n" +
            "LaunchSupportPage 0 Launch.State.Alerts\n@EventsText\nClose\n" +
            "LaunchSupportPage 0 Launch.Network.CommunicationsLog\n@LogEntriesText\nClose\n" +
            "Close\n";

        /// <summary>
        /// A check of fries is paid while the order device cannot take the order (its file is a
        /// folder): the PMC alerts page, empty before, then shows the order device alert, and the
        /// communications log, which before held no employee workload message, shows the one sent
        /// when the check closed. The alert reaches the alerting service, which keeps it, and is
        /// kept here as received; acknowledged from the failed checks dialog, it is marked
        /// acknowledged here and by the service.
        /// </summary>
        [Fact]
        public void PaidCheckShowsItsMessageAndOrderDeviceAlert()
        {
            string alerts = Path.Combine(ShellSession.Folder, "Alerts.xml");
            string devices = Path.Combine(ShellSession.Folder, "OrderDevices");
            File.Delete(alerts);
            if (Directory.Exists(devices))
            {
                Directory.Delete(devices, true);
            }
            Directory.CreateDirectory(Path.Combine(devices, "OrderDevice1.txt"));
            try
            {
                string printed = ShellSession.Run(
                    ShellSession.SignIn + SupportPages +
                    "BeginCheck\nDialogOk\nMenuItem 102\nAsciiData 0 20.00\nPayment 1 Cash:Cash\n" +
                    "ShowChecksFailedToPrintOnOrderDevice\n@SelectedCheck CheckList 0\nDialogDelete\nDialogCancel\n" +
                    SupportPages + "SignOut\n");

                ShellSession.AssertAllSucceeded(printed);
                Assert.Contains("< Payment: OK", printed);
                string[] events = printed.Split('\n').Where(l => l.StartsWith("= EventsText:")).ToArray();
                string[] entries = printed.Split('\n').Where(l => l.StartsWith("= LogEntriesText:")).ToArray();
                Assert.Equal(2, events.Length);
                Assert.Equal(2, entries.Length);
                Assert.Equal("= EventsText:", events[0].TrimEnd());
                Assert.Contains("OrderDevice Error Unacknowledged workstation 1", events[1]);
                Assert.DoesNotContain("msgcgwupdateemployeeworkload", entries[0]);
                Assert.Matches(@"TX\s+Local\s+msgcgwupdateemployeeworkload\s+0\s", entries[1]);
                string kept = File.ReadAllText(Path.Combine(ShellSession.Folder, "Output", "Alerts.xml"));
                Assert.Contains("<ItemName>Fries</ItemName>", kept);
                Assert.Contains("<AlertState>Acknowledged</AlertState>", kept);
                Assert.Contains("<AlertCommsState>Received</AlertCommsState>", File.ReadAllText(alerts));
                Assert.Contains("<AlertState>Acknowledged</AlertState>", File.ReadAllText(alerts));
            }
            finally
            {
                Directory.Delete(devices, true);
                File.Delete(alerts);
            }
        }
    }
}
