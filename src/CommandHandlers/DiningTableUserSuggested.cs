/*
 * Marks or unmarks a dining table as the user's suggestion for the wait-list entry currently
 * selected in table management. Both handlers share a routine in the base class, which needs the
 * table-suggest privilege and parses the table number from the command text. When that table
 * exists and a wait-list entry is selected, the routine issues a TableSuggest command carrying the
 * entry's ids and wait figures plus either the table's id or 0. The wait list and table displays
 * are refreshed whenever the number matches a summary entry.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using Elmetor.TableManagement;
using Elmetor.TableManagement.Common;
using Elmetor.PosCore.EventNotifications;
using Elmetor.Ops;
using Elmetor.PosCore.Common.Classes;
using MessageType = Elmetor.PosCore.Text.MessageType;
using MessageLevel = Elmetor.PosCore.Text.MessageLevel;
using SelectionRequest = Elmetor.Ops.Input.SelectionRequest;
using NumericRequest = Elmetor.Ops.Input.NumericRequest;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.TotalsPosting;
using Elmetor.Ops.Input;

namespace Elmetor.Ops.CommandHandlers
{
    internal class DiningTableUserSuggestedBase : CommandHandlerBase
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
                Elmetor.PosCore.DataStore.GMSPrivileges.GMS_TABLE_SUGGEST
            }, EAuthorizationIds.DINING_SUGGEST))
            {
                return CommandResult.Failure;
            }
            return CommandResult.Success;
        }

        protected CommandResult UserSuggestedTable(bool suggested)
        {
            // Null, empty or non-integer command text fails with INVALID_VALUE before anything
            // else happens.
            if (InitiatingCommand.Text == null || InitiatingCommand.Text.Length == 0)
            {
                return new CommandResult(EErrorIds.INVALID_VALUE);
            }

            int tableNumber;
            if (!CF.TryParse(InitiatingCommand.Text, out tableNumber))
            {
                return new CommandResult(EErrorIds.INVALID_VALUE);
            }

            var tableFound = false;
            foreach (TableSummaryEntry tableSummaryEntry in OpsContext.TableSummaryData.Values)
            {
                // Only the table with the parsed number matches; selection flags play no part
                // here, unlike in the state and section handlers.
                if (tableSummaryEntry.TableNumber == tableNumber)
                {
                    // A summary entry with no database record returns TABLENOTFOUND and skips the
                    // refresh.
                    if (DS.ReadDiningTableByNum((int)OP.CurrentWsRvcId, tableSummaryEntry.TableNumber) == null)
                    {
                        return new CommandResult(EErrorIds.TABLENOTFOUND);
                    }
                    tableFound = true;
                    // With no wait-list entry selected, nothing is sent, but tableFound is already
                    // set, so the refresh still runs.
                    TableRequestDO selectedWaitListEntry = OpsContext.TableManagement.GetSelectedWaitListEntry();
                    if (selectedWaitListEntry != null)
                    {
                        // The summary entry currently linked to the wait-list entry is flagged as
                        // changed; only the first match is flagged.
                        foreach (TableSummaryEntry linkedTableEntry in OpsContext.TableSummaryData.Values)
                        {
                            if (linkedTableEntry.DiningTableID == selectedWaitListEntry.DiningTableID)
                            {
                                linkedTableEntry.DataChanged = true;
                                break;
                            }
                        }
                        // Sends only when the flag or the linked table differs. Suggesting table 7
                        // for an entry already suggested on table 7 sends nothing, while
                        // unsuggesting an entry linked to another table still sends.
                        if (selectedWaitListEntry.UserTblSuggest != suggested ||
                            (selectedWaitListEntry.DiningTableID != tableSummaryEntry.DiningTableID))
                        {
                            CGwGmsTableSuggestDetailReq data = new CGwGmsTableSuggestDetailReq
                            {
                                TblRequestDtlID = selectedWaitListEntry.TblRequestDtlID,
                                RecordGuidString = selectedWaitListEntry.RecordGuidString
                            };
                            if (suggested)
                            {
                                data.DiningTableID = tableSummaryEntry.DiningTableID;
                            }
                            else
                            {
                                // Unsuggesting sends table id 0 rather than the chosen table's id.
                                data.DiningTableID = 0;
                            }
                            data.UserTblSuggest = suggested;
                            // The suggest position is reset to 0, and the wait quote and estimated
                            // wait are copied unchanged from the entry.
                            data.SuggestPosition = 0;
                            data.WaitQuote = selectedWaitListEntry.WaitQuote;
                            data.EstimatedWait = selectedWaitListEntry.EstimatedWait;
                            OpsCommand command = new OpsCommand
                            {
                                Command = OpsCommandType.TableSuggest,
                                Data = data
                            };
                            // The request is dispatched as a separate TableSuggest command through
                            // the context instead of being posted here.
                            OpsContext.ProcessCommand(command);
                        }
                    }
                }
            }

            // Refreshes the wait list and table summaries and raises a status-data event when the
            // parsed number matched a summary entry.
            if (tableFound)
            {
                OP.UpdateWaitList();
                OpsContext.SetTablesSummariesChangedSpecific();
                OP.UpdateStatusDataSet.RaiseEvent(new UpdateStatusDataEvent(OpsContext.WorkstationID));
            }
            return CommandResult.Success;
        }


    }

    internal class DiningTableUserSuggested : DiningTableUserSuggestedBase
    {
        protected override CommandResult RunCommand()
        {
            return UserSuggestedTable(true);
        }
    }
    internal class DiningTableUserUnsuggested : DiningTableUserSuggestedBase
    {
        protected override CommandResult RunCommand()
        {
            return UserSuggestedTable(false);
        }
    }
}
