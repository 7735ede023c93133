/*
 * Returns the check discount total. The context's CheckDiscount string is parsed as currency at
 * the base currency's decimal places. PmsTotals.Discount replaces that value when a tender event
 * carries PMS totals.
 */
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class Dsc : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				decimal currentValue = 0;
				if (OP.OpsContext != null)
				{
					MathUtils.StringToCurrency(OP.OpsContext.CheckDiscount, out currentValue, OP.OpsContext.CurrentBaseCurrencyDp);
				}
				var monitorArgs = Global.EventMonitorArgs as OpsTmedEventArgs;
				// If OpsContext is null the value stays 0, unless PMS totals replace it here.
				if (monitorArgs != null &&
					monitorArgs.PmsTotals != null)
				{
					currentValue = monitorArgs.PmsTotals.Discount;
				}
				return new value_type(currentValue);
			}
		}
	}
}
