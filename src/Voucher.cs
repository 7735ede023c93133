/*
 * Holds a payment voucher's data and extensibility detail, and lazily builds the payable object
 * from that detail.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Payment;

namespace Elmetor.Ops
{
    internal class Voucher
    {
        private Elmetor.Payment.PayableBase _payableObject;
        internal PaymentVoucherData PaymentVoucher { get; set; }
        internal DbExtensibilityDataDetail PaymentVoucherDetail { get; set; }
        internal DbExtensibilityDataDetailList PaymentVoucherChildren { get; set; }

        internal Elmetor.Payment.PayableBase PayableObject
        {
            get
            {
                // With no detail set, null is returned without consulting any cached object.
                if (PaymentVoucherDetail != null)
                {
                    // The object is built on first access and reused afterwards.
                    if (_payableObject == null)
                    {
                        _payableObject = CreditAuthorizationUtilities.GetPayableObjectFromVoucher(PaymentVoucherDetail);
                    }

                    return _payableObject;
                }

                return null;
            }
        }
    }
}
