/*
 * Returns 1 when the guest check's TaxExempt reports the given tax rate as active and 0 otherwise.
 * Valid indexes are 1 to MAX_NUM_TAXES.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class TxEx_Active : OpsSystemVariable
	{
		internal override bool IsArray
		{
			get { return true; }
		}

		internal override value_type this[int index]
		{
			get
			{
				int currentValue = 0;
				if (OP.CheckSession != null &&
					OP.CheckSession.GuestCheck != null)
				{
					CheckSystemVariableTokenIndex(index, 1, SystemConstants.MAX_NUM_TAXES);
					// RateIsActive receives the 1-based index unchanged, not index - 1 as the
					// array-based variables use.
					currentValue = OP.CheckSession.GuestCheck.TaxExempt.RateIsActive(index) ? 1 : 0;
				}
				return new value_type(currentValue);
			}
		}
	}
}
