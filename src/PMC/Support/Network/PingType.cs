/*
 * Chooses between an application-level ping and an ICMP ping.
 */
namespace Elmetor.Ops.PMC.Support.Network
{
	internal enum PingType
	{
		App,
		ICMP
	};
}
