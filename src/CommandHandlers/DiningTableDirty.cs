/*
 * Marks dining tables dirty or clean in the current workstation revenue center. DiningTableDirty
 * passes true and DiningTableClean passes false to the shared DirtyCleanTable. That method reads a
 * table number from the command text and walks every in-memory table summary, acting on the typed
 * table and on any table already selected. Each table whose state differs is read from the data
 * store, posted through Posting.Update.DiningTableDirty, and then updated in its summary entry and
 * its DiningTableStatusList record. If any table changed, the wait list and summaries are
 * refreshed and a status event is raised.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore;
using Elmetor.TotalsPosting;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.EventNotifications;

namespace Elmetor.Ops.CommandHandlers
{
    internal class DiningTableDirtyBase : CommandHandlerBase
    {
        #region CommandHandlerBase Methods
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
            // Both commands require the ALTMAXCOVERS GMS privilege, checked with the GMSAmaxCovers
            // authorization id; a false result fails the command.
            if (!OP.OpsContext.OpsProcessor.CheckEmployeeGMSPriv(new GMSPrivileges[] { GMSPrivileges.ALTMAXCOVERS }, EAuthorizationIds.GMSAmaxCovers))
                return CommandResult.Failure;

            return CommandResult.Success;
        }

        protected CommandResult DirtyCleanTable(bool dirty)
        {
            // An empty text and a text that CF.TryParse rejects both end with
            // EnterTableNumberFirst before any table is touched.
            if (string.IsNullOrEmpty(InitiatingCommand.Text))
            {
                return new CommandResult(EErrorIds.EnterTableNumberFirst);
            }
            int selectedTableNumber;
            if (!Elmetor.PosCore.Common.Classes.CF.TryParse(InitiatingCommand.Text, out selectedTableNumber))
            {
                return new CommandResult(EErrorIds.EnterTableNumberFirst);
            }

            bool notifySendChangeTableCovers = false;

            foreach (TableSummaryEntry tableSummaryEntry in OP.OpsContext.TableSummaryData.Values)
            {
                // A table qualifies by its number or by an earlier selection flag, so one command
                // can change several tables. The flag is cleared on each match, whether or not the
                // state changes.
                if (tableSummaryEntry.IsDiningTableSelected || (tableSummaryEntry.TableNumber == selectedTableNumber))
                {
                    tableSummaryEntry.IsDiningTableSelected = false;

                    // Tables already in the requested state are skipped with no read and no post.
                    if (tableSummaryEntry.IsDirty != dirty)
                    {
                        DbDiningTable diningTable = DS.ReadDiningTableByNum((int)OP.CurrentWsRvcId, tableSummaryEntry.TableNumber);
                        // Returning here, or after a failed post, leaves tables handled earlier in
                        // the loop changed and skips the refresh block below.
                        if (diningTable == null)
                        {
                            return new CommandResult(EErrorIds.UnableToAccessGMSFile);
                        }

                        notifySendChangeTableCovers = true;

                        CGwUpdateDiningTableDirtyReq request = new CGwUpdateDiningTableDirtyReq();
                        request.mDiningTableDbId = (int)diningTable.DiningTableID;
                        request.mDontNotify = false;
                        request.mHierStrucID = diningTable.HierStrucID;
                        request.mLastUpdateTime = System.DateTime.Now;
                        request.mIsDirty = dirty;
                        request.mWorkstationDbId = OP.UwsDef.WorkstationID.Value;
                        request.mRevCtrID = OP.CurrentWsRvcId.Value;
                        CommandResult result = Elmetor.Ops.Posting.Update.DiningTableDirty(OP, request);
                        if (result.IsFailed)
                            return result;

                        tableSummaryEntry.IsDirty = dirty;

                        if (OP.DiningTableStatusList.ContainsKey((int)diningTable.DiningTableID))
                        {
                            OpsProcessor.DiningTableStatusList[(int)diningTable.DiningTableID].mIsDirty = dirty;
                        }
                    }
                }
            }

            // The refresh runs once after the loop, and only when at least one table was posted.
            // The closing SetTablesSummariesChanged follows the specific change and the status
            // event.
            if (notifySendChangeTableCovers)
            {
                OP.UpdateWaitList();
                OP.OpsContext.SetTablesSummariesChangedSpecific();
                OP.UpdateStatusDataSet.RaiseEvent(new UpdateStatusDataEvent(OP.OpsContext.WorkstationID));
                OP.OpsContext.SetTablesSummariesChanged();
            }

            return CommandResult.Success;
        }
        #endregion
    }

    internal class DiningTableDirty : DiningTableDirtyBase
    {
        #region CommandHandlerBase Methods
        protected override CommandResult RunCommand()
        {
            return DirtyCleanTable(true);
        }
        #endregion
    }

    internal class DiningTableClean : DiningTableDirtyBase
    {
        #region CommandHandlerBase Methods
        protected override CommandResult RunCommand()
        {
            return DirtyCleanTable(false);
        }
        #endregion
    }
}
