/*
 * Backs the guest details screen for one person. It builds a row view model for each of the
 * person's locations, phones and vehicles, tracks the selected row in each list, and saves changes
 * through the customer information provider, replacing Person with whatever the provider's Set
 * returns. A single EditingAnItem flag acts as a mode switch: expanding a row, adding an item or
 * editing the name sets it, which disables the add, close, order and edit-name commands and every
 * row except the one being edited. Placing an order copies the name and the selected phone,
 * vehicle and location into a new Customer, closes the operation and passes that customer to the
 * operation's order callback.
 */
using Elmetor.Ops.GuestProfile.Models;
using Elmetor.Ops.Operations;
using Elmetor.PosCore.GuestProfile;
using Simphony.Customer;
using Simphony.Customer.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Elmetor.Ops.GuestProfile.ViewModels
{
    public class DetailsViewModel : BaseViewModel
    {
        private GuestProfileDetailsOperation _operation;

        /// <summary>
        /// Order matters here. The three lists must exist before UpdateCanAddStatus counts them,
        /// and OnEditName runs near the end, so a person without a provider id opens straight into
        /// name editing. The first item of each non-empty list becomes the selection. The final
        /// RaiseCanExecuteChangedEvents makes the commands re-query their state even when
        /// EditingAnItem never changed.
        /// </summary>
        internal DetailsViewModel(GuestProfileText text, 
                                  GuestProfileDetailsOperation operation,
                                  Person person,
                                  ICustomerInformationProvider provider)
        {
            _provider = provider;
            _operation = operation;
            Text = text;
            Person = person;
            
            AddLocationCommand          = new RelayCommand(OnAddLocation, ()=> { return !EditingAnItem; });
            AddPhoneCommand             = new RelayCommand( OnAddPhone, () => { return !EditingAnItem; } );
            AddVehicleCommand           = new RelayCommand(OnAddVehicle, () => { return !EditingAnItem; });
            CloseForm                   = new RelayCommand( OnCloseForm, () => { return !EditingAnItem; } );
            PlaceOrder                  = new RelayCommand( OnPlaceOrder, () => { return !EditingAnItem; } );
            EditNameCommand             = new RelayCommand( OnEditName, () => { return !EditingAnItem; } );
            // Unlike the other commands, Save Name is not gated on EditingAnItem, because its
            // condition reads SaveNameCommandEnabled, whose getter returns true; this keeps it
            // usable while the name is in edit mode.
            SaveNameCommand             = new RelayCommand( OnSaveName, () => { return SaveNameCommandEnabled; } );

            LocationList                = new ObservableCollection<LocationViewModel>();
            foreach ( global::Simphony.Customer.Data.Location location in person.Locations )
            {
                _locationList.Add( new LocationViewModel( location, Text, this ) );
            }
            if ( _locationList.Count > 0 )
            {
                SelectedLocation         = _locationList[0];
            }

            PhoneList                   = new ObservableCollection<PhoneViewModel>();
            foreach (global::Simphony.Customer.Data.Phone phone in person.Phones)
            {
                _phoneList.Add(new PhoneViewModel(phone, Text, this));
            }
            if (_phoneList.Count > 0)
            {
                SelectedPhone            = _phoneList[0];
            }

            VehicleList                 = new ObservableCollection<VehicleViewModel>();
            foreach (global::Simphony.Customer.Data.Vehicle vehicle in person.Vehicles)
            {
                _vehicleList.Add(new VehicleViewModel(vehicle, Text, this));
            }
            if (_vehicleList.Count > 0)
            {
                SelectedVehicle          = _vehicleList[0];
            }

            UpdateCanAddStatus();

            if (IsNewCustomer)
            {
                OnEditName();
            }

            RaiseCanExecuteChangedEvents();
        }

        /// <summary>
        /// Adding is allowed while a list is shorter than the provider's limit. For example, with
        /// AddressCount 2 and two locations, CanAddLocation is false. A limit of 0 never allows
        /// adding, which matches the Supports* property being false.
        /// </summary>
        private void UpdateCanAddStatus()
        {
            CanAddLocation               = LocationList.Count < Provider.Metadata.AddressCount;
            CanAddPhone                  = PhoneList.Count    < Provider.Metadata.PhoneCount;
            CanAddVehicle                = VehicleList.Count  < Provider.Metadata.VehicleCount;
        }

        /// <summary>
        /// Called by a row before it stores its new IsExpanded. On expand, only the row that is the
        /// very same object as detailItemViewModel stays enabled; the as-casts yield null for the
        /// other two types, so every row in those lists is disabled. On collapse, the mode flag
        /// clears and every row in all three lists is re-enabled.
        /// </summary>
        internal void ExpandedDetailItem<T>( bool isExpanded, DetailItemViewModel<T> detailItemViewModel )
        {
            EditingAnItem                = isExpanded;
            if ( isExpanded )
            {
                foreach ( LocationViewModel locationVm in _locationList )
                {
                    // The cast to object forces a reference comparison, so two rows that wrap
                    // equal data are still told apart.
                    locationVm.IsEnabled = ( (object)locationVm == detailItemViewModel as LocationViewModel );
                }
                foreach ( PhoneViewModel phoneVm in _phoneList )
                {
                    phoneVm.IsEnabled    = ( (object)phoneVm == detailItemViewModel as PhoneViewModel );
                }
                foreach ( VehicleViewModel vehicleVm in _vehicleList )
                {
                    vehicleVm.IsEnabled  = ( (object)vehicleVm == detailItemViewModel as VehicleViewModel );
                }
            }
            else
            {
                foreach ( LocationViewModel locationVm in _locationList )
                {
                    locationVm.IsEnabled = true;
                }
                foreach ( PhoneViewModel phoneVm in _phoneList )
                {
                    phoneVm.IsEnabled    = true;
                }
                foreach ( VehicleViewModel vehicleVm in _vehicleList )
                {
                    vehicleVm.IsEnabled  = true;
                }
            }
        }

        private OpsContext OpsContext
        {
            get { return _operation.OpsContext; }
        }

        private OpsProcessor OpsProcessor
        {
            get { return _operation.OpsProcessor; }
        }

        // Model - Provider
        private ICustomerInformationProvider _provider;
        /// <summary>
        /// Supplies the per-type limits in Metadata and persists the person through Set.
        /// </summary>
        internal  ICustomerInformationProvider     Provider
        {
            get => _provider;
            private set => _provider = value;
        }

        // Model - Text
        public GuestProfileText     Text         { get; set;}

        // Model - Person
        public Person               Person       { get; private set;}

        // Name
        public string               AddEditGuestPageTitle
        {
            get
            {
                if (IsNewCustomer)
                {
                    return Text.AddGuest;
                }
                else
                {
                    return Text.ViewDetail;
                }
            }
        }
        /// <summary>
        /// A person the provider has not stored yet has no ProviderId; this choice drives the page
        /// title and the automatic name-edit mode in the constructor.
        /// </summary>
        public bool                 IsNewCustomer
        {
            get => string.IsNullOrEmpty(Person.ProviderId);
        }

        /// <summary>
        /// The label depends on whether the operation's context has an active check.
        /// </summary>
        public string OrderButtonText
        {
            get
            {
                return OpsContext.CheckActive ? Text.AddToOrder : Text.NewOrder;
            }
        }

        // Editing Status
        private bool                _editingAnItem;
        /// <summary>
        /// Mode flag shared with every row. Nearly all commands here are gated on it, so a change
        /// re-evaluates the can-execute state of all seven commands.
        /// </summary>
        public bool                 EditingAnItem
        {
            get { return _editingAnItem; }
            set
            {
                // Setting the same value again, as OnExpandItem followed by a row's expand would,
                // raises neither the property change nor the command events a second time.
                if ( _editingAnItem != value )
                {
                    SetProperty(ref _editingAnItem, value,      "EditingAnItem" );

                    RaiseCanExecuteChangedEvents();
                }
            }
        }

        private void RaiseCanExecuteChangedEvents()
        {
            AddLocationCommand.RaiseCanExecuteChanged();
            AddPhoneCommand.RaiseCanExecuteChanged();
            AddVehicleCommand.RaiseCanExecuteChanged();
            CloseForm.RaiseCanExecuteChanged();
            PlaceOrder.RaiseCanExecuteChanged();
            EditNameCommand.RaiseCanExecuteChanged();
            SaveNameCommand.RaiseCanExecuteChanged();
        }

        // Edit Status
        private bool                _editNameEnabled;
        public bool                 EditNameEnabled
        {
            get => _editNameEnabled;
            set => SetProperty(ref _editNameEnabled, value,      "EditNameEnabled" );
        }

        // Person Properties - Locations
        private ObservableCollection<LocationViewModel>     _locationList;
        public ObservableCollection<LocationViewModel>      LocationList
        {
            get => _locationList;
            private set => _locationList = value;
        }
        private LocationViewModel   _selectedLocation;
        /// <summary>
        /// Keeps the rows' IsSelected flags in step: the old row is cleared before the field
        /// changes and the new row is marked after it, so through this setter at most one location
        /// row reports itself selected. Assigning null clears the selection.
        /// </summary>
        public LocationViewModel    SelectedLocation
        {
            get => _selectedLocation;
            set
            {
                if ( (object)_selectedLocation != (object)value )
                {
                    if ( (object)_selectedLocation != null )
                    {
                        _selectedLocation.IsSelected = false;
                    }
                    SetProperty(ref _selectedLocation, value, "SelectedLocation" );
                    if ( (object)_selectedLocation != null)
                    {
                        _selectedLocation.IsSelected = true;
                    }
                }
            }
        }
        /// <summary>
        /// The record is added only if it is not already in the person, so saving an existing row
        /// again does not duplicate it. The person returned by the provider then replaces the
        /// current one.
        /// </summary>
        internal void SaveLocation(LocationViewModel vm)
        {
            if ( ! Person.Locations.Contains( vm.Item ) )
            {
                Person.Locations.Add( vm.Item );
            }
            Person = Provider.Set( null, Person );
        }
        /// <summary>
        /// Stores the person first, then drops the row and recomputes the add flags, so a freed
        /// slot allows adding again.
        /// </summary>
        internal void DeleteLocation(LocationViewModel item)
        {
            Person              = Provider.Set( null, Person );
            _locationList.Remove( item );

            UpdateCanAddStatus();
        }

        // Person Properties - Phone Numbers
        private ObservableCollection<PhoneViewModel>        _phoneList;
        public ObservableCollection<PhoneViewModel>         PhoneList
        {
            get => _phoneList;
            private set => _phoneList = value;
        }
        private PhoneViewModel      _selectedPhone;
        /// <summary>
        /// Same selection bookkeeping as SelectedLocation; OnPlaceOrder copies the selected phone's
        /// number.
        /// </summary>
        public PhoneViewModel       SelectedPhone
        {
            get => _selectedPhone;
            set
            {
                if ( (object)_selectedPhone != (object)value )
                {
                    if ( (object)_selectedPhone != null )
                    {
                        _selectedPhone.IsSelected = false;
                    }
                    SetProperty(ref _selectedPhone, value, "SelectedPhone" );
                    if ( (object)_selectedPhone != null)
                    {
                        _selectedPhone.IsSelected = true;
                    }
                }
            }
        }
        /// <summary>
        /// Same flow as SaveLocation, applied to Person.Phones.
        /// </summary>
        internal void SavePhone(PhoneViewModel vm)
        {
            if ( ! Person.Phones.Contains( vm.Item ) )
            {
                Person.Phones.Add( vm.Item );
            }
            Person = Provider.Set( null, Person );
        }
        /// <summary>
        /// Same order as DeleteLocation: store the person, remove the row, recompute CanAddPhone.
        /// </summary>
        internal void DeletePhone(PhoneViewModel item)
        {
            Person              = Provider.Set( null, Person );
            _phoneList.Remove( item );

            UpdateCanAddStatus();
        }

        // Person Properties - Vehicles
        private ObservableCollection<VehicleViewModel>      _vehicleList;
        public ObservableCollection<VehicleViewModel>       VehicleList
        {
            get => _vehicleList;
            private set => _vehicleList = value;
        }
        private VehicleViewModel    _selectedVehicle;
        /// <summary>
        /// Same selection bookkeeping as SelectedLocation; OnPlaceOrder copies the selected
        /// vehicle's description and plate.
        /// </summary>
        public VehicleViewModel     SelectedVehicle
        {
            get => _selectedVehicle;
            set
            {
                if ( (object)_selectedVehicle != (object)value )
                {
                    if ( (object)_selectedVehicle != null )
                    {
                        _selectedVehicle.IsSelected = false;
                    }
                    SetProperty(ref _selectedVehicle, value, "SelectedVehicle" );
                    if ( (object)_selectedVehicle != null)
                    {
                        _selectedVehicle.IsSelected = true;
                    }
                }
            }
        }
        /// <summary>
        /// Only the row list and the add flags change; the provider is not called.
        /// </summary>
        internal void DeleteVehicle(VehicleViewModel item)
        {
            _vehicleList.Remove( item );

            UpdateCanAddStatus();
        }

        // Supported Items
        public bool   SupportsLocations
        {
            // A limit of zero means the provider accepts no items of this kind.
            get { return (Provider.Metadata.AddressCount > 0); }
        }
        public bool   SupportsPhones
        {
            get { return (Provider.Metadata.PhoneCount > 0); }
        }
        public bool   SupportsVehicles
        {
            get { return (Provider.Metadata.VehicleCount > 0); }
        }

        // Add New Items
        private bool                _canAddLocation;
        public bool                 CanAddLocation
        {
            get => _canAddLocation;
            set => SetProperty(ref _canAddLocation, value,      "CanAddLocation" );
        }

        private bool                _canAddPhone;
        public bool                 CanAddPhone
        {
            get => _canAddPhone;
            set => SetProperty(ref _canAddPhone, value,      "CanAddPhone" );
        }

        private bool                _canAddVehicle;
        public bool                 CanAddVehicle
        {
            get => _canAddVehicle;
            set => SetProperty(ref _canAddVehicle, value,      "CanAddVehicle" );
        }

        // Commands
        public RelayCommand PlaceOrder { get; set; }
        /// <summary>
        /// The name is always copied. Phone, vehicle and address fields are copied only for lists
        /// that have a selection, so a null selection leaves those Customer fields at their
        /// defaults. The operation is closed before the callback runs; if no callback is set, the
        /// form still closes and nothing further happens.
        /// </summary>
        private void OnPlaceOrder()
        {
            try
            {
                Customer   newCustomer     = new Customer();

                newCustomer.FirstName      = Person.Name.First;
                newCustomer.LastName       = Person.Name.Last;

                if (SelectedPhone != null)
                {
                    newCustomer.Phone      = SelectedPhone.Item.PhoneNumber;
                }
                if (SelectedVehicle != null)
                {
                    newCustomer.VehicleDescription   = SelectedVehicle.Item.Description;
                    newCustomer.VehicleLicensePlate  = SelectedVehicle.Item.LicensePlate;
                }
                if (SelectedLocation != null)
                {
                    newCustomer.AddressLine1   = SelectedLocation.Item.Address.AddressLine1;
                    newCustomer.AddressLine2   = SelectedLocation.Item.Address.AddressLine2;
                    newCustomer.City           = SelectedLocation.Item.Address.City;
                    newCustomer.StateProvince  = SelectedLocation.Item.Address.StateProvince;
                    newCustomer.PostalCode     = SelectedLocation.Item.Address.PostalCode;
                    newCustomer.CountryRegion  = SelectedLocation.Item.Address.CountryRegion;
                }

                _operation.Close();

                _operation.StartOrderForCustomer?.Invoke(newCustomer);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Called from a row's expand command; it only enters edit mode, and ExpandedDetailItem
        /// decides which row stays enabled when a row's IsExpanded changes.
        /// </summary>
        internal void OnExpandItem()
        {
            EditingAnItem        = true;
        }

        // Commands - Edit Name
        public RelayCommand EditNameCommand { get; set;}
        /// <summary>
        /// Enters edit mode, which disables the other gated commands, and unlocks the name fields;
        /// OnSaveName reverses both.
        /// </summary>
        private void OnEditName()
        {
            EditingAnItem        = true;
            EditNameEnabled      = true;
        }

        // Commands - Save Name
        public RelayCommand SaveNameCommand { get; set;}
        /// <summary>
        /// Stores the person with the edited name and leaves edit mode; the EditingAnItem change
        /// triggers the can-execute refresh.
        /// </summary>
        private void OnSaveName()
        {
            Person               = _provider.Set( null, Person );
            EditingAnItem        = false;
            EditNameEnabled      = false;
        }
        private bool                _saveNameCommandEnabled;
        private bool SaveNameCommandEnabled
        {
            get { return true;}
            set
            {
                if ( _saveNameCommandEnabled != value )
                {
                    SetProperty(ref _saveNameCommandEnabled, value,"SaveNameCommandEnabled" );

                    RaiseCanExecuteChangedEvents();
                }
            }
        }

        // Commands - CloseForm
        public RelayCommand CloseForm { get; set; }
        private void OnCloseForm()
        {
            _operation.Close();
        }

        // Commands - AddLocation
        public RelayCommand AddLocationCommand { get; set; }
        /// <summary>
        /// Adds a row around an empty record, expands it (entering edit mode and disabling the
        /// other rows), selects it and then recomputes the add limit. The record joins
        /// Person.Locations only when the row is saved.
        /// </summary>
        private void OnAddLocation()
        {
            LocationViewModel       locationVm  = new LocationViewModel( new global::Simphony.Customer.Data.Location(), Text, this );
            _locationList.Add( locationVm );
            locationVm.IsExpanded   = true;
            SelectedLocation        = locationVm;

            UpdateCanAddStatus();
        }

        // Commands - AddPhone
        public RelayCommand AddPhoneCommand { get; set; }
        /// <summary>
        /// Same steps as OnAddLocation for a phone; the record joins Person.Phones only through
        /// SavePhone.
        /// </summary>
        private void OnAddPhone()
        {
            PhoneViewModel   phoneVm  = new PhoneViewModel( new global::Simphony.Customer.Data.Phone(), Text, this );
            _phoneList.Add( phoneVm );
            phoneVm.IsExpanded        = true;
            SelectedPhone             = phoneVm;

            UpdateCanAddStatus();
        }

        // Commands - AddVehicle
        public RelayCommand AddVehicleCommand { get; set; }
        /// <summary>
        /// Same steps as OnAddLocation for a vehicle.
        /// </summary>
        private void OnAddVehicle()
        {
            VehicleViewModel vehicleVm  = new VehicleViewModel( new global::Simphony.Customer.Data.Vehicle(), Text, this );
            _vehicleList.Add( vehicleVm );
            vehicleVm.IsExpanded        = true;
            SelectedVehicle             = vehicleVm;

            UpdateCanAddStatus();
        }
    }
}
