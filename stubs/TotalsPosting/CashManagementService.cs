// Stand-in for the cash management service behind the check and posting service: it keeps the receptacle sessions
// (tills, server banks, ...) this workstation opened and the cash transactions posted to them, and answers the
// receptacle reads from them with each session's balance. The messages are the workstation's own types, read by
// their field names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Elmetor.EGatewayHandlerCommon;

namespace Elmetor.TotalsPosting
{
    public static class CashManagementService
    {
        private static readonly List<object> sReceptacles = new List<object>();
        private static readonly List<object> sTransactions = new List<object>();
        private static readonly Dictionary<string, string> sDrawerTills = new Dictionary<string, string>();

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
            string kind = request != null ? request.GetType().Name : string.Empty;
            switch (kind)
            {
                case "CGwICMAssignTillToCashDrawerReq":
                    AssignTill(request);
                    return true;
                case "CGwICMGetReceptacleDetailReq":
                    ReadDetails(request, response);
                    return true;
                case "CGwCMGetReceptacleReq":
                    ReadList(request, response);
                    return true;
                case "CGwICMTransferReq":
                case "CGwICMTransactionReq":
                case "CGwICMWriteComboTransReq":
                    PostTransactions(request);
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Posts the cash a check took at a workstation drawer to the till session assigned to that drawer; false when no
        /// till is assigned to it.
        /// </summary>
        public static bool PostSale(long workstationId, int drawerNumber, decimal amount)
        {
            lock (sReceptacles)
            {
                // A sale that names no workstation or drawer goes to the first till assigned at this workstation.
                string guid = sDrawerTills.Where(d => (workstationId == 0 || d.Key.StartsWith(workstationId + "/")) && (drawerNumber == 0 || d.Key.EndsWith("/" + drawerNumber)))
                    .OrderBy(d => d.Key).Select(d => d.Value).FirstOrDefault();
                if (guid == null)
                {
                    return false;
                }
                sTransactions.Add(new SaleTransaction { mReceptacleGuid = guid, mAmount = amount });
                Report(guid);
                return true;
            }
        }

        /// <summary>The balance of a receptacle session: its start amount and the amounts posted to it.</summary>
        public static decimal Balance(string receptacleGuid)
        {
            lock (sReceptacles)
            {
                object detail = sReceptacles.FirstOrDefault(r => Guid(r) == receptacleGuid);
                decimal start = detail != null ? Convert.ToDecimal(Get(detail, "mStartAmount") ?? 0m) : 0m;
                return start + sTransactions.Where(t => (string)Get(t, "mReceptacleGuid") == receptacleGuid).Sum(t => Convert.ToDecimal(Get(t, "mAmount") ?? 0m));
            }
        }

        private static void AssignTill(object request)
        {
            object detail = Get(request, "mReceptacleDetail");
            object trans = Get(request, "mTransDetail");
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
                sReceptacles.RemoveAll(r => Guid(r) == guid);
                if (trans != null)
                {
                    Set(detail, "mWorkstationID", Get(trans, "mWorkstationID"));
                    Set(detail, "mAssignedWorkstationID", Get(trans, "mWorkstationID"));
                }
                sReceptacles.Add(detail);
                object starts = Get(request, "mStartAmountTransactions");
                if (starts is IEnumerable)
                {
                    sTransactions.AddRange(((IEnumerable)starts).Cast<object>().Where(t => t != null));
                }
                if (trans != null)
                {
                    sDrawerTills[Get(trans, "mWorkstationID") + "/" + Get(trans, "mDrawerNumber")] = guid;
                }
                Report(guid);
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
                foreach (string guid in sTransactions.Skip(before).Select(t => (string)Get(t, "mReceptacleGuid")).Distinct().ToList())
                {
                    if (sReceptacles.Any(r => Guid(r) == guid))
                    {
                        Report(guid);
                    }
                }
            }
        }

        private static void ReadDetails(object request, object response)
        {
            string guid = (string)Get(request, "mGuid");
            byte type = Convert.ToByte(Get(request, "mReceptacleType") ?? 0);
            long id = Convert.ToInt64(Get(request, "mReceptacleID") ?? 0L);
            List<object> found;
            lock (sReceptacles)
            {
                found = sReceptacles.Where(r => (string.IsNullOrEmpty(guid) || Guid(r) == guid)
                    && (type == 0 || Convert.ToByte(Get(r, "mReceptacleType") ?? 0) == type)
                    && (id == 0 || Convert.ToInt64(Get(r, "mReceptacleID") ?? 0L) == id)).ToList();
            }
            foreach (object r in found)
            {
                Set(r, "mBalance", Balance(Guid(r)));
            }
            SetList(response, "mReceptacleList", found);
            Set(response, "mReceptacleCount", found.Count);
        }

        private static void ReadList(object request, object response)
        {
            byte type = Convert.ToByte(Get(request, "mReceptacleType") ?? 0);
            List<object> found;
            lock (sReceptacles)
            {
                found = sReceptacles.Where(r => type == 0 || Convert.ToByte(Get(r, "mReceptacleType") ?? 0) == type).ToList();
            }
            foreach (object r in found)
            {
                Set(r, "mBalance", Balance(Guid(r)));
            }
            SetList(response, "mReceptacleDetailList", found);
            Set(response, "mCount", found.Count);
        }

        /// <summary>Writes the session's balance to the console.</summary>
        private static void Report(string guid)
        {
            object detail = sReceptacles.FirstOrDefault(r => Guid(r) == guid);
            string name = detail != null ? (string)Get(detail, "mReceptacleName") : null;
            Console.WriteLine("[cash management] " + (string.IsNullOrEmpty(name) ? guid : name) + " balance " + Balance(guid).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
        }

        private static string Guid(object detail)
        {
            string guid = (string)Get(detail, "mGuid");
            return string.IsNullOrEmpty(guid) ? (string)Get(detail, "mReceptacleGuid") : guid;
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
