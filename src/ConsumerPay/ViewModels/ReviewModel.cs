/*
 * Holds what the check review screen binds to: two collections that outside code fills and a set
 * of display strings and flags that raise change notifications when set. Nothing here computes an
 * amount; every text arrives already formatted.
 */
using System.Collections.ObjectModel;
using Elmetor.Ops.ConsumerPay.DataModels;
using Elmetor.Ops.ConsumerPay.Utility;

namespace Elmetor.Ops.ConsumerPay.ViewModels
{
    /// <summary>
    /// The check review screen: the check header lines, the ordered items and the charge lines
    /// (subtotal, tax, tip, total) under them. Next moves on to the tip screen.
    /// </summary>
    public class ReviewModel : ConsumerPayBase
    {
        /// <summary>
        /// Readonly and created once, so the view binds to a single instance for the model's life;
        /// callers refresh the list by clearing and adding to it, which the collection reports
        /// itself, rather than by replacing it.
        /// </summary>
        private readonly ObservableCollection<OrderItem> _orderItems = new ObservableCollection<OrderItem>();
        public ObservableCollection<OrderItem> OrderItems
        {
            get { return _orderItems; }
        }

        private readonly ObservableCollection<ChargeItem> _chargeItems = new ObservableCollection<ChargeItem>();
        public ObservableCollection<ChargeItem> ChargeItems
        {
            get { return _chargeItems; }
        }

        /// <summary>
        /// A plain auto property: unlike the others it raises no PropertyChanged when set, so a
        /// view bound to it sees only the value present when it first reads.
        /// </summary>
        public bool TippingActive { get; set; }

        private bool _paid;
        /// <summary>
        /// Set once every share is paid; the screen then shows the check as settled.
        /// </summary>
        public bool Paid
        {
            get { return _paid; }
            // Raises on every set, even when the value is unchanged; the string setters below
            // follow the same pattern.
            set
            {
                _paid = value;
                RaisePropertyChanged("Paid");
            }
        }

        private string _checkNumber;
        public string CheckNumber
        {
            get { return _checkNumber; }
            set { _checkNumber = value; RaisePropertyChanged("CheckNumber"); }
        }

        /// <summary>
        /// A preformatted string rather than a number, so formatting and currency are decided by
        /// whoever sets it.
        /// </summary>
        private string _checkTotalDue;
        public string CheckTotalDue
        {
            get { return _checkTotalDue; }
            set { _checkTotalDue = value; RaisePropertyChanged("CheckTotalDue"); }
        }

        private string _checkInfoLeft;
        public string CheckInfoLeft
        {
            get { return _checkInfoLeft; }
            set { _checkInfoLeft = value; RaisePropertyChanged("CheckInfoLeft"); }
        }

        private string _checkInfoRight;
        public string CheckInfoRight
        {
            get { return _checkInfoRight; }
            set { _checkInfoRight = value; RaisePropertyChanged("CheckInfoRight"); }
        }

        private string _checkTimeLeft;
        public string CheckTimeLeft
        {
            get { return _checkTimeLeft; }
            set { _checkTimeLeft = value; RaisePropertyChanged("CheckTimeLeft"); }
        }

        private string _checkTimeRight;
        public string CheckTimeRight
        {
            get { return _checkTimeRight; }
            set { _checkTimeRight = value; RaisePropertyChanged("CheckTimeRight"); }
        }

        private string _headerItem;
        public string HeaderItem
        {
            get { return _headerItem; }
            set { _headerItem = value; RaisePropertyChanged("HeaderItem"); }
        }

        private string _headerPrice;
        public string HeaderPrice
        {
            get { return _headerPrice; }
            set { _headerPrice = value; RaisePropertyChanged("HeaderPrice"); }
        }

        private string _totalDesc;
        public string TotalDesc
        {
            get { return _totalDesc; }
            set { _totalDesc = value; RaisePropertyChanged("TotalDesc"); }
        }
    }
}
