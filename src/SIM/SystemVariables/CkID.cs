/*
 * Returns the check name while a check transaction is active and the name is set; otherwise it
 * returns an empty string, never null.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class CkID : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				if (OP.CheckTransactionIsActive && OP.OpsContext.CheckName != null)
				{
					return new value_type(OP.OpsContext.CheckName);
				}
				return new value_type(string.Empty);
			}
		}
	}
}
