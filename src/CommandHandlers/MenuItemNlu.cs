/*
 * Declares the NLU group button handler with the same employee, transaction and menu-level rules
 * as the other menu item handlers. Running it returns a NotImplemented result without ordering
 * anything.
 */
namespace Elmetor.Ops.CommandHandlers
{
    using Elmetor.Ops.Operations;
    using Elmetor.Ops.State;

    /// <summary>
    /// Handles the case where the user presses the "NLU Group" menu button.
    /// </summary>
    internal class MenuItemNlu : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee() { return false; }
        protected override bool AllowedWithNoTransaction() { return true; }
        protected override bool RestoreMenuLevelsOnFailure() { return true; }
        protected override bool RequiresUIUpdate() { return true; }
        protected override CommandResult AllowCommand() { return MenuItemAllowCommand(); }
        
        protected override void PostCommand()
        {
            this.CS.TF_RETURN = false;
        }

        protected override CommandResult RunCommand()
        {
            return CommandResult.NotImplemented;
        }

        /// <summary>
        /// Takes the NLU group id directly from the initiating command's number, cast to int, and
        /// always succeeds.
        /// </summary>
        private CommandResult GetMiNluGroupId(out int nluGroupId)
        {
            nluGroupId = (int)this.InitiatingCommand.Number;
            return CommandResult.Success;
        }
    }
}
