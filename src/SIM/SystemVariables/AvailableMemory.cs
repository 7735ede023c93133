using Elmetor.PosCore.Extensibility.SIM;

// used by SimCode
namespace Elmetor.Ops.SIM.SystemVariables
{
    /// <summary>
    /// System variable for available memory, valid for all SIM.
    /// </summary>
    class AvailableMemory : OpsSystemVariable
    {
        #region Public Properties
        internal override value_type Value
        {
            // Passes the OpsContext figure through unchanged.
            get { return new value_type(OP.OpsContext.AvailableMemory); }
        }
        #endregion
    }
}
