/*
 * Seat operations for a handler: closing or filtering a seat, setting the current or next seat,
 * and asking the user for a seat.
 */
namespace Elmetor.Ops.CommandHandlers
{
    internal interface ISeatNumberGlobals
    {
        void SeatClosed(int seatNumber);
        void SeatInFilter(int seatNumber);
        void SetCurrentSeat(int seatNumber);
        void SetLastAction();
        void SetPromptArea();
        int GetSeatNumberFromUser();
        int GetNextSeat();
    }
}
