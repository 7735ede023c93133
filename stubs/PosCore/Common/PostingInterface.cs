// Stand-in for the POS core posting interface: the link to the check and posting, enterprise, cash management,
// group event and SIM file services. Every message goes to the local check and posting service, which keeps what is
// posted and answers from it; each is also written to the posting log (and, with a message type, to the message
// log). Checks posted while the service is unreachable are kept in OfflineChecks.json beside the program and posted
// when it is reached again.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;
using Elmetor.LES.EGateway.EGatewayClient;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.TotalsPosting;
using Newtonsoft.Json;
using SimphonyUtilities.Settings;
using SimphonyUtilities.Tracking.Messaging;

namespace Elmetor.PosCore.Common
{
    public class PostingInterface
    {
        public const string PostingLogFile = "Posting.log";
        private const string SimFileFolder = "SimFiles";

        private readonly object mLock = new object();
        private readonly List<KeyValuePair<EMsgTypes, SerializeableBase>> mQueue = new List<KeyValuePair<EMsgTypes, SerializeableBase>>();
        private static readonly Dictionary<uint, FileStream> sSimFiles = new Dictionary<uint, FileStream>();
        private readonly Dictionary<int, int> mDefaultRvcByWorkstation = new Dictionary<int, int>();
        private DataStoreClient mDataStore;
        private int mWorkstationId;
        private Action<string> mProgress;

        /// <summary>
        /// Raised for each notification to this workstation.
        /// </summary>
        public event Action<WorkstationNotificationInfo> NotificationCallback;

        public void Init(EGatewayClientWS client, Func<int, EGatewayClientWS> getClient, DatabaseSettings settings, DataStoreClient dataStore,
            int workstationId, int serviceId, Action<string> progress, List<long> saveToRvcIdList)
        {
            mDataStore = dataStore;
            mWorkstationId = workstationId;
            mProgress = progress;
            sClient = client;
            PostKeptChecks();
        }

        // ---- checks kept on this workstation while the check and posting service is unreachable

        /// <summary>The file beside the program that keeps the checks posted while the service was unreachable.</summary>
        public const string OfflineChecksFile = "OfflineChecks.json";

        private static readonly object sOfflineLock = new object();
        private static EGatewayClientWS sClient;

        /// <summary>Whether the check and posting service is reached: the gateway client given to Init is connected.</summary>
        public static bool ServiceReachable
        {
            get { return sClient == null || sClient.Connected; }
        }

        /// <summary>
        /// Keeps the posting form of a check on this workstation (a later one of the same guid replaces it); a new check
        /// gets a guid, and the number after the highest kept.
        /// </summary>
        internal static void KeepOffline(CGwCheck check)
        {
            lock (sOfflineLock)
            {
                List<CGwCheck> kept = ReadKeptChecks();
                if (check.total.Guid == null || check.total.Guid.ToGuid() == Guid.Empty)
                {
                    check.total.Guid = new CGwDruid(Guid.NewGuid());
                }
                if (check.total.CheckNumber == 0)
                {
                    check.total.CheckNumber = kept.Select(c => c.total.CheckNumber).DefaultIfEmpty(0).Max() + 1;
                }
                kept.RemoveAll(c => c.total.Guid.ToGuid() == check.total.Guid.ToGuid());
                kept.Add(check);
                File.WriteAllText(OfflineChecksFile, JsonConvert.SerializeObject(kept, Formatting.Indented));
            }
        }

        /// <summary>
        /// When the service is reached, posts the checks kept while it was not, in the order kept, and forgets them.
        /// </summary>
        internal static int PostKeptChecks()
        {
            lock (sOfflineLock)
            {
                if (!ServiceReachable || !File.Exists(OfflineChecksFile))
                {
                    return 0;
                }
                List<CGwCheck> kept = ReadKeptChecks();
                foreach (CGwCheck check in kept)
                {
                    CheckAndPostingService.PostCheck(check);
                    Console.WriteLine("[posting] kept offline check " + check.total.CheckNumber + " posted");
                }
                File.Delete(OfflineChecksFile);
                return kept.Count;
            }
        }

        private static List<CGwCheck> ReadKeptChecks()
        {
            return File.Exists(OfflineChecksFile)
                ? JsonConvert.DeserializeObject<List<CGwCheck>>(File.ReadAllText(OfflineChecksFile)) ?? new List<CGwCheck>()
                : new List<CGwCheck>();
        }

        public void UpdateStatusData()
        {
            Log("UpdateStatusData", null);
        }

        // ---- messages to the services

        public PosCoreResult SendToCheckAndPosting(EMsgTypes msgType, SerializeableBase req, SerializeableBase rsp, object offlineInfo)
        {
            CGwErrorCode rc;
            return Send("CheckAndPosting", msgType, req, rsp, out rc);
        }

