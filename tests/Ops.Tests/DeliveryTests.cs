using System.IO;
using Xunit;

namespace Ops.Tests
{
    public class DeliveryTests
    {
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
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "DTOUpdateCustomerData 0 5550123;Ada;Lovelace;;;10115;Berlin;Main Street 1;;BE;DE",
                "OrderType 3",
                "BeginCheck",
                "DialogOk",
                "MenuItem 101",
                "AsciiData 0 9.25",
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
    }
}
