/*
 * Pairs a class ID with the cash pull amount for that class. Both values are set once in the
 * constructor and only read after that.
 */
using System;

namespace Elmetor.Ops.CashManagement
{
    internal class ClassCashPullBalance
    {
        private long mClassID;
        private Decimal mCashPullAmount;

        internal ClassCashPullBalance(long classId, Decimal cashPullAmount)
        {
            this.mClassID = classId;
            this.mCashPullAmount = cashPullAmount;
        }

        internal long ClassID { get { return mClassID; } }

        internal Decimal CashPullAmount { get { return mCashPullAmount; } }
    }
}
