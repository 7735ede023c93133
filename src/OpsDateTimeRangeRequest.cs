using System;
using System.Collections.Generic;
using Elmetor.PosCore.Extensibility;

namespace Elmetor.Ops
{
    /// <summary>
    /// Class representing a DateTimeRange selector operator request
    /// </summary>
    public class OpsDateTimeRangeRequest : OpsEntryRequest, ICommandProcessor
    {
        #region Properties
        /// <summary>
        /// list of Months
        /// </summary>
        public System.Collections.IEnumerable Months { get; set; }

        /// <summary>
        /// Currently selected month in Calendar
        /// </summary>
        public string CurrentMonth { get; set; }

        /// <summary>
        /// List of Dates
        /// </summary>
        public System.Collections.IEnumerable Dates { get; set; }

        /// <summary>
        /// Currently selected date in Calendar
        /// </summary>
        public int CurrentDate { get; set; }


        /// <summary>
        /// List of Years
        ///  </summary>
        public System.Collections.IEnumerable Years { get; set; }

        /// <summary>
        /// Currently selected year
        ///  </summary>
        public int CurrentYear { get; set; }


        /// <summary>
        /// List of Hours
        ///  </summary>
        public System.Collections.IEnumerable Hours { get; set; }

        /// <summary>
        /// Currently selected hour
        ///  </summary>
        public int CurrentHour { get; set; }


        /// <summary>
        /// List of Minutes
        ///  </summary>
        public System.Collections.IEnumerable Minutes { get; set; }

        /// <summary>
        /// Currently selected minute
        ///  </summary>
        public int CurrentMinute { get; set; }

        /// <summary>
        /// Selected Start DateTime
        /// </summary>
        public DateTime StartDateTime { get; set; }

        /// <summary>
        /// Selected End DateTime
        /// </summary>
        public DateTime EndDateTime { get; set; }

        /// <summary>
        /// Minimum Start DateTime - Earliest available DateTime
        /// </summary>
        public DateTime MinStartDateTime { get; set; }

        /// <summary>
        /// Maximum End DateTime - Latest available DateTime
        /// </summary>
        public DateTime MaxEndDateTime { get; set; }

        #endregion 

        #region Constructor
        /// <summary>
        /// Start, end and limit times stay DateTime.MinValue unless the caller sets them, and
        /// nothing here checks that start precedes end.
        /// </summary>
        public OpsDateTimeRangeRequest()
        {
            RequestType = OpsRequestType.DateTimeRangeRequest;
            ResourceName = "DateTimeRangeSelectorDialog";
            TemplateName = "Request.DateTimeRangeSelectorDialog";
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
            // Stays Success for every command except cancel, including the ones passed to the
            // shared handler.
            CommandResult retResult = CommandResult.Success; // Return value of this method.

            // Determine the command type
            if (command.Command == OpsCommandType.DialogCancel)
            {
                retResult = CommandResult.Cancelled;
                // Success is not changed on cancel, so callers must not rely on it unless it was
                // cleared beforehand.
                this.OpsContext.CloseCurrentRequest();

            }
            else if (command.Command == OpsCommandType.DialogOk)
            {
                retResult = CommandResult.Success;
                // Set before closing so the caller sees the selected range as accepted.
                Success = true;
                this.OpsContext.CloseCurrentRequest();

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
