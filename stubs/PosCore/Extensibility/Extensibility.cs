// Stand-in for the POS core extensibility framework: the events extension applications subscribe to, the
// environments they run in (managed assemblies and SIM scripts), and the base classes of the check model it shows them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.GuestProfile;
using ExtKey = Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;

namespace Elmetor.PosCore.Extensibility
{
    public enum EventProcessingInstruction
    {
        Continue,
        ContinueProcessing = Continue,
        ContinueAsIs
    }

    /// <summary>
    /// A handler an extension application subscribes to an event.
    /// </summary>
    public delegate EventProcessingInstruction EventMonitorDelegate(object sender, EventMonitorArgs args);

    /// <summary>
    /// The SIM event types: 89 of them, as many as Ops checks at start-up; those past the four Ops names are
    /// known here by their number only.
    /// </summary>
    public enum EventTypes
    {
        Sim = 1,
        DiscountSave,
        TDVAL,
        TENDERMEDIA,
        Event5, Event6, Event7, Event8, Event9, Event10, Event11, Event12, Event13, Event14,
        Event15, Event16, Event17, Event18, Event19, Event20, Event21, Event22, Event23, Event24,
        Event25, Event26, Event27, Event28, Event29, Event30, Event31, Event32, Event33, Event34,
        Event35, Event36, Event37, Event38, Event39, Event40, Event41, Event42, Event43, Event44,
        Event45, Event46, Event47, Event48, Event49, Event50, Event51, Event52, Event53, Event54,
        Event55, Event56, Event57, Event58, Event59, Event60, Event61, Event62, Event63, Event64,
        Event65, Event66, Event67, Event68, Event69, Event70, Event71, Event72, Event73, Event74,
        Event75, Event76, Event77, Event78, Event79, Event80, Event81, Event82, Event83, Event84,
        Event85, Event86, Event87, Event88, Event89
    }

    /// <summary>
    /// The devices a check's data prints on.
    /// </summary>
    public enum EDevice
    {
        pdPOS
    }

    /// <summary>The kinds of check detail lines an extension sees; the numbers match DbRecords.DtlType for the same names.</summary>
    public enum CheckDetailType
    {
        None = 0,
        MenuItem = 1,
        Discount = 2,
        ServiceCharge = 3,
        Tender = 4,
        Payment = Tender,
        ExtensibilityData = 6
    }

    /// <summary>
    /// The arguments of an event raised to the extension applications: its id (the event's name) and what it is about.
    /// </summary>
    public class EventMonitorArgs : EventArgs
    {
        private bool mVoidEvent;

        public EventMonitorArgs(string eventId)
            : this(eventId, false)
        {
        }

        public EventMonitorArgs(string eventId, bool isGeneric)
        {
            EventID = eventId;
            mGeneric = isGeneric;
        }

        private readonly bool mGeneric;

        public string EventID { get; set; }

        public virtual string EventName
        {
            get { return EventID; }
        }

        public string Name
        {
            get { return EventID; }
        }

        public string Description
        {
            get { return GetType().Name + " " + EventID; }
        }

        public virtual bool IsGeneric
        {
            get { return mGeneric; }
        }

        /// <summary>
        /// What the handlers give back to the code raising the event (extensibility data to add, ...).
        /// </summary>
        public object ReturnContext { get; set; }

        /// <summary>
        /// The SIM event this event runs in the scripts (the event's name), and its type: every event runs as a
        /// SIM event of its own name; 0 where the event has no name.
        /// </summary>
        public string GetSimEventInfo(ref EventTypes eventType)
        {
            eventType = string.IsNullOrEmpty(EventID) ? (EventTypes)0 : EventTypes.Sim;
            return EventID;
        }

        public virtual void SetVoidEvent()
        {
            mVoidEvent = true;
        }

        public bool IsVoidEvent
        {
            get { return mVoidEvent; }
        }

        /// <summary>
        /// Whether the handlers asked the extensibility data of the item to be deleted (a void asks it).
        /// </summary>
        public bool DeleteExtensibility()
        {
            return mVoidEvent;
        }

