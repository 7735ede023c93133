using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using DG = Elmetor.PosCore.DataStore.DbGenerator.DbTableColumns;
using Elmetor.Ops.Common;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using EErrorIds = Elmetor.Ops.OpsText.EErrorIds;

namespace Elmetor.Ops.Operations
{
    /// <summary>
    /// Find a menu item in the application state, then toggle it if condiment groups and inc_style allow.
    /// </summary>
    internal partial class MenuItemOrderer
    {
        /// <summary>
        /// will return a success if they don't exist or if there is condiment group limit remaining
        /// </summary>
        /// <returns></returns>
        private CommandResult CheckForcedCondimentGroupLimits(DbMenuItemDetail condimentDetail, int condimentGroup)
        {
            DbRequiredCondiment forcedCondiment = GetForcedCondiment(condimentDetail, condimentGroup, true);
            int condimentDetailSameGroupSalesCount = GetSameCondimentGroupDetailCount(condimentDetail);

            //no forced condiment for the item.  that's ok
            if (forcedCondiment == null)
            {
                return CommandResult.Success;
            }

            //no room remaining for more items in the condiment group
            if (condimentDetailSameGroupSalesCount >= forcedCondiment.MaximumValue)
            {
                return new CommandResult(EErrorIds.CondimentGroupFull, m_ParentCondimentsSage.FindGroupName(forcedCondiment.Number));
            }

            //are we going to exceed the group limit
            int RemainingInGroup = forcedCondiment.MaximumValue - condimentDetailSameGroupSalesCount;
            // The whole absolute sales count of the new condiment must fit in what is left. With a
            // maximum of 3 and 2 already counted, 1 remains, so a condiment entered with a count
            // of 2 is refused rather than partly accepted.
            if (condimentDetail.AbsoluteSalesCount > RemainingInGroup)
            {
                return new CommandResult(EErrorIds.MaximumCondimentGroupExceeded);
            }
        
            return CommandResult.Success;
            
        }

        private int GetSameCondimentGroupDetailCount(DbMenuItemDetail condDetail)
        {
            int result = 0;

            //find all the detail records in the condiment group of the condimentDetail
            IEnumerable<DbMenuItemDetail> SameCondimentGroupDetail = m_ParentMiDetail.Condiments.Where(
                cond => 
                { 
                    // The class is read for the current workstation revenue center, so the group
                    // membership compared here follows that revenue center's class settings.
                    DbMenuItemClass condClass = cond.GetDbMenuItemClass(OP.DataStore, (int)OP.CurrentWsRvcId);
                    DbMenuItemClass condDetailClass = condDetail.GetDbMenuItemClass(OP.DataStore, (int)OP.CurrentWsRvcId);
                    // Two condiments count as the same group when their member-of masks share any
                    // group, not only when the masks are equal.
                    return CondimentGroup.GroupsIntersect(condClass.MemberOfCondiments, condDetailClass.MemberOfCondiments);
                });

            //sum the sales count
            foreach (DbMenuItemDetail detail in SameCondimentGroupDetail)
            {
                // Condiments under a NO prefix are not eaten, so they take no room in the group.
                // Holding a default frees a slot for a different choice.
                if (!detail.ModifiedByTheNoPrefix)
                    result += detail.AbsoluteSalesCount;
            }

            return result;
        }

        private DbRequiredCondiment GetForcedCondiment(DbMenuItemDetail condDetail, int condimentGroup, bool ifZeroFindFirstAvailable)
        {
            List<RequiredCondimentBucket> buckets = m_ParentCondimentsSage.RequiredBucketsForCondiment(condDetail);

            if (buckets != null && buckets.Count > 0)
            {
                //if zero, then find the first available group
                if (condimentGroup == 0 && ifZeroFindFirstAvailable)
                {
                    return buckets[0].Definition;
                }

                // A group number that is not among the condiment's required buckets gives null,
                // which the limit check treats as no limit.
                RequiredCondimentBucket targetBucket = buckets.FirstOrDefault(bucket => bucket.Definition.Number == condimentGroup);
                if (targetBucket != null)
                {
                    return targetBucket.Definition;
                }
            }

            return null;
        }

