using System;
using System.Windows;
using Elmetor.PosCore.Extensibility;

namespace Elmetor.Ops
{
    /// <summary>
    /// Class representing a Time entry operator request
    /// </summary>
    public class OpsTimeEntryRequest : OpsEntryRequest, ICommandProcessor
    {
        #region Fields

        /// <summary>
        /// A public field that starts as DateTime.MinValue; only its time portion is meaningful to
        /// this dialog.
        /// </summary>
        public DateTime SelectedTime;
        /// <summary>
        /// Step between offered minutes; zero or negative values are not checked here.
        /// </summary>
        public int MinuteInterval;
        public bool Is24HrTimeFmt;
        #endregion

        #region Constructor

        public OpsTimeEntryRequest()
        {
            RequestType = OpsRequestType.TimeRequest;
            ResourceName = "Time";
            TemplateName = "Request.Time";
            SelectedTime = new DateTime();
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
                // Success is not set on cancel, so it keeps its earlier value.
                this.OpsContext.CloseCurrentRequest();
            }
            else if (command.Command == OpsCommandType.DialogOk)
            {
                retResult = CommandResult.Success;
                // Set before closing so the waiting caller sees an accepted time.
                Success = true;
                this.OpsContext.CloseCurrentRequest();
            }
            else
            {
                HandleCommonCommands(command);
            }

            return retResult;
        }

        #endregion
    }
}
