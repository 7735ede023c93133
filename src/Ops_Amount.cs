/*
 * Amount keeps a decimal value and its display string in step. Setting Value formats the string as
 * a weight or as currency with a set number of decimal places, while setting CurrencyString parses
 * the text and updates both only when parsing succeeds. AuthenticationRecord just pairs an
 * authentication type with an ID.
 */
using System;

using System.Globalization;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops
{
    /// <summary>
    /// Class representing an Amount
    /// </summary>
    public class Amount
    {
        //===========================================================================
        //	PRIVATE STUFF
        //===========================================================================

        private bool m_IsWeight;
        /// <summary>
        /// Always paired with the string below; both setters write the two fields together.
        /// </summary>
        private decimal m_Value;
        private string m_CurrencyString;

        // Current # decimal places for monetary amounts
        private int m_CurrentCurrencyDp;

        /// <summary>
        /// The same format info is used both to parse and to format, so the string round-trips
        /// through the same culture settings.
        /// </summary>
        private System.Globalization.NumberFormatInfo m_OpsNumberFormatInfo;

        //===========================================================================
        //	PUBLIC INTERFACE
        //===========================================================================
        public Amount(Decimal value, int currentCurrencyDp, NumberFormatInfo numberFormatInfo)
        {
            Initialize(value, false, currentCurrencyDp, numberFormatInfo);
        }

        public Amount(decimal value, bool isWeight, System.Globalization.NumberFormatInfo numberFormatInfo)
        {
            // This constructor passes 0 decimal places, so if isWeight is false the amount is
            // formatted and parsed as currency with no decimals.
            Initialize(value, isWeight, 0, numberFormatInfo);
        }

        public string CurrencyString
        {
            get
            {
                return m_CurrencyString;
            }
            set
            {
                // Text the parser cannot read is refused, so the string and Value keep their last
                // valid pair.
                decimal parsed;
                MathUtils.ToIntResult rc;

                // Weights are parsed without the currency decimal-place count; currency parsing
                // uses it.
                if (m_IsWeight)
                    rc = MathUtils.StringToDecimal(value, out parsed, m_OpsNumberFormatInfo);
                else
                    rc = MathUtils.StringToCurrency(value, out parsed, m_CurrentCurrencyDp, m_OpsNumberFormatInfo);

                if (rc == MathUtils.ToIntResult.OK)
                {
                    m_CurrencyString = value;
                    m_Value = parsed;
                }
            }
        }
        public Decimal Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                m_Value = value;

                // Each assignment reformats the string, so any text set earlier through
                // CurrencyString is replaced by the canonical form.
                if (m_IsWeight)
                    m_CurrencyString = MathUtils.PercentageOrWeightToString(m_Value, m_OpsNumberFormatInfo);
                else
                    m_CurrencyString = MathUtils.CurrencyToString(m_Value, m_CurrentCurrencyDp, m_OpsNumberFormatInfo);
            }
        }

        public override string ToString()
        {
            return m_CurrencyString;
        }

        //===========================================================================
        //	METHODS
        //===========================================================================

        private void Initialize(decimal value, bool isWeight, int currentCurrencyDp, System.Globalization.NumberFormatInfo numberFormatInfo)
        {
            m_OpsNumberFormatInfo = numberFormatInfo;
            m_CurrentCurrencyDp = currentCurrencyDp;
            m_IsWeight = isWeight;
            // Assigned last because the Value setter reads the weight flag, decimal places and
            // format info to build the string.
            Value = value;
        }
    }

    /// <summary>
    /// Authentication record.
    /// </summary>
    public class AuthenticationRecord
    {
        private OpsText.EAuthenticationTypeIds AuthType;
        private string AuthID;

        /// <summary>
        /// The authentication type
        /// </summary>
        public OpsText.EAuthenticationTypeIds AuthenticationType
        {
            get { return AuthType; }
            set { AuthType = value; }
        }

        /// <summary>
        /// The unique authentication id.
        /// </summary>
        public string AuthenticationID
        {
            get { return AuthID; }
            set { AuthID = value; }
        }
    }
}
