/*
 * Provides the shared flow for commands that move to another page. A subclass supplies the page
 * number and panel name; RunCommand checks the number, looks the page up for the current revenue
 * center, and then hands off to OP.GoToNextPage.
 */
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
	/// <summary>
	/// CommandHandler base for next page commands.
	/// </summary>
	abstract class NextPageBase : CommandHandlerBase
	{
		protected abstract int GetNextPage();
		protected abstract string GetNextPanel();

		protected override bool AllowedWithNoEmployee()
		{
			return true;
		}

		protected override bool AllowedWithNoTransaction()
		{
			return true;
		}

		protected override bool AllowedInVoidMode()
		{
			return true;
		}

		protected override CommandResult AllowCommand()
		{
            return CommandResult.Success;
        }

		protected override CommandResult RunCommand()
		{
			// -1 ends quietly with Cancelled. NextPagePrompt returns it when there are no pages or
			// nothing is chosen. 0 is reported as NEXT_PAGE_NBR_ZERO.
			int nextPageNbr = GetNextPage();
			if(nextPageNbr == -1)
			{
				return CommandResult.Cancelled;
			}
			else if(nextPageNbr == 0)
			{
				return new CommandResult( OpsText.EErrorIds.NEXT_PAGE_NBR_ZERO );
			}
			
			// The panel is asked for only after the number passes both checks.
			string nextPanel = GetNextPanel();
			
			// The lookup is by object number within the current workstation's revenue center; a
			// number with no page there yields INVALID_PAGE_NBR, which carries that number.
			DbPage nextPagePanel = DS.ReadPageByObjectNumber((int)OpsProcessor.CurrentWsRvcId, nextPageNbr);
			if(nextPagePanel == null)
			{
                return new CommandResult(OpsText.EErrorIds.INVALID_PAGE_NBR, nextPageNbr );
			}

			// The state returns to AssembleLine before navigating, whatever GoToNextPage then
			// returns.
			TransState = ETransState.AssembleLine;
            return OP.GoToNextPage(nextPagePanel.ObjectNumber, nextPanel, InitiatingCommand.AlwaysDisplayNextPagePanel, InitiatingCommand);
        }
    }
}
