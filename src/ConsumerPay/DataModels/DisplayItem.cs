/*
 * Two-line bindable display entry with a selection flag, used as the base of Tip and
 * SharePaymentItem. Each setter stores its value and raises that property's change notice on every
 * assignment, even when the value is the same.
 */
using Elmetor.PosCore.Common.Classes;

namespace Elmetor.Ops.ConsumerPay.DataModels
{
    public class DisplayItem : NotificationHelper
    {
        private string _displayTop;
        public string DisplayTop
        {
            get
            {
                return _displayTop;
            }
            set
            {
                _displayTop = value;
                RaisePropertyChanged("DisplayTop");
            }
        }

        private string _displayBottom;
        public string DisplayBottom
        {
            get
            {
                return _displayBottom;
            }
            set
            {
                _displayBottom = value;
                RaisePropertyChanged("DisplayBottom");
            }
        }

        /// <summary>
        /// Starts unselected.
        /// </summary>
        private bool _selected = false;
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
                RaisePropertyChanged("Selected");
            }
        }
    }
}
