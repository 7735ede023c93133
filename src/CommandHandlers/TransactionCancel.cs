using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.Ops.Communications;
using Elmetor.Ops.DetailedTiming;
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.Void;
using Elmetor.Payment;
using Elmetor.PosCore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Printing;

namespace Elmetor.Ops.CommandHandlers
{
   internal class TransactionCancel : VoidBase
   {
      public bool isSignOut { get; set; }

      private bool mModifiesOpenClosedCheck;

      public bool NoUserConfirmation;

      /****************************************************************************/
      protected override bool AllowedWithNoTransaction()
      {
         return true;
      }

      protected override bool ModifiesOpenClosedCheckState()
      {
         return mModifiesOpenClosedCheck;
      }

      protected override bool AllowedWithNoOperator()
      {
         return true;
      }

      /**************************************************************************
         Transaction Cancel Reason code variable
        **************************************************************************/

      private long mTransactionCancelReasonID { get; set; }

      /****************************************************************************/
      public TransactionCancel() 
      {
         // A cancel pops up the operator after the transaction by default. Callers clear this to
         // keep the operator signed in.
         isSignOut = true;
      }

      /****************************************************************************/
      protected override CommandResult AllowCommand()
      {
         return AllowTransactionCancelOrCancelOrder(this);
      }

      /****************************************************************************/
      internal static CommandResult AllowTransactionCancelOrCancelOrder(CommandHandlerBase handler)
      {
         var CS = handler.CS;

         // error if item was fired or amount tendered
         if (CS.GuestCheck.TF_REOPENED_THIS_RND)
            return new CommandResult(EErrorIds.NO_CHG_ALLOWED_AFTER_REOPEN);

         if (CS.NoCancelAfterTenderChange)
            return new CommandResult(EErrorIds.TransactionCancelNotAllowed);

         // Don't let operator transaction cancel a closed check. Unless we are restoring a transaction
         // If it is kiosk transaction, we allow to operator transaction cancel a closed check only if the previously tendered payment was interface
         if(CS.GuestCheck.TF_CLSD_CHK_EDIT)
         {
            if (IsInterfaceTender(CS))
            {
               if (CS.GuestCheck.TF_PAYMENT_VOIDED)
                  return new CommandResult(EErrorIds.CHECK_CLOSED);
            }
            else
            {
               return new CommandResult(EErrorIds.CHECK_CLOSED);
            }            
         }

         var result = CommandResult.Success;
         result = CommandHandlerBase.PartialTenderRequireFinalizeRestriction(CS);
         if (result.IsFailed)
            return result;

         // The operator tests apply only when there is an active transaction owned by this
         // workstation. A sign-out or a recalled check skips them.
         if (CS.GuestCheck.CheckTransactionIsActive && (CS.StillOwnCheck().IsSuccess))
         {
            result = OperatorCancelTests(handler);
            if (result.IsFailed)
               return result;
         }

         return CommandResult.Success;
      }

      /****************************************************************************/
      private static bool IsInterfaceTender(Ops.State.CheckSession CS)
      {
         // Any tender detail with a nonzero interface index counts, whether or not it is the one
         // that closed the check.
         foreach (var detail in CS.GuestCheck.Detail.Items)
         {
            if (detail.DetailType == DtlType.TenderMedia)
            {
               var tender = detail as DbTenderMediaDetail;
               if (tender.InterfaceIndex != 0)
                  return true;
            }
         }
         return false;
      }

      /****************************************************************************/
      protected override CommandResult RunCommand()
      {
         var result = CommandResult.Success;
         // With no active transaction, this command acts as sign-out. Otherwise it cancels the
         // transaction.
         if (!CS.GuestCheck.CheckTransactionIsActive)
         {
            CLogger logger = new CLogger("Sign Out");
            result = DoSignOut();
            logger.End(result);
         }
         else
         {
            CLogger logger = new CLogger("Transaction Cancel");
            result = DoTransCancel(logger);
            logger.End(result);

            //if it is an interface transaction, if it is a tender cancel really. People haven't paid yet
            //so the payment module is not aware that they want to pay and they don't need the void/cancel
            //of a payment like a credit card kind of give back.  We used to only do this for fast transactions but
            //SSRS ( which using house account) really wants to and expects to see some changes to pmcash etc.
            mModifiesOpenClosedCheck = !CS.GuestCheck.FastTransactionThatMustPayInFull;
         }
         if (result.IsSuccess)
         {
            OP.ClearDetailOnScreen();
            CS.UpdatePCD(true);
         }
         return result;
      }

