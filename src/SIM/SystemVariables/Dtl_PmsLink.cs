/*
 * Returns the InterfaceIndex of a tender media detail at the index, and 0 for every other case.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Dtl_PmsLink : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                int pmspostingType = 0;

                if (GetDetailValue(index))
                {
                    switch (checkDetailItem.DetailType)
                    {
                        case DtlType.TenderMedia:
                            // DetailType is checked first and the cast second, so a detail marked
                            // TenderMedia whose object is not a DbTenderMediaDetail also yields 0,
                            // just like a failed lookup or a menu item, discount or service charge
                            // detail.
                            var detail = checkDetailItem as DbTenderMediaDetail;

                            if (detail != null)
                            {
                                pmspostingType = detail.InterfaceIndex;
                            }

                            break;
                        default:
                            break;

                    }

                }
                return new value_type(pmspostingType);

            }
        }
    }
}
