/*
 * Returns the report printer number held in the current OpsContext.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class Jnl : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				return new value_type(OP.OpsContext.ReportPrinterNum);
			}
		}
	}
}
