/*
 * Receives the service host entry when a service job completes.
 */
namespace Elmetor.Ops.PMC.Support.Network
{
	internal interface ServiceJobCallback
	{
		void JobComplete(ServiceHostEntry entry);
	}
}
