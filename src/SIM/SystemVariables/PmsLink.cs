/*
 * Returns the LinkIndex of the RvcParm interface link whose InterfaceID matches
 * Global.InterfaceID. It returns 0 when InterfaceID is not positive, when there is no transaction
 * state, or when no link matches.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class PmsLink : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                int returnValue = 0;
                if (this.Global.InterfaceID > 0 &&
                    OP.TransactionState != null)
                {
                    foreach (PosCore.DataStore.DbRecords.DbInterfaceLink ifLink in OP.TransactionState.RvcParm.InterfaceLinks)
                    {
                        // The loop does not stop at a match, so if several links share the ID, the
                        // last one's LinkIndex is returned.
                        if (ifLink.InterfaceID.Value == this.Global.InterfaceID)
                        {
                            returnValue = ifLink.LinkIndex;
                        }
                    }
                }
                return new value_type(returnValue);
            }
        }
    }
}
