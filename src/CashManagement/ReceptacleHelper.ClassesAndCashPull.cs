/*
 * Builds cash management requests and display text for receptacles such as tills and server banks,
 * and works out which cash management classes and cash pull balances apply at the current
 * workstation. GetAvailableCmClasses returns classes in a fixed order: primary currency, then
 * non-currency, then secondary currency. AutoAssignCurrencyClassChecks and
 * DisplayOpenServerBankMessage both rely on that order. GetCashPullReceptacleList builds a cash
 * pull request and fills in drawer till guids through AddAssignedTillReceptacleGuids.
 * PopulateCheckSessionCashPullBalances and GetCashPullBalances turn the resulting response into
 * CashPullBalance lists. State is shared through the OpsProcessor, mainly the workstation
 * definition's drawer till guids and the check session.
 */
using Elmetor.Ops;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.Transaction;
using System.ComponentModel;
using Elmetor.CashManagement;
using Elmetor.LES.EGateway;

namespace Elmetor.Ops.CashManagement
{
    static partial class ReceptacleHelper
    {
        /// <summary>
        /// Builds an open request for receptacleDetail with one Open header transaction plus one
        /// StartAmt transaction per entry in startAmounts. The header carries the primary cash
        /// class id. sourceReceptacleDetail is only logged. An empty startAmounts list gives a
        /// count of 0 and an empty array.
        /// </summary>
        internal static CGwOpenReceptacleReq GetReopenReceptacleRequest(OpsProcessor OP, CGwReceptacleDetail receptacleDetail, CGwReceptacleDetail sourceReceptacleDetail, List<ClassStartAmount> startAmounts)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.GetReopenReceptacleRequest()"; });
            CMLogger.UltimateDebugLog(() => { return string.Format("Parameters - OP; receptacleDetail: {0}; sourceReceptacleDetail: {1}", receptacleDetail, sourceReceptacleDetail); });
            CGwOpenReceptacleReq req = new CGwOpenReceptacleReq();
            req.mReceptacleDetail = receptacleDetail;
            req.mTransactionDetail = GetNewTransactionDetail(receptacleDetail, CMTransactionType.Open, OP);
            req.mTransactionDetail.mClassId = GetCashCmClassId(OP);
            // The cash class field is set to the same primary cash class id as the class field, so
            // both refer to one class.
            req.mTransactionDetail.mCashClassId = req.mTransactionDetail.mClassId;

            List<CGwICMTransactionDetail> transactionList = new List<CGwICMTransactionDetail>();
            foreach (ClassStartAmount csa in startAmounts)
            {
                CGwICMTransactionDetail transaction = GetNewTransactionDetail(receptacleDetail, CMTransactionType.StartAmt, OP);
                transaction.mClassId = csa.CmItem.CmItemID;
                // Example: a start amount of 100 with no source receptacle gives mAmount 100. The
                // same amount taken from a source receptacle gives mAmount 0, while mStartAmount
                // still records 100.
                transaction.mAmount = csa.SourceReceptacle == null ? csa.Amount : 0; // If there is a Source Receptcale - it is an Transfer And amount is 0
                transaction.mStartAmount = csa.Amount;  // Needed for reopen
                transaction.mAffectsCashPull = AffectsCashPull(csa, receptacleDetail.mReceptacleType);
                transactionList.Add(transaction);
            }
            // The count is stored separately from the array, so both are set from the same list to
            // stay in agreement.
            req.mStartAmountTransactionsCount = transactionList.Count;
            req.mStartAmountTransactions = transactionList.ToArray();

            return req;
        }

        #region ChangeOrder

        /// <summary>
        /// Produces up to two lines of text. The first is the change order prompt, translated into
        /// the current language and formatted with the transaction time. The second is the change
        /// order reference, added only when it is not null. A StringBuilder is returned so callers
        /// can append more lines.
        /// </summary>
        internal static StringBuilder GetChangeOrderDescription(CGwChangeOrder changeOrder, OpsProcessor OP)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.GetChangeOrderDescription()"; });
            CMLogger.UltimateDebugLog(() => { return string.Format("Parameters - changeOrder: {0}; OP", changeOrder); });

