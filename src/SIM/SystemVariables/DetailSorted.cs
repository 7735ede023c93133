/*
 * Reads and writes the shared OpsSimGlobal.UseSortedDetail flag as 1 or 0.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class DetailSorted : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				return new value_type(OpsSimGlobal.UseSortedDetail ? 1 : 0);
			}
			set
			{
				// Any positive integer turns the flag on; zero or a negative value turns it off.
				OpsSimGlobal.UseSortedDetail = (value.Int > 0 ? true : false);
			}
		}
	}
}
