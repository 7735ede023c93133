/*
 * Exposes a raw check detail record through the extensibility CheckDetailItem API and reads most
 * values straight from the record. Tax data is shown as a fixed table of 64 rate slots built from
 * the record's per-rate dictionary, and the tax total is summed from the active slots. Reference
 * and extensibility-data lists are wrapped by encapsulators that are created lazily and rebound to
 * the record's current lists. Parents are wrapped through the shared encapsulator helper. Writes
 * to the tax forgiven total and to extensibility data go back through the record and its guest
 * check.
 */
using System;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords;

namespace Elmetor.PosCore.Extensibility.Ops
{
    [APIIgnoreClass]
    public class OpsDetailTaxDataPerRate : DetailTaxDataPerRate
    {
        /// <summary>
        /// Filled in by OpsDetailTaxData.GetTaxData. Slots with no stored data keep zero tax and
        /// taxable amounts and Applied false.
        /// </summary>
        internal int mIndex;
        internal bool mApplied;
        internal decimal mTax;
        internal decimal mTaxable;
        internal bool mInclusive;
        internal string mTaxLabel;

        public override int Index { get { return mIndex; } }
        public override bool Applied { get { return mApplied; } }
        public override decimal Tax { get { return mTax; } }
        public override decimal Taxable { get { return mTaxable; } }
        public override bool Inclusive { get { return mInclusive; } }
        public override string TaxLabel => mTaxLabel ; 
    }


    [APIIgnoreClass]
    public class OpsDetailTaxData : DetailTaxData
    {
        private Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem mDtl;

        /// <summary>
        /// Fixed slot count. GetTaxData scans only indices 0 to 63, so a dictionary entry keyed
        /// outside that range is never reported.
        /// </summary>
        public override int NumTaxRates
        {
            get
            {
                return 64;
            }
        }

        public override DetailTaxDataPerRate[] GetAllTaxRateData()
        {
            return GetTaxData(true);
        }

        public override DetailTaxDataPerRate[] GetActiveTaxRateData()
        {
            return GetTaxData(false);
        }

        /// <summary>
        /// Builds one entry per slot. With all true, every index from 0 to 63 is returned and
        /// unmatched ones are marked not applied. With all false, only indices present in the
        /// record's TaxDataPerRate dictionary are returned. For example, keys 2 and 5 give either
        /// 64 entries with 2 and 5 applied, or just those two entries. A null dictionary makes
        /// every slot inactive.
        /// </summary>
        private DetailTaxDataPerRate[] GetTaxData(bool all)
        {
            System.Collections.Generic.List<DetailTaxDataPerRate> lst = new System.Collections.Generic.List<DetailTaxDataPerRate>();
            for (int i = 0, c = NumTaxRates; i < c; i++)
            {
                bool b = true;
                bool bActive = false;
                Elmetor.PosCore.DataStore.DbRecords.DetailTaxDataPerRateItem data = null;
                if (mDtl.TaxDataPerRate != null && mDtl.TaxDataPerRate.TryGetValue(i, out data))
                {
                    bActive = true;
                }
                if (!all)
                {
                    b = bActive;
                }
                if (b)
                {
                    OpsDetailTaxDataPerRate op = new OpsDetailTaxDataPerRate();
                    op.mIndex = i;
                    op.mApplied = bActive;
                    if (data != null)
                    {
                        op.mTax = data.Tax;
                        op.mTaxable = data.Taxable;
                        op.mInclusive = data.Inclusive;
                    }
                    lst.Add(op);
                }
            }
            return lst.ToArray();
        }

        public override decimal TaxForgivenTotal { get { return mDtl.TaxForgivenTotal; } }
        public override bool NonTaxable { get { return mDtl.NonTaxable; } }

