/*
 * Runs the inherited refill with auto mode off, so the operator picks the item.
 */
namespace Elmetor.Ops.CommandHandlers
{
    internal class RefillInteractive : RefillAuto
    {
        protected override CommandResult RunCommand()
        {
            mIsAutoRefill = false;
            return base.RunCommand();
        }
    }
}