        /// <summary>
        /// Sends a message named by its check and posting message type to the check and posting service.
        /// </summary>
        public PosCoreResult SendToCheckAndPosting(CGwMsgType msgType, SerializeableBase req, SerializeableBase rsp, object offlineInfo)
        {
            Log("CheckAndPosting " + msgType + " " + (req != null ? req.GetType().Name : "null"), req);
            return PosCoreResult.GwErrorToResult(CheckAndPostingService.Handle(msgType, req, rsp));
        }

        public PosCoreResult SendToEnterprise(EMsgTypes msgType, SerializeableBase req, SerializeableBase rsp)
        {
            CGwErrorCode rc;
            return Send("Enterprise", msgType, req, rsp, out rc);
        }

        /// <summary>
        /// Sends to the check and posting service; it is this workstation's own, so never offline.
        /// </summary>
        public PosCoreResult SendMessage(EMsgTypes msgType, SerializeableBase req, SerializeableBase rsp, object offlineInfo, out bool offline)
        {
            offline = false;
            CGwErrorCode rc;
            return Send("CheckAndPosting", msgType, req, rsp, out rc);
        }

        /// <summary>
        /// Writes to the workstation's local database: an employee's new ID number or fingerprint templates are written
        /// to its employee record, and a cashier assigned to an employee to its operator record of that revenue center.
        /// </summary>
        public PosCoreResult SendLocally(EMsgTypes msgType, SerializeableBase req, SerializeableBase rsp)
        {
            CGwErrorCode rc;
            PosCoreResult result = Send("Local", msgType, req, rsp, out rc);
            CGwUpdateEmployeeIdNumberReq idNumber = req as CGwUpdateEmployeeIdNumberReq;
            CGwUpdateEmployeeFingerReq finger = req as CGwUpdateEmployeeFingerReq;
            if (result.IsSuccess && finger != null && mDataStore != null)
            {
                // The templates enrolled are the new templates; an old template matched is cleared when asked.
                long employee = Convert.ToInt64(finger.mEmployeeDbId, CultureInfo.InvariantCulture);
                mDataStore.WriteLocal<DbEmployee>(e => e.EmployeeID.Value == employee, e =>
                {
                    e.FingerPrintNewTemplate1 = finger.mEmployeeFingerTemplate1;
                    e.FingerPrintNewTemplate2 = finger.mEmployeeFingerTemplate2;
                    e.FingerPrintNewTemplate3 = finger.mEmployeeFingerTemplate3;
                    e.FingerPrintTemplate1 = finger.mResetOldEmployeeFingerTemplate1 ? null : e.FingerPrintTemplate1;
                    e.FingerPrintTemplate2 = finger.mResetOldEmployeeFingerTemplate2 ? null : e.FingerPrintTemplate2;
                    e.FingerPrintTemplate3 = finger.mResetOldEmployeeFingerTemplate3 ? null : e.FingerPrintTemplate3;
                });
            }
            if (result.IsSuccess && idNumber != null && mDataStore != null)
            {
                long employee = Convert.ToInt64(idNumber.mEmployeeDbId, CultureInfo.InvariantCulture);
                mDataStore.WriteLocal<DbEmployee>(e => e.EmployeeID.Value == employee, e =>
                {
                    e.OldIdNumber = Convert.ToInt64(idNumber.mOldEmployeeIdNumber, CultureInfo.InvariantCulture);
                    e.IdNumber = Convert.ToInt64(idNumber.mEmployeeIdNumber, CultureInfo.InvariantCulture);
                    e.NewIdNumber = Convert.ToInt64(idNumber.mNewEmployeeIdNumber, CultureInfo.InvariantCulture);
                });
            }
            CGwUpdateOrderDeviceTempRedirectionReq redirection = req as CGwUpdateOrderDeviceTempRedirectionReq;
            if (result.IsSuccess && redirection != null && mDataStore != null)
            {
                // The device's redirection (its target, and in its option bits whether it is on) is kept on its record.
                long? device = DataStoreClient.AsNumber(redirection.mOrderDeviceDbId);
                mDataStore.WriteLocal<DbOrderDevice>(d => d.OrderDeviceID.Value == device, d =>
                {
                    d.PmcRedirectOrderDeviceID = (int)(DataStoreClient.AsNumber(redirection.mTempRedirectionOrderDeviceDbId) ?? 0);
                    d.PmcOptionBits = new Bits(redirection.mPmcOptionBits);
                });
            }
            CGwUpdateEmplCashierReq cashier = req as CGwUpdateEmplCashierReq;
            if (result.IsSuccess && cashier != null && mDataStore != null)
            {
                // The cashier is kept on the employee's operator record of the revenue center the hierarchy names.
                long? employee = DataStoreClient.AsNumber(cashier.mEmployeeDbId);
                int rvc = mDataStore.HierStrucID_To_RevCtrID(DataStoreClient.AsNumber(cashier.mRvcHierStrucId) ?? 0);
                mDataStore.WriteLocal<DbOperator>(o => o.EmployeeID.Value == employee && o.RevCtrID.Value == rvc,
                    o => o.CashierID = DataStoreClient.AsNumber(cashier.mCashierDbId) ?? 0);
            }
            CGwUpdateWsRoutingGroupReq routing = req as CGwUpdateWsRoutingGroupReq;
            if (result.IsSuccess && routing != null && mDataStore != null)
            {
                // The routing group's order device mask is kept on the workstation's record.
                long? workstation = DataStoreClient.AsNumber(routing.mWorkstationID);
                long? group = DataStoreClient.AsNumber(routing.mRoutingGroupId);
                mDataStore.WriteLocal<DbWorkstation>(w => w.WorkstationID.Value == workstation, w =>
                {
                    foreach (DbWorkstationRoutingGroup g in w.RoutingGroups.Where(g => g.WkstnRoutingGroupID.Value == group))
                    {
                        g.OrderDeviceBitMask = Convert.ToString(routing.mOrderDeviceBitMask, CultureInfo.InvariantCulture);
                    }
                });
            }
            return result;
        }

