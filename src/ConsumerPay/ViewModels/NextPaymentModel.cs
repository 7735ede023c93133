using Elmetor.Ops.ConsumerPay.Utility;

namespace Elmetor.Ops.ConsumerPay.ViewModels
{
    /// <summary>
    /// The screen between two shares of a split payment: how many shares are paid and what is
    /// left to pay.
    /// </summary>
    public class NextPaymentModel : ConsumerPayBase
    {
        public int SplitCount { get; set; }

        private string _totalDue;
        public string TotalDue
        {
            get { return _totalDue; }
            set
            {
                _totalDue = value;
                RaisePropertyChanged("TotalDue");
            }
        }

        private string _paidDescriptor;
        public string PaidDescriptor
        {
            get { return _paidDescriptor; }
            set
            {
                _paidDescriptor = value;
                RaisePropertyChanged("PaidDescriptor");
            }
        }

        /// <summary>
        /// Fills the NextPayFormat text with the number of shares paid and the amount paid.
        /// </summary>
        public void FormatPaidDescriptor(int paidCount, string paidAmount)
        {
            ConsumerPayText payText = TransText as ConsumerPayText;
            PaidDescriptor = string.Format(payText.NextPayFormat, payText.GetTranslatedNumerals(paidCount.ToString()), payText.GetTranslatedNumerals(paidAmount));
        }
    }
}
