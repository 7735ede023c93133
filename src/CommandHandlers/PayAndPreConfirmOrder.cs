/*
 * Pre-confirms a delivery or takeout order, allowed only on an unconfirmed DTO check outside
 * closed-check adjustment. DoCommand checks that the mandatory delivery/takeout information is
 * present, refreshes the quote, and then either reports the order as pre-confirmed or moves on to
 * the next DTO page. RunCommand wraps other failures in a CouldNotPreConfirm message and logs the
 * outcome.
 */
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.FulfillmentOrderTypes;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.CommandHandlers
{
    class PayAndPreConfirmOrder : CommandHandlerBase
    {
        protected override CommandResult AllowCommand()
        {
            CommandResult result = this.TestState(TestOrderNotConfirmed | TestNotClosedCheckAdjust);
            if (result.IsFailed)
            {
                return result;
            }

            if (!OP.CheckSession.GuestCheck.IsDTOCheck)
            {
                return new CommandResult(EErrorIds.InvalidCheckType);
            }

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            CLogger storedValueLogger = new CLogger("Pay and Preconfirm Order");
            CommandResult result = this.DoCommand();

            // OrderPreConfirmed is the expected result when there is no next page, so it is passed
            // through unchanged; any other failure is wrapped.
            if (result.IsFailed && ((int)result.Id != (int)EErrorIds.OrderPreConfirmed))
            {
                result = this.FormatResult(result);
            }

            storedValueLogger.End(result);

            return result;
        }

        CommandResult FormatResult(CommandResult result)
        {
            return new CommandResult(
                EErrorIds.CouldNotPreConfirm,
                (object)new object[] { result.HasId ? result.Format() : new FixedString(string.Empty) });
        }

        protected CommandResult DoCommand()
        {
            CommandResult result = new CommandResult(
                CommonFulfillmentUtils.CheckForMandatoryDTOInformation(this.CS.GuestCheck, true));

            if (result.IsSuccess)
            {
                // The quote is refreshed only after the mandatory information check has passed.
                this.RefreshQuote();

                // A NextPage of 0 yields the OrderPreConfirmed message as the result; otherwise a
                // DTONextPage command is processed and the result is Success.
                if (this.InitiatingCommand.NextPage == 0)
                {
                    result = new CommandResult(EErrorIds.OrderPreConfirmed);
                }
                else
                {
                    OpsCommand gotoPageCommand = new OpsCommand(OpsCommandType.DTONextPage);

                    this.OP.OpsContext.ProcessCommand(gotoPageCommand);

                    result = CommandResult.Success;
                }
            }

            return result;
        }

    }
}
