/*
 * Returns GetSimKey's result for KeyType.Key_Down_Arrow as this variable's value, with nothing
 * else added.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Key_Down_Arrow : OpsKeySystemVariable
    {
        internal override value_type Value
        {
            get { return GetSimKey(KeyType.Key_Down_Arrow); }
        }
    }
}
