/*
 * Opens, closes and adjusts cash management receptacle sessions for the current workstation
 * revenue center, and picks vendors and accounts for transactions. Each action follows the same
 * path. It checks pending local requests or reads the configured receptacles, lets the user pick a
 * session or receptacle, and runs validations. It then builds a gateway request or transaction
 * detail, hands it to ReceptacleHelper to write, and finally journals the result and sets
 * mOP.LastAction. Derived types supply the receptacle type and the error and prompt ids through
 * the abstract and virtual members, and these steer which prompts and errors appear. Each check's
 * CommandResult is tested at once and an unsuccessful one is returned, so no database write or
 * journal entry happens before all checks have passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Elmetor.Ops;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Posting;
using Elmetor.TotalsPosting;
using Elmetor.CashManagement;

namespace Elmetor.Ops.CashManagement
{
    internal abstract partial class BaseReceptacle
    {
        // This is the OpsProcessor that created this instance
        protected OpsProcessor mOP;
        protected decimal mLastCashPullAmount;
        protected CGwReceptacleDetail mLastPulledReceptacle;
        protected bool mDisplaySourceTransferNotCompletedOfflineMessage;
        /// <summary>
        /// Carries the dialog title ids. The constructor sets TitleId and TransferID, and TitleId
        /// is passed as the title to the receptacle, vendor and account selection lists and to
        /// source receptacle validation.
        /// </summary>
        internal OperationalParameters OpParameters;

        #region Abstract Members
        /// <summary>
        /// Each receptacle type overrides these to give its receptacle type and the error and
        /// prompt ids that Activate and the other methods here show. The virtual ones carry
        /// defaults that a type may keep.
        /// </summary>
        protected abstract CMReceptacleType mReceptacleType { get; }

        /// <summary>
        /// Returns EErrorIds.None unless a derived type overrides it; it is read here only through
        /// NotAssignedErrorId.
        /// </summary>
        protected virtual EErrorIds mNotAssignedErrorId { get { return EErrorIds.None; } }
        protected abstract EErrorIds mNoneConfiguredErrorId { get; }
        protected abstract EErrorIds mNoneAvailableErrorId { get; }
        protected virtual EConfirmIds mOpenReceptacleConfirmID { get { return EConfirmIds.OpenTill; } }
        /// <summary>
        /// None is the default and makes Activate skip both the reference prompt and its
        /// validation; a type that returns a real prompt id gets both.
        /// </summary>
        protected virtual EPromptsIds mOpenReceptacleReferencePromptID { get { return EPromptsIds.None; } }
        protected abstract EPromptsIds mSelectPromptId { get; }
        protected abstract EPromptsIds mReceptacleTypePromptID { get; }

        /// <summary>
        /// When true, Activate passes the candidate list to
        /// ReceptacleHelper.RemoveActiveReceptacles before choosing, and any failure from that call
        /// ends the activation.
        /// </summary>
        protected virtual bool mOneConcurrentSessionOnly { get { return true; } }
        protected virtual bool mIsPhysicalDevice { get { return true; } }
        protected virtual bool mNotifyCashPullThresholdLevels { get { return false; } }
        protected virtual bool mNeedToCloseOnCount { get { return false; } }

        #endregion
        #region Abstract Properties
        /// <summary>
        /// Internal wrappers let other classes in the assembly read the protected values a derived
        /// type supplies.
        /// </summary>
        internal CMReceptacleType ReceptacleType { get { return this.mReceptacleType; } }
        internal EPromptsIds SelectPromptId { get { return this.mSelectPromptId; } }
        internal EErrorIds NoneConfiguredErrorId { get { return this.mNoneConfiguredErrorId; } }
        internal EErrorIds NoneAvailableErrorId { get { return this.mNoneAvailableErrorId; } }
        internal EErrorIds NotAssignedErrorId { get { return this.mNotAssignedErrorId; } }
        internal EPromptsIds ReceptacleTypePromptID { get { return this.mReceptacleTypePromptID; } }

        #endregion

        /// <summary>
        /// Convenient shortener to OP.DataStore
        /// </summary>
        protected Elmetor.PosCore.DataStore.DataStoreClient mDS { get { return mOP.DataStore; } }
        protected Boolean AllowCloseOnNonZeroBalance { get; set; }

        /// <param name="OP">Calling OpsProcessor object for Implement methods</param>
        protected BaseReceptacle(OpsProcessor OP, ETitlesIds titleId)
        {
            // Stored first, since mDS and every data, prompt and journal call in this class go
            // through mOP.
            this.mOP = OP;
            // TitleId comes from the derived type's constructor argument and becomes the title of
            // later selection lists; TransferID is fixed to the transfer title.
            this.OpParameters.TitleId = titleId;
            this.OpParameters.TransferID = ETitlesIds.CMTransfer;
        }

        #region Receptacle Activation

        /// <summary>
        /// Runs the open flow: read the configured receptacles, narrow them to usable ones, and let
        /// the user confirm or pick one. It then collects a class and a reference where the type
        /// needs them, and writes and journals an open request. NoneConfigured means nothing of
        /// this type is set up, while NoneAvailable means entries exist but all were removed.
        /// </summary>
        internal virtual CommandResult Activate(bool referenceRequired)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.Activate()");
            CMLogger.UltimateDebugLog(() => String.Format("Parameters - referenceRequired: {0}", referenceRequired));
            // Receptacles are read for the current workstation revenue center and filtered by the
            // derived type's receptacle type, cast to byte to match the stored value.
            List<DbCmReceptacle> availableReceptacles = this.mDS.ReadCmReceptaclesByType(mOP.CurrentWsRvcId, (byte)mReceptacleType);

            if (availableReceptacles == null || availableReceptacles.Count == 0)
                return new CommandResult(this.mNoneConfiguredErrorId); // No Control Objects configured

            CMLogger.GeneralLog(() => String.Format("Opening/activating {0}; {1} receptacles configured", mReceptacleType, availableReceptacles.Count));
            // The helper receives this same list object, which is why its count is tested again
            // right after; the same holds for RemoveActiveReceptacles below.
            ReceptacleHelper.RemoveDeactivatedReceptacles(availableReceptacles);
            if (availableReceptacles.Count == 0)
                return new CommandResult(mNoneAvailableErrorId); // No ControlObjects available

            CommandResult result = CommandResult.Success;
            if (this.mOneConcurrentSessionOnly)
            {
                result = ReceptacleHelper.RemoveActiveReceptacles(mOP, this.mReceptacleType, availableReceptacles);
                if (result.IsFailed)
                    return result;//no ControlObjects available
            }

            CMLogger.GeneralLog(() => String.Format("Opening/activating {0}; {1} receptacles available", mReceptacleType, availableReceptacles.Count));
            if (availableReceptacles.Count == 0)
                return new CommandResult(mNoneAvailableErrorId); // No ControlObjects available
            
            DbCmReceptacle dbReceptacle;
            // With one candidate the user only confirms it by name. With two or more a selection
            // list is shown using the type's select prompt, and a failed or cancelled selection
            // ends the flow.
            if (availableReceptacles.Count == 1)// If there's only one, assume this is the one they want
            {
                if (!mOP.AskQuestion(mOpenReceptacleConfirmID, availableReceptacles[0].Name))
                    return CommandResult.Cancelled;
                dbReceptacle = availableReceptacles[0];
            }
            else
            {
                result = mOP.GetSelectionFromList(availableReceptacles, OpParameters.TitleId, this.mSelectPromptId, false, out dbReceptacle);
                if (result.IsFailed)
                    return result;
            }
            // The name text in the current language is used only for the log lines that follow.
            String receptacleName = dbReceptacle.Name.GetText((long)mOP.CurrentLangId);
            CMLogger.GeneralLog(() => String.Format("Opening/activating [{0}]", receptacleName));

            // The template is looked up by the object number stored on the chosen receptacle and
            // feeds GetOpenReceptacleRequest. A missing template stops activation with a generic
            // error, written through LogAlways.
            DbCmReceptacleTemplate template = this.mDS.ReadCmReceptacleTemplateByNum(mOP.CurrentWsRvcId, dbReceptacle.CmReceptacleTemplateObjNum);

            if (template == null)
            {
                CMLogger.LogAlways(String.Format("Receptacle template not found for receptacle [{0}]", receptacleName));
                return new CommandResult(EErrorIds.TransactionResult); // TEXT: Failed to find required config
            }
            // For Bank Deposit, we need to select a class
            DbCmItem classToUse = null;
            // Only bank deposit receptacles choose a class; for other types classToUse stays null
            // and GetOpenReceptacleRequest falls back to the cash class id.
            if (mReceptacleType == CMReceptacleType.btBankDeposits)
            {
                CMLogger.GeneralLog(() => "Opening/activating: Selecting class for Bank Deposit");
                result = GetCmClassToUse(out classToUse, true, false, new ClassSelectionParameters(false));
                if (result.IsFailed)
                    return result;
            }

            String reference = null;
            if (mOpenReceptacleReferencePromptID != EPromptsIds.None)
            {
                CMLogger.GeneralLog(() => "Opening/activating: Getting and validating reference entry");
                bool wasAtPrompt;
                // referenceRequired is passed inverted. The reference and the wasAtPrompt value
                // filled by the entry step then go into ValidateActivationReference for the chosen
                // receptacle.
                result = GetReferenceEntry(OpParameters.TitleId, mOpenReceptacleReferencePromptID, CMExtensibleReferenceType.ctESReceptacleSession, out reference, !referenceRequired, out wasAtPrompt);
                if (result.IsFailed)
                    return result;
                result = ValidateActivationReference(dbReceptacle, reference, wasAtPrompt);
                if (result.IsFailed)
                    return result;
            }

            // The request is built only after every prompt and check has passed, so a cancelled
            // prompt leaves nothing to write.
            CGwOpenReceptacleReq request = GetOpenReceptacleRequest(dbReceptacle, template, reference, classToUse);

            CGwRsp response = new CGwRsp();

            CMLogger.GeneralLog(() => String.Format("Activating Type {0}; named {1}; ID {2}; amount {3}, GUID {4}, ",
                this.mReceptacleType,
                receptacleName,
                request.mReceptacleDetail.mReceptacleID,
                request.mReceptacleDetail.mStartAmount,
                request.mTransactionDetail.mReceptacleGuid));

            // The open request is posted with the Post_CGwOpenReceptacleReq message type.
            // response.mReturnCode is passed by reference so the helper can write into it, and a
            // failed result returns before anything is journaled.
            result = ReceptacleHelper.WriteToLocalOrCmServiceDatabase(
                 mOP,
                 this.mReceptacleType,
                 Elmetor.LES.EGateway.EMsgTypes.Post_CGwOpenReceptacleReq,
                 request,
                 response,
                 ref response.mReturnCode);

            if (result.IsFailed)
                return result;

            CMLogger.LightLog(() => String.Format("Successfully activated Type {0}; named [{1}]; ID {2}; amount {3}, GUID {4}, ",
                this.mReceptacleType,
                receptacleName,
                request.mReceptacleDetail.mReceptacleID,
                request.mReceptacleDetail.mStartAmount,
                request.mTransactionDetail.mReceptacleGuid));

            // Journal lines go in order: the activation entry, then the class name for bank
            // deposits only (the one type that selected a class above), then the log call.
            mOP.Journal.BuildICMActivateReceptacle(dbReceptacle.Name, reference, this.mReceptacleType, false);
            if (mReceptacleType == CMReceptacleType.btBankDeposits)
                mOP.Journal.AddICMBankDepositsClass(classToUse.Name.GetText((long)mOP.CurrentLangId));
            mOP.Journal.LogICMActivateReceptacle();
            mOP.LastAction = new Elmetor.Ops.State.Action(mOP.Text, EActionIds.Open, dbReceptacle.Name);

            return result;
        }

        /// <summary>
        /// Builds the open request for a new session. The receptacle detail starts with zero start
        /// and cash pull amounts and the entered reference, is marked offline when the processor is
        /// offline, and takes its count sheet id from the template's count sheet when that can be
        /// read. The transaction detail then copies the reference and start amount from it, so
        /// those fields must be set first.
        /// </summary>
        protected CGwOpenReceptacleReq GetOpenReceptacleRequest(DbCmReceptacle receptacle, DbCmReceptacleTemplate template, string reference, DbCmItem cmClass)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.GetOpenReceptacleRequest(DbCmReceptacle receptacle, DbCmReceptacleTemplate template, string reference, DbCmItem cmClass)");
            CMLogger.UltimateDebugLog(() => String.Format("Parameters - receptacle: {0}; template: {1}; reference: {2}; cmClass: {3}", receptacle, template, reference, cmClass));
            CGwOpenReceptacleReq request = new CGwOpenReceptacleReq();

            request.mReceptacleDetail = new CGwReceptacleDetail();
            request.mReceptacleDetail.mReceptacleID = receptacle.CmReceptacleID;
            request.mReceptacleDetail.mReceptacleType = (byte)this.mReceptacleType;
            request.mReceptacleDetail.mStartAmount = 0;
            request.mReceptacleDetail.mCashPullAmount = 0;
            request.mReceptacleDetail.mReference = reference;
            if (mOP.OfflineState.IsOfflineState)
                request.mReceptacleDetail.SetReceptacleOffline();

            DbCountsheet countsheet = this.mDS.ReadCountsheetByNum(mOP.CurrentWsRvcId, template.CmCountSheetObjNum);
            if (countsheet != null)
                request.mReceptacleDetail.mCountSheetId = countsheet.CmCountSheetID;

            request.mTransactionDetail = ReceptacleHelper.GetNewTransactionDetail(receptacle, template, CMTransactionType.ttTransActivateReceptacle, mOP);
            request.mTransactionDetail.mReference = request.mReceptacleDetail.mReference;
            request.mTransactionDetail.mStartAmount = request.mReceptacleDetail.mStartAmount;
            request.mTransactionDetail.mReceptacleNameId = receptacle.Name.StringNumberID;
            request.mTransactionDetail.mBalance = 0.0m;
            // A null class means cash: a non-bank-deposit activation tags the transaction with the
            // cash class id, and a bank deposit with the selected class's id.
            request.mTransactionDetail.mClassId = cmClass == null ? ReceptacleHelper.GetCashCmClassId(mOP) : cmClass.CmItemID;
            // GUID and hierarchy id flow the other way, from the new transaction detail into the
            // receptacle detail, so both halves of the request carry the same GUID.
            request.mReceptacleDetail.mGuid = request.mTransactionDetail.mReceptacleGuid;
            request.mReceptacleDetail.mHierStrucID = request.mTransactionDetail.mHierStrucId;
            request.mReceptacleDetail.mWorkstationID = (int)mOP.UwsDef.WorkstationID;
            return request;
        }

        /// <summary>
        /// Builds an open request around a receptacle detail the caller already filled in. Only the
        /// offline mark is applied to that detail, and the transaction detail is created from it
        /// with the cash class and a translated activity text.
        /// </summary>
        protected CGwOpenReceptacleReq GetOpenReceptacleRequest(CGwReceptacleDetail receptacleDetail, CGwReceptacleDetail sourceReceptacleDetail, DbCmReceptacleTemplate template)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.GetOpenReceptacleRequest(CGwReceptacleDetail receptacleDetail, CGwReceptacleDetail sourceReceptacleDetail, DbCmReceptacleTemplate template)");
            CMLogger.UltimateDebugLog(() => String.Format("Parameters - receptacleDetail: {0}; sourceReceptacleDetail: {1}; template: {2}", receptacleDetail, sourceReceptacleDetail, template));
            CGwOpenReceptacleReq request = new CGwOpenReceptacleReq();

            request.mReceptacleDetail = receptacleDetail;
            if (mOP.OfflineState.IsOfflineState)
                request.mReceptacleDetail.SetReceptacleOffline();
            request.mTransactionDetail = ReceptacleHelper.GetNewTransactionDetail(receptacleDetail, CMTransactionType.ttTransActivateReceptacle, mOP);
            request.mTransactionDetail.mReference = request.mReceptacleDetail.mReference;
            request.mTransactionDetail.mClassId = ReceptacleHelper.GetCashCmClassId(mOP);
            request.mTransactionDetail.mActivityInfo = mOP.OpsContext.OpsTranslatedText.GetString(EECMDpsMessagesIds.NotUsed);

            return request;
        }
        #endregion

        #region Vendor/Account Selection

        /// <summary>
        /// This method will get the list of vendors or accounts to use to correlate transactions
        /// </summary>
        /// <returns>mCORObject, mVendor</returns>
        CommandResult GetVendorAndOrAccount(CMTransactionType transType, ref DbCmAccount account, ref DbCmVendor vendor, out string vendorReference)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.GetVendorAndOrAccount()");
            CMLogger.UltimateDebugLog(() => String.Format("Parameters - transType: {0}", transType));
            // vendorReference is set to empty and is not assigned again in this method.
            vendorReference = string.Empty;

            // Vendors are offered first. Choosing one with a non-zero account object number loads
            // that account, while a vendor with account number 0 leaves account as it came in.
            List<DbCmVendor> vendorList = GetVendorList(transType);

            if (vendorList != null && vendorList.Count > 0)
            {
                CommandResult result = mOP.GetSelectionFromList(vendorList, OpParameters.TitleId, EPromptsIds.VendorsList, false, out vendor);
                if (result.IsFailed)
                    return result;
                if (vendor != null && vendor.CmAccObjNum != 0)
                    account = this.mDS.ReadCmAccountByNum(mOP.CurrentWsRvcId, vendor.CmAccObjNum);
            }

            // If the vendor wasn't specified and they set an account field against the vendor, don't want to ask for the account as we have it already
            if (account == null)
            {

                // The account list is shown only when no account came from the vendor or from the
                // caller through the ref parameter. An empty list leaves account null and the
                // method still returns Success.
                List<DbCmAccount> availableAccounts = GetAccountList(transType);

                if (availableAccounts != null && availableAccounts.Count > 0)
                {
                    CommandResult result = mOP.GetSelectionFromList(availableAccounts, OpParameters.TitleId, EPromptsIds.AccountList, true, out account);
                    if (result.IsFailed)
                        return result;
                }
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Returns a new list, empty when no vendor qualifies; deactivated vendors are dropped
        /// before AddVendorToList decides on the rest.
        /// </summary>
        List<DbCmVendor> GetVendorList(CMTransactionType transType)
        {
            List<DbCmVendor> includedVendors = new List<DbCmVendor>();
            List<DbCmVendor> availableVendors = mDS.ReadAllCmVendors(mOP.CurrentWsRvcId).Where(v => !v.Deactivated).ToList();

            if (availableVendors != null && availableVendors.Count > 0)
            {
                foreach (DbCmVendor vendor in availableVendors)
                {
                    if (AddVendorToList(vendor, transType))
                        includedVendors.Add(vendor);
                }
            }

            return includedVendors;
        }

        /// <summary>
        /// Only paid-in and paid-out filter vendors. A vendor without an account is kept, one whose
        /// account can't be read is dropped, and otherwise that account's exclusion flag for the
        /// direction decides. Example: for paid-out, a vendor whose account has ExcludeOnPaidOut
        /// true is left out, yet still appears for paid-in unless ExcludeOnPaidIn is also true.
        /// Every other transaction type keeps all vendors.
        /// </summary>
        private bool AddVendorToList(DbCmVendor vendor, CMTransactionType transType)
        {
            bool addVendor = false;

            if (transType == CMTransactionType.ttTransPaidInTo || transType == CMTransactionType.ttTransPaidOutOf)
            {
                if (vendor.CmAccObjNum == 0)
                {
                    addVendor = true;
                }
                else
                {
                    DbCmAccount vendorAccount = mDS.ReadCmAccountByNum(mOP.CurrentWsRvcId, vendor.CmAccObjNum);

                    if (vendorAccount != null)
                    {
                        if (transType == CMTransactionType.ttTransPaidInTo)
                            addVendor = !vendorAccount.ExcludeOnPaidIn;
                        else if (transType == CMTransactionType.ttTransPaidOutOf)
                            addVendor = !vendorAccount.ExcludeOnPaidOut;
                    }
                }
            }
            else
            {
                addVendor = true;
            }

            return addVendor;
        }

        /// <summary>
        /// Applies the same direction rule directly to accounts. Deactivated accounts are removed
        /// for every type, and paid-in or paid-out also removes accounts excluded for that
        /// direction.
        /// </summary>
        private List<DbCmAccount> GetAccountList(CMTransactionType transType)
        {
            List<DbCmAccount> availableAccounts;

            if (transType == CMTransactionType.ttTransPaidInTo)
                availableAccounts = mDS.ReadAllCmAccounts(mOP.CurrentWsRvcId).Where(a => !a.Deactivated && !a.ExcludeOnPaidIn).ToList();
            else if (transType == CMTransactionType.ttTransPaidOutOf)
                availableAccounts = mDS.ReadAllCmAccounts(mOP.CurrentWsRvcId).Where(a => !a.Deactivated && !a.ExcludeOnPaidOut).ToList();
            else
                availableAccounts = mDS.ReadAllCmAccounts(mOP.CurrentWsRvcId).Where(a => !a.Deactivated).ToList();

            return availableAccounts;
        }

        #endregion
        #region Deactivation

        /// <summary>
        /// Closes one open session: pending local requests for a close are checked, and a session
        /// is taken from mPreselectedReceptacle or picked by the user. After confirmation and
        /// validation the close transaction is written and journaled. The session is then handed to
        /// AfterReceptacleDeactivation, whose result becomes this method's result.
        /// </summary>
        internal virtual CommandResult Deactivate(EActionIds actionPrompt)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.Dectivate()");
            CMLogger.UltimateDebugLog(() => String.Format("Parameters - actionPrompt: {0}", actionPrompt));

            CMLogger.GeneralLog(() => "Getting and selecting the open receptacle session to close");
            // The helper's result is checked before any prompt, so a failure here ends the close
            // without asking the user anything.
            CommandResult result = ReceptacleHelper.CheckLocalMRequestsProcessed(mOP, this.mReceptacleType, CMTransactionType.ttTransCloseReceptacle);
            if (result.IsFailed)
                return result;
            // A session already chosen for this instance skips the selection list; only when it is
            // null is the user asked to pick one.
            CGwReceptacleDetail receptacleDetail = mPreselectedReceptacle;
            if (receptacleDetail == null)
                result = GetOpenReceptacleSelection(ref receptacleDetail, true);
            if (result.IsFailed)
                return result;
            // The balance is read from the selected session before confirmation and passed to
            // ValidateDeactivationAndReturnStartingAmount as the starting amount.
            decimal startingAmount = receptacleDetail.mBalance;

            ITranslatableString name = ReceptacleHelper.GetReceptacleName(receptacleDetail, mOP, true);

            // Confirm close
            if (!mOP.AskQuestion(EConfirmIds.Close, name))
                return CommandResult.Cancelled;

            //  Validations
            CMLogger.GeneralLog(() => "Validate the selected receptacle session can be closed");
            // Submitted change orders are validated only when the revenue center's cash management
            // parameters enable change order tracking.
            if (mOP.OpsContext.OpsProcessor.CheckSession.RvcParm.CmParameter.EnableChangeOrderTracking)
            {
                result = ValidateSubmittedChangeOrders(receptacleDetail);
                if (!result.IsSuccess)
                    return result;
            }
            result = ValidateDeactivationAndReturnStartingAmount(receptacleDetail, startingAmount);
            if (!result.IsSuccess)
                return result;

            // The close transaction is built from the session detail first, so the class chosen
            // below can be set on it.
            CGwICMTransactionDetail transaction = ReceptacleHelper.GetNewTransactionDetail(receptacleDetail, CMTransactionType.ttTransCloseReceptacle, mOP);
            // A bank deposit closes against the class stored on its session, looked up by object
            // number; a class that can no longer be read leaves the class unset. Every other type
            // closes against the cash class.
            if (receptacleDetail.mReceptacleType == (int)CMReceptacleType.btBankDeposits)
            {
                DbCmItem bankDepositClass = mOP.DataStore.ReadCmItemByNum((int)mOP.CurrentWsRvcId, receptacleDetail.mBankDepositClassObjectNumber);
                if (bankDepositClass != null)
                    transaction.mClassId = bankDepositClass.CmItemID;
            }
            else
            {
                transaction.mClassId = transaction.mCashClassId;
            }
            CMLogger.DetailLog(() => String.Format("Deactivating Receptacle {0};  Type {1}; GUID {2}", name.GetString(mOP.CurrentLangId), this.mReceptacleType.ToString(), receptacleDetail.mGuid));
            // UpdateReceptacleDetails writes the close using the session and its transaction. A
            // failure returns before the journal entry, so the journal records only closes the
            // helper accepted.
            result = ReceptacleHelper.UpdateReceptacleDetails(
                receptacleDetail,
                transaction,
                CMTransactionType.ttTransCloseReceptacle,
                false,
                mOP);
            if (result.IsFailed)
                return result;

            mOP.Journal.LogICMDeactivateReceptacle(name);
            CMLogger.DetailLog(() => String.Format("Receptacle {0};  Type {1}; GUID {2}; Deactivated", name.GetString(mOP.CurrentLangId), this.mReceptacleType.ToString(), receptacleDetail.mGuid));
            // LastAction uses the caller's action id, so the same close flow can report different
            // actions.
            mOP.LastAction = new Elmetor.Ops.State.Action(mOP.Text, actionPrompt, name);
            result = AfterReceptacleDeactivation(receptacleDetail);

            return result;
        }

        #endregion

        /// <summary>
        /// Adjust an open receptacle session's start amount
        /// </summary>
        /// <param name="titleId">Ops message title used by the dialogs</param>
        /// <param name="actionId">Ops message of the start amount adjust action</param>
        /// <returns></returns>
        internal CommandResult AdjustStartingAmount(ETitlesIds titleId, EActionIds actionId)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.AdjustStartingAmount()");
            CMLogger.UltimateDebugLog(() => String.Format("Parameters - titleId: {0}; actionId: {1}", titleId, actionId));
            // Unlike Deactivate, this pending-request check is not tied to a transaction type.
            CommandResult result = ReceptacleHelper.CheckLocalMRequestsProcessed(mOP, this.mReceptacleType);
            if (result.IsFailed)
                return result;
            // info collects everything the adjustment needs: session, class, old and new amounts,
            // source, reason and display values. It is passed whole to
            // ReceptacleHelper.AdjustStartingAmount and to the journal.
            CMAdjustStartingAmountInfo info = new CMAdjustStartingAmountInfo();

            // Get the open receptacle session
            CMLogger.GeneralLog(() => "Get receptacle session");
            result = GetOpenReceptacleSelection(ref info.ReceptacleDetail, true);
            if (result.IsFailed)
                return result;

            // Validations
            CMLogger.GeneralLog(() => "Validate start amount can be amended for selected receptacle session");
            result = IsStartAmountAdjustmentAllowed(info.ReceptacleDetail);
            if (result.IsFailed)
                return result;

            // Class selection
            CMLogger.GeneralLog(() => "Select class to adjust start amount");
            // The class choice is limited to classes that already hold a balance on this session.
            // Balance entries whose class can no longer be read are skipped, and ClassNotAvailable
            // is the error set for an empty choice.
            ClassSelectionParameters classSelParams = new ClassSelectionParameters(true);
            classSelParams.DestinationReceptacle = info.ReceptacleDetail;
            classSelParams.NoneAvailable = EErrorIds.ClassNotAvailable;
            if (info.ReceptacleDetail.mReceptacleBalancesCount > 0)
                foreach (var classBalance in info.ReceptacleDetail.mReceptacleBalances)
                {
                    DbCmItem balClass = mOP.DataStore.ReadCmItemByID((int)mOP.CurrentWsRvcId, new CmItemID(classBalance.mCmItemID));
                    if (balClass != null)
                        classSelParams.FilteredClassList.Add(balClass);
                }
            result = GetCmClassToUse(out info.AdjustedClass, false, false, classSelParams);
            if (result.IsFailed)
                return result;
            //  Get the current unadjusted balance for the selected class
            CGwReceptacleDetailBalance adjustedClassBalance = ReceptacleHelper.GetReceptacleClassBalance(info.ReceptacleDetail, info.AdjustedClass);
            // The entry starts from the class's current start amount, so the prompt shows the old
            // value and PreviousAmount keeps it for the log and journal. Example: if the class
            // started at 100.00 and the user enters 150.00, PreviousAmount stays 100.00 and
            // StartAmount becomes 150.00.
            info.PreviousAmount = adjustedClassBalance.mStartAmount;
            info.StartAmount = info.PreviousAmount;

            // Get amended start amount from user
            CMLogger.GeneralLog(() => "Get amended start amount from user");
            // The amount prompt is given 9999999.99 as its limit, StartingAmountExceedsLimits as
            // its error and the class name for display.
            result = mOP.GetAmountFromUser(titleId, 9999999.99m, true, EErrorIds.StartingAmountExceedsLimits, ref info.StartAmount, ((DbRecordBase)info.AdjustedClass).GetName().ToString(), info.AdjustedClass);
            if (result.IsFailed)
                return result;

            // Validations - new start amount not zero; if source specified, get the source receptacle with its current class balance
            CMLogger.GeneralLog(() => "Validate new start amount and if source specified the source receptacle and its current class balance");
            // A zero AdjustmentAmount is refused before any template or source lookup.
            if (info.AdjustmentAmount == 0)
                return new CommandResult(EErrorIds.CannotAdjustStartingAmountToZero);
            // SourceDetail is cleared so that it stays null when the session has no source
            // receptacle.
            info.SourceDetail = null;
            DbCmReceptacleTemplate receptacleTemplate;
            result = ReceptacleHelper.GetTemplate(info.ReceptacleDetail, mOP, mNoneAvailableErrorId, out receptacleTemplate);
            if (result.IsFailed)
                return result;
            // A non-zero source receptacle id brings the source into the adjustment, and this is
            // refused while offline. The source receptacle must be found by id, and
            // ValidateSourceReceptacle then checks it against the adjustment amount and class and
            // returns its detail.
            if (info.ReceptacleDetail.mSourceReceptacleID != 0)
            {
                if(mOP.OfflineState.IsOfflineState)
                    return new CommandResult(EErrorIds.NetXNotAvailableWhileOffline);
                info.SourceCmReceptacle = mOP.DataStore.ReadCmReceptacleByID((int)mOP.CurrentWsRvcId, new CmReceptacleID(info.ReceptacleDetail.mSourceReceptacleID));
                if (info.SourceCmReceptacle == null)
                    return new CommandResult(EErrorIds.SourceReceptacleNotFound);
                result = ReceptacleHelper.ValidateSourceReceptacle(mOP, info.SourceCmReceptacle, info.AdjustmentAmount, OpParameters, info.AdjustedClass, out info.SourceDetail);
                if (result.IsFailed)
                    return result;
            }

            // Get reason
            result = CashManagementUIHelper.GetCashManagementReasonId(mOP, ETitlesIds.BalanceAdjustment, mOP.TransactionState.RvcDesc.AdjustStartingAmount, mOP.TransactionState.RvcParm.CmParameter.RequireReasonOnAdjustStartingAmount, out info.Reason);
            if (result.IsFailed)
                return result;

            //  Collect data needed for the journal and messages
            info.DrawerNumber = ReceptacleHelper.GetDrawerNumber(mOP, info.ReceptacleDetail.mGuid);
            // Drawer number, names and decimal places are gathered for the journal and messages;
            // the source name is read only when a source receptacle was found.
            info.ReceptacleName = ReceptacleHelper.GetReceptacleName(info.ReceptacleDetail, mOP);
            info.DecimalPlaces = ReceptacleHelper.GetClassDecimalPlaces(mOP, info.AdjustedClass.CmItemID);
            if (info.SourceCmReceptacle != null)
                info.SourceName = ReceptacleHelper.GetReceptacleName(info.SourceDetail, mOP);

            // Perform adjust starting amount
            CMLogger.GeneralLog(() => "Perform adjust starting amount against the database");
            // The database change is made only after every prompt and validation. Afterwards the
            // employee is assigned to the till if not already assigned, and the journal entry is
            // written from the filled info.
            result = ReceptacleHelper.AdjustStartingAmount(mOP, info);
            if (result.IsFailed)
                return result;

            ReceptacleHelper.AssignEmployeeToTillIfNotAlreadyAssigned(mOP, info.ReceptacleDetail);

            CMLogger.LightLog(() => String.Format("Receptacle Starting Amount Adjusted - GUID: {0} - Class {1}; Was: {2}; Now {3}", info.ReceptacleDetail.mGuid, info.AdjustedClass.Name, info.PreviousAmount, info.StartAmount));

            // Update journal and last action
            mOP.Journal.LogICMAdjustReceptacleStartingAmount(info);
            mOP.LastAction = new Elmetor.Ops.State.Action(mOP.Text, actionId);

            return result;
        }

        /// <summary>
        /// Blocks adjustment for sessions that need closing, need closing on count, are locked or
        /// are closed on count; any other state returns Success.
        /// </summary>
        CommandResult IsStartAmountAdjustmentAllowed(CGwReceptacleDetail receptacleDetail)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.IsStartAmountAdjustmentAllowed()");
            CMLogger.UltimateDebugLog(() => String.Format("Parameters - receptacleDetail: {0}", receptacleDetail));
            CommandResult result = CommandResult.Success;
            switch (receptacleDetail.mState)
            {
                case ReceptacleDetail.cReceptacleNeedsClosedState:
                case ReceptacleDetail.cReceptacleNeedsClosedOnCountState:
                case ReceptacleDetail.cReceptacleLockedState:
                case ReceptacleDetail.cReceptacleClosedOnCountState:
                    return new CommandResult(Elmetor.Ops.OpsText.EErrorIds.CannotAdjustStartingAmountForLockedReceptacleState);
            }
            return CommandResult.Success;
        }
    }
}
