/*
 * Holds one deposit's details as plain settable properties with no behaviour: depositor contact
 * data, the related check, deposit and refund amounts, and deposit and return times.
 */
using System;

namespace Elmetor.Ops
{
    public class DepositInformation
    {
        public long DepositId { get; set; }
        public string Description { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Address { get; set; }
        public string PhoneNumber1 { get; set; }
        public string PhoneNumber2 { get; set; }
        public string PaymentIdentifier { get; set; }
        public string CheckGuid { get; set; }
        public int CheckNumber { get; set; }
        /// <summary>
        /// DateTime is non-nullable, so an unset time reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime DateTimeUtc { get; set; }
        public DateTime ReturnDateTimeUtc { get; set; }
        public decimal DepositAmount { get; set; }
        public decimal RefundAmount { get; set; }
        public string DepositNotes { get; set; }
        public string ReturnNotes { get; set; }
    }
}
