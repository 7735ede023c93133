/*
 * Adapts one discount record of a guest check to the public DiscountDetail API by reading every
 * value straight from that record. The constructor keeps the record under three typed references
 * to one object, plus the owning check. Key IDs, tax data and the two list wrappers are built on
 * first access and kept. Writes are limited to TaxForgivenTotal, Reprocess and adding or removing
 * extensibility data. The discount's per-menu-item allocations are exposed through
 * MenuItemDetailLinks and the two lookup methods.
 */
using Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;
using System;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords;

namespace Elmetor.PosCore.Extensibility.Ops
{
    [APIIgnoreClass]
    public class OpsDiscountDetail : DiscountDetail
    {
        private CheckDetailItem mParent;
        /// <summary>
        /// Wrappers over the record's reference and extensibility lists, created on first read of
        /// their getters and reused afterwards.
        /// </summary>
        private OpsArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbReferenceDetail, ReferenceEntry, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> mReferenceEntry;
        private OpsArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetail, ExtensibilityDataDetail, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> mExtensibilityData;

        /// <summary>
        /// Same object as mDscDtl, typed as the general check detail record; the shared
        /// check-detail properties below read through this field.
        /// </summary>
        private Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem mDtl;
        private Elmetor.PosCore.DataStore.DbRecords.GuestCheck mGuestCheck;
        private OpsDetailTaxData mOpsDetailTaxData;

        /// <summary>
        /// Cached public-API keys: each getter returns its cached key once that key is Valid, and
        /// until then tries to build one from the record.
        /// </summary>
        private DataStore.DbRecords.DbKey.CheckDetailID mCheckDetailID = new Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CheckDetailID();
        private DataStore.DbRecords.DbKey.DscntDtlID mDscntDtlID = new Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.DscntDtlID();
        private DataStore.DbRecords.DbKey.TillDetailID mTillDetailID = new Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.TillDetailID();

        private Elmetor.PosCore.DataStore.DbRecords.DbDiscountDetail mDscDtl = new Elmetor.PosCore.DataStore.DbRecords.DbDiscountDetail();

        /// <summary>
        /// Stores dtl as mDscDtl, the inherited mBaseDtl and mDtl so each member can use the record
        /// type it needs; gc backs the list wrappers, parent lookup, totals flag and added
        /// extensibility data.
        /// </summary>
        public OpsDiscountDetail(Elmetor.PosCore.DataStore.DbRecords.DbDiscountDetail dtl, Elmetor.PosCore.DataStore.DbRecords.GuestCheck gc)
        {
            mDscDtl = dtl;
            mBaseDtl = dtl;
            mDtl = dtl;
            mGuestCheck = gc;
        }

        public override DataStore.DbRecords.DbKey.DscntDtlID DscntDtlID
        {
            get
            {
                // On the first read where the record's DscntDtlID is valid, FromValue copies its
                // Value into a new API key that is cached and returned from then on; while the
                // record's key is invalid the uncached key comes back and later reads retry.
                if (mDscntDtlID.Valid)
                    return mDscntDtlID;
                if (mDscDtl != null && mDscDtl.DscntDtlID.Valid)
                    mDscntDtlID = DataStore.DbRecords.DbKey.DscntDtlID.FromValue(mDscDtl.DscntDtlID.Value);
                return mDscntDtlID;
            }
        }

        public override Int32 DscntID
        {
            get
            {
                return (Int32)mDscDtl.DscntID;
            }
        }

        public override Int32 ObjectNumber
        {
            get
            {
                return (Int32)mDscDtl.ObjectNumber;
            }
        }

        public override String OptionBits
        {
            get
            {
                return mDscDtl.OptionBits.ToString();
            }
        }

        public override Decimal Percentage
        {
            get
            {
                return mDscDtl.Percentage;
            }
        }

        public override String PrintOptionBits
        {
            get { return ((Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem)mDscDtl).PrintOptionBits; }
        }

