// Stand-in for the data store utilities: the thread that writes pending records to the database, stopped at shutdown.
namespace Elmetor.PosCore.DataStore
{
    public static class DbUtils
    {
        private static volatile bool sFlushStopped;

        /// <summary>True once shutdown has stopped the flushing of pending records.</summary>
        public static bool FlushThreadStopped
        {
            get { return sFlushStopped; }
        }

        public static void StopFlushThread()
        {
            sFlushStopped = true;
        }
    }
}