      /****************************************************************************/
      /* 
         The cancel of the transaction.  There are quite a few conditionals and caveats involved in this transaction.
         
         First, we cancel the order.  Depending on the type of the transaction, the items can be void i.e. inserted into closed check, 
         or can be error corrected, i.e. removed from current check( NewCheck only).

         Regardless of the method taken above, the check is saved either db or journal depending on the connectivity.  
         If a closed check is being edited, the check remains open and the posting is skipped.
      */
      private CommandResult DoTransCancel(CLogger logger)
      {
         mVoider = new Voider(this, OpsVoidReason.Cancel);

         DetailedTiming.TimingWrapper timingWrapper = new DetailedTiming.TimingWrapper();
         var signKey = timingWrapper.StartTiming("Ops.CommandHandlers.TransactionCancel");

         // Automatic discounts for the current round are taken off before the ownership and
         // operator tests. This keeps them out of the confirmation and the void checks.
         CS.RemoveCurrentRoundAutomaticDiscountsTemporarily();

         // If this workstation no longer owns the check, it is treated as recalled. Confirmation,
         // reason prompts and voids of fired rounds are skipped, and only the open-on-system
         // cancel runs further down.
         CommandResult result = CS.StillOwnCheck();
         bool isRecalled = result.IsFailed;

         if (!isRecalled)
         {
            result = OperatorCancelTests(this);
            if (result.IsFailed)
               return result;

            logger.UserWait();
            if (!NoUserConfirmation)
            {
               result = GetConfirmation();
            }
            logger.EndUserWait();

            if (result.IsFailed)
               return result;
            // A round that has already fired is not fully cancelled. Only the items not from a
            // previous round are voided, and the check stays active for the queued tender.
            if (CS.GuestCheck.TF_DETAIL_FIRED_THIS_ROUND)
            {
               // Just in case last round was 'paid to fire' one and also the cancel is for 
               // cancel last round that was 'paid to fire', ask to cancel again the last 
               // round that was 'paid to fire' to clear all the tendered amounts
               int lastFiredRound = CS.GuestCheck.Detail.Items.Where(x => x.FireNowTenderMediaID != 0).FirstOrDefault()?.FireNowTenderMediaID ?? 0;

               //Void all the current round items after cancelling paid to fire media.
               CS.GuestCheck.Detail.GetActiveCurrentRoundParentList().ToList().Where(x => !x.PrevRnd).ToList().ForEach(item =>
               {
                  mVoider.VoidAll(item);
                  return;
               });

               // Totals and sort order are recalculated immediately, before the tender command is
               // queued, so the re-entered tender sees the totals left after the voids.
               mCalculateTotalsAndSort = true;
               RunPostCommandNow();

               // Queue back again the last round tender to keep the paid to fire media open even after cancelling the order
               OpsCommand opsCommand = new OpsCommand();
               opsCommand.Command = OpsCommandType.TenderMedia;
               opsCommand.Number = lastFiredRound;
               if (lastFiredRound != 0)
                  OP.QueueCommand(opsCommand);

               return CommandResult.Success;
            }
            //this is to validate if a table is in DTO check and trans cancel is happenning then the order has to be cancelled from expo prod generations
            if (CS.GuestCheck.IsDTOCheck && CS.GuestCheck.OrderStatusID <= (int)ProductionEvent.OrderConfirmed)
            {
               if(CS.RvcParm.Confirm.PrmtTransactionCancelReasonCode)
               {
                  var selection = GetTransactionCancelReasonCode(OP, DS, (int)CS.GuestCheck.RevenueCenterID);
                  // A null selection comes back when the revenue center descriptor could not be
                  // read; the cancel still goes ahead with reason 0 instead of blocking the
                  // operator.
                  if (selection == null) mTransactionCancelReasonID = 0;
                  else if (selection.SelectedEntry == null)
                  {
                     // A selection with no entries means no reason codes are configured, so the
                     // cancel proceeds with reason 0; a list with entries but nothing chosen means
                     // the operator backed out, so the cancel stops here.
                     if (selection.Entries == null) mTransactionCancelReasonID = 0;
                     else
                     {
                        if (selection.Entries.Count > 0)
                        {
                           result = CommandResult.Cancelled;
                           return result;
                        }
                        else mTransactionCancelReasonID = 0;
                     }
                  }
                  else mTransactionCancelReasonID = selection.SelectedEntry.Number;  
               }
               else
                  mTransactionCancelReasonID = 0;
               
               // The reason goes onto the OrderCanceled history entry only; the OrderComplete
               // entry that follows always carries reason 0, and the two are written in that
               // order.
               CS.GuestCheck.SetOrderStatusAndOrderStatusHistory(ProductionEvent.OrderCanceled, (int)mTransactionCancelReasonID);
               CS.GuestCheck.SetOrderStatusAndOrderStatusHistory(ProductionEvent.OrderComplete, 0);
            }
         }

         OpsTransactionCancelPreviewEventArgs ExtArgs = new OpsTransactionCancelPreviewEventArgs();

         // An extension can veto the cancel here. Nothing has been voided or posted yet, so
         // returning Cancelled leaves the check unchanged.
         if (!OP.RaisePreviewEvents(ExtArgs))
            return CommandResult.Cancelled;

         //
         // If NALDS message not rcvd from the vendor, the surcharge has to be confirmed by the user
         //
         foreach (DbMenuItemDetail mi in CS.GuestCheck.Detail.GetFlattenedMenuItemList())
         {
            if (mi.NaLdsItem)
            {
               // One manager authorization covers every NALDS item, so the loop stops at the first
               // authorized one. A refusal cancels the whole transaction.
               if (OP.CheckEmployeeTransAuth(TransactionPrivileges.NALDS_AUTH, EAuthorizationIds.NALDS_ENTRY_REQUIRES_MGR))
                  break;
               return CommandResult.Cancelled;
            }
         }

         CS.GuestCheck.CalculateTotals(CS.CurrencyParm, CS.TaxParm);
         result = EnsureWeHaveAnOrderType();
         if (result.IsFailed)
            return result;

         // For new transaction cancels, we need to be sure all the tax is calculated correctly
         CS.GuestCheck.RemoveCurrentRoundAutomaticDiscounts();

         bool haveCurrentRoundItems = false;
         decimal cancelTotal = 0M;

         // old closed checks should not be modified. There is a flag controlling this next to the closed chk update journal line.
         if (!CS.GuestCheck.TF_CLSD_CHK_EDIT)
         {

            // The cancel total covers only this round: the amount due minus what was carried in.
            // For example, 42.50 due with a 30.00 previous balance gives 12.50.
            cancelTotal = CS.GuestCheck.TotalDue - CS.GuestCheck.PreviousBalance;

            // When currency rounding is on, the total is rounded the same way as at tender, so the
            // posted cancel total matches what the operator saw.
            if (CS.CurrencyParm.Round)
               cancelTotal = CurrencyUtil.RoundCurrencyFiveOrTen(cancelTotal, (int)CS.CurrencyParm.BaseCurrency.ScaleFactor,
                  CS.CurrencyParm.RoundToSecondLeastSignificant, CS.CurrencyParm.RoundToNearest0);

            // Every item is checked before any is voided. A refusal therefore leaves the check
            // unmodified, with no half-voided round.
            result = ItemsVoidable();
            if (result.IsFailed)
               return result;

            result = VoidOrErrorCorrectItems(out haveCurrentRoundItems);
            if (result.IsFailed)
               return result;
         }

         if (!isRecalled && CS.GuestCheck.TF_REFUND_DEPOSIT_ADDED)
         {
            OP.ShowMessage(EPromptsIds.REFUND_DEPOSIT_REMAIN_VOIDED);
         }
         OP.GenerateCheckImageForKds();
         OP.SetPromptArea(EPromptsIds.PROCESSING);

         result = CancelCheckAndPostTotals(result,
                                           isRecalled,
                                           haveCurrentRoundItems,
                                           cancelTotal);
         OP.SetReadyPrompt();
         if (result.IsSuccess)
         {
            // Clear all the Kds Message list once cancle
            KdsHelper.ClearMessageLists(CS.GuestCheck.KdsOrderId);

            // IF a reopened check was canceled, we have to post an open on system to the
            // reopened from guid
            if (CS.GuestCheck.TF_REOPENED_THIS_RND)
            {
               CancelOpenOnSysForReopenedCheck(this, CS.GuestCheck.ReopenedFromCheckGuid);
            }
         }

         //
         // Cancel the Transaction
         //
         OP.LastAction = new Ops.State.ActionTransactionCancel(OP.Text);
         ExtArgs.SetEvent();
         OP.RaiseEvents(ExtArgs);

         // The transaction is marked inactive whatever the posting result, so the terminal always
         // returns to a new-transaction state.
         CS.GuestCheck.CheckTransactionIsActive = false;
         
         if (isSignOut)
         {
            OP.OptionallyPopUpOperatorAfterTransaction(OpsSignOutPreviewEventArgs.SignOutEventRaisedFrom.TransactionCancel);
         }

         // Set the new trans state to init
         TransState = ETransState.NewTransInit;

         timingWrapper.StopTiming(signKey, "Ops.CommandHandlers.TransactionCancel");

         OP.OpsContext.ViewFireTimes = false;
         return result;
      }