        public PosCoreResult SendLocally(EMsgTypes msgType, SerializeableBase req, SerializeableBase rsp, ref CGwErrorCode returnCode)
        {
            return Send("Local", msgType, req, rsp, out returnCode);
        }

        public PosCoreResult SendToCashManagementService(EMsgTypes msgType, SerializeableBase req, SerializeableBase rsp, object offlineInfo, ref CGwErrorCode returnCode)
        {
            return Send("CashManagement", msgType, req, rsp, out returnCode);
        }

        public PosCoreResult SendToGroupEventService(EMsgTypes msgType, SerializeableBase req, SerializeableBase rsp, object offlineInfo, ref CGwErrorCode returnCode)
        {
            return Send("GroupEvent", msgType, req, rsp, out returnCode);
        }

        public void SendEGatewayRequestLocal(EMsgTypes msgType, SerializeableBase req, SerializeableBase rsp, out PosCoreResult result, out bool timedOut)
        {
            timedOut = false;
            CGwErrorCode rc;
            result = Send("Local", msgType, req, rsp, out rc);
        }

        /// <summary>
        /// Sends a request to the service at url. The SIM file service is answered here, on the files of the SimFiles folder;
        /// any other request is kept and written to the posting log.
        /// </summary>
        public void SendEGatewayRequestToService(string url, int function, SerializeableBase req, SerializeableBase rsp, out PosCoreResult result, out bool timedOut)
        {
            timedOut = false;
            CSimRspBase simRsp = rsp as CSimRspBase;
            if (simRsp != null)
            {
                SendEGatewayRequestToService(url, function, req, simRsp, out result, out timedOut);
                return;
            }
            Log("Service " + url + " " + function + " " + (req != null ? req.GetType().Name : "null"), req);
            if (AnswerReplay(req, rsp))
            {
                result = PosCoreResult.Success;
                return;
            }
            result = PosCoreResult.GwErrorToResult(CheckAndPostingService.Handle(req, rsp));
        }

        /// <summary>
        /// The managed requests of a workstation or check and posting service in a time range: the checks posted to the
        /// service (sent) and those kept here while it was unreachable (not sent). A replay posts the sent ones again
        /// (resent); the kept ones stay not sent until the service is reached.
        /// </summary>
        private static bool AnswerReplay(SerializeableBase req, SerializeableBase rsp)
        {
            CGwViewReplayManagedRequestsStateReq view = req as CGwViewReplayManagedRequestsStateReq;
            CGwReplayManagedRequestsReq replay = req as CGwReplayManagedRequestsReq;
            CGwViewReplayManagedRequestsStateResp state = rsp as CGwViewReplayManagedRequestsStateResp;
            if ((view == null && replay == null) || state == null)
            {
                return false;
            }
            DateTime start = view != null ? view.mStartTime : replay.mStartTime;
            DateTime end = view != null ? view.mEndTime : replay.mEndTime;
            List<CGwCheck> posted = CheckAndPostingService.ReadChecksOpened(start, end);
            lock (sOfflineLock)
            {
                state.mCheckNotSent = ReadKeptChecks().Count(c => c.total.CheckOpenTime.ToUniversalTime() >= start && c.total.CheckOpenTime.ToUniversalTime() <= end);
            }
            if (view != null)
            {
                state.mCheckSent = posted.Count;
                return true;
            }
            foreach (CGwCheck check in posted)
            {
                CheckAndPostingService.PostCheck(check);
            }
            state.mCheckResend = posted.Count;
            return true;
        }

