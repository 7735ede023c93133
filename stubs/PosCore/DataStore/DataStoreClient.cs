// Stand-in for the data store client: serves the records of the sample configuration (JSON files, one per record type) by key, object number and revenue center, and keeps what Ops changes in memory (the lock status of workstations and revenue centers in Output/LockStatus.json; a table written to, such as employees in training or a revenue center's serving period, in Output/<record type>.json, read instead of the sample file at the next start).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Newtonsoft.Json;

namespace Elmetor.PosCore.DataStore
{
    /// <summary>Tells a file reload: the changed tables, with the hierarchy each came from.</summary>
    public delegate void DataStoreClientFileChangedHandler(object source, global::Elmetor.DataStore.SubscribeFileEventArgs args);

    /// <summary>A handler the scheduler runs by name.</summary>
    public delegate void RunGenericHandler();

    /// <summary>How the last read went.</summary>
    public class DataStoreResult
    {
        public DataStoreResult(bool found, string recordType)
        {
            IsObjectNotFound = !found;
            RecordType = recordType;
        }

        public bool IsObjectNotFound { get; private set; }

        public string RecordType { get; private set; }

        public override string ToString()
        {
            return IsObjectNotFound ? RecordType + " not found" : RecordType;
        }
    }

    /// <summary>Menu items grouped as screens and condiment groups ask for them.</summary>
    public class MenuItemDataCache
    {
        private readonly DataStoreClient mDataStore;

        public MenuItemDataCache(DataStoreClient dataStore)
        {
            mDataStore = dataStore;
        }

        /// <summary>Definitions that are members of the given condiment group.</summary>
        public List<DbMenuItemDefinition> MenuItemCondimentsInGroup(long rvcId, int groupNumber)
        {
            return mDataStore.AllIn<DbMenuItemDefinition>(rvcId)
                .Where(d => mDataStore.ReadMenuItemClassByNum(rvcId, d.MenuItemClassObjNum) is DbMenuItemClass c && c.MemberOfCondiments != null && c.MemberOfCondiments.CheckBit(groupNumber))
                .ToList();
        }

        /// <summary>Definitions shown by the given screen lookup.</summary>
        public List<DbMenuItemDefinition> MenuItemScreenLookups(long rvcId, int sluIndex)
        {
            return mDataStore.AllIn<DbMenuItemDefinition>(rvcId).Where(d => d.SluIndex == sluIndex).ToList();
        }
    }

    public partial class DataStoreClient : global::Elmetor.PosCore.DataStore.DbRecords.IDataStore
    {
        public delegate StdDlgButtonType ShowErrorMessage(string formCaption, string errorMessage, StdDlgButtonType buttonType, StdDlgIconType iconType);

        public enum StdDlgButtonType
        {
            Ok,
            Yes,
            No,
        }

        public enum StdDlgIconType
        {
            Error,
        }

        private readonly Dictionary<Type, IList> mTables = new Dictionary<Type, IList>();
        private readonly List<Tuple<long, string>> mPendingUpdates = new List<Tuple<long, string>>();
        private readonly Dictionary<string, bool> mLockStatus = new Dictionary<string, bool>();
        private ShowErrorMessage mShowError;
        private string mUrl;

        /// <summary>The client the workstation opened last (records that look up other records use it).</summary>
        public static DataStoreClient Current { get; private set; }

        public DataStoreClient()
        {
            Current = this;
            MenuItemDataCache = new MenuItemDataCache(this);
            LastDataStoreResult = new DataStoreResult(true, string.Empty);
        }

        /// <summary>The folder the configuration is read from; by default the Data folder beside the running assembly.</summary>
        public string DataFolder { get; set; }

        public global::SimphonyUtilities.Settings.DatabaseSettings DbSettings { get; private set; }

        public DataStoreResult LastDataStoreResult { get; private set; }

        public MenuItemDataCache MenuItemDataCache { get; private set; }

        public int WorkstationID { get; set; }

        public long? mSvcHostId { get; private set; }

        public string _enterpriseOptionBits { get; private set; } = string.Empty;

        public event DataStoreClientFileChangedHandler OnReloadFile;

