/*
 * Voids a closed check by reopening it, voiding every item, then printing and posting it again as
 * a voided closed check. CommandRun wraps DoCommand in a logger. DoCommand relies on the
 * ReopenClosedCheck base to pick up the check, confirm the void and collect a reason into
 * voidData, which the Voider then uses. The derived classes only choose how the closed check is
 * located. The confirmation prompt gets the check's amount due through a totals query by check
 * number.
 */
using System;
using System.Collections.Generic;
using Elmetor.Ops.CommandHandlers;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.Ops.State;
using Elmetor.PosCore.Common;
using Elmetor.TotalsPosting;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.Communications;
using Elmetor.PosCore.Printing;
using Elmetor.Ops.Void;

namespace Elmetor.Ops.CommandHandlers
{
    internal class VoidClosedCheck : ReopenClosedCheck
    {
        /// <summary>
        /// Filled with the void reason by the reopen step, passed to the privilege check, and
        /// handed to the Voider as its Data.
        /// </summary>
        private VoidData voidData = new VoidData();
        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        protected override CommandResult AllowCommand()
        {
            // A locked transaction cancels the command before any state test runs.
            if (this.IsTransactionLocked())
            {
                return CommandResult.Cancelled;
            }
            return this.TestState(TestClosedCheckOperation);
        }

        protected override CommandResult RunCommand()
        {
            return CommandRun(string.Empty);
        }

        protected CommandResult DoCommand(string checkGuid)
        {
            OpsVoidClosedCheckEventArgs voidClosedCheckEventArgs = new OpsVoidClosedCheckEventArgs();
            voidClosedCheckEventArgs.SetPreviewEvent();
            // ClosedCheckPurpose and VoidedCheck are set before ReopenClosedCheckCommon runs, so
            // both are already in place while the check is reopened.
            ClosedCheckPurpose = CLosedCheckTask.VOID;
            CS.GuestCheck.VoidedCheck = true;
            CommandResult result = this.ReopenClosedCheckCommon(voidClosedCheckEventArgs, EConfirmIds.VoidWholeCheckConfirm, OpsVoidReasonEventArgs.ReasonType.Check, out voidData.VoidReason, checkGuid);

            if (result.IsFailed)
            {
                return result;
            }

            Voider voider = new Voider(this, OpsVoidReason.VoidSale);
            voider.UpdateKds = false;
            voider.Data = voidData;
            
            // The printing tender is looked up from the check's active payments before any item is
            // voided. A null result later selects a forced print instead of the prompted print.
            DbTenderMedia printingTender = FindPrintingTender();

            result = voider.VoidAllItems();

            if (result.IsFailed)
            {
                return result;
            }

            CS.CalculateTotals();
            CS.InitSortedDetail();
            CS.SortCheckDetail();

            // After every item is voided and totals are recalculated, the balance must be exactly
            // zero. Any remainder logs the check number, resets the state to NewLineInit and
            // returns an error without printing or posting.
            if (CS.GuestCheck.TotalDue != 0)
            {
                OpsLogger.LogAlways("Void Closed Check failed for check " + CS.GuestCheck.CheckNumber);
                TransState = ETransState.NewLineInit;
                return new CommandResult(EErrorIds.EarningPointsAdjustmentUnderPrivVoidNoLongerWork);
            }

            // The voided check is marked paid in full, flagged as a closed-check void and closed
            // now, all before its print parameters are built.
            CS.GuestCheck.CalcFoodAndBeveragePercent();
            CS.GuestCheck.PaidInFull = true;
            CS.GuestCheck.ClosedCheckVoid = true;
            CS.GuestCheck.SetClosedTimeNow();
            GuestCheckPrintParameters printParameters = OP.GetGuestCheckPrintParameters(printingTender);

            printParameters.SetToPrintFullCheck(CS.GuestCheck);
            
            if (printingTender == null)
            {
                GuestCheckPrinting.ForcePrint(printParameters);
            }
            else
            {
                PrintJob printJob;
                GuestCheckPrinting.Print(printParameters, out printJob, OP.AskQuestion, EPromptsIds.NoPrintVoidCheckOption, CS.LineFlags.TF_CUR_CNV_ACTIVE);

                // The check image goes to the journal only on the tender path, and only when the
                // property is set to save final receipts.
                if ( OP.CheckSession.GuestCheck.PaidInFull && OP.CheckSession.PropertyParm.Report.SaveFinalReceipt == true )
                {
                    GuestCheckPrinting.SendCheckImageToJournal(printParameters, OP.Journal);
                }
            }

            ValidationPrinting.Print(CS, null);

            // Posting happens after printing. The flags are reset and the state is set to
            // NewTransInit after posting, and the completion event is raised last.
            UpdateBothChecks();
            voider.ResetGuestCheckFlags();
            TransState = ETransState.NewTransInit;

            voidClosedCheckEventArgs.SetEvent();
            OP.RaiseEvents(voidClosedCheckEventArgs);
            CS.GuestCheck.VoidedCheck = true;
            CS.GuestCheck.CheckTransactionIsActive = false;

            OP.OptionallyPopUpOperatorAfterTransaction(OpsSignOutPreviewEventArgs.SignOutEventRaisedFrom.Void);

            OP.LastAction = new State.Action(OP.Text, EActionIds.ClosedCheckVoided);
            return CommandResult.Success;
        }

        internal CommandResult CommandAllowed()
        {
            return AllowCommand();
        }

        internal CommandResult CommandRun(string checkGuid)
        {
            // A new logger is created on each run and ended with the result, so every exit from
            // DoCommand is recorded.
            Logger = new CLogger("Void Closed Check");
            CommandResult result = DoCommand(checkGuid);
            Logger.End(result);
            return result;
        }

