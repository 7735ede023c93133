using System.IO;
using Xunit;

namespace Ops.Tests
{
    public class CashManagementBankTests
    {
        /// <summary>Employee 3 (id 3333, server banking) signed in.</summary>
        private const string SignInServerBanker = "AsciiData 0 3333\nSignIn\n";

        /// <summary>
        /// Employee 3 opens a server bank (its template starts it with 50.00), pays 20.00 into it and
        /// 5.00 out of it: the bank's balance follows each posting.
        /// </summary>
        [Fact]
        public void ServerBankOpensAndTakesPayInAndPayOut()
        {
            string printed = ShellSession.Run(
                SignInServerBanker +
                // the opened bank's message - OK
                "OpenServerBank\nDialogOk\n" +
                // the amount, then the reference
                "PayInServerBank\nAsciiData 0 20.00\nDialogOk\nDialogOk\n" +
                "PayOutServerBank\nAsciiData 0 5.00\nDialogOk\nDialogOk\n" +
                "SignOut\n");

            foreach (string command in new[] { "OpenServerBank", "PayInServerBank", "PayOutServerBank" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains(" balance 50.00", printed);
            Assert.Contains(" balance 70.00", printed);
            Assert.Contains(" balance 65.00", printed);

            string posted = ShellSession.PostingLog();
            Assert.Contains("CGwOpenReceptacleReq", posted);
            Assert.Contains("CGwICMTransferReq", posted);
        }

        /// <summary>
        /// Employee 3 (server banking: the cash follows the guest) opens a server bank (50.00) and
        /// closes a cash check (9.25): the sale is accepted and goes to the server bank, as does a loan of 30.00.
        /// </summary>
        [Fact]
        public void ServerBankTakesTheServerBankersCashSale()
        {
            string printed = ShellSession.Run(
                SignInServerBanker +
                "OpenServerBank\nDialogOk\n" +
                "BeginCheck\nDialogOk\nMenuItem 101\nAsciiData 0 20.00\nPayment 1 Cash:Cash\n" +
                "AsciiData 0 30.00\nTenderMedia 7\n" +
                "SignOut\n");

            Assert.Contains("< Payment: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains(" balance 59.25", printed);
            Assert.Contains(" balance 89.25", printed);
        }

        /// <summary>
        /// Petty cash is opened, 30.00 is paid into it and 12.50 paid out of it: it keeps 17.50.
        /// </summary>
        [Fact]
        public void PettyCashPaysOut()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                // the petty cash picked (the first of the two)
                "ActivatePettyCash\nAsciiData 0 1\nDialogOk\n" +
                // the amount, then the reference
                "PayInPettyCash\nAsciiData 0 30.00\nDialogOk\nDialogOk\n" +
                "PayOutPettyCash\nAsciiData 0 12.50\nDialogOk\nDialogOk\n" +
                "SignOut\n");

            foreach (string command in new[] { "ActivatePettyCash", "PayInPettyCash", "PayOutPettyCash" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains(" balance 30.00", printed);
            Assert.Contains(" balance 17.50", printed);

            string posted = ShellSession.PostingLog();
            Assert.Contains("CGwOpenReceptacleReq", posted);
            Assert.Contains("CGwICMTransferReq", posted);
        }

        /// <summary>
        /// The safe and a bank deposit are opened, 40.00 of till 1's funds is deposited, then 15.00 is
        /// moved from the bank deposit to the safe: the safe holds 15.00 and the deposit keeps 25.00.
        /// </summary>
        [Fact]
        public void BankDepositFundsGoToSafe()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "ActivateSafe\nAsciiData 0 1\nDialogOk\n" +
                "OpenBankDeposit\nAsciiData 0 1\nDialogOk\nDialogOk\n" +
                "AssignTillToCashDrawer\nAsciiData 0 1\nDialogOk\nDialogOk\n" +
                "DepositTillFunds\nAsciiData 0 40.00\nDialogOk\nDialogOk\n" +
                // the amount, then "Transfer?" - yes
                "TransferFromBankDepositToSafe\nAsciiData 0 15.00\nDialogOk\nDialogOk\n" +
                "SignOut\n");

            Assert.Contains("< TransferFromBankDepositToSafe: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            string transfer = printed.Substring(printed.IndexOf("> TransferFromBankDepositToSafe"));
            Assert.Contains(" balance 15.00", transfer);
            Assert.Contains(" balance 25.00", transfer);

            string posted = ShellSession.PostingLog();
            Assert.Contains("CGwICMTransferReq", posted);
        }

        /// <summary>
        /// With the safe open and till 1 assigned, the cash management dashboard is shown; its lists
        /// hold the open till and safe and no bank deposit.
        /// </summary>
        [Fact]
        public void DashboardListsOpenReceptacles()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "ActivateSafe\nAsciiData 0 1\nDialogOk\n" +
                "AssignTillToCashDrawer\nAsciiData 0 1\nDialogOk\nDialogOk\n" +
                "CashManagementDashboard\n" +
                "@CashManagementInfo.TillList.Count\n@CashManagementInfo.SafeList.Count\n@CashManagementInfo.BankDepositList.Count\n" +
                "SignOut\n");

            Assert.Contains("< CashManagementDashboard: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("= stacked CashManagement.Dashboard.CashManagementDashboard: Dashboard", printed);
            Assert.Contains("= CashManagementInfo.TillList.Count: 1", printed);
            Assert.Contains("= CashManagementInfo.SafeList.Count: 1", printed);
            Assert.Contains("= CashManagementInfo.BankDepositList.Count: 0", printed);
        }

        /// <summary>
        /// With 20.00 paid into the safe and till 1 (100.00) in the drawer, the receptacle status is shown and printed:
        /// one line per receptacle type with its balance, and their total.
        /// </summary>
        [Fact]
        public void ReceptacleStatusShowsEachTypesBalance()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "ActivateSafe\nAsciiData 0 1\nDialogOk\n" +
                "PayInSafe\nAsciiData 0 20.00\nDialogOk\nDialogOk\n" +
                "AssignTillToCashDrawer\nAsciiData 0 1\nDialogOk\nDialogOk\n" +
                "ViewReceptacleStatus\n@CashManagementStatus.ReceptacleStatusList.Count\nPrint\nDialogOk\n" +
                "SignOut\n");

