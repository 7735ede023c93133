/*
 * Adapts one reference detail record on a guest check to the extensibility ReferenceEntry API. The
 * constructor stores the same DbReferenceDetail as mRefDtl, as the inherited mBaseDtl and as the
 * check detail mDtl, along with the owning GuestCheck. Properties read through to that record.
 * Sales count and total cannot be set, while TaxForgivenTotal can and marks the check's totals
 * pending. Extensibility data is added through the GuestCheck and removed straight from the
 * record's list, and nested lists are exposed through wrappers created once and rebound on each
 * read.
 */
namespace Elmetor.PosCore.Extensibility.Ops
{
    using System;

    using Elmetor.PosCore.Extensibility;
    using Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;
    using Elmetor.PosCore.DataStore;
    using Elmetor.PosCore.DataStore.DbRecords;
    using Elmetor.PosCore.DataStore.Peer;

    using DataStore = Elmetor.PosCore.Extensibility.DataStore;

    [APIIgnoreClassAttribute]
    public class OpsReferenceEntry : ReferenceEntry
    {
        private CheckDetailItem mParent;

        /// <summary>
        /// Cache for CheckDetailID. It is replaced from the record until it reports Valid and is
        /// then returned without rereading the record.
        /// </summary>
        CheckDetailID mCheckDetailID = new Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CheckDetailID();

        /// <summary>
        /// Both wrappers stay null until their property is first read, then the same object is
        /// returned each time.
        /// </summary>
        private OpsArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbReferenceDetail, ReferenceEntry, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> mReferenceEntry = null;

        private OpsArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetail, ExtensibilityDataDetail, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> mExtensibilityData = null;

        private Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem mDtl;

        private GuestCheck mGuestCheck;

        private Elmetor.PosCore.DataStore.DbRecords.DbReferenceDetail mRefDtl;

        /// <summary>
        /// Neither argument is checked here. A null record makes the members that use mDtl throw,
        /// while Descriptor and SubTypeNum return null and 0.
        /// </summary>
        public OpsReferenceEntry(Elmetor.PosCore.DataStore.DbRecords.DbReferenceDetail dtl, Elmetor.PosCore.DataStore.DbRecords.GuestCheck gc)
        {
            this.mRefDtl = dtl;
            this.mBaseDtl = dtl;
            this.mDtl = dtl;
            this.mGuestCheck = gc;
        }

        public override string Descriptor
        {
            get
            {
                // Only Descriptor and SubTypeNum test mRefDtl for null. The members that read mDtl
                // do not.
                if (this.mRefDtl != null)
                    return this.mRefDtl.Descriptor;
                return null;
            }
        }

        public override int SubTypeNum
        {
            get
            {
                if (this.mRefDtl != null)
                    return this.mRefDtl.SubTypeNum;
                return 0;
            }
        }

        public override int OwnerDetailLink
        {
            get
            {
                return mBaseDtl.OwnerDetailLink;
            }
        }

        public override DataStore.DbRecords.DbKey.CheckDetailID CheckDetailID
        {
            get
            {
                if (mCheckDetailID.Valid)
                    return mCheckDetailID;
                // A record without a valid ID leaves the cache as it is, so the next read checks
                // again.
                if (mDtl.CheckDetailID.Valid)
                    mCheckDetailID = DataStore.DbRecords.DbKey.CheckDetailID.FromValue(mDtl.CheckDetailID.Value);
                return mCheckDetailID;
            }
        }

        public override int DetailIndex
        {
            get
            {
                return this.mDtl.DetailIndex;
            }
        }

        public override CheckDetailType DetailType
        {
            get
            {
                // The cast has no range check, so an undefined number comes through as an unnamed
                // enum value.
                return (CheckDetailType)this.mDtl.DetailType;
            }
        }

        public override string Status
        {
            get
            {
                return this.mDtl.StatusString;
            }
        }

        public override int Seat
        {
            get
            {
                return this.mDtl.Seat;
            }
        }

        public override int RevCtrID
        {
            get
            {
                return this.mDtl.RevCtrID;
            }
        }

        public override long EmployeeID
        {
            get
            {
                return this.mDtl.EmployeeID;
            }
        }

        public override int SalesCount
        {
            get
            {
                return this.mDtl.SalesCount;
            }
            set
            {
                // Reference entries do not accept count changes. Callers must not write
                // SalesCount, DecimalSalesCount or Total on this type.
                throw new NotSupportedException();
            }
        }

