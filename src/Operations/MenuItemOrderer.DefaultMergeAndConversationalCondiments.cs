using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;

namespace Elmetor.Ops.Operations
{
    internal partial class MenuItemOrderer
    {
        private CommandResult MergeWithDefaultCondiments(DbMenuItemDetail parentDetail)
        {
            CommandResult result;
            DbMenuItemDefinition mid = DS.ReadMenuItemDefinitionByID(
                                            (int)OP.CurrentWsRvcId,
                                            parentDetail.MenuItemDefID);

            // A parent with no definition for this revenue center has no defaults to merge, so the
            // merge counts as done.
            if (mid == null)
            {
                return CommandResult.Success;
            }

            DefaultCondimentData defaultCondimentData =
                 DS.ReadDefaultCondimentData((int)OP.CurrentWsRvcId, mid);

            if (LogEnabled)
            {
                Log("Merging existing condiments with default condiments: {0} defaults condiments to inspect for {1}",
                    defaultCondimentData.Count, Format(parentDetail));
            }

            var condimentDetailToRemove = new List<DbMenuItemDetail>();
            int index = 0;

            // First, the current condiments must merge with any defaults
            foreach (DbMenuItemDetail condDetail in parentDetail.Condiments)
            {
                // The index is used only to indent log lines; it has no effect on the merge.
                MergeWithDefaultCondiment(condDetail, defaultCondimentData, condimentDetailToRemove, index++);
            }

            // Next remove any defaults that were updated during this merge.
            foreach (DbMenuItemDetail condDetail in condimentDetailToRemove)
            {
                // Removal happens after the loop because removing while enumerating Condiments
                // would change the collection during iteration. Note that this removes from
                // m_ParentMiDetail, not from parentDetail.
                CS.GuestCheck.RemoveCondiment(m_ParentMiDetail, condDetail);
            }

            // Now we must add any defaults remaining.
            result = AddDefaultCondiments(mid, parentDetail, defaultCondimentData);
            if (result.IsFailed)
            {
                return result;
            }

            // After all the defaults are done we must check them again
            // against any condiment matches and update the total 
            // to ensure we only charge one condiment of a particular type
            // when a default condiment has been incremented.
            // For instance, suppose we have two cheeses as defaults (DC = 2)
            // if we add a third cheese then one must change due to the default
            // count incrementing by 1. (DC = 3, two moved over from SC, one must change)
            defaultCondimentData = DS.ReadDefaultCondimentData((int)OP.CurrentWsRvcId, mid);
            foreach (DbMenuItemDetail condDetail in parentDetail.Condiments)
            {
                UpdateDefaultCondimentTotal(condDetail, defaultCondimentData);

                // If we ended up making any details default after the total update
                // check them against the previously removed defaults to see if 
                // we ended up disturbing any KDS links.
                foreach (DbMenuItemDetail condRemove in condimentDetailToRemove)
                {
                    // A detail is treated as the same as a removed one only when its object
                    // number, sales count and total all match. Any difference leaves the KDS link
                    // alone.
                    if (condDetail.MiObjNum == condRemove.MiObjNum
                        && condDetail.SalesCount == condRemove.SalesCount
                        && condDetail.Total == condRemove.Total)
                    {
                        // The detail takes over the KDS link of the removed detail it replaced, so
                        // kitchen display routing is not lost.
                        condDetail.UpdateKDSLink(condRemove);
                    }
                }
            }

            // The parent detail needs to be updated
            // in case the parent was a lone default (no condiments were
            // passed to this method.)

            UpdateDefaultCondimentState(parentDetail);

            return CommandResult.Success;

        }

        private void LogMergeResult(int index, DbMenuItemDetail condDetail, string result)
        {

            if (LogEnabled)
            {
                string indent = FormatDtl("     ", index, condDetail);
                Log("{0}{1}", indent, result);
            }
        }

