/*
 * Assigns an employee to a dining table by letting the user pick from the employees of the current
 * revenue center, then runs the inherited employee update with posting and reload. Unlike
 * DiningTableSelectEmployee it asks for no confirmation. It always sets the assign/unassign mode
 * flag and runs the update, even when no employee was picked; the command's own EmployeeID is then
 * used.
 */
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore;

using Elmetor.Ops.TableManagement;
using Elmetor.Ops.OpsText;

using Elmetor.TotalsPosting;
using System;
using Elmetor.Ops;
using Elmetor.PosCore.EventNotifications;
using MessageType = Elmetor.PosCore.Text.MessageType;
using MessageLevel = Elmetor.PosCore.Text.MessageLevel;
using SelectionRequest = Elmetor.Ops.Input.SelectionRequest;
using NumericRequest = Elmetor.Ops.Input.NumericRequest;
using Elmetor.Ops.Input;
using System.Collections.Generic;

namespace Elmetor.Ops.CommandHandlers
{
    internal class DiningTableSelectEmployeeQuickSeat : DiningTableEmployee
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
            return base.AllowCommand();
        }

        protected override CommandResult RunCommand()
        {

            if (!(InitiatingCommand.Data is UpdateTableEmployeeData))
            {
                OP.ShowErrorNoTranslation("Expected data to be UpdateTableEmployeeData");
                return CommandResult.Failure;
            }
            UpdateTableEmployeeData commandData = InitiatingCommand.Data as UpdateTableEmployeeData;
            // Returns TABLENOTFOUND when the command's table number has no database record in the
            // current revenue center.
            if (DS.ReadDiningTableByNum((int)OP.CurrentWsRvcId, commandData.TableNumber) == null)
            {
                return new CommandResult(EErrorIds.TABLENOTFOUND);
            }
            long employeeID = 0;

            //user selects employee for seating
            employeeID = GetEmployeeFromUser();
            // A 0 from the picker leaves the command's original EmployeeID untouched.
            if (employeeID > 0)
            {
                commandData.EmployeeID = employeeID;
            }
            // Runs even when nothing was picked; a command EmployeeID of 0 then clears the
            // employee on matching tables.
            OpsContext.TableManagement.iAssignUnAsssignEmployeeMode = true;
            return base.RunCommand();
        }
        /// <summary>
        /// Lists employees whose revenue centers include the current one, sorted by last name, and
        /// returns the chosen id. It returns 0 when the request fails or no employee record comes
        /// back.
        /// </summary>
        private long GetEmployeeFromUser()
        {
            OpsEmployeeOkCancelRequest employeeRequest = new OpsEmployeeOkCancelRequest(OP.Text);
            employeeRequest.EmployeeList.PopulateRevenueCenters(OP);

            List<DbEmployee> dbEmployees = DS.ReadAllEmployees();
            for (int i = 0; i < dbEmployees.Count; i++)
            {
                EmployeeInfo empInfo = new EmployeeInfo(dbEmployees[i], DS, OP.CurrentLangId);
                empInfo.SetEmployeeRevenueCenters(OP.TransactionState.UwsDef.RevenueCenters);
                if (empInfo.RevenueCenters.Contains(OP.CurrentWsRvcId.Value))
                {
                    employeeRequest.EmployeeList.Add(empInfo);
                }
            }
            employeeRequest.EmployeeList.SortOrder = EmployeeInfoListSortOrder.LastName;
            OP.RunRequest(employeeRequest);
            DbEmployee emplDef;

            if (!employeeRequest.Success)
            {
                return 0;
            }

            employeeRequest.SelectedEmployee.GetEmployeeInfo();
            emplDef = employeeRequest.SelectedEmployee.m_emplDef;

            if (emplDef == null)
                return 0;

            return emplDef.EmployeeID;
        }

    }
}
