/*
 * Loads a menu item's definition, its class, optionally its master and optionally a price into
 * public fields, stopping at the first record that cannot be read. On failure, LastResult takes
 * the data store's last result and the method returns false. Fields read before the failure stay
 * set, and fields a call does not read keep their earlier values.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.Operations;

namespace Elmetor.Ops.Common
{
	class MiData
	{
		public DbMenuItemMaster Master;
		public DbMenuItemDefinition Definition;
		public DbMenuItemClass Class;
		public DbMenuItemPrice Price;

		public DataStoreResult LastResult;

		public bool Read(OpsProcessor OP, MenuItemDefID defID)
		{
			return Read(OP, defID, new MenuItemPriceID());
		}

		public bool Read(OpsProcessor OP, MenuItemDefID defID, MenuItemPriceID priceID)
		{
			return Read(OP, defID, priceID, true);
		}

		public bool ReadDefAndClass(OpsProcessor OP, MenuItemDefID defID)
		{
			// Skips the master read and passes a default-constructed price ID, so the price is
			// read only if that ID reports Valid.
			return Read(OP, defID, new MenuItemPriceID(), false);
		}

		public bool Read(OpsProcessor OP, MenuItemDefID defID, MenuItemPriceID priceID, bool readMaster)
		{
			DataStoreClient DataStore = OP.DataStore;

			Definition = DataStore.ReadMenuItemDefinitionByID((int)OP.CurrentWsRvcId, defID);
			if (Definition == null)
			{
				LastResult = DataStore.LastDataStoreResult;
				return false;
			}

			// The class is looked up by the number stored on the definition, so the definition has
			// to be read first.
			Class = DataStore.ReadMenuItemClassByNum((int)OP.CurrentWsRvcId, Definition.MenuItemClassObjNum);
			if (Class == null)
			{
				LastResult = DataStore.LastDataStoreResult;
				return false;
			}

			if (readMaster)
			{
				Master = DataStore.ReadMenuItemMasterByID(Definition.MenuItemMasterID);
				if (Master == null)
				{
					LastResult = DataStore.LastDataStoreResult;
					return false;
				}
			}

			if (priceID.Valid)
			{
				Price = DataStore.ReadMenuItemPriceByID((int)OP.CurrentWsRvcId, priceID);
				if (Price == null)
				{
					LastResult = DataStore.LastDataStoreResult;
					return false;
				}
			}

			return true;
		}
	}
}
