using Xunit;

namespace Ops.Tests
{
    public class CashManagementChangeOrderTests
    {
        private const string SafeCounted =
            ShellSession.SignIn +
            // the safe picked (the first of the two); 100.00 paid in (no reference); counted at 100 one-dollar notes
            "ActivateSafe\nAsciiData 0 1\nDialogOk\n" +
            "PayInSafe\nAsciiData 0 100.00\nDialogOk\nDialogOk\n" +
            "CountSafe\nDialogOk\nAsciiData 0 100\nDialogOk\nDialogExit\n";

        /// <summary>
        /// A change order counted at 0 is refused and entered again at 50 one-dollar notes: submitted, it takes 50.00
        /// out of the safe into its change order session; reconciled with the 50.00 received, it puts it back in the
        /// safe and its session is closed, so no change order is left waiting.
        /// </summary>
        [Fact]
        public void ChangeOrderIsSubmittedAndReconciled()
        {
            string printed = ShellSession.Run(
                SafeCounted +
                // the reference; OK at 0 is refused; then 50 notes and OK
                "ChangeOrderRequest\nAsciiData 0 CO1\nDialogOk\nDialogOk\nDialogOk\nAsciiData 0 50\nDialogNext\nDialogOk\n" +
                "ReconcileChangeOrder\nAsciiData 0 50.00\nDialogOk\n" +
                "ReconcileChangeOrder\nDialogOk\n" +
                "SignOut\n");

            Assert.Contains("? Request Error: InvalidChangeOrderCount", printed);
            Assert.Contains("< ChangeOrderRequest: OK", printed);
            Assert.Contains("< ReconcileChangeOrder: OK", printed);
            string submitted = printed.Substring(printed.IndexOf("> ChangeOrderRequest"));
            submitted = submitted.Substring(0, submitted.IndexOf("> ReconcileChangeOrder"));
            Assert.Contains("change order 1 submitted 50.00", submitted);
            Assert.Contains(" balance 50.00", submitted);
            string reconciled = printed.Substring(printed.IndexOf("> ReconcileChangeOrder"));
            Assert.Contains("change order 1 reconciled 50.00", reconciled);
            Assert.Contains(" balance 100.00", reconciled);
            Assert.Contains("< ReconcileChangeOrder: NoSubmittedChangeOrderWaiting", reconciled);
        }

        /// <summary>
        /// A change order of 50.00 saved is offered at the next start's request and, taken, submitted as it was saved.
        /// </summary>
        [Fact]
        public void SavedChangeOrderIsOfferedAtNextRequest()
        {
            ShellSession.Run(
                SafeCounted +
                "ChangeOrderRequest\nAsciiData 0 CO1\nDialogOk\nAsciiData 0 50\nDialogNext\nSave\n" +
                "SignOut\n");
            // "Use the saved change order?" - yes; then OK on its counts
            string printed = ShellSession.RunOnLastOutput(ShellSession.SignIn + "ChangeOrderRequest\nDialogOk\nDialogOk\nSignOut\n");

            Assert.Contains("? Request AskYesNo: ID_CONFIRM_USE_SAVED_CHANGEORDER", printed);
            Assert.Contains("change order 1 submitted 50.00", printed);
            ShellSession.AssertAllSucceeded(printed);
        }
    }
}
