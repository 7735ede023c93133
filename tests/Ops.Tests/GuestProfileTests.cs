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

        /// <summary>
        /// Adds a guest from the search page, then searches the guests kept by phone and by last name
        /// (each finds the guest) and places the order for the guest found on the check begun before; the posted check
        /// carries the stored guest.
        /// </summary>
        [Fact]
        public void StoredGuestIsFoundByPhoneAndLastNameAndOrderedFor()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "GuestProfileSearch",
                "@SearchViewModel.Criteria.Phone.Entry 5550123",
                "@SearchViewModel.Criteria.FirstName.Entry Ada",
                "@SearchViewModel.Criteria.LastName.Entry Lovelace",
                "@SearchViewModel.Results.NewCustomerCommand",
                "@ViewModel.SaveNameCommand",
                "@ViewModel.CloseForm",
                "@SearchViewModel.Criteria.FirstName.Entry",
                "@SearchViewModel.Criteria.LastName.Entry",
                "@SearchViewModel.ExecuteSearchCommand",
                "@SearchViewModel.Results.Customers.Count",
                "@SearchViewModel.Criteria.Phone.Entry",
                "@SearchViewModel.Criteria.LastName.Entry Lovelace",
                "@SearchViewModel.ExecuteSearchCommand",
                "@SearchViewModel.Results.Customers.Count",
                "@SearchViewModel.Results.NewOrderCommand Customers 0",
                "MenuItem 101",
                "AsciiData 0 9.25",
                "Payment 1 Cash:Cash",
                "SignOut",
                ""));

            ShellSession.AssertAllSucceeded(printed);
            Assert.Equal(2, Regex.Matches(printed, "= SearchViewModel.Results.Customers.Count: 1").Count);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("<FirstName>Ada</FirstName>", posted);
            Assert.Contains("<LastName>Lovelace</LastName>", posted);
            Assert.Contains("<Phone>5550123</Phone>", posted);
        }

        /// <summary>
        /// A search that matches none of the guests kept lists nobody and shows the no-match
        /// description.
        /// </summary>
        [Fact]
        public void SearchMatchingNobodyShowsItsDescription()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "GuestProfileSearch",
                "@SearchViewModel.Criteria.LastName.Entry Babbage",
                "@SearchViewModel.ExecuteSearchCommand",
                "@SearchViewModel.Results.Customers.Count",
                "@SearchViewModel.Results.SearchResultDescription",
                "Close",
                "SignOut",
                ""));

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("= SearchViewModel.Results.Customers.Count: 0", printed);
            Assert.Contains("= SearchViewModel.Results.SearchResultDescription: NoMatchingResultMessage", printed);
        }
    }
}
