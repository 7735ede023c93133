/*
 * Returns the transaction detail count kept in OpsSimGlobal, but only in unsorted detail mode with
 * an active check transaction; in any other case it returns 0.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class NumDtlT : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                int detailCount = 0;
                if (!OpsSimGlobal.UseSortedDetail && OP.CheckSession != null &&
                    OP.CheckSession.GuestCheck != null && OP.CheckSession.GuestCheck.CheckTransactionIsActive)
                {
                    detailCount = OpsSimGlobal.NumTransactionDetail;
                }
                return new value_type(detailCount);
            }
        }
    }
}
