using Elmetor.PosCore.Extensibility.SIM;

// used by SimCode
namespace Elmetor.Ops.SIM.SystemVariables
{
    /// <summary>
    /// System variable for maximum keys stored in a keyboard macro. Valid for all SIM.
    /// </summary>
    class MaxKybdMacro : OpsSystemVariable
    {
        #region Public Properties
        internal override value_type Value
        {
            get { return new value_type(EC.Global.MaxKybdMacroKeys); }
            set
            {
                // Values above 10000 are ignored without error, and the previous limit stays in
                // effect.
                int maxKeys = value.Int;
                if (maxKeys <= 10000)
                {
                    EC.Global.MaxKybdMacroKeys = maxKeys;
                }
            }
        }
        #endregion
    }
}
