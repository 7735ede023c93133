// Stand-in for the gateway host environment: configuration values (read from EGatewaySettings.json beside the
// running assembly, else the caller's defaults), paths, message handlers and the start/end timing logger.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Elmetor.EGatewayHandlerCommon;
using Newtonsoft.Json;

namespace Elmetor.LES.EGateway
{
    /// <summary>
    /// The key/value settings of EGatewaySettings.json (a flat JSON object), shared by the environment and the app settings.
    /// </summary>
    internal static class SettingsStore
    {
        private static readonly object sLock = new object();
        private static Dictionary<string, string> sValues;

        public static string FilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EGatewaySettings.json"); }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (sValues == null)
                {
                    Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    if (File.Exists(FilePath))
                    {
                        Dictionary<string, object> read = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath));
                        if (read != null)
                        {
                            foreach (KeyValuePair<string, object> pair in read)
                            {
                                values[pair.Key] = pair.Value == null ? null : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                            }
                        }
                    }
                    sValues = values;
                }
                return sValues;
            }
        }

        public static string Get(string key, string defaultValue)
        {
            lock (sLock)
            {
                string value;
                if (key != null && Values.TryGetValue(key, out value) && value != null)
                {
                    return value;
                }
                return defaultValue;
            }
        }

        public static void Set(string key, string value)
        {
            lock (sLock)
            {
                Values[key] = value;
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
            }
        }
    }

    public class EGatewayEnvironment
    {
        private static readonly EGatewayEnvironment sInstance = new EGatewayEnvironment();
        private readonly Dictionary<int, object> mHandlers = new Dictionary<int, object>();

        public static EGatewayEnvironment Instance
        {
            get { return sInstance; }
        }

        /// <summary>
        /// Reads one configuration value (key, default).
        /// </summary>
        public Func<string, string, string> GetConfigValue = SettingsStore.Get;

        private EGatewayEnvironment()
        {
            mHandlers[(int)EGatewayAppParams.OPERAND_IDENT_ENUM.OPERAND_OPS_REPORT_MSG_HANDLER_ID] = new Elmetor.LocalReporting.LocalReportHandler();
        }

        public int GetIntConfigValue(string key, int defaultValue)
        {
            int value;
            return int.TryParse(GetConfigValue(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public bool GetBoolConfigValue(string key, bool defaultValue = false)
        {
            string text = GetConfigValue(key, null);
            if (text == null)
            {
                return defaultValue;
            }
            bool value;
            if (bool.TryParse(text, out value))
            {
                return value;
            }
            return text.Trim() == "1" ? true : text.Trim() == "0" ? false : defaultValue;
        }

        /// <summary>
        /// The folder of that name under the folder of the running assembly.
        /// </summary>
        public string MapPath(string relativePath)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relativePath ?? string.Empty);
        }

        public object GetMessageHandlerManagerHandler(int handlerId)
        {
            object handler;
            return mHandlers.TryGetValue(handlerId, out handler) ? handler : null;
        }
    }

    /// <summary>
    /// Logs a start line when made and an end line with the elapsed time (less the time spent waiting on the user).
    /// </summary>
    public class CStartAndEndLogger
    {
        private readonly string mText;
        private readonly EGatewayAppParams.LOG_ZONE_INDEX mZone;
        private readonly ELogLevel mEndLevel;
        private readonly Stopwatch mWatch = Stopwatch.StartNew();
        private readonly Stopwatch mUserWait = new Stopwatch();
        private bool mEnded;

        /// <summary>Elapsed milliseconds below which the end line is not written.</summary>
        public int mMinLogTime;

        public CStartAndEndLogger(string text, EGatewayAppParams.LOG_ZONE_INDEX zone)
            : this(text, zone, ELogLevel.DEBUG, ELogLevel.DEBUG)
        {
        }

        public CStartAndEndLogger(string text, EGatewayAppParams.LOG_ZONE_INDEX zone, ELogLevel startLevel, ELogLevel endLevel)
        {
            mText = text;
            mZone = zone;
            mEndLevel = endLevel;
            LogUtils.LogToZone(startLevel, zone, "Start: " + text, ErrorCode.None);
        }

        public void Log(string message)
        {
            LogUtils.LogToZone(mEndLevel, mZone, mText + ": " + message, ErrorCode.None);
        }

        /// <summary>
        /// Logs the time since the tick and sets the tick to now.
        /// </summary>
        public void AppendTiming(ref uint tick, string message)
        {
            uint now = (uint)Environment.TickCount;
            Log(string.Format("{0} {1} ms", message, unchecked(now - tick)));
            tick = now;
        }

        public void UserWait()
        {
            mUserWait.Start();
        }

        public void EndUserWait()
        {
            mUserWait.Stop();
        }

        public void End()
        {
            End(string.Empty);
        }

        public void End(string result)
        {
            if (mEnded)
            {
                return;
            }
            mEnded = true;
            long elapsed = mWatch.ElapsedMilliseconds - mUserWait.ElapsedMilliseconds;
            if (elapsed >= mMinLogTime)
            {
                LogUtils.LogToZone(mEndLevel, mZone, string.Format("End: {0} {1} ({2} ms)", mText, result, elapsed), ErrorCode.None);
            }
        }
    }
}
