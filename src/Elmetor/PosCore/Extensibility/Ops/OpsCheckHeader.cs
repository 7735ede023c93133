/*
 * Exposes one guest check to extensibility code as a header of check values plus a few write
 * paths. It is built either from ops session state or directly from a check session. When the
 * session state lacks a check session or guest check, the constructor stops early, and every
 * guarded getter falls back to 0, null, DateTime.MinValue or a new empty key. Most getters read
 * through to the guest check on each call. The revenue center and order type keys, the two array
 * encapsulators, the tax views and the extensibility detail accessor are created once and then
 * kept. Extensibility records are added to and removed from the guest check detail, and the detail
 * accessor returned here sends its writes back through this header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords;
using Elmetor.Ops.State;
using Elmetor.PosCore.Extensibility;
using Newtonsoft.Json;
using Elmetor.PosCore.GuestProfile;
namespace Elmetor.PosCore.Extensibility.Ops
{
    [APIIgnoreClass()]
    public class OpsCheckHeader : CheckHeader
    {
        /// <summary>
        /// Created on the first read of ExtensibilityDetail and reused after that.
        /// </summary>
        CheckExtensibilityDetail _checkExtensibilityDetailAccessor;

        #region Private Data Members
        /// <summary>
        /// Stays null for headers built with the check-session constructor, so the key getters
        /// never raise context-not-found errors for them.
        /// </summary>
        private OpsSessionState mOpsState;
        private CheckSession mCS;
        private GuestCheck mGuestCheck;
        private OpsCheckTaxData mOpsCheckTaxData;
        private OpsCheckTaxDataBySalesItemizer mOpsCheckTaxDataBySalesItemizer;
        private OpsArrayAccessorEncapsulator<DbTextDetail, TextDetail, GuestCheck> mCheckInformation;
        private OpsArrayAccessorEncapsulator<DbGuestInformationDetail, GuestInformationDetail, GuestCheck> mGuestInformation;
        #endregion
        
        internal OpsCheckHeader(OpsSessionState opsState)
        {
            mOpsState = opsState;

            // If any link in this chain is missing, mCS and mGuestCheck stay null; the guarded
            // getters then return defaults, and ExtensibilityDetail gets a null session.
            if (mOpsState == null || opsState.CS == null || opsState.CS.GuestCheck == null)
                return;

            mCS = opsState.CS;
            mGuestCheck = opsState.CS.GuestCheck;
            // The encapsulators are built here when the check exists; the CheckInformation and
            // GuestInformation getters can still build them later if these stay null.
            mCheckInformation = new OpsArrayAccessorEncapsulator<DbTextDetail, TextDetail, GuestCheck>(mGuestCheck.CheckInfoLines, mGuestCheck);
            mGuestInformation = new OpsArrayAccessorEncapsulator<DbGuestInformationDetail, GuestInformationDetail, GuestCheck>(mGuestCheck.GuestInformation, mGuestCheck);
        }


        internal OpsCheckHeader(CheckSession cs)
        {
            // cs and its GuestCheck are dereferenced without a null check, so this constructor
            // needs both.
            mOpsState = null;

            mCS = cs;
            mGuestCheck = cs.GuestCheck;
            mCheckInformation = new OpsArrayAccessorEncapsulator<DbTextDetail, TextDetail, GuestCheck>(mGuestCheck.CheckInfoLines, mGuestCheck);
            mGuestInformation = new OpsArrayAccessorEncapsulator<DbGuestInformationDetail, GuestInformationDetail, GuestCheck>(mGuestCheck.GuestInformation, mGuestCheck);
        }
        
        /// <summary>
        /// Cache for RevCtrID, starting as a newly constructed key and filled only from a valid
        /// revenue center.
        /// </summary>
        DbKey.RevCtrID mRevCtrID = new DbKey.RevCtrID();
        public override DbKey.RevCtrID RevCtrID
        {
            get
            {
                // Once valid, the cached key is returned without rereading the check, so a later
                // change to the check's revenue center is not seen here.
                if (mRevCtrID.Valid)
                    return mRevCtrID;

                if (mGuestCheck == null)
                    return new DbKey.RevCtrID();

                // An invalid revenue center is not cached, so the next read tries the check again.
                if (mGuestCheck.RevenueCenterID.Valid)
                {
                    mRevCtrID = DbKey.RevCtrID.FromValue(mGuestCheck.RevenueCenterID.Value);
                    return mRevCtrID;
                }

                // Reported only for headers built from ops session state; the caller still
                // receives a new empty key.
                if (mOpsState != null)
                    mOpsState.RaiseContextNotFoundError("Check.RevCtrID");

                return new DbKey.RevCtrID();
            }
        }
        public override Int32 CheckNumber
        {
            get
            {
                // Every guarded getter in this class follows this pattern: with no guest check,
                // numeric values give 0, strings and arrays give null, and times give
                // DateTime.MinValue.
                if (mGuestCheck == null)
                    return 0;

                return mGuestCheck.CheckNumber;
            }
        }
        public override Int32 RoundNumber
        {
            get
            {
                if (mGuestCheck == null)
                    return 0;

                return mGuestCheck.RoundNumber;
            }
        }
        public override String Guid
        {
            get
            {
                if (mGuestCheck == null)
                    return null;

                return mGuestCheck.Guid;
            }
        }
        public override Int32 Covers
        {
            get
            {
                if (mGuestCheck == null)
                    return 0;

                return mGuestCheck.Covers;
            }
        }
        public override Int32 DiningTableID
        {
            get
            {
                if (mGuestCheck == null)
                    return 0;

                return (Int32)mGuestCheck.DiningTableID;
            }
        }
        public override Int64 EmployeeID
        {
            get
            {
                if (mGuestCheck == null)
                    return 0;

                return (Int64)mGuestCheck.EmployeeID;
            }
        }
        public override Int32 CashierID
        {
            get
            {
                if (mGuestCheck == null)
                    return 0;

                return (Int32)mGuestCheck.CashierID;
            }
        }
        public override Int32 WorkstationID
        {
            get
            {
                if (mGuestCheck == null)
                    return 0;

                return (Int32)mGuestCheck.CurrentWorkstationId;
            }
        }
        public override Int32 AutofireWorkstationID
        {
            get
            {
                if (mGuestCheck == null)
                    return 0;

                return (Int32)mGuestCheck.LastWorkstationID;
            }
        }
        public override DateTime CheckOpenTime
        {
            get
            {
                if (mGuestCheck == null)
                    return DateTime.MinValue;

                return mGuestCheck.CheckOpenTime;
            }
        }
        public override DateTime TableOpenTime
        {
            get
            {
                if (mGuestCheck == null)
                    return DateTime.MinValue;

                return mGuestCheck.TableOpenTime;
            }
        }
        public override DateTime CheckCloseTime
        {
            get
            {
                if (mGuestCheck == null)
                    return DateTime.MinValue;

                return mGuestCheck.CheckCloseTime;
            }
        }

        public override DateTime FirstPrintTime
        {
            get
            {
                if (mGuestCheck == null)
                    return DateTime.MinValue;

                return mGuestCheck.FirstPrintTime;
            }
        }

        public override DateTime FirePrintTime
        {
            get
            {
                if (mGuestCheck == null)
                    return DateTime.MinValue;

                return mGuestCheck.FirstPrintTime;
            }
        }

        public override Int32 AutofireRevCtrID
        {
            get
            {
                if (mGuestCheck == null)
                    return 0;

                return (Int32)mGuestCheck.RevenueCenterID;
            }
        }
        public override Int32 AddedToRevCtrID
        {
            get
            {
                if (mGuestCheck == null)
                    return 0;

                return (Int32)mGuestCheck.AddedToRevCtrID;
            }
        }
        public override Int32 SplitFromRevCtrID
        {
            get
            {
                if (mGuestCheck == null)
                    return 0;

                return (Int32)mGuestCheck.SplitFromRevCtrID;
            }
        }
        public override Int32 AddedToCheckNum
        {
            get
            {
                if (mGuestCheck == null)
                    return 0;

                return mGuestCheck.AddedToCheckNum;
            }
        }
        public override Int32 SplitFromCheckNum
        {
            get
            {
                if (mGuestCheck == null)
                    return 0;

                return mGuestCheck.SplitFromCheckNum;
            }
        }
        public override Int32 ReopenedFromCheckNum
        {
            get
            {
                if (mGuestCheck == null)
                    return 0;

                return mGuestCheck.ReopenedFromCheckNum;
            }
        }
        public override Int32 ReopenedToCheckNum
        {
            get
            {
                if (mGuestCheck == null)
                    return 0;

                return mGuestCheck.ReopenedToCheckNum;
            }
        }
        /// <returns>Returns a String that is easily interpreted</returns>
        public override String Status
        {
            get
            {
                if (mGuestCheck == null)
                    return null;

                return mGuestCheck.Status.ToString();
            }
        }
        public override byte[] StatusBytes
        {
            get
            {
                if (mGuestCheck == null)
                    return null;

                return mGuestCheck.Status;
            }
        }
        public override Int32 ServingPeriodID
        {
            get
            {
                if (mGuestCheck == null)
                    return 0;

                return mGuestCheck.PostingServingPeriodID.Value;
            }
        }
        public override Int32 GroupNum
        {
            get
            {
                if (mGuestCheck == null)
                    return 0;

                return mGuestCheck.GroupNum;
            }
        }
        public override DbKey.OrdTypeID OrdTypeID
        {
            get
            {
                // Same caching as RevCtrID: once mOrderTypeID is valid, later changes to the
                // check's order type are not seen by this header.
                if (mOrderTypeID.Valid)
                    return mOrderTypeID;

                if (mGuestCheck == null)
                    return new DbKey.OrdTypeID();

                if (mGuestCheck.OrderTypeID.Valid)
                {
                    mOrderTypeID = DbKey.OrdTypeID.FromValue(mGuestCheck.OrderTypeID.Value);
                    return mOrderTypeID;
                }

                if (mOpsState != null)
                    mOpsState.RaiseContextNotFoundError("Check.OrderTypeID");

                return new DbKey.OrdTypeID();
            }
        }

        public override DbKey.OrdTypeID TransactionOrdTypeID
        {
            get
            {
                // Not cached, unlike OrdTypeID: every read goes to the check's transaction order
                // type, and a missing or invalid one raises the context error on each read when
                // session state is present.
                if (mGuestCheck != null && mGuestCheck.TransactionOrderType != null && (mGuestCheck.TransactionOrderType.OrdTypeID.Valid))
                    return DbKey.OrdTypeID.FromValue(mGuestCheck.TransactionOrderType.OrdTypeID.Value);

                if (mOpsState != null)
                    mOpsState.RaiseContextNotFoundError("Check.TransactionOrderTypeID");

                return new DbKey.OrdTypeID();
            }
        }

        /// <summary>
        /// Backing cache for OrdTypeID.
        /// </summary>
        DbKey.OrdTypeID mOrderTypeID = new DbKey.OrdTypeID();


        public override Int32 AddedIn
        {
            get
            {
                if (mGuestCheck == null)
                    return 0;

                return mGuestCheck.AddedInCheckCount;
            }
        }
        
        public override Int32 SplitOut
        {
            get
            {
                if (mGuestCheck == null)
                    return 0;

                return mGuestCheck.SplitOutCheckCount;
            }
        }

        public override Int32 PrintCount
        {
            get
            {
                if (mGuestCheck == null)
                    return 0;

                return mGuestCheck.PrintCount;
            }
        }
        
        public override String AlternateID
        {
            get
            {
                if (mGuestCheck == null)
                    return null;

                return mGuestCheck.AlternateId;
            }
        }

        public override Decimal SubTotal
        {
            get
            {
                if (mGuestCheck == null)
                    return 0M;

                return mGuestCheck.Subtotal;
            }
        }
        public override Decimal Tax
        {
            get
            {
                if (mGuestCheck == null)
                    return 0M;

                return mGuestCheck.Tax;
            }
        }

        public override Decimal CheckInclusiveTaxTotal
        {
            get
            {
                if (mGuestCheck != null)
                    return mGuestCheck.CheckInclusiveTaxTotal;

                return 0M;
            }
        }

        public override Decimal ItemInclusiveTaxTotal
        {
            get
            {
                if (mGuestCheck != null)
                    return mGuestCheck.ItemInclusiveTaxTotal;

                return 0M;
            }
        }


        public override Decimal AutoServiceCharge
        {
            get
            {
                if (mGuestCheck == null)
                    return 0M;

                return mGuestCheck.AutoServiceChargeTtl;
            }
        }
        public override Decimal Other
        {
            get
            {
                if (mGuestCheck == null)
                    return 0M;

                return mGuestCheck.Other;
            }
        }
        public override Decimal Payment
        {
            get
            {
                if (mGuestCheck == null)
                    return 0M;

                return mGuestCheck.Payment;
            }
        }
        public override Decimal TotalDue
        {
            get
            {
                if (mGuestCheck == null)
                    return 0M;

                return mGuestCheck.TotalDue;
            }
        }

        public override Int32 LastWorkstationID
        {
            get
            {
                if (mGuestCheck == null)
                    return 0;

                return (Int32)mGuestCheck.LastWorkstationID;
            }
        }
       
        public override Int32 LangID
        {
            get
            {
                if (mGuestCheck == null)
                    return 0;

                return mGuestCheck.LangID_DO_NOT_USE_AS_NEVER_SET;
            }
        }

        public override Boolean CloseStatus
        {
            get
            {
                if (mGuestCheck == null)
                    return false;

                // Any nonzero CloseStatus, for example 1 or 2, reads as true; zero, or no guest
                // check, reads as false.
                if (mGuestCheck.CloseStatus == 0)
                    return false;

                return true;
            }
        }

        public override Decimal RoundingTotal
        {
            get
            {
                // Both the check and its current base totals must exist; if either is missing, the
                // result is 0.
                if (mGuestCheck == null || mGuestCheck.CurrentBaseTotals == null)
                    return 0M;

                return mGuestCheck.CurrentBaseTotals.RoundingTotal;
            }
        }

        public override Elmetor.PosCore.Extensibility.ArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbTextDetail, Elmetor.PosCore.Extensibility.TextDetail, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> CheckInformation
        {
            get
            {
                // Returns the encapsulator built in the constructor; if that step was skipped, one
                // is built on the first read once the check and its info lines exist, and
                // otherwise null is returned.
                if (mCheckInformation != null)
                    return mCheckInformation;

                if (mGuestCheck != null && mGuestCheck.CheckInfoLines != null)
                    mCheckInformation = new OpsArrayAccessorEncapsulator<DbTextDetail, TextDetail, GuestCheck>(mGuestCheck.CheckInfoLines, mGuestCheck);

                return mCheckInformation;
            }
        }




        #region TEAM

        public override bool TeamActive
        {
            get
            {

                // A team object number of 0 means no team is assigned; mCS is read without a
                // guard, so this and the other team members need a header whose check session was
                // set.
                return this.mCS.GuestCheck.TeamObjectNum == 0 ? false : true;
            }
        }

        public override int TeamIdentifier
        {
            get
            {
                // Reads the team definition from the data store on each access; the result is 0
                // when no team is active or no definition is found.
                DbTeamDef def = this.ReadTeamDef();
                return def != null ? def.ObjectNumber : 0;
            }
        }

        /// <summary>
        /// Single data-store lookup shared by TeamIdentifier and TeamName; returns null without
        /// querying when TeamActive is false.
        /// </summary>
        private DbTeamDef ReadTeamDef()
        {
            DbTeamDef def = null;

            if (this.TeamActive)
            {
                def = this.mCS.OpsProc.DataStore.ReadTeamByObjectNumber(this.mCS.GuestCheck.TeamObjectNum);
            }

            return def;
        }

        public override string TeamName
        {
            get
            {
                DbTeamDef def = this.ReadTeamDef();
                return def != null ? def.TeamName : null;
            }
        }

        public override TeamMember[] TeamMembers
        {
            get
            {
                // Returns null rather than an empty array when no team is active.
                if (!this.TeamActive)
                {
                    return null;
                }

                // The member list is read fresh from the data store on each access, and each
                // definition becomes one OpsTeamMember carrying only its EmployeeID.
                List<DbTeamMemberDef> list = this.mCS.OpsProc.DataStore.ReadTeamMemberByObjectNumber(this.mCS.GuestCheck.TeamObjectNum);
                List<TeamMember> returnList = new List<TeamMember>();
                foreach (DbTeamMemberDef def in list)
                {
                    OpsTeamMember teamMember = new OpsTeamMember();
                    teamMember.EmployeeID = def.EmployeeID;
            
                    returnList.Add(teamMember);
                }
                return returnList.ToArray();
            }
        }
        #endregion

        public override Elmetor.PosCore.Extensibility.ArrayAccessorEncapsulator<DbGuestInformationDetail, GuestInformationDetail, GuestCheck> GuestInformation
        {
            get
            {
                // if the encapuslator already exists
                if (mGuestInformation != null)
                    // return it
                    return mGuestInformation;

                // Same lazy pattern as CheckInformation, applied to the check's guest information
                // lines.
                if (mGuestCheck != null && mGuestCheck.GuestInformation != null)
                    mGuestInformation = new OpsArrayAccessorEncapsulator<DbGuestInformationDetail, GuestInformationDetail, GuestCheck>
                        (mGuestCheck.GuestInformation, mGuestCheck);

                return mGuestInformation;
            }
        }


        /// <summary>
        /// Adds the item to the guest check
        /// </summary>
        public override bool AddExtensibilityData(ExtensibilityDataInfo info)
        {
            // rtnVal is never set to false here, so this override reports true whenever no
            // exception is thrown, and Add in OpsCheckExtensibilityDetail returns 1 through this
            // path.
            bool rtnVal = true;

            // The info is copied into a data-store record using the check's auth state and
            // session-key encryption flag, and its app name is replaced with the current execution
            // context's name; that context name is what Find and RemoveAll later match on.
            DbExtensibilityDataDetail dbData = new DbExtensibilityDataDetail(
                new Elmetor.PosCore.DataStore.DbRecords.ExtensibilityDataInfo(info, mGuestCheck.AuthState, mGuestCheck.EncryptWithSessionKey) { ExtensibilityAppName = ExecutionContext.CurrentExecutionContext.Name });
            
            // This is required so that we get a unique detail link
            mGuestCheck.AddNewParentItem(dbData);

            // The record is attached to the check above in every case, but it is added to the
            // session's sorted detail only when it prints on the POS device.
            if (dbData.PrintsOnThisDevice(EDevice.pdPOS))
            {
                mCS.SortedDetail.AddExtensibilityData(dbData);
            }

            return rtnVal;
        }


        /// <summary>
        /// Removes the extensibility item form the check
        /// </summary>
        public override bool RemoveExtensibilityData(ExtensibilityDataDetail item)
        {
            // Only OpsExtensibilityDataDetail wrappers can be removed; any other
            // ExtensibilityDataDetail, or null, gives false.
            OpsExtensibilityDataDetail opsData = item as OpsExtensibilityDataDetail;
            if (opsData == null)
                return false;

            // Removes the underlying record held by the wrapper from the check detail.
            mGuestCheck.Detail.RemoveItem(opsData.mExtDtl);

            return true;
        }

        public override Elmetor.PosCore.GuestProfile.Customer CustomerDetails
        {
            // No null guard here: unlike the getters above, this and OrderStatusID need a guest
            // check.
            get { return mGuestCheck.CustomerDetails; }
        }

        public override int OrderStatusID
        {
            get { return mGuestCheck.OrderStatusID; }
        }

        private IEnumerable<DbExtensibilityDataDetail> FindExtensibilityItems(String extensibilityDataName)
        {
            // Where is deferred, so the filter runs only when the result is enumerated; data names
            // are compared with ==, which is ordinal and case-sensitive.
            return mGuestCheck.Detail.GetExtensibilityList().Where<DbExtensibilityDataDetail>(D => D.ExtensibilityDataName == extensibilityDataName);
        }

        private void AddExtensibilityDtlSerialized(String extensibilityDataName, Object data)
        {
            // Stores data as UTF-8 JSON bytes in a new record whose data name, app name and
            // display name are all extensibilityDataName, with empty print option bits.
            String json = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            Byte[] converted = UTF8Encoding.UTF8.GetBytes(json);

            DbExtensibilityDataDetail extData = new DbExtensibilityDataDetail(new Elmetor.PosCore.DataStore.DbRecords.ExtensibilityDataInfo());
            extData.PrintOptionBits = string.Empty;
            extData.ExtensibilityDataName = extensibilityDataName;
            extData.ExtensibilityAppName = extensibilityDataName;
            extData.Name = new DbStringEntry(extensibilityDataName);
            extData.BinaryData = converted;

            mGuestCheck.AddNewExtensibilityData(null, extData);
        }

        private void UpdateExtensibilityBinaryData(DbExtensibilityDataDetail detail, Object data)
        {
            // Replaces the record's binary data with the UTF-8 JSON of data, in the same format
            // AddExtensibilityDtlSerialized writes.
            String json = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            Byte[] converted = UTF8Encoding.UTF8.GetBytes(json);
            detail.BinaryData = converted;
        }

        public override CheckExtensibilityDetail ExtensibilityDetail
        {
            get
            {
                // Created once and reused; it receives this header, so its adds and removes come
                // back to AddExtensibilityData and RemoveExtensibilityData here, and it also
                // receives mCS, which is null for a header built from incomplete session state.
                if (_checkExtensibilityDetailAccessor == null)
                {
                    _checkExtensibilityDetailAccessor = new OpsCheckExtensibilityDetail(this, mCS);
                }
                return _checkExtensibilityDetailAccessor;
            }
        }

        public override Decimal GetMenuItemDiscountedTotal(Int32 menuItemDetailLink)
        {
            // Returns 0 when no check transaction is active or the link does not resolve to a menu
            // item; otherwise it starts from the item's Total and subtracts each allocation to
            // that link, so an item total of 10.00 with one matching allocation of 2.00 gives
            // 8.00.
            Decimal totalLessDiscounts = 0;

            if (mGuestCheck.CheckTransactionIsActive)
            {
                DbMenuItemDetail menuItem = mGuestCheck.Detail.GetItemFromDetailLink(menuItemDetailLink) as DbMenuItemDetail;

                if (menuItem != null)
                {
                    totalLessDiscounts += menuItem.Total;

                    foreach (DbDiscountDetail discount in mGuestCheck.Detail.GetActiveDiscountList())
                    {
                        // Voided discount lines and automatic discounts are skipped, so an
                        // automatic discount allocated to the item leaves the result unchanged.
                        if (!discount.LineNumVoid && !discount.AutoDiscount)
                        {
                            foreach (DiscountAllocation discountAllocation in discount.DiscAllocations)
                            {
                                if (discountAllocation.MenuItemDetailLink == menuItemDetailLink)
                                    totalLessDiscounts -= discountAllocation.Total;
                            }
                        }
                    }
                }
            }

            return totalLessDiscounts;
        }

        public override CheckTaxData TaxData
        {
            get
            {
                // Built on the first read over the current mGuestCheck and kept for later reads.
                if (mOpsCheckTaxData == null)
                    mOpsCheckTaxData = new OpsCheckTaxData(mGuestCheck);

                return mOpsCheckTaxData;
            }
        }

        public override CheckTaxDataBySalesItemizer TaxDataBySalesItemizer
        {
            get
            {
                // Same lazy creation as TaxData, giving the itemizer-level tax view over the same
                // check.
                if (mOpsCheckTaxDataBySalesItemizer == null)
                    mOpsCheckTaxDataBySalesItemizer = new OpsCheckTaxDataBySalesItemizer(mGuestCheck);

                return mOpsCheckTaxDataBySalesItemizer;
            }
        }
    }
}
