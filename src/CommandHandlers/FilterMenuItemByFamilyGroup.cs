/*
 * Asks for a family group object number, either from digits already typed on the keypad or from a
 * family group selection list. It keeps that number in FilterGroupObjectNumber so that the next
 * menu item order is limited to that group.
 */
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;

namespace Elmetor.Ops.CommandHandlers
{
	/// <summary>
	/// Filter menu items by family group.
	/// </summary>
	internal class FilterMenuItemByFamilyGroup : FilterMenuItem
	{
		protected override CommandResult DoCommand()
		{
			int familyGroupObjNum;
			CommandResult result = GetFamilyGroupNum(out familyGroupObjNum);
			if (result.IsFailed)
			{
				return result;
			}
			// Only reached when the result did not fail, so a failed entry leaves
			// FilterGroupObjectNumber unchanged.
			FilterGroupObjectNumber = familyGroupObjNum;
			return result;
		}

		private CommandResult GetFamilyGroupNum(out int familyGroupObjNum)
		{
			familyGroupObjNum = 0;

			// Check if already entered
			if (!KeyboardData.IsEmpty)
			{
				// Typed digits must read as 1 to 999999999. The keypad buffer is cleared on both
				// outcomes so the digits do not carry over to the next command.
				if (!KeyboardData.Read(out familyGroupObjNum, 1, 999999999, OP.OpsNumberFormatInfo))
				{
					KeyboardData.Clear();
					return KeyboardData.LastReadResult;
				}
				KeyboardData.Clear();
				return CommandResult.Success;
			}

			SelectionRequest familyGroupNumberRequest = new SelectionRequest(DS, OP.OpsContext, SelectionRequestType.FamilyGroup);
			familyGroupNumberRequest.Init(OP.Text, ETitlesIds.MENU_ITEM, EPromptsIds.ENTER_FAMILY_GROUP);

			// With no family groups configured, this returns NO_FAM_GROUPS before any list is
			// shown.
			if (familyGroupNumberRequest.Entries.Count == 0)
				return new CommandResult(EErrorIds.NO_FAM_GROUPS);

			OP.RunRequest(familyGroupNumberRequest);

			if (familyGroupNumberRequest.SelectedEntry == null)
				return CommandResult.Cancelled;

			familyGroupObjNum = (int)familyGroupNumberRequest.SelectedEntry.Number;
			return CommandResult.Success;
		}
	}
}
