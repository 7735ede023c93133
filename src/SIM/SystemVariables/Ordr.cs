/*
 * Indexed variable for order devices 1 to 16. It returns the object number of the printer an order
 * device routes to, and as a side effect stores the matching backup printer in
 * OpsSimGlobal.PrintOrdrBackup. It reads the order devices for OpsContext.RvcID, finds the entry
 * for the index, follows its RedirectOrderDeviceID, and reads that target device.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.DataStore;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class Ordr : OpsSystemVariable
	{
		internal override bool IsArray
		{
			get { return true; }
		}

		internal override value_type this[int index]
		{
			get
			{
				int returnValue = 0;
				CheckSystemVariableTokenIndex(index, 1, 16);
				// With no RvcID, or when no order devices are read, the result is 0 and
				// PrintOrdrBackup is left unchanged.
				if (OP.OpsContext.RvcID == 0)
				{
					returnValue = 0;
				}
				else
				{
					DbOrderDevices odts = OP.DataStore.ReadOrderDevices(OP.OpsContext.RvcID);
					int orderDeviceId = 0;
					if (odts != null)
					{
						foreach (DbOrderDevice odt in odts.Values)
						{
							// The index is 1-based while OrdDvcIndex is 0-based, so index 3
							// matches OrdDvcIndex 2; only the first match is used.
							if (odt.OrdDvcIndex == index - 1)
							{
								orderDeviceId = (int)odt.RedirectOrderDeviceID.Value;
								break;
							}
						}
						// The target is read with OP.CurrentWsRvcId rather than OpsContext.RvcID.
						// The read runs even when no entry matched.
						DbOrderDevice dbOrdDev = OP.DataStore.ReadOrderDeviceByID((int)OP.CurrentWsRvcId, new DbKey.OrderDeviceID(orderDeviceId));
						// An unmatched index leaves orderDeviceId at 0, so the result is 0 and the
						// backup is unchanged. The same outcome follows when the target record is
						// missing.
						if (orderDeviceId == 0)
						{
							returnValue = 0;
						}
						else if (dbOrdDev != null && dbOrdDev.OrdDvcType == 2)
						{
							returnValue = OP.OpsContext.ReceiptPrinterNum;
							OpsSimGlobal.PrintOrdrBackup = OP.OpsContext.BackupPrinterNum;
						}
						else if (dbOrdDev != null)
						{
							// Returns the primary printer's object number, or 0 if that printer
							// record is missing. The secondary backup ID is converted the same way.
							returnValue = ConvertPrinterIdToObjNum((int)dbOrdDev.PrimaryID);
							OpsSimGlobal.PrintOrdrBackup = ConvertPrinterIdToObjNum((int)dbOrdDev.SecondaryBackupID);
						}
					}
				}
				return new value_type(returnValue);
			}
		}
		/// <summary>
		/// Used for both the primary and the secondary backup printer IDs of a target device.
		/// </summary>
		private int ConvertPrinterIdToObjNum(int printerId)
		{
			var printer = OP.DataStore.ReadPrinterByID(new DbKey.PrinterID(printerId));
			if (printer != null)
			{
				return printer.ObjectNumber;
			}
			return 0;
		}
	}
}
