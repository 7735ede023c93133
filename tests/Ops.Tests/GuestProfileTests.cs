using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Ops.Tests
{
    public class GuestProfileTests
    {
        /// <summary>
        /// Opens the guest profile search, types a guest's phone and name into its fields and adds
        /// them as a new guest; on the details page the name is saved and an address added, then the
        /// order is placed for the guest on the check begun before, ordered and paid. The guest is
        /// kept by the customer information stand-in and the posted check carries them.
        /// </summary>
        [Fact]
        public void NewGuestIsKeptAndAttachedToTheirOrder()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "GuestProfileSearch",
                "@SearchViewModel.Criteria.Phone.Entry 5550123",
                "@SearchViewModel.Criteria.FirstName.Entry Ada",
                "@SearchViewModel.Criteria.LastName.Entry Lovelace",
                "@SearchViewModel.Results.NewCustomerCommand",
                "@ViewModel.SaveNameCommand",
                "@ViewModel.AddLocationCommand",
                "@ViewModel.SelectedLocation.Item.Address.AddressLine1 Main Street 1",
                "@ViewModel.SelectedLocation.Item.Address.City Berlin",
                "@ViewModel.SelectedLocation.SaveCommand",
                "@ViewModel.PlaceOrder",
                "MenuItem 101",
                "AsciiData 0 9.25",
                "Payment 1 Cash:Cash",
                "SignOut",
                ""));

            foreach (string command in new[] { "GuestProfileSearch", "touch", "MenuItem", "Payment", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("= stacked GuestProfile.Views.GuestProfileSearchUI", printed);
            Assert.Contains("= stacked GuestProfile.Views.GuestProfileDetailsUI", printed);

            string guests = File.ReadAllText(Path.Combine(ShellSession.Folder, "Output", "Guests.json"));
            Assert.Single(Regex.Matches(guests, "\"ProviderId\""));
            Assert.Contains("\"First\": \"Ada\"", guests);
            Assert.Contains("\"Last\": \"Lovelace\"", guests);
            Assert.Contains("\"PhoneNumber\": \"5550123\"", guests);
            Assert.Contains("\"AddressLine1\": \"Main Street 1\"", guests);

            string posted = ShellSession.PostedChecks();
            Assert.Single(Regex.Matches(posted, "\"CheckNumber\": 1,"));
            Assert.Contains("\"Due\": 0.00,", posted);
            Assert.Contains("<FirstName>Ada</FirstName>", posted);
            Assert.Contains("<LastName>Lovelace</LastName>", posted);
            Assert.Contains("<Phone>5550123</Phone>", posted);
            Assert.Contains("<City>Berlin</City>", posted);
        }
    }
}
