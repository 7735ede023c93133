/*
 * Returns the transaction cashier number from the ops context, without needing an active check
 * transaction.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class TrCshr : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                return new value_type(OP.OpsContext.TransCashierNumber);
            }
        }
    }
}
