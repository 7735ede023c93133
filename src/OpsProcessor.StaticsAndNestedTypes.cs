using System.Security;
using System.Security.Permissions;
using Elmetor.LES.EGateway;
using SimphonyUtilities.Common;
using SimphonyUtilities.CPCPlatform;
using Elmetor.PosCore;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Printing;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Engage.Hosting;


namespace Elmetor.Ops
{
    using Elmetor.PosCore.DataStore;
    
    partial class OpsProcessor : IOpsProcessor, IPrintStateProvider, IHostApplication
    {
        public static string HotFix_Marker1a = "103053 - MC40 android 4.4(KK)| Intermittent slowness observed in OPS operations in overall";
        public static string HotFix_Marker1b = "103057 - MC40 Rev C (4.4) | OPS | Service host loading(startup) is taking too long time compare to MC40 4.1 and Rav B (4.4)";
        public static string HotFix_Marker1c = "104491 - Android MC40 | Ops crashing sporadically";
        /// <summary>
        /// The PrintJobList is supposed to be an instance variable but because there's no way to
        /// expose it up the object chain that calls the print digitizers, it's been made static.
        /// </summary>
        internal static PrintJobList PrintJobs = new PrintJobList();

        /// <summary>
        /// Ugly, but necessary to maintain print digitizer compatibility. See comments above.
        /// </summary>
        internal static bool IsHandheldStatic = false; 

        /// <summary>
        /// Command stack entry that pairs a command processor with two state flags.
        /// </summary>
        class CommandProcessorStackEntry
        {
            public bool InTimer;
            public bool Closed;
            public ICommandProcessor CommandProcessor;
        };

        /// <summary>
        /// Keeps a posting message type together with the gateway return code recorded for it.
        /// </summary>
        class PostingError
        {
            internal EMsgTypes MsgType;
            internal Elmetor.LES.EGateway.EGatewayDefs.EGatewayRC Rc;

            public PostingError(EMsgTypes msgType, Elmetor.LES.EGateway.EGatewayDefs.EGatewayRC rc)
            {
                MsgType = msgType;
                Rc = rc;
            }
        }
            
        /// <summary>
        /// These registry settings are read once, when the class is first used. A changed registry
        /// value takes effect only after the process restarts.
        /// </summary>
        private static bool m_CommandStackTrace = RegistryUtils.GetPosClientBoolValue(RegistryKeyConstants.COMMAND_STACK_TRACE, false);
        /// <summary>
        /// Trims spaces only; tabs and other whitespace are kept.
        /// </summary>
        private static char[] TRIM_DATA = new char[] { ' ' };
        private static bool _disableExtensibility = RegistryUtils.GetPosClientBoolValue(RegistryKeyConstants.DISABLE_EXTENSIBILITY, false);
        private static string _appText = RegistryUtils.GetPosClientStringValue(RegistryKeyConstants.DISABLE_EXTENSION_APP_LIST, "");

        private static byte[] isl_xor_string = new byte[] { 77, 10, 211, 174, 234, 124, 231, 114, 225, 18, 242, 43, 95, 217, 24, 133, 53, 237, 90, 133, 33, 165, 1, 98, 79, 11, 64, 151, 31, 143, 21, 54 };

        /// <summary>
        /// Starts at zero for the process and is shared by all instances.
        /// </summary>
        private static int mPostingErrorsReported = 0;

        /// <summary>
        /// Thsi method does glue work necessary for autofire checks
        /// </summary>
        /// <param name="uwsDef"></param>
        private void PerformAutoFireChecks(DbWorkstation uwsDef)
        {
            // IsOnline is passed as a callback, so the check processor sees the connection state
            // when it asks, not the state at this call.
            AutoFireCheckProcessor.Run(DataStore, PostingInterface, uwsDef, () =>
                {
                    return IsOnline(); 
                }, DatastoreAccess);
        }
    }
}
