/*
 * Shows the contents of three system files taken from WsSysFiles and posts a SystemFiles service
 * log entry when an Upload command arrives.
 */
using System.Text;
using Elmetor.Ops;
using Elmetor.Ops.Posting.ServiceLog;

namespace Elmetor.Ops.PMC.Support.Workstation
{
    class SysFiles : BaseForm
    {
        #region BaseForm Overrides

        public override string Title
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.SYSTEM_FILES, OP.CurrentLangId); }
        }

        #region service log properties

        /// <summary>
        /// Created with the form; each property below reads its text from this object on every
        /// access.
        /// </summary>
        WsSysFiles m_WsSysFiles = new WsSysFiles();

        public string WebConfigFile
        {
            get { return m_WsSysFiles.WebConfigFile; }
            // Assignments are accepted and discarded, so edits made through the binding never
            // reach m_WsSysFiles.
            set
            {
            }
        }

        public string DbSettingsFile
        {
            get { return m_WsSysFiles.DbSettingsFile; }
            set
            {
            }
        }

        public string Config32File
        {
            get { return m_WsSysFiles.Config32File; }
            set
            {
            }
        }

        #endregion

        public override CommandResult HandleCommand(OpsCommand command)
        {
            // Only Upload triggers any action, and every command returns Success.
            if (command.Command == OpsCommandType.Upload)
            {
                OP.ServiceLogPoster.Generate(ServiceLogType.SystemFiles);
            }

            return CommandResult.Success;
        }

        #endregion			//BaseForm Overrides
    }
}