        private bool ProcessPlainIfTheCondimentIsADefault(DbMenuItemDetail condimentDetail)
        {
            // Process PLAIN prefix that is added on EACH SELECTION (toggle/replace/increment)
            if (m_ParentMiDetail.ModifiedByThePlainPrefix)
            {
                // is there condiment with such DEF and WHICH IS NOT PLAIN (first condiment)?
                DbMenuItemDetail plainCondDetail = m_ParentMiDetail.Condiments.FirstOrDefault(cond => DetailSameDefinition(condimentDetail, cond));

                if (plainCondDetail == null)
                {
                    // we may add PLAIN ONLY if the condiment being selected is NOT FIRST ALLOWED (default) condiment
                    if (DS.ReadDefaultCondimentData((int)OP.CurrentWsRvcId, m_ParentMiDefinition).FindDefaultCondimentEntry(condimentDetail) != null)
                    {
                        // this will add PLAIN condiment to our item
                        AddCondimentToCheckAndSortedDetail(m_ParentMiDetail, condimentDetail);

                        // there's no need to process the condiment further
                        return true;
                    }
                }
                else
                {
                    //second/third/fourth (...) condiment being selected
                    DefaultCondimentData defaultCondData = DS.ReadDefaultCondimentData((int)OP.CurrentWsRvcId, m_ParentMiDefinition);
                    // Only the plain defaults are kept before the lookup. A later selection that
                    // is not a plain default then removes the plain entry that was added first.
                    defaultCondData.RemoveAllButPlain();

                    // are we selecting DEFAULT condiment now?
                    if (defaultCondData.FindDefaultCondimentEntry(condimentDetail)==null)
                    {
                        // this will remove PLAIN condiment when we are selecting second/third/last condiment
                        RemoveCondimentFromCheckAndSortedDetail(m_ParentMiDetail, plainCondDetail);

                        // there's no need to process the condiment further
                        return true;
                    }
                }
            }
            return false;
        }

        private DbMenuItemDetail MoveToCurrentRoundIfNecessary(DbMenuItemDetail detail)
        {
            bool isParent = detail == m_ParentMiDetail;
            DbMenuItemDetail result = CS.MoveToCurrentRoundIfNecessary(detail, OP);

            // Moving to the current round can return a different detail object. The cached parent
            // and its condiment sage are rebuilt from that object, so bucket state is not read
            // from the old round's detail.
            if (isParent)
            {
                m_ParentMiDetail = result;
                m_ParentCondimentsSage = new CondimentsSage();
                m_ParentCondimentsSage.Initialize(OP, m_ParentMiDetail);
            }

            return result;
        }

        private CommandResult AddTableServiceCondimentToCheck(DbMenuItemDetail condimentDetail, ref bool reSort)
        {
            CS.CachedPrefix = null;

            // A condiment that already carries a defined prefix type returns success with no
            // forced or allowed checks. Those checks have already run when the prefix was set.
            if (condimentDetail.PrefixType.AnyDefinedPrefixType())
            {
                // This prefix was added either in ADDCONDIMENT or SETPREFIX command, it was already checked
                return CommandResult.Success;
            }

            // A parent from a previous round is moved into the current round before any condiment
            // is attached. This keeps the new entry in the round now being entered.
            if (m_ParentMiDetail.PrevRnd)
            {
                m_ParentMiDetail = MoveToCurrentRoundIfNecessary(m_ParentMiDetail);
            }

            CommandResult rc;
            // Forced condiments go through the required bucket rules: ordering, limits and the
            // replacement of NO entries. All other condiments follow the item class's ordering
            // style.
            if (m_ParentCondimentsSage.CondimentIsForced(condimentDetail))
            {
                rc = AddRequiredCondimentToCheck(condimentDetail, ref reSort);
            }
            else
            {
                rc = AddAllowedCondimentToCheck(condimentDetail, ref reSort);
            }
            return rc;
        }

