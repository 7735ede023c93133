// Stand-in for the POS core cash pull chit: the chit printed for each cash pull from a till, written to the chit printer's text file.
using System;
using System.Collections.Generic;
using System.Globalization;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;

namespace Elmetor.PosCore.Printing
{
    /// <summary>
    /// What a cash pull chit shows. The currency fields are filled through out arguments by the caller.
    /// </summary>
    public class CashPullChitData
    {
        public decimal Amount { get; set; }
        public DbEmployee Employee { get; set; }
        public ITranslatableString ReceptacleName { get; set; }
        public long SessionId { get; set; }
        public int CashDrawerNumber { get; set; }
        public DbStringEntry ServiceHostName { get; set; }
        public string Reference { get; set; }
        public DbStringEntry ClassName { get; set; }
        public int ChitCount { get; set; }
        public int CurrentChitNumber { get; set; }

        public int CurrencyDecimalPlaces;
        public string CurrencySymbol;
        public bool CurrencyTrailingSymbol;
        public bool CurrencyUseThousandsChar;

        /// <summary>
        /// The amount in the class's currency format: its decimals, symbol (leading or trailing) and thousands separator.
        /// </summary>
        internal string FormatAmount()
        {
            string number = Amount.ToString((CurrencyUseThousandsChar ? "#,0." : "0.") + new string('0', Math.Max(0, CurrencyDecimalPlaces)), CultureInfo.CurrentCulture).TrimEnd('.');
            string symbol = CurrencySymbol ?? string.Empty;
            return CurrencyTrailingSymbol ? number + symbol : symbol + number;
        }
    }

    /// <summary>
    /// Prints one cash pull chit (of ChitCount) to the chit printer.
    /// </summary>
    public static class CashPullChitPrinting
    {
        public static void Print(object checkSession, CashPullChitData data)
        {
            if (data == null)
            {
                return;
            }
            List<string> lines = new List<string>();
            lines.Add(string.Format(CultureInfo.CurrentCulture, "{0}/{1}", data.CurrentChitNumber, data.ChitCount));
            lines.Add(data.ReceptacleName != null ? data.ReceptacleName.Translate() : string.Empty);
            lines.Add(data.ClassName != null ? data.ClassName.ToString() : string.Empty);
            lines.Add(data.Employee != null && data.Employee.FullName != null ? data.Employee.FullName.ToString() : string.Empty);
            lines.Add(data.SessionId.ToString(CultureInfo.InvariantCulture) + " " + data.CashDrawerNumber.ToString(CultureInfo.InvariantCulture));
            lines.Add(data.ServiceHostName != null ? data.ServiceHostName.ToString() : string.Empty);
            lines.Add(data.Reference ?? string.Empty);
            lines.Add(data.FormatAmount());
            lines.Add(DateTime.Now.ToString("g", CultureInfo.CurrentCulture));
            PrintManager.PrintLines("Chit", lines);
        }
    }
}
