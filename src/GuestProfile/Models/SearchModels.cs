using Simphony.Customer.Data;

namespace Elmetor.Ops.GuestProfile.Models
{
    /// <summary>
    /// What a guest search looks for; fields left blank are not searched on.
    /// </summary>
    public class SearchCriteria
    {
        public string PhoneNumber { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Address { get; set; }

        public string EmailAddress { get; set; }

        /// <summary>
        /// True while every field is blank.
        /// </summary>
        public bool NotSpecified
        {
            get
            {
                return string.IsNullOrWhiteSpace(PhoneNumber)
                    && string.IsNullOrWhiteSpace(FirstName)
                    && string.IsNullOrWhiteSpace(LastName)
                    && string.IsNullOrWhiteSpace(Address)
                    && string.IsNullOrWhiteSpace(EmailAddress);
            }
        }
    }

    /// <summary>
    /// A guest found by a search, as listed in the search results.
    /// </summary>
    public class SearchResultPerson
    {
        public SearchResultPerson(PersonSummary personSummary)
        {
            PersonSummary = personSummary;
        }

        public PersonSummary PersonSummary { get; private set; }

        public string FirstName
        {
            get { return PersonSummary != null ? PersonSummary.FirstName : string.Empty; }
        }

        public string LastName
        {
            get { return PersonSummary != null ? PersonSummary.LastName : string.Empty; }
        }

        public string Phone
        {
            get { return PersonSummary != null ? PersonSummary.Phone : string.Empty; }
        }
    }
}
