/*
 * Turns front-of-house requests for wait lists, reservations, table suggestions, unseating,
 * employee workload, guest lookup and display swapping into calls on the shared Update, OpsContext
 * and OpsProcessor objects. Each handler derives from CommandHandlerBase and does its work in
 * RunCommand. RunCommand first checks the runtime type of InitiatingCommand.Data. On a mismatch it
 * shows an untranslated error and returns Failure; otherwise it hands the typed payload to one
 * Update method together with OP. The wait-list and reservation state changes then reload those
 * lists in OpsContext. TableStatusUtils.RefreshTableStatus recomputes a dining table's status from
 * the open check summaries, and UnseatCheck calls it after a successful unseat.
 */
using System;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using System.Data.SqlClient;
using System.Xml.Serialization;
using Elmetor.Ops;
using Elmetor.Ops.TableManagement;
using Elmetor.GMSDataService;
using Elmetor.Ops.Posting;
using Elmetor.TableManagement;
using Elmetor.TableManagement.Common;
using Elmetor.PosCore;
using Elmetor.CommandModule.Loyalty;

namespace Elmetor.Ops.CommandHandlers
{
    class TableStatusUtils
    {
        /// <summary>
        /// Decides one status for a dining table and issues it as a single OpsCommand through
        /// OpsContext.ProcessCommand, returning that call's result. The decision combines
        /// callerRequestType with the state of every other open check on the same table. Returns
        /// Failure without issuing anything when the table cannot be read.
        /// </summary>
        public static CommandResult RefreshTableStatus(CommandHandlerBase handler, int DiningTableID, string Guid, OpsCommandType callerRequestType)
        {
            CommandResult result = CommandResult.Failure;
            // The table is looked up within the current revenue center, using a key built from the
            // numeric ID; a null read skips everything below and leaves result as Failure.
            DbDiningTable table = handler.DS.ReadDiningTableByID((int)handler.CS.RvcConfig.RevCtrID, DataStoreClient.DbKeyDiningTableId(DiningTableID));
            if (table != null)
            {
                // Each flag starts true only when the caller's own request type names it. Any
                // other caller type, such as DiningTableAvailable, leaves all four false, so the
                // status then depends entirely on the remaining checks.
                bool isTablePaid = callerRequestType == OpsCommandType.DiningTablePaid;
                bool isTablePrinted = callerRequestType == OpsCommandType.DiningTablePrinted;
                bool isTableOccupied = callerRequestType == OpsCommandType.DiningTableOccupied;
                bool isTableSeated = callerRequestType == OpsCommandType.DiningTableSeated;

                // Stays zero throughout; it is only the comparison value for the payment and
                // amount-due totals below.
                decimal totalAmount = 0;
                // Summaries are matched to the table by its ObjectNumber, not by DiningTableID.
                foreach (CheckSummaryData checkSummary in handler.OP.OpsContext.FullCheckSummaryDataList)
                {
                    if (checkSummary.TableNumber == table.ObjectNumber)
                    {
                        // The check identified by Guid is left out, so the check that triggered
                        // this refresh does not count toward the table's status.
                        if (checkSummary.Guid == Guid) { continue; }
                        // Only consider rows that represent an existing order whose close time has not been set.
                        if (checkSummary.CheckCloseTime.HasValue && checkSummary.CheckCloseTime.Value != DateTime.MinValue) { continue; }
                        // A print time of DateTime.MinValue counts as unset, the same as null. A
                        // check that has been printed marks the table printed and is not tested
                        // for seated or occupied.
                        if (checkSummary.FirstPrintTime.HasValue && checkSummary.FirstPrintTime.Value != DateTime.MinValue)
                        {
                            isTablePrinted = true; // This check has been sent to a printer or a KDS screen.
                            continue;
                        }
                        // An unprinted open check with either total non-zero makes the table
                        // occupied; only when both totals are exactly zero does it count as
                        // seated.
                        if (checkSummary.CheckSummary.mPaymentTotal != totalAmount || checkSummary.CheckSummary.mAmountDueTotal != totalAmount)
                        {
                            isTableOccupied = true;
                        }
                        else
                        {
                            isTableSeated = true;
                        }
                    }
                }

                // The flags are resolved in a fixed priority: Seated, then Occupied, Printed,
                // Paid, and finally Available. For example, one open check owing 12.50 and another
                // with both totals at zero set both Occupied and Seated, and Seated is sent. With
                // no other open checks and a caller type of DiningTablePaid, Paid is sent.
                if (isTableSeated)
                {
                    OpsCommand cmd = new OpsCommand();
                    cmd.Command = OpsCommandType.DiningTableSeated;
                    // The command identifies the table by its object number as text, not by its
                    // database ID.
                    cmd.Text = table.ObjectNumber.ToString();
                    result = handler.OP.OpsContext.ProcessCommand(cmd);
                }
                else if (isTableOccupied)
                {
                    OpsCommand cmd = new OpsCommand();
                    cmd.Command = OpsCommandType.DiningTableOccupied;
                    cmd.Text = table.ObjectNumber.ToString();
                    result = handler.OP.OpsContext.ProcessCommand(cmd);
                }
                else if (isTablePrinted)
                {
                    OpsCommand cmd = new OpsCommand();
                    cmd.Command = OpsCommandType.DiningTablePrinted;
                    cmd.Text = table.ObjectNumber.ToString();
                    result = handler.OP.OpsContext.ProcessCommand(cmd);
                }
                else if (isTablePaid)
                {
                    OpsCommand cmd = new OpsCommand();
                    cmd.Command = OpsCommandType.DiningTablePaid;
                    cmd.Text = table.ObjectNumber.ToString();
                    result = handler.OP.OpsContext.ProcessCommand(cmd);
                }
                else
                {
                    OpsCommand cmd = new OpsCommand();
                    cmd.Command = OpsCommandType.DiningTableAvailable;
                    cmd.Text = table.ObjectNumber.ToString();
                    result = handler.OP.OpsContext.ProcessCommand(cmd);
                }
            }
            return result;
        }
    }

