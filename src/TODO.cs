using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;

namespace Elmetor.Ops
{
    /// <summary>
    /// JobRequiresBankEntry returns false for any session, and the two reset methods do nothing, so
    /// callers see no effect from this class.
    /// </summary>
    public class TODO
    {

        /// <summary>
        /// Not supported; always returns false.
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        public static bool JobRequiresBankEntry( object session )
        {
            return false;
        }

        /// <summary>
        /// Resets the online nag message counter.
        /// </summary>
        public static void ResetOnlineNagMessageCounter()
        {
        }


        /// <summary>
        /// Resets the stored print info.
        /// </summary>
        internal static void CheckPrintInfoReset() { 
        }
    }
}
