/*
 * One selectable payment option; only Selected raises a change notice, on every assignment, while
 * the other members are plain auto-properties.
 */
using Elmetor.PosCore.Common.Classes;
using System;

namespace Elmetor.Ops.ConsumerPay.DataModels
{
    public class PaymentItem : NotificationHelper
    {
        public bool Enabled { get; set; }
        public String PaymentCommand { get; set; }
        public ConsumerPayType PaymentType { get; set; }
        public String PaymentDisplayName { get; set; }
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
