/*
 * Adapts one menu item record on a guest check to the extensibility MenuItemDetail API. The
 * constructor stores the same DbMenuItemDetail three times: as the check detail mDtl, as the
 * inherited mBaseDtl and as the menu item mDtlMi. It also keeps the owning GuestCheck, and almost
 * every property reads or writes straight through to that record. Key properties convert record
 * IDs into extensibility key types and cache them. Collection properties create their wrapper once
 * and rebind it to the record's current list on every read. Writes that change counts or amounts
 * either recompute the check totals at once or only mark them pending, and the tax methods edit
 * the record's one-based TaxEnabled bits before applying the check's serving period mask.
 */
namespace Elmetor.PosCore.Extensibility.Ops
{
    using System;

    using Elmetor.PosCore.Extensibility;
    using Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;
    using Elmetor.PosCore.DataStore;
    using Elmetor.PosCore.DataStore.DbRecords;
    using Elmetor.PosCore.DataStore.Peer;
    using Elmetor.PosCore.Common.Classes;

    using DataStore = Elmetor.PosCore.Extensibility.DataStore;
    using Elmetor.PosCore.Common;

    /// <summary>
    /// Most properties read the stored record on every access, so they show its current state. The
    /// key properties (the itemizer keys, void reason, order type and check detail ID) cache a
    /// valid result instead.
    /// </summary>
    [APIIgnoreClassAttribute]
    public class OpsMenuItemDetail : MenuItemDetail
    {
        private CheckDetailItem mParent;

        /// <summary>
        /// Cache for CheckDetailID. The getter replaces it from the record until it reports Valid,
        /// then returns it without looking at the record again.
        /// </summary>
        CheckDetailID mCheckDetailID = new Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CheckDetailID();

        /// <summary>
        /// This wrapper and the ones below stay null until their property is first read. After that
        /// the same wrapper object is returned on every read and only its list binding is
        /// refreshed.
        /// </summary>
        private OpsArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbReferenceDetail, ReferenceEntry, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> mReferenceEntry = null;

        private OpsArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetail, ExtensibilityDataDetail, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> mExtensibilityData = null;

        private Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem mDtl;

        private OpsArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail, MenuItemDetail, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> mCondiments = null;

        private OpsArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail, MenuItemDetail, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> mComboSides = null;

        private OpsArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbServiceChargeDetail, ServiceChargeDetail, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> mFees = null;

        private Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail mDtlMi;

        private Elmetor.PosCore.DataStore.DbRecords.GuestCheck mGuestCheck;

        /// <summary>
        /// These key caches are filled by their properties on first read. A cached key that is
        /// Valid is returned as it is, so later changes to the record's value are not seen, except
        /// by mOrderTypeID, whose getter also compares it with the record.
        /// </summary>
        private Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.VoidReasonID mVoidReasonID = new Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.VoidReasonID();

        private Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.DscntItmzrID mDscntItmzrID = new Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.DscntItmzrID();

        private Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.SvcChgItmzrID mSvcChgItmzrID = new Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.SvcChgItmzrID();

        private Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.OrdTypeID mOrderTypeID = new Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.OrdTypeID();

        /// <summary>
        /// Created on the first TaxData read and reused afterwards, bound to mDtlMi.
        /// </summary>
        private OpsDetailTaxData mOpsDetailTaxData;

        /// <summary>
        /// Neither argument is checked here. A null record or check shows up as a
        /// NullReferenceException on the first member that uses it.
        /// </summary>
        public OpsMenuItemDetail(Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail dtl, Elmetor.PosCore.DataStore.DbRecords.GuestCheck gc)
        {
            this.mDtl = dtl;
            this.mBaseDtl = dtl;
            this.mDtlMi = dtl; // the detail MI, same as mBaseDtl
            this.mGuestCheck = gc;
        }

        public override int MiDefMasterId
        {
            get
            {
                return this.mDtlMi.MiDefMasterId;
            }
        }

        public override long MenuItemDefID
        {
            get
            {
                return this.mDtlMi.MenuItemDefID;
            }
        }

        public override long MenuItemPriceID
        {
            get
            {
                return this.mDtlMi.MenuItemPriceID;
            }
        }

        public override int MiObjNum
        {
            get
            {
                return this.mDtlMi.MiObjNum;
            }
        }

        public DataStore.DbRecords.DbKey.MenuItemPriceID MenuItemPriceKey
        {
            get
            {
                return DataStore.DbRecords.DbKey.MenuItemPriceID.FromValue(this.mDtlMi.MenuItemPriceID);
            }
        }

