/*
 * Selects the transaction revenue center by the command's index, which ValidateRvcIndex checks
 * first, then runs the shared TransactionRvcBase flow.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.OpsText;

namespace Elmetor.Ops.CommandHandlers
{
    internal class TransactionRvcIndex : TransactionRvcBase
    {
        protected override CommandResult ValidateCommandNumber()
        {
            return ValidateRvcIndex(EErrorIds.InvalidRvcIndex);
        }

        protected override CommandResult IdentifyRvc(out DbKey.RevCtrID rvcId)
        {
            return IdentifyRvcByIndex(out rvcId);
        }
    }
}
