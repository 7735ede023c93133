/*
 * Lets a user pick a delivery employee for one selected delivery check, or for every check ticked
 * in the dispatch list, and then records that choice. Both commands follow the same order on the
 * shared base. GetDeliveryEmployeeFromUser checks authorization and stores the choice in
 * m_DeliveryEmployeeId. UpdateDeliveryEmployeeInformation then runs once per target check and
 * reads that field: it may hand an open check to the chosen employee, posts a status event
 * carrying the new id, and updates the cached check summary.
 */
using Elmetor.Ops.DTO;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using System;
using System.Collections.Generic;

namespace Elmetor.Ops.CommandHandlers
{
    internal class AssignDeliveryEmployeeBase : CommandHandlerBase
    {
        protected bool m_ModifiesOpenClosedCheck = false;
        protected bool m_ShowRemoveOption = false;
        /// <summary>
        /// Stays -1 until GetDeliveryEmployeeFromUser overwrites it through its out parameter; a
        /// negative value makes UpdateDeliveryEmployeeInformation skip every step and still return
        /// Success.
        /// </summary>
        protected long m_DeliveryEmployeeId = -1;

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Cancelled;
        }

        protected override bool AllowedInVoidMode()
        {
            return true;
        }

        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override bool ModifiesOpenClosedCheckState()
        {
            return m_ModifiesOpenClosedCheck;
        }

        protected CommandResult GetDeliveryEmployeeFromUser()
        {
            // The user needs the role privilege or, failing that, an authorization for the
            // transaction privilege; without either the command ends as Cancelled before any
            // picker is shown.
            if (!CS.EmplSession.RolePrivileges.AllowAssignDeliveryEmployee &&
                !(OP.CheckEmployeeTransAuth(TransactionPrivileges.ManualTransNum, EAuthorizationIds.AssignDeliveryEmployee)))
            {
                return CommandResult.Cancelled;
            }

            // The chosen id is written to m_DeliveryEmployeeId, and the remove-option flag and
            // whether non-courier employees may be picked are passed on to the picker.
            return DTOHelper.GetDeliveryEmployeeID(OP, out m_DeliveryEmployeeId, m_ShowRemoveOption, CS.EmplSession.RolePrivileges.AllowAssignNonCourier);
        }

