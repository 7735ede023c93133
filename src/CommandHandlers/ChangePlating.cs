using Elmetor.Ops.Input;
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.CommandHandlers;

/// <summary>
/// Command handler for the ChangePlating command.
/// </summary>
internal class ChangePlating : CommandHandlerBase
{
    /// <summary>
    /// The check must already be open, because the seat change is written into the current guest
    /// check.
    /// </summary>
    protected override bool AllowedWithNoTransaction()
    {
        return false;
    }

    /// <summary>
    /// Tests if the command can run.  Only called when needed i.e., for regular commands and if this class sets (via ContextFilterMethod)    
    /// to AllowedWhenCmdContextFilter otherwise.
    /// </summary>
    /// <returns>Result should be CommandResult.Success if the command state is valid</returns>
    protected override CommandResult AllowCommand()
    {
        return TestState(TestEmployeeSignedIn);
    }

    /// <summary>
    /// Changes the seat plating of the selected menu item.
    /// </summary>
    protected override CommandResult RunCommand()
    {
        // Only a menu item is valid.
        CheckDetailItem prepSelectedCheckDetail = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentChildItem);
        CheckDetailItem transItem = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentParentItem);
        var checkDetailIndex = CS.CurrentParentItem;
        int currentIndex = CS.CurrentChildItem;

        // Only a menu item can be replated; any other parent item, or none, falls through and
        // still reports success.
        if (transItem != null && transItem is DbMenuItemDetail)
        {
            int seatNum = 0;
            bool queryUserforSeatNum = false;
            

            // Seat number comes from the initiating command's data when supplied, otherwise from a
            // prompt to the user; both paths set the flag, so the update always runs for a menu
            // item.
            if (InitiatingCommand.Data != null && InitiatingCommand.Data is SeatEditData)
            {
                seatNum = (InitiatingCommand.Data as SeatEditData).SeatNum;
                queryUserforSeatNum = true;
            }
            else
            {
                seatNum = OP.GetSeatNumberFromUser();
                queryUserforSeatNum = true;
            }
            

            if (queryUserforSeatNum)
            {
                // The check detail is re-sorted afterwards so the item is listed under its new
                // seat.
                CS.GuestCheck.UpdateSeatRelatedPrepInstruction(transItem, OP.OpsContext.SeatPlating, seatNum);
                CS.DoSortCheckDetail = true;
            }
        }
        return CommandResult.Success;
    }
}
