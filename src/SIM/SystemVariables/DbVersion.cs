/*
 * Returns the database version held by the ops environment.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class DbVersion : OpsSystemVariable
    {
        internal override value_type Value => new value_type(OP.DbVersion);
    }
}
