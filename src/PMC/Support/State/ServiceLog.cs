/*
 * Shows the service log poster's status text. The Refresh command re-raises Data so bound views
 * read a fresh status, and every other command is ignored.
 */
using System;
using System.Text;

namespace Elmetor.Ops.PMC.Support.State
{
    internal class ServiceLog : BaseForm
    {
        //-------------------------------------------------
        public override string Title
        {
            get
            {
                return OP.Text.GetString(OpsText.EPMCTEXTIds.PMC_DLG_LIB_SERVICE_LOG_TITLE, OP.CurrentLangId);
            }
        }

        //-------------------------------------------------
        public ServiceLog()
        {
        }

        //-------------------------------------------------
        public string Data
        {
            get
            {
                // Read from the poster on every access; nothing is cached, so a view sees new
                // status only when a notification makes it read again.
                return OP.ServiceLogPoster.GetStatus();
            }
            // Assignments are discarded; the value always comes from the poster.
            set
            {
            }
        }

        //-------------------------------------------------
        public string Text
        {
            get
            {
                return Data;
            }
        }

        //-------------------------------------------------
        public override CommandResult HandleCommand(OpsCommand command)
        {
            if ((command.Command == OpsCommandType.PMCCommand) && (command.Text.Equals("Refresh")))
            {
                OnPropertyChanged("Data");
            }

            return CommandResult.Success;
        }
    }
}