    class WaitListDialogInput : CommandHandlerBase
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
            return CommandResult.Success;
        }

        /// <summary>
        /// A non-zero TblRequestDtlID means the request edits an existing wait-list entry, and zero
        /// means a new one is created. The wait-list context is not reloaded here, unlike in the
        /// abandon, cancel, greet and no-show handlers.
        /// </summary>
        protected override CommandResult RunCommand()
        {
            if (!(InitiatingCommand.Data is TableRequestDO))
            {
                OP.ShowErrorNoTranslation("Expected data to be TableRequestDO");
                return CommandResult.Failure;
            }

            CommandResult result;

            if (((TableRequestDO)InitiatingCommand.Data).TblRequestDtlID != 0)
            {
                GMSUpdateWaitlistRequest innerRequest = new GMSUpdateWaitlistRequest();
                innerRequest.TableRequestDO = (TableRequestDO)InitiatingCommand.Data;
                result = Update.UpdateWaitListEntry(OP, innerRequest);
            }
            else
            {
                GMSCreateWaitlistRequest innerRequest = new GMSCreateWaitlistRequest();
                innerRequest.TableRequestDO = (TableRequestDO)InitiatingCommand.Data;
                result = Update.CreateWaitListEntry(OP, innerRequest);
            }

            return result;
        }
    }

    class WaitListAbandon : CommandHandlerBase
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
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            if (!(InitiatingCommand.Data is GMSAbandonWaitlistRequest))
            {
                OP.ShowErrorNoTranslation("Expected data to be GMSAbandonWaitlistRequest");
                return CommandResult.Failure;
            }

            GMSAbandonWaitlistRequest innerRequest = (GMSAbandonWaitlistRequest)InitiatingCommand.Data;

            // Whatever the update returns, the wait list and reservation list are reloaded and the
            // reservation list is marked changed before that result is passed back.
            CommandResult result = Update.AbandonWaitListEntry(OP, innerRequest);

            // Refresh list in ops.
            this.OpsProcessor.OpsContext.RefreshWaitListContext();
            this.OpsProcessor.OpsContext.RefreshReservationListContext();
            this.OpsProcessor.OpsContext.SetReservationListDataChanged();
            return result;
        }
    }

    class WaitListCancel : CommandHandlerBase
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
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            if (!(InitiatingCommand.Data is GMSCancelWaitlistRequest))
            {
                OP.ShowErrorNoTranslation("Expected data to be GMSCancelWaitlistRequest");
                return CommandResult.Failure;
            }

            GMSCancelWaitlistRequest innerRequest = (GMSCancelWaitlistRequest)InitiatingCommand.Data;

            // The same reload sequence as for abandon follows, and it runs even when the cancel
            // fails.
            CommandResult result = Update.CancelWaitListEntry(OP, innerRequest);

            // Refresh list in ops.
            this.OpsProcessor.OpsContext.RefreshWaitListContext();
            this.OpsProcessor.OpsContext.RefreshReservationListContext();
            this.OpsProcessor.OpsContext.SetReservationListDataChanged();
            return result;
        }
    }

    class WaitListGreet : CommandHandlerBase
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
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            if (!(InitiatingCommand.Data is GMSGreetWaitlistRequest))
            {
                OP.ShowErrorNoTranslation("Expected data to be GMSGreetWaitlistRequest");
                return CommandResult.Failure;
            }

            GMSGreetWaitlistRequest innerRequest = (GMSGreetWaitlistRequest)InitiatingCommand.Data;

            // The greet result is returned only after both lists have been reloaded and the
            // changed flag has been set.
            CommandResult result = Update.GreetWaitListEntry(OP, innerRequest);

            // Refresh list in ops.
            this.OpsProcessor.OpsContext.RefreshWaitListContext();
            this.OpsProcessor.OpsContext.RefreshReservationListContext();
            this.OpsProcessor.OpsContext.SetReservationListDataChanged();
            return result;
        }
    }

    class WaitListNoShow : CommandHandlerBase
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
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            if (!(InitiatingCommand.Data is GMSNoShowWaitlistRequest))
            {
                OP.ShowErrorNoTranslation("Expected data to be GMSNoShowWaitlistRequest");
                return CommandResult.Failure;
            }

            GMSNoShowWaitlistRequest innerRequest = (GMSNoShowWaitlistRequest)InitiatingCommand.Data;

            // The no-show result is handled the same way: both lists are reloaded and the
            // reservation list is marked changed whatever the outcome.
            CommandResult result = Update.NoShowWaitListEntry(OP, innerRequest);

            // Refresh list in ops.
            this.OpsProcessor.OpsContext.RefreshWaitListContext();
            this.OpsProcessor.OpsContext.RefreshReservationListContext();
            this.OpsProcessor.OpsContext.SetReservationListDataChanged();
            return result;
        }
    }

    class ReservationListAbandon : CommandHandlerBase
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
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            if (!(InitiatingCommand.Data is GMSAbandonReservationRequest))
            {
                OP.ShowErrorNoTranslation("Expected data to be GMSAbandonReservationRequest");
                return CommandResult.Failure;
            }

            GMSAbandonReservationRequest innerRequest = (GMSAbandonReservationRequest)InitiatingCommand.Data;

            CommandResult result = Update.AbandonReservation(OP, innerRequest);

            // Refresh list in ops.
            this.OpsProcessor.OpsContext.RefreshWaitListContext();
            // The reservation abandon, approve, greet and cancel handlers reload both lists but do
            // not call SetReservationListDataChanged; among the reservation handlers, only
            // ReservationListNoShow does.
            this.OpsProcessor.OpsContext.RefreshReservationListContext();
            return result;
        }
    }

    class ReservationListApprove : CommandHandlerBase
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
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            if (!(InitiatingCommand.Data is GMSApproveReservationRequest))
            {
                OP.ShowErrorNoTranslation("Expected data to be GMSApproveReservationRequest");
                return CommandResult.Failure;
            }

            GMSApproveReservationRequest innerRequest = (GMSApproveReservationRequest)InitiatingCommand.Data;

            // The approve result is returned unchanged after the wait list and reservation list
            // are reloaded.
            CommandResult result = Update.ApproveReservation(OP, innerRequest);

            // Refresh list in ops.
            this.OpsProcessor.OpsContext.RefreshWaitListContext();
            this.OpsProcessor.OpsContext.RefreshReservationListContext();
            return result;
        }
    }

    class ReservationListGreet : CommandHandlerBase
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
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            if (!(InitiatingCommand.Data is GMSGreetReservationRequest))
            {
                OP.ShowErrorNoTranslation("Expected data to be GMSGreetReservationRequest");
                return CommandResult.Failure;
            }

            GMSGreetReservationRequest innerRequest = (GMSGreetReservationRequest)InitiatingCommand.Data;

            // As with approve, both lists are reloaded whatever the greet returns.
            CommandResult result = Update.GreetReservation(OP, innerRequest);

            // Refresh list in ops.
            this.OpsProcessor.OpsContext.RefreshWaitListContext();
            this.OpsProcessor.OpsContext.RefreshReservationListContext();
            return result;
        }
    }

    class ReservationListCancel : CommandHandlerBase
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
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            if (!(InitiatingCommand.Data is GMSCancelReservationRequest))
            {
                OP.ShowErrorNoTranslation("Expected data to be GMSCancelReservationRequest");
                return CommandResult.Failure;
            }

            GMSCancelReservationRequest innerRequest = (GMSCancelReservationRequest)InitiatingCommand.Data;

            // The cancel result is passed back after the same two reloads.
            CommandResult result = Update.CancelReservation(OP, innerRequest);

            // Refresh list in ops.
            this.OpsProcessor.OpsContext.RefreshWaitListContext();
            this.OpsProcessor.OpsContext.RefreshReservationListContext();
            return result;
        }
    }

    class ReservationListNoShow : CommandHandlerBase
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
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            if (!(InitiatingCommand.Data is GMSNoShowReservationRequest))
            {
                OP.ShowErrorNoTranslation("Expected data to be GMSNoShowReservationRequest");
                return CommandResult.Failure;
            }

            GMSNoShowReservationRequest innerRequest = (GMSNoShowReservationRequest)InitiatingCommand.Data;

            CommandResult result = Update.NoShowReservation(OP, innerRequest);

            // Refresh list in ops.
            this.OpsProcessor.OpsContext.RefreshWaitListContext();
            this.OpsProcessor.OpsContext.RefreshReservationListContext();
            // This is the only reservation handler that also marks the reservation list as changed
            // after reloading both lists.
            this.OpsProcessor.OpsContext.SetReservationListDataChanged();
            return result;
        }
    }

    class TableSuggest : CommandHandlerBase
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
            if (!(InitiatingCommand.Data is CGwGmsTableSuggestDetailReq))
            {
                OP.ShowErrorNoTranslation("Expected data to be CGwGmsTableSuggestDetailReq");
                return CommandResult.Failure;
            }

            CGwGmsTableSuggestDetailReq innerRequest
                = InitiatingCommand.Data as CGwGmsTableSuggestDetailReq;

            CommandResult result =
                Update.PostTableSuggestUpdate(OP, innerRequest);

            // A failed result is returned as it is. Any other result from PostTableSuggestUpdate
            // is replaced with a plain CommandResult.Success.
            if (result.IsFailed)
            {
                return result;
            }
            return CommandResult.Success;
        }
    }

    class ReservationListDialogInput : CommandHandlerBase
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
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            if (!(InitiatingCommand.Data is TableRequestDO))
            {
                OP.ShowErrorNoTranslation("Expected data to be TableRequestDO");
                return CommandResult.Failure;
            }

            CommandResult result;
            TableRequestDO request = (TableRequestDO)InitiatingCommand.Data;

            // A non-zero TblRequestDtlID selects a move or an update of an existing reservation;
            // zero selects creation. Between move and update, the choice is made from
            // InitiatingCommand.Text.
            if (request.TblRequestDtlID != 0)
            {
                // Update or Move
                if (InitiatingCommand.Text.Equals("checkAvailability"))
                {
                    // Reached only when Text equals "checkAvailability" exactly, compared
                    // ordinally and case-sensitively. Text must be non-null whenever the request
                    // ID is non-zero, because Equals is called on it. The move request is built
                    // field by field from the data object rather than carrying the whole object.
                    GMSMoveReservationRequest innerRequest = new GMSMoveReservationRequest();
                    innerRequest.RequestGuid = request.RecordGuidString;
                    innerRequest.Covers = request.ReservationCovCnt;
                    innerRequest.Date = request.ReservationDate;
                    innerRequest.IsUnapproved = request.IsPendingApproval;
                    // Whether offline reservations are allowed comes from the current
                    // table-management context, not from the request data.
                    innerRequest.AreOfflineReservationsAllowed = OP.OpsContext.TableManagement.AreOfflineReservationsAllowed;
                    innerRequest.CurrentRevisionNumber = request.RevisionNumber;
                    innerRequest.EmployeeID = request.EmployeeID;
                    result = Update.MoveReservation(OP, innerRequest);
                }
                else                {
                    // Any other Text value treats the request as a plain update and passes the
                    // whole data object.
                    GMSUpdateReservationRequest innerRequest = new GMSUpdateReservationRequest();
                    innerRequest.TableRequestDO = (TableRequestDO)InitiatingCommand.Data;
                    result = Update.UpdateReservation(OP, innerRequest);
                }
            }
            else
            {
                // Create
                GMSCreateReservationRequest innerRequest = new GMSCreateReservationRequest();
                // On creation the pending-approval state of the data object is copied to
                // IsUnapproved, and the offline setting is taken from the context, as in the move
                // path.
                innerRequest.TableRequestDO = (TableRequestDO)InitiatingCommand.Data;
                innerRequest.IsUnapproved = innerRequest.TableRequestDO.IsPendingApproval;
                innerRequest.AreOfflineReservationsAllowed = OP.OpsContext.TableManagement.AreOfflineReservationsAllowed;
                result = Update.CreateReservation(OP, innerRequest);
            }

            return result;
        }
    }

    class UnseatCheck : CommandHandlerBase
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
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            if (!(InitiatingCommand.Data is CGwTmsUnseatTblRequestDtl))
            {
                OP.ShowErrorNoTranslation("Expected data to be CGwTmsUnseatTblRequestDtl string");
                return CommandResult.Failure;
            }

            CGwTmsUnseatTblRequestDtl unseatMsg
                = InitiatingCommand.Data as CGwTmsUnseatTblRequestDtl;

            // A fresh wait-list request is created and only the table ID and check GUID from the
            // unseat message are filled in before it is sent.
            TableRequestDO request
                = TableManagementContext.CreateTableRequestForWaitList();
            request.DiningTableID = unseatMsg.DiningTableID;
            request.CheckGuidString = unseatMsg.CheckGuid.ToString();

            CommandResult result = Update.UnseatWaitListEntry(OP, request);
            if (result.IsFailed)
            {
                return result;
            }
            // DiningTableAvailable presets no status flag, and the unseated check's GUID is
            // skipped in the scan. For example, a table whose only check was just unseated ends up
            // Available, while a table that still has another unprinted check with zero totals
            // becomes Seated.
            return TableStatusUtils.RefreshTableStatus(this, request.DiningTableID, request.CheckGuidString, OpsCommandType.DiningTableAvailable);
        }
    }

    class UpdateEmployeeWorkload : CommandHandlerBase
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
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            if (!(InitiatingCommand.Data is CGwTmsEmployeeWorkload))
            {
                OP.ShowErrorNoTranslation("Expected data to be CGwTmsEmployeeWorkload string");
                return CommandResult.Failure;
            }

            CGwTmsEmployeeWorkload workloadMsg
                = InitiatingCommand.Data as CGwTmsEmployeeWorkload;

            // The workload message is forwarded unchanged, and the update's result is returned as
            // this handler's result.
            return Update.UpdateEmployeeWorkload(OP, workloadMsg);
        }
    }

    class CRMLookUp : CommandHandlerBase
    {
        /// <summary>
        /// The payload a caller supplies for a guest lookup. patronSearch receives the found
        /// patron's details after RunCommand finishes.
        /// </summary>
        internal class CRMLookUpData
        {
            public String moduleID = null;
            public CRMPatron patronSearch;
        }

        public class CRMPatron
        {
            private long customerID;
            private string guestName = null;
            private string phoneNumber = null;

            public long CRMCustomerID
            {
                get { return customerID; }
                set { customerID = value; }
            }
            public string GuestName
            {
                get { return guestName; }
                set { guestName = value; }
            }
            public string PhoneNumber
            {
                get { return phoneNumber; }
                set { phoneNumber = value; }
            }
            public string AccountNumber { get; set; }
        }
    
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
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            if (!(InitiatingCommand.Data is CRMLookUpData))
            {
                OP.ShowErrorNoTranslation("Expected data to be CRMLookUpData");
                return CommandResult.Failure;
            }

            CRMLookUpData wsData = InitiatingCommand.Data as CRMLookUpData;

            OpsCommand cmd = new OpsCommand();
            cmd.Command = OpsCommandType.LoyaltyFunctions;
            // The loyalty command's arguments are the RVC's loyalty module ID and the action name,
            // joined by a colon; a module ID of 3 gives "3:LookUpPatron". The caller's data object
            // travels with the command as cmd.Data.
            cmd.Arguments = String.Format("{0}:{1}", this.OpsProcessor.TransactionState.RvcParm.GMS.LoyaltyModuleID, "LookUpPatron");
            cmd.Data = wsData;
            // The loyalty handler can replace cmd.Data. After the call it is checked for a
            // LoyaltyModulePatron rather than the object that was sent.
            CommandResult result = this.OpsProcessor.ProcessCommand(cmd);
            if (result.IsSuccess)
            {
                if (cmd.Data != null)
                {
                    LoyaltyModulePatron rPatron = null;
                    rPatron = cmd.Data as LoyaltyModulePatron;

                    if (rPatron != null)
                    {
                        // The found patron's name, phone, customer ID and account number are
                        // written into the caller's own patronSearch object. patronSearch must
                        // therefore be non-null whenever a patron comes back.
                        wsData.patronSearch.GuestName = rPatron.GuestName;
                        wsData.patronSearch.PhoneNumber = rPatron.PhoneNumber;
                        wsData.patronSearch.CRMCustomerID = rPatron.CRMCustomerID;
                        wsData.patronSearch.AccountNumber = rPatron.AccountNumber;
                    }
                }
              }
            // Success is returned even when the lookup fails or finds no patron. A caller can tell
            // only from whether patronSearch was filled in.
            return CommandResult.Success;
        }
    }

    class WindowSwap : CommandHandlerBase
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
            // The handler's result is whatever starting the KDS display client UI returns.
            return this.OpsProcessor.StartKDSDisplayClientUI();
        }
    }
}
