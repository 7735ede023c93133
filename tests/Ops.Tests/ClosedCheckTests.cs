using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Ops.Tests
{
    public class ClosedCheckTests
    {
        /// <summary>
        /// Pays a 12.25 check in cash, then adjusts the closed check: voids its cash tender
        /// (detail line 4) and pays it with tender media 2 instead. The check is posted again,
        /// still paid 12.25 (not 24.50) with nothing due.
        /// </summary>
        [Fact]
        public void AdjustedClosedCheckChangesItsTender()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "MenuItem 101",
                "MenuItem 102",
                "AsciiData 0 12.25",
                "Payment 1 Cash:Cash",
                "AdjustClosedCheck",
                "AsciiData 0 1",
                "DialogOk",
                "DialogOk",
                "DetailSelected 4",
                "Void",
                "AsciiData 0 12.25",
                "Payment 2 Cash:Cash",
                "SignOut",
                ""));

            Assert.Contains("? Request NumericEntry: ModifyClosedCheck", printed);
            foreach (string command in new[] { "AdjustClosedCheck", "DetailSelected", "Void", "Payment", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);

            string log = ShellSession.PostingLog();
            Assert.Equal(2, log.Split('\n').Count(l => l.Contains("\tPostCheck\t")));
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"CheckNumber\": 1,", posted);
            Assert.Contains("\"Due\": 0.00,", posted);
            Assert.Contains("\"Payment\": 12.25,", posted);
        }

        /// <summary>
        /// Pays a 12.25 check in cash with no amount typed (the payment tenders the amount due
        /// and closes the check), then voids the closed check: the void is posted with the
        /// check's totals taken back to zero and the check flagged voided.
        /// </summary>
        [Fact]
        public void VoidedClosedCheckIsPostedWithItsTotalsReversed()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "MenuItem 101",
                "MenuItem 102",
                "Payment 1 Cash:Cash",
                "VoidClosedCheck",
                "AsciiData 0 1",
                "DialogOk",
                "DialogOk",
                // void the whole check: yes; skip printing the void check: yes
                "DialogOk",
                "DialogOk",
                "SignOut",
                ""));

            Assert.Contains("? Request AskYesNo: VoidWholeCheckConfirm", printed);
            foreach (string command in new[] { "Payment", "VoidClosedCheck", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);

            string log = ShellSession.PostingLog();
            string[] posts = log.Split('\n').Where(l => l.Contains("\tPostCheck\t")).ToArray();
            Assert.Equal(2, posts.Length);
            // the payment without a typed amount paid the due and closed the check
            Assert.Contains("\"Due\":0.00,\"Payment\":12.25,", posts[0]);
            Assert.Contains("\"VoidedCheck\":false", posts[0]);

            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"IsClosedCheckVoid\": true,", posted);
            Assert.Contains("\"VoidedCheck\": true,", posted);
            Assert.Contains("\"SubTotal\": 0.0,", posted);
            Assert.Contains("\"Payment\": 0.0,", posted);
        }

        /// <summary>
        /// A check paid (1), one service totalled (2) and a delivery order paid (3) are each viewed by their guid: the
        /// preview shows the check.
        /// </summary>
        [Fact]
        public void ViewCheckByGuidShowsClosedOpenAndDeliveryChecks()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck +
                "MenuItem 101\nAsciiData 0 20.00\nPayment 1 Cash:Cash\nBeginCheck\nDialogOk\nMenuItem 102\nTenderMedia 3\n" +
                "DTOUpdateCustomerData 0 5550123;Ada;Lovelace;;;10115;Berlin;Main Street 1;;BE;DE\n" +
                "OrderType 3\nBeginCheck\nDialogOk\nMenuItem 101\nAsciiData 0 9.25\nPayment 1 Cash:Cash\nDialogOk\nSignOut\n");
            string views = ShellSession.SignIn;
            foreach (Match check in Regex.Matches(printed, "PostSaleWriteCheck check \\d ([0-9a-f-]+)"))
            {
                views += "ViewCheckByGuid 0 @ClosedChecks " + check.Groups[1].Value + "\n@Data.CheckNumber\n@Data.SortedDetail.List\nDialogOk\n";
            }

            printed = ShellSession.RunOnLastOutput(views);
            foreach (string number in new[] { "1", "2", "3" })
            {
                Assert.Contains("= Data.CheckNumber: " + number, printed);
            }
            Assert.Contains("= Data.SortedDetail.List: Burger | ", printed);
        }
    }
}
