/*
 * Unassigns one of the two cash drawers from its employee. RunCommand runs the offline-state
 * checks, refuses on an undocked tablet and reads both drawer assignments into fields. An employee
 * with the assign-cash-drawer role privilege may unassign either drawer and picks one when both
 * are assigned. Anyone else may unassign only a drawer assigned to themselves, after confirming.
 * Unassign then asks the signed-in employee to re-enter their ID number, posts the cleared
 * assignment, raises an event, closes the cash-management till, opens the drawer and writes a
 * journal entry when it opens, and ends with CompulseCashDrawerClosure.
 */
using System;
using DS = Elmetor.PosCore.DataStore;

using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;

namespace Elmetor.Ops.CommandHandlers
{
    internal class UnassignCashDrawer : AssignCashDrawer
    {
        /// <summary>
        /// Filled by RunCommand before either unassign path runs. A drawer with no employee holds
        /// an ID that isn't Valid.
        /// </summary>
        DS.DbRecords.DbKey.EmployeeID mDrawer1EmplId;
        DS.DbRecords.DbKey.EmployeeID mDrawer2EmplId;

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult RunCommand()
        {
            // The user may have "dropped" any number of drawers
            // since this one has been assigned, without closing it.
            // Since logging off may be the user's only means to 
            // otherwise pick another drawer, do a nag message
            // check before allowing a new 'login' (unassign for this must be considered a 'login')
            OP.OfflineState.DoNagMessage(this);
            // The nag message is shown first, and then this check can still refuse the command.
            CommandResult result = OP.OfflineState.IsNewOperationAllowed(this);
            if (result.IsFailed)
            {
                return result;
            }
            // Refused while the tablet is undocked; Unassign checks this again after the password
            // prompt.
            if (OP.MStation.IsUndockedTablet)
            {
                return new CommandResult(EErrorIds.eidCommandNotAllowedDuringDetachedTransaction);
            }
            DS.DbRecords.DbKey.EmployeeID drawer1emplId;
            DS.DbRecords.DbKey.EmployeeID drawer2emplId;
            Elmetor.Ops.Hardware.CashDrawers.GetCashDrawerAssignments(OP, out drawer1emplId, out drawer2emplId);
            mDrawer1EmplId = drawer1emplId;
            mDrawer2EmplId = drawer2emplId;
            
            // The role privilege decides whether any drawer may be unassigned or only the
            // employee's own.
            if (CS.EmplSession.RolePrivileges.AssignCashDrawer)
            {
                return UnassignOtherDrawer();
            }
            return UnassignOwnDrawer();
        }

        private CommandResult UnassignOwnDrawer()
        {
            DS.DbRecords.DbEmployee empl = CS.EmplSession.Employee;
            int cashDrawer = 0;

            // Drawer 1 is matched before drawer 2, so an employee holding both drawers unassigns
            // drawer 1.
            if (empl.EmployeeID == mDrawer1EmplId)
            {
                cashDrawer = 1;
            }
            else if (empl.EmployeeID == mDrawer2EmplId)
            {
                cashDrawer = 2;
            }
            else
            {
                return new CommandResult(EErrorIds.eidYouDontHaveCashDrawer);
            }

            // Confirm request to unassign.
            OP.LastAction = new State.Action(OP.Text, EActionIds.eidUnassignCashDrawer, cashDrawer);
            // LastAction is pushed out right away so the confirmation question is asked with it
            // already set.
            OP.UpdateContextImmediate();

            if (!OP.AskQuestion(EConfirmIds.eidUnassignCashDrawer, cashDrawer))
            {
                // Declining clears LastAction and returns Cancelled.
                OP.LastAction = State.LastAction.Clear();
                return CommandResult.Cancelled;
            }
            return Unassign(cashDrawer, empl.EmployeeID.Value, empl);
        }

