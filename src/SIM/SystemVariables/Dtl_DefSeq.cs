/*
 * Returns MiDefSeq of the detail at the given index as an int value, or 0 when the lookup fails or
 * the detail is not a DbMenuItemDetail.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Dtl_DefSeq : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                int seq = 0;

                if (GetDetailValue(index))
                {
                    var detail = checkDetailItem as DbMenuItemDetail;
                    if (detail != null)
                    {
                        seq = detail.MiDefSeq;
                    }
                }

                return new value_type(seq);
            }
        }
    }
}
