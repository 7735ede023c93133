/*
 * Base for SIM commands: each subclass implements Execute, and by default it is not allowed
 * outside an event and advances the line when done.
 */
using Elmetor.PosCore;
using Elmetor.PosCore.Extensibility.SIM;
namespace Elmetor.Ops.SIM.Commands
{
	abstract class OpsSimCommand : OpsBaseEnvironment
	{
		public abstract void Execute();
		
		public virtual bool AllowedOutsideEvent { get { return false; } }
		public virtual bool AdvanceLineWhenComplete { get { return true; } } 

		protected OpsSimCommand() : base() {}
	}
}
