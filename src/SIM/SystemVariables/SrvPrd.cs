/*
 * Returns the serving period number, parsed from the ops context's text with int.Parse, or 0 when
 * that text is null.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class SrvPrd : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                if (OP.OpsContext.ServingPeriodNumber != null)
                {
                    return new value_type(int.Parse(OP.OpsContext.ServingPeriodNumber));
                }
                return new value_type(0);
            }
        }
    }
}
