using Elmetor.PosCore.Extensibility.SIM;

// used by SimCode
namespace Elmetor.Ops.SIM.SystemVariables
{
    /// <summary>
    /// System variable for workstation id when check openning by this terminal. Valid for all SIM.
    /// </summary>
    class OpenChk_WsId : OpsOpenChkSystemVariable
    {
        #region Public Properties
        internal override value_type this[int index]
        {
            get
            {
                // Returns the owning workstation id of the summary at the 1-based index. Range
                // checking happens in GetItem.
                return new value_type(GetItem(index).OwnerWorkstationId);
            }
        }
        #endregion
    }
}
