/*
 * Supports cash-management work at a point-of-sale workstation. It looks up receptacle details,
 * picks the server bank template that applies to an operator, and turns a count sheet into a count
 * request and then into journal print data. It also decides whether a tender, discount or service
 * charge may be posted, and whether that posting goes to a till or a server bank. PaymentAllowed,
 * DiscountAllowed and ServiceChargeAllowed all go through CommandAllowed. CommandAllowed calls
 * VerifyTillAssigned and then hands off to the till-banking or server-banking path. These paths
 * share state through the guest check's accounting method, its server bank guid and name, and
 * OP.CashManagementData.ActiveCashDrawer. BuildCountJournalData reads the request that
 * BuildCountRequest produced, so the two must be called in that order.
 */
using Elmetor.CashManagement;
using Elmetor.LES.EGateway;
using Elmetor.Ops;
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.Hardware;
using Elmetor.Ops.IntegratedCashManagement;
using Elmetor.Ops.PosCoreText;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Posting;
using static Elmetor.PosCore.Posting.JournalFormatter;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Transaction;
using Elmetor.TotalsPosting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Elmetor.Ops.CashManagement
{
    static partial class ReceptacleHelper
    {
        /// <summary>
        /// Reads the receptacle record by id, fetches the receptacle details of that record's type,
        /// and picks the detail whose receptacle id matches. It fails if the record is missing, if
        /// the detail query fails, or if the query returns nothing.
        /// </summary>
        internal static CommandResult GetSourceReceptacleDetail(OpsProcessor op, long receptacleId, OperationalParameters opParams, out CGwReceptacleDetail sourceReceptacleDetail)
        {
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.GetSourceReceptacleDetail()");
            CMLogger.UltimateDebugLog(() => "Parameters - OP; receptacleId: " + receptacleId + "; opParams: " + opParams);

            // Cleared first, so every early return hands back a null detail.
            sourceReceptacleDetail = null;

            var sourceReceptacle = op.DataStore.ReadCmReceptacleByID(op.CurrentWsRvcId, new DbKey.CmReceptacleID(receptacleId));
            if (sourceReceptacle == null)
            {
                // Receptacle not found
                return new CommandResult(OpsText.EErrorIds.CommandHasBeenEnabled);
            }

            IList<CGwReceptacleDetail> receptacleDetailsList;

            // Only the receptacle type comes from the record; every other filter argument is
            // passed as false, zero or null.
            CommandResult result = GetReceptacleDetailsList(op, (Elmetor.CashManagement.CMReceptacleType)sourceReceptacle.CmReceptacleType, false, (CMReceptacleState)0, null, 0, false, 0, out receptacleDetailsList);
            if (result.IsFailed)
            {
                return result;
            }

            if (receptacleDetailsList == null || !receptacleDetailsList.Any())
            {
                return new CommandResult(OpsText.EErrorIds.InsufficientBalanceOverShort, sourceReceptacle.Name);
            }

            // If no detail matches the id, the method still returns the successful query result
            // with a null detail, so callers must check for null.
            sourceReceptacleDetail = receptacleDetailsList.FirstOrDefault(dtl => dtl.mReceptacleID == sourceReceptacle.CmReceptacleID.Value);

            return result;
        }

        /// <summary>
        /// Uses the signed-in employee session for the template lookup.
        /// </summary>
        internal static DbCmReceptacleTemplate GetServerBankTemplate(OpsProcessor OP)
        {
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.GetServerBankTemplate(OpsProcessor OP)");
            CMLogger.UltimateDebugLog(() => "Parameters - OP");
            return GetServerBankTemplate(OP, OP.EmplSession);
        }

        /// <summary>
        /// Resolves the template number through a fallback chain in which zero means not set:
        /// operator, then employee class, then the revenue center's cash-management parameter. For
        /// example, operator 0 and class 12 reads template 12. If all three are zero, template
        /// number 0 is read.
        /// </summary>
        internal static DbCmReceptacleTemplate GetServerBankTemplate(OpsProcessor OP, EmployeeSession emplSession)
        {
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.GetServerBankTemplate(OpsProcessor OP, EmployeeSession emplSession)");
            CMLogger.UltimateDebugLog(() => "Parameters - OP; emplSession");

            int template = emplSession.Operator.ServerBankingTemplateObjNum;
            if (template == 0)
            {
                template = emplSession.EmployeeClass.ServerBankingTemplateObjNum;
            }
            if (template == 0)
            {
                template = OP.TransactionState.RvcParm.CmParameter.ServerBankingTemplateObjNum;
            }

            return OP.DataStore.ReadCmReceptacleTemplateByNum(OP.CurrentWsRvcId, template);
        }

        /// <summary>
        /// If the receptacle detail belongs to an operator other than the signed-in one, this
        /// builds a session for that operator so the template chain uses that operator's settings.
        /// If the operator record is not found, the current session is used.
        /// </summary>
        internal static DbCmReceptacleTemplate GetServerBankTemplate(OpsProcessor OP, CGwReceptacleDetail receptacleDetail)
        {
            CMLogger.UltimateDebugLog(() => "ReceptacleHelper.GetServerBankTemplate(OpsProcessor OP, CGwReceptacleDetail receptacleDetail)");
            CMLogger.UltimateDebugLog(() => "Parameters - OP; receptacleDetail: " + receptacleDetail.mCmReceptacleDetailID);

            EmployeeSession emplSession = OP.EmplSession;

            if (OP.EmplSession.Operator.OperatorID != receptacleDetail.mOperatorID)
            {
                DbOperator opDef = OP.DataStore.ReadOperatorByID(OP.CurrentWsRvcId, new DbKey.OperatorID(receptacleDetail.mOperatorID));
                if (opDef != null)
                {
                    EmployeeSession empSession = new EmployeeSession();
                    // Loads employee and employee-class definitions for the owning employee; the
                    // class level of the fallback chain depends on this.
                    empSession.ReadDefinitions(OP.DataStore, opDef.EmployeeID);
                    if (empSession != null)
                    {
                        emplSession = empSession;
                        // Set after ReadDefinitions so the first level of the chain reads the
                        // detail's operator.
                        emplSession.Operator = opDef;
                    }
                }
            }

            return GetServerBankTemplate(OP, emplSession);
        }

        /// <summary>
        /// Flattens the count sheet into a request. Each entry in a denominated or non-denominated
        /// group becomes one unit detail. Each item becomes one class detail and one transaction,
        /// plus one extra transaction per threshold variance value when its threshold is exceeded.
        /// Entries in groups of any other kind are not sent.
        /// </summary>
        internal static CGwICMCountReq BuildCountRequest(OpsProcessor OP, CountSheet countSheet, CGwReceptacleDetail receptacleDetail, bool isSave)
        {
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.BuildCountRequest()");
            CMLogger.UltimateDebugLog(() => "Parameters - OP; countSheet; receptacleDetail: " + receptacleDetail.mCmReceptacleDetailID + "; isSave: " + isSave);

            CGwICMCountReq countRequest = new CGwICMCountReq();
            countRequest.mHierStrucID = receptacleDetail.mHierStrucID;
            countRequest.mCountsheetID = (long)countSheet.DbCountSheet.CmCountSheetID;
            countRequest.mReference = countSheet.Reference;
            // The drawer number is derived from the receptacle guid, not taken from the count
            // sheet.
            countRequest.mDrawerNumber = GetDrawerNumber(OP, receptacleDetail.mGuid);

            List<CGwICMCountUnitDetail> cgwUnitDetails = new List<CGwICMCountUnitDetail>();

            foreach (Page page in countSheet.Pages)
            {
                foreach (IGroup group in page.Groups)
                {
                    foreach (ICountSheetEntry item in group.Entries)
                    {
                        CGwICMCountUnitDetail cgwUnitDetail = new CGwICMCountUnitDetail();

                        // Denominated entries carry a quantity and an item unit id.
                        // Non-denominated entries carry an amount and a reference number but no
                        // quantity.
                        if (group is DenominatedGroup)
                        {
                            DenominatedEntry entry = item as DenominatedEntry;

                            cgwUnitDetail.mCmItemID = group.ItemID.Value;
                            cgwUnitDetail.mCmItemName = entry.Name;
                            cgwUnitDetail.mCountsheetGroupID = (long)group.GroupID;
                            cgwUnitDetail.mQuantity = entry.Count;
                            cgwUnitDetail.mAmount = entry.Total;
                            cgwUnitDetail.mItemUnitID = entry.ItemUnitID.Value;

                            cgwUnitDetails.Add(cgwUnitDetail);
                        }
                        else if (group is NonDenominatedGroup)
                        {
                            NonDenominatedEntry nonDenominatedEntry = item as NonDenominatedEntry;

                            cgwUnitDetail.mCmItemID = group.ItemID.Value;
                            cgwUnitDetail.mCmItemName = nonDenominatedEntry.Name;
                            cgwUnitDetail.mCountsheetGroupID = (long)group.GroupID;
                            cgwUnitDetail.mAmount = nonDenominatedEntry.Amount;
                            cgwUnitDetail.mReference = nonDenominatedEntry.ReferenceNbr;

                            cgwUnitDetails.Add(cgwUnitDetail);
                        }
                    }
                }
            }

            List<CGwICMCountClassDetail> cgwClassDetails = new List<CGwICMCountClassDetail>();
            List<CGwICMTransactionDetail> cgwTransDetails = new List<CGwICMTransactionDetail>();

            // Walks the item dictionary's values, so the class and transaction order follows
            // dictionary enumeration.
            foreach (Item item in countSheet.Items.Values)
            {
                CGwICMCountClassDetail cgwClassDetail = new CGwICMCountClassDetail();
                cgwClassDetail.mItemID = (long)item.ItemID;
                cgwClassDetail.mAmount = item.Counted;
                cgwClassDetail.mVariance = item.Variance;
                cgwClassDetail.mExpectedAmount = item.Expected;
                // The adjustment is always sent as zero; only counted, expected and variance come
                // from the item.
                cgwClassDetail.mAdjustment = 0;
                cgwClassDetail.mClassName = item.Name.GetString(OP.CurrentLangId);
                cgwClassDetails.Add(cgwClassDetail);

                // A saved count is posted as a Set transaction and an unsaved one as a Count
                // transaction. This matches the Completed or Active state set at the end.
                Elmetor.CashManagement.CMTransactionType transType = isSave ? Elmetor.CashManagement.CMTransactionType.Set : Elmetor.CashManagement.CMTransactionType.Count;
                CGwICMTransactionDetail transDetail = GetNewTransactionDetail(countRequest,
                                                                              receptacleDetail,
                                                                              transType,
                                                                              OP);

                transDetail.mOverShortAmount = item.Variance;
                transDetail.mClassId = (long)item.ItemID;
                transDetail.mIncludeStartAmountInCounts = countSheet.DbCmReceptacleTemplate.IncludeStartAmountInCount;
                transDetail.mAmount = item.Counted;
                // The ternary only copies the boolean from AffectsCashPull.
                transDetail.mAffectsCashPull = ReceptacleHelper.AffectsCashPull(item.DbItem, transDetail) ? true : false;
                transDetail.mReasonId = item.ReasonID;
                transDetail.mReasonName = item.ReasonName;

                // The start amount is filled only for the cash class or items that affect cash
                // pull. It defaults to the receptacle's start amount and is then replaced by the
                // start amount of the balance entry for the same item. For example, with a
                // receptacle start of 200 and a balance for item 5 starting at 100, item 5 gets
                // 100.
                if (transDetail.mCashClassId == transDetail.mClassId || transDetail.mAffectsCashPull)
                {
                    transDetail.mOverShortAmount = item.Variance;
                    transDetail.mStartAmount = receptacleDetail.mStartAmount;

                    if (receptacleDetail.mReceptacleBalancesCount > 0)
                    {
                        foreach (CGwReceptacleDetailBalance balance in receptacleDetail.mReceptacleBalances)
                        {
                            if (balance.mCmItemID == (long)item.ItemID)
                            {
                                transDetail.mStartAmount = balance.mStartAmount;
                                break;
                            }
                        }
                    }
                }

                cgwTransDetails.Add(transDetail);

                // Adds one ThresVariance transaction per value in ThresholdVariance, each carrying
                // the counted amount as its balance. Two variance values give two extra
                // transactions for the item.
                if (item.ThresholdExceeded)
                {
                    for (int i = 0; i < item.ThresholdVariance.Count; i++)
                    {
                        Elmetor.CashManagement.CMTransactionType transVarType = Elmetor.CashManagement.CMTransactionType.ThresVariance;
                        CGwICMTransactionDetail transVarDetail = GetNewTransactionDetail(countRequest,
                                                                                         receptacleDetail,
                                                                                         transVarType,
                                                                                         OP);

                        transVarDetail.mClassId = (long)item.ItemID;
                        transVarDetail.mBalance = item.Counted;
                        transVarDetail.mActivityInfoID = item.ThresholdNameID;
                        transVarDetail.mAmount = item.ThresholdVariance[i];
                        cgwTransDetails.Add(transVarDetail);
                    }
                }
            }

            // The request carries explicit count fields next to each array, and consumers such as
            // BuildCountJournalData test those counts before reading the arrays.
            countRequest.mClassDetailsCount = cgwClassDetails.Count;
            countRequest.mClassDetails = cgwClassDetails.ToArray();
            countRequest.mUnitDetailsCount = cgwUnitDetails.Count;
            countRequest.mUnitDetails = cgwUnitDetails.ToArray();
            countRequest.mTransDetailsCount = (long)cgwTransDetails.Count;
            countRequest.mTransDetailList = cgwTransDetails.ToArray();
            countRequest.mCountState = (short)(isSave ? CGwICMCountReq.CountState.Completed : CGwICMCountReq.CountState.Active);

            return countRequest;
        }

        /// <summary>
        /// Builds journal print data from the count sheet and from a request produced by
        /// BuildCountRequest. Class and unit lines are copied from the request arrays, and decimal
        /// places are looked up per item id.
        /// </summary>
        internal static ICMTillCountData BuildCountJournalData(OpsProcessor OP, CountSheet countSheet, CGwICMCountReq countRequest, ITranslatableString receptacleName)
        {
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.BuildCountJournalData()");
            CMLogger.UltimateDebugLog(() => "Parameters - OP; countSheet; countRequest; receptacleName: " + receptacleName);

            ICMTillCountData countData = new ICMTillCountData();

            countData.AssignedToEmployee = OP.CheckSession.EmplSession.Employee;
            // The journal data holds the count sheet's own detail object, so the failed count
            // written next also changes the detail the count sheet holds.
            countData.RecepacleDetail = countSheet.ReceptacleDetail;
            countData.ReceptacleName = receptacleName;
            countData.Reference = countSheet.Reference;
            countData.Reason = countSheet.GetSelectedReasonTranslatableString();
            countData.RecepacleDetail.mFailedCount = countSheet.FailedCount;
            // Without a cash-count threshold, MaxAttemptCount keeps its default.
            if (countSheet.DbCmCountCashThreshold != null)
            {
                countData.MaxAttemptCount = countSheet.DbCmCountCashThreshold.MaxCountAttempts;
            }
            // The drawer number is narrowed to a byte for the journal data.
            countData.DrawerNumber = (byte)GetDrawerNumber(OP, countData.RecepacleDetail.mGuid);

            List<ICMCountClassDetail> classDetails = new List<ICMCountClassDetail>();

            // Arrays are only walked when their count field is positive, so a request with zero
            // counts yields empty lists rather than touching the arrays.
            if (countRequest.mClassDetailsCount > 0)
            {
                foreach (CGwICMCountClassDetail item in countRequest.mClassDetails)
                {
                    ICMCountClassDetail classDetail = new ICMCountClassDetail()
                    {
                        ClassName = item.mClassName,
                        Amount = item.mAmount,
                        ExpectedAmount = item.mExpectedAmount,
                        Variance = item.mVariance,
                        DecimalPlaces = GetClassDecimalPlaces(OP, item.mItemID)
                    };
                    classDetails.Add(classDetail);
                }
            }

            List<ICMCountUnitDetail> unitDetails = new List<ICMCountUnitDetail>();

            if (countRequest.mUnitDetailsCount > 0)
            {

                foreach (CGwICMCountUnitDetail item in countRequest.mUnitDetails)
                {
                    ICMCountUnitDetail unitDetail = new ICMCountUnitDetail()
                    {
                        ItemName = item.mCmItemName,
                        Amount = item.mAmount,
                        Reference = item.mReference,
                        Quantity = item.mQuantity,
                        DecimalPlaces = GetClassDecimalPlaces(OP, item.mCmItemID)
                    };
                    unitDetails.Add(unitDetail);
                }
            }

            countData.ClassDetails = classDetails;
            countData.UnitDetails = unitDetails;

            return countData;
        }

        /// <summary>
        /// Checks that a till is assigned to this workstation and returns its receptacle details.
        /// As a side effect it sets the active cash drawer and can assign the current employee to
        /// the till.
        /// </summary>
        internal static CommandResult VerifyTillAssigned(OpsProcessor OP, out IList<CGwReceptacleDetail> receptacleDetailsList, bool getCashBalance)
        {
            receptacleDetailsList = null;

            // With no cash drawers configured, this returns Success while the details list stays
            // null; callers that need till details must handle that case.
            if (OP.UwsDef.CashDrawers == 0)
            {
                return CommandResult.Success; // till banking not available when not set-up as tender station - defining till paper printers is enough not to have a tender station.
            }

            if (!Hardware.CashDrawers.HasTillAssigned(OP))
            {
                return new CommandResult(OpsText.EErrorIds.TillNotAssigned);
            }

            TillReceptacle receptacle = new TillReceptacle(OP, OpsText.ETitlesIds.AssignTill);
            // Requires the operator to be assigned to the receptacle only when an operator is
            // active and lacks assigned-receptacle access.
            receptacle.OpParameters.RequireOperatorToBeAssigned = OP.EmplSession.OperatorActive && !OP.EmplSession.Operator.AllowAssignedReceptacleAccess;

            CommandResult cmdResult = receptacle.GetWorkstationTillDetails(out receptacleDetailsList, getCashBalance);
            if (cmdResult.IsFailed)
            {
                return cmdResult;
            }

            if (receptacleDetailsList == null || receptacleDetailsList.Count == 0)
            {
                return new CommandResult(OpsText.EErrorIds.AssignedToNoUser);
            }

            CGwReceptacleDetail detail = null;

            // ActiveCashDrawer is overwritten on every pass and the first detail with a nonzero
            // drawer wins. If none has one, ActiveCashDrawer ends at 0 and TillNotAssigned is
            // returned.
            foreach (CGwReceptacleDetail rvDetail in receptacleDetailsList)
            {
                OP.CashManagementData.ActiveCashDrawer = GetDrawerNumber(OP, rvDetail.mGuid);
                if (OP.CashManagementData.ActiveCashDrawer != 0)
                {
                    detail = rvDetail;
                    break;
                }
            }

            if (detail == null)
            {
                return new CommandResult(OpsText.EErrorIds.TillNotAssigned);
            }

            // Auto-assigns the current employee only when the till has no user yet and allows
            // users.
            if (detail.mUserNotAssigned && detail.IsAllowUsers)
            {
                AssignEmployeeToTill(OP, detail, OP.CashManagementData.ActiveCashDrawer, OP.TransactionState.EmployeeSession.Employee);
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Service charges not flagged as affecting cash management are allowed without any check;
        /// flagged ones skip the cash pull threshold check.
        /// </summary>
        internal static CommandResult ServiceChargeAllowed(OpsProcessor OP, DbServiceCharge svcChg, DbKey.CmItemID cmItemId)
        {
            if (svcChg.AffectsCashManagement)
            {
                return CommandAllowed(OP, svcChg.Name, false, cmItemId);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Same rule as service charges: only discounts that affect cash management are checked,
        /// and never against the cash pull threshold.
        /// </summary>
        internal static CommandResult DiscountAllowed(OpsProcessor OP, DbDiscount discount, DbKey.CmItemID cmItemId)
        {
            if (discount.AffectsCashManagement)
            {
                return CommandAllowed(OP, discount.Name, false, cmItemId);
            }
            return CommandResult.Success;
        }

        internal static CommandResult PaymentAllowed(OpsProcessor OP, DbTenderMedia tmedDef, DbKey.CmItemID cmItemId)
        {
            // Only cash and credit tenders ask for the cash pull threshold check, and that check
            // only runs on the server-banking path with an open session.
            bool checkCashPullThreshold = tmedDef.TendMedType == TenderTypes.Cash || tmedDef.TendMedType == TenderTypes.Credit;

            if (tmedDef.AffectsCashManagement)
            {
                return CommandAllowed(OP, tmedDef.Name, checkCashPullThreshold, cmItemId);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Decides whether a posting for this cash-management item may go ahead, and to which
        /// receptacle kind. Both exclusion flags start true. A follow-guest operator can clear the
        /// server bank flag, and any assigned till whose template includes the item clears the till
        /// flag. If both stay excluded, the call is rejected. Follow-guest operators with an
        /// included server bank take the server-banking path; everyone else takes the till path.
        /// </summary>
        private static CommandResult CommandAllowed(OpsProcessor OP, ITranslatableString name, bool checkCashPullThreshold, DbKey.CmItemID cmItemId)
        {
            if (!OP.TransactionState.RvcParm.CmParameter.EnableCashManagement)
            {
                return CommandResult.Success;
            }

            CMAccountingMethod operAccountingMethod = OP.EmplSession.Operator.CMAccountingMethodID;
            if (operAccountingMethod == CMAccountingMethod.Unknown)
            {
                // An operator without an accounting method cannot post items that affect cash
                // management.
                return new CommandResult(OpsText.EErrorIds.CashManagementAccountingMethodMissing);
            }

            bool tillBankingExcluded = false;
            bool serverBankExcluded = false;
            IList<CGwReceptacleDetail> tillReceptacleDetailsList = null;

            // set class exclusion assuming no till and no server bank
            tillBankingExcluded = true;
            serverBankExcluded = true;

            // check if the class is excluded from follow the guest accounting method.
            DbCmReceptacleTemplate serverBankTemplate = null;
            // Read once and reused for the server bank check and for every till template check.
            DbCmItem cmItem = OP.DataStore.ReadCmItemByID(OP.CurrentWsRvcId, cmItemId);

            if (operAccountingMethod == CMAccountingMethod.FollowGuest)
            {
                serverBankTemplate = ReceptacleHelper.GetServerBankTemplate(OP);

                serverBankExcluded = ReceptacleHelper.IsClassExcluded(cmItem, serverBankTemplate);

                // Once the check already follows the guest, there is no till fallback: an excluded
                // item is rejected and an included one is allowed at once.
                if (OP.CheckSession.GuestCheck.AccountingMethod == CMAccountingMethod.FollowGuest)
                {

                    if (serverBankExcluded)
                    {
                        return new CommandResult(OpsText.EErrorIds.ClassNotIncludedInCountSheetCustomMessage, name);
                    }

                    return CommandResult.Success;
                }
            }

            List<CGwReceptacleDetail> certifiedReceptacleDetailList = new List<CGwReceptacleDetail>();
            // A failed till verification is not returned here; it only leaves tillBankingExcluded
            // true.
            if (VerifyTillAssigned(OP, out tillReceptacleDetailsList, false).IsSuccess)
            {
                if (tillReceptacleDetailsList != null && tillReceptacleDetailsList.Count > 0)
                {
                    foreach (CGwReceptacleDetail receptacleDetail in tillReceptacleDetailsList)
                    {
                        DbCmReceptacle tillReceptacle = OP.DataStore.ReadCmReceptacleByID(OP.CurrentWsRvcId, new DbKey.CmReceptacleID(receptacleDetail.mReceptacleID));
                        if (tillReceptacle != null)
                        {
                            // read the template so set class exclusion assuming that there is till
                            serverBankTemplate = OP.DataStore.ReadCmReceptacleTemplateByNum(OP.CurrentWsRvcId, tillReceptacle.CmReceptacleTemplateObjNum);

                            if (!ReceptacleHelper.IsClassExcluded(cmItem, serverBankTemplate))
                            {
                                tillBankingExcluded = false;
                                certifiedReceptacleDetailList.Add(receptacleDetail);
                            }
                        }
                    }

                    // Only tills whose template includes the item are passed on, so the
                    // server-banking path offers the till only when one of them qualifies.
                    tillReceptacleDetailsList = certifiedReceptacleDetailList;

                }
            }

            // For example, a till-method operator never clears serverBankExcluded, so the call
            // fails here unless some assigned till's template includes the item.
            if (tillBankingExcluded && serverBankExcluded)
            {
                return new CommandResult(OpsText.EErrorIds.ClassExcludedFromTillAndServerBank, name);
            }

            if (operAccountingMethod == CMAccountingMethod.FollowGuest && !serverBankExcluded)
            {
                return CommandAllowedWhenServerBanking(OP, name, checkCashPullThreshold, tillReceptacleDetailsList);
            }

            // Operators not using follow-guest always arrive here with serverBankExcluded true.
            return CommandAllowedWhenTillBanking(OP, name, serverBankExcluded);
        }

        /// <summary>
        /// Till-banking path. If the server bank is not excluded and the employee has an open
        /// server bank, it first offers to post there instead. Otherwise it requires cash drawers
        /// and a docked station, and marks the check as till-accounted.
        /// </summary>
        private static CommandResult CommandAllowedWhenTillBanking(OpsProcessor OP, ITranslatableString name, bool serverBankExcluded)
        {
            if (!serverBankExcluded)
            {
                // Confirm the use of the server bank if any is up.
                IList<CGwReceptacleDetail> serverBankReceptacleDetailsList;
                if (GetReceptacleDetailsList(OP, CMReceptacleType.ServerBank, false, 0, OP.EmplSession, OP.UwsDef.WorkstationID, false, 0, out serverBankReceptacleDetailsList).IsSuccess)
                {
                    if (serverBankReceptacleDetailsList != null && serverBankReceptacleDetailsList.Count > 0)
                    {
                        if (OP.AskQuestion(OpsText.EConfirmIds.AllowUpToServerBank, name))
                        {
                            // Accepting binds the check to the first open server bank and clears
                            // the active drawer, because the check no longer posts to a till.
                            OP.CheckSession.GuestCheck.ServerBankReceptacleGuid = serverBankReceptacleDetailsList[0].mGuid;
                            OP.CheckSession.GuestCheck.AccountingMethod = CMAccountingMethod.FollowGuest;
                            OP.CashManagementData.ActiveCashDrawer = 0;
                            return CommandResult.Success;
                        }
                    }
                }
            }

            if (OP.UwsDef.CashDrawers == 0)
            {
                return new CommandResult(OpsText.EErrorIds.TillIsUnknown);
            }
            // No cash drawer for undocked tablet even when till paper printer is assigned.
            if (OP.MStation.IsUndockedTablet)
            {
                return new CommandResult(OpsText.EErrorIds.NotAvailableForUndockedTablet);
            }

            // Set only after both hardware checks pass, so a rejected call leaves the check's
            // accounting method unchanged.
            OP.CheckSession.GuestCheck.AccountingMethod = CMAccountingMethod.Till;

            return CommandResult.Success;
        }

        /// <summary>
        /// Server-banking path. It first offers the till when a qualifying till and cash drawers
        /// exist. Otherwise it looks up the employee's open server bank session and either reuses
        /// it, checking cash pull thresholds for cash and credit tenders, or confirms, authorizes
        /// and opens a new one. It ends by marking the check follow-guest and clearing the active
        /// drawer.
        /// </summary>
        private static CommandResult CommandAllowedWhenServerBanking(OpsProcessor OP, ITranslatableString name, bool checkCashPullThreshold, IList<CGwReceptacleDetail> tillReceptacleDetailsList)
        {
            // Confirm the use of the Till.
            if (tillReceptacleDetailsList != null && tillReceptacleDetailsList.Count > 0 && OP.UwsDef.CashDrawers > 0)
            {
                if (OP.AskQuestion(OpsText.EConfirmIds.AllowUpToTill, name))
                {
                    OP.CheckSession.GuestCheck.AccountingMethod = CMAccountingMethod.Till;

                    return CommandResult.Success;
                }
            }

            // Get a server bank receptacle detail from EGateway.
            IList<CGwReceptacleDetail> receptacleDetailsList;
            CommandResult result = GetReceptacleDetailsList(OP, CMReceptacleType.ServerBank, true, 0, OP.EmplSession, OP.UwsDef.WorkstationID, false, 0, out receptacleDetailsList);

            if (result.IsFailed)
            {
                // Only a NotFound inner result is tolerated, meaning there is no session yet; any
                // other failure is returned unchanged.
                if ((EPosCoreResultIds)result.InnerResult.IdEnum == EPosCoreResultIds.NotFound)
                {
                    // There is no open server bank session yet. Confirm the start of a new session to use for
                    // the guest check.
                    result = CommandResult.Success;
                }
                else
                {
                    return result;
                }
            }

            // After NotFound the list may be null, which makes openSession false and leads to the
            // new-session branch.
            bool openSession = receptacleDetailsList != null && receptacleDetailsList.Count > 0;

            if (openSession)
            {
                // When several sessions are returned, the first one is used for the check.
                OP.CheckSession.GuestCheck.ServerBankReceptacleGuid = receptacleDetailsList[0].mGuid;
                OP.CheckSession.GuestCheck.ServerBankName = receptacleDetailsList[0].mReference;
            }

            // continue with existing server bank session. Just update the IoS.
            if (openSession)
            {
                if (checkCashPullThreshold)
                {

                    ServerBankReceptacle receptacle = new ServerBankReceptacle(OP, OpsText.ETitlesIds.CloseServerBank);
                    // A failing threshold check stops the posting before the accounting method is
                    // changed.
                    result = receptacle.CheckCashPullThresholdLevels(receptacleDetailsList, true, decimal.Zero, 0, decimal.Zero);
                    if (result.IsFailed)
                    {
                        return result;
                    }
                }

            }
            else // start a new server bank session
            {
                if (!OP.AskQuestion(OpsText.EConfirmIds.ConfirmServerBankUse))
                {
                    // Declining returns Cancelled, and the check keeps its previous accounting
                    // method.
                    return CommandResult.Cancelled;
                }

                // check for signin authorization
                if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.ClassExcludedFromTillAndServerBanking, OpsText.EAuthorizationIds.ClassNotIncludedInCountSheet))
                {
                    return CommandResult.Cancelled;
                }
                ServerBankReceptacle receptacle = new ServerBankReceptacle(OP, OpsText.ETitlesIds.OpenServerBank);
                CGwReceptacleDetail detail;
                // The opened session's detail supplies the guid and name bound to the check, just
                // as an existing session's detail does.
                result = receptacle.OpenWhenNoExistingSession(out detail);
                if (result.IsFailed)
                {
                    return result;
                }

                OP.CheckSession.GuestCheck.ServerBankReceptacleGuid = detail.mGuid;
                OP.CheckSession.GuestCheck.ServerBankName = detail.mReference;
            }

            OP.CheckSession.GuestCheck.AccountingMethod = CMAccountingMethod.FollowGuest;
            OP.CashManagementData.ActiveCashDrawer = 0;

            return CommandResult.Success;
        }

        /// <summary>
        /// Records an AdjustCount transaction against the receptacle for its cash class, tagged
        /// with the drawer number and the count sheet name, and writes it through
        /// UpdateReceptacleDetails.
        /// </summary>
        internal static CommandResult AdjustCountSheet(OpsProcessor OP, CGwReceptacleDetail receptacleDetail, string countSheetName)
        {
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.AdjustCountSheet()");
            CMLogger.UltimateDebugLog(() => "Parameters - OP; receptacleDetail: " + receptacleDetail + "; countSheetName: " + countSheetName);

            CGwICMTransactionDetail transactionDetail = GetNewTransactionDetail(receptacleDetail, Elmetor.CashManagement.CMTransactionType.AdjustCount, OP);
            transactionDetail.mDrawerNumber = (byte)GetDrawerNumber(OP, receptacleDetail.mGuid);
            transactionDetail.mClassId = transactionDetail.mCashClassId;
            transactionDetail.mCountSheetName = countSheetName;

            return UpdateReceptacleDetails(receptacleDetail, transactionDetail, Elmetor.CashManagement.CMTransactionType.AdjustCount, false, OP);
        }

        /// <summary>
        /// Finds the most recent Set or Count transaction for the receptacle guid. It keeps only
        /// those two types and takes the entry with the highest transaction detail id. For example,
        /// ids 7 (Set), 9 (Count) and 11 (another type) give 9. An empty or filtered-out list
        /// returns Success with a null transaction.
        /// </summary>
        internal static CommandResult GetLastCountTransaction(string guid, Elmetor.CashManagement.CMReceptacleType receptacleType, OpsProcessor OP, out CGwICMTransactionDetail transactionDetail)
        {
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.GetLastCountTransaction()");
            CMLogger.UltimateDebugLog(() => "Parameters - guid: " + guid + "; receptacleType: " + receptacleType + "; OP");

            transactionDetail = null;
            IList<CGwICMTransactionDetail> transactionDetailList;

            CommandResult result = GetTransactionDetails(guid, receptacleType, Elmetor.CashManagement.CMTransactionType.Set, OP, out transactionDetailList);
            if (result.IsFailed)
            {
                return result;
            }

            if (transactionDetailList == null || !transactionDetailList.Any())
            {
                return CommandResult.Success;
            }

            List<CGwICMTransactionDetail> countTransactionsList = transactionDetailList
                                                .Where(t => t.mTransactionType == (int)Elmetor.CashManagement.CMTransactionType.Set ||
                                                            t.mTransactionType == (int)Elmetor.CashManagement.CMTransactionType.Count)
                                                .ToList();

            if (countTransactionsList == null || !countTransactionsList.Any())
            {
                return CommandResult.Success;
            }

            // The Max is recomputed for every element. SingleOrDefault throws if two entries share
            // the winning id.
            transactionDetail = transactionDetailList.SingleOrDefault(item =>
                        item.mCmTransactionDetailId == countTransactionsList.Max(cgw => cgw.mCmTransactionDetailId));

            return CommandResult.Success;
        }

        /// <summary>
        /// Persists the count sheet's failed attempt count on the receptacle detail with a
        /// SetReceptacle message. It does nothing and reports success when there is no count sheet
        /// or the count is negative.
        /// </summary>
        internal static CommandResult UpdateFailedAttemptCount(
            OpsProcessor OP,
            CountSheet countSheet,
            CGwReceptacleDetail receptacleDetail,
            Elmetor.CashManagement.CMReceptacleType receptacleType)
        {
            if (countSheet == null || countSheet.FailedCount < 0)
            {
                return CommandResult.Success;
            }

            CGwRsp rsp = new CGwRsp();
            CGwICMSetReceptacleDetailReq req = new CGwICMSetReceptacleDetailReq();

            // Since this belongs to the source  receptacle
            req.mTransactionDetail = GetNewTransactionDetail(receptacleDetail, Elmetor.CashManagement.CMTransactionType.Count, OP);
            req.mTransactionDetail.mClassId = req.mTransactionDetail.mCashClassId;

            // true when we need to update failed attempts count.
            req.mUpdateFailedCount = true;
            req.mReceptacleDetail = receptacleDetail;
            // This writes the failed count into the caller's receptacle detail object as well as
            // the request.
            req.mReceptacleDetail.mFailedCount = countSheet.FailedCount;
            // The response's return code is passed by reference, so the write call can set it
            // directly on the response.
            return WriteToLocalOrCmServiceDatabase(OP, receptacleType, EMsgTypes.SetReceptacle, req, rsp, ref rsp.mReturnCode);
        }
    }
}