        /// <summary>
        /// Whether the handlers gave extensibility data to put in place of the item's.
        /// </summary>
        public bool ReplaceExtensibility()
        {
            return ReturnContext != null;
        }
    }

    /// <summary>
    /// An extension application's context: its name, its objects and its event subscriptions.
    /// </summary>
    public class ExtensibilityExecutionContext : Hashtable, IExecutionContext
    {
        private readonly Dictionary<string, List<EventMonitorDelegate>> mSubscriptions = new Dictionary<string, List<EventMonitorDelegate>>(StringComparer.OrdinalIgnoreCase);

        public ExtensibilityExecutionContext(string name, Hashtable objects)
        {
            Name = name;
            if (objects != null)
            {
                foreach (DictionaryEntry e in objects)
                {
                    this[e.Key] = e.Value;
                }
            }
        }

        public string Name { get; private set; }

        public void AddObject(string key, object value)
        {
            this[key] = value;
        }

        public void SubscribeToEvent(string eventName, EventMonitorDelegate handler)
        {
            List<EventMonitorDelegate> list;
            if (!mSubscriptions.TryGetValue(eventName, out list))
            {
                list = new List<EventMonitorDelegate>();
                mSubscriptions[eventName] = list;
            }
            list.Add(handler);
        }

        public void UnSubscribeFromEvent(string eventName, EventMonitorDelegate handler)
        {
            List<EventMonitorDelegate> list;
            if (mSubscriptions.TryGetValue(eventName, out list))
            {
                list.Remove(handler);
            }
        }

        public bool IsSubscribed(string eventName)
        {
            List<EventMonitorDelegate> list;
            return eventName != null && mSubscriptions.TryGetValue(eventName, out list) && list.Count > 0;
        }

        /// <summary>
        /// Runs the handlers of the event in the order they subscribed; true when there were handlers.
        /// </summary>
        public bool Raise(object sender, EventMonitorArgs args)
        {
            List<EventMonitorDelegate> list;
            if (args == null || !mSubscriptions.TryGetValue(args.EventID ?? string.Empty, out list))
            {
                return false;
            }
            return RunAsCurrent(() =>
            {
                bool handled = false;
                foreach (EventMonitorDelegate handler in list.ToList())
                {
                    handler(sender, args);
                    handled = true;
                }
                return handled;
            });
        }

        /// <summary>
        /// Runs the application's code with this context as the current one (ExecutionContext.CurrentExecutionContext),
        /// as the application's handlers and the code a key runs find it.
        /// </summary>
        public T RunAsCurrent<T>(Func<T> code)
        {
            IExecutionContext previous = ExecutionContext.CurrentExecutionContext;
            ExecutionContext.CurrentExecutionContext = this;
            try
            {
                return code();
            }
            finally
            {
                ExecutionContext.CurrentExecutionContext = previous;
            }
        }
    }

    /// <summary>
    /// The context of the extension application whose handler is running.
    /// </summary>
    public static class ExecutionContext
    {
        [ThreadStatic]
        private static IExecutionContext sCurrent;

        public static IExecutionContext CurrentExecutionContext
        {
            get { return sCurrent; }
            set { sCurrent = value; }
        }
    }

    /// <summary>
    /// Writes an extension application's log lines to the console.
    /// </summary>
    public class ExtensibilityAppLogger
    {
        private static readonly ExtensibilityAppLogger sInstance = new ExtensibilityAppLogger();

        public static ExtensibilityAppLogger CurrentInstance
        {
            get { return sInstance; }
        }

        public void Log(string message)
        {
            Console.WriteLine("[ext] " + message);
        }
    }

    /// <summary>
    /// Base of an extension application's assembly class: it is made with the context it runs in.
    /// </summary>
    public abstract class ExtensibilityAssemblyBase
    {
        protected ExtensibilityAssemblyBase(IExecutionContext context)
        {
            Environment = context as ExtensibilityExecutionContext ?? new ExtensibilityExecutionContext(context != null ? context.Name : string.Empty, context as Hashtable);
        }

