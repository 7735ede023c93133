using System;
using System.Globalization;
using System.Runtime.CompilerServices;

using Elmetor.PosCore.Extensibility;

namespace Elmetor.Ops
{
    /// <summary>
    /// Class representing a Date entry operator request
    /// </summary>
    public class OpsDateEntryRequest : OpsEntryRequest, ICommandProcessor
    {
        #region Fields

        /// <summary>
        /// A public field rather than a property, so the dialog can write the chosen date here; it
        /// starts as DateTime.MinValue until then.
        /// </summary>
        public DateTime SelectedDate;

        #endregion

        #region Constructor

        public OpsDateEntryRequest()
        {
            RequestType = OpsRequestType.DateRequest;
            ResourceName = "Calendar";
            TemplateName = "Request.Calendar";
            SelectedDate = new DateTime();
        }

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
            CommandResult retResult = CommandResult.Success; // Return value of this method.

            // Determine the command type
            if (command.Command == OpsCommandType.DialogCancel)
            {
                retResult = CommandResult.Cancelled;
                // Success is left unchanged on cancel, so it keeps whatever value the base request
                // gave it.
                this.OpsContext.CloseCurrentRequest();
            }
            else if (command.Command == OpsCommandType.DialogOk)
            {
                retResult = CommandResult.Success;
                // Set before closing so the caller sees an accepted date when the request
                // completes.
                Success = true;
                this.OpsContext.CloseCurrentRequest();
            }
            else
            {
                // Commands other than OK and Cancel go to the shared handling and still report
                // Success.
                HandleCommonCommands(command);
            }

            return retResult;
        }

        #endregion
    }
}
