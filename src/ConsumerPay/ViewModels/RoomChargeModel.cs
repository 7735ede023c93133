using Elmetor.Ops.ConsumerPay.Utility;

namespace Elmetor.Ops.ConsumerPay.ViewModels
{
    /// <summary>
    /// The room charge screen: the guest enters room number and last name. InputMethod is the
    /// culture the entry keyboard uses.
    /// </summary>
    public class RoomChargeModel : ConsumerPayBase
    {
        private string _inputMethod;
        public string InputMethod
        {
            get { return _inputMethod; }
            set
            {
                _inputMethod = value;
                RaisePropertyChanged("InputMethod");
            }
        }

        private string _roomNumber;
        public string RoomNumber
        {
            get { return _roomNumber; }
            set
            {
                _roomNumber = value;
                RaisePropertyChanged("RoomNumber");
            }
        }

        private string _lastName;
        public string LastName
        {
            get { return _lastName; }
            set
            {
                _lastName = value;
                RaisePropertyChanged("LastName");
            }
        }
    }
}
