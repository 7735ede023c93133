/*
 * Exposes the context's current parent item, OP.OpsContext.CurrentParentItem, wrapped in a
 * value_type and read fresh on each access.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class DtlSelected : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                return new value_type(OP.OpsContext.CurrentParentItem);
            }
        }
    }
}
