/*
 * Shows a preview of a check found by the GUID carried in the command's data. It reads the check
 * as closed and without claiming ownership, copies its detail into a GuestCheck, and builds the
 * summary for this workstation from the check's total. Requests for sorted detail from the summary
 * are answered by a TransferTable handler, which first receives this processor. Returns Success
 * when the dialog is confirmed and Cancelled otherwise.
 */
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.CheckSharing;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Text;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.CommandHandlers
{
    class ViewCheckByGuid : ReprintClosedCheck
    {

        protected override bool AllowedWithNoEmployee() { return true; }

        protected override bool AllowedWithNoTransaction() { return true; }

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            GuestCheck gstChk = new GuestCheck();
            CGwCheck selectedCheck = null;
            bool needRefresh = false;
            bool openCheckLocked = false;
            CheckSummaryData selSumEntry = null;

            // The check is read for viewing only; the GUID text comes from the command data, which
            // must not be null.
            ReadPickupCheckParameters readPickupParams =
                    new ReadPickupCheckParameters
                    {
                        CheckGuid = this.InitiatingCommand.Data.ToString(),
                        IsOpenCheck = false,
                        ClaimOwnership = false
                    };
            // On success, selectedCheck is filled by the read; any failure is returned as it is.
            CommandResult rwoResult = PickUpCheckUtils.ReadCheckWithOverrides(OP, this, gstChk, readPickupParams, ref selectedCheck, ref needRefresh, ref openCheckLocked);
            if (rwoResult.IsFailed)
            {
                return rwoResult;
            }

            ConvertCheck.CopyCheckDetail(gstChk, selectedCheck);

            // The summary shown is the one of the check read (a closed check, or one of this workstation, is in no
            // list of the other workstations' checks).
            selSumEntry = this.OP.GetCheckSummaryData(this.OP.OpsContext.WorkstationID, selectedCheck.total);

            // The summary is marked as not open whatever the state of the check that was read.
            selSumEntry.IsOpenCheck = false;

            var sortDTL = new SortedCheckDetail(this.OP.OpsNumberFormatInfo);
            sortDTL.Init(gstChk, this.CS.RvcParm, this.OP.DataStore);

            // The static processor is set before the handler is subscribed, so the handler works
            // against this processor when the dialog asks for sorted detail.
            Elmetor.Ops.Operations.TransferTable.Common.m_OpsProcessor = this.OP;
            selSumEntry.RequestSortedDetail += new RequestSortedDetailHandler(Elmetor.Ops.Operations.TransferTable.Common.csd_RequestSortedDetail);

            OpsDTOCheckPreviewDialogRequest dtcpr = new OpsDTOCheckPreviewDialogRequest(selSumEntry, OP.Text);

            if (this.OP.RunRequest(dtcpr))
            {
                return CommandResult.Success;
            }

            return CommandResult.Cancelled;
        }
    }
}
