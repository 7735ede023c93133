/*
 * Base for the menu item filter commands: RunCommand times the subclass DoCommand and then stores
 * this handler in OP.FilterMI, where OrderMenuItem.GetMenuItemList reads it once and clears it.
 */
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;

namespace Elmetor.Ops.CommandHandlers
{
	/// <summary>
	/// Base class for MI filter command handlers.
	/// </summary>
	internal class FilterMenuItem : CommandHandlerBase
	{
		#region ICommandHandler

		protected override bool AllowedWithNoTransaction()
		{
			return true;
		}

		protected override CommandResult AllowCommand()
		{
			return MenuItemAllowCommand();
		}

		protected override CommandResult RunCommand()
		{
			var elapsedTime = new CLogger("Filter Menu Item");
			CommandResult result = DoCommand();
			elapsedTime.End(result);
			// The handler is stored even when DoCommand failed or was cancelled.
			OP.FilterMI = this;
			return result;
		}

		#endregion

		protected virtual CommandResult DoCommand()
		{
			throw new System.Exception(string.Format(OP.Text.GetString(ECommandErrorsIds.NOT_IMPLEMENTED), InitiatingCommand.Command));
		}

		/// <summary>
		/// A value of 0 means no filter, and GetMenuItemList ignores a stored handler whose number
		/// is still 0.
		/// </summary>
		public int FilterGroupObjectNumber { get; set; } = 0;
	}
}