        private CommandResult UnassignOtherDrawer()
        {
            CommandResult result = CommandResult.Success;

            // Three cases: neither drawer assigned fails, both assigned prompts for a choice, and
            // exactly one assigned is confirmed.
            if (!mDrawer1EmplId.Valid && !mDrawer2EmplId.Valid)
            {
                // No drawers are assigned.
                return new CommandResult(EErrorIds.eidNoCashDrawerAssigned);
            }
            else if (mDrawer1EmplId.Valid && mDrawer2EmplId.Valid)
            {
                // Both drawers are assigned. Find out which one to unassign.
                int cashDrawer = 0;
                // GetDrawerNumber reads the assignments again and asks which drawer to unassign;
                // cancelling returns Cancelled.
                result = GetDrawerNumber(OP, ETitlesIds.etidUnassignCashDrawer, out cashDrawer, out DS.DbRecords.DbKey.EmployeeID emplId);
                if (result.IsFailed)
                {
                    return result;
                }

                // The employee may not be found; Unassign and CmLiteCloseTill accept a null
                // employee.
                DS.DbRecords.DbEmployee employee = OP.DataStore.ReadEmployeeByID(emplId);
                return Unassign(cashDrawer, emplId.Value, employee);
            }
            else
            {
                // Only one drawer is assigned. Confirm the unassign.
                int cashDrawer = mDrawer1EmplId.Valid ? 1 : 2;
                DS.DbRecords.DbKey.EmployeeID emplId = cashDrawer == 1 ? mDrawer1EmplId : mDrawer2EmplId;
                DS.DbRecords.DbEmployee employee = OP.DataStore.ReadEmployeeByID(emplId);
                // With the employee record found, the confirmation shows their number and check
                // name; otherwise the generic drawer question is asked.
                if (employee != null)
                {
                    OP.LastAction = new State.ActionUnassignCashDrawerEmployee(OP.Text, cashDrawer, employee);
                    OP.UpdateContextImmediate();
                    if (!OP.AskQuestion(EConfirmIds.eidUnassignCashDrawer2, cashDrawer,
                                        employee.ObjectNumber,
                                        GetEmplCheckName(employee)))
                    {
                        OP.LastAction = State.LastAction.Clear();
                        return CommandResult.Cancelled;
                    }
                }
                else
                {
                    OP.LastAction = new State.Action(OP.Text, EActionIds.eidUnassignCashDrawer, cashDrawer);
                    OP.UpdateContextImmediate();
                    if (!OP.AskQuestion(EConfirmIds.eidUnassignCashDrawer, cashDrawer))
                    {
                        OP.LastAction = State.LastAction.Clear();
                        return CommandResult.Cancelled;
                    }
                }
                return Unassign(cashDrawer, emplId.Value, employee);
            }
        }

        // Private methods

        private static void AddDrawerToRequest(OpsProcessor OP, Input.SelectionRequest req,
                                               int drawerNumber,
                                               DS.DbRecords.DbKey.EmployeeID employeeId)
        {
            // An employee who can't be read still gets a selection entry, with an empty label.
            DS.DbRecords.DbEmployee empl = OP.DataStore.ReadEmployeeByID(employeeId);
            if (empl != null)
            {
                req.Add(drawerNumber, new PosCore.Text.FixedString(GetEmplCheckName(empl)));
            }
            else
            {
                req.Add(drawerNumber, new PosCore.Text.FixedString(""));
            }
        }

        private CommandResult Unassign(int activeDrawer, long emplId, DS.DbRecords.DbEmployee empl)
        {
            Input.EmployeeIDNumberRequest request = new Input.EmployeeIDNumberRequest();
            request.Init(OP.Text, ETitlesIds.eidPassword, EPromptsIds.eidPassword);
            // The entered ID is compared with the signed-in employee, not the drawer's employee,
            // so a privileged employee enters their own ID.
            if (!OP.RunRequest(request))
            {
                return CommandResult.Cancelled;
            }
            if (request.Value != CS.EmplSession.Employee.IdNumber)
            {
                return new CommandResult(EErrorIds.eidEmplPasswordIncorrect);
            }

            if (OP.MStation.IsUndockedTablet)
            {
                return new CommandResult(EErrorIds.eidCommandNotAllowedDuringDetachedTransaction);
            }

            // Posts the drawer with a default EmployeeID, meaning no employee. If posting fails,
            // no local state, event or drawer action follows.
            CommandResult result = Posting.Update.UpdateUwsCashDrawer(OP, activeDrawer, default(DS.DbRecords.DbKey.EmployeeID), CS, false);
            if (result.IsFailed)
            {
                return result;
            }

            ClearAssignmentDetails(activeDrawer);

            // Post all payments and reset cash drawer
            OP.RaiseEvents(new PosCore.Extensibility.Ops.OpsUnassignCashDrawerEventArgs(activeDrawer));
            // The till is closed before the drawer is opened.
            CmLiteCloseTill(empl, activeDrawer);

            if (empl != null)
            {
                OP.LastAction = new State.ActionUnassignCashDrawerEmployee(OP.Text, activeDrawer, empl);
            }
            else
            {
                OP.LastAction = new State.Action(OP.Text, EActionIds.eidUnassignCashDrawer, activeDrawer);
            }
            OP.UpdateContextImmediate();

            result = Elmetor.Ops.Hardware.CashDrawers.OpenCashDrawer(OP, activeDrawer);

            // The drawer-open result decides only the journal entry; CompulseCashDrawerClosure
            // runs and success is returned either way.
            if (result.IsSuccess)
            {
                Communications.AppOfflineInfo offlineInfo = new Communications.AppOfflineInfo(OP);
                OP.Journal.LogCashDrawerJournal(offlineInfo, activeDrawer, CS.EmplSession.Employee, PosCore.DataStore.JournalType.UnassignCashDrawer, EJournalIds.eidJournalTransCashMgmtJrnlUnassignCashDrawer);
            }

            Elmetor.Ops.Hardware.CashDrawers.CompulseCashDrawerClosure(OP, this, activeDrawer);
            return CommandResult.Success;
        }

