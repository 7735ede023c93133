/*
 * Builds and loads receptacle count sheets, picks the receptacle that deposited cash is routed to,
 * reopens closed receptacle sessions, and chooses change orders. Most steps either prompt the
 * operator through mOP or read and write the cash management service through ReceptacleHelper.
 * Each method returns a CommandResult and stops at the first failed step. GetCountSheet uses
 * LoadSavedCountSheet to restore a saved count, and ReopenSession runs GetClosedReceptacleDetail
 * and then, if the operator agrees, GetReopenSourceReceptacleDetail before it sends the reopen
 * request.
 */
namespace Elmetor.Ops.CashManagement
{
    using Elmetor.CashManagement;
    using Elmetor.LES.EGateway;
    using Elmetor.Ops;
    using Elmetor.Ops.Input;
    using Elmetor.Ops.IntegratedCashManagement;
    using Elmetor.Ops.OpsText;
    using Elmetor.Ops.PosCoreText;
    using Elmetor.Ops.State;
    using Elmetor.PosCore.DataStore;
    using Elmetor.PosCore.DataStore.DbRecords;
    using static Elmetor.PosCore.Posting.JournalFormatter;
    using Elmetor.PosCore.Text;
    using Elmetor.PosCore.Transaction;
    using Elmetor.TotalsPosting;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Class is the main base class for single and collection receptacle types.
    /// </summary>
    internal abstract partial class BaseReceptacle
    {
        /// <summary>
        /// Loads the saved count sheet.
        /// </summary>
        /// <param name="receptacleDetail">The receptacle detail.</param>
        /// <param name="template">The template.</param>
        /// <param name="countSheet">The count sheet.</param>
        /// <param name="isLoaded">if set to <c>true</c> [is loaded].</param>
        /// <returns>Result of the operation.</returns>
        protected virtual CommandResult LoadSavedCountSheet(CGwReceptacleDetail receptacleDetail, DbCmReceptacleTemplate template, out CountSheet countSheet, out bool isLoaded)
        {
            CMLogger.BufferDumpsLog(() => { return $"BaseReceptacle.LoadSavedCountSheet()"; });
            CMLogger.UltimateDebugLog(() => { return $"Parameters - receptacleDetail: {receptacleDetail}; template: {template}"; });

            // The out values are cleared first, so an early failure or a receptacle that has no
            // saved count gives a null sheet and false.
            countSheet = null;
            isLoaded = false;

            // Read most recent count session transaction to get reason ID
            CGwICMTransactionDetail transactionDetail;
            // The session's last count transaction tells whether a count was saved and which
            // reason was chosen for it; a failed read is passed straight back to the caller.
            CommandResult result = ReceptacleHelper.GetLastCountTransaction(receptacleDetail.mGuid, this.mReceptacleType, this.mOP, out transactionDetail);
            if (result.IsFailed)
            {
                return result;
            }

            // Only populate count sheet if a count was indeed done for the receptacle
            if (transactionDetail != null && transactionDetail.mTransactionType == (int)EReceptacleTransactionType.Count)
            {
                // A sheet is built from the template only when the last transaction is a Count;
                // for any other type, or when none is found, the method returns Success with a
                // null sheet and isLoaded false.
                countSheet = new CountSheet(this.mOP, template, receptacleDetail);
                // When no reason key matches the saved ID, FirstOrDefault leaves the selection at
                // its default value, which covers a saved count entered without a reason.
                countSheet.SelectedReason = countSheet.Reasons.Where(c => c.Key == transactionDetail.mReasonId).FirstOrDefault(); // 0 could refer to custom entry without reason

                // Read saved count amounts
                CGwGetTransactionListReq countUnitRequest = new CGwGetTransactionListReq();
                // The request asks for every Count unit saved under this session GUID.
                countUnitRequest.mReceptacleSessionGuid = receptacleDetail.mGuid;
                countUnitRequest.mOperationType = (int)EReceptacleTransactionType.Count;
                CGwICMCountResp countResponse = new CGwICMCountResp();
                result = ReceptacleHelper.ReadFromCmServiceDatabase(this.mOP, EMsgTypes.MsgReceptacleCountGet, countUnitRequest, countResponse, ref countResponse.mReturnCode);
                if (result.IsFailed)
                {
                    return result;
                }

                if (countResponse == null)
                {
                    return CommandResult.Failure;
                }

                // With no saved unit details the sheet keeps its blank template entries, but its
                // reference is still copied and isLoaded is still set.
                if (countResponse.mUnitDetailsCount > 0)
                {
                    foreach (Page page in countSheet.Pages)
                    {
                        foreach (IGroup group in page.Groups)
                        {
                            // Saved units are linked to sheet groups by count sheet group ID, so
                            // each group sees only its own rows.
                            List<CGwICMCountUnitDetail> groupUnitDetails = countResponse.mUnitDetails.Where(cgw => cgw.mCountsheetGroupID == group.GroupID).ToList();
                            if (group is DenominatedGroup)
                            {
                                foreach (ICountSheetEntry entry in group.Entries)
                                {
                                    if (entry is DenominatedEntry)
                                    {
                                        DenominatedEntry denominatedEntry = entry as DenominatedEntry;
                                        // Every saved row is compared with every denominated
                                        // entry; when two rows share an item unit ID, the later
                                        // row's count and total overwrite the earlier one.
                                        foreach (CGwICMCountUnitDetail cgwEntry in groupUnitDetails)
                                        {
                                            if (denominatedEntry.ItemUnitID == new DbKey.CmItemUnitID(cgwEntry.mItemUnitID))
                                            {
                                                denominatedEntry.Count = cgwEntry.mQuantity;
                                                denominatedEntry.Total = cgwEntry.mAmount;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (group is NonDenominatedGroup)
                            {
                                // Non-denominated group is much different than denominated where there is only one entry, as opposed to all, for each count unit with reference
                                group.Entries.Clear();
                                // The template entries are discarded and one entry is rebuilt for
                                // each saved row, so a group with three saved references ends up
                                // with three entries. A group with no saved rows is left empty.
                                NonDenominatedGroup nondenominatedGroup = group as NonDenominatedGroup;
                                // The decimal places come from the group's item class and are
                                // applied to every rebuilt entry in the group.
                                int decimalPlaces = ReceptacleHelper.GetClassDecimalPlaces(this.mOP, (long)nondenominatedGroup.ItemID);
                                foreach (CGwICMCountUnitDetail cgwEntry in groupUnitDetails)
                                {
                                    NonDenominatedEntry entry = new NonDenominatedEntry(this.mOP, group.ItemID, decimalPlaces);
                                    entry.Amount = cgwEntry.mAmount;
                                    entry.ReferenceNbr = cgwEntry.mReference;
                                    group.Entries.Add(entry);
                                }
                            }
                        }
                    }
                }

                // The count reference is restored from the response, so GetCountSheet does not
                // prompt for it again when the sheet is loaded.
                countSheet.Reference = countResponse.mCountReference;
                isLoaded = true;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Gets the count sheet.
        /// </summary>
        /// <param name="receptacleDetail">The receptacle detail.</param>
        /// <param name="receptacleTemplate">The receptacle template.</param>
        /// <param name="isLoaded">if set to <c>true</c> [is loaded].</param>
        /// <param name="countSheet">The count sheet.</param>
        /// <returns>Result of the operation.</returns>
        protected virtual CommandResult GetCountSheet(CGwReceptacleDetail receptacleDetail, DbCmReceptacleTemplate receptacleTemplate, out bool isLoaded, out CountSheet countSheet)
        {
            CMLogger.BufferDumpsLog(() => { return $"BaseReceptacle.GetCountSheet()"; });
            CMLogger.UltimateDebugLog(() => { return $"Parameters - receptacleDetail: {receptacleDetail}; receptacleTemplate: {receptacleTemplate}"; });

            // Both out values are reset so that every path below assigns a fresh sheet or returns
            // early.
            countSheet = null;
            isLoaded = false;

            // Get countsheet and reference information
            if (this.mOP.OfflineState.IsOnline)
            {
                // Load saved counts from before if any.
                CommandResult loadResult = this.LoadSavedCountSheet(receptacleDetail, receptacleTemplate, out countSheet, out isLoaded);
                if (loadResult.IsFailed)
                {
                    return loadResult;
                }

                // This block runs only when a saved count was actually restored; otherwise a blank
                // sheet is built from the template.
                if (countSheet != null && isLoaded)
                {
                    decimal cashBalance = 0.00m;
                    // The balance read must succeed before the saved sheet is offered; a failure
                    // ends the whole operation.
                    loadResult = ReceptacleHelper.GetReceptacleCashBalance(this.mOP, this.mReceptacleType, this.OpParameters.ServerBankOfflineSupported, receptacleDetail, out cashBalance);
                    if (loadResult.IsFailed)
                    {
                        return loadResult;
                    }

                    // Check if receptacle is being closed.
                    if (receptacleDetail.mState != (byte)EReceptacleState.Closed)
                    {
                        ITranslatableString receptacleName = ReceptacleHelper.GetReceptacleName(receptacleDetail, this.mOP);
                        // The message names the receptacle that the saved count belongs to.
                        this.mOP.ShowMessage(EPromptsIds.SessionIdExistsLoadSaved, receptacleName);
                        countSheet = new CountSheet(this.mOP, receptacleTemplate, receptacleDetail);
                        isLoaded = false;
                    }
                    else if (!this.mOP.AskQuestion(EConfirmIds.LoadSavedCountSheetQuestion))
                    {
                        // If the transaction was closed, it means the session was closed without count.
                        // Indication to load saved count (or not) should come here.
                        receptacleDetail.mFailedCount = 0; // No count necessary
                        // If the operator declines to load the saved sheet, the failed count is
                        // reset and a blank sheet replaces the loaded one. If the operator
                        // accepts, the loaded sheet and isLoaded true are kept.
                        countSheet = new CountSheet(this.mOP, receptacleTemplate, receptacleDetail);
                        isLoaded = false;
                    }
                }
                else
                {
                    countSheet = new CountSheet(this.mOP, receptacleTemplate, receptacleDetail);
                    isLoaded = false;
                }
            }
            else // Offline
            {
                // Never load saved count sheet in offline.
                if (!this.mOP.AskQuestion(EConfirmIds.SaveCountSheetWToDBHost))
                {
                    // Offline, the operator must confirm before counting; declining returns
                    // Cancelled with a null sheet.
                    return CommandResult.Cancelled;
                }

                countSheet = new CountSheet(this.mOP, receptacleTemplate, receptacleDetail);
                isLoaded = false;
            }

            // A sheet with no pages cannot be counted, so this error is returned whether the sheet
            // was loaded or blank.
            if (countSheet.Pages.Count() == 0)
            {
                return new CommandResult(EErrorIds.RCCountSheetHasNoFilter); // no count sheet pages
            }

            // Only a new (not loaded) sheet asks for a reference; a loaded sheet keeps the
            // reference restored by LoadSavedCountSheet.
            if (!isLoaded)
            {
                string reference = string.Empty;
                bool isPrompt = false;
                // The reference entry may be skipped unless the revenue center's cash management
                // parameters require a reference for receptacle counts.
                CommandResult result = this.GetReferenceEntry(this.OpParameters.TitleId, EPromptsIds.EnterReference, CMExtensibleReferenceType.Safe, out reference, !this.mOP.CheckSession.RvcParm.CmParameter.RequireReferenceForReceptacleCounts, out isPrompt);
                if (result.IsFailed)
                {
                    return result;
                }

                countSheet.Reference = reference;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// gets the target receptacle detail.
        /// </summary>
        /// <param name="receptacleTemplate">The receptacle template.</param>
        /// <param name="targetReceptacleDtl">The target receptacle DTL.</param>
        /// <returns>Result of the operation.</returns>
        protected virtual CommandResult GetTargetReceptacleDetail(DbCmReceptacleTemplate receptacleTemplate, out CGwReceptacleDetail targetReceptacleDtl)
        {
            // If the routing receptacle is neither a safe nor a bank deposit, this Success is
            // returned with a null target.
            CommandResult result = CommandResult.Success;
            targetReceptacleDtl = null;

            // A routing object number of 0 means the template names no destination, so the
            // operator picks one from the open bank deposit receptacles.
            if (receptacleTemplate.CashDepositRoutingObjNum == 0)
            {
                // Since there is no destination receptacle for cash/coin in this safe, we need to prompt the user for one
                result = ReceptacleHelper.GetReceptacleListandSelectOne(new BankDepositSelector(this.mOP, CMReceptacleState.Open, this.OpParameters.TitleId), false, 0, out targetReceptacleDtl);
                if (result.IsFailed)
                {
                    return result;
                }

                if (targetReceptacleDtl == null)
                {
                    return new CommandResult(EErrorIds.RCBankTargetNotAvailable);
                }
            }
            else
            {
                // Otherwise the routing number is looked up in the current workstation revenue
                // center, and the stored type of that receptacle decides how its open session is
                // found.
                DbCmReceptacle receptacle = this.mDS.ReadCmReceptacleByNum((int)this.mOP.CurrentWsRvcId, receptacleTemplate.CashDepositRoutingObjNum);
                if (receptacle == null)
                {
                    return new CommandResult(EErrorIds.RCBankTargetNotAvailable);
                }

                if (receptacle.CmReceptacleType == (int)CMReceptacleType.Safe)
                {
                    IList<CGwReceptacleDetail> receptacleDetails;
                    // This looks up the open sessions of the configured safe; none at all gives an
                    // error that names the safe.
                    result = ReceptacleHelper.GetReceptacleListFromSelector(new SelectSafeById(this.mOP, receptacle, this.OpParameters.TitleId), false, out receptacleDetails);
                    if (result.IsFailed)
                    {
                        return result;
                    }

                    if (receptacleDetails == null || !receptacleDetails.Any())
                    {
                        return new CommandResult(EErrorIds.BankReceptacleNoneOpen, receptacle.Name);
                    }

                    // The first session returned is used. If it has no GUID, the operator may pick
                    // any open safe instead, and declining or picking nothing returns Cancelled.
                    targetReceptacleDtl = receptacleDetails.FirstOrDefault();
                    if (targetReceptacleDtl == null || string.IsNullOrEmpty(targetReceptacleDtl.mGuid))
                    {
                        if (!this.mOP.AskQuestion(EConfirmIds.AskDestinationReceptacleSelection, receptacle.Name))
                        {
                            return CommandResult.Cancelled;
                        }

                        result = ReceptacleHelper.GetReceptacleListandSelectOne(new SafeSelector(this.mOP, CMReceptacleState.Open, ETitlesIds.SafeManagement), true, 0, out targetReceptacleDtl);
                        if (result.IsFailed)
                        {
                            return result;
                        }

                        if (targetReceptacleDtl == null || string.IsNullOrEmpty(targetReceptacleDtl.mGuid))
                        {
                            return CommandResult.Cancelled;
                        }
                    }

                    // A safe target returns here with the session that was found or picked.
                    return CommandResult.Success;
                }
                else if (receptacle.CmReceptacleType == (int)CMReceptacleType.BankDeposit)
                {
                    // For a bank deposit destination the selector is limited to the configured
                    // receptacle, and whatever is picked, possibly null, is returned.
                    result = ReceptacleHelper.GetReceptacleListandSelectOne(new SelectBankDepositById(this.mOP, receptacle, this.OpParameters.TitleId), false, 0, out targetReceptacleDtl);
                    if (result.IsFailed)
                    {
                        return result;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reopens the session.
        /// </summary>
        /// <returns>Result of the operation.</returns>
        internal CommandResult ReopenSession()
        {
            CMLogger.BufferDumpsLog(() => { return $"BaseReceptacle.ReopenSession()"; });

            // Check local store to ensure no pending monetary transactions
            CommandResult result = ReceptacleHelper.CheckLocalMRequestsProcessed(this.mOP, this.mReceptacleType);
            if (result.IsFailed)
            {
                return result;
            }

            // Get list of receptacles that can be reopened.
            CMLogger.GeneralLog(() => { return $"Getting list of closed receptacle sessions"; });
            CGwReceptacleDetail targetReceptacleDtl = null;
            CGwReceptacleDetail receptacleDetail = null;
            List<ClassStartAmount> startAmounts = new List<ClassStartAmount>();
            // The operator picks a closed receptacle and then one of its closed sessions; the cash
            // balance is requested with it.
            result = this.GetClosedReceptacleDetail(true, out receptacleDetail);
            if (result.IsFailed)
            {
                if (this.ReceptacleType == CMReceptacleType.Till)
                {
                    // For a till, an inner result of ResTillAlreadyOpen is turned into the
                    // session-ID-exists error; every other failure is returned as it is.
                    if (result.InnerResult != null && result.InnerResult.IdEnum as EPosCoreResultIds? == EPosCoreResultIds.ResTillAlreadyOpen)
                    {
                        result = new CommandResult(EErrorIds.TillSessionIDExistInTable);
                    }
                }

                return result;
            }

            if (receptacleDetail == null)
            {
                // No session picked is treated as a cancel, not an error.
                return CommandResult.Cancelled;
            }

            // Start amounts are gathered only if the operator agrees to take floats from the
            // source receptacle; otherwise the empty list is sent and no transfers follow.
            if (this.mOP.AskQuestion(EConfirmIds.QuestionReopenSourceReceptacleFloatsAmounts))
            {
                CMLogger.GeneralLog(() => { return $"Validating starting amounts for reopen receptacle session"; });
                result = this.GetReopenSourceReceptacleDetail(receptacleDetail, out startAmounts);
                if (result.IsFailed)
                {
                    return result;
                }
            }

            // Construct reopen request.
            CGwOpenReceptacleReq req = ReceptacleHelper.GetReopenReceptacleRequest(this.mOP, receptacleDetail, targetReceptacleDtl, startAmounts);

            // Send reopen request to server.
            CGwRsp response = new CGwRsp();
            // The name is taken from the built request's receptacle detail and is reused for the
            // log, the journal and the last action.
            ITranslatableString receptacleName = ReceptacleHelper.GetReceptacleName(req.mReceptacleDetail, this.mOP);
            CMLogger.GeneralLog(() => { return $"Reopening receptacle type {this.mReceptacleType}; named {receptacleName}; ID {req.mReceptacleDetail.mReceptacleID}; GUID {req.mTransactionDetail.mReceptacleGuid} "; });
            // The reopen goes either to the local store or to the cash management service, as
            // chosen by the helper for this receptacle type.
            result = ReceptacleHelper.WriteToLocalOrCmServiceDatabase(this.mOP, this.mReceptacleType, EMsgTypes.MsgReceptacleOpen, req, response, ref response.mReturnCode);
            if (result.IsFailed)
            {
                return result;
            }

            // Record transfer for source.
            foreach (ClassStartAmount amount in startAmounts)
            {
                if (amount.SourceReceptacleDetail != null)
                {
                    result = ReceptacleHelper.DoSourceTransfer(this.mOP, receptacleDetail, amount.SourceReceptacleDetail, amount.CmItem, amount.Amount);
                    if (result.IsFailed)
                    {
                        return result;
                    }
                }
            }

            CMLogger.GeneralLog(() => { return $"Reopening Type {this.mReceptacleType}; GUID {req.mTransactionDetail.mReceptacleGuid} Successfully reopened"; });
            // The journal entry records the reopened session, this workstation's ID and the
            // receptacle name.
            ICMTillTransactionData journalData = default(ICMTillTransactionData);
            journalData.RecepacleDetail = receptacleDetail;
            journalData.AssignedToWorkstationID = (int)this.mOP.UwsDef.WorkstationID;
            journalData.ReceptacleName = receptacleName;
            this.mOP.Journal.LogICMReopenedReceptacle(journalData);
            // The last action is recorded only after the journal entry, so it is set only when
            // every earlier step succeeded.
            this.mOP.LastAction = new Elmetor.Ops.State.Action(this.mOP.Text, EActionIds.ReopenReceptacle, ReceptacleHelper.GetReceptacleName(req.mReceptacleDetail, this.mOP));
            return result;
        }

        /// <summary>
        /// Gets the cash drawer to use when reopening session.
        /// </summary>
        /// <param name="receptacleDetail">The receptacle detail.</param>
        /// <returns>The cash drawer ID.</returns>
        protected virtual int GetCashDrawerToUseWhenReopeningSession(CGwReceptacleDetail receptacleDetail)
        {
            // The base class always returns 0; derived receptacle types can override this to name
            // a drawer.
            return 0;
        }

        /// <summary>
        /// Gets the closed receptacle detail.
        /// </summary>
        /// <param name="getCashBalance">if set to <c>true</c> [get cash balance].</param>
        /// <param name="closedReceptacleDetail">The to be closed receptacle detail.</param>
        /// <returns>Result of the operation.</returns>
        protected virtual CommandResult GetClosedReceptacleDetail(bool getCashBalance, out CGwReceptacleDetail closedReceptacleDetail)
        {
            CMLogger.BufferDumpsLog(() => { return $"BaseReceptacle.GetClosedReceptacleDetail()"; });
            CMLogger.UltimateDebugLog(() => { return $"Parameters - getCashBalance: {getCashBalance}"; });

            closedReceptacleDetail = null;

            DbCmReceptacle receptacleRsp = null;
            // The first step lists closed receptacles of this type and lets the operator pick one;
            // a null pick gives this type's none-available error.
            CommandResult result = ReceptacleHelper.GetClosedReceptaclesAndSelectOne(this.mOP, this.mReceptacleType, true, this.OpParameters.TitleId, this.SelectPromptId, EConfirmIds.QuestionReopenCashDrawer, EErrorIds.RCNoClosedAssociatedSafes, out receptacleRsp);
            if (result.IsFailed)
            {
                return result;
            }

            if (receptacleRsp == null)
            {
                return new CommandResult(this.NoneAvailableErrorId);
            }

            // Sessions are filtered by the signed-in employee only when the operator must be
            // assigned to the receptacle; otherwise null is passed.
            EmployeeSession empSession = this.OpParameters.RequireOperatorToBeAssigned ? this.mOP.EmplSession : null;
            // The second step lists closed sessions of the chosen receptacle up to the current UTC
            // time and returns the operator's pick, or an error when none exist.
            result = ReceptacleHelper.GetClosedReceptacleDetailsAndSelectOne(this.mOP, empSession, 0, this.mReceptacleType, receptacleRsp.CmReceptacleID.Value, this.OpParameters.TitleId, DateTime.UtcNow, EErrorIds.RCNoClosedAssociatedSafes, getCashBalance, out closedReceptacleDetail);
            return result;
        }

        /// <summary>
        /// Gets the change order method selection.
        /// </summary>
        /// <param name="bankDepositReceptacles">The bank deposit receptacles.</param>
        /// <param name="changeOrderMethod">The change order method.</param>
        /// <param name="bankReceptacle">The bank receptacle.</param>
        /// <returns>Result of the operation.</returns>
        protected CommandResult GetChangeOrderMethodSelection(IList<CGwReceptacleDetail> bankDepositReceptacles, ref CMChangeOrderMethod changeOrderMethod, ref CGwReceptacleDetail bankReceptacle)
        {
            CMLogger.BufferDumpsLog(() => { return $"SafeReceptacle.GetChangeOrderMethodSelection()"; });
            CMLogger.UltimateDebugLog(() => { return $"Parameters - bankDepositReceptacles: {bankDepositReceptacles}"; });

            // The method is set to None first, so None is the result when there are no bags or
            // when the None entry is picked.
            changeOrderMethod = CMChangeOrderMethod.None;
            // Entry 1 is always None; bags are numbered from 2, so with three bags, picking entry
            // 3 selects the bag at index 1.
            Int64 selectionValue = 1; // Start with 1 going to None.

            // Ask user which method to use for change order.
            SelectionRequest changeOrderRequest = new SelectionRequest();
            changeOrderRequest.Init(this.mOP.Text, this.OpParameters.TitleId);
            changeOrderRequest.Prompt = new TranslatableFormatter(EPromptsIds.SelectChangeOrderMethod, this.mOP.Text);
            changeOrderRequest.Add(selectionValue, new TranslatableFormatter(EECMChangeOrderMethodSelectIds.None, this.mOP.Text), selectionValue);
            // With an empty bag list no prompt is shown and Success is returned with None, leaving
            // bankReceptacle unchanged.
            if (bankDepositReceptacles.Any())
            {
                // Use existing bank deposit sacks.
                foreach (CGwReceptacleDetail bag in bankDepositReceptacles)
                {
                    selectionValue++;
                    ITranslatableString name = ReceptacleHelper.GetReceptacleName(bag, this.mOP, true, false);
                    changeOrderRequest.Add(selectionValue, name);
                }

                if (this.mOP.RunRequest(changeOrderRequest))
                {
                    long selectedEntry = changeOrderRequest.SelectedEntry.Number;
                    // Any entry above 1 means adding to an existing sack, and bankReceptacle is
                    // set only in that case.
                    if (selectedEntry > 1)
                    {
                        changeOrderMethod = CMChangeOrderMethod.AddToSack;
                        bankReceptacle = bankDepositReceptacles[(int)selectedEntry - 2];
                    }
                }
                else
                {
                    // Closing the selection without a choice cancels the whole operation.
                    return CommandResult.Cancelled;
                }
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Gets the submitted change order selection.
        /// </summary>
        /// <param name="changeOrderList">The change order list.</param>
        /// <param name="changeOrder">The selected change order.</param>
        /// <returns>Result of the operation.</returns>
        protected CommandResult GetSubmittedChangeOrderSelection(IList<CGwChangeOrder> changeOrderList, out CGwChangeOrder changeOrder)
        {
            CMLogger.BufferDumpsLog(() => { return $"SafeReceptacle.GetSubmittedChangeOrderSelection()"; });
            CMLogger.UltimateDebugLog(() => { return $"Parameters - changeOrderList: {changeOrderList}"; });

            changeOrder = null;

            // A null or empty list is reported as having no submitted change order waiting.
            if (changeOrderList == null || changeOrderList.Count == 0)
            {
                return new CommandResult(EErrorIds.NoSubmittedChangeOrderWaiting);
            }

            // A single order is chosen without prompting the operator.
            if (changeOrderList.Count == 1)
            {
                changeOrder = changeOrderList[0];
            }
            else
            {
                // Orders are numbered from 1, so the chosen number minus 1 is the list index;
                // picking 2 returns changeOrderList[1].
                Int64 selectionValue = 0;
                SelectionRequest changeOrderRequest = new SelectionRequest();
                changeOrderRequest.Init(this.mOP.Text, this.OpParameters.TitleId);
                changeOrderRequest.Prompt = new TranslatableFormatter(EPromptsIds.SelectWaitingChangeOrder, this.mOP.Text);
                // Each order is shown on two lines, using the text that ReceptacleHelper builds
                // for it.
                changeOrderRequest.Select2LineItems = true;
                if (changeOrderList.Any())
                {
                    foreach (CGwChangeOrder order in changeOrderList)
                    {
                        selectionValue++;
                        StringBuilder changeOrderDescription = ReceptacleHelper.GetChangeOrderDescription(order, this.mOP);
                        changeOrderRequest.Add(selectionValue, new FixedString(changeOrderDescription.ToString()));
                    }
                }

                if (this.mOP.RunRequest(changeOrderRequest))
                {
                    changeOrder = changeOrderList[(int)changeOrderRequest.SelectedEntry.Number - 1];
                }
                else
                {
                    return CommandResult.Cancelled;
                }
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// validates the submitted change orders.
        /// </summary>
        /// <param name="receptacleDetail">The receptacle detail.</param>
        /// <returns>Result of the operation.</returns>
        protected CommandResult ValidateSubmittedChangeOrders(CGwReceptacleDetail receptacleDetail)
        {
            CMLogger.BufferDumpsLog(() => { return $"BaseReceptacle.ValidateSubmittedChangeOrders()"; });
            CMLogger.UltimateDebugLog(() => { return $"Parameters - receptacleDetail: {receptacleDetail}"; });

            // Only when it's safe receptacle.
            if (this.mReceptacleType != CMReceptacleType.Safe)
            {
                return CommandResult.Success;
            }

            // This is to check the safe has any submitted change orders attached to it.
            CGwICMChangeOrderResp changeOrderResp = null;
            CommandResult result = this.GetAllSubmittedChangeOrders(receptacleDetail, out changeOrderResp);
            if (result.IsFailed)
            {
                return result;
            }

            // Even one submitted change order attached to the safe fails the check with
            // SafeHasSubmittedChangeOrder.
            if (changeOrderResp.mChangeOrderCount > 0)
            {
                return new CommandResult(EErrorIds.SafeHasSubmittedChangeOrder);
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Gets all submitted change orders.
        /// </summary>
        /// <param name="receptacleDetail">The receptacle detail.</param>
        /// <param name="changeOrderResp">The change order response.</param>
        /// <returns>Result of the operation.</returns>
        protected CommandResult GetAllSubmittedChangeOrders(CGwReceptacleDetail receptacleDetail, out CGwICMChangeOrderResp changeOrderResp)
        {
            CMLogger.BufferDumpsLog(() => { return $"BaseReceptacle.GetAllSubmittedChangeOrders()"; });
            CMLogger.UltimateDebugLog(() => { return $"Parameters - receptacleDetail: {receptacleDetail}"; });

            // Select transaction, technique is same as others.
            CGwICMGetChangeOrderReq request = new CGwICMGetChangeOrderReq();
            // With a receptacle the query is narrowed to its hierarchy, GUID and session; with
            // null it covers the workstation's property and revenue center hierarchy.
            if (receptacleDetail != null)
            {
                request.mPropHierStrucId = receptacleDetail.mHierStrucID;
                request.mReceptacleGUID = receptacleDetail.mGuid;
                request.mReceptacleSessionID = receptacleDetail.mSessionID;
            }
            else
            {
                request.mPropHierStrucId = this.mOP.UwsDef.HierStrucID.Value;
                request.mRvcHierStrucId = (long)this.mOP.CheckSession.RvcParm.HierStrucID;
            }

            // Only orders in the Submitted state are asked for, with both bank and change order
            // receptacle details; an item ID of 0 is sent.
            request.mChangeOrderState = (int)CMChangeOrderState.Submitted;
            request.mGetBankReceptacleDetails = true;
            request.mGetChangeOrderReceptacleDetails = true;
            request.mCmItemID = 0;

            changeOrderResp = new CGwICMChangeOrderResp();
            // The response is returned through the out parameter even when the read fails, so
            // callers must check the result before using it.
            return ReceptacleHelper.ReadFromCmServiceDatabase(this.mOP, EMsgTypes.MsgReceptacleGetChangeOrder, request, changeOrderResp, ref changeOrderResp.mReturnCode);
        }

        /// <summary>
        /// Gets the reopen source receptacle detail.
        /// </summary>
        /// <param name="receptacleDetail">The receptacle detail.</param>
        /// <param name="startAmounts">The start amounts.</param>
        /// <returns>Result of the operation.</returns>
        protected CommandResult GetReopenSourceReceptacleDetail(CGwReceptacleDetail receptacleDetail, out List<ClassStartAmount> startAmounts)
        {
            CMLogger.BufferDumpsLog(() => { return $"BaseReceptacle.GetReopenSourceReceptacleDetail()"; });
            CMLogger.UltimateDebugLog(() => { return $"Parameters - receptacleDetail: {receptacleDetail}"; });

            // The list starts empty, so a caller still gets a usable list if the template read
            // fails.
            startAmounts = new List<ClassStartAmount>();
            CGwReceptacleDetail targetReceptacleDtl;
            DbCmReceptacleTemplate receptacleTemplate;
            CommandResult result = ReceptacleHelper.GetTemplate(receptacleDetail, this.mOP, this.mNoneAvailableErrorId, out receptacleTemplate);
            if (result.IsFailed)
            {
                return result;
            }

            // The source receptacle is the template's start amount source, looked up in the
            // current workstation revenue center.
            DbCmReceptacle receptacle = this.mOP.DataStore.ReadCmReceptacleByNum((int)this.mOP.CurrentWsRvcId, receptacleTemplate.StartAmtSourceReceptacleObjNum);
            // A missing source is an error only for a bank; for other types a null source is
            // passed on to the starting amount logic.
            if (receptacle == null && this.mReceptacleType == CMReceptacleType.Bank)
            {
                return new CommandResult(this.NoneConfiguredErrorId);
            }

            // The start amounts are filled from the template and the source receptacle; the target
            // detail found on the way is not used here.
            result = this.GetClassStartingAmounts(receptacleTemplate, receptacle, true, true, receptacleDetail, out targetReceptacleDtl, out startAmounts);
            if (result.IsFailed)
            {
                return result;
            }

            return CommandResult.Success;
        }
    }
}