        private CommandResult AddPrefixToCondimentParent(DbMenuItemDetail parentCondiment, DbMenuItemDetail prefixCondiment)
        {
            if (prefixCondiment == null || parentCondiment == null)
                return CommandResult.Success;

            // A prefix is attached only when the prefix detail is a prefix condiment and the
            // target is itself a condiment. Anything else is quietly accepted unchanged.
            if (!prefixCondiment.PrefixCondiment || !parentCondiment.Cndmnt)
                return CommandResult.Success;
            
            switch (prefixCondiment.PrefixType)
            {
                case PrefixCategory.Plain:
                    AddCondimentToCheckAndSortedDetail(parentCondiment, prefixCondiment);
                    break;

                case PrefixCategory.Add:
                case PrefixCategory.Extra:
                    AddCondimentToCheckAndSortedDetail(parentCondiment, prefixCondiment);
                    break;

                case PrefixCategory.No:
                    AddTheNoCondimentToCheckAndSortedDetail(parentCondiment, prefixCondiment);
                    break;
            }

            CS.CachedPrefix = null;
            // After any prefix is attached the cached prefix is cleared and the check detail is
            // flagged for sorting, so the prefix lines up with its condiment. An unknown prefix
            // type attaches nothing but still reports success.
            CS.DoSortCheckDetail = true;

            return CommandResult.Success;
        }

        private CommandResult AddRequiredCondimentToCheck(DbMenuItemDetail condDetail, ref bool reSort)
        {
            CommandResult rc = CommandResult.Success;
            List<RequiredCondimentBucket> buckets = m_ParentCondimentsSage.RequiredBucketsForCondiment(condDetail);
            if (LogEnabled)
            {
                Log("AddRequiredCondimentToCheck required buckets:");
                foreach (RequiredCondimentBucket bucket in buckets)
                {
                    Log("   Bucket: {0}", bucket.ToString());
                }
            }

            // With out-of-order entry turned off, every required group numbered below the target
            // must already be satisfied. A condiment outside every required bucket is refused
            // here.
            if (!CS.RvcParm.Confirm.PermitRequiredCondimentsToBeEnteredOutOfOrder)
            {
                if (buckets.Count == 0)
                {
                    return new CommandResult(EErrorIds.ItemMayNotBeModified);
                }
                int CondimentGroup = buckets[0].Definition.Number;
                // An explicitly chosen group overrides the condiment's first bucket as the point
                // up to which earlier groups must be satisfied.
                if (m_CondimentGroup != 0)
                {
                    CondimentGroup = m_CondimentGroup;
                }
                Log("AddRequiredCondimentToCheck checking if any unsatisfied groups before {0}", CondimentGroup);
                foreach (RequiredCondimentBucket otherBucket in m_ParentCondimentsSage.RequiredDetailBuckets.Values)
                {
                    Log("    Checking {0}", otherBucket.Definition.Number);
                    // The early break relies on the required detail buckets being enumerated in
                    // ascending group number.
                    if (otherBucket.Definition.Number >= CondimentGroup)
                    {
                        break; //optimization to stop looping as soon as we get to the group we're looking for
                    }
                    if (!otherBucket.Satisfied)
                    {
                        //this is the bad case.  there is an unsatisfied required condiment before the one we are targeting
                        return new CommandResult(EErrorIds.CondimentGroupNotReady, m_ParentCondimentsSage.FindGroupName(otherBucket.Definition.Number));
                    }
                }
            }

            // When a group was named, only that bucket is tried and no other bucket is searched. A
            // condiment that does not belong to the named group fails with the group number.
            if (m_CondimentGroup != 0)
            {
                Log("AddRequiredCondimentToCheck condiment group specified: {0}", m_CondimentGroup);
                RequiredCondimentBucket bucket = buckets.FirstOrDefault(aBucket => aBucket.Definition.Number == m_CondimentGroup);
                if (bucket != null)
                {
                    return AddRequiredCondiment(bucket, condDetail, false, ref reSort);
                }
                return new CommandResult(EErrorIds.InvalidCondimentGroup, m_CondimentGroup);
            }

            Log("AddRequiredCondimentToCheck: searching for next bucket");
            foreach (RequiredCondimentBucket bucket in buckets)
            {
                // Each bucket is tried in turn with full-testing on. A full bucket answers Next,
                // so the search moves on, and any other result ends the search. When every bucket
                // is full, the item may not be modified.
                rc = AddRequiredCondiment(bucket, condDetail, true, ref reSort);
                if (!rc.IsNext)
                {
                    return rc;
                }
            }

            return new CommandResult(EErrorIds.ItemMayNotBeModified);
        }

