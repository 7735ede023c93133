using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Ops.Tests
{
    public class OrderingLookupTests
    {
        /// <summary>
        /// Keys in the barcode 012345678905 (the workstation's format set keeps all 12 digits): the
        /// sample barcode record with that code orders the soda (menu item 103), and the 2.43 paid
        /// in cash (its 2.25 and 0.18 tax) closes the check.
        /// </summary>
        [Fact]
        public void BarcodeOrdersTheMenuItemOfItsRecord()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck +
                "BarcodeEntry\nAsciiData 0 012345678905\nDialogOk\n" +
                "AsciiData 0 2.43\nPayment 1 Cash:Cash\n" +
                "SignOut\n");

            Assert.Contains("? Request NumericEntry: BarcodeEntry, EnterBarcode", printed);
            Assert.Contains("< BarcodeEntry: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("[printer Receipt Printer] Soda 2.25", printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"SubTotal\": 2.25,", posted);
            Assert.Contains("\"Due\": 0.00,", posted);
        }

        /// <summary>Types 102 and presses the SKU key: the fries are ordered, and 3.00 in cash closes the check.</summary>
        [Fact]
        public void SkuOrdersTheMenuItemOfThatNumber()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck +
                "AsciiData 0 102\nMenuItemSku\n" +
                "AsciiData 0 3.00\nPayment 1 Cash:Cash\n" +
                "SignOut\n");

            Assert.Contains("< MenuItemSku: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("[printer Receipt Printer] Fries 3.00", printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"SubTotal\": 3.00,", posted);
            Assert.Contains("\"Due\": 0.00,", posted);
        }

        /// <summary>
        /// Types 2 and presses the NLU key of group 1: the menu item whose number in that group is 2
        /// (the fries) is ordered, and 3.00 in cash closes the check.
        /// </summary>
        [Fact]
        public void NluOrdersTheMenuItemOfThatNumberInTheGroup()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck +
                "AsciiData 0 2\nOrderMenuItemByNLU 0 1\n" +
                "AsciiData 0 3.00\nPayment 1 Cash:Cash\n" +
                "SignOut\n");

            Assert.Contains("< OrderMenuItemByNLU: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("[printer Receipt Printer] Fries 3.00", printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"SubTotal\": 3.00,", posted);
            Assert.Contains("\"Due\": 0.00,", posted);
        }

        /// <summary>
        /// Order menu items by NLU of group 1 with nothing typed opens the group's list; the fries and the soda picked
        /// there are both ordered.
        /// </summary>
        [Fact]
        public void NluListOrdersEachMenuItemPicked()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + "OrderMenuItemsByNLU 0 1\nDialogOk 0 1,2\nTenderMedia 3\n");

            Assert.Contains("< OrderMenuItemsByNLU: OK", printed);
            Assert.Contains("\"SubTotal\": 5.25,", ShellSession.PostedChecks());
        }

        /// <summary>
        /// Fries ordered on main level 2 take their level 2 price (4.00), and after going back to
        /// level 1 their level 1 price (3.00); 7.00 in cash closes the check.
        /// </summary>
        [Fact]
        public void MainMenuLevelChoosesThePriceOfThatLevel()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck +
                "MainMenuLevel 2\nMenuItem 102\n" +
                "MainMenuLevel 1\nMenuItem 102\n" +
                "AsciiData 0 7.00\nPayment 1 Cash:Cash\n" +
                "SignOut\n");

            Assert.Contains("< MainMenuLevel: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains(
                "[printer Receipt Printer] Fries 4.00\n" +
                "[printer Receipt Printer] Fries 3.00\n",
                printed.Replace("\r\n", "\n"));
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"SubTotal\": 7.00,", posted);
            Assert.Contains("\"Due\": 0.00,", posted);
        }

        /// <summary>
        /// A burger on seat 1 and fries on seat 2; seat 2 is put in the seat filter (once: again is
        /// SEAT_ALREADY_ADDED), so seat 1 can't be chosen (FILTERED_SEAT) until the filter is cleared.
        /// </summary>
        [Fact]
        public void SeatFilterKeepsOtherSeatsOutUntilCleared()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck +
                "AsciiData 0 1\nSeatNumber\nMenuItem 101\n" +
                "AsciiData 0 2\nSeatNumber\nMenuItem 102\n" +
                "AsciiData 0 2\nAddToSeatFilter\n" +
                "AsciiData 0 2\nAddToSeatFilter\nDialogOk\n" +
                "AsciiData 0 1\nSeatNumber\nDialogOk\n" +
                "ClearSeatFilter\n" +
                "AsciiData 0 1\nSeatNumber\n" +
                "AsciiData 0 12.25\nPayment 1 Cash:Cash\n" +
                "SignOut\n");

            Assert.Contains("< AddToSeatFilter: OK", printed);
            Assert.Contains("< AddToSeatFilter: SEAT_ALREADY_ADDED", printed);
            Assert.Contains("? Request Error: FILTERED_SEAT", printed);
            Assert.Contains("< SeatNumber: FILTERED_SEAT", printed);
            Assert.Contains("< ClearSeatFilter: OK\n> AsciiData 0 1\n< AsciiData: OK\n> SeatNumber\n< SeatNumber: OK", printed.Replace("\r\n", "\n"));
            Assert.Contains("< Payment: OK", printed);
            Assert.Contains("\"Due\": 0.00,", ShellSession.PostedChecks());
        }

        /// <summary>
        /// Commands that read values a record holds even when the sample leaves them out: the seat filter page opens
        /// (the check's seats printed this session), the search by second name opens, and consumer
        /// pay with no options says no pay type is enabled.
        /// </summary>
        [Fact]
        public void SeatFilterNameSearchAndConsumerPayRunWithTheValuesLeftOut()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck +
                "MenuItem 101\nSeatFilter\nClose\nOrderMenuItemByName2\nDialogCancel\nDialogOk\nConsumerPay\nDialogOk\n");

            Assert.DoesNotContain("Request Exception", printed);
            Assert.Contains("< SeatFilter: OK", printed);
            Assert.Contains("? Request Search: ENTER_PLU", printed);
            Assert.Contains("? Request Error: NOTENABLEDINANYWAY", printed);
        }

        /// <summary>
        /// Menu item availability: the list shows the menu items, the fries (second row) are marked
        /// out of menu item and saved, which the check and posting service is told; ordering the
        /// fries is then refused.
        /// </summary>
        [Fact]
        public void ItemMarkedUnavailableIsRefused()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "MenuItemAvailability\n" +
                "@MenuItemList.FilteredList\n" +
                "@SelectedMenuItemIndex 1\nDialogOk\n" +
                "@OutOfMenuItem True\nDialogOk\n" +
                "DialogCancel\nDialogCancel\n" +
                "BeginCheck\nDialogOk\n" +
                "MenuItem 102\nDialogOk\n" +
                "MenuItem 101\n" +
                "AsciiData 0 9.25\nPayment 1 Cash:Cash\n" +
                "SignOut\n");

            Assert.Contains("< MenuItemAvailability: OK", printed);
            Assert.Contains("= stacked Operations.MenuItem.EditMenuItemAvailabilityLegacy", printed);
            Assert.Contains("[posting] MenuItemAvailability 1002 count 0 unavailable", printed);
            Assert.Contains("? Request Error: ItemOutOfMenuNowAvailable", printed);
            Assert.Contains("< MenuItem: ItemOutOfMenuNowAvailable", printed);
            Assert.Contains("< Payment: OK", printed);
            Assert.DoesNotContain("Fries", ShellSession.PostedChecks());
        }

        /// <summary>
        /// Sets the active kitchen theme: the themes of the revenue center are offered, the one
        /// chosen goes to the check and posting service and the kitchen displays.
        /// </summary>
        [Fact]
        public void ActiveKitchenThemeIsPostedAndSentToTheKitchen()
        {
            string printed = ShellSession.Run(
                ShellSession.SignIn +
                "SetActiveKitchenTheme\nAsciiData 0 1\nDialogOk\n" +
                "SignOut\n");

            Assert.Contains("? Request Selection: SelectKitchenTheme", printed);
            Assert.Contains("< SetActiveKitchenTheme: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("[kds] KdsThemeActivated 1", printed);
            string posted = ShellSession.PostingLog();
            Assert.Matches("MsgCGwUpdateActiveKitchenTheme\t[^\n]*\"mKitchenThemeID\":1,", posted);
        }

        /// <summary>
        /// The active kitchen theme set is still active at the next start: the check and posting service gives it
        /// back and the kitchen displays get it before anyone signs in.
        /// </summary>
        [Fact]
        public void ActiveKitchenThemeIsActiveAgainAtTheNextStart()
        {
            ShellSession.Run(ShellSession.SignIn + "SetActiveKitchenTheme\nAsciiData 0 1\nDialogOk\nSignOut\n");
            string printed = ShellSession.RunOnLastOutput(ShellSession.SignIn + "SignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("[kds] KdsThemeActivated 1", printed.Substring(0, printed.IndexOf("> AsciiData")));
        }

        /// <summary>
        /// Master group 1 orders the fries, its master item.
        /// </summary>
        [Fact]
        public void MasterGroupOrdersItsMenuItem()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + "MenuItemMasterGroup 1\nTenderMedia 3\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("[display] Fries          $3.00", printed);
        }

        /// <summary>
        /// The searches by second and third name list the hot dog by its second name (Frank) and its third (Wiener);
        /// picking it orders the hot dog, each time with its required cheese.
        /// </summary>
        [Fact]
        public void SecondAndThirdNameSearchesOrderTheItemOfThatName()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck +
                "OrderMenuItemByName2\n@Entries\n@SelectedEntry Entries 0\nDialogOk\nMenuItem 104\n" +
                "OrderMenuItemByName3\n@Entries\n@SelectedEntry Entries 0\nDialogOk\nMenuItem 104\nTenderMedia 3\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("= Entries: 111 - Frank", printed);
            Assert.Contains("= Entries: 111 - Wiener", printed);
            Assert.Equal(2, Regex.Matches(printed, "\nHot Dog 5.00").Count);
        }

        /// <summary>
        /// A main level typed past the levels there are (99) is refused as out of range, and the
        /// list of levels is offered instead.
        /// </summary>
        [Fact]
        public void MainMenuLevelTypedPastTheLevelsIsRefused()
        {
            string printed = ShellSession.Run(ShellSession.SignIn +
                "AsciiData 0 99\nMainMenuLevelNlu\nDialogOk\nDialogCancel\nSignOut\n");

            Assert.Contains("? Request Error: VALUE_OUT_OF_RANGE 0 9", printed);
            Assert.Contains("? Request Selection: SelectNLU", printed);
            Assert.Contains("< SignOut: OK", printed);
        }
    }
}
