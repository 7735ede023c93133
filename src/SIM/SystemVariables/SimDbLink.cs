using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

// used by SimCode
namespace Elmetor.Ops.SIM.SystemVariables
{
    /// <summary>
    /// System variable for the SIM database interface number. Valid for SIM TMED operation.
    /// </summary>
    internal class SimDbLink : OpsSystemVariable
    {
        #region Public Properties
        /// <summary>
        /// Reads the same interface record as PmsNumber but exposes its SIM database interface
        /// number. If the record is missing, it returns 0.
        /// </summary>
        internal override value_type Value
        {
            get
            {
                int simDbLink = 0;

                DbKey.InterfaceID iid = new DbKey.InterfaceID(Global.InterfaceID);
                DbRecords.DbInterface pms = OP.DataStore.ReadInterfaceByNum(iid);

                if (pms != null)
                {
                    simDbLink = pms.SimDbInterfaceNumber;
                }

                return new value_type(simDbLink);
            }
        }
        #endregion
    }
}
