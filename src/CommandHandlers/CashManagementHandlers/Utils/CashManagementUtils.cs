/*
 * Runs the cash management checks for pickups, loans, and transaction start and end, branching
 * between till banking under operator ID accounting and server bank accounting. The accounting
 * method comes from the guest check or the signed-in operator. Each path fetches receptacles and
 * balances through ReceptacleHelper before checking amounts, or cash pull thresholds through a
 * TillReceptacle or ServerBankReceptacle. The first ValidatePickupLoan overload can fill the till
 * list that the second overload then takes along with the amount. DbUdpates adds a lazily created
 * shared instance and a static lookup of the cash pull threshold attached to a receptacle's
 * template.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Elmetor.Ops;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore;
using Elmetor.CashManagement;
using Elmetor.Ops.PosCoreText;
using Elmetor.Ops.CashManagement;

namespace Elmetor.Ops.CommandHandlers.CashManagementHandlers.Utils
{
    internal static class CashManagementUtils
    {
        internal static CommandResult ValidatePickupLoan (OpsProcessor OP, 
            TenderInfo tenderInfo, ref IList<CGwReceptacleDetail> tillReceptacleList)
        {
            // When cash management is off nothing is checked and tillReceptacleList keeps the
            // caller's value; it is also left alone unless operator ID accounting applies. The
            // till lookup here skips cash balances.
            if (OP.CheckSession.RvcParm.CmParameter.EnableCashManagement)
            {
                CommandResult realtimeResult = ReceptacleHelper.PaymentAllowed(OP, 
                    tenderInfo.TmedDef, 
                    tenderInfo.CmItemId);

                if (realtimeResult.IsFailed)
                    return realtimeResult;
                
                //Validate Till Banking Pickup/Loan Availability
                if (OP.CheckSession.GuestCheck.AccountingMethod ==  CMAccountingMethod.OPERATOR_ID_ACCOUNTING_METHOD)
                {
                    realtimeResult = ReceptacleHelper.VerifyTillAssigned (OP, out tillReceptacleList, getCashBalance: false);

                    if (realtimeResult.IsFailed)
                    {
                        return realtimeResult;
                    }
                }
            }
            return CommandResult.Success;
        }

        internal static CommandResult ValidatePickupLoan (OpsProcessor OP, 
            TenderInfo tenderInfo, decimal amount, IList<CGwReceptacleDetail> tillReceptacleList)
        {
             // Returns success without checking any amount when cash management is off, when
             // CashManagementOperationsNotSupported reports true, or when the tender does not
             // affect cash management.
             CommandResult result = CommandResult.Success;
            if (!OP.CheckSession.RvcParm.CmParameter.EnableCashManagement ||
                ReceptacleHelper.CashManagementOperationsNotSupported (OP))
            {
                return result;
            }

            if (!tenderInfo.TmedDef.AffectsCashManagement)
            {
                return result;
            }

            // The balance stays 0 when the guest check uses neither till nor server bank
            // accounting, or when the helpers find no drawer or receptacle. Any positive cash
            // amount then gets eInsufficientCashInDrawer below.
            decimal availableBalance = 0;

            if (OP.CheckSession.GuestCheck.AccountingMethod == CMAccountingMethod.OPERATOR_ID_ACCOUNTING_METHOD)
            {
                result = ValidateTillBankingPickupLoan (OP, 
                    tillReceptacleList, 
                    out availableBalance);
            }
            else if (OP.CheckSession.GuestCheck.AccountingMethod == CMAccountingMethod.SERVER_BANK_ACCOUNTING_METHOD)
            {
                result = ValidateServerBankingPickupLoan (OP, 
                    out availableBalance);
            }

            if (result.IsFailed)
                return result;

            //To Verify that cash amount does not exceed available balance.
            if ((tenderInfo.TmedDef.TendMedType == TenderTypes.TMED_CASH) && (amount > availableBalance))
            {
                return new CommandResult (EErrorIds.eInsufficientCashInDrawer);
            }

            return result;
        }

        private static CommandResult ValidateTillBankingPickupLoan (OpsProcessor OP,                        
            IList<CGwReceptacleDetail> tillReceptacleDetailsList, out decimal balance)
        {
            // Zero cash drawers, or a null or empty till list, give success with a balance of 0.
            // Only the first till in the list is read, and its balance lookup does not allow
            // server bank offline access.
            balance = 0;
            CommandResult result = CommandResult.Success;
            if (OP.UwsDef.CashDrawers == 0)
            {
                return result;
            }

            if ((tillReceptacleDetailsList != null) && (tillReceptacleDetailsList.Count > 0))
            {
                CGwReceptacleDetail selectedReceptacle = tillReceptacleDetailsList.FirstOrDefault();

                result = ReceptacleHelper.GetReceptacleCashBalance (OP, 
                        CMReceptacleType.CM_TILL, 
                        serverBankOfflineAllowed: false, 
                        receptacleDetail: selectedReceptacle, 
                        balance: out balance);

                if (result.IsFailed)
                    return result;
            }
            else
            {
                return result;
            }

            return result;
        }

        private static CommandResult ValidateServerBankingPickupLoan (OpsProcessor OP,
            out decimal balance)
        {
            balance = 0;
            bool allowOfflineAccess = true;
            if (OP.OfflineState.IsOfflineState && !allowOfflineAccess)
            {
                return CommandResult.Success;
            }

            //Need to use SERVER_BANK_ACCESS_REQUEST - will get the assigned SB for the operator if there is a SB created.
            IList<CGwReceptacleDetail> serverBankList;
            // Asks for the operator's server bank receptacles in the new receptacle state,
            // allowing offline access and skipping balances. The balance of the first one is then
            // read separately, with server bank offline access not allowed.
            CommandResult result = ReceptacleHelper.GetReceptacleDetailsList (OP,
                CMReceptacleType.CM_SERVER_BANK,
                allowOfflineAccess,
                CMReceptacleState.NEW_RECEPTACLE,
                OP.EmplSession,
                filteredWorkstationId: 0,
                getCashBalance: false,
                receptacleId: 0,
                out serverBankList);

            if (result.IsFailed)
                return result;

            if ((serverBankList != null) && (serverBankList.Count > 0))
            {
                CGwReceptacleDetail selectedReceptacle = serverBankList.FirstOrDefault();

                result = ReceptacleHelper.GetReceptacleCashBalance (OP,
                    receptacleType: CMReceptacleType.CM_SERVER_BANK,
                    serverBankOfflineAllowed: false,
                    receptacleDetail: selectedReceptacle,
                    balance: out balance);

                if (result.IsFailed)
                    return result;
            }
            else
            {
                return result;
            }

            return result;
        }

        internal static CommandResult NewTransaction (OpsProcessor OP)
        {
            CommandResult result = CommandResult.Success;
            if (!OP.CheckSession.RvcParm.CmParameter.EnableCashManagement)
            {
                return result;
            }

            if (OP.EmplSession.Operator.CMAccountingMethodID == CMAccountingMethod.NONE_ACCOUNTING_METHOD)
                return result;

            // Threshold checks run before the accounting method is copied, so a failure leaves the
            // guest check's method unchanged. Only operator ID accounting is copied onto the guest
            // check here; a server bank operator's check keeps whatever method it had.
            result = NewTransactionCashPullThresholdChecks (OP);
            if (result.IsFailed)
                return result;

            if (OP.EmplSession.Operator.CMAccountingMethodID == CMAccountingMethod.OPERATOR_ID_ACCOUNTING_METHOD)
            {
                OP.CheckSession.GuestCheck.AccountingMethod = OP.EmplSession.Operator.CMAccountingMethodID;
            }

            return result;
        }

        internal static CommandResult NewTransactionCashPullThresholdChecks (OpsProcessor OP)
        {
            CommandResult result = CommandResult.Success;

            // With notification at transaction close, starting a transaction only confirms the
            // till assignment and loads cash pull balances into the session, and thresholds are
            // checked in EndTransaction. Otherwise thresholds are checked now: the server bank
            // first for server bank operators, then the till in every case.
            if (OP.CheckSession.RvcParm.CmParameter.CashPullNotificationAtTransactionClose)
            {
                result = DoTillChecks (OP);

                if (result.IsFailed)
                    return result;

                CGwICMReceptacleDetailListResp cashPullReceptacleList;
                // PopulateCheckSessionCashPullBalances runs whether or not this lookup succeeds,
                // and the lookup's result becomes the method's result.
                result = ReceptacleHelper.GetCashPullReceptacleList (OP,
                    out cashPullReceptacleList);
                ReceptacleHelper.PopulateCheckSessionCashPullBalances (OP, cashPullReceptacleList);
            }
            else
            {
                if (OP.EmplSession.Operator.CMAccountingMethodID == CMAccountingMethod.SERVER_BANK_ACCOUNTING_METHOD)
                {
                    result = DoServerBankingNewTransactionChecks (OP);
                    if (result.IsFailed)
                        return result;
                }

                result = DoTillBankingNewTransactionChecks (OP);
            }

            return result;
        }

        internal static CommandResult DoTillChecks (OpsProcessor OP)
        {
            CommandResult result = CommandResult.Success;
            if (OP.UwsDef.CashDrawers == 0)
            {
                return result;
            }

            //Validate Till Banking Pickup/Loan Availability
            IList<CGwReceptacleDetail> tillReceptacleList;

            var realtimeResult = ReceptacleHelper.VerifyTillAssigned (OP,
                out tillReceptacleList,
                getCashBalance: true);

            // A missing till fails only for operators using operator ID accounting; others pass,
            // and a workstation with no cash drawers passes before the lookup.
            bool tillAvailable = realtimeResult.IsSuccess;
            if (OP.EmplSession.Operator.CMAccountingMethodID == CMAccountingMethod.OPERATOR_ID_ACCOUNTING_METHOD && !tillAvailable)
            {
                return realtimeResult;
            }

            return result;
        }

        internal static CommandResult EndTransaction(OpsProcessor OP)
        {
            CommandResult result = CommandResult.Success;

            if (!OP.CheckSession.RvcParm.CmParameter.EnableCashManagement)
            {
                return result;
            }

            // The guest check's method wins. The operator's method is used when there is no guest
            // check or the check's method is NONE. Example: a check with NONE and an operator with
            // SERVER_BANK run the server bank checks.
            CMAccountingMethod accountMethod = CMAccountingMethod.NONE_ACCOUNTING_METHOD;
            if (OP.CheckSession.GuestCheck != null)
                accountMethod = OP.CheckSession.GuestCheck.AccountingMethod;

            if (accountMethod == CMAccountingMethod.NONE_ACCOUNTING_METHOD)
                accountMethod = OP.EmplSession.Operator.CMAccountingMethodID;

            if (accountMethod == CMAccountingMethod.SERVER_BANK_ACCOUNTING_METHOD)
            {
                result = DoServerBankingEndTransactionChecks (OP);
                if (result.IsFailed)
                    return result;
            }
            else if (accountMethod == CMAccountingMethod.OPERATOR_ID_ACCOUNTING_METHOD)
            {
                result = DoTillBankingEndTransactionChecks (OP);
                if (result.IsFailed)
                    return result;
            }

            // This is skipped when there is no guest check, as the lookup above allows for a null
            // guest check.
            if (OP.CheckSession.GuestCheck != null &&
                OP.EmplSession.Operator.CMAccountingMethodID == CMAccountingMethod.OPERATOR_ID_ACCOUNTING_METHOD)
            {
                // Runs only after the checks pass, so a failed threshold check leaves the check's
                // method unchanged.
                OP.CheckSession.GuestCheck.AccountingMethod = OP.EmplSession.Operator.CMAccountingMethodID;
            }

            return result;
        }

        private static CommandResult DoTillBankingNewTransactionChecks (OpsProcessor OP)
        {
            return CheckTillCashPullThreshold (OP, checkAllThresholdLevels: true);
        }

        private static CommandResult DoTillBankingEndTransactionChecks (OpsProcessor OP)
        {
            CommandResult result = CommandResult.Success;

            // At end, till thresholds are checked only when notification at transaction close is
            // set, read here from TransactionState rather than CheckSession.
            if (OP.TransactionState.RvcParm.CmParameter.CashPullNotificationAtTransactionClose)
            {
                result = CheckTillCashPullThreshold (OP, checkAllThresholdLevels: true);
            }

            return result;
        }

        internal static CommandResult CheckTillCashPullThreshold (OpsProcessor OP,
            Boolean checkAllThresholdLevels)
        {
            CommandResult result = CommandResult.Success;

            // This method does not itself test whether cash management is enabled; zero drawers
            // means success.
            if (OP.UwsDef.CashDrawers == 0)
            {
                return result;
            }

            IList<CGwReceptacleDetail> tillReceptacleList;
            var realtimeResult = ReceptacleHelper.VerifyTillAssigned (OP,
                out tillReceptacleList,
                getCashBalance: true);

            bool tillAvailable = realtimeResult.IsSuccess;
            // As in DoTillChecks, a missing till is an error only for operator ID accounting; for
            // other operators the threshold check is skipped and success is returned.
            if (OP.EmplSession.Operator.CMAccountingMethodID == CMAccountingMethod.OPERATOR_ID_ACCOUNTING_METHOD && !tillAvailable)
            {
                return realtimeResult;
            }

            if (tillAvailable && OP.UwsDef.CashDrawers > 0)
            {
                TillReceptacle tillReceptacle = new TillReceptacle (OP, ETitlesIds.eCashManagement);

                // Operators without assigned receptacle access must be assigned to the till for
                // the threshold check.
                tillReceptacle.OpParameters.RequireOperatorToBeAssigned = !OP.EmplSession.Operator.AllowAssignedReceptacleAccess;

                result = tillReceptacle.CheckCashPullThresholdLevels (tillReceptacleList, 
                    checkAllThresholdLevels, 
                    paidInAmount: 0M, 
                    paidInClassId: 0, 
                    prePaidInCashPullAmount: 0M);

                if (result.IsFailed)
                    return result;
            }

            return result;
        }

        #region ServerBanking CashPull and Threshold checks
        private static CommandResult DoServerBankingNewTransactionChecks (OpsProcessor OP)
        {
            bool allowOfflineAccess = true;
            if (OP.OfflineState.IsOfflineState && !allowOfflineAccess)
            {
                return CommandResult.Success;
            }

            return CheckServerBankCashPullThreshold (OP, 
                allowedOffline: allowOfflineAccess,
                checkAllThresholdLevels: true);
        }

        private static CommandResult DoServerBankingEndTransactionChecks (OpsProcessor OP)
        {
            bool allowOfflineAccess = true;
            CommandResult result = CommandResult.Success;
            if (OP.OfflineState.IsOfflineState && !allowOfflineAccess)
            {
                return CommandResult.Success;
            }

            // As with the till, server bank thresholds are checked at end only when notification
            // at transaction close is set.
            if (OP.TransactionState.RvcParm.CmParameter.CashPullNotificationAtTransactionClose)
            {
                result = CheckServerBankCashPullThreshold (OP, 
                    allowedOffline: allowOfflineAccess,
                    checkAllThresholdLevels: true);
            }

            return result;
        }

        internal static CommandResult CheckServerBankCashPullThreshold (OpsProcessor OP,
            Boolean allowedOffline, 
            Boolean checkAllThresholdLevels)
        {
            CommandResult result = CommandResult.Success;

            IList<CGwReceptacleDetail> serverBankList;
            // Reads the operator's server banks with balances included, because the threshold
            // check below uses them.
            result = ReceptacleHelper.GetReceptacleDetailsList (OP,
                CMReceptacleType.CM_SERVER_BANK,
                allowedOffline,
                CMReceptacleState.NEW_RECEPTACLE,
                OP.EmplSession,
                filteredWorkstationId: 0,
                getCashBalance: true,
                receptacleId: 0,
                out serverBankList);

            if (result.IsFailed)
            {
                //Server Bank may not be configured for the server.
                if ((EPosCoreResultIds)result.InnerResult.IdEnum == EPosCoreResultIds.CM_RECEPTACLE_NOT_FOUND)
                {
                    result = CommandResult.Success;
                }
                else
                    return result;
            }

            // A receptacle-not-found failure has become success by this point, so serverBankList
            // is tested for null before the threshold check; any other failure has already
            // returned.
            if (serverBankList != null)
            {
                ServerBankReceptacle serverBankHandle = 
                    new ServerBankReceptacle (OP, ETitlesIds.eCashManagement);
                result = serverBankHandle.CheckCashPullThresholdLevels(serverBankList, 
                    checkAllThresholdLevels, paidInAmount: 0M, paidInClassId: 0, prePaidInCashPullAmount: 0M);
            }
            return result;
        }
        #endregion
    }
    #region SingletonUpdateDB
    internal sealed class DbUdpates
    {
        /// <summary>
        /// Created once under syncRoot by Instance; volatile so threads that read it outside the
        /// lock see a fully set reference.
        /// </summary>
        private static volatile DbUdpates instance;
        private static Object syncRoot = new Object ();
        private OpsProcessor mOP;
        private DataStoreClient mDS;
        private DbUdpates (OpsProcessor OP)
        {
            this.mOP = OP;
            this.mDS = OP.DataStore;
        }

        /// <summary>
        /// The OpsProcessor from the first call is kept; OP arguments on later calls are ignored.
        /// </summary>
        public static DbUdpates Instance (OpsProcessor OP)
        {
            if (instance == null)
            {
                lock (syncRoot)
                {
                    if (instance == null)
                        instance = new DbUdpates(OP);
                }
            }
            return instance;
        }

       /// <summary>
       /// Static, so it uses its own OP argument rather than the instance's. A positive
       /// receptacleId reads that receptacle and then its template, while 0 or below falls back to
       /// the server bank template. Returns null when the receptacle or template is not found. All
       /// reads use OP.CurrentWsRvcId cast to int.
       /// </summary>
       internal static DbCmCashPullThreshold GetCashPullThreshold(Int64 receptacleId, OpsProcessor OP)
        {
            DbCmReceptacleTemplate receptacleTempl = null;
            if (receptacleId > 0)
            {
                DbCmReceptacle receptacle = OP.DataStore.ReadCmReceptacleByID(
                                                (int)OP.CurrentWsRvcId,
                                                new DbKey.CmReceptacleID (receptacleId));
                if (receptacle != null)
                {
                    receptacleTempl = OP.DataStore.ReadCmReceptacleTemplateByNum(
                                            (int)OP.CurrentWsRvcId,
                                            receptacle.CmReceptacleTemplateObjNum);
                }
            }
            else
            {
                receptacleTempl = ReceptacleHelper.GetServerBankTemplate(OP);
            }

            if (receptacleTempl != null)
            {
                return OP.DataStore.ReadCmCashPullThresholdByNum(
                    (int)OP.CurrentWsRvcId,
                    receptacleTempl.CmCashPullThresholdObjNum);
            }
            return null;
        }
    }
    #endregion
}
