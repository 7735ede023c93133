// Stand-in for the check and posting service (and the enterprise behind the gateway): it answers locally from what
// this workstation posted. Checks are kept in memory and in Output/Checks.json and can be read back by guid, number or
// table; every request is appended to Output/Posted.log; dining table states, sign-in ids, shifts, pending
// terminations, menu item counts, tips and group events are kept and given back; the business dates started
// (Output/StartOfDay.json), the lock status of workstations and revenue centers (Output/WorkstationStatus.json),
// dining table states (Output/DiningTables.json), shifts (Output/Shifts.json), menu item counts and items marked
// unavailable (Output/MenuItemCounts.json, Output/UnavailableMenuItems.json), tips (Output/Tips.json) and the active
// kitchen themes (Output/ActiveKitchenThemes.json) are kept for the next start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;
using Newtonsoft.Json;

namespace Elmetor.TotalsPosting
{
    public static class CheckAndPostingService
    {
        private static readonly object sLock = new object();
        private static Dictionary<Guid, CGwCheck> sChecks;
        private static readonly Dictionary<int, CGwDiningTableStatus> sTables = new Dictionary<int, CGwDiningTableStatus>();
        private static readonly Dictionary<long, int> sSignInWorkstation = new Dictionary<long, int>();
        private static readonly Dictionary<string, bool> sPendingTermination = new Dictionary<string, bool>();
        private static readonly Dictionary<string, CGwUpdateShiftRsp> sShifts = new Dictionary<string, CGwUpdateShiftRsp>();
        private static readonly Dictionary<long, int> sMenuItemCounts = new Dictionary<long, int>();
        private static readonly HashSet<long> sUnavailableMenuItems = new HashSet<long>();
        private static readonly Dictionary<long, CGwEmployeeInformationRsp> sEmployees = new Dictionary<long, CGwEmployeeInformationRsp>();
        private static readonly Dictionary<long, long> sEmployeeEvent = new Dictionary<long, long>();
        private static readonly HashSet<int> sAuthenticatedServices = new HashSet<int>();
        private static readonly List<global::Elmetor.PosCore.DataStore.DbRecords.TipTrackData> sTips = new List<global::Elmetor.PosCore.DataStore.DbRecords.TipTrackData>();

        public static DateTime LastPostingTimeUtc { get; private set; }

        /// <summary>Requests queued and not yet answered (this service answers each at once).</summary>
        public static int PendingCount { get; private set; }

        /// <summary>Setting "OutputFolder", else the folder Output beside the running assembly.</summary>
        public static string OutputFolder
        {
            get
            {
                string folder = EGatewayEnvironment.Instance.GetConfigValue("OutputFolder", null)
                    ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Output");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        private static string ChecksFile
        {
            get { return Path.Combine(OutputFolder, "Checks.json"); }
        }

        private static Dictionary<Guid, CGwCheck> Checks
        {
            get
            {
                if (sChecks == null)
                {
                    sChecks = new Dictionary<Guid, CGwCheck>();
                    if (File.Exists(ChecksFile))
                    {
                        List<CGwCheck> saved = JsonConvert.DeserializeObject<List<CGwCheck>>(File.ReadAllText(ChecksFile));
                        foreach (CGwCheck check in saved ?? new List<CGwCheck>())
                        {
                            sChecks[check.total.Guid.ToGuid()] = check;
                        }
                    }
                }
                return sChecks;
            }
        }

        private static void SaveChecks()
        {
            File.WriteAllText(ChecksFile, JsonConvert.SerializeObject(Checks.Values.ToList(), Formatting.Indented));
        }

        // ---- state kept for the next start ----

        private static bool sStateRead;

        /// <summary>
        /// Reads back, at the first use of a start, the state the last start kept: dining table states
        /// (Output/DiningTables.json), shifts (Output/Shifts.json), menu item counts and the items marked unavailable
        /// (Output/MenuItemCounts.json, Output/UnavailableMenuItems.json) and tips (Output/Tips.json).
        /// </summary>
        private static void ReadState()
        {
            if (sStateRead)
            {
                return;
            }
            sStateRead = true;
            Read("DiningTables.json", sTables);
            Read("Shifts.json", sShifts);
            Read("MenuItemCounts.json", sMenuItemCounts);
            Read("UnavailableMenuItems.json", sUnavailableMenuItems);
            Read("Tips.json", sTips);
        }

        private static void SaveState()
        {
            Save("DiningTables.json", sTables.ToList());
            Save("Shifts.json", sShifts.ToList());
            Save("MenuItemCounts.json", sMenuItemCounts.ToList());
            Save("UnavailableMenuItems.json", sUnavailableMenuItems.ToList());
            Save("Tips.json", sTips.ToList());
        }

        private static void Read<T>(string name, ICollection<T> into)
        {
            string file = Path.Combine(OutputFolder, name);
            if (File.Exists(file))
            {
                foreach (T item in JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(file)) ?? new List<T>())
                {
                    into.Add(item);
                }
            }
        }

        private static void Save(string name, object kept)
        {
            File.WriteAllText(Path.Combine(OutputFolder, name), JsonConvert.SerializeObject(kept, Formatting.Indented));
        }

        /// <summary>What is kept in Output/name, read at its first use in a start (empty when nothing was kept).</summary>
        private static T Kept<T>(ref T kept, string name) where T : class, new()
        {
            string file = Path.Combine(OutputFolder, name);
            return kept ?? (kept = (File.Exists(file) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(file)) : null) ?? new T());
        }

        // ---- deposits ----

        private static readonly Dictionary<long, CGwDepositInfo> sDeposits = new Dictionary<long, CGwDepositInfo>();

        /// <summary>
        /// Keeps the deposits posted with a check (a later post of the same deposit id replaces it).
        /// </summary>
        public static void PostDeposits(IEnumerable<CGwDepositInfo> deposits)
        {
            lock (sLock)
            {
                foreach (CGwDepositInfo deposit in deposits)
                {
                    sDeposits[deposit.mDepositId] = deposit;
                }
            }
        }

        /// <summary>
        /// The deposits kept that match the search: each field given (deposit id, check number, names,
        /// phone, description, date range) must match.
        /// </summary>
        private static List<CGwDepositInfo> FindDeposits(CGwFindDepositReq req)
        {
            lock (sLock)
            {
                return sDeposits.Values.Where(d =>
                    (req.DepositId == 0 || d.mDepositId == req.DepositId)
                    && (req.CheckNumber == 0 || d.mCheckNumber == req.CheckNumber)
                    && Matches(d.mFirstname, req.Firstname)
                    && Matches(d.mLastname, req.Lastname)
                    && (Matches(d.mPhoneNumber1, req.PhoneNumber) || Matches(d.mPhoneNumber2, req.PhoneNumber))
                    && Matches(d.mDescription, req.Description)
                    && (req.StartDateTimeUtc == DateTime.MinValue || d.mDateTimeUtc >= req.StartDateTimeUtc)
                    && (req.EndDateTimeUtc == DateTime.MinValue || d.mDateTimeUtc <= req.EndDateTimeUtc))
                    .OrderBy(d => d.mDepositId).ToList();
            }
        }

