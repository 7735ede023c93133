/*
 * Returns 1 only when a check session and guest check exist and the check's TF_REOPENED_CHECK flag
 * is set; in every other case it returns 0.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class InReopenClosedCheck : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				if (OP.CheckSession != null &&
					OP.CheckSession.GuestCheck != null &&
					OP.CheckSession.GuestCheck.TF_REOPENED_CHECK)
				{
					return new value_type(1);
				}
				return new value_type(0);
			}
		}

	}
}
