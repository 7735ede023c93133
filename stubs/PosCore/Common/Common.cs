// Stand-in for the POS core common library: SIM file service messages, notifications, jobs, the KDS order mode state and small shared types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.PosCore.Common
{
    /// <summary>
    /// A message that can be written to and read from a stream: its public fields in declaration order
    /// (numbers little-endian, strings and byte arrays with their length first).
    /// </summary>
    public class SerializeableBase
    {
        public virtual void Serialize(Stream s)
        {
            long start = s.CanSeek ? s.Position : 0;
            BinaryWriter w = new BinaryWriter(s, Encoding.UTF8);
            foreach (FieldInfo f in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object v = f.GetValue(this);
                Type t = f.FieldType.IsEnum ? Enum.GetUnderlyingType(f.FieldType) : f.FieldType;
                if (t == typeof(int)) w.Write(Convert.ToInt32(v));
                else if (t == typeof(uint)) w.Write(Convert.ToUInt32(v));
                else if (t == typeof(long)) w.Write(Convert.ToInt64(v));
                else if (t == typeof(ulong)) w.Write(Convert.ToUInt64(v));
                else if (t == typeof(short)) w.Write(Convert.ToInt16(v));
                else if (t == typeof(ushort)) w.Write(Convert.ToUInt16(v));
                else if (t == typeof(byte)) w.Write(Convert.ToByte(v));
                else if (t == typeof(bool)) w.Write((bool)v);
                else if (t == typeof(decimal)) w.Write((decimal)v);
                else if (t == typeof(DateTime)) w.Write(((DateTime)v).ToBinary());
                else if (t == typeof(string)) w.Write((string)v ?? string.Empty);
                else if (t == typeof(byte[]))
                {
                    byte[] b = (byte[])v ?? new byte[0];
                    w.Write(b.Length);
                    w.Write(b);
                }
            }
            w.Flush();
            global::SimphonyUtilities.Tracking.Serialization.SerializationTracker.TrackSerialization(GetType(), s.CanSeek ? (int)(s.Position - start) : 0);
        }

        public virtual void Deserialize(Stream s)
        {
            long start = s.CanSeek ? s.Position : 0;
            BinaryReader r = new BinaryReader(s, Encoding.UTF8);
            foreach (FieldInfo f in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type t = f.FieldType.IsEnum ? Enum.GetUnderlyingType(f.FieldType) : f.FieldType;
                object v;
                if (t == typeof(int)) v = r.ReadInt32();
                else if (t == typeof(uint)) v = r.ReadUInt32();
                else if (t == typeof(long)) v = r.ReadInt64();
                else if (t == typeof(ulong)) v = r.ReadUInt64();
                else if (t == typeof(short)) v = r.ReadInt16();
                else if (t == typeof(ushort)) v = r.ReadUInt16();
                else if (t == typeof(byte)) v = r.ReadByte();
                else if (t == typeof(bool)) v = r.ReadBoolean();
                else if (t == typeof(decimal)) v = r.ReadDecimal();
                else if (t == typeof(DateTime)) v = DateTime.FromBinary(r.ReadInt64());
                else if (t == typeof(string)) v = r.ReadString();
                else if (t == typeof(byte[])) v = r.ReadBytes(r.ReadInt32());
                else continue;
                f.SetValue(this, f.FieldType.IsEnum ? Enum.ToObject(f.FieldType, v) : v);
            }
            global::SimphonyUtilities.Tracking.Serialization.SerializationTracker.TrackDeserialization(GetType(), s.CanSeek ? (int)(s.Position - start) : 0);
        }
    }

    /// <summary>
    /// The common part of every SIM file service response.
    /// </summary>
    public class CSimCommonRsp
    {
        public enum SIM_EG_RESULT
        {
            SIM_SUCCESS = 0,
            SIM_FAILURE = 1
        }

        public int mStatus = (int)SIM_EG_RESULT.SIM_FAILURE;
        public uint mResult;
        public int mErrorCode;
    }

    public class CSimRspBase : SerializeableBase
    {
        public CSimCommonRsp mCommonRsp = new CSimCommonRsp();
    }

    public enum FUNC_ID
    {
        CSIM_FUNC_FOPEN = 1,
        CSIM_FUNC_FCLOSE,
        CSIM_FUNC_FGETS,
        CSIM_FUNC_FREAD,
        CSIM_FUNC_FSEEK,
        CSIM_FUNC_FWRITE,
        CSIM_FUNC_FLOCK,
        CSIM_FUNC_FUNLOCK,
        CSIM_FUNC_FGETFILE,
        CSIM_FUNC_FPUTFILE,
        CSIM_FUNC_FEOF
    }

    public class CSimFOpenReq : SerializeableBase
    {
        public uint mFileId;
        public string mFileName;
        public uint mFileMode;
    }

    public class CSimFOpenRsp : CSimRspBase
    {
    }

    public class CSimFCloseReq : SerializeableBase
    {
        public uint mFileId;
    }

    public class CSimFCloseRsp : CSimRspBase
    {
    }

    public class CSimFEofReq : SerializeableBase
    {
        public uint mFileId;
    }

    public class CSimFEofRsp : CSimRspBase
    {
    }

    public class CSimFTellReq : SerializeableBase
    {
        public uint mFileId;
    }

    public class CSimFTellRsp : CSimRspBase
    {
    }

    public class CSimFGetsReq : SerializeableBase
    {
        public uint mFileId;
        public bool mbIsUnicode;
        public int mMaxBytesToRead;
    }

    public class CSimFGetsRsp : CSimRspBase
    {
        public byte[] mBuffer = new byte[0];
        public int mNumOfBytes;
    }

    public class CSimFReadReq : SerializeableBase
    {
        public uint mFileId;
        public int mMaxBytesToRead;
    }

    public class CSimFReadRsp : CSimRspBase
    {
        public byte[] mBuffer = new byte[0];
        public int mNumOfBytes;
    }

    public class CSimFSeekReq : SerializeableBase
    {
        public uint mFileId;
        public int mPosition;
    }

    public class CSimFSeekRsp : CSimRspBase
    {
    }

    public class CSimFWriteReq : SerializeableBase
    {
        public uint mFileId;
        public byte[] mBuffer;
        public int mNumOfBytes;
    }

    public class CSimFWriteRsp : CSimRspBase
    {
    }

    public class CSimFLockReq : SerializeableBase
    {
        public uint mFileId;
        public byte mbPreventRead;
        public byte mbPreventWrite;
        public byte mbNonBlocking;
    }

    public class CSimFLockRsp : CSimRspBase
    {
    }

    public class CSimFUnlockReq : SerializeableBase
    {
        public uint mFileId;
    }

    public class CSimFUnlockRsp : CSimRspBase
    {
    }

    public class CSimFGetFileReq : SerializeableBase
    {
        public string mFileName;
        public int mParam;
    }

    public class CSimFGetFileRsp : CSimRspBase
    {
        public byte[] mBuffer = new byte[0];
        public int mNumOfBytes;
    }

    public class CSimFPutFileReq : SerializeableBase
    {
        public string mFileName;
        public int mParam;
        public byte[] mBuffer;
        public int mNumOfBytes;
    }

    public class CSimFPutFileRsp : CSimRspBase
    {
    }

    public class CSimSysCmdReq : SerializeableBase
    {
        public string mCommand;
    }

    public class CSimSysCmdRsp : CSimRspBase
    {
    }

    public class CSimSysCmdPollReq : SerializeableBase
    {
        public uint mCommandID;
    }

    public class CSimSysCmdPollRsp : CSimRspBase
    {
    }

    /// <summary>
    /// A value a view binds to.
    /// </summary>
    public class BindableValue<T> : System.ComponentModel.INotifyPropertyChanged
    {
        private T mValue;

        public BindableValue(T value)
        {
            mValue = value;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public T Value
        {
            get { return mValue; }
            set
            {
                mValue = value;
                System.ComponentModel.PropertyChangedEventHandler h = PropertyChanged;
                if (h != null)
                {
                    h(this, new System.ComponentModel.PropertyChangedEventArgs("Value"));
                }
            }
        }
    }

    public enum DTOQuotingResultCode
    {
        Success,
        None,
        NO_ERROR = Success
    }

    public enum EventNotifyStatus
    {
        NoProcessing
    }

    /// <summary>
    /// A notification sent between workstations; its fields follow its name in the message.
    /// </summary>
    public class EventNotifyBase : SerializeableBase
    {
    }

    public interface IAppOfflineInfo
    {
        bool ReturnAfterRemoteFailure(bool canRollback, global::Elmetor.LES.EGateway.EMsgTypes msgType, PosCoreResult rc, SerializeableBase resp, out PosCoreResult newResult);
    }

    public interface IAppOfflineMgr
    {
        IAppOfflineInfo AppOfflineInfo { get; }
        bool GoOffline(PosCoreResult pcr);
        bool GoOnline();
    }

    /// <summary>
    /// What an extension application runs in.
    /// </summary>
    public interface IExecutionContext
    {
        string Name { get; }
    }

    /// <summary>
    /// Writes an extension application's log lines to the console.
    /// </summary>
    public class RemoteLogger
    {
        public void Log(string message)
        {
            Console.WriteLine("[ext] " + message);
        }
    }

    public static class PosEnums
    {
        public enum InterfaceTypes
        {
            PMS = 1
        }
    }

    public class Printer
    {
    }

    /// <summary>
    /// A printer a job goes to.
    /// </summary>
    public class PrinterInfo
    {
        public PrinterInfo(DbPrinter printer)
        {
            Printer = printer;
        }

        public DbPrinter Printer { get; set; }

        public string GetUrl()
        {
            return Printer != null ? Printer.ConnectionString : string.Empty;
        }
    }

    /// <summary>
    /// The base station of a mobile workstation: its application data is kept in MStation.dat in the current folder.
    /// </summary>
    public static class ElmetorMStation
    {
        private const string DataFile = "MStation.dat";

        public static bool GetBaseStatus(out int status)
        {
            status = File.Exists(DataFile) ? 1 : 0;
            return true;
        }

        public static bool ReadBaseAppData(int length, out int read, out byte[] data)
        {
            data = new byte[length];
            read = 0;
            if (!File.Exists(DataFile))
            {
                return false;
            }
            byte[] stored = File.ReadAllBytes(DataFile);
            read = Math.Min(length, stored.Length);
            Array.Copy(stored, data, read);
            return true;
        }

        public static bool WriteBaseAppData(byte[] data)
        {
            try
            {
                File.WriteAllBytes(DataFile, data ?? new byte[0]);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }

    public static class KdsHelper
    {
        /// <summary>
        /// The KDS drops the messages of the order; here that is written to the console.
        /// </summary>
        public static void ClearMessageLists(object kdsOrderId)
        {
            Console.WriteLine("[kds] clear messages of order " + kdsOrderId);
        }
    }

    /// <summary>
    /// The dynamic order mode state of a check: which items were ordered since the last order
    /// device print, and when the next print is due (on the fly, on next, on tender).
    /// </summary>
    public class KdsDomState
    {
        private readonly List<object> mPending = new List<object>();
        private bool mOnTheFly;
        private bool mOnNext;
        private bool mOnTender;
        private bool mOnNextPrinting;
        private object mSession;

        public void Initialize(object checkSession)
        {
            mSession = checkSession;
            Reset();
        }

        public void Reset()
        {
            mPending.Clear();
            mOnTheFly = false;
            mOnNext = false;
            mOnTender = false;
            mOnNextPrinting = false;
        }

        public void Update()
        {
            mOnTheFly = mPending.Count > 0;
        }

        public void Update(DbMenuItemDetail item)
        {
            Update(item, null);
        }

        public void Update(DbMenuItemDetail item, object parent)
        {
            if (item != null && !mPending.Contains(item))
            {
                mPending.Add(item);
            }
            mOnTheFly = true;
            mOnNext = true;
        }

        public void UpdateOnVoid(object item)
        {
            if (item != null)
            {
                mPending.Remove(item);
            }
            mOnTheFly = true;
            mOnNext = true;
        }

        public void ItemDone()
        {
            mOnTheFly = mPending.Count > 0;
        }

        public void FlushOrder()
        {
            mOnTheFly = mPending.Count > 0;
            mOnNext = mPending.Count > 0;
        }

        public void CancelRound(DataStoreClient dataStore)
        {
            mPending.Clear();
            mOnTheFly = true;
            mOnNext = false;
        }

        public bool DomOnFlyNeeded()
        {
            return mOnTheFly;
        }

        public List<object> DomOnFlyMask()
        {
            return new List<object>(mPending);
        }

        public void ResetDomOnTheFly()
        {
            mOnTheFly = false;
        }

        public bool DomOnNextNeeded(bool onTender)
        {
            return mOnNext && !mOnNextPrinting;
        }

        public void SetDomOnNextNeeded()
        {
            mOnNext = true;
        }

        /// <summary>
        /// The items waiting for the next order print; null when there are none.
        /// </summary>
        public List<object> DomOnNextMask()
        {
            return mPending.Count > 0 ? new List<object>(mPending) : null;
        }

        public void PreDomOnNextPrint(bool onTender)
        {
            mOnNextPrinting = true;
        }

        public void PostDomOnNextPrint()
        {
            mOnNextPrinting = false;
            mOnNext = false;
            mPending.Clear();
        }

        public bool DomOnTenderNeeded()
        {
            return mOnTender;
        }

        public void SetDomOnTenderNeeded()
        {
            mOnTender = true;
        }

        public List<object> DomOnTenderMask()
        {
            mOnTender = false;
            return new List<object>(mPending);
        }
    }

    /// <summary>
    /// A background job: its work is run by a timer every interval until stopped.
    /// </summary>
    public abstract class PostingJobBase
    {
        private System.Threading.Timer mTimer;
        private static bool sResourceError;

        protected void Start(TimeSpan interval)
        {
            mTimer = new System.Threading.Timer(_ =>
            {
                try
                {
                    DoWork();
                }
                catch (Exception ex)
                {
                    sResourceError = ex is IOException || ex is UnauthorizedAccessException;
                    CoreLogging.LogAlways(GetType().Name, ex);
                }
            }, null, interval, interval);
        }

        protected abstract void DoWork();

        protected static bool ResourceError
        {
            get { return sResourceError; }
        }

        public void StopJob()
        {
            if (mTimer != null)
            {
                mTimer.Dispose();
                mTimer = null;
            }
        }
    }

    /// <summary>
    /// Plays queued posting messages back to the posting interface; posting errors go to the error delegate.
    /// </summary>
    public class LazyPlaybackJob : PostingJobBase
    {
        private static LazyPlaybackJob sInstance = new LazyPlaybackJob();
        private PostingInterface mPosting;
        private Action<global::Elmetor.LES.EGateway.EMsgTypes, global::EGatewayDefs.EGatewayRC> mErrorDelegate;

        public static LazyPlaybackJob Instance
        {
            get { return sInstance; }
        }

        public static LazyPlaybackJob StartJob(PostingInterface posting, Action<global::Elmetor.LES.EGateway.EMsgTypes, global::EGatewayDefs.EGatewayRC> errorDelegate)
        {
            sInstance.StopJob();
            sInstance.mPosting = posting;
            sInstance.mErrorDelegate = errorDelegate;
            sInstance.Start(TimeSpan.FromSeconds(5));
            return sInstance;
        }

        public static bool GetPostingResourceError()
        {
            return ResourceError;
        }

        protected override void DoWork()
        {
            if (mPosting == null)
            {
                return;
            }
            mPosting.PlayQueuedMessages(mErrorDelegate);
        }
    }

    /// <summary>
    /// Copies the posting log to the backup location given (a folder path or file: URL).
    /// </summary>
    public class SaveMRequestsBakJob : PostingJobBase
    {
        private readonly string mBackupUrl;

        private SaveMRequestsBakJob(string backupUrl)
        {
            mBackupUrl = backupUrl;
        }

        public static SaveMRequestsBakJob StartJob(SimphonyUtilities.Settings.DatabaseSettings settings, string backupUrl)
        {
            SaveMRequestsBakJob job = new SaveMRequestsBakJob(backupUrl);
            job.Start(TimeSpan.FromMinutes(1));
            return job;
        }

        public static bool GetPostingResourceError()
        {
            return ResourceError;
        }

        protected override void DoWork()
        {
            if (string.IsNullOrEmpty(mBackupUrl) || !File.Exists(PostingInterface.PostingLogFile))
            {
                return;
            }
            string dir = mBackupUrl.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(mBackupUrl).LocalPath : mBackupUrl;
            if (!Directory.Exists(dir))
            {
                return;
            }
            File.Copy(PostingInterface.PostingLogFile, Path.Combine(dir, Path.GetFileName(PostingInterface.PostingLogFile)), true);
        }
    }

    /// <summary>
    /// The notification set of the workstations of this workstation's revenue center: a connection per workstation.
    /// </summary>
    public class RvcEventNotifyWsSet
    {
        protected readonly Dictionary<int, global::Elmetor.LES.EGateway.EGatewayClient.EGatewayClientWS> mClients = new Dictionary<int, global::Elmetor.LES.EGateway.EGatewayClient.EGatewayClientWS>();

        public void Init(int workstationId, DataStoreClient dataStore)
        {
            mClients[workstationId] = new global::Elmetor.LES.EGateway.EGatewayClient.EGatewayClientWS();
        }

        /// <summary>
        /// The connection to the workstation; null for a workstation not in the set.
        /// </summary>
        public global::Elmetor.LES.EGateway.EGatewayClient.EGatewayClientWS GetClient(int workstationId)
        {
            global::Elmetor.LES.EGateway.EGatewayClient.EGatewayClientWS client;
            return mClients.TryGetValue(workstationId, out client) ? client : null;
        }
    }

    /// <summary>
    /// Raises notifications to the workstations of the revenue center; here every event raised
    /// is handed to the local subscribers and written to the console.
    /// </summary>
    public class RvcEventNotify : RvcEventNotifyWsSet
    {
        public event Action<object> EventRaised;

        public void RaiseEvent(object notification)
        {
            Console.WriteLine("[notify] " + (notification != null ? notification.GetType().Name : "null"));
            Action<object> h = EventRaised;
            if (h != null)
            {
                h(notification);
            }
        }
    }

    public static class CashManagementHelper
    {
        /// <summary>
        /// The cash management class cash counts under (that of the revenue center's cash tender), 0 where none.
        /// </summary>
        public static int GetCashCmClassId(DataStoreClient dataStore, global::Elmetor.PosCore.Transaction.TransactionState state)
        {
            if (dataStore == null || state == null || state.RvcParm == null || state.RvcParm.ChargeTender == null)
            {
                return 0;
            }
            global::Elmetor.PosCore.DataStore.DbRecords.DbCmItem item = dataStore.ReadCmItemByNum(state.GetRvcIdSafe(), state.RvcParm.ChargeTender.CashTenderObjNum);
            return item == null ? 0 : (int)item.CmItemID;
        }

        public static PosCoreResult SendToCashManagementService(PostingInterface posting, global::Elmetor.LES.EGateway.EMsgTypes msgType, SerializeableBase req, SerializeableBase rsp, ref global::Elmetor.EGatewayHandlerCommon.CGwErrorCode returnCode)
        {
            return posting.SendToCashManagementService(msgType, req, rsp, null, ref returnCode);
        }
    }

    public static class CashManagementPosting
    {
        private static readonly Dictionary<string, long> sSessions = new Dictionary<string, long>();
        private static long sNextSession = 1;

        /// <summary>
        /// The till session of the employee at the workstation drawer: one per location, employee, workstation and drawer, numbered as first asked.
        /// </summary>
        public static long GetTillSessionID(long hierStrucId, long employeeId, long workstationId, int drawerNumber)
        {
            string key = hierStrucId + "/" + employeeId + "/" + workstationId + "/" + drawerNumber;
            lock (sSessions)
            {
                long id;
                if (!sSessions.TryGetValue(key, out id))
                {
                    id = sNextSession++;
                    sSessions[key] = id;
                }
                return id;
            }
        }
    }
}

namespace Elmetor.PosCore.Common
{
    /// <summary>
    /// The hold and fire state of a menu item.
    /// </summary>
    public enum HOLD_N_FIRE_STATUS
    {
        NOT_FIRED,
        HOLD,
        HOLD_AUTO_FIRE,
        FIRED
    }
}