        private static bool Matches(string value, string wanted)
        {
            return string.IsNullOrEmpty(wanted) || (value != null && value.IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        // ---- checks ----

        /// <summary>
        /// Keeps a posted check (a later post of the same guid replaces it).
        /// </summary>
        public static void PostCheck(CGwCheck check)
        {
            lock (sLock)
            {
                if (check.total.Guid == null || check.total.Guid.ToGuid() == Guid.Empty)
                {
                    check.total.Guid = new CGwDruid(Guid.NewGuid());
                }
                if (check.total.CheckNumber == 0)
                {
                    check.total.CheckNumber = Checks.Values.Select(c => c.total.CheckNumber).DefaultIfEmpty(0).Max() + 1;
                }
                Checks[check.total.Guid.ToGuid()] = check;
                SaveChecks();
                Record("PostCheck", check);
            }
        }

        public static CGwCheck ReadCheck(string guid)
        {
            return ReadCheck(ConvertUtils.StringToCGwDruid(guid));
        }

        public static CGwCheck ReadCheck(CGwDruid guid)
        {
            lock (sLock)
            {
                CGwCheck check;
                return guid != null && Checks.TryGetValue(guid.ToGuid(), out check) ? check : null;
            }
        }

        /// <summary>
        /// The highest number of the checks kept (posted here, in this start or an earlier one) within min..max; 0 when none.
        /// </summary>
        public static int LastCheckNumber(int min, int max)
        {
            lock (sLock)
            {
                return Checks.Values.Select(c => c.total.CheckNumber).Where(n => n >= min && n <= max).DefaultIfEmpty(0).Max();
            }
        }

        public static CGwCheck ReadCheckByNumber(int rvcDbId, int checkNumber)
        {
            lock (sLock)
            {
                return OpenChecks().FirstOrDefault(c => c.total.CheckNumber == checkNumber && (rvcDbId == 0 || c.total.RevCtrDbId == rvcDbId));
            }
        }

        public static List<CGwCheck> ReadChecksByTable(int rvcDbId, int diningTableId)
        {
            lock (sLock)
            {
                return OpenChecks().Where(c => c.total.DiningTableID == diningTableId && (rvcDbId == 0 || c.total.RevCtrDbId == rvcDbId)).ToList();
            }
        }

        /// <summary>
        /// The checks posted here that were opened in the time range (UTC, both ends included).
        /// </summary>
        public static List<CGwCheck> ReadChecksOpened(DateTime startUtc, DateTime endUtc)
        {
            lock (sLock)
            {
                return Checks.Values.Where(c => c.total.CheckOpenTime.ToUniversalTime() >= startUtc && c.total.CheckOpenTime.ToUniversalTime() <= endUtc).ToList();
            }
        }

        /// <summary>
        /// The totals of the open checks that pass the filter (revenue center, employee, number, table, ignored guid).
        /// </summary>
        public static List<CGwCheckTotal> ReadCheckTotals(CheckListFilter filter)
        {
            lock (sLock)
            {
                IEnumerable<CGwCheck> checks = OpenChecks();
                if (filter != null)
                {
                    if (filter.mRevCtrDbId != 0)
                    {
                        checks = checks.Where(c => c.total.RevCtrDbId == filter.mRevCtrDbId);
                    }
                    if (filter.mCheckNumber != 0)
                    {
                        checks = checks.Where(c => c.total.CheckNumber == filter.mCheckNumber);
                    }
                    if (filter.mTableNumber != 0)
                    {
                        checks = checks.Where(c => c.total.DiningTableID == filter.mTableNumber);
                    }
                    if (filter.mGuidToIgnore != null)
                    {
                        checks = checks.Where(c => !c.total.Guid.Equals(filter.mGuidToIgnore));
                    }
                    checks = checks.Where(c => EmployeeMatches(c.total, filter));
                }
                return checks.Select(c => c.total).ToList();
            }
        }

        /// <summary>
        /// The totals of the closed checks of the revenue center (0: all) closed in the last days given (0: any day).
        /// </summary>
        public static List<CGwCheckTotal> ReadClosedCheckTotals(int rvcDbId, int days)
        {
            lock (sLock)
            {
                DateTime since = days > 0 ? DateTime.Now.Date.AddDays(1 - days) : DateTime.MinValue;
                return Checks.Values.Where(c => c.total.CheckCloseTime != DateTime.MinValue && c.total.CheckCloseTime >= since
                    && (rvcDbId == 0 || c.total.RevCtrDbId == rvcDbId)).Select(c => c.total).ToList();
            }
        }

        public static List<CGwCheckSummary> ReadCheckSummaries(CheckListFilter filter)
        {
            return ReadCheckTotals(filter).Select(ToSummary).ToList();
        }

        /// <summary>
        /// The summaries of every check the service still follows: the open checks, and the delivery and take-out orders
        /// closed (paid) before their order is done with (checked in, complete, cancelled or voided), which the delivery /
        /// take-out screen keeps listing to be given their next status.
        /// </summary>
        public static List<CGwCheckSummary> ReadAllCheckSummaries()
        {
            lock (sLock)
            {
                return Checks.Values.Where(c => c.total.CheckCloseTime == DateTime.MinValue
                        || (c.total.OrderMethodObjNum != 0 && !global::Elmetor.PosCore.DataStore.DbRecords.ProductionEventExtensions.FinishedState(
                            (global::Elmetor.PosCore.DataStore.DbRecords.ProductionEvent)c.total.OrderStatusID)))
                    .Select(c => ToSummary(c.total)).ToList();
            }
        }

        public static CGwCheckSummary ToSummary(CGwCheckTotal t)
        {
            CGwCheckSummary s = new CGwCheckSummary();
            s.mGuid = t.Guid;
            s.mCheckNumber = t.CheckNumber;
            s.mCheckId = t.AlternateID;
            s.mCheckTime = t.CheckOpenTime;
            s.mCheckCloseTime = t.CheckCloseTime;
            s.mAmountDueTotal = t.Due + t.PendingAutoDiscount;
            s.mPaymentTotal = t.Payment;
            s.mPendingAutoDiscount = t.PendingAutoDiscount;
            s.mGroup = t.GroupNum;
            s.mChkOwnerWsDbId = t.LastWorkstationID;
            s.mWorkstationDbId = t.WorkstationID;
            s.mOrderTypeDbId = t.OrderTypeID;
            s.mRevCtrDbId = t.RevCtrDbId;
            s.mEmployeeDbId = t.EmployeeID;
            s.mEmployeeObj = t.EmployeeObjNum;
            s.mTransferToEmployee = t.TransferToEmployeeID;
            s.mCovers = t.Covers;
            s.mTeamID = t.TeamID;
            s.mRoundNumber = t.RoundNumber;
            s.mRoundGuid = t.RoundGuid;
            s.mCheckVersion = t.version;
            s.mFirstPrintTime = t.FirstPrintTime;
            s.mAutofireTime = t.FireTime;
            s.mIsAutofireCheck = t.FireTime != DateTime.MinValue;
            s.mServiceTotalTime = t.ServiceTotalTime;
            s.mDeliveryEmployeeID = t.DeliveryEmployeeID;
            s.mOrderStatusID = t.OrderStatusID;
            s.mRequestedPickupDateTime = t.RequestedPickupDateTime;
            s.mQuotedPickupDateTime = t.QuotedPickupDateTime;
            s.mActualPickupDateTime = t.ActualPickupDateTime;
            s.mPickupPersonArrivalDateTime = t.PickupPersonArrivalDateTime;
            s.mRequestedDeliveryDateTime = t.RequestedDeliveryDateTime;
            s.mQuotedDeliveryDateTime = t.QuotedDeliveryDateTime;
            s.mActualDeliveryDateTime = t.ActualDeliveryDateTime;
            s.mOrderConfirmedDateTime = t.OrderConfirmedDateTime;
            s.mOrderMethodObjNum = t.OrderMethodObjNum;
            s.mIntendedPaymentMethod = t.IntendedPaymentMethod;
            s.mCustomerInformation = t.CustomerInformation;
            s.mCheckIsUnassigned = t.EmployeeID == 0;
            return s;
        }

        private static IEnumerable<CGwCheck> OpenChecks()
        {
            return Checks.Values.Where(c => c.total.CheckCloseTime == DateTime.MinValue);
        }

        private static bool EmployeeMatches(CGwCheckTotal t, CheckListFilter filter)
        {
            if (t.EmployeeID == 0)
            {
                return filter.mUnassignedChecksAllowed || (!filter.mCurrentEmployee && !filter.mNotCurrentEmployee);
            }
            bool current = filter.mEmployeeDbId != 0 && t.EmployeeID == filter.mEmployeeDbId;
            if (!filter.mCurrentEmployee && !filter.mNotCurrentEmployee)
            {
                return true;
            }
            return (current && filter.mCurrentEmployee) || (!current && filter.mNotCurrentEmployee);
        }

        // ---- authentication ----

        /// <summary>
        /// A service is authenticated once it gave the credentials of setting "ServiceCredentials" (or at once when none is set).
        /// </summary>
        public static bool Authenticate(int serviceId, string credentials)
        {
            lock (sLock)
            {
                string expected = EGatewayEnvironment.Instance.GetConfigValue("ServiceCredentials", null);
                if (expected == null || (!string.IsNullOrEmpty(credentials) && credentials == expected))
                {
                    sAuthenticatedServices.Add(serviceId);
                }
                return sAuthenticatedServices.Contains(serviceId);
            }
        }

        // ---- requests ----

        /// <summary>
        /// Answers one request: the response is filled from what was posted before; the request is kept in the posting log.
        /// </summary>
        public static CGwErrorCode Handle(EMsgTypes msgType, object request, object response)
        {
            if (msgType == EMsgTypes.MsgCGwLogProductionStatus && request is CGwObjEnvelope)
            {
                KeepProductionStatus(((CGwObjEnvelope)request).serializedObject);
            }
            CGwErrorCode rc = Handle(msgType.ToString(), request, response);
            if (msgType == EMsgTypes.EGWT_TIPTRACK_READ_TIP_EDITS && response is CGwObjEnvelope)
            {
                // The tip records posted, as the tip edit reads them.
                lock (sLock)
                {
                    ((CGwObjEnvelope)response).serializedObject = global::Elmetor.PosCore.Common.Classes.Serializer.ObjectToXml(sTips);
                }
            }
            return rc;
        }

        /// <summary>
        /// Order production statuses: the status each carries is kept on its check (of several in one list the last one
        /// stands), with the delivery employee it carries (none below 0) and the times it sets (picked up, guest arrived,
        /// delivered).
        /// </summary>
        private static void KeepProductionStatus(string xml)
        {
            var statuses = global::Elmetor.PosCore.Common.Classes.Serializer.XmlToObject(xml, typeof(List<global::Elmetor.PosCore.DataStore.DbRecords.StatusEvent>))
                as List<global::Elmetor.PosCore.DataStore.DbRecords.StatusEvent>;
            if (statuses == null)
            {
                return;
            }
            lock (sLock)
            {
                foreach (var status in statuses.OfType<global::Elmetor.PosCore.DataStore.DbRecords.ProductionStatus>())
                {
                    CGwCheck check;
                    Guid guid;
                    if (!Guid.TryParse(status.CheckGuid ?? string.Empty, out guid) || !Checks.TryGetValue(guid, out check))
                    {
                        continue;
                    }
                    check.total.OrderStatusID = (int)status.Event;
                    var order = global::Elmetor.PosCore.Common.Classes.Serializer.XmlToObject(status.StatusEventObject as string,
                        typeof(global::Elmetor.PosCore.DataStore.DbRecords.OrderStatusData)) as global::Elmetor.PosCore.DataStore.DbRecords.OrderStatusData;
                    if (order != null && order.DeliveryEmployeeId >= 0)
                    {
                        check.total.DeliveryEmployeeID = order.DeliveryEmployeeId;
                    }
                    foreach (var date in order != null && order.dateEvents != null ? order.dateEvents : new List<global::Elmetor.PosCore.DataStore.DbRecords.DateEvent>())
                    {
                        string column = date.Column == global::Elmetor.PosCore.DataStore.DbRecords.DateEventColumnName.DeliveryDateTime ? "ActualDeliveryDateTime" : date.Column.ToString();
                        check.total.GetType().GetProperty(column).SetValue(check.total, date.Time);
                    }
                }
                SaveChecks();
            }
        }

        /// <summary>
        /// Answers a request named by its workstation message type: the reads of the lock status are answered with the
        /// status kept here, of the workstations (egwMtGetWorstationRvcStatus) or of the revenue centers locked (else).
        /// </summary>
        public static CGwErrorCode Handle(CGwMsgType msgType, object request, object response)
        {
            CGwErrorCode rc = Handle(msgType.ToString(), request, response);
            CGwGetWorstationRvcStatusRsp status = response as CGwGetWorstationRvcStatusRsp;
            if (status != null)
            {
                lock (sLock)
                {
                    status.WorstationRvcStatusList = Statuses
                        .Where(s => msgType == CGwMsgType.egwMtGetWorstationRvcStatus ? s.WorkstationID != 0 : s.RvcID != 0).ToList();
                }
            }
            return rc;
        }

        /// <summary>
        /// Answers a request that has no message type of its own (named in the posting log by its kind).
        /// </summary>
        public static CGwErrorCode Handle(object request, object response)
        {
            return Handle(request != null ? request.GetType().Name : "null", request, response);
        }

        private static CGwErrorCode Handle(string what, object request, object response)
        {
            lock (sLock)
            {
                PendingCount++;
                try
                {
                    Record(what, request);
                    ReadState();
                    CGwErrorCode rc = Answer(request, response);
                    SaveState();
                    SetReturnCode(response, rc);
                    return rc;
                }
                finally
                {
                    PendingCount--;
                    LastPostingTimeUtc = DateTime.UtcNow;
                }
            }
        }

        private static CGwErrorCode Answer(object request, object response)
        {
            CGwErrorCode cmRc;
            if (CashManagementService.Answer(request, response, out cmRc))
            {
                return cmRc;
            }
            if (KeepWorkstationAction(request))
            {
                return CGwErrorCode.OK;
            }
            if (request is CGwCheck)
            {
                PostCheck((CGwCheck)request);
                return CGwErrorCode.OK;
            }
            if (request is CGwCountChecksReq && response is CGwCountChecksRsp)
            {
                ((CGwCountChecksRsp)response).mCount = OpenChecks().Count();
                return CGwErrorCode.OK;
            }
            if (request is CGwAddIdToCheckReq)
            {
                CGwAddIdToCheckReq req = (CGwAddIdToCheckReq)request;
                CGwCheck check = ReadCheck(req.Guid);
                if (check == null)
                {
                    // A check begun on the workstation and not posted yet carries the ID when it is posted.
                    return req.Guid == null ? CGwErrorCode.GWERR_GUEST_CHK_NOT_FOUND : CGwErrorCode.OK;
                }
                check.total.AlternateID = req.AlternateID;
                SaveChecks();
                return CGwErrorCode.OK;
            }
            if (request is CGwAddTableToCheckReq)
            {
                return AddTableToCheck((CGwAddTableToCheckReq)request, response as CGwAddTableToCheckRsp);
            }
            if (request is CGwUpdateCheckHeaderReq)
            {
                CGwUpdateCheckHeaderReq req = (CGwUpdateCheckHeaderReq)request;
                CGwCheck check = ReadCheck(req.mGuid);
                if (check == null)
                {
                    return CGwErrorCode.GWERR_GUEST_CHK_NOT_FOUND;
                }
                if (req.mUpdateStatus && req.mStatus != null)
                {
                    check.total.Status = req.mStatus;
                }
                if (req.mUpdateLastWorkstationID)
                {
                    check.total.LastWorkstationID = req.mLastWorkstationID;
                }
                SaveChecks();
                return CGwErrorCode.OK;
            }
            if (request is CGwXfer)
            {
                CGwXfer req = (CGwXfer)request;
                CGwCheck check = ReadCheck(req.mGuid);
                if (check == null)
                {
                    return CGwErrorCode.GWERR_GUEST_CHK_NOT_FOUND;
                }
                check.total.EmployeeID = req.mToEmployeeDbId;
                check.total.RevCtrDbId = req.mToRvcDbId;
                SaveChecks();
                return CGwErrorCode.OK;
            }
            if (request is CGwGetCheckSummaryReq && response is CGwGetCheckSummaryRsp)
            {
                CGwGetCheckSummaryReq req = (CGwGetCheckSummaryReq)request;
                CheckListFilter filter = new CheckListFilter();
                filter.mRevCtrDbId = req.mRevCtrDbId;
                filter.mCheckNumber = req.mCheckNumber;
                filter.mEmployeeDbId = req.mEmployeeDbId;
                filter.mCurrentEmployee = req.mCurrentEmployee;
                filter.mNotCurrentEmployee = req.mNotCurrentEmployee;
                filter.mUnassignedChecksAllowed = req.mUnassignedChecksAllowed;
                ((CGwGetCheckSummaryRsp)response).mSummaries = ReadCheckSummaries(filter).ToArray();
                return CGwErrorCode.OK;
            }
            if (request is CGwListAutofireReq && response is CGwListAutofireRsp)
            {
                CGwListAutofireReq req = (CGwListAutofireReq)request;
                CGwAutofireInfo[] infos = OpenChecks()
                    .Where(c => c.total.FireTime != DateTime.MinValue && (req.mRevCtrDbId == 0 || c.total.RevCtrDbId == req.mRevCtrDbId)
                        && c.total.FireTime <= DateTime.UtcNow.AddMinutes(req.mDelayMinutes))
                    .Select(c => new CGwAutofireInfo
                    {
                        mGuid = c.total.Guid,
                        mCheckId = c.total.CheckNumber,
                        mRevCtrDbId = c.total.RevCtrDbId,
                        mAutofireUwsDbId = req.mOwnerWorkstationDbId,
                        mFireTimeUTC = global::SimphonyUtilities.Common.TimeTExtensions.DateTimeToTimeT(c.total.FireTime),
                        mCheckCloseTime = c.total.CheckCloseTime
                    }).ToArray();
                ((CGwListAutofireRsp)response).mChecks = infos;
                ((CGwListAutofireRsp)response).mCheckCount = infos.Length;
                return CGwErrorCode.OK;
            }
            if (request is CGwReadDiningTableStatusReq && response is CGwReadDiningTableStatusRsp)
            {
                // Every dining table of the configuration has a status, open until another state is set.
                if (global::Elmetor.PosCore.DataStore.DataStoreClient.Current != null)
                {
                    foreach (var table in global::Elmetor.PosCore.DataStore.DataStoreClient.Current.ReadAllDiningTables(0))
                    {
                        Table((long)table.DiningTableID);
                    }
                }
                ((CGwReadDiningTableStatusRsp)response).mDiningTableStatusList = sTables.Values.ToList();
                return CGwErrorCode.OK;
            }
            if (UpdateDiningTable(request))
            {
                return CGwErrorCode.OK;
            }
            if (request is global::Elmetor.PosCore.DataStore.DbRecords.CGwGmsTableSuggestDetailReq)
            {
                // Written to the guest management records: the waiting party keeps the table suggested to it.
                global::Elmetor.GMSDataService.GMSWorkstationClient.KeepTableSuggestion(
                    (global::Elmetor.PosCore.DataStore.DbRecords.CGwGmsTableSuggestDetailReq)request);
                return CGwErrorCode.OK;
            }
            if (request is CGwAddEmployeeSignInid)
            {
                CGwAddEmployeeSignInid req = (CGwAddEmployeeSignInid)request;
                sSignInWorkstation[ToLong(req.mEmployeeDbId)] = (int)ToLong(req.mWorkstationDbId);
                return CGwErrorCode.OK;
            }
            if (request is CGwRemoveSignInId)
            {
                sSignInWorkstation.Remove(ToLong(((CGwRemoveSignInId)request).mEmployeeDbId));
                return CGwErrorCode.OK;
            }
            if (request is CGwResetSignInWSId)
            {
                int ws = ((CGwResetSignInWSId)request).mWSDbId;
                foreach (long employee in sSignInWorkstation.Where(p => p.Value == ws).Select(p => p.Key).ToList())
                {
                    sSignInWorkstation.Remove(employee);
                }
                return CGwErrorCode.OK;
            }
            if (request is CGwQueryEmployeeSignInidReq && response is CGwQueryEmployeeSignInidRsp)
            {
                int ws;
                sSignInWorkstation.TryGetValue(ToLong(((CGwQueryEmployeeSignInidReq)request).mEmployeeDbId), out ws);
                ((CGwQueryEmployeeSignInidRsp)response).mQueryEmpSignInDb_IdWorkStationDbId = ws;
                return CGwErrorCode.OK;
            }
            if (request is CGwUpdatePendingTerminationReq)
            {
                CGwUpdatePendingTerminationReq req = (CGwUpdatePendingTerminationReq)request;
                sPendingTermination[req.mEmployeePayrollId ?? string.Empty] = req.mPendingTermination;
                return CGwErrorCode.OK;
            }
            if (request is CGwQueryPendingTerminationReq && response is CGwQueryPendingTerminationRsp)
            {
                bool pending;
                sPendingTermination.TryGetValue(((CGwQueryPendingTerminationReq)request).mEmployeePayrollId ?? string.Empty, out pending);
                ((CGwQueryPendingTerminationRsp)response).mPendingTermination = pending;
                return CGwErrorCode.OK;
            }
            if (request is CGwUpdateEmployeeShiftReq)
            {
                CGwUpdateEmployeeShiftReq req = (CGwUpdateEmployeeShiftReq)request;
                return UpdateShift("E" + ToLong(req.mEmployeeInstanceID), req.mIncrement, req.mQueryOnly, ToLong(req.mShiftNumber),
                    ToLong(req.mJobID), ToLong(req.mRevCtrID), response as CGwUpdateShiftRsp);
            }
            if (request is CGwUpdateCashierShiftReq)
            {
                CGwUpdateCashierShiftReq req = (CGwUpdateCashierShiftReq)request;
                return UpdateShift("C" + req.mCashierID, req.mIncrement, req.mQueryOnly, ToLong(req.mShiftNumber),
                    ToLong(req.mJobID), ToLong(req.mRevCtrID), response as CGwUpdateShiftRsp);
            }
            if (request is CGwReadEmployeeShiftsReq && response is CGwReadEmployeeShiftsRsp)
            {
                ((CGwReadEmployeeShiftsRsp)response).mEmplShiftData = sShifts.Where(p => p.Key.StartsWith("E", StringComparison.Ordinal))
                    .Select(p => new CGwEmplShiftData { mEmplInstanceId = long.Parse(p.Key.Substring(1), CultureInfo.InvariantCulture), mShiftNumber = p.Value.mShiftNumber })
                    .ToList();
                return CGwErrorCode.OK;
            }
            if (request is CGwReadShiftNumberListReq && response is CGwReadShiftNumberListRsp)
            {
                CGwReadShiftNumberListReq req = (CGwReadShiftNumberListReq)request;
                string key = req.mCashierID != 0 ? "C" + req.mCashierID : "E" + req.mEmployeeID;
                CGwUpdateShiftRsp shift;
                ((CGwReadShiftNumberListRsp)response).mShiftNumberList = sShifts.TryGetValue(key, out shift)
                    ? Enumerable.Range(1, Math.Max(1, shift.mShiftNumber)).ToArray()
                    : new int[0];
                return CGwErrorCode.OK;
            }
            if (request is CGwReadCurrentShiftNumberListReq && response is CGwReadCurrentShiftNumberListRsp)
            {
                ((CGwReadCurrentShiftNumberListRsp)response).mCurrentShiftNumberList = sShifts.Values.Select(s => s.mShiftNumber).Distinct().OrderBy(n => n).ToArray();
                return CGwErrorCode.OK;
            }
            if (request is CGwCheckMenuItemAvailableReq)
            {
                CGwCheckMenuItemAvailableReq req = (CGwCheckMenuItemAvailableReq)request;
                long item = req.mMenuItemDbId;
                int count;
                CGwCheckMenuItemAvailableRsp rsp = response as CGwCheckMenuItemAvailableRsp;
                // A request that sets the status (counted or out of menu item) sets the count; an order
                // (neither flag) takes its count from what is left, and is refused when more is ordered than is left.
                bool setsStatus = req.mCheckMenuItemAvailability || req.mMenuItemUnavailable;
                if (!sMenuItemCounts.TryGetValue(item, out count) || setsStatus)
                {
                    count = req.mOrderCount;
                }
                else
                {
                    if (req.mOrderCount > 0 && count < req.mOrderCount)
                    {
                        if (rsp != null)
                        {
                            rsp.mRemainingCount = count;
                        }
                        return CGwErrorCode.CGwResourceNotFound;
                    }
                    count -= req.mOrderCount;
                }
                sMenuItemCounts[item] = count;
                if (req.mMenuItemUnavailable)
                {
                    sUnavailableMenuItems.Add(item);
                }
                if (rsp != null)
                {
                    rsp.mRemainingCount = count;
                }
                return CGwErrorCode.OK;
            }
            if (request is CGwUpdateEmployeeTrainingReq)
            {
                // Written to the local database: the employee (by instance) keeps the training flag.
                CGwUpdateEmployeeTrainingReq req = (CGwUpdateEmployeeTrainingReq)request;
                long instance = ToLong(req.mEmployeeInstanceID);
                bool training = Convert.ToBoolean(req.mTraining, CultureInfo.InvariantCulture);
                if (global::Elmetor.PosCore.DataStore.DataStoreClient.Current != null)
                {
                    global::Elmetor.PosCore.DataStore.DataStoreClient.Current.WriteLocal<global::Elmetor.PosCore.DataStore.DbRecords.DbEmployee>(
                        e => e.EmployeeInstanceID.Value == instance, e => e.Training = training);
                }
                return CGwErrorCode.OK;
            }
            if (request is CGwUpdateRvcServingPeriodReq)
            {
                // Written to the local database: the revenue center (by its hierarchy) keeps the serving period it was set to.
                CGwUpdateRvcServingPeriodReq req = (CGwUpdateRvcServingPeriodReq)request;
                if (global::Elmetor.PosCore.DataStore.DataStoreClient.Current != null)
                {
                    global::Elmetor.PosCore.DataStore.DataStoreClient.Current.WriteLocal<global::Elmetor.PosCore.DataStore.DbRecords.DbRevenueCenterParameter>(
                        p => p.General != null && Equals(p.General.HierStrucID, req.mHierStrucId),
                        p =>
                        {
                            p.General.ServingPeriodID = req.mServingPeriodDbId;
                            p.General.AutoServingPeriod = req.mAutoServingPeriod;
                        });
                }
                return CGwErrorCode.OK;
            }
            if (request is CGwTipDeclared)
            {
                // Kept as the tip records the tip edit reads back (EGWT_TIPTRACK_READ_TIP_EDITS), timed when posted.
                CGwTipDeclared tip = (CGwTipDeclared)request;
                sTips.Add(new global::Elmetor.PosCore.DataStore.DbRecords.TipTrackData
                {
                    TipTotal = tip.mTipTotal,
                    AbsTipTotal = Math.Abs(tip.mTipTotal),
                    TipEditRecord = tip.mEditingEmployeeId != 0,
                    TransEmplDbId = tip.mTransEmplDbId,
                    XferFromEmployeeId = tip.mXferFromEmployeeId,
                    TransTime = DateTime.Now,
                });
                return CGwErrorCode.OK;
            }
            if (request is CGwAddEmployeeReq && response is CGwAddEmployeeRsp)
            {
                CGwAddEmployeeReq req = (CGwAddEmployeeReq)request;
                CGwAddEmployeeRsp rsp = (CGwAddEmployeeRsp)response;
                rsp.mEmployeeInstanceID = req.mEmployeeID;
                // The operator is numbered after the operators of the configuration.
                rsp.mOperatorID = global::Elmetor.PosCore.DataStore.DataStoreClient.Current != null
                    ? global::Elmetor.PosCore.DataStore.DataStoreClient.Current.Table<global::Elmetor.PosCore.DataStore.DbRecords.DbOperator>()
                        .Select(o => o.OperatorID.Value).DefaultIfEmpty(0).Max() + 1
                    : req.mEmployeeID;
                rsp.IsDone = true;
                return CGwErrorCode.OK;
            }
            if (request is CGwStartEventReq)
            {
                CGwStartEventReq req = (CGwStartEventReq)request;
                sEmployeeEvent[ToLong(req.mEmployeeID)] = req.mGroupEventDefID;
                return CGwErrorCode.OK;
            }
            if (request is CGwEndEventReq)
            {
                CGwEndEventReq req = (CGwEndEventReq)request;
                sEmployeeEvent[ToLong(req.mEmployeeID)] = req.mNextEventDefID;
                CGwEndEventRsp rsp = response as CGwEndEventRsp;
                if (rsp != null)
                {
                    rsp.mNextEventDefID = req.mNextEventDefID;
                }
                return CGwErrorCode.OK;
            }
            if (request is CGwSelectEmplCurrentEventReq)
            {
                CGwSelectEmplCurrentEventReq req = (CGwSelectEmplCurrentEventReq)request;
                sEmployeeEvent[ToLong(req.mEmployeeID)] = req.mGroupEventDefDtlID;
                return CGwErrorCode.OK;
            }
            if (request is CGwFindDepositReq)
            {
                CGwFindDepositRsp rsp = response as CGwFindDepositRsp;
                if (rsp != null)
                {
                    rsp.List = FindDeposits((CGwFindDepositReq)request);
                    rsp.ReturnCode = rsp.List.Count > 0 ? CGwErrorCode.RET_SUCCESS : CGwErrorCode.NO_DATA;
                }
                return CGwErrorCode.OK;
            }
            if (request is CGwGetDatatbaseProviderReq && response is CGwGetDatatbaseProviderRsp)
            {
                CGwGetDatatbaseProviderRsp rsp = (CGwGetDatatbaseProviderRsp)response;
                rsp.mProvider = EGatewayEnvironment.Instance.GetConfigValue("DatabaseProvider", "SQLite");
                rsp.mProviderTypeAsInt = EGatewayEnvironment.Instance.GetIntConfigValue("DatabaseProviderType", 0);
                return CGwErrorCode.OK;
            }
            if (request is CGwUpdateActiveKitchenThemeReq)
            {
                KeepActiveKitchenTheme((CGwUpdateActiveKitchenThemeReq)request);
                return CGwErrorCode.OK;
            }
            // ---- teams: the enterprise's teams are those of the data store (the configuration's and those added since).
            // A name is looked up in the revenue center's hierarchy (answered with the team, else nothing; the fixed
            // name PULL_ALL_TEAMS_PER_RVC_FROM_CAP gives all its teams); a team added (MSG_ADD_TEAM_INFO_TYPE) is
            // numbered after the teams there and given back with return code 0, for the workstation to write it; a team
            // edited (neither added nor deleted) is given back as sent with return code 0, and teams deleted (a list of
            // them) are answered with return code 0, for the workstation to write the change.
            var teamDataStore = global::Elmetor.PosCore.DataStore.DataStoreClient.Current;
            if (request is CGwFindTeamByTeamNameReq && response is CGwObjEnvelope && teamDataStore != null)
            {
                CGwFindTeamByTeamNameReq find = (CGwFindTeamByTeamNameReq)request;
                long hier = ToLong(find.HierID);
                var found = new global::Elmetor.PosCore.DataStore.DbRecords.TeamMemberDataList();
                foreach (var team in teamDataStore.Table<global::Elmetor.PosCore.DataStore.DbRecords.DbTeamDef>()
                    .Where(t => t.HierStrucID.Value == hier
                        && (find.TeamName == "PULL_ALL_TEAMS_PER_RVC_FROM_CAP" || string.Equals(t.TeamName, find.TeamName, StringComparison.OrdinalIgnoreCase))))
                {
                    found.Add(new global::Elmetor.PosCore.DataStore.DbRecords.TeamMemberData
                    {
                        ObjectNumber = team.ObjectNumber, TeamNumber = team.TeamNumber, TeamName = team.TeamName, HierStrucID = hier,
                        TeamMemberList = teamDataStore.Table<global::Elmetor.PosCore.DataStore.DbRecords.DbTeamMemberDef>()
                            .Where(m => m.TeamObjectNumber == team.ObjectNumber).Select(m => m.EmployeeID).ToList()
                    });
                }
                ((CGwObjEnvelope)response).serializedObject = find.TeamName == "PULL_ALL_TEAMS_PER_RVC_FROM_CAP"
                    ? global::Elmetor.PosCore.Common.Classes.Serializer.ObjectToXml(found)
                    : found.Count == 0 ? null : global::Elmetor.PosCore.Common.Classes.Serializer.ObjectToXml(found[0]);
                return CGwErrorCode.OK;
            }
            string teamXml = request is CGwObjEnvelope && response is CGwObjEnvelope && teamDataStore != null
                ? ((CGwObjEnvelope)request).serializedObject
                : null;
            var addedTeam = global::Elmetor.PosCore.Common.Classes.Serializer.XmlToObject(teamXml)
                as global::Elmetor.PosCore.DataStore.DbRecords.TeamMemberData;
            if (addedTeam != null && addedTeam.IsAddTeamMember)
            {
                var teams = teamDataStore.Table<global::Elmetor.PosCore.DataStore.DbRecords.DbTeamDef>();
                addedTeam.ObjectNumber = teams.Select(t => t.ObjectNumber).DefaultIfEmpty(0).Max() + 1;
                addedTeam.TeamNumber = teams.Select(t => t.TeamNumber).DefaultIfEmpty(0).Max() + 1;
                addedTeam.ReturnCode = 0;
                ((CGwObjEnvelope)response).serializedObject = global::Elmetor.PosCore.Common.Classes.Serializer.ObjectToXml(addedTeam);
                return CGwErrorCode.OK;
            }
            if (addedTeam != null && !addedTeam.IsDeleteTeamMember)
            {
                addedTeam.ReturnCode = 0;
                ((CGwObjEnvelope)response).serializedObject = global::Elmetor.PosCore.Common.Classes.Serializer.ObjectToXml(addedTeam);
                return CGwErrorCode.OK;
            }
            var deletedTeams = global::Elmetor.PosCore.Common.Classes.Serializer.XmlToObject(teamXml,
                typeof(global::Elmetor.PosCore.DataStore.DbRecords.TeamMemberDataList)) as global::Elmetor.PosCore.DataStore.DbRecords.TeamMemberDataList;
            if (deletedTeams != null && deletedTeams.Count > 0)
            {
                ((CGwObjEnvelope)response).serializedObject = global::Elmetor.PosCore.Common.Classes.Serializer.ObjectToXml(
                    new global::Elmetor.PosCore.DataStore.DbRecords.TeamMemberData { ReturnCode = 0 });
                return CGwErrorCode.OK;
            }
            if (request is CGwObjEnvelope && response is CGwObjEnvelope)
            {
                return AnswerEnvelope((CGwObjEnvelope)request, (CGwObjEnvelope)response);
            }
            if (request is CGwLaborGenericReq && response is CGwLaborGenericResp)
            {
                CGwLaborGenericReq req = (CGwLaborGenericReq)request;
                CGwLaborGenericResp rsp = (CGwLaborGenericResp)response;
                CGwErrorCode rc;
                rsp.mData = ELMETOR.myLabor.Proxy.LaborService.Handle(req.mMessageType, req.mData, out rc);
                return rc;
            }
            return CGwErrorCode.OK;
        }

        /// <summary>
        /// Answers a request carried as XML in an envelope: a start of day with how it went (see StartDay), the active
        /// kitchen theme of a revenue center with the one kept (none: an empty answer), the menu
        /// item availability status with the special counts and unavailable items kept here.
        /// </summary>
        private static CGwErrorCode AnswerEnvelope(CGwObjEnvelope request, CGwObjEnvelope response)
        {
            object requested = global::Elmetor.PosCore.Common.Classes.Serializer.XmlToObject(request.serializedObject);
            var startOfDay = requested as global::Elmetor.PosCore.DataStore.DbRecords.StartOfDayParam;
            if (startOfDay != null)
            {
                response.serializedObject = global::Elmetor.PosCore.Common.Classes.Serializer.ObjectToXml(
                    new global::Elmetor.PosCore.DataStore.DbRecords.StartOfDayResponseParam { Type = StartDay(startOfDay) });
                return CGwErrorCode.OK;
            }
            var activeTheme = requested as global::Elmetor.PosCore.DataStore.DbRecords.ActiveKdsThemeData;
            if (activeTheme != null)
            {
                var kept = ActiveKitchenTheme(activeTheme.HierStrucID);
                response.serializedObject = kept == null ? null : global::Elmetor.PosCore.Common.Classes.Serializer.ObjectToXml(kept);
                return CGwErrorCode.OK;
            }
            var status = requested as global::Elmetor.PosCore.DataStore.DbRecords.MenuItemAvailabilityStatus;
            if (status == null)
            {
                return CGwErrorCode.OK;
            }
            status.MenuItemSummaryList = sMenuItemCounts.Keys.Union(sUnavailableMenuItems)
                .Select(id =>
                {
                    int count;
                    sMenuItemCounts.TryGetValue(id, out count);
                    return new MenuItemSummary
                    {
                        MenuItemDbId = (int)id,
                        SpecialCount = count,
                        MenuItemUnavailable = sUnavailableMenuItems.Contains(id),
                        CheckMenuItemAvailability = true
                    };
                }).ToList();
            response.serializedObject = global::Elmetor.PosCore.Common.Classes.Serializer.ObjectToXml(status);
            return CGwErrorCode.OK;
        }

        // ---- active kitchen themes ----

        private static Dictionary<long, global::Elmetor.PosCore.DataStore.DbRecords.ActiveKdsThemeData> sActiveKitchenThemes;

        /// <summary>The kitchen theme set active, by revenue center hierarchy; kept in Output/ActiveKitchenThemes.json.</summary>
        private static Dictionary<long, global::Elmetor.PosCore.DataStore.DbRecords.ActiveKdsThemeData> ActiveKitchenThemes
        {
            get
            {
                return Kept(ref sActiveKitchenThemes, "ActiveKitchenThemes.json");
            }
        }

        /// <summary>
        /// Keeps the kitchen theme set active for the revenue center hierarchy of the request (0: none active), with the
        /// time it was set; a delete record forgets the one kept.
        /// </summary>
        private static void KeepActiveKitchenTheme(CGwUpdateActiveKitchenThemeReq request)
        {
            long hierStrucId = ToLong(request.mHierStrucID);
            if (request.mDeleteRecord)
            {
                ActiveKitchenThemes.Remove(hierStrucId);
            }
            else
            {
                ActiveKitchenThemes[hierStrucId] = new global::Elmetor.PosCore.DataStore.DbRecords.ActiveKdsThemeData
                {
                    HierStrucID = hierStrucId,
                    KdsThemeID = request.mKitchenThemeID,
                    LastUpdateTime = request.mUpdateTime
                };
            }
            Save("ActiveKitchenThemes.json", ActiveKitchenThemes);
        }

        /// <summary>The kitchen theme kept as active for the revenue center hierarchy; null when none was set.</summary>
        private static global::Elmetor.PosCore.DataStore.DbRecords.ActiveKdsThemeData ActiveKitchenTheme(long hierStrucId)
        {
            global::Elmetor.PosCore.DataStore.DbRecords.ActiveKdsThemeData kept;
            return ActiveKitchenThemes.TryGetValue(hierStrucId, out kept) ? kept : null;
        }

        // ---- start of day ----

        private static Dictionary<int, List<DateTime>> sStartedDays;

        /// <summary>The business dates started, by property (object number); kept in Output/StartOfDay.json.</summary>
        private static Dictionary<int, List<DateTime>> StartedDays
        {
            get
            {
                return Kept(ref sStartedDays, "StartOfDay.json");
            }
        }

        /// <summary>
        /// Starts the business date of the request (the date of its time in the property's zone, the workstation's own)
        /// at its property: already performed when that date was started there, a future date pointer when a later date
        /// was, else the date is kept as started.
        /// </summary>
        private static global::Elmetor.PosCore.DataStore.DbRecords.StartOfDayResponseType StartDay(global::Elmetor.PosCore.DataStore.DbRecords.StartOfDayParam request)
        {
            DateTime local = request.RequestDateTime.ToLocalTime();
            DateTime date = new DateTime(local.Year, local.Month, local.Day);
            List<DateTime> started;
            if (!StartedDays.TryGetValue(request.Prop, out started))
            {
                started = new List<DateTime>();
                StartedDays[request.Prop] = started;
            }
            if (started.Contains(date))
            {
                return global::Elmetor.PosCore.DataStore.DbRecords.StartOfDayResponseType.AlreadyPerformed;
            }
            if (started.Any(d => d > date))
            {
                return global::Elmetor.PosCore.DataStore.DbRecords.StartOfDayResponseType.FutureDatePointer;
            }
            started.Add(date);
            Save("StartOfDay.json", StartedDays);
            return global::Elmetor.PosCore.DataStore.DbRecords.StartOfDayResponseType.Success;
        }

        /// <summary>Tables and groups given to checks begun and not yet posted, by check guid.</summary>
        private static readonly Dictionary<Guid, KeyValuePair<int, int>> sTableGroups = new Dictionary<Guid, KeyValuePair<int, int>>();

        private static CGwErrorCode AddTableToCheck(CGwAddTableToCheckReq req, CGwAddTableToCheckRsp rsp)
        {
            CGwCheck check = ReadCheck(req.Guid);
            if (check == null)
            {
                // A check begun on the workstation and not posted yet: the table and group are kept for its guid.
                if (req.Guid == null)
                {
                    return CGwErrorCode.GWERR_GUEST_CHK_NOT_FOUND;
                }
                Guid guid = req.Guid.ToGuid();
                List<int> groups = ReadChecksByTable(0, req.DiningTableDbId).Select(c => c.total.GroupNum)
                    .Concat(sTableGroups.Where(g => g.Key != guid && !Checks.ContainsKey(g.Key) && g.Value.Key == req.DiningTableDbId).Select(g => g.Value.Value))
                    .ToList();
                if (groups.Count > 0 && !req.CanCreateMultipleGroups)
                {
                    return CGwErrorCode.CGW_NO_GROUP_AVAILABLE;
                }
                int group = groups.DefaultIfEmpty(0).Max() + 1;
                sTableGroups[guid] = new KeyValuePair<int, int>(req.DiningTableDbId, group);
                if (rsp != null)
                {
                    rsp.GroupNum = group;
                }
                return CGwErrorCode.OK;
            }
            if (req.RvcDbId != 0 && check.total.RevCtrDbId != 0 && req.RvcDbId != check.total.RevCtrDbId)
            {
                return CGwErrorCode.CGW_DIFFERENT_REVENUE_CENTERS;
            }
            List<CGwCheck> atTable = ReadChecksByTable(0, req.DiningTableDbId).Where(c => c != check).ToList();
            if (atTable.Count > 0 && !req.CanCreateMultipleGroups)
            {
                return CGwErrorCode.CGW_NO_GROUP_AVAILABLE;
            }
            check.total.DiningTableID = req.DiningTableDbId;
            check.total.GroupNum = atTable.Select(c => c.total.GroupNum).DefaultIfEmpty(0).Max() + 1;
            SaveChecks();
            if (rsp != null)
            {
                rsp.GroupNum = check.total.GroupNum;
            }
            return CGwErrorCode.OK;
        }

        private static CGwErrorCode UpdateShift(string key, bool increment, bool queryOnly, long shiftNumber, long jobId, long rvcId, CGwUpdateShiftRsp rsp)
        {
            CGwUpdateShiftRsp shift;
            if (!sShifts.TryGetValue(key, out shift))
            {
                shift = new CGwUpdateShiftRsp();
                shift.mShiftNumber = 1;
                shift.mLastIncUTC = DateTime.UtcNow;
                sShifts[key] = shift;
            }
            if (!queryOnly)
            {
                if (increment)
                {
                    shift.mShiftNumber++;
                    shift.mLastIncUTC = DateTime.UtcNow;
                }
                else if (shiftNumber > 0)
                {
                    shift.mShiftNumber = (int)shiftNumber;
                }
                shift.mJobID = (int)jobId;
                shift.mRevCtrID = (int)rvcId;
            }
            if (rsp != null)
            {
                rsp.mShiftNumber = shift.mShiftNumber;
                rsp.mLastIncUTC = shift.mLastIncUTC;
                rsp.mJobID = shift.mJobID;
                rsp.mRevCtrID = shift.mRevCtrID;
            }
            return CGwErrorCode.OK;
        }

        private static CGwDiningTableStatus Table(object diningTableDbId)
        {
            int id = (int)ToLong(diningTableDbId);
            CGwDiningTableStatus status;
            if (!sTables.TryGetValue(id, out status))
            {
                status = new CGwDiningTableStatus();
                status.mDiningTableDbId = id;
                status.mState = "A";
                sTables[id] = status;
            }
            return status;
        }

        private static bool UpdateDiningTable(object request)
        {
            if (request is CGwUpdateDiningTableProgressReq)
            {
                CGwUpdateDiningTableProgressReq req = (CGwUpdateDiningTableProgressReq)request;
                CGwDiningTableStatus t = Table(req.mDiningTableDbId);
                t.mProgress = req.mProgress;
                t.mCheckOpenTime = req.mCheckOpenTime;
                t.mLastServiceTime = req.mLastServiceTime;
                return true;
            }
            if (request is CGwUpdateDiningTableCourseNumReq)
            {
                CGwUpdateDiningTableCourseNumReq req = (CGwUpdateDiningTableCourseNumReq)request;
                Table(req.mDiningTableDbId).mCourseNum = (int)ToLong(req.mCourseNum);
                return true;
            }
            if (request is CGwUpdateDiningTableDirtyReq)
            {
                CGwUpdateDiningTableDirtyReq req = (CGwUpdateDiningTableDirtyReq)request;
                Table(req.mDiningTableDbId).mIsDirty = req.mIsDirty;
                return true;
            }
            if (request is CGwUpdateDiningTableEmployeeIDReq)
            {
                CGwUpdateDiningTableEmployeeIDReq req = (CGwUpdateDiningTableEmployeeIDReq)request;
                Table(req.mDiningTableDbId).mEmployeeID = (int)ToLong(req.mEmployeeID);
                return true;
            }
            if (request is CGwUpdateDiningTableSectionIDReq)
            {
                CGwUpdateDiningTableSectionIDReq req = (CGwUpdateDiningTableSectionIDReq)request;
                Table(req.mDiningTableDbId).mSectionID = (int)ToLong(req.mSectionID);
                return true;
            }
            if (request is CGwUpdateDiningTableStateReq)
            {
                CGwUpdateDiningTableStateReq req = (CGwUpdateDiningTableStateReq)request;
                Table(req.mDiningTableDbId).mState = req.mState;
                return true;
            }
            if (request is CGwUpdateDiningTableStatusReq)
            {
                CGwUpdateDiningTableStatusReq req = (CGwUpdateDiningTableStatusReq)request;
                CGwDiningTableStatus t = Table(req.mDiningTableDbId);
                t.mStatusDefIndex = req.mStatusDefIndex;
                t.mStatusDefSetNumber = req.mStatusDefSetNumber;
                return true;
            }
            if (request is CGwUpdateDiningTableMergeReq)
            {
                CGwUpdateDiningTableMergeReq req = (CGwUpdateDiningTableMergeReq)request;
                CGwDiningTableStatus t = Table(req.mDiningTableDbId);
                t.mMergedWithDiningTableID = req.mMergedWithDiningTableID;
                t.mMergeParentTableCount = req.mMergeParentTableCount;
                t.mMergedByEmployeeID = (int)ToLong(req.mMergedByEmployeeID);
                t.mMergedByWorkstationID = (int)ToLong(req.mMergedByWorkstationID);
                return true;
            }
            if (request is CGwUpdateDiningTableGMSAltMaxCoverReqList)
            {
                CGwUpdateDiningTableGMSAltMaxCoverReqList req = (CGwUpdateDiningTableGMSAltMaxCoverReqList)request;
                Table(req.mDiningTableDbId).mGMSAltMaximumCovers = req.mGMSAltMaximumCovers;
                return true;
            }
            if (request is CGwUpdateDiningTableCustomStateReq)
            {
                // Each state sent replaces the table's state of its priority; an empty one clears it.
                CGwUpdateDiningTableCustomStateReq req = (CGwUpdateDiningTableCustomStateReq)request;
                CGwDiningTableStatus t = Table(req.mDiningTableDbId);
                List<CGwCustomState> states = (t.mCustomStates ?? new CGwCustomState[0]).ToList();
                foreach (CGwCustomState state in req.mCustomStates ?? new CGwCustomState[0])
                {
                    states.RemoveAll(s => s.mPriority == state.mPriority);
                    if (!string.IsNullOrEmpty(state.mCustomState))
                    {
                        states.Add(new CGwCustomState { mPriority = state.mPriority, mCustomState = state.mCustomState });
                    }
                }
                t.mCustomStates = states.OrderBy(s => s.mPriority).ToArray();
                return true;
            }
            if (request is CGwUpdateDiningTableGMSCurrentCoverCountReqList)
            {
                CGwUpdateDiningTableGMSCurrentCoverCountReqList req = (CGwUpdateDiningTableGMSCurrentCoverCountReqList)request;
                Table(req.mDiningTableDbId).mCurrentCoverCount = req.mGMSCurrentCoverCount;
                return true;
            }
            return false;
        }

        private static void SetReturnCode(object response, CGwErrorCode rc)
        {
            if (response == null)
            {
                return;
            }
            System.Reflection.FieldInfo field = response.GetType().GetField("mReturnCode");
            if (field != null && field.FieldType == typeof(CGwErrorCode))
            {
                field.SetValue(response, rc);
            }
            System.Reflection.PropertyInfo property = response.GetType().GetProperty("ReturnCode");
            if (property != null && property.PropertyType == typeof(CGwErrorCode) && property.CanWrite && rc != CGwErrorCode.OK)
            {
                property.SetValue(response, rc, null);
            }
        }

        private static long ToLong(object value)
        {
            if (value == null)
            {
                return 0;
            }
            if (value is IConvertible)
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
            long parsed;
            return long.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed) ? parsed : 0;
        }

        private static void Record(string what, object request)
        {
            string line = string.Format(CultureInfo.InvariantCulture, "{0:o}\t{1}\t{2}\t{3}", DateTime.UtcNow, what,
                request == null ? string.Empty : request.GetType().Name,
                JsonConvert.SerializeObject(request, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }));
            File.AppendAllText(Path.Combine(OutputFolder, "Posted.log"), line + Environment.NewLine);
        }

