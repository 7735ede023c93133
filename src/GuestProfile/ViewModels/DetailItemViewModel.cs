/*
 * Wraps one guest-profile record (an address location, a phone or a vehicle) in a bindable row
 * that tracks whether it is expanded, enabled and selected on the details screen. The generic base
 * holds the record, the display text and the owning DetailsViewModel. The three subclasses add
 * expand, save and delete commands that call back into that owner. Expanding or collapsing a row
 * first tells the owner, which sets its EditingAnItem flag and enables only the expanded row; only
 * then is the row's own value stored and announced. Save and delete handlers work through the
 * owner and end by collapsing the row, which re-enables every row.
 */
using Simphony.Customer.Data;
using System.Windows;
using Elmetor.Ops.GuestProfile.Models;
using Elmetor.Ops.Operations;

namespace Elmetor.Ops.GuestProfile.ViewModels
{
    /// <summary>
    /// Bindable base for one detail row, where T is the wrapped data record; the row depends on its
    /// owner for all coordination between rows.
    /// </summary>
    public class DetailItemViewModel<T> : BindableBase
    {
        #region private variables
        private T _item;
        private GuestProfileText _text;
        private bool _isExpanded;
        private bool _isEnabled;
        private bool _isSelected;
        #endregion

        #region constructor

        public DetailItemViewModel(T item, GuestProfileText text, DetailsViewModel detailsVM)
        {
            this.Item = item;
            this.Text = text;
            this.DetailsVM = detailsVM;
            // The field is set directly rather than through IsEnabled, so no change notification
            // is raised during construction; every row starts usable until some row expands.
            this._isEnabled = true;
        }
        #endregion

        #region properties
        /// <summary>
        /// Owner that coordinates all rows; it is not null-checked, so IsExpanded and every command
        /// handler need a non-null owner.
        /// </summary>
        protected DetailsViewModel DetailsVM { get; set; }
        /// <summary>
        /// Fixed after construction: the save and delete handlers change the record's own fields or
        /// its membership in the person, never which record the row wraps.
        /// </summary>
        public T Item
        {
            get { return _item; }
            private set { _item = value; }
        }

