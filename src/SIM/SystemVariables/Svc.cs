using Elmetor.PosCore.Common;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class Svc : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				decimal currentValue = 0;
				// The context value, parsed at base currency precision, is the starting point;
				// null text leaves it at 0.
				if (OP.OpsContext.CheckOther != null)
				{
					MathUtils.StringToCurrency(OP.OpsContext.CheckOther, out currentValue, OP.OpsContext.CurrentBaseCurrencyDp);
				}
				var monitorArgs = Global.EventMonitorArgs as OpsTmedEventArgs;
				if (monitorArgs != null)
				{
					// NOTE: If PmsTotals != null we use those to calculate
					// service charge and when PmsTotals == null, we use the master context
					// value.
					if (monitorArgs.PmsTotals != null)
					{
						currentValue = monitorArgs.PmsTotals.PostedServiceCharge;
					}
					else if (!monitorArgs.Void)
					{
						// Charged tips are added to the context value. On a void the context value
						// stands alone.
						currentValue += monitorArgs.ChargeTipTotal;
					}
				}
				return new value_type(currentValue);
			}
		}
	}
}