        internal OpsDetailTaxData(Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem dtl)
        {
            mDtl = dtl;
        }
        /// <summary>
        /// Sums Tax over the active slots only. For example, slot taxes of 1.20 and 0.35 give 1.55,
        /// and a record with no per-rate data gives 0.
        /// </summary>
        public override decimal Total {
            get {
                decimal decReturnValue;
                decReturnValue = 0.0M;
                DetailTaxDataPerRate[] TaxRates = this.GetActiveTaxRateData();
                foreach (DetailTaxDataPerRate dr in TaxRates)
                {
                    decReturnValue += dr.Tax;
                }
                return decReturnValue;
            }
        }
    }

    [APIIgnoreClass]
    public class OpsCheckDetailItem : CheckDetailItem
    {
        /// <summary>
        /// Cache for the extensibility-side key, filled from the record's key by the CheckDetailID
        /// getter.
        /// </summary>
        private Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CheckDetailID mCheckDetailID = new Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CheckDetailID();
        private CheckDetailItem mParent;
        private Ops.OpsArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbReferenceDetail, ReferenceEntry, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> mReferenceEntry;
        private Ops.OpsArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetail, ExtensibilityDataDetail, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> mExtensibilityData;
        private Elmetor.PosCore.DataStore.DbRecords.GuestCheck mGuestCheck;

        /// <summary>
        /// mBaseDtl is the inherited field that holds the wrapped record. gc becomes the context
        /// passed to every wrapper created for related records.
        /// </summary>
        public OpsCheckDetailItem(Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem dtl, Elmetor.PosCore.DataStore.DbRecords.GuestCheck gc)
        {
            mBaseDtl = dtl;
            mGuestCheck = gc;
        }

        /// <summary>
        /// Converts the record's key once it becomes valid and keeps the converted copy. While the
        /// record's key is invalid, the unconverted cache is returned and conversion is tried again
        /// on the next read.
        /// </summary>
        public override Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CheckDetailID CheckDetailID {
            get {
                if (mCheckDetailID.Valid == true)
                {
                    return mCheckDetailID;
                }
                else if (mBaseDtl.CheckDetailID.Valid == true)
                {
                    mCheckDetailID = Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CheckDetailID.FromValue(mBaseDtl.CheckDetailID.Value);
                }
                return mCheckDetailID;
            }
        }

        public override int DetailIndex
        {
            get
            {
                return mBaseDtl.DetailIndex;
            }
        }

        public override CheckDetailType DetailType {
            get {
                // Unchecked cast of the record's numeric type code to the enum, so a code with no
                // named member passes through as is.
                return (CheckDetailType)mBaseDtl.DetailType;
            }
        }

        public override string Status
        {
            get
            {
                return mBaseDtl.StatusString;
            }
        }

        public override int Seat {
            get {
                return mBaseDtl.Seat;
            }
        }

        public override int RevCtrID
        {
            get
            {
                // Explicit casts convert the record's stored types to the int and long that the
                // API exposes.
                return (int)mBaseDtl.RevCtrID;
            }
        }

        public override long EmployeeID {
            get {
                return (long)mBaseDtl.EmployeeID;
            }
        }

        public override int SalesCount { get { return mBaseDtl.SalesCount; } }

        public override decimal DecimalSalesCount { get { return mBaseDtl.DecimalSalesCount; } }

        public override decimal Total { get { return mBaseDtl.Total; } }

        public override int VoidLink { get { return mBaseDtl.VoidLink; } }

        public override DateTime DetailPostingTime { get { return mBaseDtl.DetailPostingTime; } }

        public override int DetailLink { get { return mBaseDtl.DetailLink; } }

        public override bool Reprocess { get { return mBaseDtl.Reprocess; } set { mBaseDtl.Reprocess = value; } }

        public override ArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbReferenceDetail, ReferenceEntry, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> ReferenceEntries
        {
            get
            {
                // Created once, then rebound to the record's current list on every read, so the
                // wrapper follows a list that has been replaced.
                if (mReferenceEntry == null)
                {
                    mReferenceEntry = new Ops.OpsArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbReferenceDetail, ReferenceEntry, Elmetor.PosCore.DataStore.DbRecords.GuestCheck>(mBaseDtl.ReferenceEntries, mGuestCheck);
                }
                mReferenceEntry.SetList(mBaseDtl.ReferenceEntries);
                return mReferenceEntry;
            }
        }

