using System;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Confirms an OLO order.
    /// </summary>
    /// <remarks>
    /// <para>The confirmation process refreshes the order quote and then tenders the check with the tender media tied to the order method.</para>
    /// <para><b>Valid Initial State:</b> Online ordering check, Order Not Confirmed <br />
    /// <b>Final State:</b> Order Confirmed.</para>
    /// </remarks>
    internal class ConfirmOrder : CommandHandlerBase
    {
        /// <summary>
        /// Determines if command is valid in current application state
        /// </summary>
        /// <returns>
        /// <see cref="CommandResult.Success"/> if the GuestCheck is the right mode and has not been confirmed.
        /// </returns>
        protected override CommandResult AllowCommand()
        {
            CommandResult result = TestState(TestOrderNotConfirmed | TestNotClosedCheckAdjust);
            if (result.IsFailed)
            {
                return result;
            }
            // Only online ordering checks can be confirmed, and the order method must have a
            // tender object for the confirmation payment.
            if (!OP.CheckSession.GuestCheck.IsDTOCheck)
            {
                return new CommandResult(Ops.OpsText.EErrorIds.eCanOnlyPerformInOnlineOrderingMode);
            }
            if (CS.GuestCheck.OrderMethodConfirmOrderTenderObjNum == 0)
            {
                return new CommandResult(Ops.OpsText.EErrorIds.eInvalidOrderMethodTenderObject);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Run the command.
        /// </summary>
        protected override CommandResult RunCommand()
        {
            const string cCommandName = "Confirm Order";

            CLogger cLog = new CLogger(cCommandName);

            CommandResult result = DoCommand();
            if (result.IsFailed)
            {
                result = FormatResult(result);
            }

            cLog.End(result);
            return result;
        }
        private CommandResult DoCommand()
        {
            // The quote is refreshed before tendering so the payment covers current totals; a
            // failed refresh leaves the check untouched.
            CommandResult result = RefreshQuote();

            if (result.IsFailed)
            {
                return result;
            }

            // Update the order confirmation time
            CS.GuestCheck.OrderConfirmedDateTime = DateTime.UtcNow;

            result = TenderCheck();

            if (result.IsFailed)
            {
                // Undo the order confirmation date
                CS.GuestCheck.OrderConfirmedDateTime = DateTime.MinValue;
                return result;
            }

            // Journaled only after a successful tender, with the stored confirmation time.
            OP.Journal.LogConfirmOrderJournal(CS.GuestCheck, CS.GuestCheck.OrderConfirmedDateTime);

            return CommandResult.Success;
        }
        private CommandResult FormatResult(CommandResult result)
        {
            Ops.OpsText.EErrorIds cmdResult = Ops.OpsText.EErrorIds.eCONFIRM_ORDER_FAILED;
            // Any failure is wrapped in the confirm order failed message; a result without an id
            // adds an empty detail.
            return new CommandResult(cmdResult, new object[] { result.HasId ? result.Format() : new Elmetor.PosCore.Text.FixedString(string.Empty) });
        }

        /// <summary>
        /// Runs the Tender to complete the confirmation
        /// </summary>
        /// <returns><see cref="CommandResult.Success"/> if the order confirmation was successful.</returns>
        private CommandResult TenderCheck()
        {
            // Tender with the tender media that is tied to the order method
            TenderMedia tenderMedia = new TenderMedia();
            // The nested tender runs on a copy of this command's state, and its final state is
            // copied back even when it fails.
            CopyInitialStateTo(tenderMedia);

            tenderMedia.InitiatingCommand.Number = CS.GuestCheck.OrderMethodConfirmOrderTenderObjNum;

            CommandResult result = tenderMedia.Run();

            CopyFinalStateFrom(tenderMedia);

            return result;
        }
    }
}
