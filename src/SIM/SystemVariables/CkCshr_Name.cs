/*
 * Returns the cashier name recorded on the current check transaction, or an empty string when no
 * transaction is active or the name is null.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class CkCshr_Name : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                string transCashierName = string.Empty;
                if (OP.CheckTransactionIsActive && OP.OpsContext.TransCashierName != null)
                {
                    transCashierName = OP.OpsContext.TransCashierName;
                }
                return new value_type(transCashierName);
            }
        }
    }
}
