/*
 * Keeps a set of named per-line flags as bits in one Bits value. Each boolean property reads its
 * bit with CheckBit and writes it through Set, at the offset its enum member gives. Clear drops
 * every flag at once, and InquireActive combines the two inquiry flags.
 */
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.State
{
    public class LineFlags
    {
        #region Data Members
        /// <summary>
        /// Offsets start at 1 and must stay distinct, because two members with the same value would
        /// make their properties share one bit. New offsets also have to fit within the 16 bits
        /// mBits is built with.
        /// </summary>
        private enum BitOffsets
        {
            TF_CUR_CNV_ACTIVE        = 1,   // Currency conversion is active.
            TF_CUR_CONVERTED         = 2,   // Currency has been converted.
            TF_CUR_CNV_CHNG_ISSUED   = 3,   // Change has been issued in the converted currency.
            TF_VOID                  = 4,
            TF_AT_QTY                = 5,
            TF_AT_DISP               = 6,
            TF_PRICE_INQUIRE         = 7,   // transaction is a price inquire - OPShared.pas::IsPriceInquire()
            TF_INVENTORY_INQUIRE     = 8,   // Detail is a Count Inquire item - OPShared.pas::IsCountInquire()
            TF_ITEM_WEIGHED          = 9, //ByWeight
            TF_BEVERAGE_ALREADY_PROMPTED = 10,
            TF_REASON_ALREADY_PROMPTED = 11,
            TF_CLEAR_DETAIL_SELECTION = 12,
            TF_FIRE_NOW_TMED          = 13
        };

        /// <summary>
        /// Built with 16 bits; the offsets in use run from 1 to 13.
        /// </summary>
        Bits mBits = new Bits(16);
        #endregion Data Members

        #region Public Properties
        public bool TF_CUR_CNV_ACTIVE
        {
            get { return mBits.CheckBit((int)BitOffsets.TF_CUR_CNV_ACTIVE); }
            set { Set((int)BitOffsets.TF_CUR_CNV_ACTIVE, value); }
        }

        public bool TF_CUR_CONVERTED
        {
            get { return mBits.CheckBit((int)BitOffsets.TF_CUR_CONVERTED); }
            set { Set((int)BitOffsets.TF_CUR_CONVERTED, value); }
        }

        /// <summary>
        /// This property's name differs from its enum member: it reads and writes the
        /// TF_CUR_CNV_CHNG_ISSUED bit.
        /// </summary>
        public bool TF_ISSUE_CHANGE_IN_FOREIGN_CURRENCY
        {
            get { return mBits.CheckBit((int)BitOffsets.TF_CUR_CNV_CHNG_ISSUED); }
            set { Set((int)BitOffsets.TF_CUR_CNV_CHNG_ISSUED, value); }
        }

        public bool TF_VOID
        {
            get { return mBits.CheckBit((int)BitOffsets.TF_VOID); }
            set { Set((int)BitOffsets.TF_VOID, value); }
        }

        public bool TF_AT_QTY
        {
            get { return mBits.CheckBit((int)BitOffsets.TF_AT_QTY); }
            set { Set((int)BitOffsets.TF_AT_QTY, value); }
        }

        public bool TF_AT_DISP
        {
            get { return mBits.CheckBit((int)BitOffsets.TF_AT_DISP); }
            set { Set((int)BitOffsets.TF_AT_DISP, value); }
        }

        public bool TF_ITEM_WEIGHED
        {
            get { return mBits.CheckBit((int)BitOffsets.TF_ITEM_WEIGHED); }
            set { Set((int)BitOffsets.TF_ITEM_WEIGHED, value); }
        }

        public bool TF_PRICE_INQUIRE
        {
            get { return mBits.CheckBit((int)BitOffsets.TF_PRICE_INQUIRE); }
            set { Set((int)BitOffsets.TF_PRICE_INQUIRE, value); }
        }

        public bool TF_INVENTORY_INQUIRE
        {
            get { return mBits.CheckBit((int)BitOffsets.TF_INVENTORY_INQUIRE); }
            set { Set((int)BitOffsets.TF_INVENTORY_INQUIRE, value); }
        }

        public bool TF_BEVERAGE_ALREADY_PROMPTED
        {
            get { return mBits.CheckBit((int)BitOffsets.TF_BEVERAGE_ALREADY_PROMPTED); }
            set { Set((int)BitOffsets.TF_BEVERAGE_ALREADY_PROMPTED, value); }
        }

        public bool TF_REASON_ALREADY_PROMPTED
        {
            get { return mBits.CheckBit((int)BitOffsets.TF_REASON_ALREADY_PROMPTED); }
            set { Set((int)BitOffsets.TF_REASON_ALREADY_PROMPTED, value); }
        }
        public bool TF_CLEAR_DETAIL_SELECTION
        {
            get { return mBits.CheckBit((int)BitOffsets.TF_CLEAR_DETAIL_SELECTION); }
            set { Set((int)BitOffsets.TF_CLEAR_DETAIL_SELECTION, value); }
        }
        public bool TF_FIRE_NOW_TMED
        {
            get { return mBits.CheckBit((int)BitOffsets.TF_FIRE_NOW_TMED); }
            set { Set((int)BitOffsets.TF_FIRE_NOW_TMED, value); }
        }

        #endregion Public Properties

        /// <summary>
        /// Maps a boolean to SetBit or ResetBit so each property setter stays a single call.
        /// </summary>
        private void Set(int bit, bool value)
        {
            if (value)
            {
                mBits.SetBit(bit);
            }
            else
            {
                mBits.ResetBit(bit);
            }
        }

        /// <summary>
        /// Resets every bit, so every flag property reads false afterwards.
        /// </summary>
        internal void Clear()
        {
            mBits.ResetAll();
        }

        /// <summary>
        /// True when either the price inquiry flag or the inventory inquiry flag is set.
        /// </summary>
        public bool InquireActive()
        {
            return (TF_INVENTORY_INQUIRE || TF_PRICE_INQUIRE);
        }
    }
}
