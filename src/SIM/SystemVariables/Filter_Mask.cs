using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class Filter_Mask : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				Bits value = new Bits(64);
				if (OP.CheckTransactionIsActive &&
					OP.CheckSession != null &&
					OP.CheckSession.GuestCheck != null)
				{
					// Sets bits 1 through the seat filter count, so three filtered seats set bits
					// 1 to 3. Bit 0 is never set by this loop.
					for (int seatIndex = 1; seatIndex <= OP.CheckSession.GuestCheck.Detail.SeatFilter.Count; seatIndex++)
					{
						value.SetBit(seatIndex);
					}
				}
				return new value_type(value.ToString());
			}
		}
	}
}
