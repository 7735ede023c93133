/*
 * Returns the workstation to online state. The command is rejected when the workstation is already
 * online or a transaction has begun. Otherwise it requires a live connection and permission, then
 * records GO_ONLINE as the last action.
 */
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;

namespace Elmetor.Ops.CommandHandlers {
    /// <summary>
    /// Handle OPERATIONS STATE.ONLINE command.
    /// </summary>
    internal class Online : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee() { return true; }
        protected override bool AllowedWithNoTransaction() { return true; }

        protected override CommandResult AllowCommand()
        {
            if (OP.OfflineState.IsOnline)
                return new CommandResult(EErrorIds.ALREADY_ONLINE);

            return this.TestState(CommandHandlerBase.TestTransNotBegun);
        }

        protected override CommandResult RunCommand()
        {
            // Is this workstation connected?
            if (!OP.OfflineState.IsConnected())
                return new CommandResult(EErrorIds.NOT_CONNECTED);

            var goOnlineResult = OP.OfflineState.GetPermissionAndGoOnline(null);
            if (goOnlineResult.IsFailed)
            {
                return goOnlineResult;
            }

            OP.LastAction = new Action(OP.Text, EActionIds.GO_ONLINE);
            // Plain Success is returned here rather than goOnlineResult itself.
            return CommandResult.Success;
        }
    }
}
