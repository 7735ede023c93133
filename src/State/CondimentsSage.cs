using System;
using System.Collections.Generic;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Text;
using Elmetor.Ops.Common;
using Elmetor.Ops.CommandHandlers;
using System.Text;

namespace Elmetor.Ops.State
{
    internal class CondimentsSage
    {
        public SortedDictionary<int, RequiredCondimentBucket> RequiredDetailBuckets = new SortedDictionary<int, RequiredCondimentBucket>();
        public SortedDictionary<int, AllowedCondimentBucket> AllowedDetailBuckets = new SortedDictionary<int, AllowedCondimentBucket>();
        public List<DbMenuItemDetail> ErrorDetail = new List<DbMenuItemDetail>();

        private OpsProcessor m_OP;

        private DbMenuItemDetail m_ParentDetail;
        private DbMenuItemClass m_ParentClass;
        private List<DbScreenLookup> m_CondimentGroups;

        /// <summary>
        /// Builds the required and allowed buckets for the parent's class, then sorts each existing
        /// condiment into them. Returns false only when the parent's class cannot be read, leaving
        /// the buckets empty.
        /// </summary>
        public bool Initialize(OpsProcessor op, DbMenuItemDetail parentDetail)
        {
            m_OP = op;
            m_ParentDetail = parentDetail;

            m_ParentClass = parentDetail.GetDbMenuItemClass(m_OP.DataStore, m_OP.OpsContext.RvcID);
            if (m_ParentClass == null)
                return false;

            m_CondimentGroups = m_OP.DataStore.ReadAllScreenLookupsCached((int)m_OP.CheckSession.RvcConfig.RevCtrID, (int)Elmetor.PosCore.DataStore.WorkstationPageTypes.CondimentGroup, m_OP.WsDeviceType); 

            // Each required condiment record is keyed by its SLU index against the parent class's
            // bit sets, so a record is only used when its bit is set.
            List<DbRequiredCondiment> reqCondRecords = m_OP.DataStore.ReadRequiredCondimentsByMiClassIDCached((int)m_OP.CheckSession.RvcConfig.RevCtrID, m_ParentClass.MenuItemClassID);
            // fill in our RequiredDetailBuckets records
            if (m_ParentClass.EnhancedPrefixSupport)
            {
                // A record whose index is set in both the required and allowed sets becomes a
                // required bucket only; the else branch keeps it out of the allowed buckets.
                foreach (DbRequiredCondiment fc in reqCondRecords)
                {
                    if (m_ParentClass.RequiredCondiments.CheckBit(fc.SluIndex))
                    {
                        AddRequiredBucket(fc);
                    }
                    else if (m_ParentClass.AllowedCondiments.CheckBit(fc.SluIndex))
                    {
                        AddAllowedBucket(fc);
                    }
                }
            }
            else
            {   // this is ONLY for prefix support < E-3.1
                // Without enhanced prefix support every record becomes a required bucket, whatever
                // the class bits say.
                foreach (DbRequiredCondiment fc in reqCondRecords)
                    AddRequiredBucket(fc);
            }

            // now make sure that we have one as stated in the records above we may not have read any condiment group definitions due to legacy strange coding
            // add them as ranked groups
            if (m_ParentClass.RequiredCondiments.AnyBitsSet)
            {
                // Bits are 1-based, so the loop runs from 1 to Count inclusive.
                for (int i = 1; i <= m_ParentClass.RequiredCondiments.Count; i++)
                {
                    // Any required bit with no matching record gets a default bucket with min 1
                    // and max 1, so every required bit has a bucket.
                    if (m_ParentClass.RequiredCondiments.CheckBit(i) && !RequiredDetailBuckets.ContainsKey(i))
                    {
                        // The lookup here is by bit number, but AddRequiredBucket stores under
                        // Definition.Number, so the check matches only when the two values agree.
                        DbRequiredCondiment pseudoReqCond = new DbRequiredCondiment();
                        pseudoReqCond.SluIndex = i;
                        pseudoReqCond.MinimumValue = 1;
                        pseudoReqCond.MaximumValue = 1;
                        AddRequiredBucket(pseudoReqCond);
                    }
                }
            }
            // now make sure that we have one as stated in the records above we may not have read any condiment group definitions due to legacy strange coding
            // add them as ranked groups
            if (m_ParentClass.AllowedCondiments.AnyBitsSet)
            {
                for (int i = 1; i <= m_ParentClass.AllowedCondiments.Count; i++)
                {
                    // Allowed bits without a record get a default bucket with min 0 and max 9999,
                    // which in practice sets no upper limit.
                    if (m_ParentClass.AllowedCondiments.CheckBit(i) && !AllowedDetailBuckets.ContainsKey(i))
                    {
                        DbRequiredCondiment pseudoReqCond = new DbRequiredCondiment();
                        pseudoReqCond.SluIndex = i;
                        pseudoReqCond.MinimumValue = 0;  // btw this doesn't really come into play on an allowed cond group
                        pseudoReqCond.MaximumValue = 9999;
                        AddAllowedBucket(pseudoReqCond);
                    }
                    
                }
            }


            // process each condiment detail, placing it in the appropriate bucket
            foreach (DbMenuItemDetail condDetail in parentDetail.Condiments)
                AddCondiment(condDetail);  // this also fills in any errors into the list

            return true;
        }

