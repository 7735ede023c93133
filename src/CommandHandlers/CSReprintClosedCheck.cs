/*
 * Reprints a closed check through the PrintClosedCheck flow, with subclasses that differ only in
 * how the check is found: chosen from a list, given by guid, or the most recently closed check.
 * Each one overrides GetClosedCheck, which the base RunCommand calls before printing. The
 * list-based class sets the reprint type to CHECK when it is constructed, and the base may still
 * switch it to RECEIPT.
 */
using System.ComponentModel;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Printing;
using Elmetor.TotalsPosting;
using Elmetor.PosCore.Posting;
using Elmetor.Ops.Communications;

namespace Elmetor.Ops.CommandHandlers
{
    internal class ReprintClosedCheck : PrintClosedCheck	
    {
        protected override CommandResult GetClosedCheck()
        {
            return GetClosedCheckFromList();
        }

        public ReprintClosedCheck()
        {
            // Set in the constructor so every derived class starts as a check reprint.
            // PrintClosedCheck.RunCommand may later change it to RECEIPT.
            TypeOfReprint = ReprintType.CHECK;
        }

    }

    internal class ReprintClosedCheckByGuid : ReprintClosedCheck
    {
        protected override CommandResult GetClosedCheck()
        {
            return GetClosedCheckByGuid();
        }
    }

    internal class ReprintPreviousClosedCheck : ReprintClosedCheck
    {
        protected override CommandResult GetClosedCheck()
        {
            return GetClosedCheckByLastClosed();
        }

        /// <summary>
        /// Requests page 1 with one check per page, sorted by CheckClose descending, limited to
        /// local data for this workstation and the current RvcId. The single row returned is
        /// therefore the newest closed check.
        /// </summary>
        private CommandResult GetClosedCheckByLastClosed()
        {
            DbKey.DiningTableID tableDbId = new DbKey.DiningTableID();
            int daysBack = 0;

            ReadCheckParameters parameters = new ReadCheckParameters();
            parameters.TableDbId = tableDbId;
            parameters.PageNum = 1;
            parameters.ChecksPerPage = 1;
            parameters.ClosedCheckDays = (short)daysBack;
            parameters.WorkstationId = CS.UwsDef.WorkstationID;
            parameters.RvcDbId = OP.CurrentWsRvcId;
            parameters.SortColumnName = "CheckClose";
            parameters.SortDirection = ListSortDirection.Descending;
            parameters.LocalOnly = true;

            PosCoreResult result;
            CGwReadCheckTotalsRsp checks;
            PostTotals.GetChecks(new AppOfflineInfo(OP.OpsContext.OpsProcessor), OP.OpsContext.OpsProcessor.TransactionState.PostingInterface, parameters, out checks, out result);

            if (result.IsSuccess)
            {
                if (checks.mTotals != null && checks.mTotals.Length > 0)
                {
                    // An empty result maps to NoChecksMatchingYourRequest, while a failed query
                    // returns a generic failure.
                    return GetClosedCheck(checks.mTotals[0].Guid.ToString(), null);
                }

                return new CommandResult(EErrorIds.NoChecksMatchingYourRequest);
            }

            return new CommandResult(PosCoreResult.Failed);
        }
    }
}
