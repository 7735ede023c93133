/*
 * Reprints a closed check. After prechecks and a lookup of the reprint tender, a GetClosedCheck
 * supplied by a derived class loads the check. The printers needed for the reprint type are then
 * verified, and the check is picked up, checked for batched payments and taken over by this
 * workstation. Next the code enforces the print limit, picks the tender to print under, prints,
 * and lets extensions add a detail line. Finally it posts either a header print-count update or
 * the whole check.
 */
using Elmetor.Ops.Communications;
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Printing;
using Elmetor.PosCore.Text;
using Elmetor.TotalsPosting;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility;
using WorkstationOption = Elmetor.PosCore.DataStore.DbRecords.WorkstationOption;
using System.Windows.Forms;
using System;
using EditMode = Elmetor.Ops.OpsText.EditMode;

namespace Elmetor.Ops.CommandHandlers
{
    internal class PrintClosedCheck : ClosedCheckBase
    {
        protected ReprintType TypeOfReprint { get; set; }
        /// <summary>
        /// When set, reaching the print limit returns the current result with its Id set to
        /// BillPrintLimitWillBeExceeded, instead of asking for the bypass privilege.
        /// </summary>
        protected bool isInTestMode;

        /// <summary>
        /// Raises the reprint extensibility event and, if the returned context yields a detail
        /// record, adds it as a new parent item. RunCommand detects this through the change in
        /// detail count.
        /// </summary>
        private void ExtReprintClosedCheck()
        {
            OpsReprintClosedCheckEventArgs eArgs = new OpsReprintClosedCheckEventArgs();
            OP.RaiseEvent(eArgs);

            DbExtensibilityDataDetail dbEd = CS.CreateExtensibilityDataDetail(eArgs.ReturnContext, OP);
            if (dbEd != null)
            {
                CS.GuestCheck.AddNewParentItem(dbEd);
            }
        }

        protected override bool CheckPrivilege()
        {
            return OP.CheckEmployeeTransAuth(Elmetor.PosCore.DataStore.TransactionPrivileges.CanReprintCheck, EAuthorizationIds.ReprintClosedCheck);
        }

        protected override ETitlesIds GetTitle()
        {
            return ETitlesIds.PrintClosedCheck;
        }

        protected override CommandResult AllowCommand()
        {
            return TestState(TestClosedCheckOperation);
        }

