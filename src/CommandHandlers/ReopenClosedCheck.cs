#region Namespaces.

using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Elmetor.LES.Interface;
using Elmetor.Ops.Communications;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;
using Elmetor.Ops.State;
using Elmetor.PMS.PmsBase;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Printing;

#endregion

namespace Elmetor.Ops.CommandHandlers
{
  /// <summary>
  /// This command reopens a previously closed check.  The user must confirm the pickup of the closed 
  /// check before the check is reopened.
  /// </summary>
  internal class ReopenClosedCheck : ClosedCheckBase
  {
    /// <summary>
    /// Refuses while the transaction is locked, before any closed-check state test runs.
    /// </summary>
    protected override CommandResult AllowCommand()
    {
      if (IsTransactionLocked())
      {
        return CommandResult.Cancelled;
      }

      return TestState(TestClosedCheckOperation);
    }

    protected override CommandResult RunCommand()
    {
      OpsReopenClosedCheckEventArgs args = new OpsReopenClosedCheckEventArgs();
      // The preview event is raised inside ReopenClosedCheckCommon, before pickup, so subscribers
      // can still cancel there.
      args.SetPreviewEvent();

      CommandResult result = ReopenClosedCheckCommon(args, EConfirmIds.NONE, 
          OpsVoidReasonEventArgs.ReasonType.Unknown, out DbVoidReason voidReason, string.Empty);
      if (result.IsFailed)
      {
        return result;
      }

      // After a successful reopen the same args are switched from preview to the final event.
      args.SetEvent();

      // Disallow any Cancellation responses from subscribers
      // at this point in the transaction.
      OP.RaiseEvents(args);

      return result;
    }

    /// <summary>
    /// Only a DTO check that is not auto-fired blocks pickup, and only while its order status is
    /// not a finished production state; all other checks may be picked up.
    /// </summary>
    private bool FulfillmentMethodPreventsClosedCheckPickup(CheckSession CS)
    {
      bool preventPickup = false;
      if (CS.GuestCheck.IsDTOCheck)
      {
        if (!CS.GuestCheck.AutoFireCheck)
        {          
          preventPickup = !((ProductionEvent)CS.GuestCheck.OrderStatusID).FinishedState();
        }
      }
      return preventPickup;
    }

    /// <summary>
    /// True only for a DTO check that has a prepayment and is auto-fired; used to skip the reopen
    /// confirmation.
    /// </summary>
    private bool IsDTOPrepaidAutofire(CheckSession CS)
    {
      return (CS.GuestCheck.IsDTOCheck && CS.GuestCheck.CheckPrepayMade() && CS.GuestCheck.AutoFireCheck);
    }

    /// <summary>
    /// Primary function of order command.
    /// </summary>
    protected CommandResult ReopenClosedCheckCommon(EventMonitorArgs args, EConfirmIds confirmId, 
        OpsVoidReasonEventArgs.ReasonType voidReasonType, out DbVoidReason voidReason, string checkGuid)
    {
      // reset for new use
      voidReason = new DbVoidReason();

      // read closed check
      CommandResult result = ReadClosedCheck(checkGuid);
      if (result.IsFailed)
      {
        return result;
      }

      // Checked after the read so the guest check on CS is the closed one just loaded.
      if (FulfillmentMethodPreventsClosedCheckPickup(CS))
      {
        return new CommandResult(EErrorIds.DTOCHECK_MUST_BE_FINISHED_FOR_REOPEN);
      }

      // Skip the confirmation for a prepaid autofire delivery/takeout check.
      if ((confirmId == EConfirmIds.DTO_REOPEN_CHECK) || (confirmId == EConfirmIds.DTO_WY_FOLDER_REPRINT_ENABLED))
      {
        // Clearing the confirm id makes ReopenClosedCheckConfirmation return success without
        // asking.
        if (IsDTOPrepaidAutofire(CS))
        {
          confirmId = EConfirmIds.NONE;
        }
      }

      // ask confirmation
      result = ReopenClosedCheckConfirmation(confirmId);
      if (result.IsFailed)
      {
        return result;
      }

      // Preview subscribers may still cancel here because nothing has been picked up yet.
      if (!OP.RaisePreviewEvents(args))
      {
        return CommandResult.Cancelled;
      }
      // Get the void reason code if the action requires it.
      if (voidReasonType != OpsVoidReasonEventArgs.ReasonType.Unknown)
      {
        // When no reason type is given, result still holds the confirmation result, so the failure
        // test below covers both paths.
        result = OP.GetVoidReasonCode(voidReasonType, true, out voidReason);
      }
      if (result.IsFailed)
      {
        return result;
      }

      // Pickup is the point of no return
      result = PickupClosedCheck(CS.GuestCheck.Guid, null);
      if (result.IsFailed)
      {
        return result;
      }

      // See if the payment has been batched
      result = VerifyPaymentNotBatched(CS.GuestCheck, OP, InitiatingCommand.Arguments);
      if (result.IsFailed)
      {
        AbortClosedCheckPickup();
        return result;
      }

      // Reopen the picked up check
      result = ReopenCheck();
      if (result.IsFailed)
      {
        return result;
      }

      // For auto-fire checks ReopenCheck skips the save, and the reopened-from link it set is
      // cleared here.
      if (CS.GuestCheck.AutoFireCheck)
      {
        CS.GuestCheck.ReopenedFromCheckGuid = null;
        CS.GuestCheck.ReopenedFromCheckNum = 0;
        CS.GuestCheck.TF_AUTOFIRE_CHECK_REOPENED_THIS_ROUND = true;
        // A void keeps the check out of the auto-fire pickup update and resets its auto-fire
        // fields instead.
        if (ClosedCheckPurpose != CLosedCheckTask.VOID)
        {
          TenderMediaBase.UpdateAFPickupCheck(OP, this);
        }
        else
        {
          CS.GuestCheck.ResetAutoFireFields();
        }
      }

      return CommandResult.Success;
    }

