/*
 * Lets the user choose the next page from every page of the current revenue center, each listed by
 * name under its object number. No pages or no selection returns -1, which NextPageBase turns into
 * Cancelled; the panel name is always empty.
 */
using System.Collections.Generic;

using Elmetor.Ops.Input;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.CommandHandlers
{
	class NextPagePrompt : NextPageBase
	{
		protected override int GetNextPage()
		{
			List<DbPage> pageNames = DS.ReadAllPages((int)OpsProcessor.CurrentWsRvcId);
			if(pageNames.Count == 0)
			{
				return -1;
			}
			
			SelectionRequest request = new SelectionRequest();
			
			request.Init("Next Page", "Select next page");
			
			foreach(DbPage page in pageNames)
			{
				request.Add(page.ObjectNumber, new FixedString(page.Name.ToString()));
			}
			
			OP.RunRequest(request);
			if(request.SelectedEntry == null)
			{
				return -1;
			}
			
			return (int)request.SelectedEntry.Number;
		}
		
		protected override string GetNextPanel()
		{
			return "";
		}
    }

}
