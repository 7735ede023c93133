/*
 * Removes one seat from the check's active seat filter, taking the seat number from keyboard data
 * or from a prompt. AllowCommand refuses waste checks and returns NoMessage when no filter is
 * active; it also runs the state tests unless IsInTestMode is set. The removal validates the seat,
 * updates the filter, and then either turns filtering off or moves to the first remaining seat.
 * Finally it flags the check for resorting, retotalling and automatic discounts, and reapplies the
 * auto service charge.
 */
using System;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;

namespace Elmetor.Ops.CommandHandlers
{
	internal class RemoveFromSeatFilter : Elmetor.Ops.CommandHandlers.CommandHandlerBase
	{
		/// <summary>
		/// When true, AllowCommand skips the TestState checks and applies only the waste and
		/// filtering tests.
		/// </summary>
		public bool IsInTestMode;

		protected override CommandResult AllowCommand()
		{
            if (CS.GuestCheck.IsWasteActive)
            {
                return new CommandResult(EErrorIds.WASTE_MSG);
            }
       
            if (!CS.GuestCheck.FilteringActive)
            {                
                return CommandResult.NoMessage;
            }

			CommandResult result = CommandResult.Success;
			
			if (!IsInTestMode)
			{
				result = TestState(
					TestCashierActive 
					| TestNotClosedCheckAdjust
					| TestNotCreditCardPosting
					| TestNotItemWeighed
					| TestMemoTenderRequired
					| TestCondimentRequired 
					| TestComboMealInactive);
			}

			return result;
		}


		protected override CommandResult RunCommand()
		{
			return GetSeatRemovedFromFilter();
		}


        private CommandResult GetSeatRemovedFromFilter()
        {            
            int seatToRemoveFromFilter;

            try
            {
 
                // Keyboard data is read with bounds 0 to 64. A value of 0 or below falls through
                // to a prompt with the same bounds, and cancelling that prompt returns Cancelled.
                KeyboardData.Read(out seatToRemoveFromFilter, 0, 64, OP.OpsNumberFormatInfo);

                if (seatToRemoveFromFilter <= 0)
                {
                    if (!OP.GetNumberFromUser(ETitlesIds.SEAT, EPromptsIds.REMOVE_SEAT_FROM_MASK, 0, 64, out seatToRemoveFromFilter))
                    {
                        return CommandResult.Cancelled;
                    }
                }

                // If the prompt yields 0, nothing is removed and the command still reports
                // Success.
                if (seatToRemoveFromFilter > 0)
                {
                    //#5 Validate the seat number, make sure its a valid open seat on the check
                    if (!CS.GuestCheck.GetOpenSeats().Exists(delegate(int seat){return (seat == seatToRemoveFromFilter);}))
                    {
                        throw new CommandResultException(new CommandResult(EErrorIds.SEAT_NOT_FOUND));
                    }

                    //#6 make sure that the seat is a valid seat on the check that is currently being masked
                    if (CS.GuestCheck.FilteringActive && !CS.GuestCheck.Detail.SeatFilter.Contains(seatToRemoveFromFilter))
                    {
                        throw new CommandResultException(new CommandResult(EErrorIds.SEAT_NUMBER_NOT_IN_FILTER));
                    }

                    //#7 Actually remove the seat
                    CS.GuestCheck.RemoveSeatFromFilter(seatToRemoveFromFilter);


                    //#8 if there are no more seats in the filter turn the seat filter off, else choose the first seat in the list as the active seat for the cashier.
                    if (CS.GuestCheck.Detail.SeatFilter.Count == 0)
                    {
                        CS.GuestCheck.ResetSeatFilter();
                        CS.GuestCheck.Covers = CS.GuestCheck.PrimaryCheckManualCovers;
                        CS.GuestCheck.ManualCovers = CS.GuestCheck.PrimaryCheckManualCovers;
                        CS.GuestCheck.IsMemoSplit = false;
                    }
                    else
                    {
                        // Example: with filter [2, 5], removing 2 leaves [5] and seat 5 becomes
                        // current. Removing 5 next empties the filter and takes the reset branch
                        // above, which restores covers from PrimaryCheckManualCovers.
                        this.SetActiveSeat(CS.GuestCheck.Detail.SeatFilter[0]);
                    }

                    // These flags and the auto service charge are applied after both branches,
                    // because the seat set, and possibly the cover count, has changed.
                    CS.DoSortCheckDetail = true;
                    CS.DoCalculateTotals = true;
                    CS.AddAutomaticDiscounts = true;
                    CS.ApplyAutoServiceChargeByCoverCount();                    
                }
            }
            catch (CommandResultException cre)
            {
                // Seat validation errors thrown above return here as the command result.
                return cre.CmdResult;                
            }

            return CommandResult.Success;            
        }


		void SetActiveSeat(int seat)
		{
			CS.GuestCheck.SetCurrentSeat(seat);
		}
	}
}