        protected override CommandResult RunCommand()
        {
            CommandResult overallResult = PreCheck();

            if (overallResult.IsFailed)
            {
                return overallResult;
            }

            // The configured reprint tender must exist, even though a tender found on the check
            // may later replace it for printing.
            DbTenderMedia printTend = DS.ReadTenderMediaByNum(CS.RvcParm.ChargeTender.ReprintTenderObjNum);

            if (printTend == null)
            {
                return new CommandResult(EErrorIds.PrintErrorPrintTenderpayIsNotValid);
            }

            ClosedCheckPurpose = CLosedCheckTask.REPRINT;

            overallResult = GetClosedCheck();

            if (overallResult.IsFailed)
            {
                return overallResult;
            }

            // A check begun as a fast transaction without ChkSvcTtled is reprinted as a receipt,
            // whatever type the derived class set.
            if (CS.GuestCheck.BegunAsFastTransaction && !CS.GuestCheck.ChkSvcTtled)
            {
                TypeOfReprint = ReprintType.RECEIPT;
            }

            // Each reprint type needs its printer id to be non-zero and to resolve to a printer
            // record. A zero receipt printer id has its own error.
            if (TypeOfReprint == ReprintType.CHECK)
            {
                if (CS.UwsDef.Printers.GuestCheckPrinterId().Value == 0)
                {
                    return new CommandResult(EErrorIds.NoPrintersAreConfigured);
                }

                if (DS.ReadPrinterByID(OP.UwsDef.Printers.GuestCheckPrinterId()) == null)
                {
                    return new CommandResult(EErrorIds.NoPrintersAreConfigured);
                }
            }
            else if (TypeOfReprint == ReprintType.RECEIPT)
            {
                if (CS.UwsDef.Printers.ReceiptPrinterId().Value == 0)
                {
                    return new CommandResult(EErrorIds.SecondReceiptPrinterIsNotConfigured);
                }

                if (DS.ReadPrinterByID(OP.UwsDef.Printers.ReceiptPrinterId()) == null)
                {
                    return new CommandResult(EErrorIds.NoPrintersAreConfigured);
                }
            }

            TransState = ETransState.NewTransInit;

            overallResult = PickupClosedCheck(CS.GuestCheck.Guid, null);

            if (overallResult.IsFailed)
            {
                return overallResult;
            }

            // From here on the check is picked up, so each failure calls AbortClosedCheckPickup
            // before returning.
            overallResult = ReopenClosedCheck.VerifyPaymentNotBatched(CS.GuestCheck, OP, this.InitiatingCommand.Arguments);
            if (overallResult.IsFailed)
            {
                AbortClosedCheckPickup();
                return overallResult;
            }

            OP.OpsContext.ChangeCheckOwner(CS.GuestCheck.Guid, OP.UwsDef.WorkstationID);
            CS.UpdateCurrentItemAfterPickup();

            // Example: with MaxCheckPrint 2 and PrintCount 2 the limit is reached. A bypass
            // authorization is then needed, or the pickup is aborted and the command cancelled.
            if (CS.GuestCheck.PrintCount >= CS.RvcParm.Confirm.MaxCheckPrint)
            {
                if (isInTestMode)
                {
                    overallResult.Id = EErrorIds.BillPrintLimitWillBeExceeded;
                    return overallResult;
                }

                if (!OP.CheckEmployeeTransAuth(Elmetor.PosCore.DataStore.TransactionPrivileges.CanReprintBypassSetting, EAuthorizationIds.BypassPrintLimit))
                {
                    AbortClosedCheckPickup();

                    return CommandResult.Cancelled;
                }
            }

            CS.InitSortedDetail();
            CS.SortCheckDetail();
            CS.GuestCheck.PaidInFull = true;

            if (CS.GuestCheck.ClosedCheckVoid)
            {
                CS.GuestCheck.Detail.GetMaxRoundNumber(true);
            }

            int tendId = 0;
            DbTenderMedia changeTender = null;

            // Change lines add their absolute total to ChangeDue as Sign(x) times x, so a change
            // total of -5.00 adds 5.00. The other lines leave tendId as the last non-change
            // tender. That tender replaces the reprint tender when a record is found for it; with
            // no such line, tendId stays 0.
            foreach (var tenderMediaDetail in CS.GuestCheck.Detail.GetTenderMediaList())
            {
                if (tenderMediaDetail.IsChange())
                {
                    CS.GuestCheck.ChangeDue = CS.GuestCheck.ChangeDue + (decimal)MathUtils.Sign(tenderMediaDetail.Total) * tenderMediaDetail.Total;
                    continue;
                }

                tendId = tenderMediaDetail.TendMedID;
            }

            changeTender = DS.ReadTenderMediaByID(new DbKey.TendMedID(tendId));

            if (changeTender != null)
            {
                printTend = changeTender;
            }

            GuestCheckPrintParameters printParameters = OP.GetGuestCheckPrintParameters(printTend);
            printParameters.Reprint = true;

            if (TypeOfReprint == ReprintType.RECEIPT)
            {
                printParameters.ForceAsCustomeReceipt = true;
            }

            printParameters.SetToPrintFullCheck(CS.GuestCheck);

            // With Quebec SRM enabled and waste not active, the operator is asked whether this is
            // a second printing, which marks the print as Duplicata. The check is also flagged as
            // a reprint before printing.
            if (!CS.GuestCheck.IsWasteActive && CS.PropertyParm.General.EnableQuebecSRM)
            {
                if (OP.AskQuestion(EPromptsIds.SecondPrinting))
                {
                    printParameters.Duplicata = true;
                }

                CS.GuestCheck.ClosedCheckReprint = true;
            }

            PrintJob printJob;
            // A failed print shows an error, aborts the pickup and still returns Success, so
            // nothing is posted.
            if (!GuestCheckPrinting.Print(printParameters, out printJob, OP.AskQuestion, EPromptsIds.NoPrintVoidCheckOption, CS.LineFlags.TF_CUR_CNV_ACTIVE))
            {
                OP.ShowError(new CommandResult(EErrorIds.NoChecksMatchingYourRequest));
                AbortClosedCheckPickup();
                return CommandResult.Success;
            }

            // The detail count is taken before extensions run. An unchanged count means only the
            // header print count is updated, while an added line forces a full write with
            // AppendDetail.
            int featurePrintLineCount = CS.GuestCheck.Detail.Count;
            ExtReprintClosedCheck();
            CS.GuestCheck.ClosedCheckReprint = true;

            AppOfflineInfo info = new AppOfflineInfo(OP);
            info.AppCanCancel = false;

            PosCoreResult result = PosCoreResult.Success;

            if (CS.GuestCheck.Detail.Count == featurePrintLineCount)
            {
                OP.SetPromptArea(EPromptsIds.UpdateingCheckNum);
                result = PostTotals.UpdateCheckHeaderPrintedCount(info, CS.TransState.PostingInterface, CS.TransState, CS.GuestCheck.Guid, CS.GuestCheck.PrintCount, CS.GuestCheck.Status);
                OP.SetReadyPrompt();
            }
            else
            {
                PostSaleWriteCheckParameters param = new PostSaleWriteCheckParameters();
                param.AppendDetail = true;

                OP.SetPromptArea(EPromptsIds.UpdateingCheckNum);
                result = PostTotals.PostSaleWriteCheck(info, DS, CS.TransState, CS.GuestCheck, param);
                OP.SetReadyPrompt();
            }

            // The transaction is closed and the state reset before the posting result is checked,
            // so a posting failure still leaves no active transaction. The journal copy is sent
            // only after a successful post.
            CS.GuestCheck.CheckTransactionIsActive = false;

            OP.OptionallyPopUpOperatorAfterTransaction(OpsSignOutPreviewEventArgs.SignOutEventRaisedFrom.Reprint);
            TransState = ETransState.NewTransInit;

            if (result.IsFailed)
            {
                return new CommandResult(result);
            }

            GuestCheckPrinting.SendCheckImageToJournal(printParameters, OP.Journal);
            return CommandResult.Success;
        }
    }
}
