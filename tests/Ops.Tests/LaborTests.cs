using System.IO;
using Xunit;

namespace Ops.Tests
{
    public class LaborTests
    {
        /// <summary>
        /// Employee 1 (id number 1111) clocks in, signs in and out, then clocks out: both punches
        /// reach the labor service with the configured job, and the chits are printed.
        /// </summary>
        [Fact]
        public void ClockInAndOutArePunchedWithTheConfiguredJob()
        {
            string printed = ShellSession.Run(
                "ClockIn\nAsciiData 0 1111\nDialogOk\n" +
                "AsciiData 0 1111\nSignIn\nSignOut\n" +
                // the id, then "Clock out?" - yes, "Going on break?" - no
                "ClockOut\nAsciiData 0 1111\nDialogOk\nDialogOk\nDialogCancel\n");

            Assert.Contains("< ClockIn: OK", printed);
            Assert.Contains("< ClockOut: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("==== Clock In", printed);
            Assert.Contains("==== Clock Out", printed);

            string[] punches = File.ReadAllLines(Path.Combine(ShellSession.Folder, "Output", "LaborPunches.log"));
            Assert.Equal(2, punches.Length);
            Assert.Contains("\tP1\tIN\tjob 1\t", punches[0]);
            Assert.Contains("\tP1\tOUT\tjob 1\t", punches[1]);
            Assert.DoesNotContain("Lunch", punches[1]);
        }

        /// <summary>
        /// Employee 1 clocks in, then clocks out going on break: clock-out asks about the break and
        /// the punch records the sample's one break rule (Lunch).
        /// </summary>
        [Fact]
        public void ClockOutOnBreakRecordsTheBreak()
        {
            string printed = ShellSession.Run(
                "ClockIn\nAsciiData 0 1111\nDialogOk\n" +
                // the id, "Clock out?" - yes, "Going on break?" - yes
                "ClockOut\nAsciiData 0 1111\nDialogOk\nDialogOk\nDialogOk\n");

            Assert.Contains("< ClockOut: OK", printed);
            Assert.Contains("? Request AskYesNo: EmployeeGoingOnBreak", printed);
            string[] punches = File.ReadAllLines(Path.Combine(ShellSession.Folder, "Output", "LaborPunches.log"));
            Assert.EndsWith("\tGoingOnBreak Lunch", punches[1]);
        }

        /// <summary>
        /// Employee 1 clocks in, and clocks out at the next start: the labor service goes on from the punches it
        /// kept, so the employee is clocked in and the clock-out is punched.
        /// </summary>
        [Fact]
        public void ClockInIsKeptForTheClockOutAtTheNextStart()
        {
            ShellSession.Run("ClockIn\nAsciiData 0 1111\nDialogOk\n");
            string printed = ShellSession.RunOnLastOutput("ClockOut\nAsciiData 0 1111\nDialogOk\nDialogOk\nDialogCancel\n");

            Assert.Contains("< ClockOut: OK", printed);
            string[] punches = File.ReadAllLines(Path.Combine(ShellSession.Folder, "Output", "LaborPunches.log"));
            Assert.Contains("\tP1\tOUT\tjob 1\t", punches[1]);
        }
    }
}
