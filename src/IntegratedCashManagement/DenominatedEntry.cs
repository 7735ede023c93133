/*
 * Holds one denomination line of a count sheet. The constructor copies the name, numerator,
 * denominator and IDs from a cash management item unit record and derives Multiplier as numerator
 * divided by denominator. Count and Total start at zero and are set from outside; nothing here
 * computes Total from Count. Text getters resolve names in the current language on every read, and
 * change notifications go through BindableBase's OnPropertyChanged.
 */
using System.Text;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.Ops.CashManagement;

namespace Elmetor.Ops.IntegratedCashManagement
{
    public class DenominatedEntry : BindableBase, ICountSheetEntry
    {
        private long m_Count;
        private decimal m_Total;
        private decimal m_Mutiplier;
        private CmItemUnitID m_CmItemUnitID;
        private CmItemID m_CmItemID;
        private OpsProcessor m_Op;
        private ITranslatableString m_Name;
        private int m_CurrencyDecimalPlaces;

        /// <summary>
        /// The parameterless form sets only a 1/1 ratio. Multiplier keeps its default of 0, and no
        /// processor or names are assigned.
        /// </summary>
        public DenominatedEntry()
        {
            Numerator = 1;
            Denominator = 1;
        }

        internal DenominatedEntry(OpsProcessor ops, int rvcID, DbCmItemItem countSheetItem, int currencyDecimalPlaces)
        {
            Denomination = countSheetItem.Name;
            Denominator = countSheetItem.Denominator;
            Numerator = countSheetItem.Numerator;
            m_Op = ops;
            m_Name = countSheetItem.GetName();
            m_CurrencyDecimalPlaces = currencyDecimalPlaces;
            Count = 0;
            Total = 0;
            // A zero denominator yields a Multiplier of 0 instead of a division by zero.
            // Otherwise, for example, numerator 1 and denominator 4 give 0.25.
            if (Denominator == 0)
            {
                Multiplier = 0;
            }
            else
            {
                Multiplier = (decimal)Numerator / Denominator;
            }
            m_CmItemUnitID = countSheetItem.CmItemUnitID;
            m_CmItemID = countSheetItem.CmItemID;
        }

        internal CmItemUnitID ItemUnitID
        {
            get { return m_CmItemUnitID; }
        }

        public CmItemID ItemID
        {
            get { return m_CmItemID; }
        }

        public ITranslatableString Denomination { get; set; }

        public string DenominationText
        {
            get { return Denomination.GetString(m_Op.OpsContext.CurrentLangId); }
        }

        public long Count
        {
            get { return m_Count; }
            set 
            {
                // Count notifies only when the value actually changes, whereas Total and
                // Multiplier notify on every assignment.
                if (m_Count != value)
                {
                    m_Count = value;
                    OnPropertyChanged("Count");
                }
            }
        }

        public decimal Multiplier
        {
            get { return m_Mutiplier; }
            private set
            {
                m_Mutiplier = value;
                OnPropertyChanged("Multiplier");
            }
        }

        public decimal Total
        {
            get { return m_Total; }
            set
            {
                m_Total = value;
                OnPropertyChanged("Total");
                // DisplayTotal is derived from Total, so it is notified together with it.
                OnPropertyChanged("DisplayTotal");
            }
        }

        public string DisplayTotal
        {
            // The total is formatted with the decimal places supplied by the owning group rather
            // than a global setting.
            get { return m_Op.CurrencyToString(Total, m_CurrencyDecimalPlaces); }
        }

        public int Numerator { get; set; }

        public int Denominator { get; set; }

        /// <summary>
        /// The values are returned in the order denomination text, count, multiplier, total. The
        /// numbers use plain ToString rather than the currency formatting used by DisplayTotal.
        /// </summary>
        public string[] ToArray()
        {
            return new string[] { Denomination.GetString(m_Op.OpsContext.CurrentLangId), Count.ToString(), 
                                  Multiplier.ToString(), Total.ToString() };
        }

        public string Name
        {
            get { return m_Name.GetString(m_Op.OpsContext.CurrentLangId); }
        }

        public int CurrencyDecimalPlaces
        {
            get { return m_CurrencyDecimalPlaces; }
        }
    }
}
