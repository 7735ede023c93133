/*
 * Toggles the fire-times view of the check detail and reuses HoldMenuItem's permission checks.
 * Turning the view on clears the seat and course views, turning it off clears all three, and both
 * paths request a re-sort of the check detail.
 */
using Elmetor.Ops.State;
using Elmetor.PosCore.Checks;

namespace Elmetor.Ops.CommandHandlers
{
    internal class ViewFireTimes : HoldMenuItem
    {
        protected override CommandResult RunCommand()
        {
            if (OP.OpsContext.ViewFireTimes)
            {
                OP.OpsContext.ViewFireTimes = false;
                OP.OpsContext.ViewBySeat = false;
                OP.OpsContext.ViewByCourse = false;
            }
            else
            {
                OP.OpsContext.ViewBySeat = false;
                OP.OpsContext.ViewByCourse = false;
                OP.OpsContext.ViewFireTimes = true;
            }

            OP.CheckSession.DoSortCheckDetail = true;
            return CommandResult.Success;
        }
    }
}
