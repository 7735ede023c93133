/*
 * Saves the open check to the database without closing it. SaveOrder hands both its permission
 * test and its work to FlushCheckToDatabase, whose Execute takes flags for forcing a write and for
 * split-check posting. Execute applies the bakery rule and recalculates totals. It removes and
 * re-flags the current round's automatic discounts, then skips the write when the round has no
 * items unless forced. It then confirms the check is still owned, posts it through
 * PostSaleWriteCheck and updates the check after the flush. SaveOrder records SAVE_CHECK as the
 * last action only on success.
 */
using System;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using System.Collections.Generic;
using Elmetor.PosCore.Posting;
using Elmetor.TotalsPosting;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Common;
using Elmetor.Ops.Communications;

namespace Elmetor.Ops.CommandHandlers
{
    class SaveOrder : CommandHandlerBase
    {
        /// <summary>
        /// Kept so the instance used by the last RunCommand stays reachable from the handler.
        /// </summary>
        FlushCheckToDatabase mSaveCheck;

        protected override bool AllowedWithNoEmployee() { return false; }
        protected override bool AllowedWithNoTransaction() { return false; }

        protected override CommandResult AllowCommand()
        {
            return FlushCheckToDatabase.AllowCommand(this);
        }

        protected override CommandResult RunCommand()
        {
            mSaveCheck = new FlushCheckToDatabase();
            // With forceWrite false, an unchanged round returns Success without writing, and
            // LastAction is still set to SAVE_CHECK.
            CommandResult result = mSaveCheck.Execute(CS, OP, this, false, false);

            if (result.IsFailed)
                return result;

            this.OP.LastAction = new Elmetor.Ops.State.Action(OP.Text, EActionIds.SAVE_CHECK);
            return CommandResult.Success;
        }
    }

    class FlushCheckToDatabase 
    {
        CommandHandlerBase mHandler;
        CheckSession mCS;
        OpsProcessor mOP;
        /// <summary>
        /// These two lists go into the write options as they are; Execute never sets them, so they
        /// stay null unless a caller assigns them first.
        /// </summary>
        internal List<CGwMenuItem> MiInclTaxChangeList;
        internal List<CGwServiceCharge> SvcChgInclTaxChangeList;

        internal static CommandResult AllowCommand(CommandHandlerBase handler)
        {
            CommandResult result = handler.TestState(CommandHandlerBase.TestTransFullyStartedAndIdle |
                     CommandHandlerBase.TestReturnNotAllowed |
                     CommandHandlerBase.TestNotCreditCardPosting |
                     CommandHandlerBase.TestOrderTypeActive);

            if (result.IsFailed)
                return result;

            // A check marked for void cannot be saved unless TF_SUSPEND_TRANS is set.
            if (!handler.CS.TF_SUSPEND_TRANS && handler.CS.LineFlags.TF_VOID)
            {
                return new CommandResult(EErrorIds.CHECK_MARKED_FOR_VOID);
            }

            return CommandResult.Success;
        }

        internal CommandResult Execute(CheckSession CS, OpsProcessor OP, CommandHandlerBase handler, bool forceWrite, bool splitCheck)
        {
            mCS = CS;
            mOP = OP;
            mHandler = handler;

            // Execute Bakery rule
            mCS.ExecuteBakeryRule(mOP.MIGroupDetailList, mOP.OverrideTaxClassList);

            // Calculate totals
            mCS.CalculateTotals();
            // Totals are taken before and after the current round's automatic discounts are
            // removed, and the difference is kept as PendingAutoDiscount. For example, 45.00
            // before and 50.00 after gives -5.00.
            decimal totalBeforeAutoRemoval = mCS.GuestCheck.TotalDue;

            if (mCS.GuestCheck.Detail.RemoveCurrentRoundAutomaticDiscounts())
            {
                // AddAutomaticDiscounts is set so the removed discounts can be applied again
                // later.
                mCS.AddAutomaticDiscounts = true;
                mCS.CalculateTotals();
                mCS.GuestCheck.PendingAutoDiscount = totalBeforeAutoRemoval-mCS.GuestCheck.TotalDue;
            }

            if (!forceWrite && !mCS.GuestCheck.AnyItemsInCurrentRound())
            {
                OpsLogger.LogGeneralFlow(() => @"SaveOrder command ignored as the check has not changed");
                return CommandResult.Success;
            }

            // If the check is no longer owned, the handler's transaction is cancelled and the
            // ownership error is returned without any write.
            CommandResult cmdResult = mCS.StillOwnCheck();
            if (cmdResult.IsFailed)
            {
                handler.DoTransactionCancel();
                return cmdResult;
            }

            cmdResult = SaveTheCheck(splitCheck);
            if (cmdResult.IsFailed)
                return cmdResult;

            // UpdateAfterFlush runs only after a successful write; a failed post leaves the check
            // state as it was.
            mCS.GuestCheck.UpdateAfterFlush();
            return CommandResult.Success;
        }


        internal CommandResult SaveTheCheck(bool splitCheck)
        {
            PostSaleWriteCheckParameters options = new PostSaleWriteCheckParameters();
            // KeepCheckOpen keeps the check open after posting, so saving does not end the
            // transaction.
            options.KeepCheckOpen = true;
            options.SplitCheckOperation = splitCheck;
            options.ListMi = this.MiInclTaxChangeList;
            options.ListSvcChg = this.SvcChgInclTaxChangeList;

            CLogger log = new CLogger("PostSaleWriteCheck");

            AppOfflineInfo appInfo = new AppOfflineInfo(mOP);
            // The writing prompt is shown only for the post. The ready prompt and the log end both
            // follow whatever result the post returns, before that result is checked.
            mOP.SetPromptArea(EPromptsIds.WRITING_CHECK_MESSAGE);
            PosCoreResult result = PostTotals.PostSaleWriteCheck(appInfo, mOP.DataStore, mCS.TransState, mCS.GuestCheck, options);
            mOP.SetReadyPrompt();
            log.End(result);

            if (result.IsFailed)
            {
                return new CommandResult(result);
            }

            return CommandResult.Success;
        }
    }
}