        /// <summary>
        /// Create a DbMenuItemDetail object from parent Groups menuItems only if the groups are in scope
        /// For prefixes, we need to find which prefix is allowed/present in the parent groups
        /// </summary>
        /// <param name="prefixType"></param>
        /// <returns></returns>
        private DbMenuItemDetail CreatePrefixCondimentFromParentGroups(PrefixCategory prefixType)
        {
            // now check if the condiment group that currently has our Master item parent also contains the SPECIFIED prefix

            // setting up master level detail screen lookup filter for screen lookup group
            Elmetor.PosCore.Common.Classes.ScreenLookupFilter osfl = new Elmetor.PosCore.Common.Classes.ScreenLookupFilter();
            osfl.Selection = Elmetor.PosCore.Common.Classes.ScreenLookupFilterType.MasterMenuRecords;
            // The parent detail link is read before the null test below, so a null parent fails
            // here before that test is reached.
            osfl.GenericLookupKey = m_ParentMiDetail.DetailLink;

            if (m_ParentMiDetail != null)
            {
                osfl.MainMenuLevel = (int)m_ParentMiDetail.MainMenuLvlIndex;
                osfl.SubMenuLevel = (int)m_ParentMiDetail.SubMenuLvlIndex;
            }

            // Get menu structure groups
            List<OpsScreenLookupGroupData> groupList = OP.OpsContext.GetScreenLookup(osfl);
            foreach (OpsScreenLookupGroupData group in groupList)
            {
                foreach (DbRecordBase dbRecordBase in group.Records)
                {
                    DbMenuItemDefinition menuItemDefinition;

                    menuItemDefinition = dbRecordBase as DbMenuItemDefinition;
                    if (menuItemDefinition != null)
                    {
                        // check, if the def item has right prefix type
                        if (OP.DataStore.ReadMenuItemClassByNum((int)OP.CurrentWsRvcId, menuItemDefinition.MenuItemClassObjNum).PrefixType == prefixType)
                        {
                            //we found it in the parent group hierarchy, we are done searching the list
                            MenuItemInstanceData MiData = new MenuItemInstanceData();
                            DbMenuItemMaster MiMaster = OP.DataStore.ReadMenuItemMasterByID(menuItemDefinition.MenuItemMasterID);
                            if (ReadMenuItemInfo(MiMaster, MiData).IsSuccess)
                            {
                                MenuItemNumberParameters MiNumberParameters = new MenuItemNumberParameters(0);
                                CountSpecification CountInfo = new CountSpecification();
                                // The prefix detail is always built with a count of one and a zero
                                // number parameter. The prefix count does not follow the condiment
                                // it marks.
                                CountInfo.Read(1.0M);
                                AssembleMenuItemData(MiData, CountInfo, MiNumberParameters);
                                return CreateMenuItemDetail(MiData);
                            }
                        }
                    }
                }
            }
            return null;
        }

        private CommandResult AddRequiredCondiment(RequiredCondimentBucket reqBucket, DbMenuItemDetail condDetail, bool testFull, ref bool reSort)
        {
            CommandResult rc = CommandResult.Success;

            // A full bucket still takes the condiment when the group allows exactly one choice. A
            // different condiment replaces the held one, and the same condiment toggles it off.
            if (reqBucket.Full)
            {
                //if the condiment group is full, see if the single condiment
                //in the bucket is mismatched, replace. or the same, toggle
                if (reqBucket.IsMinMax1 && !reqBucket.Contains(condDetail.MenuItemDefID))
                {
                    //for a single do only if the condiment multiplier
                    //is single (e.g. avocado), otherwise do the multiplier
                    //instead of replacing so we don't get unexpected results
                    if (m_ParentMiClass.CondimentEntryAssumesParentCount ||
                        Math.Abs(m_ParentMiDetail.SalesCount) <= 1)
                    {
                        if (LogEnabled)
                        {
                            Log("AddRequiredCondiment replacing/toggling in condiment group {0}", reqBucket.ToString());
                        }
                        condDetail.CondimentGroup = reqBucket.Definition.Number;
                        condDetail.RequiredCondiment = true;
                        return ToggleRequiredCondiment(condDetail, ref reSort, reqBucket);
                    }
                }
                // Next lets the caller try the condiment's next required bucket instead of failing
                // on the first full one.
                if (testFull)
                {
                    return CommandResult.Next;
                }


                return new CommandResult(EErrorIds.CondimentGroupFull, m_ParentCondimentsSage.FindGroupName(reqBucket.Definition.Number));
            }

            rc = DoMinMaxCheckAndAutofill(reqBucket, condDetail);
            if (rc.IsFailed)
            {
                return rc;
            }

            if (LogEnabled)
            {
                Log("AddRequiredCondiment adding to condiment group {0}", reqBucket.ToString());
            }
            //the bucket has room for the new condiment, replace the no or add to the bucket

            DbMenuItemDetail detailToReplace = reqBucket.ItemsInTheNoState.FirstOrDefault();
            reSort = false;
            condDetail.CondimentGroup = reqBucket.Definition.Number;
            condDetail.RequiredCondiment = true;

            // The repricing check runs after the group number and required flag are set, because
            // it may depend on them. A failure stops the condiment before it reaches the check.
            rc = reqBucket.CheckToRepriceForcedCondiment(condDetail, OP);
            if (rc.IsFailed)
                return rc;

            if (detailToReplace != null)
            {
                ReplaceCondiment(m_ParentMiDetail, detailToReplace, condDetail, true);
            }
            else
            {
                AddCondimentToCheckAndSortedDetail(m_ParentMiDetail, condDetail);
            }
            // Handle NO, ADD and EXT prefixes if the condiment being selected is not marked as default
            // we need to know if condiment being added is NOT the default in order to add prefix
            if (!condDetail.IsDefault || condDetail.IsDefaultReplacement)
            {
                PrefixThisCondimentWithAdd(condDetail);
            }

            return CommandResult.Success;
        }

