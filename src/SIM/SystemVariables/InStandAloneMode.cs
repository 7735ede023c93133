/*
 * Returns 0 when OP.OfflineState reports online and 1 otherwise.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class InStandAloneMode : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				return new value_type((OP.OfflineState.IsOnline == true) ? 0 : 1);
			}
		}
	}
}
