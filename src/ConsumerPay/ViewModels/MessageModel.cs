using Elmetor.Ops.ConsumerPay.Utility;

namespace Elmetor.Ops.ConsumerPay.ViewModels
{
    /// <summary>
    /// The message area over the consumer pay screens: the prompt line and the bill line under
    /// it. Both raise PropertyChanged, since they change while a screen is up.
    /// </summary>
    public class MessageModel : ConsumerPayBase
    {
        private string _displayMessage;
        public string DisplayMessage
        {
            get { return _displayMessage; }
            set
            {
                _displayMessage = value;
                RaisePropertyChanged("DisplayMessage");
            }
        }

        private string _billMessage;
        public string BillMessage
        {
            get { return _billMessage; }
            set
            {
                _billMessage = value;
                RaisePropertyChanged("BillMessage");
            }
        }
    }
}
