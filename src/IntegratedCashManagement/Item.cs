/*
 * Holds one cash management class line of a count: its expected balance, the counted amount set
 * later, their variance, and display strings formatted to the class's decimal places. The
 * constructor also looks up, through the data store, whether the class is the balancing class. The
 * reason and threshold members are plain settable state that other code fills and shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Text;
using Elmetor.LES.EGateway;

using Elmetor.CashManagement;
using Elmetor.Ops.CashManagement;
namespace Elmetor.Ops.IntegratedCashManagement
{
    public class Item
    {
        private DbCmItem m_DbItem;
        private int m_LangID;

        private decimal m_Counted;
        private decimal m_Expected;
        private OpsProcessor m_Op;
        //OPS-1945 Starts Here
        private List<Decimal> m_ThresholdVariance = new List<Decimal>();
        private string m_Reasons;
        private int m_ReasonsID;
        private bool m_ThresholdExceeded;
        private long m_ThreaholdNameID;
        //-Ends Here
        private int m_decimalPlaces;

        internal Item(OpsProcessor ops, DbCmItem dbItem, int langID, decimal expBalance)
        {
            m_Op = ops;
            m_LangID = langID;
            m_DbItem = dbItem;
            m_Expected = expBalance;

            // determine if the item is the base currency balance item
            // first make sure we want to
            var balancingItems = this.m_Op.DataStore.ReadAllCmItems((int)m_Op.CurrentWsRvcId);
            DbCmItem balItem = balancingItems
                .Where(i => i.CurrencyObjNum == m_Op.CheckSession.CurrencyParm.BaseCurrency.ObjectNumber)
                .FirstOrDefault();

            if (balItem == null)
            {
                balItem = m_Op.DataStore.ReadCmItemByNum((int)m_Op.CurrentWsRvcId, m_Op.TransactionState.RvcParm.CmParameter.ReceptacleBalancingItemObjNum);
            }

            // The ids are compared by value; if no balancing item is found, IsBalancingClass stays
            // false.
            if (balItem != null && balItem.CmItemID.Value == dbItem.CmItemID.Value)
            {
                IsBalancingClass = true;
            }

            // The decimal places are fixed at construction and used by all three display strings.
            m_decimalPlaces = ReceptacleHelper.GetClassDecimalPlaces(m_Op, m_DbItem);
        }

        public DbCmItem DbItem
        {
            get { return m_DbItem; }
        }

        public CmItemID ItemID
        {
            get
            {
                return m_DbItem.CmItemID;
            }
        }

        public ITranslatableString Name
        {
            get
            {
                return m_DbItem.Name;
            }
        }

        public decimal Counted
        {
            get{ return m_Counted; }
            set{ m_Counted = value; }
        }

        public decimal Expected
        {
            get{ return m_Expected;}
        }

        /// <summary>
        /// A negative value means short: counted 95.00 against expected 100.00 gives -5.00.
        /// </summary>
        public decimal Variance
        {
            get{ return Counted - Expected; }
        }

        public string DisplayCounted
        {
            get{ return m_Op.CurrencyToString(Counted, m_decimalPlaces); }
        }

        public string DisplayExpected
        {
            get{ return m_Op.CurrencyToString(Expected, m_decimalPlaces); }
        }

        public string DisplayVariance
        {
            get { return m_Op.CurrencyToString(Variance, m_decimalPlaces); }
        }

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public bool IsBalancingClass{get; private set;}


        //OPS-1945 Starts Here
        public int ReasonID
        {
            get { return m_ReasonsID; }
            set { m_ReasonsID = value; }
        }
        /// <summary>
        /// Will be using to show the reasons in the participant entry
        /// </summary>
        public string ReasonName
        {
            get { return m_Reasons; }
            set { m_Reasons = value; }
        }

        public bool ThresholdExceeded
        {
            get { return m_ThresholdExceeded; }
            set { m_ThresholdExceeded = value; }
        }
        /// <summary>
        /// Adding this to display the threshold variance percentage in the UI
        /// </summary>
        public List<decimal> ThresholdVariance
        {
            get { return m_ThresholdVariance; }
            // The field starts as an empty list, and this setter replaces the list object itself.
            set
            {
                m_ThresholdVariance = value;
            }
        }

        public long ThresholdNameID
        {
            get { return m_ThreaholdNameID; }
            set { m_ThreaholdNameID = value; }
        }
        //-Ends Here
    }
}
