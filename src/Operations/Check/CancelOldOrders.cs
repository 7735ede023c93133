/*
 * Finds open orders older than the revenue center's purge threshold and cancels each one as a
 * system operation outside any active transaction. Run logs the enabled state once per process,
 * then builds an instance that loads the threshold and calls Execute. Execute fetches old check
 * GUIDs, and for each one reads the check, builds a fresh employee and check session, picks the
 * check up, voids it between a script preview event and a post event, and posts the cancellation.
 * The processor's own check and employee sessions are saved before the loop and restored in
 * finally.
 */
using System;
using System.Collections.Generic;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.Ops;
using Elmetor.Ops.Communications;
using Elmetor.Ops.State;
using Elmetor.Ops.Void;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.CheckSharing;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using static Elmetor.PosCore.DataStore.DbRecords.GuestCheck;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Transaction;
using Elmetor.TotalsPosting;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;

namespace Elmetor.Ops.Operations.Check
{
    /// <summary>
    /// Cancels un-paid, un-closed checks left over from an application crash
    /// </summary>
    internal class CancelOldOrders
    {
        private OpsProcessor OP;
        /// <summary>
        /// Replaced for each order by SetupEnvironment; the cancel, clear and log helpers all read
        /// the current check through this field rather than through OP.CheckSession.
        /// </summary>
        private State.CheckSession CS;
        private DataStoreClient DS;
        /// <summary>
        /// Static, so only the first Run call in the process writes the startup log line, however
        /// many instances are built.
        /// </summary>
        private static bool mFirstTime = true;
        /// <summary>
        /// Overwritten in the constructor from PurgeOrderThreshold and passed to GetOldOrders as
        /// the age limit.
        /// </summary>
        private int mMinutes = 120;

        static public void Run(OpsProcessor OP)
        {
            // A threshold of zero or below turns purging off, but the once-per-process startup log
            // still records that state.
            bool enabled = OP.CheckSession.RvcParm.General.PurgeOrderThreshold > 0;
            if (mFirstTime)
            {
                mFirstTime = false;
                LogOnStartup(OP, enabled);
            }

            if (enabled)
            {
                // A new instance per call takes the threshold and check session as they stand at
                // that moment.
                CancelOldOrders self = new CancelOldOrders(OP);
                self.Execute();
            }
        }

        public CancelOldOrders(OpsProcessor op)
        {
            this.OP = op;
            CS = OP.CheckSession;
            DS = OP.DataStore;
            mMinutes = CS.RvcParm.General.PurgeOrderThreshold;
        }

