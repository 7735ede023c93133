// Stand-in for the POS core common library: string, number and currency helpers, logging, text tables and stream serialization.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Elmetor.LES.EGateway;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Common.Classes;

namespace Elmetor.PosCore.Common
{
    public static class StringUtils
    {
        public static bool IsBlank(this string s)
        {
            return string.IsNullOrWhiteSpace(s);
        }

        public static bool IsEmpty(string s)
        {
            return string.IsNullOrEmpty(s);
        }

        public static string BlankIfNull(string s)
        {
            return s ?? string.Empty;
        }

        public static string Center(string s, int width, char pad)
        {
            s = s ?? string.Empty;
            if (s.Length >= width)
            {
                return s.Substring(0, width);
            }
            int left = (width - s.Length) / 2;
            return new string(pad, left) + s + new string(pad, width - s.Length - left);
        }

        /// <summary>
        /// Formats without throwing: a format that does not fit its arguments is returned with the arguments after it.
        /// </summary>
        public static string SafeStringFormat(string format, params object[] args)
        {
            format = format ?? string.Empty;
            if (args == null || args.Length == 0)
            {
                return format;
            }
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                return format + " " + string.Join(" ", args.Select(a => Convert.ToString(a)));
            }
        }

        /// <summary>
        /// Formats the string in place and returns it.
        /// </summary>
        public static string SafeStringFormat(ref string format, params object[] args)
        {
            format = SafeStringFormat(format, args);
            return format;
        }

        /// <summary>
        /// "0,2" with 4 options gives "1010": a '1' at each listed position (counted from 0, as a list's selected rows).
        /// </summary>
        public static string IndexesStringToOptionBitString(string indexes, char separator, int count)
        {
            char[] bits = Enumerable.Repeat('0', Math.Max(count, 0)).ToArray();
            foreach (string part in (indexes ?? string.Empty).Split(separator))
            {
                int index;
                if (int.TryParse(part.Trim(), out index) && index >= 0 && index < bits.Length)
                {
                    bits[index] = '1';
                }
            }
            return new string(bits);
        }

