using Elmetor.PosCore.Extensibility.SIM;

// used by SimCode
namespace Elmetor.Ops.SIM.SystemVariables
{
    /// <summary>
    /// System variable to check if current running process is center. Valid for all SIM.
    /// </summary>
    class Center : OpsSystemVariable
    {
        #region Public Properties
        internal override value_type Value
        {
            get
            {
                // Always -1, with no setter, regardless of the running process.
                return new value_type(-1);
            }            
        }
        #endregion
    }
}
