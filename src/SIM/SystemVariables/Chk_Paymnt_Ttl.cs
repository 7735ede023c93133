/*
 * Returns the payment applied to the active check, parsed from the context's text at the base
 * currency's decimal places; the result is 0 outside a check transaction or when there is no
 * payment text.
 */
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class Chk_Paymnt_Ttl : OpsSystemVariable
    {
        internal override value_type Value
        {
            get {
                decimal payment = default(decimal);
                if (OP.CheckTransactionIsActive && OP.OpsContext.CheckPayment != null)
                {
                    MathUtils.StringToCurrency(OP.OpsContext.CheckPayment, out payment, OP.OpsContext.CurrentBaseCurrencyDp);
                }
                return new value_type(payment);
            }
        }
    }
}