        protected CommandResult UpdateDeliveryEmployeeInformation(ref DTOCheck selectedCheck)
        {
            // checkIsClosed is false only when the close time is exactly DateTime.MinValue; a null
            // close time or any other date makes it true and skips the transfer below.
            bool checkIsClosed = selectedCheck.CheckSummaryData.CheckCloseTime == null ||
                                 selectedCheck.CheckSummaryData.CheckCloseTime != DateTime.MinValue;

            if (m_DeliveryEmployeeId >= 0)
            {
                ProductionStatus status = new ProductionStatus(ProductionEvent.DeliveryEmployeeAssigned);
                OrderStatusData orderStatus = new OrderStatusData();
                orderStatus.DeliveryEmployeeId = m_DeliveryEmployeeId;

                if (!checkIsClosed &&
                    m_DeliveryEmployeeId >= 0 &&
                    !OP.TransactionState.PropertyParm.Posting.DoNotAutoTransferToCourier)
                {
                    // An id of 0 sends the check to the employee signed in on this session, not to
                    // employee 0; a positive id sends it to that employee, so id 0 with session
                    // employee 42 transfers to 42.
                    long toEmployeeID = m_DeliveryEmployeeId == 0 ? OP.TransactionState.EmployeeSession.EmployeeId : m_DeliveryEmployeeId;

                    BlockCheckTransfer checkTransfer = new BlockCheckTransfer();
                    // The transfer runs as a nested handler: it receives this handler's state
                    // before the call and hands its state back afterwards, and the copy back
                    // happens whether or not the transfer failed.
                    CopyInitialStateTo(checkTransfer);
                    if (checkTransfer.TransferCheckQuiet(toEmployeeID,
                                                         selectedCheck.CheckSummaryData.EmployeeId,
                                                         new List<CheckSummaryData>() { selectedCheck.CheckSummaryData },
                                                         true).IsFailed)
                    {
                        // A failed transfer only shows an error message; the status event and
                        // summary update below still run.
                        OP.OpsContext.ShowMessage(OP.GetOpsText(EErrorIds.CheckXferFailedCode));
                    }
                    CopyFinalStateFrom(checkTransfer);
                }

                status.CheckGuid = selectedCheck.CheckSummaryData.Guid;
                status.EmployeeId = CS.EmplSession.EmployeeId;
                status.HierStrucID = OP.DataStore.RevCtrID_To_HierStrucID(selectedCheck.CheckSummaryData.RevCtrId);
                // The assignment travels as XML-serialized OrderStatusData inside a
                // DeliveryEmployeeAssigned event, stamped with the acting employee and the
                // hierarchy id of the check's revenue center.
                status.StatusEventObject = Serializer.ObjectToXml(orderStatus);

                Posting.Update.UpdateStatusEvent(OP, new List<StatusEvent>() { status });

                // The summary stores the chosen id as is, including 0, and is updated only after
                // the status event has been posted.
                selectedCheck.CheckSummaryData.DeliveryEmployeeID = m_DeliveryEmployeeId;
                OP.OpsContext.UpdateCheckSummary(selectedCheck);
            }

            return CommandResult.Success;
        }
    }

    internal class AssignDeliveryEmployee : AssignDeliveryEmployeeBase
    {
        protected override CommandResult RunCommand()
        {
            // validate check state
            if (OP.OpsContext.DeliveryTakeoutInfo == null ||
                OP.OpsContext.DeliveryTakeoutInfo.CheckInfoViewModel.SelectedCheck == null)
            {
                return new CommandResult(EErrorIds.NoSelectedCheck);
            }
            if (!OP.OpsContext.DeliveryTakeoutInfo.CheckInfoViewModel.SelectedCheck.IsDeliveryCheck)
            {
                return new CommandResult(EErrorIds.NotDeliveryCheckError);
            }
            // The remove option is offered only when a delivery employee is already set and the
            // order status id is below 60.
            m_ShowRemoveOption = OP.OpsContext.DeliveryTakeoutInfo.CheckInfoViewModel.SelectedCheck.DeliveryEmployeeID > 0 &&
                                OP.OpsContext.DeliveryTakeoutInfo.CheckInfoViewModel.SelectedCheck.CheckSummaryData.OrderStatusID < 60;

            CommandResult cmdResult = GetDeliveryEmployeeFromUser();
            if (cmdResult.IsFailed || cmdResult.IsCancelled)
            {
                return cmdResult;
            }

            DTOCheck selectedCheck = OP.OpsContext.DeliveryTakeoutInfo.CheckInfoViewModel.SelectedCheck;
            if (selectedCheck != null)
            {
                cmdResult = UpdateDeliveryEmployeeInformation(ref selectedCheck);
                if (cmdResult.IsFailed || cmdResult.IsCancelled)
                {
                    return cmdResult;
                }
            }

            return CommandResult.Success;
        }
    }

    /// <summary>
    /// Assign multiple dispatch checks to single driver
    /// </summary>
    internal class AssignMultipleDeliveryEmployee : AssignDeliveryEmployeeBase
    {
        protected override CommandResult RunCommand()
        {
            // validate check state
            if (OP.OpsContext.DeliveryTakeoutInfo == null ||
                OP.OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList == null)
            {
                return new CommandResult(EErrorIds.NoSelectedCheck);
            }
            if (!OP.OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList.HasDeliveryChecksSelected)
            {
                return new CommandResult(EErrorIds.NotDeliveryCheckError);
            }

            CommandResult cmdResult = GetDeliveryEmployeeFromUser();
            if (cmdResult.IsFailed || cmdResult.IsCancelled)
            {
                return cmdResult;
            }

            // One chosen employee applies to every ticked check; the loop returns at the first
            // update that fails or is cancelled, and checks handled before that stay updated.
            for (int i = 0; i < OP.OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList.Count; i++)
            {
                if (OP.OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList[i].DeliveryCheckSelected)
                {
                    DTOCheck selectedCheck = OP.OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList[i];
                    cmdResult = UpdateDeliveryEmployeeInformation(ref selectedCheck);
                    if (cmdResult.IsFailed || cmdResult.IsCancelled)
                    {
                        return cmdResult;
                    }
                }
            }

            return CommandResult.Success;
        }
    }

}
