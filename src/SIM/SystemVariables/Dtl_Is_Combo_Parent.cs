/*
 * Reports 1 when the indexed check detail is a menu item flagged as a combo meal parent, and 0 for
 * other detail types, unflagged items or unresolved indexes.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class Dtl_Is_Combo_Parent : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                int isComboParent = 0;
                if (GetDetailValue(index) && checkDetailItem.DetailType == DtlType.MenuItem)
                {
                    isComboParent = (checkDetailItem as DbMenuItemDetail).IsComboMealParent ? 1 : 0;
                }
                return new value_type(isComboParent);
            }
        }
    }
}
