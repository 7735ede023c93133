/*
 * Implements the till-specific cash-management commands on top of the shared receptacle base
 * class. These commands assign a till to a cash drawer, quick-start one, unassign it, assign or
 * unassign employees, allow all users, build a no-sale transaction and audit direct tips. Most
 * commands first make sure local pending requests for the till type have been processed, then have
 * the operator pick an open till from those tied to this workstation and operator, ask for
 * confirmation, and send the change through ReceptacleHelper before setting mOP.LastAction and
 * writing the journal. When this workstation has a second drawer holding a till,
 * AssignEmployeesToBothDrawers decides whether employee changes are mirrored onto that other till.
 * Most failing steps return their CommandResult at once, while failed cash-balance lookups are
 * only logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.CashManagement;
using Elmetor.Ops.CommandHandlers;
using Elmetor.Ops.Hardware;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore.DbRecords;
using static Elmetor.PosCore.DataStore.JournalType;
using static Elmetor.PosCore.Posting.JournalFormatter;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Transaction;
using Elmetor.TotalsPosting;
using Action = Elmetor.Ops.State.Action;

namespace Elmetor.Ops.CashManagement
{
    /// <summary>
    /// Till flavour of the receptacle commands; the constant overrides below tell the inherited
    /// logic and the ReceptacleHelper calls which receptacle type, error ids and prompts to use for
    /// tills.
    /// </summary>
    internal class TillReceptacle : BaseReceptacle
    {
        internal TillReceptacle(OpsProcessor OP, ETitlesIds titleId) : base(OP, titleId)
        {  
            // Both flags are read back by GetWorkstationTillDetails. With them set, the till list
            // is filtered by the signed-in employee session and by this workstation's id rather
            // than by 0, so operators only see tills that are tied to them and to this
            // workstation.
            OpParameters.RequireOperatorToBeAssigned = true;
            OpParameters.RequireWorkstationAssignment = true;
        }

        #region Constants / Properties

        /// <summary>
        /// Passed to every type-aware helper call in this class: pending-request checks, data-store
        /// reads by type and cash-balance lookups all act on till receptacles only.
        /// </summary>
        protected override CMReceptacleType mReceptacleType
        {
            get { return CMReceptacleType.CM_TILL; }
        }

        /// <summary>
        /// Returned by GetUnassignedTill when the data store returns no till list at all, which is
        /// distinct from a list that becomes empty after filtering.
        /// </summary>
        protected override EErrorIds mNoneConfiguredErrorId
        {
            get { return EErrorIds.TillNotConfigured; }
        }

        /// <summary>
        /// Used whenever a filtered till list ends up empty, for example in
        /// GetOpenReceptacleSelection and GetWorkstationTillDetails.
        /// </summary>
        protected override EErrorIds mNoneAvailableErrorId
        {
            get { return EErrorIds.NoTillsAvailable; }
        }

        protected override EPromptsIds mSelectPromptId
        {
            get { return EPromptsIds.SelectTill; }
        }

        protected override EPromptsIds mReceptacleTypePromptID
        {
            get { return EPromptsIds.ReceptacleType; }
        }

        protected override bool mNotifyCashPullThresholdLevels
        {
            get { return true; }
        }

        /// <summary>
        /// Tills are closed when counted; the AfterCloseOnCount override below goes with this and
        /// unassigns the closed till from its cash drawer.
        /// </summary>
        protected override bool mNeedToCloseOnCount
        {
            get { return true; }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Runs four checks in a fixed order: no open checks on the session, the till's workstation
        /// assignment, then the base validation. Only after all of them pass is the till taken off
        /// its cash drawer, and only when it was assigned. Because the unassign comes last, any
        /// failed validation leaves the drawer assignment untouched.
        /// </summary>
        protected override CommandResult ValidateDeactivationAndReturnStartingAmount(CGwReceptacleDetail receptacleDetail, decimal balance)
        {
            CommandResult result = ReceptacleHelper.ValidateNoOpenChecksOnSession(receptacleDetail, this.mOP);
            if (result.IsFailed)
            {
                return result;
            }

            // Filled by ValidateTillAssignments and kept until after the base validation, where it
            // decides whether the till must be removed from its drawer.
            bool assigned = false;
            result = ValidateTillAssignments(receptacleDetail, out assigned);
            if (result.IsFailed)
            {
                return result;
            }

            result = base.ValidateDeactivationAndReturnStartingAmount(receptacleDetail, balance);
            if (result.IsFailed)
            {
                return result;
            }

            if (assigned)
            {
                // The drawer number is looked up before the unassign call, so the log shows the
                // drawer the till occupied.
                CMLogger.LogAlways(string.Format
                                       (
                                           "Closing Till - unassigning till [{0}] from cash drawer [{1}]",
                                           receptacleDetail.mGuid,
                                           ReceptacleHelper.GetDrawerNumber(mOP, receptacleDetail.mGuid)));
                // The outcome of this call is not inspected; the method returns the base
                // validation result.
                ReceptacleHelper.UnassignTillFromCashDrawer(mOP, receptacleDetail);
            }

            return result;
        }

        /// <summary>
        /// Provides validations for the Till Receptacle when server bank is offline, so that the user cannot 
        /// close the Till while the Starting amount is out of sync.
        /// </summary>
        protected override CommandResult ValidateRemoteOperations(OpsProcessor mOP, CGwReceptacleDetail receptacleDetail)
        {
            CMLogger.BufferDumpsLog(() => "TillReceptacle.ValidateRemoteOperations()");
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - mOP; receptacleDetail: {0}",receptacleDetail));
            
            //Determine validations - partially copied from ValidateDeactivationAndReturnStartingAmount method
            bool assigned = false;
            // Only the workstation-assignment check is repeated for the remote path; the
            // open-check validation and the drawer unassign done in
            // ValidateDeactivationAndReturnStartingAmount are not run here.
            CommandResult result = ValidateTillAssignments(receptacleDetail, out assigned);
            if (result.IsFailed)
            {
                return result;
            }

            return base.ValidateRemoteOperations(mOP, receptacleDetail);
        }

        /// <summary>
        /// Asks the helper which workstation, if any, holds the till. A till held by another
        /// workstation cannot be closed from here. When the till is not assigned and the device
        /// manager reports the tablet device type, any drawer that still records this till is
        /// cleared. The assigned output tells callers whether this workstation must unassign the
        /// till afterwards.
        /// </summary>
        private CommandResult ValidateTillAssignments(CGwReceptacleDetail receptacleDetail, out bool assigned)
        {
            // Get the workstation to assign
            long workstationID;
            CommandResult result = ReceptacleHelper.GetReceptacleAssignedWorkstationDetails(receptacleDetail.mGuid, this.mOP, out assigned, out workstationID);
            if (result.IsFailed)
            {
                return result;
            }

            if (assigned)
            {
                // Example: the till is assigned to workstation 7 while this is workstation 3, so
                // the error carries workstation 7's name; if it is assigned to workstation 3, the
                // check passes with assigned set to true.
                if (workstationID != (int)mOP.UwsDef.WorkstationID)
                {
                    return new CommandResult(EErrorIds.AttemptToCloseAssignedTill, DbWorkstation.GetWorkstationName(mOP.DataStore, workstationID));
                }
            }
            else if (mOP.DeviceManager.IsDellTablet())
            {
                // A drawer number above 0 means a drawer on this workstation still records the
                // till even though the helper reports no workstation assignment; 0 means no drawer
                // holds it and nothing is done.
                int cashDrawer = ReceptacleHelper.GetDrawerNumber(mOP, receptacleDetail.mGuid);
                
                // Most probably the until is assigned to a third workstation after force entry
                if (cashDrawer > 0)
                {
                    // Un-assign the till with force entry
                    CMLogger.LogAlways(string.Format
                                           (
                                               "Force Closing Till - unassigning till [{0}] from cash drawer [{1}]",
                                               receptacleDetail.mGuid,
                                               ReceptacleHelper.GetDrawerNumber(mOP, receptacleDetail.mGuid)));
                     
                    // Saving an empty till guid for that drawer clears the stale drawer-to-till
                    // link without a server round trip.
                    Hardware.CashDrawers.SaveTillAssignment(mOP, String.Empty, cashDrawer);
                }
            }

            return result;
        }

        #endregion
        #region Assign till to cash drawer
        /// <summary>
        /// Drawer selection is done by passing a prompt-based delegate to AssignToCashDrawer. A
        /// nonzero tillReceptacleNumber preselects the till, while 0 lets the operator choose it
        /// from the list.
        /// </summary>
        internal CommandResult AssignTillToCashDrawer(int tillReceptacleNumber)
        {
            //Validate message states
            CommandResult result = ReceptacleHelper.CheckLocalMRequestsProcessed(mOP, mReceptacleType);
            if (result.IsFailed)
            {
                return result;
            }

            CGwReceptacleDetail receptacleDetail;
            DbCmReceptacle receptacle;
            // The drawer comes from the selection routine passed here; QuickStart calls the same
            // method with a delegate that returns a fixed drawer.
            result = AssignToCashDrawer(CashManagementUIHelper.GetCashDrawerFromUnAssignedTillsSelection, tillReceptacleNumber, out receptacleDetail, out receptacle);
            if (result.IsFailed)
            {
                return result;
            }
            CMLogger.DetailLog(() => string.Format("Finish AssignTillToCashDrawer: Receptacle {0} has been assigned successfully", receptacle.Name.GetText(mOP.CurrentLangId)));
            
            return CommandResult.Success;
        }

        /// <summary>
        /// Builds the list of selectable tills in several steps. It reads every till receptacle for
        /// the current revenue center, drops deactivated ones, and then drops those that a
        /// workstation already holds. It then returns the requested till if it is still in the
        /// list, otherwise it prompts the operator to pick one. On any failure receptacle stays
        /// null.
        /// </summary>
        private CommandResult GetUnassignedTill(int tillReceptacleNumber, out DbCmReceptacle receptacle)
        {
            CMLogger.BufferDumpsLog(()=>"TillReceptacle.GetUnassignedTill()");
            CMLogger.UltimateDebugLog(()=>string.Format("Parameters - tillReceptacleNumber: {0}",tillReceptacleNumber));
            receptacle = null;
            List<DbCmReceptacle> receptacles = mDS.ReadCmReceptaclesByType(mOP.CurrentWsRvcId, (byte)mReceptacleType);
            // A null list means no tills are configured at all; an empty list after filtering is
            // reported later as none available.
            if (receptacles == null)
            {
                return new CommandResult(mNoneConfiguredErrorId);
            }

            ReceptacleHelper.RemoveDeactivatedReceptacles(receptacles);

            if (receptacles.Count == 0)
            {
                return new CommandResult(mNoneAvailableErrorId);
            }

            //Get a detail list of tills in use that have been assigned to a workstation
            IList<CGwReceptacleDetail> assignedTills = null;
            CommandResult result = ReceptacleHelper.GetAssignedTills(mOP, mReceptacleType, out assignedTills);
            if (result.IsFailed)
            {
                return result;
            }

            //Remove the tills that are already assigned to a workstation
            if (assignedTills != null)
            {
                // A till is removed only when some assigned detail has the same receptacle id and
                // a nonzero workstation id. Example: details {id 5, ws 2} and {id 6, ws 0} remove
                // till 5 and keep till 6 selectable.
                receptacles.RemoveAll(r=> assignedTills.Where(a=>a.mReceptacleID == r.CmReceptacleID && a.mWorkstationID != 0).Any());
            }

            if (receptacles.Count == 0)
            {
                return new CommandResult(EErrorIds.NoTillsAvailable);
            }

            // 0 means no preselection. A number that names an unknown till, or one filtered out
            // above, does not fail the command; the code falls through to the selection prompt.
            if (tillReceptacleNumber != 0)
            {
                DbCmReceptacle tempReceptacle = mDS.ReadCmReceptacleByNum(mOP.CurrentWsRvcId, tillReceptacleNumber);
                if (tempReceptacle != null)
                {
                    receptacle = receptacles.Where(r => r.CmReceptacleID == tempReceptacle.CmReceptacleID).FirstOrDefault();
                    if (receptacle != null)
                    {
                        return CommandResult.Success;
                    }
                }
            }

            //Figure out which till to assign
            result = mOP.GetSelectionFromList(receptacles, OpParameters.TitleId, mSelectPromptId, false, out receptacle);
            if (result.IsFailed)
            {
                return result;
            }

            return CommandResult.Success;

        }
        #endregion

        #region Unassign till from cash drawer
        /// <summary>
        /// The operator picks an open till (with cash balances loaded) and confirms. The till is
        /// then unassigned on the server, and only after that succeeds is the drawer opened, the
        /// unassign journaled and the success action set.
        /// </summary>
        internal CommandResult UnassignFromCashDrawer()
        {
            CMLogger.BufferDumpsLog(()=>"TillReceptacle.UnassignFromCashDrawer()");
            //Display a list of open tills, and have operator pick one
            CMLogger.GeneralLog(() => "Getting list of open assigned till sessions for selection");
            CommandResult result = ReceptacleHelper.CheckLocalMRequestsProcessed(mOP, mReceptacleType);
            if (result.IsFailed)
            {
                return result;
            }

            CGwReceptacleDetail receptacleDetail = null;
            result = GetOpenReceptacleSelection(ref receptacleDetail,true);
            if (result.IsFailed)
            {
                return result;
            }

            // Both values are captured before UnassignTillFromCashDrawer runs, and every later
            // step (question, logs, drawer opening, journal, action) reuses them instead of
            // looking them up again.
            ITranslatableString receptacleName = ReceptacleHelper.GetReceptacleName(receptacleDetail, mOP, false);
            int drawerNumber = ReceptacleHelper.GetDrawerNumber(mOP, receptacleDetail.mGuid);
            if (!mOP.AskQuestion(EConfirmIds.UnassignTillFromCashDrawer, receptacleName, drawerNumber))
            {
                return CommandResult.Cancelled;
            }

            CMLogger.GeneralLog(() => string.Format("Removing till from cash drawer. ReceptacleDetailGuid:{0}, TillID: {1}, CashDrawerNumber: {2}, WorkstationID: {3}",
                receptacleDetail.mGuid, (int)receptacleDetail.TillID, drawerNumber, mOP.UwsDef.WorkstationID));

            result = ReceptacleHelper.UnassignTillFromCashDrawer(mOP, receptacleDetail);
            if (result.IsFailed)
            {
                return result;
            }

            Hardware.CashDrawers.OpenCashDrawer(mOP, drawerNumber);

            // An empty start-amount list is passed, so no start amounts are journaled for an
            // unassign.
            ReceptacleHelper.AssignUnnasignTillOrUserJournalLog(mOP, receptacleName, drawerNumber, receptacleDetail,
                new List<ClassStartAmount>(), PosCoreText.EJournalIds.TillUnassign, ReceptacleUnassignJournalType.Instance);
            
            object[] printF4 = new object[] { receptacleName, drawerNumber };
            mOP.LastAction = new Action(mOP.Text, EActionIds.UntillTillSuccess, printF4);

            CMLogger.GeneralLog(() => string.Format("Till removed from cash drawer. ReceptacleDetailGuid:{0}, TillID: {1}, CashDrawerNumber: {2}, WorkstationID: {3}",
                receptacleDetail.mGuid, (int)receptacleDetail.TillID, drawerNumber, mOP.UwsDef.WorkstationID));
            return CommandResult.Success;
        }

        #endregion
        #region Assign/Unassign Users/Cashiers
        /// <summary>
        /// Assigns one or more employees to an open till on this workstation. Candidates are
        /// employees not already on the till, and multi-select is allowed unless the revenue center
        /// restricts tills to a single user. After confirmation, the assignment is sent either for
        /// this till alone or, when a second drawer's till mirrors it, as one multi-till request.
        /// </summary>
        internal CommandResult AssignUsers()
        {
            CMLogger.BufferDumpsLog(()=>"TillReceptacle.AssignUsers()");
            //Display a list of assigned tills
            //Ask if the cashier wants to assign or unassign
            //Display a list of available cashiers OR assigned cashiers
            //Once a cashier is selected, the operation is performed
            CMLogger.GeneralLog(() => "Getting list of open assigned till sessions for selection");
            CommandResult result = ReceptacleHelper.CheckLocalMRequestsProcessed(mOP, mReceptacleType);
            if (result.IsFailed)
            {
                return result;
            }

            CGwReceptacleDetail dtl = null;
            result = GetOpenReceptacleSelection(ref dtl, false);
            if (result.IsFailed)
            {
                return result;
            }

            CashManagementUIHelper.EmployeeSelectionParameters empParams = new CashManagementUIHelper.EmployeeSelectionParameters();
            CMLogger.GeneralLog(() => "Get a list of employees currently assigned to the till");
            List<CGwEmployeeInformationRsp> assignedEmployees;
            result = ReceptacleHelper.GetEmployeesAssignedToTill(mOP,dtl,out assignedEmployees);
            if (result.IsFailed)
            {
                return result;
            }

            // In single-user mode a till that already has any employee is rejected with
            // OneUserPerTill before candidates are even listed.
            empParams.AllowMultiSelect = !mOP.CheckSession.RvcParm.CmParameter.RestrictASingleUserPerTill;
            if (!empParams.AllowMultiSelect && assignedEmployees.Any())
            {
                return new CommandResult(EErrorIds.OneUserPerTill);
            }

            CMLogger.GeneralLog(() => "Get a list of employees not currently assigned to the till");
            // The candidate list excludes the employees read above and is written straight into
            // the selection parameters.
            result = ReceptacleHelper.GetEmployeesNotAssignedToTill(mOP, dtl, mOP.CurrentWsRvcId, assignedEmployees, out empParams.Employees);
            if(result.IsFailed)
            {
                return result;
            }

            // The allow-all button appears only when single-user mode is off and the operator has
            // assigned-receptacle access; its current state comes from the till's IsAllowUsers
            // flag.
            empParams.ShowAllowAllButton = !mOP.TransactionState.RvcParm.CmParameter.RestrictASingleUserPerTill &&
                mOP.TransactionState.EmployeeSession.Operator.AllowAssignedReceptacleAccess;
            empParams.AllowAllStatus = dtl.IsAllowUsers;
            empParams.ReceptacleDetail = dtl;

            CMLogger.GeneralLog(() => "Selecting the employee(s) to assign to the till");
            List<EmployeeInfo> selectedEmployees;
                         
            result = CashManagementUIHelper.GetEmployeesFromSelection(mOP, EPromptsIds.SelectUser, empParams, out selectedEmployees,CMTransactionType.CM_ASSIGN_EMPLOYEE_TO_TILL);
            if (result.IsFailed)
            {
                return result;
            }

            // An empty selection ends the command as a success with nothing changed, unlike a
            // declined confirmation, which returns Cancelled.
            if(selectedEmployees == null || !selectedEmployees.Any())
            {
                CMLogger.LightLog(()=> "AssignEmployeeToTillCmd did not complete because the user either did not select an employee from the list or there were no employees to select (no employees available)");
                return CommandResult.Success;
            }

            // The receptacle record is needed for its name in the final log; if it is missing the
            // command fails with CmCashUpFailed before anything is assigned.
            DbCmReceptacle receptacle = mDS.ReadCmReceptacleByID(mOP.CurrentWsRvcId, (new Elmetor.PosCore.DataStore.DbRecords.DbKey.CmReceptacleID(dtl.TillID)));
            if(receptacle == null)
            {
                CMLogger.LogAlwaysInfo(string.Format("Could not read receptacle from Datastore. Active EmployeeID: {0}, TillID: {1}",
                    mOP.CheckSession.EmplSession.Employee.EmployeeID, dtl.TillID));
                return new CommandResult(EErrorIds.CmCashUpFailed);
            }

            int drawerNumber = ReceptacleHelper.GetDrawerNumber(mOP, dtl.mGuid);
            CGwReceptacleDetail otherTillDtl;
            bool assignToOtherTill = false;
            int otherDrawerNumber;
            // Works out whether a second drawer on this workstation holds a till that should
            // receive the same employees; otherTillDtl is only set when it does.
            result = AssignEmployeesToBothDrawers(drawerNumber, dtl, out assignToOtherTill, out otherDrawerNumber, out otherTillDtl);
            if(result.IsFailed)
            {
                return result;
            }

            //Ask the operator if the selection made is correct
            CMLogger.GeneralLog(() => "Confirming user assignment");
            // More than one employee gets the assign-all question and exactly one gets the
            // question naming that employee; a count of 0 cannot reach here because of the earlier
            // return.
            if (selectedEmployees.Count > 1)
            {
                if (!mOP.AskQuestion(EConfirmIds.AutoAssignAllEmployeesQues, ReceptacleHelper.GetReceptacleName(dtl, mOP, true)))
                {
                    return CommandResult.Cancelled;
                }
            }
            else
            {
                if (selectedEmployees.Count == 1 && !mOP.AskQuestion(EConfirmIds.AssignEmployeeToTillQues, selectedEmployees[0].FullName, ReceptacleHelper.GetReceptacleName(dtl, mOP, true)))
                {
                    return CommandResult.Cancelled;
                }
            }

            CMLogger.GeneralLog(() => string.Format("Assigning employee(s) to till. EmployeeID: {0}, CashDrawerNumber: {1}, TillID: {2}, ReceptacleDetailGuid: {3}",
                mOP.CheckSession.EmplSession.Employee.EmployeeID, drawerNumber, (int)dtl.TillID, dtl.mGuid));
            
            //PAR 2005-635 - Open Till On Multiple Cash Drawers, both tills need to be assigned.
            if (assignToOtherTill)
            {
                // Mirrored path: the first request carries every selected employee for the chosen
                // till, and a second request is added only for employees not yet on the other
                // till. Both are sent together in one multi-till request with matching transaction
                // data.
                List<CGwAssignEmployeeToTillReq> reqs = new List<CGwAssignEmployeeToTillReq>();
                List<ICMTillTransactionData> tillTransactionData = new List<ICMTillTransactionData>();
                
                reqs.Add(ReceptacleHelper.BuildAssignEmployeeToTillReq(mOP, CMTransactionType.CM_ASSIGN_EMPLOYEE_TO_TILL, dtl, drawerNumber,
                    ReceptacleHelper.ConvertEmployeeInfoListToDbEmployeeList(mOP, selectedEmployees)));
                
                tillTransactionData.Add(ReceptacleHelper.BuildTillTransactionData(mOP, dtl, drawerNumber,
                    ReceptacleHelper.ConvertEmployeeInfoListToDbEmployeeList(mOP, selectedEmployees)));

                //Get the employees currently assigned to the other till
                List<CGwEmployeeInformationRsp> otherTillemployees;
                result = ReceptacleHelper.GetEmployeesAssignedToTill(mOP, otherTillDtl, out otherTillemployees);
                if(result.IsFailed)
                {
                    return result;
                }

                List<EmployeeInfo> selectedOtherTillEmployees = new List<EmployeeInfo>();
                //Build list of employees to be assigned to other till
                foreach (var selectedEmp in selectedEmployees)
                {
                    // Example: selected {A, B} and the other till already has {B}, so the
                    // other-till request carries only A; if it already has both, only one request
                    // is sent and the count below is 1.
                    if (otherTillemployees.Where(i => i.mEmployeeID == selectedEmp.EmployeeId).ToList().Count == 0)
                    {
                        selectedOtherTillEmployees.Add(selectedEmp);
                    }
                }

                //Build a list for the employees that are not already assigned to the other till
                if (selectedOtherTillEmployees.Count > 0)
                {
                    reqs.Add(ReceptacleHelper.BuildAssignEmployeeToTillReq(mOP, CMTransactionType.CM_ASSIGN_EMPLOYEE_TO_TILL, otherTillDtl, otherDrawerNumber,
                    ReceptacleHelper.ConvertEmployeeInfoListToDbEmployeeList(mOP, selectedOtherTillEmployees)));

                    tillTransactionData.Add(ReceptacleHelper.BuildTillTransactionData(mOP, otherTillDtl, otherDrawerNumber,
                        ReceptacleHelper.ConvertEmployeeInfoListToDbEmployeeList(mOP, selectedOtherTillEmployees)));
                }
                
                CGwAssignEmployeesToMultipleTillsReq assignEmployees = new CGwAssignEmployeesToMultipleTillsReq();
                // The count field is set to the array length so the two always match.
                assignEmployees.mAssignEmployeeCount = reqs.Count;
                assignEmployees.mAssignEmployeeList = reqs.ToArray();
                
                result = ReceptacleHelper.AssignEmployeesToMultipleTills(mOP, assignEmployees, tillTransactionData);
                
                if (result.IsFailed)
                {
                    return result;
                }
            }
            else
            {
                result = ReceptacleHelper.AssignEmployeesToTill(mOP, dtl, drawerNumber, selectedEmployees);
                if (result.IsFailed)
                {
                    //Pass the exception back to the call stack for System Error handling
                    return result;
                }
            }

            CMLogger.GeneralLog(() => string.Format("AssignEmployeeToTillCmd completed successfully. EmployeeID: {0}, CashDrawerNumber: {1}, TillID: {2}, ReceptacleDetailGuid: {3}",
                mOP.CheckSession.EmplSession.Employee.EmployeeID, drawerNumber, (int)dtl.TillID, dtl.mGuid));
            object[] printF4 = new object[] { ReceptacleHelper.GetReceptacleName(dtl, mOP, true) };
            mOP.LastAction = new Action(mOP.Text, EActionIds.EmployeeAssignedToReceptacle, printF4);

            CMLogger.GeneralLog(() =>string.Format("Employees ({0}) have been assigned to receptacle {1} successfully", selectedEmployees.Count,
                receptacle.Name.GetText(mOP.CurrentLangId)));
            return CommandResult.Success;
        }

        /// <summary>
        /// Outputs default to false, 0 and null. If the helper finds no second drawer with a till
        /// on this workstation, the method returns success at once. Otherwise it loads this
        /// workstation's tills, picks the other till by guid, and lets
        /// AutoAssignCurrencyClassChecks make the final yes/no decision. otherTillDtl is filled
        /// only when that decision is yes.
        /// </summary>
        private CommandResult AssignEmployeesToBothDrawers(int drawerNumber, CGwReceptacleDetail currentDrawerReceptacleDetail, out bool assignToOtherTill, out int otherDrawerNumber, out CGwReceptacleDetail otherTillDtl)
        {
            CMLogger.BufferDumpsLog(() => "TillReceptacle.AssignEmployeesToBothDrawers()");
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - drawerNumber: {0}; currentDrawerReceptacleDetail: {1}",drawerNumber, currentDrawerReceptacleDetail));
            CommandResult result = CommandResult.Success;

            assignToOtherTill = false;
            otherTillDtl = null;
            otherDrawerNumber = 0;
            string otherTillGuid = String.Empty;

            // Also returns the other drawer's number and the guid of the till recorded on it.
            assignToOtherTill = ReceptacleHelper.WorkstationHasSecondDrawerWithTillAssigned(mOP, drawerNumber, out otherDrawerNumber, out otherTillGuid);
            if (!assignToOtherTill)
            {
                //Workstation has no second drawer there is no need to go any farther
                return result;
            }

            IList<CGwReceptacleDetail> tills;
            // The till list is filtered by this workstation's id only, with no employee filter and
            // no cash balances.
            result = ReceptacleHelper.GetReceptacleDetailsList
            (
                mOP,
                CMReceptacleType.CM_TILL,
                false,
                CMReceptacleState.UNDEFINED_RECEPTACLE_STATE,
                null,
                mOP.UwsDef.WorkstationID.Value,
                false,
                0,
                out tills
            );

            CGwReceptacleDetail tillDtl = tills.Where(i => i.mGuid == otherTillGuid).FirstOrDefault();

            // The helper may turn assignToOtherTill back to false, in which case otherTillDtl
            // stays null and callers take their single-till path.
            result = ReceptacleHelper.AutoAssignCurrencyClassChecks(mOP, currentDrawerReceptacleDetail, tillDtl, mNoneAvailableErrorId, out assignToOtherTill);
            if (result.IsFailed)
            {
                // AutoAssign server side may have failed, but assignment of emp was successful.
                return result;
            }
        
            if (assignToOtherTill)
            {
                otherTillDtl = tillDtl;
            }

            return result;
        }

        #endregion
        #region Quick Start
        /// <summary>
        /// One-step opening for the signed-in employee. The operator picks an unassigned till,
        /// which is assigned to the given drawer without a drawer prompt. The current employee is
        /// then assigned to it unless already present, and the quick start is journaled.
        /// </summary>
        internal CommandResult QuickStart(int drawerNumber)
        {
            CMLogger.BufferDumpsLog(() => "TillReceptacle.QuickStart()");
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - drawerNumber: {0}", drawerNumber));
         
            CGwReceptacleDetail receptacleDetail;
            DbCmReceptacle receptacle;
            CommandResult result = ReceptacleHelper.CheckLocalMRequestsProcessed(mOP, mReceptacleType);
            if (result.IsFailed)
            {
                return result;
            }
            
            // The delegate ignores its inputs and returns the drawerNumber captured from
            // QuickStart's argument, so AssignToCashDrawer never prompts for a drawer here.
            GetDrawerNumberDelegate getDrawerNumberDelegate = (OpsProcessor ops, ETitlesIds titleID, EPromptsIds prompt, out int selectedDrawerNumber) =>
            {
                selectedDrawerNumber = drawerNumber;
                prompt = EPromptsIds.CashdrawerNumbers;
                return CommandResult.Success;
            };
            // Passing 0 means no till is preselected, so GetUnassignedTill prompts the operator to
            // choose one.
            result = AssignToCashDrawer(getDrawerNumberDelegate, 0, out receptacleDetail, out receptacle);
         
            if (result.IsFailed)
            {
                return result;
            }
            CMLogger.DetailLog(() => "Assigning employee to till");
            DbEmployee employee = mOP.CheckSession.EmplSession.Employee;

            // AssignEmployee skips the server call when the employee is already on the till, but
            // still sets the opened-till action.
            result = AssignEmployee(receptacle, receptacleDetail, employee, drawerNumber);
            if (result.IsFailed)
            {
                return result;
            }
            
            //Journal
            ICMTillTransactionData data = new ICMTillTransactionData
            {
                AssignedToEmployees = new List<DbEmployee>() { employee },
                DrawerNumber = drawerNumber,
                AssignedToWorkstationID = (int)mOP.UwsDef.WorkstationID,
                RecepacleDetail = receptacleDetail,
                ReceptacleName = ReceptacleHelper.GetReceptacleName(receptacleDetail, mOP, false)
            };
            
            // The journal data names the employee, drawer, workstation and till, so the quick
            // start is recorded even when no new assignment was sent.
            mOP.Journal.LogICMQuickStart(data);
            CMLogger.DetailLog(() => string.Format("Finish QuickStart: Receptacle {0} has been assigned successfully", receptacle.Name.GetText(mOP.CurrentLangId)));
            
            return CommandResult.Success;
        }
        #endregion
        #region Transfer funds to from till
        internal CommandResult TransferFunds()
        {
            // Delegates to the inherited overload with an undefined counterpart type and the
            // till-specific success action.
            return TransferFunds(CMReceptacleType.CM_UNDEFINED, EActionIds.AmountAddedToTillSuccessfully);
        }
        #endregion

        #region Employee unassign
        /// <summary>
        /// Removes selected employees from an open till on this workstation, mirroring the removal
        /// on a second drawer's till when AssignEmployeesToBothDrawers says so. It then reads the
        /// cash balance and writes an unassign journal entry for each affected till.
        /// </summary>
        internal CommandResult UnassignUsersFromTill()
        {
            CMLogger.BufferDumpsLog(() => "TillReceptacle.UnassignUsersFromTill()");
            CMLogger.GeneralLog(() => "Getting list of open assigned till sessions for selection");
            
            //Validate message states
            CommandResult result = ReceptacleHelper.CheckLocalMRequestsProcessed(mOP, mReceptacleType);
            if (result.IsFailed)
            {
                return result;
            }

            DbEmployee empl = mOP.CheckSession.EmplSession.Employee;
            CGwReceptacleDetail dtl = null;
            result = GetOpenReceptacleSelection(ref dtl, false);
            // Cancel is checked first so it is returned unchanged; any other selection failure is
            // reported as NoDeviceSelected.
            if (result.IsCancelled)
            {
                return result;
            }

            if (result.IsFailed)
            {
                return new CommandResult(EErrorIds.NoDeviceSelected);
            }

            CMLogger.GeneralLog(() => "Get a list of employees currently assigned to the till");
            //Get the current employees assigned to the drawers
            CashManagementUIHelper.EmployeeSelectionParameters empParams = new CashManagementUIHelper.EmployeeSelectionParameters();
            // Multi-select is always on here; the single-user restriction only limits assignment.
            empParams.AllowMultiSelect = true;
            // The candidates are the employees currently on the till, so only assigned employees
            // can be picked for removal.
            result = ReceptacleHelper.GetEmployeesAssignedToTill(mOP, dtl, mOP.CurrentWsRvcId, out empParams.Employees);
            if (result.IsFailed)
            {
                CMLogger.GeneralLog(() => "User either did not select an employee from the list or there were no employees to select (no employees available)");
                return result;
            }

            if (empParams.Employees == null || empParams.Employees.Count == 0)
            {
                //Should not be here.  There should be an employee, that is why there is a sup selection window for this operation
                return new CommandResult(EErrorIds.NoDeviceSelected);
            }

            CMLogger.GeneralLog(() => "Selecting the employee(s) to unassign from the till");
            List<EmployeeInfo> selectedEmployees;
            result = CashManagementUIHelper.GetEmployeesFromSelection
            (
                mOP,
                EPromptsIds.SelectUser,
                empParams,
                out selectedEmployees,
                CMTransactionType.CM_UNASSIGN_EMPLOYEE_TO_TILL
            );

            if (result.IsFailed)
            {
                return result;
            }
            
            if(selectedEmployees == null || !selectedEmployees.Any())
            {
                CMLogger.LightLog(() => "User either did not select an employee from the list or there were no employees to select (no employees available)");
                return CommandResult.Success;
            }
            DbCmReceptacle receptacle = mDS.ReadCmReceptacleByID(mOP.CurrentWsRvcId, (new Elmetor.PosCore.DataStore.DbRecords.DbKey.CmReceptacleID(dtl.TillID)));
            if(receptacle == null)
            {
                CMLogger.LogAlwaysInfo(string.Format("Could not read receptacle from Datastore. Active EmployeeID: {0}, TillID: {1}",
                    mOP.CheckSession.EmplSession.Employee.EmployeeID, dtl.TillID));
                return new CommandResult(EErrorIds.CmCashUpFailed);
            }
            
            int drawerNumber = ReceptacleHelper.GetDrawerNumber(mOP, dtl.mGuid);
            CGwReceptacleDetail otherTillDtl;
            bool assignToOtherTill = false;
            int otherDrawerNumber;

            //PAR 2005-635 - Open Till On Multiple Cash Drawers, both tills need to be assigned.
            result = AssignEmployeesToBothDrawers(drawerNumber, dtl, out assignToOtherTill, out otherDrawerNumber, out otherTillDtl);
            if (result.IsFailed)
            {
                return result;
            }
            if (selectedEmployees.Count > 1)
            {
                if (!mOP.AskQuestion(EConfirmIds.UnassignAllEmployeesQuestion, ReceptacleHelper.GetReceptacleName(dtl, mOP, true)))
                {
                    return CommandResult.Cancelled;
                }
            }
            else
            {
                if (selectedEmployees.Count == 1 && !mOP.AskQuestion(EConfirmIds.UnassignEmployeeFromTillQues, selectedEmployees[0].FullName,  ReceptacleHelper.GetReceptacleName(dtl, mOP, true)))
                {
                    return CommandResult.Cancelled;
                }
            }
          
            CMLogger.GeneralLog(()=> string.Format("Performing UnassignEmployeeToTillCmd. EmployeeID: {0}, CashDrawerNumber: {1}, TillID: {2}, ReceptacleDetailGuid: {3}",
                empl.EmployeeID, drawerNumber, (int)dtl.TillID, dtl.mGuid));
            if (assignToOtherTill)
            {
                List<CGwAssignEmployeeToTillReq> reqs = new List<CGwAssignEmployeeToTillReq>();
                
                reqs.Add(ReceptacleHelper.BuildAssignEmployeeToTillReq(mOP, CMTransactionType.CM_UNASSIGN_EMPLOYEE_TO_TILL, dtl, drawerNumber,
                   ReceptacleHelper.ConvertEmployeeInfoListToDbEmployeeList(mOP, selectedEmployees)));

                List<CGwEmployeeInformationRsp> otherTillemployees;
                result = ReceptacleHelper.GetEmployeesAssignedToTill(mOP, otherTillDtl, out otherTillemployees);
                if (result.IsFailed)
                {
                    return result;
                }

                List<EmployeeInfo> selectedOtherTillEmployees = new List<EmployeeInfo>();
                
                foreach (var selectedEmp in selectedEmployees)
                {
                    // The inverse of the assignment filter: only selected employees actually on
                    // the other till are removed there. Example: selected {A, B} and the other
                    // till has {B, C}, so the other-till request carries only B.
                    if (otherTillemployees.Where(i => i.mEmployeeID == selectedEmp.EmployeeId).ToList().Count > 0)
                    {
                        selectedOtherTillEmployees.Add(selectedEmp);
                    }
                }
                
                if (selectedOtherTillEmployees.Count > 0)
                {
                    reqs.Add(ReceptacleHelper.BuildAssignEmployeeToTillReq(mOP, CMTransactionType.CM_UNASSIGN_EMPLOYEE_TO_TILL, otherTillDtl, otherDrawerNumber,
                    ReceptacleHelper.ConvertEmployeeInfoListToDbEmployeeList(mOP, selectedOtherTillEmployees)));
                }

                CGwAssignEmployeesToMultipleTillsReq assignEmployees = new CGwAssignEmployeesToMultipleTillsReq();
                assignEmployees.mAssignEmployeeCount = reqs.Count;
                assignEmployees.mAssignEmployeeList = reqs.ToArray();

                result = ReceptacleHelper.UnassignEmployeesFromMultipleTills(mOP, assignEmployees, new List<ICMTillTransactionData>());
                
                if (result.IsFailed)
                {
                    return result;
                }
            }

            else
            {
                result = ReceptacleHelper.UnassignEmployeesFromTill(mOP, dtl, drawerNumber, selectedEmployees);
                
                if(result.IsFailed)
                {
                    return result;
                }
            }

            decimal amount;
            // A failed balance lookup is logged and does not stop the command, since the
            // unassignment has already been sent.
            result = ReceptacleHelper.GetReceptacleCashBalance(mOP, mReceptacleType, OpParameters.ServerBankOfflineSupported, dtl, out amount);
            if (result.IsFailed)
            {
                CMLogger.LogAlways(result.ToLogString());
            }
                       
            CMLogger.GeneralLog(() => string.Format("UnassignEmployeeToTillCmd completed successfully. EmployeeID: {0}, CashDrawerNumber: {1}, TillID: {2}, ReceptacleDetailGuid: {3}",
                empl.EmployeeID, drawerNumber, (int)dtl.TillID, dtl.mGuid));
            
            //Set the Action message
            object[] printF4 = new object[] { ReceptacleHelper.GetReceptacleName(dtl, mOP, true) };
            mOP.LastAction = new Action(mOP.Text, EActionIds.EmployeeUnassignedFromReceptacle, printF4);
           
            // The journal entry for the till that was picked.
            ReceptacleHelper.AssignUnnasignTillOrUserJournalLog
            (
                mOP,
                receptacle.Name,
                drawerNumber,
                dtl,
                new List<ClassStartAmount>(),
                PosCoreText.EJournalIds.TillEmployeesUnassign,
                ReceptacleEmployeeUnassignJournalType.Instance
            );

            // When the removal was mirrored, the other till gets its own balance lookup and
            // journal entry.
            if (assignToOtherTill)
            {
                result = ReceptacleHelper.GetReceptacleCashBalance(mOP, mReceptacleType, OpParameters.ServerBankOfflineSupported, otherTillDtl, out amount);
                if (result.IsFailed)
                {
                    CMLogger.LogAlways(result.ToLogString());
                }

                ReceptacleHelper.AssignUnnasignTillOrUserJournalLog
                (
                    mOP,
                    receptacle.Name,
                    drawerNumber,
                    otherTillDtl,
                    new List<ClassStartAmount>(),
                    PosCoreText.EJournalIds.TillEmployeesUnassign,
                    ReceptacleEmployeeUnassignJournalType.Instance
                );
            }

            CMLogger.LightLog(() =>string.Format(
                "Employees ({0}) have been unassigned from receptacle {1} successfully",
                selectedEmployees.Count,
                receptacle.Name.GetText(mOP.CurrentLangId)
            ));
            return CommandResult.Success;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Lets AssignToCashDrawer obtain the drawer number either from an operator prompt or from
        /// a fixed value, as QuickStart does.
        /// </summary>
        protected delegate CommandResult GetDrawerNumberDelegate(OpsProcessor ops, ETitlesIds titleID, EPromptsIds prompt, out int drawerNumber);

        /// <summary>
        /// Shared by AssignTillToCashDrawer and QuickStart. It runs these steps in order: select an
        /// unassigned till, look for an existing session of it, read its template, get the drawer
        /// number and confirm. It then sends the assignment, copies the other drawer's employees,
        /// journals it, opens the drawer and sets the action. Any failure before the confirmation
        /// leaves the server unchanged.
        /// </summary>
        protected CommandResult AssignToCashDrawer(GetDrawerNumberDelegate getDrawerNumber, int tillReceptacleNumber, out CGwReceptacleDetail receptacleDetail, out DbCmReceptacle receptacle) //see QuickStart
        {
            CMLogger.BufferDumpsLog(() => "TillReceptacle.AssignToCashDrawer()");
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - getDrawerNumber: {0}; tillReceptacleNumber: {1}",getDrawerNumber, tillReceptacleNumber));
            receptacle = null;
            receptacleDetail = null;
            int drawerNumber;
            string receptacleName = String.Empty;

            //Get List of Tills (and filter out the ones with workstations that are assigned already)
            CMLogger.GeneralLog(() => "Getting and selecting unassigned tills");
            // GetUnassignedTill returns success only with a till chosen, so receptacle is used
            // without further checks below.
            CommandResult result = GetUnassignedTill(tillReceptacleNumber, out receptacle);
            if (result.IsFailed)
            {
                return result;
            }

            if (receptacle != null)
            {
                receptacleName = receptacle.Name.GetText(mOP.CurrentLangId);
            }
          
            IList<CGwReceptacleDetail> currentlyAssignedTills;
            // Passing workstation 0 lists till details without a workstation filter, so an
            // existing session of the chosen till is found wherever it was last opened.
            result = ReceptacleHelper.GetReceptacleDetailsList(mOP, mReceptacleType, false, CMReceptacleState.UNDEFINED_RECEPTACLE_STATE, null, 0, false, 0, out currentlyAssignedTills);
            if (result.IsFailed)
            {
                return result;
            }

            //Verify if the till exists
            if (currentlyAssignedTills != null && currentlyAssignedTills.Count > 0)
            {
                // REL3.8.0.4 PAR 117 - If there are tills assigned to RVCs where the opening workstation does not exist, the Opening Assigned towards the next correct workstation.
                long receptacleID = (long)receptacle.CmReceptacleID;
                // A match means the till already has a session and is reattached to the drawer; no
                // match means a new session must be opened further down.
                receptacleDetail = currentlyAssignedTills.Where(r => r.mReceptacleID == receptacleID).FirstOrDefault();
            }

            //Check if cash drawer is open
            DbCmReceptacleTemplate template = mDS.ReadCmReceptacleTemplateByNum(mOP.CurrentWsRvcId, receptacle.CmReceptacleTemplateObjNum);
            if (template == null)
            {
                return new CommandResult(EErrorIds.ReceptacleTemplateNotMatched);
            }
            CMLogger.DetailLog(() => "Getting and selecting cash drawer");
            result = getDrawerNumber(mOP, OpParameters.TitleId, EPromptsIds.CashdrawerNumbers, out drawerNumber);
            if (result.IsFailed)
            {
                return result;
            }
   
            //confirm the cash drawer selection
            CMLogger.GeneralLog(() => string.Format("Getting user to confirm {0} to be assigned to cash drawer {1}", receptacleName, drawerNumber));
            // Declining here returns Cancelled before any server request is sent.
            if (!mOP.AskQuestion(EConfirmIds.AssignTillQuestion, receptacle.Name, drawerNumber))
            {
                return CommandResult.Cancelled;
            }

            CMTransactionType typeOfAssignment = CMTransactionType.CM_ASSIGN_TILL_TO_CASH_DRAWER;
            CGwReceptacleDetail emptyTillDtl = null;
            List<ClassStartAmount> startAmounts = new List<ClassStartAmount>();
            // No existing session: a new detail and its start amounts are prepared, and the
            // request type becomes CM_OPEN instead of a plain drawer assignment.
            if (receptacleDetail == null)
            {
                CMLogger.GeneralLog(() => "Opening till and preparing start amounts");
                result = PrepareNewReceptacleDetail(receptacle, template, out receptacleDetail, out emptyTillDtl, out startAmounts);
                if (result.IsFailed)
                {
                    return result;
                }
               
                typeOfAssignment = CMTransactionType.CM_OPEN;
            }
            else
            {
                // An existing session is reattached with a start amount of 0, so the journal and
                // balance logic do not count a start amount again.
                receptacleDetail.mStartAmount = 0;
            }

            //assign the selected drawer to the till in the database server
            CMLogger.GeneralLog(() => string.Format("Assigning {0} to cash drawer {1}", receptacleName, drawerNumber));
            // The template, empty-till detail and start amounts only carry data for the CM_OPEN
            // case; for a reattach they are null and empty.
            result = ReceptacleHelper.AssignTillToCashDrawer(mOP, typeOfAssignment, template, drawerNumber, receptacleDetail, emptyTillDtl, startAmounts);
            if (result.IsFailed)
            {
                return result;
            }

            //Display message that source bank transfer is incomplete 
            DisplaySourceTransferNotCompletedOfflineMessage();

                   
            //Calculate starting amount
            decimal amount = receptacleDetail.mStartAmount;
            // Only a newly opened till reads its cash balance, and a failure is only logged.
            if (typeOfAssignment == CMTransactionType.CM_OPEN)
            {
                result = ReceptacleHelper.GetReceptacleCashBalance(mOP, mReceptacleType, OpParameters.ServerBankOfflineSupported, receptacleDetail, out amount);
                if (result.IsFailed)
                {
                    CMLogger.LogAlways(result.ToLogString());
                }
            }

            //Auto unassign active employee to the till then assigning to the other drawer
            result = AssignOtherDrawerEmployees(receptacleDetail, drawerNumber);
            if (result.IsFailed)
            {
                return result;
            }

            //put info on the journal
            result = ReceptacleHelper.AssignUnnasignTillOrUserJournalLog
            (
                mOP,
                receptacle.Name,
                drawerNumber,
                receptacleDetail,
                startAmounts,
                PosCoreText.EJournalIds.TillAssign,
                ReceptacleAssignJournalType.Instance
            );

           
            //Open cash drawer
            CashDrawers.OpenCashDrawer(mOP, drawerNumber);
           
            // The action message shows the till name and the drawer it now occupies.
            mOP.LastAction = new Action(mOP.Text, EActionIds.AssignedTillToCashDrawer, new object[] { receptacle.Name, drawerNumber });

            CMLogger.GeneralLog(()=> "Sent CGwICMAssignTillToCashDrawerReq (Assignment) successfully");
            return CommandResult.Success;
        }

        /// <summary>
        /// Copies onto this till every employee of the other drawer's till who is not on it yet.
        /// Example: the other till has {A, B} and this one has {B}, so only A is assigned. A null
        /// or empty list on the other till ends with success and nothing sent.
        /// </summary>
        protected CommandResult AssignOtherDrawerEmployees(CGwReceptacleDetail receptacleDetail, int drawerNumber)
        {
            CMLogger.BufferDumpsLog(() => "TillReceptacle.AssignOtherDrawerEmployees()");
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - receptacleDetail: {0}; drawerNumber: {1}", receptacleDetail, drawerNumber));
            bool assignToOtherTill;
            CGwReceptacleDetail otherTillDtl = null;
            int otherDrawerNumber;

            CommandResult result = AssignEmployeesToBothDrawers(drawerNumber, receptacleDetail, out assignToOtherTill, out otherDrawerNumber, out otherTillDtl);
            if (result.IsFailed)
            {
                return result;
            }

            if (assignToOtherTill)
            {
                // Stays true only when this till has at least one employee; when false every
                // employee from the other till is taken.
                bool currentTillHasEmployee = true;
                List<CGwEmployeeInformationRsp> otherTillEmployees;
                result = ReceptacleHelper.GetEmployeesAssignedToTill(mOP, otherTillDtl, out otherTillEmployees);
                if (result.IsFailed)
                {
                    return result;
                }

                if (otherTillEmployees == null)
                {
                    return result;
                }

                if (otherTillEmployees.Count == 0)
                {
                    //Other till didn't have any employees so no need to move any
                    return result;
                }

                List<CGwEmployeeInformationRsp> currentTillEmployees;
                result = ReceptacleHelper.GetEmployeesAssignedToTill(mOP, receptacleDetail, out currentTillEmployees);
                if (result.IsFailed)
                {
                    return result;
                }

                if (currentTillEmployees == null)
                {
                    currentTillHasEmployee = false;
                }

                // currentTillEmployees is dereferenced only when it is not null.
                else if (currentTillEmployees.Count == 0)
                {
                    currentTillHasEmployee = false;
                }

                List<EmployeeInfo> selectedEmployees = new List<EmployeeInfo>();
                foreach (CGwEmployeeInformationRsp emp in otherTillEmployees)
                {
                    long empId = emp.mEmployeeID;
                    // embedded stays true while no employee on this till has the same id, and such
                    // an employee is then queued for assignment.
                    bool embedded = true;
                    if (currentTillHasEmployee)
                    {
                        foreach ( CGwEmployeeInformationRsp currentEmp in currentTillEmployees)
                        {
                            if (embedded && currentEmp.mEmployeeID == empId)
                            {
                                embedded = false;
                            }
                        }
                    }
                        
                    if (embedded)
                    {
                        EmployeeInfo empInfo = null;
                        // Employees missing from the data store are skipped instead of failing the
                        // copy.
                        DbEmployee dbEmp = mOP.DataStore.ReadEmployeeByID(new Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID(emp.mEmployeeID));
                        if (dbEmp != null)
                        {
                            empInfo = new EmployeeInfo(dbEmp, mOP);
                        }
                        
                        if (empInfo != null)
                        {
                            selectedEmployees.Add(empInfo);
                        }
                    }
                }

                // One request assigns all queued employees; an empty queue sends nothing and
                // returns the earlier success.
                if (selectedEmployees.Count > 0)
                {
                    result = ReceptacleHelper.AssignEmployeesToTill(mOP, receptacleDetail, drawerNumber, selectedEmployees);
                    return result;
                }

                return result;
            }

            //No other drawer needs employees
            return result;
        }
        
        /// <summary>
        /// Assigns one employee to the till unless the server already lists them, then sets the
        /// opened-till action with the employee's check name, the till name and the drawer in
        /// either case.
        /// </summary>
        protected CommandResult AssignEmployee(DbCmReceptacle receptacle, CGwReceptacleDetail receptacleDetail, DbEmployee employee, int drawerNumber)
        {
            CMLogger.BufferDumpsLog(() => "TillReceptacle.AssignEmployee()");
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - receptacle: {0}; receptacleDetail: {1}; employee: {2}; drawerNumber: {3}",
                receptacle, receptacleDetail, employee, drawerNumber));

            //Assign employee to the selected receptacle
            List<CGwEmployeeInformationRsp> employees;
            CommandResult result = ReceptacleHelper.GetEmployeesAssignedToTill(mOP, receptacleDetail, out employees);
            if (result.IsFailed)
            {
                return result;
            }
            
            // Ids are compared as long values on both sides.
            if (!employees.Any(e => e.mEmployeeID == (long)employee.EmployeeID)) //not previously assigned
            {
                EmployeeInfo emp = new EmployeeInfo(employee, mOP);
                List<EmployeeInfo> emps = new List<EmployeeInfo>();
                emps.Add(emp);
                result = ReceptacleHelper.AssignEmployeesToTill(mOP, receptacleDetail, drawerNumber, emps);
                if (result.IsFailed) //Pass the exception back to the call stack for System Error handling
                {
                    return result;
                }
            }

            //Set the Action message
            object[] printF4 = new object[] { CommandHandlerBase.GetEmplCheckName(employee), receptacle.GetName().ToString(), drawerNumber};
            mOP.LastAction = new Action(mOP.Text, EActionIds.OpenedTill, printF4);

            return CommandResult.Success;
        }

        /// <summary>
        /// Lists the tills tied to this workstation and operator through GetWorkstationTillDetails
        /// and has the operator choose one; getCashBalanace controls whether balances are loaded
        /// for the list. An empty list fails with NoTillsAvailable.
        /// </summary>
        protected override CommandResult GetOpenReceptacleSelection(ref CGwReceptacleDetail receptacleDetail, bool getCashBalanace)
        {
            CMLogger.BufferDumpsLog(() => "TillReceptacle.GetOpenReceptacleSelection()");
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - getCashBalanace: {0}",getCashBalanace));
            IList<CGwReceptacleDetail> tillList;
            CommandResult result = GetWorkstationTillDetails(out tillList, getCashBalanace);
            if (result.IsFailed)
            {
                return result;
            }
            
            if (tillList == null || tillList.Count == 0)
            {
                return new CommandResult(mNoneAvailableErrorId);
            }

            result = CashManagementUIHelper.GetValueFromRecordSelector(tillList, OpParameters.TitleId, EPromptsIds.SelectTill, mOP, false, ref receptacleDetail );
            return result;
        }
        
        /// <summary>
        /// When the revenue center allows counting assigned tills, the inherited open-till
        /// selection with balances is used. Otherwise the operator chooses from the list built by
        /// the SelectUnassignedTill selector.
        /// </summary>
        protected override CommandResult GetReceptaclesAvailableForCount(ref CGwReceptacleDetail receptacleDetail)
        {
            CMLogger.BufferDumpsLog(() => "TillReceptacle.GetReceptaclesAvailableForCount()");
            if (mOP.CheckSession.RvcParm.CmParameter.AllowCountOfAssignedTill)
            {
                return base.GetOpenReceptacleSelection(ref receptacleDetail, true);
            }

            CommandResult result =
                ReceptacleHelper.GetReceptacleListandSelectOne(
                    new SelectUnassignedTill(mOP, CMReceptacleState.UNDEFINED_RECEPTACLE_STATE, OpParameters.TitleId),
                    false,
                    0,
                    out receptacleDetail);

            if (result.IsFailed)
            {
                return result;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Reads till details filtered by the operator and workstation flags set in the
        /// constructor. It maps a no-match result and an empty list onto either the not-assigned or
        /// the none-available error.
        /// </summary>
        internal CommandResult GetWorkstationTillDetails(out IList<CGwReceptacleDetail> tillList, bool getCashBalance)
        {
            CMLogger.BufferDumpsLog(() => "TillReceptacle.GetWorkstationTillDetails()");
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - getCashBalance: {0}", getCashBalance));
            // With the constructor's flags both set, the filter is the signed-in employee session
            // and this workstation's id; either flag off widens the search to all employees or to
            // workstation 0.
            EmployeeSession empSession = OpParameters.RequireOperatorToBeAssigned ? mOP.EmplSession : null;
            long workstationID = OpParameters.RequireWorkstationAssignment ? (int)mOP.UwsDef.WorkstationID : 0;
            CommandResult result = ReceptacleHelper.GetReceptacleDetailsList
            (
                mOP,
                mReceptacleType,
                false,
                CMReceptacleState.UNDEFINED_RECEPTACLE_STATE,
                empSession,
                workstationID,
                getCashBalance,
                0,
                out tillList
            );

            //Per configuration I will get an answer to the prompt either expecting a selection
            //or some "magic value" to tell me that there are no assigned receptacles
            if (result.IsFailed && (PosCoreText.EPosCoreResultIds)result.InnerResult.IdEnum == PosCoreText.EPosCoreResultIds.cmNoReceptaclesFoundWithCriteria)
            {
                // Only this inner result is remapped; any other failure falls through to the next
                // check and is returned unchanged.
                return new CommandResult(mNotAssignedErrorId);
            }
            if (result.IsFailed)
            {
                return result;
            }
            
            if (tillList == null || tillList.Count == 0)
            {
                // An empty list while a drawer on this workstation records a till guid means the
                // operator is not on that till, giving the not-assigned error; with no drawer
                // holding a till, the error is none available.
                if (OpParameters.RequireOperatorToBeAssigned)
                {
                    if (!string.IsNullOrEmpty(mOP.UwsDef.DrawerOneTillGuid) || !string.IsNullOrEmpty(mOP.UwsDef.DrawerTwoTillGuid))
                    {
                        return new CommandResult(mNotAssignedErrorId);
                    }
                }
                return new CommandResult(mNoneAvailableErrorId);
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Runs after a till is closed by counting: the till is taken off its cash drawer and the
        /// success action names the till and drawer.
        /// </summary>
        protected override CommandResult AfterCloseOnCount(DbCmReceptacleTemplate template, CGwReceptacleDetail closingReceptacleDetail, decimal countedBalance, ITranslatableString closeReceptacleName)
        {
            CMLogger.BufferDumpsLog(()=> "TillReceptacle.AfterCloseOnCount()");
            CMLogger.UltimateDebugLog(()=> string.Format("Parameters - template: {0}; closingReceptacleDetail: {1}; countedBalance: {2}; closeReceptacleName",template,closingReceptacleDetail,countedBalance,closeReceptacleName));

            CommandResult result = ReceptacleHelper.UnassignTillFromCashDrawer(mOP, closingReceptacleDetail);
            if (result.IsFailed)
            {
                return result;
            }

            mOP.LastAction = new Action(mOP.Text, EActionIds.UntillTillSuccess, new object[] { closeReceptacleName, ReceptacleHelper.GetDrawerNumber(mOP, closingReceptacleDetail.mGuid)});
            return CommandResult.Success;
        }

        /// <summary>
        /// Makes the operator choose an open till without loading balances, then applies the
        /// allow-all setting to it through the overload below.
        /// </summary>
        internal CommandResult AllowAllUsers(bool allowAll)
        {
            CMLogger.BufferDumpsLog(()=> "TillReceptacle.AllowAllUsers()");
            CMLogger.UltimateDebugLog(()=> string.Format("Parameters - alowAll: {0}", allowAll));
            // Validate Message Est. L8RRQST-1245
            CommandResult result = ReceptacleHelper.CheckLocalMRequestsProcessed(mOP, this.mReceptacleType);
            if (result.IsFailed)
            {
                return result;
            }

            CGwReceptacleDetail receptacleDetail = null;
            result = GetOpenReceptacleSelection(ref receptacleDetail, false);
            if (result.IsFailed)
            {
                return result;
            }

            return AllowAllUsers(allowAll, receptacleDetail);
        }

        /// <summary>
        /// Builds an allow-access or disallow-access transaction for the till depending on
        /// allowAll. It sends the transaction as a receptacle update and, on success, shows the
        /// matching message and stores it as the last action.
        /// </summary>
        internal CommandResult AllowAllUsers(bool allowAll, CGwReceptacleDetail selectedReceptacle)
        {
            
            CGwICMTransactionDetail detail = ReceptacleHelper.GetNewTransactionDetail(selectedReceptacle, allowAll ? CMTransactionType.CM_ALLOW_ACCESS : CMTransactionType.CM_DISALLOW_ACCESS, this.mOP);
            // The access change is recorded against the cash class by copying the cash class id
            // into the class id.
            detail.mClassId = detail.mCashClassId;
            CommandResult result = ReceptacleHelper.UpdateReceptacleDetails(selectedReceptacle, detail, allowAll ? CMTransactionType.CM_ALLOW_ACCESS : CMTransactionType.CM_DISALLOW_ACCESS, false, this.mOP);
            if (result.IsFailed)
            {
                return result;
            }

            EActionIds actionMessage = allowAll ? EActionIds.AllUsersAllowed : EActionIds.AllUsersDisallowed;
            mOP.ShowMessage(actionMessage, ReceptacleHelper.GetReceptacleName(selectedReceptacle, mOP, false));
            mOP.LastAction = new Action(mOP.Text, actionMessage, ReceptacleHelper.GetReceptacleName(selectedReceptacle, mOP, false));
            return CommandResult.Success;
        }

        /// <summary>
        /// Returns 0, meaning no drawer, unless this workstation has a drawer without a till and
        /// the operator agrees to choose one. Example: 2 drawers with 1 till assigned leaves 1
        /// unassigned, so the question is asked and a yes opens the drawer selection.
        /// </summary>
        protected override int GetCashDrawerToUseWhenReopeningSession(CGwReceptacleDetail receptacleDetail)
        {
            int drawerNumber = 0;
            int unassignedDrawers = mOP.UwsDef.CashDrawers - CashDrawers.NumberTillsAssigned(mOP);
            if (unassignedDrawers > 0)
            {
                if (mOP.AskQuestion(EPromptsIds.CashierToChooseCashdrawer, ReceptacleHelper.GetReceptacleName(receptacleDetail, mOP, false)))
                {
                    if (unassignedDrawers >= 1)
                    {
                        CashManagementUIHelper.GetCashDrawerFromUnAssignedTillsSelection(mOP, ETitlesIds.CashManagement, EPromptsIds.CashdrawerNumbers, out drawerNumber);
                    }
                    else
                    {
                        drawerNumber = CashDrawers.DrawerOneHasTillAssigned(mOP) ? 2 : 1; // Use drawer where assigned Till is not open
                    }
                }
            }
            return drawerNumber;
        }
        #endregion

        /// <summary>
        /// Builds a no-sale transaction from the first till detail in the list. It fails on an
        /// empty list or on drawer 0, and transDetail is a new empty detail on those failures
        /// rather than null. The activity text joins the no-sale text, the drawer and the reason
        /// name if any.
        /// </summary>
        internal CommandResult BuildNoSaleTransaction(IList<CGwReceptacleDetail> receptacleDetailsList, long drawerNumber, Descriptor reasonCode, out CGwICMTransactionDetail transDetail)
        {
            CommandResult result = CommandResult.Success;
            transDetail = new CGwICMTransactionDetail();

            if (receptacleDetailsList == null || receptacleDetailsList.Count == 0)
            {
                return new CommandResult(EErrorIds.UnableToDetermineTransactionInformation); 
            }

            if (drawerNumber == 0)
            {
                return new CommandResult(EErrorIds.InvalidCashDrawer); 
            }

            // Only the first detail in the list is used, with its session number.
            CGwReceptacleDetail receptacle = receptacleDetailsList.FirstOrDefault();

            transDetail = ReceptacleHelper.GetNewTransactionDetail(receptacle, CMTransactionType.CM_NO_SALE, mOP);
            transDetail.mReasonId = reasonCode.DescID;
            transDetail.mReasonName = reasonCode.Name.GetText(mOP.CurrentLangId);
            transDetail.mReceptacleSessionNumber = receptacle.mSessionID;
            ////2005-910 milestone 3 Use Currency class configured for till will be used for receptacle before No Sale
            transDetail.mClassId = (long)ReceptacleHelper.GetCashCmClassId(mOP);
            // Example: drawer 2 with reason "Change" gives the no-sale text, then " | 2", then " |
            // Change"; an empty reason name leaves off the last part.
            transDetail.mActivityInfo = mOP.OpsContext.OpsTranslatedText.GetString(EECMDpsMessagesIds.NoSale) + " | " + drawerNumber;
            
            if (!string.IsNullOrEmpty(transDetail.mReasonName))
            {
                transDetail.mActivityInfo += " | " + transDetail.mReasonName;
            }

            return result;
        }

        /// <summary>
        /// Audits a till session (the one given, else the one the user selects): each employee
        /// assigned to it is asked in turn for the tips they declare outside a tender, and each
        /// amount is posted as that employee's direct tips with its chit and journal. A zero amount
        /// posts nothing; cancelling an entry stops the audit.
        /// </summary>
        internal CommandResult TillAudit(CGwReceptacleDetail tillDetail)
        {
            CMLogger.BufferDumpsLog(() => "TillReceptacle.TillAudit()");
            CommandResult result = ReceptacleHelper.CheckLocalMRequestsProcessed(mOP, mReceptacleType);
            if (result.IsFailed)
                return result;

            // A null detail means the caller did not choose a till, so the operator picks one with
            // cash balances loaded.
            if (tillDetail == null)
            {
                result = GetOpenReceptacleSelection(ref tillDetail, true);
                if (result.IsFailed)
                    return result;
            }

            // A till with no assigned employees fails before any amount is asked for.
            if (tillDetail.mAssignedEmployees == null || tillDetail.mAssignedEmployeesCount == 0)
                return new CommandResult(EErrorIds.AssignedToNoUser);

            // Take limits the loop to the first mAssignedEmployeesCount ids. Example: an array of
            // 10 with a count of 2 walks only two employees.
            foreach (long employeeId in tillDetail.mAssignedEmployees.Take(tillDetail.mAssignedEmployeesCount))
            {
                DbEmployee employee = mOP.DataStore.ReadEmployeeByID(new Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID(employeeId));
                // An id with no data-store record is skipped without a prompt.
                if (employee == null)
                    continue;

                decimal amount = 0;
                // The prompt names the employee; the amount starts at 0 and is replaced by what
                // the operator enters.
                result = mOP.GetAmountFromKeyboardAreaOrUser(new Input.KeyboardData(), OpParameters.TitleId,
                    new TranslatableFormatter(EPromptsIds.EnterDirectAmount, mOP.Text, employee.FullName), ref amount);
                if (result.IsFailed)
                    return result;

                // A fresh direct-tip helper is built for each employee, and mTransEmplDbId points
                // the posting at that assigned employee rather than at the signed-in user. A
                // thrown CommandResultException becomes the returned result, and employees handled
                // earlier in the loop keep their posted tips.
                try
                {
                    Operations.TipSupport tip = new Operations.TipSupport(mOP, new Input.KeyboardData(), Operations.TipSupport.TipType.Direct, Operations.TipSupport.EmployeeType.SignedInUser);
                    tip.mTipTotal = amount;
                    tip.mTransEmplDbId = employeeId;
                    tip.PostTipTotals();
                }
                catch (CommandResultException ex)
                {
                    return ex.CmdResult;
                }
                // The chit and journal are printed only after posting succeeds, with the signed-in
                // employee passed as the last argument.
                Operations.TipSupport.PrintTipChitAndJournal(mOP, employee, true, amount, mOP.EmplSession.Employee);
            }
            return CommandResult.Success;
        }
    }
}
