using Elmetor.Ops.Communications;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.Void;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Printing;
using System;
using System.Collections.Generic;

namespace Elmetor.Ops.CommandHandlers
{
    /*
     * Base Class:                  VoidCheck
     * Command Class:               CommandClasses.CancelOrder
     * Command Handler Class:       CommandHandlers.CancelOrder
     * Database Table:              check_dtl
     * Database Set Procedure:      mc_void_check
     * Database Read Procedure:     none
     */

    class CancelOrder : VoidCheck
    {

        /// <summary>
        /// Set by subclasses before RunCommand. When true, the confirmation prompt and the
        /// void-reason prompt are both skipped.
        /// </summary>
        public bool noPrompt = false;
        /// <summary>
        /// When false, the operator pop-up after the transaction is skipped.
        /// </summary>
        public bool SignOut = true;
        /// <summary>
        /// When true, the new-check and end-of-day shortcuts are bypassed and the full void path
        /// always runs.
        /// </summary>
        public bool unseatGuest = false;

        public void SetNoPrompt(bool flag)
        {
            noPrompt = flag;
        }
        public void SetSignOut(bool flag)
        {
            this.SignOut = flag;
        }
        public void SetUnseatGuest(bool flag)
        {
            this.unseatGuest = flag;
        }

        protected override CommandResult AllowCommand()
        {
            return TransactionCancel.AllowTransactionCancelOrCancelOrder(this);
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override bool ModifiesOpenClosedCheckState()
        {
            return true;
        }

        protected override CommandResult RunCommand()
        {
            CommandResult lResult = CommandResult.Success;

            // With no active transaction, the command acts as a sign-out. Otherwise it cancels the
            // order. The detail area is cleared unless the user cancelled.
            if (!CS.GuestCheck.CheckTransactionIsActive)
            {
                CLogger logger = new CLogger("Sign Out");
                lResult = DoSignOut();
                logger.End(lResult);
            }
            else
            {
                CLogger logger = new CLogger("Cancel Order");
                lResult = DoCancelCommand(logger);
                logger.End(lResult);
            }

            if (!lResult.IsCancelled)
                OP.ClearDetailOnScreen();

            return lResult;
        }

        /// <summary>
        /// Cancels the active check by voiding every item, posting the cancel total and printing.
        /// Early failures leave the check open. A nonzero remaining total restores line entry.
        /// </summary>
        protected CommandResult DoCancelCommand(CLogger logger)
        {
            CommandResult lResult = CommandResult.Success;

            if (!unseatGuest)
            {

                // A DTO order that has already moved past ready skips the regular transaction cancel
                if (!CS.GuestCheck.IsDTOCheck || CS.GuestCheck.OrderStatusID <= 10)
                {
                    // A new check, or a revenue centre without the DOM setting enabled, has
                    // nothing posted yet, so a plain transaction cancel is enough.
                    if (CS.GuestCheck.TF_NEW_CHK || !CS.RvcParm.General.EnableDom)
                    {
                        // This is a new check so just do a regular transaction cancel
                        return DoTransactionCancel();
                    }

                    if (CS.GuestCheck.DoNotPostTtl)
                    {
                        //This a special case for EOD and is set in SpecialClosedTransactions.cs
                        CS.GuestCheck.WasAutoFireCheck = true;
                        return DoTransactionCancel();
                    }
                }
            }

            bool askQuestion;
            if (CS.GuestCheck.IsDTOCheck)
            {
                askQuestion = (noPrompt || OP.AskQuestion(logger, EConfirmIds.CancelOrder));
            }
            else
            {
                askQuestion = (noPrompt || OP.AskQuestion(logger, EConfirmIds.VoidCheck));
            }

            if (!askQuestion)
            {
                return CommandResult.Cancelled;
            }


            // Authorisation is asked after confirmation, so the operator confirms before the
            // manager prompt.
            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.VoidEntireCheck,
                                           EAuthorizationIds.VoidEntireCheck))
            {
                return CommandResult.Cancelled;
            }

            mVoider = new Voider(this, OpsVoidReason.Type.CancelOrder);

            if (!noPrompt)
            {
                lResult = OP.GetVoidReasonCode(OpsVoidReasonEventArgs.ReasonType.CancelOrder,
                                               true, out mVoider.Data.VoidReason);
                if (lResult.IsFailed) return lResult;
            }

            // Automatic discounts come off before the total is read, so the cancel total excludes
            // them.
            CS.RemoveCurrentRoundAutomaticDiscountsTemporarily();

            // The total is captured before any void, because voiding brings TotalDue to zero.
            decimal lCancelTotal = CS.GuestCheck.TotalDue;

            if (CS.CurrencyParm.Round)
            {
                // Rounding uses the base currency scale factor. With scale 100 and five-rounding,
                // 12.47 becomes 12.45, and a midpoint such as 12.475 rounds away from zero.
                lCancelTotal = CurrencyUtil.RoundCurrencyFiveOrTen(lCancelTotal, (int)CS.CurrencyParm.BaseCurrency.ScaleFactor,
                                                                   CS.CurrencyParm.RoundToSecondLeastSignificant,                                                 //bool roundToSecondLeastSignificant,
                                                                   CS.CurrencyParm.RoundToNearest0,                                                               //bool roundToNearest0,
                                                                   MathUtils.RoundingType.MidPointRoundAwayFromZero);
            }

            OpsCancelOrderEventArgs cancelOrderEventArgs = new OpsCancelOrderEventArgs();
            cancelOrderEventArgs.SetPreviewEvent();
            // A failed preview stops the cancel before any item is touched.
            lResult = mVoider.PreviewEvent(cancelOrderEventArgs);
            if (lResult.IsFailed) return lResult;

