/*
 * Returns Global.EmonAmt unchanged, wrapped in a new value_type.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class Ttl : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				return new value_type(Global.EmonAmt);
			}
		}
	}
}
