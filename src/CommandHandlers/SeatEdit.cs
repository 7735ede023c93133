using System.Linq;
using Elmetor.Ops.Operations.Check;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.State;

namespace Elmetor.Ops.CommandHandlers
{
	/// <summary>
	/// SeatEdit - Moves the selected check detail item, with its children,
	/// to another seat.
	/// </summary>
	internal class SeatEdit : CommandHandlerBase
	{
		public bool IsInTestMode;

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

			return TestState(TestTransFullyStartedAndIdle | TestNotClosedCheckAdjust | TestNotCreditCardPosting);
		}

		protected override CommandResult RunCommand()
		{
			CommandResult result = CommandResult.Success;

			try
			{
				// Do not allow edit when a seat has been tendered.
				// --------------------------------------------------------
				if (CS.TF_SEATS_TENDERED)
				{
					throw (new CommandResultException(new CommandResult(EErrorIds.SEAT_NUMBER_CANT_CHANGE)));
				}

				// Do not allow seat change when we are in the process
				// of adding a check that  has been transfered in from 
				// another check
				// --------------------------------------------------------
				if (CS.TF_CHK_ADD_XFER)
				{
					throw (new CommandResultException(new CommandResult(EErrorIds.SEAT_NUMBER_CANT_CHANGE_XFER)));
				}

				CheckDetailItem detailItem = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentParentItem);

				// Make sure object to modify has been selected
				if (detailItem == null)
				{
					throw (new CommandResultException(new CommandResult(EErrorIds.SELECT_ITEM)));
				}

				// Prevent editing of team or guest information detail lines
				if ((detailItem is DbTeamDetail) || (detailItem is DbGuestInformationDetail))
				{
					throw (new CommandResultException(new CommandResult(EErrorIds.NO_MEMBER_SEAT_CHANGE)));
				}

				// Prevent editing of item discount detail lines
				if ((detailItem is DbDiscountDetail) && ((DbDiscountDetail)detailItem).ItemDsc)
				{
					throw (new CommandResultException(new CommandResult(EErrorIds.NO_MEMBER_SEAT_CHANGE)));
				}

				int seatNum = 0;
				//as per instructions from OPS on the SeatEditData object 
				if (InitiatingCommand.Data != null && InitiatingCommand.Data is SeatEditData)
				{
					seatNum = (InitiatingCommand.Data as SeatEditData).SeatNum;
				}
				else
				{
					seatNum = OP.GetSeatNumberFromUser();
				}

				if (CS.GuestCheck.SeatClosed(seatNum))
				{
					throw (new CommandResultException(new CommandResult(EErrorIds.CANT_CHANGE_CLOSED_SEAT, seatNum)));
				}

				if (CS.GuestCheck.FilteringActive &&
				    !CS.GuestCheck.SeatInFilter(seatNum))
				{
					throw (new CommandResultException(new CommandResult(EErrorIds.SEAT_NOT_IN_FILTER, seatNum)));
				}

				// A CRM link line is moved through UpdateCRMLinkSeat rather than by setting Seat
				// directly. Every existing CRM link is checked first.
				if (detailItem is DbExtensibilityDataDetail &&
				    (detailItem as DbExtensibilityDataDetail).ExtensibilityAppName == "CRMLink")
				{
					// Make sure the CRM link is not moved to a seat that already has one
					foreach (CheckDetailItem i in CS.GuestCheck.Detail.GetParentList())
					{
						if (i is DbExtensibilityDataDetail &&
						    (i as DbExtensibilityDataDetail).ExtensibilityAppName == "CRMLink")
						{
							// Each seat may hold only one CRM link, so a target seat that already
							// has one is refused. This also rejects a move to the link's own
							// current seat.
							if (i.Seat == seatNum)
							{
								throw (new CommandResultException(new CommandResult(EErrorIds.SEAT_ALREADY_HAS_CRM_LINK)));
							}

							// Every CRM link on the check must allow the move, not just the one
							// being moved.
							if (!LoyaltyFunctions.IsGuestMoveAllowed(i, OP, CommandProcessor))
							{
								throw (new CommandResultException(new CommandResult(EErrorIds.NO_MEMBER_SEAT_CHANGE)));
							}
						}
					}

					OpsCommand commandToSend = new OpsCommand(OpsCommandType.CRMUpdateLink);
					Elmetor.PosCore.Checks.CRMLink crmLink = Elmetor.PosCore.Checks.CRMLink.FromExtensibility(detailItem as DbExtensibilityDataDetail);
					CS.GuestCheck.UpdateCRMLinkSeat(crmLink, (short)seatNum);
				}
				else
				{
					// The parent and all of its flattened children move together so no child is
					// left behind on the old seat. KDS is then told about the change.
					detailItem.Seat = seatNum;

					foreach (CheckDetailItem childItem in detailItem.GetFlattenedList())
					{
						childItem.Seat = seatNum;
					}
					Operations.Check.SplitCheck.UpdateKds(OP, DS);
				}

				// Seats are pruned first and the active seat is picked afterwards. That way the
				// active seat is never chosen from a seat that has just been emptied.
				RemoveEmptySeatsFromFilter();
				SetActiveSeatIfNeeded();

				CS.DoSortCheckDetail = true;

				// Journal seat chang event
				OP.Journal.LogSeatChangedJournal(CS.GuestCheck);

				// Keep track of the last change for the journal. 
				OP.LastAction = new ActionSeatNumber(OP.Text, seatNum);
			}
			catch (CommandResultException ex)
			{
				result = ex.CmdResult;
			}
			return result;
		}

        private void RemoveEmptySeatsFromFilter()
        {
            if (CS.GuestCheck.FilteringActive)
            {
                // Runs backwards because RemoveSeatFromFilter may shrink SeatFilter while the loop
                // is going.
                for (int i = CS.GuestCheck.Detail.SeatFilter.Count - 1; i >= 0; i--)
                {
                    if (!CS.GuestCheck.Detail.Items.Any(x => x.Seat == CS.GuestCheck.Detail.SeatFilter[i]))
                    {
                        CS.GuestCheck.RemoveSeatFromFilter(CS.GuestCheck.Detail.SeatFilter[i]);
                    }
                }
            }
        }

		/// <summary>
		/// If the filter ends up empty it is reset. Otherwise, when the current seat has left the
		/// filter, the lowest seat still in the filter becomes active.
		/// </summary>
		private void SetActiveSeatIfNeeded()
		{
			if (CS.GuestCheck.FilteringActive)
			{
				if (CS.GuestCheck.Detail.SeatFilter.Count == 0)
				{
					CS.GuestCheck.ResetSeatFilter();
				}
				else
				{
					if (!CS.GuestCheck.Detail.SeatFilter.Contains(CS.GuestCheck.Seat))
						CS.GuestCheck.SeatActive(CS.GuestCheck.Detail.SeatFilter.Min());
				}
			}
		}
	}
}
