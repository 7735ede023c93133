/*
 * Selects open receptacles, builds the detail for a new receptacle together with its per-class
 * starting amounts, caches cash pull thresholds per template, and closes a receptacle after a
 * count. Building a new detail runs from PrepareNewReceptacleDetail into GetClassStartingAmounts.
 * That method gathers one entry per class, either from the template or from a reopened
 * receptacle's balances, and passes each entry to GetAndValidateClassStartingAmount to prompt for
 * a value or take the configured one and to validate the source. UpdateStartAmountsList keeps one
 * entry per class ID, with a later entry replacing an earlier one. CloseOnCount compares stored
 * starting amounts with counted values, builds transfers back to source receptacles and routing
 * deposits for any surplus, carries all of them out, and then closes the receptacle. Offline
 * state, the receptacle type (bag or safe) and OpParameters decide which prompts, validations and
 * errors apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.CashManagement;
using Elmetor.Engage.Hosting;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Transaction;
using Elmetor.Ops.IntegratedCashManagement;
using Elmetor.Ops.OpsText;
using Action = Elmetor.Ops.State.Action;

namespace Elmetor.Ops.CashManagement
{
    abstract internal partial class BaseReceptacle
    {
        #region Protected functions
        /// <summary>
        /// Lets the operator pick two different open receptacles of this type, in order into
        /// receptacleDetail1 and then receptacleDetail2. An empty or null list returns
        /// mNoneAvailableErrorId. A list with exactly one entry returns oneOpenSessionError with
        /// additionalErrorInfo, because a second pick would be impossible. A failed first selection
        /// returns before the second selector is shown.
        /// </summary>
        protected virtual CommandResult GetTwoOpenReceptacleSelections(EmployeeSession emplSession, EErrorIds oneOpenSessionError, string additionalErrorInfo, ref CGwReceptacleDetail receptacleDetail1, ref CGwReceptacleDetail receptacleDetail2, bool getCashBalance, bool appendServerBankInfo)
        {
            IList<CGwReceptacleDetail> receptacleDetailsList;
            bool reqWsAssignment;
            CommandResult result;

            // A null session is replaced by the operator's session only when operator assignment
            // is required; otherwise it stays null.
            if (emplSession == null)
                emplSession = OpParameters.RequireOperatorToBeAssigned ? mOP.EmplSession : null;

            reqWsAssignment = OpParameters.RequireWorkstationAssignment;

            // When workstation assignment is not required, 0 is passed in place of this
            // workstation's ID.
            CGwICMGetReceptacleDetailReq rcptDetailReq = CashManagementHelper.GetReceptacleSessionRequest(mOP.DataStore, mOP.TransactionState, mReceptacleType, CMReceptacleState.Open, emplSession, getCashBalance, reqWsAssignment ? mOP.UwsDef.WorkstationID : 0, 0L, false);

            // A balance request points the query at the cash class and asks for balances, so each
            // listed receptacle carries its cash balance.
            if (getCashBalance)
            {
                rcptDetailReq.mCmItemId = ReceptacleHelper.GetCashCmClassId(mOP); // Get cash balance
                rcptDetailReq.mReturnBalance = true;
            }

            result = ReceptacleHelper.GetActiveReceptacleList(mOP, rcptDetailReq, OpParameters.ServerBankOfflineSupported, out receptacleDetailsList);
            if (result.IsFailed)
                return result;

            // Zero receptacles and exactly one are reported with different errors; only two or
            // more go on to selection.
            if (receptacleDetailsList == null || receptacleDetailsList.Count == 0)
                return new CommandResult(mNoneAvailableErrorId);
            else if (receptacleDetailsList.Count < 2)
                return new CommandResult(oneOpenSessionError, additionalErrorInfo);

            result = CashManagementUIHelper.GetValueFromRecordSelector(receptacleDetailsList, OpParameters.TitleId, mSelectPromptId, mOP, appendServerBankInfo, ref receptacleDetail1);
            if (result.IsFailed)
                return result;

            // Taking the first pick out of the list keeps it from being offered in the second
            // selector.
            receptacleDetailsList.Remove(receptacleDetail1);

            return CashManagementUIHelper.GetValueFromRecordSelector(receptacleDetailsList, OpParameters.TitleId, mSelectPromptId, mOP, appendServerBankInfo, ref receptacleDetail2);
        }

        /// <summary>
        /// Count selection and assigned selection share GetOpenReceptacleSelection and differ only
        /// in the boolean they pass to it.
        /// </summary>
        protected virtual CommandResult GetReceptaclesAvailableForCount(ref CGwReceptacleDetail receptacleDetail)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.GetReceptaclesAvailableForCount()");
            return GetOpenReceptacleSelection(ref receptacleDetail, true);
        }
        
        protected virtual CommandResult GetAssignedRecpetacleSelection(ref CGwReceptacleDetail receptacleDetail)
        {
            return GetOpenReceptacleSelection(ref receptacleDetail, false);
        }

        /// <summary>
        /// Builds the detail from the template through the other overload, then adds the identity
        /// of an existing receptacle. The hierarchy structure comes from the workstation when the
        /// receptacle's location is LouLocation, and from the check session's revenue center
        /// parameters otherwise. If the template step fails, its result is returned and the out
        /// values stay as that overload left them.
        /// </summary>
        protected CommandResult PrepareNewReceptacleDetail(DbCmReceptacle receptacle, DbCmReceptacleTemplate receptacleTemplate, out CGwReceptacleDetail receptacleDetail, out CGwReceptacleDetail sourceReceptacleDetail, out List<ClassStartAmount> startAmounts)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.PrepareNewReceptacleDetail(DbCmReceptacle receptacle, DbCmReceptacleTemplate receptacleTemplate, out CGwReceptacleDetail receptacleDetail, out CGwReceptacleDetail sourceReceptacleDetail, out List<ClassStartAmount> startAmounts)");
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - receptacle: {0}; receptacleTemplate: {1}", receptacle, receptacleTemplate));
            CommandResult result = PrepareNewReceptacleDetail(receptacleTemplate, out receptacleDetail, out sourceReceptacleDetail, out startAmounts);
            if (result.IsFailed)
                { return result; }
            receptacleDetail.mHierStrucID   = receptacle.Location == CMLocationType.LouLocation ? mOP.UwsDef.HierStrucID : mOP.CheckSession.RvcParm.HierStrucID;
            receptacleDetail.mReceptacleID  = receptacle.CmReceptacleID.Value;
            return result;
        }

        /// <summary>
        /// Creates an open detail for this receptacle type on this workstation with a new GUID. It
        /// resolves the template's object numbers for the start amount source, the count sheet and
        /// the cash pull receptacle into IDs within the current workstation revenue center. A count
        /// sheet or cash pull receptacle that is not found just leaves its ID unset. A missing
        /// source is an error only for bags. The starting amounts are then gathered with validation
        /// on and reopen off.
        /// </summary>
        protected CommandResult PrepareNewReceptacleDetail(DbCmReceptacleTemplate template, out CGwReceptacleDetail receptacleDetail, out CGwReceptacleDetail sourceReceptacleDetail, out List<ClassStartAmount> startAmounts)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.PrepareNewReceptacleDetail(DbCmReceptacleTemplate template, out CGwReceptacleDetail receptacleDetail, out CGwReceptacleDetail sourceReceptacleDetail, out List<ClassStartAmount> startAmounts)");
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - template: {0}", template));
            receptacleDetail        = new CGwReceptacleDetail();
            sourceReceptacleDetail  = null;
            startAmounts            = new List<ClassStartAmount>();

            receptacleDetail.mGuid              = new Druid().ToString(); ;
            receptacleDetail.mReceptacleType    = (byte)mReceptacleType;
            receptacleDetail.mWorkstationID     = mOP.UwsDef.WorkstationID;
            receptacleDetail.mState             = (byte)CMReceptacleState.Open;

            // For a safe a missing source is allowed and simply leaves mSourceReceptacleID unset;
            // a bag cannot open without one.
            DbCmReceptacle cmStartAmtSourceReceptacle = mOP.DataStore.ReadCmReceptacleByNum(mOP.CurrentWsRvcId, template.StartAmtSourceReceptacleObjNum);
            if (cmStartAmtSourceReceptacle != null)
                receptacleDetail.mSourceReceptacleID = cmStartAmtSourceReceptacle.CmReceptacleID.Value;
            else if (mReceptacleType == CMReceptacleType.Bag)
                return new CommandResult(EErrorIds.BagStartingAmountSourceReceptacleNotFound);

            DbCountsheet cmCountSheet = mDS.ReadCountsheetByNum(mOP.CurrentWsRvcId, template.CmCountSheetObjNum);
            if (cmCountSheet != null)
                receptacleDetail.mCountSheetId = cmCountSheet.CmCountSheetID.Value;

            DbCmReceptacle cmCashPullReceptacle = mOP.DataStore.ReadCmReceptacleByNum(mOP.CurrentWsRvcId, template.DesignatedCashPullReceptObjNum);
            if (cmCashPullReceptacle != null)
                receptacleDetail.mCashPullReceptacleID = cmCashPullReceptacle.CmReceptacleID.Value;

            // The resolved source receptacle is passed along so that classes using the same source
            // number reuse it instead of reading it again.
            CommandResult result = GetClassStartingAmounts(template, cmStartAmtSourceReceptacle, true, false, null, out sourceReceptacleDetail, out startAmounts);
            if (result.IsFailed)
                return result;

            return CommandResult.Success;
        }

        /// <summary>
        /// Builds a map from class ID to cash pull threshold for the template and stores it in
        /// mOP.ReceptacleTemplateList under the template ID. The template-level threshold is filed
        /// under the primary cash class, and class-level thresholds are added on top of it.
        /// </summary>
        protected CommandResult GetClassThresholdLevels(DbCmReceptacleTemplate template)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.GetClassThresholdLevels()");
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - template: {0}", template));
            CommandResult                                                               result = CommandResult.Success;
            Dictionary<CmItemID, DbCmCashPullThreshold>                                 thresholdDictionary = new Dictionary<CmItemID, DbCmCashPullThreshold>();
            // A null entry is registered first and replaced only at the end, so a failed cash
            // class lookup returns with the null entry still in place.
            mOP.ReceptacleTemplateList.Add(template.CmReceptacleTemplateID,             null);

            DbCmItem                                                                    primaryCurrencyClass = null;
            result = ReceptacleHelper.GetCashCmClass(mOP, ref primaryCurrencyClass);
            if (result.IsFailed)
                return result;
            // With no primary cash class, the template-level threshold is not recorded at all.
            if (primaryCurrencyClass != null)
            {
                DbCmCashPullThreshold tmpThreshold = mOP.DataStore.ReadCmCashPullThresholdByNum(mOP.CurrentWsRvcId, template.CmCashPullThresholdObjNum); ;
                if (tmpThreshold != null)
                    thresholdDictionary.Add(primaryCurrencyClass.CmItemID, tmpThreshold);
            }
            foreach (DbCmTemplateClass templateClass in template.TemplateClasses)
            {
                DbCmItem currency = mOP.DataStore.ReadCmItemByNum(mOP.CurrentWsRvcId, templateClass.CmItemObjNum);
                // Only classes that are found and linked to a currency (CurrencyObjNum not 0) can
                // carry a threshold.
                if (currency == null || currency.CurrencyObjNum == 0)
                    continue;
                DbCmCashPullThreshold   cashPullThreshold = mOP.DataStore.ReadCmCashPullThresholdByNum(mOP.CurrentWsRvcId, templateClass.CmCashPullThresholdObjNum);
                DbCmItem                balancingClass = currency;
                if (balancingClass != null && cashPullThreshold != null)
                {
                    // A class-level threshold replaces an earlier entry for the same class.
                    // Example: a template threshold T0 on cash class 5 and a template class for
                    // class 5 with T1 give {5: T1}.
                    if (thresholdDictionary.ContainsKey(balancingClass.CmItemID))
                        thresholdDictionary[balancingClass.CmItemID] = cashPullThreshold;
                    else
                        thresholdDictionary.Add(balancingClass.CmItemID, cashPullThreshold);
                }
            }
            mOP.ReceptacleTemplateList[template.CmReceptacleTemplateID] = thresholdDictionary;
            return result;
        }

        /// <summary>
        /// Gathers the starting amount for each class and then resolves, validates or prompts for
        /// each one. On reopen, it reads the reopened detail's balances: the primary cash class is
        /// kept even at zero, and other classes are kept only when their start amount is positive.
        /// Otherwise, it takes the primary cash class with the template-level amount, unless the
        /// class is excluded, followed by each template class that can be read. The returned
        /// startAmounts has one entry per class.
        /// </summary>
        protected CommandResult GetClassStartingAmounts(DbCmReceptacleTemplate template, DbCmReceptacle sourceReceptacle, bool performValidation, bool reopenSession, CGwReceptacleDetail reopenReceptacleDetail, out CGwReceptacleDetail sourceReceptacleDetail, out List<ClassStartAmount> startAmounts)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.GetClassStartingAmounts()");
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - template: {0}; sourceReceptacle: {1}; performValidation: {2}; reopenSession: {3}; reopenReceptacleDetail: {4}", template, sourceReceptacle, performValidation, reopenSession, reopenReceptacleDetail));
            // This method leaves the out sourceReceptacleDetail null; each class's source detail
            // travels on its own ClassStartAmount as SourceReceptacleDetail.
            sourceReceptacleDetail          = null;
            startAmounts                    = new List<ClassStartAmount>();
            CommandResult                   result = CommandResult.Success;
            ClassStartAmount                tmpStartAmount;
            List<ClassStartAmount>          cmClassList = new List<ClassStartAmount>();
            DbCmItem                        primaryCurrencyClass = null;
            result = ReceptacleHelper.GetCashCmClass(mOP, ref primaryCurrencyClass);
            if (result.IsFailed)
                return result;
            if (reopenSession)
            {
                if (reopenReceptacleDetail != null && reopenReceptacleDetail.mReceptacleBalancesCount > 0)
                {
                    long primaryCurrrencyID = primaryCurrencyClass == null ? 0L : primaryCurrencyClass.CmItemID.Value;
                    foreach (CGwReceptacleDetailBalance balance in reopenReceptacleDetail.mReceptacleBalances)
                    {
                        // A balance is kept when its start amount is positive or when it belongs
                        // to the primary cash class, even at zero.
                        if (balance.mStartAmount > 0 || balance.mCmItemID == primaryCurrrencyID)
                        {
                            DbCmItem balancingClass;
                            if (balance.mCmItemID == primaryCurrrencyID)
                                balancingClass = primaryCurrencyClass;
                            else
                                balancingClass = mOP.DataStore.ReadCmItemByID(mOP.CurrentWsRvcId, new CmItemID(balance.mCmItemID));
                            // Balances whose class cannot be read are skipped, with no error.
                            if (balancingClass == null)
                                continue;

                            tmpStartAmount = new ClassStartAmount(balancingClass ,balance.mStartAmount, false);
                            tmpStartAmount.SourceReceptacleNum = 0;
                            // The caller's source receptacle applies by default only to the
                            // primary cash class, or to every class when this receptacle is a bag;
                            // other classes start at 0 until a template class overrides it.
                            if (balance.mCmItemID == primaryCurrrencyID || mReceptacleType == CMReceptacleType.Bag)
                            {
                                if (sourceReceptacle != null)
                                    tmpStartAmount.SourceReceptacleNum = sourceReceptacle.ObjectNumber;
                            }

                            // No need to check if SourceReceptacle is null in class template. It will determine if there is one and then later logic will use the value
                            foreach (DbCmTemplateClass templateClass in template.TemplateClasses)
                            {
                                if (templateClass.CmItemObjNum == tmpStartAmount.CmItem.ObjectNumber)
                                    tmpStartAmount.SourceReceptacleNum = templateClass.StartAmtSourceReceptacleObjNum;
                            }
                            // Replacing by class ID keeps the list at one entry per class even
                            // when balances repeat a class.
                            cmClassList = UpdateStartAmountsList(tmpStartAmount, cmClassList);
                        }
                    }
                }
            }
            else
            {
                if (primaryCurrencyClass != null)
                {
                    IEnumerable<DbCmTemplateClassExclusion> exclusions = null;
                    // The primary cash class is added only when no exclusion on the template names
                    // its object number.
                    exclusions = template.TemplateClassExclusions.Where(i => i.CmItemObjNum == primaryCurrencyClass.ObjectNumber);
                    if (exclusions == null || exclusions.Count() == 0)
                    {
                        // The primary cash class takes the template-level StartAmount and
                        // PromptForStartingAmount rather than a template class's values.
                        tmpStartAmount = new ClassStartAmount(primaryCurrencyClass, template.StartAmount, template.PromptForStartingAmount);
                        if (sourceReceptacle != null)
                            tmpStartAmount.SourceReceptacleNum = sourceReceptacle.ObjectNumber;
                        cmClassList = UpdateStartAmountsList(tmpStartAmount, cmClassList);
                    }
                }

                // Template classes are added after the primary class, so a template class for the
                // same item replaces it. Example: a template amount of 200 on the cash class plus
                // a template class for the cash class with 50 leaves one cash entry of 50.
                foreach (DbCmTemplateClass templateClass in template.TemplateClasses)
                {
                    DbCmItem tmpCmItem = mOP.DataStore.ReadCmItemByNum(mOP.CurrentWsRvcId, templateClass.CmItemObjNum);
                    if (tmpCmItem != null)
                    {
                        tmpStartAmount                          = new ClassStartAmount(tmpCmItem, templateClass.StartAmount, templateClass.PromptForStartingAmount);
                        tmpStartAmount.SourceReceptacleNum      = templateClass.StartAmtSourceReceptacleObjNum;
                        cmClassList                             = UpdateStartAmountsList(tmpStartAmount, cmClassList);
                    }
                }
            }
            // With no classes, the result is success and startAmounts is empty.
            if (cmClassList.Count() == 0)
                return result;

            foreach (ClassStartAmount classStartAmount in cmClassList)
            {
                CGwReceptacleDetail StartAmtSourceReceptacleDetail = null;
                // A fresh copy takes only the class, amount and prompt flag; the source receptacle
                // is resolved again below from SourceReceptacleNum.
                tmpStartAmount = new ClassStartAmount(classStartAmount.CmItem, classStartAmount.Amount, classStartAmount.PromptForStartingAmount);

                // When the class uses the caller's source receptacle, that object is reused and no
                // read is needed.
                if (sourceReceptacle != null && classStartAmount.SourceReceptacleNum == sourceReceptacle.ObjectNumber)
                    tmpStartAmount.SourceReceptacle = sourceReceptacle;

                if (tmpStartAmount.SourceReceptacle == null)
                    tmpStartAmount.SourceReceptacle = mOP.DataStore.ReadCmReceptacleByNum(mOP.CurrentWsRvcId, classStartAmount.SourceReceptacleNum);

                // Every class of a bag needs a readable source receptacle; the first class without
                // one fails the whole call.
                if (tmpStartAmount.SourceReceptacle == null && mReceptacleType == CMReceptacleType.Bag)
                    return new CommandResult(EErrorIds.BagStartingAmountSourceReceptacleNotFound);

                // With validation on and offline, a bag's amount is set to 0, and so is a safe's
                // amount when it has a source, because no transfer from the source can complete.
                // The flag records that the offline message should be shown.
                if (performValidation && mOP.OfflineState.IsOfflineState)
                {
                    if (mReceptacleType == CMReceptacleType.Bag || (mReceptacleType == CMReceptacleType.Safe && tmpStartAmount.SourceReceptacle != null))
                    {
                        tmpStartAmount.Amount = 0;
                        mDisplaySourceTransferNotCompletedOfflineMessage = true;
                    }
                }
                // Online, every class goes through prompting and validation. Offline, only a safe
                // class without a source does. Example: offline, a bag class configured at 100
                // skips this block and is added with 0.
                if ((mReceptacleType == CMReceptacleType.Safe && tmpStartAmount.SourceReceptacle == null) || !mOP.OfflineState.IsOfflineState)
                {
                    if (classStartAmount.CmItem != null)
                    {
                        // This call supplies a new ClassStartAmount that replaces tmpStartAmount,
                        // including its amount and source detail.
                        result = GetAndValidateClassStartingAmount(tmpStartAmount.CmItem, tmpStartAmount.PromptForStartingAmount, tmpStartAmount.Amount, tmpStartAmount.SourceReceptacle, performValidation, out StartAmtSourceReceptacleDetail, out tmpStartAmount);
                        if (result.IsFailed)
                            return result;
                    }
                }
                if (classStartAmount.CmItem != null)
                    startAmounts = UpdateStartAmountsList(tmpStartAmount, startAmounts);
            }
            return result;
        }

        /// <summary>
        /// Returns a new list without any entry for the given class ID, with the given entry
        /// appended, so the caller must use the returned list. The replaced class moves to the end.
        /// Example: [A, B] plus a new A gives [B, A'].
        /// </summary>
        protected List<ClassStartAmount> UpdateStartAmountsList(ClassStartAmount startAmount, List<ClassStartAmount> startAmountsList)
        {
            List<ClassStartAmount> modifiedList = startAmountsList.Where(i => i.CmItem.CmItemID != startAmount.CmItem.CmItemID).ToList();
            modifiedList.Add(startAmount);
            return modifiedList;
        }

        /// <summary>
        /// Takes the starting amount either from the user or from the configured value, then
        /// validates the source receptacle. The user is prompted only when both
        /// promptForStartingAmount and performValidation are true; in every other case the
        /// configured amount is used. Source validation runs only for a non-zero amount with a
        /// source receptacle and validation on.
        /// </summary>
        protected CommandResult GetAndValidateClassStartingAmount(DbCmItem startingAmountClass, bool promptForStartingAmount, decimal configuredStartAmount, DbCmReceptacle sourceReceptacle, bool performValidation, out CGwReceptacleDetail sourceReceptacleDetail, out ClassStartAmount startAmount)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.GetAndValidateClassStartingAmount()");
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - startingAmountClass: {0}; promptForStartingAmount: {1}; configuredStartAmount: {2}; sourceReceptacle: {3}; performValidation: {4}", startingAmountClass, promptForStartingAmount, configuredStartAmount, sourceReceptacle, performValidation));
            sourceReceptacleDetail              = null;
            startAmount                         = new ClassStartAmount(startingAmountClass);
            startAmount.PromptForStartingAmount = promptForStartingAmount;
            CommandResult   result              = CommandResult.Success;
            if (sourceReceptacle != null)
                startAmount.SourceReceptacle = sourceReceptacle;

            if (promptForStartingAmount && (performValidation))
            {
                // Entries are capped at 9999999.99; a larger value gives CashCountValueTooBig. The
                // result is written directly into startAmount.Amount.
                result = mOP.GetAmountFromUser(ETitlesIds.BCCountedValue, 9999999.99m, true, EErrorIds.CashCountValueTooBig, ref startAmount.Amount, startingAmountClass.Name.GetText(mOP.CurrentLangId), startingAmountClass);
                if (result.IsFailed)
                    return result;
            }
            else
                startAmount.Amount = configuredStartAmount;

            // A zero amount draws nothing from the source, so no source check or source detail is
            // needed.
            if (startAmount.Amount != 0 && sourceReceptacle != null)
            {
                if (performValidation)
                {
                    result = ReceptacleHelper.ValidateSourceReceptacle(mOP, sourceReceptacle, startAmount.Amount, OpParameters, startingAmountClass, out sourceReceptacleDetail);
                    if (result.IsFailed)
                        return result;
                }
                // Purposefully placed outside if(performValidation)
                if (sourceReceptacleDetail != null)
                    startAmount.SourceReceptacleDetail = sourceReceptacleDetail;
            }
            return result;
        }

		/// <summary>
		/// Closes a receptacle after a count. For each available class it works out the starting
		/// amount and the counted value. The starting amount, capped at the counted value, goes
		/// back to its source receptacle, and any surplus is routed by the closing template. All
		/// transfers are built before any of them is performed, so a failure while building returns
		/// before anything moves. Deposits run before returns to the source, and the receptacle is
		/// closed last.
		/// </summary>
		protected CommandResult CloseOnCount(DbCmReceptacleTemplate closingReceptacleTemplate, CGwReceptacleDetail closingReceptacleDetail, CountSheet counted)
		{
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.CloseOnCount()");
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - closingReceptacleTemplate: {0}; closingReceptacleDetail: {1}; counted: {2}", closingReceptacleTemplate, closingReceptacleDetail, counted));
            ITranslatableString                     receptacleName = ReceptacleHelper.GetReceptacleName(closingReceptacleDetail, mOP, false, false);
            List<TransferOnCloseInfo>               transferToSourceData = new List<TransferOnCloseInfo>();
            List<BaseTransferInfo>                  depositTransferData = new List<BaseTransferInfo>();
            List<ClassStartAmount>                  classStartAmounts = new List<ClassStartAmount>();
            List<CloseOnCountAmount>                cmClasses = new List<CloseOnCountAmount>();
            List<DbCmItem>                          cmClassList;
            DbCmReceptacleTemplate                  exitingReceptacleTemplate;

            CommandResult result = ReceptacleHelper.GetAvailableCmClasses(mOP, false, false, out cmClassList, closingReceptacleDetail, mNoneAvailableErrorId);
            if (result.IsFailed)
                return result;
            // Supplies the template the receptacle was opened with and the per-class starting
            // amounts with their sources, which are matched to the classes below.
            result = GetTemplateAndClassStartingAmounts(closingReceptacleDetail.mReceptacleID, out exitingReceptacleTemplate, out classStartAmounts);
            
            if (result.IsFailed)
                return result;
            foreach (DbCmItem item in cmClassList)
			{
                CloseOnCountAmount tmpAmount = new CloseOnCountAmount(item);
                foreach (ClassStartAmount startAmount in classStartAmounts)
                {
                    if (startAmount.CmItem.CmItemID == item.CmItemID)
                    {
                        tmpAmount.SourceReceptacle          = startAmount.SourceReceptacle;
                        tmpAmount.SourceReceptacleDetail    = startAmount.SourceReceptacleDetail;
                        tmpAmount.StartAmount               = startAmount.Amount;
                    }
                }

                // A starting amount in the closing receptacle's balances takes precedence over the
                // one derived from the template.
                if (closingReceptacleDetail.mReceptacleBalancesCount > 0)
                {
                    foreach (CGwReceptacleDetailBalance balance in closingReceptacleDetail.mReceptacleBalances)
                    {
                        if (balance.mCmItemID == item.CmItemID.Value)
                            tmpAmount.StartAmount = balance.mStartAmount;
                    }
                }
            
                // The counted value is the sum of all count sheet items for the class. Only when
                // the sheet has none does the receptacle's recorded balance serve as the count.
                if (counted.Items.Values.Cast<Item>().Where(i => i.ItemID == item.CmItemID).ToList().Any())
                    tmpAmount.CountedValue = counted.Items.Values.Cast<Item>().Where(i => i.ItemID == item.CmItemID).Sum(i => i.Counted);
                else if (closingReceptacleDetail.mReceptacleBalancesCount > 0)
                {
                    foreach (CGwReceptacleDetailBalance balance in closingReceptacleDetail.mReceptacleBalances)
                    {
                        if (balance.mCmItemID == item.CmItemID.Value)
                            tmpAmount.CountedValue = balance.mBalance;
                    }
                }

                // The source can get back no more than was counted. Example: start 100 and counted
                // 80 makes the start 80, so 80 is returned and there is no surplus.
                if (tmpAmount.CountedValue < tmpAmount.StartAmount)
                    tmpAmount.StartAmount = tmpAmount.CountedValue;

                cmClasses.Add(tmpAmount);
			}

			foreach (CloseOnCountAmount closingAmount in cmClasses)
			{
				// A return to the source is built only for a positive starting amount on a class
				// with a known source receptacle.
				if (closingAmount.StartAmount > 0)
				{
                    long cmStartingAmountReceptacleID = 0;
                    if (closingAmount.SourceReceptacle != null)
                        cmStartingAmountReceptacleID = closingAmount.SourceReceptacle.CmReceptacleID.Value;
                    if (cmStartingAmountReceptacleID != 0L)
					{
                        TransferOnCloseInfo tmpTransferData = null;
                        CGwReceptacleDetail StartAmtSourceReceptacleDetail = null;
                        result = GetTransferToSourceData(closingReceptacleDetail, closingAmount.CmItem, cmStartingAmountReceptacleID, ref tmpTransferData, ref StartAmtSourceReceptacleDetail, closingAmount.StartAmount);
                        if (result.IsFailed)
							return result;

						transferToSourceData.Add(tmpTransferData);
					}
				}

				// The surplus above the starting amount is routed. Example: start 100 and counted
				// 250 give a return of 100 and a deposit of 150.
				if (closingAmount.CountedValue - closingAmount.StartAmount > 0)
				{
                    CGwReceptacleDetail cmClassRoutingReceptacleDetail;
                    result = ReceptacleHelper.GetClassRoutingReceptacleDetailFromTemplate(mOP, closingReceptacleTemplate, closingAmount.CmItem, out cmClassRoutingReceptacleDetail);
                    if (result.IsFailed)
                        return result;
					BaseTransferInfo depositData;
					// A routing target gets a deposit; any other target gets a route-cash
					// transfer.
					if (cmClassRoutingReceptacleDetail.mReceptacleType == (byte)CMReceptacleType.Routing)
						depositData = new Elmetor.CashManagement.DepositInfo(mOP, closingReceptacleDetail, cmClassRoutingReceptacleDetail, closingAmount.CmItem);
					else
						depositData = new TransferInfo(mOP, closingReceptacleDetail, cmClassRoutingReceptacleDetail, closingAmount.CmItem, EActionIds.OpsRouteCash);
					depositData.Amount = closingAmount.CountedValue - closingAmount.StartAmount;
					if (cmClassRoutingReceptacleDetail.mReceptacleType == (byte)CMReceptacleType.Routing)
					{
                        // The routing receptacle's current balance for this class, or 0 when it
                        // holds none, is the base for the limit check.
                        decimal balanceAmount = 0;
                        if (cmClassRoutingReceptacleDetail.mReceptacleBalancesCount > 0)
                        {
                            foreach (CGwReceptacleDetailBalance balance in cmClassRoutingReceptacleDetail.mReceptacleBalances)
                            {
                                if (balance.mCmItemID == depositData.CashManagmentClass.CmItemID.Value)
                                    balanceAmount = balance.mBalance;
                            }
                        }

						DbCmReceptacleTemplate cmClassReceptacleTemplate;
                        result = ReceptacleHelper.GetTemplate(cmClassRoutingReceptacleDetail, mOP, mNoneAvailableErrorId, out cmClassReceptacleTemplate);
						if (result.IsFailed)
							return result;

                        // The projected balance (current balance plus surplus) is checked against
                        // the routing template's limits. Example: a balance of 400 and a surplus
                        // of 150 check 550.
                        result = CheckTemplateMinMax(cmClassRoutingReceptacleDetail.mReceptacleType, cmClassReceptacleTemplate, depositData.CashManagmentClass.CmItemID, balanceAmount + (closingAmount.CountedValue - closingAmount.StartAmount), EErrorIds.TransferExceedsSafeMax, EErrorIds.TransferExceedsSafeMin, depositData.TargetName);
						if (result.IsFailed)
							return result;
					}

					depositTransferData.Add(depositData);
				}
			}
            // Every performed transfer records a collected action naming the closing receptacle
            // and the target; a failure returns at once with the later transfers left undone.
            foreach (BaseTransferInfo transferInfo in depositTransferData)
            {
                result = ReceptacleHelper.PerformSourceTransferOnClose(transferInfo);
                if (result.IsFailed)
                    return result;
                mOP.LastAction = new Action(mOP.Text, EActionIds.OpsCashClosingReceptacleCollected, transferInfo.Amount, receptacleName, ReceptacleHelper.GetReceptacleName(transferInfo.TargetReceptacleDetail, mOP, false, false));
            }
            foreach (TransferOnCloseInfo transferInfo in transferToSourceData)
            {
                result = ReceptacleHelper.PerformSourceTransferOnClose(transferInfo);
                if (result.IsFailed)
                    return result;
                mOP.LastAction = new Action(mOP.Text, EActionIds.OpsCashClosingReceptacleCollected, transferInfo.Amount, receptacleName, ReceptacleHelper.GetReceptacleName(transferInfo.TargetReceptacleDetail, mOP, false, false));
            }

            // AfterCloseOnCount runs with 0 before the receptacle itself is closed through
            // ReceptacleHelper.
            result = AfterCloseOnCount(exitingReceptacleTemplate, closingReceptacleDetail, 0, receptacleName);
            result = ReceptacleHelper.CloseReceptacle(mOP, closingReceptacleDetail);
            if (result.IsFailed)
                return result;
            // The session-closed action is recorded only after the close succeeds.
            mOP.LastAction = new Action(mOP.Text, EActionIds.OpsSessionClosed, receptacleName);
            return CommandResult.Success;
		}

		/// <summary>
		/// Builds the transfer that returns sourceTransferAmount of one class from the closing
		/// receptacle to its starting amount source. The source is read by ID and validated; a
		/// source that cannot be read gives BagStartingAmountSourceReceptacleNotFound whatever the
		/// receptacle type, and a validation that yields no detail gives ReceptaclesNotAvailable.
		/// With an ID of 0 it returns success and leaves transferInfo as passed in.
		/// </summary>
		private CommandResult GetTransferToSourceData(CGwReceptacleDetail closingReceptacleDetail, DbCmItem balancingClass, long sourceReceptacleID, ref TransferOnCloseInfo transferInfo, ref CGwReceptacleDetail startingAmountSourceReceptacleDetail, decimal sourceTransferAmount)
		{
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.GetTransferToSourceData()");
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - closingReceptacleDetail: {0}; balancingClass: {1}; sourceReceptacleID: {2}; sourceTransferAmount: {3}", closingReceptacleDetail, balancingClass, sourceReceptacleID, sourceTransferAmount));
            if (sourceReceptacleID != 0L)
            {
                DbCmReceptacle cmStartingAmountReceptacle = mOP.DataStore.ReadCmReceptacleByID(mOP.CurrentWsRvcId, new CmReceptacleID(sourceReceptacleID));
                if (cmStartingAmountReceptacle == null)
                    return new CommandResult(EErrorIds.BagStartingAmountSourceReceptacleNotFound);

                // The source is validated with an amount of 0; the actual sourceTransferAmount is
                // set on the transfer only after validation.
                CommandResult result = ReceptacleHelper.ValidateSourceReceptacle(mOP, cmStartingAmountReceptacle, 0, OpParameters, balancingClass, out startingAmountSourceReceptacleDetail);
                if (result.IsFailed)
                    return result;

                if (startingAmountSourceReceptacleDetail == null)
                    return new CommandResult(EErrorIds.ReceptaclesNotAvailable);

                transferInfo         = new TransferOnCloseInfo(mOP, closingReceptacleDetail, startingAmountSourceReceptacleDetail, balancingClass, EActionIds.OpsRouteCash);
                transferInfo.Amount  = sourceTransferAmount;
            }
            return CommandResult.Success;
		}
        #endregion Protected functions
    }
}
