// Stand-in for the thread tracker: runs named threads, pool work and inline work, and keeps their statistics and history in memory.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;

namespace SimphonyUtilities
{
    public static class ThreadTracker
    {
        private const int HistorySize = 200;
        private const int SegmentCount = 60;

        private class Statistics
        {
            public int Runs;
            public int Running;
            public long TotalMs;
            public long MaxMs;
        }

        private static readonly object s_Lock = new object();
        private static readonly Dictionary<string, Thread> s_Threads = new Dictionary<string, Thread>();
        private static readonly Dictionary<string, Statistics> s_Statistics = new Dictionary<string, Statistics>();
        private static readonly LinkedList<string> s_History = new LinkedList<string>();
        private static readonly Queue<int> s_Segments = new Queue<int>();
        private static readonly TrackingConfiguration s_Config = new TrackingConfiguration("ThreadTracker");
        private static int s_CurrentSegment;

        /// <summary>Starts a background thread of this name running the work. Started from a thread with a dispatcher
        /// (the host's command thread, on which the Ops processor alone may be used), the work is handed to that
        /// dispatcher instead and runs on that thread once the current command is done.</summary>
        public static void RunThread(string name, ThreadStart work)
        {
            SynchronizationContext dispatcher = SynchronizationContext.Current;
            if (dispatcher != null)
            {
                dispatcher.Post(state => Track(name, () => work()), null);
                return;
            }
            var thread = new Thread(() => Track(name, () => work()));
            thread.Name = name;
            thread.IsBackground = true;
            lock (s_Lock)
            {
                s_Threads[name] = thread;
            }
            thread.Start();
        }

        /// <summary>Runs the work on a thread-pool thread.</summary>
        public static void RunThreadPool(string name, Action work)
        {
            ThreadPool.QueueUserWorkItem(state => Track(name, work));
        }

        /// <summary>Runs the work on the calling thread.</summary>
        public static void RunWork(string name, Action work)
        {
            Track(name, work);
        }

        /// <summary>Waits up to timeoutMs for the named thread to end.</summary>
        public static void Exit(string name, int timeoutMs)
        {
            Thread thread;
            lock (s_Lock)
            {
                if (!s_Threads.TryGetValue(name, out thread))
                {
                    return;
                }
            }
            if (thread != Thread.CurrentThread && thread.IsAlive)
            {
                thread.Join(timeoutMs);
            }
            lock (s_Lock)
            {
                if (!thread.IsAlive && s_Threads.ContainsKey(name) && s_Threads[name] == thread)
                {
                    s_Threads.Remove(name);
                }
            }
        }

        private static void Track(string name, Action work)
        {
            Statistics stats;
            lock (s_Lock)
            {
                if (!s_Statistics.TryGetValue(name, out stats))
                {
                    stats = new Statistics();
                    s_Statistics.Add(name, stats);
                }
                stats.Runs++;
                stats.Running++;
                s_CurrentSegment++;
            }

            Stopwatch watch = Stopwatch.StartNew();
            try
            {
                work();
            }
            finally
            {
                watch.Stop();
                lock (s_Lock)
                {
                    stats.Running--;
                    stats.TotalMs += watch.ElapsedMilliseconds;
                    stats.MaxMs = Math.Max(stats.MaxMs, watch.ElapsedMilliseconds);
                    if (s_Config.Enabled)
                    {
                        s_History.AddLast(string.Format("{0:HH:mm:ss.fff} {1} {2}ms thread {3}", DateTime.Now, name,
                            watch.ElapsedMilliseconds, Thread.CurrentThread.ManagedThreadId));
                        while (s_History.Count > HistorySize)
                        {
                            s_History.RemoveFirst();
                        }
                    }
                }
            }
        }

        /// <summary>Closes the current one-second segment of the work rate.</summary>
        public static void ProcessOneSecondTick()
        {
            lock (s_Lock)
            {
                s_Segments.Enqueue(s_CurrentSegment);
                s_CurrentSegment = 0;
                while (s_Segments.Count > SegmentCount)
                {
                    s_Segments.Dequeue();
                }
            }
        }

        public static void ClearAll()
        {
            ClearThreadHistory();
            ClearThreadStatistics();
            ClearTimeSegments();
            ClearWindowsTimings();
        }

        public static void ClearThreadHistory()
        {
            lock (s_Lock)
            {
                s_History.Clear();
            }
        }

        public static void ClearThreadStatistics()
        {
            lock (s_Lock)
            {
                foreach (string name in s_Statistics.Where(p => p.Value.Running == 0).Select(p => p.Key).ToList())
                {
                    s_Statistics.Remove(name);
                }
            }
        }

        public static void ClearTimeSegments()
        {
            lock (s_Lock)
            {
                s_Segments.Clear();
                s_CurrentSegment = 0;
            }
        }

        /// <summary>The process's thread timings are read fresh each time; nothing is kept to clear.</summary>
        public static void ClearWindowsTimings()
        {
        }

        public static string ConfigurationText
        {
            get { return s_Config.Text; }
        }

        public static void WriteConfiguration()
        {
            s_Config.Write();
        }

        public static void DeleteConfiguration()
        {
            s_Config.Delete();
        }

        public static void Reinitialize()
        {
            s_Config.Read();
        }

        public static void EnableAll()
        {
            s_Config.Enabled = true;
        }

        public static void DisableAll()
        {
            s_Config.Enabled = false;
        }

        public static string TimeSegmentsText
        {
            get
            {
                lock (s_Lock)
                {
                    return string.Join(" ", s_Segments.Select(s => s.ToString()).ToArray()) + Environment.NewLine;
                }
            }
        }

        public static string ThreadStatisticsText
        {
            get
            {
                lock (s_Lock)
                {
                    var sb = new StringBuilder();
                    foreach (KeyValuePair<string, Statistics> pair in s_Statistics.OrderBy(p => p.Key))
                    {
                        sb.AppendFormat("{0}: runs {1}, running {2}, total {3}ms, max {4}ms", pair.Key, pair.Value.Runs,
                            pair.Value.Running, pair.Value.TotalMs, pair.Value.MaxMs);
                        sb.AppendLine();
                    }
                    return sb.ToString();
                }
            }
        }

        public static string ThreadHistoryText
        {
            get
            {
                lock (s_Lock)
                {
                    return string.Join(Environment.NewLine, s_History.ToArray());
                }
            }
        }

        public static string WindowsThreadText
        {
            get
            {
                try
                {
                    return "Threads: " + Process.GetCurrentProcess().Threads.Count + Environment.NewLine;
                }
                catch (Exception e)
                {
                    return e.Message;
                }
            }
        }

        public static string WindowsThreadDetailText
        {
            get
            {
                try
                {
                    var sb = new StringBuilder();
                    foreach (ProcessThread thread in Process.GetCurrentProcess().Threads)
                    {
                        sb.AppendFormat("{0}: {1}", thread.Id, thread.ThreadState);
                        sb.AppendLine();
                    }
                    return sb.ToString();
                }
                catch (Exception e)
                {
                    return e.Message;
                }
            }
        }
    }
}
