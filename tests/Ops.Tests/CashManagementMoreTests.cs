using System.IO;
using Xunit;

namespace Ops.Tests
{
    public class CashManagementMoreTests
    {
        /// <summary>
        /// Till 1 (start amount 100.00) is counted on its count sheet: the reference is left empty,
        /// 100 one-dollar notes are entered and the sheet is finished. The count is sent to the cash
        /// management service, which keeps it, and the count chit is printed with no variance.
        /// </summary>
        [Fact]
        public void TillCountIsKeptAndPrinted()
        {
            DeleteChits();
            string printed = ShellSession.Run(
                ShellSession.SignInAndAssignTill +
                // the count reference, then 100 notes on the sheet and done
                "CountTill\nDialogOk\nAsciiData 0 100\nDialogOk\nDialogExit\n" +
                "SignOut\n");

            Assert.Contains("< CountTill: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains(" counted 100.00", printed);

            string posted = ShellSession.PostingLog();
            Assert.Contains("CGwICMCountReq", posted);
            string chit = File.ReadAllText(Path.Combine(ShellSession.Folder, "Printers", "Chit.txt"));
            Assert.Contains("Cash 100.00 100.00 0.00", chit);
        }

        /// <summary>
        /// Till 1 is counted at 100.00 and its count adjusted to 90.00, then to 80.00: the service keeps the adjusted
        /// count, so the second adjustment starts from 90.00.
        /// </summary>
        [Fact]
        public void TillCountAdjustmentIsKept()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndAssignTill +
                "CountTill\nDialogOk\nAsciiData 0 100\nDialogOk\nDialogExit\n" +
                "AdjustTillCount\nAsciiData 0 90.00\nDialogOk\n" +
                "AdjustTillCount\nAsciiData 0 80.00\nDialogOk\n" +
                "SignOut\n");

            Assert.Contains("< AdjustTillCount: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("NewCount 90.00 PreviousCount 100.00", printed);
            Assert.Contains("NewCount 80.00 PreviousCount 90.00", printed);
        }

        /// <summary>
        /// The safe is activated, till 1 is assigned, and 30.00 is pulled from the till: the till
        /// template names the safe as where cash pulls go, so the till keeps 70.00, the safe holds
        /// 30.00 and the cash pull chit is printed.
        /// </summary>
        [Fact]
        public void CashPullMovesCashFromTillToSafe()
        {
            DeleteChits();
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                // the safe picked (the first of the two)
                "ActivateSafe\nAsciiData 0 1\nDialogOk\n" +
                "AssignTillToCashDrawer\nAsciiData 0 1\nDialogOk\nDialogOk\n" +
                // the amount, then the reference
                "CashPull\nAsciiData 0 30.00\nDialogOk\nDialogOk\n" +
                "SignOut\n");

            foreach (string command in new[] { "ActivateSafe", "AssignTillToCashDrawer", "CashPull" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains(" balance 70.00", printed);
            Assert.Contains(" balance 30.00", printed);

            string posted = ShellSession.PostingLog();
            Assert.Contains("CGwOpenReceptacleReq", posted);
            Assert.Contains("CGwICMTransferReq", posted);
            string chit = File.ReadAllText(Path.Combine(ShellSession.Folder, "Printers", "Chit.txt"));
            Assert.Contains("$30.00", chit);
        }

        /// <summary>
        /// A bank deposit is opened for the cash class, till 1 is assigned, and 40.00 of the till's
        /// funds is deposited: the deposit holds 40.00 and the till keeps 60.00, and the till's side of the transfer
        /// posted carries the till's start amount for the cash class, 100.00.
        /// </summary>
        [Fact]
        public void TillFundsGoToBankDeposit()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                // the bank deposit picked (the first of the two), no reference
                "OpenBankDeposit\nAsciiData 0 1\nDialogOk\nDialogOk\n" +
                "AssignTillToCashDrawer\nAsciiData 0 1\nDialogOk\nDialogOk\n" +
                // the amount, then "Deposit?" - yes
                "DepositTillFunds\nAsciiData 0 40.00\nDialogOk\nDialogOk\n" +
                "SignOut\n");

            foreach (string command in new[] { "OpenBankDeposit", "AssignTillToCashDrawer", "DepositTillFunds" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains(" balance 40.00", printed);
            Assert.Contains(" balance 60.00", printed);

            string posted = ShellSession.PostingLog();
            Assert.Contains("CGwOpenReceptacleReq", posted);
            Assert.Contains("CGwICMTransferReq", posted);
            string transfer = posted.Substring(posted.LastIndexOf("CGwICMTransferReq"));
            Assert.Contains("\"mStartAmount\":100.00", transfer.Substring(transfer.IndexOf("\"mDetail\"")));
        }

        /// <summary>
        /// The manager pays 20.00 into the safe, counts it on its count sheet and pays it out,
        /// closes the safe, sets a table's alternate maximum covers and status and voids an item
        /// directly, all without another's authorization; employee 4 then signs in.
        /// </summary>
        [Fact]
        public void ManagerWorksTheSafeAndEmployeeFourSignsIn()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "ActivateSafe\nAsciiData 0 1\nDialogOk\n" +
                "PayInSafe\nAsciiData 0 20.00\nDialogOk\nDialogOk\n" +
                "CountSafe\nDialogOk\nAsciiData 0 20\nDialogOk\nDialogExit\n" +
                "PayOutSafe\nAsciiData 0 20.00\nDialogOk\nDialogOk\n" +
                "DeactivateSafe\nDialogOk\n" +
                "GMSAltMaximumCovers 0 1\nAsciiData 0 6\nDialogOk\n" +
                "DiningTableStatus 0 DiningTableStatusData{\"TableNumber\":1,\"StatusDefSetNumber\":1,\"StatusDefIndex\":1}\n" +
                // void mode, then the item voided directly
                "BeginCheck\nDialogOk\nVoid\nMenuItem 101\nTransactionCancel\nDialogOk\n" +
                "SignOut\nAsciiData 0 4444\nSignIn\nSignOut\n");

