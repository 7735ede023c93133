using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Ops.Tests
{
    public class GroupEventTests
    {
        /// <summary>
        /// Starts group event 1 (the banquet of the sample data), selects its detail 1 as the operator's event,
        /// rings and pays a check under it, then ends the event: the start, the selection and the end reach the
        /// group event service, the journal logs them, and the check is posted closed.
        /// </summary>
        [Fact]
        public void EventIsStartedSelectedForACheckAndEnded()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "EventStartCmd 1",
                "DialogOk",
                "EventSelectCmd 1",
                "BeginCheck",
                "DialogOk",
                "MenuItem 101",
                "AsciiData 0 20.00",
                "Payment 1 Cash:Cash",
                "EventEndCmd 1",
                "DialogOk",
                "SignOut",
                ""));

            foreach (string command in new[] { "EventStartCmd", "EventSelectCmd", "BeginCheck", "Payment", "EventEndCmd", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request AskYesNo: CONFIRM_GROUP_EVENT_START", printed);
            Assert.Contains("? Request AskYesNo: EventEndingConfirm", printed);
            Assert.Contains("LogEventStart", printed);
            Assert.Contains("LogEventEnd", printed);

            string log = ShellSession.PostingLog();
            Assert.Matches("MT_START_GROUP_EVENT_REQUEST\tCGwStartEventReq\t.*\"mGroupEventDefID\":1,", log);
            Assert.Matches("MT_SELECT_CURRENT_EMPL_EVENT_REQ\tCGwSelectEmplCurrentEventReq\t.*\"mGroupEventDefDtlID\":1,", log);
            Assert.Matches("MT_END_GROUP_EVENT_REQUEST\tCGwEndEventReq\t.*\"mGroupEventDefID\":1,", log);

            string posted = ShellSession.PostedChecks();
            Assert.Single(Regex.Matches(posted, "\"CheckNumber\": 1,"));
            Assert.Contains("\"Due\": 0.00,", posted);
        }

        /// <summary>
        /// Group event 1 is started; after a restart it is still listed to be ended (object number 1 picked) and is ended.
        /// </summary>
        [Fact]
        public void StartedEventIsEndedAfterARestart()
        {
            ShellSession.Run(ShellSession.SignIn + "EventStartCmd 1\nDialogOk\nSignOut\n");
            string printed = ShellSession.RunOnLastOutput(ShellSession.SignIn + "EventEndCmd\nAsciiData 0 1\nDialogOk\nDialogOk\nSignOut\n");

            Assert.DoesNotContain("NoEventToEnd", printed);
            Assert.Contains("< EventEndCmd: OK", printed);
            Assert.Contains("LogEventEnd", printed);
        }
    }
}
