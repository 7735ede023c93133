/*
 * Returns the zero-based position of the last transaction detail that is not a reference, scanning
 * backwards from the end of the detail list.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Dtl_Index : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                int transactionDetaEndIndex = OpsSimGlobal.GetNumTransactionDetail() - 1;

                //always skip the reference detail, because it is part of the check header record.

                while ((transactionDetaEndIndex >= 0)
                      && OpsSimGlobal.CheckType(transactionDetaEndIndex, DtlType.Reference))
                {
                    transactionDetaEndIndex--;
                }

                // An empty list, or one made only of reference details, leaves the index at -1;
                // clamping gives 0. For example with 5 details whose last two are references, the
                // loop goes 4, 3, 2 and returns 2.
                if (transactionDetaEndIndex < 0)
                {
                    transactionDetaEndIndex = 0;
                }

                return new value_type(transactionDetaEndIndex);
            }
        }
    }
}
