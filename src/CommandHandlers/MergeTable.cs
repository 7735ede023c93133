/*
 * Merges or unmerges a dining table in the current revenue center. MergeTableBase gates on a
 * locked transaction, waste mode and the merge/unmerge privilege. MergeUnmergeTable parses the
 * table number from the initiating command text and checks the table's merge state in the
 * in-memory table summary. For a merge it prompts for a second table, which must be allowed by the
 * first table's mergeable list. It then updates the matching summary entries and posts a
 * dining-table merge request; on success it refreshes table status and raises a status update
 * event. MergeTable runs the merge path.
 */
using System.Linq;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.TotalsPosting;
using Elmetor.Ops;
using Elmetor.Ops.Operations;
using Elmetor.Ops.Operations.Check;
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.Posting;
using Elmetor.Ops.State;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.EventNotifications;

namespace Elmetor.Ops.CommandHandlers
{
    class MergeTableBase : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            // A locked transaction cancels, while waste mode and a failed privilege check return a
            // plain failure.
            if (IsTransactionLocked())
                return CommandResult.Cancelled;

            if (CS.GuestCheck.IsWasteActive)
                return CommandResult.Failure;

            if (!OP.OpsContext.OpsProcessor.CheckEmployeeGMSPriv(new GMSPrivileges[1] { GMSPrivileges.MergeUnmergeTable }, EAuthorizationIds.MergeUnmergeTable))
                return CommandResult.Failure;

            return CommandResult.Success;
        }

        /// <summary>
        /// With merge true, the table named in the command text is merged with one entered at a
        /// prompt; with false, its merge is cleared.
        /// </summary>
        protected CommandResult MergeUnmergeTable(bool merge)
        {
            if (this.InitiatingCommand.Text == null ||
                this.InitiatingCommand.Text.Length == 0)
            {
                return new CommandResult(EErrorIds.InvalidOrNoData);
            }
            int tableNumber;
            // Text that does not parse as a number is treated the same as missing text.
            if (!CF.TryParse(this.InitiatingCommand.Text, out tableNumber))
            {
                return new CommandResult(EErrorIds.InvalidOrNoData);
            }
            DbDiningTable mergeableTable = DS.ReadDiningTableByNum((int)OP.CurrentWsRvcId, tableNumber);
            if (mergeableTable == null)
                return new CommandResult(EErrorIds.TableNotFound);

            bool tableFound = false;
            // Only the first summary entry with this table number is checked; if none matches,
            // neither state check applies and the command goes on.
            foreach (TableSummaryEntry tse in OP.OpsContext.TableSummaryData.Values)
            {
                if (tse.TableNumber == mergeableTable.ObjectNumber)
                {
                    if (merge && tse.Merged)
                        return new CommandResult(EErrorIds.TableIsAlreadyMerged);

                    if (!merge && !tse.Merged)
                        return new CommandResult(EErrorIds.TableIsAlreadyUnmerged);

                    tableFound = true;
                    break;
                }
            }

            int mergedTotableId = 0, mergeParentTableCount = 0;
            if (merge)
            {
                KeyboardData.Clear();

                int mergeWithTableNumber;
                // Leaving the prompt without a number cancels the command.
                if (!GetTableNumber(out mergeWithTableNumber, ETitlesIds.Table, EPromptsIds.EnterTable))
                    return CommandResult.Cancelled;

                // A number equal to the one in the command text is rejected before the second
                // table is read.
                if (mergeWithTableNumber == tableNumber)
                    return new CommandResult(EErrorIds.CannotMergeTableWithItself);

                DbDiningTable mergedTotable = DS.ReadDiningTableByNum((int)OP.CurrentWsRvcId, mergeWithTableNumber);
                if (mergedTotable == null)
                    return new CommandResult(EErrorIds.TableNotFound);

                // An empty MergeableAssignments list allows any table; otherwise the target must
                // be listed. The list is matched on the table's object number.
                if (mergeableTable.MergeableAssignments.Count > 0 &&
                    !mergeableTable.MergeableAssignments.Any(m => m.MergeableTableObjNum == (int)mergedTotable.ObjectNumber)) 
                    return new CommandResult(EErrorIds.IsNotAlreadyMergeable);

                // The database ID, not the object number, is what goes into the summary entry and
                // the request.
                mergedTotableId = (int)mergedTotable.DiningTableID;
            }

            // Unlike the loop above, this one updates every summary entry that has the table's
            // number.
            foreach (TableSummaryEntry tse in OP.OpsContext.TableSummaryData.Values)
            {
                if (tse.TableNumber == mergeableTable.ObjectNumber)
                {
                    // update the OPS table state object
                    if (merge)
                    {
                        tse.MergeCount = 0;  // this is not accurate but we don't support MergeCount anyway
                        tse.MergedByWorkstationID = OP.UwsDef.WorkstationID.Value;
                        tse.MergedByEmployeeID = OP.EmplSession.Employee.EmployeeID.Value;
                        tse.MergedWithDiningTableID = mergedTotableId;
                    }
                    else
                    {
                        tse.MergeCount = 0; // this is not accurate but we don't support MergeCount anyway
                        // Unmerging sets the merge owner fields and the merged-with table to 0.
                        tse.MergedByWorkstationID = 0;
                        tse.MergedByEmployeeID = 0;
                        tse.MergedWithDiningTableID = 0;
                    }
                }
            }

            // set it up
            CGwUpdateDiningTableMergeReq request = new CGwUpdateDiningTableMergeReq();
            // The request names the first table by its database ID and hierarchy; the workstation
            // and revenue center are sent for both merge and unmerge.
            request.mDiningTableDbId = (int)mergeableTable.DiningTableID;
            request.mDontNotify = false; // always send an update notification
            request.mHierStrucID = (long)mergeableTable.HierStrucID;
            request.mLastUpdateTime = System.DateTime.Now;
            request.mMergedByWorkstationID = OP.UwsDef.WorkstationID.Value;
            request.mRevCtrID = OP.CurrentWsRvcId.Value;
            // Employee, merged-with table and parent table count are assigned only for a merge; an
            // unmerge leaves them unassigned.
            if (merge)
            {
                request.mMergedByEmployeeID = OP.EmplSession.Employee.EmployeeID.Value;
                request.mMergedWithDiningTableID = mergedTotableId;
                request.mMergeParentTableCount = mergeParentTableCount;
            }

            // send the request to the totals
            CommandResult result = Elmetor.Ops.Posting.Update.DiningTableMerge(OP, request);
            // A failed post returns its result as is; the summary entries changed above keep their
            // new values.
            if (result.IsFailed)
                return result;

            // Status is refreshed from the updated state before listeners are told to reload it.
            OP.UpdateDiningTableStatus();

            OP.UpdateStatusDataSet.RaiseEvent(
                new UpdateStatusDataEvent(OP.OpsContext.WorkstationID));

            // have to return success to fire commcat events
            return CommandResult.Success;
        }
    }

    /// <summary>
    /// Runs the shared logic in merge mode.
    /// </summary>
    class MergeTable : MergeTableBase
    {
        protected override CommandResult RunCommand()
        {
            return MergeUnmergeTable(true);
        }
    }
}
