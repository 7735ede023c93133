/*
 * Periodically finds held checks that are due to fire in each revenue center, then fires them,
 * prints a missed-fire memo chit or releases them from this workstation. Run calls Execute every
 * thirty seconds. Under a shared lock, Execute loads each revenue center's definitions into
 * instance fields, lists the candidate checks and hands up to a configured number of them to
 * ProcessCheck. Each check is read through the peer check repository and picked up into a
 * GuestCheck. It is then written back with PostTotals and printed to order devices, or released
 * with ClearCheckOpenOnSystem. The fields carry revenue-center and per-check state between these
 * methods, so they must run in the order Execute drives: revenue center setup, then listing, then
 * the employee session and pickup.
 */
using System;
using System.Linq;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;
using Elmetor.Ops.DTO;
using Elmetor.PosCore.CheckSharing;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Printing;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Transaction;
using Elmetor.TotalsPosting;
using System.Collections.Generic;

using Elmetor.LES.MWS.Utils;

using SimphonyUtilities.Common;



namespace Elmetor.Ops {
    /// <summary>
    /// One instance is built by Run and reused on every pass, so the transaction state, print info
    /// and revenue center fields persist between passes and between revenue centers.
    /// </summary>
    internal class AutoFireCheckProcessor {              
        /// <summary>
        /// Run checks this flag only at the top of its loop, after each sleep, so a stop request
        /// takes effect up to thirty seconds after it is set.
        /// </summary>
        public static bool Shutdown = false;
        private DataStoreClient _dataStoreClient;
        /// <summary>
        /// Used both to list autofire checks and, through TransactionState and PostTotals, to post
        /// and release checks.
        /// </summary>
        private PostingInterface _postingInerface;
        /// <summary>
        /// Rebuilt only when the revenue center changes (see NeedANewTransactionState), and its
        /// EmployeeSession is overwritten for every check processed.
        /// </summary>
        private TransactionState _transState;
        private DbWorkstation _workstationDef = null;
        private DbCurrencyParameters _currencyParameter;
        private DbRvcConfiguration _rvcConfig;
        /// <summary>
        /// Reloaded for every revenue center on every pass; its Autofire settings decide which
        /// workstation fires, the backup delay, the employee and the default tender.
        /// </summary>
        private DbRevenueCenterParameter _rvcParameter;
        /// <summary>
        /// Set from the revenue center's autofire tender in
        /// TryInitializeRevenueCenterDefinitionData and possibly replaced in FireCheck by the last
        /// tender on a paid check.
        /// </summary>
        private DbTenderMedia _tenderMedia;
        /// <summary>
        /// Called on each use rather than cached, so the online or offline decision is made fresh
        /// for every request and post.
        /// </summary>
        private Func<bool> _isOnline;
        /// <summary>
        /// Lock object supplied by the caller; Execute holds it for a whole pass so other users of
        /// the same object are kept out while checks are processed.
        /// </summary>
        private object _datastoreAccess;
        /// <summary>
        /// Cached print context built lazily by PrintInformation; cleared whenever a new
        /// transaction state is created because it is built from _transState.
        /// </summary>
        private PrintInfo _printInfo;
        private static readonly int THIRTY_SECONDS = 30000;
        private static char[] TRIM_DATA = new char[] { ' ' };
        /// <summary>
        /// Cap on checks attempted per revenue center in one pass; the constructor replaces this
        /// default with the app setting.
        /// </summary>
        private int MAX_CHECKS_PER_SESSION = 10;
        public static void Run(DataStoreClient dsClient, PostingInterface pi, DbWorkstation workstationDef, Func<bool> isOnline, object datastoreAccess) {
            var atFireProcessor = new AutoFireCheckProcessor(dsClient, pi, workstationDef, isOnline, datastoreAccess);
            // Each iteration runs one full pass and then sleeps, so the first pass happens
            // immediately and later passes are spaced thirty seconds plus the pass duration apart.
            while(!Shutdown) {
                atFireProcessor.Execute();
                System.Threading.Thread.Sleep(THIRTY_SECONDS);
            }
        }

        public AutoFireCheckProcessor(DataStoreClient dsClient, PostingInterface pi, DbWorkstation workstationDef, Func<bool> isOnline, object datastoreAccess) {
            _dataStoreClient = dsClient;
            _postingInerface = pi;
            _workstationDef = workstationDef;
            _isOnline = isOnline;
            _datastoreAccess = datastoreAccess;
            // The setting defaults to "10" when absent; int.Parse throws a FormatException if the
            // stored value is not an integer, so the processor is not created in that case.
            MAX_CHECKS_PER_SESSION = int.Parse(AppSettings.GetInstance().GetValue(SimphonyUtilities.Common.AppSettingsKeyConstants.MAX_AUTOFIRE_CHECK_PER_SESSION, "10"));
        }


