/*
 * Counts the named sales itemizers of OP.TransactionState.RvcDesc, using each name's text in the
 * current language.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class NumSi : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				int currentValue = 0;
				if (OP.TransactionState != null &&
					OP.TransactionState.RvcDesc != null)
				{
					foreach (DbSalesItemizer record in OP.TransactionState.RvcDesc.SalesItemizers)
					{
						var stringValue = record.Name.GetText((long)OP.CurrentLangId);
						if (stringValue == null ||
							stringValue.Length == 0)
						{
							// Counting stops at the first null or empty name, so later named
							// itemizers are not counted. For example, names A, B, empty, D give 2.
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
