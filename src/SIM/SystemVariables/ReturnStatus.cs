/*
 * Returns "Y" when either ReturnEnabled or TransReturnEnabled is set in OpsContext, and "N"
 * otherwise.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class ReturnStatus : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				return new value_type((OP.OpsContext.ReturnEnabled ||
									   OP.OpsContext.TransReturnEnabled) ? "Y" : "N");
			}
		}
	}
}
