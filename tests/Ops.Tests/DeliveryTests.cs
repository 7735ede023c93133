using System.Text.RegularExpressions;
using Xunit;

namespace Ops.Tests
{
    public class DeliveryTests
    {
        /// <summary>
        /// Enters a guest on the delivery / take-out screen, begins a delivery order (order type 3)
        /// for them, orders an item and confirms the order; the order is selected on the screen and
        /// assigned to the courier (employee 2), who picks the check up and is paid in cash. Then a
        /// take-out order (order type 4) is made and paid for a second guest. The posted checks carry
        /// their order type, order method and guest, and the delivery check its courier.
        /// </summary>
        [Fact]
        public void DeliveryOrderForGuestIsAssignedToCourierAndPaid()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "DTOUpdateCustomerData 0 5550123;Ada;Lovelace;;;10115;Berlin;Main Street 1;;BE;DE",
                "BeginCheckByOrderType 3",
                "DialogOk",
                "MenuItem 101",
                "ConfirmOrder",
                "DTOCheckSelectionChanged 1",
                "AssignDeliveryEmployee",
                "DataGridRowSelected 0 2",
                "DialogOk",
                "SignOut",
                "AsciiData 0 2222",
                "SignIn",
                "PickUpCheckByNumber 0 1",
                "DialogOk",
                "AsciiData 0 9.25",
                "Payment 1 Cash:Cash",
                "DTOUpdateCustomerData 0 5550199;Alan;Turing;blue van;B-AT 42;;;;;;",
                "BeginCheckByOrderType 4",
                "DialogOk",
                "MenuItem 102",
                "AsciiData 0 5.00",
                "Payment 1 Cash:Cash",
                "DialogOk",
                "SignOut",
                ""));

            foreach (string command in new[] { "DTOUpdateCustomerData", "BeginCheckByOrderType", "ConfirmOrder", "DTOCheckSelectionChanged",
                "AssignDeliveryEmployee", "PickUpCheckByNumber", "Payment", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request Employee", printed);
            Assert.Contains("? Request AskYesNo: ORDER_CONF_PMT", printed);
            Assert.Contains("[posting] CheckAndPosting MsgCGwLogProductionStatus", printed);

            string posted = ShellSession.PostedChecks();
            Assert.Single(Regex.Matches(posted, "\"CheckNumber\": 1,"));
            Assert.Single(Regex.Matches(posted, "\"CheckNumber\": 2,"));
            Assert.Matches("\"EmployeeID\": 2,\\s+\"EmployeeObjNum\": \\d+,\\s+\"LastEmployeeID\": \\d+,\\s+\"TransferToEmployeeID\": \\d+,\\s+\"DeliveryEmployeeID\": 2,\\s+\"OrderTypeID\": 3,", posted);
            Assert.Contains("\"OrderTypeID\": 4,", posted);
            Assert.Contains("\"OrderMethodObjNum\": 1,", posted);
            Assert.Contains("\"OrderMethodObjNum\": 2,", posted);
            Assert.Contains("\"Payment\": 9.25,", posted);
            Assert.DoesNotContain("\"CheckCloseTime\": \"0001-01-01T00:00:00\"", posted);
            Assert.Contains("<FirstName>Ada</FirstName>", posted);
            Assert.Contains("<Phone>5550123</Phone>", posted);
            Assert.Contains("<AddressLine1>Main Street 1</AddressLine1>", posted);
            Assert.Contains("<City>Berlin</City>", posted);
            Assert.Contains("<LastName>Turing</LastName>", posted);
            Assert.Contains("<VehicleLicensePlate>B-AT 42</VehicleLicensePlate>", posted);
        }
    }
}
