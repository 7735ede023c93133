/*
 * Sets the active visual state from the command's argument and moves the transaction to line
 * assembly.
 */
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Extensibility;

namespace Elmetor.Ops.CommandHandlers
{
    class VisualState : CommandHandlerBase
    {
        private int visualState;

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
            // When CF.TryParse returns false, the command fails with VisualStateParseError and
            // neither ActiveVisualState nor TransState changes.
            visualState = 0;
            if (!CF.TryParse(InitiatingCommand.Arguments, out visualState))
            {
                return new CommandResult(OpsText.EErrorIds.VisualStateParseError);
            }
            if (InitiatingCommand != null && InitiatingCommand.Arguments != null)
            {
                OP.ActiveVisualState = visualState;
            }
            
            // TransState becomes AssembleLine on every successful run.
            TransState = ETransState.AssembleLine;    
            return CommandResult.Success;
        }
    }
}
