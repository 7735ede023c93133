/*
 * Returns 1 when the current guest check has its TF_CLSD_CHK_EDIT flag set and 0 otherwise; it
 * also returns 0 when there is no check session or guest check.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class InEditClosedCheck : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				int returnValue = 0;
				if (OP.CheckSession != null &&
					OP.CheckSession.GuestCheck != null)
				{
					returnValue = OP.CheckSession.GuestCheck.TF_CLSD_CHK_EDIT ? 1 : 0;
				}
				return new value_type(returnValue);
			}
		}
	}
}
