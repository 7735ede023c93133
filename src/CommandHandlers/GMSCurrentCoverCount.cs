/*
 * Sets the current cover count on dining tables. RunCommand converts the command data to an
 * integer. SetGMSCurrentCoverCount applies that count to the table named in the command text and
 * to any selected table. Each table is posted through Posting.Update.UpdateCurrentCoverCount, and
 * the count is copied to its summary entry and DiningTableStatusList record. The command runs with
 * or without an employee or a transaction and checks no privilege.
 */
using System;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore;
using Elmetor.TotalsPosting;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.EventNotifications;

namespace Elmetor.Ops.CommandHandlers
{
    internal class GMSCurrentCoverCount : CommandHandlerBase
    {
        #region CommandHandlerBase Methods
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        /// <summary>
        /// Check to see if the command is able to run correctly
        /// </summary>
        /// <returns>CommandResult indicating the status of the command</returns>
        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        /// <summary>
        /// Run the logic for the command
        /// </summary>
        /// <returns>CommandResult indicating the status of the command</returns>
        protected override CommandResult RunCommand()
        {
            int currentCoverCount = 0;
            try
            {
                // Any conversion failure, such as data that is not numeric, ends with
                // CurrentCoverCountRequiresANumericValue; data "6" converts to 6.
                currentCoverCount = Convert.ToInt32(InitiatingCommand.Data);
            }
            catch (Exception)
            {
                return new CommandResult(EErrorIds.CurrentCoverCountRequiresANumericValue);
            }
            
            return SetGMSCurrentCoverCount(currentCoverCount);
        }

        protected CommandResult SetGMSCurrentCoverCount(int currentCoverCount)
        {
            // The table number checks match the other table commands: empty or unparsable text
            // ends with EnterTableNumberFirst.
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
                // Unlike the dirty and alternate covers commands, every matching table is posted
                // even when its count already equals the new one. notifySendChangeTableCovers is
                // therefore true whenever at least one table matched.
                if (tableSummaryEntry.IsDiningTableSelected || (tableSummaryEntry.TableNumber == selectedTableNumber))
                {
                    tableSummaryEntry.IsDiningTableSelected = false;

                    DbDiningTable diningTable = DS.ReadDiningTableByNum((int)OP.CurrentWsRvcId, tableSummaryEntry.TableNumber);
                    // A missing table or a failed post returns at once. Tables handled earlier in
                    // the loop keep their new count, and the refresh is skipped.
                    if (diningTable == null)
                    {
                        return new CommandResult(EErrorIds.UnableToAccessGMSFile);
                    }

                    notifySendChangeTableCovers = true;

                    CGwUpdateDiningTableGMSCurrentCoverCountReqList request = new CGwUpdateDiningTableGMSCurrentCoverCountReqList();
                    request.mDiningTableDbId = (int)diningTable.DiningTableID;
                    request.mDontNotify = false;
                    request.mHierStrucID = diningTable.HierStrucID;
                    request.mLastUpdateTime = System.DateTime.Now;
                    request.mGMSCurrentCoverCount = currentCoverCount;
                    request.mWorkstationDbId = OP.UwsDef.WorkstationID.Value;
                    request.mRevCtrID = OP.CurrentWsRvcId.Value;
                    CommandResult result = Elmetor.Ops.Posting.Update.UpdateCurrentCoverCount(OP, request);
                    if (result.IsFailed)
                        return result;

                    // CoverCount on the entry and mCurrentCoverCount on the status record take the
                    // new value only after the post succeeds.
                    tableSummaryEntry.CoverCount = currentCoverCount;

                    if (OP.DiningTableStatusList.ContainsKey((int)diningTable.DiningTableID))
                    {
                        OpsProcessor.DiningTableStatusList[(int)diningTable.DiningTableID].mCurrentCoverCount = currentCoverCount;
                        // Reloads the table onto the current guest check when the check is open at
                        // this table (SetDiningTable takes the table's number).
                        if (CS.GuestCheck.CheckTransactionIsActive && CS.GuestCheck.DiningTableNum == tableSummaryEntry.TableNumber)
                            CS.GuestCheck.SetDiningTable(DS, OP.CurrentWsRvcId, tableSummaryEntry.TableNumber, OP.CurrentLangId);
                    }
                }
            }

            // One wait list update, summaries change and status event follow the loop.
            if (notifySendChangeTableCovers)
            {
                OP.UpdateWaitList();
                OP.OpsContext.SetTablesSummariesChangedSpecific();
                OP.UpdateStatusDataSet.RaiseEvent(new UpdateStatusDataEvent(OP.OpsContext.WorkstationID));
            }

            return CommandResult.Success;
        }
        #endregion
    }
}
