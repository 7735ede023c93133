/*
 * Returns the cashier number recorded on the current check transaction, or 0 when no check
 * transaction is active.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class CkCshr : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                int transCashierNumber = 0;
                if (OP.CheckTransactionIsActive)
                {
                    transCashierNumber = OP.OpsContext.TransCashierNumber;
                }
                return new value_type(transCashierNumber);
            }
        }
    }
}
