/*
 * Returns payments already applied to the check, parsed from context text at base currency
 * precision; unlike Chk_Paymnt_Ttl, it does not need an active check transaction.
 */
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class PrevPay : OpsSystemVariable
    {
        internal override value_type Value {
            get {
                decimal payment = default(decimal);
                if (this.OP.OpsContext.CheckPayment != null)
                {
                    MathUtils.StringToCurrency(this.OP.OpsContext.CheckPayment, out payment, this.OP.OpsContext.CurrentBaseCurrencyDp);
                }
                return new value_type(payment);
            }
        }
    }
}