      /****************************************************************************
         Do the TransactionCancel finalization step
      *****************************************************************************/
      private CommandResult CancelCheckAndPostTotals(CommandResult result,
                                                     bool openOnSystemCancel,
                                                     bool haveCurrentRoundItems,
                                                     decimal cancelTotal)
      {
         AppOfflineInfo info = new AppOfflineInfo(OP);
         info.AppCanCancel = false;

         // OpOpenOn uses the TransState.PostingInterface to make the cancel,
         // we don't need a journal, a database, or offline data - since it does
         // post 0 totals for this application - it just needs the check canceled
         // on system in posting
         if (!openOnSystemCancel)
         {
            // If a new check, or it is a paid to fire, or owned by other transaction new train manager have to do new cancel train manager
            // no prior knowledge of check that we have to cancel open on system
            if (!CS.GuestCheck.TF_NEW_CHK || CS.TF_NEW_TMS_CHK)
            {
               // come here for auto-fire and paid-to-fire checks
               if (CS.GuestCheck.WasAutoFireCheck)
               {
                  // if it is a paid-to-fire check, we donot want to do PostTransCancel to BOS
                  // so we reset the AutoFire fields in the guest check, so that NewCheck gets 
                  // a checkguid to generate a default check number while posting the new totals
                  // for the not-yet-fired-items i.e. items other than the paid-to-fire items
                  CS.GuestCheck.ResetAutoFireFields();
                  // The auto-fire fields must be reset before CancelNewCheck. A fresh check GUID
                  // and number are then generated for the unfired items instead of reusing the
                  // paid-to-fire ones.
                  result = CancelNewCheck(this, OP, cancelTotal, info);
               }
               else
               {
                  if (haveCurrentRoundItems)
                     CS.KdsState.CancelRound(OP.DataStore);

                  bool shouldOpenOnSystem = CS.GuestCheck.TF_REOPENED_CHECK || CS.GuestCheck.TF_CLSD_CHK_EDIT;
                  result = OP.CancelCheckOpenOnSystem(info, CS.GuestCheck, shouldOpenOnSystem);

                  // Free the session after full trans cancel
                  KdsDom.CheckCancelled(CS);

                  // if the setting is enabled, the COID from ERB_RJCT_TM will be used to post TV voids/disc against Erb by setting parameter isErbRejectTender to true
                  Boolean isErbRejectTender = true;
                  // The erase setting is on only when the option is set and the check still holds
                  // items that are not from a previous round.
                  Boolean makeupCheckEraseSettingOn = CS.RvcParm.Confirm.PostErrCrtAsVoid && CS.GuestCheck.Detail.Items.Exists(x=> !x.PrevRnd);
                   
                  // Totals are posted only if the open-on-system cancel succeeded. KDS is still
                  // told the check was cancelled either way.
                  if (result.IsSuccess)
                  {
                     result = new CommandResult(PostTotals.PostTransCancelAndWriteCheck(info,
                                                CS.TransState,
                                                CS.GuestCheck,
                                                OP.Journal,
                                                cancelTotal,
                                                CS.BaseCurrencyDp,
                                                mTransactionCancelReasonID,
                                                isErbRejectTender,
                                                makeupCheckEraseSettingOn));
                  }
               }
            }
            else
            {
               // need to clear the prev paid2fire so a fresh checkguid 
               // gets generated before posting postTranscancel
               if (CS.GuestCheck.DoNotPostTtl)
               {
                  CS.GuestCheck.ResetAutoFireFields();
               }
               result = CancelNewCheck(this, OP, cancelTotal, info);
            }

            if (result.IsSuccess)
            {
               OP.Journal.LogRoundCancelJournal(CS.GuestCheck, cancelTotal);
            }
         }
         else
         {
            result = OP.CancelCheckOpenOnSystem(info, CS.GuestCheck, CS.GuestCheck.TF_REOPENED_CHECK || CS.GuestCheck.TF_CLSD_CHK_EDIT);
         }

         return result;
      }