        // For each default condiment the existing details may be either un-modified default
        // condiments, default-modified condiments or non-default condiments.
        private void MergeWithDefaultCondiment(DbMenuItemDetail condDetail, DefaultCondimentData defaultCondimentData, List<DbMenuItemDetail> detailToRemove, int index)
        {
            FormatDtl("     ", index++, condDetail);
            // This can be null when the condiment is not a default for the new parent. The
            // branches below use it only after Contains has returned true.
            DbCondimentSetCondiment defaultCondiment = defaultCondimentData.FindDefaultCondimentEntry(condDetail);
            bool isDefault = condDetail.IsDefault;
            bool isDefaultForNewParent = defaultCondimentData.Contains(condDetail);

            if (!isDefault)
            {
                // The condiment was removed as a default for the current parent.
                if (!isDefaultForNewParent)
                {
                    // The condiment was removed as a default for the current parent and 
                    // the condiment is not a default for the new parent.
                    // Do nothing, just add the condiment to the new parent.
                    LogMergeResult(index, condDetail, "not default for current, not default for new parent");
                    return;
                }

                // The condiment was removed as a default for the current parent
                // but it is a default for the new parent.

                LogMergeResult(index, condDetail, "not default for current, default for new parent");

                condDetail.IsDefault = true;

                // A relative count is folded into the default count of the new parent.
                if (condDetail.RelativeCount > 0)
                {
                    if (LogEnabled) LogMergeResult(index, condDetail, "adjust default item by relative count (" + condDetail.RelativeCount + ")");
                    // The relative count is moved onto the new parent's default entry, and the
                    // detail is dropped so that the default is re-added with the adjusted count.
                    defaultCondimentData.OverrideRelativeCount(defaultCondiment, condDetail.RelativeCount);
                    detailToRemove.Add(condDetail);
                    return;
                }

                if (condDetail.CountManuallyEntered)
                {
                    // The detail stays on the check as a manual entry, so the matching default is
                    // taken out of the set to prevent a duplicate.
                    defaultCondimentData.Remove(condDetail);
                    condDetail.ManualCondimentEntry = true;

                    // The default must be set manually or else Assure Default Count will believe that UpdateDefaultCondimentState
                    // manually changed it and won't know how to handle the default condiment.
                    condDetail.DefaultCount = defaultCondiment.DefaultCount;
                    return;
                }
                else
                {
                    defaultCondimentData.Remove(condDetail);
                    condDetail.ManualCondimentEntry = true;

                    // The default must be set manually or else Assure Default Count will believe that UpdateDefaultCondimentState
                    // manually changed it and won't know how to handle the default condiment.
                    condDetail.DefaultCount = defaultCondiment.DefaultCount;
                    return;
                }
            }

            // The condiment was a default for the current parent.
            if (isDefault && !isDefaultForNewParent)
            {
                // Check if the condiment was default-modified as well as being removed as a
                // default for the new parent. If so, change it from being a default.
                if (condDetail.AtDefaultSettings)
                {
                    // The condiment is a default for the current parent, but not for a new parent,
                    // and the condiment is not modified so remove it as a regular condiment.
                    LogMergeResult(index, condDetail, "default for current, not for new, removing from parent");
                    // An unchanged former default has no meaning on the new parent and is dropped.
                    detailToRemove.Add(condDetail);
                }
                else
                {
                    // The condiment is a modified default for the current parent but not for a new parent
                    // so make it a regular modified condiment.
                    LogMergeResult(index, condDetail, "default modified condiment promoted to regular condiment for new parent");
                    // Its changes are kept, but it now counts as a regular condiment.
                    condDetail.IsDefault = false;
                }

                return;
            }
            // The condiment is a default for both parents.
            else if (isDefault && isDefaultForNewParent)
            {
                if (condDetail.ManualCondimentEntry)
                {
                    // The condiment is a manual entry for the current parent, and it is also a default for both.
                    // It is no longer a default-modified condiment
                    // but it is explicitly being overriden on the new parent
                    if (condDetail.RelativeCount > 0)
                    {
                        if (LogEnabled) LogMergeResult(index, condDetail, "adjust default item by relative count (" + condDetail.RelativeCount + ")");
                        defaultCondimentData.OverrideRelativeCount(defaultCondiment, condDetail.RelativeCount);
                        detailToRemove.Add(condDetail);
                        return;
                    }
                    else
                    {
                        LogMergeResult(index, condDetail, "default condiment was changed, leaving as is");

                        // The default must be set manually or else Assure Default Count will believe that UpdateDefaultCondimentState
                        // manually changed it and won't know how to handle the default condiment
                        defaultCondimentData.Remove(condDetail);
                        condDetail.DefaultCount = defaultCondiment.DefaultCount;
                    }
                }
                else if (!condDetail.ManualCondimentEntry && condDetail.AtDefaultSettings)
                {
                    // The condiment is a default modified condiment for the current parent and it is also
                    // a default for the new parent, and its default settings have not been changed
                    // Massages the data by removing the current default, and letting the new defaults add their own.
                    LogMergeResult(index, condDetail, "default condiment was not changed, replacing with default condiment for new parent");
                    // The detail is removed and the new parent's default takes its place through
                    // AddDefaultCondiments.
                    detailToRemove.Add(condDetail);
                    return;
                }
                else
                {
                    // Weird case... the condiment is a default condiment for the current parent,
                    // it's a default for the new parent, but it's not a manual entry but it was
                    // modified in an unrecognized way, so leave it as is (will not be modified as a default condiment)
                    LogMergeResult(index, condDetail, "default condiment was changed but not manually, leaving along");
                    return;
                }

                return;
            }

            // Every combination of isDefault and isDefaultForNewParent returns above, so this is
            // reached only if those branches change.
            throw new Exception(OP.Text.GetString(ECommandErrorsIds.ERR_1BC));
        }

