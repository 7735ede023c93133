/*
 * Returns "Y" when the current guest check has filtering active and "N" otherwise, including when
 * there is no check session or guest check.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class Filter_Active : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				bool isActive = false;
				if (OP.CheckSession != null &&
					OP.CheckSession.GuestCheck != null)
				{
					isActive = OP.CheckSession.GuestCheck.FilteringActive;
				}
				if (isActive)
				{
					return new value_type("Y");
				}
				return new value_type("N");
			}
		}
	}
}
