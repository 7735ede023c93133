/*
 * Returns the workstation subtype from the transaction state's workstation definition as an
 * integer, or 0 when the state or the definition is missing.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class WSSubType : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                if (OP.TransactionState != null && OP.TransactionState.UwsDef != null)
                {
                    return new value_type((int)OP.TransactionState.UwsDef.WkstaSubType);
                }
                return new value_type(0);
            }
        }
    }
}