        // ---- datagrams ----

        /// <summary>
        /// Answers a gateway datagram: a ping is echoed, an employee information request is answered from the
        /// employees added through this service, anything else is refused as an unknown command.
        /// </summary>
        public static NetDatagram HandleDatagram(NetDatagram request)
        {
            lock (sLock)
            {
                Record("Datagram " + request.mMsgType, request.GetPayload().Length + " bytes");
                if (request.mMsgType == 0)
                {
                    return Reply(request, request.GetPayload(), global::EGatewayDefs.EGatewayRC.EGATEWAY_RC_SUCCESS);
                }
                if (request.mMsgType == (int)EMsgTypes.EGW_GET_EMPLOYEE_INFO_REQ)
                {
                    CGwEmployeeInformationReq req = new CGwEmployeeInformationReq();
                    using (MemoryStream ms = new MemoryStream(request.GetPayload()))
                    {
                        req.Deserialize(ms);
                    }
                    CGwEmployeeInformationRsp found = sEmployees.Values.FirstOrDefault(e => e.mIdNumber == req.mIDNumber)
                        ?? ConfiguredEmployee(req.mIDNumber);
                    if (found == null)
                    {
                        NetDatagram error = Reply(request, new byte[0], global::EGatewayDefs.EGatewayRC.EGR_EGATEWAY_ERROR);
                        error.mMsgType = (int)EMsgTypes.EGW_APPERROR;
                        return error;
                    }
                    using (MemoryStream ms = new MemoryStream())
                    {
                        found.Serialize(ms);
                        return Reply(request, ms.ToArray(), global::EGatewayDefs.EGatewayRC.EGATEWAY_RC_SUCCESS);
                    }
                }
                return Reply(request, new byte[0], global::EGatewayDefs.EGatewayRC.ERC_InvalidCmd);
            }
        }

