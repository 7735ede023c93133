/*
 * Breaks a combo meal item back into separate items on the current check. Run moves the meal to
 * the current round if needed, prices each non-placeholder side at its own menu price, and inserts
 * that side as a top-level item. It then restores the meal's special count, removes the meal,
 * sorts the detail, and flags automatic discounts and totals for recalculation. Meals with manual
 * discounts are left combined.
 */
namespace Elmetor.Ops
{
    using Elmetor.PosCore.DataStore.DbRecords;
    using Elmetor.Ops.Posting;
    using Elmetor.Ops.State;
    using System.Collections.Generic;

    internal class UncomboHelper
    {
        OpsProcessor mOP;

        internal UncomboHelper(OpsProcessor OP)
        {
            this.mOP = OP;
        }

        internal static void UncomboMealAndClearSelections(OpsProcessor OP, DbMenuItemDetail mi)
        {
            UncomboMeal(OP, mi);
            OP.CheckSession.SetFlagsToSortDetailAndCalcTotals();
            OP.CheckSession.ClearDetailSelections();
        }

        internal static void UncomboMeal(OpsProcessor OP, DbMenuItemDetail mi)
        {
            // A manually discounted meal stays combined here, yet UncomboMealAndClearSelections
            // still sets its flags and clears selections afterwards.
            if (mi.AnyManualDiscounts()) return;

            UncomboHelper helper = new UncomboHelper(OP);
            helper.Run(mi);
        }

        private void Run(DbMenuItemDetail mi)
        {
            CheckSession cs = mOP.CheckSession;
            // This is read before the move below, because mi may be replaced by the returned item.
            bool condimentsFree = mi.CondimentsFree;
            mi = cs.MoveToCurrentRoundIfNecessary(mi, mOP);

            foreach (var side in mi.ComboSides)
            {
                if (!side.Placeholder)
                {
                    SetAlaCartePriceOnSideAndCondiments(side, condimentsFree);
                    side.ResetComboMealInfo(reset: true);
                    cs.GuestCheck.Detail.InsertParentItem(mi, side, postComboTransition: true);
                }
            }

            Update.RestoreMiSpecialCount(this.mOP, mi, mi.SalesCount, false);
            cs.GuestCheck.Detail.RemoveParentItem(mi, postComboTransition: true);

            cs.SortCheckDetail();
            cs.AddAutomaticDiscounts = true;
            cs.DoCalculateTotals = true;
        }

        private void SetAlaCartePriceOnSideAndCondiments(DbMenuItemDetail mi, bool condimentsFree)
        {
            SetPrice(mi);

            if (condimentsFree)
            {
                List<DbMenuItemDetail> condimentsList = mi.GetCondimentsList();
                foreach (var c in condimentsList)
                {
                    SetPrice(c);
                }
            }
        }

        private void SetPrice(DbMenuItemDetail mi)
        {
            var mip = mOP.DataStore.ReadMenuItemPriceByID((int)mOP.CurrentWsRvcId, mi.MenuItemPriceID);
            // The price is multiplied by the sales count, so a price of 2.50 with a count of 2
            // gives 5.00. When no price record is found, the total is zero.
            mi.Total = (mip != null) ? mip.Price * (decimal)mi.SalesCount : decimal.Zero;
        }
    }
}
