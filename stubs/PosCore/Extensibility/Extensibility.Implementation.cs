// Stand-in for the POS core extensibility implementation: the repository of extension application environments
// that events are raised to, and the files of the applications.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.PosCore.Extensibility.Implementation
{
    /// <summary>
    /// An event was raised with arguments of another type than the repository expects.
    /// </summary>
    public class ExecutionEnvironmentArgTypeException : Exception
    {
        public ExecutionEnvironmentArgTypeException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// A script could not be read.
    /// </summary>
    public class SyntaxException : Exception
    {
        public SyntaxException(string message, int line)
            : base(message)
        {
            Line = line;
        }

        public int Line { get; private set; }

        public override string ToString()
        {
            return Line + ": " + Message;
        }
    }

    public delegate void EventExceptionCallbackHandler(string appName, EventMonitorArgs args, Exception ex);

    /// <summary>
    /// The environments of the extension applications, by name; events are raised to all of them.
    /// </summary>
    public class ExecutionEnvironmentRepository
    {
        private readonly Dictionary<string, ExecutionEnvironment> mEnvironments = new Dictionary<string, ExecutionEnvironment>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The arguments type every event raised must be of (when set).
        /// </summary>
        public static Type ExpectedEventMonitorArgsType { get; set; }

        public event EventExceptionCallbackHandler EventExceptionCallback;

        public bool AddExecutionEnvironment(string name, ExecutionEnvironment environment)
        {
            lock (mEnvironments)
            {
                if (mEnvironments.ContainsKey(name))
                {
                    return false;
                }
                mEnvironments[name] = environment;
                return true;
            }
        }

        public ExecutionEnvironment GetExistingExecutionEnvironment(string name)
        {
            lock (mEnvironments)
            {
                ExecutionEnvironment env;
                return name != null && mEnvironments.TryGetValue(name, out env) ? env : null;
            }
        }

        /// <summary>
        /// The environment of the name; made (with the objects given) when there is none yet.
        /// </summary>
        public ExecutionEnvironment GetExecutionEnvironment(string name, int interfaceId, Hashtable objects, string fileName)
        {
            lock (mEnvironments)
            {
                ExecutionEnvironment env;
                if (!mEnvironments.TryGetValue(name, out env))
                {
                    env = ExecutionEnvironment.Create(name, interfaceId, objects);
                    mEnvironments[name] = env;
                }
                return env;
            }
        }

        public ExecutionEnvironment GetExecutionEnvironment(string name, Hashtable objects, string fileName)
        {
            return GetExecutionEnvironment(name, 0, objects, fileName);
        }

        public IList<ExecutionEnvironment> GetExecutionEnvironments()
        {
            lock (mEnvironments)
            {
                return mEnvironments.Values.ToList();
            }
        }

        public void DestroyExecutionEnvironment(string name)
        {
            lock (mEnvironments)
            {
                mEnvironments.Remove(name);
            }
        }

        public void Destroy()
        {
            lock (mEnvironments)
            {
                mEnvironments.Clear();
            }
        }

        /// <summary>
        /// Whether an application subscribed to the event.
        /// </summary>
        public bool EventActive(EventMonitorArgs args)
        {
            return args != null && GetExecutionEnvironments().Any(e => e.IsSubscribed(args.EventID));
        }

        /// <summary>
        /// Raises the event to every application subscribed; a handler's exception goes to EventExceptionCallback.
        /// </summary>
        public bool RaiseEvent(object sender, EventMonitorArgs args)
        {
            if (args != null && ExpectedEventMonitorArgsType != null && !ExpectedEventMonitorArgsType.IsInstanceOfType(args))
            {
                throw new ExecutionEnvironmentArgTypeException(args.GetType().FullName);
            }
            bool handled = false;
            foreach (ExecutionEnvironment env in GetExecutionEnvironments())
            {
                try
                {
                    handled |= env.RaiseEvent(sender, args);
                }
                catch (Exception ex)
                {
                    EventExceptionCallbackHandler h = EventExceptionCallback;
                    if (h == null)
                    {
                        throw;
                    }
                    h(env.Context.Name, args, ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex);
                }
            }
            return handled;
        }

        /// <summary>
        /// Raises a message's event to the first application subscribed to it.
        /// </summary>
        public void RaiseEventOnOneApplication(object sender, EventMonitorArgs args, CGwExtensibilityApplicationMessageReq req, CGwExtensibilityApplicationMessageRsp rsp)
        {
            ExecutionEnvironment env = GetExecutionEnvironments().FirstOrDefault(e => e.IsSubscribed(args.EventID));
            if (env != null)
            {
                env.RaiseEvent(sender, args);
            }
        }

        /// <summary>
        /// Runs the SIM event in every application with SIM scripts; false when a script stopped the operation.
        /// </summary>
        public bool RaiseSimEvent(EventTypes eventType, string simEventString, bool alwaysLog, EventMonitorArgs opsEvent)
        {
            bool result = true;
            foreach (ExecutionEnvironment env in GetExecutionEnvironments().Where(e => e.ContainsSim))
            {
                result &= env.ExecuteSimEvent(eventType, simEventString, alwaysLog, opsEvent);
            }
            return result;
        }

        /// <summary>
        /// A new transaction: the SIM scripts' transaction variables start again.
        /// </summary>
        public void IslNewTransaction()
        {
            foreach (ExecutionEnvironment env in GetExecutionEnvironments().Where(e => e.ContainsSim))
            {
                env.ExecuteSimEvent(EventTypes.Sim, "NewTransaction", false, null);
            }
        }

        /// <summary>
        /// Whether an application waits for the timer event (one is subscribed to it), so the one-second tick raises it.
        /// </summary>
        public bool TimerPending()
        {
            return GetExecutionEnvironments().Any(e => e.IsSubscribed("OpsTimerEvent"));
        }
    }

    /// <summary>
    /// The files of the extension applications: each application's DLLs go to its own folder under the root.
    /// </summary>
    public static class ApplicationManager
    {
        public static string GetDllPath(string rootPath, string appName)
        {
            return Path.Combine(rootPath ?? string.Empty, "ExtensionApplications", appName ?? string.Empty);
        }

        /// <summary>
        /// Whether an application loads its DLLs from where they came from: when its folder has a file named LoadFromOrigin.
        /// </summary>
        public static bool GetLoadDLLFromFileNameOrigin(string appName)
        {
            return File.Exists(Path.Combine(GetDllPath(AppDomain.CurrentDomain.BaseDirectory, appName), "LoadFromOrigin"));
        }

        /// <summary>
        /// Writes each DLL of the list (its file name and bytes) into the application's folder (or the Handlers
        /// folder under the root when the entry asks so) and notes where each went.
        /// </summary>
        public static void WriteDllsToDisk(string rootPath, string appName, DllEntryList dlls, bool execute)
        {
            if (dlls == null)
            {
                return;
            }
            foreach (DllEntry entry in dlls)
            {
                if (string.IsNullOrEmpty(entry.FileName) || entry.Data == null)
                {
                    continue;
                }
                string dir = entry.WriteIntoHandlersDirectory ? Path.Combine(rootPath, "Handlers") : GetDllPath(rootPath, appName);
                Directory.CreateDirectory(dir);
                string file = Path.Combine(dir, Path.GetFileName(entry.FileName));
                File.WriteAllBytes(file, entry.Data);
                entry.FinalDiskFilename = file;
            }
        }
    }
}
