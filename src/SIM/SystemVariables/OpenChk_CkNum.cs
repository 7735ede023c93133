using Elmetor.PosCore.Extensibility.SIM;

// used by SimCode
namespace Elmetor.Ops.SIM.SystemVariables
{
    /// <summary>
    /// System variable for check number of check openning by this terminal. Valid for all SIM.
    /// </summary>
    class OpenChk_CkNum : OpsOpenChkSystemVariable
    {
        #region Public Properties
        internal override value_type this[int index]
        {
            get
            {
                // Returns the check number of the summary at the 1-based index. Range checking
                // happens in GetItem.
                return new value_type(GetItem(index).CheckNumber);
            }
        }
        #endregion
    }
}
