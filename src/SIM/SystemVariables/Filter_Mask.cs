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
					// Sets the bit of each filtered seat number, so filtered seats 2 and 5 set bits
					// 2 and 5.
					foreach (int seatIndex in OP.CheckSession.GuestCheck.Detail.SeatFilter)
					{
						value.SetBit(seatIndex);
					}
				}
				return new value_type(value.ToString());
			}
		}
	}
}