        public override ArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetail, ExtensibilityDataDetail, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> ExtensibilityData
        {
            get
            {
                // Same pattern as ReferenceEntries: created lazily, then rebound on every read.
                if (mExtensibilityData == null)
                {
                    mExtensibilityData = new Ops.OpsArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetail, ExtensibilityDataDetail, Elmetor.PosCore.DataStore.DbRecords.GuestCheck>(mBaseDtl.ExtensibilityData, mGuestCheck);
                }
                mExtensibilityData.SetList(mBaseDtl.ExtensibilityData);
                return mExtensibilityData;
            }
        }

        public override CheckDetailItem Parent
        {
            get
            {
                return GetParent(mBaseDtl, mParent, mGuestCheck);
            }
        }

        public override int ParentDetailLink
        {
            get
            {
                return mBaseDtl.ParentDetailLink;
            }
        }

        /// <summary>
        /// Returns the supplied parent wrapper unless the record's parent has
        /// ExtensibilityReference false; in that case a new wrapper is built through the helper. A
        /// record with no parent yields null, because CreateItem matches no type. The result is the
        /// wrapper the helper picks for the parent's runtime type, or null if that wrapper is not a
        /// CheckDetailItem.
        /// </summary>
        public static CheckDetailItem GetParent(Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem mDtl
                                                        ,CheckDetailItem mParent, Elmetor.PosCore.DataStore.DbRecords.GuestCheck mGuestCheck)
        {
            if (mDtl != null && mDtl.Parent != null && !mDtl.Parent.ExtensibilityReference)
            {
                mParent = null;
            }
            if (mParent != null)
            {
                return mParent;
            }
            mParent = new OpsArrayAccessorEncapsulatorHelper().CreateItem(mDtl.Parent, mGuestCheck) as CheckDetailItem;
            return mParent;

        }

        public override bool AddExtensibilityData(ExtensibilityDataInfo info)
        {
            bool bRetVal = true;
            // The stored detail combines the caller's info with the guest check's AuthState and
            // EncryptWithSessionKey setting. It is tagged with the name of the current execution
            // context.
            Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetail ds = new Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetail(new Elmetor.PosCore.DataStore.DbRecords.ExtensibilityDataInfo(info, mGuestCheck.AuthState, mGuestCheck.EncryptWithSessionKey)
            {
                ExtensibilityAppName = Elmetor.PosCore.Extensibility.ExecutionContext.CurrentExecutionContext.Name
            });
            // Attaching the detail to the record is left to the guest check. The method returns
            // true whenever this call completes.
            mGuestCheck.AddNewExtensibilityData(mBaseDtl, ds);
            return bRetVal;
        }

        public override bool RemoveExtensibilityData(ExtensibilityDataDetail item)
        {
            OpsExtensibilityDataDetail o = item as OpsExtensibilityDataDetail;
            // Only wrappers created by this layer carry the underlying record, so any other
            // implementation, or null, returns false.
            if (o == null)
            {
                return false;
            }
            // The result of Remove is ignored, so true is returned even if the record was not in
            // this item's list.
            mBaseDtl.ExtensibilityData.Remove(o.mExtDtl);
            return true;
        }

        /// <summary>
        /// Reads the text at index 0 of the record's name.
        /// </summary>
        public override string Name { get { return mBaseDtl.Name.GetText(0); } }

        /// <summary>
        /// Setting the value also sets CalculateTransTotalsPending on the guest check, which marks
        /// its transaction totals as pending.
        /// </summary>
        public override decimal TaxForgivenTotal { get { return mBaseDtl.TaxForgivenTotal; } set { mBaseDtl.TaxForgivenTotal = value; mGuestCheck.CalculateTransTotalsPending = true; } }

        public override int OwnerDetailLink {
            get {
                return mBaseDtl.OwnerDetailLink;
            }
        }
    }
}
