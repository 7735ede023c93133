/*
 * Provides static logging helpers for the command-module log zone, and a CStartAndEndLogger
 * subclass for the ops zone. The fixed-message methods call LogUtils directly at a set level. The
 * level-specific methods take a string-producing delegate and route it through the private Log,
 * which asks LogUtils.ShouldLog first. As a result, the message is built only when that level is
 * enabled for the zone. CLogger turns a command or PosCore result into the text handed to the base
 * End.
 */
using System;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops
{
    /// <summary>
    /// Class for CommandModule (Command Abstraction Layer) logger
    /// </summary>
    public class CMLogger
    {
        public static void LogAlways(string message)
        {
            // No level is passed here, unlike the other methods; the level used is left to
            // LogUtils.LogAlways.
            LogUtils.LogAlways(message, EGatewayAppParams.LOG_ZONE_INDEX.LZ_CA_COMMANDMODULE);
        }

        public static void LogAlwaysInfo(string message)
        {
            LogUtils.LogToZone(ELogLevel.INFORMATIONAL, EGatewayAppParams.LOG_ZONE_INDEX.LZ_CA_COMMANDMODULE, message, ErrorCode.EC_NO_ERROR);
        }

        public static void LogAlwaysError(string message)
        {
            // Writes at CRITICAL, whereas Log(message, ex) below uses ERROR.
            LogUtils.LogToZone(ELogLevel.CRITICAL, EGatewayAppParams.LOG_ZONE_INDEX.LZ_CA_COMMANDMODULE, message, ErrorCode.EC_NO_ERROR);
        }

        public static void Log(string message, Exception ex)
        {
            // ex must be non-null because ex.ToString() is called without a check; the exception
            // text, including its stack trace, is appended after a single space.
            LogUtils.LogToZone(ELogLevel.ERROR, EGatewayAppParams.LOG_ZONE_INDEX.LZ_CA_COMMANDMODULE,
                message + " " + ex.ToString(), ErrorCode.EC_NO_ERROR);
        }

        #region Log Messages for Specific Log Levels

        /// <summary>
        /// Log at LogLevel(1)
        /// </summary>
        /// <param name="stringDelegate"></param>
        public static void LightLog(Func<string> stringDelegate)
        {
            Log(ELogLevel.WARNING, stringDelegate);
        }

        /// <summary>
        /// Log at LogLevel(2)
        /// </summary>
        /// <param name="stringDelegate"></param>
        public static void GeneralLog(Func<string> stringDelegate)
        {
            Log(ELogLevel.GENERAL_FLOW, stringDelegate);
        }

        /// <summary>
        /// Log at LogLevel(3)
        /// </summary>
        /// <param name="stringDelegate"></param>
        public static void DetailLog(Func<string> stringDelegate)
        {
            Log(ELogLevel.DEBUG, stringDelegate);
        }

        /// <summary>
        /// Log at LogLevel(4)
        /// </summary>
        /// <param name="stringDelegate"></param>
        public static void BufferDumpsLog(Func<string> stringDelegate)
        {
            Log(ELogLevel.PC_OPS_TRACE, stringDelegate);
        }

        /// <summary>
        /// Log at LogLevel(5)
        /// </summary>
        /// <param name="stringDelegate"></param>
        public static void UltimateDebugLog(Func<string> stringDelegate)
        {
            Log(ELogLevel.EM_ALL, stringDelegate);
        }

        /// <summary>
        /// This is the gate shared by the five level wrappers above. The delegate is invoked only
        /// when ShouldLog returns true, so an expensive message is never formatted at a disabled
        /// level.
        /// </summary>
        private static void Log(Elmetor.LES.EGateway.ELogLevel level, Func<string> stringDelegate)
        {
            if (LogUtils.ShouldLog(level, EGatewayAppParams.LOG_ZONE_INDEX.LZ_CA_COMMANDMODULE))
            {
                LogUtils.LogToZone(level, EGatewayAppParams.LOG_ZONE_INDEX.LZ_CA_COMMANDMODULE, stringDelegate(), ErrorCode.EC_NO_ERROR);
            }
        }

        #endregion
    }

    /// <summary>
    /// Bound to the ops zone (LZ_CA_OPS), not the command-module zone used by CMLogger; the second
    /// constructor lets callers choose the levels of the start and end entries.
    /// </summary>
    internal class CLogger : CStartAndEndLogger
    {
        public CLogger(string s)
            : base(s, EGatewayAppParams.LOG_ZONE_INDEX.LZ_CA_OPS)
        {
        }

        public CLogger(string s, ELogLevel startLogLevel, ELogLevel endLogLevel)
            : base(s, EGatewayAppParams.LOG_ZONE_INDEX.LZ_CA_OPS, startLogLevel, endLogLevel)
        {
        }

        public void End(CommandResult result)
        {
            // Cancellation is tested before failure, so a result with both IsCancelled and
            // IsFailed set ends as "Cancelled"; any other result ends as "Success".
            base.End(result.IsCancelled ? "Cancelled" : result.IsFailed ? "Failure" : "Success");
        }

        public void End(PosCoreResult result)
        {
            // This overload checks only IsFailed, so the end text is either "Failure" or
            // "Success".
            base.End(result.IsFailed ? "Failure" : "Success");
        }
    }
}
