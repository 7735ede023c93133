// Stand-in for the common utilities: setting key names, the workstation "registry" (read from EGatewaySettings.json beside the running assembly) and the check sharing log.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using SimphonyUtilities.Settings;

namespace SimphonyUtilities.Common
{
    /// <summary>Keys of the application settings.</summary>
    public static class AppSettingsKeyConstants
    {
        public const string ALLOW_CASH_MANAGEMENT_ON_CE = "ALLOW_CASH_MANAGEMENT_ON_CE";
        public const string COIN_DISPENSE_RETRY_PAUSE = "COIN_DISPENSE_RETRY_PAUSE";
        public const string CP_SERVICE_ID = "CP_SERVICE_ID";
        public const string DCAL_SERVICE_ID = "DCAL_SERVICE_ID";
        public const string DEBUG_EXTENSIBILITY = "DEBUG_EXTENSIBILITY";
        public const string DEBUG_INITIAL_CONNECTIONSTATUS_WAIT_TIME_IN_SEC = "DEBUG_INITIAL_CONNECTIONSTATUS_WAIT_TIME_IN_SEC";
        public const string DEBUG_PING_TIMEOUT_MS = "DEBUG_PING_TIMEOUT_MS";
        public const int DEFAULT_OPEN_CHECK_SLU_DELAY_SECONDS = 0;
        public const string DISPLAY_OWNER_ID_IN_SLU = "DISPLAY_OWNER_ID_IN_SLU";
        public const string ENABLE_MENU_ITEM_ORDERER_LOG = "ENABLE_MENU_ITEM_ORDERER_LOG";
        public const string ENGAGE_SIMULATED = "ENGAGE_SIMULATED";
        public const string KDS_CONTROLLER_SERVICE_ID = "KDS_CONTROLLER_SERVICE_ID";
        public const string MAX_AUTOFIRE_CHECK_PER_SESSION = "MAX_AUTOFIRE_CHECK_PER_SESSION";
        public const string NUMBER_OF_RETRY_COIN_DISPENSE = "NUMBER_OF_RETRY_COIN_DISPENSE";
        public const string OCB_DELAY = "OCB_DELAY";
        public const string OPEN_CHECK_SLU_DELAY = "OPEN_CHECK_SLU_DELAY";
        public const string OPS_DB_DOWNLOAD_ON_STARTUP = "OPS_DB_DOWNLOAD_ON_STARTUP";
        public const string OPS_DEBUG_QUEBEC_SRM = "OPS_DEBUG_QUEBEC_SRM";
        public const string OPS_FAKE_WEIGHT_FROM_SCALE = "OPS_FAKE_WEIGHT_FROM_SCALE";
        public const string OPS_JOURNAL_PRINTER = "OPS_JOURNAL_PRINTER";
        public const string OPS_NO_CM_LITE = "OPS_NO_CM_LITE";
        public const string OPS_PRETEND_PRINTER_IS_A_SLIP_PRINTER = "OPS_PRETEND_PRINTER_IS_A_SLIP_PRINTER";
        public const string OPS_QUEBEC_SRM_CERTIFICATION = "OPS_QUEBEC_SRM_CERTIFICATION";
        public const string OPS_SEND_DOC_EVENTS_TO_FILE_PRINTERS = "OPS_SEND_DOC_EVENTS_TO_FILE_PRINTERS";
        public const string PCD_DELAY = "PCD_DELAY";
        public const string SILENT_OFFLINE_LOAD = "SILENT_OFFLINE_LOAD";
        public const string THEME = "THEME";
        public const string TILE_USER_INTERFACE = "TILE_USER_INTERFACE";
        public const string WSTATION_SERVICE_ID = "WSTATION_SERVICE_ID";
    }

    /// <summary>Names of the workstation's registry values.</summary>
    public static class RegistryKeyConstants
    {
        public const string ALLOW_ONLINE_FIND_CHECK = "ALLOW_ONLINE_FIND_CHECK";
        public const string AUTO_SIGN_IN = "AUTO_SIGN_IN";
        public const string COMMAND_STACK_TRACE = "COMMAND_STACK_TRACE";
        public const string DEBUG_QUEBEC_SRM = "DEBUG_QUEBEC_SRM";
        public const string DISABLE_EXTENSIBILITY = "DISABLE_EXTENSIBILITY";
        public const string DISABLE_EXTENSION_APP_LIST = "DISABLE_EXTENSION_APP_LIST";
        public const string FIND_CHECK_GUID = "FIND_CHECK_GUID";
        public const string MENU_ITEM_ORDERER_DEBUG = "MENU_ITEM_ORDERER_DEBUG";
        public const string NUM_COLS_TO_PRINT = "NUM_COLS_TO_PRINT";
        public const string NUM_LINES_TO_PRINT = "NUM_LINES_TO_PRINT";
        public const string PRINT_TEST = "PRINT_TEST";
        public const string SHOW_ALL_COMMANDS = "SHOW_ALL_COMMANDS";
        public const string USE_OPS_AUTH = "USE_OPS_AUTH";
        public const string USE_OPS_INITIAL_AUTH = "USE_OPS_INITIAL_AUTH";
        public const string USE_OPS_REAUTH = "USE_OPS_REAUTH";
    }

