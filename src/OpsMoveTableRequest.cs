using System.Collections.Generic;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops
{
    /// <summary>
    /// Class representing a move table operator request
    /// </summary>
    public class OpsMoveTableRequest : OpsRequest, ICommandProcessor
    {
        public bool DialogResult;
        public string SectionName;
        /// <summary>
        /// Filled by the caller; the selections are read back as display strings, not keys.
        /// </summary>
        public Dictionary<int, string> DiningTableList = new Dictionary<int, string>();
        public Dictionary<DbKey.SectionID, string> SectionList = new Dictionary<DbKey.SectionID, string>();
        /// <summary>
        /// The translated text argument is not used.
        /// </summary>
        public OpsMoveTableRequest(TranslatedText tt)
        {
            RequestType = OpsRequestType.MoveTable;
            ResourceName = "TableManagementDialog.MoveTableDialog";
            TemplateName = "Request.MoveTable";
        }

        #region Properties


        public bool Yes { get; set; }
        public string SelectedDiningTable { get; set; }
        public string SelectedSection { get; set; }
        #endregion //Properties

        #region ICommandProcessor Implementation

        /// <summary>Initializes the Extensibility command processor instance</summary>
        void ICommandProcessor.Initialize()
        {
        }

        /// <summary>Shuts down the Extensibility command processor</summary>
        void ICommandProcessor.Shutdown()
        {
        }

        /// <summary>
        /// Processes an incoming command.
        /// </summary>
        /// <param name="command">Command to process.</param>
        /// <returns>Command process attempt result.</returns>
        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            // Reset on each command so the last one decides the outcome.
            DialogResult = true;
            // Determine the command type
            CommandResult retResult = CommandResult.Success; // Return value of this method.
            if (command.Command == OpsCommandType.DialogCancel)
            {
                #region Cancel
                DialogResult = false;
                retResult = CommandResult.Cancelled;
                this.OpsContext.CloseCurrentRequest();
                #endregion
            }
            else if (command.Command == OpsCommandType.DialogOk)
            {
                #region Ok
                DialogResult = true;
                // OK reports Success; DialogResult also tells OK from cancel.
                retResult = CommandResult.Success;
                this.OpsContext.CloseCurrentRequest();
                #endregion
            }
            else
                HandleCommonCommands(command);
            return retResult;
        }
        #endregion //ICommandProcessor Implementation
    }
}
