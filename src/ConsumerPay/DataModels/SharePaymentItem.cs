/*
 * Display entry for splitting a bill among guests: setting GuestCount fills the top line and
 * setting TotalEach fills the bottom line with a descriptor followed by the formatted amount.
 */
using Elmetor.Ops.ConsumerPay.Utility;
using System;

namespace Elmetor.Ops.ConsumerPay.DataModels
{
    class SharePaymentItem : DisplayItem
    {
        private ConsumerPayText _transText;
        private Func<decimal, String> _formatDecimal;
        public SharePaymentItem(Func<decimal, String> FormatDecimalMethod, ConsumerPayText txt)
        {
            this._formatDecimal = FormatDecimalMethod;
            // A null formatter falls back to decimal.ToString, so TotalEach can always build its
            // text.
            if (this._formatDecimal == null)
            {
                this._formatDecimal = (decimal d) => 
                {
                    return d.ToString();
                };
            }
            // txt is read by both setters without a check, so it must be non-null before either
            // runs.
            _transText = txt;
        }
        private decimal _totalEach;
        public decimal TotalEach
        {
            get
            {
                return _totalEach;
            }
            set
            {
                _totalEach = value;
                // Rebuilt on every set; with a two-decimal formatter, 12.5 gives the descriptor
                // followed by 12.50.
                this.DisplayBottom = _transText.EachPersonPaysDescriptor + _formatDecimal(_totalEach);
            }
        }
        private int _guestCount;
        public int GuestCount
        {
            get
            {
                return this._guestCount;
            }
            set
            {
                this._guestCount = value;
                // Zero guests shows the Other text instead of a number; 4 guests shows 4.
                if (this.GuestCount == 0)
                {
                    this.DisplayTop = _transText.Other;
                }
                else
                {
                    this.DisplayTop = this._guestCount.ToString();
                }
            }
        }
    }
}
