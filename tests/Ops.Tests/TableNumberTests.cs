using Xunit;

namespace Ops.Tests
{
    public class TableNumberTests
    {
        /// <summary>
        /// A check begun without a table is given one with the table number key: table 5 is not in
        /// the sample tables (the error is shown and the number asked again), table 3 is; the check
        /// is paid and posted at table 3 as its first group.
        /// </summary>
        [Fact]
        public void TableNumberGivesTheBegunCheckATable()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndBeginCheck +
                "MenuItem 101\n" +
                "TableNumber\nAsciiData 0 5\nDialogOk\n" +
                "DialogOk\n" +
                "AsciiData 0 3\nDialogOk\n" +
                "AsciiData 0 20.00\nPayment 1 Cash:Cash\n" +
                "SignOut\n");

            Assert.Contains("? Request Error: DiningTableNotFound", printed);
            Assert.Contains("< TableNumber: OK", printed);
            Assert.Contains("< Payment: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"DiningTableID\": 3,", posted);
            Assert.Contains("\"GroupNum\": 1,", posted);
            Assert.Contains("\"Payment\": 9.25,", posted);
        }

        /// <summary>
        /// The table number asked is cancelled: the command ends with no table given, and the
        /// check goes on to be paid without one.
        /// </summary>
        [Fact]
        public void CancelledTableNumberLeavesTheCheckWithoutATable()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndBeginCheck +
                "MenuItem 101\n" +
                "TableNumber\nDialogCancel\n" +
                "AsciiData 0 9.25\nPayment 1 Cash:Cash\n" +
                "SignOut\n");

            Assert.Contains("< TableNumber: NoMessage", printed);
            Assert.Contains("< Payment: OK", printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"DiningTableID\": 0,", posted);
        }

        /// <summary>
        /// Begin check by prompt asks for the room (the tables of the revenue center) and begins the
        /// check at the table chosen; the check is posted at that table.
        /// </summary>
        [Fact]
        public void BeginCheckByPromptBeginsAtTheTableChosen()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "BeginCheckByPrompt\nDialogOk\nAsciiData 0 3\nDialogOk\n" +
                "MenuItem 101\n" +
                "AsciiData 0 9.25\nPayment 1 Cash:Cash\n" +
                "SignOut\n");

            Assert.Contains("? Request Selection: Select Room", printed);
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("\"DiningTableID\": 3,", ShellSession.PostedChecks());
        }
    }
}
