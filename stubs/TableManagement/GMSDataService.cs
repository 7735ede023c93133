// Stand-in for the guest management (reservations and wait list) data service: entries are kept by record guid in
// memory and in Output/Reservations.json and Output/WaitList.json, and listed back by revenue center and date.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elmetor.TableManagement.Common;
using Newtonsoft.Json;

namespace Elmetor.GMSDataService
{
    public enum GMSResultCode
    {
        Success = 0,
        ERROR_INVALID_ID = 1,
        ERROR_INVALID_CONFIRMATION = 2,
        ERROR_TABLE_NOT_AVAILABLE = 3,
        ERROR_DUPLICATE_ITEM = 4
    }

    public class GMSDataOperationsEntryResponse
    {
        public GMSResultCode GMSResultCode { get; set; }
        public TableRequestDO Entry { get; set; }
    }

    public class GMSDataOperationsQueryResponse
    {
        public GMSResultCode GMSResultCode { get; set; }
        public List<TableRequestDO> ResultSet { get; set; }
    }

    /// <summary>
    /// A request about one reservation or wait list entry.
    /// </summary>
    public class GMSTableRequest
    {
        public object WorkstationID { get; set; }
        public TableRequestDO TableRequestDO { get; set; }
    }

    public class GMSEntryResponse
    {
        public GMSDataOperationsEntryResponse DataOperationsEntryResponse { get; set; }
    }

    public class GMSCreateReservationRequest : GMSTableRequest
    {
        public bool AreOfflineReservationsAllowed { get; set; }
        public bool IsUnapproved { get; set; }
    }

    public class GMSUpdateReservationRequest : GMSTableRequest
    {
    }

    public class GMSMoveReservationRequest : GMSTableRequest
    {
        public bool AreOfflineReservationsAllowed { get; set; }
        public short Covers { get; set; }
        public int CurrentRevisionNumber { get; set; }
        public DateTime Date { get; set; }
        public int EmployeeID { get; set; }
        public bool IsUnapproved { get; set; }
        public string RequestGuid { get; set; }
    }

    public class GMSAbandonReservationRequest : GMSTableRequest
    {
    }

    public class GMSApproveReservationRequest : GMSTableRequest
    {
    }

    public class GMSCancelReservationRequest : GMSTableRequest
    {
    }

    public class GMSGreetReservationRequest : GMSTableRequest
    {
    }

    public class GMSNoShowReservationRequest : GMSTableRequest
    {
    }

    public class GMSCreateWaitlistRequest : GMSTableRequest
    {
    }

    public class GMSUpdateWaitlistRequest : GMSTableRequest
    {
    }

    public class GMSAbandonWaitlistRequest : GMSTableRequest
    {
    }

    public class GMSCancelWaitlistRequest : GMSTableRequest
    {
    }

    public class GMSGreetWaitlistRequest : GMSTableRequest
    {
    }

    public class GMSNoShowWaitlistRequest : GMSTableRequest
    {
    }

    public class GMSQueryReservationsRequest
    {
    }

    public class GMSQueryWaitlistRequest
    {
    }

    public class GMSCreateReservationResponse : GMSEntryResponse
    {
    }

    public class GMSUpdateReservationResponse : GMSEntryResponse
    {
    }

    public class GMSMoveReservationResponse : GMSEntryResponse
    {
    }

    public class GMSAbandonReservationResponse : GMSEntryResponse
    {
    }

    public class GMSApproveReservationResponse : GMSEntryResponse
    {
    }

    public class GMSCancelReservationResponse : GMSEntryResponse
    {
    }

    public class GMSGreetReservationResponse : GMSEntryResponse
    {
    }

    public class GMSNoShowReservationResponse : GMSEntryResponse
    {
    }

    public class GMSCreateWaitlistResponse : GMSEntryResponse
    {
    }

    public class GMSUpdateWaitlistResponse : GMSEntryResponse
    {
    }

    public class GMSAbandonWaitlistResponse : GMSEntryResponse
    {
    }

    public class GMSCancelWaitlistResponse : GMSEntryResponse
    {
    }

    public class GMSGreetWaitlistResponse : GMSEntryResponse
    {
    }

    public class GMSNoShowWaitlistResponse : GMSEntryResponse
    {
    }

    public class GMSQueryReservationsResponse
    {
        public GMSDataOperationsQueryResponse DataOperationsQueryResponse { get; set; }
    }

    public class GMSQueryWaitlistResponse
    {
        public GMSDataOperationsQueryResponse DataOperationsQueryResponse { get; set; }
    }

