/*
 * Sets the current seat of a guest check through a fixed sequence of ISeatNumberGlobals calls. It
 * gets a seat number, refuses it if it is closed or outside the filter, makes it current, then
 * records the last action and resets the prompt.
 */
namespace Elmetor.Ops.CommandHandlers
{
    public interface ISeatNumberGlobals
    {
        void SeatClosed(int seatNumber);
        void SeatInFilter(int seatNumber);
        void SetCurrentSeat(int seatNumber);
        void ValidateSeat(int seatNumber);
        int GetNextSeat();
        int GetSeatNumberFromUser();
        void SetLastAction();
        void SetPromptArea();
    }

    /// <summary>
    /// SetSeatNumberBusinessLogic
    /// </summary>
    internal class SetSeatNumberBusinessLogic
    {
        ISeatNumberGlobals IGlobals;
        private bool _keyboardContainsData;

        public SetSeatNumberBusinessLogic(ISeatNumberGlobals iGlobals, bool keyboardHasData)
        {
            IGlobals = iGlobals;
            _keyboardContainsData = keyboardHasData;
        }

        public CommandResult RunSetSeatBusinessLogic()
        {
            CommandResult result = CommandResult.Success;
            try
            {
                int seatNumber = 0;
                // A seat typed on the keyboard wins; otherwise the next seat is chosen.
                if (_keyboardContainsData)
                {
                    seatNumber = IGlobals.GetSeatNumberFromUser();
                }
                else
                {
                    seatNumber = IGlobals.GetNextSeat();
                }

                // The checks run before SetCurrentSeat so that a closed or filtered-out seat never
                // becomes current. The last action and prompt change only after the seat is set.
                IGlobals.SeatClosed(seatNumber);
                IGlobals.SeatInFilter(seatNumber);
                IGlobals.SetCurrentSeat(seatNumber);
                IGlobals.SetLastAction();
                IGlobals.SetPromptArea();
            }
            catch (CommandResultException ex)
            {
                // The first step that throws stops the remaining steps, and its result is returned
                // instead of Success.
                result = ex.CmdResult;
            }

            return result;
        }
    }
}
