/*
 * Builds cash-management transaction detail records for receptacles and hands them to
 * WriteToLocalOrCmServiceDatabase or ReadFromLocalOrCmServiceDatabase. Both
 * GetNewTransactionDetail overloads start from GetNewTransactionDetailCommon, which stamps time,
 * workstation, RVC, serving period, employee and cash class. They then add receptacle-specific
 * fields and attach a journal entry when OP.Journal exists. The transfer and cash pull savers fill
 * CGwICMTransferReq requests with a negated amount on the source side, and pick an operation
 * receptacle type that is passed along with the request. AssignTillToCashDrawer sends a till
 * assignment with one start-amount detail per class, journals the activation and records the
 * drawer. It then runs DoSourceTransfer for start amounts that come from another receptacle.
 */
#region Using Directives

using Elmetor.CashManagement;
using Elmetor.LES.EGateway;
using Elmetor.Ops.Hardware;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Text;
using Elmetor.TotalsPosting;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace Elmetor.Ops.CashManagement
{
    internal static partial class ReceptacleHelper
    {
        #region GetNewTransactionDetail

        /// <summary>
        /// Builds a detail for an existing receptacle session. It copies identity fields from
        /// receptacleDetail and then adds fields that depend on the receptacle type. The journal
        /// entry is attached last, so it sees every field set above it.
        /// </summary>
        internal static CGwICMTransactionDetail GetNewTransactionDetail(CGwReceptacleDetail receptacleDetail,
                                                                        CMTransactionType transType,
                                                                        OpsProcessor OP)
        {
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.GetNewTransactionDetail(CGwReceptacleDetail receptacleDetail, CMTransactionType transType, OpsProcessor OP)");
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - receptacleDetail: {0}; transType: {1}; OP", receptacleDetail.mCmReceptacleDetailID, transType));

            CGwICMTransactionDetail detail = GetNewTransactionDetailCommon(OP);

            detail.mReceptacleGuid = receptacleDetail.mGuid;
            detail.mReceptacleType = receptacleDetail.mReceptacleType;
            detail.mCmReceptacleId = receptacleDetail.mReceptacleID;
            detail.mHierStrucId = receptacleDetail.mHierStrucID;
            detail.mTransactionType = (int)transType;

            // Only opening transactions (NewAndActivate, NewSession) carry the receptacle's start
            // amount. For any other type, mStartAmount keeps whatever
            // GetNewTransactionDetailCommon left, and callers such as SaveTransferInDatabase set
            // it themselves.
            if (detail.mTransactionType == (int)CMTransactionType.NewAndActivate || detail.mTransactionType == (int)CMTransactionType.NewSession)
            {
                detail.mStartAmount = receptacleDetail.mStartAmount;
            }

            // A server bank is named by its own mReference. A virtual bank instead gets a
            // localized title in the operator's current language.
            if (receptacleDetail.mReceptacleType == (int)CMReceptacleType.ServerBank)
            {
                detail.mServerBankName = receptacleDetail.mReference;
            }

            if (receptacleDetail.mReceptacleType == (int)CMReceptacleType.VirtualBank)
            {
                detail.mServerBankName = PosCoreTransText.Text.GetString(OpsText.ETitlesIds.EtiCmVirtualBankName, OP.CurrentLangId);
            }

            // The drawer number is looked up by the receptacle guid and narrowed from int to byte.
            if (receptacleDetail.mReceptacleType == (int)CMReceptacleType.Till)
            {
                detail.mDrawerNumber = (byte)GetDrawerNumber(OP, receptacleDetail.mGuid);
            }

            // This is a second ServerBank check. It resolves the owning operator in the
            // transaction's RVC. If no operator is found, mServerBankEmployeeId is left unset
            // rather than failing.
            if (receptacleDetail.mReceptacleType == (int)CMReceptacleType.ServerBank)
            {
                var serverBankEmployee = OP.DataStore.ReadOperatorByID(OP.TransactionState.RvcId, new OperatorID(receptacleDetail.mOperatorID));
                if (serverBankEmployee != null)
                {
                    detail.mServerBankEmployeeId = serverBankEmployee.EmployeeID;
                }
            }

            // For a safe loan, the receptacle's own reference is carried into the detail.
            if (receptacleDetail.mReceptacleType == (int)CMReceptacleType.SafeLoan)
            {
                detail.mReference = receptacleDetail.mReference;
            }

            // A receptacle ID of 0 skips the lookup, so mReceptacleNameId stays unset. This lookup
            // uses the workstation's RVC (CurrentWsRvcId), not TransactionState.RvcId as the
            // operator read above does.
            if (receptacleDetail.mReceptacleID != 0)
            {
                var receptacle = OP.DataStore.ReadCmReceptacleByID(OP.CurrentWsRvcId, new CmReceptacleID(receptacleDetail.mReceptacleID));
                if (receptacle != null)
                {
                    detail.mReceptacleNameId = receptacle.Name.StringNumberID;
                }
            }

            // Load and Set Journal... needed for offline fill receptacle function
            PopulateTransactionDetailJournal(OP, ref detail);

            return detail;
        }

        /// <summary>
        /// Builds a detail for a receptacle that has no session detail yet, working from its
        /// database record. Each call gets a fresh guid string from a new Druid, so two calls never
        /// share a receptacle guid.
        /// </summary>
        internal static CGwICMTransactionDetail GetNewTransactionDetail(DbCmReceptacle receptacle,
                                                                        DbCmReceptacleTemplate template,
                                                                        CMTransactionType transType,
                                                                        OpsProcessor OP)
        {
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.GetNewTransactionDetail(DbCmReceptacle receptacle, DbCmReceptacleTemplate template, CMTransactionType transType, OpsProcessor OP)");
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - receptacle: {0}; template: {1}; transType: {2}; OP", receptacle, template, transType));

            CGwICMTransactionDetail detail = GetNewTransactionDetailCommon(OP);

            detail.mReceptacleGuid = new Druid().ToString();
            // The hierarchy structure comes from the workstation definition when the receptacle
            // location is UwsUser. Otherwise it comes from the check session's RVC parameters.
            detail.mHierStrucId = receptacle.Location == (int)CMReceptacleLocation.UwsUser ? OP.UwsDef.HierStrucID : OP.CheckSession.RvcParm.HierStrucID;
            detail.mCmReceptacleId = receptacle.CmReceptacleID;
            detail.mReceptacleNameId = receptacle.Name.StringNumberID;
            detail.mReceptacleType = receptacle.CmReceptacleType;
            detail.mTransactionType = (int)transType;
            // As in the other overload, only NewAndActivate and NewSession copy the start amount,
            // here taken from the database record.
            if (detail.mTransactionType == (int)CMTransactionType.NewAndActivate || detail.mTransactionType == (int)CMTransactionType.NewSession)
            {
                detail.mStartAmount = receptacle.StartAmount;
            }

            // Load and Set Journal... needed for offline fill receptacle function
            PopulateTransactionDetailJournal(OP, ref detail);

            return detail;
        }

        /// <summary>
        /// Asks the journal for its no-open-receptacle entry for this detail and stores it in mLog.
        /// The entry is filled through the ref argument. When OP.Journal is null, mLog is not
        /// touched.
        /// </summary>
        private static void PopulateTransactionDetailJournal(OpsProcessor OP, ref CGwICMTransactionDetail detail)
        {
            // Load and Set Journal... needed for offline fill receptacle function
            CGwCMJournalLogEntry journal = null;
            if (OP.Journal != null)
            {
                OP.Journal.GetNoOpenReceptacleEntry(ref journal, detail);
                detail.mLog = journal;
            }
        }

        /// <summary>
        /// Fills the fields every detail shares. mTransTimeUtc is UTC now, and the workstation name
        /// is resolved in the default language rather than the operator's. mCashClassId comes from
        /// GetCashCmClassId, so later code can use it without another lookup.
        /// </summary>
        private static CGwICMTransactionDetail GetNewTransactionDetailCommon(OpsProcessor OP)
        {
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.GetNewTransactionDetailCommon()");
            CMLogger.UltimateDebugLog(() => "Parameters - OP");

            CGwICMTransactionDetail detail = new CGwICMTransactionDetail
            {
                mTransTimeUtc = System.DateTime.UtcNow,
                mWorkstationID = OP.UwsDef.WorkstationID,
                mWorkstationName = OP.UwsDef.ServiceHostName.GetString(OP.TransactionState.Languages.DefaultLangID),
                mRvcId = OP.CurrentWsRvcId,
                mServingPeriodId = OP.CheckSession.CurrentServingPeriod.DbId,
                mEmployeeID = OP.TransactionState.EmployeeSession.Employee.EmployeeID,
                mCashClassId = GetCashCmClassId(OP),
            };
            // Amount, foreign amount and reason are reset to zero here. Each caller then
            // overwrites the ones it needs.
            detail.mAmount = default;
            detail.mForeignAmount = default;
            detail.mReasonId = 0;
            return detail;
        }

        #endregion

        #region Save Transaction Details

        /// <summary>
        /// Writes one transfer as a pair of details: mDetail for the source and mDestDetail for the
        /// target. Each side names the other through the mOtherReceptacle* fields. Both share the
        /// class, reason id, transfer type and reference. The reason name is set only on the source
        /// side.
        /// </summary>
        internal static CommandResult SaveTransferInDatabase(BaseTransferInfo transferInfo, decimal amount)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.SaveTransferInDatabase()");
            CMLogger.UltimateDebugLog(() => $"Parameters - transferInfo: {transferInfo}; amount: {amount}");

            CGwICMTransferReq request = new CGwICMTransferReq();
            // The source detail is built with the transfer's transaction type, so opening types
            // would pick up the receptacle start amount here. That value is replaced further down
            // by the class balance.
            request.mDetail = ReceptacleHelper.GetNewTransactionDetail(transferInfo.SourceReceptacleDetail, transferInfo.TransactionType, transferInfo.OP);
            // The source side is debited. For amount 50, the source gets mAmount -50 and the
            // destination +50. mForeignAmount mirrors mAmount on each side.
            request.mDetail.mAmount = -amount;
            request.mDetail.mForeignAmount = request.mDetail.mAmount;
            request.mDetail.mClassId = transferInfo.CashManagmentClass.CmItemID;
            request.mDetail.mAffectsCashPull = AffectsCashPull(transferInfo.CashManagmentClass, transferInfo.SourceReceptacleDetail.mReceptacleType, (int)transferInfo.TransactionType);
            request.mDetail.mReasonId = transferInfo.Reason.DescID;
            request.mDetail.mReasonName = transferInfo.Reason.GetString(transferInfo.OP.TransactionState.Languages.DefaultLangID);

            request.mDetail.mOtherReceptacleGuid = transferInfo.TargetReceptacleDetail.mGuid;
            request.mDetail.mOtherReceptacleId = transferInfo.TargetReceptacleDetail.mReceptacleID;
            request.mDetail.mOtherReceptacleSessionNumber = transferInfo.TargetReceptacleDetail.mSessionID;
            request.mDetail.mOtherReceptacleName = transferInfo.TargetName.GetString(transferInfo.OP.TransactionState.Languages.DefaultLangID);
            request.mDetail.mTransferType = (byte)transferInfo.TransferType;
            request.mDetail.mReference = transferInfo.Reference;

            // The start amount for the transferred class comes from the source's class balance
            // when one exists. When no balance is found, it falls back to the receptacle's overall
            // mStartAmount. The destination follows the same rule further down.
            var sourceBalance = GetReceptacleClassBalance(transferInfo.SourceReceptacleDetail, transferInfo.CashManagmentClass);
            if (sourceBalance == null)
            {
                request.mDetail.mStartAmount = transferInfo.SourceReceptacleDetail.mStartAmount;
            }
            else
            {
                request.mDetail.mStartAmount = sourceBalance.mStartAmount;
            }

            // This overwrites the drawer number for every receptacle type, not only Till, using
            // the lookup by the source guid.
            request.mDetail.mDrawerNumber = (byte)ReceptacleHelper.GetDrawerNumber(transferInfo.OP, transferInfo.SourceReceptacleDetail.mGuid);
            request.mDetail.mCurrentReceptacleState = transferInfo.SourceReceptacleDetail.mState;
            // Only the source side is flagged as the transfer source. mDestDetail leaves this flag
            // at its default.
            request.mDetail.mIsTransferSourceReceptacle = true;


            // The destination detail is built the same way as the source and then given the
            // positive amount.
            request.mDestDetail = ReceptacleHelper.GetNewTransactionDetail(transferInfo.TargetReceptacleDetail, transferInfo.TransactionType, transferInfo.OP);

            request.mDestDetail.mAmount = amount;
            request.mDestDetail.mForeignAmount = request.mDestDetail.mAmount;
            request.mDestDetail.mClassId = transferInfo.CashManagmentClass.CmItemID;
            request.mDestDetail.mAffectsCashPull = AffectsCashPull(transferInfo.CashManagmentClass, transferInfo.TargetReceptacleDetail.mReceptacleType, (int)transferInfo.TransactionType);
            request.mDestDetail.mReasonId = transferInfo.Reason.DescID;

            request.mDestDetail.mOtherReceptacleGuid = transferInfo.SourceReceptacleDetail.mGuid;
            request.mDestDetail.mOtherReceptacleId = transferInfo.SourceReceptacleDetail.mReceptacleID;
            request.mDestDetail.mOtherReceptacleSessionNumber = transferInfo.SourceReceptacleDetail.mSessionID;
            request.mDestDetail.mOtherReceptacleName = transferInfo.SourceName.GetString(transferInfo.OP.TransactionState.Languages.DefaultLangID); 
            request.mDestDetail.mDrawerNumber = (byte)ReceptacleHelper.GetDrawerNumber(transferInfo.OP, transferInfo.TargetReceptacleDetail.mGuid);
            request.mDestDetail.mTransferType = (byte)transferInfo.TransferType;
            request.mDestDetail.mReference = transferInfo.Reference;

            var targetBalance = GetReceptacleClassBalance(transferInfo.TargetReceptacleDetail, transferInfo.CashManagmentClass);
            if (targetBalance == null)
            {
                request.mDestDetail.mStartAmount = transferInfo.TargetReceptacleDetail.mStartAmount;
            }
            else
            {
                request.mDestDetail.mStartAmount = targetBalance.mStartAmount;
            }
            request.mDestDetail.mCurrentReceptacleState = transferInfo.TargetReceptacleDetail.mState;

            // mReference was just set to the transfer's reference. So for a safe loan target, its
            // own reference is kept separately in mDepositOpenReference.
            if (request.mDestDetail.mReceptacleType == (int)CMReceptacleType.SafeLoan)
            {
                request.mDestDetail.mDepositOpenReference = transferInfo.TargetReceptacleDetail.mReference;
            }

            // Offline, a transfer between two receptacles of type Till, SafeLoan or ServerBank is
            // routed by the source receptacle's type. Every other case is routed as Safe.
            CMReceptacleType operationReceptacleType =
                    (transferInfo.OP.OfflineState.IsOfflineState &&
                     (transferInfo.SourceReceptacleDetail.mReceptacleType == (int)CMReceptacleType.Till ||
                      transferInfo.SourceReceptacleDetail.mReceptacleType == (int)CMReceptacleType.SafeLoan ||
                      transferInfo.SourceReceptacleDetail.mReceptacleType == (int)CMReceptacleType.ServerBank) &&
                     (transferInfo.TargetReceptacleDetail.mReceptacleType == (int)CMReceptacleType.Till ||
                      transferInfo.TargetReceptacleDetail.mReceptacleType == (int)CMReceptacleType.SafeLoan ||
                      transferInfo.TargetReceptacleDetail.mReceptacleType == (int)CMReceptacleType.ServerBank)) ?
                    (CMReceptacleType)transferInfo.SourceReceptacleDetail.mReceptacleType :
                    CMReceptacleType.Safe;

            var response = new CGwRsp();

            // A partial cash drop or pull with a Till on either side is always routed as Till.
            // This overrides the offline rule above. For example, an online partial drop from a
            // Safe into a Till gets Safe from the rule above and then Till here.
            bool isPartialTillTransfer = false;
            if (transferInfo.TransferType == CMTransferType.PartialCashDrop ||
                transferInfo.TransferType == CMTransferType.PartialCashPull)
            {
                if (transferInfo.SourceReceptacleDetail.mReceptacleType == (int)CMReceptacleType.Till ||
                    transferInfo.TargetReceptacleDetail.mReceptacleType == (int)CMReceptacleType.Till)
                {
                    operationReceptacleType = CMReceptacleType.Till;
                    isPartialTillTransfer = true;
                }
            }

            // ServerBankChangeOwner forces ServerBank routing, but only when the partial-till rule
            // has not already applied. The partial-till rule therefore wins if both match.
            if (!isPartialTillTransfer && transferInfo.TransactionType == CMTransactionType.ServerBankChangeOwner)
            {
                operationReceptacleType = CMReceptacleType.ServerBank;
            }

            // response.mReturnCode is passed by ref, so the service's return code lands directly
            // in the response object.
            return ReceptacleHelper.WriteToLocalOrCmServiceDatabase(transferInfo.OP, operationReceptacleType, EMsgTypes.MsgICM_PostTransfer, request, response, ref response.mReturnCode);
        }

        /// <summary>
        /// Records a cash pull notification as a single-sided transfer request. Only mDetail is
        /// filled and mDestDetail is left unset. The amount is negated, so a pull of 200 is written
        /// as -200.
        /// </summary>
        internal static CommandResult SaveCashPullNotification(OpsProcessor mOP,
                                                               decimal amount,
                                                               CMTransactionType transactionType,
                                                               string activityInfo,
                                                               Elmetor.PosCore.DataStore.DbRecords.DbCmItem ThresholdClass,
                                                               CGwReceptacleDetail receptacleDetail,
                                                               long authorizingEmployeeId)
        {
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.SaveCashPullNotification()");
            CMLogger.UltimateDebugLog(() => $"Parameters - mOP, amount: {amount}, transactionType: {transactionType}; activityInfo: {activityInfo}; ThresholdClass: {ThresholdClass}; receptacleDetail: {receptacleDetail}; authorizingEmployeeId: {authorizingEmployeeId}");

            CGwICMTransferReq request = new CGwICMTransferReq();
            request.mDetail = ReceptacleHelper.GetNewTransactionDetail(receptacleDetail, transactionType, mOP);
            request.mDetail.mAmount = -amount;
            // mCashBalance copies mBalance as GetNewTransactionDetail left it. Nothing in this
            // method sets mBalance.
            request.mDetail.mCashBalance = request.mDetail.mBalance;
            request.mDetail.mForeignAmount = request.mDetail.mAmount;
            request.mDetail.mClassId = ThresholdClass.CmItemID;
            request.mDetail.mActivityInfo = activityInfo;

            // A nonzero authorizing employee replaces the session employee set by
            // GetNewTransactionDetailCommon, including the name. Passing 0 keeps the session
            // employee.
            if (authorizingEmployeeId != 0)
            {
                var employee = mOP.DataStore.ReadEmployeeByID(new EmployeeID(authorizingEmployeeId));
                request.mDetail.mEmployeeID = authorizingEmployeeId;
                request.mDetail.mEmployeeName = employee.FullName;
            }

            // Offline, a Till, SafeLoan or ServerBank receptacle is routed by its own type. Every
            // other case, and every online case, is routed as Safe.
            CMReceptacleType operationReceptacleType =
                    (mOP.OfflineState.IsOfflineState &&
                     (receptacleDetail.mReceptacleType == (int)CMReceptacleType.Till ||
                      receptacleDetail.mReceptacleType == (int)CMReceptacleType.SafeLoan ||
                      receptacleDetail.mReceptacleType == (int)CMReceptacleType.ServerBank)) ?
                    (CMReceptacleType)receptacleDetail.mReceptacleType : 
                    CMReceptacleType.Safe;

            var response = new CGwRsp();
            return ReceptacleHelper.WriteToLocalOrCmServiceDatabase(mOP, operationReceptacleType, EMsgTypes.MsgICM_PostTransfer, request, response, ref response.mReturnCode);
        }

        #endregion

        #region GetTransactionDetails

        /// <summary>
        /// Reads the transactions of one receptacle session, filtered by transaction type.
        /// transactionsList is set to an empty list first, so callers get a non-null list even when
        /// the read fails or finds nothing.
        /// </summary>
        internal static CommandResult GetTransactionDetails(string receptacleGuid,
                                                            CMReceptacleType receptacleType,
                                                            CMTransactionType transactionType,
                                                            OpsProcessor OP,
                                                            out IList<CGwICMTransactionDetail> transactionsList)
        {
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.GetTransactionDetails()");
            CMLogger.UltimateDebugLog(() => $"Parameters - receptacleGuid: {receptacleGuid}; receptacleType: {receptacleType}; transactionType: {transactionType}; OP");

            transactionsList = new List<CGwICMTransactionDetail>();

            var request = new CGwGetTransactionListReq
            {
                mReceptacleSessionGuid = receptacleGuid,
                mOperationType = (byte)transactionType
            };

            var response = new CGwGetTransactionListResp();
            // A failed read is returned unchanged and the empty list is kept.
            var res = ReceptacleHelper.ReadFromLocalOrCmServiceDatabase(OP, receptacleType, false, EMsgTypes.MsgICM_GetTransactionList, request, response, ref response.mReturnCode);
            if (res.IsFailed)
            {
                return res;
            }

            // An empty result is reported as the EeiCmNoTransactions error rather than as success
            // with an empty list. Callers must treat this error as the no-data case.
            if (response == null || response.mTransactionDetailsCount == 0)
            {
                return new CommandResult(OpsText.EErrorIds.EeiCmNoTransactions);
            }

            // The response's transaction array is copied into a new list, so later changes to the
            // list do not touch the response.
            transactionsList = response.mTransactionDetails.ToList();

            return CommandResult.Success;
        }

        #endregion GetTransactionDetails

        #region Validations

        /// <summary>
        /// Checks every employee assigned to the till and stops at the first one that fails. An
        /// empty assignment list passes, and a failure to read the assignments is returned as is.
        /// </summary>
        internal static CommandResult ValidateNoOpenChecksOnSession(CGwReceptacleDetail receptacleDetail,
                                                                    OpsProcessor OP)
        {
            var assignedEmployees = new List<CGwEmployeeInformationRsp>();
            var res = GetEmployeesAssignedToTill(OP, receptacleDetail, out assignedEmployees);
            if (res.IsFailed)
            {
                return res;
            }

            foreach (var assignedEmployee in assignedEmployees)
            {
                EmployeeID empID = new EmployeeID(assignedEmployee.mEmployeeID);

                res = VerifyEmployeeHasNoOpenChecks(OP, ref empID);
                if (res.IsFailed)
                {
                    return res;
                }
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Counts open checks for the employee in the workstation's RVC, passing table 0. A
        /// positive count fails only when the RVC parameter RequireCheckClosedBeforeReceptacleClose
        /// is set. The error then carries the employee's full name. With the parameter off, open
        /// checks are allowed.
        /// </summary>
        internal static CommandResult VerifyEmployeeHasNoOpenChecks(OpsProcessor OP,
                                                                    ref EmployeeID empID)
        {
            int openChecks;
            PostTotals.GetOpenCheckCount(null, OP.TransactionState.PostingInterface, new EmployeeID(empID), OP.CurrentWsRvcId, new DiningTableID(0), out openChecks);

            if (openChecks > 0 && OP.TransactionState.RvcParm.CmParameter.RequireCheckClosedBeforeReceptacleClose)
            {
                var employee = OP.DataStore.ReadEmployeeByID(empID);
                return new CommandResult(OpsText.EErrorIds.EeiCmEmployeeHasOpenCheck, employee.FullName);
            }

            return CommandResult.Success;
        }

        #endregion Validations

        #region Cash Till Helpers

        /// <summary>
        /// Looks up the drawer number that CashDrawers holds for the given till guid. Other methods
        /// here narrow the result to byte.
        /// </summary>
        internal static int GetDrawerNumber(OpsProcessor OP, string guid)
        {
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.GetDrawerNumber()");
            CMLogger.UltimateDebugLog(() => $"Parameters - OP; guid: {guid}");

            return CashDrawers.GetTillDrawerNumber(OP, guid);
        }

        /// <summary>
        /// Assigns a till to a drawer in a fixed order. It builds and sends the assignment with its
        /// start-amount details, then journals an activation, then saves the drawer assignment
        /// locally. Last, it transfers any start amounts that come from a source receptacle. A
        /// failure in the send returns before anything is journaled or saved.
        /// </summary>
        internal static CommandResult AssignTillToCashDrawer(OpsProcessor OP,
                                                             CMTransactionType transactionType,
                                                             DbCmReceptacleTemplate template,
                                                             int drawerNumber,
                                                             CGwReceptacleDetail receptacleDetail,
                                                             CGwReceptacleDetail sourceReceptacleDetail,
                                                             List<ClassStartAmount> startAmounts)
        {
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.AssignTillToCashDrawer()");
            CMLogger.UltimateDebugLog(() => $"Parameters - OP; transactionType: {transactionType}; template: {template}; drawerNumber: {drawerNumber}; receptacleDetail: {receptacleDetail}; sourceReceptacleDetail: {sourceReceptacleDetail}; startAmounts: {startAmounts}");

            var assignTillReq = new CGwICMAssignTillToCashDrawerReq();
            assignTillReq.mReceptacleDetail = receptacleDetail;
            // This main detail uses the caller's transaction type. Its drawer number is then
            // replaced with the requested drawerNumber rather than the stored one.
            assignTillReq.mTransDetail = GetNewTransactionDetail(receptacleDetail, transactionType, OP);
            assignTillReq.mTransDetail.mDrawerNumber = (byte)drawerNumber;
            assignTillReq.mTransDetail.mForeignAmount = assignTillReq.mTransDetail.mAmount;
            assignTillReq.mTransDetail.mClassId = GetCashCmClassId(OP);
            assignTillReq.mTransDetail.mReceptacleState = receptacleDetail.mState;

            // A cash class id of 0 means no cash class is configured. The method returns an error
            // before any request is sent.
            if (assignTillReq.mTransDetail.mClassId == 0)
            {
                return new CommandResult(OpsText.EErrorIds.EeiCmClassCashNotAssigned);
            }

            CMLogger.LightLog(() => $"Sending CGwICMAssignTillToCashDrawerReq (Assignment): CashDrawerNumber:{assignTillReq.mTransDetail.mDrawerNumber}, Receptacle ID:{assignTillReq.mReceptacleDetail.mReceptacleID}, WorkstationID{assignTillReq.mTransDetail.mWorkstationID}, Receptacle Guid:{assignTillReq.mTransDetail.mReceptacleGuid}");

            // With no source receptacle, the till's start amount is both the start amount and the
            // amount of the main detail. With a source receptacle, mAmount stays at the zero set
            // by GetNewTransactionDetailCommon.
            if (sourceReceptacleDetail == null)
            {
                assignTillReq.mTransDetail.mStartAmount = assignTillReq.mReceptacleDetail.mStartAmount;
                assignTillReq.mTransDetail.mAmount = assignTillReq.mReceptacleDetail.mStartAmount;
            }

            // The activity text is the workstation name, a space, and the translated
            // till-drawer-assignment message.
            assignTillReq.mTransDetail.mActivityInfo = assignTillReq.mTransDetail.mWorkstationName + " " + OP.OpsContext.OpsTranslatedText.GetString(OpsText.EECMDpsMessagesIds.EecmdpsmTillCashDrawerAssignment);

            #region build ICMTransactionDetail List

            // Adds one SetStartAmount detail per class. Only classes with no SourceReceptacle get
            // their amount posted here; the others post 0, because their funds arrive through
            // DoSourceTransfer later. For example, class A 100 with no source gives amount 100 and
            // start 100. Class B 50 from a safe gives amount 0 and start 50, followed later by a
            // 50 transfer.
            List<CGwICMTransactionDetail> icmTransactionDetailList = new List<CGwICMTransactionDetail>();
            foreach (ClassStartAmount startAmount in startAmounts)
            {
                CGwICMTransactionDetail transDetail = ReceptacleHelper.GetNewTransactionDetail(receptacleDetail, CMTransactionType.SetStartAmount, OP);
                transDetail.mClassId = startAmount.CmItem.CmItemID;
                transDetail.mAmount = startAmount.SourceReceptacle == null ? startAmount.Amount : 0M;
                transDetail.mStartAmount = startAmount.Amount;
                transDetail.mDrawerNumber = (byte)drawerNumber;
                transDetail.mAffectsCashPull = AffectsCashPull(startAmount, receptacleDetail.mReceptacleType);
                icmTransactionDetailList.Add(transDetail);
            }

            // The count and the array are set together and must stay equal.
            assignTillReq.mStartAmountTransactionsCount = icmTransactionDetailList.Count;
            assignTillReq.mStartAmountTransactions = icmTransactionDetailList.ToArray();

            #endregion

            var icmResponse = new CGwRsp();
            // The assignment is always routed as Till, whatever the online or offline state.
            CommandResult cmdResult = ReceptacleHelper.WriteToLocalOrCmServiceDatabase(OP, CMReceptacleType.Till, EMsgTypes.MsgICM_AssignTillToCashDrawer, assignTillReq, icmResponse, ref icmResponse.mReturnCode);
            if (cmdResult.IsFailed)
            {
                return cmdResult;
            }

            // Only NewAndActivate writes an activation journal entry. The starting-amount lines
            // are added only when a template was given, and the journal is logged once at the end.
            if (transactionType == CMTransactionType.NewAndActivate)
            {
                bool hasAnyStartingAmounts = false;
                if (startAmounts.Count > 0)
                {
                    hasAnyStartingAmounts = true;
                }

                var receptacleName = ReceptacleHelper.GetReceptacleName(receptacleDetail, OP, false, false);

                OP.Journal.BuildICMActivateReceptacle(receptacleName, string.Empty, CMReceptacleType.Till, hasAnyStartingAmounts);
                if (template != null)
                {
                    foreach (ClassStartAmount classStartAmount in startAmounts)
                    {
                        OP.Journal.AddICMStartingAmount(classStartAmount.CmItem.GetName(), classStartAmount.Amount, ReceptacleHelper.GetClassDecimalPlaces(OP, classStartAmount.CmItem.CmItemID));
                    }
                }

                OP.Journal.LogICMActivateReceptacle();
            }

            // The drawer assignment is stored locally after the service write succeeds. The
            // workstation records are then reloaded from the data store.
            CashDrawers.SaveTillAssignment(OP, receptacleDetail.mGuid, drawerNumber);

            Elmetor.PosCore.DataStore.DbRecords.DbWorkstation.ReloadFile(OP.DataStore);

            // Source transfers need the session created by the assignment, so its session id is
            // read back first. If that read fails, mSessionID keeps its earlier value and the
            // transfers still run.
            if (startAmounts.Count > 0)
            {
                CGwReceptacleDetail receptacleS;
                cmdResult = ReceptacleHelper.ReadReceptacleDetailFromDatabase(CMReceptacleType.Till, false, receptacleDetail.mGuid, assignTillReq.mTransDetail.mCashClassId, OP, true, out receptacleS);
                if (cmdResult.IsSuccess)
                {
                    receptacleDetail.mSessionID = receptacleS.mSessionID;
                }

                // Transfers run in list order for classes with a SourceReceptacleDetail. The first
                // failure is returned, and transfers already done are not undone.
                foreach (ClassStartAmount classStartAmount in startAmounts)
                {
                    if (classStartAmount.SourceReceptacleDetail != null)
                    {
                        cmdResult = ReceptacleHelper.DoSourceTransfer(OP, receptacleDetail, classStartAmount.SourceReceptacleDetail, classStartAmount.CmItem, classStartAmount.Amount);
                        if (cmdResult.IsFailed)
                        {
                            return cmdResult;
                        }
                    }
                }
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Builds a TransferInfo with CreateSourceTransferObject and passes it to SourceTransfer.
        /// The first failing step's result is returned.
        /// </summary>
        internal static CommandResult DoSourceTransfer(OpsProcessor OP, CGwReceptacleDetail receptacleDetail,
                                                               CGwReceptacleDetail sourceReceptacleDetail,
                                                               Elmetor.PosCore.DataStore.DbRecords.DbCmItem cmItem, decimal transferAmount)
        {
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.DoSourceTransfer()");
            CMLogger.UltimateDebugLog(() => $"Parameters - OP; receptacleDetail: {receptacleDetail}; sourceReceptacleDetail: {sourceReceptacleDetail}; cmItem: {cmItem}; transferAmount: {transferAmount}");

            TransferInfo transferInfo;

            CommandResult commResult = CreateSourceTransferObject(OP, receptacleDetail, sourceReceptacleDetail, cmItem, transferAmount, out transferInfo);
            if (commResult.IsFailed)
            {
                return commResult;
            }

            commResult = SourceTransfer(transferInfo);

            if (commResult.IsFailed)
            {
                return commResult;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Builds a plain Transfer from sourceReceptacleDetail into receptacleDetail under the cash
        /// drop action. A null cmItem is replaced by the cash class. If that lookup fails,
        /// transferInfo stays null and the failure is returned.
        /// </summary>
        internal static CommandResult CreateSourceTransferObject(OpsProcessor OP, 
        CGwReceptacleDetail receptacleDetail, CGwReceptacleDetail sourceReceptacleDetail, Elmetor.PosCore.DataStore.DbRecords.DbCmItem cmItem, 
        decimal transferAmount, out TransferInfo transferInfo)
        {
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.CreateSourceTransferObject()");
            CMLogger.UltimateDebugLog(() => $"Parameters - OP; receptacleDetail: {receptacleDetail}; sourceReceptacleDetail: {sourceReceptacleDetail}; cmItem: {cmItem}; transferAmount: {transferAmount}");

            transferInfo = null;

            CommandResult res = CommandResult.Success;
            if (cmItem == null)
            {
                res = GetCashCmClass(OP, ref cmItem);
                if (res.IsFailed)
                {
                    return res;
                }
            }

            // The constructor takes the source first and the target second, the reverse of this
            // method's parameter order.
            transferInfo = new TransferInfo(OP, sourceReceptacleDetail, receptacleDetail, cmItem, OpsText.EActionIds.EaiCashDrop);
            transferInfo.Amount = transferAmount;
            transferInfo.TransferType = CMTransferType.Transfer;

            return res;
        }

        #endregion Cash Till Helpers
    }
}