        private CommandResult RemoveAllPrefixesForThisCondiment(DbMenuItemDetail condimentOnTheCheck)
        {
            if (condimentOnTheCheck != null)
            {
                condimentOnTheCheck.Condiments.RemoveAll(item => item.PrefixType.AnyDefinedPrefixType());

                return CommandResult.Success;
            }

            return CommandResult.Cancelled;
        }

        private CommandResult RemoveTheNoForThisCondiment(DbMenuItemDetail condDetail)
        {
            DbMenuItemDetail condimentOnTheCheck = m_ParentMiDetail.Condiments.FirstOrDefault(cond => DetailSameDefinition(condDetail, cond));
            // Only a condiment currently held with NO is restored. Its price returns to the
            // current level before the NO prefix is removed, so the price matches the restored
            // state.
            if (condimentOnTheCheck != null && condimentOnTheCheck.ModifiedByTheNoPrefix)
            {
                RePriceItemToCurrentLevel(condimentOnTheCheck);

                // Remove the NO prefixes .
                condimentOnTheCheck.Condiments.RemoveAll(item => item.PrefixType == PrefixCategory.No);

                condimentOnTheCheck.Substituted = false;
                // check if we have an ADD prefix follows the NO
                int index = m_ParentMiDetail.Condiments.IndexOf(condimentOnTheCheck) + 1;
                // A substitution entry directly after the restored condiment is dropped. Otherwise
                // the condiment would print twice.
                if (m_ParentMiDetail.Condiments.Count > index && m_ParentMiDetail.Condiments[index].ModifiedByTheSubPrefix)
                {
                    // And remove it to prevent duplicate printing of the condiment
                    m_ParentMiDetail.Condiments.RemoveAt(index);
                }
                OP.OpsContext.UpdateCurrentSelectedItem = true; // Update check view
                return CommandResult.Success;
            }

            return CommandResult.Cancelled;
        }

