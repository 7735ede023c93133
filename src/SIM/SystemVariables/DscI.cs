/*
 * Indexed variable giving the subtotal discount for one sales itemizer. The index is 1-based, so
 * index 1 reads SalesItemizer[0].
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class DscI : OpsSystemVariable
	{
		internal override bool IsArray
		{
			get { return true; }
		}

		internal override value_type this[int index]
		{
			get
			{
				decimal currentValue = 0;
				if (OP.CheckSession != null &&
					OP.CheckSession.GuestCheck != null &&
					OP.CheckSession.GuestCheck.CurrentBaseTotals != null &&
					OP.CheckSession.GuestCheck.CurrentBaseTotals.SubtotalDiscount != null)
				{
					// The index is range-checked only once the totals exist. With no check, or no
					// subtotal discount totals, any index returns 0 without being validated.
					CheckSystemVariableTokenIndex(index, 1, SystemConstants.MAX_NUM_SALES_ITEMIZER_TOTALS);
					currentValue = OP.CheckSession.GuestCheck.CurrentBaseTotals.SubtotalDiscount.SalesItemizer[index - 1];
				}
				return new value_type(currentValue);
			}
		}
	}
}
