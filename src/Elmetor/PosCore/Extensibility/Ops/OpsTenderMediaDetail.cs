/*
 * Adapts one tender media record of a guest check to the public TenderMediaDetail API. The
 * constructor keeps the record under three typed references to one object, plus the owning check.
 * Tender fields such as amounts, tip, currency and signature are read straight from the record,
 * while key IDs and the two list wrappers are built on first access and cached. The only writes
 * are TaxForgivenTotal, which also flags the check's totals, Reprocess, and adding or removing
 * extensibility data.
 */
using Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;
using System;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords;

namespace Elmetor.PosCore.Extensibility.Ops
{
    [APIIgnoreClass]
    public class OpsTenderMediaDetail : TenderMediaDetail
    {
        private CheckDetailItem mParent;
        private OpsArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbReferenceDetail, ReferenceEntry, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> mReferenceEntry;
        /// <summary>
        /// Wrappers over the record's reference and extensibility lists, created on first read of
        /// their getters and reused afterwards.
        /// </summary>
        private OpsArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetail, ExtensibilityDataDetail, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> mExtensibilityData;

        /// <summary>
        /// mDtl, mTmdDtl and the inherited mBaseDtl all hold the constructor's dtl; general
        /// check-detail members read mDtl, tender-specific ones mTmdDtl.
        /// </summary>
        private Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem mDtl;
        private Elmetor.PosCore.DataStore.DbRecords.DbTenderMediaDetail mTmdDtl;
        private Elmetor.PosCore.DataStore.DbRecords.GuestCheck mGuestCheck;

        /// <summary>
        /// Cached public-API keys: each getter returns its key once it is Valid and otherwise tries
        /// to build it from the record.
        /// </summary>
        private DataStore.DbRecords.DbKey.CheckDetailID mCheckDetailID = new Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CheckDetailID();
        private DataStore.DbRecords.DbKey.TillDetailID mTillDetailID = new Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.TillDetailID();
        private DataStore.DbRecords.DbKey.TendMedDtlID mTendMedDtlID = new Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.TendMedDtlID();
        private DataStore.DbRecords.DbKey.CurrencyID mCurrencyID = new Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CurrencyID();

        /// <summary>
        /// gc is the check that owns the record; it backs the list wrappers, parent lookup, the
        /// totals flag and adding extensibility data.
        /// </summary>
        public OpsTenderMediaDetail(Elmetor.PosCore.DataStore.DbRecords.DbTenderMediaDetail dtl, Elmetor.PosCore.DataStore.DbRecords.GuestCheck gc)
        {
            mDtl = dtl;
            mBaseDtl = dtl;
            mTmdDtl = dtl;
            mGuestCheck = gc;
        }

        public override DataStore.DbRecords.DbKey.TendMedDtlID TendMedDtlID
        {
            get
            {
                // On the first read where the record's TendMedDtlID is valid, FromValue copies its
                // Value into an API key that is cached and returned from then on; while the
                // record's key is invalid the uncached key comes back and each later read retries.
                if (mTendMedDtlID.Valid)
                    return mTendMedDtlID;
                if (mTmdDtl != null && mTmdDtl.TendMedDtlID.Valid)
                    mTendMedDtlID = DataStore.DbRecords.DbKey.TendMedDtlID.FromValue(mTmdDtl.TendMedDtlID.Value);
                return mTendMedDtlID;
            }
        }

        public override Int32 TendMedID
        {
            get
            {
                return mTmdDtl.TendMedID;
            }
        }

        public override Int32 OwnerDetailLink
        {
            get
            {
                // Reads through the inherited mBaseDtl, which is the same record as mTmdDtl.
                return mBaseDtl.OwnerDetailLink;
            }
        }

        public override Int32 ObjectNumber
        {
            get
            {
                return (Int32)mTmdDtl.ObjectNumber;
            }
        }

        public override Int32 CashierID
        {
            get
            {
                return mTmdDtl.CashierID;
            }
        }

        public override Decimal ChargeTip
        {
            get
            {
                return mTmdDtl.ChargeTip;
            }
        }

        public override Decimal CurrencyAmount
        {
            get
            {
                return mTmdDtl.CurrencyAmount;
            }
        }

        public override String OptionBits
        {
            get
            {
                return mTmdDtl.OptionBits.ToString();
            }
        }

