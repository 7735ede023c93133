/*
 * Decides, per check, whether menu items in a group are taxed with an override tax class once
 * their combined count reaches the group's threshold. BakeryTax's constructor scans the flattened
 * check items and records a MenuItemThresholdInfo for each non-voided, nonzero-total menu item
 * that belongs to a group. ApplyBakeryTax then walks the same items and totals sales count times
 * quantity per group, minus lines whose top condiment is excluded. It sets each item's TaxEnabled
 * to the override class, a condiment's parent tax class, or a copy of its original rates.
 * Condiment data comes from the shared ParentCondimentTax.
 */
using System.Linq;

namespace Elmetor.Ops.TaxOverrides
{
    public static class DictionaryExtension
    {
        /// <summary>
        /// Returns the stored value when the key exists and default(TValue) otherwise, because
        /// TryGetValue sets the out value to default on a miss; callers below treat a null list or
        /// a 0 link as absent.
        /// </summary>
        public static TValue GetValueOrDefault<TKey, TValue>(this System.Collections.Generic.IDictionary<TKey, TValue> dictionary, TKey key)
        {
            TValue value;
            if (!dictionary.TryGetValue(key, out value))
            {
                return value;
            }
            return value;
        }
    }

    /// <summary>
    /// MitInfoList must be filled before ApplyBakeryTax can change anything; the constructor does
    /// this from the list it is given.
    /// </summary>
    internal class BakeryTax
    {
        private System.Collections.Generic.List<Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem> flattenedCDI;
        private OpsProcessor oP;
        private ParentCondimentTax pCT;

        public System.Collections.Generic.List<MenuItemThresholdInfo> MitInfoList { get; set; } = new System.Collections.Generic.List<MenuItemThresholdInfo>();

        public BakeryTax(System.Collections.Generic.List<Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem> flattenedCDI, OpsProcessor m_OpsProcessor, ParentCondimentTax pct)
        {
            this.flattenedCDI = flattenedCDI;
            this.oP = m_OpsProcessor;
            this.pCT = pct;
            // Runs once here, so items added to the list afterwards are not in the threshold data.
            PopulateMIThresholds();
        }

