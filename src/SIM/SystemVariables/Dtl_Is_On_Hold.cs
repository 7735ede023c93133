/*
 * Reads and sets the hold flag of the indexed menu item detail; other detail types read as 0 and
 * ignore writes.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class Dtl_Is_On_Hold : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                int onHold = 0;
                if (GetDetailValue(index) &&
                    checkDetailItem.DetailType == DtlType.MenuItem)
                {
                    onHold = ((checkDetailItem as DbMenuItemDetail).OnHold ? 1 : 0);
                }
                return new value_type(onHold);
            }
            set
            {
                // Any positive value, such as 2, holds the item, while zero or a negative value
                // releases it.
                if (GetDetailValue(index) &&
                    checkDetailItem.DetailType == DtlType.MenuItem
                    )
                {
                    (checkDetailItem as DbMenuItemDetail).SetItemHoldStatus(value.Int > 0);
                    // Flags the session to re-sort its check detail after the hold status changes.
                    OP.CheckSession.DoSortCheckDetail = true;
                }
            }
        }
    }
}
