/*
 * Puts the workstation into offline operations. AllowCommand rejects the command when offline
 * operations are already active or a transaction has begun. RunCommand then checks that the RVC
 * parameters allow offline mode, asks the operator to confirm, and requests permission to go
 * offline.
 */
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Put POS in OFFLINE state.
    /// </summary>
    internal class Offline : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee() { return true; }
        protected override bool AllowedWithNoTransaction() { return true; }

        protected override CommandResult AllowCommand()
        {
            if (OP.OfflineState.IsOfflineOperations)
                return new CommandResult(EErrorIds.ALR_OFFLINE_OPS);

            return this.TestState(CommandHandlerBase.TestTransNotBegun);
        }

        protected override CommandResult RunCommand()
        {
            // Determine whether offline is allowed in RVC Parameters.
            if (!OP.OfflineState.OfflineIsAllowed)
                return new CommandResult(EErrorIds.OFFLINE_MODE_NOT_ALLOWED);

            // Ask the operator whether he really wants to go offline.
            if (!OP.AskQuestion(EConfirmIds.GO_OFFLINE))
                return CommandResult.Cancelled;

            var goOfflineResult = OP.OfflineState.GetPermissionAndGoOffline();
            if (goOfflineResult.IsFailed)
            {
                return goOfflineResult;
            }

            // GO_OFFLINE is recorded only after permission succeeded, since a failed result was
            // already returned above.
            OP.LastAction = new Action(OP.Text, EActionIds.GO_OFFLINE);
            return goOfflineResult;
        }
    }
}
