using Elmetor.Ops.TableManagement;
using Elmetor.PosCore.DataStore;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Command to filter seats for Add To Seat selection
    /// </summary>
	class AddToSeatFilter : SeatFilter
    {
        /// <summary>
        /// Returns true if the command is allowed in no transaction state
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoTransaction()
        {
            // Seat filtering needs an open check, so the command is refused with no transaction.
            return false;
        }

        /// <summary>
        /// Runs the command
        /// </summary>
        /// <returns></returns>
        protected override CommandResult RunCommand()
        {
            return GetSeatAddToFilter(); 
        }
    }

}
