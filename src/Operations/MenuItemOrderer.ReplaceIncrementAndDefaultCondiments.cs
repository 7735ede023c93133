using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.Common;
using Elmetor.Ops.State;
using Elmetor.Ops.Operations;
using Elmetor.Ops.Posting;
using Elmetor.Ops.OpsText;

namespace Elmetor.Ops.Operations
{
    internal partial class MenuItemOrderer
    {
        private CommandResult ReplaceMenuItemByMasterGroup(DbMenuItemDetail newCondDetail)
        {
            // need to search any existing condiments, if there is an existing condiment with the
            // same master, it must be replaced, the count changed or removed (if item is delivered)
            // attempt to find it

            this.Log("ReplaceMenuItemByMasterGroup - searching condiments, master group {0}", m_MiData.MiMaster.MasterGrpObjNum);
            int i = 0;
            foreach (DbMenuItemDetail miDetail in m_ParentMiDetail.Condiments)
            {
                string detailHeader = "";
                if (LogEnabled)
                    detailHeader = FormatDtl("ReplaceMenuItemByMasterGroup", i, miDetail);
                i++;
                // need the def class object of the detail
                MiData existingItemMiData = new MiData();
                if (!existingItemMiData.Read(OP, miDetail.DbKeyMenuItemDefID))
                    return new CommandResult(EErrorIds.MiDataReadError, existingItemMiData.LastResult);

                // first - remove any existing condiment if selecting the same one

                bool wasRemoved;
                // A second press on the same definition is handled first. It either removes the
                // existing condiment or reuses it, and either way the search stops.
                if (RemoveIfSameDetailByDefinition(newCondDetail, miDetail, detailHeader,
                                                    existingItemMiData.Class.RemoveOnSubsequentPress,
                                                    out wasRemoved))
                {
                    // If the existing detail was not removed, it stays and is reported as reused
                    // so callers act on it instead of on the new detail.
                    if (!wasRemoved)
                    {
                        m_ReusedExistingItem = true;
                        m_ReusedMiDetail = miDetail;
                    }
                    return CommandResult.Success;
                }

                // Only a condiment in the same master group is replaced. Any other condiment is
                // skipped and the search goes on.
                if (m_MiData.MiMaster.MasterGrpObjNum != existingItemMiData.Master.MasterGrpObjNum)
                {
                    if (LogEnabled)
                        this.Log(detailHeader + "master group doesn't match: " + existingItemMiData.Master.MasterGrpObjNum);
                    continue;
                }
                if (LogEnabled)
                    this.Log(detailHeader + "replacing item with same master group/sales count");

                // since don't know the specifics of the old condiment, I can't look to see if it is against a product preset
                // and will not be replaced because of that, so just do the change anyway. Do issue a clear as the proper path
                // is to first short-add the new item and then if the exit occurs before clear, the clear will occur without
                // changing the original item.

                ReplaceCondiment(m_ParentMiDetail, miDetail, newCondDetail, true);
                return CommandResult.Success;
            }
            if (LogEnabled)
                this.Log("ReplaceMenuItemByMasterGroup - could not find match, adding item");

            // When no condiment matches, the new one is added. The tax mask is applied before it
            // enters the check, like in every other add path.
            CS.CurrentServingPeriod.ApplyTaxMask(newCondDetail);
            CS.GuestCheck.AddNewCondiment(m_ParentMiDetail, newCondDetail);

            return CommandResult.Success;
        }


        private int ReplaceCondiment(DbMenuItemDetail parentItem, DbMenuItemDetail oldCondiment, DbMenuItemDetail newCondiment, bool dummy)
        {
            // A replacement of a default, or of an earlier replacement, keeps its
            // default-replacement mark. If the new condiment is itself the default, that mark is
            // cleared.
            if (oldCondiment.IsDefault || oldCondiment.IsDefaultReplacement)
                newCondiment.IsDefaultReplacement = !newCondiment.IsDefault;

            CS.CurrentServingPeriod.ApplyTaxMask(newCondiment);
            int retVal = CS.GuestCheck.ReplaceCondiment(parentItem, oldCondiment, newCondiment);

            // The guest check and the sorted detail are both updated so the two views of the
            // parent's condiments stay in step.
            CS.SortedDetail.ReplaceCondimentInParent(parentItem, oldCondiment, newCondiment, CS.BaseCurrencyDp);

            return retVal;
        }

