/*
 * Returns the name of the current check's dining table in the current language. It returns an
 * empty string when no check transaction is active, when the table number is 0, or when TableDefs
 * has no entry for that number.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class TblID : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				string currentValue = string.Empty;
				if (OP.TransactionState != null &&
					OP.CheckSession != null &&
					OP.CheckSession.GuestCheck != null &&
					OP.CheckTransactionIsActive)
				{
					int tableNumber = OP.CheckSession.GuestCheck.DiningTableNum;
					if (tableNumber != 0 &&
						OP.TransactionState.TableDefs.ContainsKey(tableNumber))
					{
						currentValue = OP.TransactionState.TableDefs[tableNumber].Name.GetText((long)OP.CurrentLangId);
					}
				}
				return new value_type(currentValue);
			}
		}
	}
}
