/*
 * Runs the count and count-adjustment operations on a cash-management receptacle. Each public step
 * returns a CommandResult, and the flow stops at the first failed one. Count selects and validates
 * a receptacle session, loads its template and count sheet, shows the count dialog, and writes the
 * count through the local or CM service database. It then journals the count, prints a chit, warns
 * on float limits, and may close the session. AdjustCount reads the last count of a Counted
 * session and asks which parts to change: count, reference or both. It then gathers a class,
 * amount, reference and reason and writes a single-class adjustment built by
 * FormatAdjustCountRequest. The partial class shares mOP, mReceptacleType, mNoneAvailableErrorId
 * and mNeedToCloseOnCount across these methods.
 */
using Elmetor.CashManagement;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;
using Elmetor.Ops.Input;
using Elmetor.Ops.IntegratedCashManagement;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Text;
using Elmetor.TotalsPosting;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Action = Elmetor.Ops.State.Action;

namespace Elmetor.Ops.CashManagement
{
    internal abstract partial class BaseReceptacle
    {
        /// <summary>
        /// Runs a full count, where each guard returns the first failed result. Cancelling the
        /// count dialog leaves commandResult as the non-failed result from GetCountSheet, and that
        /// is what the method returns.
        /// </summary>
        internal virtual CommandResult Count()
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.Count()");
            // Refuses the whole operation up front when cash-management operations are not
            // supported for this operator session.
            if (ReceptacleHelper.CashManagementOperationsNotSupported(mOP))
            {
                return new CommandResult(OpsText.EErrorIds.cmOperationsNotSupported);
            }

            // Unprocessed local requests for this receptacle type must be handled before a new
            // count is taken, so this check comes before any selection.
            CommandResult commandResult = ReceptacleHelper.CheckLocalMRequestsProcessed(mOP, mReceptacleType);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }

