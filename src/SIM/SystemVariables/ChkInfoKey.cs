/*
 * Reads and writes a check info key kept in OpsSimGlobal, so later reads return the last key
 * stored.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class ChkInfoKey : OpsSystemVariable
    {
        internal override value_type Value {
            get {
                return new value_type(OpsSimGlobal.ChkInfoKey);
            }
            set {
                // Null or empty text is ignored and the previous key is kept.
                if (value.Str != null && value.Str.Length > 0)
                {
                    OpsSimGlobal.ChkInfoKey = value.Str;
                }
            }
        }
    }
}