      /****************************************************************************
         Cancel the order on system
      *****************************************************************************/
      internal static CommandResult CancelNewCheck(CommandHandlerBase handler,
                                                   OpsProcessor OP,
                                                   decimal cancelTotal,
                                                   AppOfflineInfo info)
      {
         var check = OP.CheckSession;
         // The KDS session is freed, and TMS is told of the cancel, before posting. A failed post
         // does not undo either.
         KdsDom.CheckCancelled(check);
         if(handler != null)
         {
            TMSCheckStatusUpdate updater = new TMSCheckStatusUpdate(handler);
            updater.SendUpdate(TMSCheckStatusUpdate.StatusType.stCheckCancelled);
         }
         // The reason code is used only when the handler is a TransactionCancel. Other callers
         // post with reason 0.
         long mTransactionCancelReasonID = handler is TransactionCancel ? ((TransactionCancel)handler).mTransactionCancelReasonID : 0;
         OP.SetPromptArea(EPromptsIds.PROCESSING);

         PosCoreResult result = PostTotals.PostTransCancelAndWriteCheck(info,
                                                    check.TransState,
                                                    check.GuestCheck,
                                                    OP.Journal,
                                                    cancelTotal,
                                                    check.BaseCurrencyDp,
                                                    mTransactionCancelReasonID,
                                                    false,
                                                    true);

         OP.SetReadyPrompt();
         return new CommandResult(result);
      }

