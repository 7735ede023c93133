namespace Elmetor.Ops.CommandHandlers
{
    using Elmetor.PosCore.DataStore;
    using Elmetor.PosCore.DataStore.DbRecords;
    using OpsText;
    using Elmetor.Ops.State;

    /// <summary>
    /// Changes the order type of the selected parent item, or of a selected combo meal main or
    /// side, and refreshes KDS.
    /// </summary>
    internal class MenuItemOrderType : CommandHandlerBase
    {
        private DbMenuItemDetail mSelectedParent;               // reference to the selected parent MenuItem
        private RvcOrderType mNewOrderType;                     // ref to the new order  type


        protected override bool AllowedWithNoTransaction()
        {
            return false;
        }


        protected override CommandResult ValidateCommandNumber()
        {
            // The command number is the order type index, limited to 1..32.
            return ValidateNumberRange(1, 32, EErrorIds.orderTypeObjectNumNotDefined);
        }


        protected override CommandResult AllowCommand()
        {
            return TestState(TestTransFullyStartedAndIdle
                           | TestNotClosedCheckAdjust
                           | TestNotVoid);
        }


        protected override CommandResult RunCommand()
        {
            int index = (int)InitiatingCommand.Number;
            // Inactive or undefined order types are rejected before any authorization prompt.
            mNewOrderType = CS.RvcParm.OrderTypes.GetByIndex(index);
            if (mNewOrderType == null || !mNewOrderType.IsActive)
            {
                return new CommandResult(EErrorIds.notDefinedAtLevel);
            }

            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.UpdateTransactionOrderType,
                EAuthorizationIds.changeOrderTypeForTransaction))
            {
                return CommandResult.Cancelled;
            }

            // 0 means no parent item is selected on the check.
            if (CS.CurrentParentItem == 0)
            {
                // they didn't select a menu item
                return new CommandResult(EErrorIds.noParentItem);
            }

            // Get the selected parent.
            mSelectedParent = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentParentItem) as DbMenuItemDetail;
            if (mSelectedParent == null)
            {
                return new CommandResult(EErrorIds.invalidParentItem);
            }

            // If the selected item is a single or standalone or this is a page extension (because that was selected) the
            // selected parent is ok.
            var selectedChild = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentChildItem) as DbMenuItemDetail;
            // A combo main or side is changed on its own instead of its combo parent.
            if ((selectedChild != null) && selectedChild.IsComboMealMainOrSide)
            {
                // If the child selected is a combo meal component don't allow selection of the parent
                mSelectedParent = selectedChild;
            }

            // On the one hand we can not exit early if the new type selected is equal to the original type (like pre/post version).
            // On the other hand, we most likely don't want to change that order type behavior and stop running the command in those cases
            // (see OAP-2753). It is likely only edge cases where this is not true and code would have to be added to support that choice of behavior.
            if (mSelectedParent.OrderTypeID == mNewOrderType.OrdTypeID)
            {
                return CommandResult.Cancelled;
            }

            // Manually discounted items are refused; automatic discounts of the current round are
            // only removed temporarily.
            if (mSelectedParent.HasManualDiscount)
            {
                return new CommandResult(EErrorIds.cannotApplyOrderTypeToDiscountedItem);
            }

            if (mSelectedParent.HasAnyDiscount)
            {
                CS.RemoveCurrentRoundAutomaticDiscountsTemporarily();
            }

            // The item may be replaced by a copy in the current round, so the reassigned reference
            // must be used from here on.
            mSelectedParent = CS.MoveToCurrentRoundIfNecessary(mSelectedParent, OP);

            AssignOrderTypeToMenuItem();

            // Totals and sort are flagged for recalculation because the item's order type changed.
            CS.DoCalculateTotals = true;
            CS.DoSortCheckDetail = true;
            OP.LastAction = new ActionSetOrderType(
                OP.Text, CS.PropertyParm.OrderTypes.GetName(index));

            return CommandResult.Success;
        }


        /// <summary>
        /// When the new type equals the transaction order type (or, without one, the check order
        /// type), the item's own override is cleared to null instead of being set.
        /// </summary>
        void AssignOrderTypeToMenuItem()
        {
            bool resetOrderType = false;

            if (CS.GuestCheck.TransactionOrderType.OrdTypeID.Valid)
            {
                if (mNewOrderType.OrdTypeID == CS.GuestCheck.TransactionOrderType.OrdTypeID)
                {
                    resetOrderType = true;
                }
            }
            else if (mNewOrderType.OrdTypeID == CS.GuestCheck.OrderTypeID)
            {
                resetOrderType = true;
            }

            // Assign the order type to the item
            mSelectedParent.SetOrderType(resetOrderType ? null : mNewOrderType);

            // Display the menu item and the order type name.
            DisplayOrderTypeName(mNewOrderType);

            // Update KDS.
            CS.KdsState.Update(mSelectedParent);
            if (mSelectedParent.IsComboMealParent)
            {
                // For a combo parent each main and side also goes to KDS, because they carry the
                // order type shown there.
                foreach (CheckDetailItem item in mSelectedParent.GetFlattenedComboMealMenuItemsIncludingParent())
                {
                    if ((item as DbMenuItemDetail).IsComboMealMainOrSide)
                    {
                        CS.KdsState.Update(item as DbMenuItemDetail);
                    }
                }
            }
        }

        /// <summary>
        /// Display the item and the order type
        /// </summary>
        void DisplayOrderTypeName(RvcOrderType newOrderType)
        {
            // Only flags a re-sort; newOrderType is not used here.
            CS.DoSortCheckDetail = true;
        }
    }
}
