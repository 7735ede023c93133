/*
 * Reports 1 when the indexed check detail is a menu item marked as a condiment, and 0 for other
 * detail types or indexes that do not resolve.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class Dtl_is_cond : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                int isCondiment = 0;
                if (GetDetailValue(index) && checkDetailItem.DetailType == DtlType.MenuItem)
                {
                    isCondiment = (checkDetailItem as DbMenuItemDetail).IsACondiment ? 1 : 0;
                }
                return new value_type(isCondiment);
            }
        }
    }
}
