/*
 * Lets an operator change the order status of delivery and takeout checks, either for the one
 * check selected in the delivery/takeout view or for a batch of selected delivery checks. The base
 * class builds a menu of allowed next statuses from the current status, the paid state and whether
 * the check is a delivery check. It then collects the extra inputs that status needs (delivery
 * employee, failure reason, delivery time, cancel confirmation) into protected fields.
 * UpdateCheckOrderStatusInformation turns those fields into posted status events, and may void or
 * transfer the check first. Each derived class sets _currentOrderStatus, the paid state and
 * _deliveryEmployeeID, runs its GetOrderStatusUpdateInformation once, and then calls the update
 * for each check it covers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Elmetor.Ops.DTO;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Text;
using Elmetor.Ops.Input;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.Posting;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Holds the inputs gathered by the prompt methods until UpdateCheckOrderStatusInformation
    /// consumes them, so the prompts must run before the update. _currentOrderStatus and
    /// _checkIsPaidInFull are not set here; derived classes set them before the menu and the update
    /// run.
    /// </summary>
    class UpdateOrderStatusBase : CommandHandlerBase
    {
        protected DTOCheck _selectedDtoCheck;
        protected bool _checkIsPaidInFull;
        /// <summary>
        /// MinValue means no delivery time was entered. UpdateStatusPickupDateTime tests for it
        /// before writing a DeliveryDateTime event.
        /// </summary>
        protected DateTime _deliveryDateTime = DateTime.MinValue;
        protected ProductionEvent _selectedOrderStatus;
        protected ProductionEvent _currentOrderStatus;
        /// <summary>
        /// A negative value means no employee was chosen in this run; derived classes start it at
        /// -1. A value of zero or more turns on the courier transfer and the employee assignment in
        /// UpdateCheckOrderStatusInformation.
        /// </summary>
        protected long _deliveryEmployeeID;
        /// <summary>
        /// Stays at its previous value unless the reason prompt returns a selection. It is copied
        /// into ReasonCodeId of every posted payload, including for statuses that never asked for a
        /// reason.
        /// </summary>
        protected int _deliveryFailureReasonCodeID;
        /// <summary>
        /// Payload serialized to XML into each posted status event. It is replaced with a fresh
        /// instance after each update, so date events written for one check do not reach the next
        /// check in a batch.
        /// </summary>
        protected OrderStatusData _orderStatusData = new OrderStatusData();

        /// <summary>
        /// The command runs without an open transaction and does not count as changing open/closed
        /// check state. AllowCommand adds no further gate.
        /// </summary>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }
        protected override bool ModifiesOpenClosedCheckState()
        {
            return false;
        }
        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        /// <summary>
        /// Starts with every status except Canceled allowed, then removes entries in two passes:
        /// one pass for all checks keyed on the current status, then one pass for delivery checks
        /// only. Canceled is added only for paid checks. The survivors go into a menu in a fixed
        /// order. Example: current Dispatched on a non-delivery check drops Dispatch and checked-in
        /// in the first switch, and the else branch drops the four delivery statuses. That leaves 1
        /// OrderReady and 2 OnRouteToOffice, plus Canceled as 3 if paid and Dispatched is not a
        /// FinishedState.
        /// </summary>
        protected CommandResult SelectOrderStatus(bool checkPaidInFull, bool isDeliveryCheck)
        {
            // Reset first so a failed or cancelled prompt leaves 0. Callers reject any value of 0
            // or less as UnknownParameter.
            _selectedOrderStatus = 0;
            bool allowOrderReady = true;
            bool allowDispatch = true;
            bool allowOnRouteToOffice = true;
            bool allowOnRouteToDelivery = true;
            bool allowDeliveryFailure = true;
            bool allowOrderFilledAndNotPaid = true;
            bool allowOrderFilledAndPaidAndNotCheckedIn = true;
            bool allowOrderFilledAndPaidAndCheckedIn = true;
            // Canceled is opt-in, unlike the other flags, and is only switched on by the paid
            // check below.
            bool allowCanceled = false;
            switch (_currentOrderStatus)
            {
                case ProductionEvent.OrderInKitchen:
                    allowOrderReady = false;
                    allowDispatch = false;
                    allowOnRouteToOffice = false;
                    allowOrderFilledAndPaidAndCheckedIn = false;
                    break;
                case ProductionEvent.OrderReady:
                    allowOrderReady = false;
                    allowOnRouteToOffice = false;
                    allowOrderFilledAndPaidAndCheckedIn = false;
                    break;
                case ProductionEvent.Dispatched:
                    allowDispatch = false;
                    allowOrderFilledAndPaidAndCheckedIn = false;
                    break;
                case ProductionEvent.OrderOnRouteToOffice:
                    allowOrderReady = false;
                    allowOnRouteToOffice = false;
                    // A check coming back to the office may be marked checked in only when it is
                    // paid in full.
                    if (!checkPaidInFull)
                    {
                        allowOrderFilledAndPaidAndCheckedIn = false;
                    }
                    break;
                case ProductionEvent.OrderCanceled:
                    allowOrderReady = false;
                    allowDispatch = false;
                    allowOnRouteToOffice = false;
                    break;
                // A check that is already checked in can still move to the delivery-side statuses
                // and to Canceled, subject to the later passes.
                case ProductionEvent.OrderFilledAndPaidAndCheckedIn:
                    allowOrderReady = false;
                    allowDispatch = false;
                    allowOnRouteToOffice = false;
                    allowOrderFilledAndPaidAndCheckedIn = false;
                    break;
                default:
                    break;
            }
            // Cancel is offered only when the check is paid in full and its current status is
            // neither finished nor already canceled.
            if (checkPaidInFull && !_currentOrderStatus.FinishedState() && _currentOrderStatus != ProductionEvent.OrderCanceled)
            {
                allowCanceled = true;
            }
            if (isDeliveryCheck)
            {
                // Any kitchen status hides the four on-the-road and filled statuses. The switch
                // below may remove more; its OrderInKitchen case clears the same four flags again.
                if (_currentOrderStatus.InTheKitchen())
                {
                    allowOnRouteToDelivery = false;
                    allowDeliveryFailure = false;
                    allowOrderFilledAndNotPaid = false;
                    allowOrderFilledAndPaidAndNotCheckedIn = false;
                }
                switch (_currentOrderStatus)
                {
                    // Once a delivery check is on the route back to the office, only pre-delivery
                    // choices and OnRouteToDelivery can remain, because all filled statuses and
                    // DeliveryFailure are hidden.
                    case ProductionEvent.OrderOnRouteToOffice:
                        allowDeliveryFailure = false;
                        allowOrderFilledAndNotPaid = false;
                        allowOrderFilledAndPaidAndNotCheckedIn = false;
                        allowOrderFilledAndPaidAndCheckedIn = false;
                        break;
                    case ProductionEvent.OnRouteToDelivery:
                        allowOrderReady = false;
                        allowDispatch = false;
                        allowOnRouteToDelivery = false;
                        allowOrderFilledAndPaidAndCheckedIn = false;
                        break;
                    // For a delivery check that is failed or filled, checked-in stays available
                    // only for paid checks, and the status it is already in is not offered again.
                    case ProductionEvent.OrderDeliveryFailure:
                        allowOrderReady = false;
                        allowDispatch = false;
                        allowOnRouteToOffice = false;
                        allowDeliveryFailure = false;
                        if (!checkPaidInFull)
                        {
                            allowOrderFilledAndPaidAndCheckedIn = false;
                        }
                        break;
                    case ProductionEvent.OrderFilledAndNotPaid:
                        allowOrderReady = false;
                        allowDispatch = false;
                        allowOnRouteToOffice = false;
                        allowOrderFilledAndNotPaid = false;
                        if (!checkPaidInFull)
                        {
                            allowOrderFilledAndPaidAndCheckedIn = false;
                        }
                        break;
                    case ProductionEvent.OrderFilledAndPaidAndNotCheckedIn:
                        allowOrderReady = false;
                        allowDispatch = false;
                        allowOnRouteToOffice = false;
                        allowOrderFilledAndPaidAndNotCheckedIn = false;
                        if (!checkPaidInFull)
                        {
                            allowOrderFilledAndPaidAndCheckedIn = false;
                        }
                        break;
                    case ProductionEvent.OrderInKitchen:
                        allowOnRouteToDelivery = false;
                        allowDeliveryFailure = false;
                        allowOrderFilledAndNotPaid = false;
                        allowOrderFilledAndPaidAndNotCheckedIn = false;
                        break;
                    case ProductionEvent.OrderCanceled:
                        allowOnRouteToDelivery = false;
                        allowDeliveryFailure = false;
                        allowOrderFilledAndNotPaid = false;
                        allowOrderFilledAndPaidAndNotCheckedIn = false;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Non-delivery checks never see any of the four delivery-only statuses.
                allowOnRouteToDelivery = false;
                allowDeliveryFailure = false;
                allowOrderFilledAndNotPaid = false;
                allowOrderFilledAndPaidAndNotCheckedIn = false;
            }
            // The title and the prompt use the same text id.
            SelectionRequest req = new SelectionRequest();
            req.Title = new TransTextString(OpsText.ETitlesIds.SelectOrderStatus, OP.Text);
            req.Prompt = new TransTextString(OpsText.ETitlesIds.SelectOrderStatus, OP.Text);
            req.ShowNumericButtons = false;
            // entryNumber advances only when an entry is added, so the visible numbers run 1, 2, 3
            // with no gaps. The long value stored with each entry is the ProductionEvent, and it
            // is read back from SelectedEntry.ID.
            int entryNumber = 1;
            if (allowOrderReady)
            {
                req.Add(entryNumber++, new TransTextString(OpsText.EOrderStatusNamesIds.OrderReady, OP.Text), (long)ProductionEvent.OrderReady);
            }
            if (allowDispatch)
            {
                req.Add(entryNumber++, new TransTextString(OpsText.EOrderStatusNamesIds.Dispatched, OP.Text), (long)ProductionEvent.Dispatched);
            }
            if (allowOnRouteToOffice)
            {
                req.Add(entryNumber++, new TransTextString(OpsText.EOrderStatusNamesIds.OrderOnRouteToOffice, OP.Text), (long)ProductionEvent.OrderOnRouteToOffice);
            }
            if (allowOnRouteToDelivery)
            {
                req.Add(entryNumber++, new TransTextString(OpsText.EOrderStatusNamesIds.OnRouteToDelivery, OP.Text), (long)ProductionEvent.OnRouteToDelivery);
            }
            if (allowDeliveryFailure)
            {
                req.Add(entryNumber++, new TransTextString(OpsText.EOrderStatusNamesIds.OrderDeliveryFailure, OP.Text), (long)ProductionEvent.OrderDeliveryFailure);
            }
            if (allowOrderFilledAndNotPaid)
            {
                req.Add(entryNumber++, new TransTextString(OpsText.EOrderStatusNamesIds.OrderFilledAndNotPaid, OP.Text), (long)ProductionEvent.OrderFilledAndNotPaid);
            }
            if (allowOrderFilledAndPaidAndNotCheckedIn)
            {
                req.Add(entryNumber++, new TransTextString(OpsText.EOrderStatusNamesIds.OrderFilledAndPaidAndNotCheckedIn, OP.Text), (long)ProductionEvent.OrderFilledAndPaidAndNotCheckedIn);
            }
            if (allowCanceled)
            {
                req.Add(entryNumber++, new TransTextString(OpsText.EOrderStatusNamesIds.OrderCanceled, OP.Text), (long)ProductionEvent.OrderCanceled);
            }
            if (allowOrderFilledAndPaidAndCheckedIn)
            {
                req.Add(entryNumber++, new TransTextString(OpsText.EOrderStatusNamesIds.OrderFilledAndPaidAndCheckedIn, OP.Text), (long)ProductionEvent.OrderFilledAndPaidAndCheckedIn);
            }
            // RunRequest returning false means the operator backed out and gives Cancelled.
            // Returning true with no entry selected is reported as UnknownParameter.
            if (OP.RunRequest(req))
            {
                if (req.SelectedEntry == null)
                {
                    return new CommandResult(OpsText.EErrorIds.UnknownParameter);
                }
                _selectedOrderStatus = (ProductionEvent)req.SelectedEntry.ID;
                return CommandResult.Success;
            }
            else
            {
                return CommandResult.Cancelled;
            }
        }
        /// <summary>
        /// The employee needs either the role privilege or a one-off override authorization;
        /// otherwise the command is cancelled. The helper then fills _deliveryEmployeeID, and its
        /// last argument lets roles with AllowAssignNonCourier pick non-courier staff. A negative
        /// id afterwards means no valid driver was chosen and gives an error naming the on-route
        /// status.
        /// </summary>
        protected CommandResult GetDeliveryEmployee()
        {
            if (!CS.EmplSession.RolePrivileges.AllowAssignDeliveryEmployee
                && !OP.CheckEmployeeTransAuth(TransactionPrivileges.DELIVERY_EMPLOYEE_OVERRIDE, OpsText.EAuthorizationIds.DeliveryEmployeeOverride))
            {
                return CommandResult.Cancelled;
            }

            DTOHelper.GetDeliveryEmployeeID(OP, out _deliveryEmployeeID, false, CS.EmplSession.RolePrivileges.AllowAssignNonCourier);

            if (_deliveryEmployeeID < 0)
            {
                return new CommandResult(OpsText.EErrorIds.InvalidDeliveryDriverEmployeeName, new TransTextString(OpsText.EOrderStatusNamesIds.OnRouteToDelivery, OP.Text));
            }
            return CommandResult.Success;
        }
        /// <summary>
        /// Builds the reason menu from the revenue center's delivery-failure descriptors. When a
        /// reason is optional, an entry 0 for no reason is added, so the menu is never empty in
        /// that case. If the operator backs out, a required reason gives
        /// MissingDeliveryFailureReason and an optional one gives Cancelled. Confirming with no
        /// selection leaves the reason field unchanged.
        /// </summary>
        protected CommandResult GetDeliveryFailureReasonCode(int rvcId, bool requireDeliveryFailureReason)
        {
            DbRevenueCenterDescriptor descriptors = DS.ReadRevenueCenterDescriptors(rvcId);
            DescriptorSelectionRequest promptReq = new DescriptorSelectionRequest(OP, descriptors.ReasonDeliveryFailure, OpsText.ETitlesIds.OrderDeliveryFailure, OpsText.EPromptsIds.NumericSelectReason);
            promptReq.ShowNumericButtons = false;
            promptReq.IsEntryRequired = requireDeliveryFailureReason;
            if (!promptReq.IsEntryRequired)
            {
                promptReq.Add(0, new TransTextString(OpsText.EPromptsIds.NumericVoidNoReason, OP.Text));
            }
            // Entries can only be empty here when a reason is required and the descriptor list
            // gave none.
            if (promptReq.Entries.Count > 0) // Note Reason Codes may not be set up in EMC
            {
                if (OP.RunRequest(promptReq))
                {
                    if (promptReq.SelectedEntry != null)
                    {
                        _deliveryFailureReasonCodeID = (int)promptReq.SelectedEntry.ID;
                    }
                }
                else
                {
                    if (requireDeliveryFailureReason)
                    {
                        return new CommandResult(OpsText.EErrorIds.MissingDeliveryFailureReason);
                    }
                    else
                    {
                        return CommandResult.Cancelled;
                    }
                }
            }
            else // Reason codes defined mandatory, but not set in EMC!
            {
                // With no configured reasons the failure is logged and shown to the operator, but
                // the method still returns Success. The status update then proceeds with the
                // reason field unchanged.
                if (requireDeliveryFailureReason)
                {
                    OpsLogger.LogAlways(string.Format("Updated Order Status to Failed Delivery. " +
                                                  "Reason codes defined mandatory, but not set in EMC."));
                    OP.OpsContext.ShowMessage(OP.GetOpsText(OpsText.EErrorIds.ConfigReasonCodeMandatoryButNotSet));
                }
            }
            return CommandResult.Success;
        }
        /// <summary>
        /// Opens a date/time picker that defaults to the quoted delivery time and caps the end at
        /// one hour after it. The accepted local value is kept in _deliveryDateTime and converted
        /// to UTC only when the payload is built.
        /// </summary>
        protected CommandResult GetDeliveryDateTime(DateTime quotedDeliveryDateTime)
        {
            DateTimeRequest dtReq = new DateTimeRequest();
            dtReq.Is24HrTimeFmt = OP.TransactionState.PropertyParm.General._24HrTimeFmt;
            dtReq.ShowAsapButton = false;
            dtReq.ShowTodayButton = false;
            dtReq.ShowTomorrowButton = false;
            dtReq.ShowNowButton = true;
            // The Now button is offered only when the current time is within one hour either side
            // of the quoted time.
            if (DateTime.Now > quotedDeliveryDateTime.AddHours(1.0)
                || DateTime.Now < quotedDeliveryDateTime.AddHours(-1.0))
            {
                dtReq.ShowNowButton = false;
            }
            // Ticks from one hour before the quoted time until now, turned into days by the chain
            // of divisions below. Example: quoted 12:00 and now 12:30 gives 1.5 hours, which is
            // 5400 seconds, then 1.5 hours, then 0.0625 days. The value is negative when now is
            // more than an hour before the quoted time.
            double daysToAutoFire = (DateTime.Now.Ticks - quotedDeliveryDateTime.AddHours(-1.0).Ticks);
            daysToAutoFire = daysToAutoFire / TimeSpan.TicksPerSecond / 60 / 60 / 24;
            dtReq.MinDaysToAutoFire = daysToAutoFire;
            dtReq.MaxEndDateTime = quotedDeliveryDateTime.AddHours(1.0);
            dtReq.Value = quotedDeliveryDateTime;
            dtReq.Title = new TransTextString(OpsText.ETitlesIds.ChangeDeliveryDateTime, OP.Text);
            dtReq.Prompt = new TransTextString(OpsText.EPromptsIds.DefineDateTime, OP.Text);
            // Only a confirmed picker changes _deliveryDateTime; backing out returns Cancelled and
            // keeps the previous value.
            if (OP.RunRequest(dtReq))
            {
                _deliveryDateTime = dtReq.Value;
            }
            else
            {
                return CommandResult.Cancelled;
            }
            return CommandResult.Success;
        }
        /// <summary>
        /// Only paid checks are asked to confirm a cancel. The second text of the question uses the
        /// refund wording when the status passed in is OrderInKitchen, and the no-refund wording
        /// otherwise. Unpaid checks pass straight through with Success.
        /// </summary>
        protected CommandResult ShowPrePaidCancellationPrompt(bool checkPaidInFull, int orderStatus)
        {
            if (checkPaidInFull)
            {
                if (!OP.AskQuestion(OpsText.EConfirmIds.CancelItemQuestion, 
                    orderStatus == (int)ProductionEvent.OrderInKitchen ? OP.Text.GetString(OpsText.EConfirmIds.MakeRefundQuestion) : OP.Text.GetString(OpsText.EConfirmIds.NoRefundQuestion)))
                {
                    return CommandResult.Cancelled;
                }
            }
            return CommandResult.Success;
        }
        /// <summary>
        /// Applies the selected status to one check in this order: void if needed, transfer to the
        /// courier, record the driver, post the events, free the driver, write the journal, refresh
        /// the view, and reset the payload. The check is passed by ref, and its summary fields are
        /// updated in place so callers can copy them back.
        /// </summary>
        protected CommandResult UpdateCheckOrderStatusInformation(ref DTOCheck selectedCheck)
        {
            bool voidRequired = false;
            ProductionEvent newOrderStatus = _selectedOrderStatus;
            // A paid autofire check being canceled is voided first through VoidClosedCheck, which
            // shares this command's state through the copy calls. A failed void returns before any
            // status is posted.
            if (_checkIsPaidInFull
                && selectedCheck.CheckSummaryData.IsAutofireCheck
                && newOrderStatus == ProductionEvent.OrderCanceled)
            {
                VoidClosedCheck void_transaction = new VoidClosedCheck();
                CopyInitialStateTo(void_transaction);
                CommandResult result = void_transaction.CommandAllowed();
                if (result.IsSuccess)
                {
                    result = void_transaction.CommandRun(selectedCheck.CheckSummaryData.Guid);
                }
                // State is copied back from the void command even when it failed, before that
                // failure is returned.
                CopyFinalStateFrom(void_transaction);
                if (result.IsFailed)
                {
                    return result;
                }
                voidRequired = true;
            }
            // Transfers only unpaid checks, only when a driver was chosen in this run and differs
            // from the check's current driver, and only when auto-transfer to the courier is not
            // disabled. A failed transfer only shows a message; the status update continues.
            if (_deliveryEmployeeID >= 0 
                && !_checkIsPaidInFull
                && selectedCheck.DeliveryEmployeeID != _deliveryEmployeeID
                && !OP.TransactionState.PropertyParm.Posting.DoNotAutoTransferToCourier)
            {
                BlockCheckTransfer transferToCourier = new BlockCheckTransfer();
                CopyInitialStateTo(transferToCourier);
                CommandResult transferResult = transferToCourier.TransferCheckQuiet(_deliveryEmployeeID,
                                                            (int)selectedCheck.CheckSummaryData.EmployeeId,
                                                            new List<CheckSummaryData>() { selectedCheck.CheckSummaryData }, true);
                if (transferResult.IsFailed)
                {
                    OP.OpsContext.ShowMessage(OP.GetOpsText(OpsText.EErrorIds.CheckNotTransferedToCourier));
                }
                CopyFinalStateFrom(transferToCourier);
            }
            // Both branches write the id into the payload, so -1 is recorded when no driver was
            // chosen. Only an id of zero or more is copied onto the check summary.
            if (_deliveryEmployeeID >= 0)
            {
                _orderStatusData.DeliveryEmployeeId = _deliveryEmployeeID;
                selectedCheck.CheckSummaryData.DeliveryEmployeeID = _deliveryEmployeeID;
            }
            else
            {
                _orderStatusData.DeliveryEmployeeId = _deliveryEmployeeID;
            }

            // Read before the summary is overwritten below, so the journal gets the real
            // before-and-after pair.
            ProductionEvent prevOrderStatus = (ProductionEvent)selectedCheck.CheckSummaryData.OrderStatusID;

            // A status of 0 or less skips posting, but the driver-availability check, the journal
            // and the view refresh below still run.
            if ((int)newOrderStatus > 0)
            {
                ProductionStatus orderStatus = new ProductionStatus(newOrderStatus);
                _orderStatusData.ReasonCodeId = _deliveryFailureReasonCodeID;
                orderStatus.CheckGuid = selectedCheck.CheckSummaryData.Guid;
                orderStatus.EmployeeId = CS.EmplSession.EmployeeId;
                orderStatus.HierStrucID = OP.DataStore.RevCtrID_To_HierStrucID(selectedCheck.CheckSummaryData.RevCtrId);
                // Must run before serialization because it fills _orderStatusData.dateEvents and
                // the local pickup times on the summary.
                UpdateStatusPickupDateTime(selectedCheck);
                orderStatus.StatusEventObject = Elmetor.PosCore.Common.Classes.Serializer.ObjectToXml(_orderStatusData);
                List<StatusEvent> StatusEventList = new List<StatusEvent>();
                StatusEventList.Add(orderStatus);

                // After a void, a second checked-in event with the same payload is posted with the
                // cancel event in one call, cancel first. The check's stored status and the
                // journal then show checked-in rather than canceled.
                if (voidRequired)
                {
                    ProductionStatus orderStatusCheckOut = new ProductionStatus(ProductionEvent.OrderFilledAndPaidAndCheckedIn);
                    orderStatusCheckOut.CheckGuid = orderStatus.CheckGuid;
                    orderStatusCheckOut.EmployeeId = orderStatus.EmployeeId;
                    orderStatusCheckOut.HierStrucID = orderStatus.HierStrucID;
                    orderStatusCheckOut.StatusEventObject = Elmetor.PosCore.Common.Classes.Serializer.ObjectToXml(_orderStatusData);
                    StatusEventList.Add(orderStatusCheckOut);
                    newOrderStatus = ProductionEvent.OrderFilledAndPaidAndCheckedIn;
                }
                Elmetor.Ops.Posting.Update.UpdateStatusEvent(OP, StatusEventList);
                selectedCheck.CheckSummaryData.OrderStatusID = (int)newOrderStatus;
                // The version stamp comes from the first event, the selected status, even when a
                // checked-in event was appended after it.
                selectedCheck.CheckSummaryData.CheckSummary.mOrderStatusVersion = orderStatus.UtcTimeStamp;
                
            }

            // Once the check ends up checked in and has a driver id of zero or more, that driver
            // is passed on for the self-availability check.
            if (selectedCheck.CheckSummaryData.OrderStatusID == (int)ProductionEvent.OrderFilledAndPaidAndCheckedIn &&
                selectedCheck.DeliveryEmployeeID >= 0)
            {
                EmployeeSelfAvailability.CheckAndMakeAvailable(selectedCheck.DeliveryEmployeeID, OP, CS.UwsDef.WorkstationID, selectedCheck.MasterCheckList);
            }

            OP.Journal.LogOrderStatusChangeJournal(prevOrderStatus, newOrderStatus);
            OP.OpsContext.UpdateCheckSummary(selectedCheck);
            // A fresh payload prevents one update's date events and ids from leaking into the next
            // check's events.
            _orderStatusData = new OrderStatusData();
            return CommandResult.Success;
        }

        /// <summary>
        /// Writes pickup or delivery timestamps into the payload, in UTC, and mirrors pickup times
        /// onto the summary in local time. Each branch replaces the list instead of appending to
        /// it. Checks that are neither takeout, curbside nor delivery get no date events here.
        /// </summary>
        protected void UpdateStatusPickupDateTime(DTOCheck selectedCheck)
        {
            DateTime now = DateTime.UtcNow;
            // Takeout and curbside checks record pickup and pickup-person arrival at the same
            // instant, and only when the new status is checked-in.
            if (selectedCheck.CheckSummaryData.IsTakeoutCheck || selectedCheck.CheckSummaryData.IsCurbsideCheck)
            {
                if (_selectedOrderStatus == ProductionEvent.OrderFilledAndPaidAndCheckedIn)
                {
                    _orderStatusData.dateEvents = new List<DateEvent> { new DateEvent(DateEventColumnName.ActualPickupDateTime, now), new DateEvent(DateEventColumnName.PickupPersonArrivalDateTime, now) };
                    selectedCheck.CheckSummaryData.ActualPickupDateTimeLocal = now.ToLocalTime();
                    selectedCheck.CheckSummaryData.PickupPersonArrivalDateTimeLocal = now.ToLocalTime();
                }
            }
            else if (selectedCheck.CheckSummaryData.IsDeliveryCheck)
            {
                // For delivery checks, an entered delivery time takes priority. Only when none was
                // entered does OnRouteToDelivery stamp pickup and arrival with the current time.
                if (_deliveryDateTime != DateTime.MinValue)
                {
                    _orderStatusData.dateEvents = new List<DateEvent> { new DateEvent(DateEventColumnName.DeliveryDateTime, _deliveryDateTime.ToUniversalTime()) };
                }
                else if (_selectedOrderStatus == ProductionEvent.OnRouteToDelivery)
                {
                    _orderStatusData.dateEvents = new List<DateEvent> { new DateEvent(DateEventColumnName.ActualPickupDateTime, now), new DateEvent(DateEventColumnName.PickupPersonArrivalDateTime, now) };
                    selectedCheck.CheckSummaryData.ActualPickupDateTimeLocal = now.ToLocalTime();
                    selectedCheck.CheckSummaryData.PickupPersonArrivalDateTimeLocal = now.ToLocalTime();
                }
            }
        }
    }

    /// <summary>
    /// Handles the single check currently selected in the delivery/takeout check view.
    /// </summary>
    class UpdateOrderStatus : UpdateOrderStatusBase
    {
        protected override CommandResult RunCommand()
        {
            // With no delivery/takeout context or no selected check the command just cancels.
            if(OP.OpsContext.DeliveryTakeoutInfo == null || OP.OpsContext.DeliveryTakeoutInfo.CheckInfoViewModel.SelectedCheck == null)
            {
                return CommandResult.Cancelled;
            }

            _selectedDtoCheck = OP.OpsContext.DeliveryTakeoutInfo.CheckInfoViewModel.SelectedCheck;
            // Paid here means only that the check is closed. The stricter test used for the menu
            // also requires a zero amount due.
            _checkIsPaidInFull = _selectedDtoCheck.CheckSummaryData.CheckCloseTime != DateTime.MinValue;
            // Starts with no driver chosen, so no transfer or assignment happens unless
            // GetDeliveryEmployee supplies one.
            _deliveryEmployeeID = -1;
            return RunOrderStatusUpdate();
        }
        private CommandResult RunOrderStatusUpdate()
        {
            CommandResult commandResult = GetOrderStatusUpdateInformation();
            if (!commandResult.IsSuccess) return commandResult;
            // Passes the field by ref so the updated summary stays on _selectedDtoCheck.
            return UpdateCheckOrderStatusInformation(ref _selectedDtoCheck);
        }
        /// <summary>
        /// Runs the menu, then prompts only for what the chosen status needs. Any failure or cancel
        /// stops the chain before anything is posted.
        /// </summary>
        private CommandResult GetOrderStatusUpdateInformation()
        {
            // Example: a closed check with 5.00 still due counts as paid for _checkIsPaidInFull
            // but not here, so the menu will not offer Canceled for it.
            bool checkPaidInFull = _selectedDtoCheck.CheckSummaryData.CheckCloseTime != DateTime.MinValue
                                    && Convert.ToDecimal(_selectedDtoCheck.CheckSummaryData.CheckSummary.mAmountDueTotal) == 0;
            bool isDeliveryCheck = _selectedDtoCheck.IsDeliveryCheck;
            _currentOrderStatus = (ProductionEvent)_selectedDtoCheck.CheckSummaryData.OrderStatusID;
            CommandResult x = SelectOrderStatus(checkPaidInFull, isDeliveryCheck);
            if (x.IsFailed || x.IsCancelled)
            {
                return x;
            }
            if ((int)_selectedOrderStatus <= 0)
            {
                return new CommandResult(OpsText.EErrorIds.UnknownParameter);
            }
            // The driver prompt appears only when the check has no driver, meaning an id of 0 or
            // less.
            if (_selectedOrderStatus == ProductionEvent.OnRouteToDelivery)
            {
                if (_selectedDtoCheck.DeliveryEmployeeID <= 0)
                {
                    x = GetDeliveryEmployee();
                    if (x.IsFailed || x.IsCancelled)
                    {
                        return x;
                    }
                }
            }
            else if (_selectedOrderStatus.NotFullyDelivered())
            {
                x = GetDeliveryFailureReasonCode(_selectedDtoCheck.CheckSummaryData.RevCtrId,
                                                    _selectedDtoCheck.CheckSummaryData.OrderMethod.RequireDeliveryFailureReason);
                if (x.IsFailed || x.IsCancelled)
                {
                    return x;
                }
            }
            // Failed and filled statuses also ask for a delivery time, based on the check's quoted
            // local delivery time. The not-checked-in status first needs a yes to a confirmation.
            if (_selectedOrderStatus == ProductionEvent.OrderDeliveryFailure
                || _selectedOrderStatus == ProductionEvent.OrderFilledAndNotPaid
                || _selectedOrderStatus == ProductionEvent.OrderFilledAndPaidAndNotCheckedIn)
            {
                if (_selectedOrderStatus == ProductionEvent.OrderFilledAndPaidAndNotCheckedIn
                    && !OP.AskQuestion(OpsText.EConfirmIds.ConfirmNotCheckedIn))
                {
                    // Declining the not-checked-in confirmation cancels the command, so no status
                    // is posted.
                    return CommandResult.Cancelled;
                }
                DateTime quotedDeliveryDateTime = (DateTime)_selectedDtoCheck.CheckSummaryData.QuotedDeliveryDateTimeLocal;
                x = GetDeliveryDateTime(quotedDeliveryDateTime);
                if (x.IsFailed || x.IsCancelled)
                {
                    return x;
                }
            }
            else if (_selectedOrderStatus == ProductionEvent.OrderCanceled)
            {
                // Passes the check's real current status, so a check still in the kitchen gets the
                // refund wording.
                x = ShowPrePaidCancellationPrompt(_checkIsPaidInFull, _selectedDtoCheck.CheckSummaryData.OrderStatusID);
                if (x.IsFailed || x.IsCancelled)
                {
                    return x;
                }
            }
            // x holds the result of the last step that ran, which is Success when the chain got
            // this far.
            return x;
        }
    }
    /// <summary>
    /// Applies one chosen status, with one set of prompted inputs, to every delivery check ticked
    /// in the dispatch list.
    /// </summary>
    class UpdateMultipleDeliveryOrderStatus : UpdateOrderStatusBase
    {
        protected override CommandResult RunCommand()
        {
            if (OP.OpsContext.DeliveryTakeoutInfo == null || OP.OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList == null)
            {
                return CommandResult.Cancelled;
            }
            if (!OP.OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList.HasDeliveryChecksSelected)
            {
                return CommandResult.Cancelled;
            }

            // All selected checks must share both status and closed state, so that a single menu
            // fits them all. The status check also stores the shared status in _currentOrderStatus
            // for SelectOrderStatus.
            if (!CheckAllSelectedChecksHaveSameOrderStatus()
                || !CheckAllSelectedChecksHaveSamePrePaidStatus())
            {
                return new CommandResult(OpsText.EErrorIds.SelectChecksWithSameStatus);
            }


            _deliveryEmployeeID = -1;
            return RunOrderStatusUpdate();
        }
        /// <summary>
        /// The first selected check defines the status and writes it into _currentOrderStatus; the
        /// loop stops at the first mismatch. Example: selected statuses Dispatched, Dispatched,
        /// OrderReady return false on the third check.
        /// </summary>
        private bool CheckAllSelectedChecksHaveSameOrderStatus()
        {
            bool isOK = true;
            bool isFirstCheckSelection = true;
            foreach (DTOCheck currentCheck in OP.OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList)
            {
                if (currentCheck.DeliveryCheckSelected)
                {
                    if (isFirstCheckSelection)
                    {
                        _currentOrderStatus = (ProductionEvent)currentCheck.CheckSummaryData.OrderStatusID;
                        isFirstCheckSelection = false;
                    }
                    else
                    {
                        if (currentCheck.CheckSummaryData.OrderStatusID != (int)_currentOrderStatus)
                        {
                            isOK = false;
                            break;
                        }
                    }
                }
            }
            return isOK;
        }
        /// <summary>
        /// Same first-one-defines pattern for the closed state, comparing each selected check's
        /// closed flag with the first one's. It returns true when nothing is selected.
        /// </summary>
        private bool CheckAllSelectedChecksHaveSamePrePaidStatus()
        {
            bool isOK = true;
            bool isFirstCheckSelection = true;
            bool paymentState = false;
            foreach (DTOCheck currentCheck in OP.OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList)
            {
                if (currentCheck.DeliveryCheckSelected)
                {
                    if (isFirstCheckSelection)
                    {
                        paymentState = currentCheck.CheckSummaryData.CheckCloseTime != DateTime.MinValue;
                        isFirstCheckSelection = false;
                    }
                    else
                    {
                        if ((currentCheck.CheckSummaryData.CheckCloseTime != DateTime.MinValue) != paymentState)
                        {
                            isOK = false;
                            break;
                        }
                    }
                }
            }
            return isOK;
        }
        /// <summary>
        /// The prompts run once; then every selected check is updated in list order with the same
        /// inputs. The loop stops at the first failed or cancelled check, and checks updated before
        /// it keep their new status. It returns the last check's result, or the prompt result when
        /// no check was processed.
        /// </summary>
        private CommandResult RunOrderStatusUpdate()
        {
            CommandResult commandResult = GetOrderStatusUpdateInformation();
            if (!commandResult.IsSuccess) return commandResult;

            for (int currentCount = 0; currentCount < OP.OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList.Count; ++currentCount)
            {
                if (OP.OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList[currentCount].DeliveryCheckSelected)
                {
                    DTOCheck selectedCheck = OP.OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList[currentCount];
                    // Set per check because the void and courier-transfer steps look at each
                    // check's own closed state.
                    _checkIsPaidInFull = selectedCheck.CheckSummaryData.CheckCloseTime != DateTime.MinValue;


                    commandResult = UpdateCheckOrderStatusInformation(ref selectedCheck);
                    if (commandResult.IsFailed || commandResult.IsCancelled)
                    {
                        break;
                    }


                    // Copies the fields the update may have changed back onto the list entry at
                    // the same index.
                    OP.OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList[currentCount].CheckSummaryData.DeliveryEmployeeID = selectedCheck.CheckSummaryData.DeliveryEmployeeID;
                    OP.OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList[currentCount].CheckSummaryData.OrderStatusID = selectedCheck.CheckSummaryData.OrderStatusID;
                    OP.OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList[currentCount].CheckSummaryData.CheckSummary.mOrderStatusVersion = selectedCheck.CheckSummaryData.CheckSummary.mOrderStatusVersion;
                    OP.OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList[currentCount].CheckSummaryData.ActualPickupDateTimeLocal = selectedCheck.CheckSummaryData.ActualPickupDateTimeLocal;
                    OP.OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList[currentCount].CheckSummaryData.PickupPersonArrivalDateTimeLocal = selectedCheck.CheckSummaryData.PickupPersonArrivalDateTimeLocal;
                }
            }
            return commandResult;
        }
        /// <summary>
        /// Always uses the delivery rules. The driver prompt appears if any selected check lacks a
        /// driver. The reason comes from the workstation's revenue center and is required if any
        /// selected check requires it. The delivery-time picker is centred on the current time.
        /// Cancellation is confirmed if any selected check is prepaid.
        /// </summary>
        private CommandResult GetOrderStatusUpdateInformation()
        {
            bool checkPaidInFull = AreAllChecksPrePaid();
            CommandResult x = SelectOrderStatus(checkPaidInFull, true);
            if (x.IsFailed || x.IsCancelled)
            {
                return x;
            }
            if ((int)_selectedOrderStatus <= 0)
            {
                return new CommandResult(OpsText.EErrorIds.UnknownParameter);
            }
            if (_selectedOrderStatus == ProductionEvent.OnRouteToDelivery)
            {
                if (OP.OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList.HasSelectedChecksWithNoDeliveryEmployee)
                {
                    x = GetDeliveryEmployee();
                    if (x.IsFailed || x.IsCancelled)
                    {
                        return x;
                    }
                }
            }
            else if (_selectedOrderStatus.NotFullyDelivered())
            {
                x = GetDeliveryFailureReasonCode((int)OP.CurrentWsRvcId,
                                                    OP.OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList.HasSelectedChecksRequiringDeliveryFailureReason);

                if (x.IsFailed || x.IsCancelled)
                {
                    return x;
                }
            }
            if (_selectedOrderStatus == ProductionEvent.OrderDeliveryFailure
                || _selectedOrderStatus == ProductionEvent.OrderFilledAndNotPaid
                || _selectedOrderStatus == ProductionEvent.OrderFilledAndPaidAndNotCheckedIn)
            {
                if (_selectedOrderStatus == ProductionEvent.OrderFilledAndPaidAndNotCheckedIn
                    && !OP.AskQuestion(OpsText.EConfirmIds.ConfirmNotCheckedIn))
                {
                    return CommandResult.Cancelled;
                }
                // With the current time as the quoted time, Now is always shown, the end is capped
                // at one hour from now, and the auto-fire minimum works out to one hour, which is
                // 1/24 of a day.
                DateTime quotedDeliveryDateTime = DateTime.Now;
                x = GetDeliveryDateTime(quotedDeliveryDateTime);
                if (x.IsFailed || x.IsCancelled)
                {
                    return x;
                }
            }
            else if (_selectedOrderStatus == ProductionEvent.OrderCanceled)
            {
                // Passes OrderPlaced rather than a check's status, so the refund wording is chosen
                // only if OrderPlaced equals OrderInKitchen.
                x = ShowPrePaidCancellationPrompt(OP.OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList.HasPrepaidSelectedChecks, (int)ProductionEvent.OrderPlaced);
                if (x.IsFailed || x.IsCancelled)
                {
                    return x;
                }
            }
            return x;
        }
        /// <summary>
        /// Returns false for an empty list and otherwise true only if every selected check is
        /// closed. Unlike the single-check test, it does not look at the amount due.
        /// </summary>
        private bool AreAllChecksPrePaid()
        {
            bool isOK = false;
            if (OP.OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList.Count > 0)
            {
                isOK = true;
                foreach (DTOCheck currentCheck in OP.OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList)
                {
                    if (currentCheck.DeliveryCheckSelected)
                    {
                        if (currentCheck.CheckSummaryData.CheckCloseTime == DateTime.MinValue)
                        {
                            isOK = false;
                            break;
                        }
                    }
                }
            }
            return isOK;
        }
    }
}
