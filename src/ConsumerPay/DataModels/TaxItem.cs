/*
 * Tax line that is a ChargeItem with no added members.
 */
namespace Elmetor.Ops.ConsumerPay.DataModels
{
    class TaxItem : ChargeItem
    {
        public TaxItem() { }
    }
}
