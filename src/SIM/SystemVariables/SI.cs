/*
 * Indexed variable giving the sales total for one sales itemizer. Indexes 1 to
 * MAX_NUM_SALES_ITEMIZER_TOTALS map to array slot index - 1.
 */
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class SI : OpsSystemVariable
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
					OP.CheckSession.GuestCheck.CurrentBaseTotals.SalesItemizer != null)
				{
					CheckSystemVariableTokenIndex(index, 1, SystemConstants.MAX_NUM_SALES_ITEMIZER_TOTALS);
					currentValue = OP.CheckSession.GuestCheck.CurrentBaseTotals.SalesItemizer[index - 1];
					// During a tender event with PMS totals, GetSales replaces the check's value.
					// This happens only inside the check test, so with no check totals the result
					// is 0 even when PMS totals are present.
					var monitorArgs = Global.EventMonitorArgs as OpsTmedEventArgs;
					if (monitorArgs != null &&
						monitorArgs.PmsTotals != null)
					{
						currentValue = monitorArgs.PmsTotals.GetSales(index - 1);
					}
				}
				return new value_type(currentValue);
			}
		}
	}
}
