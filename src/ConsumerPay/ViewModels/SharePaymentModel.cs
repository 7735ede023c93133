using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Elmetor.Ops.ConsumerPay.DataModels;

namespace Elmetor.Ops.ConsumerPay.ViewModels
{
    /// <summary>
    /// The share screen: buttons for the configured split sizes and one for a size entered on the
    /// keypad. Each button shows the guest count and what each guest pays; pressing one selects
    /// that split and moves on.
    /// </summary>
    internal class SharePaymentModel : TipSelectorModel
    {
        /// <summary>
        /// The largest split offered. The per-guest weights are 100 / count in whole numbers, so a
        /// split must stay under 100 guests.
        /// </summary>
        public static int MAX_SHARE = 99;

        /// <summary>
        /// Digits the keypad accepts for a manual split size.
        /// </summary>
        public int NumDigits
        {
            get { return MAX_SHARE.ToString().Length; }
        }

        /// <summary>
        /// The buttons: one per configured split size, then the manual-entry button (index 3).
        /// </summary>
        public List<DisplayItem> DisplayItems { get; set; }

        private readonly ObservableCollection<SharePaymentItem> _shareTotals = new ObservableCollection<SharePaymentItem>();
        /// <summary>
        /// The per-guest amount for every split size from 1 to MAX_SHARE.
        /// </summary>
        public ObservableCollection<SharePaymentItem> ShareTotals
        {
            get { return _shareTotals; }
        }

        private DisplayItem _selectedItem;
        public DisplayItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                RaisePropertyChanged("SelectedItem");
            }
        }

        public SharePaymentItem SelectedShareItem
        {
            get { return SelectedItem as SharePaymentItem; }
        }

        /// <summary>
        /// A split size entered on the keypad goes on the manual-entry button, which is then
        /// pressed. Sizes outside 1 to MAX_SHARE are ignored.
        /// </summary>
        public override decimal ManualEntry
        {
            get
            {
                SharePaymentItem manual = ManualItem;
                return manual == null ? decimal.Zero : manual.GuestCount;
            }
            set
            {
                SharePaymentItem manual = ManualItem;
                if (manual == null || value < 1 || value > MAX_SHARE)
                {
                    return;
                }
                manual.GuestCount = (int)value;
                SetTotalEach(manual);
                OnDisplayItemPressed(manual);
            }
        }

        private SharePaymentItem ManualItem
        {
            get { return DisplayItems != null && DisplayItems.Count > 3 ? DisplayItems[3] as SharePaymentItem : null; }
        }

        private ICommand _displayItemPressed;
        public ICommand DisplayItemPressed
        {
            get
            {
                if (_displayItemPressed == null)
                {
                    _displayItemPressed = new RelayCommand<object>(OnDisplayItemPressed);
                }
                return _displayItemPressed;
            }
        }

        /// <summary>
        /// The manual-entry button before a size is entered (guest count 0) selects nothing.
        /// </summary>
        protected void OnDisplayItemPressed(object o)
        {
            SharePaymentItem item = o as SharePaymentItem;
            if (item == null || item.GuestCount == 0)
            {
                return;
            }
            SelectedItem = item;
            GoToNextPanel(null);
        }

        /// <summary>
        /// Puts the per-guest amount of ShareTotals on every button that has a split size.
        /// </summary>
        public void UpdateTotalsOnButtons()
        {
            if (DisplayItems == null)
            {
                return;
            }
            foreach (DisplayItem displayItem in DisplayItems)
            {
                SharePaymentItem item = displayItem as SharePaymentItem;
                if (item != null && item.GuestCount > 0)
                {
                    SetTotalEach(item);
                }
            }
        }

        private void SetTotalEach(SharePaymentItem item)
        {
            foreach (SharePaymentItem total in ShareTotals)
            {
                if (total.GuestCount == item.GuestCount)
                {
                    item.TotalEach = total.TotalEach;
                    return;
                }
            }
        }
    }
}