        // ---- menu item availability (special counts and items marked unavailable) ----

        public static void SetMenuItemAvailability(long menuItemDbId, int specialCount, bool unavailable)
        {
            lock (sLock)
            {
                ReadState();
                sMenuItemCounts[menuItemDbId] = specialCount;
                if (unavailable)
                {
                    sUnavailableMenuItems.Add(menuItemDbId);
                }
                else
                {
                    sUnavailableMenuItems.Remove(menuItemDbId);
                }
                SaveState();
            }
        }

        /// <summary>
        /// Whether the menu item is tracked; its special count left and whether it is marked unavailable.
        /// </summary>
        public static bool GetMenuItemAvailability(long menuItemDbId, out int specialCount, out bool unavailable)
        {
            lock (sLock)
            {
                ReadState();
                unavailable = sUnavailableMenuItems.Contains(menuItemDbId);
                return sMenuItemCounts.TryGetValue(menuItemDbId, out specialCount) || unavailable;
            }
        }

        public static void ClearMenuItemAvailability()
        {
            lock (sLock)
            {
                ReadState();
                sMenuItemCounts.Clear();
                sUnavailableMenuItems.Clear();
                SaveState();
            }
        }

        /// <summary>
        /// The information of an employee of the configuration (the enterprise's employees as loaded by the data store),
        /// by ID number; null when there is none.
        /// </summary>
        private static CGwEmployeeInformationRsp ConfiguredEmployee(long idNumber)
        {
            global::Elmetor.PosCore.DataStore.DbRecords.DbEmployee employee = global::Elmetor.PosCore.DataStore.DataStoreClient.Current != null
                ? global::Elmetor.PosCore.DataStore.DataStoreClient.Current.ReadEmployeeByIdNumber(idNumber) : null;
            if (employee == null)
            {
                return null;
            }
            CGwEmployeeInformationRsp rsp = new CGwEmployeeInformationRsp();
            rsp.mEmployeeID = employee.EmployeeID.Value;
            rsp.mEmployeeObjectNumber = employee.ObjectNumber;
            rsp.mIdNumber = (int)employee.IdNumber;
            rsp.mFirstName = employee.FirstName;
            rsp.mLastName = employee.LastName;
            rsp.mCheckName = employee.CheckName;
            rsp.mEmployeeName = ((employee.FirstName ?? string.Empty) + " " + (employee.LastName ?? string.Empty)).Trim();
            rsp.mLangID = employee.LangID.Value;
            rsp.mHierStrucID = employee.HierStrucID.Value;
            return rsp;
        }

