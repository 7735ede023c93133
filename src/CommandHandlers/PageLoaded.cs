/*
 * Turns a page-loaded command into an OpsPageLoadedEventArgs raised through OP, and then returns
 * the state to AssembleLine. The command number, cast to int, is the event's argument; no employee
 * or transaction is needed.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops.CommandHandlers
{
    class PageLoaded : CommandHandlerBase
    {
        #region Public Members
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
            OpsPageLoadedEventArgs eventArgs = new OpsPageLoadedEventArgs((int)this.InitiatingCommand.Number);
            OP.RaiseEvent(eventArgs);
            TransState = ETransState.AssembleLine;
            return CommandResult.Success;
        }
        #endregion

    }

}