        private CommandResult ToggleMenuItem(DbMenuItemDetail newCondDetail, ref bool resort)
        {
                // need to search any existing condiments, if there is an existing condiment with the
            // same master, it must be replaced, the count changed or removed (if item is delivered)
            // attempt to find it

            
            if (LogEnabled)
                this.Log("ToggleMenuItem - searching condiments (my defID " + newCondDetail.MenuItemDefID + " priceID " + 
                         newCondDetail.MenuItemPriceID + ")");
            int i = 0;
            foreach (DbMenuItemDetail oldCondiment in m_ParentMiDetail.Condiments)
            {
                string detailHeader = "";
                if (LogEnabled)
                    detailHeader = FormatDtl("ToggleMenuItem", i, oldCondiment);
                i++;


                // if the exact same menu item "recipe", remove existing detail or increment existing so either way
                // only 1/2/3 entry is necessary.

                if (DetailSameDefinition(newCondDetail, oldCondiment))
                {
                    // Same definition but a different count means the new count replaces the old.
                    // The old detail's full sales count is then handed back to the special count.
                    if (newCondDetail.SalesCount != oldCondiment.SalesCount)
                    {
                        this.Log("{0}different sales count", detailHeader);
                        ReplaceCondiment(m_ParentMiDetail, oldCondiment, newCondDetail, true);

                        // decrement the original by my sales count from special count

                        Elmetor.Ops.Posting.Update.RestoreMiSpecialCount(OP, oldCondiment, oldCondiment.SalesCount, true);

                        return CommandResult.Success;
                    }
                    this.Log("{0}removing identical item", detailHeader);
                    // Same definition and same count means the press toggles the condiment off.
                    // The special count gets back the old count plus the count of the press that
                    // was not added.
                    resort = false;

                    RemoveCondimentFromCheckAndSortedDetail(m_ParentMiDetail, oldCondiment);
                    Elmetor.Ops.Posting.Update.RestoreMiSpecialCount(OP, oldCondiment, oldCondiment.SalesCount + newCondDetail.SalesCount, true);

                    return CommandResult.Success;
                }
            }
            
            this.Log("ToggleMenuItem - could not find match, adding item");

            resort = false;
            AddCondimentToCheckAndSortedDetail(m_ParentMiDetail, newCondDetail);

            return CommandResult.Success;
        }

        private void AddTheNoCondimentToCheckAndSortedDetail(DbMenuItemDetail m_ParentMiDetail, DbMenuItemDetail newCondDetail)
        {

            // The parent is zeroed before the add. If the condiment has no prefix level, nothing
            // here sets the price again, so the parent stays at zero.
            m_ParentMiDetail.PriceSeqNum = 0;
            m_ParentMiDetail.Total = 0;
            m_ParentMiDetail.SalesCount = 0;
            m_ParentMiDetail.DecimalSalesCount = 0;
            
            AddCondimentToCheckAndSortedDetail(m_ParentMiDetail, newCondDetail);

        }
        private void AddCondimentToCheckAndSortedDetail(DbMenuItemDetail m_ParentMiDetail, DbMenuItemDetail newCondDetail)
        {
   
            // each time a medifier is added, need to examine the condiment to see if it has a prefix. most
            // prefixes (add,extra,over,lite) do not affect price, but on and side at least need to pull the prefix
            // level/price of the condiment and use that as the item level price and level-shift.

                if (newCondDetail.PrefixType.StandardPrefix() && newCondDetail.PrefixLevelOverride != 0)
                {
                    DbMenuItemPrice condPrice = ReadPrice(OP, m_ParentMiDetail.MenuItemDefID, newCondDetail.PrefixLevelOverride);
                    if (condPrice != null)
                    {
                    m_ParentMiDetail.PriceSeqNum = condPrice.SequenceNum;
                    // reprice the entire item today
                    m_ParentMiDetail.Total = condPrice.Price * ((decimal)m_ParentMiDetail.Numerator / (decimal)m_ParentMiDetail.Denominator);
                        // An item that maps price to a sub level takes the prefix level there.
                        // Otherwise the prefix level goes to the main level.
                        if (m_ParentMiDetail.MapPriceToSublvl)  // side
                    m_ParentMiDetail.SubMenuLvlIndex = newCondDetail.PrefixLevelOverride;
                        else
                            m_ParentMiDetail.MainMenuLvlIndex = newCondDetail.PrefixLevelOverride;
                    }
                }
            
            CS.CurrentServingPeriod.ApplyTaxMask(newCondDetail);
            CS.GuestCheck.AddNewCondiment(m_ParentMiDetail, newCondDetail);

            CS.SortedDetail.AddCondimentToParent(m_ParentMiDetail, newCondDetail, CS.BaseCurrencyDp);

            // when the condiment to an item is changed, the display may need to be updated to reflect the changes made
            OP.OpsContext.UpdateCurrentSelectedItem = true;
        }