            Assert.Contains("< ViewReceptacleStatus: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("= CashManagementStatus.ReceptacleStatusList.Count: 3", printed);
            string chit = File.ReadAllText(Path.Combine(ShellSession.Folder, "Printers", "Chit.txt"));
            Assert.Contains("Safe\n  20.00 \nTill\n  100.00 \nTotal\n  120.00", chit.Replace("\r\n", "\n"));
        }

        /// <summary>
        /// With a second class (a copy of the sample with coupons), moving to the next class on the receptacle status
        /// enables the previous one, and moving back enables the next one again.
        /// </summary>
        [Fact]
        public void ReceptacleStatusMovesBackAfterNext()
        {
            string data = Path.Combine(ShellSession.Folder, "Data", "DbCmItem.json");
            string original = File.ReadAllText(data);
            try
            {
                File.WriteAllText(data, original.Replace("\"CurrencyObjNum\": 1 }",
                    "\"CurrencyObjNum\": 1 },\n  { \"CmItemID\": 2, \"ObjectNumber\": 2, \"Name\": \"Coupons\", \"CurrencyObjNum\": 0 }"));
                string printed = ShellSession.Run(ShellSession.SignIn +
                    "ViewReceptacleStatus\nDialogNext\n@PreviousEnabled\nDialogPrev\n@NextEnabled\nDialogOk\nSignOut\n");

                Assert.Contains("< ViewReceptacleStatus: OK", printed);
                Assert.Contains("= PreviousEnabled: True", printed);
                Assert.Contains("= NextEnabled: True", printed);
            }
            finally
            {
                File.WriteAllText(data, original);
            }
        }

