// Stand-in for the POS core check sharing library: the workstation's view of the open checks of its peers.
// No peer workstation is reached from here, so the checks known are the ones this workstation reports.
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

        private readonly Dictionary<string, GuestCheck> mOwnChecks = new Dictionary<string, GuestCheck>();
        private readonly List<CGwCheckSummary> mOtherChecks = new List<CGwCheckSummary>();
        private DataStoreClient mDataStore;
        private PostingInterface mPosting;
        private RvcEventNotifyWsSet mWsSet;
        private bool mRunning;

        public event PropertyChangedEventHandler PropertyChanged;

        public static P2PCheckInfoRepository Instance
        {
            get { return sInstance; }
        }

        public int MyWorkstationId { get; set; }

        /// <summary>
        /// The check summaries the peers sent.
        /// </summary>
        public List<CGwCheckSummary> AllChecks
        {
            get
            {
                lock (mOwnChecks)
                {
                    return new List<CGwCheckSummary>(mOtherChecks);
                }
            }
        }

        public List<CGwCheckSummary> Checks
        {
            get { return AllChecks; }
        }

        /// <summary>
        /// The checks of the peer workstations.
        /// </summary>
        public List<CGwCheckSummary> OtherCheckSummaries
        {
            get
            {
                lock (mOwnChecks)
                {
                    return new List<CGwCheckSummary>(mOtherChecks);
                }
            }
        }

        public RvcEventNotify Initialize(int workstationId, DataStoreClient dataStore, PostingInterface posting)
        {
            MyWorkstationId = workstationId;
            mDataStore = dataStore;
            mPosting = posting;
            mWsSet = new RvcEventNotifyWsSet();
            mWsSet.Init(workstationId, dataStore);
            mRunning = true;
            return mWsSet;
        }

        public void Stop()
        {
            mRunning = false;
        }

        /// <summary>
        /// The peer check summaries for the filter's list.
        /// </summary>
        public List<CGwCheckSummary> GetFilteredList(CheckListFilter filter)
        {
            return AllChecks;
        }

        /// <summary>
        /// Reports a check of this workstation to the repository: it is known to the peers from now on.
        /// </summary>
        public void UpdateP2PCheckInfoAllRvcs(GuestCheck check)
        {
            if (check == null)
            {
                return;
            }
            lock (mOwnChecks)
            {
                mOwnChecks[Convert.ToString(check.Guid)] = check;
            }
            RaisePropertyChanged("Checks");
        }

        /// <summary>
        /// Refreshes the open-check screen lookup data; false when the repository is not running.
        /// </summary>
        public bool UpdateP2POpenCheckSluData(out bool anySluExists)
        {
            lock (mOwnChecks)
            {
                anySluExists = mOwnChecks.Count + mOtherChecks.Count > 0;
            }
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
        /// Reads a check by the parameters: from the posted checks of this workstation.
        /// </summary>
        public PosCoreResult ReadCheck(IAppOfflineMgr offlineMgr, ReadPickupCheckParameters parameters, ReadCheckPermissions permissions, out CGwCheck check, ref long ownerWorkstationId)
        {
            check = parameters != null ? PostTotals.FindPostedCheck(Convert.ToString(parameters.CheckGuid)) : null;
            if (check == null)
            {
                return PosCoreResult.Failed;
            }
            ownerWorkstationId = MyWorkstationId;
            return PosCoreResult.Success;
        }

        /// <summary>
        /// Reads a check this workstation posted, by its guid.
        /// </summary>
        public PosCoreResult ReadOwnCheck(IAppOfflineMgr offlineMgr, CGwDruid guid, object workstationId, object revenueCenterId, bool forPickup, out CGwCheck check, ref long ownerWorkstationId)
        {
            check = guid != null ? PostTotals.FindPostedCheck(guid.ToGuid().ToString("D")) : null;
            if (check == null)
            {
                return PosCoreResult.Failed;
            }
            ownerWorkstationId = MyWorkstationId;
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
            AddToCSLog("Workstation " + MyWorkstationId + (mRunning ? " running" : " stopped") + ", own checks " + mOwnChecks.Count + ", peer checks " + mOtherChecks.Count);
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
