/*
 * Adds to the common line members the read-only data of a deposit: the amounts paid and refunded,
 * the depositor's name, address and phones, notes, a payment identifier and an int status. Both
 * times are named as UTC.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;

namespace Elmetor.PosCore.Extensibility.Ops
{
    /// <summary>
    /// A deposit line of a guest check as extension applications see it.
    /// </summary>
    public abstract class DepositDetail : CheckDetailItem
    {
        public abstract string Address { get; }
        public abstract DateTime DateTimeUtc { get; }
        public abstract decimal DepositAmount { get; }
        public abstract long DepositId { get; }
        public abstract string DepositNotes { get; }
        public abstract string Description { get; }
        public abstract string mFirstname { get; }
        public abstract string mLastname { get; }
        public abstract string PaymentIdentifier { get; }
        public abstract string PhoneNumber1 { get; }
        public abstract string PhoneNumber2 { get; }
        /// <summary>
        /// RefundAmount sits beside DepositAmount rather than replacing it, with its own
        /// ReturnDateTimeUtc and ReturnNotes.
        /// </summary>
        public abstract decimal RefundAmount { get; }
        public abstract DateTime ReturnDateTimeUtc { get; }
        public abstract string ReturnNotes { get; }
        public abstract int DepositStatus { get; }
    }
}
