/*
 * Supplies translated labels for the guest profile screens, along with helpers that localize
 * digits and format currency amounts. At construction it takes the current language from the ops
 * context and registers one translatable string for each EGuestProfileIds value, keyed by the enum
 * name. Each label property looks up its entry by that name and resolves it for the current
 * LanguageId. Changing LanguageId raises PropertyChanged under every key, and because the keys
 * match the property names, bound views re-read all labels in the new language.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Elmetor.PosCore.Common.Classes;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.GuestProfile.Models
{
    public class GuestProfileText : NotificationHelper
    {
        /// <summary>
        /// Language used for both string lookups and numeral conversion; it starts from the ops
        /// context and afterwards changes only through LanguageId.
        /// </summary>
        private int _languageId;
        private OpsProcessor _op;
        /// <summary>
        /// Keyed by enum member name, which also serves as the property name raised when the
        /// language changes.
        /// </summary>
        private Dictionary<string, ITranslatableString> _transStrings = new Dictionary<string, ITranslatableString>();

        internal GuestProfileText(OpsProcessor op)
        {
            _op = op;
            _languageId = _op.OpsContext.CurrentLangId;
            // Must run after _op and _languageId are assigned, since each string is built from
            // _op.Text.
            SetTransTextIds();
        }

        /// <summary>
        /// A key already present is kept, so a repeated name yields a single entry.
        /// </summary>
        private void AddTransString(Enum opsTextEnum)
        {
            string key = opsTextEnum.ToString();
            if (!_transStrings.ContainsKey(key))
            {
                _transStrings[key] = new TransTextString(opsTextEnum, _op.Text);
            }
        }

        /// <summary>
        /// There are three outcomes. An unregistered key yields a visible marker such as "!Search",
        /// and a null entry yields an empty string. Otherwise the text is resolved for the current
        /// LanguageId.
        /// </summary>
        private string GetTransString(Enum opsTextEnum)
        {
            string key = opsTextEnum.ToString();
            if (!_transStrings.ContainsKey(key))
            {
                return string.Format("!{0}", opsTextEnum.ToString());
            }
            else
            {
                if (_transStrings[key] == null)
                {
                    return string.Empty;
                }
                else
                {
                    return _transStrings[key].GetString(LanguageId);
                }
            }
        }

        /// <summary>
        /// Clearing first makes this a full rebuild. It raises no change notification itself.
        /// </summary>
        public void SetTransTextIds()
        {
            _transStrings.Clear();

            foreach (var item in Enum.GetValues(typeof(EGuestProfileIds)))
            {
                AddTransString((Enum)item);
            }
        }

        /// <summary>
        /// Null gives an empty string. Conversion happens only when the processor reports native
        /// numerals for this object's stored language; otherwise the text passes through unchanged.
        /// </summary>
        public string GetTranslatedNumerals(string numText)
        {
            if (numText == null)
                return string.Empty;

            if (_op.HasNativeNumerals(_languageId))
            {
                return _op.ConvertNumerals(numText);
            }
            else
            {
                return numText;
            }
        }

        /// <summary>
        /// Reverses GetTranslatedNumerals by translating "0123456789" and replacing the character
        /// at index i with the digit i. It relies on that translation yielding exactly one
        /// character per digit. With no native numerals each digit maps to itself, so the text
        /// comes back unchanged. The input must not be null.
        /// </summary>
        public string GetUnTranslatedNumerals(string translatedText)
        {
            char[] translatedChars = GetTranslatedNumerals("0123456789").ToCharArray();

            for (int i = 0; i <= 9; i++)
            {
                translatedText = translatedText.Replace(translatedChars[i].ToString(), i.ToString());
            }

            return translatedText;
        }

        /// <summary>
        /// The amount is converted to a base-currency string and its digits are localized. The
        /// currency symbol is added untranslated: after the number when CurrencySymbolOnRight is
        /// set, and before it otherwise. Passing false leaves the symbol out.
        /// </summary>
        public string DisplayAmount(decimal amount,bool hasCureencySymbol)
        {
            if (hasCureencySymbol)
            {
                if (_op.OpsContext.CurrencySymbolOnRight)
                {
                    return GetTranslatedNumerals(_op.OpsContext.ConvertToBaseCurrencyString(amount)) + _op.OpsContext.CurrentCurrencySymbol;
                }
                else
                {
                    return _op.OpsContext.CurrentCurrencySymbol + GetTranslatedNumerals(_op.OpsContext.ConvertToBaseCurrencyString(amount));
                }
            }
            else
            {
                return GetTranslatedNumerals(_op.OpsContext.ConvertToBaseCurrencyString(amount));
            }
        }

        public int LanguageId
        {
            get
            {
                return _languageId;
            }
            // Assigning the current value does nothing. A new value raises a notification for
            // every registered key, but not for LanguageId itself.
            set
            {
                if (value != _languageId)
                {
                    _languageId = value;
                    foreach (var key in _transStrings.Keys)
                    {
                        RaisePropertyChanged(key);
                    }
                }
            }
        }

        /// <summary>
        /// Each label property returns the entry whose key is the matching EGuestProfileIds name.
        /// It is resolved for LanguageId at read time, so nothing is cached per language.
        /// </summary>
        public string SearchGuest
        { get { return GetTransString(EGuestProfileIds.SearchGuest); } }

        public string NewOrder
        { get { return GetTransString(EGuestProfileIds.NewOrder); } }

        public string AddToOrder
        { get { return GetTransString(EGuestProfileIds.AddToOrder); } }

        public string ViewDetail
        { get { return GetTransString(EGuestProfileIds.ViewDetail); } }

        public string Search
        { get { return GetTransString(EGuestProfileIds.Search); } }

        public string Searching
        { get { return GetTransString(EGuestProfileIds.Searching); } }

        public string ClearAll
        { get { return GetTransString(EGuestProfileIds.ClearAll); } }

        public string Phone
        { get { return GetTransString(EGuestProfileIds.Phone); } }

        public string Name
        { get { return GetTransString(EGuestProfileIds.Name); } }

        public string FirstName
        { get { return GetTransString(EGuestProfileIds.FirstName); } }

        public string LastName
        { get { return GetTransString(EGuestProfileIds.LastName); } }

        public string Address
        { get { return GetTransString(EGuestProfileIds.Address); } }

        public string PostalCode
        { get { return GetTransString(EGuestProfileIds.PostalCode); } }

        public string Email
        { get { return GetTransString(EGuestProfileIds.Email); } }

        public string SearchResult
        { get { return GetTransString(EGuestProfileIds.SearchResult); } }

        public string NoMatchingResultMessage
        { get { return GetTransString(EGuestProfileIds.NoMatchingResultMessage); } }

        public string SearchResultDescription
        { get { return GetTransString(EGuestProfileIds.SearchResultDescription); } }

        public string PartialSearchResultDescription
        { get { return GetTransString(EGuestProfileIds.PartialSearchResultDescription); } }

        public string UnableToProcessRequest
        { get { return GetTransString(EGuestProfileIds.UnableToProcessRequest); } }

        public string AddGuest
        { get { return GetTransString(EGuestProfileIds.AddGuest); } }

        public string EditGuest
        { get { return GetTransString(EGuestProfileIds.EditGuest); } }

        public string DefaultIndicator
        { get { return GetTransString(EGuestProfileIds.DefaultIndicator); } }

        public string Default
        { get { return GetTransString(EGuestProfileIds.Default); } }

        public string AddAddress
        { get { return GetTransString(EGuestProfileIds.AddAddress); } }

        public string EditAddress
        { get { return GetTransString(EGuestProfileIds.EditAddress); } }

        public string AddressLine1
        { get { return GetTransString(EGuestProfileIds.AddressLine1); } }

        public string AddressLine2
        { get { return GetTransString(EGuestProfileIds.AddressLine2); } }

        public string City
        { get { return GetTransString(EGuestProfileIds.City); } }

        public string State
        { get { return GetTransString(EGuestProfileIds.State); } }

        public string Save
        { get { return GetTransString(EGuestProfileIds.Save); } }

        public string Delete
        { get { return GetTransString(EGuestProfileIds.Delete); } }

        public string Add
        { get { return GetTransString(EGuestProfileIds.Add); } }

        public string Vehicle
        { get { return GetTransString(EGuestProfileIds.Vehicle); } }

        public string AddPhone
        { get { return GetTransString(EGuestProfileIds.AddPhone); } }

        public string EditPhone
        { get { return GetTransString(EGuestProfileIds.EditPhone); } }

        public string AddVehicle
        { get { return GetTransString(EGuestProfileIds.AddVehicle); } }

        public string EditVehicle
        { get { return GetTransString(EGuestProfileIds.EditVehicle); } }

        public string Description
        { get { return GetTransString(EGuestProfileIds.Description); } }

        public string LicensePlate
        { get { return GetTransString(EGuestProfileIds.LicensePlate); } }
        
        public string More
        { get { return GetTransString(EGuestProfileIds.More); } }

        public string Less
        { get { return GetTransString(EGuestProfileIds.Less); } }

        public string GuestNotListedInSearchResults
        { get { return GetTransString(EGuestProfileIds.GuestNotListedInSearchResults); } }
    } 
}
