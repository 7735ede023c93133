/*
 * Bindable amount and name pair; Amount raises its change notice only when the new string differs
 * from the old one.
 */
using Elmetor.PosCore.Common.Classes;
using System.ComponentModel;

namespace Elmetor.Ops.ConsumerPay.DataModels
{
    public class ChargeItem : NotificationHelper
    {
        public ChargeItem() { }

        private string _amount;
        public string Amount
        {
            get
            {
                return this._amount;
            }
            set 
            {
                if (value != this._amount)
                {
                    this._amount = value;
                    RaisePropertyChanged("Amount");
                }
            }
        }
        public string DisplayName { get; set; }
        public int ID { get; set; }

        /// <summary>
        /// Swaps the two strings through a temporary; only the Amount side can raise a notice, and
        /// only when the two values differed.
        /// </summary>
        public void Reverse()
        {
            string valueHolder = this.Amount;
            this.Amount = DisplayName;
            this.DisplayName = valueHolder;
        }
    }
}