        public override Int32 PrivilegeLevel
        {
            get
            {
                return mDscDtl.PrivilegeLevel;
            }
        }

        public override String TempAllocation
        {
            get
            {
                return mDscDtl.TempAllocation;
            }
        }

        public override DataStore.DbRecords.DbKey.TillDetailID TillDetailID
        {
            get
            {
                // Same cache-once-valid rule as DscntDtlID, applied to the till detail key.
                if (mTillDetailID.Valid)
                    return mTillDetailID;
                if (mDscDtl != null && mDscDtl.TillDetailID.Valid)
                    mTillDetailID = DataStore.DbRecords.DbKey.TillDetailID.FromValue(mDscDtl.TillDetailID.Value);
                return mTillDetailID;
            }
        }

        public override Decimal InclusiveTax
        {
            get { return ((Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem)mDscDtl).InclusiveTax; }
        }

        public override bool[] TaxRates
        { 
            get { return mDscDtl.Taxes.ToBoolArray(); }
        }

        public override DetailTaxData TaxData
        {
            get 
            {
                // Built once over mDscDtl and reused on every later read.
                if (mOpsDetailTaxData == null)
                    mOpsDetailTaxData = new OpsDetailTaxData(mDscDtl);
                return mOpsDetailTaxData; 
            }
        }

        public override DataStore.DbRecords.DbKey.CheckDetailID CheckDetailID
        {
            get
            {
                if (mCheckDetailID.Valid)
                    return mCheckDetailID;
                if (mDtl.CheckDetailID.Valid)
                    mCheckDetailID = DataStore.DbRecords.DbKey.CheckDetailID.FromValue(mDtl.CheckDetailID.Value);
                return mCheckDetailID;
            }
        }

        public override int DetailIndex
        {
            get { return mDtl.DetailIndex; }
        }

        public override CheckDetailType DetailType
        {
            get { return (CheckDetailType)mDtl.DetailType; }
        }

        public override string Status
        {
            get { return mDtl.StatusString; }
        }

        public override int Seat
        {
            get { return mDtl.Seat; }
        }

        public override int RevCtrID
        {
            get { return (int)mDtl.RevCtrID; }
        }

        public override long EmployeeID
        {
            get { return (long)mDtl.EmployeeID; }
        }

        public override int SalesCount
        {
            get { return mDtl.SalesCount; }
        }

        public override decimal DecimalSalesCount
        {
            get { return mDtl.DecimalSalesCount; }
        }

        public override decimal Total
        {
            get { return mDtl.Total; }
        }

        public override int VoidLink
        {
            get { return mDtl.VoidLink; }
        }

        public override DateTime DetailPostingTime
        {
            get { return mDtl.DetailPostingTime; }
        }

        public override int DetailLink
        {
            get { return mDtl.DetailLink; }
        }

        public override decimal TaxForgivenTotal
        {
            get { return mDtl.TaxForgivenTotal; }
            // Setting a forgiven tax amount also raises the check's CalculateTransTotalsPending
            // flag; Reprocess below changes only the record.
            set 
            { 
                mDtl.TaxForgivenTotal = value; 
                mGuestCheck.CalculateTransTotalsPending = true; 
            }
        }

        public override bool Reprocess
        {
            get { return mDtl.Reprocess; }
            set { mDtl.Reprocess = value; }
        }

        public override ArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbReferenceDetail, ReferenceEntry, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> ReferenceEntries
        {
            get
            {
                // The wrapper is created once, but SetList runs on every read so it points at
                // whatever list the record holds now, even if that list object was replaced since
                // the last read.
                if (mReferenceEntry == null)
                    mReferenceEntry = new OpsArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbReferenceDetail, ReferenceEntry, Elmetor.PosCore.DataStore.DbRecords.GuestCheck>(mDtl.ReferenceEntries, mGuestCheck);
                mReferenceEntry.SetList(mDtl.ReferenceEntries);
                return mReferenceEntry;
            }
        }

