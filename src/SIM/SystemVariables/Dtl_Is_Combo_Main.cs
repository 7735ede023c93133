/*
 * Reports 1 when the indexed check detail is a menu item flagged as a combo meal main, and 0 for
 * other detail types, unflagged items or unresolved indexes.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class Dtl_Is_Combo_Main : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                int isComboMain = 0;
                if (GetDetailValue(index) && checkDetailItem.DetailType == DtlType.MenuItem)
                {
                    isComboMain = (checkDetailItem as DbMenuItemDetail).IsComboMealMain ? 1 : 0;
                }
                return new value_type(isComboMain);
            }
        }
    }
}
