/*
 * Reports the change due, taken as SimChangeDue from the current tender event's arguments.
 */
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class Change : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				decimal currentValue = 0;
				// The as-cast gives null for any other kind of event arguments, so the result then
				// stays 0.
				var monitorArgs = Global.EventMonitorArgs as OpsTmedEventArgs;
				if (monitorArgs != null)
				{
					currentValue = monitorArgs.SimChangeDue;
				}
				return new value_type(currentValue);
			}
		}
	}
}
