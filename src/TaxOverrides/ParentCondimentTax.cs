/*
 * Works out a parent-condiment tax override for the items on a check. At construction it scans the
 * flattened detail list and, for each non-voided menu item, stores tax metadata taken from the
 * price records of its direct non-voided condiments in CondimentsInMI. ApplyParentCondimentTax
 * then reads that map for each top-level item and picks the condiment whose parent tax class has
 * the highest rate. It copies that class's taxes onto the item and files the item in PCTList or
 * BTList, depending on the winning condiment's bakery precedence flag. Callers read the public
 * dictionaries afterwards.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elmetor.Ops.TaxOverrides
{
    class ParentCondimentTax
    {
        /// <summary>
        /// Holds parents and condiments together; both passes filter it by VoidLink and the link
        /// fields.
        /// </summary>
        List<CheckDetailItem> flattenedCDI;
        OpsProcessor m_OpsProcessor;
        /// <summary>
        /// Keyed by the parent's DetailLink; a parent gets an entry only if at least one condiment
        /// had a matching price record.
        /// </summary>
        public Dictionary<long, List<CondimentOptions>> CondimentsInMI { get; set; } = new Dictionary<long, List<CondimentOptions>>();

        /// <summary>
        /// Top-level items that received the condiment tax and whose winning condiment lacks bakery
        /// precedence.
        /// </summary>
        public Dictionary<long, DbMenuItemDetail> PCTList { get; set; } = new Dictionary<long, DbMenuItemDetail>();

        /// <summary>
        /// Top-level items whose winning condiment has BakeryTaxHasPrecedence set.
        /// </summary>
        public Dictionary<long, DbMenuItemDetail> BTList { get; set; } = new Dictionary<long, DbMenuItemDetail>();
        
        /// <summary>
        /// Maps a parent's DetailLink to the DetailLink of the condiment whose tax class won.
        /// </summary>
        public Dictionary<long, long> MaximumCondimentDetailLink { get; set; } = new Dictionary<long, long>();

        DbTaxParameters taxParm;

        public ParentCondimentTax(List<CheckDetailItem> flattenedCDI, OpsProcessor OP, DbTaxParameters taxParam)
        {
            this.flattenedCDI = flattenedCDI;
            m_OpsProcessor = OP;
            taxParm = taxParam;
            // The map is filled here, so ApplyParentCondimentTax can run straight after
            // construction. Calling GenerateListOfParents again makes Add throw on keys already
            // present, and the scan ends in its catch.
            GenerateListOfParents();
        }

        public void GenerateListOfParents()
        {
            try
            {
                // Parents are not limited to top-level items, so a condiment with its own
                // condiments also gets an entry; ApplyParentCondimentTax only reads entries for
                // top-level items.
                foreach (CheckDetailItem detail in flattenedCDI.FindAll(x => x.VoidLink == 0 && (object)x is DbMenuItemDetail))
                {
                    DbMenuItemDetail dtl = (DbMenuItemDetail)detail;
                    List<CondimentOptions> conditionOptions = new List<CondimentOptions>();
                    foreach (CheckDetailItem condiment in flattenedCDI.FindAll(x => (object)x is DbMenuItemDetail && x.ParentDetailLink == dtl.DetailLink && x.ParentDetailLink != 0 && x.VoidLink == 0))
                    {
                        if ((object)condiment is DbMenuItemDetail storedValueDtl)
                        {
                            // The price is read for the current workstation's revenue center by
                            // definition and then matched by price ID; a condiment with no match
                            // is skipped.
                            DbMenuItemPrice menuItemPrice = m_OpsProcessor.DataStore.ReadMenuItemPricesByDefCached((int)m_OpsProcessor.CurrentWsRvcId, storedValueDtl.MenuItemDefID).FirstOrDefault(x => x.MenuItemPriceID == storedValueDtl.MenuItemPriceID);
                            if(menuItemPrice != null)
                            {
                                CondimentOptions condimentOptions = new CondimentOptions(menuItemPrice.ExcludeFromBakeryCount, menuItemPrice.BakeryTaxHasPrecedence, menuItemPrice.ParentTaxClassOvrdObjNmbr, condiment.DetailLink, condiment.ParentDetailLink);
                                conditionOptions.Add(condimentOptions);
                            }
                        }
                    }
                    if (conditionOptions.Count > 0)
                    {
                        CondimentsInMI.Add(dtl.DetailLink, conditionOptions);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only logged, so the map may be left partly filled.
                OpsLogger.LogAlwaysError("Error occured while finding Condiment Options Metadata for PCT: " + e.Message + "\n" + e.StackTrace);
            }
        }

        public void ApplyParentCondimentTax()
        {
            try
            {
                foreach (CheckDetailItem detail in flattenedCDI.FindAll(x => x.ParentDetailLink == 0 && (object)x is DbMenuItemDetail))
                {
                    if (detail is DbMenuItemDetail mainDetail)
                    {
                        if (mainDetail.VoidLink == 0)
                        {
                            // The start value of zero and the strict comparison below mean a 0%
                            // rate never wins and ties keep the earlier condiment. For example,
                            // with condiments at 5%, 8% and 8%, the first 8% one wins.
                            decimal taxPercentageMax = 0;
                            TaxRates taxRatesMax = default(TaxRates);
                            bool isTaxClassPresent = false;
                            long maxCheckDetail = 0;
                            if (CondimentsInMI.ContainsKey(mainDetail.DetailLink))
                            {
                                foreach (CondimentOptions condimentOption in CondimentsInMI[mainDetail.DetailLink])
                                {
                                    if (condimentOption.ParentTaxClassObjNum != 0)
                                    {
                                        DbTaxClass condimentTaxClass = m_OpsProcessor.DataStore.ReadTaxClassByNum(condimentOption.ParentTaxClassObjNum);
                                        // The rate is found by Index equal to the tax class's
                                        // ObjectNumber; a class with no rate entry is ignored.
                                        TaxRateDef taxRateDef = taxParm.Taxes.TaxRate.ToList().FirstOrDefault(x => x.Index == condimentTaxClass.ObjectNumber);
                                        if (taxRateDef != null && taxRateDef.Percentage > taxPercentageMax)
                                        {
                                            taxPercentageMax = taxRateDef.Percentage;
                                            taxRatesMax = condimentTaxClass.Taxes;
                                            isTaxClassPresent = true;
                                            maxCheckDetail = condimentOption.CheckDetailLink;
                                        }
                                    }
                                }
                            }
                            // Checks only the winning condiment. If the 8% winner has
                            // BakeryTaxHasPrecedence, the item goes to BTList rather than PCTList.
                            bool DoNotApplyPCT = CondimentsInMI.ContainsKey(mainDetail.DetailLink) && CondimentsInMI[mainDetail.DetailLink].Exists(x => x.CheckDetailLink == maxCheckDetail && x.BakeryTaxHasPrecedence);
                            if (isTaxClassPresent)
                            {
                                MaximumCondimentDetailLink[mainDetail.DetailLink] = maxCheckDetail;
                                if (!DoNotApplyPCT)
                                {
                                    PCTList[mainDetail.DetailLink] = mainDetail;
                                }
                                // TaxEnabled is replaced even when bakery precedence holds, so
                                // BTList items also carry the winning class's taxes; the session
                                // flag asks for totals to be recalculated.
                                mainDetail.TaxEnabled = taxRatesMax;
                                m_OpsProcessor.CheckSession.DoCalculateTotals = true;
                            }
                            // This check sits outside the isTaxClassPresent branch. When no class
                            // won, maxCheckDetail stays 0, and only a condiment whose DetailLink
                            // is 0 could match.
                            if (DoNotApplyPCT)
                            {
                                BTList[mainDetail.DetailLink] = mainDetail;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Items handled before the exception keep their new taxes and list entries.
                OpsLogger.LogAlwaysError("Error occured while applying Parent Condiment Tax: " + e.Message + "\n" + e.StackTrace);
            }
        }

    }

    /// <summary>
    /// Holds flags copied from a condiment's price record, plus the links to the condiment and its
    /// parent.
    /// </summary>
    class CondimentOptions
    {
        public bool ExcludeFromBakeryCount;
        public bool BakeryTaxHasPrecedence;
        public int ParentTaxClassObjNum;
        public long CheckDetailLink;
        public long ParentCheckDetailLink;

        public CondimentOptions(bool excludeFromBakeryCount, bool bakeryTaxHasPrecedence, int parentTaxClassObjNum, long checkDetailLink, long parentCheckDetailLink)
        {
            ExcludeFromBakeryCount = excludeFromBakeryCount;
            BakeryTaxHasPrecedence = bakeryTaxHasPrecedence;
            ParentTaxClassObjNum = parentTaxClassObjNum;
            CheckDetailLink = checkDetailLink;
            ParentCheckDetailLink = parentCheckDetailLink;
        }
    }
}
