/*
 * Returns the number of the current check from the ops context, or 0 when no check transaction is
 * active.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class CkNum : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                int checkNumber = 0;
                if (OP.CheckTransactionIsActive)
                {
                    checkNumber = OP.OpsContext.CheckNumber;
                }
                return new value_type(checkNumber);
            }
        }
    }
}
