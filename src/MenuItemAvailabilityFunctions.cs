using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.TotalsPosting;
using Elmetor.LES.EGateway;
using Elmetor.Ops.Communications;
using Elmetor.Ops.Posting;

namespace Elmetor.Ops
{
	internal class MenuItemAvailabilityFunctions
	{
		#region Get menu Item availability status from CAPS

		internal static void GetUpdatedMenuItemStatusfromCAPS(OpsProcessor OP)
		{
			#region Gets MenuItem Availability Information
			
			// Gather all the current workstation's ancestors
			// I'm gathering this here so as to prevent a es.PostingInterface.GetAllAncestors call
			// from within the getMenuItem... methods.
			var ancestors = new List<long>();
			// Ancestors of every revenue center are merged without duplicates, so a single request
			// covers all of them.
			foreach (RevCtrID rvc in OP.DataStore.RvcIdList)
			{
				foreach (long ancestor in OP.DataStore.GetAncestors((int)rvc))
				{
					if (ancestors.Contains(ancestor) == false)
						ancestors.Add(ancestor);
				}
			}

			// Attempt to get the updated information from CAPS
			var updatedSummaryEntries = MenuItemAvailabilityFunctions.GetMenuItemStatusFromCheckAndPosting(ancestors, OP);

			// A null result means the service could not be reached. Local state is then kept, and
			// is only rebuilt from the definition file when offline with an empty summary list.
			if (updatedSummaryEntries != null)
			{
				// We got some data from CAPS
				MenuItemAvailabilityFunctions.ClearMenuItemAvailabilityStatus(OP);
				if (updatedSummaryEntries.Count > 0)
				{
					// Update menuitem definition cache and menu item summary entries.
					foreach (var MenuItemSummaryEntry in updatedSummaryEntries)
					{
						// The service entry supplies only the id; the cached definition is updated
						// in place and then wrapped, so the summary list and the definition cache
						// share the same object.
						var menuItemDef = OP.DataStore.ReadMenuItemDefinitionByID((int)OP.CurrentWsRvcId, 
							new MenuItemDefID(MenuItemSummaryEntry.MenuItemDbId));

						if (menuItemDef != null)
						{
							menuItemDef.SpecialCount = MenuItemSummaryEntry.SpecialCount;
							menuItemDef.CheckAvailability = MenuItemSummaryEntry.CheckMenuItemAvailability;
							menuItemDef.OutOfMenuItem = MenuItemSummaryEntry.MenuItemUnavailable;
							// False defers the change notification to a single call after the loop
							// rather than one call per item.
							MenuItemAvailabilityFunctions.UpdateOneMenuItemStatus(
								new MenuItemSummaryEntry(menuItemDef), OP, false);
							OP.PostingInterface.UpdateMenuItemAvailability(
								MenuItemSummaryEntry.MenuItemDbId, 
								MenuItemSummaryEntry.SpecialCount,
								MenuItemSummaryEntry.MenuItemUnavailable,
								MenuItemSummaryEntry.CheckMenuItemAvailability,
								(int)OP.UwsDef.WorkstationID);
						}
					}
					// Reloaded after all the in-place edits, so the definition file reflects the
					// downloaded values.
					DbMenuItemDefinition.ReloadFile(OP.DataStore);
					OP.OpsContext.SetMenuItemSummariesChanged();
				}
			}
			else if (OP.OfflineState.IsOfflineState && 
					 OP.MenuItemSummaryList != null && 
					 OP.MenuItemSummaryList.Count == 0)
			{
				// Menu Item summary list is empty.
				// Read MiDefinition file for MIs being out of stock or special count being set.
				var defnsOutOfMiOrSpCntSet = OP.DataStore.ReadAllMenuItemDefinitions((int)OP.CurrentWsRvcId).Where(
							def => (def.OutOfMenuItem || def.CheckAvailability)).ToList();
				foreach (DbMenuItemDefinition definition in defnsOutOfMiOrSpCntSet)
					MenuItemAvailabilityFunctions.UpdateOneMenuItemStatus(
								new MenuItemSummaryEntry(definition), OP, false);
				OP.OpsContext.SetMenuItemSummariesChanged();
			}
			#endregion
		}

