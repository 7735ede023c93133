/*
 * Lets the operator override the pickup quote time on the current guest check. When the check has
 * no pickup quote type yet, a live quote is first computed from the current time and order type.
 * The override value and type then come from GetDTOCheckQuoteTimeOverride. The old and new times
 * are journaled, the new values are written to the check, and RefreshQuote runs last; a failed
 * refresh is passed back to the caller.
 */
using Elmetor.Ops.DTO;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Text;
using EMC.Data.Constants;

namespace Elmetor.Ops.CommandHandlers
{
	/// <summary>
	/// Check Quote Time Override
	/// </summary>
	internal class CheckQuoteTimeOverride : CommandHandlerBase
	{
		protected override CommandResult AllowCommand()
		{
			return CommandResult.Cancelled;
		}

		protected override CommandResult RunCommand()
		{
			CLogger cLogger = new CLogger("Check Quote Time Override");
			CommandResult result = DoCommand();
			cLogger.End(result);
			return result;
		}

		private CommandResult DoCommand()
		{
			Elmetor.PosCore.Common.DTOQuotingResultCode result = DTOQuotingResultCode.Success;
			int checkQuoteTimeMinutes = 0;
			int expectedPickupTime = 0;
			
			DTOPreparationQuoteType onBasisOf = DTOPreparationQuoteType.None;
			DTOPreparationQuoteType DTOPickupQuoteType = DTOPreparationQuoteType.None;

			// The live quote is computed only when no pickup quote type is set. Otherwise result
			// stays Success and the stored PickupQuoteTime is used as the old value in the
			// journal.
			if (CS.GuestCheck.PickupQuoteType == DTOPreparationQuoteType.None)
			{
				result = OrderPrepQuotingHelper.GetDTOQuoteTime(OP, System.DateTime.Now,
					CS.GuestCheck.OrderType, false,
					out checkQuoteTimeMinutes, out onBasisOf);
			}

			if (result == DTOQuotingResultCode.Success)
			{
				// A failure here cancels without an error message, unlike a failed live quote,
				// which returns DTO_QUOTE_TIME_NOT_AVAILABLE.
				var cmdResult = OrderPrepQuotingHelper.GetDTOCheckQuoteTimeOverride(OP, out expectedPickupTime,
					out DTOPickupQuoteType);
				if (cmdResult != DTOQuotingResultCode.Success)
				{
					return CommandResult.Cancelled;
				}
				
				// The journal entry must be written before the check fields below are overwritten.
				// This expression reads both PickupQuoteType and PickupQuoteTime, so moving it
				// later would log the new time as the old one.
				OP.Journal.LogCheckPrepQuoteOverrideJournal(CS.GuestCheck,
					CS.GuestCheck.PickupQuoteType == DTOPreparationQuoteType.None ? checkQuoteTimeMinutes : CS.GuestCheck.PickupQuoteTime, expectedPickupTime);

				CS.GuestCheck.PickupQuoteTime = expectedPickupTime;
				CS.GuestCheck.PickupQuoteType = DTOPickupQuoteType;
				
				CommandResult commandResult = RefreshQuote();

				if (commandResult.IsFailed)
				{
					return commandResult;
				}

				return CommandResult.Success;
			}
			else
			{
				return new CommandResult(OpsText.EErrorIds.DTO_QUOTE_TIME_NOT_AVAILABLE);
			}
		}
	}
}