        public ExtensibilityExecutionContext Environment { get; private set; }
    }

    /// <summary>
    /// The environment an extension application runs in: its context, its managed assemblies and its SIM scripts.
    /// </summary>
    public class ExecutionEnvironment
    {
        private readonly List<object> mApplications = new List<object>();
        private readonly List<Assembly> mAssemblies = new List<Assembly>();
        private global::Elmetor.PosCore.Extensibility.SIM.SimEngine mSim;

        private ExecutionEnvironment(string name, int interfaceId, Hashtable objects)
        {
            Context = new ExtensibilityExecutionContext(name, objects);
            InterfaceId = interfaceId;
            RemoteLogger = new RemoteLogger();
        }

        public static ExecutionEnvironment Create(string name, Hashtable objects)
        {
            return new ExecutionEnvironment(name, 0, objects);
        }

        public static ExecutionEnvironment Create(string name, int interfaceId, Hashtable objects)
        {
            return new ExecutionEnvironment(name, interfaceId, objects);
        }

        public ExtensibilityExecutionContext Context { get; private set; }
        public int InterfaceId { get; private set; }
        public RemoteLogger RemoteLogger { get; private set; }
        public string LoadErrorText { get; set; }

        /// <summary>
        /// An environment without managed assemblies can be unloaded and loaded again.
        /// </summary>
        public bool CanUnload
        {
            get { return mAssemblies.Count == 0; }
        }

        public bool ContainsSim
        {
            get { return mSim != null && mSim.HasScripts; }
        }

        public bool Equals(ExecutionEnvironment other)
        {
            return other != null && string.Equals(Context.Name, other.Context.Name, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsSubscribed(string eventName)
        {
            return Context.IsSubscribed(eventName);
        }

        public bool RaiseEvent(object sender, EventMonitorArgs args)
        {
            return Context.Raise(sender, args);
        }

        public bool LoadManagedAssemblyFromFile(string path)
        {
            return LoadManagedAssemblyFromFile(path, true);
        }

        /// <summary>
        /// Loads the assembly and, when asked, makes each of its extension application classes with this context.
        /// </summary>
        public bool LoadManagedAssemblyFromFile(string path, bool execute)
        {
            if (!File.Exists(path))
            {
                LoadErrorText = path;
                return false;
            }
            return Load(Assembly.LoadFrom(path), execute);
        }

        public bool LoadManagedAssembly(byte[] image, string fileNameOrigin, bool execute)
        {
            if (image == null || image.Length == 0)
            {
                LoadErrorText = fileNameOrigin;
                return false;
            }
            return Load(Assembly.Load(image), execute);
        }

        private bool Load(Assembly assembly, bool execute)
        {
            mAssemblies.Add(assembly);
            if (!execute)
            {
                return true;
            }
            foreach (Type t in assembly.GetTypes().Where(t => !t.IsAbstract && typeof(ExtensibilityAssemblyBase).IsAssignableFrom(t)))
            {
                ConstructorInfo ctor = t.GetConstructor(new[] { typeof(IExecutionContext) });
                if (ctor != null)
                {
                    mApplications.Add(ctor.Invoke(new object[] { Context }));
                }
            }
            return true;
        }

        /// <summary>
        /// Calls a public method (with no arguments, or with the argument given) of a class of a loaded assembly, with the
        /// application's context as the current one.
        /// </summary>
        public object ExecuteManagedAssemblyCode(object argument, string assemblyName, string className, string methodName)
        {
            foreach (Assembly a in mAssemblies)
            {
                Type t = a.GetType(className, false, true) ?? a.GetTypes().FirstOrDefault(x => string.Equals(x.Name, className, StringComparison.OrdinalIgnoreCase));
                if (t == null)
                {
                    continue;
                }
                MethodInfo m = t.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (m == null)
                {
                    continue;
                }
                object target = m.IsStatic ? null : (mApplications.FirstOrDefault(o => t.IsInstanceOfType(o)) ?? Activator.CreateInstance(t));
                return Context.RunAsCurrent(() => m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { argument }));
            }
            return null;
        }

        /// <summary>
        /// No Python engine is hosted here: the script is kept as not run, with its name as the load error.
        /// </summary>
        public bool ExecutePythonScript(object sender, string script)
        {
            LoadErrorText = "Python";
            return false;
        }

        public bool ExecutePythonScript(object sender, string name, string script, bool execute)
        {
            LoadErrorText = name;
            return false;
        }

        public bool ExecutePythonScriptFile(object sender, string path, bool execute)
        {
            LoadErrorText = path;
            return false;
        }

        /// <summary>
        /// Keeps a SIM script of the application; one of them is its main script.
        /// </summary>
        public void LoadSimScript(object key, string script, string fileName, bool execute, bool mainScript)
        {
            if (mSim == null)
            {
                mSim = new global::Elmetor.PosCore.Extensibility.SIM.SimEngine();
            }
            mSim.AddScript(fileName ?? Convert.ToString(key), script, mainScript);
        }

        /// <summary>
        /// Starts the SIM engine with the application context that gives it its commands, functions and system variables.
        /// </summary>
        public void InitSim(bool execute, global::Elmetor.PosCore.Extensibility.SIM.SimApplicationContext context, string name)
        {
            if (mSim == null)
            {
                mSim = new global::Elmetor.PosCore.Extensibility.SIM.SimEngine();
            }
            mSim.Init(context, name);
        }

        /// <summary>
        /// Runs the script event (inq N, or the named event) of the main script; false when the script stopped the operation.
        /// </summary>
        public bool ExecuteSimEvent(EventTypes eventType, string eventName, bool alwaysProcess, EventMonitorArgs opsEvent)
        {
            return mSim == null || mSim.RunEvent(eventType, eventName, opsEvent);
        }
    }

