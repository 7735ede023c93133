using System;
using EMC.Data.Constants;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops
{
    /// <summary>
    /// Preparation time quotes of delivery / take-out orders. The quote of the day is the one
    /// entered with the daily quote time override; a check can have its own quote entered.
    /// Without a quote of the day no quote is available.
    /// </summary>
    internal static class OrderPrepQuotingHelper
    {
        /// <summary>
        /// Longest quote that can be entered, in minutes (one day).
        /// </summary>
        private const int MaxQuoteMinutes = 24 * 60;

        private static readonly object sLock = new object();
        private static DateTime sDailyQuoteDate = DateTime.MinValue;
        private static int sDailyQuoteMinutes;

        public static DTOQuotingResultCode GetDTOQuoteTime(OpsProcessor op, DateTime now, RvcOrderType orderType, bool includeDeliveryTime, out int quoteMinutes)
        {
            DTOPreparationQuoteType basis;
            return GetDTOQuoteTime(op, now, orderType, includeDeliveryTime, out quoteMinutes, out basis);
        }

        /// <summary>
        /// The quote, in minutes from now, for an order of the order type: the quote of the day
        /// (entered by the user), plus the order method's delivery time when asked for. None
        /// when the order type has no order method or no quote of the day is set.
        /// </summary>
        public static DTOQuotingResultCode GetDTOQuoteTime(OpsProcessor op, DateTime now, RvcOrderType orderType, bool includeDeliveryTime, out int quoteMinutes, out DTOPreparationQuoteType basis)
        {
            quoteMinutes = 0;
            basis = DTOPreparationQuoteType.None;
            if (orderType == null || !orderType.OrderMethodActive)
            {
                return DTOQuotingResultCode.None;
            }
            int dailyQuote;
            if (!TryGetDailyQuote(now, out dailyQuote))
            {
                return DTOQuotingResultCode.None;
            }
            quoteMinutes = dailyQuote;
            basis = DTOPreparationQuoteType.UserEntered;
            DbOrderMethod orderMethod = orderType.OrderMethod as DbOrderMethod;
            if (includeDeliveryTime && orderMethod != null && orderMethod.Delivery)
            {
                quoteMinutes += orderMethod.DefaultDeliveryQuoteTime;
            }
            return DTOQuotingResultCode.Success;
        }

        /// <summary>
        /// Asks the user for the quote of the check, in minutes. None when the user cancels.
        /// </summary>
        public static DTOQuotingResultCode GetDTOCheckQuoteTimeOverride(OpsProcessor op, out int quoteMinutes, out DTOPreparationQuoteType quoteType)
        {
            quoteType = DTOPreparationQuoteType.None;
            if (!op.GetNumberFromUser(ETitlesIds.PICKUPQUOTETIME, EDTOHomeDashboardIds.QUOTE_TIME, 0, MaxQuoteMinutes, out quoteMinutes))
            {
                quoteMinutes = 0;
                return DTOQuotingResultCode.None;
            }
            quoteType = DTOPreparationQuoteType.UserEntered;
            return DTOQuotingResultCode.Success;
        }

        /// <summary>
        /// Asks the user for the quote of the day, in minutes, and keeps it for today.
        /// </summary>
        public static CommandResult GetDTODailyQuoteTimeOverride(OpsProcessor op)
        {
            int quoteMinutes;
            if (!op.GetNumberFromUser(ETitlesIds.PICKUPQUOTETIME, EDTOHomeDashboardIds.QUOTE_TIME, 0, MaxQuoteMinutes, out quoteMinutes))
            {
                return CommandResult.Cancelled;
            }
            lock (sLock)
            {
                sDailyQuoteDate = DateTime.Now.Date;
                sDailyQuoteMinutes = quoteMinutes;
            }
            return CommandResult.Success;
        }

        private static bool TryGetDailyQuote(DateTime now, out int quoteMinutes)
        {
            lock (sLock)
            {
                quoteMinutes = sDailyQuoteMinutes;
                return sDailyQuoteDate != DateTime.MinValue && sDailyQuoteDate == now.Date;
            }
        }
    }
}
