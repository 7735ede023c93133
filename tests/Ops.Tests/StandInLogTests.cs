using System.Linq;
using Xunit;

namespace Ops.Tests
{
    public class StandInLogTests
    {
        /// <summary>
        /// After a paid check, the PMC message statistics page lists the messages sent by their type names (the
        /// employee workload message sent when the check closed among them), and the serialization page lists the
        /// messages serialized to be sent, with their size, and their totals by type.
        /// </summary>
        [Fact]
        public void MessageLogShowsTypeNamesAndSerializationsAreTracked()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "BeginCheck\nDialogOk\nMenuItem 101\nAsciiData 0 20.00\nPayment 1 Cash:Cash\n" +
                "PMC\n" +
                "LaunchSupportPage 0 Launch.Network.MessageStats\n@TxMessageLogText\nClose\n" +
                "LaunchSupportPage 0 Launch.Network.Serialization\n@SerializationLogText\n@SerializationTotalsText\nClose\n" +
                "Close\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            string[] lines = printed.Split('\n');
            string messages = lines.Single(l => l.StartsWith("= TxMessageLogText:"));
            Assert.Contains(" type=MsgCGwUpdateEmployeeWorkload result=0 ", messages);
            Assert.DoesNotMatch(@"type=\d", messages);
            string serializations = lines.Single(l => l.StartsWith("= SerializationLogText:"));
            Assert.Matches(@"\d\d:\d\d:\d\d\.\d{3} CGwTmsEmployeeWorkload [1-9]\d* bytes", serializations);
            string totals = lines.Single(l => l.StartsWith("= SerializationTotalsText:"));
            Assert.Matches(@"CGwTmsEmployeeWorkload: [1-9]", totals);
        }
    }
}
