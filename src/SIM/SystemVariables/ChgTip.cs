/*
 * Returns the charged tip for the current tender event. The value is ChargeTipTotal by default and
 * is replaced by PmsTotals.ChargedTip when PMS totals are attached. It is 0 when the event
 * arguments are not tender arguments.
 */
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class ChgTip : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				decimal currentValue = 0;
				var monitorArgs = Global.EventMonitorArgs as OpsTmedEventArgs;
				if (monitorArgs != null)
				{
					currentValue = monitorArgs.ChargeTipTotal;
                    if (monitorArgs.PmsTotals != null)
                    {
                        currentValue = monitorArgs.PmsTotals.ChargedTip;
                    }
				}
				return new value_type(currentValue);
			}
		}
	}
}