        /// <summary>
        /// Keeps an employee sent to the enterprise, so that its information can be asked for again.
        /// </summary>
        public static void AddEmployee(CGwEmployeeInformationRsp employee)
        {
            lock (sLock)
            {
                sEmployees[employee.mEmployeeID] = employee;
            }
        }

        // ---- workstation actions ----

        private class PendingWorkstationAction
        {
            public short Code;
            public string Value;
            public List<long> WorkstationIds;
            public readonly HashSet<long> DeliveredTo = new HashSet<long>();
        }

        private static readonly List<PendingWorkstationAction> sWorkstationActions = new List<PendingWorkstationAction>();

        /// <summary>
        /// Keeps a workstation action posted (an envelope holding a WorkstationAction) as pending for the workstations it
        /// names, or for every workstation where it names none; the action code is the one the workstations poll for
        /// (71 lock, 72 lock revenue center, 73 lock transactions, 74 unlock, 75 reload, 76 unlock revenue center,
        /// 77 update database, 78 unlock transactions), its value the logical id of the request (a new one where it
        /// has none). What it locks or unlocks is kept in the status (see KeepStatus).
        /// </summary>
        private static bool KeepWorkstationAction(object request)
        {
            CGwObjEnvelope envelope = request as CGwObjEnvelope;
            if (envelope == null || global::Elmetor.PosCore.Common.Classes.Serializer.GetTypeInformation(envelope.serializedObject) != "WorkstationAction")
            {
                return false;
            }
            WorkstationAction action = global::Elmetor.PosCore.Common.Classes.Serializer.XmlToObject(envelope.serializedObject, typeof(WorkstationAction)) as WorkstationAction;
            if (action == null || action.RequestedAction == null)
            {
                return true;
            }
            global::Elmetor.PosCore.Common.Classes.WorkstationActionType type = action.RequestedAction is string
                ? (global::Elmetor.PosCore.Common.Classes.WorkstationActionType)Enum.Parse(typeof(global::Elmetor.PosCore.Common.Classes.WorkstationActionType), (string)action.RequestedAction)
                : (global::Elmetor.PosCore.Common.Classes.WorkstationActionType)Convert.ToInt32(action.RequestedAction, CultureInfo.InvariantCulture);
            short code;
            switch (type)
            {
                case global::Elmetor.PosCore.Common.Classes.WorkstationActionType.Lock: code = 71; break;
                case global::Elmetor.PosCore.Common.Classes.WorkstationActionType.LockRVC: code = 72; break;
                case global::Elmetor.PosCore.Common.Classes.WorkstationActionType.LockTrans: code = 73; break;
                case global::Elmetor.PosCore.Common.Classes.WorkstationActionType.Unlock: code = 74; break;
                case global::Elmetor.PosCore.Common.Classes.WorkstationActionType.Reload: code = 75; break;
                case global::Elmetor.PosCore.Common.Classes.WorkstationActionType.UnlockRVC: code = 76; break;
                case global::Elmetor.PosCore.Common.Classes.WorkstationActionType.UpdateWksDb: code = 77; break;
                case global::Elmetor.PosCore.Common.Classes.WorkstationActionType.UnlockTrans: code = 78; break;
                default: return true;
            }
            IEnumerable<string> ids = action.WorkstationIds as IEnumerable<string>;
            IEnumerable<string> rvcIds = action.RevenueCenterIds as IEnumerable<string>;
            sWorkstationActions.Add(new PendingWorkstationAction
            {
                Code = code,
                Value = action.RecLogicalID ?? Guid.NewGuid().ToString(),
                WorkstationIds = ids == null ? null : ids.Select(i => long.Parse(i, CultureInfo.InvariantCulture)).ToList()
            });
            KeepStatus(type, ids == null ? null : ids.Select(i => int.Parse(i, CultureInfo.InvariantCulture)).ToList(),
                rvcIds == null ? null : rvcIds.Select(i => int.Parse(i, CultureInfo.InvariantCulture)).ToList());
            return true;
        }

