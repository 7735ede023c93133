/*
 * Parses OpsContext.CheckTotalDue as currency at the base currency's decimal places and returns
 * it. It returns 0 when the string is null.
 */
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class TtlDue : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                decimal currentValue = 0;
                if (OP.OpsContext.CheckTotalDue != null)
                {
                    MathUtils.StringToCurrency(OP.OpsContext.CheckTotalDue, out currentValue, OP.OpsContext.CurrentBaseCurrencyDp);
                }
                return new value_type(currentValue);
            }
        }
    }
}
