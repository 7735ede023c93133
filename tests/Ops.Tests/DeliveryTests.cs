using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Ops.Tests
{
    public class DeliveryTests
    {
        // A guest entered on the delivery / take-out screen, the delivery order type chosen, a check begun and ordered on.
        private const string DeliveryOrderEntered = "DTOUpdateCustomerData 0 5550123;Ada;Lovelace;;;10115;Berlin;Main Street 1;;BE;DE\n" +
            "OrderType 3\nBeginCheck\nDialogOk\nMenuItem 101\nAsciiData 0 9.25\n";

        // The order confirmed, selected on the delivery screen and set ready (the first entry of the status list), then
        // on route to delivery (the second entry from ready) with employee 2 as its courier.
        private const string OrderConfirmedAndOnRoute = "ConfirmOrder\nDTOCheckSelectionChanged 1\nUpdateOrderStatus\nAsciiData 0 1\nDialogOk\n" +
            "DTOCheckSelectionChanged 1\nUpdateOrderStatus\nAsciiData 0 2\nDialogOk\nDataGridRowSelected 0 2\nDialogOk\n";

        /// <summary>
        /// A guest is entered on the delivery / take-out screen. Assigning a courier is refused by its
        /// AllowCommand (it returns Cancelled): it ends quietly, no check is begun and nothing is posted,
        /// and the session goes on.
        /// </summary>
        [Fact]
        public void RefusedDeliveryCommandsEndQuietly()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "DTOUpdateCustomerData 0 5550123;Ada;Lovelace;;;10115;Berlin;Main Street 1;;BE;DE",
                "AssignDeliveryEmployee",
                "SignOut",
                ""));

            Assert.Contains("< DTOUpdateCustomerData: OK", printed);
            Assert.Contains("< AssignDeliveryEmployee: NoMessage", printed);
            Assert.Contains("< SignOut: OK", printed);
            Assert.DoesNotContain("? Request", printed.Substring(printed.IndexOf("> DTOUpdateCustomerData")));
            Assert.False(File.Exists(Path.Combine(ShellSession.Folder, "Output", "Checks.json")));
        }

        /// <summary>
        /// A guest entered on the delivery / take-out screen, then a check begun by order type 3 (delivery): the check
        /// is begun with that order type, and the order paid is posted as a delivery order for the guest.
        /// </summary>
        [Fact]
        public void CheckBegunByOrderTypeIsPostedWithIt()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "DTOUpdateCustomerData 0 5550123;Ada;Lovelace;;;10115;Berlin;Main Street 1;;BE;DE",
                "BeginCheckByOrderType 3", "DialogOk", "MenuItem 101", "AsciiData 0 9.25",
                "Payment 1 Cash:Cash", "DialogOk", "SignOut", ""));

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("< BeginCheckByOrderType: OK", printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"OrderTypeID\": 3,", posted);
            Assert.Contains("<FirstName>Ada</FirstName>", posted);
        }

        /// <summary>
        /// A guest entered on the delivery / take-out screen, the delivery order type chosen, then a check begun:
        /// the guest goes onto the check, and the order paid (confirming it) is posted as a delivery order for them.
        /// </summary>
        [Fact]
        public void DeliveryOrderIsPostedForTheGuestEntered()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + DeliveryOrderEntered + string.Join("\n",
                "Payment 1 Cash:Cash",
                "DialogOk",
                "SignOut",
                ""));

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request AskYesNo: ORDER_CONF_PMT", printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"OrderTypeID\": 3,", posted);
            Assert.Contains("<FirstName>Ada</FirstName>", posted);
            Assert.Contains("<Phone>5550123</Phone>", posted);
        }

        /// <summary>
        /// A delivery order confirmed (left open) is selected on the delivery screen, set ready, then on route to
        /// delivery: the courier asked for (employee 2) is kept on the posted order.
        /// </summary>
        [Fact]
        public void CourierChosenForTheOrderOnRouteIsPosted()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + DeliveryOrderEntered + OrderConfirmedAndOnRoute + "SignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request Employee", printed);
            Assert.Contains("\"DeliveryEmployeeID\": 2,", ShellSession.PostedChecks());
        }

        /// <summary>
        /// A confirmed delivery order set ready (the first entry of the status list) is posted with that status (10),
        /// and at the next start the service hands it back with it: the next change (on route to delivery, the
        /// second entry from ready) is journaled from ready.
        /// </summary>
        [Fact]
        public void OrderStatusSetIsPostedAndIsWhereTheNextChangeStarts()
        {
            ShellSession.Run(ShellSession.SignIn + DeliveryOrderEntered +
                "ConfirmOrder\nDTOCheckSelectionChanged 1\nUpdateOrderStatus\nAsciiData 0 1\nDialogOk\nSignOut\n");
            Assert.Contains("\"OrderStatusID\": 10,", ShellSession.PostedChecks());

            string printed = ShellSession.RunOnLastOutput(ShellSession.SignIn +
                "DTOCheckSelectionChanged 1\nUpdateOrderStatus\nAsciiData 0 2\nDialogOk\nDataGridRowSelected 0 2\nDialogOk\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("LogOrderStatusChangeJournal | OrderReady | OnRouteToDelivery", printed);
        }

        /// <summary>
        /// A confirmed delivery order set on route to delivery (past ready) and picked up is cancelled as a delivery
        /// order (asked as a cancel of the order, posted as a cancelled order), not by the plain transaction cancel.
        /// </summary>
        [Fact]
        public void OrderOnRouteIsCancelledAsADeliveryOrder()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + DeliveryOrderEntered + OrderConfirmedAndOnRoute +
                "PickUpCheckByNumber 0 1\nDialogOk\nCancelOrder\nDialogOk\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            string cancel = printed.Substring(printed.IndexOf("> CancelOrder"));
            Assert.Contains("? Request AskYesNo: CancelOrder", cancel);
            Assert.Contains("[posting] PostCancelOrderAndWriteCheck 9.25 check 1", cancel);
            Assert.DoesNotContain("PostTransCancelAndWriteCheck", cancel);
        }

        /// <summary>
        /// A confirmed delivery order set ready, then delivered and not paid (the fourth entry from ready): the delivery
        /// time is asked from the time quoted at confirmation, and the status is posted with that time.
        /// </summary>
        [Fact]
        public void OrderDeliveredIsAskedItsDeliveryTime()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + DeliveryOrderEntered +
                "ConfirmOrder\nDTOCheckSelectionChanged 1\nUpdateOrderStatus\nAsciiData 0 1\nDialogOk\n" +
                "DTOCheckSelectionChanged 1\nUpdateOrderStatus\nAsciiData 0 4\nDialogOk\nDialogOk\nDialogOk\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request DateTimeRequest: ChangeDeliveryDateTime", printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"OrderStatusID\": 50,", posted);
            Assert.DoesNotContain("\"ActualDeliveryDateTime\": \"0001-01-01", posted);
        }

        /// <summary>
        /// A confirmed delivery order set ready, then dispatched (the first entry from ready): no delivery failure reason
        /// is asked; a delivery failure (the third entry from ready) is asked its reason.
        /// </summary>
        [Fact]
        public void ADispatchedOrderIsNotAskedADeliveryFailureReason()
        {
            string ready = "ConfirmOrder\nDTOCheckSelectionChanged 1\nUpdateOrderStatus\nAsciiData 0 1\nDialogOk\n";
            string printed = ShellSession.Run(ShellSession.SignIn + DeliveryOrderEntered + ready +
                "DTOCheckSelectionChanged 1\nUpdateOrderStatus\nAsciiData 0 1\nDialogOk\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("LogOrderStatusChangeJournal | OrderReady | Dispatched", printed);
            Assert.DoesNotContain("NumericSelectReason", printed);

            printed = ShellSession.Run(ShellSession.SignIn + DeliveryOrderEntered + ready +
                "DTOCheckSelectionChanged 1\nUpdateOrderStatus\nAsciiData 0 3\nDialogOk\nDialogOk\nDialogOk\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request Selection: NumericSelectReason", printed);
            Assert.Contains("LogOrderStatusChangeJournal | OrderReady | OrderDeliveryFailure", printed);
        }

        /// <summary>
        /// A confirmed delivery order set on route to the office (the third entry of the status list, a status past the
        /// order type's threshold) and picked up is refused a change to take-out.
        /// </summary>
        [Fact]
        public void OrderPastTheThresholdKeepsItsOrderType()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + DeliveryOrderEntered + string.Join("\n",
                "ConfirmOrder", "DTOCheckSelectionChanged 1", "UpdateOrderStatus", "AsciiData 0 3", "DialogOk",
                "PickUpCheckByNumber 0 1", "DialogOk", "OrderType 2", "DialogOk", ""));

            Assert.Contains("? Request Error: CannotChangeOrderType OrderOnRouteToOffice", printed);
            Assert.Contains("< OrderType: NoMessage", printed);
        }

        /// <summary>
        /// A delivery order set ready, on route with courier 2, then on route to the office, and paid in full by the
        /// courier: it is checked in (110), not set back to prepared.
        /// </summary>
        [Fact]
        public void OrderBroughtBackAndPaidIsCheckedIn()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "DTOUpdateCustomerData 0 5557788;Grace;Hopper;;;20500;Arlington;12 Navy Yard Rd;Apt 3;VA;US",
                "OrderType 3", "BeginCheck", "DialogOk", "MenuItem 103", "MenuItem 101", "") + OrderConfirmedAndOnRoute + string.Join("\n",
                "DTOCheckSelectionChanged 1", "UpdateOrderStatus", "AsciiData 0 1", "DialogOk", "SignOut",
                "AsciiData 0 2222", "SignIn", "PickUpCheckByNumber 0 1", "DialogOk", "AsciiData 0 20.00", "Payment 1 Cash:Cash", "SignOut", ""));

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("LogOrderStatusChangeJournal | OnRouteToDelivery | OrderOnRouteToOffice", printed);
            Assert.Contains("Change due 8.32", printed);
            Assert.Contains("\"OrderStatusID\": 110,", ShellSession.PostedChecks());
        }

        /// <summary>
        /// A delivery order on route to delivery with courier 2 and paid in full by the courier (delivered and paid, not
        /// checked in) stays on the delivery screen: it is checked in there (the fifth entry of the status list).
        /// </summary>
        [Fact]
        public void OrderPaidOnRouteIsCheckedInOnTheDeliveryScreen()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + DeliveryOrderEntered + OrderConfirmedAndOnRoute + string.Join("\n",
                "SignOut", "AsciiData 0 2222", "SignIn", "PickUpCheckByNumber 0 1", "DialogOk", "AsciiData 0 20.00", "Payment 1 Cash:Cash",
                "SignOut", "AsciiData 0 1111", "SignIn", "DTOCheckSelectionChanged 1", "UpdateOrderStatus", "AsciiData 0 5", "DialogOk", "SignOut", ""));

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("LogOrderStatusChangeJournal | OrderFilledAndPaidAndNotCheckedIn | OrderFilledAndPaidAndCheckedIn", printed);
            Assert.Contains("\"OrderStatusID\": 110,", ShellSession.PostedChecks());
        }

        /// <summary>
        /// A take-out order confirmed, picked up and changed to delivery: it is quoted the order method's default
        /// delivery time (30 minutes after its pickup).
        /// </summary>
        [Fact]
        public void TakeOutChangedToDeliveryIsQuotedTheDefaultTime()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "DTOUpdateCustomerData 0 5557788;Grace;Hopper;;;20500;Arlington;12 Navy Yard Rd;Apt 3;VA;US",
                "OrderType 4", "BeginCheck", "DialogOk", "MenuItem 102", "ConfirmOrder",
                "PickUpCheckByNumber 0 1", "DialogOk", "OrderType 3", "DialogOk", "ConfirmOrder", "SignOut", ""));

            Assert.Contains("< OrderType: OK", printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"OrderTypeID\": 3,", posted);
            Assert.Contains("\"DeliveryQuoteTime\": 30,", posted);
            DateTimeOffset pickup = DateTimeOffset.Parse(Regex.Match(posted, "\"QuotedPickupDateTime\": \"([^\"]+)\"").Groups[1].Value);
            DateTimeOffset delivery = DateTimeOffset.Parse(Regex.Match(posted, "\"QuotedDeliveryDateTime\": \"([^\"]+)\"").Groups[1].Value);
            Assert.InRange((delivery - pickup).TotalMinutes, 29, 31);
        }

        /// <summary>
        /// Two delivery orders confirmed are ticked in the delivery dispatch list and set ready together (the first
        /// entry of the status list): both are posted with that status (10).
        /// </summary>
        [Fact]
        public void OrdersTickedForDispatchAreSetReadyTogether()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + DeliveryOrderEntered + "ConfirmOrder\n" + DeliveryOrderEntered +
                "ConfirmOrder\nDTODeliveryCheckSelected 1\nDTODeliveryCheckSelected 2\nUpdateMultipleDeliveryOrderStatus\nAsciiData 0 1\nDialogOk\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Equal(2, Regex.Matches(ShellSession.PostedChecks(), "\"OrderStatusID\": 10,").Count);
        }

        /// <summary>
        /// A delivery order on route to delivery with courier 2 is set delivered and paid, not checked in (the fourth entry
        /// of the status list), and the confirmation is answered no: no status is posted and the order stays on route.
        /// </summary>
        [Fact]
        public void DeclinedNotCheckedInPostsNoStatus()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + DeliveryOrderEntered + OrderConfirmedAndOnRoute + string.Join("\n",
                "DTOCheckSelectionChanged 1", "UpdateOrderStatus", "AsciiData 0 4", "DialogOk", "DialogCancel", "SignOut", ""));

            Assert.Contains("? Request AskYesNo: ConfirmNotCheckedIn", printed);
            Assert.DoesNotContain("LogOrderStatusChangeJournal | OnRouteToDelivery |", printed);
            Assert.Contains("\"OrderStatusID\": 40,", ShellSession.PostedChecks());
        }
    }
}
