/*
 * Describes, as abstract read-only members, what extension code can read about the open guest
 * check: its identity and numbering, the employees and workstations involved, open, print and
 * close times, links to checks it was added to, split from or reopened from, and the money totals.
 * A few members reach further: extension data can be added or removed, and tax data and per-item
 * discounted totals come through methods and nested objects. A concrete subclass supplies every
 * value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.GuestProfile;

namespace Elmetor.PosCore.Extensibility
{
    /// <summary>
    /// The header and totals of the current guest check as extension applications see them.
    /// </summary>
    public abstract class CheckHeader
    {
        public abstract DbKey.RevCtrID RevCtrID { get; }
        public abstract Int32 CheckNumber { get; }
        public abstract Int32 RoundNumber { get; }
        public abstract String Guid { get; }
        public abstract Int32 Covers { get; }
        public abstract Int32 DiningTableID { get; }
        public abstract Int64 EmployeeID { get; }
        public abstract Int32 CashierID { get; }
        public abstract Int32 WorkstationID { get; }
        public abstract Int32 AutofireWorkstationID { get; }
        public abstract DateTime CheckOpenTime { get; }
        public abstract DateTime TableOpenTime { get; }
        public abstract DateTime CheckCloseTime { get; }
        public abstract DateTime FirstPrintTime { get; }
        public abstract DateTime FirePrintTime { get; }
        public abstract Int32 AutofireRevCtrID { get; }
        public abstract Int32 AddedToRevCtrID { get; }
        public abstract Int32 SplitFromRevCtrID { get; }
        /// <summary>
        /// AddedToCheckNum, SplitFromCheckNum and the reopened pair each hold a check number;
        /// AddedToRevCtrID and SplitFromRevCtrID above give the other half of the added-to and
        /// split-from links.
        /// </summary>
        public abstract Int32 AddedToCheckNum { get; }
        public abstract Int32 SplitFromCheckNum { get; }
        public abstract Int32 ReopenedFromCheckNum { get; }
        public abstract Int32 ReopenedToCheckNum { get; }
        public abstract String Status { get; }
        public abstract byte[] StatusBytes { get; }
        public abstract Int32 ServingPeriodID { get; }
        public abstract Int32 GroupNum { get; }
        public abstract DbKey.OrdTypeID OrdTypeID { get; }
        public abstract DbKey.OrdTypeID TransactionOrdTypeID { get; }
        public abstract Int32 AddedIn { get; }
        public abstract Int32 SplitOut { get; }
        public abstract Int32 PrintCount { get; }
        public abstract String AlternateID { get; }
        public abstract Decimal SubTotal { get; }
        public abstract Decimal Tax { get; }
        public abstract Decimal CheckInclusiveTaxTotal { get; }
        public abstract Decimal ItemInclusiveTaxTotal { get; }
        public abstract Decimal AutoServiceCharge { get; }
        public abstract Decimal Other { get; }
        public abstract Decimal Payment { get; }
        public abstract Decimal TotalDue { get; }
        public abstract Int32 LastWorkstationID { get; }
        public abstract Int32 LangID { get; }
        public abstract Boolean CloseStatus { get; }
        public abstract Decimal RoundingTotal { get; }
        /// <summary>
        /// CheckInformation and GuestInformation are typed by ArrayAccessorEncapsulator with three
        /// arguments: a stored record type from the core DbRecords namespace, an extension type and
        /// GuestCheck.
        /// </summary>
        public abstract Elmetor.PosCore.Extensibility.ArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbTextDetail, Elmetor.PosCore.Extensibility.TextDetail, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> CheckInformation { get; }
        public abstract bool TeamActive { get; }
        public abstract int TeamIdentifier { get; }
        public abstract string TeamName { get; }
        public abstract Elmetor.PosCore.Extensibility.Ops.TeamMember[] TeamMembers { get; }
        public abstract Elmetor.PosCore.Extensibility.ArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbGuestInformationDetail, Elmetor.PosCore.Extensibility.Ops.GuestInformationDetail, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> GuestInformation { get; }
        /// <summary>
        /// Extension data can be added here directly or through ExtensibilityDetail below, which
        /// also finds, updates and removes entries by application and data name.
        /// </summary>
        public abstract bool AddExtensibilityData(Elmetor.PosCore.Extensibility.ExtensibilityDataInfo info);
        public abstract bool RemoveExtensibilityData(Elmetor.PosCore.Extensibility.Ops.ExtensibilityDataDetail item);
        public abstract Elmetor.PosCore.GuestProfile.Customer CustomerDetails { get; }
        public abstract int OrderStatusID { get; }
        public abstract Elmetor.PosCore.Extensibility.CheckExtensibilityDetail ExtensibilityDetail { get; }
        /// <summary>
        /// Takes a menu item's detail link and returns a Decimal total for that item.
        /// </summary>
        public abstract Decimal GetMenuItemDiscountedTotal(Int32 menuItemDetailLink);
        public abstract Elmetor.PosCore.Extensibility.CheckTaxData TaxData { get; }
        public abstract Elmetor.PosCore.Extensibility.CheckTaxDataBySalesItemizer TaxDataBySalesItemizer { get; }
    }
}
