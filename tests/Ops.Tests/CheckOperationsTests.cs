using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Ops.Tests
{
    public class CheckOperationsTests
    {
        private static string ReceiptPrints()
        {
            return File.ReadAllText(Path.Combine(ShellSession.Folder, "Printers", "Receipt Printer.txt"));
        }

        /// <summary>
        /// Check 1 (a burger with its cheese) is service totalled; check 2 is begun and check 1 is
        /// added to it by its number, fries are ordered and check 2 is paid: the receipt holds the
        /// lines of both (the burger sent to the kitchen once), and check 1 is kept closed, added to check 2 of revenue center 1.
        /// </summary>
        [Fact]
        public void OpenCheckIsAddedToTheActiveCheck()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "MenuItem 101",
                "TenderMedia 3",
                "BeginCheck",
                "DialogOk",
                "AsciiData 0 1",
                "AddTransferCheckByNumber",
                "DialogOk",
                "MenuItem 102",
                "AsciiData 0 20.00",
                "Payment 1 Cash:Cash",
                "SignOut",
                ""));

            foreach (string command in new[] { "AddTransferCheckByNumber", "MenuItem", "Payment", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("[posting] PostAddCheck check 2", printed);
            Assert.Contains("[posting] CloseAddFromCheck check 1", printed);
            // The burger went to the kitchen with check 1; added to check 2 it is not sent again.
            Assert.Single(Regex.Matches(printed, @"\[order device OrderDevice1\] Burger"));

            string receipt = ReceiptPrints();
            foreach (string line in new[] { "Check 2", "Burger 8.50", "  Cheese 0.75", "Fries 3.00", "Subtotal 12.25", "Total due 0.00" })
            {
                Assert.Contains(line, receipt);
            }

            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"AddedToCheckNum\": 2,\n      \"AddedToRevCtrID\": 1,", posted.Replace("\r\n", "\n"));
            Assert.DoesNotContain("\"CheckCloseTime\": \"0001-01-01T00:00:00\"", posted);
        }

        /// <summary>
        /// A team check is begun for the dining team (chosen in the team dialog), a burger ordered
        /// and the check service totalled; it is picked up again, fries are added and it is paid:
        /// the check is posted with its team all along.
        /// </summary>
        [Fact]
        public void TeamCheckIsPostedWithItsTeam()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "BeginTeamCheck",
                "DialogOk",
                "DataGridRowSelected 0 1",
                "DialogOk",
                "MenuItem 101",
                "TenderMedia 3",
                "PickUpCheckByNumber 0 1",
                "DialogOk",
                "MenuItem 102",
                "AsciiData 0 20.00",
                "Payment 1 Cash:Cash",
                "SignOut",
                ""));

            foreach (string command in new[] { "BeginTeamCheck", "TenderMedia", "PickUpCheckByNumber", "Payment", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request TeamServiceMainDialog", printed);

            string posted = ShellSession.PostedChecks();
            Assert.Single(Regex.Matches(posted, "\"CheckNumber\": 1,"));
            Assert.Contains("\"TeamID\": 1,", posted);
            Assert.Contains("\"Payment\": 12.25,", posted);
        }

        /// <summary>
        /// A burger and fries are ordered and the transaction cancelled (confirmed): the 12.25
        /// cancelled is posted, the check is written with nothing on it and nothing is sent to
        /// the order device.
        /// </summary>
        [Fact]
        public void TransactionCancelPostsTheCancelledTotal()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "MenuItem 101",
                "MenuItem 102",
                "TransactionCancel",
                "DialogOk",
                "SignOut",
                ""));

            foreach (string command in new[] { "MenuItem", "TransactionCancel", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("[posting] PostTransCancelAndWriteCheck 12.25 check 1", printed);
            Assert.DoesNotContain("[order device", printed);

            string posted = ShellSession.PostedChecks();
            Assert.Single(Regex.Matches(posted, "\"CheckNumber\": 1,"));
            Assert.Contains("\"SubTotal\": 0.0,", posted);
        }

        /// <summary>
        /// Return mode is turned on and fries entered (a returned item), then a burger with its
        /// cheese is ordered and paid: the fries are on the receipt at -3.00 and the check is
        /// posted at 6.25.
        /// </summary>
        [Fact]
        public void ReturnedItemIsPostedNegative()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "Return",
                "MenuItem 102",
                "MenuItem 101",
                "AsciiData 0 10.00",
                "Payment 1 Cash:Cash",
                "SignOut",
                ""));

            foreach (string command in new[] { "Return", "MenuItem", "Payment", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);

            string receipt = ReceiptPrints();
            foreach (string line in new[] { "Fries -3.00", "Burger 8.50", "Subtotal 6.25", "Total due 0.00" })
            {
                Assert.Contains(line, receipt);
            }

            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"SubTotal\": 6.25,", posted);
            Assert.Contains("\"Payment\": 6.25,", posted);
        }

        /// <summary>
        /// The manager runs the check jobs that need a privilege, each without an authorization: a check ID, a custom
        /// menu level, a price override (fries at 2.50), an item's and the check's order type, automatic discounts
        /// turned off (the third cookie keeps its price), the automatic service charge turned on and exempted, then on
        /// the check picked up the covers changed, the automatic discounts removed and the soda refilled twice (free);
        /// a transaction return (the burger with its cheese at -9.25), a waste check with its reason, an autofire check
        /// with its fire time, and that check added from revenue center 1 into a check of revenue center 2.
        /// </summary>
        [Fact]
        public void ManagerRunsTheCheckJobsThatNeedAPrivilege()
        {
            string fireTime = System.DateTime.Now.AddHours(2).ToString("yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "GuestCheckID", "AsciiData 0 Smith", "DialogOk", "CustomMenuLevel 1 2",
                "MenuItem 103", "MenuItem 102", "AsciiData 0 2.50", "PriceOverride", "MenuItemOrderType 2", "OrderType 2",
                "MenuItem 107", "MenuItem 107", "AutomaticDiscountApply", "AutomaticDiscountToggle", "MenuItem 107",
                "ServiceCharge 2", "AutoServiceChargeExempt", "TenderMedia 3",
                "PickUpCheckByNumber 0 1", "DialogOk", "AsciiData 0 4", "GuestCount", "AutomaticDiscountRemove",
                "RefillAuto", "@SelectedParentsText 1", "DetailSelected", "DialogOk",
                "RefillInteractive", "@SelectedParentsText 1", "DetailSelected", "DialogOk", "TenderMedia 3",
                "BeginCheck", "DialogOk", "TransactionReturn", "MenuItem 101", "Payment 1 Cash:Cash",
                "DeclareWaste", "DialogOk", "MenuItem 102", "AsciiData 0 1", "DialogOk", "TenderMedia 3",
                "AutofireCheck", "@SelectedDateTime " + fireTime, "DialogOk", "DialogOk", "MenuItem 101", "TenderMedia 3",
                "TransactionRvc", "ClearKey", "AsciiData 0 2", "DialogOk", "BeginCheck", "DialogOk",
                "AddTransferCheckByNumberRvcPrompt", "ClearKey", "AsciiData 0 1", "DialogOk", "AsciiData 0 4", "DialogOk", "DialogOk",
                "TenderMedia 3", ""));

            ShellSession.AssertAllSucceeded(printed);
            Assert.DoesNotContain("Authorization", printed);
            Assert.Contains("[display] Fries          $2.50", printed);
            Assert.Contains("LogOrderTypeChangeJournal", printed);
            Assert.Contains("[display] Cookie         $2.00 | TotalDue      $12.87", printed);
            Assert.Contains("[display] ASCExempt            | TotalDue      $10.93", printed);
            Assert.Contains("LogGuestCountChangedJournal", printed);
            Assert.Matches(new Regex(@"Cookie 2.00\r?\nSoda 0.00\r?\nSoda 0.00\r?\nSubtotal 10.75"), printed);
            Assert.Contains("[display] 1 Burger      $-8.50 | TotalDue      $-9.25", printed);
            Assert.Contains("? Request Selection: EnterReasonCode", printed);
            Assert.Contains("LogCheckAddTransferJournal | Check 4", printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"AlternateID\": \"smith\",", posted);
            Assert.Contains("\"Covers\": 4,", posted);
            Assert.Contains("\"FireTime\": \"" + System.DateTime.Parse(fireTime, System.Globalization.CultureInfo.InvariantCulture).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm"), posted);
            Assert.Contains("\"rvcDbId\": 2,", posted);
        }

        /// <summary>
        /// A waste check (fries with its reason) closes at its service total: posted closed, it is no open check to pick up.
        /// </summary>
        [Fact]
        public void WasteCheckClosesAtItsServiceTotal()
        {
            string printed = ShellSession.Run(ShellSession.SignIn +
                "DeclareWaste\nDialogOk\nMenuItem 102\nAsciiData 0 1\nDialogOk\nTenderMedia 3\nPickUpCheckByNumber 0 1\nDialogOk\n");

            Assert.Contains("< TenderMedia: OK", printed);
            Assert.Contains("< PickUpCheckByNumber: CHK_LST_EMPTY", printed);
            Assert.DoesNotContain("\"CheckCloseTime\": \"0001-01-01T00:00:00\"", ShellSession.PostedChecks());
        }

        /// <summary>
        /// The check detail view, which needs no one signed in, opens with no one signed in.
        /// </summary>
        [Fact]
        public void CheckDetailOpensWithNoEmployeeSignedIn()
        {
            string printed = ShellSession.Run("DisplayCheckDetail\nClose\n");

            Assert.Contains("= stacked Operations.ViewCheckDetail: Check Detail Screen", printed);
            ShellSession.AssertAllSucceeded(printed);
        }

        /// <summary>
        /// On a check with order type 1, order type 9 (not configured) is refused as invalid.
        /// </summary>
        [Fact]
        public void UnconfiguredOrderTypeIsRefusedOnACheckWithAnOrderType()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck +
                "MenuItem 101\nOrderType 1\nOrderType 9\nDialogOk\nTransactionCancel\nDialogOk\n");

            Assert.Contains("< OrderType: OK", printed);
            Assert.Contains("< OrderType: OrderTypeInvalid", printed);
        }
    }
}
