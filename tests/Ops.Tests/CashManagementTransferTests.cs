using System.IO;
using Xunit;

namespace Ops.Tests
{
    public class CashManagementTransferTests
    {
        /// <summary>
        /// The safe is activated and till 1 (start amount 100.00) assigned; 30.00 is transferred from
        /// the till to the safe (till 70.00, safe 30.00), then 10.00 from the safe back to the till
        /// (till 80.00, safe 20.00).
        /// </summary>
        [Fact]
        public void FundsMoveBetweenTillAndSafe()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                // the safe picked (the first of the two)
                "ActivateSafe\nAsciiData 0 1\nDialogOk\n" +
                "AssignTillToCashDrawer\nAsciiData 0 1\nDialogOk\nDialogOk\n" +
                // the amount, then "Transfer?" - yes
                "TransferFromTillToSafe\nAsciiData 0 30.00\nDialogOk\nDialogOk\n" +
                "TransferFromSafeToTill\nAsciiData 0 10.00\nDialogOk\nDialogOk\n" +
                "SignOut\n");

            foreach (string command in new[] { "ActivateSafe", "AssignTillToCashDrawer", "TransferFromTillToSafe", "TransferFromSafeToTill" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            int toSafe = printed.IndexOf("> TransferFromTillToSafe");
            int toTill = printed.IndexOf("> TransferFromSafeToTill");
            string first = printed.Substring(toSafe, toTill - toSafe);
            string second = printed.Substring(toTill);
            Assert.Contains(" balance 30.00", first);
            Assert.Contains(" balance 70.00", first);
            Assert.Contains(" balance 20.00", second);
            Assert.Contains(" balance 80.00", second);

            string posted = ShellSession.PostingLog();
            Assert.Contains("CGwICMTransferReq", posted);
        }

        /// <summary>
        /// With both safes open, 10.00 of the first's 50.00 goes to the second; petty cash is counted on its count sheet.
        /// Employees 6 and 3 each open a server bank (50.00): employee 3's cash pull of 20.00 goes to the safe (60.00), and
        /// the manager moves 10.00 of the 30.00 left to employee 6's bank (60.00).
        /// </summary>
        [Fact]
        public void FundsMoveToTheSecondSafeAndAnotherServersBank()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                // the first safe picked, then "Open Safe 2?" - yes
                "ActivateSafe\nAsciiData 0 1\nDialogOk\nActivateSafe\nDialogOk\n" +
                // the safe picked, the amount and the reference
                "PayInSafe\nAsciiData 0 1\nDialogOk\nAsciiData 0 50.00\nDialogOk\nDialogOk\n" +
                // the source safe picked, the amount, then "Transfer?" - yes
                "TransferFromSafeToSafe\nAsciiData 0 1\nDialogOk\nAsciiData 0 10.00\nDialogOk\nDialogOk\n" +
                "ActivatePettyCash\nAsciiData 0 1\nDialogOk\nPayInPettyCash\nAsciiData 0 30.00\nDialogOk\nDialogOk\n" +
                "CountPettyCashSession\nDialogOk\nAsciiData 0 30\nDialogOk\nDialogExit\n" +
                "SignOut\nAsciiData 0 7777\nSignIn\nOpenServerBank\nDialogOk\nSignOut\n" +
                "AsciiData 0 3333\nSignIn\nOpenServerBank\nDialogOk\n" +
                "CashPullServerBank\nAsciiData 0 20.00\nDialogOk\nDialogOk\nSignOut\n" +
                ShellSession.SignIn +
                // employee 3's bank (the second open) picked
                "TransferFromServerBankToServerBank\nAsciiData 0 2\nDialogOk\nAsciiData 0 10.00\nDialogOk\nDialogOk\n" +
                "SignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            string toSafe = printed.Substring(printed.IndexOf("> TransferFromSafeToSafe"));
            Assert.Contains(" balance 10.00", toSafe);
            Assert.Contains(" balance 40.00", toSafe);
            Assert.Contains(" counted 30.00", printed);
            string pulled = printed.Substring(printed.IndexOf("> CashPullServerBank"));
            Assert.Contains(" balance 60.00", pulled.Substring(0, pulled.IndexOf("> TransferFromServerBankToServerBank")));
            Assert.Contains("? Request AskYesNo: CONFIRM_TRANSFER 10.00 Cash Bailey Jamie", printed);
            string between = pulled.Substring(pulled.IndexOf("> TransferFromServerBankToServerBank"));
            Assert.Contains(" balance 60.00", between);
            Assert.Contains(" balance 20.00", between);
        }

        /// <summary>
        /// Employee 3 closes her server bank at 50.00, opens another, pays 7.00 into it and reopens the closed one (no
        /// float): the manager picks her in the employee list and consolidates her two banks into the new one (107.00); the
        /// other is closed.
        /// </summary>
        [Fact]
        public void ServerBanksOfOneEmployeeAreConsolidated()
        {
            string printed = ShellSession.Run(
                "AsciiData 0 3333\nSignIn\nOpenServerBank\nDialogOk\n" +
                "CountServerBank\nDialogOk\nAsciiData 0 50\nDialogOk\nDialogExit\nCloseServerBank\nDialogOk\n" +
                "OpenServerBank\nDialogOk\nPayInServerBank\nAsciiData 0 7.00\nDialogOk\nDialogOk\n" +
                // "Float the start amounts?" - no
                "ReopenServerBankSession\nDialogCancel\nSignOut\n" +
                // employee 3 picked, the bank kept (the first), then "Consolidate Bailey's banks?" - yes
                ShellSession.SignIn + "ConsolidateServerBanks\nDataGridRowSelected 0 3\nDialogOk\nAsciiData 0 1\nDialogOk\nDialogOk\n" +
                "SignOut\n");

            Assert.Contains("< ConsolidateServerBanks: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("= EmployeeList: 3: Bailey Banker", printed);
            string consolidated = printed.Substring(printed.IndexOf("> ConsolidateServerBanks"));
            Assert.Contains(" balance 107.00", consolidated);
            Assert.Contains(" balance 0.00", consolidated);
            Assert.Contains(" closed", consolidated);
        }
    }
}
