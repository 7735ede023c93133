/*
 * Returns the check total as payments already made plus the amount still due, both parsed from
 * context text at base currency precision.
 */
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class Chk_Ttl : OpsSystemVariable
    {
        internal override value_type Value {
            get {
                decimal totalDue = default(decimal);
                // Both amounts start at zero, so a missing string or an inactive transaction adds
                // nothing to the sum.
                decimal payment = totalDue;
                if (OP.CheckTransactionIsActive)
                {
                    if (OP.OpsContext.CheckPayment != null)
                    {
                        MathUtils.StringToCurrency(OP.OpsContext.CheckPayment, out payment, OP.OpsContext.CurrentBaseCurrencyDp);
                    }
                    if (OP.OpsContext.CheckTotalDue != null)
                    {
                        MathUtils.StringToCurrency(OP.OpsContext.CheckTotalDue, out totalDue, OP.OpsContext.CurrentBaseCurrencyDp);
                    }
                }
                // For payment text 10.00 and due text 5.50 the result is 15.50.
                return new value_type(payment + totalDue);
            }
        }
    }
}