        /// <summary>
        /// A request to the SIM file service, answered here on the files of the SimFiles folder.
        /// </summary>
        public static void SendEGatewayRequestToService(string url, int function, SerializeableBase req, CSimRspBase rsp, out PosCoreResult result, out bool timedOut)
        {
            timedOut = false;
            Console.WriteLine("[sim file service] " + url + " " + function + " " + (req != null ? req.GetType().Name : "null"));
            result = SimFileService(req, rsp);
        }

        public void QueueMessage(EMsgTypes msgType, SerializeableBase req, bool persist)
        {
            lock (mLock)
            {
                mQueue.Add(new KeyValuePair<EMsgTypes, SerializeableBase>(msgType, req));
            }
        }

        public void QueueMessage(EMsgTypes msgType, SerializeableBase req)
        {
            QueueMessage(msgType, req, false);
        }

        /// <summary>
        /// Posts the queued messages in order; the error delegate gets each message that fails.
        /// </summary>
        public void PlayQueuedMessages(Action<EMsgTypes, global::EGatewayDefs.EGatewayRC> errorDelegate)
        {
            List<KeyValuePair<EMsgTypes, SerializeableBase>> queued;
            lock (mLock)
            {
                queued = new List<KeyValuePair<EMsgTypes, SerializeableBase>>(mQueue);
                mQueue.Clear();
            }
            foreach (KeyValuePair<EMsgTypes, SerializeableBase> m in queued)
            {
                CGwErrorCode rc;
                if (Send("CheckAndPosting", m.Key, m.Value, null, out rc).IsFailed && errorDelegate != null)
                {
                    errorDelegate(m.Key, global::EGatewayDefs.EGatewayRC.EGATEWAY_DB_OPERATION_FAILED);
                }
            }
        }

        public int GetPendingMRequestsByMessageType(List<long> msgTypes)
        {
            lock (mLock)
            {
                return mQueue.Count(m => msgTypes == null || msgTypes.Contains(Convert.ToInt64(m.Key)));
            }
        }

        public global::Elmetor.LES.EGateway.EGatewayDefs.EGatewayRC ProcessNotificationLocally(object msgType, object notificationType, SerializeableBase envelope)
        {
            Log("Notification " + msgType + " " + notificationType, envelope);
            return global::Elmetor.LES.EGateway.EGatewayDefs.EGatewayRC.EGATEWAY_SUCCESS;
        }

        /// <summary>
        /// Whether the check and posting service answers; once it does, the checks kept while it did not are posted.
        /// </summary>
        public bool PingCAPSTotalsPosting(object offlineInfo)
        {
            if (!ServiceReachable)
            {
                return false;
            }
            PostKeptChecks();
            return true;
        }

        /// <summary>
        /// The number of open checks posted to the check and posting service under a detail of the group event given.
        /// </summary>
        public static PosCoreResult GetOpenCheckCountEvents(object offlineInfo, PostingInterface posting, object groupEventDefId, out int count)
        {
            long eventDefId = groupEventDefId is global::Elmetor.PosCore.DataStore.DbRecords.DbKey.IDbKey
                ? ((global::Elmetor.PosCore.DataStore.DbRecords.DbKey.IDbKey)groupEventDefId).Value : Convert.ToInt64(groupEventDefId, CultureInfo.InvariantCulture);
            DataStoreClient dataStore = posting != null ? posting.mDataStore : null;
            count = CheckAndPostingService.ReadCheckTotals(null).Count(t =>
            {
                long dtlId = global::Elmetor.PosCore.Posting.PostTotals.PostedEventDefDtl(t.Guid.ToGuid().ToString("D"));
                if (dtlId <= 0 || dataStore == null)
                {
                    return false;
                }
                DbGroupEventDefDtl dtl = dataStore.ReadGroupEventDefDtlByID(new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventDefDtlID(dtlId));
                return dtl != null && ((global::Elmetor.PosCore.DataStore.DbRecords.DbKey.IDbKey)dtl.GroupEventDefID).Value == eventDefId;
            });
            return PosCoreResult.Success;
        }

        /// <summary>
        /// The guids of the open orders posted to the check and posting service that were opened more than the given minutes ago.
        /// </summary>
        public List<string> GetOldOrders(int minutes)
        {
            DateTime before = DateTime.Now.AddMinutes(-minutes);
            return CheckAndPostingService.ReadCheckTotals(null)
                .Where(t => t.CheckOpenTime != DateTime.MinValue && t.CheckOpenTime < before)
                .Select(t => t.Guid.ToGuid().ToString("D"))
                .ToList();
        }