        /// <summary>
        /// Builds the operator prompt for an unsatisfied required bucket. A min 1 / max 1 bucket
        /// shows only the group name. Otherwise the prompt carries the adjusted min, the adjusted
        /// max, the group name and the current item count, in that argument order.
        /// </summary>
        public string FormatPrompt(RequiredCondimentBucket bucket)
        {
            string prompt = string.Empty;
            // If the SLU index matches no condiment group screen, the name shown is "?".
            string groupname = FindGroupName(bucket.Definition.SluIndex).GetText(m_OP.CurrentLangId);

            if (bucket.IsMinMax1)
            {
                prompt = StringUtils.SafeStringFormat(m_OP.Text.GetString(OpsText.EPromptsIds.PromptCondimentGroupMinMax1, m_OP.CurrentLangId),
                    new object[] { groupname });
            }
            else
            {
                prompt = StringUtils.SafeStringFormat(m_OP.Text.GetString(OpsText.EPromptsIds.PromptCondimentGroupMinMax, m_OP.CurrentLangId),
                    new object[] { bucket.AbsAdjustedMin, bucket.AbsAdjustedMax, groupname, bucket.ItemCount });
            }

            return prompt;
        }

        #region Buckets
        /// <summary>
        /// Buckets are keyed by Definition.Number in a SortedDictionary, so iteration runs in
        /// ascending group number and a later record with the same number replaces the earlier one.
        /// </summary>
        private void AddRequiredBucket(DbRequiredCondiment fc)
        {
            RequiredCondimentBucket b = new RequiredCondimentBucket();
            b.Definition = fc;
            b.ParentDetail = m_ParentDetail;
            b.ParentClass = m_ParentClass;
            if (m_ParentClass.EnhancedPrefixSupport)
            {
                b.RvcIsConversational = true;
            }

            this.RequiredDetailBuckets[b.Definition.Number] = b;
        }
        /// <summary>
        /// Number is set from SluIndex because AllowedBucketsForCondiment matches on Number, while
        /// the dictionary key is Definition.Number.
        /// </summary>
        private void AddAllowedBucket(DbRequiredCondiment fc)
        {
            AllowedCondimentBucket b = new AllowedCondimentBucket();
            b.Definition = fc;
            b.Number = fc.SluIndex;
            this.AllowedDetailBuckets[b.Definition.Number] = b;
        }
        #endregion

