/*
 * Maps raw check-detail database records to their Ops extensibility wrappers and tells the generic
 * array accessor how to identify and track them. The generic encapsulator wraps a base list
 * together with a context, which the helper casts to a guest check. It supplies the helper to its
 * base class through GetHelper, and owners re-point it at the current base list through SetList.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;
using System.Collections.Generic;

namespace Elmetor.PosCore.Extensibility.Ops
{
    [APIIgnoreClass]
    public class OpsArrayAccessorEncapsulatorHelper:ArrayAccessorEncapsulatorHelper
    {
        /// <summary>
        /// Tests the record's runtime type in order, so a record that matches an earlier test gets
        /// that wrapper even if it would also pass a later, more general test such as
        /// CheckDetailItem. The context is cast with as, so a context that is not a GuestCheck
        /// reaches the wrapper as null.
        /// </summary>
        public override object CreateItem(object b, object context)
        {
            if (b is DbGuestInformationDetail)
            {
                return new OpsGuestInformationDetail(b as DbGuestInformationDetail, context as GuestCheck);
            }
            else if (b is DbTeamDetail)
            {
                // not implemented
            }
            else if (b is DbTextDetail)
            {
                // not implemented
            }
            else if (b is DbMenuItemDetail)
            {
                return new OpsMenuItemDetail(b as DbMenuItemDetail, context as GuestCheck);
            }
            else if (b is DbReferenceDetail)
            {
                return new OpsReferenceEntry(b as DbReferenceDetail, context as GuestCheck);
            }
            else if (b is DbTenderMediaDetail)
            {
                return new OpsTenderMediaDetail(b as DbTenderMediaDetail, context as GuestCheck);
            }
            else if (b is DbServiceChargeDetail)
            {
                return new OpsServiceChargeDetail(b as DbServiceChargeDetail, context as GuestCheck);
            }
            else if (b is DbDiscountDetail)
            {
                return new OpsDiscountDetail(b as DbDiscountDetail, context as GuestCheck);
            }
            else if (b is DbExtensibilityDataDetail)
            {
                return new OpsExtensibilityDataDetail(b as DbExtensibilityDataDetail, context as GuestCheck);
            }
            else if (b is DbDepositDetail)
            {
                return new OpsDepositDetail(b as DbDepositDetail, context as GuestCheck);
            }
            else if(b is Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem)
            {
                return new OpsCheckDetailItem(b as Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem, context as GuestCheck);
            }

            // Team and text details, null input and any unlisted type all end up here and produce
            // null.
            return null;
        }

        /// <summary>
        /// Returns the .Value of the ID for guest information, team and text details, and
        /// DetailLink for any other check detail item. Unmatched types yield 0.
        /// </summary>
        public override long GetItemID(object b)
        {
            if (b is DbGuestInformationDetail)
            {
                return (b as DbGuestInformationDetail).GuestInfoDtlID.Value;
            }
            else if (b is DbTeamDetail)
            {
                return (b as DbTeamDetail).TeamDtlID.Value; 
            }
            else if (b is DbTextDetail)
            {
                return (b as DbTextDetail).TextDtlID.Value; 
            }
            else if (b is Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem)
            {
                return (b as Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem).DetailLink;
            }
            return 0;
        }

        /// <summary>
        /// Reports a change only for check detail items whose ExtensibilityReference flag is false.
        /// Every other type reports unchanged, and the encapsulated object is never looked at.
        /// </summary>
        public override bool IsItemChanged(object oBase, object oEncapsulated)
        {
            if (oBase is Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem && !(oBase as Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem).ExtensibilityReference)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Marks the base item as seen by setting ExtensibilityReference, so IsItemChanged returns
        /// false for it until that flag is false again. Objects that are not check detail items are
        /// left untouched.
        /// </summary>
        public override void SetItemNotChanged(object oBase, object oEncapsulated)
        {
            if (oBase is Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem)
            {
                (oBase as Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem).ExtensibilityReference = true;
            }
        }
    }

    [APIIgnoreClass]
    public class OpsArrayAccessorEncapsulator<B, E, C> : ArrayAccessorEncapsulator<B, E, C> where E : class
    {
        public OpsArrayAccessorEncapsulator(List<B> baseList, C context) : base(baseList, context)
        {
        }

        /// <summary>
        /// Returns a new helper on each call. The helper holds no state.
        /// </summary>
        public override ArrayAccessorEncapsulatorHelper GetHelper()
        {
            return new OpsArrayAccessorEncapsulatorHelper();
        }

        /// <summary>
        /// Internal hook that lets owning wrappers rebind to the current base list, as
        /// OpsCheckDetailItem does on every read of its list properties.
        /// </summary>
        internal void SetList(List<B> lst)
        {
            SetEncapsulatedList(lst);
        }
    }
}
