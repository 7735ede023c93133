/*
 * Loads a closed guest check that holds a deposit, records the deposit's return on it, and posts
 * the changed check back. It cancels the open check if the caller reports failure.
 * UpdateTheDepositOnTheClosedCheck picks the check up into a private CheckSession and edits the
 * matching deposit. SaveTheUpdatedClosedDepositCheck then posts that same session's check, and
 * CleanupOnFailure relies on the mClosedCheckOpened flag set during pickup. Calls are expected in
 * that order on one instance, since every step reads the check held by mClosedCS.
 */
using System.Collections.Generic;
using Elmetor.Ops.CommandHandlers;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Posting;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.Operations
{
    internal class ClosedDepositCheck
    {
        //Properties

        CheckSession mClosedCS;
        GuestCheck mClosedCheck { get { return mClosedCS.GuestCheck; } }
        /// <summary>
        /// True once the closed check has been opened on the system, so CleanupOnFailure knows
        /// whether there is an open check to cancel.
        /// </summary>
        bool mClosedCheckOpened;

        //Members
        OpsProcessor OP;
        CommandHandlerBase CH;

        //Constructors
        internal ClosedDepositCheck(OpsProcessor op, CommandHandlerBase ch)
        {
            OP = op;
            CH = ch;
            mClosedCS = new CheckSession(OP);
        }

        #region API

        internal CommandResult UpdateTheDepositOnTheClosedCheck(DbDepositDetail deposit)
        {
            CommandResult cr;

            // Pickup fails with DepositNotFound when the check loads but has no outstanding
            // deposit, and the check is still marked opened in that case.
            cr = PickupTheClosedDepositCheck(deposit, out cr);
            if (cr.IsFailed)
            {
                OpsLogger.LogAlways(string.Format("Error {0} picking up closed deposit check {1}", cr.ToLogString(), deposit.Data.mCheckNumber));
                return cr;
            }

            // Also set by the pickup as soon as the check is open on the system; CleanupOnFailure
            // cancels the open check only when this is true.
            mClosedCheckOpened = true;

            cr = FindAndUpdateTheDepositOnTheClosedCheck(deposit);
            if (cr.IsFailed)
            {
                OpsLogger.LogAlways(string.Format("Error finding deposit {0} on closed check {1}", deposit.Data.mDepositId, deposit.Data.mCheckNumber));
                return cr;
            }

            return cr;
        }

        /// <summary>
        /// Collects menu items and service charges flagged as rental deposits from the loaded
        /// check's flattened detail. It returns an empty list when no check is loaded.
        /// </summary>
        internal List<CheckDetailItem> FindAllRentalDepositsOnTheClosedCheck()
        {
            List<CheckDetailItem> rentalDeposits = new List<CheckDetailItem>();

            if (mClosedCheck != null)
            {
                foreach (CheckDetailItem item in mClosedCheck.Detail.GetFlattenedList())
                {
                    if (item is DbMenuItemDetail && ((DbMenuItemDetail)item).RentalDeposit)
                    {
                        rentalDeposits.Add(item);
                    }
                    else if (item is DbServiceChargeDetail && ((DbServiceChargeDetail)item).RentalDeposit)
                    {
                        rentalDeposits.Add(item);
                    }
                }
            }

            return rentalDeposits;
        }

        CommandResult PickupTheClosedDepositCheck(DbDepositDetail deposit, out CommandResult result)
        {
            var ccs = new ClosedCheckSupport(OP, CH);
            // After this call the loaded check is read through mClosedCheck, which is the
            // session's GuestCheck.
            result = ccs.GetClosedCheck(deposit.Data.mCheckGuid, mClosedCheck, true);
            if (result.IsFailed)
                return result;

            mClosedCheckOpened = true;

            if (!mClosedCheck.OutstandingDeposit)
                return new CommandResult(EErrorIds.DepositNotFound);

            return CommandResult.Success;
        }

        CommandResult FindAndUpdateTheDepositOnTheClosedCheck(DbDepositDetail deposit)
        {
            bool outstandingDeposits = false;
            var found = FindTheDeposit(deposit, out outstandingDeposits);
            if (found == null)
                return new CommandResult(EErrorIds.DepositNotFound);

            // The matching deposit is moved into the current round before editing, and the edits
            // apply to the detail the move returns. The return time is stamped in UTC at the
            // moment of the update.
            found = mClosedCheck.Detail.MoveToCurrentRound(found, mClosedCheck) as DbDepositDetail;
            found.Data.mStatus = deposit.Data.mStatus;
            found.Data.mRefundAmount = deposit.Data.mRefundAmount;
            found.Data.mReturnDateTimeUtc = System.DateTime.UtcNow;
            found.Data.mReturnNotes = deposit.Data.mReturnNotes;

            mClosedCheck.OutstandingDeposit = outstandingDeposits; //The check had outstanding deposits, but we just might have removed the last one

            return CommandResult.Success;
        }

        /// <summary>
        /// Scans the check's deposits, skips voided lines and deposits no longer open, and matches
        /// on deposit id; every other open deposit sets outstandingDeposits. Example: with open
        /// deposits 5 and 7 and a returned 9, searching for 5 returns 5 with outstandingDeposits
        /// true because of 7, while searching for 9 returns null. If an id appears twice among open
        /// lines, the last one wins.
        /// </summary>
        DbDepositDetail FindTheDeposit(DbDepositDetail searchDeposit, out bool outstandingDeposits)
        {
            outstandingDeposits = false;

            var deposit = mClosedCheck.Detail.GetDepositList();
            DbDepositDetail found = null;
            foreach (var detail in deposit)
            {
                if (detail.LineNumVoid)
                    continue;

                if (detail.Data.mStatus != CGwDepositStatus.DEPOSIT_OPEN)
                    continue;

                if (detail.Data.mDepositId == searchDeposit.Data.mDepositId)
                    found = detail;
                else
                    outstandingDeposits = true;
            }

            return found;
        }

        internal PosCoreResult SaveTheUpdatedClosedDepositCheck()
        {
            var psp = new PostSaleWriteCheckParameters();
            // NoSales is set for this write, and the processing prompt stays up only while the
            // post runs.
            psp.NoSales = true;
            OP.SetPromptArea(EPromptsIds.ProcessingPayment);
            var result = PostTotals.PostSaleWriteCheck(new Communications.AppOfflineInfo(OP), OP.DataStore, mClosedCS.TransState, mClosedCheck, psp);
            OP.SetReadyPrompt();
            return result;
        }

        internal void CleanupOnFailure()
        {
            // Cancels the open check only when pickup got far enough to open it.
            if (mClosedCheckOpened)
                OP.CancelCheckOpenOnSystem(mClosedCheck, true);
        }

        #endregion

        #region Static Helper Methods

        /// <summary>
        /// Prepares a check session by setting its RVC serving period and menu levels, then its
        /// default order type.
        /// </summary>
        internal static void InitCheckSession(CheckSession cs)
        {
            cs.SetRvcServingPeriodAndMenuLevels();
            cs.SetDefaultOrderType();
        }

        #endregion
    }
}
