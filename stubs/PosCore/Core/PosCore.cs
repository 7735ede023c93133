// Stand-in for the POS core root library: command argument names, the application container and the command logger.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Elmetor.PosCore
{
    /// <summary>
    /// The text arguments of the workstation lock / unlock commands.
    /// </summary>
    public static class OpsCommandNames
    {
        public const string Lock = "Lock";
        public const string Unlock = "Unlock";
        public const string LockRVC = "LockRVC";
        public const string UnlockRVC = "UnlockRVC";
        public const string LockTrans = "LockTrans";
        public const string UnlockTrans = "UnlockTrans";
        public const string Reload = "Reload";
        public const string UpdateWksDb = "UpdateWksDb";
        public const string OfflineUnlock = "OfflineUnlock";
        public const string ReadRVC = "ReadRVC";
        public const string ReadWorkstation = "ReadWorkstation";
        public const string MultipleSelection = "MultipleSelection";
    }

    public static class OpsRequestNames
    {
        public const string OpsWorkStationControlRequest = "OpsWorkStationControlRequest";
    }

    /// <summary>
    /// The application's container of shared objects (windows waiting, ...).
    /// </summary>
    public static class ApplicationContext
    {
        private static readonly List<object> sContainer = new List<object>();

        public static List<object> GetContainer()
        {
            return sContainer;
        }
    }

    /// <summary>
    /// Logs the start and end of a command with the time it took, to the console.
    /// </summary>
    public class CLogger
    {
        private readonly string mName;
        private readonly Stopwatch mWatch = Stopwatch.StartNew();

        public CLogger(string name)
        {
            mName = name;
            Console.WriteLine("[cmd] " + mName + " start");
        }

        public void End(object result)
        {
            Console.WriteLine("[cmd] " + mName + " end " + result + " " + mWatch.ElapsedMilliseconds + " ms");
        }
    }
}
