// Stand-in for the cash management service behind the check and posting service: it keeps the receptacle sessions
// (tills, safes, bank deposits, ...) this workstation opened (a session closed is kept closed), the cash transactions
// posted to them, their counts (as adjusted), a till's users (or that it allows all users) and a safe's change orders, and answers the receptacle reads
// from them with each session's balance (the status: per receptacle type, its open sessions and their balances). The
// messages are the workstation's own types, read by their field names. What it holds is kept in
// Output/CashManagement.json and read back at the first request of a start, and the tills it holds on a workstation's
// drawers are written to that workstation's record in the local database.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Elmetor.EGatewayHandlerCommon;
using Newtonsoft.Json;

namespace Elmetor.TotalsPosting
{
    public static class CashManagementService
    {
        private static readonly List<object> sReceptacles = new List<object>();
        private static readonly List<object> sTransactions = new List<object>();
        private static readonly Dictionary<string, string> sDrawerTills = new Dictionary<string, string>();
        private static readonly Dictionary<string, object> sCounts = new Dictionary<string, object>();
        private static readonly List<object> sCountTransactions = new List<object>();
        private static long sLastTransactionId;
        private static readonly List<object> sChangeOrders = new List<object>();
        private static long sLastChangeOrderId;
        /// <summary>The sessions that allow all users (their status), by guid.</summary>
        private static readonly HashSet<string> sAllowAllUsers = new HashSet<string>();
        private static bool sRead;

        /// <summary>The transaction type (cash out) of a till assignment request that takes the till off its drawer.</summary>
        private const int CashoutTransactionType = 46;

        /// <summary>The transaction type of a till assignment request that takes employees off the till.</summary>
        private const int UnassignTransactionType = 45;

        /// <summary>The transaction types that set a session's start amount (36; a server bank's initial deposit, 23) and adjust it (6).</summary>
        private static readonly int[] StartAmountTypes = { 36, 23, 6 };

        /// <summary>The states of an open, a closed and a counted session.</summary>
        private const byte OpenState = 8;
        private const byte ClosedState = 3;
        private const byte CountedState = 2;

        /// <summary>The receptacle type of a server bank.</summary>
        private const byte ServerBankType = 3;

        /// <summary>The receptacle type of a bank deposit: its session holds the class it was opened for.</summary>
        private const byte BankDepositType = 7;

        /// <summary>A cash sale posted to the till of a workstation drawer.</summary>
        private sealed class SaleTransaction
        {
            public string mReceptacleGuid;
            public decimal mAmount;
        }