        public CommandResult Execute()
        {
            // An order the operator is working on is never disturbed: the purge is skipped,
            // reported as success and left to a later call.
            if (OP.CheckSession.GuestCheck.CheckTransactionIsActive)
            {
                return CommandResult.Success;
            }

            OpsLogger.LogGeneralFlow(() => "System Cancel Order: Looking for old (zombie) orders to cancel");
            // The orphan-check prompt is shown only while the list of old orders is fetched.
            OP.SetPromptArea(OpsText.EPromptsIds.OrphanCheck);
            List<string> checkGuids = GetListOfOldChecks();
            OP.SetReadyPrompt();
            if (checkGuids.Count == 0)
            {
                // Operate silently when we don't find any checks to remove
                return CommandResult.Success;
            }

            // The loop swaps in a new check session for each order, so the operator's sessions are
            // kept here and put back in finally.
            State.CheckSession originalCheckSession = OP.CheckSession;
            Elmetor.PosCore.Transaction.EmployeeSession originalEmplSession = OP.EmplSession;
            Elmetor.PosCore.Transaction.EmployeeSession newEmplSession = null;
            object progressControl = null;

            try
            {
                string titleText = OP.GetOpsText(OpsText.ETitlesIds.OperationTitle);
                string promptText = OP.GetOpsText(OpsText.EPromptsIds.CancelingOrder);
                // Display property updates stay off during the loop and are turned back on in
                // finally, followed by one UpdateData call.
                OP.EnableUpdateDisplayProperties = false;
                progressControl = OP.ApplicationContext.StartProgress(titleText, promptText, 0);

                foreach (string checkGuid in checkGuids)
                {
                    CGwCheck check;
                    // A failed read has already been logged inside ReadCheck; the order is simply
                    // skipped.
                    if (!ReadCheck(checkGuid, out check))
                    {
                        // Almost certainly just checks that were deleted while we were reading them
                        continue;
                    }

                    try
                    {
                        // After each failing step the check's open-on-system state is cleared
                        // through the current CS before moving to the next order.
                        if (!SetupEnvironment(check, newEmplSession))
                        {
                            ClearCheckOpenOnSystem();
                            continue;
                        }

                        if (!AddCheckToCheckSession(check))
                        {
                            ClearCheckOpenOnSystem();
                            continue;
                        }

                        if (!CancelTheCheck())
                        {
                            ClearCheckOpenOnSystem();
                            continue;
                        }

                        LogWithCheckIdentification("System Cancel Order: order successfully voided and cancelled: ");
                    }
                    catch (Exception ex)
                    {
                        // An exception while handling one order is logged with its number and GUID
                        // and does not stop the remaining orders.
                        LogWithCheckIdentification("System Cancel Order: Exception thrown cancelling old order: " + ex.Message);
                        ClearCheckOpenOnSystem();
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only by failures outside the per-order try, such as reading the texts or
                // starting progress; orders not yet reached are left for a later run.
                OpsLogger.LogAlways("System Cancel Order: Exception thrown: " + ex.Message);
            }
            finally
            {
                // Runs on every exit path, so the operator's sessions, display updates and
                // progress dialog are always restored.
                OP.CheckSession = originalCheckSession;
                OP.TransactionState.EmployeeSession = originalEmplSession;
                OP.EnableUpdateDisplayProperties = true;
                OP.OpsContext.UpdateData();
                OP.UpdateP2PCheckInfo();
                OP.ApplicationContext.EndProgress(progressControl);
            }

            return CommandResult.Success;
        }

        private List<string> GetListOfOldChecks()
        {
            // Returns the GUIDs of open orders older than mMinutes as reported by the posting
            // interface.
            return OP.PostingInterface.GetOldOrders(mMinutes);
        }

        private bool ReadCheck(string guid, out CGwCheck check)
        {
            check = new CGwCheck();
            AppOfflineInfo2 info = new AppOfflineInfo2(OP.OfflineState);
            // The overload returns null on a failed read, which becomes false here after an error
            // log naming the GUID.
            check = ReadCheck(guid, check, out info);
            if (check == null)
            {
                CoreLogging.LogAlways("System Cancel Order: Error reading check: " + guid);
                return false;
            }
            return true;
        }

        private CGwCheck ReadCheck(string guid, CGwCheck check, out AppOfflineInfo2 info)
        {
            info = new AppOfflineInfo2(OP.OfflineState);
            ChkReadOfflineMgr mgr = new ChkReadOfflineMgr(info, OP);
            OP.SetPromptArea(OpsText.EPromptsIds.OrphanCheck);
            long checklockserial = 0;
            // The GUID string is converted to a druid and read for this workstation and revenue
            // center; any failed result gives null.
            var result = P2PCheckInfoRepository.Instance.ReadOwnCheck(mgr, ConvertUtils.StringToCGwDruid(guid),
                OP.UwsDef.WorkstationID, OP.CurrentWsRvcId, true, out check, ref checklockserial);
            OP.SetReadyPrompt();
            if (result.IsFailed)
            {
                return null;
            }
            return check;
        }

        // There is nothing preventing the server from sending us checks for employees while
        // one of the other employees is trying to switch to a different menu. In that case
        // we need a new emplSession for the new menu, and a new CS.
        private bool SetupEnvironment(CGwCheck check, EmployeeSession emplSession)
        {
            // A session for the current employee is made first, so CS is always fresh even when
            // the given session already matches the check's employee.
            CS = GetNewCheckSession(OP.EmplSession);
            if (emplSession == null || emplSession.Employee == null || check.total.EmployeeID != emplSession.Employee.EmployeeID)
            {
                // The last employee on the check is preferred; zero means none recorded, so the
                // owner is used. For example LastEmployeeID 0 and EmployeeID 57 reads employee 57.
                long employeeID = check.total.LastEmployeeID == 0 ? check.total.EmployeeID : check.total.LastEmployeeID;
                var employeeId = new DbKey.EmployeeID(employeeID);
                emplSession = GetNewEmployeeSession(employeeId, OP.CurrentWsRvcId);
                if (emplSession == null)
                {
                    CoreLogging.LogAlways("System Cancel Order: Error reading employee " + employeeId.ToString());
                    return false;
                }

                // The check session is rebuilt around the employee read for this check.
                CS = GetNewCheckSession(emplSession);
            }
            return true;
        }

        private bool AddCheckToCheckSession(CGwCheck check)
        {
            AppOfflineInfo2 info = new AppOfflineInfo2(OP.OfflineState);
            // On failure the new session is left unused and the caller clears the open-on-system
            // state.
            if (CS.PickUpCheck(info, check, DS).IsFailed)
            {
                return false; // This is very unlikely to fail
            }

            // Before the refactoring it appears that the operator when retrieving timed-out check
            // is always set to the clerk who initiates the void. The line below emulates that behavior
            CS.GuestCheck.SetCheckEmployee(CS.EmplSession, false);
            return true;
        }

        private void ClearCheckOpenOnSystem()
        {
            // Called after any failure once the check is read, using whatever guest check CS holds
            // at that point.
            OP.CancelCheckOpenOnSystem(new AppOfflineInfo2(OP.OfflineState), CS.GuestCheck, false);
        }

        // This re-creates a new employee session to emulate set Clerk to null, then Clerk/employee-clocked-in session,
        // for Ops.CancelOldOrders.Execute
        private EmployeeSession GetNewEmployeeSession(DbKey.EmployeeID employeeId, DbKey.RevCtrID rvcId)
        {
            EmployeeSession emplSession = new EmployeeSession();
            // A missing employee definition or an inactive operator both give null, which
            // SetupEnvironment logs and treats as failure.
            if (!emplSession.ReadDefinitions(DS, employeeId))
            {
                return null;
            }
            emplSession.Operator = DS.ReadOperatorByEmployeeID(rvcId, employeeId);
            if (!emplSession.OperatorActive)
            {
                return null;
            }
            // Cashier ID zero means no linked cashier; the workstation's cashier number is then
            // used, as it also is when the lookup by ID finds nothing.
            if (emplSession.Operator.CashierID != 0)
            {
                emplSession.Cashier = DS.ReadCashierByID(rvcId, emplSession.Operator.CashierID);
            }

            if (emplSession.Cashier == null)
            {
                emplSession.Cashier = DS.ReadCashierByNum(rvcId, CS.UwsDef.CashierNumber);
            }
            return emplSession;
        }

        private State.CheckSession GetNewCheckSession(EmployeeSession emplSession)
        {
            // Each session starts with new base, split and general totals and reset previous
            // totals, so figures from one order don't carry into the next.
            State.CheckSession cs = new State.CheckSession(OP);
            AppOfflineInfo2 info = new AppOfflineInfo2(OP.OfflineState);
            cs.GuestCheck.CurrentBaseTotals = new BaseTotals();
            cs.GuestCheck.ResetPreviousTotals();
            cs.GuestCheck.SplitBaseTotals = new BaseTotals();
            cs.GuestCheck.GeneralTotals = new GeneralTtls();
            cs.TransState.EmployeeSession = emplSession;
            // Init serving period info
            cs.SetServingPeriod();
            return cs;
        }

        // This is Ops.CancelOldOrders.Execute
        private bool CancelTheCheck()
        {
            // We don't actually remove payments anymore, so a check is made and an error
            // is returned if payments are present instead.
            foreach (CheckDetailItem checkItem in CS.GuestCheck.Detail.GetTenderMediaList())
            {
                DbTenderMediaDetail tenderMediaItem = (DbTenderMediaDetail)checkItem;
                LogWithCheckIdentification("Cancel Order failed (check has payements)");
                return false;
            }

            // Calculate adjusted total due. This is not a full check update, just enough to calculate total due.
            CS.GuestCheck.RemoveCurrentRoundAutomaticDiscounts();
            decimal dbTotalDue = CS.GuestCheck.TotalDue;

            // With rounding on, the due amount is rounded to the nearest five or ten of the base
            // currency's scale before posting.
            if (CS.CurrencyParm.Round)
            {
                dbTotalDue = CurrencyUtil.RoundCurrencyFiveOrTen(dbTotalDue, CS.CurrencyParm.BaseCurrency.ScaleFactor,
                    CS.CurrencyParm.RoundToSecondLeastSignificant, CS.CurrencyParm.RoundToNearest0, MathUtils.RoundingType.ROUND_BASE);
            }

            // Fire Cancel Event API. If script cancels, then bail
            // Void All
            OpsSystemCancelOrderEventArgs preEventArgs = new OpsSystemCancelOrderEventArgs();
            // The same args object is sent first as a preview, where a script can refuse, and
            // later switched with SetEvent and sent as the post event.
            preEventArgs.SetPreviewEvent();
            preEventArgs.CheckHeader = new OpsCheckHeader(CS);
            preEventArgs.CheckDetail = new OpsArrayAccessorEncapsulator<CheckDetailItem, PosCore.Extensibility.Ops.CheckDetailItem,
                GuestCheck>(CS.GuestCheck.Detail.Items, CS.GuestCheck);

            Voider voider = new Voider(CS, OP, DS, OpsVoidReason.Order_Cancel);
            // KDS updates and per-item void events are switched off on the voider; scripts see the
            // order-level events sent here.
            voider.UpdateKds = false;
            voider.FireVoidEvents = false;
            if (voider.PreviewEvent(preEventArgs).IsFailed)
            {
                LogWithCheckIdentification("System Cancel Order failed (cancelled by script)");
                return false;
            }
            // Voiding stops at the first line that cannot be voided; the check is then not marked
            // cancelled or posted.
            if (RemoveAllItems(voider).IsFailed)
            {
                LogWithCheckIdentification("System Cancel Order failed (not all items can be voided)");
                return false;
            }

            // Cancel the check
            preEventArgs.SetEvent();
            voider.PostEvent(preEventArgs);

            // Totals are recalculated after the voids; any amount still due means nothing is
            // posted.
            CS.CalculateTotals();
            if (CS.GuestCheck.TotalDue != 0)
            {
                LogWithCheckIdentification("System Cancel Order failed (total not reduced to zero)");
                return false;
            }
            // Close time is set in UTC and the cancelled flag set only after the total reaches
            // zero.
            CS.GuestCheck.CheckCloseTime = DateTime.UtcNow;
            CS.GuestCheck.ChkCancelled = true;

            AppOfflineInfo2 info = new AppOfflineInfo2(OP.OfflineState);
            OP.SetPromptArea(OpsText.EPromptsIds.OrphanCheck);
            // dbTotalDue is the amount computed before the voids, not the zero now due.
            PosCoreResult retVal = PostTotals.PostCancelOrderAndWriteCheck(info, DS, CS.TransState, CS.GuestCheck, OP.Journal, dbTotalDue, CS.BaseCurrencyDp);
            OP.SetReadyPrompt();
            // The posting result is wrapped and checked, so this method returns false when
            // PostCancelOrderAndWriteCheck reports a failure.
            if (new CommandResult(retVal).IsFailed)
            {
                LogWithCheckIdentification("System Cancel Order failed (posting or writing the check failed)");
                return false;
            }
            return true;
        }

        private void LogWithCheckIdentification(string message)
        {
            // Produces text like "... for check 1234/" followed by the check GUID.
            OpsLogger.LogAlways(message + " for check " + CS.GuestCheck.CheckNumber.ToString() + "/" + CS.GuestCheck.Guid);
        }

        #region Refactored methods from ViewChkDetailControl.xaml.cs ViewCheckDetailControl.Cancel_Command

        private CommandResult RemoveCurrentRoundItems(Voider voider)
        {
            // Sized to the whole detail count, though only unvoided current-round parent lines are
            // added.
            var allCheckDetails = new List<CheckDetailItem>(CS.GuestCheck.Detail.Count);
            // We don't check for KitchenStatus and MainWrkstation
            // Get all current round lines
            List<CheckDetailItem> currRndCheckDetails = CS.GuestCheck.Detail.GetCurrentRoundParentList();

            foreach (CheckDetailItem checkDetail in currRndCheckDetails)
            {
                if (checkDetail.LineNumVoid == false)
                {
                    // Inserting at index 0 reverses the list, so the last current-round line is
                    // voided first.
                    allCheckDetails.Insert(0, checkDetail);
                }
            }
            foreach (CheckDetailItem checkDetail in allCheckDetails)
            {
                // The first failed void returns its result at once; lines voided before it stay
                // voided.
                CommandResult returnStatus = voider.VoidOrErrorCorrectAll(checkDetail);
                if (returnStatus.IsFailed)
                {
                    return returnStatus;
                }
            }
            return CommandResult.Success;
        }

        #endregion Refactored methods from ViewChkDetailControl.xaml.cs ViewCheckDetailControl.Cancel_Command

        #region Modified methods from ViewChkDetailControl.xaml.cs ViewCheckDetailControl.RemoveAllItems

        public CommandResult RemoveAllItems(Voider voider)
        {
            // Tenders are voided before items, and either failure is returned straight away.
            CommandResult retStatus = CommandResult.Success;
            // Void payments
            retStatus = VoidAllTenders(voider);
            if (retStatus.IsFailed)
            {
                return retStatus;
            }

            // Void items
            retStatus = voider.VoidAllItems();
            if (retStatus.IsFailed)
            {
                return retStatus;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Void all tenders.
        /// </summary>
        private CommandResult VoidAllTenders(Voider voider)
        {
            List<DbTenderMediaDetail> authTenderDetails = new List<DbTenderMediaDetail>();
            foreach (DbTenderMediaDetail tenderMediaItem in CS.GuestCheck.Detail.GetTenderMediaList())
            {
                // Only active payments are collected; an auth-processed one fails the whole call
                // before any tender is voided.
                if (tenderMediaItem.IsActivePayment())
                {
                    if (tenderMediaItem.AuthProcessed)
                    {
                        // Logic preserved from previous BH version of RemoveAllItems
                        return new CommandResult(OpsText.EErrorIds.VOID_AUTH_PROCESSED);
                    }
                    // Inserting at the front voids tenders in reverse of their list order.
                    authTenderDetails.Insert(0, tenderMediaItem);
                }
            }
            if (authTenderDetails.Count == 0)
            {
                return CommandResult.Success;
            }
            foreach (DbTenderMediaDetail tenderMediaItem in authTenderDetails)
            {
                // The first failed tender void is returned and the remaining tenders are left as
                // they are.
                CommandResult result = voider.VoidAll(tenderMediaItem, false);
                if (result.IsFailed)
                {
                    return result;
                }
            }
            return CommandResult.Success;
        }
        #endregion Modified methods from ViewChkDetailControl.xaml.cs ViewCheckDetailControl.RemoveAllItems

        private static void LogOnStartup(OpsProcessor OP, bool enabled)
        {
            // Called once per process from Run to record whether purging is on and its threshold.
            if (enabled)
            {
                OpsLogger.LogAlways("Purging of old orders enabled (check every " + OP.CheckSession.RvcParm.General.PurgeOrderThreshold.ToString() + " seconds)");
            }
            else
            {
                OpsLogger.LogAlways("Purging of old orders disabled");
            }
        }
    }
}
