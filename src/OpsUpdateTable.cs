/*
 * Describes the dialog request for updating a table. The constructor fixes the request type,
 * resource and template. DiningTableList maps table numbers to names for the dialog, and
 * SelectedDiningTable holds the pick. ProcessCommand sets DialogResult to true on entry, clears it
 * only on Cancel, and closes on OK or Cancel with a Cancelled result for both. Other commands go
 * to the shared handler with Success.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Common.Classes;

namespace Elmetor.Ops
{
    /// <summary>
    /// Class representing a Update Table operator request
    /// </summary>
    public class OpsUpdateTable : OpsRequest, ICommandProcessor
    {
        public bool DialogResult;
        public string SectionName;
        /// <summary>
        /// Int table numbers map to display names and are filled by callers before the dialog is
        /// shown.
        /// </summary>
        public Dictionary<int, string> DiningTableList = new Dictionary<int, string>();
        /// <summary>
        /// Fixes the request type, resource and template; nothing in this body reads the
        /// TranslatedText argument.
        /// </summary>
        public OpsUpdateTable(TranslatedText tt)
        {
            RequestType = OpsRequestType.UpdateTable;
            ResourceName = "TableManagementDialog.UpdateTableDialog";
            TemplateName = "Request.UpdateTable";
        }

        #region Properties


        public bool Yes { get; set; }
        public string SelectedDiningTable { get; set; }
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
            // Set to true first on every call, so any command other than Cancel leaves it true.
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
                // OK and Cancel both return Cancelled, so DialogResult is the only way to tell an
                // accepted update from a cancelled one.
                retResult = CommandResult.Cancelled;
                this.OpsContext.CloseCurrentRequest();
                #endregion
            }
            else
                HandleCommonCommands(command);
            // Success is returned only for commands that reach the shared handler.
            return retResult;
        }
        #endregion //ICommandProcessor Implementation
    }
}
