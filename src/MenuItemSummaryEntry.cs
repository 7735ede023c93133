using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops
{
	/// <summary>
	/// A read-only view over a menu item definition; every property reads the definition live, so
	/// later edits to it show through.
	/// </summary>
	public class MenuItemSummaryEntry
	{
		private DbMenuItemDefinition _miDefinition;

		public int MiMasterObjectNumber
		{
			get
			{
				if (_miDefinition != null)
					return _miDefinition.MiMasterObjNum;
				return 0;
			}
		}

		public long MiDefId
		{
			get
			{
				if (_miDefinition != null)
					//RES3.0 WMS_FR05_TP286 needs a value type here, not a key type.
					return _miDefinition.MenuItemDefID.Value;
				return 0;
			}
		}

		public bool OutOfMenuItem
		{
			get
			{
				if (_miDefinition != null)
					return _miDefinition.OutOfMenuItem;
				return false;
			}
		}

		public bool CheckMiAvailability
		{
			get
			{
				return _miDefinition != null &&
					   _miDefinition.CheckAvailability;
			}
		}

		/// <summary>
		/// Untracked items report 0 whatever count the definition holds.
		/// </summary>
		public int SpecialCount
		{
			get
			{
				//If this is a remove signal, return a 0.
				if (CheckMiAvailability == true)
					return _miDefinition.SpecialCount;
				return 0;
			}
		}
		// RES3.0 EDM_G36_TP0659
		// Add sequenceNumber property for the definition
		public int SequenceNumber
		{
			get
			{
				if (_miDefinition != null)
					return _miDefinition.SequenceNum;
				return 0;
			}
		}
		// RES3.0 EDM_G36_TP0659
		// Add miMasterID
		public int MenuItemMasterId
		{
			get
			{
				if (_miDefinition != null)
					//RES3.0 WMS_FR05_TP286 needs a value type here, not a key type.
					return _miDefinition.MenuItemMasterID.Value;
				return 0;
			}
		}
		// RES3.0: EDM_G36_TP0659
		// Sets the master object number when the definition does not carry one yet.
		internal void SetMenuItemMasterObjectNumber(int objectNumber)
		{
			// An existing nonzero object number is never overwritten.
			if (_miDefinition != null && _miDefinition.MiMasterObjNum == 0)
				_miDefinition.MiMasterObjNum = objectNumber;
		}

		/// <summary>
		/// With no definition, this entry reports not tracked, not out and zeros; it is returned
		/// for lookups that find nothing.
		/// </summary>
		public MenuItemSummaryEntry()
		{
		}

		public MenuItemSummaryEntry(DbMenuItemDefinition def)
		{
			_miDefinition = def;
		}

		public override string ToString()
		{
			return string.Format("#{0}, OutOfMenuItem {1}, CheckMiAvailability {2}, SpecialCount {3}", MiMasterObjectNumber, OutOfMenuItem, CheckMiAvailability, SpecialCount);
		}
	}
}
