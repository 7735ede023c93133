/*
 * Adds to the common line members what a discount line carries: its keys and object number, option
 * and print option bits, percentage, privilege level, inclusive tax, a tax rate flag array and its
 * own DetailTaxData. DscntDtlID and TillDetailID are typed keys from the extension DbKey
 * namespace.
 */
using System;
using System.Collections;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords;

namespace Elmetor.PosCore.Extensibility.Ops
{
    /// <summary>
    /// A discount line of a guest check as extension applications see it.
    /// </summary>
    public abstract class DiscountDetail : CheckDetailItem
    {
        public abstract DataStore.DbRecords.DbKey.DscntDtlID DscntDtlID { get; }
        public abstract Int32 DscntID { get; }
        public abstract Int32 ObjectNumber { get; }
        public abstract String OptionBits { get; }
        public abstract Decimal Percentage { get; }
        public abstract String PrintOptionBits { get; }
        public abstract Int32 PrivilegeLevel { get; }
        public abstract String TempAllocation { get; }
        public abstract DataStore.DbRecords.DbKey.TillDetailID TillDetailID { get; }
        public abstract Decimal InclusiveTax { get; }
        /// <summary>
        /// One bool per tax rate, the same shape MenuItemDetail uses.
        /// </summary>
        public abstract bool[] TaxRates { get; }
        public abstract Elmetor.PosCore.Extensibility.Ops.DetailTaxData TaxData { get; }
    }
}
