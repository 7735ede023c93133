/*
 * Feeds NextPageBase the page number and panel name carried on the initiating command itself.
 */
namespace Elmetor.Ops.CommandHandlers
{
	class NextPage : NextPageBase
	{
		protected override int GetNextPage()
		{
			return InitiatingCommand.NextPage;
		}
		
		protected override string GetNextPanel()
		{
			return InitiatingCommand.NextPanel;
		}

	}

}
