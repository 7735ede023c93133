/*
 * Returns GetSimKey's result for KeyType.Key_Exit as this variable's value, with nothing else
 * added.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Key_Exit : OpsKeySystemVariable
    {
        internal override value_type Value
        {
            get { return GetSimKey(KeyType.Key_Exit); }
        }
    }
}
