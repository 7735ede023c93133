/*
 * Indexed variable giving one service charge itemizer total from the check's ServiceChgItmzrTtls.
 * Valid indexes are 1 to 8, and index n reads slot n - 1.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class SvcI : OpsSystemVariable
	{
		internal override bool IsArray
		{
			get { return true; }
		}

		internal override value_type this[int index]
		{
			get
			{
				decimal currentValue = 0;
				if (OP.CheckSession != null &&
					OP.CheckSession.GuestCheck != null &&
					OP.CheckSession.GuestCheck.CurrentBaseTotals != null &&
					OP.CheckSession.GuestCheck.CurrentBaseTotals.ServiceChgItmzrTtls != null)
				{
					// The range is checked only when the totals exist; otherwise any index yields
					// 0.
					CheckSystemVariableTokenIndex(index, 1, 8);
					currentValue = OP.CheckSession.GuestCheck.CurrentBaseTotals.ServiceChgItmzrTtls[index - 1];
				}
				return new value_type(currentValue);
			}
		}
	}
}
