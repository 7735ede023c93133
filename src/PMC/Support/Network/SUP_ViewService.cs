/*
 * Two read-only pages of service details: ViewService formats one ServiceHostEntry, and
 * ViewAllServices calls the same formatter with no entry. On Upload, each posts a Services record
 * to the service log.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.Posting.ServiceLog;
using EGatewayDB;

namespace Elmetor.Ops.PMC.Support.Network
{
    internal class ViewService : BaseForm
    {
        /// <summary>
        /// Data and Upload both read this, so it must be assigned before the page is opened.
        /// </summary>
        public ServiceHostEntry ServiceHostEntry;
        public override string Title
        {
            get
            {
                return OP.GetOpsText( OpsText.EPMCTEXTIds.ViewServicesDetails );
            }
        }
        public string Data
        {
            get
            {
                return ServiceLogEntryGenerator.FormatServiceEntries( OP, ServiceHostEntry );
            }
            // Assignments are ignored; the text is recomputed from ServiceHostEntry on every read.
            set
            {
            }
        }
        public override CommandResult HandleCommand( OpsCommand command )
        {
            if ( command.Command == OpsCommandType.Upload )
            {
                OP.ServiceLogPoster.Generate( ServiceLogType.Services, ServiceHostEntry, null );
            }
            return CommandResult.Success;
        }
    }
    internal class ViewAllServices : BaseForm
    {
        public override string Title
        {
            get
            {
                return OP.GetOpsText( OpsText.EPMCTEXTIds.ViewAllServicesDetails );
            }
        }
        public string Data
        {
            get
            {
                return ServiceLogEntryGenerator.FormatServiceEntries( OP, null);
            }
            set
            {
            }
        }
        public override CommandResult HandleCommand( OpsCommand command )
        {
            if ( command.Command == OpsCommandType.Upload )
            {
                // The overload without an entry or list is used here, unlike ViewService.
                OP.ServiceLogPoster.Generate( ServiceLogType.Services );
            }
            return CommandResult.Success;
        }
    }
}