        public void Execute() {
            // Waits at most one second for the lock; if it is busy the whole pass is skipped and
            // retried on the next Run iteration.
            if (System.Threading.Monitor.TryEnter(_datastoreAccess, 1000)) {
                try {
                    // Any exception thrown while handling one revenue center reaches the outer
                    // catch, so the remaining revenue centers are not handled until the next pass.
                    foreach (RevCtrID rvcId in _dataStoreClient.RvcIdList) {
                        // Returns false when autofire is disabled or no autofire tender is
                        // configured, and the revenue center is then skipped.
                        if (TryInitializeRevenueCenterDefinitionData((int)rvcId)) {
                            // Get list of checks from data store
                            List<CGwAutofireInfo> rvcChecks = GetChecksToProcessForRvc((int)rvcId);
                            OpsLogger.LogDetailFlow(()=>{
                                return string.Format("AutofireCheckProcessor: {0} checks to process for rvc {1}", rvcChecks.Count, rvcId);
                            });
                            if (rvcChecks.Count > 0) {
                                ProcessAutofireChecksForRvc(rvcChecks);
                            }
                        }
                    }
                }
                catch (Exception e) {
                    OpsLogger.LogAlways("AutofireCheckProcessor: Exception In Autofire:" + e.ToString());
                }
                finally {
                    // Releasing in finally keeps the lock balanced even when a revenue center
                    // throws.
                    System.Threading.Monitor.Exit(_datastoreAccess);
                }
            }
        }

        /// <summary>
        /// True when no state exists yet or the loaded revenue center differs from the one the
        /// current state was built for, so switching between centers within one pass rebuilds the
        /// state each time.
        /// </summary>
        private bool NeedANewTransactionState 
        {
            get
            {
                bool Yes = true;
                if (_transState != null && _rvcConfig != null)
                {
                    // SetRevenueCenterAndTransState assigns _rvcConfig before reading this
                    // property, so the comparison is between the newly loaded revenue center and
                    // the existing state.
                    Yes = _rvcConfig.RevCtrID != _transState.RvcId;
                }
                return Yes;
            }
        }

        private void SetRevenueCenterAndTransState(int rvcId) 
        {
            _rvcParameter = _dataStoreClient.ReadRevenueCenterParameter(rvcId);
            _rvcConfig = _dataStoreClient.ReadRvcConfigurationByID(new RevCtrID(rvcId));
            if (NeedANewTransactionState) 
            {
                // Print info is reset alongside the state because PrintInformation captures
                // _transState when it is built.
                _transState = SetTransactionState(_rvcConfig);
                _printInfo = null;
            }
        }

        /// <summary>
        /// Builds a fresh state for the workstation and revenue center, then gives it the
        /// workstation language's culture with separators taken from the property's locale.
        /// </summary>
        private TransactionState SetTransactionState(DbRvcConfiguration rvcConfig) {
            TransactionState transState = new TransactionState();
            transState.PostingInterface = _postingInerface;
            transState.InitializeDefinitions(_dataStoreClient, _workstationDef.WorkstationID);
            transState.RefreshDefinitions(_dataStoreClient, _workstationDef.WorkstationID, rvcConfig.RevCtrID);

            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo(GetLanguagesLocaleID(_workstationDef.LangID));
            transState.TransCultureInfo = culture;
            // Replaces only the number format of the culture, so dates and other culture data
            // still come from the workstation language.
            transState.TransCultureInfo.NumberFormat = GetNumberFormatFromPropertyLocale(transState, _dataStoreClient);
            return transState;
        }

        /// <summary>
        /// Returns the Windows locale ID of the matching language, or 1033 (en-US) when there is no
        /// match, the locale is 0 or .NET cannot build a culture for it. For example, langid 0 is
        /// treated as language 1; if language 1 has LocaleID 3082 and that culture can be created,
        /// 3082 is returned.
        /// </summary>
        private int GetLanguagesLocaleID(int langid)
        {
            // If langid is zero then treat langid as 'en-US'
            langid = langid == 0 ? 1 : langid;
                        
            foreach (var lang in _dataStoreClient.ReadLanguages().Values) {
                if (lang.LangID.Value == langid) {
                    if (lang.LocaleID == 0) {
                        break; // Default to en-US
                    }
                    try {
                        // The culture is constructed only to test the locale ID; an unsupported ID
                        // throws, and the catch below falls back to 1033.
                        new System.Globalization.CultureInfo(lang.LocaleID);
                        return lang.LocaleID;
                    }
                    catch {
                        break; // Default to en-US
                    }
                }
            }
            return 1033;
        }

