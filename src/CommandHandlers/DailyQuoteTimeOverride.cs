/*
 * Hands the daily quote time override to OrderPrepQuotingHelper and is permitted with no open
 * transaction. RunCommand brackets the helper call with a named logger and returns the helper's
 * result unchanged, while AllowCommand returns Cancelled.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.FunctionLibrary;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops;
using Elmetor.Ops.State;
using Elmetor.Ops.Operations.Check;
using Elmetor.Ops.DTO;

namespace Elmetor.Ops.CommandHandlers
{
    class DailyQuoteTimeOverride : CommandHandlerBase
    {
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Cancelled;
        }

        protected override CommandResult RunCommand()
        {
            CLogger logger = new CLogger("Daily Quote Time Override");
            CommandResult result = OrderPrepQuotingHelper.GetDTODailyQuoteTimeOverride(OP);
            logger.End(result);
            return result;
        }
    }
}
