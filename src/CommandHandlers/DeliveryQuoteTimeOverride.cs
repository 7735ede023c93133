/*
 * Lets the user override the delivery quote time and quote type on the guest check. RunCommand
 * wraps DoCommand in a named logger. DoCommand gets a lead time and a type through a shared
 * fulfillment helper that prompts with OP.GetNumberFromUser. It then stores both on the check and
 * refreshes the quote, stopping at the first failure.
 */
using System;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.FunctionLibrary;
using Elmetor.PosCore.Text;

using Elmetor.Ops;
using Elmetor.Ops.State;
using Elmetor.Ops.Operations.Check;
using Elmetor.Ops.Operations;
using EMC.Data.Constants;
using Elmetor.PosCore.FulfillmentOrderTypes;

namespace Elmetor.Ops.CommandHandlers
{
    class DeliveryQuoteTimeOverride : CommandHandlerBase
    {
        protected override CommandResult AllowCommand()
        {
            return CommandResult.Cancelled;
        }

        protected override CommandResult RunCommand()
        {
            CLogger logger = new CLogger("Delivery Quote Time Override");
            CommandResult result = DoCommand();
            logger.End(result);
            return result;
        }

        private CommandResult DoCommand()
        {
            int pickupLeadtime = 0;
            DTODeliveryQuoteType pickupLeadType = DTODeliveryQuoteType.Prepared;

            CommandResult result = new CommandResult(CommonFulfillmentUtils.GetDTODeliveryQuoteTimeOverride(
                OpsText.ETitlesIds.PICKUPQUOTETIME,
                OpsText.EPromptsIds.DELIVERYQUOTETIME,
                out pickupLeadtime,
                out pickupLeadType,
                this.OP.TransactionState.EmployeeSession,
                new Func<Enum, Enum, long, long, int>(this.OP.GetNumberFromUser)));

            if (result.IsFailed)
            {
                return result;
            }

            // The check is updated before RefreshQuote so that the refresh uses the new time and
            // type; if the refresh then fails, the new values remain on the check.
            this.CS.GuestCheck.DeliveryQuoteTime = pickupLeadtime;
            this.CS.GuestCheck.DeliveryQuoteType = pickupLeadType;

            result = this.RefreshQuote();
            if (result.IsFailed)
            {
                return result;
            }

            return CommandResult.Success;
        }

    }
}
