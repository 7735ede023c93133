/*
 * Sets or clears the GMS alternate maximum covers on dining tables. GMSAltMaximumCovers asks the
 * user for a count from 0 to 9999, and GMSAltMaximumCoversClear passes 0. Both go through
 * SetGMSAltMaximumCovers, which takes a table number from the command text and changes that table
 * plus any selected ones. Each table whose value differs is read, posted through
 * Posting.Update.UpdateGMSAltMaxCover, and copied into its summary entry and its
 * DiningTableStatusList record. If anything changed, one refresh of the wait list and summaries
 * follows, along with a status event.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore;
using Elmetor.TotalsPosting;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.EventNotifications;

namespace Elmetor.Ops.CommandHandlers
{
    internal class GMSAltMaximumCoversBase : CommandHandlerBase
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
            // The base requires the ALTMAXCOVERS privilege; GMSAltMaximumCoversClear overrides
            // this check.
            if (!OP.OpsContext.OpsProcessor.CheckEmployeeGMSPriv(new GMSPrivileges[] { GMSPrivileges.ALTMAXCOVERS }, EAuthorizationIds.GMSAmaxCovers))
                return CommandResult.Failure;

            return CommandResult.Success;
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// A gmsAltMaxCovers value of 0 is what the clear command sends. A table qualifies by its
        /// typed number or by a prior selection, and its selection flag is cleared on every match.
        /// Tables already holding the value are skipped with no post.
        /// </summary>
        protected CommandResult SetGMSAltMaximumCovers(short gmsAltMaxCovers)
        {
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
                if (tableSummaryEntry.IsDiningTableSelected || (tableSummaryEntry.TableNumber == selectedTableNumber))
                {
                    tableSummaryEntry.IsDiningTableSelected = false;

                    if (tableSummaryEntry.GMSAltMAximumCovers != gmsAltMaxCovers)
                    {
                        DbDiningTable diningTable = DS.ReadDiningTableByNum((int)OP.CurrentWsRvcId, tableSummaryEntry.TableNumber);
                        // A missing table or a failed post returns at once. Tables handled earlier
                        // in the loop stay changed, and the refresh is skipped.
                        if (diningTable == null)
                        {
                            return new CommandResult(EErrorIds.UnableToAccessGMSFile);
                        }

                        notifySendChangeTableCovers = true;

                        CGwUpdateDiningTableGMSAltMaxCoverReqList request = new CGwUpdateDiningTableGMSAltMaxCoverReqList();
                        request.mDiningTableDbId = (int)diningTable.DiningTableID;
                        request.mDontNotify = false;
                        request.mHierStrucID = diningTable.HierStrucID;
                        request.mLastUpdateTime = System.DateTime.Now;
                        request.mGMSAltMaximumCovers = gmsAltMaxCovers;
                        request.mWorkstationDbId = OP.UwsDef.WorkstationID.Value;
                        request.mRevCtrID = OP.CurrentWsRvcId.Value;
                        CommandResult result = Elmetor.Ops.Posting.Update.UpdateGMSAltMaxCover(OP, request);
                        if (result.IsFailed)
                            return result;

                        tableSummaryEntry.GMSAltMAximumCovers = gmsAltMaxCovers;

                        if (OP.DiningTableStatusList.ContainsKey((int)diningTable.DiningTableID))
                        {
                            OpsProcessor.DiningTableStatusList[(int)diningTable.DiningTableID].mGMSAltMaximumCovers = gmsAltMaxCovers;
                        }
                    }
                }
            }

            // Unlike DiningTableDirty, this refresh ends at the status event, with no further
            // SetTablesSummariesChanged call.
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

    internal class GMSAltMaximumCoversClear : GMSAltMaximumCoversBase
    {
        #region CommandHandlerBase Methods
        /// <summary>
        /// Check to see if the command is able to run correctly
        /// </summary>
        /// <returns>CommandResult indicating the status of the command</returns>
        protected override CommandResult AllowCommand()
        {
            // Clearing needs no GMS privilege, but the inherited AllowedWithNoEmployee still
            // returns false.
            return CommandResult.Success;
        }

        /// <summary>
        /// Run the logic for the command
        /// </summary>
        /// <returns>CommandResult indicating the status of the command</returns>
        protected override CommandResult RunCommand()
        {
            return SetGMSAltMaximumCovers(0);
        }
        #endregion
    }

    internal class GMSAltMaximumCovers : GMSAltMaximumCoversBase
    {
        #region CommandHandlerBase Methods
        /// <summary>
        /// Run the logic for the command
        /// </summary>
        /// <returns>CommandResult indicating the status of the command</returns>
        protected override CommandResult RunCommand()
        {
            short covers = GetGuestCount();
            if (covers == 0)
            {
                // 0 means user cancelled the command
                return CommandResult.Cancelled;
            }

            return SetGMSAltMaximumCovers(covers);
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Clears the shared KeyboardData, then takes a number from the keyboard area or a prompt
        /// limited to 0 through 9999, so the cast to short cannot overflow. When the call returns
        /// false, covers becomes 0. A typed 0 therefore also ends as Cancelled in RunCommand, which
        /// leaves clearing to GMSAltMaximumCoversClear.
        /// </summary>
        private short GetGuestCount()
        {
            int covers = 0;
            KeyboardData.Clear();
            if (!OP.GetNumberFromKeyboardAreaOrUser(OpsText.ETitlesIds.AlternateMaximumCovers, OpsText.EPromptsIds.EnterAlternateMaximumCovers, KeyboardData, 0, 9999, out covers))
            {
                covers = 0;
            }

            return (short)covers;
        }
        #endregion
    }
}
