/*
 * Orders a menu item by its master object number, either typed on the keypad or chosen in a search
 * list. The search list is built by GetMenuItemList from every definition in the current revenue
 * center, or from the subset picked by a pending FilterMenuItem handler in OP.FilterMI. That list
 * keeps one definition per master, namely the first one active at the check's current main and sub
 * level with a non-zero class. Subclasses fill the search through FilterByNameType or the NLU
 * helpers.
 */
using System.Collections.Generic;
using System.Linq;
using Elmetor.Ops.Input;
using Elmetor.Ops.Operations;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
	/// <summary>
	/// Base class for ordering menu items.
	/// </summary>
	internal class OrderMenuItem : CommandHandlerBase
	{
		/// <summary>
		/// Set by GetMenuItemList when it takes a pending filter, and read afterwards to mark the
		/// search as filtered.
		/// </summary>
		protected FilterMenuItem filterMi;

		#region ICommandHandler

		protected override bool AllowedWithNoTransaction()
		{
			return true;
		}

		protected override CommandResult AllowCommand()
		{
			return MenuItemAllowCommand();
		}

		/// <summary>
		/// Does nothing here, so this class alone shows an empty search. Subclasses add the list
		/// entries.
		/// </summary>
		protected virtual void FilterByNameType(SearchRequest req, SortedList<int, DbMenuItemDefinition> miList) { }

		protected override CommandResult RunCommand()
		{
			int menuItemObjectNumber;
			CommandResult result = GetMenuItemObjectNumber(out menuItemObjectNumber);
			if (result.IsFailed)
			{
				return result;
			}

			// Clears the pending filter here as well, because the keypad path never calls
			// GetMenuItemList and would otherwise leave the filter for a later order.
			OP.FilterMI = null;

			var elapsedTime = new CLogger("Order Menu Item");
			MenuItemNumberParameters miParams = new MenuItemNumberParameters(menuItemObjectNumber);
			result = MenuItemOrderer.OrderByMenuItemNum(this, miParams);
			elapsedTime.End(result);
			return result;
		}

		#endregion

		/// <summary>
		/// Get a list of menu items based on the complete menu item list or the user's MI filter.
		/// </summary>
		/// <returns>Sorted list of menu items.</returns>
		protected SortedList<int, DbMenuItemDefinition> GetMenuItemList()
		{
			SortedList<int, DbMenuItemDefinition> sortedList = new SortedList<int, DbMenuItemDefinition>();

			// Check if MI list is to be filtered
			if (OP.FilterMI != null && OP.FilterMI.FilterGroupObjectNumber != 0)
			{
				// The filter applies to one list only. Taking it and clearing OP.FilterMI means
				// the next order starts unfiltered.
				filterMi = OP.FilterMI;
				OP.FilterMI = null;

				// The filter kind is chosen by handler type. A handler of any other type leaves
				// the list empty.
				if (filterMi is FilterMenuItemByMajorGroup)
				{
					sortedList = GetMenuItemListByMajorGroup(filterMi.FilterGroupObjectNumber);
				}
				else if (filterMi is FilterMenuItemByFamilyGroup)
				{
					sortedList = GetMenuItemListByFamilyGroup(filterMi.FilterGroupObjectNumber);
				}
				else if (filterMi is FilterMenuItemByMenuItemClass)
				{
					sortedList = GetMenuItemListByMenuItemClass(filterMi.FilterGroupObjectNumber);
				}
			}
			// No filtering so use the complete list of menu items
			else
			{
                // Groups every definition in the current revenue center under its master's object
                // number, so CreateMenuItemList can keep one definition per master.
                List<DbMenuItemDefinition> allMenuItemDefinition = DS.ReadAllMenuItemDefinitions((int)OP.CurrentWsRvcId);
                Dictionary<int, List<DbMenuItemDefinition>> masterDefs = new Dictionary<int, List<DbMenuItemDefinition>>();
                foreach (DbMenuItemDefinition mi in allMenuItemDefinition)
                {
                    DbMenuItemMaster itemMaster = DS.ReadMenuItemMasterByID(mi.MenuItemMasterID);

                    if (!masterDefs.ContainsKey(itemMaster.ObjectNumber))
                        masterDefs[itemMaster.ObjectNumber] = new List<DbMenuItemDefinition>();

                    masterDefs[itemMaster.ObjectNumber].Add(mi);
                }

                sortedList = CreateMenuItemList(masterDefs);
            }

			return sortedList;
		}

        /// <summary>
        /// The SortedList is keyed by master object number, so the result comes out in ascending
        /// object number order whatever order the dictionary keys have.
        /// </summary>
        private SortedList<int, DbMenuItemDefinition> CreateMenuItemList(Dictionary<int, List<DbMenuItemDefinition>> masterDefs)
        {
            SortedList<int, DbMenuItemDefinition> sortedList = new SortedList<int, DbMenuItemDefinition>();

            if ((masterDefs != null) && (masterDefs.Count > 0))
            {
                foreach (var masterDef in masterDefs.Keys)
                {
                    foreach (var defs in masterDefs[masterDef])
                    {
                        // A definition qualifies only if its main level bit and sub level bit
                        // match the check's active levels and it has a class. For example, with
                        // active main level 2, a definition without bit 2 set is skipped.
                        if (defs.MainLevels.CheckBit(CS.ActiveMainLevel) &&
                            defs.SubLevels.CheckBit(CS.ActiveSubLevel) &&
                            defs.MenuItemClassObjNum != 0)
                        {
                            // The break keeps the first qualifying definition per master. A master
                            // with none qualifying is left out.
                            sortedList.Add(masterDef, defs);
                            break;
                        }
                    }
                }
            }
            return sortedList;
        }

        private SortedList<int, DbMenuItemDefinition> GetMenuItemListByMajorGroup(int majorGroupNum)
		{
			SortedList<int, DbMenuItemDefinition> sortedList = new SortedList<int, DbMenuItemDefinition>();
			List<DbMenuItemMaster> menuItemMasterList = ListMenuItemMasterByMajorGroup(majorGroupNum);
			if (menuItemMasterList != null)
			{
				sortedList = CreateMenuItemDefList(menuItemMasterList);
			}
			return sortedList;
		}

		private List<DbMenuItemMaster> ListMenuItemMasterByMajorGroup(int majorGroupNum)
		{
			// Masters are read without a revenue center, and CreateMenuItemDefList later drops
			// masters with no active definition in the current one.
			List<DbMenuItemMaster> masterList = DS.ReadAllMenuItemMasters();
			List<DbMenuItemMaster> returnList = new List<DbMenuItemMaster>();
			if (masterList != null)
			{
				foreach (DbMenuItemMaster menuItemMaster in masterList)
				{
					if (menuItemMaster.MajGrpObjNum == majorGroupNum)
					{
						returnList.Add(menuItemMaster);
					}
				}
			}
			return returnList;
		}

		private SortedList<int, DbMenuItemDefinition> GetMenuItemListByFamilyGroup(int familyGroupNum)
		{
			SortedList<int, DbMenuItemDefinition> sortedList = new SortedList<int, DbMenuItemDefinition>();
			List<DbMenuItemMaster> menuItemMasterList = ListMenuItemMasterByFamilyGroup(familyGroupNum);
			if (menuItemMasterList != null)
			{
				sortedList = CreateMenuItemDefList(menuItemMasterList);
			}
			return sortedList;
		}

		private List<DbMenuItemMaster> ListMenuItemMasterByFamilyGroup(int familyGroupNum)
		{
			List<DbMenuItemMaster> masterList = DS.ReadAllMenuItemMasters();
			List<DbMenuItemMaster> returnList = new List<DbMenuItemMaster>();
			if (masterList != null)
			{
				foreach (DbMenuItemMaster menuItemMaster in masterList)
				{
					if (menuItemMaster.FamGrpObjNum == familyGroupNum)
					{
						returnList.Add(menuItemMaster);
					}
				}
			}
			return returnList;
		}

		/// <summary>
		/// Same selection as CreateMenuItemList, but definitions are read per master from the data
		/// store for the current revenue center instead of being grouped beforehand.
		/// </summary>
		private SortedList<int, DbMenuItemDefinition> CreateMenuItemDefList(List<DbMenuItemMaster> masterList)
		{
			SortedList<int, DbMenuItemDefinition> sortedList = new SortedList<int, DbMenuItemDefinition>();
			foreach (DbMenuItemMaster menuItemMaster in masterList)
			{
				foreach (DbMenuItemDefinition menuItemDef in DS.ReadMenuItemDefsByMaster((int)OP.CurrentWsRvcId, menuItemMaster.MenuItemMasterID))
				{
					if (menuItemDef.MainLevels.CheckBit(CS.ActiveMainLevel) &&
						menuItemDef.SubLevels.CheckBit(CS.ActiveSubLevel) &&
						menuItemDef.MenuItemClassObjNum != 0)
					{
						// Keyed by master object number with one entry per master, because of the
						// break below.
						sortedList.Add(menuItemMaster.ObjectNumber, menuItemDef);
						break;
					}
				}
			}
			return sortedList;
		}

		/// <summary>
		/// Picks definitions whose class matches before grouping by master. CreateMenuItemList then
		/// applies the level checks and keeps one definition per master.
		/// </summary>
		private SortedList<int, DbMenuItemDefinition> GetMenuItemListByMenuItemClass(int MenuItemClassNum)
		{
			List<DbMenuItemDefinition> masterDefList = DS.ReadAllMenuItemDefinitions((int)OP.CurrentWsRvcId);
			Dictionary<int, List<DbMenuItemDefinition>> masterDefs = new Dictionary<int, List<DbMenuItemDefinition>>();
			foreach (DbMenuItemDefinition menuItemDef in masterDefList)
			{
				if (menuItemDef.MenuItemClassObjNum == MenuItemClassNum)
				{
					DbMenuItemMaster itemMaster = DS.ReadMenuItemMasterByID(menuItemDef.MenuItemMasterID);
                    
					if(!masterDefs.ContainsKey(itemMaster.ObjectNumber))
						masterDefs[itemMaster.ObjectNumber] = new List<DbMenuItemDefinition>();
					
					masterDefs[itemMaster.ObjectNumber].Add(menuItemDef);
				}
			}
            return CreateMenuItemList(masterDefs);
		}

		/// <summary>
		/// Prompt user for menu item number.
		/// </summary>
		/// <param name="menuItemObjectNumber">Object number for selected MI.</param>
		/// <returns>Validation result.</returns>
		private CommandResult GetMenuItemObjectNumber(out int menuItemObjectNumber)
		{
			menuItemObjectNumber = 0;

			// Check if key was entered on numeric keypad
			if (!KeyboardData.IsEmpty)
			{
				// A number on the keypad skips the search and the filter entirely. It must read as
				// 1 to 999999999, and the buffer is cleared on both outcomes.
				if (!KeyboardData.Read(out menuItemObjectNumber, 1, 999999999, OP.OpsNumberFormatInfo))
				{
					KeyboardData.Clear();
					return KeyboardData.LastReadResult;
				}
				KeyboardData.Clear();
				return CommandResult.Success;
			}

			// Present search item UI
			SearchRequest search = new SearchRequest();
			search.Init(OP.Text, ETitlesIds.MENU_ITEM, EPromptsIds.ENTER_PLU);

			// Must run before isFilter is set, since this call is where filterMi gets assigned
			// from a pending filter.
			SortedList<int, DbMenuItemDefinition> menuItemList = GetMenuItemList();

            // True once GetMenuItemList has taken a filter into filterMi.
            search.isFilter = filterMi == null ? false : true;

			// FilterByNameType is only called for a non-empty list. An empty one still runs the
			// search with no entries.
			if ((menuItemList != null) && (menuItemList.Count > 0))
			{
				FilterByNameType(search, menuItemList);
			}

			OP.RunRequest(search);

			if (search.SelectedEntry == null)
				return CommandResult.Cancelled;

			// The selected entry's number is taken as the menu item object number, truncated to
			// int.
			menuItemObjectNumber = (int)search.SelectedEntry.Number;
			return CommandResult.Success;
		}

		protected CommandResult GetMiNluGroupIndex(out int nluGroupIndex)
		{
			// The NLU group index comes from the command arguments. Text such as "5" gives 5,
			// while empty, non-numeric, 0 or 33 gives INVALID_NLU_GROUP_INDEX.
			nluGroupIndex = 0;

			// Check if valid NLU group has been specified
			if (string.IsNullOrEmpty(InitiatingCommand.Arguments) || !int.TryParse(InitiatingCommand.Arguments, out nluGroupIndex) || nluGroupIndex < 1 || nluGroupIndex > 32)
			{
				return new CommandResult(EErrorIds.INVALID_NLU_GROUP_INDEX);
			}
			return CommandResult.Success;
		}

		protected CommandResult GetMiObjectNumber(int nluGroupIndex, long nluNumber, out int menuItemObjectNumber)
		{
			menuItemObjectNumber = 0;

			// This call also consumes any pending filter, so the lookup searches only the filtered
			// items.
			SortedList<int, DbMenuItemDefinition> menuItemList = GetMenuItemList();

			// Scans in ascending master object number and returns the first definition whose group
			// index and NLU number both match. For example, index 2 with NLU 15 returns that
			// item's MiMasterObjNum, and no match gives INVALID_MENU_ITEM_NUM.
			foreach (KeyValuePair<int, DbMenuItemDefinition> kvp in menuItemList)
			{
				if (kvp.Value.NluGroupIndex == nluGroupIndex && kvp.Value.NluNumber == nluNumber)
				{
					menuItemObjectNumber = kvp.Value.MiMasterObjNum;
					return CommandResult.Success;
				}
			}

			return new CommandResult(EErrorIds.INVALID_MENU_ITEM_NUM);
		}

		protected void FilterByNluGroupIndex(SearchRequest req, IEnumerable<DbMenuItemDefinition> miList, int nluGroupIndex)
		{
			IList<long> visitedItems = new List<long>();

			foreach (DbMenuItemDefinition menuItemDef in miList)
			{
				if (menuItemDef.NluGroupIndex == nluGroupIndex)
				{
					// Each NLU number is added once, with the Name1 of the first definition found
					// for it.
					if (!visitedItems.Contains(menuItemDef.NluNumber))
					{
						visitedItems.Add(menuItemDef.NluNumber);
						req.Add(menuItemDef.NluNumber, menuItemDef.Name1);
					}
				}
			}
		}
	}
}