        private void RemoveCondimentFromCheckAndSortedDetail(DbMenuItemDetail m_ParentMiDetail,
                                                                DbMenuItemDetail existingCondDetail)
        {

            // when the condiment to an item is changed, the display may need to be updated to reflect the changes made

            CS.SortedDetail.RemoveCondimentFromParent(m_ParentMiDetail, existingCondDetail);
            CS.GuestCheck.RemoveCondiment(m_ParentMiDetail, existingCondDetail);
            
            // if a child was selected, remove of a condiment incarnation of that child moves focus to the parent
            if (CS.CurrentChildItem != CS.CurrentParentItem &&
                CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentChildItem) == null)
                CS.CurrentChildItem = CS.CurrentParentItem;
                
            OP.OpsContext.UpdateCurrentSelectedItem = true;
        }

        private void RemovePrefixFromCheckAndSortedDetail(DbMenuItemDetail m_ParentMiDetail,
                                                                PrefixCategory prefixType)
        {
            // when the condiment to an item is changed, the display may need to be updated to reflect the changes made

            DbMenuItemDetail prefixCondiment =
                m_ParentMiDetail.Condiments.FirstOrDefault(cond => cond.PrefixType == prefixType);

            // since the first of the prefix was removed AND the pricing may have been impacted by the prefix (though
            // there is a function available to set the price level based on first page display), the item level necessary
            // to base the prefix (currently assuming side) price for the item is lost at this stage. Need to change the
            // item back to the base pricing that it was configured for

            if (prefixCondiment != null)
            {
                // Repricing resets the count to DefaultCount. If that is zero, the earlier sales
                // count is put back so the item does not drop to a zero count.
                int seqCount = m_ParentMiDetail.SalesCount;
                RePriceItemToCurrentLevel(m_ParentMiDetail);
                if (m_ParentMiDetail.SalesCount == 0)
                    m_ParentMiDetail.SalesCount = seqCount;

                CS.SortedDetail.RemoveCondimentFromParent(m_ParentMiDetail, prefixCondiment);
                CS.GuestCheck.RemoveCondiment(m_ParentMiDetail, prefixCondiment);
                OP.OpsContext.UpdateCurrentSelectedItem = true;
            }
        }

        private void RePriceItemToCurrentLevel(DbMenuItemDetail m_ParentMiDetail)
        {
            m_ParentMiDetail.PriceSeqNum = 0;
            m_ParentMiDetail.Total = 0;
            // The price is cleared and set back to the item's configured base price. With no price
            // record, the item is left at zero.
            m_ParentMiDetail.SalesCount = (int)m_ParentMiDetail.DefaultCount;

            if (m_MiData.MiPrice != null)
            {
                m_ParentMiDetail.PriceSeqNum = m_MiData.MiPrice.SequenceNum;
                m_ParentMiDetail.Total = m_MiData.MiPrice.Price * ((decimal)m_ParentMiDetail.Numerator / (decimal)m_ParentMiDetail.Denominator);
            }
        }



        private CommandResult IncrementMenuItem(DbMenuItemDetail newCondDetail, ref bool resort)
        {
            if (LogEnabled)
                this.Log("IncrementMenuItem - searching condiments (my defID " + newCondDetail.MenuItemDefID + " priceID " + 
                         newCondDetail.MenuItemPriceID + ")");
            foreach (DbMenuItemDetail existingCondDetail in m_ParentMiDetail.Condiments)
            {
                if (DetailSameDefinition(newCondDetail, existingCondDetail))
                    return IncrementCondiment(newCondDetail, existingCondDetail);
            }

            this.Log("IncrementMenuItem - adding item, existing not found");
            
            if (m_AddMenuItem)
            {
                // Without a keyed count, each add press raises the relative count by one.
                if (!m_CountSpecification.HadEntry)
                    newCondDetail.RelativeCount += decimal.One;
                else
                    newCondDetail.RelativeCount += m_CountSpecification.Value;
            }
            
            resort = false;
            AddCondimentToCheckAndSortedDetail(m_ParentMiDetail, newCondDetail);
            
            return CommandResult.Success;
        }
        
