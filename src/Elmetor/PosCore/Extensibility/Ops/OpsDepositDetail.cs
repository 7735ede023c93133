/*
 * Wraps a deposit detail record from a guest check for extensibility callers. Deposit fields come
 * from the record's Data, and general detail fields come from the same record viewed as a check
 * detail item. The constructor stores that one record under three fields, so deposit getters,
 * detail getters and OwnerDetailLink all read the same object. Writes that reach the check go
 * through TaxForgivenTotal, which flags totals for recalculation, and through
 * AddExtensibilityData, which hands new data to the guest check. Reference and extensibility lists
 * are exposed through wrappers created on first use and rebound on each read.
 */
using System;
using System.Collections.Generic;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;

namespace Elmetor.PosCore.Extensibility.Ops
{
    /// <summary>
    /// Name: Deposit Detail
    /// Purpose: Wrap detail and its deposit data for external use
    /// </summary>
    [APIIgnoreClassAttribute]
    public class OpsDepositDetail : DepositDetail
    {
        /// <summary>
        /// Cached API copy of the detail's ID. It starts as a fresh default instance and is filled
        /// by CheckDetailID once the record's own ID is valid.
        /// </summary>
        Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CheckDetailID mCheckDetailID = new Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CheckDetailID();

        /// <summary>
        /// Wrappers created on the first read of ReferenceEntries and ExtensibilityData and reused
        /// afterwards.
        /// </summary>
        private OpsArrayAccessorEncapsulator<DbReferenceDetail, ReferenceEntry, GuestCheck> mReferenceEntry;
        private OpsArrayAccessorEncapsulator<DbExtensibilityDataDetail, ExtensibilityDataDetail, GuestCheck> mExtensibilityData;                
        private Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem mDtl;
        private GuestCheck mGuestCheck;
        /// <summary>
        /// Handed to OpsCheckDetailItem.GetParent, together with the record and the guest check,
        /// whenever Parent is read.
        /// </summary>
        private CheckDetailItem mParent;

        private DbDepositDetail mDepDtl;
        /// <summary>
        /// The record is kept as a check detail item, as the base record used by OwnerDetailLink,
        /// and as the deposit record. The guest check is needed for recalculation flags, list
        /// wrappers, parent lookup and adding extensibility data.
        /// </summary>
        public OpsDepositDetail(DbDepositDetail dtl, GuestCheck gc)
        {
            mDtl = dtl;
            mBaseDtl = dtl;
            mDepDtl = dtl;
            mGuestCheck = gc;
        }

        public override string Address
        {
            get
            {
                // Every deposit-specific getter checks the deposit record first and falls back to
                // a default: an empty string for text, DateTime.MinValue for times, and zero for
                // amounts, the ID and the status.
                if(mDepDtl == null)
                {
                    return String.Empty;
                }
                return mDepDtl.Data.mAddress;
            }
        }

        public override DateTime DateTimeUtc
        {
            get
            {
                if(mDepDtl == null)
                {
                    return DateTime.MinValue;
                }
                return mDepDtl.Data.mDateTimeUtc;
            }
        }

        public override decimal DepositAmount
        {
            get
            {
                if(mDepDtl == null)
                {
                    return Decimal.Zero;
                }
                return mDepDtl.Data.mDepositAmount;
            }
        }      

        public override long DepositId
        {
            get
            {
                if(mDepDtl == null)
                {
                    return 0;
                }
                return mDepDtl.Data.mDepositId;
            }
        }

        public override string DepositNotes
        {
            get
            {
                if(mDepDtl == null)
                {
                    return String.Empty;
                }
                return mDepDtl.Data.mDepositNotes;
            }
        }

        public override string Description
        {
            get
            {
                if (mDepDtl == null)
                {
                    return String.Empty;
                }
                return mDepDtl.Data.mDescription;
            }
        }

        public override string mFirstname
        {
            get
            {
                if (mDepDtl == null)
                {
                    return String.Empty;
                }
                return mDepDtl.Data.mFirstname;
            }
        }

        public override string mLastname
        {
            get
            {
                if (mDepDtl == null)
                {
                    return String.Empty;
                }
                return mDepDtl.Data.mLastname;
            }
        }

        public override string PaymentIdentifier
        {
            get
            {
                if(mDepDtl == null)
                {
                    return String.Empty;
                }
                return mDepDtl.Data.mPaymentIdentifier;
            }
        }

        public override string PhoneNumber1
        {
            get
            {
                if(mDepDtl == null)
                {
                    return String.Empty;
                }
                return mDepDtl.Data.mPhoneNumber1;
            }
        }

        public override string PhoneNumber2
        {
            get
            {
                if(mDepDtl == null)
                {
                    return String.Empty;
                }
                return mDepDtl.Data.mPhoneNumber2;
            }
        }

        public override decimal RefundAmount
        {
            get
            {
                if(mDepDtl == null)
                {
                    return Decimal.Zero;
                }
                return mDepDtl.Data.mRefundAmount;
            }
        }

        public override DateTime ReturnDateTimeUtc
        {
            get
            {
                if(mDepDtl == null)
                {
                    return DateTime.MinValue;
                }
                return mDepDtl.Data.mReturnDateTimeUtc;
            }
        }

        public override string ReturnNotes
        {
            get
            {
                if(mDepDtl == null)
                {
                    return String.Empty;
                }
                return mDepDtl.Data.mReturnNotes;
            }
        }

        public override int DepositStatus
        {
            get
            {
                if (mDepDtl == null)
                {
                    return 0;
                } 
                // The stored status is exposed as its underlying integer value.
                return (int)mDepDtl.Data.mStatus;
            }
        }