        public DataStore.DbRecords.DbKey.MenuItemDefID MenuItemDefKey
        {
            get
            {
                return DataStore.DbRecords.DbKey.MenuItemDefID.FromValue(this.mDtlMi.MenuItemDefID);
            }
        }

        public override long AuthEmployeeID
        {
            get
            {
                return this.mDtlMi.AuthEmployeeID;
            }
        }

        public override string OptionBits
        {
            get
            {
                return this.mDtlMi.OptionBits.ToString();
            }
        }

        public override short NluIndex
        {
            get
            {
                return this.mDtlMi.NluIndex;
            }
        }

        public override long NluNumber
        {
            get
            {
                return this.mDtlMi.NluNumber;
            }
        }

        public override string PrintOptionBits
        {
            get
            {
                return mDtlMi.PrintOptionBits;
            }
        }

        public override short MainMenuLvlIndex
        {
            get
            {
                return this.mDtlMi.MainMenuLvlIndex;
            }
        }

        public override short SubMenuLvlIndex
        {
            get
            {
                return this.mDtlMi.SubMenuLvlIndex;
            }
        }

        public override DataStore.DbRecords.DbKey.DscntItmzrID DscntItmzrID
        {
            get
            {
                if (this.mDscntItmzrID.Valid)
                {
                    return this.mDscntItmzrID;
                }
                // Reached only while the cache is not Valid. If the converted key is still not
                // Valid, the next read converts again.
                this.mDscntItmzrID = DataStore.DbRecords.DbKey.DscntItmzrID.FromValue(this.mDtlMi.DscntItmzrID.Value);
                return this.mDscntItmzrID;
            }
        }

        public override DataStore.DbRecords.DbKey.SvcChgItmzrID SvcChgItmzrID
        {
            get
            {
                if (this.mSvcChgItmzrID.Valid)
                {
                    return this.mSvcChgItmzrID;
                }
                this.mSvcChgItmzrID = DataStore.DbRecords.DbKey.SvcChgItmzrID.FromValue(this.mDtlMi.SvcChgItmzrID.Value);
                return this.mSvcChgItmzrID;
            }
        }

        public override short SlsItmzrIndex
        {
            get
            {
                return this.mDtlMi.SlsItmzrIndex;
            }
        }

        public override short PrintGroup
        {
            get
            {
                return this.mDtlMi.PrintGroup;
            }
        }

        public override int PrivilegeLevel
        {
            get
            {
                return this.mDtlMi.PrivilegeLevel;
            }
        }

        public override int RecipeNameID
        {
            get
            {
                return this.mDtlMi.RecipeNameID;
            }
        }

        public override int KdsCourseNum
        {
            get
            {
                return this.mDtlMi.KdsCourseNum;
            }
        }

        public override DataStore.DbRecords.DbKey.VoidReasonID VoidReasonID
        {
            get
            {
                // Same caching as DscntItmzrID: once Valid, this key is returned without rereading
                // mDtlMi.VoidReasonID.
                if (this.mVoidReasonID.Valid)
                {
                    return this.mVoidReasonID;
                }
                this.mVoidReasonID = DataStore.DbRecords.DbKey.VoidReasonID.FromValue(this.mDtlMi.VoidReasonID.Value);
                return this.mVoidReasonID;
            }
        }

        public override decimal PrepCost
        {
            get
            {
                return this.mDtlMi.PrepCost;
            }
        }

        public override decimal Surcharge
        {
            get
            {
                return this.mDtlMi.Surcharge;
            }
        }

        public override decimal ItemWeight
        {
            get
            {
                return this.mDtlMi.ItemWeight;
            }
        }

        public override decimal TareWeight
        {
            get
            {
                return this.mDtlMi.TareWeight;
            }
        }

        public override int PrepTime
        {
            get
            {
                return this.mDtlMi.PrepTime;
            }
        }

        public override int DefaultCount
        {
            get
            {
                return this.mDtlMi.DefaultCount;
            }
        }

        /// <summary>
        /// Price is stored as the base record's TaxForgivenTotal. This setter does not set
        /// CalculateTransTotalsPending, which the TaxForgivenTotal setter does.
        /// </summary>
        public override decimal Price
        {
            get { return mBaseDtl.TaxForgivenTotal; }
            set { mBaseDtl.TaxForgivenTotal = value; }
        }