        /// <summary>
        /// Starts from a default NumberFormatInfo and overrides only the separators. If the
        /// property or its locale is missing, the default format is returned unchanged.
        /// </summary>
        internal static System.Globalization.NumberFormatInfo GetNumberFormatFromPropertyLocale(TransactionState transState, DataStoreClient ds)
        {
            System.Globalization.NumberFormatInfo numberFormat = new System.Globalization.NumberFormatInfo();
            DbProperty property = ds.ReadPropertyByID(transState.PropertyParm.HierUnit.PropertyID.Value);
            if (property != null)
            {
                DbLocaleInformation locale = property.LocaleInfo;
                if (locale != null)
                {
                    // Trailing spaces are trimmed, so a stored ", " becomes ","; a null separator
                    // falls back to "." for decimals and "," for thousands.
                    numberFormat.CurrencyDecimalSeparator = (locale.DecimalSeparator == null ? "." : locale.DecimalSeparator.TrimEnd(TRIM_DATA));
                    numberFormat.CurrencyGroupSeparator = (locale.ThousandsSeparator == null ? "," : locale.ThousandsSeparator.TrimEnd(TRIM_DATA));
                    // Plain numbers use the same separators as currency, so amounts and quantities
                    // format alike.
                    numberFormat.NumberDecimalSeparator = numberFormat.CurrencyDecimalSeparator;
                    numberFormat.NumberGroupSeparator = numberFormat.CurrencyGroupSeparator;
                }
            }
            return numberFormat;
        }

        /// <summary>
        /// Lists autofire checks for the revenue center and keeps those this workstation should
        /// handle. On an exception the checks collected so far are still returned.
        /// </summary>
        private List<CGwAutofireInfo> GetChecksToProcessForRvc(int rvcId) 
        {
            List<CGwAutofireInfo> checksToProcess = new List<CGwAutofireInfo>();
            try 
            {
                CGwListAutofireRsp autoFireRsp = GetAutoFireChecksForRvc(rvcId);
                if (autoFireRsp != null) 
                {
                    // The loop uses mCheckCount rather than the array length, so only the first
                    // mCheckCount entries of mChecks are read.
                    for (int i = 0; i < autoFireRsp.mCheckCount; i++) 
                    {
                        CGwAutofireInfo autoChkInfo = autoFireRsp.mChecks[i];
                        if (ShouldProcessThisCheck(autoChkInfo)) 
                        {
                            checksToProcess.Add(autoChkInfo);
                        }
                    }
                }
            }
            catch(Exception ex) 
            {
                OpsLogger.LogAlways("AutofireCheckProcessor:GetAutofireChecks exception " + ex.Message);
            }
            return checksToProcess;
        }

        /// <summary>
        /// Reads and processes checks in list order, stopping at MAX_CHECKS_PER_SESSION; any
        /// remaining checks are listed again on a later pass.
        /// </summary>
        private void ProcessAutofireChecksForRvc(List<CGwAutofireInfo> infoList) 
        {           
            try
            {
                int count = 0;
                foreach (CGwAutofireInfo autoChkInfo in infoList) 
                {
                    // count grows for every check attempted, including those that could not be
                    // read, so with the default cap of 10 a list of 15 stops after the tenth entry
                    // whatever the outcomes.
                    if (count >= this.MAX_CHECKS_PER_SESSION)
                    {
                        OpsLogger.LogAlways(string.Format("AutofireCheckProcessor: exceed checks to process per session for rvc {0}", autoChkInfo.mRevCtrDbId));
                        break;
                    }
                    CGwCheck cgwCheck = ReadAutoFireCheck(autoChkInfo);
                    if (cgwCheck != null) 
                    {
                        OpsLogger.LogDetailFlow(()=>{
                            return string.Format("AutofireCheckProcessor: process check checkNum {0} TimeToFire {1}", cgwCheck.total.CheckNumber, cgwCheck.total.FireTime.ToLocalTime());
                        });
                        ProcessCheck(cgwCheck);
                    }
                    count++;
                }
            }
            catch(Exception ex) 
            {
                // An exception ends processing of the rest of this revenue center's list for this
                // pass.
                OpsLogger.LogAlways("AutofireCheckProcessor: Exception In Autofire:" + ex.ToString());
            }

        }

        /// <summary>
        /// Decides whether this workstation handles a listed check. The designated autofire
        /// workstation takes all of them. Any other workstation takes only checks it owns:
        /// immediately when no autofire workstation is configured (ID 0), otherwise only as a
        /// backup once the backup delay has passed since the fire time.
        /// </summary>
        private bool ShouldProcessThisCheck(CGwAutofireInfo info) 
        {
            if (IAmTheAutoFireClient) 
                return true;
            if (!IsCheckOwner(info.mAutofireUwsDbId)) 
                return false;
            if (_rvcParameter.Autofire.WorkstationID == 0) 
                return true;
            DateTime fireTime = info.mFireTimeUTC.TimeTToDateTime();
            // With the default delay of 5 minutes, a check due at 10:00 UTC is taken by its owner
            // at 10:05 or later but not at 10:04.
            return (DateTime.UtcNow - fireTime).TotalMinutes >= GetBackupDelay();
        }

        /// <summary>
        /// Returns true when the check's autofire workstation ID equals this workstation's ID.
        /// </summary>
        private bool IsCheckOwner(int checkOwnerWsID) 
        {
            if (checkOwnerWsID == _workstationDef.WorkstationID.Value) 
                return true;
            // if the ws id is 0 it is a previously standby workstation which now has valid ws id, set automatically by datastore.  standby pays permanent ws id.
            if (_workstationDef.WorkstationID != 0 && checkOwnerWsID == _workstationDef.WorkstationID) 
                return true;
            return false;
        }