    public interface IGMSDataServiceClient
    {
        GMSCreateReservationResponse CreateReservation(GMSCreateReservationRequest request);
        GMSUpdateReservationResponse UpdateReservation(GMSUpdateReservationRequest request);
        GMSMoveReservationResponse MoveReservation(GMSMoveReservationRequest request);
        GMSAbandonReservationResponse AbandonReservation(GMSAbandonReservationRequest request);
        GMSApproveReservationResponse ApproveReservation(GMSApproveReservationRequest request);
        GMSCancelReservationResponse CancelReservation(GMSCancelReservationRequest request);
        GMSGreetReservationResponse GreetReservation(GMSGreetReservationRequest request);
        GMSNoShowReservationResponse NoShowReservation(GMSNoShowReservationRequest request);
        GMSCreateWaitlistResponse CreateWaitList(GMSCreateWaitlistRequest request);
        GMSUpdateWaitlistResponse UpdateWaitList(GMSUpdateWaitlistRequest request);
        GMSAbandonWaitlistResponse AbandonWaitList(GMSAbandonWaitlistRequest request);
        GMSCancelWaitlistResponse CancelWaitList(GMSCancelWaitlistRequest request);
        GMSGreetWaitlistResponse GreetWaitList(GMSGreetWaitlistRequest request);
        GMSNoShowWaitlistResponse NoShowWaitList(GMSNoShowWaitlistRequest request);
        GMSQueryWaitlistResponse RefreshWaitList(short reservationToWaitlistDelay, int rvcId);
        GMSQueryReservationsResponse RefreshReservationList(DateTime when, int rvcId);
        GMSQueryWaitlistResponse QueryWaitListByCheckGuid(string checkGuid, int rvcId);
    }

    /// <summary>
    /// Making a client: the workstation client keeps the entries; the dummy client (guest management off) answers nothing.
    /// </summary>
    public static class GMSDataServiceClientFactory
    {
        public static IGMSDataServiceClient CreateWorkstationClient(this IGMSDataServiceClient current, object databaseSettings,
            object dataStore, string postingUrl, object distributionClient)
        {
            return new GMSWorkstationClient();
        }

        public static IGMSDataServiceClient CreateDummyClient(this IGMSDataServiceClient current)
        {
            return new GMSDummyClient();
        }
    }

    internal class GMSDummyClient : IGMSDataServiceClient
    {
        // Made only when no revenue center has guest management on (OpsProcessor start-up; RVC 1 of the sample data has it on, so the
        // workstation client is used): nothing is kept and every answer is null, which callers take as no answer (Failure, empty lists).
        public GMSCreateReservationResponse CreateReservation(GMSCreateReservationRequest request) { return null; }
        public GMSUpdateReservationResponse UpdateReservation(GMSUpdateReservationRequest request) { return null; }
        public GMSMoveReservationResponse MoveReservation(GMSMoveReservationRequest request) { return null; }
        public GMSAbandonReservationResponse AbandonReservation(GMSAbandonReservationRequest request) { return null; }
        public GMSApproveReservationResponse ApproveReservation(GMSApproveReservationRequest request) { return null; }
        public GMSCancelReservationResponse CancelReservation(GMSCancelReservationRequest request) { return null; }
        public GMSGreetReservationResponse GreetReservation(GMSGreetReservationRequest request) { return null; }
        public GMSNoShowReservationResponse NoShowReservation(GMSNoShowReservationRequest request) { return null; }
        public GMSCreateWaitlistResponse CreateWaitList(GMSCreateWaitlistRequest request) { return null; }
        public GMSUpdateWaitlistResponse UpdateWaitList(GMSUpdateWaitlistRequest request) { return null; }
        public GMSAbandonWaitlistResponse AbandonWaitList(GMSAbandonWaitlistRequest request) { return null; }
        public GMSCancelWaitlistResponse CancelWaitList(GMSCancelWaitlistRequest request) { return null; }
        public GMSGreetWaitlistResponse GreetWaitList(GMSGreetWaitlistRequest request) { return null; }
        public GMSNoShowWaitlistResponse NoShowWaitList(GMSNoShowWaitlistRequest request) { return null; }
        public GMSQueryWaitlistResponse RefreshWaitList(short reservationToWaitlistDelay, int rvcId) { return null; }
        public GMSQueryReservationsResponse RefreshReservationList(DateTime when, int rvcId) { return null; }
        public GMSQueryWaitlistResponse QueryWaitListByCheckGuid(string checkGuid, int rvcId) { return null; }
    }

