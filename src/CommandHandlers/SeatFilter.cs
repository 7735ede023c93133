/*
 * Adds a seat to the guest check's seat filter. The seat is read from the keypad, or asked for
 * with the seat prompt on AddToSeatFilter. When no seat results, a seat filter screen is pushed
 * instead. Adding a seat updates covers and guest counts and flags the check for re-sorting,
 * totals, automatic discounts, bakery tax and cover-based service charges.
 */
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.Ops.Operations.Check;
using Elmetor.PosCore.Checks;

namespace Elmetor.Ops.CommandHandlers
{
	internal class SeatFilter : CommandHandlerBase
	{
		/// <summary>
		/// When true, AllowCommand skips the state tests and LoadSeatFilterUI pushes no screen.
		/// </summary>
		protected bool IsInTestMode;

		protected override bool AllowedWithNoTransaction()
		{
			return false;
		}

		protected override bool AllowedInVoidMode()
		{
			return false;
		}

		protected override CommandResult AllowCommand()
		{
			// Test to see if we are in waste mode. If we are then we do not
			// allow this function.
			if (CS.GuestCheck.IsWasteActive)
			{
				return new CommandResult(EErrorIds.NOT_ALLOWED_IN_WASTE);
			}

			CommandResult result = CommandResult.Success;

			// In test mode, only the waste mode check applies.
			if (!IsInTestMode)
			{
				result = TestState(TestCashierActive | TestNotClosedCheckAdjust | TestNotCreditCardPosting | TestNotItemWeighed | TestMemoTenderRequired | TestCondimentRequired | TestComboMealInactive);
			}

			return result;
		}

		protected override CommandResult RunCommand()
		{
            return GetSeatAddToFilter();
        }

        protected CommandResult GetSeatAddToFilter()
        {
            // A check reopened from another check number is refused with ORIGINAL_CHECK.
            if (CS.GuestCheck.ReopenedFromCheckNum != 0)
            {
                return new CommandResult(EErrorIds.ORIGINAL_CHECK);
            }

            // A null Items list passes this test, and only an empty list returns CHECK_EMPTY.
            if (CS.GuestCheck.Detail.Items != null && CS.GuestCheck.Detail.Items.Count <= 0)
            {
                return new CommandResult(EErrorIds.CHECK_EMPTY);
            }

            int seatToAddToFilter = 0;
            CommandResult result = CommandResult.Success;

            // Is a specific validation seat number being passed?
            try
            {
                // The plain SeatFilter command never reads a seat, so it always goes to the filter
                // screen. For other commands the keypad is read as 0 to 64. Only AddToSeatFilter
                // prompts for a seat when that read gives 0.
                if (InitiatingCommand.Command != OpsCommandType.SeatFilter)
                {
                    KeyboardData.Read(out seatToAddToFilter, 0, 64, OP.OpsNumberFormatInfo);
                    if (seatToAddToFilter == 0 &&
                        InitiatingCommand.Command == OpsCommandType.AddToSeatFilter)
                    {
                        seatToAddToFilter = OP.GetSeatNumberFromUser();
                    }
                }
            }
            catch (CommandResultException e)
            {
                // An exception carrying a Success result ends the command with that result. Any
                // other result is dropped, and the code goes on with whatever seat number was
                // reached.
                if (e.CmdResult.ResultType == PosCore.Common.ResultType.Success)
                {
                    return e.CmdResult;
                }
            }

            // A seat number of 0 at this point means no seat was given, so the screen is loaded
            // instead.
            if (seatToAddToFilter > 0)
            {
                // The seat must be one of the check's open seats and not already in an active
                // filter.
                if (CS.GuestCheck.GetOpenSeats().Exists((seat) => seat == seatToAddToFilter) == false)
                {
                    return new CommandResult(EErrorIds.CHECK_SEAT_MISSING);
                }

                if (CS.GuestCheck.FilteringActive &&
                    CS.GuestCheck.Detail.SeatFilter.Contains(seatToAddToFilter))
                {
                    return new CommandResult(EErrorIds.SEAT_ALREADY_ADDED);
                }

                // Manual discounts are recalculated and the current items reset right after the
                // filter changes, before the memo guest count is set.
                CS.GuestCheck.PutSeatInFilter(seatToAddToFilter);
                CS.GuestCheck.RecalculateManualDiscountsForMemoCheck();

                // reset current item for regular or grid list
                CS.ResetCurrentParentAndChildItem();

                Utility.SetMemoCheckGuestCount(CS);

                // With the cover key used, the current cover count is stored against this seat,
                // adding or overwriting the entry, and also becomes the guest count and manual
                // covers.
                if (CS.GuestCheck.TF_COVER_KEY_USED)
                {
                    if (!CS.GuestCheck.SeatFilterWithGuestCount.ContainsKey(seatToAddToFilter))
                        CS.GuestCheck.SeatFilterWithGuestCount.Add(seatToAddToFilter, CS.GuestCheck.Covers);
                    else
                        CS.GuestCheck.SeatFilterWithGuestCount[seatToAddToFilter] = CS.GuestCheck.Covers;

                    CS.GuestCheck.CurrentBaseTotals.GuestCount = CS.GuestCheck.ManualCovers = CS.GuestCheck.Covers;
                }

                // These flags ask for re-sorting, totals and automatic discounts on the changed
                // filter.
                CS.DoSortCheckDetail = true;
                CS.DoCalculateTotals = true;
                CS.AddAutomaticDiscounts = true;

                // Run avco since Bakery price level may be in effect
                CS.DoBakeryTax = true;

                CS.ApplyAutoServiceChargeByCoverCount();
            }
            else
            {
                result = LoadSeatFilterUI(result);
            }

            return result;
        }

        private CommandResult LoadSeatFilterUI(CommandResult result)
        {
            bool multValidationResult;
            bool newStackRequestIsHandheldTerminal = OP.IsHandheldTerminal;

            // Test mode leaves the incoming result unchanged and pushes nothing.
            if (!IsInTestMode)
            {
                Operations.Check.SeatFilter seatFill = new Operations.Check.SeatFilter(OP, Operations.Check.SplitType.SeatFilter, newStackRequestIsHandheldTerminal, CS.AutoDiscountsActive, false, out multValidationResult);

                // A failed validation makes the result Cancelled, but the request is still pushed
                // below.
                if (multValidationResult == false)
                {
                    result = CommandResult.Cancelled;
                }

                seatFill.RolePrivilegeSet = CS.EmplSession.RolePrivileges;
                OP.PushStackableRequest(seatFill);
            }

            return result;
        }

        /// <summary>
        /// Records the check's current seat as OP.LastAction.
        /// </summary>
        public void SetLastAction()
        {
            OP.LastAction = new ActionSeatNumber(OP.Text, CS.GuestCheck.Seat);
        }
    }
}