        public int PendingUpdateCount
        {
            get { return mPendingUpdates.Count; }
        }

        public int DefaultLangID
        {
            get
            {
                DbLanguages languages = ReadLanguages();
                return languages.DefaultLangID;
            }
        }

        public List<RevCtrID> RvcIdList
        {
            get { return Table<DbRvcConfiguration>().Select(r => r.RevCtrID).ToList(); }
        }

        // ---- loading ----

        public void InitDataStore(global::SimphonyUtilities.Settings.DatabaseSettings settings, string url, bool readOnly, ShowErrorMessage showError)
        {
            DbSettings = settings;
            mUrl = url;
            mShowError = showError;
            LoadAll();
        }

        public WorkstationID InitializeForWorkstation(int workstationObjNum, object applicationContext, ShowErrorMessage showError, bool online, bool forceDownload, bool loadCaches, bool loadExtensions)
        {
            WorkstationID = workstationObjNum;
            if (showError != null)
            {
                mShowError = showError;
            }
            if (mTables.Count == 0 || forceDownload)
            {
                LoadAll();
            }
            DbWorkstation ws = Table<DbWorkstation>().FirstOrDefault(w => w.ObjectNumber == workstationObjNum);
            if (ws == null)
            {
                LastDataStoreResult = new DataStoreResult(false, "DbWorkstation");
                return new WorkstationID();
            }
            mSvcHostId = ws.ServiceHostID.Value;
            return ws.WorkstationID;
        }

        private string ResolveDataFolder()
        {
            if (!string.IsNullOrEmpty(DataFolder))
            {
                return DataFolder;
            }
            string dir = Path.GetDirectoryName(typeof(DataStoreClient).Assembly.Location);
            return Path.Combine(dir ?? AppDomain.CurrentDomain.BaseDirectory, "Data");
        }

        private void LoadAll()
        {
            string folder = ResolveDataFolder();
            mTables.Clear();
            if (!Directory.Exists(folder))
            {
                mShowError?.Invoke("Data store", "No configuration folder " + folder, StdDlgButtonType.Ok, StdDlgIconType.Error);
                return;
            }
            foreach (string file in Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal))
            {
                LoadFile(file);
            }
        }

        private static Type RecordType(string name)
        {
            Assembly asm = typeof(DataStoreClient).Assembly;
            return asm.GetType("Elmetor.PosCore.DataStore.DbRecords." + name)
                ?? asm.GetType("Elmetor.PosCore.DataStore." + name)
                ?? asm.GetType("Elmetor.PosCore.Extensibility.DataStore.DbRecords." + name);
        }

        private void LoadFile(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            Type type = RecordType(name);
            if (type == null)
            {
                Console.WriteLine("DataStore: no record type for " + Path.GetFileName(file));
                return;
            }
            Type listType = typeof(List<>).MakeGenericType(type);
            bool kept = File.Exists(KeptFile(type));
            IList rows = (IList)JsonConvert.DeserializeObject(File.ReadAllText(kept ? KeptFile(type) : file), listType);
            mTables[type] = rows ?? (IList)Activator.CreateInstance(listType);
            List<object> added;
            if (!kept && mLocalAdds.TryGetValue(type, out added))
            {
                foreach (object record in added)
                {
                    mTables[type].Add(record);
                }
            }
            ApplyLocalWrites(type);
        }

        // The records added to the local database since start, by record type: they stay over the configuration when
        // a table is loaded again.
        private readonly Dictionary<Type, List<object>> mLocalAdds = new Dictionary<Type, List<object>>();

        /// <summary>
        /// Adds a record to the local database, and keeps it for when the table is loaded again.
        /// </summary>
        public void AddLocal<T>(T record) where T : class
        {
            List<object> added;
            if (!mLocalAdds.TryGetValue(typeof(T), out added))
            {
                added = new List<object>();
                mLocalAdds[typeof(T)] = added;
            }
            added.Add(record);
            Table<T>().Add(record);
            Keep(typeof(T));
        }

