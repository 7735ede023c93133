/*
 * Implements the server bank kind of cash receptacle: opening a new session for the signed-in
 * employee, checks before deactivation, picking a closed session for lock or unlock, and merging
 * several active sessions of one employee into one. Opening looks for an existing active session
 * first, then builds an activation request from the server bank template and its start amounts,
 * writes it, journals it and moves any start amounts drawn from source receptacles. Consolidation
 * and closed-session lookup share GetEmployeeSession, which lists sessions for the revenue center,
 * tags each with its employee's object number, fixes the employee and keeps only that employee's
 * sessions. Consolidation then asks the user which session to keep and posts a transfer from each
 * other session into it.
 */
using System.Collections.Generic;
using System.Linq;
using Elmetor.CashManagement;
using Elmetor.LES.EGateway;
using Elmetor.Ops;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Transaction;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.CashManagement
{
    /// <summary>
    /// Server Bank Receptacle
    /// </summary>
    internal class ServerBankReceptacle : BaseReceptacle
    {
        /// <summary>
        /// Sets RequireOperatorToBeAssigned for every instance as it is built;
        /// GetClosedReceptacleDetail and GetEmployeeSession both branch on this flag.
        /// </summary>
        internal ServerBankReceptacle(OpsProcessor OP, ETitlesIds titleId)
            : base(OP, titleId)
        {
            OpParameters.RequireOperatorToBeAssigned = true;
        }

        /// <summary>
        /// Overrides that fix the server bank's receptacle type, error ids and prompt ids used by
        /// the shared receptacle code; mReceptacleType is also passed on every lookup and write in
        /// this class.
        /// </summary>
        protected override CMReceptacleType mReceptacleType
        {
            get { return CMReceptacleType.SERVER_BANK; }
        }

        protected override EErrorIds mNoneConfiguredErrorId
        {
            get { return EErrorIds.eidNoServerBanksConfigured; }
        }

        protected override EErrorIds mNoneAvailableErrorId
        {
            get { return EErrorIds.eidNoActiveServerBankSessions; }
        }

        protected override EErrorIds mNotAssignedErrorId
        {
            get { return EErrorIds.eidServerBankNotAssigned; }
        }

        protected override EPromptsIds mSelectPromptId
        {
            get { return EPromptsIds.idSelectServerBank; }
        }

        protected override EPromptsIds mReceptacleTypePromptID
        {
            get { return EPromptsIds.idPrmptActiveServBankSess; }
        }

        /// <summary>
        /// A server bank is a logical cash holder, not a cash device, so this reports false.
        /// </summary>
        protected override bool mIsPhysicalDevice
        {
            get { return false; }
        }

        protected override bool mNotifyCashPullThresholdLevels
        {
            get { return true; }
        }

        /// <summary>
        /// Reports true, so closing is tied to counting for this receptacle type.
        /// </summary>
        protected override bool mNeedToCloseOnCount
        {
            get { return true; }
        }

        /// <summary>
        /// Start the Server Bank workflow
        /// </summary>
        internal CommandResult Open()
        {
            // Refuses to open when the employee already has an active server bank; otherwise
            // delegates to OpenWhenNoExistingSession and discards the new detail it returns.
            CMLogger.BufferDumpsLog(() => "ServerBankReceptacle.Open()");

            CMLogger.GeneralLog(() => "Getting list of open server banks for employee");

            IList<CGwReceptacleDetail> activeSessions;
            // Asks for active server bank sessions of the current employee session at this
            // workstation, without cash balances.
            CommandResult result = ReceptacleHelper.GetReceptacleDetailsList(mOP, mReceptacleType,
                OpParameters.ServerBankOfflineSupported, CMReceptacleState.RS_ACTIVE, mOP.EmplSession,
                (int) mOP.UwsDef.WorkstationID, false, 0L, out activeSessions);
            // A cancelled lookup is not treated as an error, so the open goes ahead; any other
            // failure is returned. InnerResult is read only on failure.
            if (result.IsFailed && (PosCoreText.EPosCoreResultIds) result.InnerResult.IdEnum != PosCoreText.EPosCoreResultIds.RsrCancelled)
                return result;

            // One active server bank per employee: any session found blocks the open.
            if (result.IsSuccess && activeSessions != null && activeSessions.Count > 0)
                return new CommandResult(EErrorIds.eidEmployeeHasOpenServerBank);

            CGwReceptacleDetail newSession;
            return OpenWhenNoExistingSession(out newSession);
        }

        /// <summary>
        /// Process Open for Server Bank
        /// </summary>
        internal CommandResult OpenWhenNoExistingSession(out CGwReceptacleDetail receptacleDetail)
        {
            // Builds, writes and journals the activation, then moves start amounts that come from
            // source receptacles. receptacleDetail is null on every early return and the prepared
            // detail once preparation succeeds.
            CMLogger.BufferDumpsLog(() => "ServerBankReceptacle.OpenWhenNoExistingSession()");

            // Get Primary Currency
            CMLogger.GeneralLog(() => "Getting primary currency and template details");
            // primaryCurrency is used below only to pick out the primary class among the start
            // amounts by reference comparison.
            DbCmItem primaryCurrency = null;
            CommandResult result = ReceptacleHelper.GetCashCmClass(mOP, ref primaryCurrency);
            // Amount -1 marks that no start amount was found for the primary currency; it decides
            // which action text is logged at the end.
            ClassStartAmount primaryStartAmount = new ClassStartAmount {Amount = -1};
            receptacleDetail = null;

            // Get Server Bank Template
            DbCmReceptacleTemplate serverBankTemplate = ReceptacleHelper.GetServerBankTemplate(mOP);
            // Without a server bank template nothing can be opened, so the "none configured" error
            // is returned.
            if (serverBankTemplate == null)
            {
                return new CommandResult(mNoneConfiguredErrorId);
            }

            CMLogger.GeneralLog(() => "Opening server bank and preparing start amounts");

            CGwReceptacleDetail newSession;
            List<ClassStartAmount> receptacleStartAmounts;
            // Fills the new detail, a session object and the list of per-class start amounts from
            // the template; the list may be empty.
            result = PrepareNewReceptacleDetail(serverBankTemplate, out receptacleDetail, out newSession,
                out receptacleStartAmounts);
            if (result.IsFailed)
                return result;

            DbEmployee empl = mOP.CheckSession.EmplSession.Employee;
            // The reference shows the employee's check name or "last, first" name, and is left
            // unset if the check session has no employee.
            if (empl != null)
                receptacleDetail.mReference = empl.CheckNameOrLastNameCommaFirstName;

            receptacleDetail.mHierStrucID = mOP.CheckSession.RvcParm.HierStrucID;
            receptacleDetail.mOperatorID = mOP.EmplSession.OperatorId;

            CGwOpenReceptacleReq req = GetOpenReceptacleRequest(receptacleDetail, newSession, serverBankTemplate);

            // Populate classes
            List<CGwICMTransactionDetail> classTransactions = new List<CGwICMTransactionDetail>();

            foreach (ClassStartAmount startAmount in receptacleStartAmounts)
            {
                // One INITIAL_DEPOSIT transaction is added per class start amount, and the array
                // is attached to the activation request.
                CGwICMTransactionDetail transaction = ReceptacleHelper.GetNewTransactionDetail(receptacleDetail,
                    CMTransactionType.INITIAL_DEPOSIT, mOP);
                transaction.mClassId = startAmount.CmItem.CmItemID;
                // A class funded from a source receptacle is deposited as 0 here while
                // mStartAmount keeps the full figure; for example 100 taken from a source gives
                // mAmount 0 and mStartAmount 100, and the source-transfer loop below moves the
                // money.
                transaction.mAmount = (startAmount.SourceReceptacle == null) ? startAmount.Amount : 0;
                transaction.mStartAmount = startAmount.Amount;
                transaction.mAffectsCashPull = ReceptacleHelper.AffectsCashPull(startAmount, (byte) mReceptacleType);
                classTransactions.Add(transaction);
                // Reference match against the primary currency item; the last matching entry wins
                // if more than one matches.
                if (startAmount.CmItem == primaryCurrency)
                    primaryStartAmount = startAmount;
            }

            req.mStartAmountTransactionsCount = classTransactions.Count;
            req.mStartAmountTransactions = classTransactions.ToArray();

            ITranslatableString receptacleName = ReceptacleHelper.GetReceptacleName(receptacleDetail, mOP, false, false);

            CMLogger.GeneralLog(() =>
                $"Activating Type {mReceptacleType}; named {receptacleName}; ID {req.mReceptacleDetail.mReceptacleID}; amount {req.mReceptacleDetail.mStartAmount}, Guid {req.mTransactionDetail.mReceptacleGuid}, "
            );

            CGwRsp receptacleData = new CGwRsp();
            // Writes the activation either locally or to the cash management service; the
            // response's own return code field is passed by ref so the helper can set it.
            result = ReceptacleHelper.WriteToLocalOrCmServiceDatabase(mOP, mReceptacleType,
                EMsgTypes.MT_CM_ACTIVATE_RECEPTACLE_REQ, req, receptacleData, ref receptacleData.mReturnCode);
            if (result.IsFailed)
                return result;

            CMLogger.GeneralLog(() =>
                $"Successfully activated Type {mReceptacleType}; named {receptacleName}; ID {req.mReceptacleDetail.mReceptacleID}; amount {req.mReceptacleDetail.mStartAmount}, Guid {req.mTransactionDetail.mReceptacleGuid}, "
            );

            DisplaySourceTransferNotCompletedOfflineMessage();

            // The journal marks the receptacle as started only when at least one class had a start
            // amount.
            bool isStarted = receptacleStartAmounts.Count > 0;

            mOP.Journal.BuildICMActivateReceptacle(receptacleName, string.Empty, mReceptacleType, isStarted);
            foreach (ClassStartAmount cs in receptacleStartAmounts)
                mOP.Journal.AddICMStartingAmount(cs.CmItem.GetName(), cs.Amount,
                    ReceptacleHelper.GetClassDecimalPlaces(mOP, cs.CmItem.CmItemID));
            mOP.Journal.LogICMActivateReceptacle();

            // Transfers run only after the activation is written, so the receiving server bank
            // exists when money is moved into it.
            if (receptacleStartAmounts.Count > 0)
            {
                CMLogger.GeneralLog(() => "Transferring start amounts to server bank");
                CGwReceptacleDetail serverBank;
                // Reads the new server bank back to learn the session ID assigned on activation;
                // if the read fails, the transfers use the detail's existing mSessionID.
                result = ReceptacleHelper.ReadReceptacleDetailFromDatabase(CMReceptacleType.SERVER_BANK,
                    OpParameters.ServerBankOfflineSupported, receptacleDetail.mGuid, req.mTransactionDetail.mCashClassId,
                    mOP, true, out serverBank);
                if (result.IsSuccess)
                    receptacleDetail.mSessionID = serverBank.mSessionID;

                foreach (ClassStartAmount startAmount in receptacleStartAmounts)
                {
                    // Skips classes with no source receptacle detail and zero or negative amounts,
                    // so only real withdrawals from a source are posted.
                    if ((startAmount.SourceReceptacleDetail == null) || (startAmount.Amount <= 0)) continue;
                    result = ReceptacleHelper.DoSourceTransfer(mOP, receptacleDetail,
                        startAmount.SourceReceptacleDetail, startAmount.CmItem, startAmount.Amount);
                    // A failed transfer is only logged; the loop continues, the activation stays
                    // in place and the method still returns success.
                    if (result.IsFailed)
                    {
                        CMLogger.LogAlwaysError(
                            $"Error {result.ToLogString()} transferring money from the source receptacle to a new server bank session");
                    }
                }
            }

            ReceptacleHelper.DisplayOpenServerBankMessage(mOP, receptacleStartAmounts);
            // Still -1 means no primary currency start amount, so the "activated without start"
            // action is logged; otherwise the primary amount is formatted into the action text.
            if (primaryStartAmount.Amount < 0)
                mOP.LastAction = new Action(mOP.Text, EActionIds.idHasActivatedServerBankNoStart,
                    new object[] {mOP.EmplSession.Employee.CheckNameOrFirstNameOrLastName});
            else
                mOP.LastAction = new Action(mOP.Text, EActionIds.idHasActivatedServerBank,
                    new object[] {mOP.EmplSession.Employee.CheckNameOrFirstNameOrLastName, mOP.CurrencyToString(primaryStartAmount.Amount)});

            return CommandResult.Success;
        }

        /// <summary>
        /// Validate if server bank is to be closed and if not, get cash balance and starting amount
        /// </summary>
        protected override CommandResult ValidateDeactivationAndReturnStartingAmount(
            CGwReceptacleDetail receptacleDetail, decimal balance)
        {
            // When the revenue center requires checks closed first, an employee with open checks
            // cannot close the bank; only after that passes does the shared base validation run.
            CommandResult result = CommandResult.Success;
            if (mOP.TransactionState.RvcParm.CmParameter.RequireCheckClosedBeforeReceptacleClose)
            {
                result =
                    ReceptacleHelper.VerifyEmployeeHasNoOpenChecks(mOP, ref mOP.EmplSession.Employee.EmployeeID);
            }

            if (result.IsFailed)
                return result;

            result = base.ValidateDeactivationAndReturnStartingAmount(receptacleDetail, balance);

            if (result.IsFailed)
                return result;

            return CommandResult.Success;
        }

        #region Lock/Unlock ServerBank Methods

        /// <summary>
        /// Get closed server bank details for lock/unlock process
        /// </summary>
        protected override CommandResult GetClosedReceptacleDetail(bool getCashBalance,
            out CGwReceptacleDetail closedReceptacleDetail)
        {
            // Finds the closed server bank session to lock or unlock, asking the user to choose
            // when more than one fits or when no operator assignment is required.
            CMLogger.BufferDumpsLog(() => "ServerBankReceptacle.GetClosedReceptacleDetail()");
            CMLogger.UltimateDebugLog(() => $"Parameters - getCashBalance: {getCashBalance}");

            closedReceptacleDetail = null;

            // Get closed server bank sessions
            IList<CGwReceptacleDetail> closedSessions;
            // The empty session is filled by GetEmployeeSession with either the current employee
            // session or the employee the user picked.
            EmployeeSession emplSession = new EmployeeSession();
            CommandResult result = GetEmployeeSession(CMGetEmployeeSessionTypes.Closed, ref emplSession,
                out closedSessions);
            // The list GetEmployeeSession returns is replaced by the query below, which asks for
            // closed sessions of the chosen employee and can include cash balances.
            if (result.IsFailed) return result;

            // Now that we have a single session - let's get the balance
            result = ReceptacleHelper.GetReceptacleDetailsList(mOP, mReceptacleType, OpParameters.ServerBankOfflineSupported,
                CMReceptacleState.RS_CLOSED, emplSession, 0, getCashBalance, 0, out closedSessions);
            if (result.IsFailed)
                return result;

            if (closedSessions == null || !closedSessions.Any())
                return new CommandResult(NoneAvailableErrorId);

            // With exactly one closed session and operator assignment required, that session is
            // taken without prompting; two or more sessions, or no assignment rule, open the
            // record selector.
            if (closedSessions.Count == 1 && OpParameters.RequireOperatorToBeAssigned)
            {
                // There is only one closed server bank and the user has to be assigned to a session
                closedReceptacleDetail = closedSessions.FirstOrDefault();
                result = CommandResult.Success;
            }
            else
            {
                // if more than 1 is available, let the user pick.
                // if not required to be assigned to a session, show the select dialog 
                // so that the user can select the session to lock
                CMLogger.GeneralLog(() => "Select server bank session from a list");
                result = CashManagementUIHelper.GetSessionFromRecordSelector(closedSessions,
                    OpParameters.TitleId, EPromptsIds.idPrmptLockServerBank, mOP, ref closedReceptacleDetail);
            }

            return result;
        }

        #endregion Lock/Unlock ServerBank Methods

        #region Consolidate ServerBank Methods

        /// <summary>
        /// Merges an employee's active server banks: choose the employee, load their active
        /// sessions, require at least two, let the user choose the one to keep, confirm, then move
        /// the others' net cash into it.
        /// </summary>
        internal CommandResult ConsolidateSessions()
        {
            CMLogger.BufferDumpsLog(() => "ServerBankReceptacle.ConsolidateSessions()");

            CMLogger.GeneralLog(() => "Get employee to consolidate");
            IList<CGwReceptacleDetail> activeSessions;
            EmployeeSession session = new EmployeeSession();
            // The list returned here is replaced by the per-employee query on the next step; only
            // the chosen session is kept.
            CommandResult result = GetEmployeeSession(CMGetEmployeeSessionTypes.Consolidate, ref session, out activeSessions);
            if (result.IsFailed) return result;

            CMLogger.GeneralLog(() => "Get and validate employee server bank session");
            result = GetOpenEmployeeServerBankSessions(session, out activeSessions);
            if (result.IsFailed)
                return result;

            // Fewer than two active sessions leaves nothing to merge; for example one session
            // gives the "no employee server bank sessions" error.
            if (activeSessions == null || activeSessions.Count < 2)
                return new CommandResult(EErrorIds.eidNoEmployeeServerBankSessions);

            CMLogger.GeneralLog(() => "Get server bank session to retain from user");
            CGwReceptacleDetail retainedSession;
            result = SelectReceptacleSessionToRetain(activeSessions, out retainedSession);
            if (result.IsFailed)
                return result;

            // A selector that succeeds without a selection is treated as the user backing out.
            if (retainedSession == null)
                return CommandResult.Cancelled;

            CMLogger.GeneralLog(() => "Confirm and consolidate employee server bank sessions");
            // Nothing is transferred unless the user confirms the consolidation for the named
            // employee.
            if (mOP.AskQuestion(EConfirmIds.cidCmConsolidateSelectionConfirmation, session.Employee.CheckNameOrFirstNameOrLastName))
            {
                result = ConsolidateReceptacleSessions(activeSessions, retainedSession);
                return result;
            }

            return CommandResult.Cancelled;
        }

        #endregion Consolidate ServerBank Methods

        #region Private Methods

        /// <summary>
        /// Resolves the employee whose server bank sessions are wanted and returns that employee's
        /// sessions from the revenue-center list. The revenue-center list is loaded only for
        /// Consolidate, or for Closed when no operator assignment is required; otherwise it stays
        /// empty and so does receptacleList.
        /// </summary>
        private CommandResult GetEmployeeSession(CMGetEmployeeSessionTypes getEmployeeType,
            ref EmployeeSession emplSession, out IList<CGwReceptacleDetail> receptacleList)
        {
            CMLogger.BufferDumpsLog(() => "ServerBankReceptacle.GetEmployeeSession()");
            CMLogger.UltimateDebugLog(() => $"Parameters - getEmployeeType: {getEmployeeType}");

            receptacleList = new List<CGwReceptacleDetail>();

            IList<CGwReceptacleDetail> activeSessions = new List<CGwReceptacleDetail>();
            // Passes the workstation ID only when sessions must be tied to a workstation,
            // otherwise 0.
            long workstationId = OpParameters.RequireWorkstationAssignment ? (int) mOP.UwsDef.WorkstationID : 0;

            CommandResult result = CommandResult.Success;
            if ((getEmployeeType == CMGetEmployeeSessionTypes.Consolidate) ||
                (getEmployeeType == CMGetEmployeeSessionTypes.Closed &&
                 !OpParameters.RequireOperatorToBeAssigned))
            {
                // Get receptacles for revenue center (filter by workstation and in flying POS mode)
                CMReceptacleState receptacleState = getEmployeeType == CMGetEmployeeSessionTypes.Consolidate
                    ? CMReceptacleState.RS_ACTIVE
                    : CMReceptacleState.RS_CLOSED;
                CGwICMGetReceptacleDetailReq req = CashManagementHelper.GetReceptacleSessionRequest(mOP.DataStore,
                    mOP.TransactionState, mReceptacleType, receptacleState, null, true, workstationId, 0L, true);

                // Set RVC specific cash class ID for server bank
                req.mCmItemId = ReceptacleHelper.GetCashCmClassId(mOP);
                req.mReturnBalance = true;
                result = ReceptacleHelper.GetActiveReceptacleList(mOP, req, OpParameters.ServerBankOfflineSupported, out activeSessions);
                if (result.IsFailed)
                    return result;

                if (activeSessions == null || activeSessions.Count == 0)
                {
                    // An empty list returns a different error id for Consolidate than for Closed.
                    if (getEmployeeType == CMGetEmployeeSessionTypes.Consolidate)
                        return new CommandResult(EErrorIds.eidNoEmployeeServerBankSessions);
                    return new CommandResult(EErrorIds.eidNoActiveServerBankSessions);
                }

                foreach (CGwReceptacleDetail receptacle in activeSessions)
                {
                    // Each session is tagged with its employee's object number by going from
                    // operator ID to operator to employee; it stays 0 when either read returns
                    // null.
                    receptacle.mEmployeeObjectNumber = 0;
                    // Get server bank's operator
                    DbOperator op = mDS.ReadOperatorByID((int) mOP.TransactionState.RvcId,
                        new OperatorID(receptacle.mOperatorID));
                    if (op != null)
                    {
                        // Get the operator's employee
                        DbEmployee empl = mDS.ReadEmployeeByID(new EmployeeID(op.EmployeeID));
                        if (empl != null)
                            receptacle.mEmployeeObjectNumber = empl.ObjectNumber;
                    }
                }
            }

            if (getEmployeeType == CMGetEmployeeSessionTypes.Consolidate &&
                (activeSessions == null || activeSessions.Count == 0))
            {
                // No active sessions to consolidate
                return new CommandResult(EErrorIds.eidNoEmployeeServerBankSessions);
            }

            // With operator assignment required, the signed-in employee session is used and no
            // employee picker is shown.
            if (OpParameters.RequireOperatorToBeAssigned)
            {
                // If the server bank requires an operator, then use the already identified employee
                emplSession = mOP.EmplSession;
            }
            else
            {
                // If not, need to let the user select the employee manually
                List<DbEmployee> emplList = mDS.ReadAllEmployees();

                OpsEmployeeOkCancelRequest req = new OpsEmployeeOkCancelRequest(mOP.Text, false);
                req.EmployeeList.PopulateRevenueCenters(mOP);
                foreach (DbEmployee empl in emplList)
                {
                    EmployeeInfo info = new EmployeeInfo(empl.EmployeeID, empl.ObjectNumber, mOP.DataStore, empl.LangID);
                    info.SetEmployeeRevenueCenters(mOP.TransactionState.UwsDef.RevenueCenters);
                    if (info.RevenueCenters.Contains(mOP.CurrentWsRvcId.Value))
                    {
                        // Consolidate lists only employees with more than one tagged session,
                        // Closed only those with at least one, and any other type lists every
                        // employee in the revenue center.
                        if (getEmployeeType == CMGetEmployeeSessionTypes.Consolidate)
                        {
                            if (GetReceptacleListCount(activeSessions, empl.ObjectNumber) > 1)
                                req.EmployeeList.Add(info);
                        }
                        else if (getEmployeeType == CMGetEmployeeSessionTypes.Closed)
                        {
                            if (GetReceptacleListCount(activeSessions, empl.ObjectNumber) > 0)
                                req.EmployeeList.Add(info);
                        }
                        else
                        {
                            req.EmployeeList.Add(info);
                        }
                    }
                }

                // With nobody eligible for consolidation, the error is returned before showing an
                // empty picker.
                if (getEmployeeType == CMGetEmployeeSessionTypes.Consolidate &&
                    (req.EmployeeList == null || req.EmployeeList.Count == 0))
                    // No active sessions to consolidate
                    return new CommandResult(EErrorIds.eidNoEmployeeServerBankSessions);

                CMLogger.GeneralLog(() => "Display list of employees for selection");
                mOP.RunRequest(req);
                EmployeeInfo selectedEmpl = req.SelectedEmployee;
                // Closing the picker without a choice, or a request that did not succeed, cancels
                // the whole operation.
                if (selectedEmpl == null || !req.Success)
                    return CommandResult.Cancelled;

                emplSession.ReadDefinitions(mOP.DataStore, selectedEmpl.m_emplDef.EmployeeID);
                // Loads the picked employee's operator for the current revenue center; an empty
                // DbOperator stands in when none exists so later reads of Operator do not meet
                // null.
                emplSession.Operator = mDS.ReadOperatorByEmployeeID((int) mOP.CurrentWsRvcId, selectedEmpl.m_emplDef.EmployeeID);
                if (emplSession.Operator == null)
                    emplSession.Operator = new DbOperator();
            }

            // Keeps only sessions whose tagged object number matches the resolved employee.
            foreach (CGwReceptacleDetail receptacle in activeSessions)
            {
                if (receptacle.mEmployeeObjectNumber == emplSession.Employee.ObjectNumber)
                    receptacleList.Add(receptacle);
            }

            return result;
        }

        /// <summary>
        /// Counts sessions tagged with the given employee object number; used to decide who appears
        /// in the employee picker.
        /// </summary>
        private int GetReceptacleListCount(IList<CGwReceptacleDetail> receptacleList, int employeeObjectNumber)
        {
            CMLogger.BufferDumpsLog(() => "ServerBankReceptacle.GetReceptacleListCount()");
            CMLogger.UltimateDebugLog(
                () => $"Parameters - receptacleList: {receptacleList}; employeeObjectNumber: {employeeObjectNumber}");

            int count = 0;
            foreach (CGwReceptacleDetail receptacle in receptacleList)
            {
                if (receptacle.mEmployeeObjectNumber == employeeObjectNumber)
                    count += 1;
            }

            return count;
        }

        private CommandResult SelectReceptacleSessionToRetain(IList<CGwReceptacleDetail> receptacleList,
            out CGwReceptacleDetail retainedSession)
        {
            CMLogger.BufferDumpsLog(() => "ServerBankReceptacle.SelectReceptacleSessionToRetain()");
            CMLogger.UltimateDebugLog(() => $"Parameters - receptacleList: {receptacleList}");

            retainedSession = null;
            // On success retainedSession holds the user's pick or stays null; the caller treats
            // null as a cancel.
            CommandResult result = CashManagementUIHelper.GetValueFromRecordSelector(receptacleList, OpParameters.TitleId,
                EPromptsIds.idSelectServerBanksConsolidate, mOP, true, ref retainedSession);
            if (result.IsFailed)
                return result;

            // OK, here we have the selected server bank session to be retained
            return CommandResult.Success;
        }

        /// <summary>
        /// Sessions other than the retained one, compared by mCmReceptacleDetailID, each get a
        /// CONSOLIDATE transfer of their balance over their start amount into the retained session.
        /// </summary>
        private CommandResult ConsolidateReceptacleSessions(IList<CGwReceptacleDetail> receptacleList,
            CGwReceptacleDetail retainedSession)
        {
            CMLogger.BufferDumpsLog(() => "ServerBankReceptacle.ConsolidateReceptacleSessions()");
            CMLogger.UltimateDebugLog(
                () => $"Parameters - receptacleList: {receptacleList}; retainedSession: {retainedSession}");

            IList<CGwReceptacleDetail> closeSessions = new List<CGwReceptacleDetail>();

            foreach (CGwReceptacleDetail receptacle in receptacleList)
            {
                if (receptacle.mCmReceptacleDetailID != retainedSession.mCmReceptacleDetailID)
                    closeSessions.Add(receptacle);
            }

            // Get Primary Currency
            DbCmItem primaryCurrency = null;
            // The primary cash class is looked up once and used for every transfer below.
            CommandResult result = ReceptacleHelper.GetCashCmClass(mOP, ref primaryCurrency);
            if (result.IsFailed) return result;

            foreach (CGwReceptacleDetail receptacle in closeSessions)
            {
                // Only cash above the session's start amount moves; for example balance 150 and
                // start 100 gives 50. A balance below the start amount gives a negative figure,
                // which is used as is.
                decimal amountToTransfer = receptacle.mBalance - receptacle.mStartAmount;
                TransferOnConsolidate transferData = new TransferOnConsolidate(mOP, receptacle, retainedSession,
                    primaryCurrency, EActionIds.idConsolidatedSessions)
                {
                    TransferType = CMTransferType.CONSOLIDATE,
                    Amount = amountToTransfer
                };

                // Save the transfer details in the cm device transaction table
                result = ReceptacleHelper.SaveTransferInDatabase(transferData, amountToTransfer);
                // The first failed save stops the loop; transfers saved before it stay saved and
                // are not undone.
                if (result.IsFailed) return result;

                ReceptacleHelper.WriteTransferJournal(transferData);
                // LastAction is overwritten on each pass, so after the loop it describes the last
                // transfer only.
                mOP.LastAction = new Action(mOP.Text, transferData.ActionId,
                    new object[] {mOP.CurrencyToString(amountToTransfer), transferData.SourceName, transferData.TargetName});
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Loads the active server bank sessions for one employee session, with balances and the
        /// revenue center's cash class ID, filtered by workstation when assignment is required.
        /// </summary>
        private CommandResult GetOpenEmployeeServerBankSessions(EmployeeSession emplSession,
            out IList<CGwReceptacleDetail> receptacleList)
        {
            CMLogger.BufferDumpsLog(() => "ServerBankReceptacle.GetOpenEmployeeServerBankSessions()");
            CMLogger.UltimateDebugLog(() => $"Parameters - emplSession: {emplSession}");

            receptacleList = new List<CGwReceptacleDetail>();

            long workstationId = OpParameters.RequireWorkstationAssignment ? (int) mOP.UwsDef.WorkstationID : 0;

            // Get receptacles for employee (filter by workstation and in flying POS mode)
            CommandResult result = CommandResult.Success;
            CGwICMGetReceptacleDetailReq req = CashManagementHelper.GetReceptacleSessionRequest(mOP.DataStore,
                mOP.TransactionState, mReceptacleType, CMReceptacleState.RS_ACTIVE, emplSession, true, workstationId, 0L, true);

            // Set RVC specific cash class ID for server bank
            req.mCmItemId = ReceptacleHelper.GetCashCmClassId(mOP);
            req.mReturnBalance = true;
            result = ReceptacleHelper.GetActiveReceptacleList(mOP, req, OpParameters.ServerBankOfflineSupported, out receptacleList);
            if (result.IsFailed)
                return result;

            return result;
        }

        #endregion Private Methods

        /// <summary>
        /// Selects how GetEmployeeSession finds sessions and which employees it offers in the
        /// picker; None falls into the branch that lists every revenue-center employee.
        /// </summary>
        private enum CMGetEmployeeSessionTypes
        {
            None = 0,
            Closed = 1,
            Consolidate = 2,
        }
    }
}