        /// <summary>The shift numbers of the employee or cashier, as the check and posting service keeps them.</summary>
        public PosCoreResult ReadShiftNumberList(SerializeableBase req, out List<int> shifts)
        {
            CGwReadShiftNumberListRsp rsp = new CGwReadShiftNumberListRsp();
            PosCoreResult result = PosCoreResult.GwErrorToResult(CheckAndPostingService.Handle(req, rsp));
            shifts = new List<int>(rsp.mShiftNumberList ?? new int[0]);
            return result;
        }

        /// <summary>The current shift numbers, as the check and posting service keeps them.</summary>
        public PosCoreResult ReadCurrentShiftNumberList(SerializeableBase req, out List<int> shifts)
        {
            CGwReadCurrentShiftNumberListRsp rsp = new CGwReadCurrentShiftNumberListRsp();
            PosCoreResult result = PosCoreResult.GwErrorToResult(CheckAndPostingService.Handle(req, rsp));
            shifts = new List<int>(rsp.mCurrentShiftNumberList ?? new int[0]);
            return result;
        }

        // ---- menu item availability, kept here per menu item definition

        public PosCoreResult UpdateMenuItemAvailability(long menuItemDbId, int specialCount, bool unavailable, bool checkAvailability, int workstationId)
        {
            CheckAndPostingService.SetMenuItemAvailability(menuItemDbId, specialCount, unavailable);
            // The local database's definition keeps the same availability (callers read the definition file again after it).
            if (DataStoreClient.Current != null)
            {
                DataStoreClient.Current.WriteLocal<DbMenuItemDefinition>(
                    d => d.MenuItemDefID.Value == menuItemDbId,
                    d =>
                    {
                        d.SpecialCount = specialCount;
                        d.OutOfMenuItem = unavailable;
                        d.CheckAvailability = checkAvailability;
                    });
            }
            Log("MenuItemAvailability " + menuItemDbId + " count " + specialCount + (unavailable ? " unavailable" : string.Empty), null);
            return PosCoreResult.Success;
        }

        /// <summary>
        /// The special count left of a menu item (0 when it is not counted); fails when it is marked unavailable.
        /// </summary>
        public PosCoreResult CheckMenuItemAvailable(long menuItemDbId, int quantity, out int specialCount, int workstationId)
        {
            bool unavailable;
            if (!CheckAndPostingService.GetMenuItemAvailability(menuItemDbId, out specialCount, out unavailable))
            {
                specialCount = 0;
                return PosCoreResult.Success;
            }
            return unavailable ? PosCoreResult.Failed : PosCoreResult.Success;
        }

        public PosCoreResult ClearMenuItemAvailabilityStatus(object parameters)
        {
            CheckAndPostingService.ClearMenuItemAvailability();
            return PosCoreResult.Success;
        }

        public PosCoreResult UpdateMenuItemDefinitionAndPrices(object menuItemData)
        {
            return Post("Enterprise", null, menuItemData);
        }

        public PosCoreResult UpdateActiveKitchenTheme(object req)
        {
            return Post("Enterprise", null, req);
        }

        public PosCoreResult UpdateWorkstationDefaultRevenueCenter(int workstationId, int revenueCenterId)
        {
            lock (mLock)
            {
                mDefaultRvcByWorkstation[workstationId] = revenueCenterId;
            }
            return Post("Enterprise", null, "Workstation " + workstationId + " default revenue center " + revenueCenterId);
        }

        // ---- employees, teams, barcodes go to the enterprise

