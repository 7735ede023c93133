/*
 * Assigns or clears the employee linked to dining tables in the table summary, posts each change,
 * then refreshes the table and status displays. The base handler checks the assign-employee
 * privilege and runs UpdateEmployee with posting and reload both on. The PostOnly and ReloadOnly
 * variants skip that check and run only one half. UpdateEmployee reads the target employee from
 * the command's UpdateTableEmployeeData and walks the selected tables plus the named one. It posts
 * only where the employee differs, then mirrors the result into the summary entry and
 * DiningTableStatusList. DiningTableSelectEmployee confirms with the user, lets them pick an
 * employee from the current revenue center, and reuses the same update path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


using Elmetor.Ops.OpsText;

using Elmetor.TotalsPosting;
using Elmetor.Ops;
using Elmetor.PosCore.EventNotifications;
using MessageType = Elmetor.PosCore.Text.MessageType;
using MessageLevel = Elmetor.PosCore.Text.MessageLevel;
using SelectionRequest = Elmetor.Ops.Input.SelectionRequest;
using NumericRequest = Elmetor.Ops.Input.NumericRequest;
using Elmetor.Ops.Posting;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.Input;
using Elmetor.Ops.TableManagement;

namespace Elmetor.Ops.CommandHandlers
{
    internal class DiningTableEmployee : CommandHandlerBase
    {
        /// <summary>
        /// Returning false here and true from AllowedWithNoTransaction means the command needs a
        /// signed-in employee but can run with no check open.
        /// </summary>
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
            // Fails unless the current employee holds the GMS table-assign-employee privilege; the
            // authorization id goes along with the privilege check.
            if (!OpsContext.OpsProcessor.CheckEmployeeGMSPriv(new Elmetor.PosCore.DataStore.GMSPrivileges[]
                {
                    Elmetor.PosCore.DataStore.GMSPrivileges.GMS_TABLE_ASSIGN_EMPLOYEE
                }, EAuthorizationIds.DINING_ASSIGNEMPLOYEE))
            {
                return CommandResult.Failure;
            }
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            return UpdateEmployee(true, true);
        }

        /// <summary>
        /// post decides whether anything is read or written; reload is forwarded to the posting
        /// call and decides whether displays are refreshed. With post false and reload true nothing
        /// is written and only the refresh block at the end runs, which is how the ReloadOnly
        /// variant works.
        /// </summary>
        protected CommandResult UpdateEmployee(bool post, bool reload)
        {
            // Set only when a posting succeeds with reload on, so a post-only run, or a run where
            // no table actually changed, skips the refresh.
            bool needsRefresh = false;
            if (post)
            {
                if (!(InitiatingCommand.Data is UpdateTableEmployeeData))
                {
                    OP.ShowErrorNoTranslation("Expected data to be UpdateTableEmployeeData");
                    return CommandResult.Failure;
                }
                UpdateTableEmployeeData commandData = InitiatingCommand.Data as UpdateTableEmployeeData;
                Elmetor.PosCore.DataStore.DbRecords.DbEmployee emend = null;
                // An EmployeeID of 0 means clear the assignment: emend stays null and each
                // matching table is posted with employee 0.
                if (commandData.EmployeeID != 0)
                {
                    emend = DS.ReadEmployeeByID(Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID.FromValue(commandData.EmployeeID));
                    if (emend == null)
                    {
                        OP.ShowErrorNoTranslation("unable to read employee");
                        return CommandResult.Failure;
                    }
                }

                // A table matches if it is currently selected or carries the command's table
                // number, so one command can update several selected tables at once.
                foreach (TableSummaryEntry table in OpsContext.TableSummaryData.Values)
                {
                    if (table.IsDiningTableSelected || (commandData.TableNumber == table.TableNumber))
                    {

                        // The selection flag is cleared on every matching table, even when its
                        // employee is already correct and nothing gets posted.
                        table.IsDiningTableSelected = false;
                        // Posts only on a real change: clearing a table whose employee is already
                        // 0 does nothing, and assigning employee 12 to a table already holding 12
                        // does nothing.
                        if ((emend == null && table.EmployeeID != 0) || (emend != null && table.EmployeeID != emend.EmployeeID))
                        {
                            // The database record supplies the table's id and hierarchy id; if it
                            // is missing the method returns a failure, leaving any tables posted
                            // earlier in the loop as they are.
                            DbDiningTable diningTable = DS.ReadDiningTableByNum((int)OP.CurrentWsRvcId, table.TableNumber);
                            if (diningTable == null)
                            {
                                OP.ShowErrorNoTranslation("unable to read table");
                                return CommandResult.Failure;
                            }
                            CGwUpdateDiningTableEmployeeIDReq data = new CGwUpdateDiningTableEmployeeIDReq()
                            {
                                mDiningTableDbId = (int)diningTable.DiningTableID,
                                mDontNotify = false,
                                mHierStrucID = diningTable.HierStrucID,
                                mLastUpdateTime = System.DateTime.Now,
                            };
                            if (emend == null)
                            {
                                data.mEmployeeID = 0;
                            }
                            else
                            {
                                data.mEmployeeID = emend.EmployeeID;
                            }
                            // Tags the request with this workstation and its current revenue
                            // center.
                            data.mWorkstationDbId = OP.UwsDef.WorkstationID.Value;
                            data.mRevCtrID = OP.CurrentWsRvcId.Value;
                            // The same post and reload flags go to the posting layer; a failed
                            // result is returned as is and the remaining tables are not visited.
                            CommandResult result = Posting.Update.DiningTableEmployeeID(OP, data, post, reload);
                            if (result.IsFailed)
                            {
                                return result;
                            }
                            if (reload)
                            {
                                needsRefresh = true;
                            }
                            // Local state changes only after a successful posting, so the summary
                            // entry, its name and color, and the status list match what was sent.
                            table.EmployeeID = data.mEmployeeID;
                            // A positive id can only have come from emend, so emend is not null on
                            // this branch; an id of 0 blanks the name.
                            if (table.EmployeeID > 0)
                                table.EmployeeCheckName = emend.CheckNameOrFirstNameOrLastName;
                            else
                                table.EmployeeCheckName = string.Empty;

                            // The color is recomputed for the new id, including 0 for a cleared
                            // table.
                            table.EmployeeColor = OpsContext.empColorAssign.AssignEmployeeColor(table.EmployeeID, this.OP);
                            // The status list is patched only when it already holds this table; no
                            // entry is added.
                            if (OP.DiningTableStatusList.ContainsKey((int)diningTable.DiningTableID))
                            {
                                OpsProcessor.DiningTableStatusList[(int)diningTable.DiningTableID].mEmployeeID = data.mEmployeeID;
                            }

                        }
                    }
                }

            }
            // Refreshes after a reload-enabled posting or for a reload-only call: marks summaries
            // and employee table lines changed, updates GMS data and raises a status-data event
            // for this workstation.
            if (needsRefresh || ((!post) && reload))
            {
                OP.OpsContext.SetTablesSummariesChangedSpecific();
                OP.OpsContext.SetEmployeeTableLinesAreaChanged();
                OP.OpsContext.TableManagement.GMSUpdateController.UpdateGMSData(GMSControllerUpdateType.Normal);
                OP.UpdateStatusDataSet.RaiseEvent(new UpdateStatusDataEvent(OpsContext.WorkstationID));
            }

            return CommandResult.Success;
        }

    }
    /// <summary>
    /// Posts changes with no display refresh and no privilege check.
    /// </summary>
    internal class DiningTableEmployeePostOnly : DiningTableEmployee
    {
        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }
        protected override CommandResult RunCommand()
        {
            return UpdateEmployee(true, false);
        }

    }
    /// <summary>
    /// Skips posting and the privilege check; UpdateEmployee(false, true) runs only the refresh
    /// block.
    /// </summary>
    internal class DiningTableEmployeeReloadOnly : DiningTableEmployee
    {
        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            return UpdateEmployee(false, true);
        }
    }
    /// <summary>
    /// Interactive version that confirms with the user, asks them to pick an employee, then runs
    /// the base post-and-reload update.
    /// </summary>
    internal class DiningTableSelectEmployee : DiningTableEmployee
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
            bool continueFurther = true;
            // A nonzero EmployeeID in the command always triggers the confirmation; declining ends
            // the command with success and no change.
            if (commandData.EmployeeID != 0)
            {
                if (!OP.AskQuestion(OP.OpsContext.OpsTranslatedText.GetString(EGMSWarningsIds.TABLEEXISTSFOREMPLOYEE)))
                {
                    continueFurther = false;
                }
            }
            else if (commandData.EmployeeID == 0)
            {
                // With no employee given, only the first selected table other than the command's
                // own that already has an employee triggers the question. Its answer sets
                // continueFurther and ends the loop; if no table qualifies, the command goes on
                // without asking.
                foreach (TableSummaryEntry table in OpsContext.TableSummaryData.Values)
                {
                    if (table.IsDiningTableSelected && commandData.TableNumber != table.TableNumber)
                    {
                        if (table.EmployeeID != 0)
                        {
                            if (OP.AskQuestion(OP.OpsContext.OpsTranslatedText.GetString(EGMSWarningsIds.TABLEEXISTSFOREMPLOYEE)))
                            {
                                continueFurther = true;
                                break;
                            }
                            else
                            {
                                continueFurther = false;
                                break;
                            }
                        }
                    }
                }
            }

            if (continueFurther)
            {
                // Returns TABLENOTFOUND when the command's table number has no database record in
                // the current revenue center.
                if (DS.ReadDiningTableByNum((int)OP.CurrentWsRvcId, commandData.TableNumber) == null)
                {
                    return new CommandResult(EErrorIds.TABLENOTFOUND);
                }
                long employeeID = 0;

                //user selects employee for seating
                employeeID = GetEmployeeFromUser();
                // A 0 from the picker leaves the command's original EmployeeID in place.
                if (employeeID > 0)
                {
                    commandData.EmployeeID = employeeID;
                }
                // With a positive id, sets the assign/unassign mode flag and runs the base
                // RunCommand, that is UpdateEmployee(true, true). That method reads the command
                // data just updated.
                if (commandData.EmployeeID > 0)
                {
                    OpsContext.TableManagement.iAssignUnAsssignEmployeeMode = true;
                    return base.RunCommand();
                }
                else
                {
                    // With no employee, nothing is posted: selection flags are cleared and the
                    // summary, employee line and status refresh calls run once per summary entry.
                    foreach (TableSummaryEntry st in OpsContext.TableSummaryData.Values)
                    {
                        if (st.IsDiningTableSelected)
                            st.IsDiningTableSelected = false;
                        OpsContext.SetTablesSummariesChangedSpecific();
                        OpsContext.SetEmployeeTableLinesAreaChanged();
                        OP.UpdateStatusDataSet.RaiseEvent(new UpdateStatusDataEvent(OpsContext.WorkstationID));
                    }
                    return CommandResult.Success;
                }
            }
            else
            {
                return CommandResult.Success;
            }
        }

        /// <summary>
        /// Builds an employee picker holding only employees whose revenue centers include the
        /// current one, sorted by last name. It runs the picker and returns the chosen employee's
        /// id, or 0 if the request fails, nothing is chosen, or no employee record comes back.
        /// </summary>
        private long GetEmployeeFromUser()
        {
            OpsEmployeeOkCancelRequest employeeRequest = new OpsEmployeeOkCancelRequest(OP.Text);
            employeeRequest.EmployeeList.PopulateRevenueCenters(OP);

            List<DbEmployee> dbEmployees = DS.ReadAllEmployees();
            for (int i = 0; i < dbEmployees.Count; i++)
            {
                EmployeeInfo empInfo = new EmployeeInfo(dbEmployees[i], DS, OP.CurrentLangId);
                // Membership is worked out against the workstation's revenue centers before the
                // current-center filter is applied.
                empInfo.SetEmployeeRevenueCenters(OP.TransactionState.UwsDef.RevenueCenters);
                if (empInfo.RevenueCenters.Contains(OP.CurrentWsRvcId.Value))
                {
                    employeeRequest.EmployeeList.Add(empInfo);
                }
            }
            employeeRequest.EmployeeList.SortOrder = EmployeeInfoListSortOrder.LastName;
            OP.RunRequest(employeeRequest);

            DbEmployee emplDef;

            if ((!employeeRequest.Success)|| employeeRequest.SelectedEmployee == null)
            {
                return 0;
            }

            // GetEmployeeInfo is called before m_emplDef is read for the id.
            employeeRequest.SelectedEmployee.GetEmployeeInfo();
            emplDef = employeeRequest.SelectedEmployee.m_emplDef;

            if (emplDef == null)
                return 0;

            return emplDef.EmployeeID;
        }
    
    }
}
