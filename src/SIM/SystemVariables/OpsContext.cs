using Elmetor.PosCore.Extensibility.SIM;

// used by SimCode
namespace Elmetor.Ops.SIM.SystemVariables
{
    /// <summary>
    /// System variable for store the ref object of OpsContext, valid for all SIM.
    /// </summary>
    class OpsContext : OpsSystemVariable
    {
        #region Public Properties
        internal override value_type Value
        {
            // Hands scripts a reference to the OpsContext object itself rather than a scalar
            // value.
            get { return new value_type(OP.OpsContext); }
        }
        #endregion
    }
}
