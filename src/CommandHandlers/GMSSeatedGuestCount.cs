using System;
using Elmetor.Ops.Input;
using Elmetor.Ops.State;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Seated guest count variant: skips all base checks and the range and privilege validation.
    /// </summary>
    class GMSSeatedGuestCount : GuestCount
    {
        /// <summary>
        /// Disable base command functionality
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        
        protected override CommandResult RunCommand()
        {
            CommandResult _cmdResult = CommandResult.Success;

            try
            {
                //Ask for Number

                int guestCount = GetGuestCount();

                // With seats used for covers, the entered count is not stored but still becomes
                // the last action.
                if (!CS.RvcParm.General.UseSeatsForCov)
                {
                    Covers = guestCount;
                }

                //GMS Seat count needs to rclEvent anyway
                CS.GuestCheck.TF_GMS_SEATING = true;

                //Maintain current cover count key flag
                TF_COVER_KEY_USED = false;

                //Last Action Not Resettable for CRD
                SetLastAction(guestCount);
            }
            catch (CommandResultException ex)
            {
                _cmdResult = ex.CmdResult;
                return _cmdResult;
            }            

            OP.CheckSession.DoCalculateTotals = true;

            AddChangeToJournal();

            return _cmdResult;
        }
    }
}
