using Elmetor.PosCore.GuestProfile;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Elmetor.Ops.DTO.ViewModels
{
    /// <summary>
    /// Binds one Customer, held in _customer, to the guest info view. Each setter writes straight
    /// into that Customer and raises events only when the text differs. Setters of required fields
    /// also raise the matching missing flag so bound indicators re-check.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class GuestInformationViewModel : INotifyPropertyChanged
    {
        // The customer to which we're connected
        private Customer _customer;
        public Customer Customer
        {
            get { return _customer.Clone(); } // for thread-safety capture an immutable copy.
        }

        // Bind the specific guest info view fields this view model supports.
        public String FirstName
        {
            get
            {
                return _customer.FirstName;
            }
            set
            {
                // String != compares text, so assigning the same text raises nothing. Null and
                // empty differ here: changing null to "" raises events even though the field still
                // counts as missing.
                if (value != _customer.FirstName)
                {
                    _customer.FirstName = value;
                    OnPropertyChanged("FirstName");
                    // Guest info may have changed from valid to invalid, so fire session updated to re-check
                    OnPropertyChanged("IsRequiredGuestInfoMissing");
                }
            }
        }
        public String LastName
        {
            get
            {
                return _customer.LastName;
            }
            set
            {
                if (value != _customer.LastName)
                {
                    _customer.LastName = value;
                    OnPropertyChanged("LastName");
                    // Guest info may have changed from valid to invalid, so fire session updated to re-check
                    OnPropertyChanged("IsRequiredGuestInfoMissing");
                }
            }
        }
        public String PhoneNumber
        {
            get
            {
                return _customer.Phone;
            }
            set
            {
                if (value != _customer.Phone)
                {
                    _customer.Phone = value;
                    OnPropertyChanged("PhoneNumber");
                    // Guest info may have changed from valid to invalid, so fire session updated to re-check
                    OnPropertyChanged("IsRequiredGuestInfoMissing");
                }
            }
        }

        public String VehicleDescription
        {
            get
            {
                return _customer.VehicleDescription;
            }
            set
            {
                if (value != _customer.VehicleDescription)
                {
                    _customer.VehicleDescription = value;
                    OnPropertyChanged("VehicleDescription");
                    // Guest info may have changed from valid to invalid, so fire session updated to re-check
                    OnPropertyChanged("IsRequiredVehicleInfoMissing");
                }
            }
        }

        public String VehiclePlate
        {
            get
            {
                return _customer.VehicleLicensePlate;
            }
            set
            {
                // The plate is not checked by IsRequiredVehicleInfoMissing, so no missing flag is
                // raised here.
                if (value != _customer.VehicleLicensePlate)
                {
                    _customer.VehicleLicensePlate = value;
                    OnPropertyChanged("VehiclePlate");
                }
            }
        }

        public String Address1
        {
            get
            {
                return _customer.AddressLine1;
            }
            set
            {
                if (value != _customer.AddressLine1)
                {
                    _customer.AddressLine1 = value;
                    OnPropertyChanged("Address1");
                    // Guest info may have changed from valid to invalid, so fire session updated to re-check
                    OnPropertyChanged("IsRequiredAddressInfoMissing");
                }
            }
        }

        public String Address2
        {
            get
            {
                return _customer.AddressLine2;
            }
            set
            {
                // Address2 is not a required field, so only its own name is raised.
                if (value != _customer.AddressLine2)
                {
                    _customer.AddressLine2 = value;
                    OnPropertyChanged("Address2");
                }
            }
        }

        public String City
        {
            get
            {
                return _customer.City;
            }
            set
            {
                if (value != _customer.City)
                {
                    _customer.City = value;
                    OnPropertyChanged("City");
                    // Guest info may have changed from valid to invalid, so fire session updated to re-check
                    OnPropertyChanged("IsRequiredAddressInfoMissing");
                }
            }
        }

        public String State
        {
            get
            {
                return _customer.StateProvince;
            }
            set
            {
                if (value != _customer.StateProvince)
                {
                    _customer.StateProvince = value;
                    OnPropertyChanged("State");
                    // Guest info may have changed from valid to invalid, so fire session updated to re-check
                    OnPropertyChanged("IsRequiredAddressInfoMissing");
                }
            }
        }

        public String PostalCode
        {
            get
            {
                return _customer.PostalCode;
            }
            set
            {
                if (value != _customer.PostalCode)
                {
                    _customer.PostalCode = value;
                    OnPropertyChanged("PostalCode");
                    // Guest info may have changed from valid to invalid, so fire session updated to re-check
                    OnPropertyChanged("IsRequiredAddressInfoMissing");
                }
            }
        }

        public String Country
        {
            get
            {
                return _customer.CountryRegion;
            }
            set
            {
                // Country is not checked by IsRequiredAddressInfoMissing, so no flag is raised.
                if (value != _customer.CountryRegion)
                {
                    _customer.CountryRegion = value;
                    OnPropertyChanged("Country");
                }
            }
        }

        // Convenience used to display guest information in menu's list view
        public bool IsRequiredGuestInfoMissing
        {
            get
            {
                // Whitespace-only text counts as present. Example: FirstName "Ann", LastName
                // "Lee", PhoneNumber "" gives true, while PhoneNumber " " gives false.
                if (String.IsNullOrEmpty(PhoneNumber) || String.IsNullOrEmpty(LastName) || String.IsNullOrEmpty(FirstName))
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsRequiredVehicleInfoMissing
        {
            get
            {
                if (String.IsNullOrEmpty(VehicleDescription))
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsRequiredAddressInfoMissing
        {
            get
            {
                // All four of Address1, PostalCode, State and City must be non-empty. Address2 and
                // Country are never checked.
                if (String.IsNullOrEmpty(Address1) || String.IsNullOrEmpty(PostalCode) || String.IsNullOrEmpty(State) || String.IsNullOrEmpty(City))
                {
                    return true;
                }
                return false;
            }
        }

        public GuestInformationViewModel()
        {
            // Start with an empty Customer so every getter can dereference _customer before
            // SetAllFields runs.
            _customer = new Customer();
        }

        // For the Ops state machine, if we proceed with an order then we should make sure our customer information is accurate
        internal void SetAllFields(Customer oc)
        {
            // A null customer, as when no check is selected, resets to a new empty Customer rather
            // than leaving _customer null for the getters to dereference.
            if (oc == null)
            {
                _customer = new Customer();
            }
            else
            {
                // Stores the result of Clone, not the caller's instance. The setters then write to
                // that stored object.
                _customer = oc.Clone();
            }

            // The setters were bypassed, so nothing has fired yet. Raise every field and flag so
            // bindings re-read the new customer.
            RaiseAllPropertiesChanged();
        }

        internal void ClearAllFields()
        {
            // Clears the current Customer in place rather than replacing it. The setters are
            // bypassed, so every change event is raised afterwards.
            if (_customer!=null)
            {
                _customer.ClearAllFields();
            }
            
            RaiseAllPropertiesChanged();
        }

        private void RaiseAllPropertiesChanged()
        {
            // Listeners receive each name separately. A property added to this class needs its
            // name added here too, or its binding will not refresh after a reset.
            OnPropertyChanged("FirstName");
            OnPropertyChanged("LastName");
            OnPropertyChanged("PhoneNumber");
            OnPropertyChanged("VehicleDescription");
            OnPropertyChanged("VehiclePlate");
            OnPropertyChanged("PostalCode");
            OnPropertyChanged("Address1");
            OnPropertyChanged("Address2");
            OnPropertyChanged("City");
            OnPropertyChanged("State"); 
            OnPropertyChanged("PostalCode");
            OnPropertyChanged("Country");
            OnPropertyChanged("AddressDescription"); // This signals that customer state changed to all controls bound to DTOContext
            OnPropertyChanged("IsRequiredGuestInfoMissing"); //this is for the Express
            OnPropertyChanged("IsRequiredVehicleInfoMissing"); //this is for the Express
            OnPropertyChanged("IsRequiredAddressInfoMissing"); //this is for the Express
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(String name)
        {
            // PropertyChanged is null while nothing is subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
