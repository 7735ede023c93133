/*
 * Shows each delivery-capable employee of the current revenue center in a dialog with separate
 * available and unavailable lists, and lets the user move employees between them. The new set of
 * available employees is posted only when it differs from the set shown at the start. The courier
 * list is refreshed after a successful post or when nothing changed. A cancelled dialog or a
 * failed post returns without refreshing.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Text;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Class to handle mass availability management
    /// Shows a dialog with a list of all delivery drivers and allows the user to
    /// change availability
    /// </summary>
    class DeliveryEmployeeAvailability : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override bool AllowedInVoidMode()
        {
            return true;
        }

        protected override bool ModifiesOpenClosedCheckState()
        {
            return false;
        }

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Cancelled;
        }

        protected override CommandResult RunCommand()
        {
            OpsDeliveryEmpAvailabilityRequest dialog = new OpsDeliveryEmpAvailabilityRequest(OP.Text);

            List<DbEmployee> lstEmployee = OP.DataStore.ReadAllEmployees();
            // A null employee list leaves both dialog lists empty and the dialog still runs.
            for (int i = 0; lstEmployee != null && i < lstEmployee.Count; i++)
            {
                EmployeeInfo ee = new EmployeeInfo(lstEmployee[i], OP);
                var eid = new EmployeeID(ee.EmployeeId);
                ee.SetEmployeeRevenueCenters(OP.TransactionState.UwsDef.RevenueCenters);
                // An employee qualifies only when one of their revenue centers is the
                // workstation's current one and their role allows delivery work.
                if (ee.RevenueCenters.Contains(OP.CurrentWsRvcId.Value) &&
                    OP.DataStore.ReadRolePrivilegesByEmployee(eid).AllowAsDeliveryEmployee)
                {
                    // Training employees are listed only when automatic transfer to couriers is
                    // turned off; other qualifying employees are listed either way.
                    if (!ee.m_emplDef.Training || OP.TransactionState.PropertyParm.Posting.DoNotAutoTransferToCourier)
                    {
                        if (lstEmployee[i].AvailableForDelivery)
                        {
                            dialog.EmployeeAvailableList.Add(ee);
                        }
                        else
                        {
                            dialog.EmployeeList.Add(ee);
                        }
                    }
                }
            }
            // Read before the dialog runs so the selection the user started from can be compared
            // with the result.
            List<long> prevAvailableIds = dialog.EmployeeAvailableList.EmployeeIds;

            OP.RunRequest(dialog);
            if (!dialog.Success)
            {
                return CommandResult.Cancelled;
            }

            CommandResult res = CommandResult.Success;
            // The two All checks compare the lists as sets, ignoring order and repeats: before {4,
            // 7} and after {7, 4} posts nothing, while before {4, 7} and after {4} posts the new
            // list.
            if (!prevAvailableIds.All(dialog.EmployeeAvailableList.EmployeeIds.Contains) ||
                !dialog.EmployeeAvailableList.EmployeeIds.All(prevAvailableIds.Contains))
            {
                res = Posting.Update.UpdateEmployeeAvailability(OP,
                                                                dialog.EmployeeAvailableList.EmployeeIds,
                                                                (int)CS.UwsDef.WorkstationID,
                                                                CS.EmplSession.Employee.EmployeeID.Value,
                                                                false,
                                                                false);
                if (res.IsSuccess)
                {
                    // The message reports how many employees ended up in the available list and
                    // how many in the unavailable list.
                    OP.ShowMessage(String.Format(OP.Text.GetString(EDeliveryTakeoutDialogIds.AvailableStatusStatusMessage), dialog.EmployeeAvailableList.Count, dialog.EmployeeList.Count));
                }
            }

            if (res.IsFailed)
            {
                return res;
            }

            OP.OpsContext.UpdateCourierList();

            return CommandResult.Success;
        }
    }
}