    /// <summary>
    /// Verify that the payments on the closed check have not been batched.
    /// </summary>
    /// <param name="check">The check.</param>
    /// <param name="OP">The op processor.</param>
    /// <param name="initiatingCommand">The arguments of the initiating command.</param>
    protected internal static CommandResult VerifyPaymentNotBatched(GuestCheck check, OpsProcessor OP, string initiatingCommand)
    {
      // The posting interface is queried only when the check has an outstanding CA amount and the
      // initiating command asks for the batch test.
      bool needsBatchCheck = check.CaOutstanding && CheckForBatchedChecks(initiatingCommand);
      if (needsBatchCheck)
      {
        
        OP.SetPromptArea(EPromptsIds.VERIFY_BATCH_PAYMENTS);
        PosCoreResult result = PostTotals.CheckBatched(check.Guid, OP.TransactionState.PostingInterface);
        // The ready prompt is restored before the result is examined, so it is shown on both
        // success and failure.
        OP.SetReadyPrompt();

        if (result.IsFailed)
        {
          // check failed because payment was batched
          if (result.Id == EPosCoreResultIds.NONADJUST_CHECK_BATCHED)
          {
            return new CommandResult(EErrorIds.POST_NONADJUST_CHECK_BATCHED);
          }

          return new CommandResult(EErrorIds.ERR_REOPEN_CHECK_FAILED);
        }
        else
        {
          return CommandResult.Success;
        }
      }

      return CommandResult.Success;
    }


    /// <summary>
    /// Reopen the check that is on the current transaction
    /// </summary>
    protected CommandResult ReopenCheck()
    {
      DbEmployee emp;

      // The link to the closed check is recorded before the check number may be replaced below.
      CS.GuestCheck.ReopenedFromCheckGuid = CS.GuestCheck.Guid;
      CS.GuestCheck.ReopenedFromCheckNum = CS.GuestCheck.CheckNumber;
      CS.GuestCheck.ReopenedCheckSaveState();

      CS.GuestCheck.RestoreTeamOnReopenOrAdjust();
      // A guest check on a table that has been cleared shouldn't reassign the same table
      // when it is reopened.  However, the dining table number should be populated on the reopened
      // check if the cashier wants to re-assign it.
      if (!CS.GuestCheck.AutoFireCheck)
      {
        IAppOfflineInfo AOI;
        PosCoreResult result;
        // A table is asked for only when the check did not begin as a fast transaction, has no
        // table, and the operator requires table entry; an unknown table number leaves the check
        // without a table.
        if (!CS.GuestCheck.BegunAsFastTransaction && CS.GuestCheck.DiningTableID == 0 && CS.EmplSession.Operator.TableEntryReqd)
        {
          int nTableNum;
          if (!GetTableNumber(out nTableNum, ETitlesIds.SELECT_TABLE, EPromptsIds.ENTER_TABLE_NUM))
          {
            // Each early return after pickup aborts the pickup so the closed check is released.
            AbortClosedCheckPickup();
            return CommandResult.Cancelled;
          }
          DbDiningTable dt = DS.ReadDiningTableByNum((int)OP.CurrentWsRvcId, nTableNum);
          if (dt != null)
          {
            this.CS.GuestCheck.DiningTableID = dt.DiningTableID;
            this.CS.GuestCheck.DiningTableNum = dt.ObjectNumber;
            this.CS.GuestCheck.DiningTableName = dt.Name.GetText((long)OP.CurrentLangId);
          }
        }
        // With ReopenKeepChkNum off, the check gets a newly assigned number when GcNumAssign is
        // set, otherwise 0.
        if (!CS.TransState.RvcParm.General.ReopenKeepChkNum)
        {
          if (CS.RvcParm.General.GcNumAssign)
          {
            int nNewCheckNumber = 0;
            if (!GetNewCheckNumber(out nNewCheckNumber))
            {
              AbortClosedCheckPickup();
              return CommandResult.Cancelled;
            }
            CS.GuestCheck.CheckNumber = nNewCheckNumber;
          }
          else
          {
            CS.GuestCheck.CheckNumber = 0;
          }
         
        }
        AOI = new AppOfflineInfo(OP);
        result = CS.GuestCheck.SaveReopenedCheck(AOI);
        if (result.IsFailed)
        {
          AbortClosedCheckPickup();
          return new CommandResult(result);
        }
      }

      // These flags are set for auto-fire checks too, although their save was skipped above.
      CS.GuestCheck.TF_COVERS_ENTERED = true;
      CS.GuestCheck.TF_REOPENED_CHECK = true;
      CS.GuestCheck.TF_REOPENED_THIS_RND = true;

      // Reprint change on the pickup of reopened check
      CS.GuestCheck.CheckWasReOpened = true;
      InitDisplay();

      CS.GuestCheck.CheckForChangeOnCheck();
      CS.GuestCheck.CheckForPaymentOnCheck();
      
      emp = DS.ReadEmployeeByID(CS.GuestCheck.EmployeeID);
      // A check whose stored employee cannot be read is aborted rather than reopened without an
      // owner.
      if (emp == null)
      {
        AbortClosedCheckPickup();
        return new CommandResult(EErrorIds.INV_EMPLOYEE_ID);
      }
      CS.GuestCheck.SetCheckEmployee(emp);

      // With Quebec SRM enabled, a non-waste reopened check is force-printed in full, not as a
      // closed-check reprint.
      if (!CS.GuestCheck.IsWasteActive && CS.PropertyParm.General.EnableQuebecSRM)
      {
        CS.GuestCheck.ClosedCheckReprint = false;
        GuestCheckPrintParameters print_params = new GuestCheckPrintParameters(CS, null, Hardware.CashDrawers.SelectCashDrawer(OP), OP.RaiseEvent, OP.RaiseSimEvent);
        print_params.SetToPrintFullCheck(CS.GuestCheck);
        GuestCheckPrinting.ForcePrint(print_params);
      }
      OP.Journal.LogCheckAddTransferJournal(CS.GuestCheck, CS.GuestCheck, CS.GuestCheck.CheckEmployee, this.CS.EmplSession.Employee, ECheckStatesIds.CLOSED_CHECK_PICKED_UP);

      // Leaves the transaction ready to take new line items.
      TransState = ETransState.NewLineInit;

      return CommandResult.Success;
    }

