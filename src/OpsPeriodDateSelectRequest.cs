using System;
using System.Collections.Generic;
using Elmetor.PosCore.Extensibility;

namespace Elmetor.Ops
{
    /// <summary>
    /// Class representing a Period Date selection operator request
    /// </summary>
    public class OpsPeriodDateSelectRequest : OpsEntryRequest, ICommandProcessor
    {
        #region Properties

        /// <summary>
        /// Current user selected date from date picker control
        /// </summary>
        public DateTime SelectedDate { get; set; }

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
        /// Currently selected year in Calendar
        ///  </summary>
        public int CurrentYear { get; set; }

        /// <summary>
        /// Whether a date before today may be accepted
        /// </summary>
        public bool AllowBackDate { get; set; }
        #endregion

        #region Constructor
        public OpsPeriodDateSelectRequest()
        {
            RequestType = OpsRequestType.PeriodDateSelectRequest;
            ResourceName = "PeriodDateSelectDialog";
            TemplateName = "Request.PeriodDateSelectDialog";
            // Starts as DateTime.MinValue; unless the dialog or caller sets a date, OK with
            // AllowBackDate false is rejected because it is before today.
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
                this.OpsContext.CloseCurrentRequest();

            }
            else if (command.Command == OpsCommandType.DialogOk)
            {
                // Back-dating is checked only on OK; cancel closes without any date check.
                if (!AllowBackDate)
                {
                    // Compares dates only, so any time earlier today still passes; only earlier
                    // calendar days are refused.
                    if (SelectedDate.Date < DateTime.Now.Date)
                    {
                        Success = false;
                        OpsContext.OpsProcessor.ShowError(OpsText.EGMSDialogIds.BackDatedInputNotAllowed);
                        // Resets the choice to now and returns without closing, so the dialog
                        // stays open for another try with Success false.
                        SelectedDate = DateTime.Now;
                        // Returns Success here even though the date was refused; callers must read
                        // the Success property, not this result.
                        return retResult;                        
                    }
                }
                retResult = CommandResult.Success;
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
