/*
 * Applies a guest service status to one dining table and requires the TABLE_GUEST_SVC GMS
 * privilege. RunCommand expects DiningTableStatusData on the command and reads the table by number
 * in the current workstation revenue center. It then posts the status set number and index along
 * with the employee, workstation and time of the change. After a successful post it copies the
 * status into each matching in-memory summary entry and its DiningTableStatusList record, then
 * marks the summaries changed and raises a status event.
 */
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.TotalsPosting;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.EventNotifications;

namespace Elmetor.Ops.CommandHandlers
{
    internal class DiningTableStatus : CommandHandlerBase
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
            if (!OP.OpsContext.OpsProcessor.CheckEmployeeGMSPriv(new GMSPrivileges[] { GMSPrivileges.TABLE_GUEST_SVC }, EAuthorizationIds.GuestServicePriv))
                return CommandResult.Failure;

            return CommandResult.Success;
        }

        /// <summary>
        /// Run the logic for the command
        /// </summary>
        /// <returns>CommandResult indicating the status of the command</returns>
        protected override CommandResult RunCommand()
        {
            // Wrong or missing data fails with an untranslated error before any read; the is-test
            // also rejects null.
            if (!(InitiatingCommand.Data is DiningTableStatusData))
            {
                OP.ShowErrorNoTranslation("Expected data to be DiningTableStatusData");
                return CommandResult.Failure;
            }

            DiningTableStatusData diningTableStatusData = InitiatingCommand.Data as DiningTableStatusData;
            DbDiningTable diningTable = DS.ReadDiningTableByNum((int)OP.CurrentWsRvcId, diningTableStatusData.TableNumber);

            if (diningTable == null)
            {
                OP.ShowErrorNoTranslation("unable to read table");
                return CommandResult.Failure;
            }

            CGwUpdateDiningTableStatusReq request = new CGwUpdateDiningTableStatusReq();
            request.mDiningTableDbId = diningTable.DiningTableID.Value;
            request.mHierStrucID = diningTable.HierStrucID;
            request.mStatusDefSetNumber = diningTableStatusData.StatusDefSetNumber;
            request.mStatusDefIndex = diningTableStatusData.StatusDefIndex;
            request.mLastUpdateWorkstationID = OP.UwsDef.WorkstationID.Value;
            request.mLastUpdateEmployeeID = OP.EmplSession.Employee.EmployeeID.Value;
            request.mLastUpdateTime = System.DateTime.Now;
            request.mRevCtrID = OP.CurrentWsRvcId.Value;

            // On failure the result is returned unchanged and no in-memory state is touched.
            CommandResult result = Elmetor.Ops.Posting.Update.UpdateDiningTableStatus(OP, request);
            if (result.IsFailed)
                return result;

            //Update in-memory TableSummaryData
            foreach (TableSummaryEntry tableSummaryEntry in OP.OpsContext.TableSummaryData.Values)
            {
                // Entries are matched by table number only, not by the selection flag that the
                // dirty and covers commands use, so only the named table changes.
                if (tableSummaryEntry.TableNumber == diningTableStatusData.TableNumber)
                {
                    tableSummaryEntry.StatusDefSetNumber = diningTableStatusData.StatusDefSetNumber;
                    tableSummaryEntry.StatusDefIndex = diningTableStatusData.StatusDefIndex;

                    if (OP.DiningTableStatusList.ContainsKey(tableSummaryEntry.DiningTableID))
                    {
                        CGwDiningTableStatus diningTableStatus = OpsProcessor.DiningTableStatusList[tableSummaryEntry.DiningTableID];
                        diningTableStatus.mStatusDefSetNumber = diningTableStatusData.StatusDefSetNumber;
                        diningTableStatus.mStatusDefIndex = diningTableStatusData.StatusDefIndex;

                        bool notifySendSummariesChanged = false;
                        // The updated entry is passed to UpdateOneTableStatus. The ref flag it may
                        // set is local to this block, and the notification below runs in every
                        // successful case.
                        OP.OpsContext.UpdateOneTableStatus(tableSummaryEntry, ref notifySendSummariesChanged);
                    }
                }
            }

            // Unlike the dirty and covers commands, no wait list update is made here.
            OP.OpsContext.SetTablesSummariesChangedSpecific();
            OP.UpdateStatusDataSet.RaiseEvent(new UpdateStatusDataEvent(OP.OpsContext.WorkstationID));

            return CommandResult.Success;
        }
        #endregion
    }
}
