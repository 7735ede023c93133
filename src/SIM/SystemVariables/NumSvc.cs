/*
 * Counts the named service charge itemizers of OP.TransactionState.PropertyDesc, using each name's
 * text in the current language.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class NumSvc : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				int currentValue = 0;
				if (OP.TransactionState != null &&
					OP.TransactionState.PropertyDesc != null)
				{
					foreach (DbServiceChargeItemizer record in OP.TransactionState.PropertyDesc.ServiceChargeItemizers)
					{
						var stringValue = record.Name.GetText((long)OP.CurrentLangId);
						if (stringValue == null ||
							stringValue.Length == 0)
						{
							// Counting stops at the first null or empty name, so any named
							// itemizer after a gap is skipped. For example, names A, empty, C give
							// 1.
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