        private CommandResult IncrementCondiment(DbMenuItemDetail newCondDetail, DbMenuItemDetail existingCondDetail)
        {
            // A count keyed in while not in add mode sets an absolute value, so the old detail is
            // replaced outright instead of having its count increased.
            if (!m_AddMenuItem && m_CountSpecification.HadEntry)
            {
                ReplaceCondiment(m_ParentMiDetail, existingCondDetail, newCondDetail, true);
                this.Log("IncrementMenuItem - absolute keyboard entry");
                UpdateDefaultCondimentTotal(newCondDetail, m_ParentDefaultCondimentData);
            }
            else
            {
                m_ReusedExistingItem = true;
                m_ReusedMiDetail = existingCondDetail;
                // incrementing
                CommandResult retVal;

                decimal currentRelativeCount = existingCondDetail.DecimalSalesCount;

                // When condiments follow the parent count, the stored count covers every parent
                // unit, so it is brought back to a per-parent figure first. Example: 4 on a parent
                // of 2 becomes 2.
                if (m_ParentMiDetail.CondimentEntryAssumesParentCount)
                    currentRelativeCount /= (decimal)Math.Abs(m_ParentMiDetail.SalesCount);

                // newCount is the current relative-to-parent count of the condiment bumped by the sales count of the
                // m_CondDetail (which has the relative-to-parent count of the item being added to the check)

                decimal newCount = currentRelativeCount + newCondDetail.DecimalSalesCount / 
                                                          (decimal)Math.Abs(m_ParentMiDetail.SalesCount);

        
                // SetChildCount reprices the existing detail from the new relative count. On
                // failure, nothing below runs, so the relative count and check are not touched.
                retVal = SetChildCount(existingCondDetail, newCount, m_MiData.MiClass, m_MiData.MiPrice);
                if (retVal.IsFailed)
                    return retVal;
                
                // "relative count" is what a screen uses to toggle the display for "Lite (#)". Initially it is zero
                //  if the condiment set "Condiments assume parent's count" is false: the displayed count is the count
                //  of the salesCount of the detail. But: once touched (i.e. Add is pressed to increment the # from the
                //  OEM default) the "relative count" needs to reflect the "child" condiment relative count to the m_condDetail.
                //   The formula below should result in the correct count for that subtracting out the # of m_CondDetail items
                //  on the m_condDetail item, which converts the relative count in newCondDetail to a parent-to-condiment
                //  count (which is what the user is trying to increment...; it just does it from the item's point of reference
                //   i.e. the modified item AND the lite, not just the lite).


                // since the count on the line is the count of all, but the condiment enter/adjust assumption for the
                // condiment can be parent child or single item (as in add burger and add cheese for one each vs
                // add cheese and cheese is made for two burgers), what the user will have already adjusted the
                // "lite" component to is the actual count of cheese, not the proportion of lites to burgers, so the
                // relative count is not scaled by the parent's sales count.

                if (m_AddMenuItem)
                {
                    decimal relativeSalesChange = decimal.One;
                    if (m_CountSpecification.HadEntry)
                        relativeSalesChange = m_CountSpecification.Value;
                    existingCondDetail.RelativeCount += relativeSalesChange;
                }

                CS.GuestCheck.DetailChanged();
            }

            existingCondDetail.ManualCondimentEntry = true;
            return CommandResult.Success;
        }

