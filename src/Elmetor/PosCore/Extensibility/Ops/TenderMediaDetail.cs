/*
 * Declares the read-only view of a tender (payment) line that extension code receives, built on
 * CheckDetailItem. All members are abstract getters, so the values come from a concrete
 * implementation and callers cannot set them. It carries tender and currency identifiers, cashier,
 * charge tip, currency amount, deposit, option bit strings, serving period and till detail links.
 */
using System;
using System.Collections;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords;

namespace Elmetor.PosCore.Extensibility.Ops
{
    /// <summary>
    /// A payment line of a guest check as extension applications see it.
    /// </summary>
    public abstract class TenderMediaDetail : CheckDetailItem
    {
        public abstract DataStore.DbRecords.DbKey.TendMedDtlID TendMedDtlID { get; }
        public abstract Int32 TendMedID { get; }
        public abstract Int32 ObjectNumber { get; }
        public abstract Int32 CashierID { get; }
        public abstract Decimal ChargeTip { get; }
        public abstract Decimal CurrencyAmount { get; }
        public abstract String OptionBits { get; }
        public abstract String PrintOptionBits { get; }
        public abstract DataStore.DbRecords.DbKey.CurrencyID CurrencyID { get; }
        public abstract Int32 PrivilegeLevel { get; }
        public abstract Int32 InterfaceIndex { get; }
        public abstract String SignatureGuid { get; }
        public abstract Decimal Deposit { get; }
        public abstract Int64 ServingPeriodID { get; }
        public abstract DataStore.DbRecords.DbKey.TillDetailID TillDetailID { get; }
    }
}
