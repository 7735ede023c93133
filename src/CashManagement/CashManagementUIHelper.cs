/*
 * Runs the operator prompts that cash management needs: picking a receptacle session, receptacle
 * or transaction, employees, a reason, a cash drawer or a count sheet. Most methods build a
 * selection request, run it through the OpsProcessor, and turn the outcome into a CommandResult:
 * Cancelled when the operator backs out, an error result when there is nothing to choose from.
 * List entries are numbered from 1, so the chosen entry's number minus one indexes back into the
 * source list. Several helpers skip the prompt when only one candidate exists. The choice comes
 * back through a ref or out parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.Ops.Input;
using Elmetor.Ops.Hardware;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Text;
using Elmetor.CashManagement;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops;

namespace Elmetor.Ops.CashManagement
{
    internal static class CashManagementUIHelper
    {
        #region Receptacles

        /// <summary>
        /// Prompts for a session even when the list holds a single receptacle, unlike
        /// GetValueFromRecordSelector. A null or empty list returns the session-not-available
        /// warning without showing any UI, and selection is written only when an entry is chosen.
        /// </summary>
        internal static CommandResult GetSessionFromRecordSelector(IList<CGwReceptacleDetail> receptaclesList, ETitlesIds title, EPromptsIds prompt, OpsProcessor OP, ref CGwReceptacleDetail selection)
        {
            if (receptaclesList == null || receptaclesList.Count == 0)
            {
                return new CommandResult( EErrorIds.CM_WARN_SESSION_NOT_AVAILABLE );
            }

            CommandResult result = CommandResult.Failure;
            SelectionRequest sessionSelector = new SelectionRequest();
            sessionSelector.Init( OP.Text, title, prompt);

            int selectorNumber = 1;
            foreach(CGwReceptacleDetail receptacle in receptaclesList)
            {
                ITranslatableString translatableString = ReceptacleHelper.GetSessionName(receptacle, OP, false);
                sessionSelector.Add(selectorNumber++, translatableString);
            }

            // A failed run and a run that ends with no selected entry are both reported as
            // Cancelled.
            if(OP.RunRequest(sessionSelector) && sessionSelector.SelectedEntry != null)
            {
                selection = receptaclesList[(int)sessionSelector.SelectedEntry.Number - 1];
                result = CommandResult.Success;
            }
            else
            {
                return CommandResult.Cancelled;
            }

            return result;
    }

        /// <summary>
        /// Same flow as GetSessionFromRecordSelector, but a one-item list is returned as Success
        /// without prompting, and entries are labelled with receptacle names, with
        /// appendServerBankInfo passed through to the label builder.
        /// </summary>
        internal static CommandResult GetValueFromRecordSelector(IList<CGwReceptacleDetail> receptaclesList, ETitlesIds title, EPromptsIds prompt, OpsProcessor OP, bool appendServerBankInfo,  ref CGwReceptacleDetail selection)
        {
            if (receptaclesList == null || receptaclesList.Count == 0)
            {
                return new CommandResult( EErrorIds.CM_WARN_SESSION_NOT_AVAILABLE );
            }

            if (receptaclesList.Count == 1)
            {
                selection = receptaclesList[0];
                return CommandResult.Success;
            }
            CommandResult result = CommandResult.Failure;
            SelectionRequest valueSelector = new SelectionRequest();
            valueSelector.Init(OP.Text, title, prompt);

            int selectorNumber = 1;
            foreach(CGwReceptacleDetail receptacle in receptaclesList)
            {
                ITranslatableString translatableString = ReceptacleHelper.GetReceptacleName(receptacle, OP, true, appendServerBankInfo);
                valueSelector.Add(selectorNumber++, translatableString);
            }

            if(OP.RunRequest(valueSelector) && valueSelector.SelectedEntry != null)
            {
                selection = receptaclesList[(int)valueSelector.SelectedEntry.Number - 1];
                result = CommandResult.Success;
            }
            else
            {
                return CommandResult.Cancelled;
            }

            return result;
        }

        /// <summary>
        /// Transaction variant: a null list is logged and returns Cancelled rather than an error,
        /// and a single transaction is chosen without prompting. An empty list is not special-cased
        /// here and reaches the prompt with no entries.
        /// </summary>
        internal static CommandResult GetValueFromRecordSelector(IList<CGwICMTransactionDetail> list, ETitlesIds title, EPromptsIds prompt, OpsProcessor OP, ref CGwICMTransactionDetail selection)
        {
            if (list == null)
            {
                CMLogger.LogAlways("The CGwICMTransactionDetail list specified in GetValueFromRecordSelector() was null.");
                return CommandResult.Cancelled;
            }
            if (list.Count == 1)
            {
                selection = list[0];
                return CommandResult.Success;
            }
            // Use a SelectionRequest for multiple entries
            SelectionRequest valueSelector = new SelectionRequest();
            valueSelector.Init(OP.Text, title, prompt);

            int selectorNumber = 1;
            foreach (CGwICMTransactionDetail receptacle in list)
            {
                ITranslatableString translatableString = ReceptacleHelper.GetTransactionName(receptacle, OP);
                valueSelector.Add(selectorNumber++, translatableString);
            }

            if (OP.RunRequest(valueSelector) && valueSelector.SelectedEntry != null)
            {
                // Entry number n maps back to list[n - 1], matching the numbering that starts at 1
                // above.
                selection = list[(int)valueSelector.SelectedEntry.Number - 1];
                return CommandResult.Success;
            }
            return CommandResult.Cancelled;
        }

        #endregion

        #region Employees

        /// <summary>
        /// Inputs for GetEmployeesFromSelection. The struct is copied when passed, but Employees is
        /// a list reference, so the EmployeeInfo objects whose revenue centres get filled in below
        /// are the caller's own.
        /// </summary>
        internal struct EmployeeSelectionParameters
        {
            internal List<EmployeeInfo> Employees;
            internal bool AllowMultiSelect;
            internal bool ShowAllowAllButton;
            internal bool AllowAllStatus;
            internal CGwReceptacleDetail ReceptacleDetail;
        }

        /// <summary>
        /// The selector is built before the count checks, yet it runs only when there are two or
        /// more candidates. With no candidates, the result is Success with an empty list. With one
        /// candidate, that employee is taken without a prompt, but only if they belong to the
        /// current workstation revenue centre. Success can therefore come with an empty
        /// selectedEmployees, and callers need to check the count.
        /// </summary>
        internal static CommandResult GetEmployeesFromSelection( OpsProcessor OP, EPromptsIds prompt, EmployeeSelectionParameters parameters, out List<EmployeeInfo> selectedEmployees, CMTransactionType type)
        {
            OpsEmployeeMultiSelectionRequest employeeSelector = new OpsEmployeeMultiSelectionRequest(OP.Text, parameters.AllowMultiSelect, type, parameters.ReceptacleDetail);
            employeeSelector.AllowAllVisibility = parameters.ShowAllowAllButton;  // variable to show whether drawers button is enabled
            employeeSelector.IsActiveOpenTillAllowAllUsersSet = parameters.AllowAllStatus;// variable to show whether drawers is active or not
            employeeSelector.InterchangeLabelDisplayButtonAllowAll();             // method is used to interchange the test if allow all is on / off
            employeeSelector.ReceptacleDetail = parameters.ReceptacleDetail;

            // initialize the selected employees
            selectedEmployees = new List<EmployeeInfo>();

            // If no employees exist in the employees list, there is no work to do
            if (parameters.Employees.Count < 1)
            {
                return CommandResult.Success;
            }

            // If there is only one employee, select him and skip the selection screen
            if (parameters.Employees.Count == 1)
            {
                // With exactly one element, FirstOrDefault always returns that element, never the
                // default.
                EmployeeInfo selectedEmployee = parameters.Employees.FirstOrDefault();
                // An employee with no revenue centres inherits the workstation definition's list,
                // so they pass the filter below whenever the current revenue centre is in it.
                if (!selectedEmployee.RevenueCenters.Any())
                {
                    selectedEmployee.SetEmployeeRevenueCenters(OP.TransactionState.UwsDef.RevenueCenters);
                }
                // If the single employee is outside the current revenue centre, nothing is added
                // and Success is still returned.
                if (selectedEmployee.RevenueCenters.Contains((int)OP.CurrentWsRvcId))
                {
                    selectedEmployees.Add(selectedEmployee);
                }
                return CommandResult.Success;
            }

            // Each candidate gets the same revenue-centre defaulting, and only those in the
            // current revenue centre are listed. If none qualify, the selector still opens with an
            // empty list.
            foreach (EmployeeInfo ei in parameters.Employees)
            {
                if (!ei.RevenueCenters.Any())
                {
                    ei.SetEmployeeRevenueCenters(OP.TransactionState.UwsDef.RevenueCenters);
                }
                // Add the employee
                if (ei.RevenueCenters.Contains((int)OP.CurrentWsRvcId))
                {
                    employeeSelector.EmployeeList.Add(ei);
                }
            }

            // Launch the window
            OP.RunRequest(employeeSelector);

            // The boolean returned by RunRequest is ignored; the selector's own Success flag
            // decides whether the operator cancelled.
            if( employeeSelector.Success == false )
            {
                return CommandResult.Cancelled;
            }

            // A successful run whose team-member list is null is treated as a cancellation.
            if (employeeSelector != null && employeeSelector.EmployeeTeamMemberList != null)
            {
                selectedEmployees = employeeSelector.EmployeeTeamMemberList;
                return CommandResult.Success;
            }
            // Here means that the user can cancel this selection screen.
            return CommandResult.Cancelled;
        }

        #endregion

        #region Cash Management Reasons

        /// <summary>
        /// reason starts as a new, empty Descriptor and stays that way unless an entry is chosen.
        /// With no reasons configured, the result is an error when a reason is required, and
        /// Success without any prompt when it is not.
        /// </summary>
        internal static CommandResult GetCashManagementReasonId(
            OpsProcessor OP,
            ETitlesIds titleId,
            Descriptors reasons,
            bool required,
            out Descriptor reason)
        {

            CommandResult result = CommandResult.Success;
            reason = new Descriptor();

            if (reasons == null || !reasons.Any())
            {
                if (required)
                {
                    CMLogger.LogAlways("GetCashManagementReasonId: Reasons were not defined at the enterprise and they are marked as required, reasons must be defined.");
                    return new CommandResult(EErrorIds.CM_NO_REASON_IDS_CONFIGURED);
                }
                else
                {
                    CMLogger.LogAlwaysInfo("GetCashManagementReasonId: Reasons were not defined at the enterprise and are not required.  Skipping UI request.");
                    return result;
                }
            }

            DescriptorSelectionRequest reasonSelector = new DescriptorSelectionRequest(OP, reasons, titleId, EPromptsIds.SELECT);
            reasonSelector.IsEntryRequired = required;
            // A failed run returns Cancelled whether or not a reason was required.
            if (!OP.RunRequest(reasonSelector))
            {
                return CommandResult.Cancelled;
            }

            // A completed run with no selection returns Success and leaves reason as the empty
            // Descriptor, so callers can tell "no reason" from the Descriptor itself.
            if (reasonSelector.SelectedEntry == null)
            {
                return result;
            }

            try
            {
                // If Data holds some other type, the explicit cast throws; the catch below logs it
                // and reports Cancelled.
                reason = (Descriptor)reasonSelector.SelectedEntry.Data;
            }
            catch (Exception e)
            {
                CMLogger.LogAlways("Exception occurred casting selected entry to Descriptor: " + e.Message);
                return CommandResult.Cancelled;
            }
            return result;
        }

        #endregion

        #region Cash Drawers

        /// <summary>
        /// Returns the error when no till is unassigned, picks the free drawer directly when
        /// exactly one is unassigned, and prompts otherwise. drawerNumber stays 0 on the error
        /// path.
        /// </summary>
        internal static CommandResult GetCashDrawerFromUnAssignedTillsSelection(OpsProcessor OP, ETitlesIds titleId, EPromptsIds prompt, out int drawerNumber)
        {
            drawerNumber = 0;
            // This method will do its best to determine the correct drawer and would return failure if not successful
            int numberUnassignedTills = CashDrawers.NumberTillsUnassigned(OP);
            if (numberUnassignedTills == 0)
            {
                return new CommandResult(EErrorIds.CM_NO_TILL_NUMBERS_CONFIGURED);
            }
            if (numberUnassignedTills == 1)
            {
                // With one unassigned till, the free drawer is 2 if drawer 1 already has a till,
                // otherwise 1. For example, drawer 1 assigned means drawer 2 is returned.
                drawerNumber = CashDrawers.DrawerOneHasTillAssigned(OP) ? 2 : 1;
                return CommandResult.Success;
            }
            return SelectCashDrawer(OP, titleId, prompt, out drawerNumber);
        }

        /// <summary>
        /// Only drawers 1 and 2 are offered. The chosen entry's ID is read as the drawer number,
        /// and 0 is returned on cancel.
        /// </summary>
        private static CommandResult SelectCashDrawer(OpsProcessor OP, ETitlesIds titleId, EPromptsIds prompt, out int drawerNumber)
        {
            // Use a SelectionRequest for multiple entries
            SelectionRequest cashDrawerSelector = new SelectionRequest();
            cashDrawerSelector.Init(OP.Text, titleId, prompt);

            // Add Drawer 1 (value)
            cashDrawerSelector.Add(1, new TranslatableFormatter(EPromptsIds.DRAWER_NUMBER, OP.Text, 1), 1);    // The value is the drawer number

            // Add Drawer 2 (value)
            cashDrawerSelector.Add(2, new TranslatableFormatter(EPromptsIds.DRAWER_NUMBER, OP.Text, 2), 2);    // The value is the drawer number

            if (OP.RunRequest( cashDrawerSelector ) && cashDrawerSelector.SelectedEntry != null)
            {
                drawerNumber = (int)cashDrawerSelector.SelectedEntry.ID;
                return CommandResult.Success;
            }
            else
        {
                drawerNumber = 0;
                return CommandResult.Cancelled;
            }
        }

        #endregion


        /// <summary>
        /// Count sheets are read for the current workstation revenue centre. When none exist,
        /// countSheet is null and the no-count-sheets error is returned; otherwise the choice is
        /// delegated to GetSelectionFromList.
        /// </summary>
        internal static CommandResult GetCountSheetFromSelection(OpsProcessor op, ETitlesIds titleId, out DbCountsheet countSheet)
        {
            var sheets = op.DataStore.ReadAllCountsheets(op.CurrentWsRvcId.Value);

            if (sheets == null || sheets.Count == 0)
            {
                countSheet = null;
                return new CommandResult(EErrorIds.CM_NO_COUNT_SHEETS);
            }

            return op.GetSelectionFromList(sheets, titleId, EPromptsIds.SELECT_A_COUNTSHEET, false, out countSheet);
        }
    }
}