		// RES3.0 EDM_G36_TP0659 - GetItemStatusfromCAPS
		// Returns a list of MenuItemSummary containing the status of all MenuIteMaster 
		// requested for a set of ancecstor rvcs.
		internal static List<Elmetor.TotalsPosting.MenuItemSummary> GetMenuItemStatusFromCheckAndPosting(List<long> ancestors, OpsProcessor OP)
		{
			List<MenuItemSummary> summaryEntries = null;

			// Build the input message and query CAPS.
			var rqstEnvelope = new CGwObjEnvelope();
			var respEnvelope = new CGwObjEnvelope();
			var status = new MenuItemAvailabilityStatus();
			status.RvcAncestors = ancestors;
			rqstEnvelope.serializedObject = Serializer.ObjectToXml(status);
			var offlineInfo = new AppOfflineInfo(OP);
			var result = OP.PostingInterface.SendToCheckAndPosting(EMsgTypes.CGW_GET_MENU_ITEM_AVAILABILITY, rqstEnvelope,
				respEnvelope, offlineInfo);
			// The flag records whether the current summary came from the service, and is reset on
			// any failure.
			if (result.IsSuccess == true && respEnvelope != null)
			{
				// Unpack the data
				status = (MenuItemAvailabilityStatus)Serializer.XmlToObject(respEnvelope.serializedObject,
					typeof(MenuItemAvailabilityStatus));
				summaryEntries = status.MenuItemSummaryList;
				// RES3.0 EDM_G36_TP0693 - set the descriptor to indicate the data was downloaded from CAPS.
				OP.IsMenuItemStatusDownloadedFromCAPS = true;
			}
			else
				OP.IsMenuItemStatusDownloadedFromCAPS = false;
			
			return summaryEntries;
			
		}
		#endregion
		#region Methods to update menu item availability info in memory


		// RES3.0, EDM_G36_TP0659, WMS_FR05_TP277
		// Adds a single MenuItemSummaryEntry to the
		//     OP.MenuItemSummaryList dictionary
		// if there isn't already an entry for that menu item.
		// If there is an entry, the current entry is updated. 
		// This method requires that OP has the MenuItemDatastore populated so that it can check the menu item master's TC.
		internal static void UpdateOneMenuItemStatus(MenuItemSummaryEntry entry, OpsProcessor OP)
		{
			UpdateOneMenuItemStatus(entry, OP, true);
		}

