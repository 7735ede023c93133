/*
 * Changes the requested pickup or delivery date and time of a delivery or takeout check. DoCommand
 * chooses the path: when the order method allows no future days, it can only clear an existing
 * time after the operator confirms; otherwise RunDTOFutureInputRequest shows a date/time entry
 * bounded by the future-order window. HandleNewPickupOrDeliveryDateTime stores the new time,
 * clears the quoted time and the order confirmation, and refreshes the quote. If the quote fails,
 * every saved value is restored; if it succeeds, the old and new times are journaled. The two
 * public static methods take the processor and a handler, so they work on whatever check session
 * the processor holds.
 */
using System;
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.FulfillmentOrderTypes;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.CommandHandlers
{
    class ChangePickupOrDeliveryDateTime : CommandHandlerBase
    {
        protected override CommandResult AllowCommand()
        {
            return CommandResult.Cancelled;
        }

        protected override CommandResult RunCommand()
        {
            // DoCommand runs inside this logger, which is ended with its result.
            CLogger storedValueLogger = new CLogger("Change Pickup or Delivery Date Time");
            CommandResult result = this.DoCommand();
            storedValueLogger.End(result);

            return result;
        }

        /// <summary>
        /// Shows the date/time entry, starting at the current quoted pickup or delivery time in
        /// local time, and passes the chosen value on in UTC.
        /// </summary>
        public static CommandResult RunDTOFutureInputRequest(OpsProcessor OP, CommandHandlerBase chb)
        {
            DateTimeRequest request = new DateTimeRequest();
            Elmetor.Ops.State.CheckSession checkSession = OP.CheckSession;

            request.Is24HrTimeFmt = OP.TransactionState.PropertyParm.General._24HrTimeFmt;
            request.MaxDaysToAutoFire = checkSession.GuestCheck.OrderMethod.FutureOrderMaxDays;
            request.ShowAsapButton = true;

            FinancialCalendarData wsTimeData;
            var currentBusinessTimes = CommonFulfillmentUtils.GetCurrentBusinessDateTime(OP.DataStore.RevCtrID_To_HierStrucID((int)OP.CurrentWsRvcId), OP.DataStore.ReadPropertyByID(OP.OpsContext.PropertyID), OP.DataStore, out wsTimeData);

            if (currentBusinessTimes != null && wsTimeData != null)
            {   
                // The last allowed business date is the current one plus FutureOrderMaxDays minus
                // 1; for example, with 3 days and a current business date of the 10th, entry is
                // limited to the end of the business day of the 12th. No upper limit is set when
                // either business-time lookup returns null.
                wsTimeData.BusinessDate = currentBusinessTimes.BusinessDate.AddDays(checkSession.GuestCheck.OrderMethod.FutureOrderMaxDays - 1);
                var wsTimes = OP.OpsContext.GetBusinessDateTime(wsTimeData);

                 request.MaxEndDateTime = wsTimes.LocalEndTime;
            }

            // Takeout and curbside checks share the pickup fields; other check types keep the
            // request's default value and texts.
            if (checkSession.GuestCheck.IsTakeoutCheck || checkSession.GuestCheck.IsCurbsideCheck)
            {
                request.Value = checkSession.GuestCheck.QuotedPickupDateTimeLocal;
                request.Title = new TransTextString(ETitlesIds.PickupDateTime, OP.Text);
                request.Prompt = new TransTextString(EPromptsIds.PickupDateTime, OP.Text);
            }
            else if (checkSession.GuestCheck.IsDeliveryCheck)
            {
                request.Value = checkSession.GuestCheck.QuotedDeliveryDateTimeLocal;
                request.Title = new TransTextString(ETitlesIds.DeliveryDateTime, OP.Text);
                request.Prompt = new TransTextString(EPromptsIds.DeliveryDateTime, OP.Text);
            }
            
            if (OP.RunRequest(request))
            {
                // The request works in local time, while the check's requested and quoted times
                // are stored in UTC.
                return HandleNewPickupOrDeliveryDateTime(request.Value.ToUniversalTime(), OP, chb);
            }
            
            return CommandResult.Cancelled;
        }

        protected CommandResult DoCommand()
        {
            if (this.CS.GuestCheck.OrderMethod == null)
                return CommandResult.Cancelled;

            // With no future-order days allowed, no date/time entry is offered; only clearing an
            // existing time is possible.
            if (this.CS.GuestCheck.OrderMethod.FutureOrderMaxDays == 0)
            {
                if (this.CS.GuestCheck.RequestedPickupDateTime == DateTime.MinValue)
                {
                    this.OP.ShowMessage(EPromptsIds.PickDelDateTimeMustBeEnteredOnSalesScreen);
                    return CommandResult.Success;
                }

                // Other check types, or a "No" answer, fall through to Success with nothing
                // changed.
                Enum confirmMessage = null;
                if (this.CS.GuestCheck.IsTakeoutCheck || this.CS.GuestCheck.IsCurbsideCheck)
                    confirmMessage = EConfirmIds.ClearPickupDateTime;
                else if (this.CS.GuestCheck.IsDeliveryCheck)
                    confirmMessage = EConfirmIds.ClearDeliveryDateTime;

                if (confirmMessage != null && this.OP.AskQuestion(confirmMessage))
                {
                    var dateValueForRemove = DateTime.MinValue;

                    // MinValue is the "not set" value, so this clears the requested time through
                    // the same path as a new time.
                    return HandleNewPickupOrDeliveryDateTime(dateValueForRemove.Date, OP, this);
                }
            }
            else
            {
                return RunDTOFutureInputRequest(OP, this);
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// After the command, the open delivery/takeout check info reloads its collection time so
        /// it shows the new value.
        /// </summary>
        protected override void PostCommand()
        {
            if (this.OP.OpsContext.DTOCheckActive)
            {
                this.OP.OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.RefreshCollectionDateTime();
            }
        }

        public static CommandResult HandleNewPickupOrDeliveryDateTime(DateTime newPickupOrDeliveryDateTime, OpsProcessor OP, CommandHandlerBase chb)
        {
            var currentCheckSession = OP.CheckSession;

            // Every value the change or the quote refresh may alter is saved first, so a failed
            // quote can put the check back exactly as it was.
            DateTime originalRequestedPickupDateTime = currentCheckSession.GuestCheck.RequestedPickupDateTime;
            DateTime originalQuotedPickupDateTime = currentCheckSession.GuestCheck.QuotedPickupDateTime;
            int originalPickupQuoteTime = currentCheckSession.GuestCheck.PickupQuoteTime;
            EMC.Data.Constants.DTOPreparationQuoteType originalPickupQuoteType = currentCheckSession.GuestCheck.PickupQuoteType;

            DateTime originalRequestedDeliveryDateTime = currentCheckSession.GuestCheck.RequestedDeliveryDateTime;
            DateTime originalQuotedDeliveryDateTime = currentCheckSession.GuestCheck.QuotedDeliveryDateTime;
            var originalQuotedDeliveryDateTimeLocal = currentCheckSession.GuestCheck.QuotedDeliveryDateTimeLocal;
            int originalDeliveryQuoteTime = currentCheckSession.GuestCheck.DeliveryQuoteTime;
            EMC.Data.Constants.DTODeliveryQuoteType originalDeliveryQuoteType = currentCheckSession.GuestCheck.DeliveryQuoteType;

            DateTime originalConfirmedDateTime = currentCheckSession.GuestCheck.OrderConfirmedDateTime;

            if (currentCheckSession.GuestCheck.IsTakeoutCheck || currentCheckSession.GuestCheck.IsCurbsideCheck)
            {
                currentCheckSession.GuestCheck.RequestedPickupDateTime = newPickupOrDeliveryDateTime;
                // The old quote is dropped so that RefreshQuote computes a new one for the new
                // requested time.
                currentCheckSession.GuestCheck.QuotedPickupDateTime = DateTime.MinValue;
            }
            else if (currentCheckSession.GuestCheck.IsDeliveryCheck)
            {
                currentCheckSession.GuestCheck.RequestedDeliveryDateTime = newPickupOrDeliveryDateTime;
                currentCheckSession.GuestCheck.QuotedDeliveryDateTime = DateTime.MinValue;
            }

            // A check that was confirmed and auto-fires is flagged as rescheduled, since its
            // confirmation is cleared next.
            if (originalConfirmedDateTime != DateTime.MinValue && currentCheckSession.GuestCheck.AutoFireCheck)
            {
                OP.OpsContext.DeliveryTakeoutInfo.ScheduledDateTimeChanged = true;
            }

            // Clearing the confirmation means the order must be confirmed again after any time
            // change.
            currentCheckSession.GuestCheck.OrderConfirmedDateTime = DateTime.MinValue;
            OP.OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.RefreshPaymentDetail();

            // This result decides between keeping the new time and rolling back.
            var result = chb.RefreshQuote(false, true);
            if (result.IsFailed)
            {
                // On failure the new values are undone; for delivery checks the pickup fields are
                // restored as well.
                if (currentCheckSession.GuestCheck.IsTakeoutCheck || currentCheckSession.GuestCheck.IsCurbsideCheck)
                {
                    currentCheckSession.GuestCheck.RequestedPickupDateTime = originalRequestedPickupDateTime;
                    currentCheckSession.GuestCheck.QuotedPickupDateTime = originalQuotedPickupDateTime;
                    currentCheckSession.GuestCheck.PickupQuoteTime = originalPickupQuoteTime;
                    currentCheckSession.GuestCheck.PickupQuoteType = originalPickupQuoteType;
                }
                else if (currentCheckSession.GuestCheck.IsDeliveryCheck)
                {
                    currentCheckSession.GuestCheck.RequestedDeliveryDateTime = originalRequestedDeliveryDateTime;
                    currentCheckSession.GuestCheck.QuotedDeliveryDateTime = originalQuotedDeliveryDateTime;
                    currentCheckSession.GuestCheck.DeliveryQuoteTime = originalDeliveryQuoteTime;
                    currentCheckSession.GuestCheck.DeliveryQuoteType = originalDeliveryQuoteType;

                    currentCheckSession.GuestCheck.RequestedPickupDateTime = originalRequestedPickupDateTime;
                    currentCheckSession.GuestCheck.QuotedPickupDateTime = originalQuotedPickupDateTime;
                    currentCheckSession.GuestCheck.PickupQuoteTime = originalPickupQuoteTime;
                    currentCheckSession.GuestCheck.PickupQuoteType = originalPickupQuoteType;
                }

                currentCheckSession.GuestCheck.OrderConfirmedDateTime = originalConfirmedDateTime;

                if (OP.OpsContext.DeliveryTakeoutInfo != null)
                    OP.OpsContext.DeliveryTakeoutInfo.ScheduledDateTimeChanged = false;

                return result;
            }

            // The old time is converted from UTC to local so both journaled times are local.
            if (currentCheckSession.GuestCheck.IsTakeoutCheck || currentCheckSession.GuestCheck.IsCurbsideCheck)
            {
                OP.Journal.LogPickupDateTimeChangeJournal(currentCheckSession.GuestCheck, 
                    originalRequestedPickupDateTime.ToLocalTime(),
                    currentCheckSession.GuestCheck.RequestedPickupDateTimeLocal);
            }
            else if (currentCheckSession.GuestCheck.IsDeliveryCheck)
            {
                OP.Journal.LogDeliveryDateTimeChangeJournal(currentCheckSession.GuestCheck, 
                    originalRequestedDeliveryDateTime.ToLocalTime(),
                    currentCheckSession.GuestCheck.RequestedDeliveryDateTimeLocal);
            }

            return CommandResult.Success;
        }
    }
}
