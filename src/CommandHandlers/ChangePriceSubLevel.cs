/*
 * Takes the sub menu level for the base repricing command from the initiating command's number and
 * always succeeds.
 */
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore;

namespace Elmetor.Ops.CommandHandlers
{
    internal class ChangePriceSubLevel : ChangePriceSubLevelNLU 
    {
        protected override CommandResult GetMenuLevel(out int level)
        {
            level = (int)InitiatingCommand.Number;

            return CommandResult.Success;
        }
    }
}