            // remove the orginal items first, before we run the posting if any for their rules
            lResult = RemoveCurrentRoundItems();
            if (lResult.IsFailed) return lResult;


            lResult = CS.StillOwnCheck();
            if (lResult.IsFailed)
            {
                // If the check is no longer owned here, the local transaction is dropped and the
                // ownership error is returned.
                DoTransactionCancel();
                return lResult;
            }

            lResult = RemoveAllItems();
            if (lResult.IsFailed) return lResult;

            cancelOrderEventArgs.SetEvent();
            mVoider.PostEvent(cancelOrderEventArgs);

            // Totals are recalculated and sorted before the zero check, so that check reflects
            // every void.
            CS.CalculateTotals();
            CS.SortCheckDetail();

            // Some discounts (e.g Loyalty Discounts) go negative after the void.   
            // Fail the void if this happens.
            // 
            if (CS.GuestCheck.TotalDue != decimal.Zero)
            {
                // restore before exiting
                OpsLogger.LogAlways("Cancel Order failed for check " + CS.GuestCheck.CheckNumber.ToString());
                TransState = ETransState.NewLineInit;
                return new CommandResult(EErrorIds.ErrorInThePostingOp);
            }

            // Override the default TF_CANCEL_CHECK_TIME logic inside DataLayer and use the UtcNow 
            // as the PostTotals will not write the CheckCloseTime while posting for the CancelOrder.
            //
            CS.GuestCheck.CheckCloseTime = DateTime.UtcNow;
            CS.GuestCheck.ChkCancelled = true; //Need this to pass a value to the header;

            // Have to mark this check cancelled BEFORE getting the KDS print message otherwise 
            // the check cancelled isn't carried over to the print message.
            //
            KdsDom.CheckCancelled(CS);

            // For DTO orders, the cancellation and the journal entry come before posting. An order
            // with no prepayment is additionally marked voided.
            if (CS.GuestCheck.IsDTOCheck)
            {
                CS.GuestCheck.SetOrderStatusAndOrderStatusHistory(ProductionEvent.ORDER_CANCELLED, (int)mVoider.Data.VoidReason.VoidReasonIndex);
                // Cancelled order, log event before Posting and overwriting the check numbers 
                OP.Journal.LogRoundCancelJournal(CS.GuestCheck, lCancelTotal);

                if (!CS.GuestCheck.CheckPrepayMade())
                {
                    CS.GuestCheck.SetOrderStatusAndOrderStatusHistory(ProductionEvent.ORDER_VOIDED, -1);
                }
            }

            PosCoreResult lPostResult;
            {
                AppOfflineInfo pAppInfo = new AppOfflineInfo(OP);
                // Posting cannot be cancelled by the operator, so the cancel is never left
                // half-posted.
                pAppInfo.AppCanCancel = false;

                OP.SetPromptArea(EPromptsIds.PleaseWait);

                lPostResult = PostTotals.PostCancelOrderAndWriteCheck(pAppInfo, DS, CS.TransState, CS.GuestCheck,
                                                                      OP.Journal,
                                                                      lCancelTotal, CS.BaseCurrencyDp);

                OP.SetReadyPrompt();
            }

            lResult = new CommandResult(lPostResult);
            if (lResult.IsFailed)
            {
                TransState = ETransState.NewLineInit;
                return lResult;
            }

            // fix for itweb defect #1525
            // once an order has been canceled, even if it has a check number, the check pers record 
            // should not have a closed time value (if set).
            //

            CS.GuestCheck.TF_CANCEL_ORDER = true;

            // Quebec SRM needs a printed check for every cancel unless waste is active.
            if (!CS.GuestCheck.IsWasteActive && CS.PropertyParm.General.EnableQuebecSRM)
            {
                GuestCheckPrinting.ForcePrint(OP.GetGuestCheckPrintParameters(null));
            }

            // The transaction must be inactive before the sign-out pop-up and the new-transaction
            // state.
            CS.GuestCheck.CheckTransactionIsActive = false;

            if (this.SignOut == true)
            {
                OP.OptionallyPopUpOperatorAfterTransaction(OpsSignOutPreviewEventArgs.SignOutEventRaisedFrom.CompleteTransaction);
            }

            TransState = ETransState.NewTransInit;
            KdsHelper.ClearMessageLists(CS.GuestCheck.KdsOrderId); //clear the KDS messages once the transaction has been canceled or translated.

            OP.LastAction = new State.Action(OP.Text, EActionIds.TransCancel);

            return lResult;
        }

        /// <summary>
        /// Voids or error-corrects every non-void current-round parent item, children included. It
        /// stops at the first failure.
        /// </summary>
        private CommandResult RemoveCurrentRoundItems()
        {
            // Remove current round happens in Loop
            List<CheckDetailItem> lList = new List<CheckDetailItem>(CS.GuestCheck.Detail.Count);

            foreach (CheckDetailItem lItem in CS.GuestCheck.Detail.GetCurrentRoundParentList()) // I need the parents to remove the kids
            {
                if (!lItem.LineNumVoid)
                {
                    // Front insertion reverses the list, so the most recently added parents, such
                    // as discounts on items, are removed first.
                    lList.Insert(0, lItem);    //Need to Insert to put first one first.  Need to remove properly.
                }
            }

            // discounts have had automatic discounts applied to them, so they will need to be removed first
            foreach (CheckDetailItem lItem in lList)
            {
                CommandResult lResult = mVoider.VoidOrErrorCorrectAll(lItem);
                if (lResult.IsFailed) return lResult;
            }

            return CommandResult.Success;
        }
    }
}
