/*
 * Supplies the main menu level for the base repricing command from the number carried by the
 * initiating command, cast to int, and always succeeds.
 */
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.Operations;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.CommandHandlers
{
    internal class ChangePriceMainLevel : ChangePriceMainLevelNLU
    {
        protected override CommandResult GetMenuLevel(out int level)
        {
            level = (int)InitiatingCommand.Number;

            return CommandResult.Success;
        }
    }
}
