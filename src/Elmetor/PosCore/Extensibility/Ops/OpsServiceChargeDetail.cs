/*
 * Wraps a service charge detail record on a guest check for extension callers. Service charge
 * fields come from the record typed as a service charge, and general detail fields come from the
 * same record typed as a check detail item. Key-typed IDs are converted to the extension API key
 * types on their first valid read and then cached. Tax data is wrapped lazily. Changes that affect
 * totals or extensibility data are routed through the guest check.
 */
using System;
using System.Collections.Generic;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;

namespace Elmetor.PosCore.Extensibility.Ops
{
    /// <summary>
    /// Name: ServiceChargeDetail
    /// Purpose: Wraps DbServiceChageDetail and GuestCheck to expose less to the caller
    /// </summary>
    [APIIgnoreClassAttribute]
    public class OpsServiceChargeDetail : ServiceChargeDetail
    {
        /// <summary>
        /// Handed to OpsCheckDetailItem.GetParent, with the record and the guest check, whenever
        /// Parent is read.
        /// </summary>
        private CheckDetailItem mParent;

        /// <summary>
        /// Wrappers created on the first read of the matching list properties and reused
        /// afterwards.
        /// </summary>
        private OpsArrayAccessorEncapsulator<DbReferenceDetail, ReferenceEntry, GuestCheck> mReferenceEntry;
        private OpsArrayAccessorEncapsulator<DbExtensibilityDataDetail, ExtensibilityDataDetail, GuestCheck> mExtensibilityData;                
        private Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem mDtl;
        private GuestCheck mGuestCheck;
        private DbServiceChargeDetail mSvcDtl;
        /// <summary>
        /// The record is held as a check detail item, as the base record for OwnerDetailLink, and
        /// as the service charge record; all three are the same object.
        /// </summary>
        public OpsServiceChargeDetail(DbServiceChargeDetail dtl, GuestCheck gc)
        {
            mDtl = dtl;
            mBaseDtl = dtl;
            mSvcDtl = dtl;
            mGuestCheck = gc;
        }


        /// <summary>
        /// Default, invalid key until SvcChgDtlID converts a valid one from the record.
        /// </summary>
        Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.SvcChgDtlID mSvcChgDtlID = new Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.SvcChgDtlID();
        public override Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.SvcChgDtlID SvcChgDtlID
        {
            get
            {
                // Returns the cached key once it is valid. Otherwise, if a record is present and
                // its key is valid, the key is converted with FromValue and cached. With no record
                // or an invalid record key, the invalid default is returned and the check repeats
                // on the next read. A key cached earlier is not refreshed if the record changes
                // later.
                if (mSvcChgDtlID.Valid)
                {
                    return mSvcChgDtlID;
                }
                if (mSvcDtl != null)
                {
                    if (mSvcDtl.SvcChgDtlID.Valid)
                    {
                        this.mSvcChgDtlID = Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.SvcChgDtlID.FromValue(mSvcDtl.SvcChgDtlID.Value);
                    }
                }
                return mSvcChgDtlID;
            }
        }

        public override int SvcChgID
        {
            get
            {
                // SvcChgID and the plain getters that follow read the service charge record
                // directly.
                return mSvcDtl.SvcChgID;
            }
        }

        public override int ObjectNumber
        {
            get
            {
                return mSvcDtl.ObjectNumber;
            }
        }

        public override string OptionBits
        {
            get
            {
                // OptionBits is returned as the string form of the record's option value.
                return mSvcDtl.OptionBits.ToString();
            }
        }

        public override decimal Percentage
        {
            get
            {
                return mSvcDtl.Percentage;
            }
        }

        public override string PrintOptionBits
        {
            get
            {
                return mSvcDtl.PrintOptionBits;
            }
        }

        public override int PrivilegeLevel
        {
            get
            {
                return mSvcDtl.PrivilegeLevel;
            }
        }

        public override decimal InclusiveTax
        {
            get
            {
                return mSvcDtl.InclusiveTax;
            }
        }

        Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.VoidReasonID mVoidReasonID = new Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.VoidReasonID();                
        public override Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.VoidReasonID VoidReasonID
        {
            get
            {
                // Same convert-once caching as SvcChgDtlID, applied to the void reason key.
                if(mVoidReasonID.Valid)
                {
                    return mVoidReasonID;
                }
                if(mSvcDtl != null)
                {
                    if(mSvcDtl.VoidReasonID.Valid)
                    {
                        this.mVoidReasonID = Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.VoidReasonID.FromValue(mSvcDtl.VoidReasonID.Value);
                    }
                }
                return mVoidReasonID;
            }
        }

        Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.TillDetailID mTillDetailID = new Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.TillDetailID();
        public override Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.TillDetailID TillDetailID
        {
            get
            {
                // Same convert-once caching as SvcChgDtlID, applied to the till detail key.
                if(mTillDetailID.Valid)
                {
                    return mTillDetailID;
                }
                if(mSvcDtl != null)
                {
                    if(mSvcDtl.TillDetailID.Valid)
                    {
                        this.mTillDetailID = Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.TillDetailID.FromValue(mSvcDtl.TillDetailID.Value);
                    }
                }
                return mTillDetailID;
            }
        }

        /// <summary>
        /// Created on the first TaxData read from the service charge record and reused after that.
        /// </summary>
        private OpsDetailTaxData mOpsDetailTaxData;
        public override DetailTaxData TaxData
        {
            get
            {
                if(mOpsDetailTaxData == null)
                {
                    mOpsDetailTaxData = new OpsDetailTaxData(mSvcDtl);
                }
                return mOpsDetailTaxData;
            }
        }


        public override bool IsSvcChgFee
        {
            get
            {
                return mSvcDtl.IsSvcChgFee;
            }
        }

