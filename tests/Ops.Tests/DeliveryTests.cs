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
    }
}
