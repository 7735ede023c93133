/*
 * Changes the main menu level to a number typed on the keyboard, or else to one chosen from a list
 * of named levels. An invalid typed value shows its error and then falls through to the list
 * instead of failing the command. Unlike the base class, it does not require the transaction to be
 * idle.
 */
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;

namespace Elmetor.Ops.CommandHandlers
{
    internal class MainMenuLevelNlu : MainMenuLevelBase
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
                // A typed value is accepted from 0 up to the highest configured level index.
                if (KeyboardData.Read(out level, 0, CS.RvcDesc.MainMenuLevels.Length - 1, OP.OpsNumberFormatInfo))
                {
                    KeyboardData.Clear();
                    return CommandResult.Success;
                }

                // The error is shown here, but the command continues to the selection list.
                KeyboardData.Clear();
                OP.ShowError(KeyboardData.LastReadResult);
            }

            SelectionRequest request = new SelectionRequest();
            request.Init(OP.Text, ETitlesIds.MenuLevels, EPromptsIds.SelectNLU);

            // The list offers indices 1 through Length - 2, leaving out index 0 and the last
            // entry. For example, 10 configured levels give list entries 1 to 8, and entries whose
            // names are blank in the default language are skipped.
            for (int i = 0; i < CS.RvcDesc.MainMenuLevels.Length - 2; ++i)
            {
                request.AddIfNotBlank(i + 1, CS.RvcDesc.MainMenuLevels[i + 1].Name, CS.Languages.DefaultLangID);
            }

            OP.RunRequest(request);
            if (request.SelectedEntry == null)
            {
                return CommandResult.Cancelled;
            }

            // The entry number is the level index added above.
            level = (int)request.SelectedEntry.Number;
            return CommandResult.Success;
        }
    }
}