        public override decimal DecimalSalesCount
        {
            get { return mDtl.DecimalSalesCount; }
            set { throw new NotSupportedException(); }
        }

        public override decimal Total
        {
            get
            {
                return this.mDtl.Total;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public override int VoidLink
        {
            get
            {
                return this.mDtl.VoidLink;
            }
        }

        public override DateTime DetailPostingTime
        {
            get
            {
                return this.mDtl.DetailPostingTime;
            }
        }

        public override int DetailLink
        {
            get
            {
                return this.mDtl.DetailLink;
            }
        }

        public override decimal TaxForgivenTotal
        {
            get
            {
                return this.mDtl.TaxForgivenTotal;
            }
            set
            {
                this.mDtl.TaxForgivenTotal = value;
                // Every write marks the check's totals pending, even if the value is unchanged.
                this.mGuestCheck.CalculateTransTotalsPending = true;
            }
        }

        public override bool Reprocess
        {
            get
            {
                return this.mDtl.Reprocess;
            }
            set
            {
                this.mDtl.Reprocess = value;
            }
        }

        public override ArrayAccessorEncapsulator<DbReferenceDetail, ReferenceEntry, GuestCheck> ReferenceEntries
        {
            get
            {
                if (mReferenceEntry == null)
                    mReferenceEntry = new OpsArrayAccessorEncapsulator<DbReferenceDetail, ReferenceEntry, GuestCheck>(mDtl.ReferenceEntries, mGuestCheck);
                // SetList rebinds the wrapper on every read so it follows the list object the
                // record holds now.
                mReferenceEntry.SetList(mDtl.ReferenceEntries);
                return mReferenceEntry;
            }
        }

        public override ArrayAccessorEncapsulator<DbExtensibilityDataDetail, ExtensibilityDataDetail, GuestCheck> ExtensibilityData
        {
            get
            {
                if (mExtensibilityData == null)
                    mExtensibilityData = new OpsArrayAccessorEncapsulator<DbExtensibilityDataDetail, ExtensibilityDataDetail, GuestCheck>(mDtl.ExtensibilityData, mGuestCheck);
                // Same rebinding pattern, using the record's ExtensibilityData list.
                mExtensibilityData.SetList(mDtl.ExtensibilityData);
                return mExtensibilityData;
            }
        }

        public override CheckDetailItem Parent
        {
            get
            {
                // The parent lookup is shared with the other wrappers through
                // OpsCheckDetailItem.GetParent.
                return OpsCheckDetailItem.GetParent(mDtl, mParent, mGuestCheck);
            }
        }

        public override int ParentDetailLink
        {
            get
            {
                return mDtl.ParentDetailLink;
            }
        }

        public override bool AddExtensibilityData(Elmetor.PosCore.Extensibility.ExtensibilityDataInfo info)
        {
            bool stat = true;
            Elmetor.PosCore.DataStore.DbRecords.ExtensibilityDataInfo dataInfo = new Elmetor.PosCore.DataStore.DbRecords.ExtensibilityDataInfo(
                info
                , mGuestCheck.AuthState
                , mGuestCheck.EncryptWithSessionKey
            );
            // The app name always comes from the current execution context, replacing any name
            // given in info. OpsMenuItemDetail keeps a non-null one.
            dataInfo.ExtensibilityAppName = ExecutionContext.CurrentExecutionContext.Name;
            DbExtensibilityDataDetail dbExtDtl = new Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetail(dataInfo);
            // The check attaches the new record to this detail. The method returns true whenever
            // it does not throw.
            mGuestCheck.AddNewExtensibilityData(mDtl, dbExtDtl);
            return stat;
        }

        public override bool RemoveExtensibilityData(ExtensibilityDataDetail item)
        {
            // Only the Ops implementation exposes its record through mExtDtl. Any other item, or
            // null, gives false.
            OpsExtensibilityDataDetail mExt = item as OpsExtensibilityDataDetail;

            if (mExt == null)
            {
                return false;
            }

            // Removal edits the record's list directly, and true is returned whatever Remove
            // reports.
            mDtl.ExtensibilityData.Remove(mExt.mExtDtl);

            return true;

        }

        public override string Name
        {
            get { return mDtl.Name.GetText(0L); }
        }

    }
}