        private void UpdateDefaultCondimentTotal(DbMenuItemDetail condMiDetail, DefaultCondimentData defaultCondimentData)
        {
            if (!condMiDetail.IsDefault)
            {
                // Not a default condiment (defaults can be modified) so there is no default accounting to modify
                return;
            }

            // Double-check to make sure that the condiment really is a default

            DbCondimentSetCondiment defaultCondimentEntry = defaultCondimentData.FindDefaultCondimentEntry(condMiDetail);

            if (defaultCondimentEntry == null)
            {
                // Something went wrong
                return;
            }

            // Preserve the current total for the log below
            decimal pDetailTotal = condMiDetail.Total;

            // Determine the number of times this particular condiment was added as a proportion of the parent
            int salesCountProp = condMiDetail.SalesCount / m_ParentMiDetail.SalesCount;
            // Voided or returned details carry negative counts, so the proportion is made positive
            // before it is compared with the positive default count.
            salesCountProp = Math.Abs(salesCountProp);

            // If the parent supports enhanced prefixes then charge for the entire sales count
            if (defaultCondimentEntry.ChargeForEntireSalesCount || m_ParentMiDetail.EnhancedPrefixSupport)
            {
                Log("UpdateDefaultCondimentTotal - charging for entire sales count ({0})", condMiDetail.Total);
            }
            else
            {
                if (salesCountProp > defaultCondimentEntry.DefaultCount)
                {
                    // Only the portion above the default is charged. With a default count of 2 and
                    // a proportion of 3, one unit is charged; at price 1.50 and parent sales count
                    // 2 the total becomes 1 * 1.50 * 2 = 3.00.
                    int chargeableAmt = salesCountProp - defaultCondimentEntry.DefaultCount;
                    DbMenuItemPrice mip = null;
                    if (condMiDetail.MenuItemPriceID != 0)
                    {
                        mip = DS.ReadMenuItemPriceByID((int)OP.CurrentWsRvcId, condMiDetail.MenuItemPriceID);
                    }

                    // When no price record is found, the existing total is kept rather than
                    // recalculated, so the log below reports the old value.
                    if (mip != null)
                        condMiDetail.Total = chargeableAmt * mip.Price * m_ParentMiDetail.SalesCount;

                    Log("UpdateDefaultCondimentTotal - sales count above default count, charging (sales {0} default {1} total {2})",
                        salesCountProp, defaultCondimentEntry.DefaultCount, condMiDetail.Total);
                }
                else
                {
                    Log("UpdateDefaultCondimentTotal - sales count at or below default count, not charging (sales {0} default {1})",
                        salesCountProp, defaultCondimentEntry.DefaultCount);
                    // Defaults at or below their default count are free, so any earlier charge is
                    // cleared.
                    condMiDetail.Total = 0;
                }
            }

            // Voided or returned condiments carry negative counts and totals.
            bool bDoBag = condMiDetail.Void;
            if (condMiDetail.Return) bDoBag = !bDoBag;
            // The sign is flipped only while the count is still positive, so a detail that is
            // already negative is not flipped back on a second pass.
            if (bDoBag && condMiDetail.SalesCount > 0)
            {
                condMiDetail.SalesCount = -condMiDetail.SalesCount;
                condMiDetail.Total = -condMiDetail.Total;
                condMiDetail.Numerator = -condMiDetail.Numerator;
            }

            // Default condiments in any way other than Assure Default Count probably won't have this information
            // so add it manually
            condMiDetail.AuthEmployeeID = m_AuthEmployeeId;
            if (m_VoidReason != null)
            {
                condMiDetail.VoidReasonID = m_VoidReason.VoidReasonID;
                condMiDetail.VoidReasonIndex = m_VoidReason.VoidReasonIndex;
            }

            if (LogEnabled)
            {
                if (condMiDetail.Total != pDetailTotal)
                {
                    Log("UpdateDefaultCondimentTotal changed total for " + Format(condMiDetail) + " from "
                        + pDetailTotal + " to " + condMiDetail.Total);
                }
            }
        }

