/*
 * Holds one class balance of a receptacle row together with the currency symbol and decimal places
 * used to show it; FormattedClassValue renders the value through the processor's currency
 * formatting.
 */
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.CashManagement.CashManagementStatus
{
    /// <summary>
    /// Balance of one cash management class.
    /// </summary>
    public class ReceptacleStatusValue
    {
        private long m_ClassID;
        private OpsProcessor m_OP;
        private string m_CurrencySymbol;
        private bool m_SymbolAfter;
        private BindableValue<decimal> m_ClassValue = new BindableValue<decimal>(0.0m);
        /// <summary>
        /// -1 marks decimal places as unset; the one-argument constructor leaves it so, and
        /// DecimalPlaces then reads the base currency's places from the transaction state on each
        /// read.
        /// </summary>
        private int m_DecimalPlaces = -1;

        internal ReceptacleStatusValue(OpsProcessor op)
        {
            m_OP = op;
        }

        internal ReceptacleStatusValue(OpsProcessor op, long classID, decimal balance, int decimalPlaces, string currencySymbol, bool symbolAfter)
        {
            m_OP = op;
            m_ClassID = classID;
            m_ClassValue.Value = balance;
            m_DecimalPlaces = decimalPlaces;
            m_CurrencySymbol = currencySymbol;
            m_SymbolAfter = symbolAfter;
        }

        public long ClassID
        {
            get { return m_ClassID; }
            set { m_ClassID = value; }
        }

        public decimal ClassValue
        {
            get { return m_ClassValue.Value; }
            set { m_ClassValue.Value = value; }
        }

        /// <summary>
        /// Decimal places of the class; falls back to the base currency.
        /// </summary>
        public int DecimalPlaces
        {
            get
            {
                if (m_DecimalPlaces < 0)
                {
                    return m_OP.TransactionState.BaseCurrencyDP;
                }
                return m_DecimalPlaces;
            }
            set { m_DecimalPlaces = value; }
        }

        public string CurrencySymbol
        {
            get { return m_CurrencySymbol; }
            set { m_CurrencySymbol = value; }
        }

        public bool SymbolAfter
        {
            get { return m_SymbolAfter; }
            set { m_SymbolAfter = value; }
        }

        /// <summary>
        /// Formats with DecimalPlaces, so an unset value uses the base currency's places.
        /// </summary>
        public string FormattedClassValue
        {
            get { return m_OP.CurrencyToString(m_ClassValue.Value, DecimalPlaces); }
        }
    }
}