        private CommandResult SetChildCount(DbMenuItemDetail childDetail, decimal newCount, 
                                        Elmetor.PosCore.DataStore.DbRecords.DbMenuItemClass miClass,
                                        DbMenuItemPrice miPrice)
        {

            CommandResult crCondCount;
            CountSpecification countSpecification = new CountSpecification();
            // A count that CountSpecification rejects stops the update before any total changes.
            crCondCount = countSpecification.Read(newCount);
            if (crCondCount.IsFailed)
                return crCondCount;

            decimal unitTotal = CalculateUnitTotal(childDetail);

            ChildDetailPriceTotal priceTotal = new ChildDetailPriceTotal(childDetail, childDetail.Parent as DbMenuItemDetail);
            crCondCount = CalculateCountTotal(priceTotal, countSpecification, miClass, unitTotal);

            if (crCondCount.IsFailed)
                return crCondCount;
            
            
            // Only condiments feed the default-condiment totals and get marked as manually
            // counted.
            if (childDetail.IsACondiment)
            {
                UpdateDefaultCondimentTotal(childDetail, m_ParentDefaultCondimentData);
                childDetail.CountManuallyEntered = true;
            }

            if (LogEnabled)
                this.Log("SetCondimentCount - updating " + Format(childDetail) + " count to " +
                    newCount + ", new total " + childDetail.Total);

            return CommandResult.Success;
        }


        internal CommandResult AddDefaultCondiments(DbMenuItemDefinition parentDefinition, 
                                                    DbMenuItemDetail parentDetail,
                                                    DefaultCondimentData defaultCondimentData)
        {
            // THERE IS AN ASSUMPTION HERE THAT THERE ARE NO "VALUE ADD"  CONDIMENTS THAT ARE ALSO NOT ORDERABLE

            if (defaultCondimentData == null || defaultCondimentData.Count == 0)
            {
                this.Log("AddDefaultCondiments: no default condiments to order");
                return CommandResult.Success;
            }

            CommandResult crCondCount = ReadParentMenuItemData(parentDetail);
            if (crCondCount.IsFailed)
                return crCondCount;

            if (LogEnabled)
            {
                this.Log("AddDefaultCondiments: adding default condiments for " + Format(parentDetail));
                foreach (var entry in defaultCondimentData)
                    this.Log("    " + entry.DefaultCount + " " + FormatMaster(entry.MenuItemMasterObjNum));
            }

            bool condimentsAdded = false;
            // Adding stops at the first failure, and that failure is returned. Condiments added
            // before it stay on the check and still trigger the parent resort.
            foreach (DbCondimentSetCondiment defaultCondimentSetEntry in defaultCondimentData)
            {
                crCondCount = AddDefaultCondiment(defaultCondimentData, defaultCondimentSetEntry, parentDetail);
                if (crCondCount.IsFailed)
                    break;
                else
                    condimentsAdded = true;
            }

            if (condimentsAdded)
                CS.SortedDetail.ParentChanged(parentDetail.GetTopLevelParent());

            return crCondCount;
        }