        public override String PrintOptionBits
        {
            get { return ((Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem)mTmdDtl).PrintOptionBits; }
        }

        public override DataStore.DbRecords.DbKey.CurrencyID CurrencyID
        {
            get
            {
                // Currency key follows the same cache-once-valid rule as TendMedDtlID.
                if (mCurrencyID.Valid)
                    return mCurrencyID;
                if (mTmdDtl != null && mTmdDtl.CurrencyID.Valid)
                    mCurrencyID = DataStore.DbRecords.DbKey.CurrencyID.FromValue(mTmdDtl.CurrencyID.Value);
                return mCurrencyID;
            }
        }

        public override Int32 PrivilegeLevel
        {
            get
            {
                return mTmdDtl.PrivilegeLevel;
            }
        }

        public override Int32 InterfaceIndex
        {
            get
            {
                return mTmdDtl.InterfaceIndex;
            }
        }

        public override String SignatureGuid
        {
            get
            {
                return mTmdDtl.SignatureGuid;
            }
        }

        public override Decimal Deposit
        {
            get
            {
                return mTmdDtl.Deposit;
            }
        }

        public override Int64 ServingPeriodID
        {
            get
            {
                return mTmdDtl.ServingPeriodID;
            }
        }

        public override DataStore.DbRecords.DbKey.TillDetailID TillDetailID
        {
            get
            {
                // Same cache-once-valid rule for the till detail key.
                if (mTillDetailID.Valid)
                    return mTillDetailID;
                if (mTmdDtl != null && mTmdDtl.TillDetailID.Valid)
                    mTillDetailID = DataStore.DbRecords.DbKey.TillDetailID.FromValue(mTmdDtl.TillDetailID.Value);
                return mTillDetailID;
            }
        }

        public override DataStore.DbRecords.DbKey.CheckDetailID CheckDetailID
        {
            get
            {
                // Same rule again, reading the check detail key from mDtl.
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
            // Changing the forgiven tax amount also sets the check's CalculateTransTotalsPending
            // flag; Reprocess below updates only the record.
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
                // Created once, but SetList rebinds the wrapper to the record's current list on
                // every read, so a replaced list is picked up.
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
                // Same create-once, rebind-every-read pattern for extensibility data.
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
                // Parent lookup is handed to OpsCheckDetailItem.GetParent with this record, the
                // mParent field and the owning check.
                return OpsCheckDetailItem.GetParent(mDtl, mParent, mGuestCheck);
            }
        }

        public override int ParentDetailLink
        {
            get { return mDtl.ParentDetailLink; }
        }

        public override bool AddExtensibilityData(ExtensibilityDataInfo info)
        {
            bool bRes = true;
            // The check's AuthState and EncryptWithSessionKey go into the data-store info so the
            // new entry takes the check's current settings.
            Elmetor.PosCore.DataStore.DbRecords.ExtensibilityDataInfo dataInfo =
                new Elmetor.PosCore.DataStore.DbRecords.ExtensibilityDataInfo(info, mGuestCheck.AuthState, mGuestCheck.EncryptWithSessionKey);
            // A missing application name is filled with the name of the execution context running
            // this call.
            if (dataInfo.ExtensibilityAppName == null)
                dataInfo.ExtensibilityAppName = ExecutionContext.CurrentExecutionContext.Name;
            DbExtensibilityDataDetail dtl = new DbExtensibilityDataDetail(dataInfo);
            // The check adds the entry for this record; bRes is never changed, so the method
            // returns true unless an exception is thrown.
            mGuestCheck.AddNewExtensibilityData(mDtl, dtl);
            return bRes;
        }

        public override bool RemoveExtensibilityData(ExtensibilityDataDetail item)
        {
            // Only Ops wrapper items expose the underlying record via mExtDtl; any other
            // implementation gives false and the list is left as is.
            OpsExtensibilityDataDetail extDtl = item as OpsExtensibilityDataDetail;
            if (extDtl == null)
                return false;
            // Removes from the record's list directly, not through the check, and returns true
            // whatever Remove did.
            mDtl.ExtensibilityData.Remove(extDtl.mExtDtl);
            return true;
        }

        public override string Name
        {
            // Returns the record Name's text at index 0.
            get { return mDtl.Name.GetText(0); }
        }
    }
}
