/*
 * Shows the items of one check whose order device printing failed, using the
 * FailedOrderDevicePrintData carried in the command's Data. The command is allowed with no
 * employee, with no transaction and in void mode. After the dialog closes successfully, it queues
 * ShowChecksFailedToPrintOnOrderDevice again while alerts remain, which returns the user to the
 * check list.
 */
using Elmetor.Ops.OpsText;

namespace Elmetor.Ops.CommandHandlers
{ 
    internal class ShowCheckItemsFailedToPrintOnOrderDevice : Elmetor.Ops.CommandHandlers.CommandHandlerBase
    {
        #region Overrides
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override bool AllowedInVoidMode()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            CLogger logger = new CLogger("Show Check Items Failed To Print On Order Device");
            CommandResult cr = DoCommand(logger);
            logger.End(cr);
            return cr;
        }
        #endregion

        protected CommandResult DoCommand(CLogger logger)
        {
            CommandResult r = CommandResult.Success;

            logger.UserWait();

            var data = InitiatingCommand.Data as FailedOrderDevicePrintData;
            r = ShowChecksFailedToPrintOnOrderDeviceUtils.RunItemsRequestAndCheckUserResponse(OP, ETitlesIds.CHECK_ITEMS_PRINT_FAILED_ON_ORDER_DEVICE, data);

            logger.EndUserWait();

            if (r.IsSuccess && this.OpsProcessor.OpsContext.AlertContext.AlertsExist)
            {
                var cmd = new OpsCommand(OpsCommandType.ShowChecksFailedToPrintOnOrderDevice);
                OP.OpsContext.QueueCommand(cmd);
            }
            // The handler reports Success even when the dialog is cancelled; a cancel only stops
            // the list from being queued again.
            return CommandResult.Success;
        }

    }
}
