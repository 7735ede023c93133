using Elmetor.Ops.ConsumerPay.Utility;

namespace Elmetor.Ops.ConsumerPay.ViewModels
{
    /// <summary>
    /// The email or receipt screen. The address typed is kept on the active share, so a new share
    /// starts with its own (empty) address.
    /// </summary>
    public class EmailRequestModel : ConsumerPayBase
    {
        private string _emailAddress;
        public string EmailAddress
        {
            get { return _emailAddress; }
            set
            {
                _emailAddress = value;
                if (ActiveTransaction != null)
                {
                    ActiveTransaction.EmailAddress = value;
                }
                RaisePropertyChanged("EmailAddress");
            }
        }

        public override void Reset(object o)
        {
            EmailAddress = ActiveTransaction != null ? ActiveTransaction.EmailAddress : null;
        }
    }
}
