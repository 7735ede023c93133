/*
 * Answers tax questions for one guest check from its map of sales itemizer index to tax rate index
 * to tax amount. Every method reads the check's current map at call time, so results follow
 * whatever the check holds when called.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using System.Collections.Generic;

namespace Elmetor.PosCore.Extensibility.Ops
{
    public class OpsCheckTaxDataBySalesItemizer : CheckTaxDataBySalesItemizer
    {
        //Begin Private Members
        GuestCheck mGuestCheck;

        public override decimal GetTax(int salesItemizerIndex, int taxIndex)
        {
            decimal returnValue = default(decimal);
            GuestCheck.TaxByRateMap rateMap;
            // A missing itemizer gives 0; a missing tax index gives whatever TryGetValue writes to
            // the out value.
            if (this.mGuestCheck.SalesItemizerByTaxRateMap.TryGetValue(salesItemizerIndex, out rateMap))
            {
                rateMap.TryGetValue(taxIndex, out returnValue);
            }

            return returnValue;
        }


        public override int[] GetActiveSalesItemizers()
        {
            SortedList<int, GuestCheck.TaxByRateMap> sm = this.mGuestCheck.SalesItemizerByTaxRateMap;

            // The array is sized to the map's count and filled in key order, which a SortedList
            // keeps ascending, so keys 3 and 1 come back as [1, 3].
            int[] ListActiveItemizerTax = new int[sm.Count];

            int actualCount = 0;
            foreach (int salesItemizerIndex in sm.Keys)
            {
                ListActiveItemizerTax[actualCount++] = salesItemizerIndex;
            }
            return ListActiveItemizerTax;
        }


        public override int[] GetAppliedTaxRateIndices()
        {
            // Builds a new array of the applied rate indices on each call.
            return this.mGuestCheck.AppliedSalesItemizerTaxRates.ToArray();
        }


        /// <summary>
        /// This is a quick computation each time it's called, there is no storage of extra totals
        /// </summary>
        public override decimal GetTotalTaxBySalesItemizer(int salesItemizerIndex)
        {
            decimal returnValue = default(decimal);
            GuestCheck.TaxByRateMap rateMap;
            if (this.mGuestCheck.SalesItemizerByTaxRateMap.TryGetValue(salesItemizerIndex, out rateMap))
            {
                // Sums the tax of every rate for the itemizer, so taxes of 0.50 and 0.25 give
                // 0.75; an unknown itemizer gives 0.
                foreach (decimal tax in rateMap.Values)
                {
                    returnValue += tax;
                }
            }

            return returnValue;
        }


        #region Constructors

        /// <summary>
        /// Create a new instance of the OpsCheckTaxDataBySalesItemizer class.
        /// </summary>
        /// <param name="guestCheck">Reference to the GuestCheck.</param>
        internal OpsCheckTaxDataBySalesItemizer(GuestCheck guestCheck)
        {
            mGuestCheck = guestCheck;
        }

        #endregion
    }
}
