/*
 * Reports 1 when the indexed check detail is a menu item flagged as a combo meal side, and 0 for
 * other detail types, unflagged items or unresolved indexes.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class Dtl_Is_Combo_Side : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                int isComboSide = 0;
                if (GetDetailValue(index) && checkDetailItem.DetailType == DtlType.MenuItem)
                {
                    isComboSide = (checkDetailItem as DbMenuItemDetail).IsComboMealSide ? 1 : 0;
                }
                return new value_type(isComboSide);
            }
        }
    }
}
