/*
 * Sets the status code of dining tables. The close, open and reserve handlers each pass a
 * one-letter state to a shared routine in the base class, which requires the table-change-status
 * privilege. That routine parses the table number from the command text and updates the selected
 * tables plus that one wherever the state differs. It posts each change, mirrors it into the
 * summary entry and DiningTableStatusList, then refreshes the wait list and table displays.
 */
using System;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;

using Elmetor.Ops.OpsText;

using Elmetor.TotalsPosting;
using Elmetor.Ops;
using Elmetor.PosCore.EventNotifications;
using Elmetor.Ops.Posting;
using MessageType = Elmetor.PosCore.Text.MessageType;
using MessageLevel = Elmetor.PosCore.Text.MessageLevel;
using SelectionRequest = Elmetor.Ops.Input.SelectionRequest;
using NumericRequest = Elmetor.Ops.Input.NumericRequest;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.Input;
using Elmetor.PosCore.Common.Classes;

namespace Elmetor.Ops.CommandHandlers
{
    internal class DiningTableStateBase : CommandHandlerBase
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
            if (!OpsContext.OpsProcessor.CheckEmployeeGMSPriv(new Elmetor.PosCore.DataStore.GMSPrivileges[]
            {
                Elmetor.PosCore.DataStore.GMSPrivileges.GMS_TABLE_CHANGE_STATUS
            }, EAuthorizationIds.DINING_SETSTATE))
            {
                return CommandResult.Failure;
            }
            return CommandResult.Success;
        }

        protected CommandResult TableState(string state)
        {
            // Null or empty command text, or text that does not parse as an integer, fails with
            // INVALID_VALUE before any table is touched.
            if (InitiatingCommand.Text == null || InitiatingCommand.Text.Length == 0)
            {
                return new CommandResult(EErrorIds.INVALID_VALUE);
            }

            int tableNumber;
            if (!CF.TryParse(InitiatingCommand.Text, out tableNumber))
            {
                return new CommandResult(EErrorIds.INVALID_VALUE);
            }

            bool stateChanged = false;
            foreach (TableSummaryEntry tableSummaryEntry in OpsContext.TableSummaryData.Values)
            {
                // Selected tables are included even when their number differs from the parsed one.
                if (tableSummaryEntry.IsDiningTableSelected ||
                    tableSummaryEntry.TableNumber == tableNumber)
                {
                    // The selection flag is cleared on each matching table, even if its state is
                    // already the requested one.
                    tableSummaryEntry.IsDiningTableSelected = false;
                    // Only differing tables are posted: closing a table already at "C" posts
                    // nothing.
                    if (tableSummaryEntry.State != state)
                    {
                        // Any early return below leaves the method before the refresh, regardless
                        // of this flag.
                        stateChanged = true;
                        DbDiningTable diningTable = DS.ReadDiningTableByNum((int)OP.CurrentWsRvcId,
                                                                            tableSummaryEntry.TableNumber);
                        if (diningTable == null)
                        {
                            return new CommandResult(EErrorIds.TABLENOTFOUND);
                        }

                        CGwUpdateDiningTableStateReq data = new CGwUpdateDiningTableStateReq
                        {
                            mDiningTableDbId = (int)diningTable.DiningTableID,
                            mDontNotify = false,
                            mHierStrucID = diningTable.HierStrucID,
                            mLastUpdateTime = System.DateTime.Now,
                            mState = state
                        };

                        data.mWorkstationDbId = OP.UwsDef.WorkstationID.Value;
                        data.mRevCtrID = OP.CurrentWsRvcId.Value;
                        // The summary entry and status list change only after this posting
                        // succeeds; a failure is returned as is.
                        CommandResult result = Update.DiningTableState(OP, data);
                        if (result.IsFailed)
                        {
                            return result;
                        }
                        tableSummaryEntry.State = state;
                        // The status list is patched only when it already holds this table.
                        if (OP.DiningTableStatusList.ContainsKey((int)diningTable.DiningTableID))
                        {
                            OpsProcessor.DiningTableStatusList[(int)diningTable.DiningTableID].mState = state;
                        }
                    }
                }
            }

            // Refreshes the wait list, marks summaries changed both specifically and in general,
            // and raises a status-data event, but only if some table's state actually changed.
            if (stateChanged)
            {
                OP.UpdateWaitList();
                OpsContext.SetTablesSummariesChangedSpecific();
                OP.UpdateStatusDataSet.RaiseEvent(new UpdateStatusDataEvent(OpsContext.WorkstationID));
                OP.OpsContext.SetTablesSummariesChanged();
            }

            return CommandResult.Success;
        }
    }


    /// <summary>
    /// The close, open and reserve handlers differ only in the code passed: "C", "A" and "R".
    /// </summary>
    internal class DiningTableClose : DiningTableStateBase
    {
        protected override CommandResult RunCommand()
        {
            return TableState("C");
        }
    }
    internal class DiningTableOpen : DiningTableStateBase
    {
        protected override CommandResult RunCommand()
        {
            return TableState("A");
        }
    }
    internal class DiningTableReserve : DiningTableStateBase
    {
        protected override CommandResult RunCommand()
        {
            return TableState("R");
        }
    }

}
