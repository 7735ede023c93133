/*
 * Holds the check filter criteria that the UI edits, and tells bound controls when those criteria
 * or the filter buttons' enabled state change. One DTOCheckFilterParameters object is created in
 * the constructor. Every criteria property reads and writes straight through to it. Each setter
 * then raises change events for itself and for both button properties. The button properties are
 * recomputed from the parameters and the filter-mode flag each time they are read.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Elmetor.Ops.DTO.ViewModels
{
    [ExcludeFromCodeCoverage]
    public class CheckFilterViewModel : INotifyPropertyChanged
    {
        // We create one DTOCheckFilterParameters that we populate using UI controls
        private DTOCheckFilterParameters _checkFilterParameters;
        /// <summary>
        /// Kept outside the parameters object, so ClearAll leaves it unchanged; it only affects the
        /// two button properties.
        /// </summary>
        private bool _inCheckFilterMode;

        public CheckFilterViewModel()
        {
            _checkFilterParameters = new DTOCheckFilterParameters();
        }

        // Clear all options
        internal void ClearAll()
        {
            _checkFilterParameters.ClearAll();
            // A null property name tells INotifyPropertyChanged listeners, by convention, that
            // every property may have changed, so all criteria fields and both button states
            // refresh after the clear.
            OnPropertyChanged(null);
        }

        public DTOCheckFilterParameters CheckFilterParameters
        {
            get
            {
                // Changes made directly on this object bypass the setters below and raise no
                // events, so bound controls will not refresh for them.
                return _checkFilterParameters;
            }
        }

        public string CheckNumber
        {
            get
            {
                return _checkFilterParameters.CheckNumber;
            }
            set
            {
                // There is no equality check here, unlike InCheckFilterMode, so assigning the same
                // value still raises all three events; every criteria setter below follows this
                // pattern.
                _checkFilterParameters.CheckNumber = value;
                OnPropertyChanged("CheckNumber");
                // Both button properties depend on IsClear of the parameters, so they must be
                // re-announced after any criteria change or the buttons keep a stale enabled
                // state.
                OnPropertyChanged("IsApplyFilterButtonEnabled");
                OnPropertyChanged("IsClearFilterButtonEnabled");
            }
        }

        public string GuestFirstName
        {
            get
            {
                return _checkFilterParameters.GuestFirstName;
            }
            set
            {
                _checkFilterParameters.GuestFirstName = value;
                OnPropertyChanged("GuestFirstName");
                OnPropertyChanged("IsApplyFilterButtonEnabled");
                OnPropertyChanged("IsClearFilterButtonEnabled");
            }
        }

        public string GuestLastName
        {
            get
            {
                return _checkFilterParameters.GuestLastName;
            }
            set
            {
                _checkFilterParameters.GuestLastName = value;
                OnPropertyChanged("GuestLastName");
                OnPropertyChanged("IsApplyFilterButtonEnabled");
                OnPropertyChanged("IsClearFilterButtonEnabled");
            }
        }

        public string GuestPhoneNumber
        {
            get
            {
                return _checkFilterParameters.GuestPhoneNumber;
            }
            set
            {
                _checkFilterParameters.GuestPhoneNumber = value;
                OnPropertyChanged("GuestPhoneNumber");
                OnPropertyChanged("IsApplyFilterButtonEnabled");
                OnPropertyChanged("IsClearFilterButtonEnabled");
            }
        }

        public string VehicleDescription
        {
            get
            {
                return _checkFilterParameters.VehicleDescription;
            }
            set
            {
                _checkFilterParameters.VehicleDescription = value;
                OnPropertyChanged("VehicleDescription");
                OnPropertyChanged("IsApplyFilterButtonEnabled");
                OnPropertyChanged("IsClearFilterButtonEnabled");
            }
        }

        public string VehiclePlate
        {
            get
            {
                return _checkFilterParameters.VehiclePlate;
            }
            set
            {
                _checkFilterParameters.VehiclePlate = value;
                OnPropertyChanged("VehiclePlate");
                OnPropertyChanged("IsApplyFilterButtonEnabled");
                OnPropertyChanged("IsClearFilterButtonEnabled");
            }
        }

        public string DeliveryPostalCode
        {
            get
            {
                return _checkFilterParameters.DeliveryPostalCode;
            }
            set
            {
                _checkFilterParameters.DeliveryPostalCode = value;
                OnPropertyChanged("DeliveryPostalCode");
                OnPropertyChanged("IsApplyFilterButtonEnabled");
                OnPropertyChanged("IsClearFilterButtonEnabled");
            }
        }

        public string CourierName
        {
            get
            {
                return _checkFilterParameters.CourierName;
            }
            set
            {
                _checkFilterParameters.CourierName = value;
                OnPropertyChanged("CourierName");
                OnPropertyChanged("IsApplyFilterButtonEnabled");
                OnPropertyChanged("IsClearFilterButtonEnabled");
            }
        }

        public int OrderStatus
        {
            get
            {
                return _checkFilterParameters.OrderStatus;
            }
            set
            {
                // Stored as an int like the string criteria; whether a given value counts as clear
                // is decided only by the parameters' IsClear.
                _checkFilterParameters.OrderStatus = value;
                OnPropertyChanged("OrderStatus");
                OnPropertyChanged("IsApplyFilterButtonEnabled");
                OnPropertyChanged("IsClearFilterButtonEnabled");
            }
        }

        public string SearchString
        {
            get
            {
                return _checkFilterParameters.SearchString;
            }
            set
            {
                _checkFilterParameters.SearchString = value;
                OnPropertyChanged("SearchString");
                OnPropertyChanged("IsApplyFilterButtonEnabled");
                OnPropertyChanged("IsClearFilterButtonEnabled");
            }
        }

        public bool InCheckFilterMode
        {
            get
            {
                return _inCheckFilterMode;
            }
            set
            {
                // Assigning the current mode again raises no events.
                if (value != _inCheckFilterMode)
                {
                    _inCheckFilterMode = value;
                    OnPropertyChanged("InCheckFilterMode");
                    OnPropertyChanged("IsApplyFilterButtonEnabled");
                    OnPropertyChanged("IsClearFilterButtonEnabled");
                }
            }
        }

        public bool IsApplyFilterButtonEnabled
        {
            get
            {
                // Suppose IsClear returns true and filter mode is off: the result is false.
                // Turning filter mode on makes it true even with no criteria, so an active filter
                // can still be acted on after its fields are emptied.
                return !_checkFilterParameters.IsClear() || InCheckFilterMode;
            }
        }

        public bool IsClearFilterButtonEnabled
        {
            get
            {
                // This is the same expression as IsApplyFilterButtonEnabled, so the two buttons
                // are always enabled or disabled together.
                return !_checkFilterParameters.IsClear() || InCheckFilterMode;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            // PropertyChanged is null while nobody has subscribed, and in that case the change is
            // simply not announced.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
