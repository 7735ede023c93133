/*
 * Wraps an extensibility data record on a guest check for extension callers and can decode its
 * string payload as card payment voucher data. OpsExtensibilityDataDetail reads the extensibility
 * fields from the record and the general detail fields from the same record viewed as a check
 * detail item. Changes to totals and to the extensibility list are routed through the guest check.
 * GetExtensibilityCardPaymentData deserializes the XML in StringData and copies card fields into
 * an OpsExtensibilityCardPaymentData, adding tender media fields when the payload is a payment
 * voucher.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;
using System;
using System.Collections.Generic;

namespace Elmetor.PosCore.Extensibility.Ops
{
    /// <summary>
    /// Name: ExtensibilityDataDetail
    /// Purpose: Provides data object accessible
    /// </summary>
    [APIIgnoreClassAttribute]
    public class OpsExtensibilityDataDetail : ExtensibilityDataDetail
    {
        /// <summary>
        /// Passed to OpsCheckDetailItem.GetParent, together with the record and the guest check,
        /// each time Parent is read.
        /// </summary>
        private CheckDetailItem mParent;

        /// <summary>
        /// List wrappers built on the first read of ReferenceEntries and ExtensibilityData, then
        /// reused.
        /// </summary>
        private OpsArrayAccessorEncapsulator<DbReferenceDetail, ReferenceEntry, GuestCheck> mReferenceEntry;
        private OpsArrayAccessorEncapsulator<DbExtensibilityDataDetail, ExtensibilityDataDetail, GuestCheck> mExtensibilityData;        
        /// <summary>
        /// Cached API form of the detail ID. It stays a default instance until CheckDetailID finds
        /// a valid ID on the record.
        /// </summary>
        Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CheckDetailID mCheckDetailID = new Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CheckDetailID();
        /// <summary>
        /// Internal so that RemoveExtensibilityData on any Ops detail wrapper can take the
        /// underlying record out of its list.
        /// </summary>
        internal DbExtensibilityDataDetail mExtDtl;
        private Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem mDtl;
        private GuestCheck mGuestCheck;
        /// <summary>
        /// One record is stored three ways: as the extensibility record, as the base record read by
        /// OwnerDetailLink, and as the check detail item behind the general properties.
        /// </summary>
        public OpsExtensibilityDataDetail(DbExtensibilityDataDetail dtl, GuestCheck gc)
        {
            mExtDtl = dtl;
            mBaseDtl = dtl;
            mDtl = dtl;
            mGuestCheck = gc;
        }

        public override string ExtensibilityAppName
        {
            get
            {
                return mExtDtl.ExtensibilityAppName;
            }
        }

        public override string ExtensibilityDataName
        {
            get
            {
                return mExtDtl.ExtensibilityDataName;
            }
        }

        public override string ExtensibilityDataType
        {
            get
            {
                return mExtDtl.ExtensibilityDataType;
            }
        }

        public override string PrintOptionBits
        {
            get
            {
                return mExtDtl.PrintOptionBits;
            }
        }

        public override string StringData
        {
            get
            {
                return mExtDtl.StringData;
            }
        }

        public override byte[] BinaryData
        {
            get
            {
                return mExtDtl.BinaryData;
            }
        }

        public override long WsKeyId
        {
            get
            {
                return mExtDtl.WsKeyId;
            }
        }

        public override bool IsEncrypted
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public override CheckDetailID CheckDetailID
        {
            get
            {
                // After a valid ID is cached it is returned as is. Before that, each read rechecks
                // the record and returns the invalid default if the record still has no valid ID.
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
                // Reads the base record field set in the constructor, which is the same object as
                // mDtl and mExtDtl.
                return mBaseDtl.OwnerDetailLink;
            }
        }

        public override decimal TaxForgivenTotal
        {
            get => mDtl.TaxForgivenTotal;
            set
            {
                // Marks the guest check so its transaction totals are recalculated to include the
                // new forgiven amount.
                mDtl.TaxForgivenTotal = value;
                mGuestCheck.CalculateTransTotalsPending = true;
            }
        }
        public override bool Reprocess { get => mDtl.Reprocess; set => mDtl.Reprocess = value; }

        public override ArrayAccessorEncapsulator<DbReferenceDetail, ReferenceEntry, GuestCheck> ReferenceEntries
        {
            get
            {
                // Built once; SetList on every read rebinds the wrapper to the record's current
                // reference list.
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
                // Same pattern for the extensibility list: created once and rebound on every read.
                if (mExtensibilityData == null)
                {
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
                // Delegates to the shared OpsCheckDetailItem helper.
                return OpsCheckDetailItem.GetParent(mDtl, mParent, mGuestCheck);
            }
        }

        public override int ParentDetailLink { get => mDtl.ParentDetailLink; }
        public override bool AddExtensibilityData(ExtensibilityDataInfo info)
        {
            bool succeeded = true;
            // Converts the caller's info using the check's authorization state and its session-key
            // encryption setting.
            Elmetor.PosCore.DataStore.DbRecords.ExtensibilityDataInfo newdbinfo = new Elmetor.PosCore.DataStore.DbRecords.ExtensibilityDataInfo(info, mGuestCheck.AuthState, mGuestCheck.EncryptWithSessionKey);
            // The app name is always replaced by the current execution context's name, whatever
            // the info carried. The other Ops detail wrappers fill it only when it is null.
            newdbinfo.ExtensibilityAppName = Elmetor.PosCore.Extensibility.ExecutionContext.CurrentExecutionContext.Name;
            var newdbobj = new Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetail(newdbinfo);
            // The guest check attaches the new record beneath this detail; true is returned
            // whenever this completes without an exception.
            mGuestCheck.AddNewExtensibilityData(mDtl, newdbobj);
            return succeeded;
        }

        public override bool RemoveExtensibilityData(ExtensibilityDataDetail item)
        {
            // Only OpsExtensibilityDataDetail items, whose mExtDtl is the stored record, can be
            // removed. Null or any other implementation returns false.
            var osvcs = item as OpsExtensibilityDataDetail;
            if (osvcs == null)
            {
                return false;
            }
            this.mDtl.ExtensibilityData.Remove(osvcs.mExtDtl);
            return true;
        }

        /// <summary>
        /// Unlike the other wrappers, this name is the record's DisplayName.
        /// </summary>
        public override string Name { get => mExtDtl.DisplayName; }

        public ExtensibilityCardPaymentData GetExtensibilityCardPaymentData()
        {
            OpsExtensibilityCardPaymentData _result = null;
            try
            {
                // With no string payload, the method returns null without trying to deserialize.
                if (this.StringData != null)
                {
                    // The XML is deserialized against the IVoucherData type. A null or non-voucher
                    // result also leaves the result null.
                    object obj = Elmetor.PosCore.Common.Classes.Serializer.XmlToObject(StringData, typeof(Elmetor.PosCore.Common.Classes.IVoucherData));
                    if (obj != null && obj is Elmetor.PosCore.Common.Classes.IVoucherData)
                    {
                        var voucher = obj as Elmetor.PosCore.Common.Classes.IVoucherData;
                        _result = new OpsExtensibilityCardPaymentData();
                        _result.MaskedCardNumber = voucher.MaskedCardNumber;
                        _result.ExpDate = voucher.ExpDate;
                        _result.ManualEntry = voucher.ManualEntry;
                        _result.ManualAuth = voucher.ManualAuth;

                        // Tender media fields exist only on PaymentVoucherData. For any other
                        // voucher type, TenderMediaId stays 0 and TenderMediaName stays null.
                        if (obj is Elmetor.Payment.PaymentVoucherData)
                        {
                            var pvdata = obj as Elmetor.Payment.PaymentVoucherData;
                            _result.TenderMediaId = pvdata.TenderMediaId;
                            _result.TenderMediaName = pvdata.TenderMediaName;
                        }
                    }
                }
            }
            catch (Exception) { }
            // Any exception thrown while deserializing or copying is caught, so a malformed
            // payload yields null instead of an error. A result object created before a later copy
            // step fails is still returned, with the fields filled so far.
            return _result;
        }

    }

    /// <summary>
    /// Data transfer model for storing Gift Card & Loyalty Payment Information
    /// </summary>        
    [APIIgnoreClassAttribute]
    public class OpsExtensibilityCardPaymentData : ExtensibilityCardPaymentData
    {
        /// <summary>
        /// Masked Card Number
        /// </summary>
        public override string MaskedCardNumber { get; internal set; }
        /// <summary>
        /// Card Expiration Date in YYYYMM format. YYYY resides in higher bits.
        /// </summary>
        public override short ExpDate { get; internal set; }
        /// <summary>
        /// Indicates whether card number was entered manually
        /// </summary>
        public override bool ManualEntry { get; internal set; }
        /// <summary>
        /// Indicates whether manual entry card was verified by the mPOS
        /// </summary>
        public override bool ManualAuth { get; internal set; }
        /// <summary>
        /// Tender Media Id
        /// </summary>
        public override int TenderMediaId { get; internal set; }
        /// <summary>
        /// Tender Media Name
        /// </summary>
        public override string TenderMediaName { get; internal set; }
    }    
}