        public override DataStore.DbRecords.DbKey.OrdTypeID OrderTypeID
        {
            get
            {
                // The cache is reused only while it is Valid and Equals the record's current
                // OrderTypeID. Otherwise it is rebuilt from the record's value, so a changed order
                // type on the record is picked up here.
                if (mOrderTypeID.Valid && mOrderTypeID.Equals(mDtlMi.OrderTypeID))
                    return mOrderTypeID;
                mOrderTypeID = DataStore.DbRecords.DbKey.OrdTypeID.FromValue(mDtlMi.OrderTypeID.Value);
                return mOrderTypeID;
            }
        }

        public override bool HasManualDiscount
        {
            get
            {
                return this.mDtlMi.HasManualDiscount;
            }
        }

        public override bool HasAnyDiscount
        {
            get
            {
                return this.mDtlMi.HasAnyDiscount;
            }
        }

        /// <summary>
        /// To change the rates, use SetTaxRates, SetTaxRate or ClearTaxRate, which edit TaxEnabled.
        /// All of them except ClearTaxRate reapply the serving period mask.
        /// </summary>
        public override bool[] TaxRates
        {
            get
            {
                return this.mDtlMi.TaxEnabled.ToBoolArray();
            }
        }

        public override int FamGrpObjNum
        {
            get
            {
                return this.mDtlMi.FamGrpObjNum;
            }
        }

        public override int MajGrpObjNum
        {
            get
            {
                return this.mDtlMi.MajGrpObjNum;
            }
        }

        public override short DscntItmzrIndex
        {
            get
            {
                return this.mDtlMi.DscntItmzrIndex;
            }
        }

        public override short SvcChgItmzrIndex
        {
            get
            {
                return this.mDtlMi.SvcChgItmzrIndex;
            }
        }

        public override bool NonTaxable
        {
            get { return this.mDtlMi.NonTaxable; }
            // Writes the record directly; neither a totals recalculation nor the pending flag is
            // triggered.
            set { mDtlMi.NonTaxable = value; }
        }

        public override short ComboMealNumber
        {
            get
            {
                return this.mDtlMi.ComboMealNumber;
            }
        }

        public override short ComboMealSideNumber
        {
            get
            {
                return this.mDtlMi.ComboMealSideNumber;
            }
        }

        public override decimal ComboMealSidePrepCost
        {
            get
            {
                return this.mDtlMi.ComboMealSidePrepCost;
            }
        }

        public override decimal InclusiveTax
        {
            get { return mDtlMi.InclusiveTax; }
        }

        public bool MiHold
        {
            get { return mDtlMi.OnHold; }
            // Hold is changed through SetItemHoldStatus rather than by writing OnHold. The
            // AutoFireTime setter also calls it with false when the fire time is not in the
            // future.
            set { mDtlMi.SetItemHoldStatus(value); }
        }

        public DateTime AutoFireTime
        {
            // Rebuilds an absolute time as DateTime.UtcNow plus the stored TimedFireTimeSpan. With
            // a zero span the result is simply the current UTC time.
            get { return DateTime.UtcNow.Add(mDtlMi.TimedFireTimeSpan); }
            set 
            {
                // DateTime.Subtract ignores Kind, so the value must be UTC to compare correctly
                // with UtcNow. For example, a value 90 seconds after now stores a 90 second span,
                // while a value equal to now gives a zero span and takes the else branch.
                TimeSpan ts = value.Subtract(DateTime.UtcNow);
                if (ts > TimeSpan.Zero)
                {
                    mDtlMi.TimedFireTimeSpan = ts;
                }
                else
                {
                    // A time that is now or already past clears the timer and releases the hold.
                    // This happens whatever the current status is.
                    mDtlMi.TimedFireTimeSpan = TimeSpan.Zero;
                    mDtlMi.SetItemHoldStatus(false);
                }
            }
        }

        public override ArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail, MenuItemDetail, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> Condiments
        {
            get
            {
                if (mCondiments == null)
                    mCondiments = new OpsArrayAccessorEncapsulator<DbMenuItemDetail, MenuItemDetail, GuestCheck>(mDtlMi.Condiments, mGuestCheck);
                // The wrapper was built with the record's list and the check. SetList rebinds it
                // on every read, so it follows whichever list object the record holds now.
                mCondiments.SetList(mDtlMi.Condiments);
                return mCondiments;
            }
        }

        public override ArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail, MenuItemDetail, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> ComboSides
        {
            get
            {
                if (mComboSides == null)
                    mComboSides = new OpsArrayAccessorEncapsulator<DbMenuItemDetail, MenuItemDetail, GuestCheck>(mDtlMi.ComboSides, mGuestCheck);
                // Same pattern as Condiments, bound to the record's ComboSides list.
                mComboSides.SetList(mDtlMi.ComboSides);
                return mComboSides;
            }
        }

