/*
 * Runs a no-sale: after a series of checks it opens a cash drawer outside any transaction, posts
 * the no-sale totals and raises the related events. DoCommand returns at the first failed step, so
 * its order matters. The steps are offline and device checks, optional employee ID re-entry, the
 * privilege check, drawer or till selection, the reason code, a cash management transaction detail
 * when enabled, preview events, posting, drawer opening and finally commit events. RunCommand
 * wraps this with logging and clears the detail display whatever the outcome.
 */
using System;
using System.Collections.Generic;
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.Communications;
using Elmetor.Ops.Hardware;
using Elmetor.Ops.Input;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Posting;
using Elmetor.CashManagement;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;

namespace Elmetor.Ops.CommandHandlers
{
    class NoSale : CommandHandlerBase
    {
        /// <summary>
        /// Override to allow to run without transaction.
        /// </summary>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        /// <summary>
        /// Check if the command can be run based conditions.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            // Refused during an open transaction, outside a valid serving period or while an item
            // is being weighed.
            return TestState(CommandHandlerBase.TestTransNotBegun | CommandHandlerBase.TestServingPeriodValid | CommandHandlerBase.TestNotItemWeighed);
        }

        /// <summary>
        /// Method called when the command must execute its main logic.
        /// </summary>
        protected override CommandResult RunCommand()
        {
            CLogger logger = new CLogger("No Sale");

            CommandResult cmdResult = DoCommand();

            logger.End(cmdResult);

            //Clear Detail & Single Screen Display
            OP.ClearDetailOnScreen();

            return cmdResult;
        }

        /// <summary>
        /// The device command.
        /// </summary>
        /// <returns>Command result.</returns>
        protected CommandResult DoCommand()
        {
            OP.OfflineState.DoNagMessage(this);

            // The nag message is shown first, and only then is the offline state asked whether a
            // new operation may start.
            CommandResult result = OP.OfflineState.IsNewOperationAllowed(this);
            if (result.IsFailed)
            {
                return result;
            }

            if (OP.MStation.IsUndockedTablet)
                return new CommandResult(EErrorIds.NoSaleNotAllowed);

            //Enter Employee Id Key before NoSale
            if (CS.RvcParm.Confirm.EnterIdBeforeNoSale)
            {
                EmployeeIDNumberRequest request = new EmployeeIDNumberRequest();

                request.Init(OP.Text, ETitlesIds.Employee, EPromptsIds.EntNoSaleEmpId);

                if (!OP.RunRequest(request))
                    return CommandResult.Cancelled;
                // The entered ID must equal the signed-in employee's ID number, and a cancelled
                // request cancels the command.
                if (request.Value != CS.EmplSession.Employee.IdNumber)
                    return new CommandResult(EErrorIds.EmployeeIdMismatch);
            }

            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.ExecuteNoSale, EAuthorizationIds.NoSale))
                return CommandResult.Cancelled;

			Int32 cashDrawerID = 0;
            IList<CGwReceptacleDetail> tillReceptacleDetails = null;

            // implementation for Cash managememt cash drawer logic
            if (OP.TransactionState.RvcParm.CmParameter.EnableCashManagement)
            {
                // With cash management on, the operator must have an accounting method and an
                // assigned till, and the active drawer comes from the cash management data, where
                // 0 means none is assigned.
                if (OP.EmplSession.Operator.CMAccountingMethodID == CMAccountingMethod.NotApplicable)
                {
                    return new CommandResult(EErrorIds.NoReceptacleAssigned);
                }

                // Verify one or more cash receptacles are assigned. If the till is not assigned, 
                // go through till assignment.
                result = ReceptacleHelper.VerifyTillAssigned(OP, out tillReceptacleDetails, false);

                if (result.IsFailed)
                {
                    return result;
                }

                cashDrawerID = OP.CashManagementData.ActiveCashDrawer;

                if (cashDrawerID == 0)
                {
                    return new CommandResult(EErrorIds.NoCashReceptacleAssigned);
                }
            }
            else    // Cash drawer logic only.
            {
                // Without cash management, CashDrawers chooses and validates the drawer and sets
                // cashDrawerID.
                result = CashDrawers.SelectAndValidateCashDrawer(OP, out cashDrawerID);
                if (result.IsFailed)
                {
                    return result;
                }
            }

            Descriptor reasonCode;
	        result = ReceptacleHelper.GetNoSaleReasonCode(OP, out reasonCode);
            if (result.IsFailed)
            {
                return result;
            }

            CGwICMTransactionDetail transactionDetail = null;

            if (OP.TransactionState.RvcParm.CmParameter.EnableCashManagement)
            {
                TillReceptacle till = new TillReceptacle(OP, ETitlesIds.Employee);
                // A till transaction detail is built only with cash management; otherwise
                // transactionDetail is still null when posting.
                result = till.BuildNoSaleTransaction(tillReceptacleDetails, cashDrawerID, reasonCode, out transactionDetail);
                if (result.IsFailed)
                {
                    return result;
                }
            }

            // The reason text is taken in the processor's current language and is sent both to the
            // events and to posting.
            String theReasonCode = reasonCode.GetText(this.OpsProcessor.CurrentLangId);

            // Before we do any database update, we need to call application communicator. 
            OpsNoSaleEventArgs noSaleArgs = new OpsNoSaleEventArgs();
            noSaleArgs.ReasonCodeID = reasonCode.DescID;
            noSaleArgs.ReasonCodeDescription = theReasonCode;

            // Preview subscribers may cancel here, before anything is posted or the drawer opens.
            if (!OP.RaisePreviewEvents(noSaleArgs))
            {
                return CommandResult.Cancelled;
            }

            // proceed with no sale operation.
            AppOfflineInfo aInfo = new AppOfflineInfo(OP);
            aInfo.AppCanCancel = true;

            // The wait prompt covers the posting call and is replaced by the ready prompt whether
            // posting succeeds or fails.
            OP.SetPromptArea(EPromptsIds.CommWait);

            PosCoreResult posResult = PostTotals.PostNoSaleTotals(CS.GuestCheck,
                                                                  CS.TransState,
                                                                  OP.Journal,
                                                                  CS.CurrentServingPeriod.DbId,
                                                                  cashDrawerID,
                                                                  aInfo,
                                                                  transactionDetail,
                                                                  reasonCode.DescID,
                                                                  theReasonCode);

            OP.SetReadyPrompt();

            if (posResult.IsFailed)
            {
                return new CommandResult(posResult);
            }

            // The drawer opens only after totals are posted, so a failed post leaves it closed.
            result = CashDrawers.OpenCashDrawer(OP, cashDrawerID);

            if (result.IsFailed)
            {
                return result;
            }

            // This LastAction is different from other platforms we don't update IsActive flags.
            OP.LastAction = new ActionNoSale(OP.Text, cashDrawerID);

            OP.UpdateContextImmediate();

            CashDrawers.CompulseCashDrawerClosure(OP,this, cashDrawerID);

            // Clear Employee and goes back to Main Menu.
            OP.OptionallyPopUpOperatorAfterTransaction(OpsSignOutPreviewEventArgs.SignOutEventRaisedFrom.NoSale);

            // Raise on commit events
            noSaleArgs.SetNoSaleEvent();
            OP.RaiseEvents(noSaleArgs);

            // Resets the transaction state so the next command begins a new transaction.
            TransState = ETransState.NewTransInit;

            return CommandResult.Success;
        }
    }
}