    internal class GMSWorkstationClient : IGMSDataServiceClient
    {
        private static readonly object sLock = new object();
        private static Dictionary<string, TableRequestDO> sReservations;
        private static Dictionary<string, TableRequestDO> sWaitList;
        private static int sNextId;

        private static string FileOf(string name)
        {
            string folder = Elmetor.TotalsPosting.CheckAndPostingService.OutputFolder;
            return Path.Combine(folder, name + ".json");
        }

        private static Dictionary<string, TableRequestDO> Load(string name)
        {
            Dictionary<string, TableRequestDO> entries = new Dictionary<string, TableRequestDO>(StringComparer.OrdinalIgnoreCase);
            string file = FileOf(name);
            if (File.Exists(file))
            {
                foreach (TableRequestDO entry in JsonConvert.DeserializeObject<List<TableRequestDO>>(File.ReadAllText(file)) ?? new List<TableRequestDO>())
                {
                    entries[entry.RecordGuidString] = entry;
                    sNextId = Math.Max(sNextId, entry.TblRequestDtlID);
                }
            }
            return entries;
        }

        private static Dictionary<string, TableRequestDO> Reservations
        {
            get { return sReservations ?? (sReservations = Load("Reservations")); }
        }

        private static Dictionary<string, TableRequestDO> WaitList
        {
            get { return sWaitList ?? (sWaitList = Load("WaitList")); }
        }

        private static void Save()
        {
            File.WriteAllText(FileOf("Reservations"), JsonConvert.SerializeObject(Reservations.Values.ToList(), Formatting.Indented));
            File.WriteAllText(FileOf("WaitList"), JsonConvert.SerializeObject(WaitList.Values.ToList(), Formatting.Indented));
        }

        private static T Entry<T>(GMSResultCode code, TableRequestDO entry) where T : GMSEntryResponse, new()
        {
            T response = new T();
            response.DataOperationsEntryResponse = new GMSDataOperationsEntryResponse { GMSResultCode = code, Entry = Copy(entry) };
            return response;
        }

        private static T Create<T>(Dictionary<string, TableRequestDO> entries, GMSTableRequest request) where T : GMSEntryResponse, new()
        {
            lock (sLock)
            {
                TableRequestDO entry = request.TableRequestDO;
                if (entry == null)
                {
                    return Entry<T>(GMSResultCode.ERROR_INVALID_ID, null);
                }
                if (entry.IsRecordGuidStringValid() && entries.ContainsKey(entry.RecordGuidString))
                {
                    return Entry<T>(GMSResultCode.ERROR_DUPLICATE_ITEM, entry);
                }
                if (!entry.IsRecordGuidStringValid())
                {
                    entry.RecordGuidString = Guid.NewGuid().ToString();
                }
                entry.TblRequestDtlID = ++sNextId;
                entry.RevisionNumber = 1;
                if (entry.CreationDate == DateTime.MinValue)
                {
                    entry.CreationDate = DateTime.Now;
                }
                entries[entry.RecordGuidString] = Copy(entry);
                Save();
                return Entry<T>(GMSResultCode.Success, entry);
            }
        }

        /// <summary>
        /// Applies a change to the kept entry with the request's record guid; remove takes it off the list.
        /// </summary>
        private static T Change<T>(Dictionary<string, TableRequestDO> entries, GMSTableRequest request, Action<TableRequestDO> change, bool remove)
            where T : GMSEntryResponse, new()
        {
            lock (sLock)
            {
                TableRequestDO given = request.TableRequestDO;
                TableRequestDO kept;
                if (given == null || given.RecordGuidString == null || !entries.TryGetValue(given.RecordGuidString, out kept))
                {
                    return Entry<T>(GMSResultCode.ERROR_INVALID_ID, given);
                }
                change(kept);
                kept.RevisionNumber++;
                if (remove)
                {
                    entries.Remove(kept.RecordGuidString);
                }
                Save();
                return Entry<T>(GMSResultCode.Success, kept);
            }
        }

        /// <summary>An entry as the service hands it over or keeps it: a copy, so what is kept changes only through the service.</summary>
        private static TableRequestDO Copy(TableRequestDO entry)
        {
            return entry == null ? null : JsonConvert.DeserializeObject<TableRequestDO>(JsonConvert.SerializeObject(entry));
        }

