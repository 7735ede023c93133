using System.Collections.Generic;
using Elmetor.Ops.Input;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
	/// <summary>
	/// Select menu item based on report name obtained from MenuItemDefinition Name1.
	/// </summary>
	internal class OrderMenuItemByName1 : OrderMenuItem
	{
		#region OrderMenuItem

		protected override void FilterByNameType(SearchRequest req, SortedList<int, DbMenuItemDefinition> miList)
		{
			foreach (KeyValuePair<int, DbMenuItemDefinition> kvp in miList)
			{
				// Items with an empty Name1 are left out of the search list.
				if (kvp.Value.Name1.ToString().Length > 0)
				{
					req.Add(kvp.Key, kvp.Value.Name1);
				}
			}
		}

		#endregion
	}
}
