/*
 * Reports the family group object number from the menu item master behind a menu item detail.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Dtl_FamGrp : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                long famGroup = 0;

                if (GetDetailValue(index))
                {
                    // Other detail types skip the two data store reads entirely and return 0, as
                    // does a missing master record; the result is returned as decimal.
                    if (checkDetailItem is DbMenuItemDetail)
                    {
                        var mim = GetMenuItemMaster();

                        if (mim != null)
                        {
                            famGroup = mim.FamGrpObjNum;
                        }
                    }
                }
                return new value_type((decimal)famGroup);
            }
        }
    }
}
