/*
 * Holds one row of the cash management status: the receptacle type text, its open session count
 * and one ReceptacleStatusValue per class. AddClassValue merges balances by class id. Balance
 * picks out the value of the cash class, whose id is fetched from ReceptacleHelper on first use.
 */
using System.Collections.ObjectModel;
using Elmetor.CashManagement;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CashManagement.CashManagementStatus
{
    /// <summary>
    /// Balances of one receptacle type.
    /// </summary>
    public class ReceptacleStatus
    {
        private OpsProcessor m_Op;
        /// <summary>
        /// Id of the cash class; 0 means not fetched yet, so if the helper itself returns 0, it is
        /// asked again on every read.
        /// </summary>
        private long m_BalancingClass;
        private ObservableCollection<ReceptacleStatusValue> m_ReceptacleStatusValueList = new ObservableCollection<ReceptacleStatusValue>();
        private BindableValue<string> m_ReceptacleType = new BindableValue<string>(string.Empty);
        private BindableValue<int> m_OpenSessions = new BindableValue<int>(0);

        /// <summary>
        /// Used for the total row, whose type text and session count the caller fills in.
        /// </summary>
        internal ReceptacleStatus(OpsProcessor op)
        {
            m_Op = op;
        }

        internal ReceptacleStatus(OpsProcessor op, CGwICMReceptacleStatusSummary summary)
        {
            m_Op = op;
            m_OpenSessions.Value = summary.mOpenSessionCount;
            m_ReceptacleType.Value = ReceptacleHelper.TranslateCmRecetacleType(op, (int)summary.mReceptacleType);
        }

        private void SetBalancingClass()
        {
            if (m_BalancingClass == 0L)
            {
                m_BalancingClass = (long)ReceptacleHelper.GetCashCmClassId(m_Op);
            }
        }

        public string ReceptacleType
        {
            get { return m_ReceptacleType.Value; }
            set { m_ReceptacleType.Value = value; }
        }

        public int OpenSessions
        {
            get { return m_OpenSessions.Value; }
            set { m_OpenSessions.Value = value; }
        }

        /// <summary>
        /// Balance of the cash class.
        /// </summary>
        public decimal Balance
        {
            get
            {
                decimal balance = 0m;
                SetBalancingClass();
                // If no entry has the cash class id, Balance is 0.
                foreach (ReceptacleStatusValue value in m_ReceptacleStatusValueList)
                {
                    if (value.ClassID == m_BalancingClass)
                    {
                        balance = value.ClassValue;
                    }
                }
                return balance;
            }
        }

        public string FormattedBalance
        {
            get { return m_Op.CurrencyToString(Balance); }
        }

        public ObservableCollection<ReceptacleStatusValue> ReceptacleStatusValueList
        {
            get { return m_ReceptacleStatusValueList; }
        }

        /// <summary>
        /// Adds a balance to a class, creating the class value when it is not present yet.
        /// </summary>
        public void AddClassValue(long cmItemID, decimal balance, int decimalPlaces, int currencyObjNum)
        {
            bool found = false;
            int index = 0;
            string symbol;
            bool symbolAfter;
            // Finds the position of the entry with this class id; index ends equal to the list
            // count when there is none.
            foreach (ReceptacleStatusValue value in m_ReceptacleStatusValueList)
            {
                if (!found)
                {
                    if (value.ClassID == cmItemID)
                    {
                        found = true;
                    }
                    else
                    {
                        index++;
                    }
                }
            }
            symbol = null;
            symbolAfter = false;
            // A positive currency number reads that currency for the symbol and trailing flag;
            // otherwise the base currency of the transaction state is used. If the currency record
            // is missing, symbol stays null and symbolAfter stays false.
            if (currencyObjNum > 0)
            {
                DbCurrency currency = m_Op.DataStore.ReadCurrencyByNum((int)m_Op.CurrentWsRvcId, currencyObjNum);
                if (currency != null)
                {
                    symbol = currency.Symbol.GetText((long)m_Op.CurrentLangId);
                    symbolAfter = currency.TrailingSymbol;
                }
            }
            else
            {
                symbol = m_Op.TransactionState.CurrencyParm.BaseCurrency.Symbol.GetString(m_Op.CurrentLangId);
                symbolAfter = m_Op.TransactionState.CurrencyParm.BaseCurrency.TrailingSymbol;
            }
            // An existing entry only has the balance added, and its symbol and decimal places are
            // kept. Example: adding 30 to a class holding 20 gives 50.
            if (found)
            {
                m_ReceptacleStatusValueList[index].ClassValue += balance;
                return;
            }
            m_ReceptacleStatusValueList.Add(new ReceptacleStatusValue(m_Op, cmItemID, balance, decimalPlaces, symbol, symbolAfter));
        }
    }
}