		/// <summary>
		/// The item is only listed while it is tracked or out; an update that makes it neither
		/// removes any existing entry, and a new entry that is neither is never added.
		/// </summary>
		internal static void UpdateOneMenuItemStatus(MenuItemSummaryEntry entry, OpsProcessor OP, bool setMenuItemSummariesChanged)
		{
			// Quit immediately if there is nothing to do.
			if (entry == null || OP.DataStore == null) return;

			bool useAllDefsInAvailability = OP.CheckSession != null
											&& OP.CheckSession.RvcParm.General.UseAllDefsInAvailability;

			// RES3.0 EDM_G36_TP0659 - If UseAllDefsInAvailability then entry.SequenceNumber can be > 1
			// Add it to dictionary only if entry.SequenceNumber is 1 and UseAllDefAvailability is false
			if (!useAllDefsInAvailability && entry.SequenceNumber > 1) return;

			//Test whether the definition is a member of the master file.
			var masterItem = OP.DataStore.ValidateMenuItemMaster(new MenuItemMasterID(entry.MenuItemMasterId));
			if (masterItem == null) return;
			// The key below depends on the master object number, so it is filled from the master
			// record when the definition carries 0.
			if (entry.MiMasterObjectNumber == 0)
			{
				entry.SetMenuItemMasterObjectNumber(masterItem.ObjectNumber); ;
			}

			// Test whether the def (by sequence) is in the current workstation's list.
			if (!IsDefinitionValidForCurrentRVC(entry, masterItem, OP, useAllDefsInAvailability)) return;

			// RES3.0 EDM_G36_TP0659
			// To Support  UseAllDefinitionInAvailabilty property. 
			// add all items to dictionary indexed by miDefID (not miMasterObjectNumber) if UseAllDefinitionInAvailability
			if (OP.MenuItemSummaryList == null)
				OP.MenuItemSummaryList = new Dictionary<long,MenuItemSummaryEntry>();

			// Keyed by master object number by default, so all definitions of one master share a
			// slot; in all-definitions mode each definition id gets its own slot.
			long key = entry.MiMasterObjectNumber;
			if (useAllDefsInAvailability)
				key = entry.MiDefId;
			if (OP.MenuItemSummaryList.ContainsKey(key))
			{
				// If the entry is neither tracked nor out of menu item, remove it from list
				if (entry.CheckMiAvailability || entry.OutOfMenuItem)
					OP.MenuItemSummaryList[key] = entry;
				else
					OP.MenuItemSummaryList.Remove(key);
			}
			else
			{
				// Add as a new entry
				if (entry.CheckMiAvailability || entry.OutOfMenuItem)
					OP.MenuItemSummaryList.Add(key, entry);
			}
			if (setMenuItemSummariesChanged)
				OP.OpsContext.SetMenuItemSummariesChanged();
		}

		// Ensure the received definition is in one of the RVC's ancestors.
		// RES3.0 EDM_G36_TP0659 - to support UseAllDefinitionInAvailabilty
		// If UseAllDefinitionInAvailability, the entry's sequence number is used instead of
		// the primary definition's sequence number.
		private static bool IsDefinitionValidForCurrentRVC(MenuItemSummaryEntry entry,
			DbMenuItemMaster menuItemMaster, OpsProcessor OP, bool useAllDefsInAvailability)
		{
			// Ancestors are walked in the order GetAncestors returns them, and the first
			// definition with the wanted sequence at any ancestor decides the result. A matching
			// definition at a later ancestor is never considered, even when it carries the entry's
			// id.
			var definitions = OP.DataStore.ReadMenuItemDefsByMaster((int)OP.CurrentWsRvcId, menuItemMaster.MenuItemMasterID);
			if (definitions == null) return false;
			int sequnceNumber = 1;	// the primary defintion's sequence number is 1
			if (useAllDefsInAvailability)
				sequnceNumber = entry.SequenceNumber;
			var ancestors = OP.DataStore.GetAncestors((int)OP.CurrentWsRvcId);

			foreach (long ancestor in ancestors)
				foreach (var definition in definitions)
				{
					if (definition.SequenceNum == sequnceNumber
						&& (long)definition.HierStrucID == ancestor)
						// if the first matching definition's id does not match entry.MiDefId, 
						// ignore the entry
						if ((long)definition.MenuItemDefID != entry.MiDefId)
							return false;
						else
							return true;
				}

			return false; // all else has failed
		}

		// Clear the retained information
		internal static PosCoreResult ClearMenuItemAvailabilityStatus(OpsProcessor OP)
		{
			// Clear the message to clear the database of menu items
			ClearMenuItemAvailStatusParameter clearParameter = new ClearMenuItemAvailStatusParameter();
			clearParameter.DontNotify = true;
			clearParameter.WorkstationID = (int)OP.UwsDef.WorkstationID;
			// Memory is cleared only after the database clear succeeds, so the two stay consistent
			// on failure.
			PosCoreResult result = OP.PostingInterface.ClearMenuItemAvailabilityStatus(clearParameter);
			if (result.IsSuccess)
			{
				// clear info in memory.
				ClearMenuItemAvailabilityStatusFromMemory(OP);
				OP.OpsContext.SetMenuItemSummariesChanged();
			};
			return result;
		}

