/*
 * Returns the RVC name, taking the ops context's text first, then the transaction state's RVC
 * parameter name, and an empty string when neither exists.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class RVC_Name : OpsSystemVariable
    {
        internal override value_type Value {
            get {
                string rvcName = "";
                if (OP.OpsContext.RvcName != null)
                {
                    rvcName = OP.OpsContext.RvcName;
                }
                else if (OP.TransactionState != null && OP.TransactionState.RvcParm != null)
                {
                    rvcName = OP.TransactionState.RvcParm.Name.ToString();
                }
                return new value_type(rvcName);
            }
        }
    }
}