        private CommandResult AddDefaultCondiment(Elmetor.PosCore.DataStore.DbRecords.DefaultCondimentData defaultCondimentData, 
                                                    DbCondimentSetCondiment condimentSetEntry, 
                                                    DbMenuItemDetail parentDetail)
        {
            CommandResult crAddDefaultCondiment;
            MenuItemInstanceData miData = new MenuItemInstanceData();

            DbMenuItemMaster itemMaster = DS.ReadMenuItemMasterByNum(condimentSetEntry.MenuItemMasterObjNum);
            if (itemMaster == null)
            {
                this.Log("Cannot read default condiment master ");
                return new CommandResult(EErrorIds.InternalError, 
                                         // "Internal Error"
                                         condimentSetEntry.MenuItemMasterObjNum);
                                         // "Cannot add default condiments: cannot read default condiment master {0}"
            }
            if (LogEnabled)
                this.Log("AddDefaultCondiment - reading information about condiment " + Format(itemMaster));

            // Logging is turned off while the condiment's menu data is read, to keep the
            // per-condiment read out of the log.
            using (new DisableLog())
            {
                // get the opsnum with the definition level from the condimentSetEntry
                
                var p = new MenuItemNumberParameters(itemMaster.ObjectNumber);
                // The condiment is read at the definition level set in the condiment set entry,
                // not the level currently in use.
                p.CommandData.DefinitionSequence = condimentSetEntry.DefLevel;

                crAddDefaultCondiment = ReadMenuItemInfo(itemMaster, miData, p);
            }
            if (crAddDefaultCondiment.IsFailed)
                return crAddDefaultCondiment;

            SetVoidAndReturnState(miData);

            if (!miData.MiClass.Cndmnt)
                return new CommandResult(EErrorIds.DefaultCondimentNotACondiment, 
                                         // "Cannot add default condiment: {0} {1} is not a condiment"
                                         new object[] { miData.MiMaster.ObjectNumber, miData.MiDefinition.Name1.ToString() });

            // A condiment already on the parent that covers this default wins. It is marked as a
            // default replacement and the default is not added.
            foreach (DbMenuItemDetail existingCondDetail in parentDetail.Condiments)
            {
                if (DetailOverridesDefaultCondiment(existingCondDetail, miData))
                {
                    if (LogEnabled)
                        this.Log("      default condiment [{0}] overridden by [{1}], not added", 
                                    Format(miData.MiMaster),Format(existingCondDetail));
                    existingCondDetail.IsDefaultReplacement = true;
                    return CommandResult.Success;
                }
            }

            decimal relativeCount = condimentSetEntry.DefaultCount;

            // An override is added on top of the configured default count. Its presence also marks
            // the detail as no longer at default settings.
            if (defaultCondimentData.RelativeCountOverride.ContainsKey(condimentSetEntry))
                relativeCount += defaultCondimentData.RelativeCountOverride[condimentSetEntry];

            // AD count is assumed here as it is only related to a child entity
            CountSpecification countSpecification = new CountSpecification();
            countSpecification.Read(relativeCount);

            // the 0 for the pdx level is acceptable because this is a condiment
            var defaultCondimentMenuItemNumberParameters = new MenuItemNumberParameters(0);

            crAddDefaultCondiment = AssembleMenuItemData(miData, countSpecification, 
                                                            defaultCondimentMenuItemNumberParameters);
            if (crAddDefaultCondiment.IsFailed)
                return new CommandResult(EErrorIds.AddDefaultCondimentFailed, DS.LastDataStoreResult);
            
            // create the item detail
            DbMenuItemDetail condDetail = CreateMenuItemDetail(miData);
            condDetail.DefaultCount = condimentSetEntry.DefaultCount;
            condDetail.DisplayWhenInDefaultState = condimentSetEntry.DisplayWhenInDefaultState;

            condDetail.Void = miData.Void;
            condDetail.Return = miData.Return;
            
            // if a relative count was specified, this is not "at the defaults" nor is it void or return

            if (defaultCondimentData.RelativeCountOverride.ContainsKey(condimentSetEntry))
            {
                condDetail.RelativeCount = defaultCondimentData.RelativeCountOverride[condimentSetEntry];
                condDetail.AtDefaultSettings = false;
                condDetail.ManualCondimentEntry = true;
                condDetail.ManEntered = defaultCondimentMenuItemNumberParameters.ManuallyEntered;
            }

            UpdateDefaultCondimentTotal(condDetail, defaultCondimentData);

            CS.CurrentServingPeriod.ApplyTaxMask(condDetail);
            // A negative result means the check refused the condiment. It is reported as a failed
            // add, and the sorted detail is left without it.
            if (CS.GuestCheck.AddNewCondiment(parentDetail, condDetail) < 0)
            {
                this.Log("AddDefaultCondiment - unable to add default condiment");
                return new CommandResult(EErrorIds.AddDefaultCondimentFailed, DS.LastDataStoreResult);
            }

            condDetail.SetExpandedName(OP.CurrentLangId, CS.RvcDesc, 
                                        CS.RvcConfig, OP.DataStore,
                                        condDetail.Name2OnTs, condDetail.Name3OnTs);
            CS.SortedDetail.AddCondiment(condDetail, CS.BaseCurrencyDp);

            ExtMenuItemEvent(miData, condDetail, null);

            return CommandResult.Success;
        }

        private bool DetailOverridesDefaultCondiment(DbMenuItemDetail condDetail, MenuItemInstanceData defaultCondMiData)
        {
            // An ordering type not listed here never overrides a default.
            switch (defaultCondMiData.MiClass.CondimentOrderingType)
            {
                case CondimentOrderingType.Master:
                    return DetailOverridesDefaultCondimentByMaster(condDetail, defaultCondMiData);
                case CondimentOrderingType.CondimentGroup:
                    return DetailOverridesDefaultCondimentByCondGroup(condDetail, defaultCondMiData);
                case CondimentOrderingType.Increment:
                    return DetailOverridesDefaultCondimentByIncrement(condDetail, defaultCondMiData);
            }
            return false;
        }