        private bool IAmTheAutoFireClient 
        {
            get 
            {
                // Compares this workstation with the revenue center's configured autofire
                // workstation; this is the role that decides listing, filtering and offline
                // firing.
                return _workstationDef.WorkstationID == _rvcParameter.Autofire.WorkstationID;
            }
        }

        /// <summary>
        /// Builds the list request; only non-autofire workstations add an owner and delay filter to
        /// it. Only the autofire workstation, and only while online, sends the request through
        /// check and posting; every other case is answered locally. The response object is created
        /// here, so the method returns it even when nothing filled it.
        /// </summary>
        private CGwListAutofireRsp GetAutoFireChecksForRvc(int rvcId) 
        {
            var req = new CGwListAutofireReq();
            req.mRevCtrDbId = rvcId;
            if (!IAmTheAutoFireClient) 
            {
                req.mOwnerWorkstationDbId = (int)_workstationDef.WorkstationID;
                req.mDelayMinutes = GetBackupDelay();
            }
            var rsp = new CGwListAutofireRsp();
            if (IAmTheAutoFireClient && _isOnline()) 
            {
                _postingInerface.SendToCheckAndPosting(EMsgTypes.MSG_TYPE_GW_LIST_AUTOFIRE, req, rsp, null);
            }
            else 
            {
                _postingInerface.SendLocally(EMsgTypes.MSG_TYPE_GW_LIST_AUTOFIRE, req, rsp, ref rsp.mReturnCode);
            }
            return rsp;            
        }

        /// <summary>
        /// Picks up the check by GUID through the peer repository. Returns the check on success;
        /// for every failure it returns null after logging. When the owning workstation is offline,
        /// it retries once with permission to override that workstation.
        /// </summary>
        private CGwCheck ReadAutoFireCheck(CGwAutofireInfo autoInfo) 
        {
            PosCoreResult result;            
            CGwCheck check = null;
            ReadPickupCheckParameters rpc_params = new ReadPickupCheckParameters();
            rpc_params.CheckGuid = autoInfo.mGuid.ToString();
            rpc_params.WorkstationId = _workstationDef.WorkstationID;
            rpc_params.RvcDbId = new RevCtrID(autoInfo.mRevCtrDbId);
            // A close time equal to DateTime.MinValue is taken to mean the check is still open.
            rpc_params.IsOpenCheck = autoInfo.mCheckCloseTime == DateTime.MinValue;
            ReadCheckPermissions rcp = new ReadCheckPermissions();
            rcp.mUserPromptedToGoToOtherWs = rcp.mUserPromptedToGoToOtherWs = true;
            // These flags let the read proceed without user prompts: pickup from a peer is allowed
            // and an open-on-system check is never overridden, except by the offline retry below.
            rcp.mOkToPickupFromPeer = true;
            rcp.mWillNeverOverrideOpenOnSystem = true;
            long traceid = 0;
            result = P2PCheckInfoRepository.Instance.ReadCheck(null, rpc_params, rcp, out check, ref traceid);
            // A check open elsewhere, closed, or unreadable is skipped and only logged; it may be
            // listed again on the next pass.
            if (result.IsSuccess) {
                return check;
            }
            else if (result.IsFailed && result.HasId && result.Id == PosCoreText.EPosCoreResultIds.FailOpenOnSystem) {
                string msg = string.Format("Autofire: Check open on system checkId {0} wsId {1} guid {2}", autoInfo.mCheckId, autoInfo.mAutofireUwsDbId, autoInfo.mGuid);
                P2PCheckInfoRepository.AddToCSLog(msg);
                OpsLogger.LogAlways(msg);
                return null;
            }
            else if (result.IsFailed && result.Id == PosCoreText.EPosCoreResultIds.FailOpenOnSystemWSOffline) {
                string msg = string.Format("Autofire: owner workstation offline. Silently overriding ! checkId {0} wsId {1} guid {2}", autoInfo.mCheckId, autoInfo.mAutofireUwsDbId, autoInfo.mGuid);
                P2PCheckInfoRepository.AddToCSLog(msg);
                OpsLogger.LogAlways(msg);
                // Only this path sets mOkToOverrideOfflineWS; the second read reuses the same
                // parameters and trace ID.
                rcp.mOkToOverrideOfflineWS = true;
                result = P2PCheckInfoRepository.Instance.ReadCheck(null, rpc_params, rcp, out check, ref traceid);
                if (result.IsSuccess) {
                    msg = string.Format("Autofire: owner workstation offline and check overridden. checkId {0} wsId {1} guid {2}", autoInfo.mCheckId, autoInfo.mAutofireUwsDbId, autoInfo.mGuid);
                    P2PCheckInfoRepository.AddToCSLog(msg);
                    OpsLogger.LogAlways(msg);
                    return check;
                }
                else {
                    msg = string.Format("Autofire: failed to pickup check after owner workstation offline and overridden. checkId {0} wsId {1} guid {2} pcr {3}", autoInfo.mCheckId, autoInfo.mAutofireUwsDbId, autoInfo.mGuid, result);
                    P2PCheckInfoRepository.AddToCSLog(msg);
                    OpsLogger.LogAlways(msg);
                    return null;
                }
            }
            else if (result.IsFailed && result.HasId && result.Id == PosCoreText.EPosCoreResultIds.FailCheckClosed) {
                string msg = string.Format("Autofire: Check not found checkId {0} wsId {1} guid {2}", autoInfo.mCheckId, autoInfo.mAutofireUwsDbId, autoInfo.mGuid);
                P2PCheckInfoRepository.AddToCSLog(msg);
                OpsLogger.LogAlways(msg);
                return null;
            }
            else {
                string msg = string.Format("Autofire: Could not pickup check checkId {0} wsId {1} guid {2} pcr {3}", autoInfo.mCheckId, autoInfo.mAutofireUwsDbId, autoInfo.mGuid, result);
                P2PCheckInfoRepository.AddToCSLog(msg);
                OpsLogger.LogAlways(msg);
                return null;
            }
        }

