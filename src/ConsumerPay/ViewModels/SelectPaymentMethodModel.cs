using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Elmetor.Ops.ConsumerPay.DataModels;
using Elmetor.Ops.ConsumerPay.Utility;

namespace Elmetor.Ops.ConsumerPay.ViewModels
{
    /// <summary>
    /// The payment method screen: one button per configured method. Pressing an enabled one
    /// selects it and moves on.
    /// </summary>
    public class SelectPaymentMethodModel : ConsumerPayBase
    {
        private readonly ObservableCollection<PaymentItem> _paymentItems = new ObservableCollection<PaymentItem>();
        public ObservableCollection<PaymentItem> PaymentItems
        {
            get { return _paymentItems; }
        }

        private PaymentItem _selectedItem;
        public PaymentItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                // The method chosen is the one the guest's payment is sent with (the operation sends
                // the active transaction's payment command).
                if (value != null && ActiveTransaction != null)
                {
                    ActiveTransaction.PaymentCommand = value.PaymentCommand;
                }
                RaisePropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// The method list is shown only when there is a choice, that is more than one enabled
        /// method; otherwise the one enabled method is used without asking.
        /// </summary>
        public bool IsPaymentMethodVisible
        {
            get { return PaymentItems.Count(item => item.Enabled) > 1; }
        }

        private ICommand _paymentItemPressed;
        public ICommand PaymentItemPressed
        {
            get
            {
                if (_paymentItemPressed == null)
                {
                    _paymentItemPressed = new RelayCommand<object>(OnPaymentItemPressed);
                }
                return _paymentItemPressed;
            }
        }

        protected void OnPaymentItemPressed(object o)
        {
            PaymentItem item = o as PaymentItem;
            if (item == null || !item.Enabled)
            {
                return;
            }
            SelectedItem = item;
            GoToNextPanel(null);
        }
    }
}
