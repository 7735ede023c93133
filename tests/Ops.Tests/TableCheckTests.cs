using System.Text.RegularExpressions;
using Xunit;

namespace Ops.Tests
{
    public class TableCheckTests
    {
        /// <summary>
        /// Begins a check at dining table 2 for 4 guests (the guest count key), orders an item, service totals it
        /// (tender media 3), picks it up again by table 2 and pays it in cash: the one posted check carries the
        /// table and its covers and is closed with the item's total paid.
        /// </summary>
        [Fact]
        public void CheckBegunAtTableIsPickedUpByTableAndPostedWithIt()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "BeginCheckByTable 0 2",
                "DialogOk",
                "AsciiData 0 4",
                "GuestCount",
                "MenuItem 101",
                "TenderMedia 3",
                "PickUpCheckByTable 0 2",
                "DialogOk",
                "AsciiData 0 9.25",
                "Payment 1 Cash:Cash",
                "SignOut",
                ""));

            foreach (string command in new[] { "BeginCheckByTable", "MenuItem", "TenderMedia", "PickUpCheckByTable", "Payment", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request CheckConfirmation", printed);
            Assert.Contains("[kds] CheckClosed", printed);

            string posted = ShellSession.PostedChecks();
            Assert.Single(Regex.Matches(posted, "\"CheckNumber\": 1,"));
            Assert.Contains("\"DiningTableID\": 2,", posted);
            Assert.Contains("\"Covers\": 4,", posted);
            Assert.Contains("\"Due\": 0.00,", posted);
            Assert.Contains("\"Payment\": 9.25,", posted);
        }

        /// <summary>
        /// A check begun at table 2 gets the count seated by table management (GMSSeatedGuestCount, 4): it is posted
        /// with 4 covers.
        /// </summary>
        [Fact]
        public void SeatedGuestCountIsPostedAsCovers()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + "BeginCheckByTable 0 2\nDialogOk\nAsciiData 0 4\nGMSSeatedGuestCount\nMenuItem 101\nTenderMedia 3\n");

            Assert.Contains("< GMSSeatedGuestCount: OK", printed);
            Assert.Contains("\"Covers\": 4,", ShellSession.PostedChecks());
        }
    }
}
