/*
 * Runs the add-check and transfer-check command. When a check transaction is already open,
 * AddCheck merges another chosen check into it through AddTheCheck. When none is open,
 * TransferCheck picks a chosen check up and reassigns it to the signed-in employee or to a given
 * employee. Both paths choose a revenue center and a check summary through the virtual
 * SetRevenueCenter and GetCheck hooks, then load the full check by its guid. They then test
 * privileges and compatibility, post totals, flush to the database, write the journal, raise
 * preview then post events and update table management. Most failures after the source check is
 * loaded release it through AbortAddOrTransferCheck or AbortCheckPickup. The fields mRvcId,
 * mTitleId and mIncludeCurrentEmployeesChecks must be set before the check lookups read them.
 */
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Elmetor.Ops.OpsText;
using Elmetor.TotalsPosting;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.Ops.Communications;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Transaction;
using Elmetor.Ops.Input;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.Ops.PosCoreText;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility;
using Elmetor.Ops.Operations;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Printing;
namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Command handler shared by the add and transfer flows; RunCommand chooses the flow from
    /// whether a check transaction is active, and the protected helpers let subclasses supply how
    /// the revenue center and the check are chosen.
    /// </summary>
    internal class AddTransferCheck : CommandHandlerBase
    {

        #region Protected Properties
        /// <summary>
        /// Revenue center searched for candidate checks; written by SetRevenueCenter or
        /// SetRevenueCenterFromRvcIndex and read by every GetCheckBy helper through GetCheckList.
        /// </summary>
        protected RevCtrID mRvcId;

        /// <summary>
        /// Title shown on every prompt of this command; TransferCheck() switches it to the transfer
        /// title before any prompt is raised.
        /// </summary>
        protected ETitlesIds mTitleId = ETitlesIds.ADDCHECKTIT;
        /// <summary>
        /// Passed to the check list filter; it stays true for the add flow, TransferCheck() sets it
        /// false, and GetCheckList forces it back to true when searching a revenue center other
        /// than the workstation's.
        /// </summary>
        protected Boolean mIncludeCurrentEmployeesChecks = true;

        #endregion

        #region Public
        /// <summary>
        /// Picks the given check up into the session and makes it owned by this workstation's
        /// employee, or by the employee whose id is in transferToEmployeeFromUs when that is not 0.
        /// alreadyHaveClaimedOwnership tells whether the self-pickup rejection below must also
        /// release the check. Returns Success, Cancelled, or a failure carrying an error id.
        /// </summary>
        public CommandResult TransferCheck(CGwCheck check, bool overrideOpenOnSystem, bool overrideOwnedByOfflineUws, long transferToEmployeeFromUs, bool alreadyHaveClaimedOwnership)
        {
            CommandResult result = CommandResult.Success;
            // Compares the source check's revenue center with the session check's; the flag picks
            // the add or transfer privilege and decides whether table and group data are cleared
            // after pickup.
            bool toRvcIsthisRvc = check.total.RevCtrDbId == CS.GuestCheck.RevenueCenterID.Value;
            // Blocks an employee from taking their own check in the same revenue center when the
            // check is not owned on a system and no other employee is named. Example: employee 12
            // owns a check in this revenue center and transfers to 0, which yields
            // STAFFCANTPICKUPFROMITSELF.
            if (BitUtils.CheckBit(check.total.Status, CheckStatusBit.ownedOnSystem) == false
                && transferToEmployeeFromUs == 0 && CS.TransState.EmployeeSession.Employee.EmployeeID == check.total.EmployeeID && toRvcIsthisRvc)
            {
                if (alreadyHaveClaimedOwnership)
                {
                    AbortAddOrTransferCheck(check);
                }
                return new CommandResult(EErrorIds.STAFFCANTPICKUPFROMITSELF);
            }
            // check trans priv
            TransactionPrivileges trans = toRvcIsthisRvc ? TransactionPrivileges.addCheckTo 
                                                         : TransactionPrivileges.transferCheckTo;
            EAuthorizationIds auth = toRvcIsthisRvc ? EAuthorizationIds.ADD_CHECK_TO_ID
                                                    : EAuthorizationIds.XFER_CHECK_TO_ID;
            // Tests the "to" side privileges here; AddTheCheck tests the matching "from"
            // privileges for the add flow. A refusal releases the check and cancels quietly.
            if (!OP.CheckEmployeeTransAuth(trans, auth))
            {
                AbortAddOrTransferCheck(check);
                return CommandResult.Cancelled;
            }

            // Captured before pickup because PickupCheck refuses a non-training check while
            // training mode is active.
            bool training = CS.TransState.TrainingModeActive;

            // 'pickup check
            result = PickupCheck(ref result, check, overrideOpenOnSystem, overrideOwnedByOfflineUws, training);
            // PickupCheck has already run AbortCheckPickup on its own failures, so the result is
            // returned without a further release.
            if (result.IsFailed)
            {
                return result;
            }

            // A check brought in from another revenue center keeps no table, table name, table
            // number or group number, because those values belong to the source revenue center.
            if (toRvcIsthisRvc == false)
            {
                CS.GuestCheck.DiningTableID = default(DiningTableID);
                CS.GuestCheck.DiningTableName = string.Empty;
                CS.GuestCheck.DiningTableNum = 0;
                CS.GuestCheck.GroupNum = 0;
            }

            // 'save, reset and re-attach servers
            Elmetor.PosCore.DataStore.DbRecords.DbEmployee currCheckEmployee = CS.GuestCheck.CheckEmployee;

            // The previous owner, saved just above, is needed later for the team rebuild and the
            // journal entry. A target of 0 means the current session's employee becomes the owner.
            if (transferToEmployeeFromUs == 0)
            {
                CS.GuestCheck.SetCheckEmployee(CS.EmplSession, true);
            }
            else
            {
                EmployeeSession transferEmp = new EmployeeSession();
                // Employee definitions are read from the data store into a fresh session so the
                // named employee can own the check without signing in here.
                if (transferEmp.ReadDefinitions(OP.DataStore, new EmployeeID(transferToEmployeeFromUs)) == true)
                {
                    CS.GuestCheck.SetCheckEmployee(transferEmp, true);
                }
                else
                {
                    // The check has already been picked up at this point, so it is released before
                    // returning.
                    AbortAddOrTransferCheck(check);
                    return new CommandResult(EErrorIds.EMPLOYEEDBREADERR);
                }
            }

            // the transfer has been done by employee. New team members has to be inserted: original operator kept, transfered employee added, original teammembers but removed transfered employee.

            if (CS.GuestCheck.TeamObjectNum > 0)
            {
                // Only checks that carry a team reach this block; the team is rebuilt only when
                // the new owner is not already one of its members.
                DbTeamDef teamCheck;
                EmployeeInfoList teamMemberListInfo = new EmployeeInfoList();
                OpsTeamServiceMainDialogRequest teamServiceRequest = new OpsTeamServiceMainDialogRequest(CS.OpsProc.Text);
                OpsTeamMemberRequest teamServiceRequestTeamMember = new OpsTeamMemberRequest(CS.OpsProc.Text);
                EmployeeID transferedEmpoyeeID = CS.GuestCheck.CheckEmployee.EmployeeID;
                EmployeeID origEmployeeID = currCheckEmployee.EmployeeID;
                int checkTeamID = CS.GuestCheck.TeamObjectNum;
                // When the new owner already belongs to the check's team, membership is left
                // unchanged and no new team is created.
                if (CS.OpsProc.DataStore.IsEmployeeIDATeamMemberInATeam_ByTeamObjectNumber(checkTeamID, transferedEmpoyeeID) == false)
                {
                    // Fills the team member request from the old team's members minus the original
                    // owner, plus the new owner; teamCheck is not read afterwards in this method.
                    FormNewTeamMembersIncludingTransferEmployeeExcludingOriginalChkOperator(teamServiceRequestTeamMember, transferedEmpoyeeID, origEmployeeID, checkTeamID, out teamCheck, teamMemberListInfo);

                    bool showMsg = false;
                    int checkTeamObjNum = 0;
                    int newTeamID = 0;
                    // The culture's format is cloned so that changing the separators does not
                    // alter the shared culture object.
                    DateTimeFormatInfo localDTFormat = (DateTimeFormatInfo)CS.OpsProc.CurrentCultureInfo.DateTimeFormat.Clone();
                    localDTFormat.DateSeparator = ".";
                    localDTFormat.TimeSeparator = ".";
                    // Builds the new team label: the check open date in the short date pattern
                    // with '.' separators, then '.', the 12-hour open time as hh.mm.ss with no
                    // AM/PM marker, and a trailing colon.
                    string currDateTime = string.Format("{0}:", (CS.GuestCheck.CheckOpenTime.Date.ToString("d", localDTFormat) + "." + CS.GuestCheck.CheckOpenTime.ToString("hh.mm.ss")));
                    //below where the actual CAP transaction takes place and the new team is created. The integrity of the other members of the old team should not be corrouped we just use what they have to create new.
                    UtilityTeamService.SendAddedTeamToCAPAndLOCAL(teamServiceRequest, currDateTime, ref checkTeamObjNum, ref newTeamID, teamServiceRequestTeamMember, CS.OpsProc, ref showMsg);
                    // showMsg is set by the team service when sending the new team fails; the
                    // employee sees the message, but the transfer continues with the old team
                    // number.
                    if (showMsg)
                    {
                        CS.OpsProc.ShowMessage(EErrorIds.TNSFERCHKTONEWTEAMFAILED);
                    }
                    // The check's team number changes only when the service returned a positive
                    // object number.
                    if (checkTeamObjNum > 0)
                    {
                        CS.GuestCheck.TeamObjectNum = checkTeamObjNum == 0 ? newTeamID : checkTeamObjNum;
                    }

                }
            }

            // 'set SIM variables for transfer
            SetSimVariables(CS.GuestCheck);

            // 'fire preview events
            
            OpsTransferCheckEventArgs previewArgs = new OpsTransferCheckEventArgs();
            // Extensions can veto the transfer in the preview event; a veto releases the check
            // before anything is flushed.
            previewArgs.SetPreviewEvent();
            if (OP.RaisePreviewEvents(previewArgs) == false)
            {
                AbortAddOrTransferCheck(check);
                return CommandResult.Cancelled;
            }

            // and flush
            if (new RevCtrID(check.rvcDbId) != CS.GuestCheck.RevenueCenterID)
            {
                // When the check's stored revenue center differs from the session check's, the
                // stored serving period id is refreshed from the check's current ServingPeriod.
                CS.GuestCheck.CheckServingPeriodID = CS.GuestCheck.ServingPeriod.ServingPeriodID;
            }

            FlushCheckToDatabase flushProc = new FlushCheckToDatabase();
            // Writes the transferred check, with its new owner, table data and team, to the local
            // database before totals are posted.
            result = flushProc.Execute(CS, OP, this, true, false);

            // A flush failure happens after pickup, so the check's open-on-system state is
            // cancelled before returning.
            if (result.IsFailed)
            {
                AbortAddOrTransferCheck(check);
                return result;
            }

            
            CGwCheck transferCheck = check; //we are passing what we received back to him.
            AppOfflineInfo appOfflineInfoFeature;
            // Posts the transfer to totals with isAddCheck false; the offline info produced here
            // is not used again in this flow.
            PostTotalsForAddCheckorTransferCheck(transferCheck, out appOfflineInfoFeature, false);

            // 'journal
            SendAddOrTransferDetailsToJournal(CS.GuestCheck, currCheckEmployee, ECheckStatesIds.TRANSFERRED);

            // 'fire post events
            OP.RaiseEvents(previewArgs);

            // Table management receives the dining table read for the source revenue center and
            // the check's current table id, which is the cleared default when the check changed
            // revenue center.
            TMSCheckTransferUpdate tmsCheckTransferUpdate = new TMSCheckTransferUpdate(this);
            tmsCheckTransferUpdate.SendUpdate( // send the table change to TMS
                CS.RvcConfig,
                this.DS.ReadDiningTableByID(check.total.RevCtrDbId,
                CS.GuestCheck.DiningTableID));

            // 'set a flag to indicate that an add/transfer has occured
            CS.TF_CHK_ADD_XFER = true;
            // The transfer line is queued for printing only when PageNumber is above zero, the
            // same test the round-by-round print helpers use.
            if (CS.GuestCheck.PageNumber > 0)
            {
                CS.GuestCheck.TF_PRINT_CHK_XFER_LINE = true;
            }

            return CommandResult.Success;
        }
        #endregion

        #region Protected
        /// <summary>
        /// Transfer starts from an idle workstation, so the command must be reachable without an
        /// open transaction.
        /// </summary>
        protected override bool AllowedWithNoTransaction() { return true; }
        /// <summary>
        /// Always requires a signed-in employee; with an open check, that check must also be fully
        /// started and idle, not a return, void, closed-check adjust, credit card posting or chain
        /// detail, and must have an active order type.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            CommandResult trs;
            trs = TestState(TestEmployeeSignedIn);

            if (TransactionActive)
            {
                trs = TestState(TestTransFullyStartedAndIdle | TestReturnNotAllowed | TestVoidNotAllowed | TestNotClosedCheckAdjust |
                  TestNotCreditCardPosting | TestOrderTypeActive | TestChainDetailNotAllowed);
            }
            return trs;
        }

        /// <summary>
        /// The explicit entrypoint to this class, easier to read
        /// later.
        /// </summary>
        /// <returns>latest command, preferably an error</returns>
        protected override  CommandResult RunCommand()
        {
            // Clears the detail area if the workstation option requires it before either flow
            // starts prompting.
            OP.ClearDetailOnScreenWhenWorkstationOptionSaysNotTo(true);

            //we need to stop here if its a DTO check
            if (this.TransactionActive)
            {
                // Nothing may be added into a DTO check; the error text names the check's order
                // type in the current language.
                if (CS.GuestCheck.IsDTOCheck)
                {
                    DbOrderType orderType = DS.ReadOrderTypeByID(CS.GuestCheck.OrderTypeID);
                    return new CommandResult (EErrorIds.CANT_ADD_XFER_TO_DTO_CHECK,
                     orderType.Name.GetText(OP.CurrentLangId));
                }
                // An open check means the chosen check is merged into it; otherwise the chosen
                // check is picked up as a transfer.
                return AddCheck();
            }
            else
            {
                return TransferCheck();
            }
        }
        #region Virtual methods
        /// <summary>
        /// Base hook returning Success with a null summary, which both flows treat as "stop without
        /// change". GetCheckByList, GetCheckByNumberRvc and GetCheckByTableRvc match this signature
        /// for handlers that override it.
        /// </summary>
        protected virtual CommandResult GetCheck(out CGwCheckSummary checkSummary)
        {
            checkSummary = null;
            return CommandResult.Success;
        }

        /// <summary>
        /// Default revenue center is the workstation's own; PromptForAndSetRevenueCenter lets the
        /// employee choose one instead.
        /// </summary>
        protected virtual CommandResult SetRevenueCenter()
        {
            this.mRvcId = OP.CurrentWsRvcId;
            return CommandResult.Success;
        }
        #endregion

        /// <summary>
        /// Release used during pickup, once the check is loaded into the session: cancels its
        /// open-on-system state and returns the transaction state to a new-transaction start.
        /// </summary>
        protected void AbortCheckPickup()
        {
            this.OP.CancelCheckOpenOnSystem(this.CS.GuestCheck, false);
            this.TransState = ETransState.NewTransInit;
        }

        /// <summary>
        /// Release used after pickup or in the add flow: posts a cancel of the check's
        /// open-on-system state through the session's posting interface for this workstation, with
        /// a wait prompt shown while it runs.
        /// </summary>
        protected void AbortAddOrTransferCheck(CGwCheck check)
        {
            AppOfflineInfo info = new AppOfflineInfo(this.OP);
            info.AppCanCancel = false;
            OP.SetPromptArea(EPromptsIds.APPMSGWAIT);
            PostTotals.CancelCheckOpenOnSystem(info, CS.TransState.PostingInterface, check, false, CS.UwsDef.WorkstationID);
            OP.SetReadyPrompt();
        }


        /// <summary>
        /// True while the session has an open check transaction; RunCommand uses it to choose
        /// between the add and transfer flows.
        /// </summary>
        protected bool TransactionActive
        {
            get
            {
                return CS.GuestCheck.CheckTransactionIsActive;
            }
        }

        /// <summary>
        /// Calls CheckInfoRepository.GetFilteredList(...)
        /// </summary>
        /// <param name="rvcId">Revenue Center ID</param>
        /// <param name="checkNumber">Check Number</param>
        /// <param name="tableNumber">Table Number</param>
        /// <returns>CGwCheckSummary list</returns>
        protected List<CGwCheckSummary> GetCheckList(RevCtrID rvcId, int checkNumber, int tableNumber)
        {
            // The list starts empty so that every early exit returns an empty list, never null.
            List<Elmetor.TotalsPosting.CGwCheckSummary> checkList = new List<Elmetor.TotalsPosting.CGwCheckSummary>();

            CGwGetCheckSummaryReq filter = OP.Filter;
            // Without a filter from the operations layer, no search runs and callers see an empty
            // list and report no checks.
            if (filter == null)
            {
                return checkList;
            }

            // Searching another revenue center always includes the current employee's checks.
            // Because this is a field, the value also holds for later calls.
            if (OP.CurrentWsRvcId != rvcId)
            {
                //if we are picking up from another rvc, include all the checks regardless of whether theyre on the system
                mIncludeCurrentEmployeesChecks = true;
            }

            // Builds the base filter for the chosen revenue center, then narrows it by check
            // number and table number; GetCheckByList passes 0 for both.
            CheckListFilter checkListFilter = PickUpCheckUtils.GetCheckFilter(OP, (int)rvcId, mIncludeCurrentEmployeesChecks);
            checkListFilter.mCheckNumber = checkNumber;
            checkListFilter.mTableNumber = tableNumber;

            // When a check is open, its own guid is excluded so the open check cannot be added
            // into itself.
            if (OP.CheckTransactionIsActive)
            {
                checkListFilter.mGuidToIgnore = ConvertUtils.StringToCGwDruid(CS.GuestCheck.Guid);
            }

            checkList = OP.CheckInfoRepository.GetFilteredList(checkListFilter);

            return checkList;
        }

        /// <summary>
        /// Two steps: the prompt returns a transfer index, not a revenue center id, and the index
        /// is then mapped to the configured revenue center stored in mRvcId.
        /// </summary>
        protected CommandResult PromptForAndSetRevenueCenter()
        {
            int rvcIndex = 0;
            CommandResult result;

            result = PromptForRvc(out rvcIndex);
            if (result.IsFailed) return result;

            result = SetRevenueCenterFromRvcIndex(rvcIndex);

            if (result.IsFailed) return result;

            return CommandResult.Success;
        }

        /// <summary>
        /// Offers the revenue centers configured for add and transfer, each entry keyed by its
        /// transfer index. No configured entry gives PICKUPNODEST; closing the prompt without a
        /// choice gives Cancelled.
        /// </summary>
        protected CommandResult PromptForRvc(out int selectedRvcIndex)
        {
            selectedRvcIndex = 0;

            SelectionRequest selectionReq = new SelectionRequest();
            selectionReq.Init(OP.Text, mTitleId,EPromptsIds.SELECTREV );

            foreach (DbAddTransferRevenueCenter rvcDef in this.CS.TransState.RvcParm.AddTransferRevenueCenters)
            {
                selectionReq.Add(rvcDef.XferIndex, OP.GetRevenueCenterName(rvcDef.RevCtrID));
            }

            if (selectionReq.Entries.Count == 0)
            {
                return new CommandResult(EErrorIds.PICKUPNODEST);
            }

            OP.RunRequest(selectionReq);

            if (selectionReq.SelectedEntry == null)
            {
                return CommandResult.Cancelled;
            }

            // The entry number is the transfer index that SetRevenueCenterFromRvcIndex looks up.
            selectedRvcIndex = (int)selectionReq.SelectedEntry.Number;
            return CommandResult.Success;
        }

        protected CommandResult GetCheckByList(out CGwCheckSummary checkSummary)
        {
            CommandResult result;
            checkSummary = null;

            // Lists every eligible check in mRvcId; a check number and table number of 0 are
            // passed to the filter.
            List<CGwCheckSummary> checkList = GetCheckList(mRvcId, 0, 0);

            if (checkList.Count == 0)
            {
                // An empty list ends the command before any prompt is shown.
                return new CommandResult(EErrorIds.PICKUPNOCHKSFND);
            }

            result = PickUpCheckUtils.RunRequestAndCheckUserResponse(OP, ref checkSummary, checkList, mTitleId);
            // Cancel or failure from the list prompt is returned as is, so checkSummary is only
            // read below after a real selection.
            if (result.IsCancelled || result.IsFailed) return result;

            //is it a DTO check?
            if (checkSummary.mOrderMethodObjNum > 0)
            {
                // A positive order method number marks the chosen check as DTO. The error differs
                // by flow: adding into an open check versus transferring a DTO check. Both name
                // the order type.
                DbOrderType orderType = DS.ReadOrderTypeByID(new OrdTypeID (checkSummary.mOrderTypeDbId));
                if (OP.CheckSession.GuestCheck.CheckTransactionIsActive)
                {
                    return new CommandResult(EErrorIds.CANT_ADD_XFER_TO_DTO_CHECK,
                    orderType.Name.GetText(OP.CurrentLangId));
                }
                return new CommandResult(EErrorIds.CANT_ADD_XFER_CHECK_TYPE_IS_DTO,
                    orderType.Name.GetText(OP.CurrentLangId));

            }
            return result;

        }

        protected CommandResult GetCheckByNumberRvc(out CGwCheckSummary checkSummary)
        {
            int checkNumber;
            checkSummary = null;
            // A check number of 0 is treated as no entry and cancels the command.
            checkNumber = this.GetCheckNumber(mTitleId);
            if (checkNumber == 0) return CommandResult.Cancelled;

            List<CGwCheckSummary> checkList = this.GetCheckList(this.mRvcId, checkNumber, 0);

            // No match whose number equals the open check's is reported as adding the own check;
            // GetCheckList had excluded that check by its guid.
            if (checkList.Count == 0 && checkNumber == CS.GuestCheck.CheckNumber)
            {
                return new CommandResult(EErrorIds.ADDOWNCHECK);
            }

            return SelectCheck(ref checkSummary, checkList);
        }

        protected CommandResult GetCheckByTableRvc(out CGwCheckSummary checkSummary)
        {
            checkSummary = null;
            // Same DTO rejection as in RunCommand, done before the table prompt so the employee is
            // not asked for a table first.
            if (this.TransactionActive && CS.GuestCheck.IsDTOCheck)
            {
                DbOrderType orderType = DS.ReadOrderTypeByID(CS.GuestCheck.OrderTypeID);
                return new CommandResult(EErrorIds.CANT_ADD_XFER_TO_DTO_CHECK,orderType.Name.GetText(OP.CurrentLangId));
            }

            int tableNumber = 0;

            // Cancels when the table prompt is dismissed or when table 0 is entered.
            if (this.GetTableNumber(out tableNumber, mTitleId, EPromptsIds.ENTERTABLE, (int)this.mRvcId) == false)
            {
                return CommandResult.Cancelled;
            }

            if (tableNumber == 0)
            {
                return CommandResult.Cancelled;
            }

            // Lists checks on the entered table in mRvcId and lets SelectCheck pick one.
            CommandResult result = this.SelectCheck(ref checkSummary, this.GetCheckList(this.mRvcId, 0, tableNumber));
            if (result.IsCancelled || result.IsFailed) return result;

            //is it a DTO check?
            if (checkSummary.mOrderMethodObjNum > 0)
            {
                DbOrderType orderType = DS.ReadOrderTypeByID(new OrdTypeID(checkSummary.mOrderTypeDbId));
                if (OP.CheckSession.GuestCheck.CheckTransactionIsActive)
                {
                    return new CommandResult(EErrorIds.CANT_ADD_XFER_TO_DTO_CHECK,orderType.Name.GetText(OP.CurrentLangId));
                }
                return new CommandResult(EErrorIds.CANT_ADD_XFER_CHECK_TYPE_IS_DTO, 
                     orderType.Name.GetText(OP.CurrentLangId));
            }
            return result;
        }

        protected CommandResult SelectCheck(ref CGwCheckSummary checkSummary, List<CGwCheckSummary> checkList)
        {
            CommandResult result;
            // An empty list gives NOSUCHCHK rather than a prompt.
            if (checkList.Count == 0)
            {
                return new CommandResult(EErrorIds.NOSUCHCHK);
            }

            // The shared picker chooses among the matching checks using this command's title;
            // cancel or failure leaves checkSummary unread.
            result = PickUpCheckUtils.SelectCheck(this, this.mTitleId, true, ref checkSummary, checkList);
            if (result.IsCancelled || result.IsFailed) return result;

            //is it a DTO check?
            if (checkSummary.mOrderMethodObjNum > 0)
            {
                // Same DTO test as the other selection helpers, applied to whichever check was
                // picked.
                DbOrderType orderType = DS.ReadOrderTypeByID(new OrdTypeID(checkSummary.mOrderTypeDbId));

                if (OP.CheckSession.GuestCheck.CheckTransactionIsActive)
                {
                    return new CommandResult(EErrorIds.CANT_ADD_XFER_TO_DTO_CHECK,orderType.Name.GetText(OP.CurrentLangId));
                }
                return new CommandResult(EErrorIds.CANT_ADD_XFER_CHECK_TYPE_IS_DTO,
                     orderType.Name.GetText(OP.CurrentLangId));
            }

            return result;

        }

        protected CommandResult SetRevenueCenterFromRvcIndex(long rvcIndex)
        {
            // Linear search that keeps the first entry whose transfer index matches. For example,
            // index 2 stores that entry's revenue center in mRvcId; an index that no entry has
            // gives PICKUPNODEST.
            DbAddTransferRevenueCenter selectedRevenueCenter = null;

            foreach (DbAddTransferRevenueCenter rvcDef in this.CS.TransState.RvcParm.AddTransferRevenueCenters)
            {
                if (rvcDef.XferIndex == rvcIndex)
                {
                    selectedRevenueCenter = rvcDef;
                    break;
                }
            }

            if (selectedRevenueCenter == null)
            {
                return new CommandResult(EErrorIds.PICKUPNODEST);
            }

            this.mRvcId = selectedRevenueCenter.RevCtrID;

            return CommandResult.Success;
        }

        protected CommandResult ValidateGroupEventTransfer(CGwCheckSummary checkSummary, DbRecords.GuestCheck check)
        {
            CommandResult result = CommandResult.Success;
            // A missing summary or missing session check is a plain Failure; otherwise the
            // decision is made on the two group event detail ids.
            if (checkSummary != null && check != null)
            {
                result = ValidateGroupEventTransferById(checkSummary.mEventDefDtlID, check.EventDefDtlID);
            }
            else
            {
                result = CommandResult.Failure;
            }

            return result;
        }

        #endregion

        #region Private

        private CommandResult AddCheck()
        {
            CommandResult result;
            //  are we able to add items?
            if (CS.GuestCheck.TF_REOPENED_THIS_RND)
            {
                return new CommandResult(EErrorIds.APPENDTORENEWD);
            }

            if (CS.GuestCheck.MenuItemOnHold())
            {
                return new CommandResult(EErrorIds.APPENDTOONHOLD);
            }

            if (CS.GuestCheck.FilteringActive)
            {
                return new CommandResult(EErrorIds.APPENDTOCKFILTER);
            }

            // An empty check is flagged for sorting, totals calculation and automatic discounts. A
            // check with detail has its current-round automatic discounts removed for now.
            if (this.CS.GuestCheck.Detail.Count == 0)
            {
                this.CS.SetFlagsToSortDetailAndCalcTotals();
                this.CS.AddAutomaticDiscounts = true;
            }
            else
            {
                this.CS.RemoveCurrentRoundAutomaticDiscountsTemporarily();
            }

            // A check with items entered this round cannot receive another check.
            if (CS.GuestCheck.CheckItemEnteredThisRound())
            {
                return new CommandResult(EErrorIds.ADDAFTERORDERED);
            }



            int oldGuestCount = CS.GuestCheck.PreviousBaseTotals.GuestCount;

            CBaseTotals localOldTotals = CS.GuestCheck.CurrentBaseTotals.Clone() as CBaseTotals;

            result = SetRevenueCenter();

            if (result.IsFailed)
            {
                return result;
            }

            CGwCheckSummary checkSummary;

            result = GetCheck(out checkSummary);
            // A null summary comes from the base GetCheck hook and ends the command with its
            // result unchanged.
            if (result.IsFailed || checkSummary == null)
            {
                return result;
            }
            string guid = checkSummary.mGuid.ToString();
            // A summary without a guid cannot be loaded, so the command is cancelled.
            if (string.IsNullOrEmpty(guid))
            {
                return CommandResult.Cancelled;
            }

            // Both checks must belong to the same group event, or to none; see
            // ValidateGroupEventTransferById.
            result = ValidateGroupEventTransfer(checkSummary, CS.GuestCheck);
            if (result.IsFailed)
            {
                return result;
            }

            bool needToNotify = false;
            Elmetor.TableManagement.Common.TableRequestDO waitListEntry = null;

            // We need to get the waitlist entry before the check becomes available
            // after we pickup.
            if (OP.OpsContext.TableManagement.Active)
            {
                // The waitlist entry is looked up by the source check's guid. Only a successful
                // lookup sets needToNotify, so the table can be reported available after the
                // merge.
                CommandResult waitListResult = Posting.Update.GetWaitListEntryByCheckGuid(OP, guid);
                if (waitListResult.IsSuccess)
                {
                    needToNotify = true;
                    waitListEntry = (Elmetor.TableManagement.Common.TableRequestDO)waitListResult.Data;
                }
            }

            CGwCheck check;
            bool overrideOpenOnSystem;
            bool overrideOwnedByOfflineUws;
            // Loads the full source check by guid; the two override flags are only needed by the
            // transfer flow.
            result = GetCheck(this, guid, out check, out overrideOpenOnSystem, out overrideOwnedByOfflineUws);
            if (result.IsFailed)
            {
                return result;
            }

            // May prompt for a table number when the open check has no table and its owner's
            // operator record requires one.
            result = PromptAndSetDiningTable(result);

            if (result.IsFailed)
            {
                // From here on, a failure cancels the source check's open-on-system state before
                // returning.
                AbortAddOrTransferCheck(check);
                return result;
            }

            OpsAddCheckEventArgs args = new OpsAddCheckEventArgs();
            // Validates, posts, merges, flushes and closes the source check; any failure comes
            // back here and is released by the call below.
            result = AddTheCheck(check, args); //where the magic happens

            if (result.IsFailed)
            {
                AbortAddOrTransferCheck(check);
                return result;
            }

            if (needToNotify)
            {
                // The source check's waitlist table is now free: its object number is sent as a
                // DiningTableAvailable command read in the current context's revenue center.
                DiningTableID diningTableId = new DiningTableID(waitListEntry.DiningTableID);
                DbDiningTable diningTable = DS.ReadDiningTableByID(OP.OpsContext.RvcID, diningTableId);
                OpsCommand opsCommand = new OpsCommand();
                opsCommand.Command = OpsCommandType.DiningTableAvailable;
                opsCommand.Text = diningTable.ObjectNumber.ToString();
                OP.ProcessCommand(opsCommand);
            }

            // set a flag to indicate that an add/transfer has occured
            CS.TF_CHK_ADD_XFER = true;

            // set a flag to indicate that an add/transfer has occured
            CS.TF_CHK_ADD_XFER = true;

            //Need to sort the details
            CS.SortCheckDetail();

            // Table management is updated with the source check's totals after the merge.
            TMSCheckTransferUpdate tmsCheckTransferUpdate = new TMSCheckTransferUpdate(this);
            tmsCheckTransferUpdate.SendUpdate(check.total);

            // 'if we have successfully added the check, then fire the post event
            if (result.IsSuccess)
            {
                // The post event reuses the preview args raised inside AddTheCheck and fires only
                // after a successful add.
                args.SetEvent();
                OP.RaiseEvents(args);
            }

            return result;
        }

        private CommandResult AddTheCheck(CGwCheck check, OpsAddCheckEventArgs args)
        {
            CommandResult result = CommandResult.Success;

            // Same-revenue-center adds need the add-from privilege; others need the transfer-from
            // privilege. A refusal cancels quietly.
            bool toRvcIsthisRvc = (check.total.RevCtrDbId == CS.GuestCheck.RevenueCenterID.Value);
            
            //check privs
            TransactionPrivileges trans = toRvcIsthisRvc ? TransactionPrivileges.addCheckFrom
                                                         : TransactionPrivileges.transferCheckFrom;
            EAuthorizationIds auth;
            auth = toRvcIsthisRvc ? EAuthorizationIds.ADD_CHECK_FROM_ID : EAuthorizationIds.XFER_CHECK_FROM_ID;
            
            if (this.OP.CheckEmployeeTransAuth(trans, auth) == false)
            {
                return CommandResult.Cancelled;
            }

            //make sure the service charge is the same
            if (toRvcIsthisRvc == false)
            {
                // Across revenue centers, the source center's automatic service charge must match
                // this one's, but only while this check has automatic service charge active.
                DbRevenueCenter rc = OP.DataStore.ReadRevenueCenterParameter(check.total.RevCtrDbId);
                if (rc.ChargeTender.AutoSvcObjNum != CS.TransState.RvcParm.ChargeTender.AutoSvcObjNum
                    && CS.GuestCheck.AutoServiceChargeActive == true)
                {
                    return new CommandResult(EErrorIds.TOSVCRATENOTMATCH);
                }
            }

            // check training status
            bool fromCheckIsTraining;
            // Training and non-training checks cannot be merged in either direction.
            fromCheckIsTraining = BitUtils.CheckBit(check.total.Status, CheckStatusBit.training);
            if (CS.GuestCheck.Training != fromCheckIsTraining)
            {
                return new CommandResult(EErrorIds.ADDTRTRAIN);
            }

            // is the order type the same?
            if (check.total.OrderTypeID != CS.GuestCheck.OrderTypeID.Value)
            {
                // The source check must have the same order type as the open check.
                return new CommandResult(EErrorIds.ADDORDERTYPE);
            }

            // we need to make sure it is not on hold?
            if (BitUtils.CheckBit(check.total.Status, CheckStatusBit.checkOnHold))
            // If items on hold are allowed, there is no need to test the item level hold status
            {
                // The check-level hold bit is tested here; item-level hold on the open check was
                // already refused in AddCheck.
                return new CommandResult(EErrorIds.APPENDTOONHOLD);
            }

            // Converts the posted check into a local guest check; it supplies the detail, seats
            // and tenders for the checks below and is the object merged in.
            DbRecords.GuestCheck addFromCheck = DbRecords.GuestCheck.ConvertCGwCheckToGuestCheck(check, CS.TransState);

            // Refuses the merge when the value-5 SRM pay type appears on the first tender of only
            // one of the two checks.
            if (TransferCheckForSRMPackageDeal(addFromCheck) == false)
            {
                return new CommandResult(EErrorIds.SRM_PAYTYPE_MISMATCH);
            }
            // 'test for seat conflicts and seat limits
            int currMaxSeat = CS.GuestCheck.GetHighestSeatNumber();
            // Highest seat numbers of both checks feed the seat limit test below.
            int transMaxSeat = addFromCheck.GetHighestSeatNumber();
            bool fpmExists = false;
            bool startAt1 = false;
            bool startAtEnd = false;
            // One fixed price meal item is enough to force the source seats to restart at 1.
            foreach (DbMenuItemDetail mi in addFromCheck.Detail.GetMenuItemList())
            {
                if (mi.FixedPriceMeal)
                {
                    fpmExists = true;
                    break; //we only need to find one to break out
                }
            }

            // Precedence: a fixed price meal wins, then AddChkSameSeats (startAtEnd), then
            // AddChkKeepSeats (startAt1). With none of them, both flags stay false.
            if (fpmExists)
            {
                startAt1 = true;
            }
            else if (CS.TransState.RvcParm.General.AddChkSameSeats == true)
            {
                startAtEnd = true;
            }
            else if (CS.TransState.RvcParm.General.AddChkKeepSeats == true)
            {
                startAt1 = true;
            }

            // The 64-seat limit is tested only when startAt1 is set. For example, 40 current plus
            // 30 source seats gives 70, which is refused; 40 plus 24 gives 64, which is allowed.
            if (startAt1 == true && (currMaxSeat + transMaxSeat) > 64)
            // we do not want to allow them to add checks (from either transfer or pickup...they would lose items if we didn't stop them) where the pendingSeat would go beyond 64
            // when the seat numbers are maintained, resequenced or when there is a FPMExit.
            {
                return new CommandResult(EErrorIds.ADDOUTOFSEATS); //so deny.
            }


            // 'fire preview event
            args.SetPreviewEvent();
            // Extensions can veto here, before any totals are posted or the check is changed.
            if (OP.RaisePreviewEvents(args) == false)
            {
                return CommandResult.Cancelled;
            }
            //Quebec SRM Merge Open Checks
            //if it is merged SRM checks, we need to add SRM References together
            if (this.CS.GuestCheck.IsWasteActive == false && this.CS.PropertyParm.General.EnableQuebecSRM)
            {
                // With Quebec SRM on and waste inactive, the merged check is flagged as not yet
                // printed and the source check's SRM references are merged into it.
                CS.GuestCheck.MergedCheckNotPrinted = true;
                ListOfQuebecSRMReferences.MergeSRMReferencesList(ref this.CS.GuestCheck, addFromCheck);
            }
            AppOfflineInfo appOfflineInfoFeature;
            // A posting failure stops the add before the merge. appOfflineInfoFeature is reused
            // when the source check is closed below.
            PosCoreResult postResult = PostTotalsForAddCheckorTransferCheck(check, out appOfflineInfoFeature, true);
            if (postResult.IsFailed)
            {
                return new CommandResult(postResult);
            }

            // Order type and owner are reloaded from this revenue center's configuration before
            // the merge.
            addFromCheck.ChangeOrderType(CS.RvcParm.OrderTypes.GetById(DS, addFromCheck.OrderTypeID));
            addFromCheck.CheckEmployee = DS.ReadEmployeeByID(addFromCheck.EmployeeID);

            // 'add the check
            OP.SetPromptArea(EPromptsIds.APPMSGWAIT); //set prompt here for AddCheck() because an ADDITEMWAIT prompt is also set for AddCheck() and misses the value is blank
            // Merges the source check's detail into the open check; startAt1 and startAtEnd choose
            // how source seats are numbered.
            CS.GuestCheck.AddCheck(addFromCheck, CS.RvcParm, DS, CS.CurrencyParm, CS.TaxParm, OP.CurrentLangId, startAt1, startAtEnd);
            // Event data is reloaded because the merged check now includes the source check's
            // detail.
            CS.LoadEventsData();
            OP.SetReadyPrompt();

            // Two round-by-round prints: the first appends an "added to" line to the source
            // check's receipt, the second prints this round of the open check with an "added from"
            // line and advances its round.
            AddAddedToLineToOriginalCheckIfRoundByRound(addFromCheck, CS.GuestCheck);
            AddAddedFromLineToOriginalCheckIfRoundByRound(addFromCheck);
         
            FlushCheckToDatabase flushProc = new FlushCheckToDatabase();
            // The merged check is flushed locally before journaling and before the source check is
            // closed on the server.
            result = flushProc.Execute(CS, OP, this, true, false);

            if (result.IsFailed)
            {
                return result;
            }

            // journal
            SendAddOrTransferDetailsToJournal(addFromCheck, addFromCheck.CheckEmployee, ECheckStatesIds.ADDED);

            // change the CheckCpen criteria to match the current check
            SetSimVariables(addFromCheck);

            // Resets the current round seat to the revenue center's default, whatever seat the
            // merge left.
            CS.GuestCheck.SetCurrentRoundSeat(CS.RvcParm.General.DefltSeat1);

            //need to sync the todtals object-----------------------------------------------
            check.workstationDbId = (int)OP.UwsDef.WorkstationID;
            // 'fix up the total object so that correct employee is assigned
            check.total.EmployeeObjNum = addFromCheck.CheckEmployee.ObjectNumber;

            OP.SetPromptArea( EPromptsIds.APPMSGWAIT);
            // Closes the source check on the server using the offline info returned by the earlier
            // posting call.
            PosCoreResult serverResult = PostTotals.CloseAddFromCheck(check, CS.GuestCheck, CS.TransState, appOfflineInfoFeature);

            OP.SetReadyPrompt();
            
            if (serverResult.IsFailed)
            {
                return new CommandResult(serverResult);
            }
            return CommandResult.Success;
        }

        //method to clean up code of AddTheCheck()
        private bool TransferCheckForSRMPackageDeal(DbRecords.GuestCheck addFromCheck)
        {
            // Only the first tender of each check is examined: both loops break after one entry.
            // exitFlag marks the open check's first tender (read through GuestChk) as pay type 5.
            bool exitFlag = false;
            int payCount = 0;
            

            foreach (DbTenderMediaDetail td in this.CS.GuestChk.Detail.GetTenderMediaList())
            {
                payCount++;
                //If SRM package deal  
                exitFlag = (td.SRMPayType == 5);
                break;

                
            }
            
            bool firstEntry = false;
            int recount = 0;
            // Source tenders whose tender media cannot be read are skipped. The first one found
            // gets its SRM pay type refreshed from the database and sets firstEntry.
            foreach (DbTenderMediaDetail td in addFromCheck.Detail.GetTenderMediaList())
            {

                var dbKeyTendMedID = new Elmetor.PosCore.DataStore.DbRecords.DbKey.TendMedID(td.TendMedID);
                var dbTender = DS.ReadTenderMediaByID(dbKeyTendMedID);
                if(dbTender != null)
                {
                    td.SRMPayType = dbTender.SRMPayType;
                    recount++;

                    //If package deal
                    firstEntry = (td.SRMPayType== 5);
                    break;

                  
                }

            }

            //A package deal on only one of the checks does not allow the transfer or add
            if( (exitFlag && !firstEntry && recount > 0) || ( !exitFlag && payCount > 0 && firstEntry ))
            {
                // Example: the open check's first tender has type 5 and the source's first
                // readable tender has type 2, so the merge is refused. A source with no readable
                // tender (recount 0) never refuses when only the open check has type 5.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Ported from C4 code in AddCheckendorTransferCheck.cls
        /// Only processes round-by-round receipts.
        /// </summary>
        /// <param name="addedFromCheck"></param>
        /// <param name="addedToCheck"></param>
        private void AddAddedToLineToOriginalCheckIfRoundByRound(Elmetor.PosCore.DataStore.DbRecords.GuestCheck addedFromCheck, Elmetor.PosCore.DataStore.DbRecords.GuestCheck addedToCheck)
        {
            // let's just add this changed check to a separate receipt to explain the changes

            // but first, maybe we should see if we need to add it (ie: is the original receipt being printed round by round...
            if (addedFromCheck.PageNumber == 0)
            {
                // A source check with PageNumber 0 has no round-by-round receipt to append to, so
                // nothing prints.
                return;
            }

            try
            {
                // The session check is swapped to the source check so the print parameters are
                // built from it; the finally block swaps the open check back even when printing
                // throws.
                this.OP.CheckSession.GuestCheck = addedFromCheck;
                GuestCheckPrintParameters parameters = this.OP.GetGuestCheckPrintParameters(null);

                parameters.AddedToCheckNumber = addedToCheck.CheckNumber;

                parameters.RoundByRound = true;
                // Only the new round-by-round lines are appended, carrying the number of the check
                // it was added to.
                parameters.AppendingRoundByRoundLinesOnly = true;

                GuestCheckPrinting.ForcePrint(parameters);
            }
            catch (Exception ex)
            {
                this.OP.LogException(ex, "Exception thrown while appending to an aded check");
                this.OP.ShowException("Exception thrown while appending to an aded check", ex);
            }
            finally
            {
                this.OP.CheckSession.GuestCheck = addedToCheck;
            }
        }

        /// <summary>
        /// Ported from C4 code in AddCheckendorTransferCheck.cls
        /// Only processes round-by-round receipts.
        /// </summary>
        /// <param name="addedFromCheck"></param>
        private void AddAddedFromLineToOriginalCheckIfRoundByRound(Elmetor.PosCore.DataStore.DbRecords.GuestCheck addedFromCheck)
        {
            // Same PageNumber gate as above, applied to the open check.
            if (CS.GuestCheck.PageNumber == 0)
            {
                return;
            }
            try
            {
                GuestCheckPrintParameters parameters = this.OP.GetGuestCheckPrintParameters(null);

                parameters.AddedFromCheckNumber = addedFromCheck.CheckNumber;

                parameters.RoundByRound = true;
                // Prints just the current round with the "added from" check number, then moves to
                // the next round. For example, round 3 prints and later items start round 4. An
                // exception skips the increment.
                parameters.StartRoundNumber = CS.GuestCheck.RoundNumber;
                parameters.EndRoundNumber = CS.GuestCheck.RoundNumber;
                 GuestCheckPrinting.ForcePrint(parameters);

                CS.GuestCheck.RoundNumber = CS.GuestCheck.RoundNumber + 1;
            }
            catch (Exception ex)
            {
                this.OP.LogException(ex, "Exception thrown while appending to an aded check");
                this.OP.ShowException("Exception thrown while appending to an aded check", ex);
            }
        }

        private CommandResult TransferCheck()
        {
            CommandResult result;
            // A transfer begins a new transaction, so the workstation must be able to start one
            // and the employee must be clocked in.
            result = TestState(TestOkToStartTransaction);
            if (result.IsFailed) return result;

            result = LaborSupport.CheckClockedIn(OP);
            if (result.IsFailed) return result;

            // The transfer flow uses its own title and excludes the current employee's own checks
            // unless another revenue center is searched.
            this.mTitleId = ETitlesIds.XFERCHECKTIT;
            this.mIncludeCurrentEmployeesChecks = false;
            result = SetRevenueCenter();
            if (result.IsFailed) return result;

            CGwCheckSummary checkSummary;
            result = GetCheck(out checkSummary);
            if (result.IsFailed || checkSummary == null) return result;

            string guid = checkSummary.mGuid.ToString();
            if (string.IsNullOrEmpty(guid)) return CommandResult.Cancelled;

            result = ValidateGroupEventTransfer(checkSummary, CS.GuestCheck);
            if (result.IsFailed) return result;
            // A check from another revenue center with items on hold cannot be transferred.
            if ((checkSummary.mRevCtrDbId != CS.GuestCheck.RevenueCenterID.Value) && checkSummary.mItemsOnHold)
            {
                return new CommandResult(EErrorIds.APPENDTOONHOLD);
            }

            CGwCheck check;
            bool overrideOpenOnSystem;
            bool overrideOwnedByOfflineUws;
            result = GetCheck(this, guid, out check, out overrideOpenOnSystem, out overrideOwnedByOfflineUws);
            if (result.IsFailed) return result;

            // Transfers to the signed-in employee (0) and tells TransferCheck that the check is
            // already claimed.
            return TransferCheck(check, overrideOpenOnSystem, overrideOwnedByOfflineUws, 0, true);
        }//End of TransferCheck()

        private void FormNewTeamMembersIncludingTransferEmployeeExcludingOriginalChkOperator(OpsTeamMemberRequest teamServiceRequestTeamMember, EmployeeID transferedEmpoyeeID, EmployeeID origEmployeeID, int checkTeamID, out DbTeamDef teamCheck, EmployeeInfoList teamMemberListInfo)
        {
            // Reads the team definition and its members by the check's team object number, then
            // drops the original owner.
            teamCheck = CS.OpsProc.DataStore.ReadTeamByObjectNumber(checkTeamID);
            List<DbTeamMemberDef> teamMemberList = CS.OpsProc.DataStore.ReadTeamMemberListByTeamID(CS.GuestCheck.TeamObjectNum);
            // Matches members by comparing each EmployeeID with the original owner's id converted
            // to Int64.
            teamMemberList.RemoveAll(x => x.EmployeeID.Equals((Int64)origEmployeeID)); //Since we are transfering the check, the original owner should be removed
            teamMemberListInfo = UtilityTeamService.ConvertDbTeamMemberDefListToEmployeeInfoList(teamMemberList, CS.OpsProc);
            UtilityTeamService.AddEmployeeToEmployeeInfoListByDbKeyEmployeeID(teamMemberListInfo, transferedEmpoyeeID, CS.OpsProc);
            // The finished list reaches the caller only through this request; reassigning the
            // non-ref teamMemberListInfo parameter does not change the caller's variable.
            teamServiceRequestTeamMember.EmployeeTeamMemberList = teamMemberListInfo;

        }


        private CommandResult PickupCheck(ref CommandResult result, CGwCheck check, bool overrideOpenOnSystem, bool overrideOwnedByOfflineUws, bool employeeInTraining)
        {

            // Builds a local guest check from the posted check, with order type and owner read
            // from this revenue center; it is not read again in this method.
            DbRecords.GuestCheck addFromCheck = DbRecords.GuestCheck.ConvertCGwCheckToGuestCheck(check, CS.TransState);
            addFromCheck.ChangeOrderType(CS.RvcParm.OrderTypes.GetById(DS, addFromCheck.OrderTypeID));
            addFromCheck.CheckEmployee = DS.ReadEmployeeByID(addFromCheck.EmployeeID);

            // The transaction state is reset before pickup so that a failed pickup leaves a
            // new-transaction start behind.
            TransState = ETransState.NewTransInit;
            AppOfflineInfo info = new AppOfflineInfo(OP);
            const Boolean overrideReentryDelay = true;

            // Pickup ignores the reentry delay and sets the check owner; any failure below is
            // undone with AbortCheckPickup.
            result = CS.PickUpCheckAndSetCheckEmployee(info, check, DS, overrideReentryDelay);
            if (result.IsFailed)
            {
                this.AbortCheckPickup();
                return result;
            }

            // 'i.e. employee is not allowed in non-training mode
            if (employeeInTraining && !CS.GuestCheck.Training)
            {
                // In training mode only a training check may be picked up.
                this.AbortCheckPickup();
                return new CommandResult(EErrorIds.PICKUPNOTRTRAIN);
            }

            result = PromptAndSetDiningTable(result);
            if (result.IsFailed)
            {
                this.AbortCheckPickup();
                return result;
            }

            // Event data is loaded for the picked-up check before the pickup state is initialised.
            CS.LoadEventsData();

            // Final pickup setup uses the training flag and the two override flags returned by the
            // database read.
            result = PickUpCheckUtils.InitializeStateOnCheckPickup(this, employeeInTraining, result, overrideOpenOnSystem, overrideOwnedByOfflineUws);
            if (result.IsFailed)
            {
                this.AbortCheckPickup();
            }
            return result;
        }

        private CommandResult PromptAndSetDiningTable(CommandResult result)
        {
            // A table prompt is raised only for a check with no table whose owner's operator
            // record in the check's revenue center requires table entry; otherwise the incoming
            // result is returned unchanged.
            if (this.CS.GuestCheck != null && (int)this.CS.GuestCheck.DiningTableID == 0 && this.CS.GuestCheck.CheckEmployee != null)
            {
                DbOperator operatorData = DS.ReadOperatorByEmployeeID((int)this.CS.GuestCheck.RevenueCenterID, this.CS.GuestCheck.CheckEmployee.EmployeeID);

                if (operatorData != null)
                {
                    if (operatorData.TableEntryReqd)
                    {
                        OpsCommand opsCommand = new OpsCommand(OpsCommandType.TableNumber);
                        result = this.OP.ProcessCommand(opsCommand);
                    }
                }
            }

            return result;
        }
        public static CommandResult GetCheck(CommandHandlerBase chb, string guid, out CGwCheck check, out bool overrideOpenOnSystem, out bool overrideOwnedByOfflineUws)
        {
            CLogger mLogger;

            // Reads the check by guid through the shared pickup helper, then ends the helper's log
            // entry with the result before returning it.
            CommandResult retVal = PickUpCheckUtils.GetCheckFromDatabase(chb, guid, out check, out overrideOpenOnSystem, out overrideOwnedByOfflineUws, out mLogger, true);
            mLogger.End(retVal);
            return retVal;
        }

        /// <summary>
        /// Ported from C4 code (AddCheckOrTransferCheck.cls)
        /// </summary>
        /// <param name="guestCheck"></param>
        /// <param name="origEmployee"></param>
        private void SendAddOrTransferDetailsToJournal(DbRecords.GuestCheck guestCheck, DbRecords.DbEmployee origEmployee, ECheckStatesIds id)
        {
            // Records the source or transferred check, the session check, the original owner, the
            // current employee and the add or transfer state. In the transfer flow the first two
            // are the same object.
            OP.Journal.LogCheckAddTransferJournal(
                guestCheck,
                CS.GuestCheck,
                origEmployee,
                CS.EmplSession.Employee,
                id);
        }

        private PosCoreResult PostTotalsForAddCheckorTransferCheck(CGwCheck check, out AppOfflineInfo info, bool isAddCheck)
        {
            // Creates fresh offline info and returns it so that AddTheCheck can reuse it when
            // closing the source check; a wait prompt is shown during posting.
            info = new AppOfflineInfo(OP);

            OP.SetPromptArea(EPromptsIds.APPMSGWAIT);
            PosCoreResult retVal = PostTotals.PostTransferCheck(check, CS.GuestCheck, CS.TransState, info, OP.DataStore, isAddCheck);
            OP.SetReadyPrompt();

            if (retVal.IsFailed)
            {
                return retVal;
            }

            return retVal;
        }

        /// <summary>
        /// Publishes the "to" values from the session check and the "from" values from the given
        /// check. In the transfer flow both describe the same check.
        /// </summary>
        private void SetSimVariables(DbRecords.GuestCheck guestCheck)
        {
            //---------------------------------------------------------
            // set Aev Sim variables for TO check
            //---------------------------------------------------------
            OP.AddXferCheckTo = CS.GuestCheck.CheckNumber;
            OP.AddXferGroupTo = CS.GuestCheck.GroupNum;
            OP.AddXferRvcTo = CS.GuestCheck.RvcCfg.ObjectNumber;
            // Without a stored table number, the table's object number is read from the
            // workstation's revenue center using the table id; an unknown table gives 0.
            if (CS.GuestCheck.DiningTableNum == 0)
            {
                //NOTE - because of feature related code, checkSession.diningTable.ObjectNumber may not be populated somewhere upstream in code.
                DbDiningTable diningTable = OP.DataStore.ReadDiningTableByID((int)OP.CurrentWsRvcId, CS.GuestCheck.DiningTableID);
                if (diningTable != null)
                {
                    OP.AddXferTableTo = diningTable.ObjectNumber;
                }
                else
                {
                    OP.AddXferTableTo = 0;
                }

            }
            else
            {
                OP.AddXferTableTo = CS.GuestCheck.DiningTableNum;
            }
            //---------------------------------------------------------
            // now set Aev Sim variables for FROM check
            //---------------------------------------------------------
            OP.AddXferCheckFrom = guestCheck.CheckNumber;
            OP.AddXferGroupFrom = guestCheck.GroupNum;
            OP.AddXferRvcFrom = guestCheck.RvcCfg.ObjectNumber;
            if (guestCheck.DiningTableNum == 0)
            {
                // The "from" table is read in the given check's own revenue center, not the
                // workstation's.
                DbDiningTable diningTable = OP.DataStore.ReadDiningTableByID((int)guestCheck.RvcCfg.RevCtrID, guestCheck.DiningTableID);
                if (diningTable != null)
                {
                    OP.AddXferTableFrom = diningTable.ObjectNumber;
                }
                else
                {
                    OP.AddXferTableFrom = 0;
                }
            }
            else
            {
                OP.AddXferTableFrom = guestCheck.DiningTableNum;
            }
        }
        #region Meal Event Methods

        private CommandResult ValidateGroupEventTransferById(long fromEventDefDtlId, long toEventDefDtlId)
        {
            CommandResult result = CommandResult.Success;
            // Equal ids, including both 0, always pass. Different ids fail when either is 0, when
            // the two details belong to different group events, or when they are in different
            // event areas. For example, details 10 and 11 of the same event and area pass.
            if (fromEventDefDtlId != toEventDefDtlId)
            {
                if (fromEventDefDtlId == 0 || toEventDefDtlId == 0) //one is a group event with form default, the other is not a group event. So we have an invalid case.
                {
                    result = new CommandResult(EErrorIds.EVENT_DEF_DTL_ID_INVALID_ADD_XFER);
                }
                else
                {
                    DbGroupEventDefDtl fromEventDefDtl = DS.ReadGroupEventDefDtlByID(new GroupEventDefDtlID(fromEventDefDtlId));
                    DbGroupEventDefDtl toEventDefDtl = DS.ReadGroupEventDefDtlByID(new GroupEventDefDtlID(toEventDefDtlId));

                    if (fromEventDefDtl != null && toEventDefDtl != null)
                    {
                        if (fromEventDefDtl.GroupEventDefID != toEventDefDtl.GroupEventDefID)
                        {
                            result = new CommandResult(EErrorIds.EVENT_DEF_DTL_ID_INVALID_ADD_XFER);
                        }
                        else if (fromEventDefDtl.GroupEventAreaID != toEventDefDtl.GroupEventAreaID)
                        {
                            result = new CommandResult(EErrorIds.GROUP_EVENT_AREA_NOT_SAME_ADD_XFER);
                        }
                    }
                    else
                    {
                        // A detail id that cannot be read gives a plain Failure without an error
                        // id.
                        result = CommandResult.Failure;
                    }
                }
            }
            return result;
        }
        #endregion
        #endregion
    }
}
