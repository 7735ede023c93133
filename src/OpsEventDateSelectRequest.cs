/*
 * Date-picker request bound to the calendar template. ProcessCommand closes it on OK, setting
 * Success, or on Cancel, returning Cancelled. Every other command goes to common handling. The
 * caller reads SelectedDate after the request closes.
 */
using System;

namespace Elmetor.Ops
{
    public class OpsEventDateSelectRequest : OpsEntryRequest, ICommandProcessor
    {
        public DateTime SelectedDate { get; set; }

        public OpsEventDateSelectRequest()
        {
            RequestType = OpsRequestType.DateRequest;
            ResourceName = "Calendar";
            TemplateName = "Request.Calendar";
            // new DateTime() equals DateTime.MinValue, which SelectedDate keeps until something
            // sets it.
            SelectedDate = new DateTime();
        }

        void ICommandProcessor.Initialize()
        {
        }

        void ICommandProcessor.Shutdown()
        {
        }

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            CommandResult result = CommandResult.Success;

            if ( command.Command == OpsCommandType.DialogCancel)
            {
                // Cancel sets only the returned result. Success is not touched, so it keeps
                // whatever value it already had.
                result = CommandResult.Cancelled;
                OpsContext.CloseCurrentRequest();
            }
            else if (command.Command == OpsCommandType.DialogOk)
            {
                result = CommandResult.Success;
                Success = true;
                OpsContext.CloseCurrentRequest();
            }
            else
            {
                // Non-dialog commands keep the request open and report Success.
                HandleCommonCommands(command);
            }

            return result;
        }
    }
}
