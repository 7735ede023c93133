/*
 * Checks that a command written by ToAutoTestString and read back by FromCommandFileString keeps
 * its type, number, text, arguments and next page.
 */
using Elmetor.Ops;
using Xunit;

namespace Ops.Tests
{
    public class CommandTests
    {
        [Fact]
        public void ARecordedCommandPlaysBackWithTheSameFields()
        {
            var recorded = new OpsCommand(OpsCommandType.MenuItem) { Number = 101, Text = "2", Arguments = "x", NextPage = 3 };
            string line = recorded.ToAutoTestString();

            // The line is lowercased before it is parsed, so parsing must ignore case, and writing
            // the parsed command again must still give the original line.
            var played = OpsCommand.FromCommandFileString(line.ToLowerInvariant());

            Assert.Equal(OpsCommandType.MenuItem, played.Command);
            Assert.Equal(101, played.Number);
            Assert.Equal("2", played.Text);
            Assert.Equal("x", played.Arguments);
            Assert.Equal(3, played.NextPage);
            Assert.Equal(line, played.ToAutoTestString());
        }
    }
}
