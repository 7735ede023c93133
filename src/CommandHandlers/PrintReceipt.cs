/*
 * Reprints the customer receipt for a closed check named by the on-demand print job, and toggles
 * transaction-level return mode. The reprint picks up the check by the job's check GUID, confirms
 * its payment is not batched, applies its order type, and enforces the maximum print count through
 * a reprint privilege. It then submits the job and lets an extensibility handler add detail before
 * the print count is stored. PrintReceiptByGuid changes only how the closed check is located.
 * TransactionReturn stores an authorizing employee and void reason when turning return mode on,
 * and clears them when turning it off.
 */
using System;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Printing;
using Elmetor.PosCore.EventNotifications;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops.CommandHandlers
{
    class PrintReceipt : ClosedCheckBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        /// <summary>
        /// Raises the reprint event, and a handler that cancels it makes this return Cancelled.
        /// Detail built from the event's ReturnContext is appended to the check, and RunCommand
        /// detects it by comparing detail counts.
        /// </summary>
        private CommandResult ExtReprintLastReceipt( GuestCheck check )
        {
            var evt = new OpsReprintClosedCheckEventArgs();
            if ( !OP.RaiseEvent( evt ) )
            {
                OpsLogger.LogAlways("Reprint Closed Check Cancelled by Script");
                return CommandResult.Cancelled;
            }
            
            var aDtl = CS.CreateExtensibilityDataDetail( evt.ReturnContext, OP );
            if (aDtl != null)
                check.AddNewParentItem( aDtl );

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            // Without a pending on-demand job there is no check GUID to pick up, so the command
            // fails with ReceiptPrintFailed.
            if (OP.OnDemandCustomerReceiptPrintJob == null)
            {
                return new CommandResult(OpsText.EErrorIds.ReceiptPrintFailed);
            }

            // give command full entry to log
            Elmetor.PosCore.CLogger newLog = new Elmetor.PosCore.CLogger("PrintReceipt");
            
            // The check gets the current authentication state and encryption setting before pickup
            // fills it.
            GuestCheck realCheck = new GuestCheck( OP.TransactionState );
            realCheck.AuthState = OP.OpsAuthenticationState;
            realCheck.EncryptWithSessionKey = OP.EncryptWithSessionKey;

            CommandResult result = PickupClosedCheck( OP.OnDemandCustomerReceiptPrintJob.CheckGuid, realCheck );
            if( result.IsFailed )
            {
                return result;
            }

            result = ReopenClosedCheck.VerifyPaymentNotBatched( realCheck, OP, InitiatingCommand.Arguments );
            if( result.IsFailed )
            {
                return result;
            }

            // The detail count before the extension event. Growth past this value means the whole
            // check must be rewritten.
            int origCheckCount = realCheck.Detail.Count;

            // Apply the check's order type first, so that the print templates match the check.
            var newOrderType = OP.CheckSession.RvcParm.OrderTypes.GetById(DS, realCheck.OrderTypeID);
            realCheck.ChangeOrderType( newOrderType );

            // Once PrintCount reaches MaxCheckPrint (for example 2 of 2), a further reprint needs
            // ReprintClosedCheck authorization. Without it the pickup is aborted and the command
            // cancels.
            if( realCheck.PrintCount >= OP.CheckSession.RvcParm.Confirm.MaxCheckPrint &&
                !OP.CheckEmployeeTransAuth(TransactionPrivileges.ReprintClosedCheck, EAuthorizationIds.ReprintClosedCheck))
            {
                AbortClosedCheckPickup();
                return CommandResult.Cancelled;
            }

            // The flag is true only for this submission and is set back to false right after.
            OP.OnDemandCustomerReceiptPrintJob.NonFiscalHeaderAndTrailerAlreadyAdded = true;
            Elmetor.PosCore.Printing.PrintManager.SubmitUnsupervisedJob( OP.OnDemandCustomerReceiptPrintJob, false );
            OP.OnDemandCustomerReceiptPrintJob.NonFiscalHeaderAndTrailerAlreadyAdded = false;

            Elmetor.Ops.Communications.AppOfflineInfo aoi = new Elmetor.Ops.Communications.AppOfflineInfo(OP);
            aoi.AppCanCancel = false;

            // The job has already been submitted when the extension event runs. Even if the event
            // is cancelled, the print count is still incremented and stored below.
            CommandResult eResult = ExtReprintLastReceipt(realCheck);

            realCheck.ClosedCheckReprint = true;
            realCheck.IncrementCheckPrintedCount();

            // Detail added by the extension requires writing the whole check with appended detail
            // and no sales. Otherwise only the header's print count and status are updated.
            if (eResult.IsSuccess && realCheck.Detail.Count > origCheckCount) // insert detail requires final overwrite with dynamic data
            {
                Elmetor.PosCore.Posting.PostSaleWriteCheckParameters cargs = new Elmetor.PosCore.Posting.PostSaleWriteCheckParameters();
                cargs.AppendDetail = true;
                cargs.NoSales = true; // for client checks

                OP.SetPromptArea(EPromptsIds.PrintingCheck);
                var res = Elmetor.PosCore.Posting.PostTotals.PostSaleWriteCheck(aoi, DS, CS.TransState, realCheck, cargs);

                OP.SetReadyPrompt();

                // A write failure is shown, but the command still returns Success.
                if(res.IsFailed)
                {
                    OP.ShowError(new CommandResult(res));
                }
            }
            else
            {
                OP.SetPromptArea(EPromptsIds.PrintingCheck);
                Elmetor.PosCore.Posting.PostTotals.UpdateCheckHeaderPrintedCount(aoi, OP.CheckSession.TransState.PostingInterface,
                    OP.CheckSession.TransState, realCheck.Guid, realCheck.PrintCount, realCheck.Status);

                OP.SetReadyPrompt();
            }

            newLog.End(CommandResult.Success);

            return CommandResult.Success;
        }

        protected override bool CheckPrivilege()
        {
            return OP.CheckEmployeeTransAuth(TransactionPrivileges.PrintReceipt, EAuthorizationIds.PrintReceipt);
        }

        protected override ETitlesIds GetTitle()
        {
            return ETitlesIds.PrintReceipt;
        }
    }

    class PrintReceiptByGuid : PrintReceipt
    {
        /// <summary>
        /// Locates the closed check by GUID instead of the base lookup.
        /// </summary>
        protected override CommandResult GetClosedCheck()
        {
            return GetClosedCheckByGuid();
        }
    }

    class TransactionReturn : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        /// <summary>
        /// Waste mode blocks both directions. While return mode is on, the command is allowed
        /// without further tests so it can be switched off. Turning it on must pass the cashier,
        /// idle, not-voided, not-credit-card-posting and covers tests.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            if (CS.GuestCheck.IsWasteActive)
            {
                return new CommandResult(EErrorIds.WasteMask);
            }
            else if (!CS.TF_TRANS_RETURN)
            {
                return TestState(TestCashierActive | TestTransIdle | TestNotTransVoid | TestNotCreditCardPosting | TestCoversEntered);
            }
            else
            {
                return CommandResult.Success;
            }
        }

        protected override CommandResult RunCommand()
        {
            OP.ClearDetailOnScreenWhenWorkstationOptionSaysNotTo(true);
            
            if (CS.TF_TRANS_RETURN)
            {
                return TurnOff();
            }
            else
            {
                return TurnOn();
            }
        }

        protected CommandResult TurnOn()
        {
            //Return in online mode when the PM is not online is not allowed
            if (CS.GuestCheck.DoNotPostTtl)
            {
                return new CommandResult(EErrorIds.CantPostTtlOnline);
            }

            DbKey.EmployeeID authEmplId;
            // The authorizing employee returned here is kept in TransactionVoidAuthEmplId
            // alongside the transaction void reason.
            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.TransactionReturn,
                                                  EAuthorizationIds.TransactionReturn, out authEmplId))
            {
                return CommandResult.Cancelled;
            }

            DbVoidReason voidReason;
            CommandResult result = OP.GetVoidReasonCode(OpsVoidReasonEventArgs.ReasonType.Trans,
                                                        false, out voidReason);
            if (result.IsFailed)
            {
                return result;
            }

            // Nothing is stored unless both authorization and the reason prompt succeeded.
            CS.TransactionVoidAuthEmplId = authEmplId;
            CS.TransactionVoidReason = voidReason;
            CS.TF_TRANS_RETURN = true;

            OP.LastAction = new State.Action(OP.Text, EActionIds.TransactionReturnTurnedOn);
            return CommandResult.Success;
        }

        protected CommandResult TurnOff()
        {
            // Resets the employee and reason to fresh empty values before clearing the flag.
            CS.TransactionVoidAuthEmplId = new DbKey.EmployeeID();
            CS.TransactionVoidReason = new DbVoidReason();

            CS.TF_TRANS_RETURN = false;

            OP.LastAction = new State.Action(OP.Text, EActionIds.TransactionReturnTurnedOff);
            return CommandResult.Success;
        }
    }
}
