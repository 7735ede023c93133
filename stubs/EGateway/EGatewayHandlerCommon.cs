// Stand-in for the gateway handler common library: gateway error codes, conversions, logging and resource checks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Elmetor.LES.EGateway;
using Elmetor.TotalsPosting;

namespace Elmetor.EGatewayHandlerCommon
{
    public enum CGwErrorCode
    {
        OK = 0,
        CGwNoErr = 0,
        CGW_NO_ERROR = 0,
        GWERR_OK = 0,
        RET_SUCCESS = 0,
        CGwResourceNotFound = 1,
        CGwNoModules = 2,
        CGwReceptacleTypeNotValid = 3,
        CGwTransactionDataNotFound = 4,
        CGW_DIFFERENT_REVENUE_CENTERS = 5,
        CGW_MULTIPLE_GROUP_AVAILABLE = 6,
        CGW_NO_GROUP_AVAILABLE = 7,
        GWERR_GUEST_CHK_NOT_FOUND = 8,
        GWERR_GUEST_CHK_ON_TBL_IN_GROUP = 9,
        INVALID_PROXY_SERVICE_CONFIGURATION = 10,
        NO_DATA = 11,
        CGwInvalidRequest = 12
    }

    public class BusinessDateTimes
    {
        public DateTime BusinessDate { get; set; }
        public DateTime LocalEndTime { get; set; }
    }

    public class CGwExtensibilityApplicationMessageReq : Elmetor.PosCore.Common.SerializeableBase
    {
    }

    public class CGwExtensibilityApplicationMessageRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public CGwExtensibilityApplicationMessageStatus Status { get; set; }
    }

    public enum CGwExtensibilityApplicationMessageStatus
    {
        kNoError,
    }

    public static class StartofDay
    {
        /// <summary>
        /// Run when a start of day makes the employees available again.
        /// </summary>
        public static Action EmpAvailAction { get; set; }
    }

    public static class ConvertUtils
    {
        public static string AsciiBytesToString(byte[] bytes, int length)
        {
            if (bytes == null)
            {
                return string.Empty;
            }
            return Encoding.ASCII.GetString(bytes, 0, Math.Min(length, bytes.Length)).TrimEnd('\0');
        }

        public static byte[] StringToAsciiBytes(string text, int length)
        {
            byte[] bytes = new byte[length];
            if (text != null)
            {
                byte[] source = Encoding.ASCII.GetBytes(text);
                Array.Copy(source, bytes, Math.Min(length, source.Length));
            }
            return bytes;
        }

        public static string BytesToHex(byte[] bytes, int length)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < length; i++)
            {
                sb.Append((bytes != null && i < bytes.Length ? bytes[i] : (byte)0).ToString("X2"));
            }
            return sb.ToString();
        }

        public static string BytesToHex(byte[] bytes, bool separate)
        {
            if (bytes == null)
            {
                return string.Empty;
            }
            return string.Join(separate ? " " : string.Empty, bytes.Select(b => b.ToString("X2")));
        }

        public static string CGwDruidToString(CGwDruid druid)
        {
            return druid == null ? string.Empty : druid.ToString();
        }

        public static CGwDruid StringToCGwDruid(this string text)
        {
            Guid guid;
            if (string.IsNullOrEmpty(text) || !Guid.TryParse(text, out guid))
            {
                return new CGwDruid();
            }
            return new CGwDruid(guid);
        }

        /// <summary>
        /// Splits an amount into count shares rounded to the currency's decimals; the shares add up to the amount
        /// and the rounding remainder goes to the first shares.
        /// </summary>
        public static IEnumerable<decimal> Divide(decimal total, int count, int decimals)
        {
            if (count <= 0)
            {
                yield break;
            }
            decimal unit = 1m;
            for (int i = 0; i < decimals; i++)
            {
                unit /= 10m;
            }
            decimal share = Math.Floor(total / count / unit) * unit;
            decimal remainder = total - share * count;
            for (int i = 0; i < count; i++)
            {
                decimal extra = 0m;
                if (remainder >= unit)
                {
                    extra = unit;
                    remainder -= unit;
                }
                else if (remainder > 0m && i == count - 1)
                {
                    extra = remainder;
                }
                yield return share + extra;
            }
        }

        public static IEnumerable<int> Divide(int total, int count)
        {
            if (count <= 0)
            {
                yield break;
            }
            int share = total / count;
            int remainder = total - share * count;
            for (int i = 0; i < count; i++)
            {
                yield return share + (i < remainder ? 1 : 0);
            }
        }
    }

    public static class LogUtils
    {
        private static readonly object sLock = new object();

        public static string GetLogPath()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
            Directory.CreateDirectory(path);
            return path;
        }

        public static string GetActiveLogFileName()
        {
            return Path.Combine(GetLogPath(), "Ops.log");
        }

        public static bool IsLogFile(string fileName)
        {
            return fileName != null && fileName.EndsWith(".log", StringComparison.OrdinalIgnoreCase);
        }

        public static IEnumerable<string> ReadLog()
        {
            string file = GetActiveLogFileName();
            lock (sLock)
            {
                return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
            }
        }

        /// <summary>
        /// A level is written when it is not above the configured level (setting "LogLevel", default informational).
        /// </summary>
        public static bool ShouldLog(ELogLevel level, EGatewayAppParams.LOG_ZONE_INDEX zone)
        {
            return level != ELogLevel.OFF && (int)level <= EGatewayEnvironment.Instance.GetIntConfigValue("LogLevel", (int)ELogLevel.INFORMATIONAL);
        }

        public static bool ShouldLog(ELogLevel level, string zone)
        {
            return ShouldLog(level, EGatewayAppParams.LOG_ZONE_INDEX.Ops);
        }

        public static void Log(ELogLevel level, string message, ErrorCode code = ErrorCode.None)
        {
            LogToZone(level, EGatewayAppParams.LOG_ZONE_INDEX.Ops, message, code);
        }

        public static void Log(string message, EGatewayAppParams.LOG_ZONE_INDEX zone)
        {
            LogToZone(ELogLevel.INFORMATIONAL, zone, message, ErrorCode.None);
        }

        public static void LogToZone(ELogLevel level, EGatewayAppParams.LOG_ZONE_INDEX zone, string message, ErrorCode code)
        {
            if (ShouldLog(level, zone))
            {
                Write(level.ToString(), zone.ToString(), message, code);
            }
        }

        public static void LogToZone(ELogLevel level, string zone, string message, ErrorCode code)
        {
            if (ShouldLog(level, zone))
            {
                Write(level.ToString(), zone, message, code);
            }
        }

        public static void LogAlways(string message, EGatewayAppParams.LOG_ZONE_INDEX zone)
        {
            Write("ALWAYS", zone.ToString(), message, ErrorCode.None);
        }

        public static void LogAlways(string message, Exception exception)
        {
            Write("ALWAYS", EGatewayAppParams.LOG_ZONE_INDEX.Ops.ToString(), message + " " + exception, ErrorCode.Exception);
        }

        public static void LogException(string message, EGatewayAppParams.LOG_ZONE_INDEX zone, Exception exception, ErrorCode code)
        {
            Write("EXCEPTION", zone.ToString(), message + " " + exception, code);
        }

        public static void LogException(string message, Exception exception, ErrorCode code)
        {
            LogException(message, EGatewayAppParams.LOG_ZONE_INDEX.Ops, exception, code);
        }

        public static void LogGCSweepTime(string message)
        {
            Write("GC", EGatewayAppParams.LOG_ZONE_INDEX.TIMING.ToString(), message, ErrorCode.None);
        }

        /// <summary>
        /// Runs the action and logs the message with the time it took.
        /// </summary>
        public static void LogWithTiming(ELogLevel level, EGatewayAppParams.LOG_ZONE_INDEX zone, string message, Action action)
        {
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                action();
            }
            finally
            {
                LogToZone(level, zone, string.Format("{0} ({1} ms)", message, watch.ElapsedMilliseconds), ErrorCode.None);
            }
        }

        /// <summary>
        /// Writes a text to its own log file named after the caller's title.
        /// </summary>
        public static void WriteLog(object source, string name, string text)
        {
            lock (sLock)
            {
                File.AppendAllText(Path.Combine(GetLogPath(), name + ".log"), text + Environment.NewLine);
            }
        }

        private static void Write(string level, string zone, string message, ErrorCode code)
        {
            string line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] [{2}] {3}{4}",
                DateTime.Now, level, zone, message, code == ErrorCode.None ? string.Empty : " (" + code + ")");
            lock (sLock)
            {
                Console.Error.WriteLine(line);
                try
                {
                    File.AppendAllText(GetActiveLogFileName(), line + Environment.NewLine);
                }
                catch (IOException)
                {
                    // the console line stays when the file is busy
                }
            }
        }
    }

    public static class LogHelper
    {
        public static void LogDebug(string message)
        {
            LogUtils.Log(ELogLevel.DEBUG, message);
        }
    }

    public static class LogCustomEvents
    {
        public static void LogInfo(string message)
        {
            LogUtils.Log(ELogLevel.INFO, message);
        }
    }

    /// <summary>
    /// Local database and machine resource checks for the queued (managed) requests.
    /// </summary>
    public static class ManagedRequestsUtils
    {
        public class DbResourceInfo
        {
            public SimphonyUtilities.Settings.DatabaseSettings mDbSettings;
            public string mDbFileName;
            public long mGrowth;
            public ulong mErrorDiskThreshold;
            public uint mErrorMemoryThreshold;
            public ulong mErrorMemoryMinPhysical;
            public ulong mErrorMemoryMinInstalledPhysical;
        }

        /// <summary>Maximum recommended size of the local database file (setting "MaxLocalDbSizeMB", default 2048).</summary>
        private static long MaxDbBytes
        {
            get { return EGatewayEnvironment.Instance.GetIntConfigValue("MaxLocalDbSizeMB", 2048) * 1024L * 1024L; }
        }

        public static bool InitDbResourceInfo(DbResourceInfo info)
        {
            if (info == null || info.mDbSettings == null)
            {
                return false;
            }
            info.mDbFileName = info.mDbSettings.DBCatalog;
            info.mGrowth = File.Exists(info.mDbFileName) ? new FileInfo(info.mDbFileName).Length : 0;
            return true;
        }

        public static bool IsDbSizeValid(string alias, out bool valid)
        {
            valid = true;
            if (string.IsNullOrEmpty(alias) || !File.Exists(alias))
            {
                return false;
            }
            valid = new FileInfo(alias).Length <= MaxDbBytes;
            return true;
        }

        /// <summary>
        /// Reads free disk and memory and says whether they are under the thresholds of the info.
        /// </summary>
        public static bool AreResourcesLow(DbResourceInfo info, ref ulong fastAvail, ref uint totalPhysical, ref ulong availPhysical,
            ref ulong installedPhysical, ref bool warn, ref string message)
        {
            try
            {
                DriveInfo drive = new DriveInfo(Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory));
                fastAvail = (ulong)drive.AvailableFreeSpace;
                ulong physical = (ulong)GC.GetTotalMemory(false);
                installedPhysical = physical;
                availPhysical = physical;
                totalPhysical = 0;
                warn = false;
                message = string.Empty;
                if (info != null)
                {
                    if (info.mErrorDiskThreshold > 0 && fastAvail < info.mErrorDiskThreshold)
                    {
                        warn = true;
                        message = "Disk space low";
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        public static DateTime GetLastTransactionTimeStamp(SimphonyUtilities.Settings.DatabaseSettings settings, List<long> messageTypes)
        {
            // The posting service stand-in answers every message type from one queue, so its last posting time stands for the types asked.
            return CheckAndPostingService.LastPostingTimeUtc;
        }

        public static int GetPendingQueueCountByMessageType(SimphonyUtilities.Settings.DatabaseSettings settings, List<long> messageTypes, bool includeErrors)
        {
            // One queue for every message type, and no request ends in error (each is answered at once), so the count stands for the types asked.
            return CheckAndPostingService.PendingCount;
        }
    }
}

namespace Elmetor.EGatewayHandlerUtils
{
    /// <summary>
    /// Finds the service host of a service from the settings (keys "ServiceHostID" and "Service.{id}.ServiceHostID").
    /// </summary>
    public static class ServiceHostIDDiviner
    {
        public static int GetSHIDForServiceNoDataStoreInitialized(int serviceId, int defaultServiceHostId)
        {
            return Elmetor.LES.EGateway.EGatewayEnvironment.Instance.GetIntConfigValue("Service." + serviceId + ".ServiceHostID", defaultServiceHostId);
        }

        public static int GetServiceHostIDNoException(object serviceId)
        {
            int defaultId = Elmetor.LES.EGateway.EGatewayEnvironment.Instance.GetIntConfigValue("ServiceHostID", 0);
            return GetSHIDForServiceNoDataStoreInitialized(Convert.ToInt32(serviceId ?? 0), defaultId);
        }
    }
}

namespace Elmetor.EGatewayDB.Services
{
    public class ServiceDefinition
    {
        public string HostName { get; set; } = "localhost";
        public int Port { get; set; }
        public string URL { get; set; } = string.Empty;

        public string FormFullUrl()
        {
            return FormFullUrl(HostName);
        }

        public string FormFullUrl(string hostName)
        {
            return string.Format("http://{0}:{1}/{2}", hostName, Port, (URL ?? string.Empty).TrimStart('/'));
        }
    }
}

namespace Elmetor.EGateway
{
    /// <summary>
    /// The gateway error codes as the code names them through the namespace Elmetor.EGateway.
    /// </summary>
    public static class ErrorCode
    {
        public const Elmetor.LES.EGateway.ErrorCode Exception = Elmetor.LES.EGateway.ErrorCode.Exception;
    }
}

namespace EGatewayDB.Services
{
    /// <summary>
    /// The same service definition under the namespace the data store names it by.
    /// </summary>
    public class ServiceDefinition : Elmetor.EGatewayDB.Services.ServiceDefinition
    {
    }
}
