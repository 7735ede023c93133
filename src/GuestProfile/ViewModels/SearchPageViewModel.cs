using System.Collections.ObjectModel;
using System.Linq;
using Elmetor.Ops.ConsumerPay.Utility;
using Elmetor.Ops.GuestProfile.Models;
using Elmetor.Ops.Operations;
using Simphony.Customer.Data;

namespace Elmetor.Ops.GuestProfile.ViewModels
{
    /// <summary>
    /// The guest search page: the search fields and the results, and what is done with a
    /// guest found (start an order) or with the fields (create a new guest).
    /// </summary>
    public class SearchViewModel : BaseViewModel
    {
        /// <summary>
        /// The guests of this workstation, shared by every search page.
        /// </summary>
        private static readonly ICustomerInformationProvider sProvider = new LocalCustomerInformationProvider();

        private readonly GuestProfileSearchOperation _operation;
        private bool _executeSearchEnabled;

        internal SearchViewModel(GuestProfileText text, GuestProfileSearchOperation operation)
        {
            _operation = operation;
            Text = text;
            Criteria = new SearchCriteriaViewModel(text, operation);
            Results = new SearchResultViewModel(text, operation);
            _executeSearchEnabled = !Criteria.SearchCriteria.NotSpecified;
            ExecuteSearchCommand = new RelayCommand(ExecuteSearch, () => ExecuteSearchEnabled);
        }

        public GuestProfileText Text { get; private set; }

        public SearchCriteriaViewModel Criteria { get; private set; }

        public SearchResultViewModel Results { get; private set; }

        public ICustomerInformationProvider CustomerInformationProvider
        {
            get { return sProvider; }
        }

        /// <summary>
        /// Search is allowed while at least one field is filled in.
        /// </summary>
        public bool ExecuteSearchEnabled
        {
            get { return _executeSearchEnabled; }
            set { SetProperty(ref _executeSearchEnabled, value); }
        }

        public RelayCommand ExecuteSearchCommand { get; private set; }

        /// <summary>
        /// Lists the guests kept that match the search fields; when none does, the description says so.
        /// </summary>
        public void ExecuteSearch()
        {
            SearchCriteria criteria = Criteria.SearchCriteria;
            Results.Customers = new ObservableCollection<SearchResultPerson>(CustomerInformationProvider
                .Search(null, criteria.PhoneNumber, criteria.FirstName, criteria.LastName, criteria.Address, criteria.EmailAddress)
                .Select(summary => new SearchResultPerson(summary)));
            if (Results.Customers.Count == 0)
            {
                Results.SearchResultDescription = Text.NoMatchingResultMessage;
            }
        }

        public void ShowOnScreenKeyboard()
        {
            KeyBoardManager.StartOnScreenKeyboard();
        }

        /// <summary>
        /// Starts an order (or fills the open one) for the guest found.
        /// </summary>
        public void StartOrderForSearchResultItem(SearchResultPerson person)
        {
            if (person == null || person.PersonSummary == null)
            {
                return;
            }
            PersonSummary summary = person.PersonSummary;
            PosCore.GuestProfile.Customer customer = new PosCore.GuestProfile.Customer
            {
                FirstName = summary.FirstName,
                LastName = summary.LastName,
                Phone = summary.Phone
            };
            Person details = summary.GetDetails();
            if (details != null && details.Locations.Count > 0 && details.Locations[0].Address != null)
            {
                Address address = details.Locations[0].Address;
                customer.AddressLine1 = address.AddressLine1;
                customer.AddressLine2 = address.AddressLine2;
                customer.City = address.City;
                customer.StateProvince = address.StateProvince;
                customer.PostalCode = address.PostalCode;
                customer.CountryRegion = address.CountryRegion;
            }
            if (details != null && details.Vehicles.Count > 0)
            {
                customer.VehicleDescription = details.Vehicles[0].Description;
                customer.VehicleLicensePlate = details.Vehicles[0].LicensePlate;
            }
            _operation.StartOrderForCustomer(customer);
        }

        /// <summary>
        /// Opens the details page for a new guest, filled in from the search fields.
        /// </summary>
        public void CreateNewCustomerFromSearchCriteria()
        {
            SearchCriteria criteria = Criteria.SearchCriteria;
            Person person = new Person();
            person.Name.First = criteria.FirstName;
            person.Name.Last = criteria.LastName;
            if (!string.IsNullOrWhiteSpace(criteria.PhoneNumber))
            {
                person.Phones.Add(new Phone { PhoneNumber = criteria.PhoneNumber });
            }
            if (!string.IsNullOrWhiteSpace(criteria.Address))
            {
                Location location = new Location();
                location.Address.AddressLine1 = criteria.Address;
                person.Locations.Add(location);
            }
            _operation.EditPersonDetails(new PersonSummary(person));
        }
    }
}