        /// <summary>
        /// Adds the employee to the enterprise (the check and posting service here), from where its information can be read again.
        /// </summary>
        public PosCoreResult AddEmployee(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeData employeeData)
        {
            if (employeeData == null)
            {
                return PosCoreResult.Failed;
            }
            CGwEmployeeInformationRsp employee = new CGwEmployeeInformationRsp();
            employee.mEmployeeID = employeeData.EmployeeID;
            employee.mCheckName = employeeData.CheckName;
            employee.mCheckNameID = Convert.ToInt64(employeeData.CheckNameID, CultureInfo.InvariantCulture);
            employee.mEMCPreferences = Convert.ToString(employeeData.EMCPreferences, CultureInfo.InvariantCulture);
            employee.mEmpLevel = employeeData.EmpLevel;
            employee.mEmplGroup = ToInt(employeeData.EmplGroup);
            employee.mFirstName = employeeData.FirstName;
            employee.mFirstNameID = Convert.ToInt64(employeeData.FirstNameID, CultureInfo.InvariantCulture);
            employee.mLastName = employeeData.LastName;
            employee.mLastNameID = Convert.ToInt64(employeeData.LastNameID, CultureInfo.InvariantCulture);
            employee.mEmployeeName = (employeeData.FirstName + " " + employeeData.LastName).Trim();
            employee.mEmployeeObjectNumber = employeeData.ObjectNumber;
            employee.mHierStrucID = ((global::Elmetor.PosCore.DataStore.DbRecords.DbKey.IDbKey)employeeData.HierStrucID).Value;
            employee.mIdNumber = employeeData.IdNumber;
            employee.mNewIdNumber = employeeData.NewIdNumber;
            employee.mOldIdNumber = employeeData.OldIdNumber;
            employee.mLangID = (int)((global::Elmetor.PosCore.DataStore.DbRecords.DbKey.IDbKey)employeeData.LangID).Value;
            employee.mLocaleInfoID = (int)((global::Elmetor.PosCore.DataStore.DbRecords.DbKey.IDbKey)employeeData.LocaleInfoID).Value;
            employee.mLocked = employeeData.Locked;
            employee.mPIN = Convert.ToString(employeeData.PIN, CultureInfo.InvariantCulture);
            employee.mNewPIN = Convert.ToString(employeeData.NewPIN, CultureInfo.InvariantCulture);
            employee.mOldPIN = Convert.ToString(employeeData.OldPIN, CultureInfo.InvariantCulture);
            employee.mNumFailedLogins = ToInt(employeeData.NumFailedLogins);
            employee.mPasswordChanged = employeeData.PasswordChanged;
            employee.mPayrollID = (int)employeeData.PayrollID;
            employee.mPcFuncID = (int)employeeData.PcFuncID;
            employee.mUsername = employeeData.Username;
            CheckAndPostingService.AddEmployee(employee);
            Log("Enterprise AddEmployee " + employee.mEmployeeID, null);
            return PosCoreResult.Success;
        }

        private static int ToInt(object value)
        {
            int parsed;
            return value is IConvertible ? Convert.ToInt32(value, CultureInfo.InvariantCulture)
                : int.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed) ? parsed : 0;
        }

        /// <summary>
        /// Adds the employee's instance to the revenue center: its operator record (numbered by the enterprise) is
        /// written to the local database, and the request is posted to the enterprise.
        /// </summary>
        public PosCoreResult AddEmployeeInstance(object req)
        {
            CGwAddEmployeeReq add = req as CGwAddEmployeeReq;
            if (add != null && mDataStore != null)
            {
                mDataStore.AddLocal(new DbOperator
                {
                    OperatorID = new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OperatorID(Convert.ToInt64(add.mOperatorID, CultureInfo.InvariantCulture)),
                    EmployeeID = new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID(add.mEmployeeID),
                    RevCtrID = Convert.ToInt64(add.mRevCtrID, CultureInfo.InvariantCulture)
                });
            }
            return Post("Enterprise", null, req);
        }

        /// <summary>
        /// Writes a team the check and posting service numbered to the local database: its definition and a member
        /// record per employee (a team already there by object number is left as it is).
        /// </summary>
        public PosCoreResult WriteTeamMemberListEntry(object teamMember)
        {
            TeamMemberData team = teamMember as TeamMemberData;
            if (team != null && team.ObjectNumber != 0 && mDataStore != null
                && !mDataStore.Table<DbTeamDef>().Any(t => t.ObjectNumber == team.ObjectNumber))
            {
                WriteTeam(team);
            }
            return Post("Local", null, teamMember);
        }

        /// <summary>
        /// Writes an edited team to the local database: the team there by object number is written anew with the name
        /// and the members it now has.
        /// </summary>
        public PosCoreResult UpdateTeamMemberListEntry(object teamMember)
        {
            TeamMemberData team = teamMember as TeamMemberData;
            if (team != null && mDataStore != null && mDataStore.Table<DbTeamDef>().Any(t => t.ObjectNumber == team.ObjectNumber))
            {
                RemoveTeam(team.ObjectNumber);
                WriteTeam(team);
            }
            return Post("Local", null, teamMember);
        }

        /// <summary>
        /// Deletes the teams of the list (by object number) from the local database, with their member records.
        /// </summary>
        public PosCoreResult DeleteTeamsLocalDb(object teams)
        {
            if (mDataStore != null)
            {
                foreach (TeamMemberData team in (teams as TeamMemberDataList) ?? new TeamMemberDataList())
                {
                    RemoveTeam(team.ObjectNumber);
                }
            }
            return Post("Local", null, teams);
        }