      /****************************************************************************
         Perform all of tests on a guestchek to determine if it is cancellable.
      *****************************************************************************/
      internal static CommandResult OperatorCancelTests(CommandHandlerBase handler)
      {
         // The cashier and tender-required state tests run first, so their errors take precedence
         // over the check-specific ones below.
         var res = handler.TestState(CommandHandlerBase.TestCashierActive |
                                     CommandHandlerBase.TestTenderRequired);
         if (res.IsFailed)
            return res;

         var CS = handler.CS;

         if (CS.GuestCheck.TF_PMS_CHG_POSTED)
            return new CommandResult(EErrorIds.PMS_ACT_NO_QUERY);

         // Business Day Licensing - Seat numbers can't be assigned if menu items
         // are from more than one business date. Cancel functions important to the 
         // cashier where not checked. If a seat was tendered you cannot cancel or
         // should not be able to cancel. Is this a valid restriction for auditability
         // and becoming future compliant?
         if (CS.TF_SEATS_TENDERED)
            return new CommandResult(EErrorIds.NO_CNCL_SEAT_ASSGN);

         if (CS.TF_SEATS_PRINTED)
            return new CommandResult(EErrorIds.NO_CNCL_PRINT_SEAT);

         if (CS.GuestCheck.FilteringActive)
            return new CommandResult(EErrorIds.CANCEL_NOT_ALLOWED_FILTERING);

         if (CS.GuestCheck.TF_CA_AUTH_IN_RND)
            return new CommandResult(EErrorIds.NO_CANCEL_AFTER_AUTH);

         if (CS.TF_NO_CNCL_STTL)
            return new CommandResult(EErrorIds.NO_CNCL_NO_STTL);

         // Gift card transactions reuse the after-authorization error, so the operator sees the
         // same message as for a credit authorization in this round.
         if (CS.TF_GIFT_CARD_TRANSACTION)
            return new CommandResult(EErrorIds.NO_CANCEL_AFTER_AUTH);

         if (CS.TF_SPLIT_CHECK_THIS_ROUND)
            return new CommandResult(EErrorIds.SPLIT_NOT_ALLOWED_WITH_SEAT_NUMS);

         return CommandResult.Success;
      }