        private void ClearAssignmentDetails(int cashDrawer)
        {
            if (OP.DeviceManager.IsDellTablet())
            {
                //'Unassigning' this drawer should mean that any added tablet employees have no drawer assigned now.
                OP.MStation.UpdateCashDrawerAssignment(OP.TransactionState.PropertyParm.ObjectNumber,
                    0, cashDrawer);
            }
        }

        /// <summary>
        /// Indicate to CmLite that it's okay to close the workstation drawer session.
        /// 
        /// Here I'm assuming that a response of "OK" from CmLite means that the 
        /// drawer closing process completed.
        /// </summary>
        private void CmLiteCloseTill(DS.DbRecords.DbEmployee empl, int drawerId)
        {
            // Nothing is done without cash management or without an employee record.
            if (OP.CashManagement == null || empl == null)
            {
                return;
            }

            // The till is closed only inside a session that started successfully. The finally
            // block ends that session even if closing throws.
            if (CmCheck(OP.CashManagement.StartCMSession(empl.IdNumber.ToString(), false)).IsSuccess)
            {
                try
                {
                    CmCheck(OP.CashManagement.CloseWorkstationDrawerTill(OP.UwsDef.WorkstationID.Value, drawerId));
                }
                finally
                {
                    CmCheck(OP.CashManagement.EndCMSession());
                }
            }

            // This should always run, in case an initial Cash Mgmt connection failed, since
            // retries for EndTillSession aren't supported.
            OP.CashManagement.EndTillSession(CS.RvcParm.HierStrucID, empl.EmployeeID.Value, OP.UwsDef.WorkstationID.Value, drawerId);
        }

        internal static CommandResult GetDrawerNumber(OpsProcessor OP, ETitlesIds titleId,
                                                      out int cashDrawer,
                                                      out DS.DbRecords.DbKey.EmployeeID employeeId)
        {
            // Outputs are set first, so early returns give drawer 0 and a default employee ID.
            cashDrawer = 0;
            employeeId = default(DS.DbRecords.DbKey.EmployeeID);

            DS.DbRecords.DbKey.EmployeeID drawer1emplId;
            DS.DbRecords.DbKey.EmployeeID drawer2emplId;
            Elmetor.Ops.Hardware.CashDrawers.GetCashDrawerAssignments(OP, out drawer1emplId, out drawer2emplId);

            if (!drawer1emplId.Valid && !drawer2emplId.Valid)
            {
                return new CommandResult(EErrorIds.eidNoCashDrawerAssigned);
            }

            if (drawer1emplId.Valid && drawer2emplId.Valid)
            {
                Input.SelectionRequest request = new Input.SelectionRequest();
                request.Init(OP.Text, titleId, EPromptsIds.eidSelectCashDrawer);
                AddDrawerToRequest(OP, request, 1, drawer1emplId);
                AddDrawerToRequest(OP, request, 2, drawer2emplId);
                // Both drawers are offered by number. No selection returns Cancelled, and
                // otherwise the chosen entry's number becomes the drawer.
                OP.RunRequest(request);
                if (request.SelectedEntry == null)
                {
                    return CommandResult.Cancelled;
                }
                cashDrawer = (int)request.SelectedEntry.Number;
            }
            else
            {
                cashDrawer = drawer1emplId.Valid ? 1 : 2;
            }

            // The employee ID is taken from whichever drawer was chosen; drawer 1 maps to the
            // first assignment and anything else to the second.
            employeeId = cashDrawer == 1 ? drawer1emplId : drawer2emplId;
            return CommandResult.Success;
        }
    }
}
