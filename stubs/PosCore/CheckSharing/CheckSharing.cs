// Stand-in for the POS core check sharing library: the workstation's view of the open checks of the system.
// No peer workstation is reached from here: the checks known are the ones posted to the local check and posting service.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Posting;
using Elmetor.LES.EGateway;
using Elmetor.TotalsPosting;

namespace Elmetor.PosCore.CheckSharing
{
    public class P2PCheckInfoRepository : INotifyPropertyChanged
    {
        private const string LogFile = "CheckSharing.log";
        private static readonly P2PCheckInfoRepository sInstance = new P2PCheckInfoRepository();

        private DataStoreClient mDataStore;
        private PostingInterface mPosting;
        private RvcEventNotify mWsSet;
        private bool mRunning;

        public event PropertyChangedEventHandler PropertyChanged;

        public static P2PCheckInfoRepository Instance
        {
            get { return sInstance; }
        }

        public int MyWorkstationId { get; set; }

        /// <summary>
        /// The summaries of the checks posted to the check and posting service that it still follows: the open checks and
        /// the delivery and take-out orders paid before they are done with.
        /// </summary>
        public List<CGwCheckSummary> AllChecks
        {
            get { return CheckAndPostingService.ReadAllCheckSummaries(); }
        }

        /// <summary>
        /// The summaries of the open checks posted to the check and posting service.
        /// </summary>
        public List<CGwCheckSummary> Checks
        {
            get { return CheckAndPostingService.ReadCheckSummaries(null); }
        }

        /// <summary>
        /// The checks of AllChecks owned by other workstations.
        /// </summary>
        public List<CGwCheckSummary> OtherCheckSummaries
        {
            get { return AllChecks.Where(c => c.mChkOwnerWsDbId != 0 && c.mChkOwnerWsDbId != MyWorkstationId).ToList(); }
        }

        public RvcEventNotify Initialize(int workstationId, DataStoreClient dataStore, PostingInterface posting)
        {
            MyWorkstationId = workstationId;
            mDataStore = dataStore;
            mPosting = posting;
            mWsSet = new RvcEventNotify();
            mWsSet.Init(workstationId, dataStore);
            mRunning = true;
            return mWsSet;
        }

        public void Stop()
        {
            mRunning = false;
        }

        /// <summary>
        /// The summaries of the open checks that pass the filter.
        /// </summary>
        public List<CGwCheckSummary> GetFilteredList(CheckListFilter filter)
        {
            return CheckAndPostingService.ReadCheckSummaries(filter);
        }

        /// <summary>
        /// A check of this workstation changed: it is posted already, so the lists are told to read again.
        /// </summary>
        public void UpdateP2PCheckInfoAllRvcs(GuestCheck check)
        {
            if (check == null)
            {
                return;
            }
            RaisePropertyChanged("Checks");
        }

        /// <summary>
        /// Refreshes the open-check screen lookup data; false when the repository is not running.
        /// </summary>
        public bool UpdateP2POpenCheckSluData(out bool anySluExists)
        {
            anySluExists = Checks.Count > 0;
            return mRunning;
        }

        /// <summary>
        /// Tells whether the owner of a check is offline or another service: only this workstation is known here.
        /// </summary>
        public void SetCheckSummaryData(int ownerWorkstationId, ref bool ownerOffline, ref bool isOtherService)
        {
            ownerOffline = ownerWorkstationId != MyWorkstationId;
            isOtherService = false;
        }

        /// <summary>
        /// Reads a posted check by the parameters: by its guid, else the open check of that number, else the open
        /// check at that table (of the revenue center given).
        /// </summary>
        public PosCoreResult ReadCheck(IAppOfflineMgr offlineMgr, ReadPickupCheckParameters parameters, ReadCheckPermissions permissions, out CGwCheck check, ref long ownerWorkstationId)
        {
            check = null;
            if (parameters != null)
            {
                int rvc = parameters.RvcDbId;
                int table = parameters.TableDbId;
                if (!string.IsNullOrEmpty(parameters.CheckGuid))
                {
                    check = PostTotals.FindPostedCheck(parameters.CheckGuid);
                }
                else if (parameters.CheckNumber != 0)
                {
                    check = CheckAndPostingService.ReadCheckByNumber(rvc, parameters.CheckNumber);
                }
                else if (table != 0)
                {
                    check = CheckAndPostingService.ReadChecksByTable(rvc, table).FirstOrDefault();
                }
            }
            if (check == null)
            {
                return PosCoreResult.Failed;
            }
            // The check comes as the service sends it: a copy, so what the reader changes on it leaves the posted check as it was.
            check = Newtonsoft.Json.JsonConvert.DeserializeObject<CGwCheck>(Newtonsoft.Json.JsonConvert.SerializeObject(check));
            ownerWorkstationId = check.total.LastWorkstationID != 0 ? check.total.LastWorkstationID : MyWorkstationId;
            return PosCoreResult.Success;
        }

        /// <summary>
        /// Reads a check this workstation posted, by its guid.
        /// </summary>
        public PosCoreResult ReadOwnCheck(IAppOfflineMgr offlineMgr, CGwDruid guid, object workstationId, object revenueCenterId, bool forPickup, out CGwCheck check, ref long ownerWorkstationId)
        {
            check = guid != null ? CheckAndPostingService.ReadCheck(guid) : null;
            if (check == null)
            {
                return PosCoreResult.Failed;
            }
            ownerWorkstationId = check.total.LastWorkstationID != 0 ? check.total.LastWorkstationID : MyWorkstationId;
            return PosCoreResult.Success;
        }

        /// <summary>
        /// Reads a posted check by its guid without taking ownership of it.
        /// </summary>
        public PosCoreResult ReadCheckOnly(IAppOfflineMgr offlineMgr, CGwDruid guid, object workstationId, object revenueCenterId, bool forTransfer, out CGwCheck check)
        {
            long owner = 0;
            return ReadOwnCheck(offlineMgr, guid, workstationId, revenueCenterId, forTransfer, out check, ref owner);
        }

        public void DumpState()
        {
            List<CGwCheckSummary> all = Checks;
            AddToCSLog("Workstation " + MyWorkstationId + (mRunning ? " running" : " stopped") + ", open checks " + all.Count + ", of other workstations " + all.Count(c => c.mChkOwnerWsDbId != 0 && c.mChkOwnerWsDbId != MyWorkstationId));
        }

        public static void AddToCSLog(string message)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " " + message;
            try
            {
                File.AppendAllText(LogFile, line + global::System.Environment.NewLine);
            }
            catch (IOException)
            {
                Console.WriteLine("[check sharing] " + message);
            }
        }

        public static void LogCheckSharingMsg(Func<string> message)
        {
            AddToCSLog(message != null ? message() : string.Empty);
        }

        private void RaisePropertyChanged(string name)
        {
            PropertyChangedEventHandler h = PropertyChanged;
            if (h != null)
            {
                h(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