      /****************************************************************************/
      private CommandResult GetConfirmation()
      {
         EConfirmIds confirmId = EConfirmIds.CHK_LOST;

         // The operator is warned of lost items only when the current round has any. The new-check
         // or not-posted case gets its own wording.
         if (CS.GuestCheck.AnyItemsInCurrentRound())
            confirmId = (CS.GuestCheck.TF_NEW_CHK || CS.GuestCheck.DoNotPostTtl) ? EConfirmIds.CHK_LOST_NCR : EConfirmIds.CHK_LOST_RCR;

         if (!OP.AskQuestion(confirmId))
            return CommandResult.Cancelled;

         // Manager authorization is asked only after the operator confirms, so declining never
         // prompts for a manager.
         if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.TRANS_CANCEL, EAuthorizationIds.ENTRY_REQUIRES_MGR))
            return CommandResult.Cancelled;

         return CommandResult.Success;
      }

      /****************************************************************************/
      private CommandResult ItemsVoidable()
      {
         // SF training mode allows cancels without any constraint. DO Not put check cancelable business rules here. 
         if(CS.GuestCheck.TransState.TrainingModeActive)
            return CommandResult.Success;

         //
         // check for the ability to cancel closed check BEGIN-END 4.0.11.0 - TAR 200352 TAR#200454
         // 
         foreach (CheckDetailItem rnd in CS.GuestCheck.Detail.GetActiveCurrentRoundParentList())
         {
            EventMonitorArgs EMArgs = mVoider.GetExtensibilityArgs(rnd, OpsVoidReason.Cancel);
            CommandResult voidResult = this.mVoider.PreviewEvent(EMArgs);
            if (voidResult.IsFailed)
            {
               OpsLogger.LogAlways("Transaction Cancel aborted by extensibility");
               return voidResult;
            }

            //cancel tender  
            DbTenderMediaDetail tender = rnd as DbTenderMediaDetail;
            if (tender != null)
            {
               if (Payment.CanPerformPaymentAction(PaymentActionType.Cancel, tender, this) == false)
               {
                  return new CommandResult(EErrorIds.PMT_INTERFACE_NOSTORNO);
               }
            }
         }

         // if any externalPayment is involved, it doesn't need to have completed the auth transaction
         // on a fast transaction, the item cancel will be complete tendering
         foreach (CheckDetailItem rnd in CS.GuestCheck.Detail.GetFlattenedList())
         {
            var result = this.mVoider.PreviewExternally(rnd);
            if (!result.IsSuccess)
            {
               return result;
            }
         }

         return CommandResult.Success;
      }

      /****************************************************************************/
      private CommandResult VoidOrErrorCorrectItems(out bool haveCurrentRoundItems)
      {
         haveCurrentRoundItems = false;
         CommandResult result = CommandResult.Success;
         // New checks that had an error correct/void applied WITH an option to
         // create a makeup check will do the error correct instead of the void.
         // Setting option to False will not allow error correct on trans cancel
         bool makeupCheckEraseSettingOn = CS.RvcParm.Confirm.PostErrCrtAsVoid && !CS.GuestCheck.DoNotPostTtl;

         // Items are processed in reverse order, so children and later entries are handled before
         // the items they depend on. Processing stops at the first failure.
         foreach (CheckDetailItem rnd in CS.GuestCheck.Detail.GetReverseActiveCurrentRoundDetailList())
         {
            haveCurrentRoundItems = true;
            if (makeupCheckEraseSettingOn)
            {
               result = mVoider.VoidAll(rnd, false);
            }
            else
            {
               result = mVoider.ErrorCorrectAll(rnd, false);
            }
            if (result.IsFailed)
            {
               break;
            }
         }

         // Totals are recalculated even after a failure, so the check reflects any items already
         // voided before the failing one.
         CS.GuestCheck.CalculateTotals(CS.CurrencyParm, CS.TaxParm);
         return result;
      }


      /*******************************************************************
      Static. Posts open on system to cancel a reopened checks parent check.
      When a check has been reopened, it is assigned an open on system of value 0.
      When the reopened check is cancelled, we post the cancel to the parent check.

      For this special case, we do not want to release the table because there
      is a good chance that a bill display was sent with the reopened check guid,
      not the parent check guid, therefore updating the check counts would give
      us incorrect state.
      *******************************************************************/
      public static void CancelOpenOnSysForReopenedCheck(CommandHandlerBase handler,
                                                         string reopenedFromCheckGuid)
      {
         AppOfflineInfo info = new AppOfflineInfo(handler.OP);
         info.AppCanCancel = false;
         handler.OP.SetPromptArea(EPromptsIds.PROCESSING);

         // The cancel is posted against the parent check GUID, and the table is not released.
         PostTotals.CancelCheckOpenOnSystem(info,
                                            handler.CS.TransState.PostingInterface,
                                            handler.CS.GuestCheck.RevenueCenterID,
                                            reopenedFromCheckGuid,
                                            true,
                                            handler.CS.UwsDef.WorkstationID);
         handler.OP.SetReadyPrompt();
      }

      /****************************************************************************/
      private CommandResult EnsureWeHaveAnOrderType()
      {
         // make sure we have an order type
         if (!CS.GuestCheck.TF_ORDR_TYPE_ACTIVE)
         {
            var orderType = CS.RvcParm.OrderTypes.GetTransCancelDefault();
            if (orderType == null)
               return new CommandResult(EErrorIds.NEED_ORDR_TYPE);
            else
               CS.GuestCheck.ChangeOrderType(orderType);
         }
         return CommandResult.Success;
      }
      private SelectionRequest GetTransactionCancelReasonCode(OpsProcessor OP, DataStoreClient DS, int rvcId)
      {
         DbRevenueCenterDescriptor rvcDescriptor = DS.ReadRevenueCenterDescriptors(rvcId);
         DescriptorSelectionRequest selection = null;
         if (rvcDescriptor != null)
         {
            selection = new DescriptorSelectionRequest(OP, rvcDescriptor.TransactionCancelReason,
               EPmcReportIds.OPEN_CHECKS_BY_CLERK, EPromptsIds.TRANSACTION_CANCEL_REASON);
            // An entry is required whenever the list is shown, so the only way to leave without
            // choosing is to back out, which the caller treats as cancel.
            selection.IsEntryRequired = true;
            if (selection.Entries.Count > 0)
            {
               OP.RunRequest(selection);
            }
            else
            {
               OpsLogger.LogAlways($"Transaction cancelled. Reason codes should be asked based on option bit, but they were not set in EMC.");
               OP.ShowError(EErrorIds.NO_TRANS_CANCEL_REASON_CODE);
            }
         }
         else
         {
            OP.ShowError(EErrorIds.NO_RVCMAPS);
         }
         return selection;
      }
   }
}