        private bool DetailOverridesDefaultCondimentByMaster(DbMenuItemDetail condDetail, MenuItemInstanceData defaultCondMiData)
        {
            // if default condiment is not associated with a master group overriding is not possible
            if (defaultCondMiData.MiMaster.MasterGrpObjNum == 0)
                return false;

            MiData condMiData = new MiData();
            // read the definition data of the condiment on the check
            if (!condMiData.Read(OP, condDetail.MenuItemDefID))
            {
                return false;  
            }

            if (condMiData.Master.MasterGrpObjNum == 0)
                return false;

            // the master group of the detail must match that of the default condiment

            if (condMiData.Master.MasterGrpObjNum != defaultCondMiData.MiMaster.MasterGrpObjNum)
                return false;

            return true;
        }

        private bool DetailOverridesDefaultCondimentByCondGroup(DbMenuItemDetail condDetail, MenuItemInstanceData defaultCondMiData)
        {
            MiData condMiData = new MiData();
            if (!condMiData.Read(OP, condDetail.MenuItemDefID))
                return false;

            // Overriding needs at least one condiment group shared by both items.
            if (! CondimentGroup.GroupsIntersect(condMiData.Class.MemberOfCondiments, defaultCondMiData.MiClass.MemberOfCondiments))
                return false;

            return true;
        }

        private bool DetailOverridesDefaultCondimentByIncrement(DbMenuItemDetail condDetail, MenuItemInstanceData defaultCondMiData)
        {
            // In increment ordering, only the same menu item master overrides a default.
            return condDetail.MiDefMasterId == (int)defaultCondMiData.MiMaster.MenuItemMasterID;
        }

 

        private void UpdateDefaultCondimentState(DbMenuItemDetail parentDetail)
        {
            DbMenuItemDefinition itemDef = DS.ReadMenuItemDefinitionByID((int)OP.CurrentWsRvcId, parentDetail.MenuItemDefID);
            if (itemDef == null)
                return;

            DefaultCondimentData defaultCondimentData = DS.ReadDefaultCondimentData((int)OP.CurrentWsRvcId, itemDef);
            if (LogEnabled)
                this.Log("Updating default condiment state: " + defaultCondimentData.Count + " default condiments for parent");

            int i = 0;
            foreach (DbMenuItemDetail miDetail in m_ParentMiDetail.Condiments)
            {
                // correct the possible indenting error with the padding

                string detailHeader = FormatDtl("     ", i, miDetail);
                i++;

                // A condiment that is not a default cannot be at default settings. Its
                // manual-entry flag is cleared too.
                miDetail.IsDefault = defaultCondimentData.Contains(miDetail);

                if (!miDetail.IsDefault)
                {
                    miDetail.AtDefaultSettings = false;
                    miDetail.ManualCondimentEntry = false;
                }
                else
                {
                    miDetail.AtDefaultSettings = defaultCondimentData.AtDefaultSetting(miDetail, m_ParentMiClass.CondimentEntryAssumesParentCount);
                    if (LogEnabled)
                        this.Log(detailHeader + "IsDefault=" + miDetail.IsDefault + ", CondimentAtDefaultSettings=" +
                        miDetail.AtDefaultSettings + ", ManualCondimentEntry=" + miDetail.ManualCondimentEntry + 
                        ", RelativeCount=" + miDetail.RelativeCount);
                }
            }
        }