        private void WriteTeam(TeamMemberData team)
        {
            mDataStore.AddLocal(new DbTeamDef
            {
                TeamID = team.ObjectNumber, ObjectNumber = team.ObjectNumber, TeamNumber = team.TeamNumber,
                TeamName = team.TeamName, HierStrucID = team.HierStrucID
            });
            foreach (long employeeId in team.TeamMemberList ?? new List<long>())
            {
                mDataStore.AddLocal(new DbTeamMemberDef
                {
                    TeamID = team.ObjectNumber, TeamObjectNumber = team.ObjectNumber, TeamNumber = team.TeamNumber,
                    TeamName = team.TeamName, ObjectNumber = mDataStore.Table<DbTeamMemberDef>().Select(m => m.ObjectNumber).DefaultIfEmpty(0).Max() + 1,
                    EmployeeID = employeeId, HierStrucID = team.HierStrucID
                });
            }
        }

        private void RemoveTeam(int objectNumber)
        {
            mDataStore.RemoveLocal<DbTeamDef>(t => t.ObjectNumber == objectNumber);
            mDataStore.RemoveLocal<DbTeamMemberDef>(m => m.TeamObjectNumber == objectNumber);
        }

        public PosCoreResult AddBarcode(object barcode)
        {
            return Post("Enterprise", null, barcode);
        }

        public PosCoreResult UpdateBarcode(object barcode)
        {
            return Post("Enterprise", null, barcode);
        }

        public PosCoreResult CheckIfBarcodeExistedInLocalDbIfNotInsert(object barcode)
        {
            return Post("Local", null, barcode);
        }

        // ---- keeping and logging

        /// <summary>
        /// Hands the message to the check and posting service, which answers it into the response; its return code
        /// is the result.
        /// </summary>
        private PosCoreResult Send(string service, EMsgTypes msgType, object req, object rsp, out CGwErrorCode returnCode)
        {
            Log(service + " " + msgType + " " + (req != null ? req.GetType().Name : "null"), req);
            DateTime sentUtc = DateTime.UtcNow;
            Stopwatch watch = Stopwatch.StartNew();
            returnCode = CheckAndPostingService.Handle(msgType, req, rsp);
            MessageLog.LogMessage(new MessageLogEntry
            {
                FileTime = sentUtc.ToFileTimeUtc(),
                RemoteAddress = service,
                TxMsgType = (int)msgType,
                Result = (int)returnCode,
                DurationMs = (int)watch.ElapsedMilliseconds,
                TxSize = SerializedSize(req),
                RxSize = SerializedSize(rsp),
                ThreadId = Thread.CurrentThread.ManagedThreadId
            });
            return PosCoreResult.GwErrorToResult(returnCode);
        }

        /// <summary>The size in bytes of a message as it is serialized to be sent (0 for none).</summary>
        private static int SerializedSize(object message)
        {
            SerializeableBase serializeable = message as SerializeableBase;
            if (serializeable == null)
            {
                return 0;
            }
            using (MemoryStream ms = new MemoryStream())
            {
                serializeable.Serialize(ms);
                return (int)ms.Length;
            }
        }

        /// <summary>
        /// A request without a message type: handed to the check and posting service by its kind.
        /// </summary>
        private PosCoreResult Post(string service, EMsgTypes? msgType, object req)
        {
            Log(service + " " + (req != null ? req.GetType().Name : "null"), req);
            return PosCoreResult.GwErrorToResult(CheckAndPostingService.Handle(req, null));
        }

