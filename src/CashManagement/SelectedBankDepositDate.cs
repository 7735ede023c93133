using System;
namespace Elmetor.Ops.CashManagement
{
    /// <summary>
    /// This class holds the selected BankDepositDate.
    /// </summary>
    internal class SelectedBankDepositDate
    {
        private DateTime mBusinessDate;
        /// <summary>
        /// The backing field is named mBusinessDate, but it stores the selected bank deposit date.
        /// </summary>
        public DateTime BankDepositDate
        {
            get { return mBusinessDate; }
            set { mBusinessDate = value; }
        }
        /// <summary>
        /// Gets the date corresponding to the number of days from the current date, return by SystemDateTime.Today.Date
        /// </summary>
        internal DateTime GetDate(int DaysToSubtract)
        {
            //this is done to make sure that the calculation is not dependent upon time.
            return DateTime.Today.AddDays(DaysToSubtract);
        }
        /// <summary>
        /// Returns a string such as "Monday, 03/04/2024" using the invariant culture. The input
        /// date is copied unchanged to dateOut.
        /// </summary>
        internal String GetStringFormattedDate(DateTime d, out DateTime dateOut)
        {
            dateOut = d;
            string Day = d.ToString("dddd", System.Globalization.CultureInfo.InvariantCulture);
            string Date = d.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            return Day + ", " + Date;
        }
    }
}