        public GuestProfileText Text
        {
            get { return _text; }
            private set { _text = value; }
        }

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                //All items use the same resusable view that is bound to the next expanded item, hence the custom setter on IsExpanded to update the next viewmodel first. Ordering here is important.
                DetailsVM.ExpandedDetailItem(value, this);
                // Because SetProperty comes after the owner call, anything listening for this
                // row's change already sees EditingAnItem and every row's IsEnabled updated.
                SetProperty(ref _isExpanded, value);
            }
        }

        /// <summary>
        /// Written by DetailsViewModel.ExpandedDetailItem: while a row is open it is false for
        /// every row except that one, and once the row closes it is true for all rows.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                SetProperty(ref _isEnabled, value);
            }
        }

        /// <summary>
        /// Kept in step by the owner's Selected* setters, which clear the previous row and mark the
        /// new one; setting it here alone does not change the owner's selection.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                SetProperty(ref _isSelected, value);
            }
        }
        #endregion
    }

    /// <summary>
    /// Row for an address location; its expand, save and delete commands can always execute.
    /// </summary>
    public class LocationViewModel : DetailItemViewModel<Simphony.Customer.Data.Location>
    {
        #region constructor
        public LocationViewModel(Simphony.Customer.Data.Location item, GuestProfileText text, DetailsViewModel detailsVM)
            : base(item, text, detailsVM)
        {
            this.ExpandItemCommand =
                new RelayCommand<LocationViewModel>(OnExpandCommand,
                                                      (LocationViewModel arg) => { return true; });

            this.DeleteCommand =
                new RelayCommand<LocationViewModel>(OnDeleteCommand,
                                                      (LocationViewModel arg) => { return true; });

            this.SaveCommand =
                 new RelayCommand<LocationViewModel>(OnSaveCommand,
                                                       (LocationViewModel arg) => { return true; });
        }
        #endregion

        #region commands
        #region expand item

        public RelayCommand<LocationViewModel> ExpandItemCommand { get; set; }

        /// <summary>
        /// Only puts the owner into edit mode; the vm argument is unused, and which row stays
        /// enabled is settled when a row's IsExpanded changes.
        /// </summary>
        private void OnExpandCommand(LocationViewModel vm)
        {
            DetailsVM.OnExpandItem();
        }
        #endregion
        #region save item
        public RelayCommand<LocationViewModel> SaveCommand { get; set; }

        /// <summary>
        /// The owner adds the record to the person if it is new and stores the person through the
        /// provider; collapsing afterwards leaves edit mode and re-enables the other rows.
        /// </summary>
        private void OnSaveCommand(LocationViewModel vm)
        {
            DetailsVM.SaveLocation(vm);
            IsExpanded = false;
        }
        #endregion
        #region delete item
        public RelayCommand<LocationViewModel> DeleteCommand { get; set; }

        /// <summary>
        /// Blanks every address field and the notes on the passed row's record, then asks the owner
        /// to store the person and drop the row from the list.
        /// </summary>
        private void OnDeleteCommand(LocationViewModel address)
        {
            address.Item.Address.AddressLine1 =
                address.Item.Address.AddressLine2 =
                address.Item.Address.Building =
                address.Item.Address.City =
                address.Item.Address.CountryRegion =
                address.Item.Address.FloorLevel =
                address.Item.Address.PostalCode =
                address.Item.Address.StateProvince =
                address.Item.Notes = string.Empty;

            // DeleteLocation stores the person and removes the row, while the record itself stays
            // in Person.Locations with its fields cleared.
            DetailsVM.DeleteLocation(address);

            IsExpanded = false;
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Row for a phone number; its commands follow the same flow as the location row, but delete
    /// leaves the record's fields untouched.
    /// </summary>
    public class PhoneViewModel : DetailItemViewModel<Simphony.Customer.Data.Phone>
    {
        #region constructor
        public PhoneViewModel(Simphony.Customer.Data.Phone item, GuestProfileText text, DetailsViewModel detailsVM)
            : base(item, text, detailsVM)
        {
            this.ExpandItemCommand =
                new RelayCommand<PhoneViewModel>(OnExpandCommand,
                                                      (PhoneViewModel arg) => { return true; });

            this.DeleteCommand =
                new RelayCommand<PhoneViewModel>(OnDeleteCommand,
                                                      (PhoneViewModel arg) => { return true; });

            this.SaveCommand =
                 new RelayCommand<PhoneViewModel>(OnSaveCommand,
                                                       (PhoneViewModel arg) => { return true; });
        }
        #endregion

        #region commands
        #region expand item

        public RelayCommand<PhoneViewModel> ExpandItemCommand { get; set; }

        private void OnExpandCommand(PhoneViewModel vm)
        {
            DetailsVM.OnExpandItem();
        }
        #endregion
        #region save item
        public RelayCommand<PhoneViewModel> SaveCommand { get; set; }
        private void OnSaveCommand(PhoneViewModel vm)
        {
            DetailsVM.SavePhone(vm);
            IsExpanded = false;
        }
        #endregion
        #region delete address
        public RelayCommand<PhoneViewModel> DeleteCommand { get; set; }
        private void OnDeleteCommand(PhoneViewModel phone)
        {
            // The owner stores the person and then removes the row from the list; the record stays
            // in Person.Phones.
            DetailsVM.DeletePhone(phone);
            IsExpanded = false;
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Row for a vehicle; unlike the other two rows, its expand command depends on the owner's edit
    /// mode.
    /// </summary>
    public class VehicleViewModel : DetailItemViewModel<Simphony.Customer.Data.Vehicle>
    {
        #region constructor
        public VehicleViewModel(Simphony.Customer.Data.Vehicle item, GuestProfileText text, DetailsViewModel detailsVM)
            : base(item, text, detailsVM)
        {

            // Expand is offered only while neither another row nor the name is being edited.
            this.ExpandItemCommand =
                new RelayCommand<VehicleViewModel>(OnExpandCommand,
                                                    (VehicleViewModel arg) => { return !DetailsVM.EditingAnItem; });

            this.DeleteCommand =
                new RelayCommand<VehicleViewModel>(OnDeleteCommand,
                                                      (VehicleViewModel arg) => { return true; });

            this.SaveCommand =
                 new RelayCommand<VehicleViewModel>(OnSaveCommand,
                                                    (VehicleViewModel arg) => { return true; });
        }
        #endregion

        #region commands
        #region expand item

        public RelayCommand<VehicleViewModel> ExpandItemCommand { get; set; }

        private void OnExpandCommand(VehicleViewModel vm)
        {
            DetailsVM.OnExpandItem();
        }
        #endregion
        #region save item
        public RelayCommand<VehicleViewModel> SaveCommand { get; set; }
        /// <summary>
        /// Collapses the row only; no call is made to the owner or the provider here.
        /// </summary>
        private void OnSaveCommand(VehicleViewModel address)
        {
            IsExpanded = false;
        }
        #endregion
        #region delete address
        public RelayCommand<VehicleViewModel> DeleteCommand { get; set; }
        private void OnDeleteCommand(VehicleViewModel vehicle)
        {
            // DeleteVehicle removes the row and recomputes the add flags without calling the
            // provider.
            DetailsVM.DeleteVehicle(vehicle);
            IsExpanded = false;
        }
        #endregion
        #endregion
    }
}
