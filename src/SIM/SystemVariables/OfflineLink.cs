/*
 * Looks up the interface record for Global.InterfaceID in the data store and returns its
 * OfflineInterfaceNumber. It returns 0 when no such record is found.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class OfflineLink : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                int returnValue = 0;
                DbInterface dbIf = OP.DataStore.ReadInterfaceByNum((int)new DbKey.InterfaceID(Global.InterfaceID));
                if (dbIf != null)
                {
                    returnValue = dbIf.OfflineInterfaceNumber;
                }
                return new value_type(returnValue);
            }
        }
    }
}