        private static List<CGwGetWorstationRvcStatusData> sStatuses;

        /// <summary>
        /// The lock status the workstation actions left: an entry for each workstation locked or unlocked (its
        /// transactions too) and one for each revenue center locked; kept in Output/WorkstationStatus.json.
        /// </summary>
        private static List<CGwGetWorstationRvcStatusData> Statuses
        {
            get
            {
                return Kept(ref sStatuses, "WorkstationStatus.json");
            }
        }

        /// <summary>
        /// Keeps what an action does to the status: locks or unlocks the revenue centers it names (every configured one
        /// where it names none), or the workstations it names (every configured one where it names none) or their
        /// transactions.
        /// </summary>
        private static void KeepStatus(global::Elmetor.PosCore.Common.Classes.WorkstationActionType type, List<int> workstationIds, List<int> rvcIds)
        {
            global::Elmetor.PosCore.DataStore.DataStoreClient store = global::Elmetor.PosCore.DataStore.DataStoreClient.Current;
            switch (type)
            {
                case global::Elmetor.PosCore.Common.Classes.WorkstationActionType.LockRVC:
                case global::Elmetor.PosCore.Common.Classes.WorkstationActionType.UnlockRVC:
                    foreach (int rvc in rvcIds ?? (store == null ? new List<int>()
                        : store.ReadAllVHierarchy().Select(h => h.RevCtrID.Value).Where(r => r != 0).Distinct().ToList()))
                    {
                        Statuses.RemoveAll(s => s.WorkstationID == 0 && s.RvcID == rvc);
                        if (type == global::Elmetor.PosCore.Common.Classes.WorkstationActionType.LockRVC)
                        {
                            Statuses.Add(new CGwGetWorstationRvcStatusData { RvcID = rvc, IsLocked = true });
                        }
                    }
                    break;
                case global::Elmetor.PosCore.Common.Classes.WorkstationActionType.Lock:
                case global::Elmetor.PosCore.Common.Classes.WorkstationActionType.Unlock:
                case global::Elmetor.PosCore.Common.Classes.WorkstationActionType.LockTrans:
                case global::Elmetor.PosCore.Common.Classes.WorkstationActionType.UnlockTrans:
                    foreach (int id in workstationIds ?? (store == null ? new List<int>()
                        : store.ReadAllWorkstations().Select(w => w.WorkstationID.Value).ToList()))
                    {
                        CGwGetWorstationRvcStatusData status = Statuses.FirstOrDefault(s => s.WorkstationID == id);
                        if (status == null)
                        {
                            status = new CGwGetWorstationRvcStatusData { WorkstationID = id };
                            Statuses.Add(status);
                        }
                        if (type == global::Elmetor.PosCore.Common.Classes.WorkstationActionType.Lock
                            || type == global::Elmetor.PosCore.Common.Classes.WorkstationActionType.Unlock)
                        {
                            status.IsLocked = type == global::Elmetor.PosCore.Common.Classes.WorkstationActionType.Lock;
                        }
                        else
                        {
                            status.IsTransLocked = type == global::Elmetor.PosCore.Common.Classes.WorkstationActionType.LockTrans;
                        }
                    }
                    break;
                default:
                    return;
            }
            Save("WorkstationStatus.json", Statuses);
        }

