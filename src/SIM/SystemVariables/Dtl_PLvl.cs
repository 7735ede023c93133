/*
 * Returns the price sequence number of a menu item detail at the index.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Dtl_PLvl : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                int seqnum = 0;

                if (GetDetailValue(index))
                {
                    // Both DetailType and the runtime type must say menu item; any other detail,
                    // or a MenuItem-typed detail that is not a DbMenuItemDetail, gives 0.
                    switch (checkDetailItem.DetailType)
                    {
                        case DtlType.MenuItem:
                            var detail = checkDetailItem as DbMenuItemDetail;

                            if (detail != null)
                            {
                                // The value passes through a byte cast before widening back to
                                // int, so the result always lies in 0 to 255.
                                seqnum = (byte)detail.PriceSeqNum;
                            }

                            break;
                        default:
                            break;

                    }

                }
                return new value_type(seqnum);
            }
        }
    }
}
