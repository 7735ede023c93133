/*
 * Shares a menu item or service charge detail across several guest checks, and merges shared
 * portions of a detail back together. Each ShareDetailAcrossChecks overload first calls
 * SetUpShareParameters, which builds per-check lists of totals, taxes and surcharges, and for menu
 * items the same lists for every flattened child. It also works out the new fraction through
 * CalculateNumeratorAndDenominator. Only when the new denominator stays within the limit is the
 * detail removed from the source check and a copy carrying the i-th share added to each target
 * check. ResetSharedFlag turns a fraction that comes to a whole number back into an unshared
 * count. CombineParentAndChildren works the other way, adding the fractions, totals and taxes of a
 * source detail and its children into a destination.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.Ops.Hardware;
using Elmetor.Ops.Operations.Check;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.Operations.Check
{
    /// <summary>
    /// Utility functions to handle the calculations that needs to 
    /// be done while splitting or sharing checks or detail.
    /// </summary>
    internal static class SplitShareCheckUtilities
    {
        /// <summary>
        /// Largest denominator a shared detail may reach. For example, an item already shared at
        /// 1/64 and shared again across 3 checks would need 1/192, so the share is refused.
        /// </summary>
        private const int MAX_SHARE_DENOMINATOR = 128;

        /// <summary>
        /// Shares a MenuItemDetail and its children across all the checks provided and removes the detail from the source 
        /// check.
        /// Currency is applied for total values distributed.
        /// Numerator, denominator needs not be set before calling this.
        /// </summary>
        /// <param name="checks"></param>
        /// <param name="sourceCheck"></param>
        /// <param name="miDtl"></param>
        /// <returns></returns>
        public static CommandResult ShareDetailAcrossChecks(List<GuestCheck> checks, GuestCheck sourceCheck,
                                                            DbMenuItemDetail miDtl, int currencyScaleFactor)
        {
            // Only the check list and the detail are validated here; sourceCheck is used without a
            // null check.
            if ((checks == null) || (checks.Count == 0) || miDtl == null)
                throw new ArgumentException("Checks");

            int newNumerator;
            int newDenominator;
            List<decimal> splitParentTotals;
            List<decimal> splitSurchargeTotals;
            List<int> guestCount;
            List<decimal> origInclusiveTax;
            List<decimal> origVat;
            List<decimal> origVatExt;
            SortedList<int, DataToShare> childrenTotals;

            // Every per-check amount is worked out before anything is changed, and each returned
            // list is indexed in the same order as checks.
            SetUpShareParameters(miDtl, checks.Count, out newNumerator, out newDenominator,
                                 out splitParentTotals, out splitSurchargeTotals, out guestCount,
                                 out origInclusiveTax, out origVat, out origVatExt, out childrenTotals,
                                 currencyScaleFactor, sourceCheck);

            // The limit is checked before the removal, so a refused share leaves the source check
            // as it was.
            if (newDenominator > MAX_SHARE_DENOMINATOR)
            {
                return new CommandResult(EErrorIds.SplitExceedMaxDenominator);
            }
            
            // The detail leaves the source check before the copies are made; if the source check
            // is also in checks, it gets back a copy holding only its own share.
            sourceCheck.Detail.RemoveItemForSplitCheck(miDtl);

            for (int i = 0; i < checks.Count; i++)
            {
                GuestCheck check = checks[i];
                CopyItemParameters cip = new CopyItemParameters
                {
                    KeepDetailLink = true,
                    KeepRoundInformation = true, //Maintain PrevRnd from menu item.
                    KeepHoldAndFireState = true,
                    keepOriginalInclusiveTaxes = true
                };
                DbMenuItemDetail dupDtl = check.Detail.AddCopyOfParentItem(miDtl, check, cip);

                // Each copy takes the i-th piece of every split amount, while all copies carry the
                // same fraction, newNumerator/newDenominator.
                dupDtl.Total = splitParentTotals[i];
                dupDtl.OriginalInclusiveTax = origInclusiveTax[i];
                dupDtl.OriginalVat = origVat[i];
                dupDtl.OriginalVatExt = origVatExt[i];
                dupDtl.Surcharge = splitSurchargeTotals[i];
                dupDtl.Numerator = newNumerator;
                dupDtl.Denominator = newDenominator;
                dupDtl.Shared = true;
                dupDtl.PrevRnd = miDtl.PrevRnd; //Maintain Last PrevRnd from menu item.
                dupDtl.LastRnd = miDtl.LastRnd; //Maintain LastRnd from menu item.

                // When the original was not already shared, only the first copy keeps its sales
                // count and the rest get zero. For example, a whole item shared across 3 checks is
                // counted once in total, not three times.
                bool isparentItemShared = (false == miDtl.Shared) && (i != 0);
                if (isparentItemShared) dupDtl.SalesCount = 0 ; 
                // If the new fraction is a whole number, the copy goes back to being an unshared
                // item with that sales count.
                ResetSharedFlag(dupDtl);

                List<DbDiscountDetail> subtotalDtls = new List<DbDiscountDetail>();
                // Manual subtotal discounts attached to the item are copied to each target other
                // than the source check, and each copied discount is normalised with
                // ResetSharedFlag as well.
                if ((sourceCheck != check) && sourceCheck.Detail.HasManualSubtotalDiscount(miDtl))
                {
                    subtotalDtls = check.AddSubtotalDetailItem(sourceCheck, miDtl, cip);
                }

                subtotalDtls.ForEach(item => ResetSharedFlag(item));

                // Children are matched to childrenTotals by their position in the flattened list,
                // so the copy's flattened order must match the order of the original's children
                // used in SetUpShareParameters.
                int index = 0;
                foreach (var child in dupDtl.GetFlattenedListOfComboSidesCondimentsAndFees())
                {
                    if (isparentItemShared) child.SalesCount = 0;
                    int j = index++;
                    child.Total = childrenTotals[j].Total[i];
                    child.OriginalInclusiveTax = childrenTotals[j].OrigInclTax[i];
                    child.OriginalVat = childrenTotals[j].OrigVat[i];
                    child.OriginalVatExt = childrenTotals[j].OrigVatEx[i];
                    // Only menu item children get a surcharge, because SurchargeTax is filled only
                    // for them and stays unset for service charge children.
                    if (child is DbMenuItemDetail)
                        ((DbMenuItemDetail)child).Surcharge = childrenTotals[j].SurchargeTax[i];

                    int newChildNumerator;
                    int newChildDenominator;
                    // Each child's fraction is worked out from its own numerator and denominator,
                    // not taken from the parent's new fraction.
                    CalculateNumeratorAndDenominator(child, checks.Count, out newChildNumerator, out newChildDenominator);
                    child.Numerator = newChildNumerator;
                    child.Denominator = newChildDenominator;

                    #region Find out the prevRnd of the original to put on the duplicate.
                    // Takes PrevRnd from the first original child of the same type whose
                    // MenuItemDefID or SvcChgDtlID matches; if none matches, the child keeps the
                    // PrevRnd it got when it was copied.
                    foreach (var origItem in miDtl.GetFlattenedListOfComboSidesCondimentsAndFees())
                    {
                        if (origItem is DbMenuItemDetail && child is DbMenuItemDetail)
                        {
                            if (((DbMenuItemDetail)origItem).MenuItemDefID == ((DbMenuItemDetail)child).MenuItemDefID)
                            {
                                child.PrevRnd = origItem.PrevRnd;
                                break;
                            }
                        }
                        else if (origItem is DbServiceChargeDetail && child is DbServiceChargeDetail)
                        {
                            if (((DbServiceChargeDetail)origItem).SvcChgDtlID == ((DbServiceChargeDetail)child).SvcChgDtlID)
                            {
                                child.PrevRnd = origItem.PrevRnd;
                                break;
                            }
                        }
                    }

                    #endregion
                    
                    // The child is first marked shared and then reset, so it ends up unshared only
                    // when its fraction comes to a whole number.
                    child.Shared = true;
                    ResetSharedFlag(child);

                    
                }
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Fixes the parent detail link on all the children of a MenuItemDetail.
        /// </summary>
        /// <param name="item"></param>
        public static void FixParentLink(CheckDetailItem item)
        {
            if (item is DbMenuItemDetail)
            {
                foreach (DbMenuItemDetail con in ((DbMenuItemDetail)item).Condiments)
                    con.ParentDetailLink = item.DetailLink;
                foreach (DbMenuItemDetail cs in ((DbMenuItemDetail)item).ComboSides)
                {
                    CheckDetailItem csItem = cs;
                    csItem.ParentDetailLink = item.DetailLink;
                    FixParentLink(csItem);
                }
            }
            foreach (DbReferenceDetail r in item.ReferenceEntries)
                r.ParentDetailLink = item.DetailLink;
            foreach (DbExtensibilityDataDetail e in item.ExtensibilityData)
                e.ParentDetailLink = item.DetailLink;
        }
        private static void ResetSharedFlag(CheckDetailItem item)
        {
            // Acts only when the fraction is a nonzero whole number. For example, 3/3 becomes
            // SalesCount 1, unshared, 1/1, while 2/4 and anything with a zero part is left as it
            // is.
            if (item.Denominator != 0 && item.Numerator != 0 && item.Numerator % item.Denominator == 0)
            {
                item.SalesCount = item.Numerator / item.Denominator;
                item.Shared = false;
                item.Denominator = 1;
                item.Numerator = item.SalesCount;
            }
        }

        /// <summary>
        /// Shares a ServiceChargeDetail of a ParentItem across all the checks provided and removes
        /// the detail from the source check.
        /// Currency is applied for total values distributed.
        /// Numerator, denominator needs not be set before calling this.
        /// </summary>
        /// <param name="checks"></param>
        /// <param name="sourceCheck"></param>
        /// <param name="svcDtl"></param>
        /// <returns></returns>
        public static CommandResult ShareDetailAcrossChecks(List<GuestCheck> checks, GuestCheck sourceCheck,
                                                            DbServiceChargeDetail svcDtl, int currencyScaleFactor)
        {
            // Follows the same steps as the menu item overload, but has no children, surcharges or
            // subtotal discounts to handle.
            if ((checks == null) || (checks.Count == 0) || svcDtl == null)
                throw new ArgumentException("Checks");

            int newNumerator;
            int newDenominator;
            List<decimal> splitParentTotals;
            List<decimal> splitSurchargeTotals;
            List<int> guestCount;
            List<decimal> origInclusiveTax;
            List<decimal> origVat;
            List<decimal> origVatExt;
            SortedList<int, DataToShare> childrenTotals;

            SetUpShareParameters(svcDtl, checks.Count, out newNumerator, out newDenominator,
                                 out splitParentTotals, out splitSurchargeTotals, out guestCount,
                                 out origInclusiveTax, out origVat, out origVatExt, out childrenTotals,
                                 currencyScaleFactor, sourceCheck);

            if (newDenominator > MAX_SHARE_DENOMINATOR)
            {
                return new CommandResult(EErrorIds.SplitExceedMaxDenominator);
            }

            sourceCheck.Detail.RemoveItemForSplitCheck(svcDtl);

            // A single set of copy options is used for every target, and unlike the menu item copy
            // it also keeps the posting time.
            CopyItemParameters cip = new CopyItemParameters
            {
                KeepDetailLink = true,
                KeepRoundInformation = true,
                KeepHoldAndFireState = true,
                KeepPostingTime = true,
                keepOriginalInclusiveTaxes = true
            };
            
            for (int i = 0; i < checks.Count; i++)
            {        
                DbServiceChargeDetail dupDtl = checks[i].Detail.AddCopyOfParentItem(svcDtl, checks[i], cip);

                dupDtl.Total = splitParentTotals[i];
                dupDtl.OriginalInclusiveTax = origInclusiveTax[i];
                dupDtl.OriginalVat = origVat[i];
                dupDtl.OriginalVatExt = origVatExt[i];
                dupDtl.Numerator = newNumerator;
                dupDtl.Denominator = newDenominator;
                dupDtl.Shared = true;
                // The seat is copied from the original so that each share stays on the same seat.
                dupDtl.Seat = svcDtl.Seat;
                dupDtl.PrevRnd = svcDtl.PrevRnd; //Maintain Last PrevRnd from service charge.
                dupDtl.LastRnd = svcDtl.LastRnd; //Maintain LastRnd from service charge.

                // As with menu items, when the original was not already shared, only the first
                // copy keeps its sales count.
                bool isparentItemShared = (false == svcDtl.Shared) && (i != 0);
                if (isparentItemShared) dupDtl.SalesCount = 0;
                ResetSharedFlag(dupDtl);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Splits an amount equally into count number of amounts and applies currency on each
        /// returned value.
        /// </summary>
        /// <param name="total"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static List<decimal> SplitTotals(decimal total, int count, int currencyScaleFactor)
        {
            List<decimal> totals = new List<decimal>();

            // The pieces come from ConvertUtils.Divide at the given currency scale and are put
            // into a list so callers can index them by check position.
            foreach(decimal t in ConvertUtils.Divide(total, count, currencyScaleFactor))
            {
                totals.Add(t);
            }

            return totals;
        }

        /// <summary>
        /// Splits a guest count equally into count number of guest counts.
        /// </summary>
        /// <param name="totalCovers"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static List<int> SplitGuestCount(int totalCovers, int count)
        {
            List<int> covers = new List<int>();

            // Uses the integer overload of ConvertUtils.Divide, so each piece is a whole guest
            // count.
            foreach (int c in ConvertUtils.Divide(totalCovers, count))
            {
                covers.Add(c);
            }

            return covers;
        }

        /// <summary>
        /// Adds the totals and the fractions of the source detail into the destination detail.
        /// </summary>
        /// <param name="destination"></param>
        /// <param name="source"></param>
        public static void CombineParentAndChildren(CheckDetailItem source, CheckDetailItem destination,
                                                    GuestCheck destinationCheck)
        {
            // The parent is combined first; CombineDetail may clear its Shared flag, which the
            // children then copy.
            CombineDetail(destination, source);

            if (source is DbMenuItemDetail)
            {
                // Destination and source children are paired by their position in the flattened
                // lists, so both items must have their children in the same order.
                var itemPairs = GenericContainerUtils.Zip(destination.GetFlattenedListOfComboSidesCondimentsAndFees(), source.GetFlattenedListOfComboSidesCondimentsAndFees());               
                foreach (var itemPair in itemPairs)
                {
                    CombineDetail(itemPair.Key, itemPair.Value);
                    // After each child is combined, it takes on the parent's final shared state.
                    itemPair.Key.Shared = destination.Shared;

                }
            }
        }

        private static void CombineDetail(CheckDetailItem destination, CheckDetailItem source)
        {
            // Details of different runtime types are never merged, and the destination is left
            // unchanged.
            if (destination.GetType() != source.GetType())
            {
                return;
            }

            Fraction destinationPortion = new Fraction(destination.Numerator, destination.Denominator);
            Fraction sourcePortion = new Fraction(source.Numerator, source.Denominator);

            destinationPortion += sourcePortion;
            destination.Total = destination.Total + source.Total;

            if (destination.Shared && source.Shared)
            {
                // When both parts are shared, the larger sales count is kept instead of the sum.
                // For example, counts of 1 and 0 left on shares of one item combine to 1.
                destination.SalesCount = Math.Max(destination.SalesCount, source.SalesCount);
            }
            else
            {
                destination.SalesCount = destination.SalesCount + source.SalesCount;
            }

            destination.Numerator = destinationPortion.Numerator;
            destination.Denominator = destinationPortion.Denominator;
            // The detail becomes unshared once its combined portion equals its sales count. For
            // example, 1/3 plus 2/3 gives 1, and with a sales count of 1 the flag is cleared.
            if ((Fraction)(destination.SalesCount) == destinationPortion)
            {
                destination.Shared = false;
            }

            // The original tax amounts are always added, whether or not the detail stays shared.
            destination.OriginalInclusiveTax = destination.OriginalInclusiveTax + source.OriginalInclusiveTax;
            destination.OriginalVat = destination.OriginalVat + source.OriginalVat;
            destination.OriginalVatExt = destination.OriginalVatExt + source.OriginalVatExt;
        }

        #region Private Helper Methods
        private static void SetUpShareParameters(CheckDetailItem miDtl, int splitCount,
                                                 out int numerator, out int denominator,
                                                 out List<decimal> splitParentTotals,
                                                 out List<decimal> surchargeTotals,
                                                 out List<int> guestCount,
                                                 out List<decimal> origInclusiveTax,
                                                 out List<decimal> origVat,
                                                 out List<decimal> origVatExt,
                                                 out SortedList<int, DataToShare> childTotals,
                                                 int currencyScaleFactor,
                                                 GuestCheck  sourceCheck)
        {
            // Splits the parent total into splitCount currency amounts, one for each target check
            // in order.
            splitParentTotals = SplitTotals(miDtl.Total, splitCount, currencyScaleFactor);
            guestCount = SplitGuestCount(0, splitCount);

            childTotals = new SortedList<int, DataToShare>();

            // The original tax amounts are split only for menu items and service charges; any
            // other detail type gets empty lists.
            if (miDtl is DbMenuItemDetail || miDtl is DbServiceChargeDetail)
            {
                origInclusiveTax = SplitTotals(miDtl.OriginalInclusiveTax, splitCount, currencyScaleFactor);
                origVat = SplitTotals(miDtl.OriginalVat, splitCount, currencyScaleFactor);
                origVatExt = SplitTotals(miDtl.OriginalVatExt, splitCount, currencyScaleFactor);
            }
            else
            {
                origInclusiveTax = new List<decimal>();
                origVat = new List<decimal>();
                origVatExt = new List<decimal>();
            }

            CalculateNumeratorAndDenominator(miDtl, splitCount, out numerator, out denominator);

            // Surcharges and per-child data are built only for menu items; for a service charge,
            // childTotals stays empty and surchargeTotals is an empty list.
            if (miDtl is DbMenuItemDetail)
            {
                DbMenuItemDetail menuItemDtl = miDtl as DbMenuItemDetail;
                surchargeTotals = SplitTotals(menuItemDtl.Surcharge, splitCount, currencyScaleFactor);

                int i = 0;
                foreach (var itemDtl in miDtl.GetFlattenedListOfComboSidesCondimentsAndFees())
                {
                    DataToShare dataToShare = new DataToShare();
                    dataToShare.OrigInclTax = SplitTotals(itemDtl.OriginalInclusiveTax, splitCount, currencyScaleFactor);
                    dataToShare.OrigVat = SplitTotals(itemDtl.OriginalVat, splitCount, currencyScaleFactor);
                    dataToShare.OrigVatEx = SplitTotals(itemDtl.OriginalVatExt, splitCount, currencyScaleFactor);
                   
                    //For Regular item it is Total and for SVC items it is Amount.
                    dataToShare.Total = ConvertUtils.Divide(itemDtl.Total, splitCount, currencyScaleFactor).ToList();

                    if (itemDtl is DbMenuItemDetail)
                    {
                        // Set the list only for item items for svc items Surchege is not there.
                        dataToShare.SurchargeTax = SplitTotals(((DbMenuItemDetail)itemDtl).Surcharge, splitCount, currencyScaleFactor);
                    }
                    // Child data is keyed 0, 1, 2 and so on in flattened order, and that position
                    // is the key ShareDetailAcrossChecks uses to read it.
                    childTotals.Add(i, dataToShare);
                    i++;
                }
            }
            else
                surchargeTotals = new List<decimal>();
        }

        private static void CalculateNumeratorAndDenominator(CheckDetailItem miDtl, int splitCount, out int numerator,
                                                               out int denominator)
        {
            // The default result keeps the numerator and multiplies the denominator by splitCount.
            numerator = miDtl.Numerator;
            denominator = miDtl.Denominator * splitCount;

            if (miDtl.Shared)
            {
            // A detail that is already shared has its fraction divided by splitCount. For example,
            // 1/2 shared across 3 checks becomes 1/6.
            Fraction newFraction = new Fraction(miDtl.Numerator, miDtl.Denominator) / splitCount;
                numerator = newFraction.Numerator;
                denominator = newFraction.Denominator;
            }
            else
            {
                // For an unshared detail, the fraction is rebuilt through Fraction only when both
                // parts are larger than 1 in magnitude. For example, 2/1 split 2 ways gives 2/2
                // and is passed through Fraction, while 1/1 split 3 ways stays 1/3.
                if (Math.Abs(numerator) > 1 && Math.Abs(denominator) > 1)
                {
                    Fraction fraction = new Fraction(numerator, denominator);
                    numerator = fraction.Numerator;
                    denominator = fraction.Denominator;
                }
            }
        }
        #endregion
    }
}
