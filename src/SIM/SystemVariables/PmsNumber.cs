using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

// used by SimCode
namespace Elmetor.Ops.SIM.SystemVariables
{
    /// <summary>
    /// System variable for the PMS number. Valid for SIM TMED operation.
    /// </summary>
    internal class PmsNumber : OpsSystemVariable
    {
        #region Public Properties
        /// <summary>
        /// Returns the object number of the interface record read for Global.InterfaceID. If no
        /// record is found, it returns 0 rather than failing, so scripts see 0 when no interface is
        /// configured.
        /// </summary>
        internal override value_type Value
        {
            get
            {
                int pmsNum = 0;

                DbKey.InterfaceID iid = new DbKey.InterfaceID(Global.InterfaceID);
                DbRecords.DbInterface pms = OP.DataStore.ReadInterfaceByNum(iid);

                if (pms != null)
                {
                    pmsNum = pms.ObjectNumber;
                }

                return new value_type(pmsNum);
            }
        }
        #endregion
    }
}
