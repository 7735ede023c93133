/*
 * Reports 1 when the indexed check detail is a menu item that is a combo meal main or side, and 0
 * for other detail types or unresolved indexes.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class Dtl_Is_Combo : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                int isCombo = 0;
                if (GetDetailValue(index) && checkDetailItem.DetailType == DtlType.MenuItem)
                {
                    isCombo = (checkDetailItem as DbMenuItemDetail).IsComboMealMainOrSide ? 1 : 0;
                }
                return new value_type(isCombo);
            }
        }
    }
}
