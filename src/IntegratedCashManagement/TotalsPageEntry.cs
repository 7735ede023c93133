/*
 * Represents a totals-page row for one cash management class. It holds the class ID, a
 * translatable name, a lookup index and the currency decimal places, all fixed by the constructor
 * and exposed read-only. CountVisible returns false for every instance, and Name is resolved in
 * the current language each time it is read.
 */
using System.Text;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.Ops.CashManagement;

namespace Elmetor.Ops.IntegratedCashManagement
{
    public class TotalsPageEntry : BindableBase, ICountSheetEntry
    {
        private string m_ReferenceNbr = string.Empty;
        private CmItemID m_ItemID;
        private OpsProcessor m_Op;
        private ITranslatableString m_Name;
        private int m_LookupItemIndex;
        private int m_CurrencyDecimalPlaces;

        internal TotalsPageEntry(OpsProcessor ops, CmItemID itemID, ITranslatableString itemName, int itemIndex, int currencyDecimalPlaces)
        {
            m_Op = ops;
            m_ItemID = itemID;
            m_Name = itemName;
            m_LookupItemIndex = itemIndex;
            m_CurrencyDecimalPlaces = currencyDecimalPlaces;
        }


        /// <summary>
        /// ICountSheetEntry interface
        /// </summary>
        public CmItemID ItemID
        {
            get { return m_ItemID; }
        }

        /// <summary>
        /// CountVisible is a constant false and does not depend on any constructor argument.
        /// </summary>
        public bool CountVisible
        {
            get { return false; }
        }

        public string Name
        {
            // The name is translated on every read, so a change of the current language shows on
            // the next read.
            get { return m_Name.GetString(m_Op.OpsContext.CurrentLangId); }
        }

        /// <summary>
        /// LookupItemIndex returns the itemIndex argument unchanged.
        /// </summary>
        public int LookupItemIndex
        {
            get { return m_LookupItemIndex; }
        }

        public int CurrencyDecimalPlaces
        {
            get { return m_CurrencyDecimalPlaces; }
        }
    }
}