        /// <summary>
        /// "1010" gives "0,2": the positions (counted from 0) of the set options.
        /// </summary>
        public static string OptionBitStringToIndexesString(string bits, char separator)
        {
            List<string> indexes = new List<string>();
            bits = bits ?? string.Empty;
            for (int i = 0; i < bits.Length; i++)
            {
                if (bits[i] == '1')
                {
                    indexes.Add(i.ToString(CultureInfo.InvariantCulture));
                }
            }
            return string.Join(separator.ToString(), indexes);
        }
    }

    public static class MathUtils
    {
        public enum ToIntResult
        {
            OK,
            INVALID_CHARACTER,
            ENDED_WITH_PUNCTUATION,
            TOO_LARGE,
            ValueIsEmpty,
            SUCCESS = OK,
            Success = OK,
            Valid = OK
        }

        public enum RoundingType
        {
            RoundNearest,
            ROUND_BASE,
            ROUND_UP,
            MidPointRoundAwayFromZero,
            MidpointAwayFromZero = MidPointRoundAwayFromZero,
            RoundingHalfUp
        }

        public static string CurrencyToString(decimal amount, int decimalPlaces, NumberFormatInfo nfi)
        {
            return CurrencyToString(amount, decimalPlaces, true, nfi);
        }

        public static string CurrencyToString(decimal amount, int decimalPlaces, bool useThousands, NumberFormatInfo nfi)
        {
            nfi = nfi ?? NumberFormatInfo.CurrentInfo;
            string format = (useThousands ? "#,0" : "0") + (decimalPlaces > 0 ? "." + new string('0', decimalPlaces) : string.Empty);
            NumberFormatInfo f = (NumberFormatInfo)nfi.Clone();
            f.NumberDecimalSeparator = nfi.CurrencyDecimalSeparator;
            f.NumberGroupSeparator = nfi.CurrencyGroupSeparator;
            return Math.Round(amount, Math.Max(decimalPlaces, 0), MidpointRounding.AwayFromZero).ToString(format, f);
        }

        public static string PercentageToString(decimal value, NumberFormatInfo nfi)
        {
            return value.ToString("0.00##", nfi ?? NumberFormatInfo.CurrentInfo);
        }

        public static string PercentageOrWeightToString(decimal value, NumberFormatInfo nfi)
        {
            return value.ToString("0.00##", nfi ?? NumberFormatInfo.CurrentInfo);
        }

        /// <summary>
        /// Finds a fraction n/d (d up to 1000) equal to the value; false when there is none.
        /// </summary>
        public static bool DecimalToFraction(decimal value, out int numerator, out int denominator)
        {
            for (int d = 1; d <= 1000; d++)
            {
                decimal n = value * d;
                if (n == decimal.Truncate(n) && Math.Abs(n) <= int.MaxValue)
                {
                    numerator = (int)n;
                    denominator = d;
                    return true;
                }
            }
            numerator = 0;
            denominator = 1;
            return false;
        }

        /// <summary>
        /// The smallest unit of a currency with the given decimal places (2 gives 0.01).
        /// </summary>
        public static decimal GetCurrencyUnit(int decimalPlaces)
        {
            decimal unit = 1m;
            for (int i = 0; i < decimalPlaces; i++)
            {
                unit /= 10m;
            }
            return unit;
        }

        public static decimal GetSameSignAs(decimal value, decimal signOf)
        {
            return signOf < 0 ? -Math.Abs(value) : Math.Abs(value);
        }

        public static int Sign(decimal value)
        {
            return Math.Sign(value);
        }

        public static void SetSign(ref decimal value, int sign)
        {
            value = sign < 0 ? -Math.Abs(value) : Math.Abs(value);
        }

        /// <summary>
        /// Weighted modulo check of an account number: each digit times its weight (weights repeat),
        /// with the digits of each product summed when sumProductDigits is set; valid when the total divides by modulo.
        /// </summary>
        public static bool ModuloAccountChecksum(string number, string weights, int modulo, bool sumProductDigits)
        {
            if (string.IsNullOrEmpty(number) || string.IsNullOrEmpty(weights) || modulo <= 0 || !number.All(char.IsDigit))
            {
                return false;
            }
            int total = 0;
            for (int i = 0; i < number.Length; i++)
            {
                int product = (number[i] - '0') * (weights[i % weights.Length] - '0');
                total += sumProductDigits ? product / 10 + product % 10 : product;
            }
            return total % modulo == 0;
        }

        /// <summary>
        /// Splits amount over the entries of vector in proportion to them, rounded to decimalPlaces;
        /// the rounding remainder goes to the largest entry, so the parts add up to amount.
        /// </summary>
        public static void Prorate(decimal amount, List<decimal> vector, out List<decimal> result, int decimalPlaces)
        {
            result = new List<decimal>();
            if (vector == null || vector.Count == 0)
            {
                return;
            }
            decimal total = vector.Sum();
            foreach (decimal v in vector)
            {
                result.Add(total == 0 ? 0 : Math.Round(amount * v / total, decimalPlaces, MidpointRounding.AwayFromZero));
            }
            decimal remainder = (total == 0 ? 0 : amount) - result.Sum();
            if (remainder != 0)
            {
                int largest = 0;
                for (int i = 1; i < vector.Count; i++)
                {
                    if (Math.Abs(vector[i]) > Math.Abs(vector[largest]))
                    {
                        largest = i;
                    }
                }
                result[largest] += remainder;
            }
        }

        public static ToIntResult StringToCurrency(string text, out decimal value, int decimalPlaces)
        {
            return StringToCurrency(text, out value, decimalPlaces, NumberFormatInfo.CurrentInfo);
        }

        /// <summary>
        /// Reads an amount; digits without a decimal separator are taken in the smallest unit ("125" with 2 places is 1.25).
        /// </summary>
        public static ToIntResult StringToCurrency(string text, out decimal value, int decimalPlaces, NumberFormatInfo nfi)
        {
            value = 0;
            nfi = nfi ?? NumberFormatInfo.CurrentInfo;
            if (string.IsNullOrEmpty(text))
            {
                return ToIntResult.ValueIsEmpty;
            }
            text = text.Trim();
            bool hasSeparator = text.Contains(nfi.CurrencyDecimalSeparator) || text.Contains(nfi.NumberDecimalSeparator);
            ToIntResult rc = StringToDecimal(text, out value, nfi);
            if (rc == ToIntResult.OK && !hasSeparator)
            {
                value = value * GetCurrencyUnit(decimalPlaces);
            }
            return rc;
        }

        public static ToIntResult StringToDecimal(string text, out decimal value)
        {
            return StringToDecimal(text, out value, NumberFormatInfo.CurrentInfo);
        }

        public static ToIntResult StringToDecimal(string text, out decimal value, NumberFormatInfo nfi)
        {
            value = 0;
            ToIntResult rc = Check(text, nfi, true);
            if (rc != ToIntResult.OK)
            {
                return rc;
            }
            string t = text.Trim().Replace(nfi.CurrencyDecimalSeparator, nfi.NumberDecimalSeparator);
            if (!decimal.TryParse(t, NumberStyles.Number, nfi, out value))
            {
                return ToIntResult.TOO_LARGE;
            }
            return ToIntResult.OK;
        }

        public static ToIntResult StringToInt32(string text, out int value)
        {
            return StringToInt32(text, out value, NumberFormatInfo.CurrentInfo);
        }

        public static ToIntResult StringToInt32(string text, out int value, NumberFormatInfo nfi)
        {
            value = 0;
            ToIntResult rc = Check(text, nfi, false);
            if (rc != ToIntResult.OK)
            {
                return rc;
            }
            return int.TryParse(text.Trim(), NumberStyles.AllowLeadingSign, nfi, out value) ? ToIntResult.OK : ToIntResult.TOO_LARGE;
        }

        public static ToIntResult StringToInt64(string text, out long value)
        {
            return StringToInt64(text, out value, NumberFormatInfo.CurrentInfo);
        }

        public static ToIntResult StringToInt64(string text, out long value, NumberFormatInfo nfi)
        {
            value = 0;
            ToIntResult rc = Check(text, nfi, false);
            if (rc != ToIntResult.OK)
            {
                return rc;
            }
            return long.TryParse(text.Trim(), NumberStyles.AllowLeadingSign, nfi, out value) ? ToIntResult.OK : ToIntResult.TOO_LARGE;
        }

        private static ToIntResult Check(string text, NumberFormatInfo nfi, bool allowSeparators)
        {
            nfi = nfi ?? NumberFormatInfo.CurrentInfo;
            if (string.IsNullOrWhiteSpace(text))
            {
                return ToIntResult.ValueIsEmpty;
            }
            string t = text.Trim();
            for (int i = 0; i < t.Length; i++)
            {
                char c = t[i];
                if (char.IsDigit(c) || (i == 0 && (c == '-' || c == '+')))
                {
                    continue;
                }
                bool punctuation = char.IsPunctuation(c);
                if (allowSeparators && punctuation)
                {
                    continue;
                }
                if (punctuation && i == t.Length - 1)
                {
                    return ToIntResult.ENDED_WITH_PUNCTUATION;
                }
                return ToIntResult.INVALID_CHARACTER;
            }
            return ToIntResult.OK;
        }

        /// <summary>
        /// Checks a scanned or keyed barcode: digits only (letters too when EAN is off), at most maxLength long;
        /// a UPC-E code is expanded to UPC-A when asked, and the UPC/EAN check digit verified when asked.
        /// </summary>
        public static bool ValidateBarcodeEntry(string barcode, out string result, bool enableEan, bool allowAlpha, bool checkDigit, bool upceToUpca, int maxLength)
        {
            result = (barcode ?? string.Empty).Trim();
            if (result.Length == 0 || result.Length > maxLength)
            {
                return false;
            }
            bool digits = result.All(char.IsDigit);
            if (!digits)
            {
                return allowAlpha && result.All(char.IsLetterOrDigit);
            }
            if (upceToUpca && result.Length == 8 && result[0] == '0')
            {
                result = UpceToUpca(result);
            }
            if (checkDigit && (result.Length == 12 || (enableEan && (result.Length == 8 || result.Length == 13))))
            {
                int sum = 0;
                for (int i = result.Length - 2, w = 3; i >= 0; i--, w = 4 - w)
                {
                    sum += (result[i] - '0') * w;
                }
                return (10 - sum % 10) % 10 == result[result.Length - 1] - '0';
            }
            return true;
        }

        private static string UpceToUpca(string upce)
        {
            string d = upce.Substring(1, 6);
            string check = upce.Substring(7, 1);
            string body;
            switch (d[5])
            {
                case '0':
                case '1':
                case '2':
                    body = d.Substring(0, 2) + d[5] + "0000" + d.Substring(2, 3);
                    break;
                case '3':
                    body = d.Substring(0, 3) + "00000" + d.Substring(3, 2);
                    break;
                case '4':
                    body = d.Substring(0, 4) + "00000" + d[4];
                    break;
                default:
                    body = d.Substring(0, 5) + "0000" + d[5];
                    break;
            }
            return "0" + body + check;
        }
    }

    public static class CurrencyUtil
    {
        public static decimal RoundCurrency(decimal amount, int decimalPlaces)
        {
            return Math.Round(amount, Math.Max(decimalPlaces, 0), MidpointRounding.AwayFromZero);
        }

        public static decimal TruncateCurrency(decimal amount, int decimalPlaces)
        {
            decimal unit = MathUtils.GetCurrencyUnit(Math.Max(decimalPlaces, 0));
            return decimal.Truncate(amount / unit) * unit;
        }

        public static decimal RoundCurrencyFiveOrTen(decimal amount, int decimalPlaces, bool roundToSecondLeastSignificant, bool roundToNearest0)
        {
            return RoundCurrencyFiveOrTen(amount, decimalPlaces, roundToSecondLeastSignificant, roundToNearest0, MathUtils.RoundingType.RoundNearest);
        }

        /// <summary>
        /// Rounds to the nearest 5 (or, with roundToNearest0, 10) of the second least significant digit when
        /// roundToSecondLeastSignificant is set, else of the least significant digit, in the way given.
        /// </summary>
        public static decimal RoundCurrencyFiveOrTen(decimal amount, int decimalPlaces, bool roundToSecondLeastSignificant, bool roundToNearest0, MathUtils.RoundingType rounding)
        {
            decimal unit = MathUtils.GetCurrencyUnit(Math.Max(decimalPlaces, 0));
            if (roundToSecondLeastSignificant)
            {
                unit *= 10m;
            }
            decimal step = unit * (roundToNearest0 ? 10m : 5m);
            decimal steps = amount / step;
            switch (rounding)
            {
                case MathUtils.RoundingType.ROUND_UP:
                    steps = amount < 0 ? Math.Floor(steps) : Math.Ceiling(steps);
                    break;
                case MathUtils.RoundingType.ROUND_BASE:
                    steps = decimal.Truncate(steps);
                    break;
                case MathUtils.RoundingType.RoundingHalfUp:
                    steps = Math.Floor(steps + 0.5m);
                    break;
                case MathUtils.RoundingType.MidPointRoundAwayFromZero:
                    steps = Math.Round(steps, MidpointRounding.AwayFromZero);
                    break;
                default:
                    steps = Math.Round(steps, MidpointRounding.ToEven);
                    break;
            }
            return steps * step;
        }

        /// <summary>
        /// Converts between the base currency and a foreign one at the conversion rate (base times rate is foreign),
        /// rounded to the decimal places of the currency converted into.
        /// </summary>
        public static decimal Convert(decimal amount, int baseCurrencyId, int baseDecimalPlaces, int foreignCurrencyId, int foreignDecimalPlaces,
            int conversionCurrencyId, int conversionDestCurrencyId, decimal rate, bool baseToForeign)
        {
            if (rate == 0)
            {
                return 0;
            }
            // A conversion defined from the foreign currency to the base one is applied the other way round.
            bool rateIsBaseToForeign = conversionCurrencyId == baseCurrencyId || conversionDestCurrencyId == foreignCurrencyId;
            decimal factor = rateIsBaseToForeign ? rate : 1m / rate;
            return baseToForeign
                ? RoundCurrency(amount * factor, foreignDecimalPlaces)
                : RoundCurrency(amount / factor, baseDecimalPlaces);
        }

        /// <summary>
        /// Splits total by the weights (percentages); the rounding remainder goes to the first part.
        /// </summary>
        public static IEnumerable<decimal> DistributeAmount(decimal total, List<decimal> weights, int decimalPlaces)
        {
            List<decimal> parts = new List<decimal>();
            if (weights == null || weights.Count == 0)
            {
                return parts;
            }
            decimal weightTotal = weights.Sum();
            foreach (decimal w in weights)
            {
                parts.Add(weightTotal == 0 ? 0 : RoundCurrency(total * w / weightTotal, decimalPlaces));
            }
            if (weightTotal != 0)
            {
                parts[0] += total - parts.Sum();
            }
            return parts;
        }
    }

    public static class CommonUtils
    {
        public static T[] CreateArrayAndInitialize<T>(int count) where T : new()
        {
            T[] items = new T[count];
            for (int i = 0; i < count; i++)
            {
                items[i] = new T();
            }
            return items;
        }

        /// <summary>
        /// "First Last", cut to maxLength.
        /// </summary>
        public static string FormatName(string firstName, string lastName, int maxLength)
        {
            string name = string.Join(" ", new[] { firstName, lastName }.Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => n.Trim()));
            return name.Length > maxLength ? name.Substring(0, maxLength) : name;
        }

        public static void GetRange(NumberRange range, out long min, out long max)
        {
            switch (range)
            {
                case NumberRange.AnyPositiveLong:
                case NumberRange.POSITIVE:
                case NumberRange.EmployeeIdNumber:
                case NumberRange.EMPLOYEE_ID:
                    min = 1;
                    max = long.MaxValue;
                    break;
                case NumberRange.NON_NEGATIVE:
                case NumberRange.TotalChkDueRange:
                case NumberRange.BarcodeRange2:
                    min = 0;
                    max = long.MaxValue;
                    break;
                case NumberRange.PositiveShort:
                    min = 1;
                    max = short.MaxValue;
                    break;
                case NumberRange.Quantity:
                case NumberRange.ForRange:
                    min = 1;
                    max = 999;
                    break;
                default:
                    min = long.MinValue;
                    max = long.MaxValue;
                    break;
            }
        }

        /// <summary>
        /// The first tender whose preamble (a property named ...Preamble..., comma separated prefixes, '*' any digit) starts the account number.
        /// </summary>
        public static T MatchCcPreamble<T>(global::Elmetor.PosCore.Common.Classes.SafeByteArray accountNumber, List<T> tenders) where T : class
        {
            return MatchCcPreamble(accountNumber != null ? accountNumber.ToString() : null, tenders);
        }

        public static T MatchCcPreamble<T>(string accountNumber, List<T> tenders) where T : class
        {
            if (string.IsNullOrEmpty(accountNumber) || tenders == null)
            {
                return null;
            }
            foreach (T tender in tenders)
            {
                if (tender == null)
                {
                    continue;
                }
                foreach (PropertyInfo p in tender.GetType().GetProperties().Where(p => p.Name.IndexOf("Preamble", StringComparison.OrdinalIgnoreCase) >= 0 && p.PropertyType == typeof(string)))
                {
                    string preambles = p.GetValue(tender, null) as string;
                    foreach (string pre in (preambles ?? string.Empty).Split(',').Select(x => x.Trim()).Where(x => x.Length > 0))
                    {
                        if (pre.Length <= accountNumber.Length && pre.Select((c, i) => c == '*' || c == accountNumber[i]).All(m => m))
                        {
                            return tender;
                        }
                    }
                }
            }
            return null;
        }
    }

    public enum NumberRange
    {
        NoRange,
        AnyPositiveLong,
        BarcodeRange2,
        EMPLOYEE_ID,
        EmployeeIdNumber,
        ForRange,
        NON_NEGATIVE,
        NUMBER,
        POSITIVE,
        PositiveShort,
        Quantity,
        TotalChkDueRange
    }

    /// <summary>
    /// The POS core log: lines go to the console and to PosCore.log in the current folder.
    /// </summary>
    public static class CoreLogging
    {
        private static readonly object sLock = new object();

        public static void Log(ELogLevel level, string message)
        {
            Write(level.ToString(), message);
        }

        public static void Log(ELogLevel level, Func<string> message)
        {
            Write(level.ToString(), message != null ? message() : string.Empty);
        }

        public static void LogAlways(string message)
        {
            Write("ALWAYS", message);
        }

        public static void LogAlways(string message, Exception ex)
        {
            Write("ALWAYS", message + (ex != null ? " " + ex : string.Empty));
        }

        private static void Write(string level, string message)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + " [" + level + "] " + message;
            lock (sLock)
            {
                Console.Error.WriteLine(line);
                try
                {
                    File.AppendAllText("PosCore.log", line + global::System.Environment.NewLine);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }

    /// <summary>
    /// Little-endian binary fields on a stream.
    /// </summary>
    public static class MemoryStreamSerializer
    {
        public static void Serialize(Stream s, byte value)
        {
            s.WriteByte(value);
        }

        public static void Serialize(Stream s, int value)
        {
            Write(s, BitConverter.GetBytes(value));
        }

        public static void Serialize(Stream s, long value)
        {
            Write(s, BitConverter.GetBytes(value));
        }

        public static void Serialize(Stream s, string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            Serialize(s, bytes.Length);
            Write(s, bytes);
        }

        /// <summary>
        /// Writes exactly length bytes, padded with zeros.
        /// </summary>
        public static void Serialize(Stream s, byte[] value, int length)
        {
            byte[] bytes = new byte[length];
            if (value != null)
            {
                Array.Copy(value, bytes, Math.Min(value.Length, length));
            }
            Write(s, bytes);
        }

        public static void Deserialize(Stream s, out byte value)
        {
            int b = s.ReadByte();
            value = b < 0 ? (byte)0 : (byte)b;
        }

        public static void Deserialize(Stream s, out int value)
        {
            value = BitConverter.ToInt32(Read(s, 4), 0);
        }

        public static void Deserialize(Stream s, out long value)
        {
            value = BitConverter.ToInt64(Read(s, 8), 0);
        }

        public static void Deserialize(Stream s, ref string value)
        {
            int length;
            Deserialize(s, out length);
            value = Encoding.UTF8.GetString(Read(s, Math.Max(length, 0)));
        }

        public static void Deserialize(Stream s, out byte[] value, int length)
        {
            value = Read(s, length);
        }

        private static void Write(Stream s, byte[] bytes)
        {
            s.Write(bytes, 0, bytes.Length);
        }

        private static byte[] Read(Stream s, int length)
        {
            byte[] bytes = new byte[length];
            int read = 0;
            while (read < length)
            {
                int n = s.Read(bytes, read, length - read);
                if (n <= 0)
                {
                    break;
                }
                read += n;
            }
            return bytes;
        }
    }
}
