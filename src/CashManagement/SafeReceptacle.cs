/*
 * Runs the change-order workflows for a safe: creating or editing a change order, saving or
 * submitting it, and later reconciling a submitted one. ChangeOrderRequest picks an available safe
 * and optionally loads that safe's saved order. It then loads par levels, gathers the class and
 * reference for a new order, and runs the entry screen. After that it may cancel a replaced saved
 * order, writes, journals, and prints on submit. ReconcileChangeOrder picks a submitted order,
 * takes the counted amount and any over/short reason, then writes and journals. One
 * ChangeOrderParameters value is passed by ref through the helpers and collects the receptacle,
 * class, par levels, request, item list and transfer data along the way.
 * WriteChangeOrderToDatabase sends each write to the save, submit or reconcile builder according
 * to the order's status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.CashManagement;
using Elmetor.Ops.State;
using Elmetor.LES.EGateway;
using Elmetor.Ops.PosCoreText;
using Elmetor.Ops.IntegratedCashManagement;
using Elmetor.PosCore.Printing;
using static Elmetor.PosCore.Posting.JournalFormatter;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using Elmetor.TotalsPosting;
using ITF = Elmetor.Ops.OpsText.ETitlesIds;
using Action = Elmetor.Ops.State.Action;

namespace Elmetor.Ops.CashManagement
{
    /// <summary>
    /// Safe-specific receptacle: its overrides give BaseReceptacle the safe type and the
    /// safe-related error and prompt ids, and it adds the change-order operations on top of the
    /// base behaviour.
    /// </summary>
    internal class SafeReceptacle : BaseReceptacle
    {
        internal SafeReceptacle(OpsProcessor OP, ITF titleId) : base(OP, titleId)
        {
        }

        /// <summary>
        /// Fixes the receptacle type for this class to Safe; every other override here supplies
        /// text ids that go with that type.
        /// </summary>
        protected override CMReceptacleType mReceptacleType => CMReceptacleType.Safe;

        /// <summary>
        /// Error ids for the two empty cases: no safe configured at all, or none available.
        /// NoneConfiguredErrorId is also returned by GetParLevels and GetChangeOrderEntry when the
        /// safe's receptacle record cannot be read.
        /// </summary>
        protected override OpsText.EErrorIds mNoneConfiguredErrorId
        {
            get { return OpsText.EErrorIds.ID_NO_SAFES_CONFIGURED; }
        }

        protected override OpsText.EErrorIds mNoneAvailableErrorId
        {
            get { return OpsText.EErrorIds.ID_NO_SAFES_AVAILABLE; }
        }

        /// <summary>
        /// Prompt ids for receptacle selection; the generic select-receptacle prompt is paired with
        /// the safe-specific type prompt.
        /// </summary>
        protected override OpsText.EPromptsIds mSelectPromptId
        {
            get { return OpsText.EPromptsIds.ID_SELECT_RECEPTACLE_PROMPT; }
        }

        protected override OpsText.EPromptsIds mReceptacleTypePromptID
        {
            get { return OpsText.EPromptsIds.ID_SELECT_SAFE; }
        }

        /// <summary>
        /// Forwards to the TransferFunds overload with CMReceptacleType.Any as the receptacle
        /// filter and the bank-transfer action id, so this entry point sets only those two values.
        /// </summary>
        internal CommandResult TransferFunds()
        {
            return TransferFunds(CMReceptacleType.Any, OpsText.EActionIds.ID_TRANSFERFUNDS_BANK);
        }

        /// <summary>
        /// Any failed step returns its result at once. Nothing reaches the cash-management service
        /// until the user has saved or submitted on the entry screen. Even then, a replaced saved
        /// order is cancelled before the new one is written, so a failed cancel leaves both
        /// untouched.
        /// </summary>
        internal CommandResult ChangeOrderRequest(OpsText.EPromptsIds selectReceptaclePrompt)
        {
            CMLogger.BufferDumpsLog(() => "SafeReceptacle.ChangeOrderRequest()");
            CMLogger.UltimateDebugLog(() => $"Parameters - selectReceptaclePrompt: {selectReceptaclePrompt}");

            // Prompt the user to select or scan the safe receptacle to perform change order against
            CMLogger.GeneralLog(() => "Get Safe to perform Change Order against");
            CGwReceptacleDetail sourceReceptacleDetail;
            // Lists only safes in the Available state and lets the user pick one; the chosen
            // detail identifies the safe for every later request.
            CommandResult result = GetChangeOrderSafe(out sourceReceptacleDetail);
            if (result.IsFailed) return result;

            // This response is filled from the service only when change-order tracking is enabled.
            // Otherwise the saved-order check below sees the object exactly as constructed.
            CGwICMChangeOrderResp changeOrderResp = new CGwICMChangeOrderResp();
            bool trackChangeOrder = mOP.CheckSession.RvcParm.CmParameter.EnableChangeOrderTracking;
            if (trackChangeOrder)
            {
                CMLogger.GeneralLog(() => "Prompt to use saved change order");
                result = GetSavedChangeOrder(sourceReceptacleDetail, ref changeOrderResp);
                if (result.IsFailed) return result;
            }

            bool newChangeOrder = true;
            bool reconcileChangeOrder = false;
            CGwChangeOrder changeOrderToReconcile = new CGwChangeOrder();
            CGwChangeOrder changeOrderToEnter = new CGwChangeOrder();

            // A saved order leads to three outcomes. The user accepts and holds the submit
            // privilege, so the first saved order is edited in place. The user accepts without the
            // privilege, so the command is cancelled. The user declines, so a fresh order is built
            // and the saved one is queued for cancellation. Only the first entry of
            // mChangeOrderDetails is ever used.
            if (changeOrderResp.mChangeOrderCount > 0)
            {
                if (mOP.AskQuestion(OpsText.EConfirmIds.ID_CONFIRM_USE_SAVED_CHANGEORDER))
                {
                    if (mOP.CheckEmployeeTransAuth(TransactionPrivileges.CmSubmitChangeOrder, OpsText.EAuthorizationIds.ID_CMSUBMITCHANGEORDER_AUTH))
                    {
                        newChangeOrder = false;
                        changeOrderToEnter = changeOrderResp.mChangeOrderDetails.FirstOrDefault();
                        changeOrderToEnter.mTrackChanges = trackChangeOrder;
                    }
                    else
                    {
                        return CommandResult.Cancelled;
                    }
                }
                else
                {
                    reconcileChangeOrder = true;
                    changeOrderToReconcile = changeOrderResp.mChangeOrderDetails.FirstOrDefault();
                    // The Cancelled status is set only on the local object here. The cancel
                    // request is sent by CancelChangeOrder later, and only if the new order is
                    // actually saved or submitted; backing out of the entry screen sends nothing.
                    changeOrderToReconcile.mChangeOrderStatus = (short)ECMChangeOrderStatus.CMChangeOrderStatusCancelled;
                    changeOrderToReconcile.mTrackChanges = trackChangeOrder;
                }
            }

            // The reference stays empty for an edited saved order, because GetChangeOrderEntry
            // reads it only when building a new order.
            string reference = string.Empty;
            bool saveDetails = false;
            bool submitDetails = false;

            // detailList and allowedParLevels must start as empty lists because GetParLevels and
            // GetChangeOrderEntry append to them without creating them.
            ChangeOrderParameters changeOrderParms = new ChangeOrderParameters
            {
                sourceReceptacleDetail = sourceReceptacleDetail,
                changeOrder = changeOrderToEnter,
                detailList = new List<CGwChangeOrderItems>(),
                allowedParLevels = new List<DbCmParLevel>()
            };

            // Fills allowedParLevels and the receptacle record; a safe whose template yields no
            // readable par level stops the command with ID_CLASSNOTINCONTAINER.
            result = GetParLevels(ref changeOrderParms);
            if (result.IsFailed) return result;

            if (newChangeOrder)
            {
                CMLogger.GeneralLog(() => "Vaidate Safe state and prompt user to enter class and reference details");
                CGwICMCountResp countResp = new CGwICMCountResp();

                // The safe's counts are fetched as a transaction list. A safe with no counted
                // class details cannot take a new change order and gets ID_SAFE_NOT_COUNTED. An
                // edited saved order skips this check.
                result = GetReceptacleCount(sourceReceptacleDetail, ref countResp);
                if (result.IsFailed) return result;

                if (countResp.mClassDetails == null || !countResp.mClassDetails.Any())
                    return new CommandResult(OpsText.EErrorIds.ID_SAFE_NOT_COUNTED);

                var classSelectionParms = new ClassSelectionParameters
                {
                    ParLevels = changeOrderParms.allowedParLevels
                };
                // The class choice is limited by the safe's par levels. The chosen class's
                // CmItemID is copied onto the change order so that the saved record carries its
                // class.
                result = GetCmClassToUse(out changeOrderParms.cmClass, true, false, classSelectionParms);
                if (result.IsFailed) return result;

                changeOrderParms.changeOrder.mCmItemID = changeOrderParms.cmClass.CmItemID;

                // The negated RequireChangeOrderReference setting goes in as the optional flag, so
                // an empty reference is accepted only when the parameter does not require one.
                result = GetReferenceEntry(OpParameters.TitleId, OpParameters.TitleId, CMExtensibleReferenceType.ChangeOrder, out reference, !mOP.CheckSession.RvcParm.CmParameter.RequireChangeOrderReference, out _);
                if (result.IsFailed) return result;
            }
            else
            {
                // An edited saved order keeps its stored class; the class record is reread from
                // the order's mCmItemID instead of prompting.
                changeOrderParms.cmClass = mDS.ReadCmItemByID(mOP.CurrentWsRvcId, new CmItemID(changeOrderParms.changeOrder.mCmItemID));
            }

            CMLogger.GeneralLog(() => "Get Change Order details from user");
            // Sets saveDetails or submitDetails from the user's choice. If the entry screen is
            // dismissed, neither is set, and the method still ends in Success without writing
            // anything.
            result = GetChangeOrderEntry(newChangeOrder, reference, trackChangeOrder, ref saveDetails, ref submitDetails, ref changeOrderParms);
            if (result.IsFailed) return result;

            // The steps must run in this order: cancel the replaced saved order, write the new or
            // edited one, then journal. The journal reads fields such as transferInfo and
            // changeOrderReceptacleDetail, which the write fills in.
            if (saveDetails || submitDetails)
            {
                CGwRsp transactionResp = new CGwRsp();

                if (reconcileChangeOrder)
                {
                    result = CancelChangeOrder(changeOrderParms.sourceReceptacleDetail, ref changeOrderToReconcile, ref transactionResp);
                    if (result.IsFailed) return result;
                }

                CMLogger.GeneralLog(() => "Write Change Order to the database");
                // Picks the save, submit or reconcile builder from the tracking flag and the
                // status that GetChangeOrderEntry set.
                result = WriteChangeOrderToDatabase(trackChangeOrder, ref changeOrderParms, ref transactionResp);
                if (result.IsFailed) return result;

                CMLogger.GeneralLog(() => "Change order successful");
                result = LogChangeOrderToJournal(changeOrderParms);
                if (result.IsFailed) return result;

                if (submitDetails)
                {
                    // Only a submitted order prints a request slip; a saved order is only written
                    // and journaled. Printing returns nothing, so it cannot fail the command.
                    PrintChangeOrderRequest(trackChangeOrder, changeOrderParms);
                }
            }

            // LastAction is recorded for every successful return, including the one where the user
            // backed out without saving.
            mOP.LastAction = new Action(mOP.Text, OpsText.EActionIds.ID_CHANGEORDER);
            return CommandResult.Success;
        }

        /// <summary>
        /// Reconciliation needs change-order tracking, because only tracked submissions create the
        /// change-order receptacle that is read and closed here. The selected order brings the safe
        /// GUID, the class and the change-order receptacle GUID. Each record is read from those ids
        /// and not from a user selection.
        /// </summary>
        internal CommandResult ReconcileChangeOrder(OpsText.EPromptsIds selectReceptaclePrompt)
        {
             CMLogger.BufferDumpsLog(() => "SafeReceptacle.ReconcileChangeOrder()");
             CMLogger.UltimateDebugLog(() => $"Parameters - selectReceptaclePrompt: {selectReceptaclePrompt}");

            ChangeOrderParameters changeOrderParam = new ChangeOrderParameters()
            {
                detailList = new List<CGwChangeOrderItems>()
            };
            bool trackChangeOrder = mOP.CheckSession.RvcParm.CmParameter.EnableChangeOrderTracking;
            if (!trackChangeOrder)
            {
                return new CommandResult(OpsText.EErrorIds.ID_CHANGEORDERTRACKINGDISABLED);
            }

            CMLogger.GeneralLog(() => "Get submitted change orders and prompt user to select one");
            CGwICMChangeOrderResp changeOrderResp = null;
            // Gets every submitted change order; the user's choice comes back as the order to
            // reconcile, and a failed or cancelled selection ends the command.
            CommandResult result = GetAllSubmittedChangeOrders(null, out changeOrderResp);
            if (result.IsFailed) return result;
            changeOrderParam.changeOrder = null;
            result = GetSubmittedChangeOrderSelection(changeOrderResp.mChangeOrderDetails, out changeOrderParam.changeOrder);
            if (result.IsFailed) return result;

            // The source safe is found by the receptacle GUID stored on the selected order and its
            // class id, not by a safe selection.
            result = ReceptacleHelper.ReadReceptacleDetailFromDatabase(CMReceptacleType.Safe, false, changeOrderParam.changeOrder.mCmReceptacleGUID, changeOrderParam.changeOrder.mCmItemID, mOP, false, out changeOrderParam.sourceReceptacleDetail);
            if (result.IsFailed) return result;

            changeOrderParam.receptacle = mDS.ReadCmReceptacleByID(mOP.CurrentWsRvcId, new CmReceptacleID(changeOrderParam.sourceReceptacleDetail.mReceptacleID));

            changeOrderParam.changeOrder.mTrackChanges = trackChangeOrder;
            changeOrderParam.cmClass = mDS.ReadCmItemByID(mOP.CurrentWsRvcId, new CmItemID(changeOrderParam.changeOrder.mCmItemID));
            // The record read below is the cash-management item for the order's class id, so the
            // label passed to the amount prompt is that item's name. It stays null if no record is
            // found.
            string receptacleNameString = null;
            DbCmItem receptacle = mOP.DataStore.ReadCmItemByID(mOP.CurrentWsRvcId, new CmItemID(changeOrderParam.changeOrder.mCmItemID));
            if (receptacle != null)
            {
                receptacleNameString = receptacle.GetName().ToString();
            }

            CMLogger.GeneralLog(() => "Get reconciled change order amount from user");
            // The counted amount is written straight into mReconciledValue through ref. Entries
            // above 9,999,999.99 are refused with ID_AMOUNT_EXCEEDS_MAX_ALLOWED.
            result = mOP.GetAmountFromUser(OpParameters.TitleId, 9999999.99m, false, OpsText.EErrorIds.ID_AMOUNT_EXCEEDS_MAX_ALLOWED, ref changeOrderParam.changeOrder.mReconciledValue, receptacleNameString, changeOrderParam.cmClass);
            if (result.IsFailed) return result;

            // Over/short is the reconciled minus the requested value. For example, 480 counted
            // against 500 requested gives -20 and a reason prompt, while an exact 500 skips the
            // prompt and leaves the reason at its default.
            decimal overShort = (changeOrderParam.changeOrder.mReconciledValue - changeOrderParam.changeOrder.mRequestedValue);
            changeOrderParam.reason = default;

            if (overShort != 0)
            {
                CMLogger.GeneralLog(() => "Get reason for difference between submitted and reconciled change order value");
                mOP.ShowMessage(OpsText.EPromptsIds.ID_ENTER_REASON_DIFFERENCE_FOR_MORE_OR_LESS);
                result = CashManagementUIHelper.GetCashManagementReasonId(mOP, ITF.ID_CORRECTION, mOP.TransactionState.RvcDesc.OverShort, mOP.CheckSession.RvcParm.CmParameter.RequireReasonOnOverShort, out changeOrderParam.reason);
                if (result.IsFailed) return result;
                // Only the reason's DescID goes onto the order. ReconcileChangeOrderToDatabase
                // later reads the name from changeOrderParam.reason when the id is nonzero.
                changeOrderParam.changeOrder.mOverShortReason = changeOrderParam.reason.DescID;
            }

            CMLogger.GeneralLog(() => "Write change order to the database");
            // Reads the change-order receptacle whose GUID is stored on the selected order; the
            // reconcile request closes it and moves the reconciled value through it.
            result = ReceptacleHelper.ReadReceptacleDetailFromDatabase(CMReceptacleType.ChangeOrder, false, changeOrderParam.changeOrder.mCmChangeOrderReceptacleGUID, changeOrderParam.changeOrder.mCmItemID, mOP, false, out changeOrderParam.changeOrderReceptacleDetail);
            if (result.IsFailed) return result;

            // The Reconciled status must be set before the write, because
            // WriteChangeOrderToDatabase picks the reconcile builder from this status together
            // with tracking, which is known to be on here.
            changeOrderParam.changeOrder.mChangeOrderStatus = (short)ECMChangeOrderStatus.CMChangeOrderStatusReconciled;
            CGwRsp transactionResp = new CGwRsp();
            result = WriteChangeOrderToDatabase(trackChangeOrder, ref changeOrderParam, ref transactionResp);
            if (result.IsFailed) return result;

            CMLogger.GeneralLog(() => "Change order successfully reconciled");
            result = LogChangeOrderToJournal(changeOrderParam);
            if (result.IsFailed) return result;

            mOP.LastAction = new Action(mOP.Text, OpsText.EActionIds.ID_CHANGEORDER_RECONCILE);
            return CommandResult.Success;
        }

        /// <summary>
        /// Limits the pick list to safes in the Available state, titled with the current
        /// operation's title.
        /// </summary>
        private CommandResult GetChangeOrderSafe(out CGwReceptacleDetail receptacleDetail)
        {
            CMLogger.BufferDumpsLog(() => "SafeReceptacle.GetChangeOrderSafe()");
            BaseReceptacleSelector receptacleSelector = new SafeSelector(mOP, CMReceptacleState.Available, OpParameters.TitleId);
            return ReceptacleHelper.GetReceptacleListandSelectOne(receptacleSelector, false, 0, out receptacleDetail);
        }

        /// <summary>
        /// Same selection flow as GetChangeOrderSafe, but over the receptacles that
        /// DepositableReceptacleSelector returns in the Available state.
        /// </summary>
        private CommandResult GetChangeOrderBankDeposit(out CGwReceptacleDetail receptacleDetail)
        {
            BaseReceptacleSelector receptacleSelector = new DepositableReceptacleSelector(mOP, CMReceptacleState.Available, OpParameters.TitleId);
            return ReceptacleHelper.GetReceptacleListandSelectOne(receptacleSelector, false, 0, out receptacleDetail);
        }

        /// <summary>
        /// Asks the service for orders in the Saved state for one safe, identified by hierarchy,
        /// GUID and session together. The response object is filled in place and its return code is
        /// passed by ref.
        /// </summary>
        private CommandResult GetSavedChangeOrder(CGwReceptacleDetail receptacleDetail, ref CGwICMChangeOrderResp changeOrderResp)
        {
            CMLogger.BufferDumpsLog(() => "SafeReceptacle.GetSavedChangeOrder()");
            CMLogger.UltimateDebugLog(() => $"Parameters - receptacleDetail: {receptacleDetail}");

            CGwICMGetChangeOrderReq req = new CGwICMGetChangeOrderReq();
            req.mPropHierStrucId = receptacleDetail.mHierStrucID;
            req.mReceptacleGUID = receptacleDetail.mGuid;
            req.mReceptacleSessionID = receptacleDetail.mSessionID;
            req.mChangeOrderState = (short)ECMGetChangeOrderState.CMGetChangeOrderStateSaved;
            return ReceptacleHelper.ReadFromCmServiceDatabase(mOP, EMsgTypes.CM_GET_CHANGEORDER_REQ, req, changeOrderResp, ref changeOrderResp.mReturnCode);
        }

        /// <summary>
        /// Requests the safe's transaction list in Counts mode; the safe's GUID goes into the
        /// request's session-GUID field. The class details in the response are what
        /// ChangeOrderRequest checks for emptiness.
        /// </summary>
        private CommandResult GetReceptacleCount(CGwReceptacleDetail receptacleDetail, ref CGwICMCountResp countResp)
        {
            CMLogger.BufferDumpsLog(() => "SafeReceptacle.GetReceptacleCount()");
            CMLogger.UltimateDebugLog(() => $"Parameters - receptacleDetail: {receptacleDetail}");

            CGwGetTransactionListReq req = new CGwGetTransactionListReq();
            req.mReceptacleSessionGuid = receptacleDetail.mGuid;
            req.mOperationType = (byte)CMTransactionListOperationType.Counts;
            return ReceptacleHelper.ReadFromCmServiceDatabase(mOP, EMsgTypes.CM_GET_ICMTRANSACTIONLIST_REQ, req, countResp, ref countResp.mReturnCode);
        }

        /// <summary>
        /// Builds the allowed par levels from the safe's template: first its primary par level,
        /// then each additional one. Records that cannot be read are skipped without error, and
        /// duplicates are kept. For example, a primary 10 with additional 11 and 12, where 12 is
        /// missing, gives [10, 11]. An empty result fails with ID_CLASSNOTINCONTAINER.
        /// </summary>
        private CommandResult GetParLevels(ref ChangeOrderParameters changeOrderParam)
        {
            CMLogger.BufferDumpsLog(() => "SafeReceptacle.GetParLevels()");

            // Also stores the receptacle record on the parameters; the journal and the printed
            // header read it later.
            changeOrderParam.receptacle = mDS.ReadCmReceptacleByID(mOP.CurrentWsRvcId, new CmReceptacleID(changeOrderParam.sourceReceptacleDetail.mReceptacleID));
            if (changeOrderParam.receptacle == null)
            {
                return new CommandResult(NoneConfiguredErrorId);
            }

            DbCmReceptacleTemplate receptacleTemplate = mDS.ReadCmReceptacleTemplateByNum(mOP.CurrentWsRvcId, changeOrderParam.receptacle.CmReceptacleTemplateObjNum);
            if (receptacleTemplate == null) // This should never be null as the foreign key should guarantee it's existence
            {
                return new CommandResult(OpsText.EErrorIds.ID_SAFERECEPTACLETEMPLATE_NOT_CONFIGURED);
            }

            DbCmParLevel parLevel = mOP.DataStore.ReadCmParLevelByNum(mOP.CurrentWsRvcId, receptacleTemplate.CmParLevelObjNum);
            if (parLevel != null)
            {
                changeOrderParam.allowedParLevels.Add(parLevel);
            }

            foreach (DbCmTemplatePARLevel additionalParLevel in receptacleTemplate.TemplatePARLevels)
            {
                parLevel = mOP.DataStore.ReadCmParLevelByNum(mOP.CurrentWsRvcId, additionalParLevel.CmParLevelObjNum);
                if (parLevel != null)
                {
                    changeOrderParam.allowedParLevels.Add(parLevel);
                }
            }

            if (changeOrderParam.allowedParLevels.Count == 0)
            {
                return new CommandResult(OpsText.EErrorIds.ID_CLASSNOTINCONTAINER);
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Runs the entry screen and turns its result into the order's fields and item list. It
        /// returns Success with both flags false when the user backs out. It returns Cancelled when
        /// a request cannot be initialized, and an error when the class has no par level or when
        /// funds are short at submit.
        /// </summary>
        private CommandResult GetChangeOrderEntry(bool newChangeOrder, string reference, bool trackChangeOrder, ref bool saveDetails, ref bool submitDetails, ref ChangeOrderParameters changeOrderParam)
        {
            CMLogger.BufferDumpsLog(() => "SafeReceptacle.GetChangeOrderEntry()");
            CMLogger.UltimateDebugLog(() => $"Parameters - newChangeOrder: {newChangeOrder}; reference: {reference}; trackChangeOrder: {trackChangeOrder}");

            // Defaults the day to today's DayOfWeek value cast to the text enum; for an edited
            // saved order the stored day replaces it further down.
            EDaysOfWeekIds defaultDayOfWeek = (EDaysOfWeekIds)DateTime.Now.DayOfWeek;
            DbCmParLevel parLevel = null;
            // Picks the first allowed par level whose item number matches the class. With no class
            // or no match, parLevel stays null and the method fails further down with
            // ID_CLASSNOTINCONTAINER.
            if (changeOrderParam.cmClass != null)
            {
                int classObjectNumber = changeOrderParam.cmClass.ObjectNumber;
                parLevel = changeOrderParam.allowedParLevels.Where(i => i.CmItemObjNum == classObjectNumber).FirstOrDefault();
            }

            // This first request uses an empty receptacle name in its title. If it cannot
            // initialize, the method returns Cancelled before the receptacle and par-level checks
            // run.
            ITranslatableString changeOrderTitle = new TranslatableFormatter(OpsText.EECMChangeOrderRequestIds.ID_NEW, mOP.Text, string.Empty);
            changeOrderParam.changeOrderRequest = new OpsChangeOrderRequest(mOP.OpsContext, changeOrderTitle, changeOrderParam.sourceReceptacleDetail, defaultDayOfWeek, changeOrderParam.changeOrder, trackChangeOrder, parLevel);
            if (!changeOrderParam.changeOrderRequest.IsInitialized)
            {
                return CommandResult.Cancelled;
            }

            changeOrderParam.receptacle = mDS.ReadCmReceptacleByID(mOP.CurrentWsRvcId, new CmReceptacleID(changeOrderParam.sourceReceptacleDetail.mReceptacleID));
            if (changeOrderParam.receptacle == null)
            {
                return new CommandResult(NoneConfiguredErrorId);
            }

            DbCmReceptacleTemplate receptacleTemplate = mDS.ReadCmReceptacleTemplateByNum(mOP.CurrentWsRvcId, changeOrderParam.receptacle.CmReceptacleTemplateObjNum);
            if (receptacleTemplate == null) // This should never be null as the foreign key should guarantee it's existence
            {
                return new CommandResult(OpsText.EErrorIds.ID_SAFERECEPTACLETEMPLATE_NOT_CONFIGURED);
            }
            if (parLevel == null)
            {
                return new CommandResult(OpsText.EErrorIds.ID_CLASSNOTINCONTAINER);
            }

            // The receptacle name in the current language goes into the title of the request the
            // user actually sees, and into the insufficient-funds message.
            var changeOrderReceptacleName = changeOrderParam.receptacle.GetName().GetString(mOP.CurrentLangId);
            changeOrderTitle = new TranslatableFormatter(OpsText.EECMChangeOrderRequestIds.ID_NEW, mOP.Text, changeOrderReceptacleName);
            if (!newChangeOrder)
            {
                defaultDayOfWeek = (EDaysOfWeekIds)changeOrderParam.changeOrder.mDayOfWeek;
            }

            CommandResult result;
            CMChangeOrderMethod newBankReceptacleMethod = CMChangeOrderMethod.Safe;
            CGwReceptacleDetail newBankReceptacleDetail = new CGwReceptacleDetail();
            // Rebuilt with the named title and the final default day; this is the instance that
            // RunRequest shows and whose entries are read below.
            changeOrderParam.changeOrderRequest = new OpsChangeOrderRequest(mOP.OpsContext, changeOrderTitle, changeOrderParam.sourceReceptacleDetail, defaultDayOfWeek, changeOrderParam.changeOrder, trackChangeOrder, parLevel);
            if (!changeOrderParam.changeOrderRequest.IsInitialized)
            {
                return CommandResult.Cancelled;
            }
            // RunRequest returning false leaves both flags unset. Submit on the request means
            // submit; any other completed run counts as a save.
            if (mOP.RunRequest(changeOrderParam.changeOrderRequest))
            {
                if (changeOrderParam.changeOrderRequest.Submit)
                {
                    // With tracking on, a submit first checks that the safe's class balance covers
                    // the total. The user then chooses the delivery method among available
                    // depositable receptacles; a null list becomes empty so the choice still runs.
                    // Without tracking, the method stays Safe.
                    if (trackChangeOrder)
                    {
                        result = CheckSufficientFundsForChangeOrder(changeOrderParam, changeOrderParam.changeOrderRequest, changeOrderReceptacleName);
                        if (result.IsFailed) return result;
                        IList<CGwReceptacleDetail> receptacleList;
                        result = ReceptacleHelper.GetReceptacleListFromSelector(new DepositableReceptacleSelector(mOP, CMReceptacleState.Available, OpParameters.TitleId), false, out receptacleList);
                        if (result.IsFailed) return result;
                        if (receptacleList == null)
                        {
                            receptacleList = new List<CGwReceptacleDetail>();
                        }
                        result = GetChangeOrderMethodSelection(receptacleList, ref newBankReceptacleMethod, ref newBankReceptacleDetail);
                        if (result.IsFailed) return result;
                    }

                    submitDetails = true;
                }
                else
                {
                    saveDetails = true;
                }
            }

            if (saveDetails || submitDetails)
            {
                // Only new orders take the safe's hierarchy, the trimmed reference, Unsubmitted
                // status and the Safe method; an edited saved order keeps the values it was loaded
                // with.
                if (newChangeOrder)
                {
                    changeOrderParam.changeOrder.mHierStrucID = changeOrderParam.sourceReceptacleDetail.mHierStrucID;
                    changeOrderParam.changeOrder.mReference = reference.Trim();
                    changeOrderParam.changeOrder.mChangeOrderStatus = (short)ECMChangeOrderStatus.CMChangeOrderStatusUnsubmitted;
                    changeOrderParam.changeOrder.mChangeOrderMethod = (short)ECMChangeOrderMethod.CMChangeOrderMethodSafe;
                }

                changeOrderParam.changeOrder.mDayOfWeek = (short)changeOrderParam.changeOrderRequest.SelectedDayOfWeek;
                changeOrderParam.changeOrder.mTransTime = DateTime.Now;
                changeOrderParam.changeOrder.mTrackChanges = trackChangeOrder;
                // A submit overrides the status. Choosing Bank also records the bank receptacle's
                // GUID and session, and keeps its detail so the submit can pass its reference as
                // the deposit reference.
                if (submitDetails)
                {
                    changeOrderParam.changeOrder.mChangeOrderStatus = (short)ECMChangeOrderStatus.CMChangeOrderStatusSubmitted;
                    if (newBankReceptacleMethod == CMChangeOrderMethod.Bank)
                    {
                        changeOrderParam.changeOrder.mChangeOrderMethod = (short)ECMChangeOrderMethod.CMChangeOrderMethodBank;
                        changeOrderParam.changeOrder.mCmBankReceptacleGUID = newBankReceptacleDetail.mGuid;
                        changeOrderParam.changeOrder.mCmBankReceptacleSessionID = newBankReceptacleDetail.mSessionID;
                        changeOrderParam.bankReceptacleDetail = newBankReceptacleDetail;
                    }
                }

                // Each denominated entry on the request becomes one change-order item holding its
                // unit id, name, quantity and total amount.
                foreach (DenominatedEntry entry in changeOrderParam.changeOrderRequest.DenominatedEntries)
                {
                    CGwChangeOrderItems changeOrderItem = new CGwChangeOrderItems();
                    changeOrderItem.mCmItemUnitID = entry.ItemUnitID.Value;
                    changeOrderItem.mCmItemUnitName = entry.Name;
                    changeOrderItem.mQuantity = (int)entry.Count;
                    changeOrderItem.mAmount = entry.Total;

                    changeOrderParam.detailList.Add(changeOrderItem);
                }

                // A new order simply takes the entered items; the count field is set together with
                // the array because ChangeOrderValue reads the count first.
                if (newChangeOrder)
                {
                    changeOrderParam.changeOrder.mItemDetailsCount = changeOrderParam.detailList.Count;
                    changeOrderParam.changeOrder.mItemDetails = changeOrderParam.detailList.ToArray();
                }
                else
                {
                    // Saved items are merged with entered ones by unit id, and saved units that
                    // were not entered are kept. For example, saved A×2 and B×1 with entered B×3
                    // and C×5 gives A×2, B×3, C×5. If a unit appears twice in the saved list, both
                    // copies take the entered values.
                    List<CGwChangeOrderItems> mergedChangeOrderItemList = new List<CGwChangeOrderItems>();

                    foreach (CGwChangeOrderItems item in changeOrderParam.changeOrder.mItemDetails)
                    {
                        mergedChangeOrderItemList.Add(item);
                    }

                    foreach (CGwChangeOrderItems detailItem in changeOrderParam.detailList)
                    {
                        bool foundMatch = false;

                        foreach (CGwChangeOrderItems mergedItem in mergedChangeOrderItemList)
                        {
                            if (detailItem.mCmItemUnitID == mergedItem.mCmItemUnitID)
                            {
                                foundMatch = true;
                                mergedItem.mCmItemUnitName = detailItem.mCmItemUnitName;
                                mergedItem.mQuantity = detailItem.mQuantity;
                                mergedItem.mAmount = detailItem.mAmount;
                            }
                        }

                        if (!foundMatch)
                        {
                            mergedChangeOrderItemList.Add(detailItem);
                        }
                    }

                    changeOrderParam.changeOrder.mItemDetailsCount = mergedChangeOrderItemList.Count;
                    changeOrderParam.changeOrder.mItemDetails = mergedChangeOrderItemList.ToArray();
                    changeOrderParam.detailList = mergedChangeOrderItemList;
                }
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Builds a single TRANS_CO_CANCEL detail on the safe, with the class id copied from the
        /// cash class id that GetNewTransactionDetail filled in and the cancelled order's own
        /// reference. It then sends the order with CM_CHANGEORDER_CANCEL_REQ.
        /// </summary>
        private CommandResult CancelChangeOrder(CGwReceptacleDetail receptacleDetail, ref CGwChangeOrder cancelledChangeOrder, ref CGwRsp resp)
        {
            CMLogger.BufferDumpsLog(() => "SafeReceptacle.CancelChangeOrder()");
            CMLogger.UltimateDebugLog(() => $"Parameters - receptacleDetail: {receptacleDetail}");

            cancelledChangeOrder.mTransDetailList = new CGwICMTransactionDetail[1];
            cancelledChangeOrder.mTransDetailList[0] = ReceptacleHelper.GetNewTransactionDetail(receptacleDetail, CMTransactionType.TRANS_CO_CANCEL, mOP);
            cancelledChangeOrder.mTransDetailList[0].mClassId = cancelledChangeOrder.mTransDetailList[0].mCashClassId;
            cancelledChangeOrder.mTransDetailList[0].mReference = cancelledChangeOrder.mReference;

            return ReceptacleHelper.WriteToCmServiceDatabase(mOP, EMsgTypes.CM_CHANGEORDER_CANCEL_REQ, cancelledChangeOrder, resp, ref resp.mReturnCode);
        }

        /// <summary>
        /// Submitted orders with tracking on go to the submit builder and reconciled orders with
        /// tracking on go to the reconcile builder. Every other case takes the save path, including
        /// a submit when tracking is off, which is written as a plain save.
        /// </summary>
        private CommandResult WriteChangeOrderToDatabase(bool trackChangeOrder, ref ChangeOrderParameters changeOrderParams, ref CGwRsp resp)
        {
            CMLogger.BufferDumpsLog(() => "SafeReceptacle.WriteChangeOrderToDatabase()");
            CMLogger.UltimateDebugLog(() => $"Parameters - trackChangeOrder: {trackChangeOrder}");

            CommandResult result = CommandResult.Success;
            if (trackChangeOrder && changeOrderParams.changeOrder.mChangeOrderStatus == (short)ECMChangeOrderStatus.CMChangeOrderStatusSubmitted)
            {
                result = SubmitChangeOrderToDatabase(ref changeOrderParams, ref resp);
            }
            else if (trackChangeOrder && changeOrderParams.changeOrder.mChangeOrderStatus == (short)ECMChangeOrderStatus.CMChangeOrderStatusReconciled)
            {
                result = ReconcileChangeOrderToDatabase(ref changeOrderParams, ref resp);
            }
            else
            {
                result = SaveChangeOrderToDatabase(ref changeOrderParams, ref resp);
            }
            return result;
        }

        private CommandResult SaveChangeOrderToDatabase(ref ChangeOrderParameters changeOrderParams, ref CGwRsp resp)
        {
            CMLogger.BufferDumpsLog(() => "SafeReceptacle.SaveChangeOrderToDatabase()");

            // mTrackChanges picks TRANS_CO_UPDATE over TRANS_CO_SAVE; GetChangeOrderEntry has
            // already copied the tracking setting onto the order.
            CMTransactionType transactionType = changeOrderParams.changeOrder.mTrackChanges ? CMTransactionType.TRANS_CO_UPDATE : CMTransactionType.TRANS_CO_SAVE;
            changeOrderParams.changeOrder.mTransDetailList = new CGwICMTransactionDetail[1];
            changeOrderParams.changeOrder.mTransDetailList[0] = ReceptacleHelper.GetNewTransactionDetail(changeOrderParams.sourceReceptacleDetail, transactionType, mOP);
            changeOrderParams.changeOrder.mTransDetailList[0].mClassId = changeOrderParams.cmClass.CmItemID;
            changeOrderParams.changeOrder.mTransDetailList[0].mReference = changeOrderParams.changeOrder.mReference;

            CommandResult result = ReceptacleHelper.WriteToCmServiceDatabase(mOP, EMsgTypes.CM_SAVE_CHANGEORDER_REQ, changeOrderParams.changeOrder, resp, ref resp.mReturnCode);

            return result;
        }

        /// <summary>
        /// The item total becomes the value moved out of the safe. The service must first create
        /// the change-order receptacle from the submit request. That receptacle is then reread by
        /// its new GUID, and only after that does DoSourceTransfer move the value. A failed
        /// transfer is returned after the submit has already been written.
        /// </summary>
        private CommandResult SubmitChangeOrderToDatabase(ref ChangeOrderParameters changeOrderParams, ref CGwRsp resp)
        {
            CMLogger.BufferDumpsLog(() => "SafeReceptacle.SubmitChangeOrderToDatabase()");

            // For example, items of 100, 250 and 150 give 500, which sizes the new receptacle and
            // is the amount transferred.
            decimal changeOrderValue = ChangeOrderValue(changeOrderParams.changeOrder);
            changeOrderParams.changeOrder.mTransDetailList = new CGwICMTransactionDetail[1];
            changeOrderParams.changeOrder.mTransDetailList[0] = ReceptacleHelper.GetNewTransactionDetail(changeOrderParams.sourceReceptacleDetail, CMTransactionType.TRANS_CO_SUBMIT, mOP);
            changeOrderParams.changeOrder.mTransDetailList[0].mCashClassId = changeOrderParams.cmClass.CmItemID;
            changeOrderParams.changeOrder.mTransDetailList[0].mClassId = changeOrderParams.cmClass.CmItemID;
            changeOrderParams.changeOrder.mTransDetailList[0].mReference = changeOrderParams.changeOrder.mReference;
            changeOrderParams.changeOrder.mTransDetailList[0].mStartAmount = changeOrderParams.sourceReceptacleDetail.mBalance;
            changeOrderParams.changeOrder.mTransDetailList[0].mIncludeStartAmountInCounts = true;

            // Assign the CmItemID to the DB record identifier for the change order transaction. This is necessary on the server side to read the Cash Management class from the database.
            changeOrderParams.changeOrder.mCmItemID = changeOrderParams.changeOrder.mTransDetailList[0].mClassId;

            // Creates the detail of the change-order receptacle to open, seeded with the order's
            // value and reference; the open request below uses it as the receptacle to open and
            // the safe as its source.
            CommandResult result = PrepareChangeOrderReceptacleDetail(changeOrderParams.sourceReceptacleDetail, changeOrderValue, changeOrderParams.changeOrder.mReference, out changeOrderParams.changeOrderReceptacleDetail);
            if (result.IsFailed) return result;

            var openReceptacleRequest = GetOpenReceptacleRequest(changeOrderParams.changeOrderReceptacleDetail, changeOrderParams.sourceReceptacleDetail, null);
            openReceptacleRequest.mTransactionDetail.mCashClassId = changeOrderParams.cmClass.CmItemID;
            openReceptacleRequest.mTransactionDetail.mClassId = changeOrderParams.cmClass.CmItemID;

            var req = new CGwSubmitChangeOrder
            {
                mOpenReceptacleRequest = openReceptacleRequest,
                mChangeOrder = changeOrderParams.changeOrder
            };
            // Only a submit with the Bank method sets bankReceptacleDetail; its reference then
            // becomes the deposit-open reference on the open transaction.
            if (changeOrderParams.bankReceptacleDetail != default(CGwReceptacleDetail))
            {
                req.mOpenReceptacleRequest.mTransactionDetail.mDepositOpenReference = changeOrderParams.bankReceptacleDetail.mReference;
            }

            result = ReceptacleHelper.WriteToCmServiceDatabase(mOP, EMsgTypes.CM_SUBMIT_CHANGEORDER_REQ, req, resp, ref resp.mReturnCode);
            if (result.IsFailed) return result;

            // The GUID of the receptacle just opened is stored on the order; reconciliation later
            // finds the receptacle through it.
            changeOrderParams.changeOrder.mCmChangeOrderReceptacleGUID = changeOrderParams.changeOrderReceptacleDetail.mGuid;
            result = ReceptacleHelper.ReadReceptacleDetailFromDatabase(CMReceptacleType.ChangeOrder, false, changeOrderParams.changeOrder.mCmChangeOrderReceptacleGUID, changeOrderParams.changeOrder.mCmItemID, mOP, false, out changeOrderParams.changeOrderReceptacleDetail);
            if (result.IsFailed) return result;

            result = ReceptacleHelper.DoSourceTransfer(mOP, changeOrderParams.changeOrderReceptacleDetail, changeOrderParams.sourceReceptacleDetail, changeOrderParams.cmClass, changeOrderValue);
            return result;
        }

        /// <summary>
        /// Bundles three parts into one CM_RECONCILE_CHANGEORDER_REQ. The reconcile transaction is
        /// posted on the change-order receptacle. A close request sets that receptacle to Closed
        /// with a total-funds transaction. A paired transfer request moves the reconciled value
        /// between the source and target receptacles of transferInfo.
        /// </summary>
        private CommandResult ReconcileChangeOrderToDatabase(ref ChangeOrderParameters changeOrderParms, ref CGwRsp resp)
        {
            CMLogger.BufferDumpsLog(() => "SafeReceptacle.ReconcileChangeOrderToDatabase()");

            // Prepare the transfer
            changeOrderParms.sourceReceptacleDetail.mStartAmount = changeOrderParms.changeOrder.mReconciledValue; // NOTE: The reconciled value not always matches the original receptacle's balance.
            // Builds transferInfo from the safe and change-order receptacle details with the
            // reconciled value. LogChangeOrderToJournal later writes the transfer journal from
            // this same object.
            var result = ReceptacleHelper.CreateSourceTransferObject(mOP, changeOrderParms.sourceReceptacleDetail, changeOrderParms.changeOrderReceptacleDetail, changeOrderParms.cmClass, changeOrderParms.changeOrder.mReconciledValue, out changeOrderParms.transferInfo);
            if (result.IsFailed)
            {
                return result;
            }

            changeOrderParms.changeOrder.mTransDetailList = new CGwICMTransactionDetail[1];
            changeOrderParms.changeOrder.mTransDetailList[0] = ReceptacleHelper.GetNewTransactionDetail(changeOrderParms.changeOrderReceptacleDetail, CMTransactionType.TRANS_CO_RECONCILE, mOP);
            changeOrderParms.changeOrder.mTransDetailList[0].mCashClassId = changeOrderParms.cmClass.CmItemID;
            changeOrderParms.changeOrder.mTransDetailList[0].mClassId = changeOrderParms.cmClass.CmItemID;
            changeOrderParms.changeOrder.mTransDetailList[0].mAmount = changeOrderParms.changeOrder.mReconciledValue;
            changeOrderParms.changeOrder.mTransDetailList[0].mForeignAmount = changeOrderParms.changeOrder.mTransDetailList[0].mAmount;
            changeOrderParms.changeOrder.mTransDetailList[0].mReasonId = changeOrderParms.changeOrder.mOverShortReason;
            if (changeOrderParms.changeOrder.mTransDetailList[0].mReasonId != 0)
            {
                // A reason name is looked up only when a nonzero reason id was stored, and it is
                // written in the default language rather than the operator's.
                changeOrderParms.changeOrder.mTransDetailList[0].mReasonName = changeOrderParms.reason.Name.GetString(changeOrderParms.transferInfo.OP.TransactionState.Languages.DefaultLangID);
            }
            // Over/short is taken against the item total, not the requested value. For example,
            // items summing to 500 and 480 reconciled give -20.
            changeOrderParms.changeOrder.mTransDetailList[0].mOverShortAmount = changeOrderParms.changeOrder.mReconciledValue - ChangeOrderValue(changeOrderParms.changeOrder);
            changeOrderParms.changeOrder.mTransDetailList[0].mReference = changeOrderParms.changeOrder.mReference;

            CGwICMTransactionDetail totalFundsTransDetail = ReceptacleHelper.GetNewTransactionDetail(changeOrderParms.changeOrderReceptacleDetail, CMTransactionType.TRANS_TOTALFUNDS, mOP);
            totalFundsTransDetail.mCashClassId = changeOrderParms.changeOrder.mTransDetailList[0].mCashClassId;
            totalFundsTransDetail.mClassId = changeOrderParms.changeOrder.mTransDetailList[0].mClassId;
            totalFundsTransDetail.mReference = changeOrderParms.changeOrder.mReference;

            CGwICMSetReceptacleDetailReq closeRequest = new CGwICMSetReceptacleDetailReq();
            closeRequest.mReceptacleDetail = changeOrderParms.changeOrderReceptacleDetail;
            // Closing the change-order receptacle is part of the same request, with the close time
            // taken in UTC and both update flags set so the service applies the state and the
            // time.
            closeRequest.mReceptacleDetail.mState = (byte)CMReceptacleState.Closed;
            closeRequest.mUpdateState = true;
            closeRequest.mReceptacleDetail.mCloseTimeUtc = DateTime.UtcNow;
            closeRequest.mUpdateCloseTime = true;
            closeRequest.mTransactionDetail = totalFundsTransDetail;

            CGwICMTransferReq transferRequest = new CGwICMTransferReq();

            // prepare the transfer transaction
            transferRequest.mDetail = ReceptacleHelper.GetNewTransactionDetail(changeOrderParms.transferInfo.SourceReceptacleDetail,
                                                                               changeOrderParms.transferInfo.TransactionType,
                                                                               changeOrderParms.transferInfo.OP);
            // The two sides of the transfer are mirror images. The source-side detail takes the
            // negative amount and the destination-side detail the positive one. Each names the
            // other receptacle by GUID, id and session, and both share the class, reason id and
            // transfer type.
            transferRequest.mDetail.mAmount = -changeOrderParms.transferInfo.Amount;
            transferRequest.mDetail.mForeignAmount = transferRequest.mDetail.mAmount;
            transferRequest.mDetail.mClassId = changeOrderParms.cmClass.CmItemID;
            transferRequest.mDetail.mAffectsCashPull = ReceptacleHelper.AffectsCashPull(changeOrderParms.transferInfo.CashManagmentClass,
                                                                                changeOrderParms.transferInfo.SourceReceptacleDetail.mReceptacleType,
                                                                                (int)changeOrderParms.transferInfo.TransferType);
            transferRequest.mDetail.mReasonId = changeOrderParms.transferInfo.Reason.DescID;
            transferRequest.mDetail.mOtherReceptacleGuid = changeOrderParms.transferInfo.TargetReceptacleDetail.mGuid;
            transferRequest.mDetail.mOtherReceptacleId = changeOrderParms.transferInfo.TargetReceptacleDetail.mReceptacleID;
            transferRequest.mDetail.mOtherReceptacleSessionNumber = changeOrderParms.transferInfo.TargetReceptacleDetail.mSessionID;
            transferRequest.mDetail.mOtherReceptacleName = changeOrderParms.transferInfo.TargetName.GetString(changeOrderParms.transferInfo.OP.TransactionState.Languages.DefaultLangID);
            transferRequest.mDetail.mTransferType = (byte)changeOrderParms.transferInfo.TransferType;

            // prepare the destination transfer transaction
            transferRequest.mDestDetail = ReceptacleHelper.GetNewTransactionDetail(changeOrderParms.transferInfo.TargetReceptacleDetail,
                                                                     changeOrderParms.transferInfo.TransactionType,
                                                                     changeOrderParms.transferInfo.OP);
            transferRequest.mDestDetail.mAmount = changeOrderParms.transferInfo.Amount;
            transferRequest.mDestDetail.mForeignAmount = transferRequest.mDestDetail.mAmount;
            transferRequest.mDestDetail.mClassId = changeOrderParms.cmClass.CmItemID;
            transferRequest.mDestDetail.mAffectsCashPull = ReceptacleHelper.AffectsCashPull(changeOrderParms.transferInfo.CashManagmentClass,
                                                                                changeOrderParms.transferInfo.TargetReceptacleDetail.mReceptacleType,
                                                                                (int)changeOrderParms.transferInfo.TransferType);
            transferRequest.mDestDetail.mReasonId = changeOrderParms.transferInfo.Reason.DescID;
            transferRequest.mDestDetail.mOtherReceptacleGuid = changeOrderParms.transferInfo.SourceReceptacleDetail.mGuid;
            transferRequest.mDestDetail.mOtherReceptacleId = changeOrderParms.transferInfo.SourceReceptacleDetail.mReceptacleID;
            transferRequest.mDestDetail.mOtherReceptacleSessionNumber = changeOrderParms.transferInfo.SourceReceptacleDetail.mSessionID;
            // The destination's other-receptacle name is the translated Safe title in the current
            // language, whereas the source side takes the target's name in the default language.
            transferRequest.mDestDetail.mOtherReceptacleName = PosCoreTransText.Text.GetString(ITF.ID_SAFE, mOP.CurrentLangId);
            transferRequest.mDestDetail.mTransferType = (byte)changeOrderParms.transferInfo.TransferType;
            transferRequest.mDestDetail.mReasonName = transferRequest.mDetail.mReasonName;

            // Activity Info is used to store how the change order was reconciled (either by value or count)
            transferRequest.mDestDetail.mActivityInfo = changeOrderParms.changeOrderReceptacleDetail.mReference;

            CGwReconcileChangeOrder reconcileChangeOrderReq = new CGwReconcileChangeOrder();
            reconcileChangeOrderReq.mChangeOrder = changeOrderParms.changeOrder;
            reconcileChangeOrderReq.mCloseReceptacleRequest = closeRequest;
            reconcileChangeOrderReq.mTransferRequest = transferRequest;

            result = ReceptacleHelper.WriteToCmServiceDatabase(mOP, EMsgTypes.CM_RECONCILE_CHANGEORDER_REQ, reconcileChangeOrderReq, resp, ref resp.mReturnCode);
            return result;
        }
        private CommandResult LogChangeOrderToJournal(ChangeOrderParameters changeOrderParam)
        {
            CMLogger.BufferDumpsLog(() => "SafeReceptacle.LogChangeOrderToJournal()");
            CMLogger.UltimateDebugLog(() => $"Parameters - changeOrderParam: {changeOrderParam}");
            // Only the reconcile path fills transferInfo, so only a reconciliation journals its
            // transfer here; the submit path's transfer is done by DoSourceTransfer.
            if (changeOrderParam.transferInfo != null)
            {
                ReceptacleHelper.WriteTransferJournal(changeOrderParam.transferInfo);
            }

            ICMChangeOrderData eventData = new ICMChangeOrderData();
            eventData.Reference = changeOrderParam.changeOrder.mReference;
            eventData.CmClass = changeOrderParam.cmClass;
            eventData.DecimalPlaces = ReceptacleHelper.GetClassDecimalPlaces(mOP, changeOrderParam.cmClass.CmItemID);
            if (eventData.CmClass == null)
            {
                ReceptacleHelper.GetCashCmClass(mOP, ref eventData.CmClass); // this should never happen (cmclass can't be null)... but just in case;
            }
            // The reconcile path never builds a change-order request, which is why a reconciled
            // order journals its reconciled value with a blank day and reads nothing from
            // changeOrderRequest.
            if (changeOrderParam.changeOrder.mChangeOrderStatus == (short)ECMChangeOrderStatus.CMChangeOrderStatusReconciled)
            {
                eventData.Total = mOP.CurrencyToString(changeOrderParam.changeOrder.mReconciledValue, eventData.DecimalPlaces);
                eventData.DayOfWeek = "";
            }
            else
            {
                eventData.Total = mOP.CurrencyToString(changeOrderParam.changeOrderRequest.Total, eventData.DecimalPlaces);
                eventData.DayOfWeek = changeOrderParam.changeOrderRequest.GetSelectedDayOfWeek();
            }
            eventData.ChangeOrderReceptacleDetail = changeOrderParam.changeOrderReceptacleDetail;
            // The receptacle name is the change-order id, followed by the reference when one is
            // present. For example, id 42 with reference AB gives 42/AB, and an empty but non-null
            // reference gives 42/.
            if (changeOrderParam.changeOrder.mReference != null)
            {
                eventData.ChangeOrderReceptacleName = new FixedString(changeOrderParam.changeOrder.mCmChangeOrderID.ToString() + "/" + changeOrderParam.changeOrder.mReference);
            }
            else
            {
                eventData.ChangeOrderReceptacleName = new FixedString(changeOrderParam.changeOrder.mCmChangeOrderID.ToString());
            }
            eventData.SafeRecepacleDetail = changeOrderParam.sourceReceptacleDetail;
            eventData.ChangeOrder = changeOrderParam.changeOrder;
            eventData.UnitDetailList = changeOrderParam.detailList;
            eventData.Receptacle = changeOrderParam.receptacle;
            eventData.BankRecepacleDetail = changeOrderParam.bankReceptacleDetail;
            // The bank receptacle detail and name are journaled even when no bank was chosen; in
            // that case bankReceptacleDetail is whatever the parameters hold by default.
            eventData.BankReceptacleName = ReceptacleHelper.GetReceptacleName(changeOrderParam.bankReceptacleDetail, mOP, true, false);
            eventData.Reason = changeOrderParam.reason;
            mOP.Journal.LogICMChangeOrder(eventData);
            return CommandResult.Success;
        }

        /// <summary>
        /// The printed slip is built from the entry screen's request, so it is called only after a
        /// submit. The header carries the reference, the safe's session, the receptacle and class
        /// names, and the order id when tracking is on. Each denominated entry becomes one printed
        /// unit line.
        /// </summary>
        private void PrintChangeOrderRequest(bool trackChangeOrder, ChangeOrderParameters changeOrderParam)
        {
            CMLogger.BufferDumpsLog(() => "SafeReceptacle.PrintChangeOrderRequest()");
            CMLogger.UltimateDebugLog(() => $"Parameters - trackChangeOrder: {trackChangeOrder}; changeOrderParam: {changeOrderParam}");

            ChangeOrderData printHeader = new ChangeOrderData(
                                                    changeOrderParam.changeOrder.mReference,
                                                    changeOrderParam.sourceReceptacleDetail.mGuid,
                                                    changeOrderParam.receptacle.Name,
                                                    mOP.EmplSession.Employee,
                                                    DateTime.Now,
                                                    changeOrderParam.changeOrderRequest.Total);

            // Set up currency details for the printing data
            ReceptacleHelper.GetCurrencyDetailsFromClass(
                mOP,
                changeOrderParam.cmClass,
                out printHeader.CurrencyDecimalPlaces,
                out printHeader.CurrencySymbol,
                out printHeader.CurrencyTrailingSymbol,
                out printHeader.CurrencyUseThousandsChar);

            // Setup header
            ECMHeaderData header = new ECMHeaderData();
            header.Employee = mOP.EmplSession.Employee;
            header.LocalPrintTime = DateTime.Now;
            header.Reference = changeOrderParam.changeOrder.mReference;
            header.SessionID = changeOrderParam.sourceReceptacleDetail.mSessionID;
            header.ReceptacleName = changeOrderParam.receptacle.GetName();
            header.ClassName = changeOrderParam.cmClass.Name.ToString();

            // The change-order receptacle's session id serves as the printed change-order id; the
            // submit path sets that detail only when tracking is on.
            if (trackChangeOrder)
            {
                header.ChangeOrderID = changeOrderParam.changeOrderReceptacleDetail.mSessionID;
            }

            foreach (DenominatedEntry def in changeOrderParam.changeOrderRequest.DenominatedEntries)
            {
                ChangeOrderUnit unit = new ChangeOrderUnit(def.Denomination,
                                                            def.Count,
                                                            def.Total);
                printHeader.CountingUnits.Add(unit);
            }

            ChangeOrderPrinting.Print(mOP.CheckSession, header, printHeader);
        }
        /// <summary>
        /// Adds up the amounts of the order's items. The loop is guarded by mItemDetailsCount, not
        /// the array length, so a count of zero gives zero without reading the array.
        /// </summary>
        private decimal ChangeOrderValue(CGwChangeOrder changeOrder)
        {
            CMLogger.BufferDumpsLog(() => "SafeReceptacle.ChangeOrderValue()");
            CMLogger.UltimateDebugLog(() => $"Parameters - changeOrder: {changeOrder}");

            decimal theValue = decimal.Zero;
            if (changeOrder.mItemDetailsCount > 0)
            {
                foreach (CGwChangeOrderItems item in changeOrder.mItemDetails)
                {
                    theValue += item.mAmount;
                }
            }
            return theValue;
        }

        /// <summary>
        /// Reads the safe's balance for the order's class and refuses a total above it. For
        /// example, a balance of 300 against a 500 total gives -200 and
        /// ID_INSUFFICIENT_CHANGE_ORDER_FUNDS with the receptacle name, while an equal balance
        /// passes.
        /// </summary>
        private CommandResult CheckSufficientFundsForChangeOrder(ChangeOrderParameters changeOrderParm, OpsChangeOrderRequest changeOrderRequest, string receptacleName)
        {
            CMLogger.BufferDumpsLog(() => "SafeReceptacle.CheckSufficientFundsForChangeOrder()");
            CMLogger.UltimateDebugLog(() => $"Parameters - changeOrderParm: {changeOrderParm}; changeOrderRequest: {changeOrderRequest}; receptacleName: {receptacleName}");

            decimal result = decimal.Zero;
            CommandResult commandResult = ReceptacleHelper.GetReceptacleBalance((CMReceptacleType)changeOrderParm.sourceReceptacleDetail.mReceptacleType, false, changeOrderParm.sourceReceptacleDetail.mGuid, changeOrderParm.cmClass.CmItemID, mOP, ref result);
            if (commandResult.IsFailed) return commandResult;
            if (result - changeOrderRequest.Total < decimal.Zero)
            {
                return new CommandResult(OpsText.EErrorIds.ID_INSUFFICIENT_CHANGE_ORDER_FUNDS, receptacleName);
            }

            return CommandResult.Success;
        }
    }
}
