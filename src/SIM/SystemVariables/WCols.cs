/*
 * Returns OpsSimGlobal.WindowCols while a window is active, and 0 otherwise.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class WCols : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				return new value_type(OpsSimGlobal.WindowActive ? OpsSimGlobal.WindowCols : 0);
			}
		}
	}
}
