/*
 * Indexed variable giving taxable sales for tax rates 1 to MAX_NUM_TAXES, minus the matching
 * AutoSvcTaxable amount.
 */
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class TxBl : OpsSystemVariable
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
					OP.CheckSession.GuestCheck.CurrentBaseTotals.TaxableSales != null)
				{
					CheckSystemVariableTokenIndex(index, 1, SystemConstants.MAX_NUM_TAXES);
					// For example, TaxableSales[0] of 50.00 and AutoSvcTaxable[0] of 5.00 give
					// 45.00 for index 1.
					currentValue = OP.CheckSession.GuestCheck.CurrentBaseTotals.TaxableSales[index - 1] - OP.CheckSession.GuestCheck.CurrentBaseTotals.AutoSvcTaxable[index - 1];
				}
				return new value_type(currentValue);
			}
		}
	}
}
