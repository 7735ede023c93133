/*
 * Tracks the selected check and keeps the shared guest information view model in step with it.
 * Each new selection copies that check's customer details into DTOContext.GuestInfoViewModel.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Elmetor.Ops.DTO.ViewModels
{
    [ExcludeFromCodeCoverage]
    public class CheckInformationViewModel : INotifyPropertyChanged
    {
        private DTOContext _dtoContext;
        private DTOCheck _selectedCheck;

        public CheckInformationViewModel(DTOContext dtoContext)
        {
            _dtoContext = dtoContext;
            _selectedCheck = null;
        }

        public DTOCheck SelectedCheck
        {
            get
            {
                return _selectedCheck;
            }
            set
            {
                // Casting to object forces a reference comparison, so reassigning the same
                // instance does nothing and guest fields are not reset.
                if ((object)_selectedCheck != (object)value)
                {
                    _selectedCheck = value;
                    OnPropertyChanged("SelectedCheck");

                    Elmetor.PosCore.GuestProfile.Customer oc = _selectedCheck?.CheckSummaryData?.CustomerDetails;
                    // A null check or missing summary passes null here, which resets the guest
                    // view model to a new empty Customer.
                    _dtoContext.GuestInfoViewModel.SetAllFields(oc);
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