        /// <summary>
        /// Runs two posting steps with cancelling turned off. Unless the check was reopened this
        /// round by autofire, the check it was reopened from is first linked to the new guid and
        /// number. Then the whole check is written. A write failure is shown to the operator but
        /// does not change the command's result.
        /// </summary>
        private void UpdateBothChecks()
        {
            AppOfflineInfo info = new AppOfflineInfo(OP);

            if (!CS.GuestCheck.TF_AUTOFIRE_CHECK_REOPENED_THIS_ROUND)
            {
                info.AppCanCancel = false;
                OP.SetPromptArea(EPromptsIds.UpdateingCheckNum);
                PostTotals.UpdateCheckHeaderReopenedTo(info, CS.TransState.PostingInterface, CS.TransState, CS.GuestCheck.ReopenedFromCheckGuid, CS.GuestCheck.Guid, CS.GuestCheck.CheckNumber);
                OP.SetReadyPrompt();
            }
            
            OP.SetPromptArea(EPromptsIds.UpdateingCheckNum);
            PosCoreResult result = PostTotals.PostSaleWriteCheck(info, DS, CS.TransState, CS.GuestCheck, OP.Journal);
            OP.SetReadyPrompt();

            if (result.IsFailed)
            {
                OP.ShowError(new CommandResult(result));
            }
        }

        /// <summary>
        /// Walks the active payments, skips change lines, and keeps the tender read for each
        /// remaining payment. It stops at the first tender that has PrintCustRcpt or
        /// PrintCheckOnDemand set. Otherwise the result is the tender read for the last non-change
        /// payment, which may be null, and it is null when there are no such payments. Example:
        /// payment A with neither flag followed by payment B with PrintCustRcpt gives B, and A
        /// alone gives A.
        /// </summary>
        private DbTenderMedia FindPrintingTender()
        {
            DbTenderMedia result = null;

            foreach (var paymentDetail in CS.GuestCheck.Detail.GetActivePaymentList())
            {
                if (paymentDetail.IsChange())
                {
                    continue;
                }

                result = DS.ReadTenderMediaByID(DbKey.TendMedID.FromValue(paymentDetail.TendMedID));

                if (result != null)
                {
                    if (result.PrintCustRcpt)
                    {
                        break;
                    }

                    if (result.PrintCheckOnDemand)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        protected override bool CheckPrivilege()
        {
            return Void.CheckForVoidTypeAuth(Elmetor.PosCore.DataStore.TransactionPrivileges.CanVoidClosedChecks, EAuthorizationIds.VoidAClosedCheck, voidData, this.OP);
        }

        protected override ETitlesIds GetTitle()
        {
            return ETitlesIds.VoidClosedCheck;
        }

        /// <summary>
        /// Shows the confirmation with the check number, the open time in the "g" date format, the
        /// amount due and the employee name. The amount due falls back to "0" when the summary
        /// lookup fails or yields nothing. Declining aborts the pickup and returns Cancelled. An
        /// Undefined id skips the question and succeeds.
        /// </summary>
        protected override CommandResult ReopenClosedCheckConfirmation(EConfirmIds confirmId)
        {
            CommandResult overallResult = CommandResult.Success;

            if (confirmId != EConfirmIds.Undefined)
            {
                CheckSummaryData csd;
                string amtDue = "0";

                if (GetRequiredInfoForConfirmation(out csd).IsSuccess)
                {
                    if (csd != null)
                    {
                        amtDue = csd.AmountDue;
                    }
                }

                if (!OP.AskQuestion(Logger, confirmId, CS.GuestCheck.CheckNumber, CS.GuestCheck.CheckOpenTime.ToString("g", OP.CurrentCultureInfo.DateTimeFormat), amtDue, CS.GuestCheck.CheckEmployee.CheckName))
                {
                    AbortClosedCheckPickup();
                    overallResult = CommandResult.Cancelled;
                }
            }

            return overallResult;
        }

        /// <summary>
        /// Looks the check up by number, using a zero closed-days window and a default table id,
        /// then builds the summary from the first match for this workstation. No matches returns
        /// NoChecksPosted and leaves csd null.
        /// </summary>
        protected CommandResult GetRequiredInfoForConfirmation(out CheckSummaryData csd)
        {
            csd = null;
            CommandResult result = CommandResult.Success;

            int daysBack = 0;
            DbKey.DiningTableID tableDbId = new DbKey.DiningTableID();

            ReadCheckParameters requestParams = new ReadCheckParameters();

            requestParams.CheckNumber = CS.GuestCheck.CheckNumber;
            requestParams.TableDbId = tableDbId;
            requestParams.ClosedCheckDays = (short)daysBack;
            requestParams.WorkstationId = CS.UwsDef.WorkstationID;
            requestParams.RvcDbId = OP.CurrentWsRvcId;

            List<CGwCheckTotal> checks;
            result = GetCheckTotals(requestParams, out checks);

            if (result.IsFailed)
            {
                return result;
            }

            if (checks.Count == 0)
            {
                return new CommandResult(EErrorIds.NoChecksPosted);
            }

            CGwCheckTotal check = checks[0];

            csd = OP.GetCheckSummaryData(CS.UwsDef.WorkstationID.Value, check);

            return CommandResult.Success;
        }
    }

    internal class VoidClosedCheckFromList : VoidClosedCheck
    {
        protected override CommandResult GetClosedCheck()
        {
            return GetClosedCheckFromList();
        }
    }
    internal class VoidClosedCheckByGuid : VoidClosedCheck
    {
        protected override CommandResult GetClosedCheck()
        {
            return GetClosedCheckByGuid();
        }
    }


}