        /// <summary>
        /// Clears the check's open-on-system state through PostTotals. Every failure path after a
        /// successful pickup calls it, leaving the check free for a later pass or another
        /// workstation.
        /// </summary>
        private void ClearCheckOpenOnSystem(GuestCheck check) 
        {
            PostTotals.CancelCheckOpenOnSystem(new AutoFireOfflineInfo(_isOnline()), _postingInerface, check, false, _workstationDef.WorkstationID);
        }

        /// <summary>
        /// Releases timed-fire items that are due on a check that is not itself an autofire check,
        /// writes the check and prints the released items. A failed write releases the check
        /// instead, and any exception is logged.
        /// </summary>
        private void ProcessTimedFireCheck(GuestCheck guestCheck) 
        {
            try 
            {
                // The employee session is checked here as well; ProcessCheck stops when
                // InitializeTransactionDefinitions cannot build one.
                if(_transState.EmployeeSession == null) 
                {
                    OpsLogger.LogAlways("TimedfireCheckProcessor: failed to create employee session for check " + guestCheck.CheckNumber);
                    return;
                }
                List<int> timedFireDetailLinks = new List<int>();
                // The filter is lazy and re-evaluated here against the current time, so the items
                // released are those due at this moment.
                var detailItems = guestCheck.Detail.GetFlattenedMenuItemList().Where(item => TimedFireItemReadyToPrint(item));
                foreach(var detailItem in detailItems) 
                {
                    if(detailItem is DbMenuItemDetail) 
                    {
                        if((detailItem as DbMenuItemDetail).IsTimedFireItem) {
                            timedFireDetailLinks.Add((detailItem as DbMenuItemDetail).DetailLink);
                        }
                        DbMenuItemDetail subItem =(detailItem as DbMenuItemDetail);
                        // Each due item keeps its hold history and then loses its fire time and
                        // hold flag before the check is written, so the saved check records the
                        // items as released.
                        subItem.KeepHeldItemHistory();
                        subItem.AutoFireTime = DateTime.MinValue;
                        subItem.SetItemHoldStatus(false);
                    }
                }
                JournalFormatter jf1;
                jf1 = new JournalFormatter(_transState);
                guestCheck.SetOrderDeviceSentTimeOnDetail();
                guestCheck.SetHoldCheckStatusBit();
                // The journal entry and the printing below run only after this write succeeds; a
                // failure releases the check and returns.
                var result = PostTotals.PostSaleWriteCheck(new AutoFireOfflineInfo(_isOnline()), _dataStoreClient, _transState, guestCheck, jf1);
                if (result.IsFailed) 
                {
                    ClearCheckOpenOnSystem(guestCheck);
                    OpsLogger.LogAlways(string.Format("TimedfireCheckProcessor: failed to write check {0} rc={1}", guestCheck.CheckNumber, result));
                    return;
                }
                jf1.LogTransactionJournal(guestCheck, _transState.EmployeeSession.Employee, PrintInformation, _tenderMedia);
                // Order device printing uses PrintInformation, whose GuestChk ProcessCheck set to
                // this check.
                DoPrinting();
                OpsLogger.LogAlways("TimedfireItemProcessor: check " + guestCheck.CheckNumber + " fired successfully.");
            }
            catch(Exception e) 
            {
                OpsLogger.LogAlways("TimedfireCheckProcessor: Process Check Exception thrown: " + e.Message);
            }
        }

        /// <summary>
        /// PrintInfo is built on demand and is tied to the current _transState. It is rebuilt when the
        /// revenue center's state changes.
        /// </summary>
        public PrintInfo PrintInformation 
        {
            get 
            {
                // Built once per transaction state; SetRevenueCenterAndTransState resets it to
                // null when the state changes.
                if (_printInfo == null)
                {
                    _printInfo = new PrintInfo(_transState, PosCoreTransText.Text, _dataStoreClient.DefaultLangID, _dataStoreClient.DefaultLangID, _dataStoreClient, null, null, 0);
                }
                return _printInfo;
            }
        }