        public override ArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbServiceChargeDetail, ServiceChargeDetail, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> Fees
        {
            get
            {
                if (mFees == null)
                    mFees = new OpsArrayAccessorEncapsulator<DbServiceChargeDetail, ServiceChargeDetail, GuestCheck>(mDtlMi.Fees, mGuestCheck);
                // Same pattern as Condiments, bound to the record's Fees list.
                mFees.SetList(mDtlMi.Fees);
                return mFees;
            }
        }

        public override DetailTaxData TaxData
        {
            get
            {
                if (mOpsDetailTaxData == null)
                    mOpsDetailTaxData = new OpsDetailTaxData(mDtlMi);
                return mOpsDetailTaxData;
            }
        }

        public override DataStore.DbRecords.DbKey.CheckDetailID CheckDetailID
        {
            get
            {
                if (mCheckDetailID.Valid)
                    return mCheckDetailID;
                // A record without a valid ID leaves the cache untouched. The default key is
                // returned and the record is checked again on the next read.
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
                // The number is cast without a range check, so a value with no CheckDetailType
                // member comes through as an unnamed enum value.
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
                // A write of the current value is ignored, so it neither recalculates nor resets
                // the fraction.
                if (this.mDtl.SalesCount != value)
                {
                    this.mDtl.SalesCount = value;
                    // The fractional count is reset to value/1 to stay in step with the integer
                    // count. For example, setting 3 gives Numerator 3 and Denominator 1.
                    mDtl.Numerator = value;
                    mDtl.Denominator = 1;
                    // Totals are recomputed immediately with the check's current currency and tax
                    // parameters, not deferred as the Total setter does.
                    this.mGuestCheck.CalculateTotals(this.mGuestCheck.TransState.CurrencyParm, this.mGuestCheck.TransState.TaxParm);
                }
            }
        }

        public override decimal DecimalSalesCount
        {
            get { return this.mDtl.DecimalSalesCount; }
            set
            {
                // The value is split into the record's Numerator and Denominator by
                // MathUtils.DecimalToFraction. The integer SalesCount comes from CF.Ceiling's
                // result cast to int.
                MathUtils.DecimalToFraction(value, out mDtl.Numerator, out mDtl.Denominator);
                this.mDtl.SalesCount = (int)CF.Ceiling(value);
                // There is no equality check here, so every write recomputes the totals.
                this.mGuestCheck.CalculateTotals(this.mGuestCheck.TransState.CurrencyParm, this.mGuestCheck.TransState.TaxParm);
            }
        }

