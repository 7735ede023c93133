using Elmetor.PosCore.Extensibility.SIM;

// used by SimCode
namespace Elmetor.Ops.SIM.SystemVariables
{
    /// <summary>
    /// System variable for employee Tran ID of check openning by this terminal. Valid for all SIM.
    /// </summary>
    class OpenChk_TrEmpId : OpsOpenChkSystemVariable
    {
        #region Public Properties
        internal override value_type this[int index]
        {
            get
            {
                // Returns the employee id of the summary at the 1-based index. Range checking
                // happens in GetItem.
                return new value_type(GetItem(index).EmployeeId);
            }
        }
        #endregion
    }
}
