// Stand-in for the POS core common classes: alerts, device input data, helpers and small shared types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.PosCore.Common.Classes
{
    public enum AlertCommsState
    {
        NotSent,
        Sending,
        Received
    }

    public enum AlertSeverity
    {
        Information,
        Warning,
        Error
    }

    public enum AlertState
    {
        Unacknowledged,
        Acknowledged,
        Resolved,
        Complete
    }

    /// <summary>
    /// The kinds of alert. An order device print failure is the order device alert: Ops makes it under one name
    /// and lists the failed checks under the other.
    /// </summary>
    public enum AlertType
    {
        OrderDevice,
        OrderDevicePrintFailed = OrderDevice
    }

    public interface IAlertItemData
    {
        AlertState AlertState { get; set; }
        Guid? ParentIdent { get; }
    }

    /// <summary>
    /// A failed order device print item of an alert.
    /// </summary>
    public class FailedOrderDevicePrintItems : IAlertItemData
    {
        public Guid Ident { get; set; }
        public Guid? ParentIdent { get; set; }
        public string OrderDeviceName { get; set; }
        public int SalesCount { get; set; }
        public string ItemName { get; set; }
        public bool IsVoid { get; set; }
        public int DetailLink { get; set; }
        public AlertState AlertState { get; set; }
    }

    /// <summary>
    /// An alert raised at a workstation. Alerts are kept in Alerts.xml (AlertsTraining.xml in training) in the current folder.
    /// </summary>
    public class AlertData
    {
        public Guid? Ident { get; set; }
        public AlertType AlertType { get; set; }
        public AlertSeverity AlertSeverity { get; set; }
        public AlertState AlertState { get; set; }
        public AlertCommsState AlertCommsState { get; set; }
        public DateTime AlertCommsTime { get; set; }
        public DateTime AlertTime { get; set; }
        public int SourceWorkstation { get; set; }
        public int SourceRVC { get; set; }
        public long SourceEmpID { get; set; }
        public long IdentNum { get; set; }
        public string IdentStr { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public List<FailedOrderDevicePrintItems> Data { get; set; }

        public object Clone()
        {
            AlertData copy = (AlertData)MemberwiseClone();
            copy.Data = Data != null ? Data.Select(d => (FailedOrderDevicePrintItems)d).ToList() : null;
            return copy;
        }

        /// <summary>
        /// Takes the state of the same alert from elsewhere: its items' states and its own, where acknowledged there.
        /// True when a state changed.
        /// </summary>
        public bool Merge(AlertData other)
        {
            if (other == null || other.Ident != Ident)
            {
                return false;
            }
            bool changed = false;
            if (Data != null && other.Data != null)
            {
                foreach (FailedOrderDevicePrintItems item in Data)
                {
                    FailedOrderDevicePrintItems o = other.Data.FirstOrDefault(x => x.Ident == item.Ident);
                    if (o != null && o.AlertState != AlertState.Unacknowledged && item.AlertState != o.AlertState)
                    {
                        item.AlertState = o.AlertState;
                        changed = true;
                    }
                }
            }
            if (other.AlertState != AlertState.Unacknowledged && AlertState != other.AlertState)
            {
                AlertState = other.AlertState;
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Acknowledges the alerts whose items are all acknowledged; returns how many changed.
        /// </summary>
        public static int AutoAcknowledgeAlerts(List<AlertData> alerts)
        {
            int changed = 0;
            foreach (AlertData a in alerts ?? new List<AlertData>())
            {
                if (a.AlertState == AlertState.Unacknowledged && a.Data != null && a.Data.All(d => d.AlertState != AlertState.Unacknowledged))
                {
                    a.AlertState = AlertState.Acknowledged;
                    changed++;
                }
            }
            return changed;
        }

        /// <summary>The alerts already in the alert log (or read back from the alerts file), by ident.</summary>
        private static readonly HashSet<Guid?> sLoggedAlerts = new HashSet<Guid?>();

        /// <summary>
        /// Keeps the alerts in the alerts file; each alert not seen before (raised since the last save) is first
        /// written to the alert log.
        /// </summary>
        public static bool SaveAlerts(List<AlertData> alerts, bool training)
        {
            foreach (AlertData a in alerts ?? new List<AlertData>())
            {
                lock (sLoggedAlerts)
                {
                    if (!sLoggedAlerts.Add(a.Ident))
                    {
                        continue;
                    }
                }
                global::SimphonyUtilities.Tracking.Alerting.AlertLog.LogAlert(string.Format(CultureInfo.InvariantCulture,
                    "{0:yyyy-MM-dd HH:mm:ss} {1} {2} {3} workstation {4} revenue center {5} check {6} {7} {8}",
                    a.AlertTime, a.AlertType, a.AlertSeverity, a.AlertState, a.SourceWorkstation, a.SourceRVC, a.IdentNum, a.Name, a.Text).TrimEnd());
            }
            try
            {
                File.WriteAllText(FileName(training), Serializer.ObjectToXml(alerts ?? new List<AlertData>()));
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public static List<AlertData> ReadAlerts(bool training)
        {
            string file = FileName(training);
            if (!File.Exists(file))
            {
                return new List<AlertData>();
            }
            List<AlertData> read = Serializer.XmlToObject(File.ReadAllText(file), typeof(List<AlertData>)) as List<AlertData> ?? new List<AlertData>();
            lock (sLoggedAlerts)
            {
                sLoggedAlerts.UnionWith(read.Select(a => a.Ident));
            }
            return read;
        }

        private static string FileName(bool training)
        {
            return training ? "AlertsTraining.xml" : "Alerts.xml";
        }
    }

    public class AlertsRequest
    {
        public long EmployeeID { get; set; }
        public List<Guid?> Identifiers { get; set; }
    }

    public enum OrderDeviceAlertStatus
    {
        Ok,
        Failed
    }

    /// <summary>
    /// The state of an order device job: what was sent, to which device and whether it failed.
    /// </summary>
    public class OrderDeviceStatus
    {
        public Guid? Ident { get; set; }
        public OrderDeviceAlertStatus Status { get; set; }
        public global::Elmetor.PosCore.Printing.PrintDefinitions PrinterDefs { get; set; }
        public DbOrderDevice RedirectDevice { get; set; }
        public object Items { get; set; }
    }

    /// <summary>
    /// A message to another workstation's application.
    /// </summary>
    public class NetworkMessage
    {
        public object Address { get; set; }
        public string Application { get; set; }
        public string Command { get; set; }
        public object Source { get; set; }
        public string DataAsUnicode { get; set; }
    }

    public class NetworkResponse
    {
        public bool IsSuccess { get; set; }
        public string DataAsUnicode { get; set; }
    }

    /// <summary>
    /// Sends messages to other workstations' applications. No other workstation is reached from here:
    /// each message is written to the console; the alerting service (stubs/TotalsPosting) answers its
    /// own, any other is answered as not delivered.
    /// </summary>
    public class Networking
    {
        private readonly NetworkAddressGenerator mAddressGenerator = new NetworkAddressGenerator();

        public NetworkAddressGenerator AddressGenerator
        {
            get { return mAddressGenerator; }
        }

        public NetworkResponse Send(NetworkMessage message)
        {
            Console.WriteLine("[network] " + message.Application + " " + message.Command + " to " + message.Address);
            return global::Elmetor.TotalsPosting.AlertingService.Answer(message) ?? new NetworkResponse { IsSuccess = false };
        }
    }

    /// <summary>
    /// The addresses of the services messages go to.
    /// </summary>
    public class NetworkAddressGenerator
    {
        /// <summary>
        /// The check and posting service: this workstation here.
        /// </summary>
        public string FromCheckandPosting()
        {
            return "localhost";
        }
    }

    /// <summary>
    /// Reads and writes objects as XML.
    /// </summary>
    public static class Serializer
    {
        public static string ObjectToXml(this object obj)
        {
            if (obj == null)
            {
                return null;
            }
            try
            {
                XmlSerializer xs = new XmlSerializer(obj.GetType());
                using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture))
                {
                    xs.Serialize(sw, obj);
                    string xml = sw.ToString();
                    global::SimphonyUtilities.Tracking.Serialization.SerializationTracker.TrackSerialization(obj.GetType(), Encoding.Unicode.GetByteCount(xml));
                    return xml;
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>
        /// The name of the XML's root element (the type it holds); null when it is not XML.
        /// </summary>
        public static string GetTypeInformation(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            try
            {
                return System.Xml.Linq.XDocument.Parse(xml).Root.Name.LocalName;
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }

        /// <summary>
        /// The object in the XML, of the type its root element names (a type of a loaded assembly); null when
        /// the XML is empty or names no such type.
        /// </summary>
        public static object XmlToObject(this string xml)
        {
            string name = GetTypeInformation(xml);
            if (name == null)
            {
                return null;
            }
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                Type type = types.FirstOrDefault(t => t.Name == name && !t.IsAbstract && !t.IsGenericTypeDefinition);
                if (type != null)
                {
                    return XmlToObject(xml, type);
                }
            }
            return null;
        }

        /// <summary>
        /// The object of the given type in the XML (or of a type derived from it that the root element
        /// names); null when the XML is empty or not of that type.
        /// </summary>
        public static object XmlToObject(this string xml, Type type)
        {
            if (string.IsNullOrEmpty(xml) || type == null)
            {
                return null;
            }
            string name = GetTypeInformation(xml);
            if (name != null && name != type.Name)
            {
                Type derived = type.Assembly.GetTypes().FirstOrDefault(t => t.Name == name && type.IsAssignableFrom(t) && !t.IsAbstract);
                if (derived != null)
                {
                    type = derived;
                }
            }
            try
            {
                XmlSerializer xs = new XmlSerializer(type);
                using (StringReader sr = new StringReader(xml))
                {
                    object read = xs.Deserialize(sr);
                    global::SimphonyUtilities.Tracking.Serialization.SerializationTracker.TrackDeserialization(type, Encoding.Unicode.GetByteCount(xml));
                    return read;
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
            catch (NotSupportedException)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Small helpers of the common framework.
    /// </summary>
    public static class CF
    {
        public static decimal Ceiling(decimal value)
        {
            return Math.Ceiling(value);
        }

        public static IEnumerable GetEnumValues(Type enumType)
        {
            return Enum.GetValues(enumType);
        }

        public static string ReadAllFileText(string path)
        {
            return File.ReadAllText(path);
        }

        public static void WriteAllText(string path, string text)
        {
            File.WriteAllText(path, text);
        }

        public static bool TryParse(string s, out decimal value)
        {
            return decimal.TryParse(s, NumberStyles.Number, CultureInfo.CurrentCulture, out value);
        }

        public static bool TryParse(string s, out int value)
        {
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.CurrentCulture, out value);
        }

        public static bool TryParse(string s, out long value)
        {
            return long.TryParse(s, NumberStyles.Integer, CultureInfo.CurrentCulture, out value);
        }
    }

    public enum ConsumerPayType
    {
        PremTender,
        RoomCharge,
        Demo
    }

    /// <summary>
    /// Bytes of sensitive data (card numbers), kept as bytes rather than a string.
    /// </summary>
    public class SafeByteArray : IEnumerable<byte>
    {
        private readonly byte[] mData;

        public SafeByteArray(string text)
        {
            mData = Encoding.ASCII.GetBytes(text ?? string.Empty);
        }

        public SafeByteArray(byte[] data)
        {
            mData = data != null ? (byte[])data.Clone() : new byte[0];
        }

        public int Length
        {
            get { return mData.Length; }
        }

        /// <summary>A read past the end gives 0: the card parsers read the next byte before they test the length.</summary>
        public byte this[int index]
        {
            get { return index < mData.Length ? mData[index] : (byte)0; }
            set { mData[index] = value; }
        }

        public static bool Compare(SafeByteArray a, SafeByteArray b)
        {
            if (a == null || b == null)
            {
                return a == null && b == null;
            }
            return a.mData.SequenceEqual(b.mData);
        }

        public IEnumerator<byte> GetEnumerator()
        {
            return ((IEnumerable<byte>)mData).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return mData.GetEnumerator();
        }

        public override string ToString()
        {
            return Encoding.ASCII.GetString(mData);
        }
    }

    /// <summary>
    /// A swipe of the magnetic stripe reader: the data of each track and whether it was read.
    /// </summary>
    public class MagStripeReaderData
    {
        public SafeByteArray Track1Data { get; set; }
        public SafeByteArray Track2Data { get; set; }
        public SafeByteArray Track3Data { get; set; }
        public bool Track1Valid { get; set; }
        public bool Track2Valid { get; set; }
        public bool Track3Valid { get; set; }

        /// <summary>
        /// Track 2 with the account number masked but for its last four digits.
        /// </summary>
        public SafeByteArray TRK2MaskedData
        {
            get
            {
                if (Track2Data == null)
                {
                    return new SafeByteArray(string.Empty);
                }
                string t2 = Track2Data.ToString();
                int sep = t2.IndexOf('=');
                string account = sep >= 0 ? t2.Substring(0, sep) : t2;
                string masked = account.Length > 4 ? new string('*', account.Length - 4) + account.Substring(account.Length - 4) : account;
                return new SafeByteArray(masked + (sep >= 0 ? t2.Substring(sep) : string.Empty));
            }
        }

        /// <summary>
        /// Test swipe from text: the tracks separated by '|' (track 1|track 2|track 3); an empty track is not valid.
        /// </summary>
        public static MagStripeReaderData FromTestString(string text)
        {
            string[] tracks = (text ?? string.Empty).Split('|');
            MagStripeReaderData d = new MagStripeReaderData();
            d.Track1Data = new SafeByteArray(tracks.Length > 0 ? tracks[0] : string.Empty);
            d.Track2Data = new SafeByteArray(tracks.Length > 1 ? tracks[1] : string.Empty);
            d.Track3Data = new SafeByteArray(tracks.Length > 2 ? tracks[2] : string.Empty);
            d.Track1Valid = d.Track1Data.Length > 0;
            d.Track2Valid = d.Track2Data.Length > 0;
            d.Track3Valid = d.Track3Data.Length > 0;
            return d;
        }
    }

    /// <summary>
    /// A swipe the reader could not read.
    /// </summary>
    public class MagStripeReaderError
    {
        public bool FailedSwipe { get; set; }

        public bool IsFailedSwipe()
        {
            return FailedSwipe;
        }
    }

    public static class MagCardUtils
    {
        /// <summary>
        /// Whether track 2 holds an employee card: 'E' then the employee's card number, which is returned.
        /// </summary>
        public static bool IsElmetorEmplCard(SafeByteArray track2, out string cardNumber)
        {
            cardNumber = null;
            if (track2 == null || track2.Length < 2)
            {
                return false;
            }
            string t = track2.ToString().Trim(';', '?');
            if (t.Length < 2 || char.ToUpperInvariant(t[0]) != 'E')
            {
                return false;
            }
            int sep = t.IndexOf('=');
            cardNumber = sep > 1 ? t.Substring(1, sep - 1) : t.Substring(1);
            return cardNumber.All(char.IsDigit);
        }
    }

    public static class CreditCardConverterUtils
    {
        /// <summary>
        /// Track 2 without its start and end sentinels.
        /// </summary>
        public static byte[] ExtractTrack2RawData(SafeByteArray track2)
        {
            return ExtractTrack2RawData(track2 != null ? track2.ToString() : null);
        }

        public static byte[] ExtractTrack2RawData(string track2)
        {
            return Encoding.ASCII.GetBytes((track2 ?? string.Empty).Trim().TrimStart(';').TrimEnd('?'));
        }
    }

    /// <summary>
    /// A scan of the barcode scanner, or a barcode keyed in.
    /// </summary>
    public class ScannerReaderData
    {
        public byte[] Barcode
        {
            get { return Encoding.ASCII.GetBytes(BarcodeString ?? string.Empty); }
        }

        public string BarcodeString { get; set; }
        public bool ManuallyEntered { get; set; }
    }

    public class Glyph
    {
    }

    /// <summary>
    /// A request that accepts data from a device (a card swipe, a scan).
    /// </summary>
    public interface IAcceptsData
    {
        void SetData(object data);
        bool Validate();
    }

    /// <summary>
    /// A voucher printed for a stored value card.
    /// </summary>
    public interface IVoucherData
    {
        string MaskedCardNumber { get; }
        short ExpDate { get; }
        bool ManualEntry { get; }
        bool ManualAuth { get; }
    }

    /// <summary>
    /// Base of view models: raises PropertyChanged.
    /// </summary>
    public class NotificationHelper : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler h = PropertyChanged;
            if (h != null)
            {
                h(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// A list of numbers and ranges, "1-5,7,9-10".
    /// </summary>
    public class NumberRangeList
    {
        private readonly List<KeyValuePair<int, int>> mRanges = new List<KeyValuePair<int, int>>();

        public NumberRangeList(string ranges)
        {
            foreach (string part in (ranges ?? string.Empty).Split(',').Select(p => p.Trim()).Where(p => p.Length > 0))
            {
                string[] ends = part.Split('-');
                int low;
                int high;
                if (ends.Length == 1 && int.TryParse(ends[0], out low))
                {
                    mRanges.Add(new KeyValuePair<int, int>(low, low));
                }
                else if (ends.Length == 2 && int.TryParse(ends[0], out low) && int.TryParse(ends[1], out high))
                {
                    mRanges.Add(new KeyValuePair<int, int>(Math.Min(low, high), Math.Max(low, high)));
                }
            }
        }

        public bool Contains(int number)
        {
            return mRanges.Any(r => number >= r.Key && number <= r.Value);
        }
    }

    public static class OnScreenKybdHelper
    {
        public static bool Is64Bit()
        {
            return global::System.Environment.Is64BitOperatingSystem;
        }

        public static bool IsWindows8OrNewer()
        {
            OperatingSystem os = global::System.Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT && os.Version >= new global::System.Version(6, 2);
        }

        /// <summary>
        /// The path of the system's on-screen keyboard program, when it is there.
        /// </summary>
        public static void LookUpSysKbdOnWin8OrNewer(string programName, ref string path)
        {
            foreach (global::System.Environment.SpecialFolder folder in new[] { global::System.Environment.SpecialFolder.System, global::System.Environment.SpecialFolder.CommonProgramFiles, global::System.Environment.SpecialFolder.ProgramFiles })
            {
                string dir = global::System.Environment.GetFolderPath(folder);
                if (string.IsNullOrEmpty(dir))
                {
                    continue;
                }
                string candidate = Path.Combine(dir, programName);
                if (File.Exists(candidate))
                {
                    path = candidate;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// The workstation's legacy cash management: tills, their starting balances and sessions, kept here per workstation and drawer.
    /// </summary>
    public class OpsCashManagement
    {
        private readonly Dictionary<int, string> mStartingBalances = new Dictionary<int, string>();
        private readonly Dictionary<string, int> mTillByDrawer = new Dictionary<string, int>();
        private readonly List<string> mSessions = new List<string>();
        private string mSessionUser;
        private int mNextTill = 1;

        public Exception LastError { get; private set; }

        public CMResult StartCMSession(string user, bool training)
        {
            mSessionUser = user;
            LastError = null;
            return CMResult.Success;
        }

        public CMResult EndCMSession()
        {
            mSessionUser = null;
            return CMResult.Success;
        }

        public CMResult TillQuickStart(int workstationId, int drawer, int employeeId, out int till, out string tillName)
        {
            string key = workstationId + "/" + drawer;
            if (!mTillByDrawer.TryGetValue(key, out till))
            {
                till = mNextTill++;
                mTillByDrawer[key] = till;
            }
            tillName = employeeId + "-" + drawer;
            return CMResult.Success;
        }

        public CMResult SaveTillSession(int till, long hierStrucId, long employeeId, int workstationId, int drawer)
        {
            mSessions.Add(till + "/" + hierStrucId + "/" + employeeId + "/" + workstationId + "/" + drawer);
            return CMResult.Success;
        }

        public CMResult EndTillSession(int till, long employeeId, int workstationId, int drawer)
        {
            mSessions.RemoveAll(s => s.StartsWith(till + "/", StringComparison.Ordinal));
            return CMResult.Success;
        }

        public CMResult CloseWorkstationDrawerTill(int workstationId, int drawer)
        {
            mTillByDrawer.Remove(workstationId + "/" + drawer);
            return CMResult.Success;
        }

        public CMResult GetTillStartingBalance(int till, out string balance)
        {
            if (!mStartingBalances.TryGetValue(till, out balance))
            {
                balance = "0";
            }
            return CMResult.Success;
        }

        public CMResult SetTillStartingBalance(int till, string balance)
        {
            mStartingBalances[till] = balance;
            Console.WriteLine("[cash management] till " + till + " starting balance " + balance);
            return CMResult.Success;
        }

        /// <summary>
        /// The tills assigned at the workstation: a row per drawer with the workstation, the drawer and its till.
        /// </summary>
        public CMResult GetWorkstationStatus(int workstationId, out DataTable status)
        {
            status = new DataTable("WorkstationStatus");
            status.Columns.Add("workstation_seq", typeof(int));
            status.Columns.Add("drawer_id", typeof(int));
            status.Columns.Add("receptacle_seq", typeof(int));
            foreach (KeyValuePair<string, int> t in mTillByDrawer.Where(t => t.Key.StartsWith(workstationId + "/", StringComparison.Ordinal)))
            {
                status.Rows.Add(workstationId, int.Parse(t.Key.Substring(t.Key.IndexOf('/') + 1), CultureInfo.InvariantCulture), t.Value);
            }
            return CMResult.Success;
        }
    }

    public enum QueryIndex
    {
        AllRvcs,
        Initiator,
        OperationalStatus,
        SetLockUnlockStatus,
        SetLockUnlockStatusAllRevenueCenters,
        SetWorkstationLockUnlockStatusAllRevenueCenters,
        TransactionLockStatus,
        ALLWSLOCK_REVENUECENTER,
        ALLWSLOCK_REVENUECENTER_CHECK,
        ALLWSUNLOCK_REVENUECENTER,
        WS_LOCKBYMANAGER,
        WS_LOCKUNLOCK_COMPLETE,
        WS_LOCKUNLOCK_START,
        WS_LOCKUNLOCK_STARTUP_CHECK,
        WS_UNLOCKBYMANAGER,
        WS_UNLOCKBYMANAGER_STARTUP_CHECK
    }

    public enum WorkstationActionType
    {
        Open,
        Lock,
        Unlock,
        LockRVC,
        UnlockRVC,
        LockTrans,
        UnlockTrans,
        Reload,
        UpdateWksDb,
        RevenueCenterLock,
        RevenueCenterSwitch,
        WorkstationLock,
        WS_ACTION_LOCK,
        WS_ACTION_UNLOCK,
        WS_ACTION_LOCK_REVENUECENTER,
        WS_LOCK_STATUS_MANAGERLOCK
    }

    /// <summary>
    /// A workstation action sent to other workstations: the command and the ids it applies to.
    /// </summary>
    public class WorkstationActionDataStruc
    {
        public string ActionCommand { get; set; }
        public List<string> IdList { get; set; }
    }

    /// <summary>
    /// The record of an employee's shift.
    /// </summary>
    public class ShiftInfo
    {
        public int RevCtrID { get; set; }
        public int JobID { get; set; }
        public int ShiftNumber { get; set; }
        public DateTime LastIncUTC { get; set; }
    }

    public enum ScreenLookupFilterType
    {
        MasterMenuRecords
    }

    /// <summary>
    /// What a screen lookup selects.
    /// </summary>
    public class ScreenLookupFilter
    {
        public ScreenLookupFilterType Selection { get; set; }
        public object GenericLookupKey { get; set; }
        public int MainMenuLevel { get; set; }
        public int SubMenuLevel { get; set; }
    }

    /// <summary>
    /// A dictionary whose reads of absent keys give the default value instead of throwing.
    /// </summary>
    public class SafeDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public new TValue this[TKey key]
        {
            get
            {
                TValue value;
                return TryGetValue(key, out value) ? value : default(TValue);
            }
            set { base[key] = value; }
        }
    }
}
