/*
 * Handles the seat-number command on a guest check. It is allowed with no transaction and in void
 * mode, but it is refused while waste is active or when any tested state fails. RunCommand passes
 * this object, through its ISeatNumberGlobals members, to SetSeatNumberBusinessLogic, which calls
 * back into it to choose, check and set the seat. Each check reports failure by throwing
 * CommandResultException with an error id and, where given, the seat number, and that becomes the
 * command's result.
 */
using System.Linq;
using Elmetor.Ops.State;

namespace Elmetor.Ops.CommandHandlers
{
    internal class SeatNumber : CommandHandlerBase, ISeatNumberGlobals
    {
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }
        protected override bool AllowedInVoidMode()
        {
            return true;
        }
        protected override CommandResult AllowCommand()
        {
            if (CS.GuestCheck.IsWasteActive)
            {
                return new CommandResult(OpsText.EErrorIds.NOT_SEAT_MODE);
            }

            // Combines the state test flags into one bit mask so that a single TestState call
            // checks all of them.
            ulong testState = TestCashierActive | TestNotClosedCheckAdjust | TestNotCreditCardPosting | TestCondimentRequired | TestComboMealInactive;
            return TestState(testState);
        }
        protected override CommandResult RunCommand()
        {
            // Typed keyboard input makes the logic read the seat from the user, and an empty
            // keyboard makes it step to the next seat.
            SetSeatNumberBusinessLogic logic =
                new SetSeatNumberBusinessLogic(this, !this.KeyboardData.IsEmpty);

            return logic.RunSetSeatBusinessLogic();
        }

        #region ISeatNumberGlobals Members

        public void SeatClosed(int seatNumber)
        {
            if (CS.GuestCheck.SeatClosed(seatNumber))
            {
                throw new CommandResultException(new CommandResult(OpsText.EErrorIds.SEAT_CLOSED, seatNumber));
            }
        }

        public void SeatInFilter(int seatNumber)
        {
            if (!CS.GuestCheck.SeatInFilter(seatNumber))
            {
                throw new CommandResultException(new CommandResult(OpsText.EErrorIds.FILTERED_SEAT, seatNumber));
            }
        }

        public void SetCurrentSeat(int seatNumber)
        {
            if (!CS.GuestCheck.SetCurrentSeat(seatNumber))
            {
                throw new CommandResultException(new CommandResult(OpsText.EErrorIds.SEAT_INVALID, seatNumber));
            }

            // When the check is viewed by seat, the detail is flagged for re-sorting so that it
            // follows the new current seat.
            if (this.CS.OpsProc.OpsContext.ViewBySeat || this.CS.OpsProc.OpsContext.DetailViewBySeat)
            {
                this.CS.DoSortCheckDetail = true;
            }
        }


        public void ValidateSeat(int seatNumber)
        {
            if (!CS.GuestCheck.SeatActive(seatNumber))
            {
                throw new CommandResultException(new CommandResult(OpsText.EErrorIds.INVALID_REASON));
            }

            // Example: seat-versus-cover checking is on, seats are not used as covers, there is no
            // fast pay-in-full transaction and there are 2 covers; three seats in the detail then
            // throw.
            if (CS.RvcParm.General.ChkSeatWCovCnt && !CS.RvcParm.General.UseSeatsForCov && 
                    !CS.GuestCheck.FastTransactionIfPayInFull && CS.GuestCheck.GetSeatsInDetail().Count > CS.GuestCheck.Covers)
            {
                throw new CommandResultException(new CommandResult(OpsText.EErrorIds.INVALID_REASON));
            }
        }


        public int GetNextSeat()
        {
            if (CS.GuestCheck.FilteringActive)
            {
                // Takes the first filtered seat, in the filter's order, that is above the current
                // seat. With filter {1, 3, 5}, current seat 2 gives 3, and current seat 5 gives
                // the default 0.
                int nextFilteredSeat = CS.GuestCheck.Detail.SeatFilter.FirstOrDefault(x => x > CS.GuestCheck.Seat);

                // Zero, meaning no match, or a negative seat is reported as having no next
                // filtered seat.
                if (nextFilteredSeat <= 0)
                {
                    throw new CommandResultException(new CommandResult(OpsText.EErrorIds.NEXT_FILTERED_SEAT));
                }
                else
                {
                    return nextFilteredSeat;
                }
            }
            else
            {
                return CS.GuestCheck.GetNextAvailableSeat();
            }
        }


        public int GetSeatNumberFromUser()
        {
            return OP.GetSeatNumberFromUser(this.KeyboardData);
        }

        public void SetLastAction()
        {
            OP.LastAction = new Elmetor.Ops.State.ActionSeatNumber(OP.Text, CS.GuestCheck.Seat);
        }

        public void SetPromptArea()
        {
            OP.SetReadyPrompt();
        }

        #endregion
    }
}
