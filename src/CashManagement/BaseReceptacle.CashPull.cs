/*
 * Implements the manual and threshold-driven cash pull workflows for a receptacle, plus changing
 * the count sheet of an open receptacle session. CashPull picks a receptacle and class, then hands
 * off to ReceptacleCashPull. ReceptacleCashPull resolves the destination receptacle, prompts for
 * the amount and reference, saves the transfer, prints chits, opens the drawer and journals the
 * pull. CheckCashPullThresholdLevels compares per-class cash pull balances with template threshold
 * levels and either forces a pull at the top level or offers one at lower levels, through
 * PerformCashPull. The fields mLastPulledReceptacle and mLastCashPullAmount are shared between
 * ReceptacleCashPull and the threshold loop. The employee's per-template record of notified levels
 * decides whether a lower level prompts again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Elmetor.Ops;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.Ops.CommandHandlers.CashManagementHandlers.Utils;
using Elmetor.Ops.Hardware;
using Elmetor.PosCore.Text;
using Elmetor.CashManagement;
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Printing;


namespace Elmetor.Ops.CashManagement
{
    internal abstract partial class BaseReceptacle
    {
        /// <summary>
        /// Hook run after a receptacle is closed on count; derived receptacle types can override
        /// it. This base version only logs its inputs and always reports success.
        /// </summary>
        protected virtual CommandResult AfterCloseOnCount(DbCmReceptacleTemplate template, CGwReceptacleDetail targetReceptacleDetail, decimal countedBalance, ITranslatableString closeReceptacleName)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.AfterCloseOnCount()");
            CMLogger.UltimateDebugLog(() => $"Parameters - template: {template}; targetReceptacleDetail: {targetReceptacleDetail}; countedBalance: {countedBalance}; closeReceptacleName: {closeReceptacleName}");

            return CommandResult.Success;
        }

        /// <summary>
        /// Moves an open receptacle session onto a count sheet the user picks. The new ID is
        /// written onto the session detail before ReceptacleHelper.AdjustCountSheet runs, and the
        /// previous ID is kept for the journal entry.
        /// </summary>
        internal virtual CommandResult AdjustCountSheet()
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.AdjustCountSheet()");

            // Stops at once if local requests for this receptacle type are still waiting to be
            // processed.
            var result = ReceptacleHelper.CheckLocalMRequestsProcessed(mOP, mReceptacleType);
            if (result.IsFailed)
                return result;

            #region Get Receptacle Session

            CMLogger.GeneralLog(() => "Getting and selecting receptacle session");

            CGwReceptacleDetail targetReceptacleDetail = null;
            // false is passed here, while CashPull passes true for the same flag.
            result = GetOpenReceptacleSelection(ref targetReceptacleDetail, false);
            if (result.IsFailed)
                return result;

            var closeReceptacleName = ReceptacleHelper.GetReceptacleName(targetReceptacleDetail, mOP);
            #endregion

            #region Validate Receptacle Session

            CMLogger.GeneralLog(() => "Validating receptacle session state");

            // A session in PendingCountWork state only triggers a message here.
            if (targetReceptacleDetail.mState == EReceptacleState.PendingCountWork)
                mOP.ShowMessage(EErrorIds.ReceptacleCloseBlocked, closeReceptacleName);

            #endregion

            #region Get New Count Sheet

            CMLogger.GeneralLog(() => "Get user to select new count sheet and confirm selection");

            DbCountsheet dbCountSheet = null;
            // On success, dbCountSheet holds the user's choice; a failed or backed-out selection
            // returns its own result.
            result = CashManagementUIHelper.GetCountSheetFromSelection(mOP, ETitlesIds.CmCountsheet, out dbCountSheet);
            if (result.IsFailed)
                return result;

            // Declining the confirmation returns Cancelled, before anything on the session has
            // changed.
            if (!mOP.AskQuestion(EConfirmIds.CountSheetChange, dbCountSheet.Name))
                return CommandResult.Cancelled;
            #endregion

            #region Adjust Count Sheet

            // The previous ID is saved before it is overwritten, because the journal entry below
            // records both the old and the new count sheet.
            var previousCountSheetId = targetReceptacleDetail.mCountSheetId;
            targetReceptacleDetail.mCountSheetId = dbCountSheet.CmCountSheetID; // applying count sheet change //

            // The helper receives the count sheet name in the default language. It works from the
            // detail whose mCountSheetId was just replaced.
            result = ReceptacleHelper.AdjustCountSheet(mOP, targetReceptacleDetail, dbCountSheet.Name.GetString(mOP.TransactionState.Languages.DefaultLangID));
            if (result.IsFailed)
                return result;

            CMLogger.GeneralLog(() => $"Count Sheet Changed - Count Sheet ID: {targetReceptacleDetail.mCountSheetId} | Guid: {targetReceptacleDetail.mGuid}");

            #endregion

            #region Update Till and Drawer

            // Till assignment and drawer lookup take place only after the count sheet change has
            // succeeded.
            ReceptacleHelper.AssignEmployeeToTillIfNotAlreadyAssigned(mOP, targetReceptacleDetail);

            var drawerNumber = ReceptacleHelper.GetDrawerNumber(mOP, targetReceptacleDetail.mGuid);

            #endregion

            mOP.Journal.LogICMAdjustCountSheet(closeReceptacleName, previousCountSheetId, targetReceptacleDetail.mCountSheetId, drawerNumber, targetReceptacleDetail.mSessionID);

            // The action recorded for display carries the new count sheet's name.
            mOP.LastAction = new State.Action(mOP.Text, EActionIds.CountSheetAdjusted, dbCountSheet.Name);

            return result;
        }

        /// <summary>
        /// Manual cash pull entry point: the user chooses an open receptacle, then a class filtered
        /// to what that receptacle holds. The expected pull amount comes from the matching balance.
        /// </summary>
        internal CommandResult CashPull()
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.CashPull()");

            var result = ReceptacleHelper.CheckLocalMRequestsProcessed(mOP, mReceptacleType);
            if (result.IsFailed)
                return result;

            #region Receptacle Select

            CMLogger.GeneralLog(() => "Get receptacle session");

            CGwReceptacleDetail receptacleDetail = null;
            // true is passed here, while AdjustCountSheet passes false for the same flag.
            result = GetOpenReceptacleSelection(ref receptacleDetail, true);
            if (result.IsFailed)
                return result;

            #endregion Receptacle Select

            #region Class Selection

            CMLogger.GeneralLog(() => "Get class to perform cash pull against");

            DbCmItem cmItem = null;
            // FilterOnSourceContents limits the class choice to classes present in the selected
            // receptacle.
            var classSelectionParameters = new ClassSelectionParameters
            {
                SourceReceptacle = receptacleDetail,
                FilterOnSourceContents = true,
            };
            result = GetCmClassToUse(out cmItem, true, false, classSelectionParameters);
            if (result.IsFailed)
                return result;

            // mCashPullAmount is overwritten only when a balance for the chosen class exists;
            // otherwise it keeps whatever value the detail already had. The amount then goes to
            // ReceptacleCashPull with a zero threshold, which is the manual mode with no minimum
            // pull.
            if (receptacleDetail.mReceptacleBalancesCount > 0)
            {
                var balances = receptacleDetail.mReceptacleBalances;

                foreach (var balance in balances)
                {
                    if (balance.mCmItemID == cmItem.CmItemID)
                    {
                        receptacleDetail.mCashPullAmount = balance.mCashPullAmount;
                        break;
                    }
                }
            }
            #endregion

            // Perform the cash pull //

            return ReceptacleCashPull(receptacleDetail, decimal.Zero, receptacleDetail.mCashPullAmount, cmItem);
        }

        /// <summary>
        /// Runs one cash pull from selectedReceptacle. highestThresholdAmount switches the mode:
        /// zero means manual, where a failed entry or reference prompt returns at once. A positive
        /// value means a threshold-forced pull, where the user is asked again until the amount left
        /// is below that threshold. receptacleCashPullAmount is both the amount offered to the user
        /// and the base for that check. On success it updates selectedReceptacle.mCashPullAmount
        /// and the shared last-pull fields.
        /// </summary>
        internal CommandResult ReceptacleCashPull(CGwReceptacleDetail selectedReceptacle, decimal highestThresholdAmount, decimal receptacleCashPullAmount, DbCmItem cmItem)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.ReceptacleCashPull()");
            CMLogger.UltimateDebugLog(() => $"Parameters - selectedReceptacle: {selectedReceptacle}; highestThresholdAmount: {highestThresholdAmount}; receptacleCashPullAmount: {receptacleCashPullAmount}; cmItem: {cmItem}");

            #region Variables

            var result = CommandResult.Success;

            // Currency for reference //

            var cashClass = new DbCmItem();
            var designatedReceptacleObjectNumber = 0;

            #endregion Variables

            #region Handle Parameter Defaults

            // The cash class is always loaded, because it is both the default class and the key
            // for choosing the template's general cash pull destination.
            result = ReceptacleHelper.GetCashCmClass(mOP, ref cashClass);
            if (result.IsFailed)
                return result;

            // A null class means the pull is for cash.
            if (cmItem == null)
                cmItem = cashClass;

            #endregion

            var receptacleName = ReceptacleHelper.GetReceptacleName(selectedReceptacle, mOP);

            var cashPullReceptacleDetail = new CGwReceptacleDetail();

            #region Cash Pull Destination

            CMLogger.GeneralLog(() => "Get and validate cash pull destination");

            Elmetor.PosCore.DataStore.DbRecords.DbCmReceptacleTemplate usedCmTemplate = null;
            DbCmReceptacle cashPullReceptacle = null;
            result = ReceptacleHelper.GetTemplate(selectedReceptacle, mOP, mNoneAvailableErrorId, out usedCmTemplate);
            if (result.IsFailed)
                return result;

            // For the cash class, the template's own designated receptacle is used first. A
            // template class entry matching the item's object number replaces it. The loop does
            // not break, so if several entries match, the last one wins.
            if (usedCmTemplate != null)
            {
                if (cmItem.CmItemID == cashClass.CmItemID)
                {
                    designatedReceptacleObjectNumber = usedCmTemplate.DesignatedCashPullReceptObjNum;
                }

                foreach (var templateClass in usedCmTemplate.TemplateClasses)
                {
                    if (templateClass.CmItemObjNum == cmItem.ObjectNumber)
                    {
                        designatedReceptacleObjectNumber = templateClass.DesignatedCashPullReceptObjNum;
                    }
                }
            }

            // Object number 0 means no designated destination. A number that does not resolve to a
            // receptacle leaves mCashPullReceptacleID as it was.
            if (designatedReceptacleObjectNumber != 0)
            {
                cashPullReceptacle = mOP.DataStore.ReadCmReceptacleByNum((int)mOP.CurrentWsRvcId, designatedReceptacleObjectNumber);
                if (cashPullReceptacle != null)
                {
                    selectedReceptacle.mCashPullReceptacleID = cashPullReceptacle.CmReceptacleID;
                }
            }

            // A nonzero mCashPullReceptacleID may have been set just above or may already have
            // been on the detail. Either way, the pull then goes to another receptacle, which
            // needs a validated, open destination session.
            if (selectedReceptacle.mCashPullReceptacleID != 0)
            {
                // A pull into a designated receptacle is refused while the workstation is offline.
                if (mOP.OfflineState.IsOfflineState)
                {
                    return new CommandResult(EErrorIds.ReceptacleDesignatedCantPerformCPOffline);
                }
                if (cashPullReceptacle == null)
                {
                    // This runs only when the ID was already on the detail, so the receptacle
                    // still has to be loaded by ID.
                    cashPullReceptacle = mOP.DataStore.ReadCmReceptacleByID((int)mOP.CurrentWsRvcId, new CmReceptacleID(selectedReceptacle.mCashPullReceptacleID));
                }
                if (cashPullReceptacle == null)
                {
                    return new CommandResult(EErrorIds.NoReceptacleFound);
                }
                // The destination is validated with a zero amount; its open session detail is
                // returned in cashPullReceptacleDetail.
                result = ReceptacleHelper.ValidateSourceReceptacle(mOP, cashPullReceptacle, decimal.Zero, this.OpParameters, null, out cashPullReceptacleDetail);
                if (result.IsFailed)
                    return result;

                // A detail without a GUID means there is no open session to receive the money.
                // With no destination at all, cashPullReceptacleDetail stays the empty detail
                // created above.
                if (cashPullReceptacleDetail == null || string.IsNullOrEmpty(cashPullReceptacleDetail.mGuid))
                {
                    return new CommandResult(EErrorIds.NoCashPullDest);
                }
            }
            #endregion

            #region Cash Pull Amount

            CMLogger.GeneralLog(() => "Get cash pull amount from user");

            var cashPullAmount = default(decimal);
            // The offered default amount is fixed at the caller's value, even when the loop
            // prompts several times.
            var originalCashPullAmount = receptacleCashPullAmount;
            var isAbortConditionMet = false;
            var fractionalDigitsResult = CommandResult.Success;

            var referenceJournalString = string.Empty;
            bool referenceNeedsApproval;

            // The loop repeats until a nonzero amount is accepted. In threshold mode, a cancelled
            // amount prompt does not leave the loop, so the forced pull keeps prompting. In manual
            // mode, entering zero also prompts again.
            do
            {
                // ReceptacleExceedsExpected is passed as the error for amounts the prompt rejects
                // against the default. The class name labels the prompt.
                result = mOP.GetAmountFromUser(ETitlesIds.ReceptacleCashPullMenu, originalCashPullAmount, false, EErrorIds.ReceptacleExceedsExpected, ref cashPullAmount, cmItem.GetName().ToString(), cmItem);
                if (result.IsFailed)
                {
                    fractionalDigitsResult = result;
                    isAbortConditionMet = true;
                }

                // based on type of operation
                if (highestThresholdAmount > decimal.Zero)
                {
                    // Threshold mode requires the amount left after the pull to be below the
                    // threshold. Example: expected 1500, threshold 1000. Entering 400 leaves 1100,
                    // which is at least 1000, so the amount resets to 0 and the prompt repeats.
                    // Entering 600 leaves 900 and is accepted.
                    if (receptacleCashPullAmount - cashPullAmount >= highestThresholdAmount)
                    {
                        cashPullAmount = decimal.Zero;
                    }
                }
                else
                {
                    // Manual mode hands back the failed prompt result, such as a cancel,
                    // unchanged.
                    if (isAbortConditionMet)
                        return fractionalDigitsResult;
                }

                // A reference is asked for only when a positive amount was accepted. It is
                // optional unless RequireReferenceForCashPull is set.
                if (cashPullAmount > decimal.Zero)
                {
                    result = GetReferenceEntry(ETitlesIds.ReceptacleCashPullMenu, EPromptsIds.RefVoucherLabel, CMExtensibleReferenceType.None, out referenceJournalString, !mOP.TransactionState.RvcParm.CmParameter.RequireReferenceForCashPull, out referenceNeedsApproval);
                    if (result.IsFailed)
                    {
                        // In threshold mode, a failed reference entry clears the amount so the
                        // loop asks for the amount again. Manual mode returns the failure.
                        if (highestThresholdAmount > decimal.Zero)
                        {
                            cashPullAmount = default(decimal);
                        }
                        else
                        {
                            return result;
                        }
                    }
                }
            }
            while (cashPullAmount == decimal.Zero);

            // The expected pull amount on the source detail is reduced by what was actually
            // pulled.
            selectedReceptacle.mCashPullAmount -= cashPullAmount;

            // CheckCashPullThresholdLevels reads these two fields after PerformCashPull to work
            // out how much of the class balance has been removed.
            mLastPulledReceptacle = selectedReceptacle;
            mLastCashPullAmount = cashPullAmount;
            #endregion

            // Perform cash pull transfer against the database //
            CMLogger.GeneralLog(() => $"Perform cash pull against the database");

            // The transfer goes from selectedReceptacle to cashPullReceptacleDetail, which is the
            // empty detail when no designated destination applies. It is saved with the reference
            // text entered above.
            var cashPullTransferInfo = new CashPullTransferInfo(mOP, selectedReceptacle, cashPullReceptacleDetail, cmItem, EActionIds.CashPull);
            cashPullTransferInfo.Reference = referenceJournalString;
            result = ReceptacleHelper.SaveTransferInDatabase(cashPullTransferInfo, cashPullAmount);
            if (result.IsFailed)
                return result;

            #region Open Till/Drawer, Print Receipt

            var drawerNumber = ReceptacleHelper.GetDrawerNumber(mOP, selectedReceptacle.mGuid);

            // The receptacle's cash pull threshold record sets how many chits are printed.
            var cashPullThreshold = DbUdpates.GetCashPullThreshold(selectedReceptacle.mReceptacleID, mOP);

            var chitData = new CashPullChitData
            {
                Amount = cashPullAmount,
                Employee = mOP.TransactionState.EmployeeSession.Employee,
                ReceptacleName = receptacleName,
                SessionId = selectedReceptacle.mSessionID,
                CashDrawerNumber = drawerNumber,
                ServiceHostName = mOP.UwsDef.ServiceHostName,
                Reference = referenceJournalString,
                ClassName = cashPullTransferInfo.CashManagmentClass.Name,
            };

            ReceptacleHelper.GetCurrencyDetailsFromClass(mOP, cashPullTransferInfo.CashManagmentClass,
                                                            out chitData.CurrencyDecimalPlaces,
                                                            out chitData.CurrencySymbol,
                                                            out chitData.CurrencyTrailingSymbol,
                                                            out chitData.CurrencyUseThousandsChar);

            // With no threshold record, one chit is printed; otherwise ChitQuantity is used, so a
            // quantity of 0 prints none.
            chitData.ChitCount = cashPullThreshold == null ? 1 : cashPullThreshold.ChitQuantity;

            // Each chit carries its own sequence number. With a ChitCount of 2, chits 1 and 2 are
            // printed with the same data.
            for (int i = 1; i <= chitData.ChitCount; ++i)
            {
                chitData.CurrentChitNumber = i;
                CashPullChitPrinting.Print(mOP.CheckSession, chitData);
            }

            ReceptacleHelper.AssignEmployeeToTillIfNotAlreadyAssigned(mOP, selectedReceptacle);

            // Drawer number 0 means no drawer is linked to the session, so no drawer is opened.
            if (drawerNumber != 0)
            {
                Elmetor.Ops.Hardware.CashDrawers.OpenCashDrawer(mOP, drawerNumber);
            }
            #endregion

            CMLogger.LightLog(() => $"Cash Pull Completed - GUID: {selectedReceptacle.mGuid}; Amount: {cashPullAmount}");

            // The journal entry uses the decimal places of the class actually transferred, which
            // can differ from the cash class.
            mOP.Journal.LogICMCashPull(receptacleName, chitData.ClassName.ToString(), cashPullAmount, drawerNumber, 
                selectedReceptacle.mSessionID, 
                ReceptacleHelper.GetClassDecimalPlaces(mOP, cashPullTransferInfo.CashManagmentClass.CmItemID));

            mOP.LastAction = new State.Action(mOP.Text, EActionIds.CashPull);

            return result;
        }

        /// <summary>
        /// Compares each class's cash pull balance with the threshold levels of its receptacle
        /// template. Reaching the last (top) level forces a pull until the balance is no longer
        /// above it. When checkAllThresholdLevels is set, lower levels offer an optional pull.
        /// paidInAmount, paidInClassId and prePaidInCashPullAmount narrow and adjust the check
        /// after a paid-in. Returns the first failed pull result, or success.
        /// </summary>
        internal CommandResult CheckCashPullThresholdLevels(IList<CGwReceptacleDetail> receptacleDetailsList, bool checkAllThresholdLevels, decimal paidInAmount, long paidInClassId, decimal prePaidInCashPullAmount)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.CheckCashPullThresholdLevels()");
            CMLogger.UltimateDebugLog(() => $"Parameters - receptacleDetailsList: {receptacleDetailsList}; checkAllThresholdLevels: {checkAllThresholdLevels}; paidInAmount: {paidInAmount}; paidInClassId: {paidInClassId}; prePaidInCashPullAmount: {prePaidInCashPullAmount}");

            decimal classCashPullAmount = decimal.Zero;
            decimal lastNotifiedLevelAmount = decimal.Zero;

            // A warning frequency ID of 0 turns threshold checking off entirely, before the
            // receptacle list is even checked.
            if (mOP.TransactionState.RvcParm.CmParameter.CashPullWarningFrequencyID == 0)
                return CommandResult.Success;

            // An empty or null list counts as a missing receptacle only when checking is enabled.
            if (receptacleDetailsList == null || receptacleDetailsList.Count == 0)
            {
                return new CommandResult(EErrorIds.ReceptacleNotFound);
            }

            var receptacleDetail = receptacleDetailsList.First();
            List<CashPullBalance> cashPullBalances = new List<CashPullBalance>();
            // Cash pull balances are loaded for all receptacles; the first detail in the list
            // decides which ones are used.
            ReceptacleHelper.GetCashPullBalances(mOP, cashPullBalances);


            // When notification is tied to transaction close, or the receptacle is a register
            // bank, only the balances of that first receptacle are kept. Otherwise the balances of
            // every receptacle of the same type are checked.
            if (mOP.CheckSession.RvcParm.CmParameter.CashPullNotificationAtTransactionClose || receptacleDetail.mReceptacleType == (int)AmountLocationType.RegisterBanks)
            {
                receptacleDetail = receptacleDetailsList.FirstOrDefault();
                List<CashPullBalance> balances = new List<CashPullBalance>();
                foreach (var balance in cashPullBalances)
                {
                    if (balance.ReceptacleID == receptacleDetail.mReceptacleID)
                    {
                        balances.Add(balance);
                    }
                }
                cashPullBalances = balances;
            }

            DbCmReceptacleTemplate template = null;

            // Balances of other receptacle types are skipped.
            foreach (var cashPull in cashPullBalances)
            {
                if (cashPull.ReceptacleType == receptacleDetail.mReceptacleType)
                {
                    // Bank receptacles use the server bank template. Other types use the template
                    // of the balance's own receptacle, whose session detail then replaces
                    // receptacleDetail.
                    if(receptacleDetail.mReceptacleType == (int)Elmetor.CashManagement.CMReceptacleType.Bank)
                    {
                        template = ReceptacleHelper.GetServerBankTemplate(mOP);
                    }
                    else
                    {
                        // Replacing receptacleDetail also changes the type compared with later
                        // balances in this loop.
                        var receptacle = mOP.DataStore.ReadCmReceptacleByID((int)mOP.CurrentWsRvcId, new CmReceptacleID(cashPull.ReceptacleID));
                        if (receptacle != null)
                        {
                            template = mOP.DataStore.ReadCmReceptacleTemplateByNum((int)mOP.CurrentWsRvcId, receptacle.CmReceptacleTemplateObjNum);
                            var result = ReceptacleHelper.GetSourceReceptacleDetail(mOP, receptacle.CmReceptacleID, this.OpParameters, out receptacleDetail);
                            if (result.IsFailed)
                                return result;
                        }
                        else
                        {
                            // An unknown receptacle ends the whole check with success, skipping
                            // any remaining balances.
                            return CommandResult.Success;
                        }
                    
                    }

                    // A template update flag drops every cached set of threshold levels, so they
                    // are rebuilt from the current templates.
                    if (mOP.OpsContext.CMReceptacleTemplateUpdated)
                    {
                        mOP.ReceptacleTemplateList.Clear();
                        mOP.OpsContext.CMReceptacleTemplateUpdated = false;
                    }

                    // GetClassThresholdLevels loads the missing template into the cache; its
                    // result is not checked. The indexer below relies on the entry being present
                    // after that call.
                    if (mOP.ReceptacleTemplateList.ContainsKey(template.CmReceptacleTemplateID) == false)
                    {
                        var result = GetClassThresholdLevels(template);
                    }

                    var thresholdValues = mOP.ReceptacleTemplateList[template.CmReceptacleTemplateID];

                    var employee = mOP.TransactionState.EmployeeSession.Employee;

                    // The employee's map holds the last level notified per class for this
                    // template. A template without an entry gets a fresh map, which is stored on
                    // the employee only once UpdateEmployeeCashPullThresholdValue writes to it.
                    Dictionary<CmItemID, decimal> currentTemplateCashPullThresholdValues = null;

                    if (employee.CurrentCashPullThresholdValues.ContainsKey(template.CmReceptacleTemplateID))
                        currentTemplateCashPullThresholdValues = employee.CurrentCashPullThresholdValues[template.CmReceptacleTemplateID];
                    else
                        currentTemplateCashPullThresholdValues = new Dictionary<CmItemID, decimal>();

                    // Classes without threshold levels in the template are ignored.
                    foreach (var classCashPullAmonut in cashPull.ClassCashPulls)
                    {
                        var CmItemId = new CmItemID(classCashPullAmonut.ClassID);

                        if (thresholdValues.ContainsKey(CmItemId))
                        {
                            classCashPullAmount = classCashPullAmonut.CashPullAmount;

                            // After a paid-in, only the paid-in class is checked. Its balance is
                            // raised by the paid-in amount when it falls short of the pre-paid-in
                            // amount plus the paid-in. Example: pre-paid-in 100, paid-in 50,
                            // balance 100 becomes 150, but a balance of 150 stays 150.
                            if (paidInAmount != decimal.Zero)
                            {
                                if (classCashPullAmonut.ClassID != paidInClassId)
                                {
                                    continue;
                                }
                                //Adjust cashpull amount if the Cashpull amount in the receptacle is less than cashpullamount before paid in tran and current paidin amount
                                //This is mainly requied if collected tender is different from paid in cash pull classes
                                if (classCashPullAmount < prePaidInCashPullAmount + paidInAmount)
                                {
                                    classCashPullAmount += paidInAmount;
                                }
                            }
                            //PrintOnTransactionClose functionality
                            else if (mOP.CheckSession.RvcParm.CmParameter.CashPullNotificationAtTransactionClose)
                            {
                                // At transaction close, the balance is built from two parts. The
                                // first is the amount this receptacle session had for the class at
                                // the previous transaction, matched by GUID.
                                var previousTranCashPullAmount = default(decimal);
                                //Get cash pull amount from previous transaction
                                foreach (var precCashPull in mOP.CheckSession.ReceptacleCashPullDetail)
                                {
                                    if (precCashPull.Guid == receptacleDetail.mGuid)
                                    {
                                        foreach (var classPrevCashPullAmonut in precCashPull.ClassCashPulls)
                                        {
                                            if (classPrevCashPullAmonut.ClassID == classCashPullAmonut.ClassID)
                                            {
                                                previousTranCashPullAmount = classPrevCashPullAmonut.CashPullAmount;
                                                break;
                                            }
                                        }
                                        break;
                                    }
                                }
                                //Get cash pull media amount from current round
                                var currentTranCashPullAmount = default(decimal);
                                // The second part adds the current round's tender media for this
                                // class that affect cash management and count toward the cash pull
                                // accumulator.
                                foreach (var tenderMediaItem in mOP.CheckSession.GuestCheck.Detail.GetCurrentRoundTenderMediaList())
                                {
                                    if (tenderMediaItem.CmItemId == CmItemId && tenderMediaItem.AffectsCashManagement && tenderMediaItem.AddToCashPullAccumulator)
                                    {
                                        currentTranCashPullAmount += tenderMediaItem.CurrencyAmount;
                                    }
                                }
                                //Adjust cash pull amount
                                if (currentTranCashPullAmount != decimal.Zero)
                                {
                                    //No cash pull activity was performed after transaction start
                                    if (classCashPullAmount == previousTranCashPullAmount)
                                    {
                                        // If the balance has not moved since the previous
                                        // transaction, the current round's tenders are added.
                                        // Example: previous 200, current round 50, balance 200
                                        // becomes 250, and the next test then finds it equal and
                                        // adds nothing more.
                                        classCashPullAmount = previousTranCashPullAmount + currentTranCashPullAmount;
                                    }
                                    //There is also cash pull activity was performed after transaction start
                                    if (classCashPullAmount != previousTranCashPullAmount + currentTranCashPullAmount)
                                    {
                                        // If the balance moved for another reason, the current
                                        // round is added on top of it. Example: previous 200,
                                        // current 50, balance 260 does not equal 250, so it
                                        // becomes 310.
                                        classCashPullAmount += currentTranCashPullAmount;
                                    }
                                }
                            }

                            // Only the threshold entry whose class ID matches this balance's class
                            // is used.
                            foreach (var threshold in thresholdValues)
                            {

                                if (threshold.Key.Value == classCashPullAmonut.ClassID)
                                {
                                    var cashPullThreshold = threshold.Value;
                                    
                                    if (cashPullThreshold != null && cashPullThreshold.ThresholdLevels != null && cashPullThreshold.ThresholdLevels.Count != 0)
                                    {
                                        // The last entry in ThresholdLevels is taken as the top
                                        // level; the loop further down walks the others from the
                                        // second-to-last back to the first.
                                        var thresholdLevel = cashPullThreshold.ThresholdLevels[cashPullThreshold.ThresholdLevels.Count - 1];

                                        var cmItem = mOP.DataStore.ReadCmItemByID((int)mOP.CurrentWsRvcId, threshold.Key);

                                        // A class with no recorded notification starts at 0, so
                                        // any lower level it has reached will prompt.
                                        if (currentTemplateCashPullThresholdValues.ContainsKey(CmItemId))
                                        {
                                            lastNotifiedLevelAmount = currentTemplateCashPullThresholdValues[CmItemId];
                                        }
                                        else
                                        {
                                            lastNotifiedLevelAmount = 0;
                                        }

                                        // At or above the top level the pull cannot be refused.
                                        // Each round notifies, shows a message, clears the
                                        // notified level and runs a forced pull whose threshold is
                                        // the top level's amount.
                                        if (thresholdLevel.Amount <= classCashPullAmount)
                                        {
                                            while (thresholdLevel.Amount <= classCashPullAmount)
                                            {
                                                // The shared last-pull fields are cleared first, so
                                                // a cancelled or failed round cannot deduct an
                                                // amount from an earlier pull.
                                                mLastCashPullAmount = 0;
                                                mLastPulledReceptacle = null;

                                                var receptacleName = ReceptacleHelper.GetReceptacleName(receptacleDetail, mOP);

                                                //Don't need approval for cash pull 
                                                ReceptacleHelper.SaveCashPullNotification(mOP, decimal.Zero, CMTransactionType.AutoCashPullThreshold, thresholdLevel.Name.ToString(), cmItem, receptacleDetail, 0);
                                                mOP.ShowMessage(EErrorIds.CashPullThreshold, thresholdLevel.Name, receptacleName);

                                                //Update the threshold value if it doesn't co-incide with the current lastNotified balance value
                                                //Both of them are not same if it's first time after tender header. or cashpull was done while transaction is in progress
                                                lastNotifiedLevelAmount = UpdateEmployeeCashPullThresholdValue(currentTemplateCashPullThresholdValues, template.CmReceptacleTemplateID, CmItemId, decimal.Zero);

                                                // Passing the top level amount makes
                                                // ReceptacleCashPull insist that less than that
                                                // amount remains. Example: top 1000, balance 1500
                                                // requires a pull of more than 500.
                                                var result = PerformCashPull(receptacleDetail, thresholdLevel.Amount, classCashPullAmount, cmItem);
                                                if (result.IsFailed)
                                                    return result;

                                                // Deduct the amount that was successfully cash pulled, since it is removed from the source receptacle
                                                if (mLastPulledReceptacle != null && mLastPulledReceptacle.mCmReceptacleDetailID == receptacleDetail.mCmReceptacleDetailID)
                                                {
                                                    // Only a pull from this same receptacle session
                                                    // lowers the balance being tested.
                                                    classCashPullAmount -= mLastCashPullAmount;
                                                }

                                                // The loop stops once the balance is at or below the
                                                // top level. Example: after pulling 600 from 1500,
                                                // 900 is at most 1000, so it breaks.
                                                if (classCashPullAmount <= thresholdLevel.Amount)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Below the top level, lower levels are checked only
                                            // when the caller asks for all levels.
                                            if (checkAllThresholdLevels)
                                            {
                                                for (int q = (cashPullThreshold.ThresholdLevels.Count - 2); q >= 0; q--)
                                                {
                                                    // A level prompts only if the balance has reached it
                                                    // and no equal or higher level is recorded as
                                                    // notified. Example: levels 100, 200, 300 and
                                                    // balance 250 with nothing recorded prompts at 200.
                                                    // If 200 is then recorded, a later balance of 280
                                                    // prompts at no level.
                                                    if (cashPullThreshold.ThresholdLevels[q].Amount <= classCashPullAmount && lastNotifiedLevelAmount < cashPullThreshold.ThresholdLevels[q].Amount)
                                                    {
                                                        var receptacleName = ReceptacleHelper.GetReceptacleName(receptacleDetail, mOP);

                                                        //Don't need approval for cash pull 
                                                        ReceptacleHelper.SaveCashPullNotification(mOP, decimal.Zero, CMTransactionType.AutoCashPullThreshold, cashPullThreshold.ThresholdLevels[q].Name.ToString(), cmItem, receptacleDetail, 0);

                                                        // Accepting runs an optional pull with a zero
                                                        // threshold, so any amount may be pulled. The
                                                        // recorded level is then cleared and the level walk
                                                        // ends.
                                                        if (mOP.AskQuestion(EConfirmIds.ReceptacleCashPullThreshold, cashPullThreshold.ThresholdLevels[q].Name, receptacleName))
                                                        {
                                                            var result = PerformCashPull(receptacleDetail, decimal.Zero, classCashPullAmount, cmItem);
                                                            if (result.IsFailed)
                                                                return result;

                                                            lastNotifiedLevelAmount = UpdateEmployeeCashPullThresholdValue(currentTemplateCashPullThresholdValues, template.CmReceptacleTemplateID, CmItemId, decimal.Zero);
                                                            break;
                                                        }

                                                        // When the prompt is declined, approvalID stays
                                                        // default unless the level needs approval and an
                                                        // authorizing employee is entered.
                                                        var approvalID = new EmployeeID();

                                                        if (cashPullThreshold.ThresholdLevels[q].NeedApproval)
                                                        {
                                                            // Failing authorization ends the level walk without
                                                            // recording anything, so the same level prompts
                                                            // again on the next check.
                                                            if (!mOP.CheckEmployeeTransAuth(TransactionPrivileges.MSR_CAN_ENTER_EMPID_CMS_MENU, EAuthorizationIds.ReceptacleCashPullSubManagment, out approvalID))
                                                            {
                                                                break;
                                                            }
                                                            // Frequency ID 1 records the declined level, so it
                                                            // stays quiet until a higher level is reached. Other
                                                            // frequencies leave the recorded level unchanged, so
                                                            // the same level can prompt again on a later check.
                                                            if (mOP.TransactionState.RvcParm.CmParameter.CashPullWarningFrequencyID == 1)
                                                            {
                                                                lastNotifiedLevelAmount = cashPullThreshold.ThresholdLevels[q].Amount;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (mOP.TransactionState.RvcParm.CmParameter.CashPullWarningFrequencyID == 1)
                                                            {
                                                                lastNotifiedLevelAmount = cashPullThreshold.ThresholdLevels[q].Amount;
                                                            }
                                                        }

                                                        // The declined notification is saved as accepted,
                                                        // along with the approving employee's ID, if any.
                                                        ReceptacleHelper.SaveCashPullNotification(mOP, decimal.Zero, CMTransactionType.CashPullNotificationAccpted, "", cmItem, receptacleDetail, approvalID.Value);

                                                        // The recorded level is saved whether or not it
                                                        // changed above; the update returns early when the
                                                        // stored value is the same.
                                                        UpdateEmployeeCashPullThresholdValue(currentTemplateCashPullThresholdValues, template.CmReceptacleTemplateID, CmItemId, lastNotifiedLevelAmount);
                                                        break;
                                                    }
                                                    else if (classCashPullAmount <= lastNotifiedLevelAmount)
                                                    {
                                                        // A balance that has fallen to or below the recorded
                                                        // level clears it, so levels can notify again as the
                                                        // balance climbs. The walk continues to lower
                                                        // levels.
                                                        UpdateEmployeeCashPullThresholdValue(currentTemplateCashPullThresholdValues, template.CmReceptacleTemplateID, CmItemId, decimal.Zero);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return CommandResult.Success;
        }
        
        /// <summary>
        /// Sets the last notified level for one class in the given template map and returns the
        /// value, which callers use as their new lastNotifiedLevelAmount.
        /// </summary>
        internal decimal UpdateEmployeeCashPullThresholdValue(Dictionary<CmItemID, decimal> currentTemplateCashPullThresholdValues, CmReceptacleTemplateID cmReceptacleTemplateID, CmItemID cmItemID, decimal value)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.UpdateEmployeeCashPullThresholdValue()");
            CMLogger.UltimateDebugLog(() => $"Parameters - currentTemplateCashPullThresholdValues: {currentTemplateCashPullThresholdValues}; cmReceptacleTemplateID: {cmReceptacleTemplateID}; cmItemID: {cmItemID}; value: {value}");

            if (currentTemplateCashPullThresholdValues.ContainsKey(cmItemID))
            {
                // An unchanged value returns before the employee's map is touched.
                if (currentTemplateCashPullThresholdValues[cmItemID] == value)
                {
                    return value;
                }
                currentTemplateCashPullThresholdValues[cmItemID] = value;
            }
            else
            {
                currentTemplateCashPullThresholdValues.Add(cmItemID, value);
            }

            // The employee's map entry for the template is set to this dictionary; this is how a
            // freshly created map becomes the one stored on the employee.
            var employee = mOP.TransactionState.EmployeeSession.Employee;
            if (employee.CurrentCashPullThresholdValues.ContainsKey(cmReceptacleTemplateID))
                employee.CurrentCashPullThresholdValues[cmReceptacleTemplateID] = currentTemplateCashPullThresholdValues;
            else
                employee.CurrentCashPullThresholdValues.Add(cmReceptacleTemplateID, currentTemplateCashPullThresholdValues);

            return value;
        }

        /// <summary>
        /// Threshold-driven entry into ReceptacleCashPull. Without the ModifyCashManagement
        /// privilege, or an authorizing employee, it returns Cancelled and no amount is prompted.
        /// </summary>
        internal CommandResult PerformCashPull(CGwReceptacleDetail cashPullReceptacle, decimal highestThresholdAmount, decimal cashPullAmount, Elmetor.PosCore.DataStore.DbRecords.DbCmItem cmItem)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.PerformCashPull()");
            CMLogger.UltimateDebugLog(() => $"Parameters - cashPullReceptacle: {cashPullReceptacle}; highestThresholdAmount: {highestThresholdAmount}; cashPullAmount: {cashPullAmount}; cmItem: {cmItem}");

            if (!mOP.CheckEmployeeTransAuth(TransactionPrivileges.ModifyCashManagement, EAuthorizationIds.ReceptacleCashPullManagment))
            {
                return CommandResult.Cancelled;
            }

            // The threshold and expected amount are passed through unchanged, so a zero threshold
            // gives the manual mode and a positive one the forced mode.
            return ReceptacleCashPull(cashPullReceptacle, highestThresholdAmount, cashPullAmount, cmItem);
        }
    }
}