        private void Log(string what, object message)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " " + what;
            string xml = message is SerializeableBase ? global::Elmetor.PosCore.Common.Classes.Serializer.ObjectToXml(message) : null;
            Console.WriteLine("[posting] " + what);
            try
            {
                File.AppendAllText(PostingLogFile, line + global::System.Environment.NewLine + (xml != null ? xml + global::System.Environment.NewLine : string.Empty));
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        // ---- the SIM file service: the scripts' files, in the SimFiles folder

        private static PosCoreResult SimFileService(SerializeableBase req, CSimRspBase rsp)
        {
            CSimCommonRsp common = rsp.mCommonRsp;
            common.mStatus = (int)CSimCommonRsp.SIM_EG_RESULT.SIM_SUCCESS;
            try
            {
                Directory.CreateDirectory(SimFileFolder);
                if (req is CSimFOpenReq)
                {
                    CSimFOpenReq r = (CSimFOpenReq)req;
                    FileMode mode = (FileMode)r.mFileMode;
                    FileStream fs = new FileStream(SimPath(r.mFileName), Enum.IsDefined(typeof(FileMode), mode) ? mode : FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                    lock (sSimFiles)
                    {
                        CloseSimFile(r.mFileId);
                        sSimFiles[r.mFileId] = fs;
                    }
                    common.mResult = 1;
                }
                else if (req is CSimFCloseReq)
                {
                    common.mResult = CloseSimFile(((CSimFCloseReq)req).mFileId) ? 1u : 0u;
                }
                else if (req is CSimFEofReq)
                {
                    FileStream fs = SimFile(((CSimFEofReq)req).mFileId);
                    common.mResult = fs.Position >= fs.Length ? 1u : 0u;
                }
                else if (req is CSimFTellReq)
                {
                    common.mResult = (uint)SimFile(((CSimFTellReq)req).mFileId).Position;
                }
                else if (req is CSimFSeekReq)
                {
                    CSimFSeekReq r = (CSimFSeekReq)req;
                    SimFile(r.mFileId).Seek(r.mPosition, SeekOrigin.Begin);
                    common.mResult = 1;
                }
                else if (req is CSimFGetsReq)
                {
                    CSimFGetsReq r = (CSimFGetsReq)req;
                    CSimFGetsRsp o = (CSimFGetsRsp)rsp;
                    FileStream fs = SimFile(r.mFileId);
                    List<byte> line = new List<byte>();
                    int b;
                    while (line.Count < r.mMaxBytesToRead && (b = fs.ReadByte()) >= 0)
                    {
                        line.Add((byte)b);
                        if (b == '\n')
                        {
                            break;
                        }
                    }
                    o.mBuffer = line.ToArray();
                    o.mNumOfBytes = o.mBuffer.Length;
                    common.mResult = (uint)o.mNumOfBytes;
                }
                else if (req is CSimFReadReq)
                {
                    CSimFReadReq r = (CSimFReadReq)req;
                    CSimFReadRsp o = (CSimFReadRsp)rsp;
                    byte[] buffer = new byte[Math.Max(r.mMaxBytesToRead, 0)];
                    int n = SimFile(r.mFileId).Read(buffer, 0, buffer.Length);
                    Array.Resize(ref buffer, n);
                    o.mBuffer = buffer;
                    o.mNumOfBytes = n;
                    common.mResult = (uint)n;
                }
                else if (req is CSimFWriteReq)
                {
                    CSimFWriteReq r = (CSimFWriteReq)req;
                    int n = Math.Min(r.mNumOfBytes, r.mBuffer != null ? r.mBuffer.Length : 0);
                    FileStream fs = SimFile(r.mFileId);
                    fs.Write(r.mBuffer ?? new byte[0], 0, n);
                    fs.Flush();
                    common.mResult = (uint)n;
                }
                else if (req is CSimFLockReq)
                {
                    FileStream fs = SimFile(((CSimFLockReq)req).mFileId);
                    fs.Lock(0, Math.Max(fs.Length, 1));
                    common.mResult = 1;
                }
                else if (req is CSimFUnlockReq)
                {
                    FileStream fs = SimFile(((CSimFUnlockReq)req).mFileId);
                    fs.Unlock(0, Math.Max(fs.Length, 1));
                    common.mResult = 1;
                }
                else if (req is CSimFGetFileReq)
                {
                    CSimFGetFileReq r = (CSimFGetFileReq)req;
                    CSimFGetFileRsp o = (CSimFGetFileRsp)rsp;
                    o.mBuffer = File.ReadAllBytes(SimPath(r.mFileName));
                    o.mNumOfBytes = o.mBuffer.Length;
                    common.mResult = (uint)o.mNumOfBytes;
                }
                else if (req is CSimFPutFileReq)
                {
                    CSimFPutFileReq r = (CSimFPutFileReq)req;
                    byte[] data = r.mBuffer ?? new byte[0];
                    File.WriteAllBytes(SimPath(r.mFileName), data.Take(Math.Min(r.mNumOfBytes, data.Length)).ToArray());
                    common.mResult = 1;
                }
                else
                {
                    // System commands are not run on behalf of scripts here.
                    common.mStatus = (int)CSimCommonRsp.SIM_EG_RESULT.SIM_FAILURE;
                }
            }
            catch (Exception ex)
            {
                if (!(ex is IOException || ex is UnauthorizedAccessException || ex is KeyNotFoundException || ex is ArgumentException || ex is NotSupportedException))
                {
                    throw;
                }
                common.mStatus = (int)CSimCommonRsp.SIM_EG_RESULT.SIM_FAILURE;
                common.mErrorCode = ex is FileNotFoundException || ex is KeyNotFoundException ? 2 : ex is UnauthorizedAccessException ? 13 : 5;
                common.mResult = 0;
            }
            return PosCoreResult.Success;
        }

        private static string SimPath(string name)
        {
            return Path.Combine(SimFileFolder, Path.GetFileName(name ?? string.Empty));
        }

        private static FileStream SimFile(uint id)
        {
            lock (sSimFiles)
            {
                return sSimFiles[id];
            }
        }

        private static bool CloseSimFile(uint id)
        {
            lock (sSimFiles)
            {
                FileStream fs;
                if (!sSimFiles.TryGetValue(id, out fs))
                {
                    return false;
                }
                fs.Dispose();
                sSimFiles.Remove(id);
                return true;
            }
        }
    }
}
