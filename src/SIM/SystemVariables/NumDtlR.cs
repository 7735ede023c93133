/*
 * Counts the details in the guest check's flattened current round list.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class NumDtlR : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                int number = 0;

                // When OpsSimGlobal.UseSortedDetail is set, the count is skipped and 0 is
                // returned.
                if (!OpsSimGlobal.UseSortedDetail)
                {
                    // A missing session, a missing guest check or an inactive check transaction
                    // also gives 0.
                    if ((OP.CheckSession != null)
                        && (OP.CheckSession.GuestCheck != null)
                        && OP.CheckSession.GuestCheck.CheckTransactionIsActive)
                    {
                        // The list is walked only to count it, adding one per item yielded.
                        foreach (var checkDetailItem in OP.CheckSession.GuestCheck.Detail.GetFlattenedCurrentRoundList(OP.CheckSession.GuestCheck))
                        {
                            number++;
                        }
                    }
                }
                return new value_type(number);
            }
        }
    }
}
