/*
 * Returns GetSimKey's result for KeyType.Key_Page_Up as this variable's value, with nothing else
 * added.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Key_Page_Up : OpsKeySystemVariable
    {
        internal override value_type Value
        {
            get { return GetSimKey(KeyType.Key_Page_Up); }
        }
    }
}