		/// <summary>
		/// Resets the cached definitions as well as the dictionary, because entries wrap those
		/// definitions and the availability checks read them directly.
		/// </summary>
		private static void ClearMenuItemAvailabilityStatusFromMemory(OpsProcessor OP)
		{
			// Reset all MI info in offlinedatastore 
			if (OP.MenuItemSummaryList == null) return;
			foreach (MenuItemSummaryEntry definition in OP.MenuItemSummaryList.Values)
			{
				var menuItemDef = OP.DataStore.ReadMenuItemDefinitionByID((int)OP.CurrentWsRvcId,
					new MenuItemDefID(definition.MiDefId));
				if (menuItemDef != null)
				{
					menuItemDef.SpecialCount = 0;
					menuItemDef.CheckAvailability = false;
					menuItemDef.OutOfMenuItem = false;
				}
			}
			OP.MenuItemSummaryList.Clear();
		}
		/// <summary>
		/// Method to Parse the WorkstationNotificationInfo for any CheckMenuItemAvailableReq and updates
		/// the CachedMenuItemDefinitions table and MenuItemSummaryList in OPSProcessor.
		/// </summary>
		/// <param name="info">WorkstationNotificationInfo</param>
		/// <param name="OP">OpsProcessor instance</param>
		internal static void UpdateMenuItemAvailabilityStatus(WorkstationNotificationInfo info, OpsProcessor OP)
		{
			//Quit immediately if there is nothing to process.
			if (info == null || info.CheckMenuItemAvailableReqList == null) return;
			foreach (CGwCheckMenuItemAvailableReq status in info.CheckMenuItemAvailableReqList)
			{
				// Special case. Workstations are forced to clear their list of out of menu items.
				// All memory based availability info will be cleared.
				if (status.mMenuItemDbId == 0)
				{
					ClearMenuItemAvailabilityStatusFromMemory(OP);
				}
				//Find the menu item definition.
				DbMenuItemDefinition definition = OP.DataStore.ReadMenuItemDefinitionByID(
					(int)OP.CurrentWsRvcId, new MenuItemDefID(status.mMenuItemDbId));
				if (definition != null && 
					OP.DataStore.ValidateMenuItemMaster(definition.MenuItemMasterID) != null)
				{
					//Get the special count from es for the MI (This logic is needed for MI's which have been set as "No Special Restrictions")
					int specialCount;
					// The special count is re-read from the posting service instead of being taken
					// from the notification, which holds only the two flags.
					var Posresult = OP.PostingInterface.CheckMenuItemAvailable(status.mMenuItemDbId, 0, out specialCount, OP.UwsDef.WorkstationID.Value);
					if (Posresult.IsSuccess)
					{
						definition.CheckAvailability = status.mCheckMenuItemAvailability;
						definition.OutOfMenuItem = status.mMenuItemUnavailable;
						definition.SpecialCount = specialCount;
						MenuItemAvailabilityFunctions.UpdateOneMenuItemStatus(
							new MenuItemSummaryEntry(definition), OP, false);
					}
				}
			}
			OP.OpsContext.SetMenuItemSummariesChanged();
			DbMenuItemDefinition.ReloadFile(OP.DataStore);
		}

