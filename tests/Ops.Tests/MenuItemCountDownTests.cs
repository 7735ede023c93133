using Xunit;

namespace Ops.Tests
{
    public class MenuItemCountDownTests
    {
        /// <summary>
        /// Menu item availability: the fries (second row) are counted with a count of 1. The first
        /// fries ordered take the count to 0; the second are refused by the check and posting
        /// service (count used up), and 3.00 in cash closes the check with the one fries.
        /// </summary>
        [Fact]
        public void CountedItemIsRefusedWhenTheCountIsUsedUp()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "MenuItemAvailability\n" +
                "@MenuItemList.FilteredList\n" +
                "@SelectedMenuItemIndex 1\nDialogOk\n" +
                "@CheckMiAvailability True\n@CountAvailable 1\nDialogOk\n" +
                "DialogCancel\nDialogCancel\n" +
                "BeginCheck\nDialogOk\n" +
                "MenuItem 102\n" +
                "MenuItem 102\nDialogOk\n" +
                "AsciiData 0 3.00\nPayment 1 Cash:Cash\n" +
                "SignOut\n");

            Assert.Contains("[posting] MenuItemAvailability 1002 count 1", printed);
            Assert.Contains("< MenuItem: OK", printed);
            Assert.Contains("[posting] MenuItemAvailability 1002 count 0", printed);
            Assert.Contains("? Request Error: CGwResourceNotFound", printed);
            Assert.Contains("< MenuItem: FailedStoreCallAndPrint", printed);
            Assert.DoesNotContain("count -1", printed);
            Assert.Contains("< Payment: OK", printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"SubTotal\": 3.00,", posted);
            Assert.Contains("\"Due\": 0.00,", posted);
        }

        /// <summary>
        /// The fries are counted with a count of 3 and one is ordered (2 left); after a restart the next order takes
        /// the count the service kept to 1, not back to a fresh count.
        /// </summary>
        [Fact]
        public void CountIsKeptOverARestart()
        {
            ShellSession.Run(
                ShellSession.SignIn +
                "MenuItemAvailability\n@MenuItemList.FilteredList\n@SelectedMenuItemIndex 1\nDialogOk\n" +
                "@CheckMiAvailability True\n@CountAvailable 3\nDialogOk\nDialogCancel\nDialogCancel\n" +
                "BeginCheck\nDialogOk\nMenuItem 102\nAsciiData 0 3.00\nPayment 1 Cash:Cash\nSignOut\n");
            string printed = ShellSession.RunOnLastOutput(
                ShellSession.SignInAndBeginCheck + "MenuItem 102\nAsciiData 0 3.00\nPayment 1 Cash:Cash\nSignOut\n");

            Assert.Contains("< MenuItem: OK", printed);
            Assert.Contains("[posting] MenuItemAvailability 1002 count 1", printed);
        }

        /// <summary>
        /// The cheese is counted with a count of 10; a burger with its cheese and a second cheese (two lines of the
        /// same counted item) is copied: both cheeses of the copy are counted (7 left) and 20.00 in cash closes the
        /// check with both burgers.
        /// </summary>
        [Fact]
        public void CopiedItemWithTheSameCountedCondimentTwiceIsCountedForEach()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "MenuItemAvailability\n@MenuItemList.FilteredList\n@SelectedMenuItemIndex 3\nDialogOk\n" +
                "@CheckMiAvailability True\n@CountAvailable 10\nDialogOk\nDialogCancel\nDialogCancel\n" +
                "BeginCheck\nDialogOk\nMenuItem 101\nMenuItem 104\nCopyItem\nAsciiData 0 20.00\nPayment 1 Cash:Cash\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("< CopyItem: OK", printed);
            Assert.Contains("[posting] MenuItemAvailability 1004 count 7", printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"SubTotal\": 20.00,", posted);
            Assert.Contains("\"Due\": 0.00,", posted);
        }
    }
}
