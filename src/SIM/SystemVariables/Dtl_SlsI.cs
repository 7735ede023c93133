/*
 * Reports the sales itemizer index taken from the menu item class of a menu item detail.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Dtl_SlsI : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                long dtlSlsI = 0;

                if (GetDetailValue(index))
                {
                    // Other detail types skip the class lookup and give 0, as does a missing
                    // class; the long is widened to decimal before wrapping.
                    if (checkDetailItem is DbMenuItemDetail)
                    {
                        DbMenuItemClass mic = GetMenuItemClass();

                        if (mic != null)
                        {
                            dtlSlsI = mic.SlsItmzrIndex;
                        }
                    }
                }
                return new value_type((decimal)dtlSlsI);
            }
        }
    }
}