        /// <summary>
        /// Removes the records of the local database that match, and keeps the table without them for when it is loaded
        /// again.
        /// </summary>
        public void RemoveLocal<T>(Func<T, bool> match) where T : class
        {
            List<object> added;
            if (mLocalAdds.TryGetValue(typeof(T), out added))
            {
                added.RemoveAll(record => record is T && match((T)record));
            }
            Table<T>().RemoveAll(record => match(record));
            Keep(typeof(T));
        }

        /// <summary>
        /// A table written to is kept in the workstation's database, which outlives a start: Output/&lt;record type&gt;.json,
        /// read at the next start instead of the configuration's file.
        /// </summary>
        private static string KeptFile(Type type)
        {
            return Path.Combine(global::Elmetor.TotalsPosting.CheckAndPostingService.OutputFolder, type.Name + ".json");
        }

        private void Keep(Type type)
        {
            IList rows;
            if (mTables.TryGetValue(type, out rows))
            {
                File.WriteAllText(KeptFile(type), JsonConvert.SerializeObject(rows, Formatting.Indented));
            }
        }

        // What was written to the local database since start, by record type: it stays over the configuration when
        // a table is loaded again.
        private readonly Dictionary<Type, List<Action<object>>> mLocalWrites = new Dictionary<Type, List<Action<object>>>();

        /// <summary>
        /// Writes a change to the records of the local database that match, and keeps it for when the table is
        /// loaded again.
        /// </summary>
        public void WriteLocal<T>(Func<T, bool> match, Action<T> change) where T : class
        {
            List<Action<object>> writes;
            if (!mLocalWrites.TryGetValue(typeof(T), out writes))
            {
                writes = new List<Action<object>>();
                mLocalWrites[typeof(T)] = writes;
            }
            writes.Add(row =>
            {
                T record = row as T;
                if (record != null && match(record))
                {
                    change(record);
                }
            });
            ApplyLocalWrites(typeof(T));
            Keep(typeof(T));
        }

        private void ApplyLocalWrites(Type type)
        {
            List<Action<object>> writes;
            IList rows;
            if (!mLocalWrites.TryGetValue(type, out writes) || !mTables.TryGetValue(type, out rows))
            {
                return;
            }
            foreach (object row in rows)
            {
                foreach (Action<object> write in writes)
                {
                    write(row);
                }
            }
        }

        public void ReloadFile(string fileName)
        {
            string folder = ResolveDataFolder();
            string name = Path.GetFileNameWithoutExtension(fileName);
            string file = Path.Combine(folder, name + ".json");
            if (File.Exists(file))
            {
                LoadFile(file);
            }
            RaiseReload(new[] { new global::Elmetor.DataStore.SubscribeFileEventArgsElement(name, Property_HierStrucID()) });
        }

        public void ReloadDatabase()
        {
            LoadAll();
            RaiseReload(mTables.Keys.Select(t => new global::Elmetor.DataStore.SubscribeFileEventArgsElement(t.Name, Property_HierStrucID())).ToArray());
        }

        public void RefreshDatabase(bool force, bool ApplyPendingUpdates = true)
        {
            ReloadDatabase();
        }

        public void ReloadCAPS(bool force)
        {
            ReloadDatabase();
        }

        private void RaiseReload(global::Elmetor.DataStore.SubscribeFileEventArgsElement[] elements)
        {
            OnReloadFile?.Invoke(this, new global::Elmetor.DataStore.SubscribeFileEventArgs(elements.ToList()));
        }

        public void AddPendingUpdate(long hierStrucId, string tableName)
        {
            mPendingUpdates.Add(Tuple.Create(hierStrucId, tableName));
        }

        public void ApplyPendingDbUpdates()
        {
            global::Elmetor.DataStore.SubscribeFileEventArgsElement[] elements = mPendingUpdates
                .Select(p => new global::Elmetor.DataStore.SubscribeFileEventArgsElement(p.Item2, p.Item1)).ToArray();
            mPendingUpdates.Clear();
            if (elements.Length > 0)
            {
                RaiseReload(elements);
            }
        }

        public void ClearBinaryDataSets()
        {
            ClearCaches(null);
        }