        private CommandResult AddCondimentToCheck(DbMenuItemDetail condimentDetail)
        {
            if (condimentDetail.PrefixCondiment)
            {
                // A prefix is accepted only when the parent's condiment setup allows this menu
                // item class somewhere.
                if (!m_ParentCondimentsSage.CheckCondimentBelongsAnywhere(m_MiData.MiClass))
                {
                    return new CommandResult(EErrorIds.ERR_FUNCTIONALITY_NOT_AVAILABLE);
                }

                // A standard prefix is only cached here and takes effect on the next condiment.
                // Function prefixes fall through and are processed right away.
                if (!condimentDetail.PrefixType.FunctionPrefixType())
                {
                    if (CS.CachedPrefix == null)
                    {
                        CS.CachedPrefix = condimentDetail;
                    }
                    else
                    {
                        //A descriptor has just been read while another prefix was already cached.
                        //A descriptor is a valid secondary prefix, so cache it separately.
                        if ((CS.CachedPrefix.PrefixType == PrefixCategory.SUBPREFIX ||
                             CS.CachedPrefix.PrefixType == PrefixCategory.NO) &&
                            condimentDetail.PrefixType == PrefixCategory.DESCRIPTOR)
                        {
                            CS.CachedPrefix2 = condimentDetail;
                        }
                        else
                        {
                            CS.CachedPrefix = null;
                            CS.CachedPrefix2 = null;
                            return new CommandResult(EErrorIds.ERR_NO_SMALL_IN_PREFIX);
                        }
                    }
                    return CommandResult.Success;
                }
                else
                {
                    // No pseudo-prefix caching
                    CS.CachedPrefix = null;
                    CS.CachedPrefix2 = null;
                }
            }

            // A subprefix with no descriptor does not apply to a default condiment, so it is
            // dropped before that condiment is processed.
            if (CS.CachedPrefix != null && CS.CachedPrefix2 == null &&
                CS.CachedPrefix.PrefixType == PrefixCategory.SUBPREFIX &&
                condimentDetail.IsDefault)
            {
                CS.CachedPrefix = null;
            }

            condimentDetail.Cond1 = true;
            CommandResult crResult;
            bool reSort = true;

            // Differentiate the two processings of condiments.
            if (m_ParentMiClass.EnhancedPrefixSupport)
            {
                crResult = AddConversationalCondiment(condimentDetail, ref reSort);
            }
            else
            {
                crResult = AddTableServiceCondimentToCheck(condimentDetail, ref reSort);
            }
            if (!crResult.IsSuccess)
            {
                return crResult;
            }

            if (condimentDetail.OverideParentKdsCourse == true)
            {
                this.m_ParentMiDetail.KdsCourseNum = condimentDetail.KdsCourseNum;
            }

            if (reSort)
            {
                CS.DoSortCheckDetail = true;
            }

            // The cached prefix is attached after the condiment has been placed. A second prefix
            // is used once and then cleared.
            AddPrefixToCondimentParent(condimentDetail, CS.CachedPrefix);
            if (CS.CachedPrefix2 != null)
            {
                AddPrefixToCondimentParent(condimentDetail, CS.CachedPrefix2);
                CS.CachedPrefix2 = null;
            }

            // This is set before UpdateDefaultCondimentState so that the condiment counts as
            // user-entered when the state is recalculated.
            condimentDetail.ManualCondimentEntry = true;
            UpdateDefaultCondimentState(m_ParentMiDetail);

            return crResult;
        }

