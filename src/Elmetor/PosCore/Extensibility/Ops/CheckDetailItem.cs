/*
 * Base of the check line types extension code sees, such as menu item, discount and deposit lines.
 * Most members are abstract; SalesCount, DecimalSalesCount, Total and OwnerDetailLink read and
 * write straight through to the stored line held in mBaseDtl, so their values are the stored
 * line's and changes land on it. Subclasses may override those four as well.
 */
using System;
using System.Collections;

namespace Elmetor.PosCore.Extensibility.Ops
{
    /// <summary>
    /// One line of a guest check as extension applications see it. The common line members read the
    /// stored line; the line kinds add their own members.
    /// </summary>
    public abstract class CheckDetailItem
    {
        /// <summary>
        /// The stored check line this item reads from; set by the implementing class.
        /// </summary>
        protected internal Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem mBaseDtl;

        public abstract Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CheckDetailID CheckDetailID { get; }
        public abstract int DetailIndex { get; }
        public abstract Elmetor.PosCore.Extensibility.CheckDetailType DetailType { get; }
        public abstract string Status { get; }
        public abstract int Seat { get; }
        public abstract int RevCtrID { get; }
        public abstract long EmployeeID { get; }
        /// <summary>
        /// mBaseDtl must be set before these pass-through members are used; while it is null,
        /// reading or writing them throws NullReferenceException.
        /// </summary>
        public virtual int SalesCount
        {
            get { return mBaseDtl.SalesCount; }
            set { mBaseDtl.SalesCount = value; }
        }
        public virtual decimal DecimalSalesCount
        {
            get { return mBaseDtl.DecimalSalesCount; }
            set { mBaseDtl.DecimalSalesCount = value; }
        }
        /// <summary>
        /// Setting Total writes the stored line directly; nothing in this class recomputes check
        /// totals or tax afterwards.
        /// </summary>
        public virtual decimal Total
        {
            get { return mBaseDtl.Total; }
            set { mBaseDtl.Total = value; }
        }
        public abstract int VoidLink { get; }
        public abstract DateTime DetailPostingTime { get; }
        public abstract int DetailLink { get; }
        public abstract bool Reprocess { get; set; }
        public abstract Elmetor.PosCore.Extensibility.ArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbReferenceDetail, Elmetor.PosCore.Extensibility.Ops.ReferenceEntry, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> ReferenceEntries { get; }
        public abstract Elmetor.PosCore.Extensibility.ArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetail, Elmetor.PosCore.Extensibility.Ops.ExtensibilityDataDetail, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> ExtensibilityData { get; }
        /// <summary>
        /// Parent returns the owning line as this same extension type, while ParentDetailLink gives
        /// its detail link as an int.
        /// </summary>
        public abstract Elmetor.PosCore.Extensibility.Ops.CheckDetailItem Parent { get; }
        public abstract int ParentDetailLink { get; }
        public abstract bool AddExtensibilityData(Elmetor.PosCore.Extensibility.ExtensibilityDataInfo info);
        public abstract bool RemoveExtensibilityData(Elmetor.PosCore.Extensibility.Ops.ExtensibilityDataDetail item);
        public abstract string Name { get; }
        public abstract decimal TaxForgivenTotal { get; set; }
        /// <summary>
        /// Read-only, unlike the other pass-through members. The stored type shares the name
        /// CheckDetailItem with this class, which is why the field's type is written out in full.
        /// </summary>
        public virtual int OwnerDetailLink
        {
            get { return mBaseDtl.OwnerDetailLink; }
        }
    }
}
