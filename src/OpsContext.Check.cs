using System;
using System.Globalization;
using Elmetor.Ops.State;
using Elmetor.PosCore;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;

namespace Elmetor.Ops
{
    /// <summary>
    /// The current check as the shell shows it: totals, detail, view modes and currency.
    /// </summary>
    public partial class OpsContext
    {
        private bool m_ViewBySeat;
        private bool m_ViewByCourse;
        private bool m_ViewByItemEntry;
        private bool m_ViewByFamilyGroup;
        private bool m_ViewFireTimes;
        private bool m_IsTouchSplitCheckPage;

        private CheckSession CS
        {
            get { return m_OpsProcessor.CheckSession; }
        }

        /// <summary>
        /// The guest check of the session while a transaction is open, else null.
        /// </summary>
        private GuestCheck ActiveCheck
        {
            get
            {
                CheckSession cs = CS;
                if (cs == null || cs.GuestCheck == null || !cs.GuestCheck.CheckTransactionIsActive)
                    return null;
                return cs.GuestCheck;
            }
        }

        #region Check state

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public bool CheckActive
        {
            get { return ActiveCheck != null; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public bool DTOCheckActive
        {
            get { return ActiveCheck != null && ActiveCheck.IsDTOCheck; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public bool CurbsideCheckActive
        {
            get { return ActiveCheck != null && ActiveCheck.IsCurbsideCheck; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public bool DeliveryCheckActive
        {
            get { return ActiveCheck != null && ActiveCheck.IsDeliveryCheck; }
        }

        /// <summary>
        /// The check header as extensibility applications see it.
        /// </summary>
        public Elmetor.PosCore.Extensibility.CheckHeader Check
        {
            get { return m_OpsProcessor.OpsExtensibilityState.Check; }
        }

        /// <summary>
        /// The check detail lines as extensibility applications see them.
        /// </summary>
        public ArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem, Elmetor.PosCore.Extensibility.Ops.CheckDetailItem, GuestCheck> CheckDetail
        {
            get { return m_OpsProcessor.OpsExtensibilityState.CheckDetail; }
        }

        /// <summary>
        /// The sorted detail shown in the check detail area.
        /// </summary>
        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public SortedCheckDetail SortedDetail
        {
            get { return CS == null ? null : CS.SortedDetail; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public int CheckNumber
        {
            get { return ActiveCheck == null ? 0 : (int)ActiveCheck.CheckNumber; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public string CheckNumberText
        {
            get { return ActiveCheck == null ? string.Empty : CheckNumber.ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// The check id the operator entered, null when no check is open.
        /// </summary>
        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public string CheckName
        {
            get { return ActiveCheck == null ? null : ActiveCheck.AlternateId; }
        }

        /// <summary>
        /// The local open time of the check in the short time format of the operator's culture.
        /// </summary>
        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public string CheckOpenTime
        {
            get
            {
                if (ActiveCheck == null)
                    return string.Empty;
                return ActiveCheck.CheckOpenTime.ToLocalTime().ToString("t", m_OpsProcessor.CurrentCultureInfo);
            }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public int CheckGuestCount
        {
            get { return ActiveCheck == null ? 0 : (int)ActiveCheck.Covers; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public int CheckTableNumber
        {
            get { return ActiveCheck == null ? 0 : (int)ActiveCheck.DiningTableNum; }
        }

        /// <summary>
        /// The current seat, null when no check is open.
        /// </summary>
        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public string ActiveSeat
        {
            get { return ActiveCheck == null ? null : ActiveCheck.Seat.ToString(CultureInfo.InvariantCulture); }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public int CurrentParentItem
        {
            get { return CS == null ? 0 : CS.CurrentParentItem; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public int CurrentChildItem
        {
            get { return CS == null ? 0 : CS.CurrentChildItem; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public int OrderTypeNumber
        {
            get
            {
                if (ActiveCheck == null || ActiveCheck.OrderType == null)
                    return 0;
                return (int)ActiveCheck.OrderType.OrdTypeIndex;
            }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public string OrderTypeName
        {
            get
            {
                if (ActiveCheck == null || ActiveCheck.OrderType == null)
                    return null;
                return TextOf(ActiveCheck.OrderType.Name);
            }
        }

        #endregion

        #region Check totals

        /// <summary>
        /// Amounts of the open check in the base currency, formatted; null when no check is open.
        /// </summary>
        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public string CheckTotalDue
        {
            get { return FormatCheckAmount(c => c.TotalDue); }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public string CheckPayment
        {
            get { return FormatCheckAmount(c => c.Payment); }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public string CheckDiscount
        {
            get { return FormatCheckAmount(c => c.Discount); }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public string CheckTax
        {
            get { return FormatCheckAmount(c => c.Tax); }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public string CheckOther
        {
            get { return FormatCheckAmount(c => c.Other); }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public string CheckAutoServiceCharge
        {
            get { return FormatCheckAmount(c => c.AutoServiceChargeTtl); }
        }

        /// <summary>
        /// True while nothing has been paid on the open check (or no check is open).
        /// </summary>
        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public bool CheckPaymentZero
        {
            get { return ActiveCheck == null || ActiveCheck.Payment == 0; }
        }

        public decimal GetCheckSubtotalAsDecimal()
        {
            return ActiveCheck == null ? 0 : ActiveCheck.Subtotal;
        }

        public decimal GetCheckTaxAsDecimal()
        {
            return ActiveCheck == null ? 0 : ActiveCheck.Tax;
        }

        /// <summary>
        /// Text of the check payment line shown by consumer pay.
        /// </summary>
        public string PaymentDescriptor
        {
            get
            {
                DbRevenueCenterDescriptor descriptor = m_OpsProcessor.TransactionState.RvcDesc;
                if (descriptor == null)
                    return string.Empty;
                return TextOf(descriptor.Payment) ?? string.Empty;
            }
        }

        /// <summary>
        /// The text of a configured name in the operator's language; plain names are returned as
        /// they are.
        /// </summary>
        private string TextOf(object text)
        {
            DbStringEntry entry = text as DbStringEntry;
            if (entry != null)
            {
                return entry.GetText(CurrentLangId);
            }
            return text == null ? null : text.ToString();
        }

        private string FormatCheckAmount(Func<GuestCheck, decimal> amount)
        {
            GuestCheck check = ActiveCheck;
            if (check == null)
                return null;
            return m_OpsProcessor.CurrencyToString(amount(check));
        }

        /// <summary>
        /// Forgets what was last shown for the previous check, so the next check is reported in
        /// full.
        /// </summary>
        internal void ClearOpsCheckPreviousData()
        {
            lock (m_ReportedValues)
            {
                foreach (var property in IndicatorProperties)
                {
                    object[] attributes = property.GetCustomAttributes(typeof(OpsContextIndicatorAttribute), true);
                    if (attributes.Length > 0 && ((OpsContextIndicatorAttribute)attributes[0]).IndicatorType == OpsContextIndicatorType.Transaction)
                    {
                        m_ReportedValues.Remove(property.Name);
                    }
                }
            }
            DiscountEngineLog = new System.Collections.Generic.List<string>();
            DetailDragMode = DetailDragMode.Default;
            // A declined "no more checks" question stops automatic pickup until the next sign-in.
            AutoPickupNextCheck = true;
            m_IsTouchSplitCheckPage = false;
        }

        #endregion

        #region Detail view modes

        /// <summary>
        /// Setting a view mode re-sorts the open check's detail with the new mode.
        /// </summary>
        [OpsContextIndicator(OpsContextIndicatorType.State)]
        public bool ViewBySeat
        {
            get { return m_ViewBySeat; }
            set { SetViewMode(ref m_ViewBySeat, value); }
        }

        [OpsContextIndicator(OpsContextIndicatorType.State)]
        public bool ViewByCourse
        {
            get { return m_ViewByCourse; }
            set { SetViewMode(ref m_ViewByCourse, value); }
        }

        [OpsContextIndicator(OpsContextIndicatorType.State)]
        public bool ViewByItemEntry
        {
            get { return m_ViewByItemEntry; }
            set { SetViewMode(ref m_ViewByItemEntry, value); }
        }

        [OpsContextIndicator(OpsContextIndicatorType.State)]
        public bool ViewByFamilyGroup
        {
            get { return m_ViewByFamilyGroup; }
            set
            {
                m_ViewByFamilyGroup = value;
                if (SortedDetail != null)
                {
                    SortedDetail.ViewByFamilyGroup = value;
                }
                SetChanged(nameof(ViewByFamilyGroup));
            }
        }

        [OpsContextIndicator(OpsContextIndicatorType.State)]
        public bool ViewFireTimes
        {
            get { return m_ViewFireTimes; }
            set
            {
                m_ViewFireTimes = value;
                if (SortedDetail != null)
                {
                    SortedDetail.ViewFireTimes = value;
                }
                SetChanged(nameof(ViewFireTimes));
            }
        }

        /// <summary>
        /// The revenue center shows the detail by seat unless the operator chose item entry order.
        /// </summary>
        public bool DetailViewBySeat
        {
            get
            {
                CheckSession cs = CS;
                return cs != null && cs.RvcParm != null && cs.RvcParm.Format.DetailViewBySeat;
            }
        }

        public bool DetailViewByCourse
        {
            get
            {
                CheckSession cs = CS;
                return cs != null && cs.RvcParm != null && cs.RvcParm.Format.DetailViewByCourse;
            }
        }

        internal DetailDragMode DetailDragMode { get; set; }

        /// <summary>
        /// Set by a command that changed the selected detail line, so the shell scrolls to it;
        /// reported once by the next update, then cleared.
        /// </summary>
        public bool UpdateCurrentSelectedItem
        {
            get { return m_UpdateCurrentSelectedItem; }
            set { SetPulse(ref m_UpdateCurrentSelectedItem, value, nameof(UpdateCurrentSelectedItem)); }
        }

        /// <summary>
        /// Seat plating mode: set while the detail drag mode moves items to another plating.
        /// </summary>
        public bool SeatPlating
        {
            get { return DetailDragMode == DetailDragMode.ChangePlating; }
        }

        /// <summary>
        /// Set when a split check session starts on a touch (mobile) layout; it lasts while the
        /// check stays open.
        /// </summary>
        [OpsContextIndicator(OpsContextIndicatorType.State)]
        public bool IsTouchSplitCheckPage
        {
            get { return m_IsTouchSplitCheckPage && CheckActive; }
            set { m_IsTouchSplitCheckPage = value; }
        }

        private void SetViewMode(ref bool field, bool value)
        {
            if (field == value)
                return;

            field = value;

            CheckSession cs = CS;
            if (cs != null && cs.SortedDetail != null && cs.GuestCheck != null)
            {
                cs.SortedDetail.ViewBySeat = m_ViewBySeat || (!m_ViewByItemEntry && DetailViewBySeat);
                cs.SortedDetail.ViewByCourse = m_ViewByCourse || (!m_ViewByItemEntry && DetailViewByCourse);
                if (cs.GuestCheck.CheckTransactionIsActive)
                {
                    cs.SortCheckDetail();
                }
            }
            SetChanged(nameof(SortedDetail));
        }

        #endregion

        #region Currency

        private DbCurrency BaseCurrency
        {
            get { return CS.CurrencyParm.BaseCurrency; }
        }

        /// <summary>
        /// True unless a foreign currency has been selected on the check session for the line in conversion.
        /// </summary>
        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public bool IsCurrentCurrencyBase
        {
            get
            {
                CheckSession cs = CS;
                if (cs == null || !cs.LineFlags.TF_CUR_CNV_ACTIVE || cs.CurrConv == null || cs.CurrConv.Currency == null || cs.CurrConv.Conversion == null)
                    return true;
                return (int)cs.CurrConv.Currency.CurrencyID == (int)cs.CurrencyParm.BaseCurrency.CurrencyID;
            }
        }

        /// <summary>
        /// The displayed currency: the selected foreign currency, or the base currency.
        /// </summary>
        private DbCurrency DisplayedCurrency
        {
            get { return IsCurrentCurrencyBase ? BaseCurrency : CS.CurrConv.Currency; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Environment)]
        public string CheckCurrencySymbol
        {
            get
            {
                return TextOf(BaseCurrency.Symbol) ?? string.Empty;
            }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public string CurrentCurrencySymbol
        {
            get
            {
                return TextOf(DisplayedCurrency.Symbol) ?? string.Empty;
            }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public bool CurrencySymbolOnRight
        {
            get { return DisplayedCurrency.TrailingSymbol; }
        }

        public bool CurrencyUseThousandSeparator
        {
            get { return BaseCurrency.UseThousandChar; }
        }

        public int CurrentBaseCurrencyDp
        {
            get { return m_OpsProcessor.TransactionState.BaseCurrencyDP; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public int CurrentCurrencyDp
        {
            get { return IsCurrentCurrencyBase ? CurrentBaseCurrencyDp : (int)CS.CurrConv.Currency.ScaleFactor; }
        }

        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public int CurrentDisplayedCurrencyID
        {
            get { return (int)DisplayedCurrency.CurrencyID; }
        }

        public string CurrentDecimalSeparator
        {
            get { return m_OpsProcessor.OpsNumberFormatInfo.NumberDecimalSeparator; }
        }

        public string CurrentThousandSeparator
        {
            get { return m_OpsProcessor.OpsNumberFormatInfo.NumberGroupSeparator; }
        }

        /// <summary>
        /// Converts a base amount to the displayed currency; unchanged while the base currency is
        /// shown.
        /// </summary>
        public decimal ConvertAmountToForeignCurrency(decimal amount)
        {
            if (IsCurrentCurrencyBase)
                return amount;
            return CS.ConvertCurrency(amount, true);
        }

        /// <summary>
        /// Converts an amount in the displayed currency back to the base currency.
        /// </summary>
        public decimal ConvertAmountToBaseCurrency(decimal amount)
        {
            if (IsCurrentCurrencyBase)
                return amount;
            return CS.ConvertCurrency(amount, false);
        }

        public string ConvertToBaseCurrencyString(decimal amount)
        {
            return m_OpsProcessor.CurrencyToString(amount);
        }

        /// <summary>
        /// The amount converted to the displayed currency, with its decimals and no grouping.
        /// </summary>
        public string ConvertToForeignCurrencyString(decimal amount)
        {
            return MathUtils.CurrencyToString(ConvertAmountToForeignCurrency(amount), CurrentCurrencyDp, false, m_OpsProcessor.OpsNumberFormatInfo);
        }

        #endregion
    }
}
