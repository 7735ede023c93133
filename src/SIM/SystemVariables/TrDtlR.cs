/*
 * Provides four detail variables. TrDtlR and TrDtlT return the current round's items and all of
 * the check's items as strings, built by the OpsTrDtlSystemVariable base helpers. MaxDtlR and
 * MaxDtlT return the matching item counts multiplied by 100. Both string variables return an empty
 * string when there is no check session, guest check or detail.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class TrDtlR : OpsTrDtlSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				string returnValue = string.Empty;
				if (OP.CheckSession != null &&
					OP.CheckSession.GuestCheck != null &&
					OP.CheckSession.GuestCheck.Detail != null)
				{
					returnValue = GetCurrentRoundDetailItems();
				}
				return new value_type(returnValue);
			}
		}
	}

	internal class TrDtlT : OpsTrDtlSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				string returnValue = string.Empty;
				if (OP.CheckSession != null &&
					OP.CheckSession.GuestCheck != null &&
					OP.CheckSession.GuestCheck.Detail != null)
				{
					returnValue = GetAllDetailItems();
				}
				return new value_type(returnValue);
			}
		}
	}

	internal class MaxDtlR : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				int currentValue = 0;
				// The current-round list is counted only while sorted detail is off, so MaxDtlR
				// reads 0 whenever OpsSimGlobal.UseSortedDetail is set.
				if (!OpsSimGlobal.UseSortedDetail &&
					OP.CheckSession != null &&
					OP.CheckSession.GuestCheck != null &&
					OP.CheckSession.GuestCheck.CheckTransactionIsActive)
				{
					foreach (CheckDetailItem itemizer in OP.CheckSession.GuestCheck.Detail.GetFlattenedCurrentRoundList(OP.CheckSession.GuestCheck))
					{
						currentValue++;
					}
				}
				// The count is scaled by 100, so 3 items give 300.
				return new value_type(currentValue * 100);
			}
		}
	}

	internal class MaxDtlT : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				// The total count comes from OpsSimGlobal.GetNumTransactionDetail and is scaled
				// the same way, so 5 items give 500.
				return new value_type(OpsSimGlobal.GetNumTransactionDetail() * 100);
			}
		}
	}
}