    /// <summary>
    /// The extension application data of a check detail item.
    /// </summary>
    public class ExtensibilityDataInfo
    {
        public ExtensibilityDataInfo()
        {
        }

        public ExtensibilityDataInfo(string displayName, string dataName, string data)
        {
            DisplayName = displayName;
            ExtensibilityDataName = dataName;
            StringData = data;
        }

        public string ExtensibilityAppName { get; set; }
        public string ExtensibilityDataName { get; set; }
        public string ExtensibilityDataType { get; set; }
        public string DisplayName { get; set; }
        public string StringData { get; set; }
        public byte[] BinaryData { get; set; }
        public string PrintOptionBits { get; set; }
        public bool PostToMyElmetor { get; set; }
        public bool Reprocess { get; set; }
    }

    /// <summary>
    /// A sorted line of extensibility data.
    /// </summary>
    public class ExtensibilityDataSortedDetail : SortedDetailBase
    {
        public ExtensibilityDataSortedDetail(DbExtensibilityDataDetail detail, int decimalPlaces, object parent, NumberFormatInfo numberFormat)
        {
            DetailItem = detail;
            DetailList.Add(detail);
            Name = new global::Elmetor.PosCore.Text.FixedString(detail != null ? (detail.DisplayName ?? detail.ExtensibilityDataName) : string.Empty);
            ExtensibilityData = detail;
        }
    }

    /// <summary>
    /// A menu item as an extension display shows it: name, count and condiments.
    /// </summary>
    public class ExtensibilityOpsDisplayDetail
    {
        public ExtensibilityOpsDisplayDetail(NumberFormatInfo numberFormat)
        {
            NumberFormat = numberFormat;
            MiCondiments = new List<string>();
        }

        public NumberFormatInfo NumberFormat { get; private set; }
        public string MiName { get; set; }
        public int MiCnt { get; set; }
        public List<string> MiCondiments { get; private set; }
    }

    /// <summary>
    /// Sends extension applications' requests to the enterprise through the posting interface.
    /// </summary>
    public class ExtensibilityEGatewayRequestSender
    {
        public ExtensibilityEGatewayRequestSender(DataStoreClient dataStore)
        {
            DataStore = dataStore;
        }

        public DataStoreClient DataStore { get; private set; }
    }

    public class ServiceResultCode
    {
    }
}