        private CommandResult AddConversationalCondiment(DbMenuItemDetail condimentDetail, ref bool reSort)
        {
            CommandResult result = CommandResult.Success;

            // A parent from a previous round is moved into the current round and its data is read
            // again before it is changed.
            if (m_ParentMiDetail.PrevRnd)
            {
                m_ParentMiDetail = MoveToCurrentRoundIfNecessary(m_ParentMiDetail);
                m_InitializationResult = ReadParentMenuItem();

                if (m_InitializationResult.IsFailed)
                {
                    return m_InitializationResult;
                }
            }

            if (m_ParentCondimentsSage.CondimentIsForced(condimentDetail))
            {
                condimentDetail.RequiredCondiment = true;
            }

            PrefixCategory ordInst = PrefixCategory.NONE;
            bool canBelongToParent;
            // Condiments that carry a defined prefix type skip the group membership check.
            if (!condimentDetail.PrefixType.AnyDefinedPrefixType())
            {
                var condimentSageData = condimentDetail.GetDbMenuItemClass(DS, (int)CS.RvcConfig.RevCtrID);
                canBelongToParent = m_ParentCondimentsSage.CheckCondimentBelongsAnywhere(condimentSageData);
            }
            else
            {
                canBelongToParent = true;
            }

            if (!canBelongToParent)
            {
                return new CommandResult(EErrorIds.ERR_ILLEGAL_CONDIMENT);
            }


            if (CS.CachedPrefix != null && CS.CachedPrefix.PrefixType.StandardPrefix())
            {
                ordInst = ProcessSpecificOrderingInstruction(condimentDetail, ref reSort);
            }
            else if (condimentDetail.PrefixType.FunctionPrefixType())
            {
                ordInst = ProcessFunctionTypePrefix(condimentDetail, ref reSort);
            }
            else
            {
                ordInst = InferOrderingInstruction(condimentDetail, ref reSort);
            }

            // NONE means the ordering instruction was fully handled, so the cached prefix must not
            // carry over to the next condiment.
            if (ordInst == PrefixCategory.NONE)
            {
                CS.CachedPrefix = null; //Release cached prefix
            }

            return result;
        }

        private PrefixCategory ProcessFunctionTypePrefix(DbMenuItemDetail condimentDetail, ref bool reSort)
        {
            // NORMAL, or any function prefix on a parent already changed by PLAIN, restores the
            // full default set from scratch.
            if (condimentDetail.PrefixType == PrefixCategory.NORMAL || m_ParentMiDetail.ModifiedByThePlainPrefix)
            {
                m_ParentMiDetail.Condiments.Clear();
                var defaultCondiments = DS.ReadDefaultCondimentData((int)OP.CurrentWsRvcId, m_ParentMiDefinition);
                AddDefaultCondiments(m_MiData.MiDefinition, m_ParentMiDetail, defaultCondiments);
                OP.OpsContext.UpdateCurrentSelectedItem = true;
            }
            else if (condimentDetail.PrefixType == PrefixCategory.PLAIN)
            {
                m_ParentMiDetail.Condiments.Clear();
                AddCondimentToCheckAndSortedDetail(m_ParentMiDetail, condimentDetail);
                // The defaultCondiments represent both plain and defaults which leads to 
                // double the default condiments.
                var defaultCondiments = DS.ReadDefaultCondimentData((int)OP.CurrentWsRvcId, m_ParentMiDefinition);
                // Both the plain and the default entries are present in the data, so keeping only
                // the plain ones avoids adding the defaults twice.
                defaultCondiments.RemoveAllButPlain();
                AddDefaultCondiments(m_MiData.MiDefinition, m_ParentMiDetail, defaultCondiments);

            }
            // This prefix cannot be cached and any cached prefix is not applicable
            return PrefixCategory.NONE;
        }

