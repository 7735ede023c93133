/*
 * Indexed variable giving the discount total for one sales itemizer, 1-based, read from the
 * check's DiscountSalesItemizer array.
 */
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class SI_DSC : OpsSystemVariable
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
					OP.CheckSession.GuestCheck.CurrentBaseTotals != null)
				{
					CheckSystemVariableTokenIndex(index, 1, SystemConstants.MAX_NUM_SALES_ITEMIZER_TOTALS);
					currentValue = OP.CheckSession.GuestCheck.CurrentBaseTotals.DiscountSalesItemizer[index - 1];
				}
				// Unlike SI, the PMS override sits outside the check test.
				// PmsTotals.GetDiscounts(index - 1) is therefore used even when there is no check
				// session.
				var monitorArgs = Global.EventMonitorArgs as OpsTmedEventArgs;
				if (monitorArgs != null &&
					monitorArgs.PmsTotals != null)
				{
					currentValue = monitorArgs.PmsTotals.GetDiscounts(index - 1);
				}
				return new value_type(currentValue);
			}
		}
	}
}
