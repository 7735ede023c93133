/*
 * Voids every entry on the open check. DoCommand checks authorization, collects a void reason into
 * the Voider's Data, raises the preview event, calls RemoveAllItems, and then raises the post
 * event. RemoveAllItems is public and works with whichever Voider is set. It voids tenders and
 * then items, or takes the autofire path for checks marked DoNotPostTtl.
 */
using System.Collections.Generic;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.Void;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops.CommandHandlers
{
    internal class VoidCheck : VoidBase
    {
        /// <summary>
        /// Leaves mVoider null so DoCommand creates one with the VoidCheck reason. The other
        /// constructor supplies a VoidSale voider that carries the caller's data.
        /// </summary>
        public VoidCheck()
        {
        }

        public VoidCheck(VoidData voidData)
        {
            mVoider = new Voider(this, OpsVoidReason.VoidSale);
            mVoider.Data = voidData;
        }

        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return false;
        }

        protected override CommandResult AllowCommand()
        {
            CommandResult result = TestState(TestTransFullyStartedAndIdle | TestNotClosedCheckAdjust | TestNotTransVoid);

            if (result.IsFailed)
            {
                return result;
            }

            if (CS.GuestCheck.FilteringActive)
            {
                return new CommandResult(EErrorIds.NotAllowedWhileFilteringActive);
            }

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            CLogger logger = new CLogger("VoidCheck");
            CommandResult result = DoCommand();
            logger.End(result);
            return result;
        }

        protected CommandResult DoCommand()
        {
            if (mVoider == null)
            {
                mVoider = new Voider(this, OpsVoidReason.VoidCheck);
            }

            // An empty check succeeds at once, with no authorization, reason or events.
            if (CS.GuestCheck.Detail.Count == 0)
            {
                return CommandResult.Success;
            }

            // Current-round automatic discounts are removed temporarily before the test for unsent
            // items, and RemoveAllItems repeats this step.
            CS.RemoveCurrentRoundAutomaticDiscountsTemporarily();

            if (CS.GuestCheck.AnyItemsInCurrentRound())
            {
                return new CommandResult(EErrorIds.SendCheckBeforeVoidingCheck);
            }

            // The authorization writes the approving employee into mVoider.Data. A refusal cancels
            // before the reason prompt.
            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.CanVoidClosedChecks, EAuthorizationIds.VoidCheck, out mVoider.Data.AuthorizingEmployeeId))
            {
                return CommandResult.Cancelled;
            }

            CommandResult result = OP.GetVoidReasonCode(OpsVoidReasonEventArgs.ReasonType.Transaction, true, out mVoider.Data.VoidReason);

            if (result.IsFailed)
            {
                return result;
            }

            OpsVoidCheckEventArgs voidCheckEventArgs = new OpsVoidCheckEventArgs();
            voidCheckEventArgs.SetPreviewEvent();
            // A failed preview event stops the void before anything is removed.
            result = mVoider.PreviewEvent(voidCheckEventArgs);

            if (result.IsFailed)
            {
                return result;
            }

            result = RemoveAllItems();

            if (result.IsFailed)
            {
                return result;
            }

            voidCheckEventArgs.SetEvent();
            mVoider.PostEvent(voidCheckEventArgs);

            OP.LastAction = new State.Action(OP.Text, EActionIds.CheckVoided);
            return CommandResult.Success;
        }

        public CommandResult RemoveAllItems()
        {
            CS.RemoveCurrentRoundAutomaticDiscountsTemporarily();

            // Checks holding NaLds items need an extra authorization before any tender or item is
            // voided.
            if (CS.GuestCheck.Detail.AnyNaLdsItems() && !OP.CheckEmployeeTransAuth(TransactionPrivileges.CanVoidNaLdsItems, EAuthorizationIds.VoidNaLdsItems))
            {
                return CommandResult.Cancelled;
            }

            if (CS.GuestCheck.DoNotPostTtl)
            {
                return VoidAutofireCheck();
            }

            CommandResult result = CommandResult.Success;
            // mCalculateTotalsAndSort is set only on the non-autofire path.
            mCalculateTotalsAndSort = true;

            // Tenders are voided before items, and the first failure ends the sequence.
            result = mVoider.VoidAllTenders();

            if (result.IsFailed)
            {
                return result;
            }

            result = mVoider.VoidAllItems();

            if (result.IsFailed)
            {
                return result;
            }

            return CommandResult.Success;
        }

        private CommandResult VoidAutofireCheck()
        {
            // Every detail line is moved to the current round so the current-round parent list
            // covers the whole check. Parents that are not voided are inserted at the front, which
            // reverses their order: parents 1, 2, 3 are voided as 3, 2, 1. The first failure stops
            // the loop.
            CS.GuestCheck.Detail.SetAllDtlCurrentRound();

            List<CheckDetailItem> itemsToVoid = new List<CheckDetailItem>(CS.GuestCheck.Detail.Count);

            foreach (CheckDetailItem item in CS.GuestCheck.Detail.GetCurrentRoundParentList())
            {
                if (!item.LineNumVoid)
                {
                    itemsToVoid.Insert(0, item);
                }
            }

            foreach (CheckDetailItem item in itemsToVoid)
            {
                CommandResult result = mVoider.VoidOrErrorCorrectAll(item);

                if (result.IsFailed)
                {
                    return result;
                }
            }

            return CommandResult.Success;
        }
    }
}