            foreach (string command in new[] { "CountSafe", "DeactivateSafe", "GMSAltMaximumCovers", "DiningTableStatus", "MenuItem" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.DoesNotContain("Authorization", printed);
            Assert.Contains(" counted 20.00", printed);
        }

        /// <summary>
        /// The manager, holding the safe's fund and count privileges by number, adds 20.00 to the safe and removes 5.00
        /// (15.00 left), counts it and adjusts the count to 12.00 and changes its count sheet, all without another's
        /// authorization.
        /// </summary>
        [Fact]
        public void ManagerAddsRemovesAndAdjustsSafeCount()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "ActivateSafe\nAsciiData 0 1\nDialogOk\n" +
                // the amount, then the reference
                "AddToSafe\nAsciiData 0 20.00\nDialogOk\nDialogOk\n" +
                "RemoveFromSafe\nAsciiData 0 5.00\nDialogOk\nDialogOk\n" +
                "CountSafe\nDialogOk\nAsciiData 0 15\nDialogOk\nDialogExit\n" +
                "AdjustSafeCount\nAsciiData 0 12.00\nDialogOk\n" +
                // "Change the count sheet?" - yes
                "AdjustSafeCountSheet\nDialogOk\n" +
                "SignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.DoesNotContain("Authorization", printed);
            string removed = printed.Substring(printed.IndexOf("> RemoveFromSafe"));
            Assert.Contains(" balance 15.00", removed.Substring(0, removed.IndexOf("> CountSafe")));
            Assert.Contains("NewCount 12.00 PreviousCount 15.00", printed);
            Assert.Contains("< AdjustSafeCountSheet: OK", printed);
        }

        private static void DeleteChits()
        {
            string chits = Path.Combine(ShellSession.Folder, "Printers", "Chit.txt");
            if (File.Exists(chits))
            {
                File.Delete(chits);
            }
        }

        /// <summary>
        /// With a bank deposit opened and till 1 counted at 95.00, the dashboard's detail of the till shows it counted with its
        /// transactions (the 100.00 start amount and the count), and the deposit's row and detail show when and who opened it.
        /// </summary>
        [Fact]
        public void DashboardShowsTheCountedTillAndWhoOpenedTheDeposit()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "OpenBankDeposit\nAsciiData 0 1\nDialogOk\nDialogOk\n" +
                "AssignTillToCashDrawer\nAsciiData 0 1\nDialogOk\nDialogOk\n" +
                "CountTill\nDialogOk\nAsciiData 0 95\nDialogOk\nDialogExit\n" +
                "CashManagementDashboard\n@CashManagementInfo.BankDepositList\n@CashManagementInfo.TillList 0\nDisplayMultipleTillDetail\n@Entries\nDialogCancel\n" +
                "@CashManagementInfo.BankDepositList 0\nDisplayMultipleBankDepositDetail\n@Entries\nDialogCancel\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("3 - CountedState | 4 - Workstation 1 | 5 - 100.00 | 6 - 0.00 | 7 - 0.00 | 8 - 100.00 | 9 - 95.00", printed);
            Assert.Contains("= Entries: 1 - Bank Deposit | 2 - Morgan Manager", printed);
            Assert.Contains("BusinessDate " + System.DateTime.Now.ToString("d") + ", DateOpened ", printed);
        }

        /// <summary>
        /// Bailey's server bank counted at 50.00 is closed and opened again beside a second one counted at 95.00 (50.00
        /// expected): the consolidation list shows when each was opened, and the dashboard's detail of the bank kept shows
        /// its count and over/short.
        /// </summary>
        [Fact]
        public void ServerBankCountsAndTimesAreShown()
        {
            string count = "CountServerBank\nDialogOk\nAsciiData 0 {0}\nDialogOk\nDialogExit\n";
            string printed = ShellSession.Run(
                "AsciiData 0 3333\nSignIn\nOpenServerBank\nDialogOk\n" + string.Format(count, 50) + "CloseServerBank\nDialogOk\n" +
                "OpenServerBank\nDialogOk\n" + string.Format(count, 95) + "ReopenServerBankSession\nDialogCancel\nSignOut\n" +
                ShellSession.SignIn + "ConsolidateServerBanks\nDataGridRowSelected 0 3\nDialogOk\n@Entries\nAsciiData 0 1\nDialogOk\nDialogOk\n" +
                "CashManagementDashboard\n@CashManagementInfo.ServerBankList 0\nDisplayMultipleServerBankDetail\n@Entries\nDialogCancel\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("ClosedAtText - " + System.DateTime.Now.ToString("d"), printed);
            Assert.Contains("| 6 - 95.00 | 7 - 45.00", printed);
        }

        /// <summary>
        /// The safe holds 20.00 and is counted at 15: the count sheet shows a variance of -5.00 (counted less
        /// expected).
        /// </summary>
        [Fact]
        public void SafeCountSheetShowsTheVarianceAsAnAmount()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "ActivateSafe\nAsciiData 0 1\nDialogOk\n" +
                "AddToSafe\nAsciiData 0 20.00\nDialogOk\nDialogOk\n" +
                "CountSafe\nDialogOk\nAsciiData 0 15\nDialogOk\n@CountSheet.DisplayVariance\nDialogExit\n" +
                "SignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("= CountSheet.DisplayVariance: -5.00", printed);
        }
    }
}
