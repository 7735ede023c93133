/*
 * Moves money between cash-management receptacles and links employees and cash drawers to tills.
 * It does this by building gateway request objects and passing them to the shared write helpers of
 * ReceptacleHelper. A transfer starts with ValidateSourceReceptacle settling on a usable source.
 * SourceTransfer then writes a negative entry for the source and a positive one for the target,
 * and journals the move. The AffectsCashPull overloads decide, for each entry, whether a class and
 * receptacle type count toward cash pull. Each till method writes one request and, only if that
 * write succeeds, reloads the workstation file and logs any journal entries it produces.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Elmetor.Ops;
using Elmetor.Ops.Hardware;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Posting;
using static Elmetor.PosCore.Posting.JournalFormatter;
using Elmetor.PosCore.Text;
using Elmetor.TotalsPosting;
using Elmetor.LES.EGateway;
using Elmetor.CashManagement;
using DataStoreDbKey = Elmetor.PosCore.DataStore.DbRecords.DbKey;

namespace Elmetor.Ops.CashManagement {
    internal static partial class ReceptacleHelper {

        /// <summary>
        /// Validates a source receptacle (take money from receptacle).
        /// </summary>
        /// <param name="OP">Processor executing the command</param>
        /// <param name="sourceReceptacle">Initial source receptacle</param>
        /// <param name="amount">Amount to be removed - can be zero.</param>
        /// <param name="opParams">Operational parameters</param>
        /// <param name="sourceReceptacleDetail">Out detail of the valiated source receptacle</param>
        /// <returns>Ok if valid or an error</returns>
        internal static CommandResult ValidateSourceReceptacle(OpsProcessor OP, DbCmReceptacle sourceReceptacle, decimal amount, OperationalParameters opParams, DbCmItem cmClass, out CGwReceptacleDetail sourceReceptacleDetail) {
            // Returns Cancelled when offline, or when the user declines a prompt or backs out of a
            // list. Otherwise the out detail ends as the original source, a receptacle picked in
            // its place, or a safe picked for having enough funds.
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.ValidateSourceReceptacle()");
            CMLogger.UltimateDebugLog(() => $"Parameters - OP; sourceReceptacle: {sourceReceptacle}; amount: {amount}; opParams: {opParams}, cmClass: {cmClass}");

            // Cleared first so the offline return just below leaves the out parameter null.
            sourceReceptacleDetail = null;

            // Can not transfer receptacles because after transferring from receptacle "A" there is not "A" (now destination) as Transfer To...
            if (OP.OfflineState.IsOfflineState) {
                // The offline error is shown here, yet Cancelled is returned, so callers see a
                // cancellation rather than a failure result.
                OP.ShowError(new CommandResult(OpsText.EErrorIds.eDrawerMsgCannotExecuteCommandDuringMaintenance));
                return CommandResult.Cancelled;
            }

            //
            // Get the detail
            //
            CommandResult res = GetSourceReceptacleDetail(OP, (long)sourceReceptacle.CmReceptacleID, opParams, out sourceReceptacleDetail);
            // Usability is judged from the detail alone: null or an empty GUID sends the user to
            // pick another receptacle after confirming.
            if (sourceReceptacleDetail == null || string.IsNullOrEmpty(sourceReceptacleDetail.mGuid)) {
                if (!OP.AskQuestion(OpsText.EConfirmIds.eDoYouWantTotTransferFromOtherReceptacles, sourceReceptacle.Name)) {
                    return CommandResult.Cancelled;
                }
                // Replaces the out detail with the user's choice among open receptacles filtered
                // by opParams.TransferID; a failed listing is returned as is.
                res = GetReceptacleListandSelectOne(new SafeSelector(OP, CMReceptacleState.Open, opParams.TransferID), true, 0, out sourceReceptacleDetail);
                if (res.IsFailed) {
                    return res;
                }
                // An empty choice means the user backed out of the list, which is treated as a
                // cancellation rather than an error.
                if (sourceReceptacleDetail == null || string.IsNullOrEmpty(sourceReceptacleDetail.mGuid)) {
                    CMLogger.LogAlwaysInfo("User cancelled the safe selection."); // It is a valid use case, but let's log it
                    return CommandResult.Cancelled;
                }
            }

            //
            // Verify the receptacle has enough funds
            //
            if (amount > 0) {
                // The funds check runs only for a positive amount, so a zero amount needs nothing
                // more than a selected receptacle.
                decimal cashBalance = (decimal)0.0;
                // With no class the safe's overall cash balance is read; with a class, only that
                // class's balance is read, by its CmItemID.
                if (null == cmClass) {
                    res = GetReceptacleCashBalance(OP, CMReceptacleType.cmSafe, false, sourceReceptacleDetail, out cashBalance);
                    if (res.IsFailed) {
                        return res;
                    }
                }
                else {
                    res = GetReceptacleBalance(CMReceptacleType.cmSafe, false, sourceReceptacleDetail.mGuid, cmClass.CmItemID, OP, ref cashBalance);
                    if (res.IsFailed) {
                        return res;
                    }
                }

                // For example, a balance of 50 against an amount of 80 reaches here. The prompt
                // names the receptacle, and also the class when one was given. Declining cancels
                // the whole validation.
                if (cashBalance < amount) {
                    ITranslatableString sourceName = GetReceptacleName(sourceReceptacleDetail, OP);
                    if (null == cmClass) {
                        if (!OP.AskQuestion(OpsText.EConfirmIds.eInsufficientFunds, sourceName)) {
                            return CommandResult.Cancelled;
                        }
                    }
                    else {
                        if (!OP.AskQuestion(OpsText.EConfirmIds.eReceptacleNotSufficientFunds, sourceName, cmClass.Name)) {
                            return CommandResult.Cancelled;
                        }
                    }

                    // Accepting the prompt opens a second list of open safes filtered by class,
                    // amount and opParams.TitleId, and the chosen safe replaces the out detail.
                    // Only a Cancelled result ends the method here, and the new safe's balance is
                    // not read again.
                    if (CommandResult.Cancelled == GetReceptacleListandSelectOne(new SelectSafeWithSufficentFunds(OP, CMReceptacleState.Open, cmClass, amount, opParams.TitleId), true, 0, out sourceReceptacleDetail)) {
                        CMLogger.LogAlwaysInfo("User cancelled the safe selection."); // It is a valid use case, but let's log it
                        return CommandResult.Cancelled;
                    }
                }
            }

            // A null detail can reach here only through the sufficient-funds selection above, and
            // it is reported as a missing-selection error.
            if (null == sourceReceptacleDetail) {
                return new CommandResult(OpsText.EErrorIds.eSelectReceptacleMissingError);
            }

            return CommandResult.Success;

        }

        /// <summary>
        /// Transfer the money to the target from the source
        /// </summary>
        /// <param name="transferInfo">Transfer information (receptacles, names, class, amount, transaction type, reason)</param>
        /// <returns>Ok if valid or an error</returns>
        internal static CommandResult SourceTransfer(BaseTransferInfo transferInfo)
        {
            // Writes two mirrored entries, source first and then target. Each entry points at the
            // other receptacle by GUID, ID, session and name. The transfer is journaled only after
            // both writes succeed.
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.SourceTransfer()");
            CMLogger.UltimateDebugLog(() => $"Parameters - transferInfo: {transferInfo}");

            // A null transferInfo is reported as Success with nothing written.
            if (null == transferInfo) {
                return CommandResult.Success;
            }

            // Can not transfer receptacles because after transferring from receptacle "A" there is not "A" (now destination) as Transfer To..
            // If it comes through here we are online still stop, something else may be wrong give the error and log
            if (transferInfo.OP.OfflineState.IsOfflineState) {
                CMLogger.LogAlwaysInfo("SourceTransfer:  Workstation offline, transfer cancelled.");
                // This path returns an error result rather than Cancelled, and shows nothing to
                // the user here.
                return new CommandResult(OpsText.EErrorIds.eCashCmTransferOfflineError);
            }

            CGwICMTransferReq reqSource = new CGwICMTransferReq();
            reqSource.mDetail = GetNewTransactionDetail(transferInfo.SourceReceptacleDetail, transferInfo.TransactionType, transferInfo.OP);
            // For example, an Amount of 100 is written as -100 against the source here and +100
            // against the target below. The foreign amount copies the same signed value.
            reqSource.mDetail.mAmount = -transferInfo.Amount;
            reqSource.mDetail.mForeignAmount = reqSource.mDetail.mAmount;
            reqSource.mDetail.mClassId = transferInfo.CashManagmentClass.CmItemID;
            // Cash pull is worked out for each side from its own receptacle type, so a
            // safe-to-till transfer can flag only the till entry.
            reqSource.mDetail.mAffectsCashPull = AffectsCashPull(transferInfo.CashManagmentClass, transferInfo.SourceReceptacleDetail.mReceptacleType, (int)transferInfo.TransactionType);
            reqSource.mDetail.mReasonId = transferInfo.Reason.DescID;
            reqSource.mDetail.mOtherReceptacleGuid = transferInfo.TargetReceptacleDetail.mGuid;
            reqSource.mDetail.mOtherReceptacleId = transferInfo.TargetReceptacleDetail.mReceptacleID;
            reqSource.mDetail.mOtherReceptacleSessionNumber = transferInfo.TargetReceptacleDetail.mSessionID;
            reqSource.mDetail.mTransferType = (byte)transferInfo.TransferType;
            // When the target is a transfer receptacle, its name is the translated label in the
            // operator's current language and its mReference is sent as activity info. Any other
            // target uses TargetName in the default language.
            if (transferInfo.TargetReceptacleDetail.mReceptacleType == (byte)CMReceptacleType.cmTransfer) {
                reqSource.mDetail.mOtherReceptacleName = PosCoreTransText.Text.GetString(OpsText.ETitlesIds.eToActivityTitleLabel, transferInfo.OP.CurrentLangId);
                reqSource.mDetail.mActivityInfo = transferInfo.TargetReceptacleDetail.mReference;
            }
            else {
                reqSource.mDetail.mOtherReceptacleName = transferInfo.TargetName.GetString(transferInfo.OP.TransactionState.Languages.DefaultLangID); ;
            }

            CGwRsp cacheRspSource = new CGwRsp();
            // The source entry always goes through WriteToCmServiceDatabase, while the target
            // entry below goes through WriteToLocalOrCmServiceDatabase with the target's type. A
            // failure here returns before any target entry or journal is written.
            CommandResult resWriteSource = WriteToCmServiceDatabase(transferInfo.OP, EMsgTypes.CGW_ICM_TRANSFER_REQ, reqSource, cacheRspSource, ref cacheRspSource.mReturnCode);
            if (resWriteSource.IsFailed) {
                return resWriteSource;
            }

            CGwICMTransferReq reqTarget = new CGwICMTransferReq();

            reqTarget.mDetail = GetNewTransactionDetail(transferInfo.TargetReceptacleDetail, transferInfo.TransactionType, transferInfo.OP);
            reqTarget.mDetail.mAmount = transferInfo.Amount;
            reqTarget.mDetail.mForeignAmount = reqTarget.mDetail.mAmount;
            reqTarget.mDetail.mClassId = transferInfo.CashManagmentClass.CmItemID;
            reqTarget.mDetail.mAffectsCashPull = AffectsCashPull(transferInfo.CashManagmentClass, transferInfo.TargetReceptacleDetail.mReceptacleType, (int)transferInfo.TransactionType);
            reqTarget.mDetail.mReasonId = transferInfo.Reason.DescID;
            reqTarget.mDetail.mOtherReceptacleGuid = transferInfo.SourceReceptacleDetail.mGuid;
            reqTarget.mDetail.mOtherReceptacleId = transferInfo.SourceReceptacleDetail.mReceptacleID;
            reqTarget.mDetail.mOtherReceptacleSessionNumber = transferInfo.SourceReceptacleDetail.mSessionID;
            reqTarget.mDetail.mOtherReceptacleName = transferInfo.SourceName.GetString(transferInfo.OP.TransactionState.Languages.DefaultLangID);
            reqTarget.mDetail.mTransferType = (byte)transferInfo.TransferType;

            CGwRsp cacheRspTarget = new CGwRsp();
            // A failure here returns after the source entry has already been written, and no
            // journal is written.
            CommandResult resWriteTarget = WriteToLocalOrCmServiceDatabase(transferInfo.OP, (CMReceptacleType)transferInfo.TargetReceptacleDetail.mReceptacleType, EMsgTypes.CGW_ICM_TRANSFER_REQ, reqTarget, cacheRspTarget, ref cacheRspTarget.mReturnCode);
            if (resWriteTarget.IsFailed) {
                return resWriteTarget;
            }

            // The journal call's own result is not used; the target write's result is what the
            // method returns.
            WriteTransferJournal(transferInfo);
            return resWriteTarget;
        }

        /// <summary>
        /// Delegates to the three-argument overload with the detail's receptacle and transaction
        /// types; that overload reads cmClass.CurrencyObjNum, so cmClass must not be null.
        /// </summary>
        internal static bool AffectsCashPull(DbCmItem cmClass, CGwICMTransactionDetail detail) {
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.AffectsCashPull(DbCmItem cmClass, CGwICMTransactionDetail detail)");
            CMLogger.UltimateDebugLog(() => $"Parameters - cmClass: {cmClass.CmItemID}; detail");

            return AffectsCashPull(cmClass, detail.mReceptacleType, detail.mTransactionType);
        }

        internal static bool AffectsCashPull(OpsProcessor OP, long cmClassId, CGwICMTransactionDetail detail) {

            // Looks the class up by ID for OP.CurrentWsRvcId; an unknown class yields false rather
            // than reaching the class test.
            bool retVal = false;
            DbCmItem cmClass = OP.DataStore.ReadCmItemByID((int)OP.CurrentWsRvcId, new DataStoreDbKey.CmItemID(cmClassId));
            if (null != cmClass) {
                retVal = AffectsCashPull(cmClass, detail.mReceptacleType, detail.mTransactionType);
            }
            return retVal;
        }

        internal static bool AffectsCashPull(DbCmItem cmClass, byte receptacleType, int transactionType)
        {
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.AffectsCashPull(DbCmItem cmClass, byte receptacleType, int transactionType)");
            CMLogger.UltimateDebugLog(() => $"Parameters - cmClass: {cmClass.CmItemID}; receptacleType: {receptacleType}; transactionType: {transactionType}");
            
            // A fake adjustment never affects cash pull, whatever the class or receptacle.
            if (((CMTransactionType)transactionType) == CMTransactionType.cmTypeFakeAdjust) {
                return false;
            }
            // Otherwise the result is true only for a class with a nonzero CurrencyObjNum written
            // against a till or server bank. For example, a class with CurrencyObjNum 0 on a till,
            // or any class on a safe, gives false.
            return (cmClass.CurrencyObjNum != 0 && (receptacleType == (byte)CMReceptacleType.cmTill || receptacleType == (byte)CMReceptacleType.cmServerBank));
        }

        internal static bool AffectsCashPull(ClassStartAmount startAmount, byte receptacleType) {
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.AffectsCashPull(ClassStartAmount startAmount, byte receptacleType)");
            CMLogger.UltimateDebugLog(() => $"Parameters - startAmount: {startAmount}; receptacleType: {receptacleType}");

            // Applies the same class and receptacle test as the overload above. In addition, a
            // start amount with a nonzero SourceReceptacleNum gives false even for a till or
            // server bank.
            if ((receptacleType == (byte)CMReceptacleType.cmTill || receptacleType == (byte)CMReceptacleType.cmServerBank) &&
                      startAmount.CmItem.CurrencyObjNum != 0) {
                return startAmount.SourceReceptacleNum == 0;
            }
            return false;
        }

        /// <summary>
        /// Will write a transfer journal.
        /// </summary>
        /// <param name="transferInfo">Containers of all the data needed</param>
        /// <returns>Ok if valid or an error</returns>
        internal static CommandResult WriteTransferJournal(BaseTransferInfo transferInfo) {

            // Copies the transfer into an ICMTransferData, adding each side's drawer number
            // (looked up from its GUID) and the class's decimal places. It then hands the data to
            // the journal and always returns Success.
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.WriteTransferJournal()");
            CMLogger.UltimateDebugLog(() => "Parameters - transferInfo");

            ICMTransferData data = new ICMTransferData();
            data.FromReceptacleDetail = transferInfo.SourceReceptacleDetail;
            data.ToReceptacleDetail = transferInfo.TargetReceptacleDetail;
            data.FromName = transferInfo.SourceName;
            data.ToName = transferInfo.TargetName;
            data.JournalId = transferInfo.JournalId;
            data.journalType = transferInfo.JournalType;
            data.ClassName = transferInfo.CashManagmentClass.Name;
            data.Amount = transferInfo.Amount;
            data.Reason = transferInfo.Reason;
            data.FromDrawerNumber = GetDrawerNumber(transferInfo.OP, transferInfo.SourceReceptacleDetail.mGuid);
            data.ToDrawerNumber = GetDrawerNumber(transferInfo.OP, transferInfo.TargetReceptacleDetail.mGuid);
            data.DecimalPlaces = GetClassDecimalPlaces(transferInfo.OP, transferInfo.CashManagmentClass.CmItemID);

            transferInfo.OP.Journal.LogICMTransferFunds(data);

            return CommandResult.Success;
        }

        internal static CommandResult AdjustStartingAmount(OpsProcessor OP, CMAdjustStartingAmountInfo data) {
            // With a starting-amount source, the adjustment is saved as a self-transfer between
            // that source and the receptacle. Without one, a single adjust-start-amount entry is
            // written against the receptacle alone.
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.AdjustStartingAmount()");
            CMLogger.UltimateDebugLog(() => $"Parameters - OP; data: {data}");

            CommandResult result = CommandResult.Success;
            if (data.HasStartingAmountSource) {
                BaseTransferInfo transferInfo = new AdjustStartingAmountTransferInfo(OP, data.SourceDetail, data.ReceptacleDetail,
                    data.AdjustedClass, OpsText.EActionIds.eSelfTransfer, data.Reason);
                // The adjustment amount is passed to SaveTransferInDatabase separately from the
                // transfer info, and a failure is returned at once.
                result = SaveTransferInDatabase(transferInfo, data.AdjustmentAmount);
                if (result.IsFailed) {
                    return result;
                }
            }
            else {
                // The class ID check applies only to this branch; the source branch passes
                // AdjustedClass on without checking its ID.
                if (0 == data.AdjustedClass.CmItemID) {
                    return new CommandResult(OpsText.EErrorIds.eCashCmNoCMClassError);
                }

                CGwICMTransferReq req = new CGwICMTransferReq();

                req.mDetail = GetNewTransactionDetail(data.ReceptacleDetail, CMTransactionType.cmTypeAdjustStartAmount, OP);
                req.mDetail.mAmount = data.AdjustmentAmount;
                req.mDetail.mForeignAmount = data.AdjustmentAmount;
                req.mDetail.mClassId = data.AdjustedClass.CmItemID;
                // The entry is marked as not affecting cash pull, and account, vendor and cash
                // balance are all zeroed.
                req.mDetail.mAffectsCashPull = false;
                req.mDetail.mReasonId = data.Reason.DescID;
                req.mDetail.mAccountId = 0;
                req.mDetail.mVendorId = 0;
                req.mDetail.mCashBalance = 0;

                CGwRsp cacheRsp = new CGwRsp();
                // Written with cmServerBank as the receptacle type, whatever the type of
                // data.ReceptacleDetail is.
                result = WriteToLocalOrCmServiceDatabase(OP, CMReceptacleType.cmServerBank, EMsgTypes.CGW_ICM_TRANSFER_REQ, req, cacheRsp, ref cacheRsp.mReturnCode);
                if (result.IsFailed) {
                    return result;
                }
            }

            return result;
        }

        internal static CommandResult UnassignEmployeesFromTill(OpsProcessor OP, CGwReceptacleDetail dtl, int drawerNumber, List<EmployeeInfo> employees) {
            // Builds a user-return request for the listed employees, writes it, reloads the
            // workstation file and journals the unassignment. The employee list is converted to
            // DbEmployee twice, once for the request and once for the journal.
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.UnassignEmployeesFromTill()");
            CMLogger.UltimateDebugLog(() => $"Parameters - OP; dtl: {dtl}; drawerNumber: {drawerNumber}; employees: {employees}");

            CGwAssignEmployeeToTillReq req = BuildAssignEmployeeToTillReq(OP, CMTransactionType.cmTypeUserReturn, dtl, drawerNumber,
                ConvertEmployeeInfoListToDbEmployeeList(OP, employees));

            CMLogger.DetailLog(() => $"Sending CGwAssignEmployeeToTillReq (Unassignment). Employee Count:{req.mEmployeeIDListCount}, " +
                $"TillGUID:{req.mTransactionDetail.mReceptacleGuid}");
                
            CGwRsp CacheRsp = new CGwRsp();
            CommandResult cmdRes = WriteToLocalOrCmServiceDatabase(OP, CMReceptacleType.cmTill, EMsgTypes.CGW_UNASSIGN_EMPLOYEE_FROM_TILL_REQ,
                req, CacheRsp, ref CacheRsp.mReturnCode);
            if (cmdRes.IsFailed) {
                return cmdRes;
            }

            // Reload is applied instantaneously
            DbWorkstation.ReloadFile(OP.DataStore);

            // The journal is written only after a successful write and reload, so a failed request
            // leaves no journal entry.
            ICMTillTransactionData journalData = BuildTillTransactionData(OP, dtl, drawerNumber, ConvertEmployeeInfoListToDbEmployeeList(OP, employees));
            OP.Journal.LogICMAssignUserToTill(journalData);

            CMLogger.DetailLog(() => $"Sent CGwAssignEmployeeToTillReq (Unassignment) successfully");
            return CommandResult.Success;
        }

        internal static CommandResult UnassignEmployeesFromMultipleTills(OpsProcessor OP, CGwAssignEmployeesToMultipleTillsReq req, List<ICMTillTransactionData> journals) {
            // The caller builds both the combined request and the journal list, and they are not
            // checked against each other. The journal entries are logged only after the single
            // write succeeds.
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.UnassignEmployeesFromMultipleTills()");
            CMLogger.UltimateDebugLog(() => $"Parameters - OP; req: {req}; journals: {journals}");

            CMLogger.DetailLog(() => $"Sending CGwAssignEmployeesToMultipleTillsReq (Unassignment from multiple tills).");
            // This loop only logs each till's employee count and GUID; it changes nothing in the
            // request.
            foreach (var tillReq in req.mAssignEmployeeList) {
                CMLogger.DetailLog(() => $"      Employee Count:{tillReq.mEmployeeIDListCount}, TillGUID:{tillReq.mTransactionDetail.mReceptacleGuid}");
            }

            CGwRsp CacheRsp = new CGwRsp();
            CommandResult cmdRes = WriteToLocalOrCmServiceDatabase(OP, CMReceptacleType.cmTill, EMsgTypes.CGW_UNASSIGN_EMPLOYEES_FROM_MULTIPLE_TILLS_REQ,
                req, CacheRsp, ref CacheRsp.mReturnCode);
            if (cmdRes.IsFailed) {
                return cmdRes;
            }

            // Reload is applied instantaneously
            DbWorkstation.ReloadFile(OP.DataStore);

            foreach (var journal in journals) {
                OP.Journal.LogICMAssignUserToTill(journal);
            }

            CMLogger.DetailLog(() => $"Sent CGwAssignEmployeesToMultipleTillsReq (Unassignment from multiple tills) successfully");
            return CommandResult.Success;
        }

        internal static CGwAssignEmployeeToTillReq BuildAssignEmployeeToTillReq(OpsProcessor OP, CMTransactionType transactionType, CGwReceptacleDetail dtl, int drawerNumber,
            List<DbEmployee> employees)
        {
            // Fills two parallel arrays, IDs and full names in the same order, and sets each count
            // from its array length. An empty list gives zero-length arrays and counts of 0.
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.BuildAssignEmployeeToTillReq()");
            CMLogger.UltimateDebugLog(() => $"Parameters - OP; transactionType: {transactionType}; dtl: {dtl}; drawerNumber: {drawerNumber}; employees: {employees}");

            CGwAssignEmployeeToTillReq req = new CGwAssignEmployeeToTillReq();
            req.mEmployeeIDList = new long[employees.Count];
            req.mEmployeeNameList = new string[employees.Count];

            for (int i = 0; i < employees.Count; ++i)
            {
                req.mEmployeeIDList[i] = employees[i].EmployeeID;
                req.mEmployeeNameList[i] = employees[i].FullName;
            }

            req.mEmployeeIDListCount = req.mEmployeeIDList.Length;
            req.mEmployeeNameListCount = req.mEmployeeNameList.Length;

            req.mTransactionDetail = GetNewTransactionDetail(dtl, transactionType, OP);
            // drawerNumber is cast to byte, so it is expected to fit 0 to 255.
            req.mTransactionDetail.mDrawerNumber = (byte)drawerNumber;
            // mClassId is copied from the mCashClassId that GetNewTransactionDetail placed on the
            // detail.
            req.mTransactionDetail.mClassId = req.mTransactionDetail.mCashClassId;

            return req;
        }

        internal static CommandResult UnassignTillFromCashDrawer(OpsProcessor OP, CGwReceptacleDetail dtl)
        {
            // Sends a cashout-type request carrying the till GUID and its drawer, then clears the
            // drawer's till assignment locally and reloads the workstation file. No journal entry
            // is written.
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.UnassignTillFromCashDrawer()");
            CMLogger.UltimateDebugLog(() => $"Parameters - OP; dtl: {dtl}");

            CGwICMAssignTillToCashDrawerReq req = new CGwICMAssignTillToCashDrawerReq();
            // The request's receptacle detail is a fresh empty object; the till is identified
            // through mTransDetail.mReceptacleGuid instead.
            req.mReceptacleDetail = new CGwReceptacleDetail();
            req.mTransDetail = GetNewTransactionDetail(dtl, CMTransactionType.cmTypeCashout, OP);
            // The drawer number is looked up from the till GUID rather than taken from the caller.
            req.mTransDetail.mDrawerNumber = (byte)GetDrawerNumber(OP, dtl.mGuid);
            req.mTransDetail.mReceptacleGuid = dtl.mGuid;
            req.mTransDetail.mClassId = GetCashCmClassId(OP);

            // A class ID of 0 stops the method before any request is sent.
            if (req.mTransDetail.mClassId == 0) {
                return new CommandResult(OpsText.EErrorIds.eCashCmNoCMClassError);
            }

            CMLogger.GeneralLog(() => $"Sending CGwICMAssignTillToCashDrawerReq (Unassignment) to CAPS. " +
                $"CashDrawerNumber:{req.mTransDetail.mDrawerNumber}, WorkstationID{req.mReceptacleDetail.mReceptacleID}, " +
                $"TillGUID:{req.mTransDetail.mWorkstationID}");
            
            CGwRsp CacheRsp = new CGwRsp();
            CommandResult cmdRes = WriteToLocalOrCmServiceDatabase(OP, CMReceptacleType.cmTill, EMsgTypes.CGW_ICM_ASSIGN_TILL_TO_CASH_DRAWER_REQ,
                req, CacheRsp, ref CacheRsp.mReturnCode);
            if (cmdRes.IsFailed) {
                return cmdRes;
            }

            CMLogger.GeneralLog(() => "Reloading DbWorkstation in DataStore");
            // An empty string is saved as the till for this drawer number, and only after the
            // gateway write succeeded; the reload below comes after this save.
            Hardware.CashDrawers.SaveTillAssignment(OP, string.Empty, req.mTransDetail.mDrawerNumber);

            // Reload is applied instantaneously
            DbWorkstation.ReloadFile(OP.DataStore);

            CMLogger.GeneralLog(() => $"Sent CGwICMAssignTillToCashDrawerReq (Unassignment) successfully");
            return CommandResult.Success;
        }

        internal static CommandResult AssignEmployeeToTill(OpsProcessor OP, CGwReceptacleDetail receptacleDetail, int drawerNumber, DbEmployee employee) {
            // Wraps the single employee in a one-item list so the List<DbEmployee> overload does
            // all the work.
            List<DbEmployee> employees = new List<DbEmployee>(1); // Specify list to avoid excessive allocations
            employees.Add(employee);
            return AssignEmployeesToTill(OP, receptacleDetail, drawerNumber, employees);
        }

        internal static CommandResult AssignEmployeesToTill(OpsProcessor OP, CGwReceptacleDetail receptacleDetail, int drawerNumber, List<EmployeeInfo> employees) {
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.AssignEmployeesToTill(OpsProcessor OP, CGwReceptacleDetail receptacleDetail, int drawerNumber, List<EmployeeInfo> employees)");
            CMLogger.UltimateDebugLog(() => $"Parameters - OP; receptacleDetail: {receptacleDetail}; drawerNumber: {drawerNumber}; employees: {employees}");
            // Converts the EmployeeInfo entries to DbEmployee and delegates to the overload below.
            return AssignEmployeesToTill(OP, receptacleDetail, drawerNumber, ConvertEmployeeInfoListToDbEmployeeList(OP, employees));
        }

        internal static CommandResult AssignEmployeesToTill(OpsProcessor OP, CGwReceptacleDetail receptacleDetail, int drawerNumber, List<DbEmployee> employees) {
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.AssignEmployeesToTill(OpsProcessor OP, CGwReceptacleDetail receptacleDetail, int drawerNumber, List<DbEmployee> employees)");
            CMLogger.UltimateDebugLog(() => $"Parameters - OP; receptacleDetail: {receptacleDetail}; drawerNumber: {drawerNumber}; employees: {employees}");
            
            // Follows the same build, write, reload and journal order as
            // UnassignEmployeesFromTill, but with the user-assignment transaction type and the
            // assignment message type.
            CGwAssignEmployeeToTillReq req = BuildAssignEmployeeToTillReq(OP, CMTransactionType.cmTypeUserAssignment, receptacleDetail, drawerNumber, employees);

            CMLogger.DetailLog(() => $"Sending CGwAssignEmployeeToTillReq (Assignment). Employee Count:{req.mEmployeeIDListCount}, " +
                $"TillGUID:{req.mTransactionDetail.mReceptacleGuid}");
            
            CGwRsp CacheRsp = new CGwRsp();
            CommandResult cmdRes = WriteToLocalOrCmServiceDatabase(OP, CMReceptacleType.cmTill, EMsgTypes.CGW_ASSIGN_EMPLOYEE_TO_TILL_REQ,
                req, CacheRsp, ref CacheRsp.mReturnCode);
            if (cmdRes.IsFailed) {
                return cmdRes;
            }

            // Reload is applied instantaneously
            DbWorkstation.ReloadFile(OP.DataStore);

            // The journal data is built from the same employee list that was sent in the request.
            ICMTillTransactionData journalData = BuildTillTransactionData(OP, receptacleDetail, drawerNumber, employees);
            OP.Journal.LogICMAssignUserToTill(journalData);

            CMLogger.DetailLog(() => $"Sent CGwAssignEmployeeToTillReq (Assignment) successfully");
            return CommandResult.Success;
        }

        internal static CommandResult AssignEmployeesToMultipleTills(OpsProcessor OP, CGwAssignEmployeesToMultipleTillsReq req, List<ICMTillTransactionData> journals) {
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.AssignEmployeesToMultipleTills()");
            // Mirrors UnassignEmployeesFromMultipleTills with the assignment message type: one
            // write for all tills, then a reload, then each journal entry the caller supplied.
            CMLogger.DetailLog(() => $"Sending CGwAssignEmployeesToMultipleTillsReq (Assignment to multiple tills).");
            CMLogger.UltimateDebugLog(() => $"Parameters - OP; req: {req}; journals: {journals}");

            foreach (var tillReq in req.mAssignEmployeeList) {
                CMLogger.DetailLog(() => $"      Employee Count:{tillReq.mEmployeeIDListCount}, TillGUID:{tillReq.mTransactionDetail.mReceptacleGuid}");
            }

            CGwRsp CacheRsp = new CGwRsp();
            CommandResult cmdRes = WriteToLocalOrCmServiceDatabase(OP, CMReceptacleType.cmTill, EMsgTypes.CGW_ASSIGN_EMPLOYEE_TO_MULTIPLE_TILLS_REQ,
                req, CacheRsp, ref CacheRsp.mReturnCode);
            if (cmdRes.IsFailed) {
                return cmdRes;
            }

            // Reload is applied instantaneously
            DbWorkstation.ReloadFile(OP.DataStore);

            // Journal entries are logged in list order, and only when the write succeeded.
            foreach (var journal in journals) {
                OP.Journal.LogICMAssignUserToTill(journal);
            }

            CMLogger.DetailLog(() => $"Sent CGwAssignEmployeesToMultipleTillsReq (Assignment to multiple tills) successfully");
            return CommandResult.Success;
        }
    }
}
