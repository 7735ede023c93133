/*
 * Represents one free-form entry in a non-denominated count sheet group: a reference number and an
 * amount for a single class item. Setters raise property change notifications only when the value
 * actually changes. A change to Amount also notifies DisplayAmount, which is derived from it. Name
 * maps to the reference number for the count sheet interface.
 */
using System.Windows;

using Elmetor.Ops.CashManagement;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using System.Windows.Forms;

namespace Elmetor.Ops.IntegratedCashManagement
{
    public class NonDenominatedEntry : BindableBase, ICountSheetEntry
    {
        private string m_ReferenceNbr = string.Empty;
        private decimal m_Amount = 0.0M;

        private CmItemID m_ItemID;

        private OpsProcessor m_Op;
        private int m_CurrencyDecimalPlaces;

        /// <summary>
        /// Assigning through the properties here raises no notifications, because both values equal
        /// the field initializers.
        /// </summary>
        internal NonDenominatedEntry(OpsProcessor ops, CmItemID itemID, int currencyDecimalPlaces)
        {
            m_Op = ops;
            this.ReferenceNbr = string.Empty;
            this.Amount = 0.0M;
            m_ItemID = itemID;
            m_CurrencyDecimalPlaces = currencyDecimalPlaces;
        }

        public string ReferenceNbr
        {
            get { return m_ReferenceNbr; }
            set 
            {
                if (m_ReferenceNbr != value)
                {
                    m_ReferenceNbr = value;
                    OnPropertyChanged("ReferenceNbr");
                }
            }
        }

        public decimal Amount
        {
            get { return m_Amount; }
            set
            {
                if (m_Amount != value)
                {
                    m_Amount = value;
                    OnPropertyChanged("Amount");
                    OnPropertyChanged("DisplayAmount");
                }
            }
        }

        public string DisplayAmount
        {
            get { return m_Op.CurrencyToString(this.Amount,m_CurrencyDecimalPlaces); }
        }

        public CmItemID ItemID
        {
            get { return m_ItemID; }
        }

        /// <summary>
        /// The amount uses decimal's default ToString, not DisplayAmount's currency formatting, so
        /// 12.5 stays unpadded and follows the current culture.
        /// </summary>
        public string[] ToArray()
        {
            return new string[] { ReferenceNbr, this.Amount.ToString() };
        }

        #region ICountSheetEntry Members

        public string Name
        {
            get
            {
                return ReferenceNbr;
            }
            private set
            {
                ReferenceNbr = value;
            }
        }

        /// <summary>
        /// Always false, because these entries carry an amount and no count.
        /// </summary>
        public bool CountVisible
        {
            get { return false; }
        }

        public int CurrencyDecimalPlaces
        {
            get {return m_CurrencyDecimalPlaces;}
        }
        #endregion
    }
}
