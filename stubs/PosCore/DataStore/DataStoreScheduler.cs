// Stand-in for the data store scheduler: keeps the handlers it may run by name, and tells the end of each content refresh.
using System;
using System.Collections.Generic;

namespace Elmetor.DataStore
{
    public class DataStoreScheduler
    {
        public delegate void DataStoreSchedulerEvent();

        private readonly Dictionary<string, Delegate> mHandlers = new Dictionary<string, Delegate>();

        public event DataStoreSchedulerEvent OnDataStoreSchedulerEventEnd;

        public bool Running { get; private set; }

        // Keeps the handlers without running them on a timer: src hands over only the database and service host, so when each
        // handler runs is the task schedule kept for that service host in the database, and the sample configuration holds none.
        public void StartScheduler(global::SimphonyUtilities.Settings.DatabaseSettings settings, long serviceHostId, short interval, Dictionary<string, Delegate> inprocEventHandlers)
        {
            mHandlers.Clear();
            if (inprocEventHandlers != null)
            {
                foreach (KeyValuePair<string, Delegate> handler in inprocEventHandlers)
                {
                    mHandlers[handler.Key] = handler.Value;
                }
            }
            Running = true;
        }

        public void StopScheduler()
        {
            Running = false;
            mHandlers.Clear();
        }

        /// <summary>Runs the handler registered under the name; false where none is.</summary>
        public bool RunHandler(string name)
        {
            Delegate handler;
            if (!Running || !mHandlers.TryGetValue(name, out handler))
            {
                return false;
            }
            handler.DynamicInvoke();
            OnDataStoreSchedulerEventEnd?.Invoke();
            return true;
        }

        /// <summary>Content was reloaded from the data store: the scheduler event that follows it ends here.</summary>
        public void OnRefreshContent(object source, SubscribeFileEventArgs args)
        {
            OnDataStoreSchedulerEventEnd?.Invoke();
        }
    }

    /// <summary>The files (tables) a reload changed.</summary>
    public class SubscribeFileEventArgs : EventArgs
    {
        public SubscribeFileEventArgs(List<SubscribeFileEventArgsElement> elements)
        {
            EventArgs = elements ?? new List<SubscribeFileEventArgsElement>();
        }

        public List<SubscribeFileEventArgsElement> EventArgs { get; private set; }
    }

    /// <summary>One changed file and the hierarchy level it came from.</summary>
    public class SubscribeFileEventArgsElement
    {
        public string mFileName;
        public long mHierStrucID;

        public SubscribeFileEventArgsElement(string fileName, long hierStrucId)
        {
            mFileName = fileName;
            mHierStrucID = hierStrucId;
        }
    }
}