        private CommandResult PrefixThisCondimentWithNoOrRemoveIt(DbMenuItemDetail condDetail)
        {
            DbMenuItemDetail condimentOnTheCheck = m_ParentMiDetail.Condiments.FirstOrDefault(cond => DetailSameDefinition(condDetail, cond));

            if (condimentOnTheCheck != null)
            {
                // this condiment was added because it was previously added, like this in the item:  double cheese,hold
                // removing it by adding hold
                if (condimentOnTheCheck.ModifiedByTheSubPrefix || !condimentOnTheCheck.IsDefault)
                {
                    int indexOfPrevCondiment = m_ParentMiDetail.Condiments.IndexOf(condimentOnTheCheck) - 1;
                    // The index is one below the condiment's position, so the first condiment has
                    // no previous entry. The bound test skips the reset when the index is -1.
                    if (m_ParentMiDetail.Condiments.Count > indexOfPrevCondiment && indexOfPrevCondiment >= 0)
                    {
                        //resetting the sustitute so the user can add it back and have the sub prefix come back too
                        m_ParentMiDetail.Condiments[indexOfPrevCondiment].Substituted = false;
                    }

                    RemoveCondimentFromCheckAndSortedDetail(m_ParentMiDetail, condimentOnTheCheck);
                    return CommandResult.Success;
                }
                // this condiment was added because it was the parent master associated default items, like small comes with fries
                // removing it by adding hold
                else if (condimentOnTheCheck.ModifiedByTheNoPrefix)
                {
                    return RemoveTheNoForThisCondiment(condimentOnTheCheck);
                }
                else
                {
                    RemoveAllPrefixesForThisCondiment(condimentOnTheCheck);

                    DbMenuItemDetail condDetailPrefix = CS.CachedPrefix;
                    // A cached NO prefix is reused. Any other cached prefix is ignored, and a NO
                    // prefix is looked for in the parent's screen groups.
                    if (condDetailPrefix == null || condDetailPrefix.PrefixType != PrefixCategory.No)
                    {
                        // now check if the condiment group that currently has our Master item parent also contains the hold prefix
                        condDetailPrefix = CreatePrefixCondimentFromParentGroups(PrefixCategory.No);
                    }

                    if (condDetailPrefix != null)
                    {
                        // prefix found, invoke COND CMD cmder
                        return AddPrefixToCondimentParent(condimentOnTheCheck, condDetailPrefix);
                    }
                }
            }

            return CommandResult.Cancelled;
        }

        private CommandResult PrefixThisCondimentWithAdd(DbMenuItemDetail condDetailParent)
        {
            // An item with no default condiments never gets ADD prefixes, because every condiment
            // on it is already an addition.
            bool
                hasDefaults = DS.ReadDefaultCondimentData((int)OP.CurrentWsRvcId, m_ParentMiDefinition).Count > 0; // Check for default condiments first


            if (condDetailParent != null
              && !condDetailParent.IsDefault // the condiment was not marked as default, we need it for decision to perform the change
              && hasDefaults) // no default condiments, it means that "ADD" should not be applied
            {
                // now check if the condiment group that currently has our Master item parent also contains the ADD prefix
                DbMenuItemDetail condimentDetailAdd = CreatePrefixCondimentFromParentGroups(PrefixCategory.Add);

                if (condimentDetailAdd != null)
                {
                    // prefix found, add the prefix to the condiment parent
                    return AddPrefixToCondimentParent(condDetailParent, condimentDetailAdd);
                }
            }

            return CommandResult.Cancelled;
        }

        private CommandResult ToggleRequiredCondiment(DbMenuItemDetail condDetail, ref bool reSort, RequiredCondimentBucket reqCondBucket)
        {
            CommandResult rc = CommandResult.Success;
            // An empty bucket or the same definition goes to the toggle path. Otherwise the first
            // held item is replaced, which is enough only because this path is used for
            // single-choice groups.
            if (reqCondBucket.Items.Count == 0 || reqCondBucket.Contains(condDetail.MenuItemDefID))
            {
                Log("ToggleRequiredCondiment adding new item or toggling existing");
                rc = ToggleMenuItem(condDetail, ref reSort);
            }
            else
            {
                Log("ToggleRequiredCondiment replacing different item in condiment group");
                DbMenuItemDetail oldCondDetail = reqCondBucket.Items[0];
                ReplaceCondiment(m_ParentMiDetail, oldCondDetail, condDetail, true);
            }
            // reSort is cleared after either path, so the caller does not sort again after the
            // toggle or replacement.
            reSort = false;
            return rc;
        }
        /// <summary>
        /// This function is called ONLY if the selected condiment is explicitly allowed by each dimension.
        /// This also will call check for following objects: 1. Does the item allow this condiment? - CHECK a) objnum is allowed, b)condiment group is allowed, c) multy dimension
        ///                                                  2. Do any of the groups of the condiment being selected match our item condiment groups? - CHECK
        ///                                                  3. Do the condiments of the parent item allow to choose this condiment? - CHECK
        /// </summary>
        /// <param name="condimentDetail"></param>
        /// <param name="reSort"></param>
        /// <returns></returns>
        private CommandResult AddAllowedCondimentToCheck(DbMenuItemDetail condimentDetail, ref bool reSort)
        {
            CommandResult rc = m_ParentCondimentsSage.CheckAllowedCondimentValidForParent(condimentDetail);
            if (!rc.IsSuccess)
                return rc;

            if (LogEnabled)
            {
                Log("AddAllowedCondimentToCheck, condiment ordering type {0}", m_MiData.MiClass.CondimentOrderingType.ToString());
            }
            // The ordering style of the condiment's own class decides how it combines with entries
            // already on the parent.
            switch (m_MiData.MiClass.CondimentOrderingType)
            {
                case CondimentOrderingType.Stacking:
                    reSort = false;
                    AddCondimentToCheckAndSortedDetail(m_ParentMiDetail, condimentDetail);
                    rc = CommandResult.Success;
                    break;
                case CondimentOrderingType.Replacement:
                    rc = ReplaceMenuItemByCondimentGroup(condimentDetail);
                    break;
                case CondimentOrderingType.ReplaceMaster:
                    rc = ReplaceMenuItemByMasterGroup(condimentDetail);
                    break;
                case CondimentOrderingType.SalesCount:
                    rc = IncrementMenuItem(condimentDetail, ref reSort);
                    break;
                case CondimentOrderingType.Toggle:
                    rc = ToggleMenuItem(condimentDetail, ref reSort);
                    break;
                default:
                    rc = new CommandResult(EErrorIds.CondimentOrderStyleIsInvalid, m_MiData.MiClass.CondimentOrderingType.ToString());
                    break;
            }

            // The result of the ordering branch is returned to the caller.
            return rc;
        }