        private CommandResult CheckMenuItemAvailabilityAndUpdateSpecialCount(CountSpecification countSpecification,
                                                                            DbMenuItemDetail menuItemDetail,
                                                                            DbMenuItemClass menuItemClass)
        {
            int salesCount = 0;
            CommandResult crMenuItemCheck = GetSalesCount(countSpecification, menuItemDetail,
                                                            menuItemClass, ref salesCount);
            if (crMenuItemCheck.IsFailed)
                return crMenuItemCheck;

            // The parent's availability is checked before any special count is changed, so a
            // failure here has nothing to roll back.
            crMenuItemCheck = MenuItemAvailabilityFunctions.CheckMenuItemAvailability(OP, menuItemDetail.MenuItemDefID, salesCount);
            if (crMenuItemCheck.IsFailed)
                return crMenuItemCheck;

            Dictionary<DbMenuItemDefinition, int> updatedItemsSpecialCountList = new Dictionary<DbMenuItemDefinition, int>();
            crMenuItemCheck = MenuItemAvailabilityFunctions.UpdateMenuItemSpecialCount(OP, menuItemDetail.MenuItemDefID, 
                                                                                        salesCount, ref updatedItemsSpecialCountList);
            if (crMenuItemCheck.IsFailed)
                return crMenuItemCheck;

            // if this item is "maintain condiment sales count" and there is no count, max out pdx errors will already have
            // been handled, since it is not necessary to "update" the "specials" with a no count order on a M-C-S-C item,
            // don't bother with updating the relative details

            if (salesCount != 0 && menuItemDetail.CondimentEntryAssumesParentCount)
            {
                foreach (DbMenuItemDetail condiment in menuItemDetail.Condiments)
                {
                    // Integer arithmetic: the multiply runs before the division, so the condiment
                    // count scales with the parent. Example: condiment 3, parent 2, new sales 4
                    // gives 3*4=12, then 12/2=6. A parent SalesCount
                    // of zero throws DivideByZeroException.
                    int newCondSalesCount = condiment.SalesCount * salesCount /
                                            menuItemDetail.SalesCount;
                    crMenuItemCheck = MenuItemAvailabilityFunctions.CheckMenuItemAvailability(OP, condiment.MenuItemDefID, newCondSalesCount);
                    if (crMenuItemCheck.IsFailed)
                        break;
                    crMenuItemCheck = MenuItemAvailabilityFunctions.UpdateMenuItemSpecialCount(OP, condiment.MenuItemDefID,
                                                                            newCondSalesCount, ref updatedItemsSpecialCountList);
                    if (crMenuItemCheck.IsFailed)
                        break;
                }
                // When the parent or any condiment fails the availability check, every special
                // count changed so far is reversed. The dictionary holds both the parent and the
                // condiments already updated, so the rollback undoes all of them together.
                if (crMenuItemCheck.IsFailed)
                {
                    // first parent then condiments

                    int itemCount;
                    foreach (DbMenuItemDefinition itemDef in updatedItemsSpecialCountList.Keys)
                    {
                        // Negating the recorded amount restores the count taken in this call. The
                        // item status is then refreshed so the availability display matches the
                        // restored count.
                        Posting.Update.UpdateMiSpecialCount(OP, itemDef, -updatedItemsSpecialCountList[itemDef], out itemCount);
                        MenuItemAvailabilityFunctions.UpdateOneMenuItemStatus(
                              new MenuItemSummaryEntry(itemDef), OP);
                    }
                    return crMenuItemCheck;
                }
            }

            return CommandResult.Success;
        }

        private CommandResult GetSalesCount(CountSpecification countSpecification, DbMenuItemDetail miDetail, 
                                            DbMenuItemClass miClass, ref int count)
        {
            // the unit total and the ChildDetailPriceTotal object are operating on a copy of the dbrecord object,
            // needed to preserve the sales count of a modified item, so CalculateCountTotal counts from zero, and why
            // the difference below is done afterwards.

            // buyer beware: this item has been used in the PSA with the condiment count modified detail, but only
            // after the original, unmodified detail object has been linked into the check items (to avoid partial
            // effects of the check update).

            var miDetailCopy = new DbMenuItemDetail();
            miDetailCopy.CopyFrom(miDetail, null);
            decimal unitTotal = CalculateUnitTotal(miDetailCopy);
            var priceTotal = new ChildDetailPriceTotal(miDetailCopy, miDetailCopy.Parent as DbMenuItemDetail);
            CommandResult crUpdateFailed = CalculateCountTotal(priceTotal, countSpecification, miClass, unitTotal);
            if (crUpdateFailed.IsFailed)
                return crUpdateFailed;

            // The copy's count is built from zero, so subtracting the detail's current count gives
            // only the change. Example: the detail holds 2 and the new total is 5, so 3 more are
            // checked against stock.
            count = priceTotal.SalesCount - miDetail.SalesCount;
            return CommandResult.Success;
        }
    } // class MenuItemOrderer
} // namespace Elmetor.Ops.Operations
