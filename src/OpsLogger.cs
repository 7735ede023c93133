/*
 * Provides static logging helpers for the ops zone, shaped like the command-module logger but
 * fixed to LZ_CA_OPS. Fixed-message methods write directly at a set level. The delegate-based
 * helpers, including verbose output and method entry/exit tracing, funnel through the public Log,
 * which builds the message only after LogUtils.ShouldLog allows the level. LogZone makes the same
 * check against a caller-supplied zone name. The timing and GC helpers pass straight through to
 * LogUtils.
 */
using System;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops
{
	public class OpsLogger
	{
		public static void LogAlways(string message)
		{
			// Writes at ERROR through LogToZone, whereas CMLogger.LogAlways goes through
			// LogUtils.LogAlways.
			LogUtils.LogToZone(ELogLevel.ERROR, EGatewayAppParams.LOG_ZONE_INDEX.LZ_CA_OPS, message, ErrorCode.EC_NO_ERROR);
		}

		public static void LogAlwaysInfo(string message)
		{
			LogUtils.LogToZone(ELogLevel.INFORMATIONAL, EGatewayAppParams.LOG_ZONE_INDEX.LZ_CA_OPS, message, ErrorCode.EC_NO_ERROR);
		}

		public static void LogAlwaysError(string message)
		{
			LogUtils.LogToZone(ELogLevel.CRITICAL, EGatewayAppParams.LOG_ZONE_INDEX.LZ_CA_OPS, message, ErrorCode.EC_NO_ERROR);
		}

		public static void Log(string message, Exception ex)
		{
			// ex must be non-null, as ex.ToString() is called without a check.
			LogUtils.LogToZone(ELogLevel.ERROR, EGatewayAppParams.LOG_ZONE_INDEX.LZ_CA_OPS,
				message + " " + ex.ToString(), ErrorCode.EC_NO_ERROR);
		}

		#region Log Messages for Specific Log Levels

		/// <summary>
		/// This overload is public, unlike CMLogger's counterpart, and most delegate helpers here
		/// route through it; when ShouldLog returns false the delegate is never invoked.
		/// </summary>
		public static void Log(Elmetor.LES.EGateway.ELogLevel level, Func<string> stringDelegate)
		{
			if (LogUtils.ShouldLog(level, EGatewayAppParams.LOG_ZONE_INDEX.LZ_CA_OPS))
			{
				LogUtils.LogToZone(level, EGatewayAppParams.LOG_ZONE_INDEX.LZ_CA_OPS, stringDelegate(), ErrorCode.EC_NO_ERROR);
			}
		}

		/// <summary>
		/// Log at LogLevel(3)
		/// </summary>
		/// <param name="stringDelegate"></param>
		public static void LogDetailFlow(Func<string> stringDelegate)
		{
			// Performs the same gated DEBUG write as Log, but written out inline instead of
			// calling it.
			if (LogUtils.ShouldLog(Elmetor.LES.EGateway.ELogLevel.DEBUG, EGatewayAppParams.LOG_ZONE_INDEX.LZ_CA_OPS))
			{
				LogUtils.LogToZone(Elmetor.LES.EGateway.ELogLevel.DEBUG, EGatewayAppParams.LOG_ZONE_INDEX.LZ_CA_OPS, stringDelegate(), ErrorCode.EC_NO_ERROR);
			}
		}

		/// <summary>
		/// Log at LogLevel(1)
		/// </summary>
		/// <param name="stringDelegate"></param>
		public static void LogLightFlow(Func<string> stringDelegate)
		{
            Log(Elmetor.LES.EGateway.ELogLevel.WARNING, stringDelegate);
		}

		/// <summary>
		/// Log at LogLevel(2)
		/// </summary>
		/// <param name="stringDelegate"></param>
		public static void LogGeneralFlow(Func<string> stringDelegate)
		{
            Log(Elmetor.LES.EGateway.ELogLevel.GENERAL_FLOW, stringDelegate);
		}

		public static void LogZoneAlways(string zone, string message)
		{
			LogUtils.LogAlways(message, EGatewayAppParams.LOG_ZONE_INDEX.LZ_CA_OPS);
		}

		public static void LogZone(Elmetor.LES.EGateway.ELogLevel level, string zone, Func<string> stringDelegate)
		{
			// The zone is a string name here rather than a LOG_ZONE_INDEX value, and it is used
			// for both the check and the write.
			if (LogUtils.ShouldLog(level, zone))
			{
				LogUtils.LogToZone(level, zone, stringDelegate(), ErrorCode.EC_NO_ERROR);
			}
		}

		public static void LogWithTiming(string msg, Action method)
		{
			// The timing entry always goes to the ops zone at GENERAL_FLOW.
			LogUtils.LogWithTiming(ELogLevel.GENERAL_FLOW, EGatewayAppParams.LOG_ZONE_INDEX.LZ_CA_OPS, msg, method);
		}

		public static void LogGCSweepTime(string context)
		{
			LogUtils.LogGCSweepTime(context);
		}

		/// <summary>
		/// Verbose messages are written at DEBUG level.
		/// </summary>
		public static void LogVerbose(string message)
		{
			// The lambda only returns the already-built string, so the level check saves the write
			// but not the formatting done by the caller.
			Log(Elmetor.LES.EGateway.ELogLevel.DEBUG, () => message);
		}

		/// <summary>
		/// Logs entry to the calling method at DEBUG level.
		/// </summary>
		public static void MethodEntry([System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
		{
			// When the argument is omitted, CallerMemberName makes the compiler pass the calling
			// member's name; for example, a call from Commit() logs "Enter Commit".
			Log(Elmetor.LES.EGateway.ELogLevel.DEBUG, () => "Enter " + methodName);
		}

		/// <summary>
		/// Logs exit from the calling method at DEBUG level.
		/// </summary>
		public static void MethodExit([System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
		{
			// Nothing links this to MethodEntry, so callers must call it on each exit path
			// themselves.
			Log(Elmetor.LES.EGateway.ELogLevel.DEBUG, () => "Exit " + methodName);
		}
        #endregion
    }
}
