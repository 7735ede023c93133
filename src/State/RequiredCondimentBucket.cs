/*
 * Tracks one required condiment group for a parent item: the items placed in it, whether its
 * minimum and maximum are met, and which threshold price level applies as it fills.
 * CheckToRepriceForcedCondiment uses GetThresholdOverrideLevel to choose a level and finds that
 * level's price for a condiment. It then hands that price to UpdateCondimentWithNewPrice, which
 * rewrites the condiment's price, cost, total and tax flag.
 */
using System;
using System.Collections.Generic;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.Operations;

namespace Elmetor.Ops.State
{
    class RequiredCondimentBucket : CondimentBucketBase
    {
        #region Public Properties
        public  DbMenuItemDetail ParentDetail;
        public DbMenuItemClass ParentClass;
        public DbRequiredCondiment Definition;

        /// <summary>
        /// When the class counts condiments by quantity, the limit scales with the parent's sales
        /// count. Math.Abs keeps negative counts comparable, so a minimum of 2 with a SalesCount of
        /// -3 gives 6.
        /// </summary>
        public int AbsAdjustedMin
        {
            get
            {
                if (ParentClass.CndmntQty)
                {
                    return Math.Abs(Definition.MinimumValue * ParentDetail.SalesCount);
                }
                return  Math.Abs(Definition.MinimumValue);
            }
        }

        public int AbsAdjustedMax
        {
            get
            {
                if (ParentClass.CndmntQty)
                {
                    return Math.Abs(Definition.MaximumValue * ParentDetail.SalesCount);
                }
                return Math.Abs(Definition.MaximumValue);
            }
        }

        /// <summary>
        /// Compares the absolute item count with the adjusted minimum, so a negative item count is
        /// measured by its size.
        /// </summary>
        public bool Satisfied
        {
            get
            {
                return (Math.Abs(ItemCount) >= AbsAdjustedMin);
            }
        }
        public bool RvcIsConversational { get; set; }

        public bool Full
        {
            get
            {
                return (Math.Abs(ItemCount) >= AbsAdjustedMax);
            }
        }

        /// <summary>
        /// Uses the raw definition values, not scaled by the sales count.
        /// </summary>
        public bool IsMinMax1
        {
            get
            {
                return (Definition.MinimumValue == 1 && Definition.MaximumValue == 1);
            }
        }

        public override string ToString()
        {
            return string.Format("#{0} min/max:{1}/{2}, Satisfied:{3}, Full:{4}", Definition.Number, Definition.MinimumValue, Definition.MaximumValue, Satisfied, Full);
        }

        internal bool Contains(MenuItemDefID menuItemDefID)
        {
            foreach (var menuItemDetail in Items)
            {
                if (menuItemDetail.MenuItemDefID.Equals(menuItemDefID))
                    return true;
            }
            return false;
        }

        internal int GetThresholdOverrideLevel(int salesIndex)
        {
            // A threshold counts only when both its count and its level are nonzero. Without a
            // valid first threshold no override applies, even if the second one is valid.
            bool thresh1Valid = Definition.Threshold1 != 0 && Definition.Threshold1Level != 0;
            bool thresh2Valid = Definition.Threshold2 != 0 && Definition.Threshold2Level != 0;

            if (!thresh1Valid)
            {
                return 0;
            }

            // salesIndex asks about the item that many places past the current count. Unlike the
            // min and max, thresholds always scale with the parent's sales count, and a SalesCount
            // of zero makes every valid threshold count as reached.
            int        totalItems = Math.Abs(ItemCount) + salesIndex;
            int multiplier = Math.Abs (ParentDetail.SalesCount);
            
            // Example: Threshold1 is 3 at level 2, Threshold2 is 5 at level 3, SalesCount is 1 and
            // four items are in the group. Index 0 gives a total of 4 and level 2; index 1 gives 5
            // and level 3.
            if (totalItems < Definition.Threshold1 * multiplier)
            {
                return 0;
            }
            
            if (!thresh2Valid)
            {
                return Definition.Threshold1Level;
            }
            
            if (totalItems >= Definition.Threshold2 * multiplier) // >= because this is added after the item is inserted, so 3rd insert yields itemcont 2
            {
                return Definition.Threshold2Level;
            }

            return Definition.Threshold1Level;
        }

        public CommandResult CheckToRepriceForcedCondiment(DbMenuItemDetail condDetail, OpsProcessor op)
        {

            int priceLevel = GetThresholdOverrideLevel(0);

            // forced condiments and the like won't get priced with correct qty 
            // when one detail spans several threshold levels.
            if (condDetail.SalesCount > 1)
            {
                // but if they all get the same level, we can fix them below.
                for (int i = 0; i < condDetail.SalesCount; i++)
                {
                    // Example: with two items in the group, Threshold1 at 3 and a condiment
                    // SalesCount of 2, index 0 stays below the threshold while index 1 meets it,
                    // so the command fails.
                    if (GetThresholdOverrideLevel(i) != priceLevel)
                    {
                        return new CommandResult(EErrorIds.DifferentThresholdLevelsSameSalCount);
                    }
                }
            }

            // Level 0 means no override applies, so the condiment keeps its current price.
            if (priceLevel == 0)
            {
                return CommandResult.Success;
            }

            List<DbMenuItemPrice> levelPriceDefs = op.DataStore.ReadMenuItemPricesByDef((int)op.CurrentWsRvcId, condDetail.MenuItemDefID);

            DbMenuItemPrice newPriceDef = null;
            // The first price whose SequenceNum equals the chosen level is used.
            foreach (var priceItem in levelPriceDefs)
            {
                if (priceItem.SequenceNum == priceLevel)
                {
                    newPriceDef = priceItem;
                    break;
                }
            }

            if (newPriceDef == null)
            {
                return CommandResult.Success; // this might not work for all scenarios.
            }

            if (condDetail.MenuItemPriceID.Value == newPriceDef.MenuItemPriceID.Value)
            {
                return CommandResult.Success; // we've already got the right price here, we're just calling this every time ForcedAttrSet is processed on the client.
            }

            return UpdateCondimentWithNewPrice(condDetail, newPriceDef, op);
        }

        public CommandResult UpdateCondimentWithNewPrice(DbMenuItemDetail condDetail, DbMenuItemPrice newPriceDef, OpsProcessor op)
        {
            // The total is recomputed from the condiment's sales count and the new unit price.
            condDetail.MenuItemPriceID = newPriceDef.MenuItemPriceID;
            condDetail.PrepCost = newPriceDef.PrepCost;
            condDetail.Total = (condDetail.SalesCount * newPriceDef.Price); 

            // A tax class number of zero leaves TaxEnabled unchanged. If the tax class lookup
            // fails, the price, cost and total are already rewritten and only the tax flag keeps
            // its old value; every path returns Success.
            if (newPriceDef.TaxClassObjNum != 0)
            {
                var taxclassDef = op.DataStore.ReadTaxClassByNum(newPriceDef.TaxClassObjNum);
                if (taxclassDef == null)
                {
                    return CommandResult.Success; // not ideal, but don't fail to work on the assumption they may have made this mistake in the database, they can correct it there rather than hunt a missing tax class.
                }
                else
                {
                    condDetail.TaxEnabled = taxclassDef.Taxes; 
                }
            }

            return CommandResult.Success;
        }
        #endregion Public Properties
    }
}