        public override CheckDetailID CheckDetailID
        {
            get
            {
                // Once a valid ID has been cached it is returned without consulting the record
                // again, so a later change to the record's ID would not show here. Until the
                // record's ID is valid, each read retries and returns the invalid default
                // instance.
                if (mCheckDetailID.Valid)
                {
                    return mCheckDetailID;
                }
                if (mDtl.CheckDetailID.Valid)
                {
                    mCheckDetailID = Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CheckDetailID.FromValue(mDtl.CheckDetailID.Value);
                }
                return mCheckDetailID;
            }
        }

        public override int DetailIndex { get => mDtl.DetailIndex; }
        public override CheckDetailType DetailType { get => (CheckDetailType)mDtl.DetailType; }
        public override string Status { get => mDtl.StatusString; }
        public override int Seat { get => mDtl.Seat; }
        public override int RevCtrID { get => mDtl.RevCtrID; }
        public override long EmployeeID { get => mDtl.EmployeeID; }
        public override int SalesCount
        {
            get => mDtl.SalesCount;

            set
            {
                throw new NotImplementedException();
            }

        }
        public override decimal DecimalSalesCount
        {
            get => mDtl.DecimalSalesCount;

            set
            {
                throw new NotImplementedException();
            }

        }
        public override decimal Total
        {
            get => mDtl.Total;

            set
            {
                throw new NotImplementedException();
            }
        }
        public override int VoidLink { get => mDtl.VoidLink; }

        public override DateTime DetailPostingTime { get => mDtl.DetailPostingTime; }
        public override int DetailLink { get => mDtl.DetailLink; }

        public override int OwnerDetailLink
        {
            get
            {
                // Reads through the base record field set in the constructor rather than mDtl;
                // both hold the same object here.
                return mBaseDtl.OwnerDetailLink;
            }
        }

        public override decimal TaxForgivenTotal
        {
            get => mDtl.TaxForgivenTotal;
            set
            {
                // Changing the forgiven tax alters the check's totals, so the guest check is
                // marked as needing its transaction totals recalculated.
                mDtl.TaxForgivenTotal = value;
                mGuestCheck.CalculateTransTotalsPending = true;
            }
        }
        public override bool Reprocess { get => mDtl.Reprocess; set => mDtl.Reprocess = value; }

        public override ArrayAccessorEncapsulator<DbReferenceDetail, ReferenceEntry, GuestCheck> ReferenceEntries
        {
            get
            {
                // The wrapper is built once, but SetList runs on every read. This keeps it
                // pointing at the list the record currently holds, even if the record has replaced
                // that list since the wrapper was created.
                if (mReferenceEntry == null)
                {
                    mReferenceEntry = new OpsArrayAccessorEncapsulator<DbReferenceDetail, ReferenceEntry, GuestCheck>(
                        mDtl.ReferenceEntries, mGuestCheck);
                }
                mReferenceEntry.SetList(mDtl.ReferenceEntries);
                return mReferenceEntry;
            }
        }

        public override ArrayAccessorEncapsulator<DbExtensibilityDataDetail, ExtensibilityDataDetail, GuestCheck> ExtensibilityData
        {
            get
            {
                if (mExtensibilityData == null)
                {
                    // Same lazy creation and rebinding as ReferenceEntries, applied to the
                    // extensibility data list.
                    mExtensibilityData =
                        new OpsArrayAccessorEncapsulator<DbExtensibilityDataDetail, ExtensibilityDataDetail, GuestCheck>(mDtl.ExtensibilityData, mGuestCheck);
                }
                mExtensibilityData.SetList(mDtl.ExtensibilityData);
                return mExtensibilityData;
            }
        }

        public override CheckDetailItem Parent
        {
            get
            {
                // Parent resolution is delegated to the shared OpsCheckDetailItem helper with this
                // record, the stored parent field and the guest check.
                return OpsCheckDetailItem.GetParent(mDtl, mParent, mGuestCheck);
            }
        }

        public override int ParentDetailLink { get => mDtl.ParentDetailLink; }

        public override bool AddExtensibilityData(ExtensibilityDataInfo info)
        {
            bool succeeded = true;
            // The caller's info is converted to the data-store form using the check's
            // authorization state and its session-key encryption setting.
            Elmetor.PosCore.DataStore.DbRecords.ExtensibilityDataInfo newdbinfo = new Elmetor.PosCore.DataStore.DbRecords.ExtensibilityDataInfo(info, mGuestCheck.AuthState, mGuestCheck.EncryptWithSessionKey);
            // A missing app name is filled with the current execution context's name; a name
            // supplied by the caller is kept.
            if (newdbinfo.ExtensibilityAppName == null)
            {
                newdbinfo.ExtensibilityAppName = Elmetor.PosCore.Extensibility.ExecutionContext.CurrentExecutionContext.Name;
            }
            var newdbobj = new Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetail(newdbinfo);
            // The guest check attaches the new record to this detail. The method returns true
            // whenever this call completes without throwing.
            mGuestCheck.AddNewExtensibilityData(mDtl, newdbobj);
            return succeeded;
        }

        public override bool RemoveExtensibilityData(ExtensibilityDataDetail item)
        {
            // Only wrappers of type OpsExtensibilityDataDetail can be removed, because their
            // internal mExtDtl is the record held in this detail's list. Any other implementation,
            // or null, returns false.
            var osvcs = item as OpsExtensibilityDataDetail;
            if (osvcs == null)
            {
                return false;
            }
            this.mDtl.ExtensibilityData.Remove(osvcs.mExtDtl);
            return true;
        }

        public override string Name { get => mDtl.Name.GetText(); }
    }
}
