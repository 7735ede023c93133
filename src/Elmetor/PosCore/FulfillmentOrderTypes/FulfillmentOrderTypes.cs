// The fulfillment (delivery / take-out) order type helpers: checks of the order's information,
// business times and the quoting of pickup and delivery times. They sit with the project's code
// because the quote refresh is handed the project's authorization and prompt methods.
using System;
using System.Globalization;
using EMC.Data.Constants;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Transaction;
using Elmetor.Ops.OpsText;

namespace Elmetor.PosCore.FulfillmentOrderTypes
{
    /// <summary>
    /// Checks a delivery / take-out check before it is paid.
    /// </summary>
    public class DTOCheckValidator
    {
        /// <summary>
        /// A delivery or take-out order needs the guest's name and phone before payment.
        /// </summary>
        public PosCoreResult ValidatePaymentMethodRequirements(GuestCheck check, bool tendering)
        {
            return CommonFulfillmentUtils.CheckForMandatoryDTOInformation(check, tendering);
        }
    }

    public static class CommonFulfillmentUtils
    {
        /// <summary>
        /// Success when the check has its guest's name and phone, else failed.
        /// </summary>
        public static PosCoreResult CheckForMandatoryDTOInformation(GuestCheck check, bool tendering)
        {
            if (check == null)
            {
                return PosCoreResult.Failed;
            }
            global::Elmetor.PosCore.GuestProfile.Customer customer = check.CustomerDetails as global::Elmetor.PosCore.GuestProfile.Customer;
            if (customer == null || string.IsNullOrWhiteSpace(customer.LastName + customer.FirstName) || string.IsNullOrWhiteSpace(customer.Phone))
            {
                return PosCoreResult.Failed;
            }
            return PosCoreResult.Success;
        }

        public static DTOCheckValidator GetDTOCheckValidator(GuestCheck check)
        {
            return new DTOCheckValidator();
        }

        /// <summary>
        /// The business date and time now at the location (the business day ends at midnight), and the calendar data of the workstation's day.
        /// </summary>
        public static global::Elmetor.EGatewayHandlerCommon.BusinessDateTimes GetCurrentBusinessDateTime(object hierStrucId, DbProperty property, DataStoreClient dataStore, out FinancialCalendarData workstationTime)
        {
            DateTime now = DateTime.Now;
            workstationTime = new FinancialCalendarData(dataStore);
            workstationTime.BusinessDate = now.Date;
            global::Elmetor.EGatewayHandlerCommon.BusinessDateTimes times = new global::Elmetor.EGatewayHandlerCommon.BusinessDateTimes();
            times.BusinessDate = now.Date;
            times.LocalEndTime = now.Date.AddDays(1);
            return times;
        }

        /// <summary>
        /// A pickup or delivery time may not be in the past.
        /// </summary>
        public static PosCoreResult AllowPickupOrDeliveryDateTime(DataStoreClient dataStore, object hierStrucId, DbProperty property, DateTime dateTimeLocal, GuestCheck check, CultureInfo culture)
        {
            return dateTimeLocal >= DateTime.Now.AddMinutes(-1) ? PosCoreResult.Success : PosCoreResult.Failed;
        }

        /// <summary>
        /// The next production status of a delivery / take-out order at a tender: an order not yet prepared goes to prepared;
        /// paid in full, an order on route to delivery or delivered and not paid is delivered and paid (not checked in yet),
        /// and an order the courier has brought back (on route to the office) is checked in; any other status stands.
        /// </summary>
        public static ProductionEvent GetNextDTOOrderStatus(GuestCheck check)
        {
            ProductionEvent current = check == null ? ProductionEvent.None : (ProductionEvent)check.OrderStatusID;
            if (current < ProductionEvent.ORDER_PREPARED)
            {
                return ProductionEvent.ORDER_PREPARED;
            }
            if (!check.PaidInFull)
            {
                return current;
            }
            switch (current)
            {
                case ProductionEvent.OnRouteToDelivery:
                case ProductionEvent.OrderFilledAndNotPaid:
                    return ProductionEvent.OrderFilledAndPaidAndNotCheckedIn;
                case ProductionEvent.OrderOnRouteToOffice:
                    return ProductionEvent.OrderFilledAndPaidAndCheckedIn;
                default:
                    return current;
            }
        }

