/*
 * Wraps one menu item detail record for discount calculation, keeping its condiments as child
 * entries of the same type. It tracks how much of the item, and separately of its condiments, can
 * still be discounted.
 */
using System;
using System.Collections.Generic;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops;

namespace Elmetor.Ops.CommandHandlers
{
    public class DiscountMenuItem
    {
        public DbMenuItemDetail DetailPtr;
        public List<DiscountMenuItem> Condiments = new List<DiscountMenuItem>();
        public bool IgnoreParent = false;

        /*internal properties*/
        internal decimal RemainingInclTax;
        internal decimal DiscountableAmount;
        internal decimal CondimentDiscountableAmount;
        internal bool DiscountForgivesInclusiveTax;

        internal decimal DiscountableAmountIncludingCondiments
        {
            get
            {
                return this.DiscountableAmount + this.CondimentDiscountableAmount;
            }
        }


        public bool AmountGreaterThanZero
        {
            get
            {
                // True only when a discountable amount exists and its sign matches the detail
                // total. A voided item with total -5 and discountable -2 counts; total 5 with
                // discountable -2 does not.
                return  DiscountableAmount != 0M
                        && Math.Sign(this.DetailPtr.Total) == Math.Sign(this.DiscountableAmount);
            }
        }

        public DiscountMenuItem(DbMenuItemDetail dtl)
        {
            this.DetailPtr = dtl;
        }

        public DiscountMenuItem()
        {

        }


    }

}