        private bool CheckCondimentAllowed(DbMenuItemClass parentClass, DbMenuItemClass condimentClass, string prefix)
        {
            if (!CondimentGroup.GroupsIntersect(parentClass.AllowedCondiments, condimentClass.MemberOfCondiments))
            {
                if (LogEnabled)
                {
                    Log(prefix + "Parent class " + Format(parentClass) + " does not allow condiment " + Format(condimentClass));
                    Log(prefix + "allowed parent condiment: " + parentClass.AllowedCondiments);
                    Log(prefix + "member child condiments:  " + condimentClass.MemberOfCondiments);
                }
                return false;
            }
            return true;
        }

        private bool DetailSameDefinition(DbMenuItemDetail condDetail1, DbMenuItemDetail condDetail2)
        {
            if (condDetail1.MenuItemDefID == condDetail2.MenuItemDefID &&
                condDetail1.MenuItemPriceID == condDetail2.MenuItemPriceID )
            {
                return true;
            }
            return false;
        }
        private bool DetailSameDefinition(DbMenuItemDefinition def, DbMenuItemPrice price, DbMenuItemDetail condDetail2)
        {
            if (def.MenuItemDefID == condDetail2.MenuItemDefID)
            {
                // A null price matches any price of the same definition, so a definition-only
                // lookup can find an entry whatever its price level.
                if (price == null || price.MenuItemPriceID == condDetail2.MenuItemPriceID )
                {
                    return true;
                }
            }
            return false;
        }
        private bool DetailHasSameCondimentGroup(DbMenuItemDetail condDetail1, DbMenuItemDetail condDetail2)
        {
            if (!condDetail1.Cndmnt || !condDetail2.Cndmnt)
            {
                return false;
            }

            // These class lookups use the configured revenue center, unlike the group count above,
            // which uses the current workstation revenue center.
            DbMenuItemClass detailClass1 = condDetail1.GetDbMenuItemClass(OP.DataStore, (int)CS.RvcConfig.RevCtrID);
            DbMenuItemClass detailClass2 = condDetail2.GetDbMenuItemClass(OP.DataStore, (int)CS.RvcConfig.RevCtrID);

            if (detailClass1 == null || detailClass2 == null)
            {
                return false;
            }

            return CondimentGroup.GroupsIntersect(detailClass1.MemberOfCondiments, detailClass2.MemberOfCondiments);
        }

