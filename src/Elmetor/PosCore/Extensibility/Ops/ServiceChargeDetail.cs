/*
 * Declares the read-only view of a service charge line that extension code gets from a check, on
 * top of what CheckDetailItem supplies. Every member is an abstract getter, so a concrete subclass
 * provides the values and nothing declared here can change them. It exposes identifiers, the
 * percentage, inclusive tax, void reason and till detail links, tax data, a fee flag and a bool
 * array of tax rates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;

namespace Elmetor.PosCore.Extensibility.Ops
{
    /// <summary>
    /// A service charge line of a guest check as extension applications see it.
    /// </summary>
    public abstract class ServiceChargeDetail : CheckDetailItem
    {
        public abstract Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.SvcChgDtlID SvcChgDtlID { get; }
        public abstract int SvcChgID { get; }
        public abstract int ObjectNumber { get; }
        public abstract string OptionBits { get; }
        public abstract decimal Percentage { get; }
        public abstract string PrintOptionBits { get; }
        public abstract int PrivilegeLevel { get; }
        public abstract decimal InclusiveTax { get; }
        public abstract Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.VoidReasonID VoidReasonID { get; }
        public abstract Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.TillDetailID TillDetailID { get; }
        public abstract Elmetor.PosCore.Extensibility.Ops.DetailTaxData TaxData { get; }
        public abstract bool IsSvcChgFee { get; }
        public abstract bool[] TaxRates { get; }
    }
}