        /// <summary>
        /// An item is ready when it is flagged for timed fire and its fire time is not later than
        /// now (UTC). A combo meal main or side is also ready if it is flagged at all, or if it has
        /// a fire time that is due. For example, an unflagged combo side whose fire time has passed
        /// counts as ready, while an unflagged ordinary item never does.
        /// </summary>
        private bool TimedFireItemReadyToPrint(CheckDetailItem detailItem) 
        {
            bool timedFireItemReadyToPrint = false;
            if(detailItem is DbMenuItemDetail) 
            {
                DbMenuItemDetail menuItem =(detailItem as DbMenuItemDetail);
                timedFireItemReadyToPrint = menuItem.IsTimedFireItem && menuItem.AutoFireTime <= DateTime.UtcNow;
                if(!timedFireItemReadyToPrint && menuItem.IsComboMealMainOrSide) 
                {
                    timedFireItemReadyToPrint = menuItem.IsTimedFireItem || (menuItem.AutoFireTime != DateTime.MinValue && menuItem.AutoFireTime <= DateTime.UtcNow);
                }
            }
            return timedFireItemReadyToPrint;
        }

        private bool HasTimedFireItemsToFire(GuestCheck guestCheck) 
        {
            // Uses the same rule as ProcessTimedFireCheck, so a check reaches that method only if
            // at least one item would be released.
            return guestCheck.Detail.GetFlattenedMenuItemList().Any(item => TimedFireItemReadyToPrint(item));
        }

        /// <summary>
        /// Handles one listed check. It sets the employee session, picks the check up, then chooses
        /// one action. A non-autofire check has its due timed-fire items released, or is released
        /// if none are due. An autofire check past its fire time plus the backup delay and two
        /// minutes gets a memo chit. Otherwise it is fired when online, or offline on the autofire
        /// workstation, or offline when no autofire workstation is set, and released in every other
        /// case.
        /// </summary>
        private void ProcessCheck(CGwCheck cgwCheck) 
        {
            try {
                // If no employee session could be built, the check is not processed.
                if (!InitializeTransactionDefinitions(cgwCheck)) {
                    return;
                }
                // Uses the state's revenue center, not the check's; the two match because the list
                // was requested for that revenue center.
                DbServingPeriod servingPeriod = _dataStoreClient.ReadServingPeriodByID(_transState.RvcId.Value, new ServingPeriodID(cgwCheck.total.ServingPeriodID));
                GuestCheck guestCheck = new GuestCheck();
                guestCheck.TransState = _transState;
                // The print context must point at this check before any printing, since DoPrinting
                // and the chit printers read it from PrintInformation.
                PrintInformation.GuestChk = guestCheck;
                // Pickup depends on the currency parameter and employee session loaded by
                // InitializeTransactionDefinitions just above.
                PosCoreResult res = guestCheck.PickUpCheck(new AutoFireOfflineInfo(_isOnline()), cgwCheck, _rvcParameter, _dataStoreClient, _currencyParameter, _transState.TaxParm, servingPeriod, _dataStoreClient.DefaultLangID);
                if (res.IsFailed) {
                    ClearCheckOpenOnSystem(guestCheck);
                    OpsLogger.LogAlways(string.Format("AutofireCheckProcessor: failed to pickup check {0} rc={1}", guestCheck.CheckNumber, res));
                    return;
                }

                guestCheck.UpdateDTOExtDetailDisplayStatus();

                // The check's employee is taken from the session GetEmployeSession chose for this
                // check.
                guestCheck.SetCheckEmployee(_transState.EmployeeSession, false);

                if (!guestCheck.AutoFireCheck) 
                {
                    if (HasTimedFireItemsToFire(guestCheck))
                    {
                        ProcessTimedFireCheck(guestCheck);
                    }
                    else
                    {
                        OpsLogger.LogAlways(string.Format("AutofireCheckProcessor: Release the check which doest not have any item to fire"));
                        ClearCheckOpenOnSystem(guestCheck);
                    }
                    return;
                }

                // The missed-time test runs before any firing, so a check too late to fire is
                // never sent to order devices by this path.
                if (guestCheck.AutoFireCheck && IsFireTimeMissed(guestCheck, GetBackupDelay())) 
                {
                    OpsLogger.LogAlways(string.Format("AutofireCheckProcessor: Missed fire time for check {0}", guestCheck.CheckNumber));
                    PrintMemoChit(guestCheck);
                    return;
                }

                if (_isOnline()) 
                {
                    FireCheck(guestCheck);
                }
                else if (_workstationDef.WorkstationID.Value == (int)_rvcParameter.Autofire.WorkstationID) 
                {
                    FireCheck(guestCheck);
                }
                else if (_rvcParameter.Autofire.WorkstationID == 0) 
                {
                    // Offline with no autofire workstation configured, the check is fired;
                    // ShouldProcessThisCheck admitted it only because this workstation owns it.
                    FireCheck(guestCheck);
                }
                else
                {
                    // This case covers a backup workstation that is offline while another
                    // workstation is the autofire workstation; the check is left for later.
                    OpsLogger.LogAlways(string.Format("AutofireCheckProcessor: release check with no fire or memo ! {0} {1}", guestCheck.CheckNumber, guestCheck.Guid));
                    ClearCheckOpenOnSystem(guestCheck);
                }

            }
            catch(Exception ex) {
                OpsLogger.LogAlways("AutofireCheckProcessor: Process Check Exception thrown: " + ex.Message);
            }
        }