        private PrefixCategory ProcessSpecificOrderingInstruction(DbMenuItemDetail condimentDetail, ref bool reSort)
        {
            PrefixCategory ordInst = CS.CachedPrefix.PrefixType;

            var previousItem = m_ParentMiDetail.Condiments.FirstOrDefault(cond =>
            {
                return DetailSameDefinition(condimentDetail, cond);
            });

            if (previousItem != null)
            {

                var prevPrefix = previousItem.PrefixedBy;
                // The same standard prefix repeated on the same condiment does nothing.
                // Descriptors and subprefixes may be applied again.
                if (prevPrefix == CS.CachedPrefix.PrefixType &&
                    prevPrefix != PrefixCategory.DESCRIPTOR &&
                    prevPrefix != PrefixCategory.SUBPREFIX)
                {
                    ordInst = PrefixCategory.NONE;
                }

                if (ordInst == PrefixCategory.SUBPREFIX)
                {
                    //Increment SalesCount of the PrevPrefixes
                    int newCount = condimentDetail.AbsoluteSalesCount + previousItem.AbsoluteSalesCount;

                    if (previousItem.ModifiedByTheNoPrefix)
                    {
                        RemoveTheNoForThisCondiment(previousItem);
                    }

                    // If this guy has a descriptor attached, then we need to move it from the previous detail.
                    if (previousItem.ModifiedByTheDescriptorPrefix == true && previousItem.ModifiedByTheSubPrefix == false)
                    {
                        RemovePrefixFromCheckAndSortedDetail(previousItem, previousItem.PrefixedBy);

                        // We then restore non-default condiments returning to regular condiment status
                        if (previousItem.IsDefault == false)
                        {
                            AddPrefixToCondimentParent(previousItem, CS.CachedPrefix);
                        }
                    }

                    // A group limit failure is only shown to the user. The cached prefix is still
                    // cleared through ordInst.
                    CommandResult res = CheckForcedCondimentGroupLimits(condimentDetail, m_CondimentGroup);
                    if (res.IsSuccess)
                    {
                        SetChildCount(previousItem, newCount, m_MiData.MiClass, m_MiData.MiPrice);
                    }
                    else
                    {
                        OP.ShowError(res);
                    }

                    //Skip IngredientOrderingInstruction it is taken care of
                    ordInst = PrefixCategory.NONE;
                }

                if (ordInst == PrefixCategory.LESS)
                {
                    //Decrement SalesCount of the PrevPrefixes
                    int newCount = previousItem.AbsoluteSalesCount - condimentDetail.AbsoluteSalesCount;
                    // Reducing to zero or below turns the condiment into NO, or removes it,
                    // instead of leaving a zero or negative count.
                    if (newCount <= 0)
                    {
                        PrefixThisCondimentWithNoOrRemoveIt(condimentDetail);
                    }
                    else
                    {
                        SetChildCount(previousItem, newCount, m_MiData.MiClass, m_MiData.MiPrice);
                    }
                    //Skip reset of code it is taken care of
                    ordInst = PrefixCategory.NONE;
                }

                if (ordInst == PrefixCategory.DESCRIPTOR)
                {
                    //Replace in check detail
                    if (previousItem.PrefixedBy != PrefixCategory.NO)
                    {
                        RemovePrefixFromCheckAndSortedDetail(previousItem, previousItem.PrefixedBy);
                    }

                    if (previousItem.ModifiedByTheDescriptorPrefix == true)
                    {
                        RemovePrefixFromCheckAndSortedDetail(previousItem, PrefixCategory.DESCRIPTOR);
                    }

                    AddPrefixToCondimentParent(previousItem, CS.CachedPrefix);
                    CS.CachedPrefix = null; //Release cached prefix
                    //Pass reInsert to caller
                    ordInst = PrefixCategory.NONE;
                }
            }
            else
            {
                if (ordInst == PrefixCategory.NO)
                {
                    // We have been asked to replace any default condiment with the same condiment group. Essentially a replace operation.
                    var defaultCondiments = from cond in m_ParentMiDetail.Condiments
                                            where cond.IsDefault && DetailHasSameCondimentGroup(condimentDetail, cond)
                                            select cond;

                    if (defaultCondiments.Count() > 0)
                    {
                        // A default already marked NO is reused as the slot for this condiment.
                        // Substituted keeps it from being chosen again.
                        DbMenuItemDetail prevNoItem = defaultCondiments.FirstOrDefault(item => { return item.ModifiedByTheNoPrefix == true && !item.Substituted; });
                        if (prevNoItem != null)
                        {
                            condimentDetail.IsDefault = false;
                            CS.GuestCheck.InsertCondiment(m_ParentMiDetail, prevNoItem, condimentDetail);
                            prevNoItem.Substituted = true;
                            AddPrefixToCondimentParent(condimentDetail, CS.CachedPrefix);
                        }
                        else
                        {
                            DbMenuItemDetail prevMatchItem = defaultCondiments.FirstOrDefault(item => { return item.Substituted == false; });
                            if (prevMatchItem != null)
                            {
                                // Save the prefix and attach to the condiment being inserted
                                DbMenuItemDetail tempCachePrefix = CS.CachedPrefix;
                                PrefixThisCondimentWithNoOrRemoveIt(prevMatchItem);
                                prevMatchItem.Substituted = true;
                                CS.GuestCheck.InsertCondiment(m_ParentMiDetail, prevMatchItem, condimentDetail);
                                // Now attach the saved prefix
                                AddPrefixToCondimentParent(condimentDetail, tempCachePrefix);
                            }
                        }
                    }

                    CS.CachedPrefix = null; //Release cached prefix
                    ordInst = PrefixCategory.NONE;
                }

                // LESS on a condiment that is not present has nothing to reduce, so it is ignored.
                if (ordInst != PrefixCategory.LESS && ordInst != PrefixCategory.NONE)
                {
                    CommandResult res = CheckForcedCondimentGroupLimits(condimentDetail, m_CondimentGroup);

                    if (res.IsSuccess)
                    {
                        AddCondimentToCheckAndSortedDetail(m_ParentMiDetail, condimentDetail);
                    }
                    else
                    {
                        OP.ShowError(res);
                        ordInst = PrefixCategory.NONE; //Cancel cached prefix
                    }
                }
                else
                {
                    ordInst = PrefixCategory.NONE;
                }
            }

            return ordInst;
        }

