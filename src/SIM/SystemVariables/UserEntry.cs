/*
 * Returns OP.LastKeyBoardEntry, giving an empty string in place of null.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class UserEntry : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				string currentValue = string.Empty;
				if (OP.LastKeyBoardEntry != null)
				{
					currentValue = OP.LastKeyBoardEntry;
				}
				return new value_type(currentValue);
			}
		}
	}
}