    /// <summary>
    /// Read the closed check to be reopened and verify that it may be reopened.
    /// </summary>
    protected CommandResult ReadClosedCheck(string checkGuid)
    {
      CommandResult result = PreCheck();
      if (result.IsFailed)
      {
        return result;
      }

      result = OptionallyCheckCashDrawerAssignedAndClosedBeforeNewTransaction();
      if (result.IsFailed)
      {
        return result;
      }

      // The transaction state is set before the closed check is fetched.
      TransState = ETransState.NewTransInit;

      // A purpose already set to VOID is kept; any other purpose becomes REOPEN.
      if (ClosedCheckPurpose != CLosedCheckTask.VOID)
      {
        ClosedCheckPurpose = CLosedCheckTask.REOPEN;
      }
      _checkGuid = checkGuid;
      result = GetClosedCheck();
      if (result.IsFailed)
      {
        return result;
      }

      // Voided and waste checks are rejected only after reading, since both flags come from the
      // loaded check.
      if (CS.GuestCheck.ClosedCheckVoid)
      {
        return new CommandResult(EErrorIds.CANT_REOPEN_VCHK);
      }

      if (CS.GuestCheck.IsWasteActive)
      {
        return new CommandResult(EErrorIds.CANT_REOPEN_WCHK);
      }

      return CommandResult.Success;
    }

    /// <summary>
    /// If a delivery/takeout session is active, update it with the newly picked up check.
    /// </summary>

    protected override void PostCommand()
    {
      // Runs only while a delivery/takeout session is active.
      if(this.OP.OpsContext.DTOCheckActive)
        this.OP.OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.SetAllFields(CS.GuestCheck);
    }

    /// <summary>
    /// Verify that the given employee has authority to perform this command.
    /// </summary>
    protected override bool CheckPrivilege()
    {
      return OP.CheckEmployeeTransAuth(TransactionPrivileges.REOPENCLOSEDCHECK, EAuthorizationIds.BAD_REOPEN_CHECK_AUTH);
    }

    protected override ETitlesIds GetTitle()
    {
      return ETitlesIds.REOPEN_CLOSED_CHECK;
    }

    protected virtual CommandResult ReopenClosedCheckConfirmation(EConfirmIds confirmId)
    {
      CommandResult result = CommandResult.Success;

      // NONE skips the question entirely; a declined question aborts the pickup before any state
      // changes.
      if (confirmId != EConfirmIds.NONE && OP.AskQuestion(Logger, confirmId) == false)
      {
        AbortClosedCheckPickup();
        result = CommandResult.Cancelled;
      }
      return result;
    }
  }
}
