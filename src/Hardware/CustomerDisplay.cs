/*
 * Drives the customer-facing rear line display from the last action the OpsProcessor performed.
 * The static entry points (UpdateData, SetIdle, DisplayRearArea, ClearRearArea) route to one
 * lazily created instance kept in LineDisplay. UpdateData stamps the LastAction with language,
 * check state and translated name, and UpdateDataInternal then dispatches by action type to
 * UpdateItem, UpdateTotals or Idle. Those methods pick a one-line or two-line layout from Format,
 * build text through FormatItem, FormatNameAndTotal, FormatTotalLine and FormatDual, convert
 * amounts when the current currency is not base, and send the lines through
 * DeviceManager.SetCustomerDisplay. Custom text sets m_customTextActive, which holds off idle and
 * totals output until it is cleared. A one-line item display schedules a delayed totals refresh
 * that CheckEvents carries out once the wake-up time has passed.
 */
using System;
using System.Globalization;
using System.Diagnostics;

using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;

namespace Elmetor.Ops.Hardware
{
    /// <summary>
    /// Holds the per-display state: layout, width, cached labels, language and the pending refresh.
    /// The static entry points create one instance in LineDisplay and reuse it.
    /// </summary>
    class CustomerDisplay
    {
        /// <summary>
        /// Localized labels cached for the language in m_langId and filled by SetLanguage(). It is
        /// only allocated when the display is active at construction, so m_text stays null
        /// otherwise. The Short variants are used where FormatDual fits two label/amount pairs on
        /// one line.
        /// </summary>
        private class Text
        {
            public string ClosedText;
            public string PaidText;
            public string TotalDueText;
            public string ChangeText;
            public string DiscountTtlText;
            public string ShortPaidText;
            public string ShortTotalDueText;
            public string ShortChangeText;
            public string ShortDiscText;
            public string NoTransactionInProgress;
        }

        /// <summary>
        /// Chosen in the constructor from the device row count: one row gives One, and any other
        /// count gives Two.
        /// </summary>
        public enum DisplayLineCount
        {
            One,
            Two
        };

        /// <summary>
        /// Set only when the DeviceManager reports the display active during construction.
        /// CustomerDisplayActive requires it, so an instance built while the display was inactive
        /// never produces output.
        /// </summary>
        private bool m_initialized = false;

        private DisplayLineCount m_format = DisplayLineCount.One;

        /// <summary>
        /// Character width reported by the device. All padding, truncation, centering and
        /// FormatDual layout use it. It stays zero on an uninitialized instance.
        /// </summary>
        private int m_columns;     // for line display
        /// <summary>
        /// Set by both SetCustomText overloads. While it is true, Idle does nothing and
        /// UpdateTotals returns early unless the total due is nonzero. UpdateItem, UpdateItemTotal
        /// and ClearCustomText reset it.
        /// </summary>
        private bool m_customTextActive = false;

        /* Event */
        private bool m_eventPending = false;
        /// <summary>
        /// Set together with m_eventPending by UpdateItemOneLine. An item shown at time T stays on
        /// screen until the first CheckEvents call after T plus m_itemDelaySeconds, which replaces
        /// it with totals.
        /// </summary>
        private DateTime m_wakeUpTime;
        private const int m_itemDelaySeconds = 2;

        public DisplayLineCount Format
        {
            get { return m_format; }
            set { m_format = value; }
        }

        /// <summary>
        /// Static, so it is shared by every instance and by the static FormatDual. The constructor
        /// only ever sets it to true, so once a workstation record enables it, it stays on for the
        /// rest of the process.
        /// </summary>
        static private bool m_DoNotDisplayCurrencySymbolOnRearDisplay = false;

        private OpsProcessor m_op;

        /// <summary>
        /// Reference to the current guest check, refreshed at the start of UpdateItemTwoLine and
        /// UpdateTotalsTwoLine before it is read.
        /// </summary>
        private GuestCheck mCheck;

        /// <summary>
        /// Language the cached labels were loaded for. UpdateDataInternal compares it with the
        /// action's LangId to decide whether the labels need reloading.
        /// </summary>
        private int m_langId;
        private Text m_text;

        /// <summary>
        /// Zero when the display is inactive or there is no DeviceManager. SetCustomText(string[])
        /// sizes its output array from this value, so it builds nothing in that case.
        /// </summary>
        internal int Rows
        {
            get
            {
                int rows = 0;
                if (CustomerDisplayActive() && (m_op.DeviceManager != null))
                {
                    rows = m_op.DeviceManager.GetCustomerDisplayRows();
                }
                return rows;
            }
        }

        internal int Columns
        {
            get { return m_columns; }
        }

        /// <summary>
        /// Returns the shared instance, which is null until UpdateData has created it.
        /// </summary>
        internal static CustomerDisplay Instance
        {
            get
            {
                return LineDisplay;
            }
        }

        // public static functions for the UI layer, as well as Ops includes
        public static void ClearRearArea()
        {
            // These static wrappers do nothing until UpdateData has created the shared instance.
            if (LineDisplay != null)
            {
                LineDisplay.ClearCustomText();
            }
        }

        public static void SetIdle()
        {
            if (LineDisplay != null)
            {
                LineDisplay.Idle();
            }
        }

        public static void DisplayRearArea(string customText)
        {
            if (LineDisplay != null)
            {
                LineDisplay.SetCustomText(customText);
            }
        }

        /// <summary>
        /// Created lazily on the first qualifying UpdateData call. Later calls reuse it, so it
        /// keeps the OpsProcessor it was first built with even if a different one is passed later.
        /// </summary>
        static CustomerDisplay LineDisplay = null;

