/*
 * Asks for a major group object number, either from digits already typed on the keypad or from a
 * major group selection list. It keeps that number in FilterGroupObjectNumber so that the next
 * menu item order is limited to that group.
 */
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;

namespace Elmetor.Ops.CommandHandlers
{
	/// <summary>
	/// Filter menu items by major group.
	/// </summary>
	internal class FilterMenuItemByMajorGroup : FilterMenuItem
	{
		protected override CommandResult DoCommand()
		{
			int majorGroupObjNum;
			CommandResult result = GetMajorGroupNum(out majorGroupObjNum);
			if (result.IsFailed)
			{
				return result;
			}
			// Only set when the result did not fail, so a failed read leaves the earlier value in
			// place.
			FilterGroupObjectNumber = majorGroupObjNum;
			return result;
		}

		private CommandResult GetMajorGroupNum(out int majorGroupObjNum)
		{
			majorGroupObjNum = 0;

			// Check if already entered
			if (!KeyboardData.IsEmpty)
			{
				// Accepts 1 to 999999999 only. The buffer is cleared whether or not the read
				// succeeds, so stale digits never reach the next command.
				if (!KeyboardData.Read(out majorGroupObjNum, 1, 999999999, OP.OpsNumberFormatInfo))
				{
					KeyboardData.Clear();
					return KeyboardData.LastReadResult;
				}
				KeyboardData.Clear();
				return CommandResult.Success;
			}

			SelectionRequest majorGroupNumberRequest = new SelectionRequest(DS, OP.OpsContext, SelectionRequestType.MajorGroup);
			majorGroupNumberRequest.Init(OP.Text, ETitlesIds.MENU_ITEM, EPromptsIds.ENTER_MAJOR_GROUP);

			// An empty major group list returns NO_MAJOR_GROUPS without showing the request.
			if (majorGroupNumberRequest.Entries.Count == 0)
				return new CommandResult(EErrorIds.NO_MAJOR_GROUPS);

			OP.RunRequest(majorGroupNumberRequest);

			if (majorGroupNumberRequest.SelectedEntry == null)
				return CommandResult.Cancelled;

			majorGroupObjNum = (int)majorGroupNumberRequest.SelectedEntry.Number;
			return CommandResult.Success;
		}
	}
}
