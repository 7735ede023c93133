// Stand-in for the POS core guest profile library: the customer of a delivery / take-out check.
using System;

namespace Elmetor.PosCore.GuestProfile
{
    [Serializable]
    public class Customer
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string StateProvince { get; set; }
        public string PostalCode { get; set; }
        public string CountryRegion { get; set; }
        public string VehicleDescription { get; set; }
        public string VehicleLicensePlate { get; set; }

        public Customer Clone()
        {
            return (Customer)MemberwiseClone();
        }

        public void ClearAllFields()
        {
            FirstName = LastName = Phone = AddressLine1 = AddressLine2 = City = StateProvince = PostalCode = CountryRegion = VehicleDescription = VehicleLicensePlate = null;
        }
    }
}
