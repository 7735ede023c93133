/*
 * Records the most recent operation as a line of text that can be rendered in any language. Most
 * action types build a TranslatableFormatter from a text id plus their arguments in the
 * constructor. The ActionDbDetail subclasses instead store count, name, amount and number format,
 * and build the text themselves in GetString. DisplayText is the common entry point: it returns
 * empty for language 0, sends ActionDbDetail instances to GetString, and otherwise asks the stored
 * translatable string. Types that implement ITranslatedNameSupplier can also copy a translated
 * name into TranslatedName through SetTranslatedName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Elmetor.Ops;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using System.Globalization;
using Elmetor.Ops.CommandHandlers;

namespace  Elmetor.Ops.State
{
    /// <summary>
    /// Contains all possible Actions ever performed (data only, no methods)
    /// </summary>
    internal class LastAction
    {
        public int LangId; //language ID in which the Action is for

        public bool CheckActive; //denotes whether the last buffered Action is for an active check or not
        public string TranslatedName; //translated name of Action
        public bool SkipNextDisplayUpdate; // flag that is used to denotes which text we are tracking for the brownout soft foods out map in mi loaders

        /// <summary>
        /// Set by most constructors here. It stays null in the object from Clear and in the
        /// ActionDbDetail subclasses other than ActionTenderMedia, and DisplayText returns an empty
        /// string when it is null.
        /// </summary>
        protected ITranslatableString m_TranslatableString;

        /// <summary>
        /// Returns a fresh base instance with no text, so DisplayText on it yields an empty string
        /// for any language.
        /// </summary>
        static public LastAction Clear()
        {
            return new LastAction();
        }

        /// <summary>
        /// Language 0 yields empty text before any other check, so even a detail action shows
        /// nothing for it.
        /// </summary>
        public virtual string DisplayText(int langId)
        {
            if (langId == 0)
                return string.Empty;
            else if (this is ActionDbDetail)
                return (this as ActionDbDetail).GetString(langId);
            else
            {
                if (m_TranslatableString == null)
                    return string.Empty;
                return m_TranslatableString.GetString(langId);
            }
        }
    }

    abstract internal class ActionTranslatedNameSupplier : LastAction, ITranslatedNameSupplier
    {
        /// <summary>
        /// Dereferences m_TranslatableString without a null check; each subclass shown here assigns
        /// it in its constructor.
        /// </summary>
        public void SetTranslatedName(int langID)
        {
            TranslatedName = m_TranslatableString.GetString(langID);
        }
    }

    internal class ActionAssignCashDrawerEmployee : LastAction
    {
        // assigned cashdrawer 1 to an employee
        public ActionAssignCashDrawerEmployee(TranslatedText tt, int drawerNumber, DbEmployee employee)
        {
            // Formats the drawer number and the employee's CheckNameOrFirstNameOrLastName into the
            // assign text; employee is dereferenced, so it must not be null.
            object[] oa = { drawerNumber, employee.CheckNameOrFirstNameOrLastName };
            m_TranslatableString = new TranslatableFormatter(OpsText.EActionIds.ActionAssignCashDrawerEmp, tt, oa);
        }
    }

    internal class ActionAt : LastAction
    {
        // @2
        public ActionAt(TranslatedText tt, int count)
        {
            object[] oa = { count };
            m_TranslatableString = new TranslatableFormatter(OpsText.EActionIds.ActionAt, tt, oa);
        }
    }

    internal class ActionAtFor : LastAction
    {
        // @2 at seat 2
        public ActionAtFor(TranslatedText tt, int count, int forSplit)
        {
            // Arguments are passed as count, then forSplit; the text id decides how they are laid
            // out.
            object[] oa = { count, forSplit };
            m_TranslatableString = new TranslatableFormatter(OpsText.EActionIds.ActionAtFor, tt, oa);
        }
    }

    internal class ActionBeginCheck : LastAction
    {
        // 003 : 000830
        public ActionBeginCheck(TranslatedText tt, GuestCheck check, DbDiningTable table, bool UseTableNum, DbEmployee checkEmpl, int defaultLangId)
        {
            // Chooses the identifier shown for the new check in priority order: a non-blank
            // alternate id, then the table, then the plain check number.
            if (!StringUtils.IsBlank(check.AlternateId))
            {
                object[] oa = { check.AlternateId, GetSeparator(checkEmpl), GetCheckEmplName(checkEmpl) };
                m_TranslatableString = new TranslatableFormatter(OpsText.EActionIds.ActionBeginCheckFromId, tt, oa);
            }
            else if (table != null)
            {
                // UseTableNum picks the table's object number over its name; both forms also carry
                // the check's group number.
                if (UseTableNum)
                {
                    object[] oa = { table.ObjectNumber, check.GroupNum, GetSeparator(checkEmpl), GetCheckEmplName(checkEmpl) };
                    m_TranslatableString = new TranslatableFormatter(OpsText.EActionIds.ActionBeginCheck, tt, oa);
                }
                else
                {
                    object[] oa = { table.Name, check.GroupNum, GetSeparator(checkEmpl), GetCheckEmplName(checkEmpl) };
                    m_TranslatableString = new TranslatableFormatter(OpsText.EActionIds.ActionBeginCheck, tt, oa);
                }
            }
            else
            {
                // its not on a table & its a group
                object[] oa = { check.CheckNumber, GetSeparator(checkEmpl), GetCheckEmplName(checkEmpl) };
                // Reuses the FromId text id with the check number in place of the alternate id, so
                // this case and the alternate-id case share one layout.
                m_TranslatableString = new TranslatableFormatter(OpsText.EActionIds.ActionBeginCheckFromId, tt, oa);
            }

        }
        /// <summary>
        /// Returns " : " only when an employee is given, so a missing employee leaves no separator
        /// before the name argument.
        /// </summary>
        string GetSeparator(DbEmployee checkEmpl)
        {
            if (checkEmpl == null)
                return string.Empty;
            return " : ";
        }
        string GetCheckEmplName(DbEmployee checkEmpl)
        {
            return CommandHandlerBase.GetEmplCheckName(checkEmpl);
        }
    }

    internal class ActionCashierAssignment : LastAction
    {
        // assigned an employee to cashier 5
        public ActionCashierAssignment(TranslatedText tt, int objectNumber, DbCashier cashier)
        {
            // cashier is dereferenced for its Name, so it must not be null.
            object[] oa = { objectNumber, cashier.Name };
            m_TranslatableString = new TranslatableFormatter(OpsText.EActionIds.ActionCashierAssignment, tt, oa);
        }
    }

    /// <summary>
    /// Base for actions shown as count, name and amount. Subclasses fill the fields through Set, or
    /// set them directly as ActionTenderMedia does, and DisplayText reaches them through GetString.
    /// </summary>
    abstract internal class ActionDbDetail : LastAction, ITranslatedNameSupplier // menu item, condiment, tender, discount, tax, dealtotal?, drinksmartequiv
    {
        /// <summary>
        /// Per-language cache of GetString results. It is never cleared, so calling Set or Init
        /// after a string was built for a language does not change that cached text.
        /// </summary>
        protected Dictionary<int, string> _cache = new Dictionary<int, string>();
        internal int Count;
        internal decimal Amount;
        internal DbStringEntry Name;
        internal bool IsCondiment;
        internal int DecPlaces;
        internal NumberFormatInfo NumFmtInfo;

        public void Set(int count, DbStringEntry name, decimal amount, bool isCondiment, int decPlaces, NumberFormatInfo numinfo)
        {
            this.Name = name;
            this.Count = count;
            this.Amount = amount;
            this.IsCondiment = isCondiment;
            this.DecPlaces = decPlaces;
            this.NumFmtInfo = numinfo;
        }

        public virtual string GetString(int langId)
        {
            if (_cache.ContainsKey(langId))
                return _cache[langId];

            string amountString;
            // A zero amount prints as an empty string and leaves a trailing space, e.g. count 2,
            // name "Fries", amount 0 gives "2 Fries ".
            if (this.Amount == (decimal)0)
            {
                amountString = "";
            }
            else
            {
                amountString = MathUtils.CurrencyToString(this.Amount, DecPlaces, NumFmtInfo);
            }
            string returnString = string.Empty;
            // A condiment with a count of 1 or -1 drops the count and shows only the name and
            // amount. When SignIn.mRtl is set, the amount comes first.
            if ((IsCondiment) && (Math.Abs(Count) == 1))
            {
                if (SignIn.mRtl)
                    returnString = string.Format("{0} {1}", amountString, Name.GetText(langId));
                else
                    returnString = string.Format("{0} {1}", Name.GetText(langId), amountString);
            }

           // The condiment format always contains at least a space, so this runs only when that
           // branch was skipped. For example, count 2, "Fries", amount 3.50 gives "2 Fries"
           // followed by the formatted amount; under RTL the three parts are reversed.
           if (string.IsNullOrEmpty(returnString))
            {
                if (SignIn.mRtl)
                    returnString = string.Format("{0} {1} {2}", amountString, Name.GetText(langId), Count.ToString());
                else
                    returnString = string.Format("{0} {1} {2}", Count.ToString(), Name.GetText(langId), amountString);
            }

            _cache[langId] = returnString;

            return returnString;
        }

        public void SetTranslatedName(int langID)
        {
            // Uses the stored name alone, without count or amount.
            TranslatedName = Name.GetText(langID);
        }
    }

    internal class ActionGuestCount : LastAction
    {
        // changed guest count to 7
        public ActionGuestCount(TranslatedText tt, int count)
        {
            object[] oa = { count };
            m_TranslatableString = new TranslatableFormatter(OpsText.EActionIds.ActionGuestCount, tt, oa);
        }
    }

    internal class ActionMenuItem : ActionDbDetail
    {
        //Count @Amount Name (isCondiment)
        internal bool IsWeighed;
        /// <summary>
        /// Both constructors go through Init; this one leaves SkipNextDisplayUpdate false.
        /// </summary>
        public ActionMenuItem(TranslatedText tt, bool isCndmnt, DbMenuItemDetail dbMiDetail, DbStringEntry s, int decPlaces, NumberFormatInfo numinfo)
        {
            Init(tt, isCndmnt, dbMiDetail, s, decPlaces, numinfo, false);
        }

        public ActionMenuItem(TranslatedText tt, bool isCndmnt, DbMenuItemDetail dbMiDetail, DbStringEntry s, int decPlaces, NumberFormatInfo numinfo, bool skipNextUpdate)
        {
            Init(tt, isCndmnt, dbMiDetail, s, decPlaces, numinfo, skipNextUpdate);
        }

        public void Init(TranslatedText tt, bool isCndmnt, DbMenuItemDetail dbMiDetail, DbStringEntry s, int decPlaces, NumberFormatInfo numinfo, bool skipNextUpdate)
        {
            // Count and amount come from the detail's SalesCount and Total. The displayed name is
            // the separate argument s and is not read from the detail.
            Set(dbMiDetail.SalesCount, s, dbMiDetail.Total, isCndmnt, decPlaces, numinfo);
            this.IsWeighed = dbMiDetail.WeighedItem;
            this.SkipNextDisplayUpdate = skipNextUpdate;

        }
    }

    internal class ActionMenuItemPriceOverride : ActionDbDetail
    { 
       //Count @Amount Name (isCondiment)
        public ActionMenuItemPriceOverride(TranslatedText tt, bool isCndmnt, DbMenuItemDetail dbMiDetail, DbStringEntry s, int decPlaces, NumberFormatInfo numinfo)
        {
            Set(dbMiDetail.SalesCount, s, dbMiDetail.Total, isCndmnt, decPlaces, numinfo);
        }
    }

    internal class ActionDiscount : ActionDbDetail
    {
        //Count @Amount Name (isCondiment)
        public ActionDiscount(TranslatedText tt, DbDiscountDetail dbDiscountDetail, DbStringEntry s, int decPlaces, NumberFormatInfo numinfo)
        {
            // isCondiment is false, so a discount is always shown with its count.
            Set(dbDiscountDetail.SalesCount, s, dbDiscountDetail.Total, false, decPlaces, numinfo);
        }
        /// <summary>
        /// Overload for a caller that has a count and total but no discount detail record.
        /// </summary>
        public ActionDiscount(TranslatedText tt, int count, decimal total, DbStringEntry s, int decPlaces, NumberFormatInfo numinfo)
        {
            Set(count, s, total, false, decPlaces, numinfo);
        }
    }

    internal class ActionServiceCharge : ActionDbDetail
    {
        //Count @Amount Name (isCondiment)
        public ActionServiceCharge(TranslatedText tt, DbServiceChargeDetail dbSvcDetail, DbStringEntry s, int decPlaces, NumberFormatInfo numinfo)
        {
            // isCondiment is false, so a service charge is always shown with its count.
            Set(dbSvcDetail.SalesCount, s, dbSvcDetail.Total, false, decPlaces, numinfo);
        }
    }


    internal class ActionNoSale : LastAction
    {
        // did no sale
        public ActionNoSale(TranslatedText tt, int drawerNumber)
        {
            object[] oa = { drawerNumber };
            m_TranslatableString = new TranslatableFormatter(OpsText.EActionIds.ActionNoSale, tt, oa);
        }
    }

    /// <summary>
    /// Tax Exempted to XXX (token value).
    /// Used when context plugin set tax exempt id token values.
    /// </summary>
    internal class ActionTaxExempt : ActionTranslatedNameSupplier
    {
        private TranslatedText _tt;

        /// <summary>
        /// Plain message id with no format arguments.
        /// </summary>
        public ActionTaxExempt(TranslatedText tt, Enum message)
        {
            this._tt = tt;
            m_TranslatableString = new TransTextString(message, tt);
        }

        public ActionTaxExempt(TranslatedText tt, Enum message, string arg1)
        {
            this._tt = tt;
            // arg1 is wrapped in a FixedString and passed as the single format argument of the
            // given message id.
            object[] oa = { new FixedString(arg1) };
            m_TranslatableString = new TranslatableFormatter(message, tt, oa);
        }
    }

    /// <summary>
    /// Automatic Service Charge Exempted. (configurable string)
    /// Used when context plugin set a automatic Service Charge exempt id token values (AUTOSVC_RESULT_ID,AUTOSVC_RESULT_ID_TOKEN_x)
    /// </summary>
    internal class ActionAutomaticServiceChargeExempt : ActionTranslatedNameSupplier
    {
        private TranslatedText _tt;

        public ActionAutomaticServiceChargeExempt(TranslatedText tt, Enum message)
        {
            this._tt = tt;
            m_TranslatableString = new TransTextString(message, tt);
        }
    }

    internal class ActionServiceTotal : ActionTranslatedNameSupplier
    {
        public ActionServiceTotal(TranslatedText tt, DbStringEntry message)
        {
            // Uses the configured message itself as the translatable string, with no formatting
            // arguments. The explicit cast throws at run time if the DbStringEntry is not an
            // ITranslatableString.
            m_TranslatableString = (ITranslatableString)message;
        }
    }

    internal class ActionSeatNumber : LastAction
    {
        // seat number 25
        public ActionSeatNumber(TranslatedText tt, int seatNumber)
        {
            object[] oa = { seatNumber };
            m_TranslatableString = new TranslatableFormatter(OpsText.EActionIds.ActionSeatNumber, tt, oa);
        }
    }

    internal class ActionSetOrderType : ActionTranslatedNameSupplier
    {
        public ActionSetOrderType(TranslatedText tt, DbStringEntry name)
        {
            // The order type's DbStringEntry is passed as the single format argument.
            object[] oa = { name };
            m_TranslatableString = new TranslatableFormatter(OpsText.EActionIds.ActionSetOrderType, tt, oa);
        }
    }

    internal class ActionSignInOrClockInOut : ActionTranslatedNameSupplier
    {
        // signed in: employee
        // clock in : employee
        public ActionSignInOrClockInOut(TranslatedText tt, DbEmployee empl, OpsText.EActionIds actionId)
        {
            // The object number and last name fill whichever text actionId selects, so one class
            // serves several sign-in and clock messages.
            object[] oa = { empl.ObjectNumber, empl.LastName };
            m_TranslatableString = new TranslatableFormatter(actionId, tt, oa);
        }
    }

    internal class ActionSignOut : ActionTranslatedNameSupplier
    {
        // signed out/ signed out and clocked out/ clocked out
        public ActionSignOut(TranslatedText tt)
        {
            m_TranslatableString = new TransTextString(OpsText.EActionIds.ActionSignOut, tt);
        }
    }

    internal class ActionSuspendCheck : LastAction
    {
        // have to do this as a seperate tracking so these is not an error in the display of last thinsg or error in 'again'
        // suspend counts as a successful end of the transaction and log
        public ActionSuspendCheck(TranslatedText tt, int checkNumber)
        {
            object[] oa = { checkNumber };
            m_TranslatableString = new TranslatableFormatter(OpsText.EActionIds.ActionSuspendCheck, tt, oa);
        }
    }

    internal class ActionTenderMedia : ActionDbDetail
    {
        // $amount tendername
        internal TenderTypes TenderMediaType;
        /// <summary>
        /// Fills the detail fields directly instead of calling Set, so Count stays 0 and
        /// IsCondiment stays false. The formatter built here is not what DisplayText shows, because
        /// ActionDbDetail instances go to GetString.
        /// </summary>
        public ActionTenderMedia(TranslatedText tt, DbTenderMedia tmed, decimal total, int decPlaces, NumberFormatInfo numinfo)
        {
            this.TenderMediaType = tmed.TendMedType;
            this.Amount = total;
            Name = tmed.Name;
            DecPlaces = decPlaces;
            NumFmtInfo = numinfo;
            object[] oa = { tmed.Name, total };
            m_TranslatableString = new TranslatableFormatter(OpsText.EActionIds.ActionTender, tt, oa);
        }

        /// <summary>
        /// Replaces the count-based layout: the text is always name then amount, with no count and
        /// no RTL reversal. For example, "Cash" with 20.00 gives "Cash" followed by the formatted
        /// amount, and a zero amount gives "Cash ".
        /// </summary>
        public override string GetString(int langId)
        {
            if (_cache.ContainsKey(langId))
                return _cache[langId];

            string amountString;
            if (this.Amount == (decimal)0)
            {
                amountString = "";
            }
            else
            {
                amountString = MathUtils.CurrencyToString(this.Amount, DecPlaces, NumFmtInfo);
            }
            string returnString = string.Format("{0} {1}", Name.GetText(langId), amountString);

            _cache[langId] = returnString;

            return returnString;
        }
    }

    internal class ActionTransactionCancel : ActionTranslatedNameSupplier
    {
        //Transaction canceled
        public ActionTransactionCancel(TranslatedText tt)
        {
            m_TranslatableString = new TransTextString(OpsText.EActionIds.ActionTransactionCancel, tt);
        }
    }

    internal class ActionUnassignCashDrawerEmployee : LastAction
    {
        // removed an employee from cashdrawer 2
        public ActionUnassignCashDrawerEmployee(TranslatedText tt, int drawerNumber, DbEmployee employee)
        {
            object[] oa = { drawerNumber, employee.CheckNameOrFirstNameOrLastName };
            // employee is dereferenced for its name, so it must not be null.
            m_TranslatableString = new TranslatableFormatter(OpsText.EActionIds.ActionUnassignCashDrawerEmp, tt, oa);
        }
    }

    internal class ActionVoid : ActionDbDetail
    {
        // voided
        public ActionVoid(TranslatedText tt, CheckDetailItem checkDetail,int decPlaces, NumberFormatInfo numinfo)
        {
            // Negates count and total so the void shows as a reversal, e.g. 2 items totalling 5.00
            // become count -2 and amount -5.00. isCondiment is false, so the count is always
            // printed.
            Set(-checkDetail.SalesCount, checkDetail.Name, -checkDetail.Total,false, decPlaces, numinfo );
        }

    }
}