        /// <summary>
        /// Answers a cash management request; false when the request is not one of these.
        /// </summary>
        public static bool Answer(object request, object response, out CGwErrorCode rc)
        {
            rc = CGwErrorCode.OK;
            Read();
            string kind = request != null ? request.GetType().Name : string.Empty;
            switch (kind)
            {
                case "CGwICMAssignTillToCashDrawerReq":
                    if (Convert.ToInt32(Get(Get(request, "mTransDetail"), "mTransactionType") ?? 0) == CashoutTransactionType)
                    {
                        TakeOffDrawer(request);
                    }
                    else
                    {
                        OpenSession(request, "mTransDetail", true);
                    }
                    return true;
                case "CGwOpenReceptacleReq":
                    OpenSession(request, "mTransactionDetail", false);
                    return true;
                case "CGwICMGetReceptacleDetailReq":
                    ReadDetails(request, response);
                    return true;
                case "CGwCMGetReceptacleReq":
                    if (response != null && response.GetType().GetField("mReceptacleSummaryList") != null)
                    {
                        ReadStatus(request, response);
                    }
                    else
                    {
                        ReadList(request, response);
                    }
                    return true;
                case "CGwICMSetReceptacleDetailReq":
                    UpdateSession(request);
                    return true;
                case "CGwICMOperationalCheckReq":
                    rc = ReadAssignedWorkstation(request, response);
                    return true;
                case "CGwAssignEmployeeToTillReq":
                    AssignEmployees(request);
                    return true;
                case "CGwAssignEmployeesToMultipleTillsReq":
                    foreach (object assignment in (IEnumerable)Get(request, "mAssignEmployeeList") ?? new object[0])
                    {
                        AssignEmployees(assignment);
                    }
                    return true;
                case "CGwICMGetAssignedEmployeesReq":
                    ReadAssignedEmployees(request, response);
                    return true;
                case "CGwGetTransactionListReq":
                    ReadTransactions(request, response);
                    return true;
                case "CGwICMCountReq":
                    KeepCount(request);
                    return true;
                case "CGwICMCountClassAdjustmentReq":
                    AdjustCount(request);
                    return true;
                case "CGwICMTransferReq":
                case "CGwICMTransactionReq":
                case "CGwICMWriteComboTransReq":
                    PostTransactions(request);
                    return true;
                case "CGwICMGetChangeOrderReq":
                    ReadChangeOrders(request, response);
                    return true;
                case "CGwChangeOrder":
                    rc = KeepChangeOrder(request);
                    return true;
                case "CGwSubmitChangeOrder":
                    SubmitChangeOrder(request);
                    return true;
                case "CGwReconcileChangeOrder":
                    rc = ReconcileChangeOrder(request);
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Posts the cash a check took to the server bank session the check belongs to (the one it names, else the one the
        /// operator opened), else at a workstation drawer to the till session assigned to that drawer; false when none is
        /// there.
        /// </summary>
        public static bool PostSale(long workstationId, int drawerNumber, decimal amount, string serverBankGuid, long operatorId)
        {
            Read();
            lock (sReceptacles)
            {
                string bank = sReceptacles.Where(r => Guid(r) == serverBankGuid || (operatorId != 0 && Convert.ToByte(Get(r, "mReceptacleType") ?? 0) == ServerBankType
                    && Convert.ToInt64(Get(r, "mOperatorID") ?? 0L) == operatorId && Convert.ToByte(Get(r, "mState") ?? 0) != ClosedState)).Select(Guid).FirstOrDefault();
                // A sale that names no workstation or drawer goes to the first till assigned at this workstation.
                string guid = bank ?? sDrawerTills.Where(d => (workstationId == 0 || d.Key.StartsWith(workstationId + "/")) && (drawerNumber == 0 || d.Key.EndsWith("/" + drawerNumber)))
                    .OrderBy(d => d.Key).Select(d => d.Value).FirstOrDefault();
                if (guid == null)
                {
                    return false;
                }
                sTransactions.Add(new SaleTransaction { mReceptacleGuid = guid, mAmount = amount });
                Report(guid);
                Save();
                return true;
            }
        }

        /// <summary>Keeps a transaction posted with other totals (a no sale's) in the session it names.</summary>
        public static void PostTransaction(object transaction)
        {
            string guid = transaction == null ? null : (string)Get(transaction, "mReceptacleGuid");
            Read();
            lock (sReceptacles)
            {
                if (string.IsNullOrEmpty(guid) || !sReceptacles.Any(r => Guid(r) == guid))
                {
                    return;
                }
                sTransactions.Add(transaction);
                Number(transaction);
                Report(guid);
                Save();
            }
        }

        /// <summary>What the service holds, as kept on disk: the messages with their types.</summary>
        private sealed class Kept
        {
            public List<object> Receptacles;
            public List<object> Transactions;
            public Dictionary<string, string> DrawerTills;
            public Dictionary<string, object> Counts;
            public List<object> CountTransactions;
            public long LastTransactionId;
            public List<object> ChangeOrders;
            public long LastChangeOrderId;
            public List<string> AllowAllUsers;
        }

        private static readonly JsonSerializerSettings KeptSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        private static string KeptFile
        {
            get { return Path.Combine(CheckAndPostingService.OutputFolder, "CashManagement.json"); }
        }

        private static void Save()
        {
            Kept kept = new Kept
            {
                Receptacles = sReceptacles, Transactions = sTransactions, DrawerTills = sDrawerTills, Counts = sCounts,
                CountTransactions = sCountTransactions, LastTransactionId = sLastTransactionId,
                ChangeOrders = sChangeOrders, LastChangeOrderId = sLastChangeOrderId, AllowAllUsers = sAllowAllUsers.ToList(),
            };
            File.WriteAllText(KeptFile, JsonConvert.SerializeObject(kept, Formatting.Indented, KeptSettings));
        }

        /// <summary>
        /// Once a start: reads back what an earlier start kept, and writes the tills held on a workstation's drawers to its
        /// record in the local database (read again with the record), so the workstation finds them.
        /// </summary>
        private static void Read()
        {
            lock (sReceptacles)
            {
                if (sRead)
                {
                    return;
                }
                sRead = true;
                if (File.Exists(KeptFile))
                {
                    Kept kept = JsonConvert.DeserializeObject<Kept>(File.ReadAllText(KeptFile), KeptSettings);
                    sReceptacles.AddRange(kept.Receptacles ?? new List<object>());
                    sTransactions.AddRange(kept.Transactions ?? new List<object>());
                    sCountTransactions.AddRange(kept.CountTransactions ?? new List<object>());
                    foreach (KeyValuePair<string, string> d in kept.DrawerTills ?? new Dictionary<string, string>())
                    {
                        sDrawerTills[d.Key] = d.Value;
                    }
                    foreach (KeyValuePair<string, object> c in kept.Counts ?? new Dictionary<string, object>())
                    {
                        sCounts[c.Key] = c.Value;
                    }
                    sLastTransactionId = kept.LastTransactionId;
                    sChangeOrders.AddRange(kept.ChangeOrders ?? new List<object>());
                    sLastChangeOrderId = kept.LastChangeOrderId;
                    sAllowAllUsers.UnionWith(kept.AllowAllUsers ?? new List<string>());
                }
            }
            global::Elmetor.PosCore.DataStore.DataStoreClient store = global::Elmetor.PosCore.DataStore.DataStoreClient.Current;
            if (store != null)
            {
                store.WriteLocal<global::Elmetor.PosCore.DataStore.DbRecords.DbWorkstation>(w => true, w =>
                {
                    w.DrawerOneTillGuid = DrawerTill(w.WorkstationID.Value, 1);
                    w.DrawerTwoTillGuid = DrawerTill(w.WorkstationID.Value, 2);
                });
            }
        }

        /// <summary>The object number of a cash management class, by its id; none when the configuration has no such class.</summary>
        private static int ClassObjectNumber(long classId)
        {
            global::Elmetor.PosCore.DataStore.DataStoreClient store = global::Elmetor.PosCore.DataStore.DataStoreClient.Current;
            global::Elmetor.PosCore.DataStore.DbRecords.DbCmItem item = store == null ? null
                : store.ReadAllCmItems(0).FirstOrDefault(i => i.CmItemID.Value == classId);
            return item == null ? 0 : item.ObjectNumber;
        }

        /// <summary>The till session held on a workstation's drawer; none when the drawer holds none.</summary>
        private static string DrawerTill(long workstationId, int drawerNumber)
        {
            string guid;
            lock (sReceptacles)
            {
                return sDrawerTills.TryGetValue(workstationId + "/" + drawerNumber, out guid) ? guid : null;
            }
        }

        /// <summary>The balance of a receptacle session: its start amount and the amounts posted to it.</summary>
        public static decimal Balance(string receptacleGuid)
        {
            lock (sReceptacles)
            {
                object detail = sReceptacles.FirstOrDefault(r => Guid(r) == receptacleGuid);
                decimal start = detail != null ? Convert.ToDecimal(Get(detail, "mStartAmount") ?? 0m) : 0m;
                return start + sTransactions.Where(t => (string)Get(t, "mReceptacleGuid") == receptacleGuid).Sum(Posted);
            }
        }

        /// <summary>The transaction type of funds removed from a safe: the workstation sends the amount removed.</summary>
        private const int SafeFundRetrievalType = 33;

        /// <summary>What a transaction puts in its session: its amount, taken out for a safe fund retrieval.</summary>
        private static decimal Posted(object transaction)
        {
            decimal amount = Convert.ToDecimal(Get(transaction, "mAmount") ?? 0m);
            return Convert.ToInt32(Get(transaction, "mTransactionType") ?? 0) == SafeFundRetrievalType ? -Math.Abs(amount) : amount;
        }

        /// <summary>
        /// Opens a receptacle session (a till put in a drawer, or a safe, server bank, ... activated) with its starting
        /// amounts.
        /// </summary>
        private static void OpenSession(object request, string transField, bool drawer)
        {
            object detail = Get(request, "mReceptacleDetail");
            object trans = Get(request, transField);
            if (detail == null)
            {
                return;
            }
            lock (sReceptacles)
            {
                string guid = Guid(detail);
                if (string.IsNullOrEmpty(guid) && trans != null)
                {
                    guid = (string)Get(trans, "mReceptacleGuid");
                    Set(detail, "mGuid", guid);
                }
                // The session keeps who opened it and when (as kept; a new one: the employee and time of its opening transaction).
                object kept = sReceptacles.FirstOrDefault(r => Guid(r) == guid);
                if (Convert.ToInt64(Get(detail, "mOpeningEmployeeID") ?? 0L) == 0)
                {
                    Set(detail, "mOpeningEmployeeID", kept != null ? Get(kept, "mOpeningEmployeeID") : Get(trans, "mEmployeeID"));
                }
                if ((DateTime)(Get(detail, "mStartTimeUtc") ?? DateTime.MinValue) == DateTime.MinValue)
                {
                    Set(detail, "mStartTimeUtc", kept != null ? Get(kept, "mStartTimeUtc") : Get(trans, "mTransTimeUtc"));
                }
                if ((DateTime)(Get(detail, "mBusinessDate") ?? DateTime.MinValue) == DateTime.MinValue)
                {
                    // The business date it was opened on (the local date of its start).
                    Set(detail, "mBusinessDate", ((DateTime)(Get(detail, "mStartTimeUtc") ?? DateTime.MinValue)).ToLocalTime().Date);
                }
                sReceptacles.RemoveAll(r => Guid(r) == guid);
                // A new session gets the next detail id, as the service's database would; one reopened keeps its own.
                if (Convert.ToInt64(Get(detail, "mCmReceptacleDetailID") ?? 0L) == 0)
                {
                    Set(detail, "mCmReceptacleDetailID", sReceptacles.Select(r => Convert.ToInt64(Get(r, "mCmReceptacleDetailID") ?? 0L)).DefaultIfEmpty(0L).Max() + 1);
                }
                // The session opened (activated, a safe's or bank deposit's, with no state of its own) is open; a closed one
                // opened again (reopened) too, and no workstation holds it until it is put in a drawer.
                byte state = Convert.ToByte(Get(detail, "mState") ?? 0);
                bool reopened = state == ClosedState;
                if (reopened || state == 0)
                {
                    Set(detail, "mState", OpenState);
                }
                if (trans != null && !reopened)
                {
                    Set(detail, "mWorkstationID", Get(trans, "mWorkstationID"));
                    Set(detail, "mAssignedWorkstationID", Get(trans, "mWorkstationID"));
                }
                if (trans != null && Convert.ToByte(Get(detail, "mReceptacleType") ?? 0) == BankDepositType)
                {
                    Set(detail, "mBankDepositClassObjectNumber", ClassObjectNumber(Convert.ToInt64(Get(trans, "mClassId") ?? 0L)));
                }
                sReceptacles.Add(detail);
                object starts = Get(request, "mStartAmountTransactions");
                if (starts is IEnumerable)
                {
                    sTransactions.AddRange(((IEnumerable)starts).Cast<object>().Where(t => t != null));
                    sTransactions.ForEach(Number);
                }
                if (trans != null && drawer)
                {
                    sDrawerTills[Get(trans, "mWorkstationID") + "/" + Get(trans, "mDrawerNumber")] = guid;
                }
                Report(guid);
                Save();
            }
        }

        /// <summary>Takes the till session off the drawer and workstation that hold it; the session stays open with its balance.</summary>
        private static void TakeOffDrawer(object request)
        {
            string guid = (string)Get(Get(request, "mTransDetail"), "mReceptacleGuid");
            lock (sReceptacles)
            {
                foreach (string drawer in sDrawerTills.Where(d => d.Value == guid).Select(d => d.Key).ToList())
                {
                    sDrawerTills.Remove(drawer);
                }
                // No workstation holds the session now, so it can be put in a drawer again.
                object detail = sReceptacles.FirstOrDefault(r => Guid(r) == guid);
                Set(detail, "mWorkstationID", 0L);
                Set(detail, "mAssignedWorkstationID", 0L);
                Console.WriteLine("[cash management] " + Name(guid) + " off the drawer");
                Save();
            }
        }

        private static void PostTransactions(object request)
        {
            lock (sReceptacles)
            {
                int before = sTransactions.Count;
                foreach (FieldInfo f in request.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    object value = f.GetValue(request);
                    IEnumerable list = value as IEnumerable;
                    if (value != null && f.FieldType.Name.Contains("TransactionDetail") && !(value is string))
                    {
                        if (list != null)
                        {
                            sTransactions.AddRange(list.Cast<object>().Where(t => t != null));
                        }
                        else
                        {
                            sTransactions.Add(value);
                        }
                    }
                }
                sTransactions.ForEach(Number);
                foreach (string guid in sTransactions.Skip(before).Select(t => (string)Get(t, "mReceptacleGuid")).Distinct().ToList())
                {
                    if (sReceptacles.Any(r => Guid(r) == guid))
                    {
                        Report(guid);
                    }
                }
                // A session consolidated into another (the source of a consolidate transfer) is closed.
                foreach (object merged in sTransactions.Skip(before).Where(t => Convert.ToBoolean(Get(t, "mIsTransferSourceReceptacle") ?? false)
                    && Convert.ToByte(Get(t, "mTransferType") ?? 0) == (byte)Elmetor.PosCore.DataStore.DbRecords.CMTransferType.CONSOLIDATE).ToList())
                {
                    object session = sReceptacles.FirstOrDefault(r => Guid(r) == (string)Get(merged, "mReceptacleGuid"));
                    Set(session, "mState", ClosedState);
                    Console.WriteLine("[cash management] " + Name(Guid(session)) + " closed");
                }
                Save();
            }
        }

        /// <summary>
        /// Keeps a count of a receptacle session: its class amounts are the session's last count (they do not change its
        /// balance), and the session is marked counted.
        /// </summary>
        private static void KeepCount(object request)
        {
            object[] details = ((IEnumerable)Get(request, "mTransDetailList") ?? new object[0]).Cast<object>().Where(t => t != null).ToArray();
            string guid = details.Select(t => (string)Get(t, "mReceptacleGuid")).FirstOrDefault(g => !string.IsNullOrEmpty(g));
            if (guid == null)
            {
                return;
            }
            lock (sReceptacles)
            {
                sCounts[guid] = request;
                foreach (object t in details)
                {
                    Number(t);
                    sCountTransactions.Add(t);
                }
                object detail = sReceptacles.FirstOrDefault(r => Guid(r) == guid);
                Set(detail, "mState", CountedState);
                Console.WriteLine("[cash management] " + Name(guid) + " counted " + details.Sum(t => Convert.ToDecimal(Get(t, "mAmount") ?? 0m)).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
                Save();
            }
        }

        /// <summary>
        /// Adjusts the last count of a receptacle session: each class adjusted holds the amount it was adjusted to, with
        /// its new variance, and the count takes the reference sent.
        /// </summary>
        private static void AdjustCount(object request)
        {
            string guid = (string)Get(Get(request, "mDetail"), "mReceptacleGuid");
            lock (sReceptacles)
            {
                object count;
                if (guid == null || !sCounts.TryGetValue(guid, out count))
                {
                    return;
                }
                foreach (object adjusted in ((IEnumerable)Get(request, "mClassDetails") ?? new object[0]).Cast<object>().Where(c => c != null))
                {
                    object counted = CountedClass(count, Convert.ToInt64(Get(adjusted, "mItemID") ?? 0L));
                    Set(counted, "mAmount", Get(adjusted, "mAdjustment"));
                    Set(counted, "mVariance", Get(adjusted, "mVariance"));
                    Set(counted, "mAdjustment", Get(adjusted, "mAdjustment"));
                    Set(counted, "mAdjustmentReasonID", Get(adjusted, "mAdjustmentReasonID"));
                    Console.WriteLine("[cash management] " + Name(guid) + " count adjusted to " + Amount(Get(adjusted, "mAdjustment")));
                }
                Set(count, "mReference", Get(request, "mReference"));
                Save();
            }
        }

        /// <summary>
        /// The transactions of a receptacle session (copies, as a service answers them: the workstation adds a deposit's
        /// adjustments onto the deposit it reads); read with a count answer, the session's last count.
        /// </summary>
        private static void ReadTransactions(object request, object response)
        {
            string guid = (string)Get(request, "mReceptacleSessionGuid");
            lock (sReceptacles)
            {
                object count;
                if (response != null && response.GetType().GetField("mCountDetailID") != null)
                {
                    if (sCounts.TryGetValue(guid ?? string.Empty, out count))
                    {
                        object[] details = ((IEnumerable)Get(count, "mTransDetailList")).Cast<object>().ToArray();
                        Set(response, "mCountDetailID", details.Length > 0 ? Get(details[0], "mCmTransactionDetailId") : null);
                        Set(response, "mCountReference", Get(count, "mReference"));
                        CopyList(count, "mClassDetails", response);
                        CopyList(count, "mUnitDetails", response);
                    }
                    return;
                }
                FieldInfo f = response == null ? null : response.GetType().GetField("mTransactionDetails");
                Type element = f == null ? typeof(object) : f.FieldType.GetElementType() ?? typeof(object);
                List<object> found = sTransactions.Concat(sCountTransactions)
                    .Where(t => element.IsInstanceOfType(t) && (string)Get(t, "mReceptacleGuid") == guid).Select(Copy).ToList();
                SetList(response, "mTransactionDetails", found);
                Set(response, "mTransactionDetailsCount", found.Count);
            }
        }

        private static void CopyList(object source, string field, object target)
        {
            object value = Get(source, field);
            List<object> items = value is IEnumerable ? ((IEnumerable)value).Cast<object>().ToList() : new List<object>();
            SetList(target, field, items);
            Set(target, field + "Count", items.Count);
        }

        /// <summary>The transaction type of a change order's cancel, and the status of a cancelled, reconciled and submitted order.</summary>
        private const int ChangeOrderCancelType = 37;
        private const short CancelledStatus = 0;
        private const short ReconciledStatus = 1;
        private const short SubmittedStatus = 2;

        /// <summary>
        /// The change orders of a safe session (or, when none is named, of the property and revenue center asked) in the
        /// state asked (their status), as they were kept.
        /// </summary>
        private static void ReadChangeOrders(object request, object response)
        {
            string guid = (string)Get(request, "mReceptacleGUID");
            int state = Convert.ToInt32(Get(request, "mChangeOrderState") ?? 0);
            long item = Convert.ToInt64(Get(request, "mCmItemID") ?? 0L);
            long[] hierarchies = new[] { Convert.ToInt64(Get(request, "mPropHierStrucId") ?? 0L), Convert.ToInt64(Get(request, "mRvcHierStrucId") ?? 0L) }
                .Where(h => h != 0).ToArray();
            List<object> found;
            lock (sReceptacles)
            {
                found = sChangeOrders.Where(o => Convert.ToInt32(Get(o, "mChangeOrderStatus") ?? 0) == state
                    && (string.IsNullOrEmpty(guid) ? hierarchies.Length == 0 || hierarchies.Contains(Convert.ToInt64(Get(o, "mHierStrucID") ?? 0L))
                        : (string)Get(o, "mCmReceptacleGUID") == guid)
                    && (item == 0 || Convert.ToInt64(Get(o, "mCmItemID") ?? 0L) == item)).Select(Copy).ToList();
            }
            SetList(response, "mChangeOrderDetails", found);
            Set(response, "mChangeOrderCount", found.Count);
        }

        /// <summary>
        /// Keeps a change order saved (a new one gets the next id; one saved before is replaced), or cancels the one kept
        /// under its id; not found when there is none to cancel.
        /// </summary>
        private static CGwErrorCode KeepChangeOrder(object request)
        {
            object trans = ((IEnumerable)Get(request, "mTransDetailList") ?? new object[0]).Cast<object>().FirstOrDefault(t => t != null);
            lock (sReceptacles)
            {
                if (trans != null && Convert.ToInt32(Get(trans, "mTransactionType") ?? 0) == ChangeOrderCancelType)
                {
                    object cancelled = KeptChangeOrder(request);
                    if (cancelled == null)
                    {
                        return CGwErrorCode.CGwResourceNotFound;
                    }
                    Set(cancelled, "mChangeOrderStatus", CancelledStatus);
                    Console.WriteLine("[cash management] change order " + Get(cancelled, "mCmChangeOrderID") + " cancelled");
                    Save();
                    return CGwErrorCode.OK;
                }
                object order = PutChangeOrder(request, null);
                Console.WriteLine("[cash management] change order " + Get(order, "mCmChangeOrderID") + " saved " + Amount(Get(order, "mRequestedValue")));
                Save();
                return CGwErrorCode.OK;
            }
        }

        /// <summary>
        /// Submits a change order: opens the change order session it carries (empty: the order's value reaches it by the
        /// transfer from the safe that follows) and keeps the order as submitted, in place of the one saved before.
        /// </summary>
        private static void SubmitChangeOrder(object request)
        {
            object open = Copy(Get(request, "mOpenReceptacleRequest"));
            object detail = Get(open, "mReceptacleDetail");
            lock (sReceptacles)
            {
                Set(detail, "mStartAmount", 0m);
                OpenSession(open, "mTransactionDetail", false);
                object order = PutChangeOrder(Get(request, "mChangeOrder"), Guid(detail));
                Console.WriteLine("[cash management] change order " + Get(order, "mCmChangeOrderID") + " submitted " + Amount(Get(order, "mRequestedValue")));
                Save();
            }
        }

        /// <summary>
        /// Reconciles a submitted change order: keeps it reconciled with the amount received, transfers that amount from its
        /// change order session to the safe and closes the session; not found when no such order was submitted.
        /// </summary>
        private static CGwErrorCode ReconcileChangeOrder(object request)
        {
            object order = Get(request, "mChangeOrder");
            object close = Get(request, "mCloseReceptacleRequest");
            lock (sReceptacles)
            {
                object kept = KeptChangeOrder(order);
                if (kept == null || Convert.ToInt16(Get(kept, "mChangeOrderStatus") ?? 0) != SubmittedStatus)
                {
                    return CGwErrorCode.CGwResourceNotFound;
                }
                kept = PutChangeOrder(order, (string)Get(kept, "mCmChangeOrderReceptacleGUID"));
                Set(kept, "mChangeOrderStatus", ReconciledStatus);
                PostTransactions(Get(request, "mTransferRequest"));
                UpdateSession(close);
                Console.WriteLine("[cash management] change order " + Get(kept, "mCmChangeOrderID") + " reconciled " + Amount(Get(kept, "mReconciledValue")));
                Save();
                return CGwErrorCode.OK;
            }
        }

        /// <summary>The parts of a session a change of its detail may write, each with the flag that says it is written.</summary>
        private static readonly string[][] SessionUpdates =
        {
            new[] { "mUpdateState", "mState" }, new[] { "mUpdateCloseTime", "mCloseTimeUtc" },
            new[] { "mUpdateCountSheetId", "mCountSheetId" }, new[] { "mUpdateFailedCount", "mFailedCount" },
            new[] { "mUpdateReference", "mReference" },
        };

        /// <summary>
        /// Changes a session kept here as its detail sent says (a close: its state and close time; its count sheet,
        /// failed counts, reference or status), each part only when the request says to write it.
        /// </summary>
        private static void UpdateSession(object request)
        {
            object sent = Get(request, "mReceptacleDetail");
            lock (sReceptacles)
            {
                object session = sent == null ? null : sReceptacles.FirstOrDefault(r => Guid(r) == Guid(sent));
                if (session == null)
                {
                    return;
                }
                foreach (string[] update in SessionUpdates.Where(u => Convert.ToBoolean(Get(request, u[0]) ?? false)))
                {
                    Set(session, update[1], Get(sent, update[1]));
                }
                if (Convert.ToBoolean(Get(request, "mUpdateStatus") ?? false))
                {
                    // The status: whether the session allows all users (the detail shows it, not in a field).
                    if (Convert.ToBoolean(sent.GetType().GetProperty("IsAllowUsers").GetValue(sent, null)))
                    {
                        sAllowAllUsers.Add(Guid(session));
                    }
                    else
                    {
                        sAllowAllUsers.Remove(Guid(session));
                    }
                }
                if (Convert.ToByte(Get(session, "mState") ?? 0) == ClosedState)
                {
                    Console.WriteLine("[cash management] " + Name(Guid(session)) + " closed");
                }
                Save();
            }
        }

        /// <summary>The change order kept under the id the order carries; none when it has none or none is kept.</summary>
        private static object KeptChangeOrder(object order)
        {
            long id = Convert.ToInt64(Get(order, "mCmChangeOrderID") ?? 0L);
            return id == 0 ? null : sChangeOrders.FirstOrDefault(o => Convert.ToInt64(Get(o, "mCmChangeOrderID") ?? 0L) == id);
        }

        /// <summary>
        /// Keeps a copy of the order in place of the one kept under its id (a new order gets the next id): of the safe
        /// session its transaction names, for the value of its units, held in the change order session given.
        /// </summary>
        private static object PutChangeOrder(object order, string changeOrderSession)
        {
            object copy = Copy(order);
            object kept = KeptChangeOrder(copy);
            if (kept == null)
            {
                Set(copy, "mCmChangeOrderID", ++sLastChangeOrderId);
            }
            else
            {
                sChangeOrders.Remove(kept);
                Set(copy, "mCmReceptacleGUID", Get(kept, "mCmReceptacleGUID"));
            }
            object trans = ((IEnumerable)Get(copy, "mTransDetailList") ?? new object[0]).Cast<object>().FirstOrDefault(t => t != null);
            if (string.IsNullOrEmpty((string)Get(copy, "mCmReceptacleGUID")) && trans != null)
            {
                Set(copy, "mCmReceptacleGUID", Get(trans, "mReceptacleGuid"));
            }
            Set(copy, "mCmChangeOrderReceptacleGUID", changeOrderSession);
            IEnumerable items = (IEnumerable)Get(copy, "mItemDetails") ?? new object[0];
            Set(copy, "mRequestedValue", items.Cast<object>().Where(i => i != null).Sum(i => Convert.ToDecimal(Get(i, "mAmount") ?? 0m)));
            sChangeOrders.Add(copy);
            return copy;
        }

        /// <summary>A copy of a message, so what is kept here does not change with the sender's object (nor the sender's with it).</summary>
        private static object Copy(object message)
        {
            return message == null ? null : JsonConvert.DeserializeObject(JsonConvert.SerializeObject(message, KeptSettings), message.GetType(), KeptSettings);
        }

        private static string Amount(object amount)
        {
            return Convert.ToDecimal(amount ?? 0m).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Gives a transaction kept here the next detail id, as the service's database would.</summary>
        private static void Number(object transaction)
        {
            FieldInfo f = transaction.GetType().GetField("mCmTransactionDetailId", BindingFlags.Public | BindingFlags.Instance);
            if (f != null && Convert.ToInt64(f.GetValue(transaction)) == 0)
            {
                f.SetValue(transaction, Convert.ChangeType(++sLastTransactionId, f.FieldType));
            }
        }

        private static string Name(string guid)
        {
            object detail = sReceptacles.FirstOrDefault(r => Guid(r) == guid);
            string name = detail != null ? (string)Get(detail, "mReceptacleName") : null;
            return string.IsNullOrEmpty(name) ? guid : name;
        }

        /// <summary>
        /// The workstation whose drawer holds the till session; not found when no drawer holds it.
        /// </summary>
        private static CGwErrorCode ReadAssignedWorkstation(object request, object response)
        {
            string guid = (string)Get(request, "mReceptacleGuid");
            lock (sReceptacles)
            {
                string drawer = sDrawerTills.Where(d => d.Value == guid).Select(d => d.Key).FirstOrDefault();
                if (drawer == null)
                {
                    return CGwErrorCode.CGwResourceNotFound;
                }
                Set(response, "mWorkstationId", Convert.ToInt64(drawer.Substring(0, drawer.IndexOf('/'))));
                return CGwErrorCode.OK;
            }
        }

        /// <summary>
        /// Assigns employees to a till session as its users, or takes them off it (an unassign transaction); the session
        /// keeps its users.
        /// </summary>
        private static void AssignEmployees(object request)
        {
            object trans = Get(request, "mTransactionDetail");
            string guid = (string)Get(trans, "mReceptacleGuid");
            long[] employees = ((IEnumerable)Get(request, "mEmployeeIDList") ?? new long[0]).Cast<long>().ToArray();
            lock (sReceptacles)
            {
                object detail = sReceptacles.FirstOrDefault(r => Guid(r) == guid);
                if (detail == null)
                {
                    return;
                }
                List<long> users = AssignedEmployees(detail);
                users = Convert.ToInt32(Get(trans, "mTransactionType") ?? 0) == UnassignTransactionType
                    ? users.Except(employees).ToList() : users.Union(employees).ToList();
                SetList(detail, "mAssignedEmployees", users.Cast<object>().ToList());
                Set(detail, "mAssignedEmployeesCount", users.Count);
                Console.WriteLine("[cash management] " + Name(guid) + " users: " + string.Join(", ", users));
                Save();
            }
        }

        /// <summary>The employees assigned to a till session.</summary>
        private static void ReadAssignedEmployees(object request, object response)
        {
            string guid = (string)Get(request, "mReceptacleGuid");
            List<long> users;
            lock (sReceptacles)
            {
                users = AssignedEmployees(sReceptacles.FirstOrDefault(r => Guid(r) == guid));
            }
            SetList(response, "mEmployeeIdList", users.Cast<object>().ToList());
            Set(response, "mCount", users.Count);
        }

        private static List<long> AssignedEmployees(object detail)
        {
            IEnumerable users = (IEnumerable)Get(detail, "mAssignedEmployees") ?? new long[0];
            return users.Cast<long>().Take(Convert.ToInt32(Get(detail, "mAssignedEmployeesCount") ?? 0)).ToList();
        }

        private static void ReadDetails(object request, object response)
        {
            string guid = (string)Get(request, "mGuid");
            byte type = Convert.ToByte(Get(request, "mReceptacleType") ?? 0);
            long id = Convert.ToInt64(Get(request, "mReceptacleID") ?? 0L);
            long employee = Convert.ToInt64(Get(request, "mEmployeeID") ?? 0L);
            // Closed sessions are read only when asked for, the others only when closed ones are not.
            bool closed = Convert.ToByte(Get(request, "mReceptacleState") ?? 0) == ClosedState;
            List<object> found;
            lock (sReceptacles)
            {
                found = sReceptacles.Where(r => (string.IsNullOrEmpty(guid) || Guid(r) == guid)
                    && (Convert.ToByte(Get(r, "mState") ?? 0) == ClosedState) == closed
                    && (type == 0 || Convert.ToByte(Get(r, "mReceptacleType") ?? 0) == type)
                    && (id == 0 || Convert.ToInt64(Get(r, "mReceptacleID") ?? 0L) == id)
                    && (employee == 0 || HeldBy(r, employee))).Select(Copy).ToList();
            }
            foreach (object r in found)
            {
                SetAnswered(r);
            }
            SetList(response, "mReceptacleList", found);
            Set(response, "mReceptacleCount", found.Count);
        }

        /// <summary>Whether a session is the employee's: one an operator holds (a server bank) is its employee's, any other is anyone's.</summary>
        private static bool HeldBy(object session, long employeeId)
        {
            long operatorId = Convert.ToInt64(Get(session, "mOperatorID") ?? 0L);
            global::Elmetor.PosCore.DataStore.DataStoreClient store = global::Elmetor.PosCore.DataStore.DataStoreClient.Current;
            if (operatorId == 0 || store == null)
            {
                return true;
            }
            global::Elmetor.PosCore.DataStore.DbRecords.DbOperator holder = store.ReadAllOperators(0).FirstOrDefault(o => o.OperatorID.Value == operatorId);
            return holder == null || holder.EmployeeID.Value == employeeId;
        }

        /// <summary>
        /// The status of the open sessions (of the type asked, else of every type): per receptacle type, how many are
        /// open and the balance of each class they hold together.
        /// </summary>
        private static void ReadStatus(object request, object response)
        {
            byte type = Convert.ToByte(Get(request, "mReceptacleType") ?? 0);
            Type summaryType = response.GetType().GetField("mReceptacleSummaryList").FieldType.GetElementType();
            FieldInfo classList = summaryType.GetField("mClassSummaryList");
            List<object> open;
            lock (sReceptacles)
            {
                open = sReceptacles.Where(r => Convert.ToByte(Get(r, "mState") ?? 0) != ClosedState
                    && (type == 0 || Convert.ToByte(Get(r, "mReceptacleType") ?? 0) == type)).ToList();
            }
            open.ForEach(SetBalances);
            List<object> summaries = new List<object>();
            foreach (IGrouping<byte, object> sessions in open.GroupBy(r => Convert.ToByte(Get(r, "mReceptacleType") ?? 0)).OrderBy(g => g.Key))
            {
                object summary = Activator.CreateInstance(summaryType);
                Set(summary, "mReceptacleType", sessions.Key);
                Set(summary, "mOpenSessionCount", sessions.Count());
                List<object> classes = sessions.SelectMany(r => ((IEnumerable)Get(r, "mReceptacleBalances") ?? new object[0]).Cast<object>())
                    .GroupBy(b => Convert.ToInt64(Get(b, "mCmItemID") ?? 0L))
                    .Select(g =>
                    {
                        object balance = Activator.CreateInstance(classList.FieldType.GetElementType());
                        Set(balance, "mCmItemID", g.Key);
                        Set(balance, "mBalance", g.Sum(b => Convert.ToDecimal(Get(b, "mBalance") ?? 0m)));
                        return balance;
                    }).ToList();
                SetList(summary, "mClassSummaryList", classes);
                summaries.Add(summary);
            }
            SetList(response, "mReceptacleSummaryList", summaries);
        }

        private static void ReadList(object request, object response)
        {
            byte type = Convert.ToByte(Get(request, "mReceptacleType") ?? 0);
            List<object> found;
            lock (sReceptacles)
            {
                found = sReceptacles.Where(r => type == 0 || Convert.ToByte(Get(r, "mReceptacleType") ?? 0) == type).Select(Copy).ToList();
            }
            foreach (object r in found)
            {
                SetAnswered(r);
            }
            SetList(response, "mReceptacleDetailList", found);
            Set(response, "mCount", found.Count);
        }

        /// <summary>A session read is answered with its balance, the balance of each class it holds and its status.</summary>
        private static void SetAnswered(object detail)
        {
            Set(detail, "mBalance", Balance(Guid(detail)));
            SetBalances(detail);
            SetStatus(detail);
        }

        /// <summary>A session read answers with its status: it allows all users when so kept.</summary>
        private static void SetStatus(object detail)
        {
            if (sAllowAllUsers.Contains(Guid(detail)))
            {
                detail.GetType().GetMethod("SetAllowAllUsers").Invoke(detail, null);
            }
        }

        /// <summary>
        /// The balance of each class a session holds: the amounts posted to the class; the session's start amount and the
        /// amounts that name no class (cash sales) belong to its cash class.
        /// </summary>
        private static void SetBalances(object detail)
        {
            FieldInfo f = detail.GetType().GetField("mReceptacleBalances", BindingFlags.Public | BindingFlags.Instance);
            if (f == null || !f.FieldType.IsArray)
            {
                return;
            }
            string guid = Guid(detail);
            List<object> posted;
            object count;
            lock (sReceptacles)
            {
                posted = sTransactions.Where(t => (string)Get(t, "mReceptacleGuid") == guid).ToList();
                sCounts.TryGetValue(guid ?? string.Empty, out count);
            }
            long cashClass = posted.Select(t => Convert.ToInt64(Get(t, "mCashClassId") ?? 0L)).FirstOrDefault(c => c != 0);
            Func<object, long> classOf = t =>
            {
                long c = Convert.ToInt64(Get(t, "mClassId") ?? 0L);
                return c == 0 ? cashClass : c;
            };
            decimal start = Convert.ToDecimal(Get(detail, "mStartAmount") ?? 0m);
            Func<object, decimal> amountOf = Posted;
            List<object> balances = new List<object>();
            foreach (long cls in posted.Select(classOf).Concat(new[] { cashClass }).Where(c => c != 0).Distinct())
            {
                object balance = Activator.CreateInstance(f.FieldType.GetElementType());
                decimal sessionStart = cls == cashClass ? start : 0m;
                // The class starts with the amounts its start amount was set to and adjusted by.
                decimal classStart = sessionStart + posted.Where(t => classOf(t) == cls && StartAmountTypes.Contains(Convert.ToInt32(Get(t, "mTransactionType") ?? 0)))
                    .Sum(amountOf);
                Set(balance, "mCmItemID", cls);
                Set(balance, "mStartAmount", classStart);
                decimal held = sessionStart + posted.Where(t => classOf(t) == cls).Sum(amountOf);
                Set(balance, "mBalance", held);
                // What the class holds can be pulled from it.
                Set(balance, "mCashPullAmount", held);
                // The class's last count (as adjusted): the amount counted, its over/short and what it was adjusted to.
                object counted = CountedClass(count, cls);
                Set(balance, "mLastCountedAmount", Get(counted, "mAmount"));
                Set(balance, "mOverShortAmount", Get(counted, "mVariance"));
                Set(balance, "mAdjustedCountAmount", Get(counted, "mAdjustment"));
                balances.Add(balance);
            }
            SetList(detail, "mReceptacleBalances", balances);
            Set(detail, "mReceptacleBalancesCount", balances.Count);
        }

        /// <summary>Writes the session's balance to the console.</summary>
        private static void Report(string guid)
        {
            Console.WriteLine("[cash management] " + Name(guid) + " balance " + Balance(guid).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
        }

        private static string Guid(object detail)
        {
            string guid = (string)Get(detail, "mGuid");
            return string.IsNullOrEmpty(guid) ? (string)Get(detail, "mReceptacleGuid") : guid;
        }

        /// <summary>The class of a count with the item id given (null: the count holds none).</summary>
        private static object CountedClass(object count, long itemId)
        {
            return ((IEnumerable)Get(count, "mClassDetails") ?? new object[0]).Cast<object>()
                .FirstOrDefault(c => c != null && Convert.ToInt64(Get(c, "mItemID") ?? 0L) == itemId);
        }

        private static object Get(object target, string field)
        {
            FieldInfo f = target == null ? null : target.GetType().GetField(field, BindingFlags.Public | BindingFlags.Instance);
            return f != null ? f.GetValue(target) : null;
        }

        private static void Set(object target, string field, object value)
        {
            FieldInfo f = target == null ? null : target.GetType().GetField(field, BindingFlags.Public | BindingFlags.Instance);
            if (f != null && value != null)
            {
                f.SetValue(target, Convert.ChangeType(value, f.FieldType));
            }
        }

        private static void SetList(object target, string field, List<object> items)
        {
            FieldInfo f = target == null ? null : target.GetType().GetField(field, BindingFlags.Public | BindingFlags.Instance);
            if (f == null)
            {
                return;
            }
            if (f.FieldType.IsArray)
            {
                Array array = Array.CreateInstance(f.FieldType.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                f.SetValue(target, array);
            }
            else
            {
                IList list = (IList)Activator.CreateInstance(f.FieldType);
                foreach (object item in items)
                {
                    list.Add(item);
                }
                f.SetValue(target, list);
            }
        }
    }
}