        private static void CopyFrom(TableRequestDO target, TableRequestDO source)
        {
            string guid = target.RecordGuidString;
            int id = target.TblRequestDtlID;
            int revision = target.RevisionNumber;
            JsonConvert.PopulateObject(JsonConvert.SerializeObject(source), target);
            target.RecordGuidString = guid;
            target.TblRequestDtlID = id;
            target.RevisionNumber = revision;
        }

        public GMSCreateReservationResponse CreateReservation(GMSCreateReservationRequest request)
        {
            if (request.TableRequestDO != null && request.IsUnapproved)
            {
                request.TableRequestDO.IsPendingApproval = true;
            }
            return Create<GMSCreateReservationResponse>(Reservations, request);
        }

        public GMSUpdateReservationResponse UpdateReservation(GMSUpdateReservationRequest request)
        {
            return Change<GMSUpdateReservationResponse>(Reservations, request, e => CopyFrom(e, request.TableRequestDO), false);
        }

        public GMSMoveReservationResponse MoveReservation(GMSMoveReservationRequest request)
        {
            lock (sLock)
            {
                TableRequestDO kept;
                if (request.RequestGuid == null || !Reservations.TryGetValue(request.RequestGuid, out kept))
                {
                    return Entry<GMSMoveReservationResponse>(GMSResultCode.ERROR_INVALID_ID, null);
                }
                if (request.CurrentRevisionNumber != 0 && request.CurrentRevisionNumber != kept.RevisionNumber)
                {
                    return Entry<GMSMoveReservationResponse>(GMSResultCode.ERROR_INVALID_ID, kept);
                }
                kept.ReservationDate = request.Date;
                kept.ReservationCovCnt = request.Covers;
                kept.IsPendingApproval = request.IsUnapproved;
                kept.RevisionNumber++;
                Save();
                return Entry<GMSMoveReservationResponse>(GMSResultCode.Success, kept);
            }
        }

        public GMSAbandonReservationResponse AbandonReservation(GMSAbandonReservationRequest request)
        {
            return Change<GMSAbandonReservationResponse>(Reservations, request, e => e.AbandonTime = (short)DateTime.Now.TimeOfDay.TotalMinutes, true);
        }

        public GMSApproveReservationResponse ApproveReservation(GMSApproveReservationRequest request)
        {
            return Change<GMSApproveReservationResponse>(Reservations, request, e =>
            {
                e.IsPendingApproval = false;
                e.ApprovedDate = DateTime.Now;
            }, false);
        }

        public GMSCancelReservationResponse CancelReservation(GMSCancelReservationRequest request)
        {
            return Change<GMSCancelReservationResponse>(Reservations, request, e => e.CancelDate = DateTime.Now, true);
        }

        public GMSGreetReservationResponse GreetReservation(GMSGreetReservationRequest request)
        {
            return Change<GMSGreetReservationResponse>(Reservations, request, e => e.GreetedDate = DateTime.Now, false);
        }

        public GMSNoShowReservationResponse NoShowReservation(GMSNoShowReservationRequest request)
        {
            return Change<GMSNoShowReservationResponse>(Reservations, request, e => e.NoShowDate = DateTime.Now, true);
        }

        public GMSCreateWaitlistResponse CreateWaitList(GMSCreateWaitlistRequest request)
        {
            return Create<GMSCreateWaitlistResponse>(WaitList, request);
        }

        public GMSUpdateWaitlistResponse UpdateWaitList(GMSUpdateWaitlistRequest request)
        {
            return Change<GMSUpdateWaitlistResponse>(WaitList, request, e => CopyFrom(e, request.TableRequestDO), false);
        }

        public GMSAbandonWaitlistResponse AbandonWaitList(GMSAbandonWaitlistRequest request)
        {
            return Change<GMSAbandonWaitlistResponse>(WaitList, request, e => e.AbandonTime = (short)DateTime.Now.TimeOfDay.TotalMinutes, true);
        }

        public GMSCancelWaitlistResponse CancelWaitList(GMSCancelWaitlistRequest request)
        {
            return Change<GMSCancelWaitlistResponse>(WaitList, request, e => e.CancelDate = DateTime.Now, true);
        }

        public GMSGreetWaitlistResponse GreetWaitList(GMSGreetWaitlistRequest request)
        {
            return Change<GMSGreetWaitlistResponse>(WaitList, request, e => e.GreetedDate = DateTime.Now, false);
        }

        public GMSNoShowWaitlistResponse NoShowWaitList(GMSNoShowWaitlistRequest request)
        {
            return Change<GMSNoShowWaitlistResponse>(WaitList, request, e => e.NoShowDate = DateTime.Now, true);
        }

