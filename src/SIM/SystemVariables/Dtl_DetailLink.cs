/*
 * Returns the detail link of the check detail at the given index, narrowed to int, or 0 when the
 * index does not resolve to a detail.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class Dtl_DetailLink : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                long detailLink = 0L;
                if (GetDetailValue(index))
                {
                    detailLink = this.checkDetailItem.DetailLink;
                }
                return new value_type((int)detailLink);
            }
        }
    }
}