    /// <summary>
    /// Workstation registry values, read from the "PosClient." and "EMC." entries of EGatewaySettings.json;
    /// a value that is not there gives the caller's default.
    /// </summary>
    public static class RegistryUtils
    {
        private static bool s_AutoRotation = true;

        public static bool GetPosClientBoolValue(string key, bool defaultValue)
        {
            return SettingsFile.GetBool("PosClient", key, defaultValue);
        }

        public static int GetPosClientIntValue(string key, int defaultValue)
        {
            return SettingsFile.GetInt("PosClient", key, defaultValue);
        }

        public static string GetPosClientStringValue(string key, string defaultValue)
        {
            return SettingsFile.GetString("PosClient", key, defaultValue);
        }

        public static bool GetEMCBoolValue(string key, bool defaultValue)
        {
            return SettingsFile.GetBool("EMC", key, defaultValue);
        }

        /// <summary>Switches the screen auto-rotation setting; returns true once it is switched.</summary>
        public static bool toggleScreenRotation()
        {
            s_AutoRotation = !s_AutoRotation;
            return true;
        }
    }
}

namespace SimphonyUtilities.Common.CheckSharingLog
{
    /// <summary>The log of checks shared between workstations, kept in memory.</summary>
    public static class CSLog
    {
        private static readonly Dictionary<long, string> s_WsNames = new Dictionary<long, string>();

        /// <summary>The entries of the log, oldest first.</summary>
        public static System.Collections.ICollection Entries
        {
            get { return global::SimphonyUtilities.CheckSharingLog.CSLog; }
        }

        public static void Add(string text)
        {
            global::SimphonyUtilities.CheckSharingLog.Add(text);
        }

        /// <summary>Adds each line of the text as its own entry.</summary>
        public static void AddMultiLine(string text)
        {
            foreach (string line in (text ?? string.Empty).Split(new[] { "\r\n", "\n\r", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries))
            {
                Add(line);
            }
        }

        public static void Reset()
        {
            global::SimphonyUtilities.CheckSharingLog.Clear();
        }

        public static string FormatAsText(bool withHeaders)
        {
            var sb = new StringBuilder();
            if (withHeaders)
            {
                sb.AppendLine("ID\tThread\tTime\tMessage");
            }
            lock (global::SimphonyUtilities.CheckSharingLog.CSLog)
            {
                foreach (Elmetor.PosCore.DataStore.DbRecords.CheckSharingLogEntry entry in global::SimphonyUtilities.CheckSharingLog.CSLog)
                {
                    sb.AppendFormat("{0}\t{1}\t{2:HH:mm:ss.fff}\t{3}", entry.MessageId, entry.ThreadId, entry.Time, entry.Text);
                    sb.AppendLine();
                }
            }
            return sb.ToString();
        }

        /// <summary>The name shown for a workstation id: "WS" and the id.</summary>
        public static string GetWsName(long wsId)
        {
            lock (s_WsNames)
            {
                string name;
                if (!s_WsNames.TryGetValue(wsId, out name))
                {
                    name = "WS" + wsId;
                    s_WsNames.Add(wsId, name);
                }
                return name;
            }
        }
    }
}

namespace SimphonyUtilities
{
    /// <summary>Holds the check sharing log; CSLog is the list of entries, oldest first.</summary>
    public static class CheckSharingLog
    {
        private const int MaxEntries = 1000;

        private static long s_NextId = 1;

        public static readonly LinkedList<Elmetor.PosCore.DataStore.DbRecords.CheckSharingLogEntry> CSLog = new LinkedList<Elmetor.PosCore.DataStore.DbRecords.CheckSharingLogEntry>();

        internal static void Add(string text)
        {
            lock (CSLog)
            {
                CSLog.AddLast(new Elmetor.PosCore.DataStore.DbRecords.CheckSharingLogEntry
                {
                    MessageId = s_NextId++,
                    ThreadId = Thread.CurrentThread.ManagedThreadId,
                    Time = DateTime.Now,
                    Text = text,
                });
                while (CSLog.Count > MaxEntries)
                {
                    CSLog.RemoveFirst();
                }
            }
        }

        internal static void Clear()
        {
            lock (CSLog)
            {
                CSLog.Clear();
            }
        }
    }
}

namespace SimphonyUtilities.Common
{
    public static class NameExtensions
    {
        /// <summary>The identifier made readable (as TranslatedText.FixifyName).</summary>
        public static string FixifyName(this string name)
        {
            return global::Elmetor.PosCore.Common.Classes.TranslatedText.FixifyName(name);
        }
    }
}

namespace SimphonyUtilities.Common
{
    /// <summary>time_t values: seconds since 1970-01-01 UTC.</summary>
    public static class TimeTExtensions
    {
        private static readonly DateTime sEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime TimeTToDateTime(this long timeT)
        {
            return sEpoch.AddSeconds(timeT);
        }

        public static long DateTimeToTimeT(this DateTime time)
        {
            return (long)(time.ToUniversalTime() - sEpoch).TotalSeconds;
        }
    }
}

namespace SimphonyUtilities.Common
{
    public static class StopwatchTiming
    {
        /// <summary>Times the action: starts the watch, runs it, stops the watch and gives the watch back.</summary>
        public static System.Diagnostics.Stopwatch Time(this System.Diagnostics.Stopwatch watch, Action action)
        {
            watch.Start();
            try
            {
                action();
            }
            finally
            {
                watch.Stop();
            }
            return watch;
        }
    }
}