            StringBuilder changeOrderDescription = new StringBuilder();
            ITranslatableString changeOrderTime =
                new TranslatableFormatter(OpsText.EPromptsIds.CMChangeOrder, OP.Text, new object[] { changeOrder.mTransTime });
            changeOrderDescription.AppendLine(changeOrderTime.GetString(OP.CurrentLangId));
            if (changeOrder.mReference != null) changeOrderDescription.AppendLine(changeOrder.mReference);

            return changeOrderDescription;
        }

        #endregion ChangeOrder

        #region Receptacle Description

        /// <summary>
        /// Builds three lines of fixed text: the reference, then an open-at or closed-at label with
        /// the time, then the balance and workstation name.
        /// </summary>
        internal static ITranslatableString GetServerBankString(CGwReceptacleDetail receptacleDetail, OpsProcessor OP)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.GetServerBankString()"; });
            CMLogger.UltimateDebugLog(() => { return string.Format("Parameters - receptacleDetail: {0}; OP", receptacleDetail.mCmReceptacleDetailID); });
            StringBuilder closeSubText = new StringBuilder();
            closeSubText.AppendLine(receptacleDetail.mReference);

            // Offline receptacles get the open-at label and others get the closed-at label. Both
            // branches show mStartTimeUtc converted to local time.
            if (receptacleDetail.IsReceptacleOffline)
            {
                closeSubText.AppendLine(OP.OpsContext.OpsTranslatedText.GetString(OpsText.EActionIds.OpenAtText) + " - " +
                    receptacleDetail.mStartTimeUtc.ToLocalTime().ToString());
            }
            else
            {
                closeSubText.AppendLine(OP.OpsContext.OpsTranslatedText.GetString(OpsText.EActionIds.ClosedAtText) + " - " +
                     receptacleDetail.mStartTimeUtc.ToLocalTime().ToString());
            }
            DbStringEntry workstationName = DbWorkstation.GetWorkstationName(OP.DataStore, receptacleDetail.mWorkstationID);
            // The balance is formatted through the processor's currency formatting, and the
            // workstation name is looked up by the receptacle's workstation id.
            closeSubText.AppendLine(OP.CurrencyToString(receptacleDetail.mBalance) + " - " + workstationName);
            return new FixedString(closeSubText.ToString());
        }
        #endregion Receptacle Description

        #region Tills Specific Methods

        /// <summary>
        /// Assigns the employee of the current transaction to the till. This happens only when the
        /// receptacle is a till, has no user assigned, and allows users. Every other case returns
        /// success without changing anything.
        /// </summary>
        internal static CommandResult AssignEmployeeToTillIfNotAlreadyAssigned(OpsProcessor OP, CGwReceptacleDetail receptacleDetail)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.AssignEmployeeToTillIfNotAlreadyAssigned()"; });
            CMLogger.UltimateDebugLog(() => { return string.Format("Parameters - OP; receptacleDetail: {0}", receptacleDetail); });

            if ((receptacleDetail.mReceptacleType == (int)CMReceptacleType.Till) && receptacleDetail.mUserNotAssigned
                && receptacleDetail.IsAllowUsers)
            {
                // Finds the drawer that holds this till from the till's guid, so the assignment
                // targets that drawer.
                int drawerNumber = GetDrawerNumber(OP, receptacleDetail.mGuid);
                return AssignEmployeeToTill(OP, receptacleDetail, drawerNumber, OP.TransactionState.EmployeeSession.Employee);
            }
            else
            {
                return CommandResult.Success;
            }
        }

        /// <summary>
        /// Changes req in place. Only till requests tied to a workstation (a nonzero assigned
        /// workstation id) are touched. If both drawers have tills, mGuid and mGuid2 get the two
        /// guids. If only one drawer has a till, mGuid gets that guid. If neither has one,
        /// LoadingTillsError is returned.
        /// </summary>
        internal static CommandResult AddAssignedTillReceptacleGuids(OpsProcessor OP, CGwICMGetReceptacleDetailReq req)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.AddAssignedTillReceptacleGuids()"; });
            CMLogger.UltimateDebugLog(() => { return string.Format("Parameters - OP; req: {0}", req); });

            if (req.mReceptacleType == (int)CMReceptacleType.Till && req.mAssignedWorkstationId != 0)
            {
                // The drawer till assignments are refreshed first so that the guids read below
                // reflect the current assignments.
                Hardware.CashDrawers.GetUpdatedTillAssignments(OP);
                bool hasOneDrawerGuid = !string.IsNullOrEmpty(OP.UwsDef.DrawerOneTillGuid);
                bool hasTwoDrawerGuid = !string.IsNullOrEmpty(OP.UwsDef.DrawerTwoTillGuid);
                if (hasOneDrawerGuid && hasTwoDrawerGuid)
                {
                    req.mGuid = OP.UwsDef.DrawerOneTillGuid;
                    req.mGuid2 = OP.UwsDef.DrawerTwoTillGuid;
                }
                // Drawer 1
                else if (hasOneDrawerGuid)
                    req.mGuid = OP.UwsDef.DrawerOneTillGuid;
                // Drawer 2
                else if (hasTwoDrawerGuid)
                    req.mGuid = OP.UwsDef.DrawerTwoTillGuid;
                else
                    return new CommandResult(OpsText.EErrorIds.LoadingTillsError);
            }

            return CommandResult.Success;
        }
        #endregion Tills Specific Methods

        /// <summary>
        /// Asks for a no-sale reason using the revenue center's no-sale reason setting and its flag
        /// for requiring a reason. The chosen reason comes back through the out parameter.
        /// </summary>
        internal static CommandResult GetNoSaleReasonCode(OpsProcessor OP, out Descriptor reason)
        {
            return CashManagementUIHelper.GetCashManagementReasonId(OP,
                OpsText.ETitlesIds.NoSaleTitle, OP.TransactionState.RvcDesc.NoSaleReason,
                OP.TransactionState.RvcParm.Confirm.RequireReasonOnNoSale, out reason);
        }

        /// <summary>
        /// Fills availableClasses with the revenue center's classes, dropping any that the
        /// destination receptacle's template excludes. The flaggedDisplayClassesOnly filter applies
        /// to non-currency and secondary currency classes but never to primary currency classes.
        /// currencyClassesOnly skips only the non-currency group, so secondary currencies are still
        /// added.
        /// </summary>
        internal static CommandResult GetAvailableCmClasses(OpsProcessor OP, bool currencyClassesOnly,
            bool flaggedDisplayClassesOnly, out List<DbCmItem> availableClasses,
            CGwReceptacleDetail destinationReceptacleDetail, OpsText.EErrorIds noneAvailableErrorID)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.GetAvailableCmClasses()"; });
            CMLogger.UltimateDebugLog(() => { return string.Format("Parameters - OP; currencyClassesOnly: {0}; flaggedDisplayClassesOnly: {1}; destinationReceptacleDetail; noneAvailableErrorID: {2}", currencyClassesOnly, flaggedDisplayClassesOnly, noneAvailableErrorID); });

            CommandResult result = CommandResult.Success;

            availableClasses = new List<DbCmItem>();
            bool hasExludedClasses = false;
            DbCmReceptacleTemplate destReceptacleTemplate = null;
            if (destinationReceptacleDetail != null)
            {
                // If the template lookup fails, that result is returned and availableClasses stays
                // an empty list.
                result = GetTemplate(destinationReceptacleDetail, OP, noneAvailableErrorID, out destReceptacleTemplate);
                if (result.IsFailed)
                {
                    return result;
                }
            }
            List<DbCmItem> availableCmClasses = OP.DataStore.ReadAllCmItems((int)OP.CurrentWsRvcId);
            if (destReceptacleTemplate != null)
            {
                List<DbCmItem> filteredClasses = new List<DbCmItem>();
                foreach (DbCmItem cmItem in availableCmClasses)
                {
                    if (!IsClassExcluded(cmItem, destReceptacleTemplate))
                    {
                        filteredClasses.Add(cmItem);
                    }
                    else
                    {
                        hasExludedClasses = true;
                    }
                }
                // The filtered copy replaces the full list only when at least one class was
                // excluded. Otherwise the unfiltered list already has the same contents.
                if (hasExludedClasses)
                {
                    availableCmClasses = filteredClasses.ToList();
                }
            }

            #region Add Currency Classes (Only Primary Currency)

            // Each group is sorted by its name in the current language before being appended, so
            // groups keep their relative order and are alphabetical within themselves.
            List<DbCmItem> primaryCurrencyClasses = availableCmClasses.Where(i => i.CurrencyObjNum ==
                OP.CheckSession.CurrencyParm.BaseCurrency.ObjectNumber).ToList();
            primaryCurrencyClasses.Sort((x, y) => x.Name.GetText(OP.CurrentLangId).CompareTo(y.Name.GetText(OP.CurrentLangId)));

            foreach (DbCmItem dbItem in primaryCurrencyClasses)
            {
                availableClasses.Add(dbItem);
            }

            #endregion Add Currency Classes (Only Primary Currency)

            #region Add Currency And Non Currency Classes

            if (!currencyClassesOnly)
            {
                // A CurrencyObjNum of 0 marks a class that is not tied to any currency.
                List<DbCmItem> nonCurrencyClasses = availableCmClasses.Where(i => i.CurrencyObjNum == 0).ToList();
                nonCurrencyClasses.Sort((x, y) => x.Name.GetText(OP.CurrentLangId).CompareTo(y.Name.GetText(OP.CurrentLangId)));

                foreach (DbCmItem dbItem in nonCurrencyClasses)
                {
                    // This condition comes down to adding every class when the flag is off, and
                    // only classes whose DisplayItemOnStatus is true when it is on.
                    if (!flaggedDisplayClassesOnly || (flaggedDisplayClassesOnly && dbItem.DisplayItemOnStatus(OP.DataStore, (int)OP.CurrentWsRvcId)))
                    {
                        availableClasses.Add(dbItem);
                    }
                }
            }

            #endregion Add Currency And Non Currency Classes

            #region Add Secondary Currency Classes

            // Example: with base currency object number 1 and classes whose currency numbers are
            // 2, 0 and 1, the output order is the class with 1, then 0, then 2.
            List<DbCmItem> secondaryCurrencyClasses = availableCmClasses.Where(i => i.CurrencyObjNum != 0 &&
                i.CurrencyObjNum != OP.CheckSession.CurrencyParm.BaseCurrency.ObjectNumber).ToList();
            secondaryCurrencyClasses.Sort((x, y) => x.Name.GetText(OP.CurrentLangId).CompareTo(y.Name.GetText(OP.CurrentLangId)));

            foreach (DbCmItem dbItem in secondaryCurrencyClasses)
            {
                if (!flaggedDisplayClassesOnly || (flaggedDisplayClassesOnly && dbItem.DisplayItemOnStatus(OP.DataStore, (int)OP.CurrentWsRvcId)))
                {
                    availableClasses.Add(dbItem);
                }
            }
            #endregion Add Secondary Currency Classes

            return result;
        }
        /// <summary>
        /// Returns true when at least one class in the current revenue center uses the base
        /// currency's object number.
        /// </summary>
        internal static bool HasPrimaryCurrencyClass(OpsProcessor OP)
        {
            List<DbCmItem> primaryCurrencyClasses = OP.DataStore.ReadAllCmItems(
                (int)OP.CurrentWsRvcId).Where(i => i.CurrencyObjNum == OP.CheckSession.CurrencyParm.
                BaseCurrency.ObjectNumber).ToList();
            return (primaryCurrencyClasses != null && primaryCurrencyClasses.Count > 0);
        }

        /// <summary>
        /// Reads open receptacle balances for a cash pull. Under machine accounting, a server bank
        /// request is added first and receptacleType switches to OpenServerBank, which skips the
        /// till guid step. The till request is always added last. The response is filled by
        /// ReadFromLocalOrCmServiceDatabase, which receives the return code by reference.
        /// </summary>
        internal static CommandResult GetCashPullReceptacleList(OpsProcessor OP, out CGwICMReceptacleDetailListResp resp)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.GetCashPullReceptacleList()"; });
            CMLogger.UltimateDebugLog(() => { return "Parameters - OP"; });

            resp = new CGwICMReceptacleDetailListResp();
            CGwICMCashPullDetailReq cashPullReq = new CGwICMCashPullDetailReq(); // Request
            List<CGwICMGetReceptacleDetailReq> cgwReqList = new List<CGwICMGetReceptacleDetailReq>();
            CommandResult result = CommandResult.Success;

            CMReceptacleType receptacleType = CMReceptacleType.Till;

            CGwICMGetReceptacleDetailReq cgwReq;

            // Find Accounting Method
            if (OP.EmplSession.Operator.CMAccountingMethodID == CMAccountingMethod.Machine)
            {
                // Add OpenServerBank receptacle Machine Method - Will Only Return balance of receptacle
                cgwReq = CashManagementHelper.GetReceptacleSessionRequest(OP.DataStore,
                    OP.TransactionState, CMReceptacleType.OpenServerBank, CMReceptacleState.Open,
                    OP.EmplSession, true, (long)OP.UwsDef.WorkstationID, 0, false);
                cgwReqList.Add(cgwReq);
                receptacleType = CMReceptacleType.OpenServerBank;
            }

            // Override CMEmployeeManagementLevel if operator has AllowAssiggedReceptacleAccess 
            EmployeeSession employeeSession = OP.EmplSession.Operator.AllowAssignedReceptacleAccess ? null : OP.EmplSession;

            cgwReq = CashManagementHelper.GetReceptacleSessionRequest(OP.DataStore, OP.TransactionState,
                CMReceptacleType.Till, CMReceptacleState.Open, employeeSession, true,
                (long)OP.UwsDef.WorkstationID, 0, false);

            // Only Add Assigned Tills when Till Receptacle Type is added.
            if (receptacleType == CMReceptacleType.Till)
            {
                // If no drawer has a till assigned, the method returns here before any read. In
                // that case resp is still the freshly created, empty response.
                result = AddAssignedTillReceptacleGuids(OP, cgwReq);
                if (result.IsFailed)
                {
                    return result;
                }
            }
            cgwReqList.Add(cgwReq);

            // The request count is set from the same list as the array, so it reflects either one
            // request or two.
            cashPullReq.mReceptacleRequestCount = cgwReqList.Count;
            cashPullReq.mReceptacleRequestList = cgwReqList.ToArray();

            // receptacleType tells the read whether it is in till mode or server bank mode. It is
            // OpenServerBank only when the machine accounting request was added.
            result = ReadFromLocalOrCmServiceDatabase(OP, receptacleType, true, EMsgTypes.GetCashPullDetail,
                cashPullReq, resp, ref resp.mReturnCode);

            return result;
        }

        /// <summary>
        /// Always replaces the check session's cash pull list with a new one. If resp or its
        /// receptacle list is null, the result is an empty list.
        /// </summary>
        internal static void PopulateCheckSessionCashPullBalances(OpsProcessor OP, CGwICMReceptacleDetailListResp resp)
        {
            OP.CheckSession.ReceptacleCashPullDetail = new List<CashPullBalance>();

            if (resp != null && resp.mReceptacleList != null)
            {
                foreach (CGwReceptacleDetail receptDetail in resp.mReceptacleList)
                {
                    List<ClassCashPullBalance> cashPullBalList = new List<ClassCashPullBalance>();

                    // A receptacle with null balances is still added below, with an empty class
                    // list.
                    if (receptDetail.mReceptacleBalances != null) // Null only for till Receptacle type
                    foreach (CGwReceptacleDetailBalance receptBalance in receptDetail.mReceptacleBalances)
                    {
                        // Each class balance contributes its class id and its cash pull amount.
                        ClassCashPullBalance classCashPull = new ClassCashPullBalance(receptBalance.mCmItemID,
                            receptBalance.mCashPullAmount);
                        cashPullBalList.Add(classCashPull);
                    }

                    OP.CheckSession.ReceptacleCashPullDetail.Add(
                        new CashPullBalance(receptDetail.mGuid, receptDetail.mReceptacleID,
                        receptDetail.mReceptacleType, cashPullBalList));
                }
            }
        }

        /// <summary>
        /// Get List of CashPullBalances used when CashMode is set to Transaction Level
        /// </summary>
        internal static void GetCashPullBalances(OpsProcessor OP, List<CashPullBalance> cashPullBalanceList)
        {
            // Appends to the caller's list without clearing it first.
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.GetCashPullBalances()"; });
            CMLogger.UltimateDebugLog(() => { return string.Format("Parameters - OP; cashPullBalanceList: {0}",
                cashPullBalanceList); });

            CommandResult result = CommandResult.Success;
            CGwICMReceptacleDetailListResp cmRecptListResp;

            result = GetCashPullReceptacleList(OP, out cmRecptListResp);
            if (ReferenceEquals(result, CommandResult.Failure))
            {
                return;
            }

            if (cmRecptListResp != null && cmRecptListResp.mReceptacleList != null)
            {
                // Unlike PopulateCheckSessionCashPullBalances, a receptacle whose balances are
                // null is not added to the list at all.
                foreach (CGwReceptacleDetail cgwrdBal in cmRecptListResp.mReceptacleList)
                {
                    CashPullBalance cpBalance = new CashPullBalance(cgwrdBal.mGuid, cgwrdBal.mReceptacleID,
                        cgwrdBal.mReceptacleType);

                    if (cgwrdBal.mReceptacleBalances != null) // Null only for till Receptacle type
                    {
                        foreach (CGwReceptacleDetailBalance rdBalance in cgwrdBal.mReceptacleBalances)
                        {                            
                            ClassCashPullBalance cpBal = new ClassCashPullBalance(rdBalance.mCmItemID, rdBalance.mCashPullAmount);
                            cpBalance.AddClassCashPull(cpBal);
                        }

                        cashPullBalanceList.Add(cpBalance);
                    }
                }
            }
        }
        /// <summary>
        /// Reads the currency classes (primary and secondary) that each drawer's receptacle
        /// template allows, then sets requiresAutoAssignment. If both drawers have the primary cash
        /// class, or neither does, the flag stays false. If only one drawer has it, the flag
        /// becomes true when the other drawer holds a currency for which
        /// IsCurrencyChangeGivenInPrimary is true. A failed class read returns early with the flag
        /// false.
        /// </summary>
        internal static CommandResult AutoAssignCurrencyClassChecks(OpsProcessor OP, CGwReceptacleDetail currentDrawerReceptacleDetail,
            CGwReceptacleDetail otherDrawerReceptacleDetail, OpsText.EErrorIds noneAvailableErrorId, out bool requiresAutoAssignment)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.AutoAssignCurrencyClassChecks()"; });
            CMLogger.UltimateDebugLog(() => { return string.Format("Parameters - OP; currentDrawerReceptacleDetail: {0}; otherDrawerReceptacleDetail: {1}; noneAvailableErrorID: {2}", currentDrawerReceptacleDetail, otherDrawerReceptacleDetail, noneAvailableErrorId); });

            CommandResult result = CommandResult.Success;
            requiresAutoAssignment = false;
            List<DbCmItem> currentDrawerAssignedClasses = new List<DbCmItem>();
            result = GetAvailableCmClasses(OP, true, false, out currentDrawerAssignedClasses, currentDrawerReceptacleDetail, noneAvailableErrorId);

            if (result.IsFailed)
            {
                return result;
            }

            List<DbCmItem> otherDrawerAssignedClasses = new List<DbCmItem>();
            result = GetAvailableCmClasses(OP, true, false, out otherDrawerAssignedClasses, otherDrawerReceptacleDetail, noneAvailableErrorId);

            if (result.IsFailed)
            {
                return result;
            }

            // Find Cash CM Class IDs for both drawers to determine if it needs be Auto Assigned
            CmItemID primaryClassID = GetCashCmClassId(OP);

            // Both checks look for the id returned by GetCashCmClassId in the filtered class
            // lists.
            bool currentDrawerHasPrimaryCashClass = currentDrawerAssignedClasses.Count(i => i.CmItemID == primaryClassID) != 0;
            bool otherDrawerHasPrimaryCashClass = otherDrawerAssignedClasses.Count(i => i.CmItemID == primaryClassID) != 0;

            // Tills - do not auto assign if both tills have primary currency assigned
            if (currentDrawerHasPrimaryCashClass)
            {
                if (otherDrawerHasPrimaryCashClass)
                {
                    return result;
                }

                // If one contains Primary Currency, then check the second drawer to determine if a 
                // secondary currency needs to be auto-assigned.
                foreach (DbCmItem dbci in otherDrawerAssignedClasses)
                {
                    // The primary class itself is skipped, so only the other drawer's secondary
                    // classes are tested.
                    if (dbci.CmItemID != primaryClassID && IsCurrencyChangeGivenInPrimary(OP, dbci.CurrencyObjNum))
                    {
                        requiresAutoAssignment = true;
                        break;
                    }
                }
            }
            // If primary currency is not in the current record - but there are secondary currencies                    
            else if (otherDrawerHasPrimaryCashClass)
            {
                // Check current drawer to determine if the Primary currency needs to be replaced with a secondary currency
                // Secondary classes (Primary Controls Change)
                foreach (DbCmItem dbci in currentDrawerAssignedClasses)
                {
                    // No primary id check is needed here because this branch runs only when the
                    // current drawer lacks the primary class.
                    if (IsCurrencyChangeGivenInPrimary(OP, dbci.CurrencyObjNum))
                    {
                        requiresAutoAssignment = true;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true when the currency's instance prompts for issuing change or does not issue
        /// change in another currency. If the currency or its instance cannot be read, it returns
        /// false. Example: prompt false and issue-in-other true gives false.
        /// </summary>
        internal static bool IsCurrencyChangeGivenInPrimary(OpsProcessor OP, int currencyObjNum)
        {
            bool isExlcudedFromDevices = false;
            DbCurrency currency = OP.DataStore.ReadCurrencyByNum((int)OP.CurrentWsRvcId, currencyObjNum);
            if (currency != null)
            {
                DbCurrencyInstance ci = OP.DataStore.ReadCurrencyInstanceByCurrencyID(new CurrencyID(currency.CurrencyID));
                if (ci != null)
                {
                    isExlcudedFromDevices = ci.PromptForIssingChange || !ci.IssueChangeInOther;
                }
            }
            return isExlcudedFromDevices;
        }
        /// <summary>
        /// Returns the other drawer's number and till guid for drawer 1 or 2. The result is true
        /// only when the workstation has more than one drawer and the other drawer's guid is not
        /// empty. Example: drawerNumber 2 with DrawerOneTillGuid set gives otherDrawerNumber 1 and
        /// true.
        /// </summary>
        internal static bool WorkstationHasSecondDrawerWithTillAssigned(OpsProcessor OP, int drawerNumber, out int otherDrawerNumber, out string otherTillGuid)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.WorkstationHasSecondDrawerWithTillAssigned()"; });
            CMLogger.UltimateDebugLog(() => { return string.Format("Parameters - OP; drawerNumber: {0}", drawerNumber); });

            bool hasSecondDrawerWithTillAssigned = false;
            otherTillGuid = string.Empty;
            otherDrawerNumber = 0;

            if (OP.UwsDef.CashDrawers <= 1)
            {
                // Only one drawer - return will original OP values set.
                return hasSecondDrawerWithTillAssigned;
            }
            // Check if second drawer available
            if (drawerNumber == 1) { otherDrawerNumber = 2; }
            else if (drawerNumber == 2) { otherDrawerNumber = 1; }

            // Should not Occur
            if (otherDrawerNumber == 0)
            {
                // Drawer numbers other than 1 or 2 end here with otherDrawerNumber 0 and an empty
                // guid.
                return hasSecondDrawerWithTillAssigned;
            }

            // Initial retrieval of Tills for Auto Assigment 
            if (otherDrawerNumber == 1)
            {
                otherTillGuid = OP.UwsDef.DrawerOneTillGuid;
            }
            else if (otherDrawerNumber == 2)
            {
                otherTillGuid = OP.UwsDef.DrawerTwoTillGuid;
            }

            // Determine if Auto Assignment should occur for currency
            hasSecondDrawerWithTillAssigned = !string.IsNullOrEmpty(otherTillGuid);
            return hasSecondDrawerWithTillAssigned;
        }
        /// <summary>
        /// With zero or one start amount, shows one message with the employee name and the amount
        /// (0 when the list is empty). With more, shows a heading plus one line per start amount,
        /// in the order GetAvailableCmClasses returns. Start amounts whose class is not in that
        /// list are not shown.
        /// </summary>
        internal static void DisplayOpenServerBankMessage(OpsProcessor OP, List<ClassStartAmount> startAmounts)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.DisplayOpenServerBankMessage()"; });
            CMLogger.UltimateDebugLog(() => { return string.Format("Parameters - OP; startAmounts: {0}", startAmounts); });

            if (startAmounts.Count <= 1)
            {
                decimal startAmt = 0;
                if (startAmounts.Count == 1)
                {
                    startAmt = startAmounts.FirstOrDefault().Amount;
                }

                OP.ShowMessage(OpsText.EActionIds.CashMgtOpenBankMsg, OP.EmplSession.Employee.CheckNameOrFirstNameOrLastName,
                    OP.CurrencyToString(startAmt));
            }
            else
            {
                string text = string.Format(new TransTextString(OpsText.EActionIds.CashMgtOpenBankWithClasses, OP.Text).
                    GetString(OP.CurrentLangId), OP.EmplSession.Employee.CheckNameOrFirstNameOrLastName);
                List<DbCmItem> availableCmClasses = new List<DbCmItem>();
                // No destination receptacle is passed, so no template filtering applies and all of
                // the revenue center's classes are candidates.
                GetAvailableCmClasses(OP, false, false, out availableCmClasses, null, OpsText.EErrorIds.NoClasses);

                foreach (DbCmItem availClass in availableCmClasses)
                {
                    foreach (ClassStartAmount slAmount in startAmounts)
                    {
                        if (slAmount.CmItem.CmItemID == availClass.CmItemID)
                        {
                            // A decimal places value of -1 falls back to default currency
                            // formatting. Any other value formats the amount with that many
                            // places.
                            int decimalPlaces = slAmount.CmItem.DecimalPlaces(OP.DataStore, (int)OP.CurrentWsRvcId);
                            string formatedCurrencyAmt = string.Empty;
                            if (decimalPlaces == -1)
                            {
                                formatedCurrencyAmt = OP.CurrencyToString(slAmount.Amount);
                            }
                            else
                            {
                                formatedCurrencyAmt = OP.CurrencyToString(slAmount.Amount, decimalPlaces);
                            }
                            text += string.Format("\n {0}: {1}",  slAmount.CmItem.GetName(), formatedCurrencyAmt);
                        }
                    }                    
                }
                OP.ShowMessage(text);
            }
        }
        /// <summary>
        /// Saves the transfer with its full amount. The transfer journal is written only after the
        /// save succeeds, and a failed save returns that failure with no journal entry.
        /// </summary>
        internal static CommandResult PerformSourceTransferOnClose(BaseTransferInfo transfer)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.PerformSourceTransferOnClose()"; });
            CMLogger.UltimateDebugLog(() => { return string.Format("Parameters - transfer: {0}", transfer); });

            CommandResult result = SaveTransferInDatabase(transfer, transfer.Amount);
            if (result.IsFailed)
            {
                return result;
            }
            WriteTransferJournal(transfer);
            return result;
        }

        #region Receptacle Balances

        /// <summary>
        /// Returns the balance entry whose class id matches cmClass. It returns null when the
        /// receptacle reports zero balances or no entry matches. The balances array is read only
        /// when the count is above zero.
        /// </summary>
        internal static CGwReceptacleDetailBalance GetReceptacleClassBalance(CGwReceptacleDetail receptacleDetail, DbCmItem cmClass)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.GetReceptacleClassBalance()"; });
            CMLogger.UltimateDebugLog(() => { return string.Format("Parameters - receptacleDetail: {0}; cmClass: {1}", receptacleDetail, cmClass); });

            if (receptacleDetail.mReceptacleBalancesCount > 0)
            {
                foreach (CGwReceptacleDetailBalance bal in receptacleDetail.mReceptacleBalances)
                {
                    if (bal.mCmItemID == cmClass.CmItemID.Value)
                        return bal;
                }
            }
            return null;
        }

        #endregion Receptacle Balances
    }
}
