/*
 * Indexed variable returning 1 or 0 for option bits 1 to 8 of the signed-in employee's class
 * IslOptionBits.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class EmplOpt : OpsSystemVariable
	{
		internal override bool IsArray
		{
			get { return true; }
		}

		internal override value_type this[int index]
		{
			get
			{
				const int lastIndex = 8;
				// The index is validated before the session is checked, so an out-of-range index
				// fails even when no employee is signed in.
				CheckSystemVariableTokenIndex(index, 1, lastIndex);
				int returnValue = 0;
				if (OP.EmplSession != null &&
					OP.EmplSession.EmployeeClass != null)
				{
					// Index n tests bit n directly, with no offset.
					returnValue = OP.EmplSession.EmployeeClass.IslOptionBits.CheckBit(index) ? 1 : 0;
				}
				return new value_type(returnValue);
			}
		}
	}
}