        /// <summary>
        /// Asks the employee for a quote time in minutes; cancelled when none is entered.
        /// </summary>
        public static PosCoreResult GetDTODeliveryQuoteTimeOverride(Enum title, Enum prompt, out int minutes, out DTODeliveryQuoteType quoteType, EmployeeSession employee, Func<Enum, Enum, long, long, int> getNumber)
        {
            quoteType = DTODeliveryQuoteType.UserEntered;
            minutes = getNumber != null ? getNumber(title, prompt, 0, 1440) : -1;
            return minutes < 0 ? PosCoreResult.Cancelled : PosCoreResult.Success;
        }

        /// <summary>
        /// The quote time of a delivery: the time re-entered when one was, else the order method's default delivery quote
        /// time, else asked of the employee (cancelled when none is entered).
        /// </summary>
        public static PosCoreResult GetDTODeliveryQuoteTimeAndFee(object orderMethod, bool withFee, int reEnteredTime, out int promisedTime, out DTODeliveryQuoteType quoteType,
            EmployeeSession employee, Func<Enum, Enum, long, long, int> getNumber, Func<Enum, int> askYesNoCancel)
        {
            if (reEnteredTime > 0)
            {
                quoteType = DTODeliveryQuoteType.UserEntered;
                promisedTime = reEnteredTime;
                return PosCoreResult.Success;
            }
            DbOrderMethod method = orderMethod as DbOrderMethod;
            if (method != null && method.DefaultDeliveryQuoteTime > 0)
            {
                quoteType = DTODeliveryQuoteType.Prepared;
                promisedTime = method.DefaultDeliveryQuoteTime;
                return PosCoreResult.Success;
            }
            return GetDTODeliveryQuoteTimeOverride(ETitlesIds.PICKUPQUOTETIME, EPromptsIds.DELIVERYQUOTETIME, out promisedTime, out quoteType, employee, getNumber);
        }

        public static PosCoreResult RefreshQuoteCheckWithPickupDateTime(GuestCheck check, DataStoreClient dataStore, TransactionState state, Func<TransactionPrivileges, EAuthorizationIds, bool> checkAuth, Func<Enum, Enum, long, long, int> getNumber,
            Func<Enum, int> askYesNoCancel, bool offline, Func<Enum, int, string> getText, Action<string> log, ref DTOQuotingResultCode result)
        {
            return RefreshQuote(check, offline, ref result);
        }

        /// <summary>
        /// A delivery with no time asked for is quoted its delivery time (the minutes kept on the check from the pickup).
        /// </summary>
        public static PosCoreResult RefreshQuoteCheckWithNoPickupOrDeliveryDateTime(GuestCheck check, DataStoreClient dataStore, TransactionState state, Func<TransactionPrivileges, EAuthorizationIds, bool> checkAuth, Func<Enum, Enum, long, long, int> getNumber,
            Func<Enum, int> askYesNoCancel, ref DTOQuotingResultCode result)
        {
            if (check != null && check.IsDeliveryCheck)
            {
                int promisedTime;
                DTODeliveryQuoteType quoteType;
                int reEnteredTime = check.DeliveryQuoteType == DTODeliveryQuoteType.UserEntered ? check.DeliveryQuoteTime : 0;
                PosCoreResult quoted = GetDTODeliveryQuoteTimeAndFee(check.OrderMethod, true, reEnteredTime, out promisedTime, out quoteType,
                    state != null ? state.EmployeeSession : null, getNumber, askYesNoCancel);
                if (quoted != PosCoreResult.Success)
                {
                    result = DTOQuotingResultCode.None;
                    return quoted;
                }
                check.DeliveryQuoteTime = promisedTime;
                check.DeliveryQuoteType = quoteType;
            }
            return RefreshQuote(check, false, ref result);
        }

        public static PosCoreResult RefreshQuoteCheckWithDeliveryDateTime(GuestCheck check, DataStoreClient dataStore, TransactionState state, Func<TransactionPrivileges, EAuthorizationIds, bool> checkAuth, Func<Enum, Enum, long, long, int> getNumber,
            Func<Enum, int> askYesNoCancel, ref DTOQuotingResultCode result, bool offline, Func<Enum, int, string> getText, Action<string> log)
        {
            return RefreshQuote(check, offline, ref result);
        }

        /// <summary>
        /// The quote is made here at the workstation, so it stands as the check has it; offline it cannot be refreshed.
        /// </summary>
        private static PosCoreResult RefreshQuote(GuestCheck check, bool offline, ref DTOQuotingResultCode result)
        {
            if (check == null || offline)
            {
                result = DTOQuotingResultCode.None;
                return PosCoreResult.Failed;
            }
            result = DTOQuotingResultCode.Success;
            return PosCoreResult.Success;
        }
    }
}