        /// <summary>
        /// Drops the cached records of the type: they are read again from their data file (what was written locally stays over them).
        /// </summary>
        public void ClearCachedObjectThread(Type type)
        {
            if (type == null)
            {
                return;
            }
            string file = Path.Combine(ResolveDataFolder(), type.Name + ".json");
            lock (mTables)
            {
                if (File.Exists(file))
                {
                    LoadFile(file);
                }
                else
                {
                    mTables.Remove(type);
                }
            }
        }

        /// <summary>
        /// Drops the cached tables: each is read again from its data file (what was written locally stays over it); the names of the tables cleared go to the results.
        /// </summary>
        public void ClearCaches(IList<string> results)
        {
            lock (mTables)
            {
                if (results != null)
                {
                    foreach (Type t in mTables.Keys)
                    {
                        results.Add(t.Name);
                    }
                }
                LoadAll();
            }
        }

        // Nothing to seed: the menu item masters and definitions are held in memory for all revenue centers from the data files.
        public void SeedMasterDefCache(long rvcId)
        {
        }

        /// <summary>The scheduler hands over the end of its events; check information is read anew on demand.</summary>
        public void RefreshCheckInformations()
        {
        }

        public void RunEODSettlement()
        {
            Console.WriteLine("DataStore: end of day settlement for workstation " + WorkstationID);
        }

        // ---- lookups ----

        /// <summary>All loaded records of one type (an empty list where none were configured).</summary>
        public List<T> Table<T>() where T : class
        {
            // The autofire processor reads from its own thread, so the tables are filled in under a lock.
            lock (mTables)
            {
                IList list;
                if (!mTables.TryGetValue(typeof(T), out list))
                {
                    // A derived record type is served from the records of its base type file and the reverse.
                    list = mTables.Where(p => typeof(T).IsAssignableFrom(p.Key)).Select(p => p.Value).FirstOrDefault();
                    if (list != null && !(list is List<T>))
                    {
                        list = list.OfType<T>().ToList();
                    }
                    if (list == null)
                    {
                        list = new List<T>();
                    }
                    mTables[typeof(T)] = list;
                }
                return (List<T>)list;
            }
        }

        internal static long? AsNumber(object value)
        {
            if (value == null)
            {
                return null;
            }
            if (value is IDbKey key)
            {
                return key.Value;
            }
            if (value is Enum)
            {
                return Convert.ToInt64(value);
            }
            if (value is string s)
            {
                long n;
                return long.TryParse(s, out n) ? n : (long?)null;
            }
            if (value is IConvertible)
            {
                return Convert.ToInt64(value);
            }
            return null;
        }

        internal static object FieldValue(object record, string field)
        {
            // The most derived declaration wins where a record class redeclares a member of its base.
            for (Type t = record.GetType(); t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(field, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0)
                {
                    return p.GetValue(record, null);
                }
                FieldInfo f = t.GetField(field, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return f.GetValue(record);
                }
            }
            return null;
        }

        internal static bool FieldEquals(object record, string field, object value)
        {
            object actual = FieldValue(record, field);
            if (actual == null)
            {
                return false;
            }
            if (value is string text)
            {
                return string.Equals(actual.ToString(), text, StringComparison.OrdinalIgnoreCase);
            }
            long? a = AsNumber(actual);
            long? b = AsNumber(value);
            return a.HasValue && b.HasValue && a.Value == b.Value;
        }

        /// <summary>A record belongs to a revenue center when it names none (property level) or names that one.</summary>
        internal bool InRvc(object record, object rvcId)
        {
            long? rvc = AsNumber(rvcId);
            if (!rvc.HasValue || rvc.Value <= 0)
            {
                return true;
            }
            long? own = AsNumber(FieldValue(record, "RevCtrID"));
            return !own.HasValue || own.Value <= 0 || own.Value == rvc.Value;
        }

        private T Found<T>(T record) where T : class
        {
            LastDataStoreResult = new DataStoreResult(record != null, typeof(T).Name);
            return record;
        }

        internal T First<T>(object rvcId, string field, object value) where T : class
        {
            return Found(Table<T>().FirstOrDefault(r => InRvc(r, rvcId) && FieldEquals(r, field, value)));
        }

        internal T FirstIn<T>(object rvcId) where T : class
        {
            return Found(Table<T>().FirstOrDefault(r => InRvc(r, rvcId)));
        }