        public override bool[] TaxRates
        {
            get
            {
                // The record's tax-rate set is converted through ToBoolArray on each read.
                return mSvcDtl.Taxes.ToBoolArray();
            }
        }

        /// <summary>
        /// Cached API form of the check detail ID, filled by CheckDetailID.
        /// </summary>
        Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CheckDetailID mCheckDetailID = new Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CheckDetailID();
        public override Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CheckDetailID CheckDetailID
        {
            get
            {
                // Once valid, the cached key is returned. Before that, every read rechecks mDtl's
                // own ID and returns the invalid default if it is still not valid.
                if (mCheckDetailID.Valid)
                {
                    return mCheckDetailID;
                }
                if (mDtl.CheckDetailID.Valid)
                {
                    mCheckDetailID = Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CheckDetailID.FromValue( mDtl.CheckDetailID.Value);
                }
                return mCheckDetailID;
            }
        }

        public override int DetailIndex { get => mDtl.DetailIndex; }
        public override Elmetor.PosCore.Extensibility.CheckDetailType DetailType { get => (Elmetor.PosCore.Extensibility.CheckDetailType)mDtl.DetailType; }
        public override string Status { get => mDtl.StatusString; }
        public override int Seat { get => mDtl.Seat; }
        public override int RevCtrID { get => mDtl.RevCtrID; }
        public override long EmployeeID { get => mDtl.EmployeeID; }
        public override int SalesCount {
            get => mDtl.SalesCount;

            set
            {
                throw new NotImplementedException();
            }
                
            }
        public override decimal DecimalSalesCount {
            get => mDtl.DecimalSalesCount;
            
            set
            {
                throw new NotImplementedException();
            }
            
        }
        public override decimal Total {
            get => mDtl.Total;
            
            set
            {
                throw new NotImplementedException();
            }
        }
        public override int VoidLink { get => mDtl.VoidLink; }

        public override DateTime DetailPostingTime { get => mDtl.DetailPostingTime; }
        public override int DetailLink { get => mDtl.DetailLink;  }
        public override decimal TaxForgivenTotal
        {
            get => mDtl.TaxForgivenTotal;
            set
            {
                // Setting the forgiven tax flags the guest check to recalculate its transaction
                // totals, since those totals depend on this amount.
                mDtl.TaxForgivenTotal = value;
                mGuestCheck.CalculateTransTotalsPending = true;
            }
        }
        public override bool Reprocess { get => mDtl.Reprocess; set => mDtl.Reprocess = value; }
        public override ArrayAccessorEncapsulator<DbReferenceDetail, ReferenceEntry, GuestCheck> ReferenceEntries
        {
            get
            {
                if(mReferenceEntry == null)
                {
                    mReferenceEntry = new OpsArrayAccessorEncapsulator<DbReferenceDetail, ReferenceEntry, GuestCheck>(
                        mDtl.ReferenceEntries, mGuestCheck);
                }
                // SetList runs on every read so the wrapper, created once, follows the list the
                // record currently holds.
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
                    mExtensibilityData =
                        new OpsArrayAccessorEncapsulator<DbExtensibilityDataDetail, ExtensibilityDataDetail, GuestCheck>(mDtl.ExtensibilityData, mGuestCheck);
                }
                // Rebinds the extensibility wrapper to the record's current list, as
                // ReferenceEntries does.
                mExtensibilityData.SetList(mDtl.ExtensibilityData);
                return mExtensibilityData;
            }
        }
        
        public override CheckDetailItem Parent
        {
            get
            {
                // Parent lookup is delegated to the shared OpsCheckDetailItem helper.
                return
                    OpsCheckDetailItem.GetParent(mDtl,mParent, mGuestCheck);
            }
        }        

        public override int ParentDetailLink { get => mDtl.ParentDetailLink; }

        public override int OwnerDetailLink
        {
            get
            {
                // Read through the base record field, which holds the same object as mDtl.
                return mBaseDtl.OwnerDetailLink;
            }
        }

        public override bool AddExtensibilityData(ExtensibilityDataInfo info)
        {
            bool succeeded = true;
            // Converts the caller's info into the data-store form using the check's authorization
            // state and its session-key encryption setting.
            Elmetor.PosCore.DataStore.DbRecords.ExtensibilityDataInfo newdbinfo = new Elmetor.PosCore.DataStore.DbRecords.ExtensibilityDataInfo(info, mGuestCheck.AuthState, mGuestCheck.EncryptWithSessionKey);
            // Only a null app name is replaced with the current execution context's name; a
            // caller-supplied name is kept.
            if (newdbinfo.ExtensibilityAppName == null)
            {
                newdbinfo.ExtensibilityAppName = Elmetor.PosCore.Extensibility.ExecutionContext.CurrentExecutionContext.Name;
            }
            var newdbobj = new Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetail(newdbinfo);
            // The guest check attaches the new record to this service charge detail; true is
            // returned whenever the call completes without throwing.
            mGuestCheck.AddNewExtensibilityData(mDtl, newdbobj);
            return succeeded;
        }

        public override bool RemoveExtensibilityData(ExtensibilityDataDetail item)
        {
            // Removal works only for OpsExtensibilityDataDetail items, whose internal record is
            // what this detail's list holds. Null or any other type returns false without touching
            // the list.
            var osvcs = item as OpsExtensibilityDataDetail;
            if(osvcs == null)
            {
                return false;
            }
            this.mDtl.ExtensibilityData.Remove(osvcs.mExtDtl);
            return true;
        }

        /// <summary>
        /// The name is taken as text from the record's Name.
        /// </summary>
        public override string Name { get => mDtl.Name.GetText(); }
    }

}