        private PrefixCategory InferOrderingInstruction(DbMenuItemDetail condimentDetail, ref bool reSort)
        {
            PrefixCategory ordInst = PrefixCategory.NONE;
            // Without a cached prefix we need to determine how to replace a default menu items, deal with MIs that are at the
            // maximum for the ForcedMenuCondimentGroup or deal with the MIs being added in excess of the maximum for the ForcedCondimentGroup.

            if (ProcessPlainIfTheCondimentIsADefault(condimentDetail))
            {
                return ordInst; // No more processing needed! Add to check and sorted detail gets done for us!
            }

            DbRequiredCondiment requiredCondiment = GetForcedCondiment(condimentDetail, m_CondimentGroup, true);
            int condimentCount;
            if (requiredCondiment == null)
            {
                // This mi detail doesn't belong to a forced condiment, so it must be PrefixCategory.NO
                CommandResult crNoPref = PrefixThisCondimentWithNoOrRemoveIt(condimentDetail);

                // When NO succeeds no re-sort is needed. On failure the condiment is added as an
                // extra with a subprefix.
                reSort = crNoPref.IsSuccess;
                if (!crNoPref.IsSuccess)
                {
                    ordInst = PrefixCategory.SUBPREFIX;
                    condimentDetail.IsDefault = false;
                    CS.CachedPrefix = CreatePrefixCondimentFromParentGroups(ordInst);
                    AddCondimentToCheckAndSortedDetail(m_ParentMiDetail, condimentDetail);
                }
                return ordInst; //Return Subprefix only if it failed
            }
            else
            {

                // up to this point we know that the condiment being added to check detail belongs to the a forced condiment group.
                // Next check whether the ForcedCondimentGroup total matches the minimum (count the sales count of the condiment detail being added
                // and the total sales count of the mi detail condiments being added to the same ForcedCondimentGroup. For a property forced
                // condiment group (quantity matches max count and min count), the sales count of the mi detail condiments should be exactly equal
                // to the maximum. The default mi detail condiments are excluded from the count.
                condimentCount = GetSameCondimentGroupDetailCount(condimentDetail);

                reSort = true;
                // The group is already at its maximum, so the addition has to replace something or
                // be refused.
                if (condimentCount >= requiredCondiment.MaximumValue)
                {
                    // look for a preexisting match for the mi detail condiment
                    DbMenuItemDetail previousMatchCondiment = m_ParentMiDetail.Condiments.FirstOrDefault(cond => { return DetailSameDefinition(condimentDetail, cond); });
                    if (previousMatchCondiment != null && previousMatchCondiment.AbsoluteSalesCount == requiredCondiment.MaximumValue)
                    {
                        // For a single-choice group, setting the count back to 1 keeps the
                        // condiment, where NO would remove the group's only choice.
                        if (requiredCondiment.MinimumValue == 1 && requiredCondiment.MaximumValue == 1)
                        {
                            SetChildCount(previousMatchCondiment, requiredCondiment.MinimumValue, m_MiData.MiClass, m_MiData.MiPrice);
                        }
                        else
                        {
                            PrefixThisCondimentWithNoOrRemoveIt(previousMatchCondiment);
                        }
                    }
                    else if (requiredCondiment.MaximumValue == 1
                            && condimentDetail.AbsoluteSalesCount == 1 && !condimentDetail.IsDefault)
                    {
                        previousMatchCondiment = m_ParentMiDetail.Condiments.FirstOrDefault(cond => { return DetailHasSameCondimentGroup(condimentDetail, cond) && cond.ModifiedByTheNoPrefix == false; });

                        // Replace the condiment of the same group that is already on the parent
                        if (previousMatchCondiment != null)
                        {
                            PrefixThisCondimentWithNoOrRemoveIt(previousMatchCondiment);
                        }

                        ordInst = PrefixCategory.SUBPREFIX;
                        condimentDetail.IsDefault = false;
                        AddCondimentToCheckAndSortedDetail(m_ParentMiDetail, condimentDetail);
                    }
                    else
                    {
                        OP.ShowError(new CommandResult(EErrorIds.ERR_CONDIMENT_GROUP_IS_FULL, m_ParentCondimentsSage.FindGroupName(requiredCondiment.Number)));
                        reSort = false;
                    }
                }
                else
                {
                    // Now check if we are trying to add more condiments than we have room for, i.e. the sales count of the condiment detail would
                    // add an amount that would exceed the forced condiment total.

                    int remainingRoom = requiredCondiment.MaximumValue - condimentCount;
                    // For example, with a maximum of 2 and a count of 1, the remaining room is 1,
                    // so adding a quantity of 2 is refused.
                    if (condimentDetail.AbsoluteSalesCount > remainingRoom)
                    {
                        // ERROR: Sales Count exceeds the group count - e.g. 2 bun limit, 1 bun + 2 (2+) bun
                        OP.ShowError(new CommandResult(EErrorIds.ERR_CONDIMENTS_EXCEED_MAXIMUM));
                        reSort = false;
                    }
                    else
                    {
                        // Find previous matching condiment and increase its sales count, if not found, add it to check and sorted detail and pass SUBPREFIX to caller
                        DbMenuItemDetail previousMatchCondiment = m_ParentMiDetail.Condiments.FirstOrDefault(cond =>
                        {
                            return DetailSameDefinition(condimentDetail, cond);
                        });

                        if (previousMatchCondiment != null)
                        {
                            int newCount = condimentDetail.AbsoluteSalesCount + previousMatchCondiment.AbsoluteSalesCount;

                            //Clear the no prefix of a default condiment
                            if (previousMatchCondiment.IsDefault && previousMatchCondiment.ModifiedByTheNoPrefix)
                            {
                                RemoveTheNoForThisCondiment(previousMatchCondiment);
                            }

                            SetChildCount(previousMatchCondiment, newCount, m_MiData.MiClass, m_MiData.MiPrice);
                        }
                        else
                        {
                            ordInst = PrefixCategory.SUBPREFIX;
                            condimentDetail.IsDefault = false;

                            AddCondimentToCheckAndSortedDetail(m_ParentMiDetail, condimentDetail);
                        }
                    }
                }
            }

            // When the result is NONE, the prefix is built from that value; otherwise the
            // subprefix is cached for the next condiment.
            CS.CachedPrefix = CreatePrefixCondimentFromParentGroups(ordInst);
            return ordInst;
        }
    }
}