        /// <summary>
        /// Keeps a table suggestion on the waiting party (wait list entry or reservation) of its record guid: the table
        /// suggested (0: none), whether the user picked it, its place in the order and the waits given. A party seated
        /// (linked to its check, or given its seated time) keeps its table.
        /// </summary>
        internal static void KeepTableSuggestion(global::Elmetor.PosCore.DataStore.DbRecords.CGwGmsTableSuggestDetailReq suggestion)
        {
            lock (sLock)
            {
                TableRequestDO kept;
                if (suggestion.RecordGuidString == null
                    || !(WaitList.TryGetValue(suggestion.RecordGuidString, out kept) || Reservations.TryGetValue(suggestion.RecordGuidString, out kept))
                    || kept.SeatedTime != 0 || !string.IsNullOrEmpty(kept.CheckGuidString))
                {
                    return;
                }
                kept.DiningTableID = (int)suggestion.DiningTableID;
                kept.LastSuggestedDiningTableID = kept.DiningTableID;
                kept.UserTblSuggest = suggestion.UserTblSuggest;
                kept.SuggestPosition = (short)suggestion.SuggestPosition;
                if (suggestion.EstimatedWait != null)
                {
                    kept.EstimatedWait = Convert.ToInt16(suggestion.EstimatedWait);
                }
                if (suggestion.WaitQuote != null)
                {
                    kept.WaitQuote = Convert.ToInt16(suggestion.WaitQuote);
                }
                Save();
            }
        }

        /// <summary>
        /// The wait list of the revenue center, with the reservations due within the delay (minutes) added.
        /// </summary>
        public GMSQueryWaitlistResponse RefreshWaitList(short reservationToWaitlistDelay, int rvcId)
        {
            lock (sLock)
            {
                DateTime until = DateTime.Now.AddMinutes(reservationToWaitlistDelay);
                List<TableRequestDO> list = WaitList.Values.Where(e => e.RevCtrID == rvcId)
                    .Concat(Reservations.Values.Where(e => e.RevCtrID == rvcId && !e.IsPendingApproval && e.ReservationDate <= until && e.GreetedDate == DateTime.MinValue))
                    .OrderBy(e => e.CreationDate)
                    .Select(Copy).ToList();
                return new GMSQueryWaitlistResponse { DataOperationsQueryResponse = new GMSDataOperationsQueryResponse { GMSResultCode = GMSResultCode.Success, ResultSet = list } };
            }
        }

        public GMSQueryReservationsResponse RefreshReservationList(DateTime when, int rvcId)
        {
            lock (sLock)
            {
                List<TableRequestDO> list = Reservations.Values.Where(e => e.RevCtrID == rvcId && e.ReservationDate.Date == when.Date)
                    .OrderBy(e => e.ReservationDate)
                    .Select(Copy).ToList();
                return new GMSQueryReservationsResponse { DataOperationsQueryResponse = new GMSDataOperationsQueryResponse { GMSResultCode = GMSResultCode.Success, ResultSet = list } };
            }
        }

        public GMSQueryWaitlistResponse QueryWaitListByCheckGuid(string checkGuid, int rvcId)
        {
            lock (sLock)
            {
                List<TableRequestDO> list = WaitList.Values.Where(e => e.RevCtrID == rvcId && string.Equals(e.CheckGuidString, checkGuid, StringComparison.OrdinalIgnoreCase)).Select(Copy).ToList();
                return new GMSQueryWaitlistResponse { DataOperationsQueryResponse = new GMSDataOperationsQueryResponse { GMSResultCode = GMSResultCode.Success, ResultSet = list } };
            }
        }
    }
}

namespace Elmetor.GroupEventHandler
{
    /// <summary>
    /// The group event (banquet) handler of the local posting service; it works on the given gateway database.
    /// </summary>
    public class GroupEventHandler
    {
        public bool IsLocal { get; private set; }
        public object DatabaseSettings { get; private set; }

        public GroupEventHandler(bool isLocal, object databaseSettings)
        {
            IsLocal = isLocal;
            DatabaseSettings = databaseSettings;
        }
    }

    /// <summary>
    /// Writes the group event data distributed to this workstation into the given database.
    /// </summary>
    public class GroupEventDistributionWriteDataAccess : Elmetor.PosCore.DataStore.DbRecords.IDistributionWriteDataAccess
    {
        public object DatabaseSettings { get; private set; }

        public GroupEventDistributionWriteDataAccess(object databaseSettings)
        {
            DatabaseSettings = databaseSettings;
        }
    }
}