        internal List<T> Where<T>(object rvcId, string field, object value) where T : class
        {
            List<T> rows = Table<T>().Where(r => InRvc(r, rvcId) && FieldEquals(r, field, value)).ToList();
            LastDataStoreResult = new DataStoreResult(rows.Count > 0, typeof(T).Name);
            return rows;
        }

        internal List<T> AllIn<T>(object rvcId) where T : class
        {
            List<T> rows = Table<T>().Where(r => InRvc(r, rvcId)).ToList();
            LastDataStoreResult = new DataStoreResult(true, typeof(T).Name);
            return rows;
        }

        // ---- keys and hierarchy ----

        public static DiningTableID DbKeyDiningTableId(long id)
        {
            return new DiningTableID(id);
        }

        public static EmployeeID DbKeyEmployeeId(long id)
        {
            return new EmployeeID(id);
        }

        public static MenuItemDefID DbKeyMenuItemDefId(long id)
        {
            return new MenuItemDefID(id);
        }

        public static MenuItemMasterID DbKeyMenuItemMasterId(long id)
        {
            return new MenuItemMasterID(id);
        }

        public static WorkstationID DbKeyWorkstationId(long id)
        {
            return new WorkstationID(id);
        }

        public long Property_HierStrucID()
        {
            DbProperty property = Table<DbProperty>().FirstOrDefault();
            return property == null ? 0 : property.HierStrucID;
        }

        public long RevCtrID_To_HierStrucID(long rvcId)
        {
            DbRvcConfiguration rvc = Table<DbRvcConfiguration>().FirstOrDefault(r => r.RevCtrID.Value == rvcId);
            return rvc == null ? 0 : rvc.HierStrucID;
        }

        public int HierStrucID_To_RevCtrID(long hierStrucId)
        {
            DbRvcConfiguration rvc = Table<DbRvcConfiguration>().FirstOrDefault(r => r.HierStrucID == hierStrucId);
            return rvc == null ? 0 : rvc.RevCtrID.Value;
        }

        /// <summary>The hierarchy ids above a revenue center, nearest first: the revenue center, then the property.</summary>
        public List<long> GetAncestors(long rvcId)
        {
            List<long> ancestors = new List<long>();
            long rvcHier = RevCtrID_To_HierStrucID(rvcId);
            if (rvcHier != 0)
            {
                ancestors.Add(rvcHier);
            }
            long propHier = Property_HierStrucID();
            if (propHier != 0 && propHier != rvcHier)
            {
                ancestors.Add(propHier);
            }
            return ancestors;
        }

        /// <summary>The ancestors by depth (0 = the revenue center itself).</summary>
        public SortedDictionary<int, List<long>> GetSortedAncestorHierarchies(object rvcId)
        {
            SortedDictionary<int, List<long>> result = new SortedDictionary<int, List<long>>();
            int depth = 0;
            foreach (long hier in GetAncestors(AsNumber(rvcId) ?? 0))
            {
                result[depth++] = new List<long> { hier };
            }
            return result;
        }

        /// <summary>The record id of this workstation (in the client opened last).</summary>
        public static long GetWorkstationID()
        {
            DataStoreClient client = Current;
            DbWorkstation ws = client == null ? null : client.Table<DbWorkstation>().FirstOrDefault(w => w.ObjectNumber == client.WorkstationID);
            return ws == null ? 0 : ws.WorkstationID.Value;
        }

        /// <summary>The service id of this workstation (in the client opened last).</summary>
        public static long GetWorkstationServiceID(object databaseSettings)
        {
            DataStoreClient client = Current;
            DbWorkstation ws = client == null ? null : client.Table<DbWorkstation>().FirstOrDefault(w => w.ObjectNumber == client.WorkstationID);
            return ws == null ? 0 : ws.ServiceID.Value;
        }

