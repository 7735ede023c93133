/*
 * Changes the sub menu level to a number typed on the keyboard, or else to one chosen from a list
 * of named sub levels. An invalid typed value shows its error and then falls through to the list
 * instead of failing the command. Unlike the base class, it does not require the transaction to be
 * idle.
 */
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;

namespace Elmetor.Ops.CommandHandlers
{
    internal class SubMenuLevelNlu : SubMenuLevelBase
    {
        protected override CommandResult AllowCommand()
        {
            return TestState(TestCashierActive | TestNotCreditCardPosting);
        }

        protected override CommandResult GetMenuLevel(out int level)
        {
            level = 0;

            if (!KeyboardData.IsEmpty)
            {
                // A typed value is accepted only within the same range of sub levels that the
                // selection list offers.
                if (KeyboardData.Read(out level, 1, CS.RvcDesc.SubMenuLevels.Length - 2, OP.OpsNumberFormatInfo))
                {
                    KeyboardData.Clear();
                    return CommandResult.Success;
                }

                // The error is shown here, but the command continues to the selection list.
                KeyboardData.Clear();
                OP.ShowError(KeyboardData.LastReadResult);
            }
            SelectionRequest request = new SelectionRequest();
            request.Init(OP.Text, ETitlesIds.SubMenus, EPromptsIds.SelectNLU);

            // The list offers indices 1 through Length - 2, leaving out index 0 and the last
            // entry. For example, 10 configured sub levels give entries 1 to 8, and entries whose
            // names are blank in the default language are skipped.
            for (int i = 0; i < CS.RvcDesc.SubMenuLevels.Length - 2; ++i)
            {
                request.AddIfNotBlank(i + 1, CS.RvcDesc.SubMenuLevels[i + 1].Name, CS.Languages.DefaultLangID);
            }

            OP.RunRequest(request);
            if (request.SelectedEntry == null)
            {
                return CommandResult.Cancelled;
            }

            // The entry number is the sub level index added above.
            level = (int)request.SelectedEntry.Number;
            return CommandResult.Success;

        }
    }
}
