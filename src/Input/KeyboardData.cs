/*
 * Holds one line of keyboard-entered text and turns it into typed numbers on request. Each Read or
 * ReadCurrency overload passes the current text, with the caller's limits and number format, to a
 * Utility parser. It keeps the returned CommandResult in m_LastReadResult and returns that
 * result's IsSuccess flag, so a caller that gets false can inspect LastReadResult afterwards. The
 * out value is set to zero before each parse.
 */
using System;

using Elmetor.PosCore.Common;

namespace Elmetor.Ops.Input
{
    public class KeyboardData
    {
        #region Constructors

        public KeyboardData()
        {
        }

        public KeyboardData(string text)
        {
            this.m_Text = text;
        }

        #endregion

        #region Public Methods/Properties

        public override string ToString()
        {
            return this.m_Text.ToString();
        }

        public bool IsEmpty
        {
            get
            {
                return StringUtils.IsEmpty(this.m_Text);
            }
        }

        /// <summary>
        /// Holds the result of the most recent Read or ReadCurrency call; setting Text or calling
        /// Clear does not change it.
        /// </summary>
        public CommandResult LastReadResult
        {
            get
            {
                return this.m_LastReadResult;
            }
        }

        public string Text
        {
            get
            {
                return this.m_Text;
            }
            set
            {
                this.m_Text = value;
            }
        }

        public void Clear()
        {
            this.m_Text = "";
        }

        public bool Read(out int val, int min, int max, System.Globalization.NumberFormatInfo numFmtInfo)
        {
            val = 0;
            this.m_LastReadResult = Utility.ReadNumericValue(this.m_Text, min, max, ref val, numFmtInfo);
            return (this.m_LastReadResult.IsSuccess);
        }

        /// <summary>
        /// An empty text falls back to the default before parsing: with Text "" and _default 5, the
        /// string "5" is parsed and checked against min and max just like typed input.
        /// </summary>
        public bool Read(out int val, int min, int max, int _default, System.Globalization.NumberFormatInfo numFmtInfo)
        {
            string txt = this.m_Text;
            if (txt.Length == 0)
                txt = Convert.ToString(_default);

            val = 0;
            this.m_LastReadResult = Utility.ReadNumericValue(txt, min, max, ref val, numFmtInfo);
            return (this.m_LastReadResult.IsSuccess);
        }

        public bool Read(out long val, long min, long max, System.Globalization.NumberFormatInfo numFmtInfo)
        {
            val = 0;
            this.m_LastReadResult = Utility.ReadLongNumericValue(this.m_Text, min, max, ref val, numFmtInfo);
            return (this.m_LastReadResult.IsSuccess);
        }

        /// <summary>
        /// Looks up the bounds for the named range as longs and narrows them to int by cast, then
        /// delegates to the overload that takes explicit int bounds.
        /// </summary>
        public bool Read(out int val, NumberRange rangeType, System.Globalization.NumberFormatInfo numFmtInfo)
        {
            long min;
            long max;

            CommonUtils.GetRange(rangeType, out min, out max);
            return this.Read(out val, (int)min, (int)max, numFmtInfo);
        }

        /// <summary>
        /// Does the same lookup as the int form, but passes the long bounds unchanged to the long
        /// overload.
        /// </summary>
        public bool Read(out long val, NumberRange rangeType, System.Globalization.NumberFormatInfo numFmtInfo)
        {
            long min;
            long max;

            CommonUtils.GetRange(rangeType, out min, out max);
            return this.Read(out val, min, max, numFmtInfo);
        }

        public bool ReadCurrency(out decimal val, int decimalPlaces, System.Globalization.NumberFormatInfo numFmtInfo)
        {
            val = 0m;
            this.m_LastReadResult = Utility.ReadCurrencyValue(this.m_Text, decimalPlaces, ref val, numFmtInfo);
            return (this.m_LastReadResult.IsSuccess);
        }

        public bool Read(out decimal val, System.Globalization.NumberFormatInfo numFmtInfo)
        {
            val = 0m;
            this.m_LastReadResult = Utility.ReadDecimalValue(this.m_Text, ref val, numFmtInfo);
            return (this.m_LastReadResult.IsSuccess);
        }
        #endregion

        #region Private stuff

        private CommandResult m_LastReadResult;
        /// <summary>
        /// Starts as an empty string, the same value that Clear restores.
        /// </summary>
        private string m_Text = "";

        #endregion
    }
}