        /// <summary>
        /// Checks to see if the condDetail1 is the same sales count and def as the condDetail2
        /// </summary>
        /// <param name="condDetail1">the first detail to check against the second</param>
        /// <param name="condDetail2">the second detail in the check</param>
        /// <param name="prefix">used for logging</param>
        /// <param name="removeIfSame">if true, it removes condDetail2 from the check if condDetail1 is the same sales count and
        /// definition id.  used in cases where you want to re-add an item</param>
        /// <param name="removed">set to true if there was a match and we removed</param>
        /// <returns>returns true if it was the same sales count and was the same menu item definition, false if not</returns>
        private bool RemoveIfSameDetailByDefinition(DbMenuItemDetail condDetail1, DbMenuItemDetail condDetail2, string prefix, bool removeIfSame, out bool removed)
        {
            removed = false;
            // A match needs the same whole count, numerator, denominator, definition and price. A
            // half portion of the same condiment is therefore not treated as a reorder.
            if (condDetail1.SalesCount == condDetail2.SalesCount)
            {
                if (condDetail1.Numerator == condDetail2.Numerator && condDetail1.Denominator == condDetail2.Denominator)
                {
                    if (DetailSameDefinition(condDetail1, condDetail2))
                    {
                        if (removeIfSame)
                        {
                            Log("{0}item reordered, removing", prefix);
                            // Removal goes straight through the guest check.
                            CS.GuestCheck.RemoveCondiment(m_ParentMiDetail, condDetail2);
                            removed = true;
                        }
                        else
                        {
                            Log("{0}item reordered, ignoring", prefix);
                        }
                        return true;
                    }
                }
                else
                {
                    Log("SalesCount Same but Fractional Part Different");
                }
            }
            return false;
        }

        private CommandResult ReplaceMenuItemByCondimentGroup(DbMenuItemDetail newCondDetail)
        {
            Log("ReplaceMenuItemByCondimentGroup - searching condiments with condiment mask {0}", m_MiData.MiClass.MemberOfCondiments);

            int index = 0; // for logging

            // the condiment group of this menu item class intersects with one of the existing condiment groups
            // on the item's check detail that are not required condiments (like meats)
            foreach (DbMenuItemDetail oldCondDetail in m_ParentMiDetail.Condiments)
            {
                string oldPrefix = "";
                if (LogEnabled)
                {
                    oldPrefix = FormatDtl("ReplaceMenuItemByCondimentGroup", index, oldCondDetail);
                }
                index++;

                MiData oldCondMiData = new MiData();
                // An existing condiment whose definition cannot be read stops the whole
                // replacement with an error, and nothing is added.
                if (!oldCondMiData.Read(OP,oldCondDetail.DbKeyMenuItemDefID))
                {
                    return new CommandResult(EErrorIds.MenuItemMasterIDIsInvalid,oldCondMiData.LastResult);
                }

                bool removed;
                // The old entry's class decides the outcome of a repeat press. Removing it turns
                // the press into a toggle off; otherwise the existing entry is reused and nothing
                // new is added.
                if (RemoveIfSameDetailByDefinition(newCondDetail, oldCondDetail, oldPrefix, oldCondMiData.Class.RemoveOnSubsequentPress, out removed))
                {
                    if(!removed) //should have been removed if remove on subsequent press is on
                    {
                        m_ReusedExistingItem = true;
                        m_ReusedMiDetail = oldCondDetail;
                    }
                    return CommandResult.Success;
                }
                // Only the first entry whose condiment group intersects is replaced. Entries in
                // unrelated groups stay on the item.
                if (!CondimentGroup.GroupsIntersect(m_MiData.MiClass.MemberOfCondiments, oldCondMiData.Class.MemberOfCondiments))
                {
                    if (LogEnabled)
                    {
                        Log(oldPrefix + "condiment group doesn't intersect: " + oldCondMiData.Class.MemberOfCondiments);
                    }
                    continue;
                }

                if (LogEnabled)
                {
                    Log(oldPrefix + "replacing item whose condiment group intersects");
                }
                ReplaceCondiment(m_ParentMiDetail, oldCondDetail, newCondDetail, true);
                return CommandResult.Success;
            }
            if (LogEnabled)
            {
                Log("ReplaceMenuItemByCondimentGroup - could not find match, adding item");
            }
            // A condiment added fresh gets the current serving period's tax mask before it joins
            // the check, because replacement never reaches this point.
            CS.CurrentServingPeriod.ApplyTaxMask(newCondDetail);
            CS.GuestCheck.AddNewCondiment(m_ParentMiDetail, newCondDetail);
            return CommandResult.Success;
        }
    }
}