        public override ArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetail, ExtensibilityDataDetail, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> ExtensibilityData
        {
            get
            {
                // Same create-once, rebind-every-read pattern as ReferenceEntries.
                if (mExtensibilityData == null)
                    mExtensibilityData = new OpsArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetail, ExtensibilityDataDetail, Elmetor.PosCore.DataStore.DbRecords.GuestCheck>(mDtl.ExtensibilityData, mGuestCheck);
                mExtensibilityData.SetList(mDtl.ExtensibilityData);
                return mExtensibilityData;
            }
        }

        public override CheckDetailItem Parent
        {
            get
            {
                return OpsCheckDetailItem.GetParent(mDtl, mParent, mGuestCheck);
            }
        }

        public override int ParentDetailLink
        {
            get { return mDtl.ParentDetailLink; }
        }

        public int[] MenuItemDetailLinks
        {
            get
            {
                // One entry per discount allocation, in allocation order; empty when the discount
                // has no allocations, and a menu item link appears as often as it has allocations.
                int[] items = new int[mDscDtl.DiscAllocations.Count];
                for (int i = 0; i < mDscDtl.DiscAllocations.Count; i++)
                    items[i] = mDscDtl.DiscAllocations[i].MenuItemDetailLink;
                return items;
            }
        }

        public decimal GetDiscountAmount(int menuItemDetailLink)
        {
            // Returns the first allocation whose MenuItemDetailLink matches, with the sign of its
            // Total flipped: an allocation Total of -1.50 gives 1.50. An unmatched link gives
            // zero, the same as a zero allocation.
            foreach (DiscountAllocation disc in mDscDtl.DiscAllocations)
            {
                if (menuItemDetailLink == disc.MenuItemDetailLink)
                    return -disc.Total;
            }
            return decimal.Zero;
        }

        public decimal GetDiscountInclusiveTaxAmount(int menuItemDetailLink)
        {
            // Same first-match scan as GetDiscountAmount, but InclusiveTax is returned as stored,
            // without flipping its sign; zero when no allocation matches.
            foreach (DiscountAllocation disc in mDscDtl.DiscAllocations)
            {
                if (menuItemDetailLink == disc.MenuItemDetailLink)
                    return disc.InclusiveTax;
            }
            return decimal.Zero;
        }

        public override bool AddExtensibilityData(ExtensibilityDataInfo info)
        {
            bool bRes = true;
            // Passes the check's AuthState and EncryptWithSessionKey into the data-store info so
            // the new entry takes the check's current settings.
            Elmetor.PosCore.DataStore.DbRecords.ExtensibilityDataInfo dataInfo =
                new Elmetor.PosCore.DataStore.DbRecords.ExtensibilityDataInfo(info, mGuestCheck.AuthState, mGuestCheck.EncryptWithSessionKey);
            // When the caller gave no application name, the entry is credited to the execution
            // context running this call.
            if (dataInfo.ExtensibilityAppName == null)
                dataInfo.ExtensibilityAppName = ExecutionContext.CurrentExecutionContext.Name;
            DbExtensibilityDataDetail dtl = new DbExtensibilityDataDetail(dataInfo);
            // The check adds the new entry for this record; bRes is never changed, so true is
            // returned whenever no exception is thrown.
            mGuestCheck.AddNewExtensibilityData(mDtl, dtl);
            return bRes;
        }

        public override bool RemoveExtensibilityData(ExtensibilityDataDetail item)
        {
            // Only Ops wrapper items carry the underlying record in mExtDtl; any other
            // ExtensibilityDataDetail gives false without touching the list.
            OpsExtensibilityDataDetail extDtl = item as OpsExtensibilityDataDetail;
            if (extDtl == null)
                return false;
            // Removal goes straight to this record's list rather than through the check, and true
            // is returned whatever Remove did with the item.
            mDtl.ExtensibilityData.Remove(extDtl.mExtDtl);
            return true;
        }

        public override string Name
        {
            get { return mDtl.Name.GetText(0); }
        }
    }
}