        /// <summary>
        /// Returns without output when op or its LastAction is null, the display is inactive, or
        /// the check is a waste transaction. Otherwise it writes LangId, CheckActive and
        /// TranslatedName onto the LastAction before dispatching, because UpdateDataInternal reads
        /// those fields instead of op.
        /// </summary>
        public static void UpdateData(OpsProcessor op)
        {
            if (op == null || op.LastAction == null || !op.DeviceManager.IsCustomerDisplayActive() || IsWasteTransation(op))
            {
                return;
            }

            if (LineDisplay == null)
            {
                LineDisplay = new CustomerDisplay(op);
                // A new instance blanks both lines before its first real output.
                LineDisplay.ClearDisplay();
            }

            op.LastAction.LangId = op.GuestCheckAndCustomerDisplayLangId;
            op.LastAction.CheckActive = op.OpsContext.CheckActive;
            // Actions that implement ITranslatedNameSupplier set their own translated name; every
            // other action takes it from DisplayText in the display language.
            if (op.LastAction is ITranslatedNameSupplier)
            {
                (op.LastAction as ITranslatedNameSupplier).SetTranslatedName(op.GuestCheckAndCustomerDisplayLangId);
            }
            else
            {
                op.LastAction.TranslatedName = op.LastAction.DisplayText(op.GuestCheckAndCustomerDisplayLangId);
            }
            UpdateDataInternal(op.LastAction);
        }

        /// <summary>
        /// Core logic that should be in a subroutine so it can also be called from Unit Tests.
        /// </summary>
        /// <param name="lastAction"></param>
        private static void UpdateDataInternal(LastAction lastAction)
        {
            // SetLanguage() reloads the labels from m_op's current language rather than from
            // lastAction.LangId; the two match because UpdateData has just stamped one from the
            // other. Action types not listed below leave the display unchanged.
            if (LineDisplay.m_langId != lastAction.LangId)
            {
                LineDisplay.SetLanguage();
            }

            if (lastAction is ActionTenderMedia)
            {
                ActionTenderMedia atm = lastAction as ActionTenderMedia;
                // Cash and check tenders show the tendered amount with no quantity (int.MinValue);
                // all other tender types show the check totals instead.
                if (atm.TenderMediaType == TenderTypes.Cash || atm.TenderMediaType == TenderTypes.Check)
                {
                    LineDisplay.UpdateItem(int.MinValue, atm.TranslatedName, atm.Amount);
                }
                else
                {
                    LineDisplay.UpdateTotals();
                }
            }
            else if (lastAction is ActionVoid)
            {
                ActionVoid actVoid = lastAction as ActionVoid;
                LineDisplay.UpdateItem(actVoid.Count, actVoid.TranslatedName, actVoid.Amount);
            }
            else if (lastAction is ActionMenuItem)
            {
                ActionMenuItem actMenu = lastAction as ActionMenuItem;
                // Condiments never show a quantity. SkipNextDisplayUpdate lets the line be
                // formatted without being sent, and clearing it afterwards makes it apply to this
                // one update only.
                LineDisplay.UpdateItem((actMenu.IsCondiment == true) ? int.MinValue : AdjustedCount(actMenu.Count), actMenu.TranslatedName, actMenu.Amount, lastAction.SkipNextDisplayUpdate);
                lastAction.SkipNextDisplayUpdate = false;
            }
            else if (lastAction is ActionMenuItemPriceOverride)
            {
                ActionMenuItemPriceOverride actMenuPriceOverride = lastAction as ActionMenuItemPriceOverride;
                LineDisplay.UpdateItem((actMenuPriceOverride.IsCondiment == true) ? int.MinValue : AdjustedCount(actMenuPriceOverride.Count), actMenuPriceOverride.TranslatedName, actMenuPriceOverride.Amount);
            }
            else if (lastAction is ActionDiscount)
            {
                ActionDiscount actDiscount = lastAction as ActionDiscount;
                LineDisplay.UpdateItem(AdjustedCount(actDiscount.Count), actDiscount.TranslatedName, actDiscount.Amount);
            }
            else if (lastAction is ActionServiceCharge)
            {
                ActionServiceCharge actServiceCharge = lastAction as ActionServiceCharge;
                LineDisplay.UpdateItem(AdjustedCount(actServiceCharge.Count), actServiceCharge.TranslatedName, actServiceCharge.Amount);
            }
            else if (lastAction is ActionSetOrderType)
            {
                LineDisplay.UpdateTotals();
            }
            else if (lastAction is ActionSignInOrClockInOut)
            {
                // A sign-in or clock action during an open check shows the totals; otherwise the
                // display returns to its idle text.
                if(lastAction.CheckActive)
                {
                    LineDisplay.UpdateTotals();
                }
                else
                {
                    LineDisplay.Idle();
                }
            }
            else if (lastAction is ActionSignOut)
            {
                LineDisplay.Idle();
            }
            else if (lastAction is ActionTaxExempt)
            {
                // UpdateItem(string) passes decimal.MinValue as the total, so FormatItem prints
                // only the name, padded to the display width.
                LineDisplay.UpdateItem(lastAction.TranslatedName);
            }
            else if (lastAction is ActionAutomaticServiceChargeExempt)
            {
                LineDisplay.UpdateItem(lastAction.TranslatedName);
            }
            else if (lastAction is ActionTransactionCancel)
            {
                LineDisplay.Idle();
            }
            else if (lastAction is ActionServiceTotal)
            {
                LineDisplay.UpdateTotals();
            }
        }

