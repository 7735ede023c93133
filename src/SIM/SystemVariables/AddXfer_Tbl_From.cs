/*
 * Returns OP.AddXferTableFrom, wrapped in a new value_type on each read; no setter is overridden
 * here.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class AddXfer_Tbl_From : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				return new value_type(OP.AddXferTableFrom);
			}
		}
	}
}
