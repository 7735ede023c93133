/*
 * Describes a large date picker request. SelectedDate starts at the current local time and Success
 * starts false. On Cancel the request closes with a Cancelled result and Success false; on OK it
 * sets Success and closes. AsciiData keystrokes that the keyboard buffer accepts update EntryArea
 * and raise a change notification for the binding. Any other command goes to the shared handler.
 */
using System;
using System.Runtime.CompilerServices;

using Elmetor.PosCore.Extensibility;

namespace Elmetor.Ops
{
    /// <summary>
    /// Class representing a Large Date entry operator request
    /// </summary>
    public class OpsLargeDateEntryRequest : OpsEntryRequest, ICommandProcessor
    {

        #region Properties
        public DateTime SelectedDate { get; set; }

        /// <summary>
        /// Both labels are fixed text returned on every read and are not translated by LanguageId.
        /// </summary>
        public string Today{ get { return "Today"; } }
        public string PlusTwoDays{ get { return "+2"; } }
        
        #endregion
       
        #region Constructor

        public OpsLargeDateEntryRequest()
        {
            RequestType = OpsRequestType.LargeDateSelectRequest;
            ResourceName = "LargeDateSelectorDialog";
            TemplateName = "Request.LargeDateSelectorDialog";
            // Set explicitly so the request reads as not accepted until an OK command arrives.
            Success = false;

            SelectedDate = DateTime.Now;
        }

        #endregion //Constructor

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
            // Stays Success for every path except Cancel.
            CommandResult retResult = CommandResult.Success; // Return value of this method.

            // Determine the command type
            if (command.Command == OpsCommandType.DialogCancel)
            {
                retResult = CommandResult.Cancelled;
                // Success is cleared after the close call in this branch, while the OK branch sets
                // Success before closing.
                this.OpsContext.CloseCurrentRequest();
                Success = false;
            }
            else if (command.Command == OpsCommandType.DialogOk)
            {
                retResult = CommandResult.Success;
                // Set before closing so the accepted state is already in place when the request
                // closes.
                Success = true;
                this.OpsContext.CloseCurrentRequest();
            }
            else if (command.Command == OpsCommandType.AsciiData)
            {
                // Only AsciiData that the buffer recognises as keyboard input is handled; other
                // AsciiData falls through to return Success without reaching the shared handler.
                if (m_KeyboardBuffer.IsKeyboardCommand(command, true))
                {
                    m_KeyboardBuffer.ProcessCommand(command);
                    // EntryArea is copied from the buffer's displayed text after each keystroke,
                    // and the notification that follows lets the bound field refresh.
                    EntryArea = m_KeyboardBuffer.DisplayedText;
                    OnPropertyChanged("EntryArea");
                    return CommandResult.Success;
                }
            }
            else
            {
                HandleCommonCommands(command);
            }

            return retResult;
        }

        #endregion //ICommandProcessor Implementation
    }
}
