/*
 * Returns the current guest check's DiningTableNum while a check transaction is active, and 0
 * otherwise.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class TblNum : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				int currentValue = 0;
				if (OP.CheckSession != null &&
					OP.CheckSession.GuestCheck != null &&
					OP.CheckTransactionIsActive)
				{
					currentValue = OP.CheckSession.GuestCheck.DiningTableNum;
				}
				return new value_type(currentValue);
			}
		}
	}
}
