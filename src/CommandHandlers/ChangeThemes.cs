/*
 * Command handler that allows itself with no signed-in employee and no open transaction. Its own
 * permission check always passes, and RunCommand returns success without reading or changing any
 * session state.
 */
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops;
using Elmetor.Ops.State;

namespace Elmetor.Ops.CommandHandlers
{
    internal class ChangeThemes : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            return CommandResult.Success;
        }
    }
}
