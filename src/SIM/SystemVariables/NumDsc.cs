/*
 * Counts the active discounts on the current guest check by enumerating GetActiveDiscountList. It
 * returns 0 when there is no check, or when the check has no active transaction.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class NumDsc : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				int currentValue = 0;
				if (OP.CheckSession != null &&
					OP.CheckSession.GuestCheck != null &&
					OP.CheckSession.GuestCheck.CheckTransactionIsActive)
				{
					foreach (DbDiscountDetail discount in OP.CheckSession.GuestCheck.Detail.GetActiveDiscountList())
					{
						currentValue++;
					}
				}
				return new value_type(currentValue);
			}
		}
	}
}