            CMLogger.GeneralLog(() => "Select receptacle session");
            CGwReceptacleDetail item = null;
            commandResult = GetReceptaclesAvailableForCount(ref item);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }

            CMLogger.GeneralLog(() => "Validate receptacle session");
            commandResult = ValidateRemoteOperations(mOP, item);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }

            DbCmReceptacleTemplate template;
            commandResult = ReceptacleHelper.GetTemplate(item, mOP, mNoneAvailableErrorId, out template);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }

            // GetTemplate can succeed yet yield no template, so a null template is turned into the
            // receptacle's none-available error.
            if (template == null)
            {
                return new CommandResult(mNoneAvailableErrorId);
            }

            CMLogger.GeneralLog(() => "Get the count sheet details");
            CountSheet countSheet = null;
            bool mDisplayingExistingCount = false;
            commandResult = GetCountSheet(item, template, out mDisplayingExistingCount, out countSheet);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }

            ITranslatableString mTitle = ReceptacleHelper.GetReceptacleName(item, mOP, false, false);
            ITranslatableString title = new TranslatableFormatter(OpsText.EICMDialogIds.Count, mOP.Text, mTitle);
            CMLogger.GeneralLog(() => "Create and display the Count Sheet dialog and get user to enter count details");
            OpsCountSheetRequest request = new OpsCountSheetRequest(countSheet, title, countSheet.Reference);
            // The dialog needs a selected sheet entry to work on, so a request without one is
            // reported as a view failure before anything is shown.
            if (request.SelectedCountSheetEntry == null)
            {
                return new CommandResult(OpsText.EErrorIds.countSheetViewFailed);
            }

            // Whether blind totals are shown comes from the operator's privilege, and whether
            // over/short needs a reason comes from the revenue-center parameters.
            request.ShowBlindTotals = mOP.EmplSession.Operator.ViewBlindTotals;
            request.RequireReason = mOP.TransactionState.RvcParm.CmParameter.RequireReasonOnOverShort;
            CMLogger.GeneralLog(() => $"Doing a count for {mTitle}");
            if (mOP.RunRequest(request))
            {
                CGwICMCountReq countRequest = ReceptacleHelper.BuildCountRequest(mOP, request.CountSheet, item, request.IsSave);
                countRequest.mFailedCount = request.CountSheet.FailedCount;
                // An authorizing employee ID of 0 means nobody else authorized the count, so the
                // current session's employee is recorded instead.
                countRequest.mAuthorizingEmployeeID = ((request.AuthorizingEmployeeID == 0L) ? mOP.TransactionState.EmployeeSession.Employee.EmployeeID : request.AuthorizingEmployeeID);
                CGwICMCountResp countResponse = new CGwICMCountResp();
                CMLogger.GeneralLog(() => "Sending count details to CM Service");
                // The response's return code is passed by ref so the helper can fill it in and
                // turn a failing code into a failed result.
                commandResult = ReceptacleHelper.WriteToLocalOrCmServiceDatabase(mOP, mReceptacleType, EMsgTypes.EMT_HandleCmICountRequest, countRequest, countResponse, ref countResponse.mReturnCode);
                if (commandResult.IsFailed)
                {
                    return commandResult;
                }

                CMLogger.GeneralLog(() => "Count sent successfully.");
                // The journal entry is written only after the count has been stored, so a failed
                // write leaves no journal record.
                JournalFormatter.ICMTillCountData journalData = ReceptacleHelper.BuildCountJournalData(mOP, request.CountSheet, countRequest, mTitle);
                mOP.Journal.LogICMCountJournal(journalData);
                // A saved count ends here, before the chit, the float limit checks, the employee
                // assignment and close-on-count, which all apply only to a completed count.
                if (request.IsSave)
                {
                    mOP.LastAction = new Action(mOP.Text, OpsText.EActionIds.SaveCount);
                    return commandResult;
                }

                mOP.LastAction = new Action(mOP.Text, OpsText.EActionIds.Count);
                ReceptacleHelper.PrintCountSheetChit(request.CountSheet, item, mTitle, countSheet.Reference, mOP);
                // Only receptacle type 5 has its counted items checked against the template's
                // minimum and maximum.
                if (item.mReceptacleType == 5)
                {
                    foreach (Item sheetItem in request.CountSheet.Items.Values)
                    {
                        CommandResult limitResult = CheckTemplateMinMax(item.mReceptacleType, template, sheetItem.DbItem.CmItemID, sheetItem.Counted, OpsText.EErrorIds.FloatExceedsMax, OpsText.EErrorIds.FloatBelowMin, mTitle);
                        // A limit breach only shows a message. The loop goes on and the count
                        // stays accepted.
                        if (limitResult.Data != null)
                        {
                            mOP.ShowMessage(limitResult);
                        }
                    }
                }

                ReceptacleHelper.AssignEmployeeToTillIfNotAlreadyAssigned(mOP, item);
                // Closing on count needs both this receptacle's flag and the template's
                // CloseOnCountCompletion setting. The close result replaces the count result.
                if (mNeedToCloseOnCount && template.CloseOnCountCompletion)
                {
                    CMLogger.LightLog(() => "Performing close on count");
                    commandResult = CloseOnCount(template, item, request.CountSheet);
                    return commandResult;
                }
            }

            return commandResult;
        }

        /// <summary>
        /// Adjusts the last count of a Counted session, its reference, or both. notCountedErrorId
        /// lets the caller choose the error shown when the session is not in the Counted state.
        /// </summary>
        internal virtual CommandResult AdjustCount(OpsText.EErrorIds notCountedErrorId)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.AdjustCount()");
            CMLogger.UltimateDebugLog(() => $"Parameters - notCountedErrorId: {notCountedErrorId}");
            CMLogger.GeneralLog(() => "Getting list of open receptacle sessions for selection");
            CommandResult commandResult = ReceptacleHelper.CheckLocalMRequestsProcessed(mOP, mReceptacleType);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }

            CMAdjustCountInfo cashManagementState = new CMAdjustCountInfo();
            CGwReceptacleDetail item = null;
            commandResult = GetOpenReceptacleSelection(ref item, false);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }

            cashManagementState.ReceptacleName = ReceptacleHelper.GetReceptacleName(item, mOP, false, false);
            cashManagementState.CmItem = null;
            CMLogger.GeneralLog(() => "Validating selected receptacle session");
            commandResult = ValidateRemoteOperations(mOP, item);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }

            // State checks run in order: closed, then state 7 with the receptacle name in the
            // message, then anything else not Counted.
            if (item.mState == (byte)CMReceptacleState.Closed)
            {
                return new CommandResult(OpsText.EErrorIds.cmCannotAdjustClosedSession);
            }

            ITranslatableString receptacleName = ReceptacleHelper.GetReceptacleName(item, mOP, false, false);
            if (item.mState == 7)
            {
                return new CommandResult(OpsText.EErrorIds.ICMUnresolvedStatus, new object[] { receptacleName });
            }

            if (item.mState != (byte)CMReceptacleState.Counted)
            {
                return new CommandResult(notCountedErrorId);
            }

            CMLogger.GeneralLog(() => "Getting details of last receptacle session count");
            // Requests the count detail of the selected session. The operation type 12 is sent
            // unchanged.
            CGwGetTransactionListReq gwRequest = new CGwGetTransactionListReq
            {
                mReceptacleSessionGuid = item.mGuid,
                mOperationType = 12
            };
            CGwICMCountResp countResp = new CGwICMCountResp();
            commandResult = ReceptacleHelper.ReadFromLocalOrCmServiceDatabase(mOP, mReceptacleType, OpParameters.ServerBankOfflineSupported, EMsgTypes.EMT_HandleCmIGetCountDetailByReceptacleRequest, gwRequest, countResp, ref countResp.mReturnCode);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }

            // A count detail ID below 1 means no usable count came back, so nothing can be
            // adjusted.
            if (countResp.mCountDetailID < 1)
            {
                return new CommandResult(OpsText.EErrorIds.cmCountIdUnavailable);
            }

            CMLogger.GeneralLog(() => "Prompt user to select type of count adjustement");
            OpsText.EECMAdjustCountOptionsIds userOption;
            commandResult = GetUserOptions(out userOption);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }

            // Choosing All sets both ReferenceAdjusted and CountAdjusted. Without the prompt,
            // GetUserOptions leaves the choice at Count only.
            cashManagementState.ReferenceAdjusted = (userOption == OpsText.EECMAdjustCountOptionsIds.Reference || userOption == OpsText.EECMAdjustCountOptionsIds.All);
            cashManagementState.CountAdjusted = (userOption == OpsText.EECMAdjustCountOptionsIds.Count || userOption == OpsText.EECMAdjustCountOptionsIds.All);
            if (cashManagementState.ReferenceAdjusted)
            {
                cashManagementState.PreviousReference = countResp.mCountReference;
            }

            // Resets the new count to zero so a reference-only adjustment passes zero on to
            // FormatAdjustCountRequest.
            cashManagementState.NewCount = default(decimal);
            CGwICMCountClassAdjustmentReq request;
            if (cashManagementState.CountAdjusted)
            {
                CMLogger.GeneralLog(() => "Get class and amount for adjustment");
                ClassSelectionParameters parms = default(ClassSelectionParameters);
                parms.CountDetail = countResp;
                commandResult = GetCmClassToUse(out cashManagementState.CmItem, false, false, parms);
                if (commandResult.IsFailed)
                {
                    return commandResult;
                }

                if (cashManagementState.CmItem != null)
                {
                    cashManagementState.DecimalPlaces = ReceptacleHelper.GetClassDecimalPlaces(mOP, cashManagementState.CmItem.CmItemID.Value);
                }

                // Takes the previous counted amount of the chosen class from the count detail. If
                // the class appears more than once, the last match wins.
                if (countResp.mClassDetailsCount > 0)
                {
                    CGwICMCountClassDetail[] classDetails = countResp.mClassDetails;
                    foreach (CGwICMCountClassDetail classDetail in classDetails)
                    {
                        if (classDetail.mItemID == cashManagementState.CmItem.CmItemID.Value)
                        {
                            cashManagementState.PreviousCount = classDetail.mAmount;
                        }
                    }
                }

                // The upper limit is built from the integer 999999999 with scale 2, which is
                // 9,999,999.99. Zero is an allowed entry.
                commandResult = mOP.GetAmountFromUser(OpParameters.TitleId, new decimal(999999999, 0, 0, isNegative: false, 2), allowZero: true, OpsText.EErrorIds.countAdjustInvalidChitCount, ref cashManagementState.NewCount, cashManagementState.CmItem.GetName().ToString(), cashManagementState.CmItem);
                if (commandResult.IsFailed)
                {
                    return commandResult;
                }

                // For receptacle type 5 the template is loaded again, and the new amount is
                // checked against its float limits. A breach is only shown and does not stop the
                // adjustment.
                if (item.mReceptacleType == 5)
                {
                    DbCmReceptacleTemplate cmReceptacleTemplate;
                    commandResult = ReceptacleHelper.GetTemplate(item, mOP, mNoneAvailableErrorId, out cmReceptacleTemplate);
                    if (commandResult.IsFailed)
                    {
                        return commandResult;
                    }

                    commandResult = CheckTemplateMinMax(item.mReceptacleType, cmReceptacleTemplate, cashManagementState.CmItem.CmItemID, cashManagementState.NewCount, OpsText.EErrorIds.FloatExceedsMax, OpsText.EErrorIds.FloatBelowMin, receptacleName);
                    if (commandResult.Data != null)
                    {
                        mOP.ShowMessage(commandResult);
                    }
                }
            }

            if (cashManagementState.ReferenceAdjusted)
            {
                CMLogger.GeneralLog(() => "Get new reference");
                bool getManualReference;
                // A manual reference prompt is used here, since the extensibility event in
                // GetReferenceEntry fires only for bank deposits.
                commandResult = GetReferenceEntry(OpParameters.TitleId, OpsText.EPromptsIds.EnterCountAdjustReference, CMExtensibleReferenceType.Adjust, out cashManagementState.NewReference, RequireChangeOrderReference: false, out getManualReference);
                if (commandResult.IsFailed)
                {
                    return commandResult;
                }
            }

            CMLogger.GeneralLog(() => "Get reason for adjustment");
            cashManagementState.Reason = default(Descriptor);
            // The reason prompt is mandatory or optional according to the revenue center's
            // RequireReasonOnAdjustCount parameter.
            commandResult = CashManagementUIHelper.GetCashManagementReasonId(mOP, OpParameters.TitleId, mOP.TransactionState.RvcDesc.AdjustCount, mOP.TransactionState.RvcParm.CmParameter.RequireReasonOnAdjustCount, out cashManagementState.Reason);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }

            CMLogger.GeneralLog(() => "Writing count adjustement to database");
            request = new CGwICMCountClassAdjustmentReq();
            commandResult = FormatAdjustCountRequest(item, countResp, cashManagementState.NewReference, cashManagementState.NewCount, cashManagementState.CmItem, cashManagementState.Reason, request);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }

            CGwRsp countAdjustResp = new CGwRsp();
            // Only after the adjustment is written are the employee assigned, the journal logged
            // and LastAction set.
            commandResult = ReceptacleHelper.WriteToLocalOrCmServiceDatabase(mOP, mReceptacleType, EMsgTypes.EMT_HandleCmIAdjustCountRequest, request, countAdjustResp, ref countAdjustResp.mReturnCode);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }

            CMLogger.GeneralLog(() => "Count Adjusted");
            ReceptacleHelper.AssignEmployeeToTillIfNotAlreadyAssigned(mOP, item);
            mOP.Journal.LogICMAdjustCountJournal(cashManagementState);
            mOP.LastAction = new Action(mOP.Text, OpsText.EActionIds.AdjustCount);
            return commandResult;
        }

        /// <summary>
        /// Returns a reference entered by the user. For bank deposits, a preview-event handler may
        /// supply the reference first. getManualReference tells the caller whether the user was
        /// prompted.
        /// </summary>
        internal CommandResult GetReferenceEntry(Enum titleid, Enum text, CMExtensibleReferenceType extensibilityCall, out string reference, bool RequireChangeOrderReference, out bool getManualReference)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.GetReferenceEntry()");
            CMLogger.UltimateDebugLog(() => $"Parameters - titleid: {titleid}; text: {text}; extensibilityCall: {extensibilityCall}; RequireChangeOrderReference: {RequireChangeOrderReference}");
            reference = string.Empty;
            CommandResult result = CommandResult.Success;
            getManualReference = true;
            // Only bank-deposit calls raise the extensibility event, and every other reference
            // type goes straight to the manual prompt.
            if (extensibilityCall == CMExtensibleReferenceType.CMBankDeposit)
            {
                FinancialCalendarData financialCalendarData = new FinancialCalendarData(mOP.DataStore);
                // BusinessDate is set to DateTime.MinValue before the business date and time are
                // read from the operations context for the event arguments.
                financialCalendarData.BusinessDate = DateTime.MinValue;
                BusinessDateTimes businessDateTimes = mOP.OpsContext.GetBusinessDateTime(financialCalendarData);
                PosCore.Extensibility.Ops.OpsCMBankDepositReferenceEntryEventArgs referenceEventArgs = new PosCore.Extensibility.Ops.OpsCMBankDepositReferenceEntryEventArgs(reference, Convert.ToDateTime(businessDateTimes));
                // The handler's reference is used only when the preview events return true and it
                // is non-empty. Otherwise the user is prompted as normal.
                if (mOP.RaisePreviewEvents(referenceEventArgs) && !string.IsNullOrEmpty(referenceEventArgs.Reference))
                {
                    // References from the handler are cut to 50 characters. A 60-character value
                    // keeps its first 50 and logs a notice.
                    if (referenceEventArgs.Reference.Length > 50)
                    {
                        reference = referenceEventArgs.Reference.Substring(0, 50);
                        CMLogger.LogAlways("The event OpsCMBankDepositReferenceEntryEvent has provided a reference entry longer than the maximum size, this reference entry has therefore been trimmed to maximum size allowed");
                    }
                    else
                    {
                        reference = referenceEventArgs.Reference;
                    }

                    getManualReference = false;
                }
            }

            if (getManualReference)
            {
                // The prompt always uses CountReference as its first text and the caller's text as
                // its second.
                result = mOP.GetReferenceEntry(titleid, OpsText.EPromptsIds.CountReference, text, out reference, RequireChangeOrderReference);
            }

            return result;
        }

        /// <summary>
        /// Fills adjustmentReq with exactly one class detail and a new CountAdjust transaction
        /// detail. It fails only when the chosen class is not present in the earlier count.
        /// </summary>
        private CommandResult FormatAdjustCountRequest(CGwReceptacleDetail receptacleDtl, CGwICMCountResp countResp, string modifiedCountReference, decimal newCount, DbCmItem cmClass, Descriptor reason, CGwICMCountClassAdjustmentReq adjustmentReq)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.FormatAdjustCountRequest()");
            CMLogger.UltimateDebugLog(() => $"Parameters - receptacleDtl: {receptacleDtl}; countResp: {countResp}; modifiedCountReference: {modifiedCountReference}; newCount: {newCount}; cmClass: {cmClass}, reason: {reason}, adjustmentReq: {adjustmentReq}");
            // An empty new reference keeps the previous count reference on the request. The
            // transaction detail's own reference, set at the end, is not given this fallback.
            adjustmentReq.mReference = (string.IsNullOrEmpty(modifiedCountReference) ? countResp.mCountReference : modifiedCountReference);
            CGwICMCountClassDetail classDetail = new CGwICMCountClassDetail();
            decimal previousVariance = default(decimal);
            if (cmClass != null)
            {
                // SingleOrDefault expects at most one class detail per item ID in the count
                // response.
                CGwICMCountClassDetail previousDetail = countResp.mClassDetails.SingleOrDefault((CGwICMCountClassDetail d) => d.mItemID == cmClass.CmItemID.Value);
                if (previousDetail == null)
                {
                    CMLogger.LogAlwaysError("AdjustCount(): The count response received did not contain the DBCmItem selected by the user.");
                    return new CommandResult(OpsText.EErrorIds.operationNotSupported);
                }

                classDetail.mCountClassItemID = previousDetail.mCountClassItemID;
                classDetail.mItemID = previousDetail.mItemID;
                classDetail.mAmount = previousDetail.mAmount;
                classDetail.mExpectedAmount = previousDetail.mExpectedAmount;
                // The new variance is measured against the expected amount. With expected 100,
                // previous variance -5 and a new count of 98, the new variance is -2.
                classDetail.mVariance = newCount - previousDetail.mExpectedAmount;
                previousVariance = previousDetail.mVariance;
            }

            classDetail.mAdjustment = newCount;
            classDetail.mAdjustmentReasonID = reason.DescID;
            adjustmentReq.mClassDetails = new CGwICMCountClassDetail[1]
            {
                classDetail
            };
            adjustmentReq.mClassDetailsCount = 1;
            adjustmentReq.mDetail = ReceptacleHelper.GetNewTransactionDetail(receptacleDtl, CMTransactionType.CountAdjust, mOP);
            adjustmentReq.mDetail.mDrawerNumber = (byte)ReceptacleHelper.GetDrawerNumber(mOP, receptacleDtl.mGuid);
            // Over/short holds the whole new variance, while mAmount holds the change in variance.
            adjustmentReq.mDetail.mOverShortAmount = classDetail.mVariance;
            if (cmClass != null)
            {
                // Continuing the example, mAmount is -2 minus -5, which is 3.
                adjustmentReq.mDetail.mAmount = classDetail.mVariance - previousVariance;
            }
            else
            {
                // With no class chosen, previousVariance is never set and stays zero, so the first
                // branch is taken and uses the new class detail's own variance and amount.
                adjustmentReq.mDetail.mAmount = ((previousVariance == decimal.Zero) ? (classDetail.mVariance - classDetail.mAmount) : (newCount - previousVariance));
            }

            adjustmentReq.mDetail.mReasonId = reason.DescID;
            adjustmentReq.mDetail.mReceptacleGuid = receptacleDtl.mGuid;
            if (cmClass != null)
            {
                adjustmentReq.mDetail.mClassId = cmClass.CmItemID.Value;
                // Whether the adjustment affects the cash pull depends on the class, the
                // receptacle type and the transaction type. With no class chosen it is always
                // false.
                adjustmentReq.mDetail.mAffectsCashPull = ReceptacleHelper.AffectsCashPull(cmClass, (byte)ReceptacleType, adjustmentReq.mDetail.mTransactionType);
            }
            else
            {
                // Without a chosen class, the class ID falls back to the cash class ID already on
                // the new transaction detail.
                adjustmentReq.mDetail.mClassId = adjustmentReq.mDetail.mCashClassId;
                adjustmentReq.mDetail.mAffectsCashPull = false;
            }

            adjustmentReq.mDetail.mReference = modifiedCountReference;
            return CommandResult.Success;
        }

        /// <summary>
        /// Asks which parts of a count to adjust. The selection is shown only when references are
        /// required for receptacle counts, and the default is Count alone. Cancelling the selection
        /// returns Cancelled.
        /// </summary>
        protected CommandResult GetUserOptions(out OpsText.EECMAdjustCountOptionsIds userOption)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.GetUserOptions()");
            userOption = OpsText.EECMAdjustCountOptionsIds.Count;
            if (mOP.CheckSession.RvcParm.CmParameter.RequireReferenceForReceptacleCounts)
            {
                SelectionRequest selectionRequest = new SelectionRequest();
                selectionRequest.Init(mOP.Text, OpParameters.TitleId, OpsText.EPromptsIds.selectCountAdjustOptions);
                selectionRequest.Add(1L, new TranslatableFormatter(OpsText.EECMAdjustCountOptionsIds.Count, mOP.Text), 1L);
                selectionRequest.Add(2L, new TranslatableFormatter(OpsText.EECMAdjustCountOptionsIds.Reference, mOP.Text), 0L);
                selectionRequest.Add(3L, new TranslatableFormatter(OpsText.EECMAdjustCountOptionsIds.All, mOP.Text), 2L);
                if (!mOP.RunRequest(selectionRequest))
                {
                    return CommandResult.Cancelled;
                }

                // The selected entry's ID is cast straight to the enum, so the IDs given to Add
                // must equal the enum values they stand for.
                userOption = (OpsText.EECMAdjustCountOptionsIds)selectionRequest.SelectedEntry.ID;
            }

            return CommandResult.Success;
        }
    }
}