        public override decimal Total
        {
            get
            {
                return this.mDtl.Total;
            }
            set
            {
                if (this.mDtl.Total != value)
                {
                    this.mDtl.Total = value;
                    // Only marks the check's totals as pending; the recalculation happens later,
                    // when the GuestCheck acts on the flag.
                    this.mGuestCheck.CalculateTransTotalsPending = true;
                }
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

        public override int OwnerDetailLink
        {
            get
            {
                return mBaseDtl.OwnerDetailLink;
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
                // Every write marks totals pending, even when the value is unchanged.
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
                    mReferenceEntry = new OpsArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbReferenceDetail, ReferenceEntry, Elmetor.PosCore.DataStore.DbRecords.GuestCheck>(mDtl.ReferenceEntries, mGuestCheck);
                // Same create-once, rebind-every-read pattern as Condiments, using the record's
                // ReferenceEntries list.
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
                // Same pattern, using the record's ExtensibilityData list.
                mExtensibilityData.SetList(mDtl.ExtensibilityData);
                return mExtensibilityData;
            }
        }

        public override CheckDetailItem Parent
        {
            get
            {
                // The parent lookup is shared through OpsCheckDetailItem.GetParent, which receives
                // this record, mParent and the check.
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
            // stat is never changed, so the method returns true whenever it does not throw.
            bool stat = true;
            // The stored record is built from the caller's info together with the check's
            // AuthState and EncryptWithSessionKey.
            Elmetor.PosCore.DataStore.DbRecords.ExtensibilityDataInfo dataInfo = new Elmetor.PosCore.DataStore.DbRecords.ExtensibilityDataInfo(
                info
                , mGuestCheck.AuthState
                , mGuestCheck.EncryptWithSessionKey
            );
            // An app name supplied in info is kept, and only a null name is filled in from the
            // current execution context. OpsReferenceEntry always overwrites it instead.
            if (dataInfo.ExtensibilityAppName == null)
            {
                dataInfo.ExtensibilityAppName = ExecutionContext.CurrentExecutionContext.Name;
            }
            DbExtensibilityDataDetail dbExtDtl = new Elmetor.PosCore.DataStore.DbRecords.DbExtensibilityDataDetail(dataInfo);
            // Adding goes through the GuestCheck with this detail as owner, while removal below
            // edits mDtl.ExtensibilityData directly.
            mGuestCheck.AddNewExtensibilityData(mDtl, dbExtDtl);
            return stat;
        }

        public override bool RemoveExtensibilityData(ExtensibilityDataDetail item)
        {
            // Only the Ops implementation exposes the underlying record through mExtDtl. Any other
            // ExtensibilityDataDetail, or null, makes the method return false.
            OpsExtensibilityDataDetail mExt = item as OpsExtensibilityDataDetail;

            if (mExt == null)
            {
                return false;
            }

            // True is returned after this call whatever Remove reports.
            mDtl.ExtensibilityData.Remove(mExt.mExtDtl);

            return true;

        }

        public override string Name
        {
            get { return mDtl.Name.GetText(0L); }
        }

        public override string Name2
        {
            get { return mDtlMi.Name2.GetText(0L); }
        }

        public override string Name3
        {
            get { return mDtlMi.Name3.GetText(0L); }
        }

        public override string LongDescriptor
        {
            get { return mDtlMi.LongDescriptor.GetText(0L); }
        }

        public override void SetTaxRates(DataStore.DbRecords.DbTaxClass taxClass)
        {
            // A null tax class leaves TaxEnabled unchanged and applies no mask.
            if (taxClass != null)
            {
                mDtlMi.TaxEnabled.ResetAll();
                // Only bits present in both sets are copied. For example, with 8 TaxEnabled bits
                // and 4 class taxes, bits 1 to 4 follow the class and bits 5 to 8 stay cleared by
                // ResetAll.
                int count = Math.Min(mDtlMi.TaxEnabled.Count, taxClass.Taxes.Count);
                for (int index = 0; index < count; index++)
                {
                    // Both bit sets are one-based, so loop index 0 maps to bit 1.
                    if (taxClass.Taxes.CheckBit(1 + index))
                    {
                        mDtlMi.TaxEnabled.SetBit(1 + index);
                    }
                }
                // The mask is applied after copying, so a rate the serving period masks out is not
                // left set by the class.
                ApplyServingPeriodTaxMask();
            }
        }

        public override void SetTaxRates(bool[] taxRates)
        {
            mDtlMi.TaxEnabled.ResetAll();
            // A null array throws NullReferenceException here, after ResetAll has already cleared
            // the rates. For example, {true, false, true} sets bits 1 and 3.
            int count = Math.Min(mDtlMi.TaxEnabled.Count, taxRates.Length);
            for (int index = 0; index < count; index++)
            {
                if (taxRates[index])
                {
                    mDtlMi.TaxEnabled.SetBit(1 + index);
                }
            }
            ApplyServingPeriodTaxMask();
        }

        public override void SetTaxRate(int oneBasedIndex)
        {
            mDtlMi.TaxEnabled.SetBit(oneBasedIndex);
            // Setting a rate reapplies the serving period mask, so the bit stays set only if the
            // mask keeps it.
            ApplyServingPeriodTaxMask();
        }

        public override void ClearTaxRate(int oneBasedIndex)
        {
            // Clearing a bit does not reapply the serving period mask.
            mDtlMi.TaxEnabled.ResetBit(oneBasedIndex);
        }

        public override void RestoreTaxRates()
        {
            // Assigns a copy of the original rates, so later edits leave them intact; no serving period
            // mask is applied.
            mDtlMi.TaxEnabled = new Elmetor.PosCore.DataStore.DbRecords.TaxRates(mDtlMi.OriginalTaxRates.ToString());
        }

        private void ApplyServingPeriodTaxMask()
        {
            // TaxEnabled changes only when the check has a serving period whose ID is Valid;
            // otherwise the rates stay as the caller set them.
            if (mGuestCheck.ServingPeriod != null && mGuestCheck.ServingPeriod.ServingPeriodID.Valid)
            {
                mDtlMi.TaxEnabled.Mask(mGuestCheck.ServingPeriod.TaxRatesMask);
            }
        }

    }
}
