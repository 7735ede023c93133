/*
 * Builds the condiment lookup groups for one menu item on the guest check.
 * ReadCondimentsForDetailLink finds the item's detail by link, writes the given menu levels onto
 * it and gets its menu item class. It reloads the condiment screen lookups for the revenue center
 * and device type, then walks the class's required and allowed condiment bit masks. Each set bit
 * is a group number. A group that exists among the lookups and yields at least one item with a
 * valid master goes into AllCondimentGroups and into the required or allowed lists, or both. All
 * lists and the lookup dictionary are cleared at the start of every read, so they describe only
 * the latest item.
 */
using System;
using System.Collections.Generic;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Common.Classes;

namespace Elmetor.Ops
{
    class CondimentLookup
    {
        /// <summary>
        /// The same group object goes into both CondimentGroupsReqd and CondimentGroupsAllowed when
        /// its bit is set in both masks, and into AllCondimentGroups whenever it is added at all.
        /// </summary>
        public List<OpsScreenLookupGroupData> CondimentGroupsReqd = new List<OpsScreenLookupGroupData>();
        public List<OpsScreenLookupGroupData> CondimentGroupsAllowed = new List<OpsScreenLookupGroupData>();
        public List<OpsScreenLookupGroupData> AllCondimentGroups = new List<OpsScreenLookupGroupData>();
        private OpsProcessor _op;
        private int _previousMenuItemClassID = 0;
        /// <summary>
        /// Keyed by SluIndex; when two lookups share an index, the later one read replaces the
        /// earlier.
        /// </summary>
        private Dictionary<int, DbScreenLookup> _CondimentGroups = new Dictionary<int, DbScreenLookup>();

        public CondimentLookup(OpsProcessor OP)
        {
            _op = OP;
        }

        public void ReadCondimentsForDetailLink(int detailLink, int mainMenuLevel, int subMenuLevel)
        {
            if (SafeToRun())
            {
                // The as cast yields null for a detail that is not a menu item detail, and the
                // lists are then left empty.
                DbMenuItemDetail miDetail = _op.CheckSession.GuestCheck.Detail.GetItemFromDetailLink(detailLink) as DbMenuItemDetail;

                ClearAllData();

                if(miDetail != null)
                {
                    // The requested levels are written onto the check detail record itself, not
                    // only used for this lookup.
                    miDetail.MainMenuLvlIndex = (short)mainMenuLevel;
                    miDetail.SubMenuLvlIndex = (short)subMenuLevel;
                    if (NoChanges(miDetail))
                        return; // no need to make any changes...
                    DbMenuItemClass miClass = miDetail.GetDbMenuItemClass(
                        DS, (int)_op.CheckSession.RvcConfig.RevCtrID);
                    if (miClass != null)
                    {
                        ClearAllData();

                        // Must run before ReadCondiments, because ReadCondimentGroupItems skips
                        // any group number missing from the dictionary this fills.
                        ReadScreenLookups();

                        SaveState(miClass);

                        StopwatchExtensions.TimeThisActivity(() =>
                        {
                            ReadCondiments(miClass.RequiredCondiments,
                            miClass.AllowedCondiments, mainMenuLevel, subMenuLevel);
                        });
                    }
                }
            }
            else
            {
                // With no processor, check session or data store, the results are still emptied,
                // so callers never see groups from a previous item.
                ClearAllData();
            }
        }

        public DataStoreClient DS
        {
            get { return _op.DataStore; }
        }

        private void ReadScreenLookups()
        {
            _CondimentGroups.Clear();

            foreach (DbScreenLookup sluItem in DS.ReadAllScreenLookupsCached(
                (int)_op.CheckSession.RvcConfig.RevCtrID, DbScreenLookup.LOOKUP_CONDIMENT, _op.WsDeviceType))
            {
                _CondimentGroups[sluItem.SluIndex] = sluItem;
            }
        }

        private void ReadCondiments(Bits requiredMask, Bits allowedMask, int mainMenuLevel, int subMenuLevel)
        {
            // Bits are checked from 1 up to the larger mask's count; for example, a required count
            // of 3 and an allowed count of 5 checks bits 1 to 5. Bit 0 is never checked, and each
            // bit index is used directly as the group number.
            int maskSize = Math.Max(requiredMask.Count, allowedMask.Count);
            for (int i = 1; i <= maskSize; i++ )
            {
                bool isRequired = requiredMask.CheckBit(i);
                bool isAllowed = allowedMask.CheckBit(i);
                if (isRequired || isAllowed)
                {
                    ReadCondimentGroupItems(i, isRequired, isAllowed, mainMenuLevel, subMenuLevel);
                }
            }
        }

        public string GetGroupName(int groupNumber)
        {
            // Before any read, or for a group not among the lookups, the result is an empty
            // string.
            if (_CondimentGroups != null && _CondimentGroups.ContainsKey(groupNumber))
            {
                return _CondimentGroups[groupNumber].Name.GetText(_op.CurrentLangId);
            }
            else
            {
                return "";
            }
            
        }

        private void ReadCondimentGroupItems(int groupNumber, bool required, bool allowed, int mainMenuLevel, int subMenuLevel)
        {
            DbMenuItemDefinition miDef = null;
            OpsScreenLookupGroupData opsSluData;
            bool addedAny = false;

            if (!_CondimentGroups.ContainsKey(groupNumber))
                return;

            opsSluData = new OpsScreenLookupGroupData();
            opsSluData.Group = groupNumber;
            opsSluData.GroupName = _CondimentGroups[groupNumber].Name.GetText(_op.CurrentLangId);

            foreach (var itemDef in DS.MenuItemDataCache.MenuItemCondimentsInGroup((int)_op.CurrentWsRvcId, groupNumber))
            {
                miDef = itemDef;
                if (miDef != null)
                {
                    // Active status is set on each definition in the group, including any later
                    // dropped for an invalid master.
                    ScreenDefinitionLookup.SetMenuItemActiveStatus(miDef, _op, mainMenuLevel, subMenuLevel);
                                       
                    // Definitions whose master fails validation are left out of the group.
                    if (_op.DataStore.ValidateMenuItemMaster(miDef.MenuItemMasterID) != null)
                    {
                        ScreenDefinitionLookup.AssignMenuItemLangTranslatedString(
                            miDef, opsSluData, _op.OpsContext.CurrentLangId);
                        opsSluData.Records.Add(miDef);                        
                        addedAny = true;
                    }
                }
            }

            // A group with no valid items goes into none of the lists, so a required group with
            // zero items does not appear as required.
            if (addedAny)
            {                
                AllCondimentGroups.Add(opsSluData);
                if (required)
                    CondimentGroupsReqd.Add(opsSluData);
                if (allowed)
                    CondimentGroupsAllowed.Add(opsSluData);
            }
        }

        private void ClearAllData()
        {
            _previousMenuItemClassID = 0;
            _CondimentGroups.Clear();
            CondimentGroupsReqd.Clear();
            CondimentGroupsAllowed.Clear();
            AllCondimentGroups.Clear();
        }
        
        private bool SafeToRun()
        {
            return (_op != null) && (_op.CheckSession != null) && ( DS != null);
        }

        private void SaveState(DbMenuItemClass miClass)
        {
        }

        private bool NoChanges(DbMenuItemDetail miDetail)
        {
            return false;
        }
    }
}
