/*
 * Exposes the language ID currently active in the ops context as a script value, read fresh on
 * every access.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class Active_LangID : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                return new value_type(OP.OpsContext.CurrentLangId);
            }
        }
    }
}
