/*
 * Builds OpsScreenLookupGroupData collections of menu items, discounts, service charges, tender
 * media and custom reports for screen lookups, filtered by SLU, NLU, major or family group, or the
 * menu levels of the current context. Each public reader creates a new group and returns it empty
 * when no processor was supplied. Otherwise it filters records read through the processor's
 * DataStore and registers a display string for each one in the group's LanguageStrings. Menu item
 * readers also rewrite the inactive and hide bits in each definition's NameOptions, so they change
 * the records they return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Common.Classes;

namespace Elmetor.Ops
{
    internal class ScreenDefinitionLookup
    {
        /// <summary>
        /// Source of the DataStore, OpsContext and CheckSession used by every reader; when it is
        /// null, SafeToRun is false and readers return empty groups.
        /// </summary>
        OpsProcessor _op;
        public List<OpsScreenLookupGroupData> MenuItemSluGroups = new List<OpsScreenLookupGroupData>();

        /// <summary>
        /// The processor is only stored here, so the DataStore and context values are read at call
        /// time, not when the object is built.
        /// </summary>
        public ScreenDefinitionLookup(OpsProcessor OP)
        {
            _op = OP;
        }

        #region Sub-level data structure querying methods

        /// <summary>
        /// Will create an OpsScreenLookupGroupData from the DbMenuItemDefinition records shown in the SluIndex
        /// </summary>
        public OpsScreenLookupGroupData ReadMenuItemsBySluIndex(int sluIndex)
        {
            OpsScreenLookupGroupData screenData = new OpsScreenLookupGroupData();

            if (SafeToRun)
            {
                // The SLU lookup is keyed by the workstation RVC (CurrentWsRvcId), while the other
                // menu item readers use OpsContext.RvcID. Definitions whose master fails
                // ValidateMenuItemMaster (null result) are skipped, and no price check is made
                // here.
                foreach (DbMenuItemDefinition miDef in _op.DataStore.MenuItemDataCache.MenuItemScreenLookups((int)_op.CurrentWsRvcId, sluIndex))
                    if (_op.DataStore.ValidateMenuItemMaster(miDef.MenuItemMasterID) != null)
                    {
                        // Passing 0 for both levels makes MiActive fall back to the main and sub
                        // levels of the current context.
                        SetMenuItemActiveStatus(miDef, _op, 0, 0);
                        AssignTranslatedString(miDef, screenData);
                        screenData.Records.Add(miDef);
                    }
            }
            return screenData;
        }

        /// <summary>
        /// Menu item definitions are routed to AssignMenuItemLangTranslatedString, keyed by master
        /// object number plus sequence. Other records are keyed by their object number as a string,
        /// and the first record with a given key wins; for example, a discount with object number
        /// 12 is stored under "12".
        /// </summary>
        private void AssignTranslatedString(DbRecordBase dbRecord, OpsScreenLookupGroupData osld)
        {
            if (dbRecord is DbMenuItemDefinition)
            {
                AssignMenuItemLangTranslatedString(dbRecord as DbMenuItemDefinition, osld, _op.OpsContext.CurrentLangId);
            }
            else
            if (osld.LanguageStrings.ContainsKey(dbRecord.GetObjectNumber().ToString()))
            {
                return;
            }
            else
            {
                // Stays at the default DbStringEntry value for a record type other than the four
                // checked below, and that default is what gets stored.
                DbStringEntry translatedString = default(DbStringEntry);
                if (dbRecord is DbDiscount)
                    translatedString = (dbRecord as DbDiscount).Name;
                else if (dbRecord is DbTenderMedia)
                    translatedString = (dbRecord as DbTenderMedia).Name;
                else if (dbRecord is DbServiceCharge)
                    translatedString = (dbRecord as DbServiceCharge).Name;
                else if (dbRecord is DbCustomReport)
                    translatedString = (dbRecord as DbCustomReport).Name;
                
                osld.LanguageStrings.Add(dbRecord.GetObjectNumber().ToString(), translatedString);
            }
        }

        public static void AssignMenuItemLangTranslatedString(DbMenuItemDefinition miDef, OpsScreenLookupGroupData osld, int currentLangId)
        {
            // Master object number and sequence number are joined as strings with no separator;
            // for example, master 12 and sequence 3 give the key "123".
            string key = miDef.MiMasterObjNum.ToString() + miDef.SequenceNum.ToString();
            if (osld.LanguageStrings.ContainsKey(key))
                return;

            // Name2 is checked before Name3, so when both option bits are set Name2 wins. The
            // whole DbStringEntry is stored, not the resolved string, and Name1 is used when the
            // chosen name resolves empty for the current language.
            if (OptionBitUtils.CheckOptionBit(miDef.NameOptions, (int)ItemNameOption.ONS_MENU_USE_NAME2))
            {
                string name = miDef.Name2.GetString(currentLangId);

                if (string.IsNullOrEmpty(name))
                    osld.LanguageStrings.Add(key, miDef.Name1);
                else
                    osld.LanguageStrings.Add(key, miDef.Name2);
            }
            else
            if (OptionBitUtils.CheckOptionBit(miDef.NameOptions, (int)ItemNameOption.ONS_MENU_USE_NAME3))
            {
                string name = miDef.Name3.GetString(currentLangId);

                if (string.IsNullOrEmpty(name))
                    osld.LanguageStrings.Add(key, miDef.Name1);
                else
                    osld.LanguageStrings.Add(key, miDef.Name3);
            }
            else
                osld.LanguageStrings.Add(key, miDef.Name1);
        }


        /// <summary>
        /// Will create an OpsScreenLookupGroupData from the DbMenuItemDefinition records shown in the NluIndex
        /// </summary>
        public OpsScreenLookupGroupData ReadMenuItemsByNLU(int nluIndex)
        {
            OpsScreenLookupGroupData screenData = new OpsScreenLookupGroupData();
            // NLU numbers already added, so only the first qualifying definition for each NLU
            // number shows up in the result.
            List<long> nluList = new List<long>();

            if (SafeToRun)
            {
                // A definition is kept only when its master validates, its menu item class is
                // non-zero, its NLU number is new, and ReadValidPriceRecord finds a price at the
                // current level.
                foreach (DbMenuItemDefinition miDef in _op.DataStore.ReadAllMenuItemDefinitions(_op.OpsContext.RvcID).Where(def => def.NluGroupIndex == nluIndex))
                    if (_op.DataStore.ValidateMenuItemMaster(miDef.MenuItemMasterID) != null && miDef.MenuItemClassObjNum != 0 && nluList.Contains(miDef.NluNumber) == false && miDef.NluGroupIndex == nluIndex && ReadValidPriceRecord(miDef))
                    {
                        SetMenuItemActiveStatus(miDef, _op, 0, 0);
                        AssignTranslatedString(miDef, screenData);
                        screenData.Records.Add(miDef);
                        nluList.Add(miDef.NluNumber);
                    }
            }
            return screenData;
        }

        /// <summary>
        /// Will create an OpsScreenLookupGroupData from the DbMenuItemDefinition records show on the major group referenced in the input argument
        /// </summary>
        public OpsScreenLookupGroupData ReadMenuItemsByByMajorGroup(int majGroupNum)
        {
            OpsScreenLookupGroupData screenData = new OpsScreenLookupGroupData();

            if (SafeToRun)
            {
                // Masters are picked by major group; then each master's definitions in the context
                // RVC with a non-zero class are kept when a usable price exists.
                foreach (DbMenuItemMaster miMaster in _op.DataStore.ReadAllMenuItemMasters().Where(k => k.MajGrpObjNum == majGroupNum).ToList())
                    foreach (DbMenuItemDefinition miDef in _op.DataStore.ReadMenuItemDefsByMaster(_op.OpsContext.RvcID, miMaster.MenuItemMasterID).Where(k => k.MenuItemClassObjNum != 0))
                        if (ReadValidPriceRecord(miDef))
                        {
                            SetMenuItemActiveStatus(miDef, _op, 0, 0);
                            AssignTranslatedString(miDef, screenData);
                            screenData.Records.Add(miDef);
                        }
            }
            return screenData;
        }

        /// <summary>
        /// Reports whether a definition has a price usable at the current menu level. A class that
        /// cannot be found in the workstation RVC gives false.
        /// </summary>
        public bool ReadValidPriceRecord(DbMenuItemDefinition miDef)
        {
            DbMenuItemClass miClass = _op.DataStore.ReadMenuItemClassByNum((int)_op.CurrentWsRvcId, miDef.MenuItemClassObjNum);
            if (miClass == null)
                return false;

            // The class decides which context level prices follow: the sub level when
            // MapPriceToSublvl is set, otherwise the main level.
            int level = miClass.MapPriceToSublvl ? _op.OpsContext.SubMenuLevelIndex : _op.OpsContext.MainMenuLevelIndex;

            // Price rows with MenuLvlIndex 0 count for every level. For example, with
            // MapPriceToSublvl set and SubMenuLevelIndex 2, rows at level 0 or 2 qualify, while a
            // definition priced only at level 1 returns false.
            if (_op.DataStore.ReadMenuItemPricesByDefCached((int)_op.CurrentWsRvcId, miDef.MenuItemDefID)
                              .Where(item => (item.MenuLvlIndex == 0 || item.MenuLvlIndex == level))
                              .Count() <= 0)
                return false;
            return true;
        }

        /// <summary>
        /// Will create an OpsScreenLookupGroupData from the DbMenuItemDefinition records show on the family group referenced in the input variable
        /// </summary>
        public OpsScreenLookupGroupData ReadMenuItemsByByFamilyGroup(int famGroupNum)
        {
            OpsScreenLookupGroupData screenData = new OpsScreenLookupGroupData();

            if (SafeToRun)
            {
                // Same flow as the major group reader, but masters are matched on FamGrpObjNum.
                foreach (DbMenuItemMaster miMaster in _op.DataStore.ReadAllMenuItemMasters().Where(k => k.FamGrpObjNum == famGroupNum).ToList())
                    foreach (DbMenuItemDefinition miDef in _op.DataStore.ReadMenuItemDefsByMaster(_op.OpsContext.RvcID, miMaster.MenuItemMasterID).Where(k => k.MenuItemClassObjNum != 0))
                        if (ReadValidPriceRecord(miDef))
                        {
                            SetMenuItemActiveStatus(miDef, _op, 0, 0);
                            AssignTranslatedString(miDef, screenData);
                            screenData.Records.Add(miDef);
                        }
            }
            return screenData;
        }

        public OpsScreenLookupGroupData ReadAllMenuItems()
        {
            OpsScreenLookupGroupData screenData = new OpsScreenLookupGroupData();

            // Keeps every definition in the context RVC with non-zero master and class object
            // numbers; unlike the other menu item readers, there is no master validation or price
            // check.
            if (SafeToRun)
                foreach (DbMenuItemDefinition miDef in _op.DataStore.ReadAllMenuItemDefinitions(_op.OpsContext.RvcID).Where(k => k.MiMasterObjNum != 0 && k.MenuItemClassObjNum != 0).ToList())
                {
                    SetMenuItemActiveStatus(miDef, _op, 0, 0);
                    AssignTranslatedString(miDef, screenData);
                    screenData.Records.Add(miDef);
                }
            return screenData;
        }

        public OpsScreenLookupGroupData ReadAllDiscounts()
        {
            OpsScreenLookupGroupData osld = new OpsScreenLookupGroupData();

            if (SafeToRun)
            {
                // Discounts that activate on adding a check are left out. Both context levels must
                // be above 0 and set in the discount's MainLevels and SubLevels bitmaps, so with
                // either level at 0 the list is empty.
                var dscList = _op.DataStore.ReadAllDiscounts().Where(dsc => dsc.ActivationType != DiscountAutoActivitation.OnAddCheck && _op.OpsContext.MainMenuLevelIndex > 0 && _op.OpsContext.SubMenuLevelIndex > 0 && dsc.MainLevels.CheckBit(_op.OpsContext.MainMenuLevelIndex) && dsc.SubLevels.CheckBit(_op.OpsContext.SubMenuLevelIndex)).ToList();
                osld.Records = dscList.Select(d => (DbRecordBase)d).ToList();
                osld.Records.ForEach(d =>
                {
                    AssignTranslatedString(d, osld);
                });
            }

            return osld;
        }

        /// <summary>
        /// Builds on ReadAllDiscounts, so it inherits its null processor and menu level filtering
        /// before narrowing to one SLU index.
        /// </summary>
        public OpsScreenLookupGroupData ReadDiscountBySlu(int sluIndex)
        {
            OpsScreenLookupGroupData osld = ReadAllDiscounts();
            // Strings were registered for every discount inside ReadAllDiscounts, so
            // LanguageStrings still holds entries for discounts this filter removes.
            osld.Records = osld.Records.Where(dsc => (dsc as DbDiscount).SluIndex == sluIndex).ToList();
            osld.Records.ForEach(d =>
            {
                AssignTranslatedString(d, osld);
            });
            return osld;
        }

        public OpsScreenLookupGroupData ReadDiscountByNlu(int nluIndex)
        {
            OpsScreenLookupGroupData osld = new OpsScreenLookupGroupData();
            if (SafeToRun)
            {
                // The DataStore does the NLU selection; the same activation and menu level filter
                // as ReadAllDiscounts is then applied.
                osld.Records = _op.DataStore.ReadDiscountByNlu(nluIndex)
                    .Where(dsc => dsc.ActivationType != DiscountAutoActivitation.OnAddCheck && _op.OpsContext.MainMenuLevelIndex > 0 && _op.OpsContext.SubMenuLevelIndex > 0 && dsc.MainLevels.CheckBit(_op.OpsContext.MainMenuLevelIndex) && dsc.SubLevels.CheckBit(_op.OpsContext.SubMenuLevelIndex))
                    .Select(d => (DbRecordBase)d).ToList();
                osld.Records.ForEach(d =>
                {
                    AssignTranslatedString(d, osld);
                });
            }
            return osld;
        }

        public OpsScreenLookupGroupData ReadCustomReports()
        {
            OpsScreenLookupGroupData osld = new OpsScreenLookupGroupData();
            if (SafeToRun)
            {
                // Custom reports are read for the context RVC with no menu level filtering.
                osld.Records = _op.DataStore.ReadAllCustomReports(_op.OpsContext.RvcID).Select(d => (DbRecordBase)d).ToList();
                osld.Records.ForEach(d =>
                    {
                        AssignTranslatedString(d, osld);
                    });
            }
            return osld;
        }

        public OpsScreenLookupGroupData ReadServiceChargeBySlu(int sluIndex)
        {
            OpsScreenLookupGroupData osld = new OpsScreenLookupGroupData();
            if (SafeToRun)
            {
                // Keeps service charges on the requested SLU index whose main and sub level
                // bitmaps include the current context levels, which must both be above 0.
                osld.Records = _op.DataStore.ReadAllServiceCharges().Where(srvCharge => srvCharge.SluIndex == sluIndex && _op.OpsContext.MainMenuLevelIndex > 0 && _op.OpsContext.SubMenuLevelIndex > 0 && srvCharge.MainLevels.CheckBit(_op.OpsContext.MainMenuLevelIndex) && srvCharge.SubLevels.CheckBit(_op.OpsContext.SubMenuLevelIndex)).Select(d => (DbRecordBase)d).ToList();
                osld.Records.ForEach(d =>
                {
                    AssignTranslatedString(d, osld);
                });
            }
            return osld;
        }

        public OpsScreenLookupGroupData ReadServiceChargeByNlu(int nluIndex)
        {
            OpsScreenLookupGroupData osld = new OpsScreenLookupGroupData();
            if (SafeToRun)
            {
                // Matches the service charge's Nlu field against the requested index, with the
                // same menu level rule as the SLU reader.
                osld.Records = _op.DataStore.ReadAllServiceCharges().Where(srvCharge => srvCharge.Nlu == nluIndex && _op.OpsContext.MainMenuLevelIndex > 0 && _op.OpsContext.SubMenuLevelIndex > 0 && srvCharge.MainLevels.CheckBit(_op.OpsContext.MainMenuLevelIndex) && srvCharge.SubLevels.CheckBit(_op.OpsContext.SubMenuLevelIndex)).Select(d => (DbRecordBase)d).ToList();
                osld.Records.ForEach(d =>
                {
                    AssignTranslatedString(d, osld);
                });
            }
            return osld;
        }

        public OpsScreenLookupGroupData ReadAllServiceCharge()
        {
            OpsScreenLookupGroupData osld = new OpsScreenLookupGroupData();
            if (SafeToRun)
            {
                // Same menu level rule with no SLU or NLU restriction.
                osld.Records = _op.DataStore.ReadAllServiceCharges().Where(srvCharge => _op.OpsContext.MainMenuLevelIndex > 0 && _op.OpsContext.SubMenuLevelIndex > 0 && srvCharge.MainLevels.CheckBit(_op.OpsContext.MainMenuLevelIndex) && srvCharge.SubLevels.CheckBit(_op.OpsContext.SubMenuLevelIndex)).Select(d => (DbRecordBase)d).ToList();
                osld.Records.ForEach(d =>
                {
                    AssignTranslatedString(d, osld);
                });
            }
            return osld;
        }

        public OpsScreenLookupGroupData ReadAllTenderMedia()
        {
            OpsScreenLookupGroupData osld = new OpsScreenLookupGroupData();
            if (SafeToRun)
            {
                // Tender media get the same menu level rule as service charges: both context
                // levels above 0 and set in the record's bitmaps.
                osld.Records = _op.DataStore.ReadAllTenderMedia().Where(tenderMedia => _op.OpsContext.MainMenuLevelIndex > 0 && _op.OpsContext.SubMenuLevelIndex > 0 && tenderMedia.MainLevels.CheckBit(_op.OpsContext.MainMenuLevelIndex) && tenderMedia.SubLevels.CheckBit(_op.OpsContext.SubMenuLevelIndex)).Select(d => (DbRecordBase)d).ToList();
                osld.Records.ForEach(d =>
                {
                    AssignTranslatedString(d, osld);
                });
            }
            return osld;
        }

        public OpsScreenLookupGroupData ReadTenderMediaBySlu(int sluIndex)
        {
            OpsScreenLookupGroupData osld = new OpsScreenLookupGroupData();
            if (SafeToRun)
            {
                // Adds a match on the tender's SluIndex to the menu level rule.
                osld.Records = _op.DataStore.ReadAllTenderMedia().Where(tenderMedia => tenderMedia.SluIndex == sluIndex && _op.OpsContext.MainMenuLevelIndex > 0 && _op.OpsContext.SubMenuLevelIndex > 0 && tenderMedia.MainLevels.CheckBit(_op.OpsContext.MainMenuLevelIndex) && tenderMedia.SubLevels.CheckBit(_op.OpsContext.SubMenuLevelIndex)).Select(d => (DbRecordBase)d).ToList();
                osld.Records.ForEach(d =>
                {
                    AssignTranslatedString(d, osld);
                });
            }
            return osld;
        }

        public OpsScreenLookupGroupData ReadTenderMediaByNlu(int nluIndex)
        {
            OpsScreenLookupGroupData osld = new OpsScreenLookupGroupData();
            if (SafeToRun)
            {
                // Adds a match on the tender's Nlu field to the menu level rule.
                osld.Records = _op.DataStore.ReadAllTenderMedia().Where(tenderMedia => tenderMedia.Nlu == nluIndex && _op.OpsContext.MainMenuLevelIndex > 0 && _op.OpsContext.SubMenuLevelIndex > 0 && tenderMedia.MainLevels.CheckBit(_op.OpsContext.MainMenuLevelIndex) && tenderMedia.SubLevels.CheckBit(_op.OpsContext.SubMenuLevelIndex)).Select(d => (DbRecordBase)d).ToList();
                osld.Records.ForEach(d =>
                {
                    AssignTranslatedString(d, osld);
                });
            }
            return osld;
        }

        #endregion

        #region Helper methods
        /// <summary>
        /// Writes two flags into the definition's NameOptions by reference, changing the passed
        /// record in place: the inactive bit is set when MiActive returns false, and the hide bit
        /// follows HideMenuItem. Level arguments of 0 mean use the context levels.
        /// </summary>
        internal static void SetMenuItemActiveStatus(DbMenuItemDefinition miDef, OpsProcessor op, int mainMenuLevel, int subMenuLevel)
        {
            OptionBitUtils.SetOptionBit(ref miDef.NameOptions, (int)ItemNameOption.ONS_MENU_INACTIVE, !MiActive(miDef, op, mainMenuLevel, subMenuLevel));
            OptionBitUtils.SetOptionBit(ref miDef.NameOptions, (int)ItemNameOption.ONS_MENU_HIDE, HideMenuItem(miDef, op));
        }

        /// <summary>
        /// Explicit levels are used only when both are non-zero. Otherwise the context levels are
        /// used, again only when both are non-zero. In any other case the item counts as inactive;
        /// for example, context main level 1 with sub level 0 returns false.
        /// </summary>
        private static bool MiActive(DbMenuItemDefinition miDef, OpsProcessor op, int mainMenuLevel, int subMenuLevel)
        {
            if (op != null && mainMenuLevel != 0 && subMenuLevel != 0)
                return miDef.MainLevels.CheckBit(mainMenuLevel) && miDef.SubLevels.CheckBit(subMenuLevel);
            else
                if (op != null && op.OpsContext.MainMenuLevelIndex != 0 && op.OpsContext.SubMenuLevelIndex != 0)
                    return miDef.MainLevels.CheckBit(op.OpsContext.MainMenuLevelIndex) && miDef.SubLevels.CheckBit(op.OpsContext.SubMenuLevelIndex);
                else
                    return false;            
        }

        private static bool HideMenuItem(DbMenuItemDefinition miDef, OpsProcessor op)
        {
            // Hiding applies only when a check session exists and its RVC option
            // HideOutOfItemMenuItems is on. An item is then hidden if flagged out of menu, or if
            // availability is checked and SpecialCount is 0; a count of 5 keeps it visible.
            if (op != null && op.CheckSession != null && op.CheckSession.RvcParm.General.HideOutOfItemMenuItems)
                if (miDef.OutOfMenuItem || (miDef.CheckAvailability && miDef.SpecialCount == 0))
                    return true;
            return false;
        }

        /// <summary>
        /// Only checks that a processor was supplied; it does not check DataStore, OpsContext or
        /// CheckSession for null.
        /// </summary>
        private bool SafeToRun
        {
            get { return _op != null; }
        }
        #endregion
    }
}
