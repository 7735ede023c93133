/*
 * Supplies the localized text and number formatting used by the consumer pay screens. On
 * construction it reads the current language from the processor context and builds one
 * TransTextString for each value of OpsText.EConsumerPayIds, keyed by the enum member's name. Each
 * string property looks up its key and resolves it for the current LanguageId. Changing LanguageId
 * raises property-changed for every stored key and for ReadyForNextPayment, so bound text
 * refreshes without rebuilding the dictionary. Helpers convert digits to and from a language's
 * native numerals and format amounts with the currency symbol on the configured side.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Text;
namespace Elmetor.Ops.ConsumerPay.Utility
{
    internal class ConsumerPayText:NotificationHelper
    {
        /// <summary>
        /// Keys are the enum member names produced by ToString. The getters build their keys the
        /// same way, so lookups match.
        /// </summary>
        Dictionary<string, ITranslatableString> _transStrings = new Dictionary<string, ITranslatableString>();
        /// <summary>
        /// Taken from OpsContext.CurrentLangId at construction. After that it changes only through
        /// the LanguageId setter.
        /// </summary>
        int _languageId;
        OpsProcessor _op;
        
        public ConsumerPayText(OpsProcessor op)
        {
            _op = op;
            _languageId = _op.OpsContext.CurrentLangId;
            // Must run after _op is assigned, because AddTransString reads _op.Text.
            SetEConsumerPayTransText();
        }

        public int LanguageId
        {
            get { return _languageId; }
            set
            {
                // Setting the same value does nothing, so no notifications are raised.
                if (value != _languageId)
                {
                    _languageId = value;
                    // Dictionary keys are raised as property names. This refreshes the properties
                    // whose names equal an enum member name.
                    foreach (string key in _transStrings.Keys)
                    {
                        RaisePropertyChanged(key);
                    }
                    // Raised separately because the ReadyForNextPayment getter reads the
                    // PayWithCard id. That makes its property name differ from any key the loop
                    // raises.
                    RaisePropertyChanged("ReadyForNextPayment");
                }
            }
        }

        /// <summary>
        /// Like every text property below, this returns the entry's string for the current
        /// LanguageId, or an empty string when the key was not loaded.
        /// </summary>
        public string TranslatableTitle
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.TranslatableTitle); }
        }

        public string PaymentAmountDescriptor
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.PaymentAmountDescriptor); }
        }

        public string TotalDueDescriptor
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.TotalDueDescriptor); }
        }

        public string EachPersonPaysDescriptor
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.EachPersonPaysDescriptor); }
        }

        public string SignHereDescriptor
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.SignHereDescriptor); }
        }

        public string EmailDescriptor
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.EmailDescriptor); }
        }

        public string SharePrompt
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.SharePrompt); }
        }

        public string ShareTotal
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.ShareTotal); }
        }

        public string TotalDue
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.TotalDue); }
        }

        public string CheckTotal
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.CheckTotal); }
        }

        public string TtlTip
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.TtlTip); }
        }

        public string CheckDesc
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.CheckDesc); }
        }

        public string Total
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.Total); }
        }

        public string Tip
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.Tip); }
        }

        public string PayMethodPrompt
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.PayMethodPrompt); }
        }

        public string Cancel
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.Cancel); }
        }

        public string ShareTitle
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.ShareTitle); }
        }

        public string SendEmail
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.SendEmail); }
        }

        public string PrintReceipt
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.PrintReceipt); }
        }

        public string Processing
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.Processing); }
        }

        public string SwipeCard
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.SwipeCard); }
        }

        public string ShareEqual
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.ShareEqual); }
        }

        public string Item
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.Item); }
        }

        public string Price
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.Price); }
        }

        public string OR
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.OR); }
        }

        public string Other
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.Other); }
        }

        public string Signature
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.Signature); }
        }

        public string ViewCheck
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.ViewCheck); }
        }

        public string Retry
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.Retry); }
        }

        public string PercentSign
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.PercentSign); }
        }

        public string Amount
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.Amount); }
        }

        public string SelectTip
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.SelectTip); }
        }

        public string PaymentComplete
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.PaymentComplete); }
        }

        public string NextPayFormat
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.NextPayFormat); }
        }

        /// <summary>
        /// The property name differs from the id it reads (PayWithCard). The LanguageId setter
        /// covers this with an explicit notification.
        /// </summary>
        public string ReadyForNextPayment
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.PayWithCard); }
        }

        public string PleaseSign
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.PleaseSign); }
        }

        public string EmailHint
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.EmailHint); }
        }

        public string EmailHintShort
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.EmailHintShort); }
        }

        public string EmailScreenHeader
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.EmailScreenHeader); }
        }

        public string Next
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.Next); }
        }

        public string Previous
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.Previous); }
        }

        public string Logout
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.Logout); }
        }

        public string Check
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.Check); }
        }

        public string OverTenderTitle
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.OverTenderTitle); }
        }

        public string OverTenderWarning
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.OverTenderWarning); }
        }

        public string YouPay
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.YouPay); }
        }

        public string TenderMedia_1
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.TenderMedia_1); }
        }

        public string TenderMedia_2
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.TenderMedia_2); }
        }

        public string TenderMedia_3
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.TenderMedia_3); }
        }

        public string TenderMedia_4
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.TenderMedia_4); }
        }

        public string TenderMedia_5
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.TenderMedia_5); }
        }

        public string ByPercent
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.ByPercent); }
        }

        public string ByTipAmount
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.ByTipAmount); }
        }

        public string ByTotalAmount
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.ByTotalAmount); }
        }

        public string BillBeforeTip
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.BillBeforeTip); }
        }

        public string PayTypeError
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.PayTypeError); }
        }

        public string NoPaymentAvail
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.NoPaymentAvail); }
        }

        public string Close
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.Close); }
        }
        
        public string PreviousShort
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.PreviousShort); }
        }

        public string RoomCardDescriptor
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.RoomCardDescriptor); }
        }
        public string LastNameHint
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.LastNameHint); }
        }
        public string RoomNumberHint
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.RoomNumberHint); }
        }

        public string DemoPayButton
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.DemoPayButton); }
        }
        public string DemoPayDesc
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.DemoPayDesc); }
        }

        public string NumPadEnterKey
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.NumPadEnterKey); }
        }

        public string NumPadCancelKey
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.NumPadCancelKey); }
        }

        public string RoomChargeTitle
        {
            get { return GetTransString(Elmetor.Ops.OpsText.EConsumerPayIds.RoomChargeTitle); }
        }

        /// <summary>
        /// Keeps the first entry for a key. A repeated name is skipped, not overwritten.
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
        /// Returns an empty string both when the key was never loaded and when its entry is null,
        /// so bound text shows blank instead of throwing.
        /// </summary>
        private string GetTransString(Enum opsTextEnum)
        {
            string key = opsTextEnum.ToString();
            if (_transStrings.ContainsKey(key))
            {
                if (_transStrings[key] != null)
                {
                    return _transStrings[key].GetString(LanguageId);
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Clears the dictionary first, so calling it again rebuilds every entry from _op.Text
        /// rather than keeping stale ones.
        /// </summary>
        public void SetEConsumerPayTransText()
        {
            _transStrings.Clear();
            foreach(var opsId in Enum.GetValues(typeof(OpsText.EConsumerPayIds)))
            {
                // Enum.GetValues returns boxed values. The cast to Enum lets AddTransString derive
                // the key through ToString.
                AddTransString(opsId as Enum);
            }
        }

        

        /// <summary>
        /// Null input yields an empty string. Digits are converted only when the processor reports
        /// native numerals for the current language; otherwise the text comes back unchanged.
        /// </summary>
        public string GetTranslatedNumerals(string numText)
        {
            if (numText == null)
            {
                return string.Empty;
            }

            if (_op.HasNativeNumerals(_languageId))
            {
                return _op.ConvertNumerals(numText);
            }

            return numText;
        }

        /// <summary>
        /// Reverses GetTranslatedNumerals by translating "0123456789" into the current language's
        /// digits, then replacing the character at index i with the ASCII digit i. When the
        /// language has no native numerals the array is just the ASCII digits, so each replacement
        /// leaves the text as it was. The input must be non-null. The translated digit string must
        /// hold at least ten characters, one per digit, or the indexing fails.
        /// </summary>
        public string GetUnTranslatedNumerals(string translatedText)
        {
            char[] numArray = this.GetTranslatedNumerals("0123456789").ToCharArray();

            // Runs for i from 0 to 9 inclusive, matching the ten positions of the translated digit
            // string.
            for (int i = 0; i <= 9; ++i)
                translatedText = translatedText.Replace(numArray[i].ToString(), i.ToString());

            return translatedText;
        }

        /// <summary>
        /// The amount is first turned into a base currency string by OpsContext, then its digits
        /// are translated. The currency symbol is appended or prepended as is, never translated.
        /// </summary>
        public string DisplayAmount(decimal amount, bool hasCureencySymbol)
        {
            // This method has the support mirroring the currency symbol.
            if (hasCureencySymbol == true)
            {
                // CurrencySymbolOnRight decides the order. Translated digits followed by the
                // symbol when true, the symbol followed by the digits when false.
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
                // Without the symbol flag only the translated number is returned.
                return GetTranslatedNumerals(_op.OpsContext.ConvertToBaseCurrencyString(amount));
            }
        }
    }
}