        #region Condiments
        /// <summary>
        /// Returns true only when the condiment lands in a bucket's Items. Prefix condiments are
        /// never placed. Condiments modified by the no prefix go to ItemsInTheNoState and return
        /// false. Condiments that fit no bucket are added to ErrorDetail.
        /// </summary>
        private bool AddCondiment(DbMenuItemDetail condDetail)
        {
            if (condDetail == null)
                return false;

            if (condDetail.PrefixCondiment)
                return false;
            else
            {
                List<RequiredCondimentBucket> RBuckets;
                List<AllowedCondimentBucket> ABuckets;
                RBuckets = RequiredBucketsForCondiment(condDetail);
                // Required buckets take priority; allowed buckets are tried only when the
                // condiment matches no required bucket.
                if (RBuckets.Count > 0)
                {
                    foreach (RequiredCondimentBucket rb in RBuckets)   // go from first to last
                    {
                        // if the condif group value in item is zero, then put in the first requiredbucket found that is not full
                        if (condDetail.CondimentGroup == 0)
                        {
                            if (!rb.Full)
                            {
                                if (condDetail.ModifiedByTheNoPrefix)
                                {
                                    rb.ItemsInTheNoState.Add(condDetail);
                                    return false;
                                }
                                else
                                {
                                    rb.Items.Add(condDetail);
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            // A condiment with a nonzero group only matches the bucket with that
                            // exact number; fullness is not checked here.
                            if (rb.Definition.Number == condDetail.CondimentGroup)
                            {
                                if (condDetail.ModifiedByTheNoPrefix)
                                {
                                    rb.ItemsInTheNoState.Add(condDetail);
                                    return false;
                                }
                                else
                                {
                                    rb.Items.Add(condDetail);
                                    return true;
                                }
                            }
                        }
                    }
                    // when we reach this point it means that we have more required buckets then we shoud have would have been prevnet if they had used the no key.
                    // we don't add any more required ones though they need to continue to go in the last bucket always.
                    if (condDetail.ModifiedByTheNoPrefix)
                    {
                        // Overflow goes to the first matching bucket, RBuckets[0], not the last
                        // one as the comment above says.
                        RBuckets[0].ItemsInTheNoState.Add(condDetail);
                        return false;
                    }
                    else
                    {
                        RBuckets[0].Items.Add(condDetail);
                        // The group is rewritten so the detail stays tied to this bucket on later
                        // passes.
                        condDetail.CondimentGroup = RBuckets[0].Definition.Number; // we fix it to be the one that it needs to be!
                        return true;
                    }
                }
                else
                {
                    ABuckets = AllowedBucketsForCondiment(condDetail);
                    if (ABuckets.Count > 0)
                    {
                        // Only the lowest-numbered matching allowed bucket receives the condiment.
                        AllowedCondimentBucket ab = ABuckets[0];
                        if (condDetail.ModifiedByTheNoPrefix)
                        {
                            ab.ItemsInTheNoState.Add(condDetail);
                            return false;
                        }
                        else
                        {
                            ab.Items.Add(condDetail);
                            return true;
                        }
                    }
                    else
                    {
                        this.ErrorDetail.Add(condDetail);
                        return false;
                    }
                }

            }
            
        }

        /// <summary>
        /// Used before making conditional into a parent's allowed condiment
        /// </summary>
        /// <param name="condDetail"></param>
        /// <returns></returns>
        public CommandResult CheckAllowedCondimentValidForParent(DbMenuItemDetail condDetail)
        {
            MiData miCond = new MiData();
            // If the condiment's definition or class cannot be read, the data store's last result
            // is returned with the error.
            if (!miCond.ReadDefAndClass(m_OP, condDetail.MenuItemDefID))
            {
                return new CommandResult(OpsText.EErrorIds.MICondClassLookupFail, m_OP.DataStore.LastDataStoreResult);
            }
            
            // does this cond match with anyting in the parent item?
            if (!CondimentGroup.GroupsIntersect(m_ParentClass.AllowedCondiments, miCond.Class.MemberOfCondiments))
            {
                return new CommandResult(OpsText.EErrorIds.CondimentInvalidForMenuItem);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Checks the condiment if it is allowed ANYWHERE, NOT in the contents of the existing parent.
        /// </summary>
        /// <param name="condClass"></param>
        /// <returns></returns>
        public bool CheckCondimentBelongsAnywhere(DbMenuItemClass condClass)
        {
            // Null class is treated as not belonging anywhere rather than throwing.
            if (condClass == null)
                return false;

            if (CondimentGroup.GroupsIntersect(m_ParentClass.AllowedCondiments, condClass.MemberOfCondiments))
                return true;

            if (CondimentGroup.GroupsIntersect(m_ParentClass.RequiredCondiments, condClass.MemberOfCondiments))
                return true;

            return false;
        }

        /// <summary>
        /// Reports the first unsatisfied bucket in ascending group order. On success the out value
        /// is 0, meaning none.
        /// </summary>
        public bool RequiredBucketsSatisfied(out int reqCondSluIndex)
        {
            reqCondSluIndex = 0; // -> this means that it is none -> naughty but im doing itn anyway

            foreach (RequiredCondimentBucket rb in this.RequiredDetailBuckets.Values)
            {
                if (!rb.Satisfied)
                {
                    reqCondSluIndex = rb.Definition.SluIndex; // this is the bucket that is not full.
                    return false;
                }
            }

            return true;   // if we make it here then they are all filled
        }

        /// <summary>
        /// Same contract as RequiredBucketsSatisfied, applied to the allowed buckets.
        /// </summary>
        public bool AllowedBucketsSatisfied(out int allowedCondSluIndex)
        {
            allowedCondSluIndex = 0; // -> this means that it is none -> naughty but im doing itn anyway

            foreach (AllowedCondimentBucket rb in this.AllowedDetailBuckets.Values)
            {
                if (!rb.Satisfied)
                {
                    allowedCondSluIndex = rb.Definition.SluIndex; // this is the bucket that is not full.
                    return false;
                }
            }

            return true;   // if we make it here then they are all filled
        }
        
        public bool CondimentIsForced(DbMenuItemDetail condDetail)
        {
            List<RequiredCondimentBucket> buckets = RequiredBucketsForCondiment(condDetail);
            return (buckets.Count > 0);
        }

        /// <summary>
        /// Throws instead of returning null when the condiment is in no required group; use
        /// CondimentIsForced first to avoid that.
        /// </summary>
        public RequiredCondimentBucket GetFirstRequiredBucket(DbMenuItemDetail condDetail)
        {
            List<RequiredCondimentBucket> buckets = RequiredBucketsForCondiment(condDetail);
            if (buckets.Count > 0)
                return buckets[0];
            else
                throw new Exception(string.Format(m_OP.Text.GetString(OpsText.EErrorIds.NoConditionalCondimentGroup),(condDetail.Name.ToString()) ) );
        }
        #endregion

        /// <summary>
        /// Linear scan over the cached condiment group screens; the first screen with a matching
        /// SLU index wins.
        /// </summary>
        public DbStringEntry FindGroupName(int number)   // this is like ObjectNumber semantically
        {
            foreach (DbScreenLookup group in m_CondimentGroups)
            {
                if (group.SluIndex == number)
                    return group.Name;
            }
            return new DbStringEntry("?");
        }

        /// <summary>
        /// Reads the condiment's definition and class from the data store on every call; a read
        /// failure yields an empty list, which callers treat as "not forced".
        /// </summary>
        public List<RequiredCondimentBucket> RequiredBucketsForCondiment(DbMenuItemDetail condDetail)
        {
            List<RequiredCondimentBucket> rcb = new List<RequiredCondimentBucket>();
            MiData miCond = new MiData();
            if (!miCond.ReadDefAndClass(m_OP, condDetail.MenuItemDefID))
                return rcb;

            foreach (RequiredCondimentBucket b in this.RequiredDetailBuckets.Values)
            {
                // test here for if the condiment is in this group -
                // b.Number might be off the end of this string! 
                int condNumber = b.Definition.Number;
                // Checking Count first stops CheckBit from reading past the end of the condiment's
                // membership bits.
                if (condNumber <= miCond.Class.MemberOfCondiments.Count && miCond.Class.MemberOfCondiments.CheckBit(condNumber))
                    rcb.Add(b);
            }
            return rcb;
        }
        public List<AllowedCondimentBucket> AllowedBucketsForCondiment(DbMenuItemDetail condDetail)
        {
            List<AllowedCondimentBucket> acb = new List<AllowedCondimentBucket>();
            MiData miCond = new MiData();
            if (!miCond.ReadDefAndClass(m_OP, condDetail.MenuItemDefID))
                return acb;

            foreach (AllowedCondimentBucket b in this.AllowedDetailBuckets.Values)
            {
                // test here for if the condiment is in this group -
                // b.Number might be off the end of this string! 
                int condNumber = b.Number;
                // Matches on b.Number, which is the SLU index, while the required version matches
                // on Definition.Number.
                if (condNumber <= miCond.Class.MemberOfCondiments.Count && miCond.Class.MemberOfCondiments.CheckBit(condNumber))
                    acb.Add(b);
            }
            return acb;
        }

    }
}
