/*
 * Describes a custom dialog request for removing a table assignment. The constructor passes the
 * dialog resource to the base request and keeps the translated-text object.
 * AssignedDiningTableList maps table numbers to names for display, and
 * SelectedUnassignedDiningTable carries the choice. ProcessCommand sets DialogResult to true on
 * entry, clears it only on Cancel, and closes on both OK and Cancel, returning Cancelled for both.
 * Other commands go to the shared handler with a Success result.
 */
using System.Collections.Generic;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Extensibility;

namespace Elmetor.Ops
{
    #region OpsUnassignTable

    /// <summary>
    /// Built on the custom request base, so the resource name is given through the base constructor
    /// and not assigned here.
    /// </summary>
    public class OpsUnassignTable : OpsCustomRequest, ICommandProcessor
    {
        public bool DialogResult;
        public string SectionName;
        /// <summary>
        /// Keyed by an int table number and filled by callers; duplicate keys are rejected by
        /// Dictionary.Add.
        /// </summary>
        public Dictionary<int, string> AssignedDiningTableList = new Dictionary<int, string>();
        private TranslatedText _TranslatedText;

        #region Methods

        /// <summary>
        /// The three trailing arguments to the base are passed as null.
        /// </summary>
        public OpsUnassignTable(TranslatedText tt)
            : base("TableManagementDialog.UnassignTableDialog", null, null, null)
        {
            RequestType = OpsRequestType.UnassignTable;
            TemplateName = "Request.UnassignTable";
            this._TranslatedText = tt;
        }

        #endregion

        #region Properties

        public bool Yes { get; set; }
        public string SelectedUnassignedDiningTable { get; set; }

        #endregion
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
            // Reset to true on every command, so only a Cancel command leaves DialogResult false.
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
                // OK returns Cancelled, the same as Cancel, so callers must read DialogResult to
                // learn which button was used.
                retResult = CommandResult.Cancelled;
                this.OpsContext.CloseCurrentRequest();
                #endregion
            }
            else
                HandleCommonCommands(command);
            // Success comes only from commands handed to the shared handler.
            return retResult;
        }
        #endregion //ICommandProcessor Implementation
    }
    #endregion //OpsUnassignTable
}
