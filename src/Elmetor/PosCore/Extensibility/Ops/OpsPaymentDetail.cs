/*
 * Extends the tender media detail wrapper with a payment object supplied at construction, which
 * PaymentData returns unchanged.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;

namespace Elmetor.PosCore.Extensibility.Ops
{
    /// <summary>
    /// Name: OpsPaymentDetail
    /// Purpose: Wraps detail and payment data objects for external use
    /// </summary>
    [APIIgnoreClassAttribute]
    public class OpsPaymentDetail : OpsTenderMediaDetail
    {
        private Elmetor.Payment.PayableBase mData;
        /// <summary>
        /// The detail and guest check go to the base wrapper; only the payment object is kept here.
        /// </summary>
        public OpsPaymentDetail(Elmetor.PosCore.DataStore.DbRecords.DbTenderMediaDetail dtl, Elmetor.PosCore.DataStore.DbRecords.GuestCheck gc, Elmetor.Payment.PayableBase data) :
            base(dtl, gc)
        {
            mData = data;
        }

        public Elmetor.Payment.PayableBase PaymentData
        {
            get
            {
                return mData;
            }
        }
    }
}
