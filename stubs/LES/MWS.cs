// Stand-in for the workstation service utilities and job scheduler: app settings (EGatewaySettings.json),
// performance switches, detail timing and a timer-driven job queue with per-job statistics.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;

namespace Elmetor.LES.MWS.Utils
{
    public class AppSettings
    {
        public enum EAppSettingFileChoice
        {
            EGatewayConfig,
            WEB_CONFIG
        }

        private static readonly AppSettings sInstance = new AppSettings();

        public static AppSettings GetInstance()
        {
            return sInstance;
        }

        public string GetValue(string key, string defaultValue)
        {
            return SettingsStore.Get(key, defaultValue);
        }

        public int GetValue(string key, int defaultValue)
        {
            int value;
            return int.TryParse(SettingsStore.Get(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public bool GetValue(string key, bool defaultValue)
        {
            string text = SettingsStore.Get(key, null);
            bool value;
            if (text != null && bool.TryParse(text, out value))
            {
                return value;
            }
            return text == null ? defaultValue : text.Trim() == "1";
        }

        /// <summary>
        /// Both setting files are the one settings file of this stand-in.
        /// </summary>
        public void SetValue(EAppSettingFileChoice file, string key, string value)
        {
            SettingsStore.Set(key, value);
        }
    }

    public static class PerformanceSettings
    {
        /// <summary>Setting "PerformanceTesting".</summary>
        public static bool IsPerformanceTesting()
        {
            return EGatewayEnvironment.Instance.GetBoolConfigValue("PerformanceTesting", false);
        }
    }

    /// <summary>
    /// Detail timing: each start hands out a token; the stop logs the time since its start.
    /// </summary>
    public class StopWatch
    {
        private static readonly StopWatch sInstance = new StopWatch();
        private readonly Dictionary<int, Stopwatch> mRunning = new Dictionary<int, Stopwatch>();
        private int mNextToken;

        public static StopWatch GetInstance()
        {
            return sInstance;
        }

        public int DtlTimingStart(string context)
        {
            lock (mRunning)
            {
                int token = ++mNextToken;
                mRunning[token] = Stopwatch.StartNew();
                return token;
            }
        }

        public void DtlTimingStop(int token, string context)
        {
            Stopwatch watch;
            lock (mRunning)
            {
                if (!mRunning.TryGetValue(token, out watch))
                {
                    return;
                }
                mRunning.Remove(token);
            }
            LogUtils.LogToZone(ELogLevel.LOG_TIMING, EGatewayAppParams.LOG_ZONE_INDEX.TIMING,
                string.Format("{0}: {1} ms", context, watch.ElapsedMilliseconds), ErrorCode.None);
        }
    }
}

namespace Elmetor.LES.MWS.SystemServices.Jobs
{
    /// <summary>
    /// A job run by the job processor: first after FirstTimeMs, then every RecurrTimeMs (0: once) up to Count runs (0: no limit).
    /// </summary>
    public abstract class Job
    {
        public object Context { get; private set; }
        public int FirstTimeMs { get; private set; }
        public int RecurrTimeMs { get; private set; }
        public int Count { get; private set; }

        protected Job(object context, int firstTimeMs = 0, int recurrTimeMs = 0, int count = 0)
        {
            Context = context;
            FirstTimeMs = firstTimeMs;
            RecurrTimeMs = recurrTimeMs;
            Count = count;
        }

        public abstract void Run();
    }

    public class JobQueueItem
    {
        internal Job mJob;
        internal Timer mTimer;
        internal int mNumber;
        internal int mRunCount;
        internal int mExceptionCount;
        internal long mLastRunMs;
        internal long mMinRunMs = long.MaxValue;
        internal long mMaxRunMs;
        internal long mTotalMs;
        internal DateTime mLastRun;
        internal bool mCancelled;

        public Job Job
        {
            get { return mJob; }
        }
    }

    public static class JobProcessor
    {
        private static readonly List<JobQueueItem> sItems = new List<JobQueueItem>();
        private static int sNextNumber;

        public static JobQueueItem QueueJob(Job job)
        {
            JobQueueItem item = new JobQueueItem();
            item.mJob = job;
            lock (sItems)
            {
                item.mNumber = ++sNextNumber;
                sItems.Add(item);
            }
            int period = job.RecurrTimeMs > 0 ? job.RecurrTimeMs : Timeout.Infinite;
            item.mTimer = new Timer(state => RunItem(item), null, Math.Max(0, job.FirstTimeMs), period);
            return item;
        }

        public static void CancelJob(JobQueueItem item)
        {
            if (item == null)
            {
                return;
            }
            item.mCancelled = true;
            if (item.mTimer != null)
            {
                item.mTimer.Dispose();
            }
            lock (sItems)
            {
                sItems.Remove(item);
            }
        }

        private static void RunItem(JobQueueItem item)
        {
            if (item.mCancelled)
            {
                return;
            }
            Stopwatch watch = Stopwatch.StartNew();
            try
            {
                item.mJob.Run();
            }
            catch (Exception ex)
            {
                item.mExceptionCount++;
                LogUtils.LogException("Job " + item.mJob.GetType().Name, ex, ErrorCode.Exception);
            }
            long ms = watch.ElapsedMilliseconds;
            lock (sItems)
            {
                item.mRunCount++;
                item.mLastRunMs = ms;
                item.mMinRunMs = Math.Min(item.mMinRunMs, ms);
                item.mMaxRunMs = Math.Max(item.mMaxRunMs, ms);
                item.mTotalMs += ms;
                item.mLastRun = DateTime.Now;
            }
            bool done = item.mJob.RecurrTimeMs <= 0 || (item.mJob.Count > 0 && item.mRunCount >= item.mJob.Count);
            if (done)
            {
                CancelJob(item);
            }
        }

        internal static List<JobQueueItem> Snapshot()
        {
            lock (sItems)
            {
                return sItems.ToList();
            }
        }
    }

    public class JobProcessorDiagnosticsRecord
    {
        public string Number { get; set; }
        public string Name { get; set; }
        public string RunCountText { get; set; }
        public string LastRunMSText { get; set; }
        public string MinRunMSText { get; set; }
        public string MaxRunMSText { get; set; }
        public string AvgRunMSText { get; set; }
        public string TotalConsumedMSText { get; set; }
        public string FirstAndRecurrSecText { get; set; }
        public string LastRunDateTimeText { get; set; }
        public string ExceptionCountText { get; set; }
    }

    public static class JobProcessorDiagnostics
    {
        public static List<JobProcessorDiagnosticsRecord> GetAllJobsSnapshot()
        {
            List<JobProcessorDiagnosticsRecord> records = new List<JobProcessorDiagnosticsRecord>();
            foreach (JobQueueItem item in JobProcessor.Snapshot())
            {
                JobProcessorDiagnosticsRecord rec = new JobProcessorDiagnosticsRecord();
                rec.Number = item.mNumber.ToString(CultureInfo.InvariantCulture);
                rec.Name = item.mJob.GetType().Name;
                rec.RunCountText = item.mRunCount.ToString(CultureInfo.InvariantCulture);
                rec.LastRunMSText = item.mLastRunMs.ToString(CultureInfo.InvariantCulture);
                rec.MinRunMSText = (item.mRunCount == 0 ? 0 : item.mMinRunMs).ToString(CultureInfo.InvariantCulture);
                rec.MaxRunMSText = item.mMaxRunMs.ToString(CultureInfo.InvariantCulture);
                rec.AvgRunMSText = (item.mRunCount == 0 ? 0 : item.mTotalMs / item.mRunCount).ToString(CultureInfo.InvariantCulture);
                rec.TotalConsumedMSText = item.mTotalMs.ToString(CultureInfo.InvariantCulture);
                rec.FirstAndRecurrSecText = string.Format(CultureInfo.InvariantCulture, "{0}/{1}", item.mJob.FirstTimeMs / 1000, item.mJob.RecurrTimeMs / 1000);
                rec.LastRunDateTimeText = item.mRunCount == 0 ? string.Empty : item.mLastRun.ToString("G", CultureInfo.InvariantCulture);
                rec.ExceptionCountText = item.mExceptionCount.ToString(CultureInfo.InvariantCulture);
                records.Add(rec);
            }
            return records;
        }
    }
}