        public DbTableID GetTableSchemaID(string tableName)
        {
            Type type = RecordType(tableName);
            if (type == null)
            {
                // A database table the sample keeps no records of, named by the extension data kept for it: numbered
                // after the record tables.
                List<string> named = Table<DbExtensionDataProperty>().Select(p => p.TableName).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
                int at = named.FindIndex(n => string.Equals(n, tableName, StringComparison.OrdinalIgnoreCase));
                return at < 0 ? new DbTableID() : new DbTableID(mTables.Count + at + 1);
            }
            int index = mTables.Keys.ToList().IndexOf(type);
            return new DbTableID(index + 1);
        }

        public Dictionary<object, object> GetStateData()
        {
            Dictionary<object, object> data = new Dictionary<object, object>();
            data["WorkstationID"] = WorkstationID;
            data["DataFolder"] = ResolveDataFolder();
            data["PendingUpdates"] = mPendingUpdates.Count;
            foreach (KeyValuePair<Type, IList> table in mTables)
            {
                data[table.Key.Name] = table.Value.Count;
            }
            return data;
        }

        public string GetEffectivityDetail()
        {
            return string.Join(System.Environment.NewLine, mTables.Select(t => t.Key.Name + ": " + t.Value.Count));
        }

        // Empty: the sample configuration dates no record (no effectivity), so no effectivity changes were applied at run time.
        public string GetEffectivityRuntimeHistory()
        {
            return string.Empty;
        }

        // ---- employees and teams ----

        /// <summary>For each employee, the object numbers of the revenue centers where the employee is an operator.</summary>
        public Dictionary<long, List<int>> GetOperatorList()
        {
            Dictionary<long, List<int>> map = new Dictionary<long, List<int>>();
            foreach (DbOperator op in Table<DbOperator>())
            {
                List<int> rvcs;
                if (!map.TryGetValue(op.EmployeeID.Value, out rvcs))
                {
                    rvcs = new List<int>();
                    map[op.EmployeeID.Value] = rvcs;
                }
                rvcs.Add(op.RevCtrID.Value);
            }
            return map;
        }

        public bool IsEmployeeIDATeamMemberInATeam_ByTeamObjectNumber(long teamObjectNumber, EmployeeID employeeId)
        {
            return Table<DbTeamMemberDef>().Any(m => m.TeamObjectNumber == teamObjectNumber && m.EmployeeID == employeeId.Value);
        }

        public DbMenuItemMaster ValidateMenuItemMaster(object masterId)
        {
            return First<DbMenuItemMaster>(null, "MenuItemMasterID", masterId);
        }

        // ---- languages ----

        public int GetNextLanguage(int langId)
        {
            List<int> ids = Table<DbLanguageInformation>().Select(l => l.LangID.Value).OrderBy(i => i).ToList();
            if (ids.Count == 0)
            {
                return langId;
            }
            int next = ids.FirstOrDefault(i => i > langId);
            return next == 0 ? ids[0] : next;
        }

        public static int GetKdsControllerLanguageID()
        {
            return 1;
        }

        // ---- services ----

        public static string GetGatewaySecurePort()
        {
            return "0";
        }

        public string GetServiceUrl(object serviceId)
        {
            DbService service = First<DbService>(null, "ServiceID", serviceId);
            return service == null ? mUrl : service.Url;
        }

        /// <summary>The service types of the configured services this client looks up.</summary>
        public const short PostingServiceType = 1;
        public const short BackupPostingServiceType = 2;
        public const short CashManagementServiceType = 3;

        public string GetPostingServiceUrl(out long postingServiceObjNum, object serviceHostId)
        {
            DbService service = Table<DbService>().FirstOrDefault(s => s.ServiceType == PostingServiceType);
            postingServiceObjNum = service == null ? 0 : service.ObjectNumber;
            return service == null ? mUrl : service.Url;
        }

        public string GetBackupPostingServiceUrl(object serviceHostId)
        {
            DbService service = Table<DbService>().FirstOrDefault(s => s.ServiceType == BackupPostingServiceType);
            return service == null ? null : service.Url;
        }

        public string GetCashManagementUrl(out long cashManagementServiceObjNum, object serviceHostId)
        {
            DbService service = Table<DbService>().FirstOrDefault(s => s.ServiceType == CashManagementServiceType);
            cashManagementServiceObjNum = service == null ? 0 : service.ObjectNumber;
            return service == null ? mUrl : service.Url;
        }