		#endregion
		/// <summary>
		/// Every item is checked first and counts are changed only after all checks pass, so a
		/// rejected sale changes nothing. If a count update fails partway, the counts already
		/// applied are reversed.
		/// </summary>
		internal static CommandResult CheckMenuItemAvailabilityAndUpdateSpecialCount(OpsProcessor OP, DbMenuItemDetail parentDetail)
		{
			#region Check and Update Menu item availability
			if (parentDetail != null)
			{
				// Check availability for the parent definition
				CommandResult result = MenuItemAvailabilityFunctions.CheckMenuItemAvailability(OP, parentDetail.MenuItemDefID, parentDetail.SalesCount);
				if (result.IsFailed)
				{
					return result;
				}
				//Next(1) check the Condiment List 
				// Note: Even though we cannot select the quantity of condiments
				//       when an item is added, a condiment could be replicated
				//       to a different workstation on which its quantity is 
				//       greater than one.
				// RES3.0 Q&A (Refer) Regression EDM_G36_TP0659 Item availability calculation takes into account the item sales count
				foreach (DbMenuItemDetail condiment in parentDetail.GetCondimentsList())
				{
					result = MenuItemAvailabilityFunctions.CheckMenuItemAvailability(OP,
						condiment.MenuItemDefID, condiment.SalesCount * parentDetail.SalesCount);
					if (result.IsFailed)
					{
						return result;
					}
				}

				//Finally, if the parent definition is a combo meal,
				//check the combo sides.
				if (parentDetail.IsComboMealParent)
				{
					foreach (DbMenuItemDetail side in parentDetail.ComboSides)
					{
						result = MenuItemAvailabilityFunctions.CheckMenuItemAvailability(OP, side.MenuItemDefID, side.SalesCount * parentDetail.SalesCount);
						if (result.IsFailed)
						{
							return result;
						}
					}
				}
				//If we made it here, we're good to go.
				Dictionary<DbMenuItemDefinition, int> menuItems = new Dictionary<DbMenuItemDefinition,int>(); 
				// The dictionary records each definition and the amount already applied, so a
				// partial failure can be undone.
				result = MenuItemAvailabilityFunctions.UpdateMenuItemSpecialCount(OP, parentDetail, out menuItems);
				if(result.IsFailed)
				{
					//Reset the special count in both es and ops and MenuItemAvailabilityUpdate.
					//...to undo a failed sales command.
					int specialCount = 0;
					foreach (DbMenuItemDefinition menuItem in menuItems.Keys)
					{
						// Each recorded amount is applied again with its sign flipped to restore
						// the earlier count; the results of these reversals are not checked.
						int salesCount = -menuItems[menuItem];
						Elmetor.Ops.Posting.Update.UpdateMiSpecialCount(OP, menuItem, salesCount, out specialCount);
						MenuItemAvailabilityFunctions.UpdateOneMenuItemStatus(new MenuItemSummaryEntry(menuItem), OP);
					}
					return result;
				}
			}
			#endregion
			return CommandResult.Success;
		}

		#region CheckMenuItemAvailabilityAndUpdateSpecialCount

		#region Check
		
		//Returns EErrorIds.MENU_ITEM_IS_OUT_OF_MENU_ITEM if the item is
		//out of menu item.
		//If the availability is tracked and the special count is zero,
		//the method returns EErrorIds.MENU_ITEM_SPECIAL_COUNT_IS_ZERO;
		//if the sales count exceeds the special count, the method returns 
		//EErrorIds.MENU_ITEM_EXCEEDS_SPECIAL_COUNT;
		//Otherwise returns CommandResult.Success.
		internal static CommandResult CheckMenuItemAvailability(OpsProcessor OP,
			MenuItemDefID menuItemDefID, int salesCount)
		{
			DbMenuItemDefinition definition = OP.DataStore.ReadMenuItemDefinitionByID((int)OP.CheckSession.RvcConfig.RevCtrID,
				menuItemDefID);
			//If the definition is out, we're done.
			if (definition != null && definition.OutOfMenuItem)
				return new CommandResult(OpsText.EErrorIds.MENU_ITEM_IS_OUT_OF_MENU_ITEM);


			//But, if the availability being tracked, gotta check the 
			//special count.
			if (definition != null && definition.CheckAvailability)
			{
				// With a count of 0 this error is returned in preference to the exceeds error; a
				// sales count of 0 or less passes.
				if (definition.SpecialCount == 0 && salesCount > 0)//SC-006.2
					return new CommandResult(OpsText.EErrorIds.MENU_ITEM_SPECIAL_COUNT_IS_ZERO, definition.Name1);
				// Any sales count up to the special count passes; for example, a count of 3 allows
				// 3 but rejects 4.
				if (definition.SpecialCount < salesCount)
					return new CommandResult(OpsText.EErrorIds.MENU_ITEM_EXCEEDS_SPECIAL_COUNT,
						new object[] { definition.SpecialCount, definition.Name1.GetString(OP.CurrentLangId) });
			}
			return CommandResult.Success;
		}

