/*
 * Counts the leading configured tax rates, scanning at most MAX_NUM_TAXES entries of
 * TaxParm.Taxes.TaxRate in order.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class NumTax : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				int currentValue = 0;
				if (OP.TransactionState != null &&
					OP.TransactionState.TaxParm != null)
				{
					for (int taxIndex = 0; taxIndex < SystemConstants.MAX_NUM_TAXES; taxIndex++)
					{
						TaxRateDef tax = OP.TransactionState.TaxParm.Taxes.TaxRate[taxIndex];
						var stringValue = tax.Name.GetText((long)OP.CurrentLangId);
						if (stringValue == null ||
							stringValue.Length == 0 ||
							tax.TaxType == ETaxType.None)
						{
							// The scan stops at the first rate whose name is null or empty in the
							// current language, or whose type is None. A rate defined after such a
							// gap is not counted; for example, rates 1 and 2 set, rate 3 None and
							// rate 4 set give 2.
							break;
						}
						currentValue++;
					}
				}
				return new value_type(currentValue);
			}
		}
	}
}