        /// <summary>
        /// Missed means more than backupDelay + 2 minutes past the fire time. With the default
        /// delay of 5, a check due at 10:00 UTC is missed at 10:07:30 but not at 10:06.
        /// </summary>
        private bool IsFireTimeMissed(GuestCheck check, int backupDelay) {
            // if fire time exceeds backuptime then print the memo chit
            if ((DateTime.UtcNow - check.TimeToFire).TotalMinutes > backupDelay + 2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A configured delay of 0 is treated as 5 minutes. The same value is used for backup
        /// listing, backup filtering and the missed-time test.
        /// </summary>
        private int GetBackupDelay() {
            return _rvcParameter.Autofire.BackupDelay == 0 ? 5 : _rvcParameter.Autofire.BackupDelay;
        }
        
        /// <summary>
        /// Fires an autofire check. It sets the employee and tender, clears the autofire fields,
        /// handles DTO order status and chit, writes the check, then prints to order devices. A
        /// failed write releases the check and skips printing.
        /// </summary>
        private void FireCheck(GuestCheck guestCheck) {
            //use the employee Id from RvcParrameters if employee Id is not valid then use 
            //the employee id from database
            if (_rvcParameter.Autofire.EmployeeID.Valid)
            {
                guestCheck.EmployeeID = _rvcParameter.Autofire.EmployeeID;
            }

            if (guestCheck.PaidInFull) 
            {
                // For a paid check the last tender line in the detail becomes the tender for
                // printing. The field keeps this value for later checks in the same batch until
                // TryInitializeRevenueCenterDefinitionData reads the configured tender again.
                CheckDetailItem lastTenderMedia = guestCheck.Detail.GetTenderMediaList().LastOrDefault();
                if (lastTenderMedia is DbTenderMediaDetail) {
                    DbTenderMedia tenderMediaFromDetail = _dataStoreClient.ReadTenderMediaByID(new TendMedID((lastTenderMedia as DbTenderMediaDetail).TendMedID));
                    if (tenderMediaFromDetail != null) {
                        _tenderMedia = tenderMediaFromDetail;
                    }
                }
            }

            // for dtosend autofire check - set autofire flag properly.
            guestCheck.ResetAutoFireFields();
            // The hold bit is set after the autofire fields are reset; the write below saves both.
            guestCheck.SetHoldCheckStatusBit();

            if (guestCheck.IsDTOCheck)
            {
                // DTO checks are marked fired and get their chit before the check is written.
                guestCheck.SetOrderStatusAndOrderStatusHistory(ProductionEvent.Fired);
                DTOChitHelper.DTOAutofireChit(new GuestCheckPrintParameters(PrintInformation, _tenderMedia, 0, RaiseEvent), _dataStoreClient, 
                  guestCheck);
            }

            JournalFormatter jf1;
            jf1 = new JournalFormatter(_transState);
            var result = PostTotals.PostSaleWriteCheck(new AutoFireOfflineInfo(_isOnline()), _dataStoreClient, _transState, guestCheck, jf1);
            if (result.IsFailed) {
                ClearCheckOpenOnSystem(guestCheck);
                OpsLogger.LogAlways(string.Format("AutofireCheckProcessor: failed to write check {0} rc={1}", guestCheck.CheckNumber, result));
                return;
            }
            //print chits
            DoPrinting();
            OpsLogger.LogAlways(string.Format("AutofireCheckProcessor: check {0} fired successfully.", guestCheck.CheckNumber));
        }

        /// <summary>
        /// Memo chits are printed only once per check. The first missed pass sets AutofireMissed,
        /// writes the check and prints the memo; any later pass that sees the flag releases the
        /// check instead.
        /// </summary>
        private void PrintMemoChit(GuestCheck guestCheck) {
            // release the autofire check if AF memo is already printed
            if (!guestCheck.AutofireMissed) {
                JournalFormatter jf1;
                jf1 = new JournalFormatter(_transState);
                // The flag is set before the write so the saved check carries it; if the write
                // fails the check is released and no memo is printed.
                guestCheck.AutofireMissed = true;
                var result = PostTotals.PostSaleWriteCheck(new AutoFireOfflineInfo(_isOnline()), _dataStoreClient, _transState, guestCheck, jf1);
                if (result.IsFailed) {
                    ClearCheckOpenOnSystem(guestCheck);
                    OpsLogger.LogAlways(string.Format("AutofireCheckProcessor: PrintMemoChit failed to write check {0} rc={1}", guestCheck.CheckNumber, result));
                    return;
                }

                PrintJob memoPrintJob;
                // Both memo flags are set on the print parameters so the guest check printer
                // produces the missed-autofire memo rather than a normal guest check.
                GuestCheckPrinting.Print(new GuestCheckPrintParameters(PrintInformation, _tenderMedia, 0, RaiseEvent)
                { AutofireMemoChitPrint = true, AutofireMissedPrint = true }, out memoPrintJob, null, null, false);

                OpsLogger.LogDetailFlow(()=>{
                    return string.Format("AutofireCheckProcessor: Printed memo chit for check {0} successfully.", guestCheck.CheckNumber);
                });
            } else {
                ClearCheckOpenOnSystem(guestCheck);
                OpsLogger.LogAlways(string.Format("AutofireCheckProcessor: PrintMemoChit releasing check as missed AF memo chit already printed {0}", guestCheck.CheckNumber));
            }
        }

        /// <summary>
        /// Event callback for printing that accepts every event and does nothing else.
        /// </summary>
        private bool RaiseEvent(EventMonitorArgs args) { return true; }
        /// <summary>
        /// Chooses the employee in this order: the revenue center's autofire employee, the check's
        /// last employee, or the check's owning employee when the last employee is 0. Returns null
        /// if the employee definitions cannot be read or the operator is not active. The cashier
        /// comes from the operator's cashier ID, falling back to the workstation's cashier number.
        /// </summary>
        private EmployeeSession GetEmployeSession(CGwCheck check) {
            long empId = 0;
            if (_rvcParameter.Autofire.EmployeeID.Valid)
            {
                empId = _rvcParameter.Autofire.EmployeeID;
            }
            else
            {
                empId = check.total.LastEmployeeID == 0 ?  check.total.EmployeeID : check.total.LastEmployeeID;
            }
            EmployeeID empDbID = new EmployeeID(empId);
            EmployeeSession emp = new EmployeeSession();
            if (!emp.ReadDefinitions(_dataStoreClient, empDbID)) {
                return null;
            }
            int rvcDbId = check.total.RevCtrDbId;
            // The operator is read for the check's revenue center, so an employee without an
            // operator there is rejected.
            emp.Operator = _dataStoreClient.ReadOperatorByEmployeeID(rvcDbId, empDbID);
            if (!emp.OperatorActive) {
                return null;
            }
            if (emp.Operator.CashierID != 0) {
                emp.Cashier = _dataStoreClient.ReadCashierByID(rvcDbId, emp.Operator.CashierID);
            }
            if (emp.Cashier == null) {
                emp.Cashier = _dataStoreClient.ReadCashierByNum(rvcDbId, _workstationDef.CashierNumber);
            }
            return emp;
        }

        private bool InitializeTransactionDefinitions(CGwCheck cgwCheck) {
            EmployeeSession emp = GetEmployeSession(cgwCheck);
            if (emp == null) {
                OpsLogger.LogAlways("AutofireCheckProcessor: failed to create employee session for check " + cgwCheck.total.CheckNumber);
                return false;
            }
            // The session is stored on the shared transaction state, replacing the one from the
            // previous check.
            _transState.EmployeeSession = emp;
            // Reloaded for every check because PickUpCheck uses it next.
            _currencyParameter = _dataStoreClient.ReadCurrencyParameter(); 
            return true;
        }

        /// <summary>
        /// Loads the revenue center parameters and, when needed, a new transaction state, then
        /// requires autofire to be enabled and its tender to exist. Returning false skips the
        /// revenue center for this pass.
        /// </summary>
        private bool TryInitializeRevenueCenterDefinitionData(int rvcId) 
        {
            SetRevenueCenterAndTransState(rvcId);
            if (_rvcParameter == null || !_rvcParameter.Autofire.EnableAutofire) {
                OpsLogger.LogDetailFlow(()=>{
                    return "AutofireCheckProcessor: autofire not enabled for rvc " + (_rvcParameter == null ? rvcId.ToString() : _rvcParameter.General.GetName());
                });
                return false;
            }
            // Resetting the tender here discards any tender FireCheck took from the previous
            // revenue center's checks.
            _tenderMedia = _dataStoreClient.ReadTenderMediaByID(_rvcParameter.Autofire.TendMedID);
            if (_tenderMedia == null) {
                OpsLogger.LogAlways("AutofireCheckProcessor: no default autofire tender configured for rvc " + rvcId);
                return false;
            }
            
            return true;
        }

        private void DoPrinting() {
            // Sends the current check in PrintInformation to the order devices, using _tenderMedia
            // as the tender.
            OrderDevicePrinting.Print(PrintInformation, _tenderMedia, DbOrderDevice.DomType.OrderDevice, null, _dataStoreClient, true, false);
        }
    }
}