        /// <summary>
        /// Employee 3's server bank (50.00) is counted at its start amount and closed.
        /// </summary>
        [Fact]
        public void ServerBankIsCountedAndClosed()
        {
            string printed = ShellSession.Run(
                SignInServerBanker +
                "OpenServerBank\nDialogOk\n" +
                "CountServerBank\nDialogOk\nAsciiData 0 50\nDialogOk\nDialogExit\n" +
                "CloseServerBank\nDialogOk\n" +
                "SignOut\n");

            foreach (string command in new[] { "CountServerBank", "CloseServerBank" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains(" counted 50.00", printed);
            Assert.Contains("? Request AskYesNo: Close Bailey", printed);
        }

        /// <summary>
        /// Petty cash opened and left at 0.00 is closed; a bank deposit taking 40.00 of till 1 has its reference changed
        /// and is reconciled (closed).
        /// </summary>
        [Fact]
        public void PettyCashClosesAndBankDepositIsReferencedAndReconciled()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                // the petty cash picked, then "Close Petty Cash?" - yes
                "ActivatePettyCash\nAsciiData 0 1\nDialogOk\nDeactivatePettyCash\nDialogOk\n" +
                "OpenBankDeposit\nAsciiData 0 1\nDialogOk\nDialogOk\n" +
                "AssignTillToCashDrawer\nAsciiData 0 1\nDialogOk\nDialogOk\n" +
                "DepositTillFunds\nAsciiData 0 40.00\nDialogOk\nDialogOk\n" +
                // the new reference; then "Close Bank Deposit?" - yes
                "AdjustBankDepositReference\nAsciiData 0 ref9\nDialogOk\n" +
                "ReconcileBankDeposit\nDialogOk\n" +
                "SignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            foreach (string command in new[] { "DeactivatePettyCash", "AdjustBankDepositReference", "ReconcileBankDeposit" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            Assert.Contains(" closed", printed.Substring(printed.IndexOf("> DeactivatePettyCash"), printed.IndexOf("> OpenBankDeposit") - printed.IndexOf("> DeactivatePettyCash")));
            Assert.Contains(" closed", printed.Substring(printed.IndexOf("> ReconcileBankDeposit")));
            Assert.Contains("\"mReference\": \"ref9\"", File.ReadAllText(Path.Combine(ShellSession.Folder, "Output", "CashManagement.json")));
        }

        /// <summary>
        /// 60.00 of till 1 goes to a bank deposit, whose deposit is adjusted to 38.00, then to 37.00: the second
        /// adjustment starts from 38.00 and the deposit holds 37.00.
        /// </summary>
        [Fact]
        public void BankDepositAdjustedTwiceHoldsTheLastAmount()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "OpenBankDeposit\nAsciiData 0 1\nDialogOk\nDialogOk\n" +
                "AssignTillToCashDrawer\nAsciiData 0 1\nDialogOk\nDialogOk\n" +
                "DepositTillFunds\nAsciiData 0 60.00\nDialogOk\nDialogOk\n" +
                // "Adjust the deposit of 60.00?" - yes, then the new amount
                "AdjustBankDepositAmount\nDialogOk\nAsciiData 0 38.00\nDialogOk\n" +
                "AdjustCashDeposit\nDialogOk\nAsciiData 0 37.00\nDialogOk\n" +
                "SignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request AskYesNo: CashToAdjust Bank Deposit - 38.00", printed);
            Assert.Contains(" balance 37.00", printed.Substring(printed.IndexOf("> AdjustCashDeposit")));
        }

        /// <summary>
        /// 50.00 is paid into the activated safe and 20.00 of it deposited to the bank deposit: the safe keeps 30.00.
        /// </summary>
        [Fact]
        public void SafeFundsGoToBankDeposit()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "ActivateSafe\nAsciiData 0 1\nDialogOk\n" +
                "OpenBankDeposit\nAsciiData 0 1\nDialogOk\nDialogOk\n" +
                "PayInSafe\nAsciiData 0 50.00\nDialogOk\nDialogOk\n" +
                // the amount, then "Deposit?" - yes
                "DepositSafeFunds\nAsciiData 0 20.00\nDialogOk\nDialogOk\n" +
                "SignOut\n");

            Assert.Contains("< DepositSafeFunds: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            string deposit = printed.Substring(printed.IndexOf("> DepositSafeFunds"));
            Assert.Contains(" balance 20.00", deposit);
            Assert.Contains(" balance 30.00", deposit);
        }

        /// <summary>
        /// With a bank deposit open and till 1 holding a 9.25 cash sale over its 100.00 start, till 1 is ticked on the
        /// dashboard: its detail shows its balance, 5.00 of its funds go to the bank deposit, then the other 4.25 with
        /// the till closed (it keeps its start amount), so the dashboard lists no till.
        /// </summary>
        [Fact]
        public void DashboardButtonsActOnTheTillsTicked()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "OpenBankDeposit\nAsciiData 0 1\nDialogOk\nDialogOk\n" +
                "AssignTillToCashDrawer\nAsciiData 0 1\nDialogOk\nDialogOk\n" +
                "BeginCheck\nDialogOk\nMenuItem 101\nAsciiData 0 9.25\nPayment 1 Cash:Cash\n" +
                "CashManagementDashboard\n@CashManagementInfo.TillList 0\n" +
                "DisplayMultipleTillDetail\n@Entries\nDialogCancel\n" +
                // the amount, then "Deposit?" - yes (and "Close?" - yes)
                "DepositMultipleTillFunds\nAsciiData 0 5.00\nDialogOk\nDialogOk\n" +
                "DepositTillFundsAndClose\nAsciiData 0 4.25\nDialogOk\nDialogOk\nDialogOk\n" +
                "@CashManagementInfo.TillList.Count\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("= Entries: 1 - Till 1 | 2 - NotAssigned | 3 - OpenState | 4 - Workstation 1 | 5 - 109.25", printed);
            Assert.Contains(" balance 5.00", printed.Substring(printed.IndexOf("> DepositMultipleTillFunds")));
            string close = printed.Substring(printed.IndexOf("> DepositTillFundsAndClose"));
            Assert.Contains(" balance 9.25", close);
            Assert.Contains(" closed", close);
            Assert.Contains("= CashManagementInfo.TillList.Count: 0", close);
        }
    }
}