        public global::Elmetor.EGatewayDB.Services.ServiceDefinition GetWSServiceDefinition(WorkstationID workstationId, object serviceHostId)
        {
            return new global::Elmetor.EGatewayDB.Services.ServiceDefinition();
        }

        /// <summary>
        /// The actions this workstation offers for a notification type (all configured ones where the workstation names none),
        /// with the actions pending for it that were posted to the check and posting service.
        /// </summary>
        public Dictionary<short, string> GetWorkstationActions(object workstationId, short notificationType)
        {
            Dictionary<short, string> actions = global::Elmetor.TotalsPosting.CheckAndPostingService.TakeWorkstationActions(AsNumber(workstationId) ?? 0, notificationType);
            foreach (DbWorkstationAction a in Table<DbWorkstationAction>().Where(a => a.NotificationType == notificationType))
            {
                actions[a.ActionIndex] = a.Name;
            }
            return actions;
        }

        // ---- lock and unlock ----

        private static string LockKey(object workstationId, object rvcId)
        {
            return (AsNumber(workstationId) ?? 0) + "/" + (AsNumber(rvcId) ?? 0);
        }

        /// <summary>The lock status is kept in the workstation's database, which outlives a start: Output/LockStatus.json.</summary>
        private static string LockStatusFile
        {
            get { return Path.Combine(global::Elmetor.TotalsPosting.CheckAndPostingService.OutputFolder, "LockStatus.json"); }
        }

        private void ReadLockStatus()
        {
            if (mLockStatus.Count == 0 && File.Exists(LockStatusFile))
            {
                foreach (KeyValuePair<string, bool> kept in JsonConvert.DeserializeObject<Dictionary<string, bool>>(File.ReadAllText(LockStatusFile)))
                {
                    mLockStatus[kept.Key] = kept.Value;
                }
            }
        }

        public bool CheckLockUnlockStatus(object workstationId, long rvcId, object queryIndex)
        {
            ReadLockStatus();
            bool locked;
            if (mLockStatus.TryGetValue(LockKey(workstationId, rvcId), out locked) && locked)
            {
                return true;
            }
            // A lock of the revenue center covers its workstations, a lock of every revenue center covers all.
            return (mLockStatus.TryGetValue(LockKey(0, rvcId), out locked) && locked)
                || (mLockStatus.TryGetValue(LockKey(0, 0), out locked) && locked);
        }

        /// <summary>
        /// Keeps the lock status of the workstation (0: every workstation) in a revenue center (0: all of them): in each
        /// revenue center of a list of ids given; unlocked with none named, in all revenue centers it was locked in.
        /// </summary>
        public void UpdateLockUnlockStatus(object workstationId, object rvcId, bool locked, object queryIndex)
        {
            ReadLockStatus();
            IEnumerable<string> rvcIds = rvcId as IEnumerable<string>;
            if (rvcIds != null)
            {
                foreach (string id in rvcIds)
                {
                    mLockStatus[LockKey(workstationId, id)] = locked;
                }
                File.WriteAllText(LockStatusFile, JsonConvert.SerializeObject(mLockStatus));
                return;
            }
            if (rvcId == null && !locked)
            {
                string prefix = LockKey(workstationId, 0).Split('/')[0] + "/";
                foreach (string key in mLockStatus.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).ToList())
                {
                    mLockStatus[key] = false;
                }
            }
            mLockStatus[LockKey(workstationId, rvcId)] = locked;
            File.WriteAllText(LockStatusFile, JsonConvert.SerializeObject(mLockStatus));
        }

        // ---- enterprise ----

        public void ReadEnterpriseOptionBits()
        {
            DbProperty property = Table<DbProperty>().FirstOrDefault();
            _enterpriseOptionBits = property == null || property.EnterpriseOptionBits == null ? string.Empty : property.EnterpriseOptionBits;
        }

        /// <summary>The printer table row of a printer id.</summary>
        public PRINTER Find_PRINTER_By_PrinterID(long printerId)
        {
            DbPrinter printer = First<DbPrinter>(null, "PrinterID", printerId);
            return printer == null ? null : new PRINTER { ObjectNumber = printer.ObjectNumber };
        }
    }
}