        /// <summary>
        /// The actions pending for a workstation (only the one of the code asked for where the notification type is an
        /// action code), keyed by action code; each is given to a workstation once.
        /// </summary>
        public static Dictionary<short, string> TakeWorkstationActions(long workstationId, short notificationType)
        {
            lock (sLock)
            {
                Dictionary<short, string> actions = new Dictionary<short, string>();
                bool byCode = notificationType >= 71 && notificationType <= 78;
                foreach (PendingWorkstationAction action in sWorkstationActions)
                {
                    if ((byCode && action.Code != notificationType) || action.DeliveredTo.Contains(workstationId)
                        || (action.WorkstationIds != null && !action.WorkstationIds.Contains(workstationId)))
                    {
                        continue;
                    }
                    actions[action.Code] = action.Value;
                    action.DeliveredTo.Add(workstationId);
                }
                sWorkstationActions.RemoveAll(a => a.WorkstationIds != null && a.WorkstationIds.All(a.DeliveredTo.Contains));
                return actions;
            }
        }

        private static NetDatagram Reply(NetDatagram request, byte[] data, global::EGatewayDefs.EGatewayRC rc)
        {
            NetDatagram reply = new NetDatagram(request.mMsgType, request.mTarget, request.mServiceClass, data, 0, data.Length);
            reply.mRC = rc;
            return reply;
        }
    }
}
