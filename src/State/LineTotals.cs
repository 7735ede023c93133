/*
 * Holds the entered quantities and amounts of one line. Count and For read 1 until a value is
 * entered, and the Entered flags tell a typed 1 apart from that default.
 */
namespace Elmetor.Ops.State
{
    public class LineTotals
    {
        #region Data Members
        int    m_ForSplit = 1;
        int    m_Count    = 1;
        decimal m_DecimalQuantity;
        #endregion Data Members

        #region Properties
        public int Count
        {
            get { return CountEntered ? m_Count : 1; }
            // Entering a count also resets For to 1 and marks it not entered, so a For split has
            // to be entered after its count. For example, Count = 3 then For = 2 keeps both, but
            // the reverse order loses the 2.
            set
            {
                m_Count    = value;
                CountEntered = true;
                m_ForSplit   = 1;
                ForEntered = false;
            }
        }

        public int For
        {
            get { return ForEntered ? m_ForSplit : 1; }
            set
            {
                m_ForSplit = value; 
                ForEntered = true;
            }
        }

        public decimal DecimalQuantity
        {
            get { return m_DecimalQuantity; }
            set
            {
                m_DecimalQuantity = value;
                DecimalQuantityEntered = true;
            }
        }

        public decimal Percent;
        public decimal Price;
        public decimal Weight;
        public decimal Tare;
        public decimal Total;

        public bool DecimalQuantityEntered
        {
            get;
            private set;
        }

        public bool CountEntered
        {
            get;
            private set;
        }

        public bool ForEntered
        {
            get;
            private set;
        }
        #endregion Properties

        /// <summary>
        /// Only the stored count, decimal quantity, weight, tare and total change sign. Percent,
        /// Price and For stay as they are, and Count still reads 1 if no count was entered.
        /// </summary>
        public void Negate()
        {
            m_Count = -m_Count;
            m_DecimalQuantity = -m_DecimalQuantity;
            Weight = -Weight;
            Tare   = -Tare;
            Total  = -Total;
        }

        /// <summary>
        /// Restores the same defaults as a new instance, including all three Entered flags.
        /// </summary>
        public void Clear()
        {
            Percent   = 0;
            Price     = 0;
            Weight    = 0;
            Tare      = 0;
            Total     = 0;
            m_DecimalQuantity = 0;
            m_ForSplit = 1;
            m_Count   = 1;
            DecimalQuantityEntered = false;
            CountEntered   = false;
            ForEntered     = false;
        }
    }
}
