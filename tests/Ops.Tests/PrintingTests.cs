using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Ops.Tests
{
    public class PrintingTests
    {
        /// <summary>The README's example session after sign-in: a burger (with its cheese) and fries paid with 20.00 in cash.</summary>
        private const string Example = "BeginCheck\nDialogOk\nMenuItem 101\nMenuItem 102\nAsciiData 0 20.00\nPayment 1 Cash:Cash\n";

        /// <summary>The lines of the receipt printer's file.</summary>
        private static string[] Receipt()
        {
            return File.ReadAllLines(Path.Combine(ShellSession.Folder, "Printers", "Receipt Printer.txt"));
        }

        /// <summary>
        /// Runs the session on empty printer and order device folders; a blocked path is made a
        /// folder first, so that a device writing there fails.
        /// </summary>
        private static string Run(string commands, string blocked = null)
        {
            foreach (string folder in new[] { "Printers", "OrderDevices" })
            {
                string path = Path.Combine(ShellSession.Folder, folder);
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            if (blocked != null)
            {
                Directory.CreateDirectory(blocked);
            }
            return ShellSession.Run(commands);
        }

        /// <summary>
        /// Prints the guest check of a burger (with its cheese) and fries through the print check
        /// service total (tender media 5), picks the check up, adds a soda and pays 20.00 in cash
        /// (a customer receipt prints at close), prints the receipt again and reprints the closed
        /// check: each print on the workstation's receipt printer holds the check's items, prices,
        /// totals and tender.
        /// </summary>
        [Fact]
        public void GuestCheckReceiptAndReprintHoldTheCheckDetail()
        {
            string printed = Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "MenuItem 101",
                "MenuItem 102",
                "TenderMedia 5",
                "PickUpCheckByNumber 0 1",
                "DialogOk",
                "MenuItem 103",
                "AsciiData 0 20.00",
                "Payment 1 Cash:Cash",
                "PrintReceipt",
                "ReprintPreviousClosedCheck",
                "SignOut",
                ""));

            foreach (string command in new[] { "TenderMedia", "Payment", "PrintReceipt", "ReprintPreviousClosedCheck", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);

            string[] prints = Regex.Split(File.ReadAllText(Path.Combine(ShellSession.Folder, "Printers", "Receipt Printer.txt")), "(?m)^==== ").Skip(1).ToArray();
            Assert.Equal(4, prints.Length);
            Assert.StartsWith("Guest Check ", prints[0]);
            foreach (string line in new[] { "Check 1", "Burger 8.50", "  Cheese 0.75", "Fries 3.00", "Subtotal 12.25", "Total due 12.25" })
            {
                Assert.Contains(line, prints[0]);
            }
            Assert.DoesNotContain("Soda", prints[0]);
            Assert.StartsWith("Customer Receipt ", prints[1]);
            Assert.StartsWith("Customer Receipt ", prints[2]);
            Assert.StartsWith("Customer Receipt (reprint) ", prints[3]);
            foreach (string print in prints.Skip(1))
            {
                foreach (string line in new[] { "Burger 8.50", "Fries 3.00", "Soda 2.25", "Subtotal 14.50", "Cash 20.00", "Total due 0.00" })
                {
                    Assert.Contains(line, print);
                }
            }
        }

        /// <summary>
        /// The example's receipt shows what the check shows: the items, the cash tendered and the change as change
        /// due, not the payment data kept with the tender nor the hidden change tender.
        /// </summary>
        [Fact]
        public void ReceiptShowsTheCheckAndTheChangeDue()
        {
            ShellSession.AssertAllSucceeded(Run(ShellSession.SignIn + Example + "SignOut\n"));

            Assert.Equal(new[] { "Check 1", "Burger 8.50", "  Cheese 0.75", "Fries 3.00", "Cash 20.00", "Change due 7.75", "Subtotal 12.25", "Tax 0.00", "Total due 0.00" },
                Receipt().Skip(1));
        }

        /// <summary>
        /// The example's transaction is journaled with its check (number, lines, tender, change and totals), its
        /// employee and its tender by number and name.
        /// </summary>
        [Fact]
        public void TransactionIsJournaledWithItsCheck()
        {
            string printed = Run(ShellSession.SignIn + Example + "SignOut\n");

            string journal = printed.Substring(printed.IndexOf("LogTransactionJournal | "));
            Assert.StartsWith("LogTransactionJournal | Check 1\nBurger 8.50\n  Cheese 0.75\nFries 3.00\nCash 20.00\nChange due 7.75\nSubtotal 12.25\nTax 0.00\n"
                + "Total due 0.00 | 1 Morgan Manager | 1 Cash\n", journal.Replace("\r", string.Empty));
        }

        /// <summary>
        /// A serving period change, a shift increment and a till paid in are journaled as text: no line holds a type name.
        /// </summary>
        [Fact]
        public void OtherEntriesAreJournaledAsText()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + "ChangeRvcServingPeriod\nAsciiData 0 2\nDialogOk\n"
                + "IncrementCurrentEmployeeShift\nDialogOk\nDialogOk\n"
                + "AssignTillToCashDrawer\nAsciiData 0 1\nDialogOk\nDialogOk\nPayInTill\nAsciiData 0 25.00\nDialogOk\nDialogOk\nSignOut\n");

            Assert.DoesNotMatch(@"\[journal\][^\n]*(Elmetor\.|System\.|`1)", printed);
            Assert.Contains("LogServingPeriodChange | 1 Dining Room | 2 Lunch", printed);
            Assert.Contains("LogICMPaidInOut | Amount 25.00 ", printed);
        }

        /// <summary>
        /// Each receipt printed again for the closed check counts on the posted check: two prints, a count of two.
        /// </summary>
        [Fact]
        public void PrintedReceiptCountIsOnThePostedCheck()
        {
            string printed = Run(ShellSession.SignIn + Example + "PrintReceipt\nPrintReceipt\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("\"PrintCount\": 2,", ShellSession.PostedChecks());
        }

        /// <summary>
        /// With print language 2 picked, the receipt names the fries in that language, as the customer display does.
        /// </summary>
        [Fact]
        public void ReceiptIsPrintedInThePrintLanguage()
        {
            string printed = Run(ShellSession.SignIn + "PromptForPrintLanguage\nAsciiData 0 2\nDialogOk\n" + Example + "SignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("Frites 3.00", Receipt());
            Assert.DoesNotContain("Fries 3.00", Receipt());
        }

        /// <summary>
        /// Holds the burger, orders fries and service totals: only the fries go to the order device.
        /// The check is picked up, the burger is released from hold (hold mode, the burger's line
        /// touched) and the check service totalled again: the burger goes with its cheese. Paying
        /// the check sends nothing more.
        /// </summary>
        [Fact]
        public void HeldItemIsSentToTheOrderDeviceOnlyWhenFired()
        {
            string printed = Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "HoldMenuItem",
                "MenuItem 101",
                "HoldMenuItem",
                "MenuItem 102",
                "TenderMedia 3",
                "PickUpCheckByNumber 0 1",
                "DialogOk",
                "HoldMenuItem",
                "DetailSelected 1",
                "HoldMenuItem",
                "TenderMedia 3",
                "PickUpCheckByNumber 0 1",
                "DialogOk",
                "AsciiData 0 20.00",
                "Payment 1 Cash:Cash",
                "SignOut",
                ""));

            foreach (string command in new[] { "HoldMenuItem", "DetailSelected", "TenderMedia", "Payment", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);

            string[] orders = Regex.Split(File.ReadAllText(Path.Combine(ShellSession.Folder, "OrderDevices", "OrderDevice1.txt")), "(?m)^==== ").Skip(1).ToArray();
            Assert.Equal(2, orders.Length);
            Assert.StartsWith("Order check 1 ", orders[0]);
            Assert.Contains("Fries", orders[0]);
            Assert.DoesNotContain("Burger", orders[0]);
            Assert.DoesNotContain("Cheese", orders[0]);
            Assert.Contains("Burger", orders[1]);
            Assert.Contains("  Cheese", orders[1]);
            Assert.DoesNotContain("Fries", orders[1]);
        }

        /// <summary>
        /// An autofire check (the burger, to fire at the next whole minute at least 10 s ahead) is held at its service
        /// total: nothing goes to the order device. The workstation's autofire poll (every 30 s) fires it when its time
        /// comes: the burger goes with its cheese, marked auto fire.
        /// </summary>
        [Fact]
        public void AutofireCheckGoesToTheOrderDeviceAtItsFireTime()
        {
            System.DateTime now = System.DateTime.Now;
            System.DateTime fire = now.AddSeconds(now.Second < 50 ? 60 - now.Second : 120 - now.Second);
            string printed = ShellSession.RunAMinuteApart(ShellSession.SignIn + "AutofireCheck\n@SelectedDateTime "
                + fire.ToString("yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture)
                + "\nDialogOk\nDialogOk\nMenuItem 101\nTenderMedia 3\n", "Timer\n", "Timer\n");

            int serviceTotal = printed.IndexOf("< TenderMedia: OK");
            Assert.True(serviceTotal > 0);
            Assert.True(printed.IndexOf("[order device") > serviceTotal);
            Assert.Matches(@"\[order device OrderDevice1\] ==== Order check 1 Morgan Manager \(auto fire\) [^\n]*\n\[order device OrderDevice1\] Burger", printed);
        }

        /// <summary>
        /// Holds the fries, orders the burger and service totals; the check is picked up and ReFire (tender 3) is
        /// asked for the held fries: it is let (nothing new since the pickup) and the fries go to the order device.
        /// </summary>
        [Fact]
        public void ReFireOnAPickedUpCheckSendsTheHeldItemChosen()
        {
            string printed = Run(ShellSession.SignInAndBeginCheck +
                "HoldMenuItem\nMenuItem 102\nHoldMenuItem\nMenuItem 101\nTenderMedia 3\nPickUpCheckByNumber 0 1\nDialogOk\n" +
                "ReFire 0 3\n@SelectedParentsText 1\nDetailSelected\nDialogOk\n");

            Assert.Contains("< ReFire: OK", printed);
            Assert.Contains("[order device OrderDevice1] ==== Order check 1 Morgan Manager (re-fire)", printed);
            Assert.Contains("[order device OrderDevice1] Fries", printed);
        }

        /// <summary>
        /// Check 1 (fries) is paid, then check 2 (a soda): reprinting the previous closed check reprints check 2, the
        /// one closed last.
        /// </summary>
        [Fact]
        public void ReprintPreviousClosedCheckReprintsTheCheckClosedLast()
        {
            string printed = Run(ShellSession.SignInAndBeginCheck + "MenuItem 102\nPayment 1 Cash:Cash\n" +
                "BeginCheck\nDialogOk\nMenuItem 103\nPayment 1 Cash:Cash\nReprintPreviousClosedCheck\n");

            Assert.Matches(@"Customer Receipt \(reprint\) [^\n]*\n\[printer Receipt Printer\] Check 2\n", printed);
        }

        /// <summary>
        /// The kitchen order device's output is suspended (RedirectOrderDevice, device 1, 99 = suspend output): the
        /// fries of the next check go to no order device.
        /// </summary>
        [Fact]
        public void SuspendedOrderDeviceGetsNothing()
        {
            string printed = Run(ShellSession.SignIn +
                "RedirectOrderDevice\nDataGridRowSelected 0 1\nDialogOk\nAsciiData 0 99\nDialogOk\nDialogCancel\n" +
                "BeginCheck\nDialogOk\nMenuItem 102\nTenderMedia 3\n");

            Assert.Contains("< TenderMedia: OK", printed);
            Assert.DoesNotContain("[order device", printed);
        }

        /// <summary>
        /// The kitchen order device is redirected to the expo device (2): the fries of the next check print there.
        /// </summary>
        [Fact]
        public void RedirectedOrderDeviceSendsItsOrdersToTheOther()
        {
            string printed = Run(ShellSession.SignIn +
                "RedirectOrderDevice\nDataGridRowSelected 0 1\nDialogOk\nAsciiData 0 2\nDialogOk\nDialogCancel\n" +
                "BeginCheck\nDialogOk\nMenuItem 102\nTenderMedia 3\n");

            Assert.Contains("[order device OrderDevice2] Fries", printed);
            Assert.DoesNotContain("[order device OrderDevice1]", printed);
        }

        /// <summary>
        /// A check made a rush order and a VIP check: its kitchen order is marked RUSH and VIP; picked up, the soda of
        /// its next round is still marked VIP (the check stays a VIP check).
        /// </summary>
        [Fact]
        public void RushAndVipAreMarkedOnTheKitchenOrder()
        {
            string printed = Run(ShellSession.SignInAndBeginCheck + "RushOrder\nVipCheck\nMenuItem 102\nTenderMedia 3\n" +
                "PickUpCheckByNumber 0 1\nDialogOk\nMenuItem 103\nTenderMedia 3\n");

            Assert.Contains("[order device OrderDevice1] ==== Order check 1 Morgan Manager RUSH VIP ", printed);
            Assert.Matches(@"\[order device OrderDevice1\] ==== Order check 1 Morgan Manager VIP [^\n]*\n\[order device OrderDevice1\] Soda", printed);
        }

        /// <summary>
        /// The order device cannot take the order (its file is a folder): the service total still
        /// succeeds, the failure is kept as an alert of check 1 naming the fries that did not
        /// print, and the failed prints command lists it (closed here with cancel).
        /// </summary>
        [Fact]
        public void FailedOrderDevicePrintIsKeptAsAnAlertAndListed()
        {
            string alerts = Path.Combine(ShellSession.Folder, "Alerts.xml");
            File.Delete(alerts);
            string device = Path.Combine(ShellSession.Folder, "OrderDevices", "OrderDevice1.txt");
            try
            {
                string printed = Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                    "MenuItem 102",
                    "# the order device's file cannot be written",
                    "TenderMedia 3",
                    "ShowChecksFailedToPrintOnOrderDevice",
                    "DialogCancel",
                    "SignOut",
                    ""), device);

                Assert.Contains("< TenderMedia: OK", printed);
                Assert.Contains("? Request ChecksFailedToPrintOnOrderDeviceDialog", printed);
                Assert.Contains("< ShowChecksFailedToPrintOnOrderDevice: OK", printed);
                ShellSession.AssertAllSucceeded(printed);

                string kept = File.ReadAllText(alerts);
                Assert.Contains("<AlertState>Unacknowledged</AlertState>", kept);
                Assert.Contains("<IdentNum>1</IdentNum>", kept);
                Assert.Contains("<ItemName>Fries</ItemName>", kept);
            }
            finally
            {
                Directory.Delete(Path.Combine(ShellSession.Folder, "OrderDevices"), true);
                File.Delete(alerts);
            }
        }

        /// <summary>
        /// The default printer destination key works out the business day of the printing state and
        /// offers the printer types; the guest check and backup types (rows 0 and 5) are sent to the
        /// bar printer (2), and the guest check printed next goes there.
        /// </summary>
        [Fact]
        public void DefaultPrinterDestinationSendsTheNextGuestCheckToTheChosenPrinter()
        {
            string printed = Run(ShellSession.SignIn +
                "ChangeDefaultPrinterDestination\nDialogOk 0 0,5\nAsciiData 0 2\nDialogOk\n" +
                "BeginCheck\nDialogOk\nMenuItem 101\nTenderMedia 5\nSignOut\n");

            Assert.Contains("< ChangeDefaultPrinterDestination: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("[printer Bar Printer] ==== Guest Check", printed);
            Assert.Contains("[printer Bar Printer] Burger 8.50", printed);
        }
    }
}
