/*
 * Returns the object number of the tender media definition in the current tender event's
 * arguments. It returns 0 when the event arguments are not tender arguments.
 */
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class TmdNum : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				int currentValue = 0;
				var tmedArgs = Global.EventMonitorArgs as OpsTmedEventArgs;
				if (tmedArgs != null)
				{
					currentValue = tmedArgs.TmedDef.ObjectNumber;
				}
				return new value_type(currentValue);
			}
		}
	}
}
