/*
 * Adds to the common line members what a menu item line carries: definition, price and object
 * keys, menu level and itemizer indexes, prep, weight and combo meal data, inclusive tax and its
 * tax data. Price and NonTaxable are writable, and the SetTaxRates overloads, SetTaxRate,
 * ClearTaxRate and RestoreTaxRates change which rates apply. Condiments and ComboSides hand back
 * further menu item lines and Fees hands back service charge lines, so a walk over an item can
 * descend into them.
 */
using System;
using System.Collections;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.PosCore.Extensibility.Ops
{
    using DataStore = Elmetor.PosCore.Extensibility.DataStore;

    /// <summary>
    /// A menu item line of a guest check as extension applications see it.
    /// </summary>
    public abstract class MenuItemDetail : CheckDetailItem
    {
        public abstract int MiDefMasterId { get; }
        public abstract long MenuItemDefID { get; }
        public abstract long MenuItemPriceID { get; }
        public abstract int MiObjNum { get; }
        public abstract long AuthEmployeeID { get; }
        public abstract string OptionBits { get; }
        public abstract short NluIndex { get; }
        public abstract long NluNumber { get; }
        public abstract string PrintOptionBits { get; }
        public abstract short MainMenuLvlIndex { get; }
        public abstract short SubMenuLvlIndex { get; }
        /// <summary>
        /// DataStore here is the alias declared just inside the namespace, so these keys come from
        /// the extension data store namespace, not from the core DbRecords namespace imported at
        /// the top.
        /// </summary>
        public abstract DataStore.DbRecords.DbKey.DscntItmzrID DscntItmzrID { get; }
        public abstract DataStore.DbRecords.DbKey.SvcChgItmzrID SvcChgItmzrID { get; }
        public abstract short SlsItmzrIndex { get; }
        public abstract short PrintGroup { get; }
        public abstract int PrivilegeLevel { get; }
        public abstract int RecipeNameID { get; }
        public abstract int KdsCourseNum { get; }
        public abstract DataStore.DbRecords.DbKey.VoidReasonID VoidReasonID { get; }
        public abstract decimal PrepCost { get; }
        public abstract decimal Surcharge { get; }
        public abstract decimal ItemWeight { get; }
        public abstract decimal TareWeight { get; }
        public abstract int PrepTime { get; }
        public abstract int DefaultCount { get; }
        public abstract decimal Price { get; set; }
        public abstract DataStore.DbRecords.DbKey.OrdTypeID OrderTypeID { get; }
        public abstract bool HasManualDiscount { get; }
        public abstract bool HasAnyDiscount { get; }
        /// <summary>
        /// One flag per tax rate. SetTaxRate and ClearTaxRate take a parameter named oneBasedIndex,
        /// while this array, like any C# array, is indexed from zero.
        /// </summary>
        public abstract bool[] TaxRates { get; }
        public abstract int FamGrpObjNum { get; }
        public abstract int MajGrpObjNum { get; }
        public abstract short DscntItmzrIndex { get; }
        public abstract short SvcChgItmzrIndex { get; }
        public abstract bool NonTaxable { get; set; }
        public abstract short ComboMealNumber { get; }
        public abstract short ComboMealSideNumber { get; }
        public abstract decimal ComboMealSidePrepCost { get; }
        public abstract decimal InclusiveTax { get; }
        /// <summary>
        /// Condiments and ComboSides are themselves MenuItemDetail lines, so each of them can have
        /// condiments and sides of its own.
        /// </summary>
        public abstract Elmetor.PosCore.Extensibility.ArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail, Elmetor.PosCore.Extensibility.Ops.MenuItemDetail, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> Condiments { get; }
        public abstract Elmetor.PosCore.Extensibility.ArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail, Elmetor.PosCore.Extensibility.Ops.MenuItemDetail, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> ComboSides { get; }
        public abstract Elmetor.PosCore.Extensibility.ArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.DbServiceChargeDetail, Elmetor.PosCore.Extensibility.Ops.ServiceChargeDetail, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> Fees { get; }
        public abstract Elmetor.PosCore.Extensibility.Ops.DetailTaxData TaxData { get; }
        public abstract string Name2 { get; }
        public abstract string Name3 { get; }
        public abstract string LongDescriptor { get; }
        /// <summary>
        /// SetTaxRates takes either a whole DbTaxClass or a complete flag array; SetTaxRate and
        /// ClearTaxRate change a single rate.
        /// </summary>
        public abstract void SetTaxRates(DataStore.DbRecords.DbTaxClass taxClass);
        public abstract void SetTaxRates(bool[] taxRates);
        public abstract void SetTaxRate(int oneBasedIndex);
        public abstract void ClearTaxRate(int oneBasedIndex);
        public abstract void RestoreTaxRates();
    }
}
