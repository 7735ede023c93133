/*
 * Applies a deposit refund or forfeit to the POS checks. RefundOrForfeitDeposit first updates the
 * closed check that holds the deposit through ClosedDepositCheck. It then rings the remaining
 * amount, as a menu item or a service charge, on the active check or on a newly created one. It
 * also re-rings any rental deposits found on the closed check with reversed prices, tags the last
 * item with a reference to the deposit, saves the closed check, and flushes the refund check. Any
 * failure rolls back the closed check and cancels a check that this class opened.
 */
using System;
using Elmetor.Ops.CommandHandlers;
using Elmetor.Ops.Communications;
using Elmetor.PosCore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops.Operations
{
    /// <summary>
    /// Built for a single refund or forfeit; the flags and the closed-check helper hold state for
    /// that one call chain.
    /// </summary>
    internal class ReturnDepositSupport
    {
        OpsProcessor OP;
        CommandHandlerBase mHandler;
        /// <summary>
        /// Created in RefundOrForfeitDeposit and reused by the processing, rental and cleanup
        /// steps, so those steps need it to be set first.
        /// </summary>
        ClosedDepositCheck mClosedDepositCheck;

        /// <summary>
        /// Captured at construction, so the check state when the object is created decides whether
        /// a new check is opened.
        /// </summary>
        bool mCheckAlreadyActive;
        /// <summary>
        /// Set only after a new check was created, so CleanupOnFailure cancels only a check opened
        /// here.
        /// </summary>
        bool mNewCheckOpened;
        /// <summary>
        /// Carries a failure out of AddRentalDepositsFromClosedCheck, which returns no value.
        /// </summary>
        CommandResult mRentalDepositsResult = CommandResult.Success;

        State.CheckSession CS { get { return OP.CheckSession; } }
        DataStoreClient DS { get { return OP.DataStore; } }

        internal ReturnDepositSupport(OpsProcessor op, CommandHandlerBase handler)
        {
            OP = op;
            mHandler = handler;
            mCheckAlreadyActive = OP.CheckTransactionIsActive;
        }

        internal CommandResult RefundOrForfeitDeposit(DbDepositDetail deposit)
        {
            // A deposit that was never collected is rejected before any check is touched, so no
            // cleanup is needed.
            if (deposit.Data.mDepositAmount == decimal.Zero)
            {
                return new CommandResult(OpsText.EErrorIds.DepositWasNotCollected);
            }

            mClosedDepositCheck = new ClosedDepositCheck(OP, mHandler);
            // The closed check is updated first; if that step or the later processing fails,
            // CleanupOnFailure undoes both.
            CommandResult retVal = mClosedDepositCheck.UpdateTheDepositOnTheClosedCheck(deposit);
            if (retVal.IsSuccess)
            { 
                retVal = ProcessRefundOrForfeitDeposit(deposit);
            }
            if (retVal.IsFailed)
            {
                CleanupOnFailure();
            }
            return retVal;
        }

        private CommandResult ProcessRefundOrForfeitDeposit(DbDepositDetail deposit)
        {
            if (mCheckAlreadyActive)
            {
                OpsLogger.LogLightFlow(
                    () => string.Format("Refunding/Forfeiting Deposit {0} from check {1} to check {2} with {3} parent detail", deposit.Data.mDepositId, deposit.Data.mCheckNumber, CS.GuestCheck.CheckNumber, CS.GuestCheck.Detail.Count));
            }
            else
            {
                OpsLogger.LogLightFlow(
                    () => string.Format("Refunding/Forfeiting Deposit {0} from check {1}", deposit.Data.mDepositId, deposit.Data.mCheckNumber));
            }

            // A zero object number means no refund item is configured; as this runs after the
            // closed-check update, the failure still triggers cleanup.
            if (CS.RvcParm.General.DepositMenuItemObjNum == 0)
            {
                return new CommandResult(OpsText.EErrorIds.NoDepositRefundMenuItem);
            }

            CommandResult retVal = CommandResult.Success;

            if (!mCheckAlreadyActive)
            {
                retVal = CreateNewCheckForRefundOrForfeit(deposit);
                if (retVal.IsFailed)
                {
                    return retVal;
                }
                mNewCheckOpened = true;
            }

            // A check without an active order type makes the operator pick one before anything is
            // ordered.
            if (!CS.GuestCheck.TF_ORDR_TYPE_ACTIVE)
            {
                RvcOrderType orderType;
                retVal = OP.GetOrderTypeFromUser(out orderType);
                if (retVal.IsFailed)
                {
                    return retVal;
                }
                CS.GuestCheck.ChangeOrderType(orderType);
            }

            CS.GuestCheck.TF_REFUND_DEPOSIT_ADDED = true;
            // The option chooses the refund item type; both paths order the deposit amount minus
            // the amount already refunded.
            if (CS.RvcParm.General.UseServiceChargeAsDepositReturnItem)
            {
                retVal = OrderRefundServiceCharge(deposit);
            }
            else
            {
                retVal = OrderRefundMenuItem(deposit);
            }
            if (retVal.IsFailed)
            {
                return retVal;
            }
            AddRentalDepositsFromClosedCheck();
            if (mRentalDepositsResult.IsFailed)
            {
                return mRentalDepositsResult;
            }

            // Example: deposit 100, refund 100 gives 0, so neither ordering method rang an item or
            // added a reference, and the reference is added here instead.
            if (deposit.Data.mDepositAmount - deposit.Data.mRefundAmount == 0)
            {
                retVal = AddRefEntryToItem(deposit); //point to the original entry
            }

            // Save the closed check with the changed deposit info
            PosCoreResult saveClosedCheckResult = mClosedDepositCheck.SaveTheUpdatedClosedDepositCheck();
            // A failure saving the closed check stops the refund and returns its error, which
            // leads to cleanup.
            if (saveClosedCheckResult.IsFailed)
            {
                OpsLogger.LogAlways(string.Format("Error {0} saving updated deposit check {1} to DB after refunding/forfeiting a deposit", saveClosedCheckResult.ToString(), deposit.Data.mCheckNumber));
                return new CommandResult(saveClosedCheckResult);
            }

            // Save the new check if necesssary
            retVal = FlushNewCheckWithRefundMenuItem();
            if (retVal.IsFailed)
            {
                OpsLogger.LogAlways(string.Format("Error writing deposit refund check {0} to DB after refunding/forfeiting a deposit {1}", CS.GuestCheck.CheckNumber, retVal.ToLogString()));
                // A failed flush is only logged; the refund is treated as done, because the closed
                // check is already saved.
                retVal = CommandResult.Success; // the refund/forfeit was successful
            }
            OpsLogger.LogLightFlow(
                () => string.Format("refund check {0} now has {1} parent items", CS.GuestCheck.CheckNumber, CS.GuestCheck.Detail.Count));

            return CommandResult.Success;
        }

        /// <summary>
        /// Re-rings each rental deposit item from the closed check with its total negated, stopping
        /// at the first failure; items that are neither menu items nor service charges are skipped.
        /// </summary>
        private void AddRentalDepositsFromClosedCheck()
        {
            mRentalDepositsResult = CommandResult.Success;
            foreach(CheckDetailItem rentalDeposit in mClosedDepositCheck.FindAllRentalDepositsOnTheClosedCheck())
            {
                if (rentalDeposit is DbMenuItemDetail)
                {
                    DbMenuItemDetail item = (DbMenuItemDetail)rentalDeposit;
                    State.MenuItemNumberParameters miParms = new State.MenuItemNumberParameters(item.MiObjNum);
                    miParms.Count = 1;
                    miParms.OverridePrice = true;
                    // Example: a rental item totalling 30 is ordered at -30, and at +30 when a
                    // void or return mode is active.
                    miParms.Price = -item.Total;
                    if (CS.TF_TRANS_VOID || CS.LineFlags.TF_VOID || CS.TF_RETURN)
                    {
                        miParms.Price = -miParms.Price;
                    }
                    CommandResult miResult = MenuItemOrderer.OrderByMenuItemNum(OP, new Input.KeyboardData(), miParms);
                    if (miResult.IsFailed)
                    {
                        OpsLogger.LogAlways(string.Format("Error {0} ordering rental deposit menu item", miResult.ToLogString()));
                        mRentalDepositsResult = miResult;
                        return;
                    }
                }
                else if (rentalDeposit is DbServiceChargeDetail)
                {
                    DbServiceChargeDetail scDbDetail = (DbServiceChargeDetail)rentalDeposit;
                    ServiceCharge serviceCharge = new ServiceCharge();
                    serviceCharge.OpsProcessor = OP;
                    serviceCharge.CommandProcessor = mHandler.CommandProcessor;
                    serviceCharge.InitiatingCommand = new OpsCommand(OpsCommandType.ServiceCharge);
                    serviceCharge.InitiatingCommand.Number = scDbDetail.ObjectNumber;
                    serviceCharge.OverridePrice = true;
                    // Service charges are reversed the same way, by negating the total of the
                    // closed-check entry.
                    serviceCharge.Total = -scDbDetail.Total;
                    CommandResult scResult = serviceCharge.Run();
                    if (scResult.IsFailed)
                    {
                        OpsLogger.LogAlways(string.Format("Error {0} ordering rental deposit service charge", scResult.ToLogString()));
                        mRentalDepositsResult = scResult;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Sets up a fresh check session, asks for covers and a table when the configuration needs
        /// them, and then creates the check.
        /// </summary>
        private CommandResult CreateNewCheckForRefundOrForfeit(DbDepositDetail deposit)
        {
            OpsLogger.LogLightFlow(
                () => string.Format("Creating new check to return/forfeit a deposit from check {0}", deposit.Data.mCheckNumber));

            ClosedDepositCheck.InitCheckSession(CS);

            if (CS.OperatorNeedsToEnterCovers)
            {
                int guestCount = 0;
                // Guest count is limited to 0 through 9999; a cancel returns before any check
                // exists, so mNewCheckOpened stays false.
                if (!OP.GetNumberFromKeyboardAreaOrUser(OpsText.ETitlesIds.GuestCount, OpsText.EPromptsIds.EnterGuestCount, null, 0, 9999, out guestCount))
                {
                    OpsLogger.LogLightFlow(
                        () => "Operator cancelled deposit refund/forfeit");
                    return CommandResult.Cancelled;
                }
                CS.GuestCheck.ManualCovers = guestCount;
                CS.GuestCheck.TF_COVER_KEY_USED = true;
            }

            if (CS.EmplSession.Operator.TableEntryReqd)
            {
                int tableNumber;
                if (!OP.GetTableNumber(out tableNumber,OpsText.ETitlesIds.EnterTable, OpsText.EPromptsIds.EnterTableNumber, null))
                {
                    OpsLogger.LogLightFlow(
                        () => "Operator cancelled deposit refund/forfeit");
                    return CommandResult.Cancelled;
                }
                CS.GuestCheck.SetDiningTable(DS, OP.CurrentWsRvcId, tableNumber, OP.CurrentLangId);
            }

            OpsLogger.LogLightFlow(
                () => "Creating check in database");
            CommandResult retVal = CreateNewCheck();
            if (retVal.IsFailed)
            {
                OpsLogger.LogAlways(string.Format("Error {0} creating new check to return/forfeit a deposit from check {1}", retVal.ToLogString(), deposit.Data.mCheckNumber));
                return retVal;
            }
            return CommandResult.Success;
        }

        private CommandResult OrderRefundMenuItem(DbDepositDetail deposit)
        {
            // Example: deposit 250 with 100 refunded rings an item at 150; a zero difference
            // returns success without ordering or adding a reference.
            decimal amountToRefundOrForfeit = deposit.Data.mDepositAmount - deposit.Data.mRefundAmount;
            if (amountToRefundOrForfeit == decimal.Zero)
            {
                return CommandResult.Success;
            }

            OpsLogger.LogLightFlow(
                () => string.Format("Adding a refund/forfeit menu item to check {0} with {1} parent items", CS.GuestCheck.CheckNumber, CS.GuestCheck.Detail.Count));
            State.MenuItemNumberParameters miParms = new State.MenuItemNumberParameters(CS.RvcParm.General.DepositMenuItemObjNum);
            miParms.Count = 1;
            miParms.OverridePrice = true;
            miParms.Price = amountToRefundOrForfeit;
            // In a void, line-void or return mode the price is negated so the item posts with the
            // opposite sign.
            if (CS.TF_TRANS_VOID || CS.LineFlags.TF_VOID || CS.TF_RETURN)
            {
                miParms.Price = -miParms.Price;
            }

            if (amountToRefundOrForfeit != 0)
            {
                CommandResult retVal = MenuItemOrderer.OrderByMenuItemNum(OP, new Input.KeyboardData(), miParms);
                if (retVal.IsFailed)
                {
                    OpsLogger.LogAlways(string.Format("Error {0} ordering deposit menu item", retVal.ToLogString()));
                    return retVal;
                }
            }

            return AddRefEntryToItem(deposit);
        }

        /// <summary>
        /// Mirrors OrderRefundMenuItem but rings a service charge whose number is the configured
        /// deposit item object number.
        /// </summary>
        private CommandResult OrderRefundServiceCharge(DbDepositDetail deposit)
        {
            decimal amountToRefundOrForfeit = deposit.Data.mDepositAmount - deposit.Data.mRefundAmount;
            if (amountToRefundOrForfeit == decimal.Zero)
            {
                return CommandResult.Success;
            }

            OpsLogger.LogLightFlow(
                () => string.Format("Adding a refund/forfeit service charge to check {0} with {1} parent items", CS.GuestCheck.CheckNumber, CS.GuestCheck.Detail.Count));
            ServiceCharge serviceCharge = new ServiceCharge();
            serviceCharge.OpsProcessor = OP;
            serviceCharge.CommandProcessor = mHandler.CommandProcessor;
            serviceCharge.InitiatingCommand = new OpsCommand(OpsCommandType.ServiceCharge);
            serviceCharge.InitiatingCommand.Number= CS.RvcParm.General.DepositMenuItemObjNum;
            serviceCharge.OverridePrice = true;
            serviceCharge.Total = amountToRefundOrForfeit;
            if (CS.TF_TRANS_VOID || CS.LineFlags.TF_VOID || CS.TF_RETURN)
            {
                serviceCharge.Total = -serviceCharge.Total;
            }

            if (amountToRefundOrForfeit != 0)
            {
                CommandResult retVal = serviceCharge.Run();
                if (retVal.IsFailed)
                {
                    OpsLogger.LogAlways(string.Format("Error {0} ordering deposit service charge", retVal.ToLogString()));
                    return retVal;
                }
            }

            return AddRefEntryToItem(deposit);
        }

        private CommandResult AddRefEntryToItem(DbDepositDetail deposit)
        {
            // The reference goes on the last parent item, skipping automatic discounts, which is
            // normally the item just ordered.
            CheckDetailItem lastItem = CS.GuestCheck.Detail.GetLastParentSkippingAutomaticDiscounts();
            if (lastItem != null)
            {
                // The reference text is the translated deposit-collected title formatted with the
                // deposit id.
                CS.GuestCheck.CreateAndAddNewReference(lastItem, StringUtils.SafeStringFormat((new TransTextString(OpsText.ETitlesIds.DepositCollected, OP.Text)).GetString(OP.CurrentLangId), deposit.Data.mDepositId));
                return CommandResult.Success;
            }
            else
            {
                OpsLogger.LogAlways(string.Format("Deposit item not found when refunding/forfeiting a deposit"));
                // With no parent item, the error asks the operator to order the deposit item type
                // chosen by the service-charge option.
                if (CS.RvcParm.General.UseServiceChargeAsDepositReturnItem)
                {
                    return new CommandResult(OpsText.EErrorIds.PleaseOrderADepositServiceCharge);
                }
                return new CommandResult(OpsText.EErrorIds.PleaseOrderADepositMenuItem);
            }
        }

        private CommandResult FlushNewCheckWithRefundMenuItem()
        {
          FlushCheckToDatabase flushCheck = new FlushCheckToDatabase();
          return flushCheck.Execute(CS, OP, mHandler, true, true);
        }

        private CommandResult CreateNewCheck()
        {
            AppOfflineInfo appOfflineInfo = new AppOfflineInfo(OP);
            // The check is initialized from the employee session, then created and written to the
            // database with the same offline information.
            CS.GuestCheck.InitializeBeforeCreatingNewCheck(CS.EmplSession);
            PosCoreResult posCoreRetVal = CS.GuestCheck.CreateAndInitializeNewCheck(OP.EmplSession.Employee, OP.EmplSession.Cashier, 
                CS.CurrentServingPeriod.Def, CS.GuestCheck, appOfflineInfo, true);
            if (posCoreRetVal.IsFailed)
            {
                OpsLogger.LogAlways(string.Format("Error {0} creating a check to return/forfeit a deposit", posCoreRetVal.ToString()));
                return new CommandResult(posCoreRetVal);
            }

            // The new check is marked as begun as a fast transaction before the first write.
            CS.GuestCheck.BegunAsFastTransaction = true;
            posCoreRetVal = WriteCheck.Write(OP.TransactionState, CS.GuestCheck, appOfflineInfo, false, false);
            if (posCoreRetVal.IsFailed)
            {
                OpsLogger.LogAlways(string.Format("WriteCheck failure {0} when refunding/forfeiting a deposit", posCoreRetVal.ToString()));
                return new CommandResult(posCoreRetVal);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Always rolls back the closed-check update; the new check is cancelled, marked inactive
        /// and the operator pop-up handled only when this class opened it.
        /// </summary>
        private void CleanupOnFailure()
        {
            mClosedDepositCheck.CleanupOnFailure();

            if(mNewCheckOpened)
            {
                OP.CancelCheckOpenOnSystem(CS.GuestCheck, false);
                TransactionCancel.CancelNewCheck(null, OP, 0, new AppOfflineInfo(OP));
                CS.GuestCheck.CheckTransactionIsActive = false;
                OP.OptionallyPopUpOperatorAfterTransaction(OpsSignOutPreviewEventArgs.SignOutEventRaisedFrom.TransactionCanceled);
            }
        }
    }
}
