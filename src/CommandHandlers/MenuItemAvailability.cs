/*
 * Opens the menu item availability editor by pushing a SelectMenuItem request onto the operation's
 * request stack. Before that it checks waste mode, a signed-in employee and three role privileges.
 * It can run with no transaction open.
 */
namespace Elmetor.Ops.CommandHandlers
{
    #region Using Directives

    using Elmetor.Ops;
    using Elmetor.Ops.Operations.MenuItem;

    using OpsText;

    #endregion

    internal class MenuItemAvailability : CommandHandlerBase
    {
        #region Override Methods

        /// <summary>
        /// <see cref="Elmetor.Ops.Commands.CommandHandlerBase.AllowedWithNoTransaction" />
        /// </summary>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        /// <summary>
        /// <see cref="Elmetor.Ops.Commands.CommandHandlerBase.AllowCommand" />
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            // Waste mode blocks the command with the voided-or-totaled error before any state test
            // runs.
            if (CS.GuestCheck.IsWasteActive)
            {
                return new CommandResult(EErrorIds.cannotOperateOnVoidedOrTotaledOrder);
            }

            return TestState(TestEmployeeSignedIn);
        }

        /// <summary>
        /// <see cref="Elmetor.Ops.Commands.CommandHandlerBase.RunCommand" />
        /// </summary>
        protected override CommandResult RunCommand()
        {
            // Check permissions
            if (!CS.EmplSession.RolePrivileges.RunPmc || !CS.EmplSession.RolePrivileges.ViewMenuItems
                || !CS.EmplSession.RolePrivileges.ChangeMenuItemAvailability)
            {
                // All three privileges are needed; if any one is missing the result is
                // notAuthorized and no request is pushed.
                return new CommandResult(EErrorIds.notAuthorized);
            }

            // The parameter is passed to the constructor to indicate which pages to show, used in logic.
            var request = new SelectMenuItem(this.OP,
                NextPageType.EditMenuItemAvailability,
                this.CS.RvcParm.General.UseAllDefsInAvailability ? MenuItemInfoListType.AllDefinitions : MenuItemInfoListType.LimitedByLevel);
            // The request also gets the signed-in employee's privilege set, along with the page
            // type and the list type picked from the RVC setting.
            request.RolePrivilegeSet = this.CS.EmplSession.RolePrivileges;
            this.OP.PushStackableRequest(request);

            // Success is returned as soon as the request is pushed; no result from the request is
            // checked here.
            return CommandResult.Success;
        }

        #endregion
    }
}