        private void PopulateMIThresholds()
        {
            try
            {
                // With no items or no groups MitInfoList stays empty, which makes ApplyBakeryTax a
                // no-op.
                if (this.flattenedCDI != null && this.oP.MIGroupDetailList != null && this.oP.MIGroupDetailList.Count > 0)
                {
                    // MI with sales price zero should not be included in bakery tax calculation
                    foreach (var citem in this.flattenedCDI.FindAll(x => x is Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail && x.Total != 0))
                    {
                        // VoidLink 0 keeps voided lines out of the group counts.
                        if (citem is Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail && citem.VoidLink == 0)
                        {
                            // An item matched by several groups is recorded only for the first
                            // group in list order, because of the break.
                            foreach (var migp in this.oP.MIGroupDetailList)
                            {
                                if (migp.Contains(citem as Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail))
                                {
                                    // The group's TaxClassObjNum becomes OverrideTaxClass, later
                                    // matched against ObjectNumber in OverrideTaxClassList.
                                    MenuItemThresholdInfo mit = new MenuItemThresholdInfo(citem.ItemObjectNumber, migp.Threshold, migp.ObjectNumber, migp.TaxClassObjNum, citem.DecimalSalesCount, citem.Quantity, citem.DetailLink, citem.ParentDetailLink);
                                    this.MitInfoList.Add(mit);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // The exception is swallowed, so MitInfoList may hold only the entries added
                // before the failure.
                OpsLogger.LogAlwaysError("Error occured while finding thresholds info for bakery tax: " + e.Message + "\n" + e.StackTrace);
            }
        }

        public void ApplyBakeryTax()
        {
            try
            {
                if (this.flattenedCDI != null && this.oP.MIGroupDetailList != null && this.oP.MIGroupDetailList.Count > 0 && this.MitInfoList.Count > 0)
                {
                    foreach (var dtl in this.flattenedCDI)
                    {
                        if (dtl is Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail && dtl.VoidLink == 0)
                        {
                            // A line counts as a parent when its detail link is a key of PCTList.
                            bool isParent = this.pCT.PCTList.ContainsKey(dtl.DetailLink);
                            var dbtl = dtl as Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail;

                            // Matched by menu item object number, not detail link, so two lines of
                            // the same item both resolve to the first recorded entry; items with
                            // no entry keep their tax untouched.
                            MenuItemThresholdInfo mit = this.MitInfoList.Find(x => x.MIObjectNumber == dtl.ItemObjectNumber);
                            decimal mulitplier = 0;
                            if (mit != null)
                            {
                                // We should not count condiment under bakery tax count if ExcludeFromBakeryCount is TRUE
                                foreach (MenuItemThresholdInfo mitp in this.MitInfoList.FindAll(x => x.MIGroupObjectNumber == mit.MIGroupObjectNumber))
                                {
                                    // For each member of the group, when the maximum-tax condiment
                                    // on that line is marked ExcludeFromBakeryCount, the member's
                                    // whole sales count times quantity is added to the amount
                                    // taken off the group total.
                                    if (this.pCT.CondimentsInMI.Count > 0 && this.pCT.MaximumCondimentDetailLink.Count > 0)
                                    {
                                        var condimentOptions = this.pCT.CondimentsInMI.GetValueOrDefault(mitp.CheckDetailLink);
                                        var maxTaxOfCondimentThreshold = this.pCT.MaximumCondimentDetailLink.GetValueOrDefault(mitp.CheckDetailLink);
                                        if (condimentOptions != null && maxTaxOfCondimentThreshold != 0 && condimentOptions.Exists(c => c.CheckDetailLink == maxTaxOfCondimentThreshold && c.ExcludeFromBakeryCount))
                                        {
                                            mulitplier += mitp.DecimalSalesCount * mitp.Quantity;
                                        }
                                    }
                                }

                                // Refreshing menulist item with new exclude option if any.
                                System.Collections.Generic.List<CondimentOptions> condimentInMI = null;
                                // Stays 0 when no maximum-tax condiment is recorded for this line,
                                // which disables the condiment branches below.
                                long maxTaxCondimentBT = 0;
                                if (this.pCT.CondimentsInMI.Count > 0 && this.pCT.MaximumCondimentDetailLink.Count > 0)
                                {
                                    condimentInMI = this.pCT.CondimentsInMI.GetValueOrDefault(dtl.DetailLink);
                                    maxTaxCondimentBT = this.pCT.MaximumCondimentDetailLink.GetValueOrDefault(dtl.DetailLink);
                                }

                                // Example: three group lines with DecimalSalesCount 1 and Quantity
                                // 2 give 6; if one is excluded, mulitplier is 2 and the compared
                                // count is 4, so a threshold of 6 is not reached.
                                decimal bakeryTaxCount = this.MitInfoList.FindAll(x => x.MIGroupObjectNumber == mit.MIGroupObjectNumber).Select(z => z.DecimalSalesCount * z.Quantity).Sum();

                                // Bakery tax count is more than threshold as some of the items should not be counted under bakery tax so we should not tax them
                                if ((bakeryTaxCount - mulitplier) >= mit.Threshold)
                                {
                                    // Reaching the threshold is not enough by itself;
                                    // ApplyBakeryTaxCases decides whether this particular line
                                    // takes the override.
                                    if (this.ApplyBakeryTaxCases(dtl, mit, condimentInMI, maxTaxCondimentBT))
                                    {
                                        // If the group's tax class is not in OverrideTaxClassList,
                                        // the line keeps its current TaxEnabled.
                                        var overridetaxClassItem = this.oP.OverrideTaxClassList.Find(x => x.ObjectNumber == mit.OverrideTaxClass);
                                        if (overridetaxClassItem != null)
                                        {
                                            dbtl.TaxEnabled = overridetaxClassItem.Taxes;
                                        }
                                    }
                                }
                                else if (isParent || this.pCT.BTList.ContainsKey(dtl.DetailLink))
                                {
                                    // The indexer runs only after maxTaxCondimentBT proved
                                    // nonzero, meaning the key was found; the check confirms that
                                    // condiment is in this line's options.
                                    if (condimentInMI != null && maxTaxCondimentBT != 0 && condimentInMI.FirstOrDefault(x => x.CheckDetailLink == this.pCT.MaximumCondimentDetailLink[dtl.DetailLink]) != null)
                                    {
                                        // Below the threshold, a parent or BTList line takes the
                                        // parent tax class recorded on its maximum-tax condiment.
                                        var taxClassItem = this.oP.DataStore.ReadTaxClassByNum(condimentInMI.FirstOrDefault(x => x.CheckDetailLink == maxTaxCondimentBT).ParentTaxClassObjNum);
                                        if (taxClassItem != null)
                                        {
                                            dbtl.TaxEnabled = taxClassItem.Taxes;
                                        }
                                    }
                                }
                                else
                                {
                                    // Any other line below the threshold gets a new TaxRates built
                                    // from the string form of its original rates, so it goes back
                                    // to those rates.
                                    dbtl.TaxEnabled = new Elmetor.PosCore.DataStore.DbRecords.TaxRates(dbtl.OriginalTaxRates.ToString());
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Lines handled before the error keep the TaxEnabled already assigned to them.
                OpsLogger.LogAlwaysError("Error occured while applying bakery tax: " + e.Message + "\n" + e.StackTrace);
            }
        }

        /// <summary>
        /// Used only for a line whose group reached the threshold; the cases are tried in order and
        /// the first match returns true.
        /// </summary>
        private bool ApplyBakeryTaxCases(Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem dtl, MenuItemThresholdInfo mit, System.Collections.Generic.List<CondimentOptions> condimentInMI, long maxTaxCondiment)
        {
            bool isParent = this.pCT.PCTList.ContainsKey(dtl.DetailLink);

            // Bakery tax replacement for condiment apply only if it's first a condiment having attribute ExcludeFromBakeryCount == false
            if (!isParent && condimentInMI != null && maxTaxCondiment != 0 && condimentInMI.Exists(c => c.CheckDetailLink == maxTaxCondiment && c.ExcludeFromBakeryCount == false))
            {
                return true;
            }

            // Override taxclass if : 
            // Not parent MI and not having condiment in it so replace taxclass with BakeryTax OR 
            // Not parent MI and not condiment with 'ExcludeFromBakeryCount == false' in it so replace taxclass with BakeryTax
            if (!isParent && dtl.ParentDetailLink == 0 && condimentInMI != null || !isParent && condimentInMI == null)
            {
                // Because && binds tighter than ||, this is reached by a non-parent line with no
                // condiment list, or with one while being top level (ParentDetailLink 0).
                return true;
            }

            // Override taxclass if : 
            // parent having children with BakeryTaxHasPrecedence == true in it so replace taxclass with BakeryTax
            if (isParent && condimentInMI != null && (this.MitInfoList.FindAll(x => x.MIGroupObjectNumber == mit.MIGroupObjectNumber).Exists(x => x.CheckDetailLink == dtl.DetailLink)) && condimentInMI.Exists(x => x.CheckDetailLink == dtl.DetailLink) && condimentInMI.Find(x => x.CheckDetailLink == dtl.DetailLink).BakeryTaxHasPrecedence == true)
            {
                // Reached only by a parent line that has its own entry in the group and whose own
                // detail link appears in its condiment options with BakeryTaxHasPrecedence set.
                return true;
            }

            // Parent lines failing the last case, and child lines with a condiment list but no
            // qualifying maximum-tax condiment, keep their tax.
            return false;
        }
    }

    /// <summary>
    /// One record per counted check line; DecimalSalesCount times Quantity is its share of the
    /// group count, and CheckDetailLink ties it to the condiment dictionaries.
    /// </summary>
    public class MenuItemThresholdInfo
    {
        public long MIObjectNumber;
        public int Threshold;
        public int MIGroupObjectNumber;
        public int OverrideTaxClass;
        public decimal DecimalSalesCount;
        public int Quantity;
        public long CheckDetailLink;
        public long ParentCheckDetailLink;

        public MenuItemThresholdInfo(long miObjectNumber, int threshold, int migroupObjectNumber, int overrideTaxClass, decimal decimalSalesCount, int quantity, long checkDetailLink, long parentCheckDetailLink)
        {
            this.MIObjectNumber = miObjectNumber;
            this.Threshold = threshold;
            this.MIGroupObjectNumber = migroupObjectNumber;
            this.OverrideTaxClass = overrideTaxClass;
            this.DecimalSalesCount = decimalSalesCount;
            this.Quantity = quantity;
            this.CheckDetailLink = checkDetailLink;
            this.ParentCheckDetailLink = parentCheckDetailLink;
        }
    }
}
