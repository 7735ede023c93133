using System;
using System.Collections.Generic;
using System.Linq;

using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.Operations
{
    internal class MenuItemFeesHelper
    {
        private OpsProcessor OP;

        public MenuItemFeesHelper(OpsProcessor op)
        {
            OP = op;
        }

        /// <summary>
        /// Adds one fee detail per service charge in the item's group. Fees already on the item are
        /// cleared first, so calling this again for the same item replaces its fees instead of
        /// stacking them.
        /// </summary>
        internal void AddMenuItemFees(DbMenuItemDetail miDetail)
        {
            if (miDetail == null)
            {
                return;// the checkitem passed in is not a menuitem detail
            }
            if (miDetail.ServiceChargeGrpNum == 0)
            {
                return;// this menu item does not have a service charge group
            }
            if (miDetail.IsNegativePriced)
            {
                return;// don't apply fees to negative priced menu items
            }

            // get the service charge group
            DbServiceChareGroup svcChgGroup = OP.DataStore.ReadServiceChargeGroupByNum(miDetail.ServiceChargeGrpNum);
            if (svcChgGroup == null)
            {
                return; // could not find the service charge group
            }

            // go through all the fees in the group adding them to the menuitem at the right sequence order
            // create a list of service charge object numbers and sort it in service charge sequence order
            List<int> svcChgObjNums = new List<int>();
            foreach (DbServiceChargeGroupDetail svcGrpDtl in svcChgGroup.Detail)
            {
                svcChgObjNums.Add(svcGrpDtl.ServiceChargeObjNum);
            }
            // An empty group returns before existing fees are removed, so the item keeps whatever
            // fees it already had.
            if (svcChgObjNums.Count == 0)
            {
                return; // no fees in the group
            }
            // Fees are added in ascending object number order. This is the sequence order they
            // take on the item.
            svcChgObjNums.Sort();

            // remove the current fees from the menu item
            RemoveExistingFees(miDetail);

            // add each fee in the list
            for (int i = 0; i < svcChgObjNums.Count; i++)
            { 
                DbServiceCharge svcChgDef = OP.DataStore.ReadServiceChargeByNum(svcChgObjNums[i]);
                if (svcChgDef == null)
                { 
                    continue; // the fee service charge object is invalid, ignore it
                }
                if (!CheckServiceChargeMenuLevels(svcChgDef))
                {
                    continue; // the fee service charge cannot be applied to the current sub-level or main-level
                }            
                ServiceChargeInfo svcChgInfo = new ServiceChargeInfo();
                svcChgInfo.Initialize(svcChgDef, OP.DataStore);
                // The fee count follows the item's sales count, so both fee types scale with
                // quantity.
                svcChgInfo.Count = miDetail.SalesCount;

                if (svcChgDef.Amt)
                {
                    // Example: a fixed fee of 0.50 on a count of 3 gives 1.50. This value is not
                    // rounded.
                    svcChgInfo.Total = svcChgDef.Amount * (decimal)svcChgInfo.Count; // fee is fixed amount per item, so multiple it by the quantity sold
                }
                else // the fee is a percentage of the item's price
                {
                    // Percentage fees are skipped on a zero total, so a free item gets no
                    // percentage fee. A fixed fee on the same item is still added.
                    if (miDetail.Total == Decimal.Zero)
                    {
                        continue; // cannot calc percentage fee off total of 0, skip the fee
                    }

                    svcChgInfo.Percent = svcChgDef.Percentage;
                    // Percentage is used as a multiplier here. Example: a total of 12.00 with a
                    // percentage of 0.15 gives 1.80, then it is rounded to the base currency
                    // decimal places.
                    svcChgInfo.Total = miDetail.Total * svcChgInfo.Percent;
                    svcChgInfo.Total = CurrencyUtil.RoundCurrency(svcChgInfo.Total, OP.CheckSession.BaseCurrencyDp);
                }
                // add the fee to the item
                AddFeeToCheck(miDetail, svcChgInfo);

            }

            // Notifies the top-level parent once, after all fees are added, so a combo item's
            // change reaches the root of its tree.
            OP.CheckSession.SortedDetail.ParentChanged(miDetail.GetTopLevelParent());
        }

        /// <summary>
        /// Clears both the item's own fee list and the sorted check view. Clearing only one would
        /// leave the two out of step.
        /// </summary>
        private void RemoveExistingFees(DbMenuItemDetail miDetail)
        {
                miDetail.Fees.Clear();
                OP.CheckSession.SortedDetail.RemoveFees(miDetail);
        }

        /// <summary>
        /// The service charge applies only when its level masks accept the session's active level.
        /// </summary>
        private bool CheckServiceChargeMenuLevels(DbServiceCharge svcDef)
        {
            if (!svcDef.MainLevels.CheckBit(OP.CheckSession.ActiveMainLevel))
            {
                return false;
            }
            if (!svcDef.SubLevels.CheckBit(OP.CheckSession.ActiveSubLevel))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Tax mask is applied before the fee is placed on the guest check and in the sorted view,
        /// so both see the taxed fee.
        /// </summary>
        private DbServiceChargeDetail AddFeeToCheck(DbMenuItemDetail parentMiDetail, ServiceChargeInfo svcChgInfo)
        {
            DbServiceChargeDetail feeDetail = new DbServiceChargeDetail(svcChgInfo);
            OP.CheckSession.CurrentServingPeriod.ApplyTaxMask(feeDetail);
            OP.CheckSession.GuestCheck.AddNewFee(parentMiDetail, feeDetail);
            OP.CheckSession.SortedDetail.AddFee(parentMiDetail, feeDetail, OP.CheckSession.BaseCurrencyDp);
            return feeDetail;
        }

        private void SetServiceChargeGroup(DbMenuItemDetail miDetail)
        {
            // if the menu item detail is null or the menu item already has a service charge group, leave
            if (miDetail == null)
            {
                return;
            }
            // An existing non-zero group number is kept. Only a zero group is looked up again.
            if (miDetail.ServiceChargeGrpNum == 0)
            {
                // Get the menu item's service charge group
                miDetail.ServiceChargeGrpNum = MenuItemFeesHelper.GetServiceChargeGroup(
                    miDetail.GetDbMenuItemClass(OP.DataStore, (int)OP.CurrentWsRvcId),
                    OP.DataStore.ReadMenuItemPriceByID((int)OP.CurrentWsRvcId, miDetail.MenuItemPriceID));
            }
        }

        /// <summary>
        /// The price record's group overrides the class group whenever it is non-zero. Result is 0
        /// when neither gives a group, and AddMenuItemFees then adds nothing.
        /// </summary>
        internal static int GetServiceChargeGroup(DbMenuItemClass miClass, DbMenuItemPrice miPrice)
        {
            int svcChgGrpObjNum = 0;
            if (miClass != null)
            {
                svcChgGrpObjNum = miClass.ServiceChargeGroupObjNum;
            }

            // If the menu item has a level price, use it's service charge group instead
            if (miPrice != null && miPrice.ServiceChargeGroupObjNum != 0)
            {
                svcChgGrpObjNum = miPrice.ServiceChargeGroupObjNum;
            }
            return svcChgGrpObjNum;
        }

        internal static void AddMenuItemFeesToParentAndChildren(OpsProcessor OP, DbMenuItemDetail parentDtl)
        {
        if (parentDtl == null)
            return;

        // look up the appropriate service charge group for the menuitems based on the Class and Price and add fees to the flattened combometal
        // collection including the parent menu item
        MenuItemFeesHelper miFeesHelper = new MenuItemFeesHelper(OP);
        // Visits the parent and every combo component, so each one gets its own group and fees.
        foreach (DbMenuItemDetail mid in parentDtl.GetFlattenedComboMealMenuItemsIncludingParent()) 
            {
                miFeesHelper.SetServiceChargeGroup(mid);
                miFeesHelper.AddMenuItemFees(mid);
            }
        }
    }
}
