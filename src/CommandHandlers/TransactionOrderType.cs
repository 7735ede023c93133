/*
 * Sets the transaction order type on the open check from the command number. That number must be
 * from 1 to 32 and must select an active order type of the revenue center. Picking the type the
 * check already carries resets it instead. After the change, totals are flagged for recalculation
 * if an item was entered this round, and a sort is requested. KDS state is then updated for each
 * non condiment menu item and for the order status, and the action is recorded.
 */
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Printing;

namespace Elmetor.Ops.CommandHandlers
{
    internal class TransactionOrderType : CommandHandlerBase
    {
        private RvcOrderType mNewOrderType;

        protected override bool AllowedWithNoTransaction()
        {
            return false;
        }

        protected override CommandResult ValidateCommandNumber()
        {
            return ValidateNumberRange(1, 32, OpsText.EErrorIds.InvalidOrderType);
        }

        protected override CommandResult AllowCommand()
        {
            return TestState(TestTransFullyStartedAndIdle | TestNotClosedCheckAdjust | TestNotVoid);
        }

        protected override CommandResult RunCommand()
        {
            long index = InitiatingCommand.Number;

            mNewOrderType = CS.RvcParm.OrderTypes.GetByIndex((int)index);

            if (mNewOrderType == null || mNewOrderType.IsActive == false)
                return new CommandResult(EErrorIds.TransOrderTypeNotAvailable);

            // Authorization is checked only after the type is found and active; a denied check
            // returns Cancelled, not Failure.
            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.SetOrderType, OpsText.EAuthorizationIds.ChangeOrderTypeCmd))
                return CommandResult.Cancelled;

            if (mNewOrderType.OrdTypeID == CS.GuestCheck.OrderTypeID)
            {
                //For SOC-202 -- setting this to new is the only way to set it back to default
                CS.GuestCheck.TransactionOrderType = new RvcOrderType();
            }
            else
            {
                CS.GuestCheck.TransactionOrderType = mNewOrderType;
            }

            if (CS.GuestCheck.CheckItemEnteredThisRound())
                CS.DoCalculateTotals = true;

            CS.DoSortCheckDetail = true;

            FormatSubOrderInfo();
            KdsDom.UpdateOrderStatus(CS);

            // The name is looked up by the same index in PropertyParm, not taken from
            // mNewOrderType.
            OP.LastAction = new ActionSetOrderType(OP.Text, CS.PropertyParm.OrderTypes.GetName((int)index));

            return CommandResult.Success;
        }

        private void FormatSubOrderInfo()
        {
            foreach (CheckDetailItem item in CS.GuestCheck.Detail.GetFlattenedMenuItemList())
            {
                DbMenuItemDetail menuItem = item as DbMenuItemDetail;
                if (!menuItem.IsACondiment)
                {
                    CS.KdsState.Update(menuItem);
                }
            }
        }
    }
}