        /// <summary>
        /// A count of 1 becomes the int.MinValue sentinel, so FormatItem omits the quantity: 1
        /// Coffee shows as "Coffee", while a count of 3 shows as "3 Coffee". Zero and negative
        /// counts pass through unchanged, and QtyToStr prints their absolute value.
        /// </summary>
        private static int AdjustedCount(int originalCount)
        {
            if (originalCount == 1)
            {
                return int.MinValue;
            }
            else
            {
                return originalCount;
            }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when op, its CheckSession or its DeviceManager is
        /// null; the last two messages come from op.Text. When the device reports the display
        /// inactive, the object is still built but stays uninitialized, with m_text null and zero
        /// columns.
        /// </summary>
        public CustomerDisplay(OpsProcessor op)
        {
            m_op = op;

            if (op == null)
            {
                throw new ArgumentOutOfRangeException("op", "Customer display must be initialized with a valid OpsProcessor.");
            }
            if (m_op.CheckSession == null)
            {
                throw new ArgumentOutOfRangeException("op.ChkSession", op.Text.GetString(ECustomerDisplayIds.ErrorChkSessionIsNull));
            }
            if (m_op.DeviceManager == null)
            {
                throw new ArgumentOutOfRangeException("op.DeviceManager", op.Text.GetString(ECustomerDisplayIds.ErrorDevMgrIsNull));
            }
            if (m_op.DeviceManager.IsCustomerDisplayActive())
            {
                m_initialized = true;

                m_columns = m_op.DeviceManager.GetCustomerDisplayColumns();
                // A one-row device uses the one-line layout; any other row count uses the two-line
                // layout.
                if (m_op.DeviceManager.GetCustomerDisplayRows() == 1)
                {
                    // two line displays in single line format may not be supported 
                    Format = DisplayLineCount.One;
                }
                else
                {
                    Format = DisplayLineCount.Two;
                }

                m_text = new Text();
                // Must run after m_text is allocated, because SetLanguage() skips filling the
                // labels while m_text is null.
                SetLanguage();
                IDataStore dataStore = op.DataStore;
                // Looks up the workstation record by m_op.DbWorkstationID. The flag can only
                // switch the shared static on, never off.
                if (dataStore.ReadWorkstationByID(DataStoreClient.DbKeyWorkstationId((int)m_op.DbWorkstationID)).DoNotDisplayCurrencySymbolOnRearDisplay)
                {
                    m_DoNotDisplayCurrencySymbolOnRearDisplay = true;
                }
            }
        }

        /// <summary>
        /// Takes the language from m_op.GuestCheckAndCustomerDisplayLangId and reloads all ten
        /// labels. m_langId is updated even when m_text is null.
        /// </summary>
        public void SetLanguage()
        {
            this.m_langId = m_op.GuestCheckAndCustomerDisplayLangId;
            if (this.m_text != null)
            {
                this.m_text.ClosedText = m_op.Text.GetString(ECustomerDisplayIds.ClosedT, m_langId);
                this.m_text.PaidText = m_op.Text.GetString(ECustomerDisplayIds.Paid, m_langId);
                this.m_text.TotalDueText = m_op.Text.GetString(ECustomerDisplayIds.TotalDue, m_langId);
                this.m_text.ChangeText = m_op.Text.GetString(ECustomerDisplayIds.ChangeDue, m_langId);
                this.m_text.DiscountTtlText = m_op.Text.GetString(ECustomerDisplayIds.DiscTotal, m_langId);
                this.m_text.ShortPaidText = m_op.Text.GetString(ECustomerDisplayIds.ShortPaidText, m_langId);
                this.m_text.ShortTotalDueText = m_op.Text.GetString(ECustomerDisplayIds.ShortTotalDueText, m_langId);
                this.m_text.ShortChangeText = m_op.Text.GetString(ECustomerDisplayIds.ShortChangeText, m_langId);
                this.m_text.ShortDiscText = m_op.Text.GetString(ECustomerDisplayIds.ShortDiscText, m_langId);
                this.m_text.NoTransactionInProgress = m_op.Text.GetString(ECustomerDisplayIds.NoTransInProgress, m_langId);
            }
        }

        public void UpdateItem(int nCount, string sName, decimal pTotal)
        {
            UpdateItem(nCount, sName, pTotal, false);
        }

        /// <summary>
        /// Does nothing when the display is inactive. Clearing m_customTextActive lets item output
        /// replace any custom text. The default branch is reached only for values outside the two
        /// enum members.
        /// </summary>
        public void UpdateItem(int nCount, string sName, decimal pTotal, bool skipNextUpdate)
        {
            if (!CustomerDisplayActive())
            {
                return;
            }

            m_customTextActive = false;

            switch (Format)
            {
                case DisplayLineCount.One:
                    UpdateItemOneLine(nCount, sName, pTotal, skipNextUpdate);
                    break;
                case DisplayLineCount.Two:
                    UpdateItemTwoLine(nCount, sName, pTotal, skipNextUpdate);
                    break;
                default:
                    System.Diagnostics.Debug.Assert(false, "Display Format failure");
                    break;
            }
        }

        /// <summary>
        /// int.MinValue is the "no quantity" sentinel that FormatItem checks for.
        /// </summary>
        public void UpdateItem(string sName, decimal pTotal)
        {
            UpdateItem(int.MinValue, sName, pTotal);
        }

        /// <summary>
        /// decimal.MinValue is the "no amount" sentinel that FormatItem checks for, which makes it
        /// print the name alone.
        /// </summary>
        public void UpdateItem(string sName)
        {
            UpdateItem(int.MinValue, sName, decimal.MinValue);
        }

        /// <summary>
        /// Converts the amount to the foreign currency when the current currency is not base, then
        /// shows the single item line.
        /// </summary>
        private void UpdateItemOneLine(int nCount, string sName, decimal pTotal, bool skipNextUpdate)
        {
            pTotal = (!m_op.OpsContext.IsCurrentCurrencyBase) 
                        ? m_op.OpsContext.ConvertAmountToForeignCurrency(pTotal)
                        : pTotal;

            string str;

            str = FormatItem(nCount, sName, pTotal);

            // Even when sending is skipped, the delayed totals refresh below is still scheduled
            // while a check is open.
            if (!skipNextUpdate)
                m_op.DeviceManager.SetCustomerDisplay(new[] { str });

            // The item line stays up for m_itemDelaySeconds, after which CheckEvents replaces it
            // with the check totals.
            if (m_op.CheckSession.GuestCheck.CheckTransactionIsActive)
            {
                m_eventPending = true;
                m_wakeUpTime = DateTime.Now.AddSeconds(m_itemDelaySeconds);
            }
        }

        private void UpdateItemTwoLine(int nCount, string sName, decimal pTotal, bool skipNextUpdate)
        {
            mCheck = m_op.CheckSession.GuestCheck;

            pTotal = (!m_op.OpsContext.IsCurrentCurrencyBase) 
                        ? m_op.OpsContext.ConvertAmountToForeignCurrency(pTotal)
                        : pTotal;

            string[] lines = new string[2];

            lines[0] = FormatItem(nCount, sName, pTotal);
            lines[1] = string.Empty;
            if (mCheck.CheckTransactionIsActive)
            {
                // Totals appear when the RVC order-type subtotal confirmation is off or an order
                // type is already active. Otherwise only the discount line appears, which may be
                // empty.
                if ((!m_op.CheckSession.RvcParm.Confirm.OrderTypeSubttl) || (mCheck.TF_ORDR_TYPE_ACTIVE))
                {
                    if (!m_op.OpsContext.IsCurrentCurrencyBase)
                    {
                        lines[1] = FormatTotalLine(m_text,
                                           (m_op.OpsContext.ConvertAmountToForeignCurrency(mCheck.Payment)),
                                           (m_op.OpsContext.ConvertAmountToForeignCurrency(mCheck.TotalDue)),
                                           (m_op.OpsContext.ConvertAmountToForeignCurrency(mCheck.ChangeDue)),
                                           m_op.OpsContext.CurrentCurrencySymbol,
                                           m_op.CheckSession.BaseCurrencyDp,
                                           m_columns);
                    }
                    else
                    {
                        lines[1] = FormatTotalLine(m_text,
                                           mCheck.Payment,
                                           mCheck.TotalDue,
                                           mCheck.ChangeDue,
                                           m_op.OpsContext.CurrentCurrencySymbol,
                                           m_op.CheckSession.BaseCurrencyDp,
                                           m_columns);
                    }
                }
                else
                {
                    lines[1] = FormatDiscountLine();
                }
            }

            if (!skipNextUpdate)
                m_op.DeviceManager.SetCustomerDisplay(lines);
        }

        /// <summary>
        /// Refreshes only the totals part of the display and drops custom text mode.
        /// </summary>
        public void UpdateItemTotal()
        {
            if (!CustomerDisplayActive())
            {
                return;
            }
            m_customTextActive = false;

            switch (Format)
            {
                case DisplayLineCount.One:
                    UpdateItemTotalOneLine();
                    break;
                case DisplayLineCount.Two:
                    UpdateItemTotalTwoLine();
                    break;
                default:
                    System.Diagnostics.Debug.Assert(false, "Display Format failure");
                    break;
            }
        }

        private void UpdateItemTotalOneLine()
        {
            // Leaves an item line alone while its delay is still running; CheckEvents shows the
            // totals once it expires.
            if (!m_eventPending)
            {
                UpdateTotals();
            }
        }

        /// <summary>
        /// Builds the same totals or discount text as UpdateItemTwoLine for the second line and
        /// passes null as the first line.
        /// </summary>
        private void UpdateItemTotalTwoLine()
        {
            string line2 = string.Empty;
            if ((!m_op.CheckSession.RvcParm.Confirm.OrderTypeSubttl) || (m_op.CheckSession.GuestCheck.TF_ORDR_TYPE_ACTIVE))
            {
                if (!m_op.OpsContext.IsCurrentCurrencyBase)
                {
                    line2 = FormatTotalLine(m_text,
                                        (m_op.OpsContext.ConvertAmountToForeignCurrency(m_op.CheckSession.GuestCheck.Payment)),
                                        (m_op.OpsContext.ConvertAmountToForeignCurrency(m_op.CheckSession.GuestCheck.TotalDue)),
                                        (m_op.OpsContext.ConvertAmountToForeignCurrency(m_op.CheckSession.GuestCheck.ChangeDue)),
                                        m_op.OpsContext.CurrentCurrencySymbol,
                                        m_op.CheckSession.BaseCurrencyDp,
                                        m_columns);
                }
                else
                {
                    line2 = FormatTotalLine(m_text,
                                        m_op.CheckSession.GuestCheck.Payment,
                                        m_op.CheckSession.GuestCheck.TotalDue,
                                        m_op.CheckSession.GuestCheck.ChangeDue,
                                        m_op.OpsContext.CurrentCurrencySymbol,
                                        m_op.CheckSession.BaseCurrencyDp,
                                        m_columns);
                }
            }
            else
            {
                line2 = FormatDiscountLine();
            }
            m_op.DeviceManager.SetCustomerDisplay(new string[] { null, line2 });
        }

        /// <summary>
        /// Shows the check totals, or the discount line when totals are not eligible. When neither
        /// is eligible it shows nothing.
        /// </summary>
        public void UpdateTotals()
        {
            if (!CustomerDisplayActive())
            {
                return;
            }

            // Check eligibility of this display.
            bool TotalActive = true;
            // With the order-type subtotal confirmation enabled, totals stay hidden until an order
            // type is active.
            if ((m_op.CheckSession.RvcParm.Confirm.OrderTypeSubttl)
                && !m_op.CheckSession.GuestCheck.TF_ORDR_TYPE_ACTIVE)
            {
                TotalActive = false;
            }
            if (!TotalActive && !DiscountLineActive())
            {
                return;
            }

            // A nonzero total due overrides custom text. For example, adding an item after
            // DisplayRearArea brings the totals back, while a settled check with 0 due leaves the
            // custom text on screen.
            if (m_op.CheckSession.GuestCheck.TotalDue != 0)
            {
                m_customTextActive = false;
            }
            if (m_customTextActive)
            {
                return;
            }

            // After a closed transaction, when ClearScreenAfterTransaction is set, the shared
            // instance's idle text replaces the totals.
            if ((m_op.OpsContext.CheckActive == false) && (m_op.OpsContext.ClearScreenAfterTransaction == true))
            {
                LineDisplay.Idle();
            }
            else
            {
                switch (Format)
                {
                    case DisplayLineCount.One:
                        UpdateTotalsOneLine(TotalActive);
                        break;

                    case DisplayLineCount.Two:
                        UpdateTotalsTwoLine(TotalActive);
                        break;

                    default:
                        System.Diagnostics.Debug.Assert(false, "Display Format failure");
                        break;
                }
            }
        }

        /// <summary>
        /// Only changes the device font for langId. Unlike SetLanguage(), it does not reload the
        /// cached labels or update m_langId.
        /// </summary>
        public void SetLanguage(int langId)
        {
            m_op.DeviceManager.SetCustomerDisplayFont(langId);
        }

        /// <summary>
        /// Shows the combined total line, or the discount line when totals are not eligible, as the
        /// single line.
        /// </summary>
        private void UpdateTotalsOneLine(bool totalActive)
        {
            string line1;

            if (totalActive)
            {
                line1 = string.Empty;

                if (!m_op.OpsContext.IsCurrentCurrencyBase)
                {
                    line1 = FormatTotalLine(m_text,
                                       m_op.OpsContext.ConvertAmountToForeignCurrency(m_op.CheckSession.GuestCheck.Payment),
                                       m_op.OpsContext.ConvertAmountToForeignCurrency(m_op.CheckSession.GuestCheck.TotalDue),
                                       m_op.OpsContext.ConvertAmountToForeignCurrency(m_op.CheckSession.GuestCheck.ChangeDue),
                                       m_op.OpsContext.CurrentCurrencySymbol,
                                       m_op.CheckSession.BaseCurrencyDp,
                                       m_columns);
                }
                else
                {
                    line1 = FormatTotalLine(m_text,
                                       m_op.CheckSession.GuestCheck.Payment,
                                       m_op.CheckSession.GuestCheck.TotalDue,
                                       m_op.CheckSession.GuestCheck.ChangeDue,
                                       m_op.OpsContext.CurrentCurrencySymbol, 
                                       m_op.CheckSession.BaseCurrencyDp,
                                       m_columns);
                }
                m_op.DeviceManager.SetCustomerDisplay(new string[] { line1 });
            }
            else
            {
                line1 = FormatDiscountLine();
                m_op.DeviceManager.SetCustomerDisplay(new string[] { line1 });
            }
        }

        private void UpdateTotalsTwoLine(bool totalActive)
        {
            mCheck = m_op.CheckSession.GuestCheck;
            string line1 = string.Empty;
            string line2 = string.Empty;

            if (!totalActive)
            {
                line2 = FormatDiscountLine();
            }
            else if (mCheck.Payment == 0)
            {
                if (!m_op.OpsContext.IsCurrentCurrencyBase)
                {
                    line2 = FormatTotalDue(m_text,
                                           m_op.OpsContext.ConvertAmountToForeignCurrency(mCheck.TotalDue),
                                           m_op.OpsContext.CurrentCurrencySymbol,
                                           m_op.CheckSession.BaseCurrencyDp,
                                           m_columns);
                }
                else
                {
                    line2 = FormatTotalDue(m_text,
                                           mCheck.TotalDue,
                                           m_op.OpsContext.CurrentCurrencySymbol,
                                           m_op.CheckSession.BaseCurrencyDp,
                                           m_columns);
                }
            }
            else if (mCheck.TotalDue != 0)
            {
                // When the workstation definition asks for it, the non-rounded amount due is shown
                // instead of the rounded TotalDue.
                decimal amountDue = m_op.UwsDef.DisplayNonRoundedTotalDueAmountOnRearDisplay ? mCheck.NonRoundedAmountDue : mCheck.TotalDue;
                if (!m_op.OpsContext.IsCurrentCurrencyBase)
                {
                    line1 = FormatNameAndTotal(m_text.PaidText, (m_op.OpsContext.ConvertAmountToForeignCurrency(mCheck.Payment)));
                    line2 = FormatNameAndTotal(m_text.TotalDueText, (m_op.OpsContext.ConvertAmountToForeignCurrency(amountDue)));
                }
                else
                {
                    line1 = FormatNameAndTotal(m_text.PaidText, mCheck.Payment);
                    line2 = FormatNameAndTotal(m_text.TotalDueText, amountDue);
                }
            }
            else
            {
                if (!m_op.OpsContext.IsCurrentCurrencyBase)
                {
                    // Paid shows payment plus change. For example, Payment 15 and ChangeDue 5 give
                    // "Paid 20" and "Change 5". Each amount is converted separately before they
                    // are added.
                    decimal amount = (m_op.OpsContext.ConvertAmountToForeignCurrency(mCheck.Payment)) + (m_op.OpsContext.ConvertAmountToForeignCurrency(mCheck.ChangeDue));
                    line1 = FormatNameAndTotal(m_text.PaidText, amount);
                    line2 = FormatNameAndTotal(m_text.ChangeText, (m_op.OpsContext.ConvertAmountToForeignCurrency(mCheck.ChangeDue)));
                }
                else
                {
                    decimal amount = mCheck.Payment + mCheck.ChangeDue;
                    line1 = FormatNameAndTotal(m_text.PaidText, amount);
                    line2 = FormatNameAndTotal(m_text.ChangeText, mCheck.ChangeDue);
                }
            }
            m_op.DeviceManager.SetCustomerDisplay(new[] { line1, line2 });
        }

        /// <summary>
        /// Text longer than m_columns is cut to the width; shorter text is sent unpadded. Setting
        /// the flag keeps later idle and zero-due totals output from overwriting it.
        /// </summary>
        public void SetCustomText(string customText)
        {
            if (!CustomerDisplayActive())
            {
                return;
            }

            if (customText.Length > m_columns)
            {
                customText = FormatStr(customText, m_columns);
            }

            m_op.DeviceManager.SetCustomerDisplay(new[] {customText});

            m_customTextActive = true;
        }

        /// <summary>
        /// Ignores a null array. It builds exactly Rows lines, each padded or cut to m_columns.
        /// Input lines beyond Rows are dropped, and missing lines become blank. For example, with
        /// Rows 2 and 20 columns, {"Hello"} becomes "Hello" plus 15 spaces, then 20 spaces.
        /// </summary>
        public void SetCustomText(string[] lines)
        {
            if (!CustomerDisplayActive() || lines == null)
            {
                return;
            }

            string[] cleanLines = new string[Rows];

            for (int lineNum = 0; lineNum < lines.Length && lineNum < Rows; ++lineNum)
            {
                cleanLines[lineNum] = FormatStr(lines[lineNum], m_columns);
            }
            for (int lineNum = lines.Length; lineNum < Rows; ++lineNum)
            {
                cleanLines[lineNum] = FormatStr(null, m_columns);
            }

            m_op.DeviceManager.SetCustomerDisplay(cleanLines);

            m_customTextActive = true;
        }

        /// <summary>
        /// Drops custom text mode, then shows the idle text when no employee is signed in, or the
        /// totals otherwise. UpdateTotals may still show nothing if no total or discount is
        /// eligible.
        /// </summary>
        public void ClearCustomText()
        {
            if (!CustomerDisplayActive())
            {
                return;
            }
            m_customTextActive = false;

            if (!m_op.CheckSession.EmplSession.EmployeeSignedIn)
                Idle();
            else
                UpdateTotals();
        }

        /// <summary>
        /// Polled to finish the delayed item display. It returns true while a delay is running and
        /// false when nothing is pending or the delay has just been handled. On expiry, the
        /// one-line layout switches to totals and the two-line layout needs no change; the pending
        /// flag is cleared either way.
        /// </summary>
        public bool CheckEvents()
        {
            if (!m_eventPending)
            {
                return false;
            }

            if (DateTime.Now <= m_wakeUpTime)
            {
                return true;
            }

            switch (this.Format)
            {
                case DisplayLineCount.One:
                    UpdateTotals();
                    break;
                case DisplayLineCount.Two:
                    break;
                default:
                    System.Diagnostics.Debug.Assert(false, "Display Format failure");
                    break;
            }
            m_eventPending = false;
            return false;
        }

        public void ClearDisplay()
        {
            if (!CustomerDisplayActive())
            {
                return;
            }
            // Blanks both lines with the same extra flag that Idle passes to the device.
            m_op.DeviceManager.SetCustomerDisplay(new[] { string.Empty, string.Empty }, true);
        }

        /// <summary>
        /// Does nothing while custom text is active. With no employee signed in and the RVC
        /// BlankCustDisp option off, it centers the closed label. In every other case, including no
        /// employee with BlankCustDisp on, it centers the no-transaction label.
        /// </summary>
        public void Idle()
        {
            if (!CustomerDisplayActive())
            {
                return;
            }

            if (m_customTextActive)
            {
                return;
            }

            string line1;

            if ((!m_op.CheckSession.EmplSession.EmployeeSignedIn) && (!m_op.CheckSession.RvcParm.General.BlankCustDisp))
            {
                line1 = StringUtils.Center(m_text.ClosedText, m_columns, ' ');
                m_op.DeviceManager.SetCustomerDisplay(new[] { line1 }, true);
            }
            else
            {
                line1 = StringUtils.Center(m_text.NoTransactionInProgress, m_columns, ' ');
                m_op.DeviceManager.SetCustomerDisplay(new[] { line1 }, true);
            }
        }

        /// <summary>
        /// Checked at each public entry point, so turning off CustDispEnable in the workstation
        /// definition stops output without rebuilding the instance. It also returns false for an
        /// instance built while the device was inactive.
        /// </summary>
        internal bool CustomerDisplayActive()
        {
            return m_op != null
                && m_op.CheckSession != null 
                && m_op.CheckSession.UwsDef != null
                && m_op.CheckSession.UwsDef.CustDispEnable
                && m_initialized;
        }

        #region Static Functions
        /// <summary>
        /// Always returns exactly length characters. Null becomes all spaces, longer text is cut
        /// and shorter text is right-padded. For example, "Coffee" at width 10 becomes "Coffee"
        /// plus 4 spaces.
        /// </summary>
        private static string FormatStr(string str, int length)
        {
            if (str == null)
            {
                return new string(' ', length);
            }
            if (str.Length > length)
            {
                return str.Substring(0, length);
            }
            if (str.Length < length)
            {
                return str.PadRight(length, ' ');
            }
            return str;
        }

        /// <summary>
        /// Prints the absolute value, so negative counts such as voids show without a sign. The
        /// result is left-padded to at least length characters and never cut.
        /// </summary>
        private static string QtyToStr(int qty, int length)
        {
            string str = Math.Abs(qty).ToString();
            if (str.Length < length)
            {
                return str.PadLeft(length, ' ');
            }
            return str;
        }
        #endregion Static Functions

        private string FormatNameOnly(string name, int length)
        {
            return FormatStr(name, length);
        }

        /// <summary>
        /// Formats the amount with the OpsProcessor's currency formatting and adds the current
        /// currency symbol on the configured side, unless the shared suppression flag is set.
        /// </summary>
        private string FormatNameAndTotal(string name, decimal amount)
        {
            int width = m_columns;
            var line = new LineBuilder(width);

            string amountString = m_op.CurrencyToString(amount);
            string displyAmount = "";

            if (m_DoNotDisplayCurrencySymbolOnRearDisplay == false)
            {

                if (m_op.OpsContext.CurrencySymbolOnRight)
                {
                    displyAmount = amountString + m_op.OpsContext.CurrentCurrencySymbol;
                }
                else
                {
                    displyAmount = m_op.OpsContext.CurrentCurrencySymbol + amountString;
                }
            }
            else
            {
                displyAmount = amountString;
            }

            // The fit test is strict. At width 20, "Total Due" (9) plus "$12.50" (6) is 15 and
            // keeps the symbol. A 14-character name would make 20, which fails the test, so only
            // the bare amount string is added.
            if ((name.Length + displyAmount.Length) < width)
            {
                // we have room for both name and total
                line.Add(name, LineAlignment.Left, width);
                line.AddRight(displyAmount, LineAlignment.Left, width);
            }
            else
            {
                // we don't have room for both name & total
                line.Add(name, LineAlignment.Left, width);
                line.AddRight(amountString, LineAlignment.Left, width);
            }
            return line.Get();
        }

        /// <summary>
        /// Three shapes are possible. With no quantity and no amount, the name is padded to the
        /// width. With no quantity, it shows the name and total. With a quantity, it shows "qty
        /// name" and total.
        /// </summary>
        private string FormatItem(int qty, string title, decimal bcdTtl)
        {
            string str = null;
            if (qty == int.MinValue)
            {
                if (bcdTtl == decimal.MinValue)
                {
                    str = FormatNameOnly(title, m_columns);
                }
                else
                {
                    str = FormatNameAndTotal(title, bcdTtl);
                }
            }
            else
            {
                // A minimum width of 1 never pads, so 12 Coffee becomes "12 Coffee" and a count of
                // -2 becomes "2 Coffee".
                string tmp = string.Format(@"{0} {1}", QtyToStr(qty, 1), title);
                str = FormatNameAndTotal(tmp, bcdTtl);
            }
            return str;
        }

        /// <summary>
        /// When the non-rounded option is on, the converted non-rounded amount due replaces the
        /// totalDue argument. With an active discount line, it first tries short Disc and Due
        /// labels side by side, falling back to the full Total Due label when FormatDual returns
        /// empty because they do not fit.
        /// </summary>
        private string FormatTotalDue(Text text, decimal totalDue, string currSymbol, int currencyDp, int columns)
        {
            totalDue = m_op.UwsDef.DisplayNonRoundedTotalDueAmountOnRearDisplay ? ToCurrentCurrency(m_op.CheckSession.GuestCheck.NonRoundedAmountDue) : totalDue;

            if (DiscountLineActive())
            {
                var line = FormatDual(text.ShortDiscText, ToCurrentCurrency(GetDiscountTotal()), text.ShortTotalDueText, totalDue, columns, currSymbol, currencyDp, m_op.OpsContext.CurrencySymbolOnRight);
                if (line.Length == 0)
                {
                    line = FormatNameAndTotal(text.TotalDueText, totalDue);
                }
                return line;
            }
            else
            {
                return FormatNameAndTotal(text.TotalDueText, totalDue);
            }
        }

        /// <summary>
        /// Read from the base-currency totals, so callers pass it through ToCurrentCurrency before
        /// showing it.
        /// </summary>
        private decimal GetDiscountTotal()
        {
            return m_op.CheckSession.GuestCheck.CurrentBaseTotals.DiscountTotal;
        }

        /// <summary>
        /// Returns the amount unchanged in base currency, and converts it to the foreign currency
        /// otherwise.
        /// </summary>
        private decimal ToCurrentCurrency(decimal amount)
        {
            return m_op.OpsContext.IsCurrentCurrencyBase ? amount : m_op.OpsContext.ConvertAmountToForeignCurrency(amount);
        }

        /// <summary>
        /// Needs both the workstation's ShowDiscountsOnCustDisp option and a nonzero discount
        /// total.
        /// </summary>
        private bool DiscountLineActive()
        {
            return m_op.CheckSession.UwsDef.ShowDiscountsOnCustDisp && GetDiscountTotal() != 0;
        }

        /// <summary>
        /// Returns an empty string when there is no discount to show, which leaves that display
        /// line blank.
        /// </summary>
        private string FormatDiscountLine()
        {
            if (DiscountLineActive())
            {
                return FormatNameAndTotal(m_text.DiscountTtlText, ToCurrentCurrency(GetDiscountTotal()));
            }
            return string.Empty;
        }

        /// <summary>
        /// Covers three states. With no payment, it shows the total due. With a balance left, it
        /// shows short Paid and Due side by side. When settled, it shows Paid (payment plus change)
        /// and Change. Each pair falls back to a single full label when FormatDual cannot fit both.
        /// </summary>
        private string FormatTotalLine(Text text, decimal payment, decimal totalDue, decimal changeDue, string currSymbol, int currencyDp, int columns)
        {
            if (payment == 0)
            {
                return FormatTotalDue(text, totalDue, currSymbol, currencyDp, columns);
            }
            if (totalDue != 0)
            {
                totalDue = m_op.UwsDef.DisplayNonRoundedTotalDueAmountOnRearDisplay ? ToCurrentCurrency(m_op.CheckSession.GuestCheck.NonRoundedAmountDue) : totalDue;
                var line = FormatDual(text.ShortPaidText, payment, text.ShortTotalDueText, totalDue, columns, currSymbol, currencyDp, m_op.OpsContext.CurrencySymbolOnRight);
                if (line.Length == 0)
                {
                    line = FormatNameAndTotal(text.TotalDueText, totalDue);
                }
                return line;
            }
            else
            {
                decimal total = payment + changeDue;
                var line = FormatDual(text.ShortPaidText, total, text.ShortChangeText, changeDue, columns, currSymbol, currencyDp, m_op.OpsContext.CurrencySymbolOnRight);
                if (line.Length == 0)
                {
                    line = FormatNameAndTotal(text.ChangeText, changeDue);
                }
                return line;
            }
        }

        /// <summary>
        /// Formats both amounts with the OpsProcessor's currency formatting at currencyDp decimals,
        /// then hands them to the static layout.
        /// </summary>
        private string FormatDual(string name1, decimal amt1, string name2, decimal amt2, int width, string currSymbol, int currencyDp, bool currSymbolOnRight)
        {
            string amt1String = m_op.CurrencyToString(amt1, currencyDp);
            string amt2String = m_op.CurrencyToString(amt2, currencyDp);

            return FormatDual(name1, name2, width, currSymbol, amt1String, amt2String, currSymbolOnRight);
        }

        /// <summary>
        /// Formats the amounts with a fixed culture's number format instead of the OpsProcessor's,
        /// and always places the symbol on the left.
        /// </summary>
        internal static string FormatDualForTest(string name1, decimal amt1, string name2, decimal amt2, int width, string currSymbol, int currencyDp)
        {
            CultureInfo culture = new CultureInfo(1033);
            string amt1String = MathUtils.CurrencyToString(amt1, currencyDp, culture.NumberFormat);
            string amt2String = MathUtils.CurrencyToString(amt2, currencyDp, culture.NumberFormat);

            return FormatDual(name1, name2, width, currSymbol, amt1String, amt2String, false);
        }

        /// <summary>
        /// Lays out "name1 amt1   name2 amt2" in width characters. It reserves one separating
        /// space, then the names, then up to two symbol copies, and returns empty when the amounts
        /// alone need more than width. For example, width 20 with "Paid" 5.00 and "Due" 7.50 and
        /// symbol "$" gives "Paid $5.00 Due $7.50".
        /// </summary>
        private static string FormatDual(string name1, string name2, int width, string currSymbol, string amt1String, string amt2String, bool currSymbolOnRight)
        {
            int amountStringOverhead = amt1String.Length + amt2String.Length + 1; // + 1 for spacing characters within columns

            int amountsNamesWidth = width - amountStringOverhead;

            if (amountsNamesWidth < 0)
            {
                return string.Empty; // Too wide to fit
            }

            string paddedName1 = string.Empty;
            string paddedName2 = string.Empty;
            // Allocate space for names. Name1 gets any extra space if amountsNamesWidth is odd.
            int name1Length = AdjustedNameLength(name1, amountsNamesWidth/2);
            // Name1 first takes up to half the free width. Name2 then takes what remains, and
            // name1 is recomputed so it can use any room name2 left unused.
            int name2Length = AdjustedNameLength(name2, amountsNamesWidth-name1Length);
            // give more room to name1 if available
            name1Length = AdjustedNameLength(name1, amountsNamesWidth-name2Length);
            // Each kept name is cut to one less than its allotted length and followed by a space,
            // so a 5-slot allotment for "Paid" yields "Paid ".
            if (name1Length > 0)
                paddedName1 = name1.Substring(0, name1Length - 1) + " ";
            if (name2Length > 0)
                paddedName2 = name2.Substring(0, name2Length - 1) + " ";

            // What is left after the names goes to the currency symbols and then to the gap
            // between the two pairs.
            amountsNamesWidth -= name1Length;
            amountsNamesWidth -= name2Length;

            string prefixCurrencySymbol = string.Empty;
            string suffixCurrencySymbol = string.Empty;

            // In the example, 2 free characters fit both one-character "$" copies, leaving 0 extra
            // gap characters, so the gap is a single space.
            if (currSymbol != null)
            {
                // Add the suffix symbol first if there's space.
                if (amountsNamesWidth >= currSymbol.Length)
                {
                    amountsNamesWidth -= currSymbol.Length;
                    suffixCurrencySymbol = currSymbol;
                }
                // Add the prefix symbol if there is space.
                if (amountsNamesWidth >= currSymbol.Length)
                {
                    amountsNamesWidth -= currSymbol.Length;
                    prefixCurrencySymbol = currSymbol;
                }
            }

            // The suppression flag empties both symbols after their space has been taken, so the
            // gap does not grow back.
            if (m_DoNotDisplayCurrencySymbolOnRearDisplay)
            {
                prefixCurrencySymbol = string.Empty;
                suffixCurrencySymbol = string.Empty;
            }

            // Format Amountstring
            if (currSymbolOnRight == true)
            {
                // With the symbol on the right, each amount is followed by its symbol; otherwise
                // each symbol precedes its amount.
                return string.Format(@"{0}{1}{2}{3}{4}{5}{6}",
                                     paddedName1, amt1String, prefixCurrencySymbol, new string(' ', amountsNamesWidth+1), paddedName2, amt2String, suffixCurrencySymbol);
            }

            else
            {
                return string.Format(@"{0}{1}{2}{3}{4}{5}{6}", 
                                     paddedName1, prefixCurrencySymbol, amt1String, new string(' ', amountsNamesWidth+1), paddedName2, suffixCurrencySymbol, amt2String);
            }

        }

        /// <summary>
        /// The allotment counts one trailing space slot, giving min(available, length + 1). For
        /// example, "Paid" with 3 available gives 3, which is shown as "Pa ". An allotment of 1
        /// would hold only the space, so it returns 0 and the name is dropped.
        /// </summary>
        private static int AdjustedNameLength(string s, int availableLength)
        {
            int gross = Math.Min(availableLength, s.Length + 1);
            if (gross == 1)
            {
                return 0;
            }
            return gross;
        }

        /// <summary>
        /// Returns false for a null op; otherwise it reports whether the current guest check is a
        /// waste transaction, which UpdateData skips.
        /// </summary>
        private static bool IsWasteTransation(OpsProcessor op)
        {
            if(op == null)
            {
                return false;
            }
            return op.CheckSession.GuestCheck.IsWasteActive;
        }

        
    }
}
