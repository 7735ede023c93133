/*
 * Asks for a menu item class object number, either from digits already typed on the keypad or from
 * a menu item class selection list. It keeps that number in FilterGroupObjectNumber so that the
 * next menu item order only offers items of that class.
 */
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;

namespace Elmetor.Ops.CommandHandlers
{
	/// <summary>
	/// Filter menu items by menu item class.
	/// </summary>
	internal class FilterMenuItemByMenuItemClass : FilterMenuItem
	{
		protected override CommandResult DoCommand()
		{
			int menuItemClassObjNum;
			CommandResult result = GetMenuItemClassObjNum(out menuItemClassObjNum);
			if (result.IsFailed)
			{
				return result;
			}
			// Reached only for a result that is not failed, so a bad entry keeps whatever class
			// number was stored before.
			FilterGroupObjectNumber = menuItemClassObjNum;
			return result;
		}

		private CommandResult GetMenuItemClassObjNum(out int menuItemClassObjNum)
		{
			menuItemClassObjNum = 0;

			// Check if already entered
			if (!KeyboardData.IsEmpty)
			{
				// The read rejects anything outside 1 to 999999999. Clearing afterwards on both
				// paths stops the digits from being read again by a later command.
				if (!KeyboardData.Read(out menuItemClassObjNum, 1, 999999999, OP.OpsNumberFormatInfo))
				{
					KeyboardData.Clear();
					return KeyboardData.LastReadResult;
				}
				KeyboardData.Clear();
				return CommandResult.Success;
			}

			SelectionRequest menuItemClassNumberRequest = new SelectionRequest(DS, OP.OpsContext, SelectionRequestType.MenuItemClass);
			menuItemClassNumberRequest.Init(OP.Text, ETitlesIds.MENU_ITEM, EPromptsIds.ENTER_MENU_ITEM_CLASS);

			// With no menu item classes, this returns NO_MI_CLASS before the list would be run.
			if (menuItemClassNumberRequest.Entries.Count == 0)
				return new CommandResult(EErrorIds.NO_MI_CLASS);

			OP.RunRequest(menuItemClassNumberRequest);

			if (menuItemClassNumberRequest.SelectedEntry == null)
				return CommandResult.Cancelled;

			menuItemClassObjNum = (int)menuItemClassNumberRequest.SelectedEntry.Number;
			return CommandResult.Success;
		}
	}
}
