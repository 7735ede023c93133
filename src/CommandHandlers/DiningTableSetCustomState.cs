/*
 * Publishes dining table custom states from a command's UpdateTableCustomStateData and can refresh
 * the workstation's table status afterwards. The set handler sends one priority and state pair for
 * the matching table unless that pair is already present. The clear handler sends every non-empty
 * state of the matching table back with empty text. Both build a
 * CGwUpdateDiningTableCustomStateReq from the table record read for the current revenue center and
 * pass it, with the post and reload flags, to Update.DiningTableCustomState. The base handlers
 * turn both flags on, and the PostOnly and ReloadOnly subclasses each turn one on.
 */
using System;
using Elmetor.PosCore.Common;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.EventNotifications;
using Elmetor.Ops.Communications;
using Elmetor.TotalsPosting;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.Posting;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Runs without an employee or open transaction, and AllowCommand applies no state checks.
    /// </summary>
    class DiningTableSetCustomState : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            return UpdateCustomState(true, true);
        }

        /// <summary>
        /// post decides whether requests are built and sent, and reload decides whether the status
        /// refresh at the end runs. With post false the command data is never inspected, so the
        /// reload-only path needs no UpdateTableCustomStateData.
        /// </summary>
        protected CommandResult UpdateCustomState(bool post, bool reload)
        {
            bool bDataChanged = false;
            if(post)
            {
                if (!(InitiatingCommand.Data is UpdateTableCustomStateData))
                {
                    OP.ShowErrorNoTranslation("Expected data to be UpdateTableCustomStateData");
                    return CommandResult.Failure;
                }
                UpdateTableCustomStateData data = InitiatingCommand.Data as UpdateTableCustomStateData;
                // Every summary entry with the requested table number is processed, because the
                // loop does not stop at the first match.
                foreach (TableSummaryEntry te in OP.OpsContext.TableSummaryData.Values)
                {
                    if (data.TableNumber == te.TableNumber)
                    {
                        bool newCustomStateValue = true;
                        // Skips the request when an existing state already has the same priority
                        // and text. For example, an entry holding priority 2 "Dessert" ignores a
                        // repeat of priority 2 "Dessert", but priority 3 "Dessert" is sent.
                        for (int i = 0; i < te.CustomStates.Length; i++)
                        {
                            if (te.CustomStates[i].mPriority == data.Priority
                                && te.CustomStates[i].mCustomState == data.CustomState)
                            {// GUI is republishing an unchanged customstate
                                newCustomStateValue = false;
                                break;
                            }
                        }
                        if (newCustomStateValue)
                        {
                            // The request's table database id and hierarchy id come from this
                            // record, and a missing record stops the command before anything is
                            // posted for this entry.
                            DbDiningTable table = DS.ReadDiningTableByNum((int)OP.CurrentWsRvcId, te.TableNumber);
                            if (table == null)
                            {
                                OP.ShowErrorNoTranslation("unable to read table");
                                return CommandResult.Failure;
                            }

                            CGwUpdateDiningTableCustomStateReq UpdatecustomStateReq = new CGwUpdateDiningTableCustomStateReq();
                            UpdatecustomStateReq.mDiningTableDbId = (int)table.DiningTableID;
                            UpdatecustomStateReq.mDontNotify = false;
                            UpdatecustomStateReq.mHierStrucID = (long)table.HierStrucID;
                            UpdatecustomStateReq.mLastUpdateTime = DateTime.Now;
                            // The request carries only the one requested state, and a null
                            // CustomState is sent as an empty string.
                            UpdatecustomStateReq.numCustomStates = 1;
                            UpdatecustomStateReq.mCustomStates = new CGwCustomState[1];
                            UpdatecustomStateReq.mCustomStates[0] = new CGwCustomState();
                            UpdatecustomStateReq.mCustomStates[0].mPriority = data.Priority;
                            UpdatecustomStateReq.mCustomStates[0].mCustomState = data.CustomState == null ? "" : data.CustomState;
                            UpdatecustomStateReq.mWorkstationDbId = OP.UwsDef.WorkstationID.Value;
                            UpdatecustomStateReq.mRevCtrID = OP.CurrentWsRvcId.Value;

                            // A failed posting returns at once, so the status refresh at the end
                            // does not run.
                            CommandResult result = Elmetor.Ops.Posting.Update.DiningTableCustomState(OP, UpdatecustomStateReq, post, reload);
                            if (result.IsFailed)
                                return result;
                            // The refresh is recorded only when reload is on, so a post-only run
                            // never refreshes here.
                            if (reload)
                                bDataChanged = true;
                        }
                    }
                }
            }
            // Refreshes when something was posted with reload on, and always on the reload-only
            // path (post false, reload true).
            if (bDataChanged || (!post && reload))
            {
                OP.UpdateDiningTableStatus();
                OP.UpdateStatusDataSet.RaiseEvent(new UpdateStatusDataEvent((long)OP.OpsContext.WorkstationID));
            }
            return CommandResult.Success;
        }
    }

    /// <summary>
    /// Posts the state without the status refresh.
    /// </summary>
    class DiningTableSetCustomStatePostOnly : DiningTableSetCustomState
    {
        protected override CommandResult RunCommand()
        {
            return UpdateCustomState(true, false);
        }
    }

    /// <summary>
    /// Only refreshes table status from current data and posts nothing.
    /// </summary>
    class DiningTableSetCustomStateReloadOnly : DiningTableSetCustomState
    {
        protected override CommandResult RunCommand()
        {
            return UpdateCustomState(false, true);
        }
    }

    class DiningTableClearCustomStates : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            return ClearCustomStates(true, true);
        }

        /// <summary>
        /// Unlike the set path, the data type and table match are checked whatever post is. The
        /// built request is handed to Update.DiningTableCustomState with post passed through.
        /// </summary>
        protected CommandResult ClearCustomStates(bool post, bool reload)
        {
            bool bDataChanged = false;
            if (!(InitiatingCommand.Data is UpdateTableCustomStateData))
            {
                OP.ShowErrorNoTranslation("Expected data to be UpdateTableCustomStateData");
                return CommandResult.Failure;
            }
            UpdateTableCustomStateData data = InitiatingCommand.Data as UpdateTableCustomStateData;
            foreach (TableSummaryEntry te in OP.OpsContext.TableSummaryData.Values)
            {
                if (data.TableNumber == te.TableNumber)
                {
                    // Counts states with non-empty text, and an entry with none gets no request.
                    short count = 0;
                    for (int i = 0; i < te.CustomStates.Length; i++)
                    {
                        if (te.CustomStates[i].mCustomState != "")
                        {
                            count++;
                        }
                    }
                    if (count > 0)
                    {
                        // we have custom states.  Format a publish CQ that will clear all custom states of a TableSummaryEntry. 
                        DbDiningTable table = DS.ReadDiningTableByNum((int)OP.CurrentWsRvcId, te.TableNumber);
                        if (table == null)
                        {
                            OP.ShowErrorNoTranslation("unable to read table");
                            return CommandResult.Failure;
                        }

                        CGwUpdateDiningTableCustomStateReq UpdatecustomStateReq = new CGwUpdateDiningTableCustomStateReq();
                        UpdatecustomStateReq.mDiningTableDbId = (int)table.DiningTableID;
                        UpdatecustomStateReq.mDontNotify = false;
                        UpdatecustomStateReq.mHierStrucID = (long)table.HierStrucID;
                        UpdatecustomStateReq.mLastUpdateTime = DateTime.Now;
                        // numCustomStates takes count before the fill loop below decrements it to
                        // zero.
                        UpdatecustomStateReq.numCustomStates = count;
                        UpdatecustomStateReq.mCustomStates = new CGwCustomState[count];
                        // Fills the array from its end. With states "A" (priority 1), "" (priority
                        // 2) and "B" (priority 3), count is 2: "A" lands at index 1 and "B" at
                        // index 0, each with empty text and its original priority. The count > 0
                        // test keeps the index from going below zero.
                        for (int i = 0; i < te.CustomStates.Length; i++)
                        {
                            if (te.CustomStates[i].mCustomState != "" && count > 0)
                            {
                                UpdatecustomStateReq.mCustomStates[--count] = new CGwCustomState();
                                UpdatecustomStateReq.mCustomStates[count].mPriority = te.CustomStates[i].mPriority;
                                UpdatecustomStateReq.mCustomStates[count].mCustomState = "";
                            }
                        }
                        UpdatecustomStateReq.mWorkstationDbId = OP.UwsDef.WorkstationID.Value;
                        UpdatecustomStateReq.mRevCtrID = OP.CurrentWsRvcId.Value;

                        CommandResult result = Elmetor.Ops.Posting.Update.DiningTableCustomState(OP, UpdatecustomStateReq, post, reload);
                        if (result.IsFailed)
                            return result;
                        if (reload)
                            bDataChanged = true;
                    }
                }
            }
            if (bDataChanged || (!post && reload))
            {
                OP.UpdateDiningTableStatus();
                OP.UpdateStatusDataSet.RaiseEvent(new UpdateStatusDataEvent((long)OP.OpsContext.WorkstationID));
            }
            return CommandResult.Success;
        }
    }

    /// <summary>
    /// Sends the clearing request without refreshing table status.
    /// </summary>
    class DiningTableClearCustomStatePostOnly : DiningTableClearCustomStates
    {
        protected override CommandResult RunCommand()
        {
            return ClearCustomStates(true, false);
        }
    }

    /// <summary>
    /// Passes post false, so the clearing request still goes to Update.DiningTableCustomState with
    /// posting off and reload on, and the status refresh at the end always runs.
    /// </summary>
    class DiningTableClearCustomStateReloadOnly : DiningTableClearCustomStates
    {
        protected override CommandResult RunCommand()
        {
            return ClearCustomStates(false, true);
        }
    }
}