	#endregion

		#region Update
		//Updates the out of menu item and special count and also the OP and ES counts if applicable

		#region UpdateMenuItemSpecialCount(OpsProcessor OP, DbMenuItemDetail parentDetail, 
		//									out Dictionary<DbMenuItemDefinition, int> menuItems )
		private static CommandResult UpdateMenuItemSpecialCount(OpsProcessor OP,
                            DbMenuItemDetail parentDetail, out Dictionary<DbMenuItemDefinition, int> menuItems)
		{
			// Always assigned first, so a caller can roll back whatever was recorded before an
			// early return.
			menuItems = new Dictionary<DbMenuItemDefinition, int>();

			#region Update Menu item availability
			if (parentDetail != null)
			{
				
				// Update parent menu item
				CommandResult result = UpdateMenuItemSpecialCount(OP,
					parentDetail.MenuItemDefID, parentDetail.SalesCount, ref menuItems);
				if (result.IsFailed)
					return result;
				//Next(1) update the Condiment List 
				foreach (DbMenuItemDetail dmid in parentDetail.GetCondimentsList())
				{
					result = MenuItemAvailabilityFunctions.UpdateMenuItemSpecialCount(OP,
						dmid.MenuItemDefID, dmid.SalesCount*parentDetail.SalesCount, ref menuItems);
					if (result.IsFailed)
						return result;
				}

				//Finally, if the parent is a combo meal,
				//update the combo sides
				if (parentDetail.IsComboMealParent)
				{
					foreach (DbMenuItemDetail dmid in parentDetail.ComboSides)
					{						
						result = MenuItemAvailabilityFunctions.UpdateMenuItemSpecialCount(OP,
						dmid.MenuItemDefID, dmid.SalesCount * parentDetail.SalesCount, ref menuItems);
						if (result.IsFailed)
							return result;
					}
				}
			}
			#endregion
			return CommandResult.Success;
		}
		#endregion

		#region UpdateMenuItemSpecialCount(OpsProcessor OP, MenuItemDefID menuItemDefID, int salesCount)

		//For each def with a special count, increases or reduces the special count in es 
		//by the number of sales.
		internal static CommandResult UpdateMenuItemSpecialCount(OpsProcessor OP,
			MenuItemDefID menuItemDefID, int salesCount, ref Dictionary<DbMenuItemDefinition, int> menuItems)
		{
			DbMenuItemDefinition mdef = OP.DataStore.ReadMenuItemDefinitionByID(
				(int)OP.CheckSession.RvcConfig.RevCtrID, menuItemDefID);
			//Update the special count if we need to.
			if (mdef != null && mdef.CheckAvailability)
			{
				//Change the special count in es.
				int specialCount;
				// Only tracked items are adjusted; untracked ones succeed without any change.
				CommandResult result = Elmetor.Ops.Posting.Update.UpdateMiSpecialCount(OP, mdef, salesCount, out specialCount);
				//...If the quantity adjust failed, bail.
				if (result.IsFailed)
					return result;

				// Recorded only after the posting update succeeds, so a rollback never reverses an
				// update that failed. A definition recorded earlier in the same sale has its
				// amounts accumulated.
				int recordedCount;
				menuItems.TryGetValue(mdef, out recordedCount);
				menuItems[mdef] = recordedCount + salesCount;
                //Do it in the OPSProcessor
                MenuItemAvailabilityFunctions.UpdateOneMenuItemStatus(new MenuItemSummaryEntry(mdef), OP);
			}
			return CommandResult.Success;
		}
		#endregion
	#endregion
	#endregion
	}
}
