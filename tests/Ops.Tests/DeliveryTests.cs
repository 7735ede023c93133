using System.IO;
using Xunit;

namespace Ops.Tests
{
    public class DeliveryTests
    {
        // A guest entered on the delivery / take-out screen, the delivery order type chosen, a check begun and ordered on.
        private const string DeliveryOrderEntered = "DTOUpdateCustomerData 0 5550123;Ada;Lovelace;;;10115;Berlin;Main Street 1;;BE;DE\n" +
            "OrderType 3\nBeginCheck\nDialogOk\nMenuItem 101\nAsciiData 0 9.25\n";

        /// <summary>
        /// A guest is entered on the delivery / take-out screen. Beginning a check by order type and
        /// assigning a courier are refused by their AllowCommand (it returns Cancelled): each ends
        /// quietly, no check is begun and nothing is posted, and the session goes on.
        /// </summary>
        [Fact]
        public void RefusedDeliveryCommandsEndQuietly()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "DTOUpdateCustomerData 0 5550123;Ada;Lovelace;;;10115;Berlin;Main Street 1;;BE;DE",
                "BeginCheckByOrderType 3",
                "AssignDeliveryEmployee",
                "SignOut",
                ""));

            Assert.Contains("< DTOUpdateCustomerData: OK", printed);
            Assert.Contains("< BeginCheckByOrderType: NoMessage", printed);
            Assert.Contains("< AssignDeliveryEmployee: NoMessage", printed);
            Assert.Contains("< SignOut: OK", printed);
            Assert.DoesNotContain("? Request", printed.Substring(printed.IndexOf("> DTOUpdateCustomerData")));
            Assert.False(File.Exists(Path.Combine(ShellSession.Folder, "Output", "Checks.json")));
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
        /// A delivery order confirmed (left open) is selected on the delivery screen and set on route to delivery:
        /// the courier asked for (employee 2) is kept on the posted order.
        /// </summary>
        [Fact]
        public void CourierChosenForTheOrderOnRouteIsPosted()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + DeliveryOrderEntered + string.Join("\n",
                "ConfirmOrder",
                "DTOCheckSelectionChanged 1",
                "UpdateOrderStatus",
                "AsciiData 0 4",
                "DialogOk",
                "DataGridRowSelected 0 2",
                "DialogOk",
                "SignOut",
                ""));

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request Employee", printed);
            Assert.Contains("\"DeliveryEmployeeID\": 2,", ShellSession.PostedChecks());
        }
    }
}
