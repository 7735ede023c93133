/*
 * Builds the list of screen-lookup groups shown when picking sides for the current combo meal on
 * the check. LookupComboSides makes one group per side group in the combo meal state. When an
 * alternate side was requested and the side group has substitute groups, it loads each alternate
 * combo group for the workstation's revenue center and adds their items. If that adds nothing, it
 * falls back to the side group's own items. AddSideMenuItems resolves each combo group item,
 * through its menu item master, to a definition that matches the check's active main and sub
 * levels.
 */
using System.Collections.Generic;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.ComboMeal;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops
{
    class ComboSideLookup
    {
        /// <summary>
        /// Supplies the check session, data store, workstation revenue center and current language
        /// used by every lookup here.
        /// </summary>
        private OpsProcessor _op;
        /// <summary>
        /// The same list instance is cleared, refilled and returned on each LookupComboSides call,
        /// so a result held from an earlier call is overwritten by the next one.
        /// </summary>
        private List<OpsScreenLookupGroupData> _sideItems = new List<OpsScreenLookupGroupData>();

        public ComboSideLookup(OpsProcessor OP)
        {
            _op = OP;
        }

        public List<OpsScreenLookupGroupData> LookupComboSides(int comboMealObjectNumber)
        {
            OpsScreenLookupGroupData opsSluData;
            _sideItems.Clear();

            // Every side group produces an output group, even one with no items; such a group is
            // added with empty Records.
            foreach (SideGroupData side in _op.CheckSession.ComboMeal.State.SideGroups)
            {
                bool itemsAdded = false;
                opsSluData = new OpsScreenLookupGroupData();
                opsSluData.GroupName = side.ComboGroup.Name.ToString();
                // Group numbers are one-based: SideNumber 0 becomes group 1.
                opsSluData.Group = side.SideNumber + 1;

                if (_op.CheckSession.ComboMeal.State.AlternateSideRequested
                    && side.ComboGroup.SubstituteGroups.Count > 0)
                {
                    foreach (DbSubstitutionGroup substGrp in side.ComboGroup.SubstituteGroups)
                    {
                        DbComboGroup altGrp = _op.DataStore.ReadComboGroupByID(
                            (int)_op.CurrentWsRvcId, substGrp.AlternateComboGroup);
                        if (altGrp != null)
                        {
                            // The |= keeps the flag true once any alternate group contributes. For
                            // example, with two substitutes where the first adds nothing and the
                            // second adds three items, itemsAdded ends true and the fallback is
                            // skipped.
                            itemsAdded |= AddSideMenuItems(opsSluData, altGrp);
                        }
                    }
                }

                // Items from the original group and from alternates never mix: the original group
                // is used only when no alternate added an item.
                if (!itemsAdded)
                {
                    AddSideMenuItems(opsSluData, side.ComboGroup);
                }

                _sideItems.Add(opsSluData);
            }

            return _sideItems;
        }

        private bool AddSideMenuItems(OpsScreenLookupGroupData opsSluData, DbComboGroup comboGroup)
        {
            bool _isActive = true;
            bool addedAny = false;
            // The active meal size selects which size-specific item list of the combo group is
            // read.
            COMBO_MEAL_SIZE mealSize = ComboMealsHelper.GetActiveMealSize(_op);
            List<DbComboGroupMenuItem> mealGrpItemLst = ComboMealsHelper.GetGroupMenuItemList(_op, comboGroup, mealSize);

            foreach (DbComboGroupMenuItem sideItem in mealGrpItemLst)
            {
                // Combo group items whose master object number does not resolve to a master are
                // skipped.
                DbMenuItemMaster master = _op.DataStore.ReadMenuItemMasterByNum(sideItem.MenuItemMasterObjNum);
                if (master != null)
                {
                    DbMenuItemDefinition miDef = null;

                    // Scans the master's definitions in the workstation's revenue center. The scan
                    // stops at the first placeholder class, which marks the master inactive, or at
                    // the first definition whose level bits match.
                    foreach (DbMenuItemDefinition menuItem in _op.DataStore.ReadMenuItemDefsByMaster(
                        (int)_op.CurrentWsRvcId, master.MenuItemMasterID))                     
                    {
                        MenuItemInstanceData miInst = new MenuItemInstanceData();
                        miInst.MiClass = _op.DataStore.ReadMenuItemClassByNum((int)_op.CurrentWsRvcId, menuItem.MenuItemClassObjNum);
                        try
                        {
                            // A null class makes this property access throw; the catch below
                            // treats that as inactive, just like a placeholder.
                            if (miInst.MiClass.Placeholder)
                            {
                                _isActive = false;
                                break;
                            }
                            else if (menuItem.MainLevels.CheckBit(_op.CheckSession.ActiveMainLevel)
                                && menuItem.SubLevels.CheckBit(_op.CheckSession.ActiveSubLevel))
                            {
                                miDef = menuItem;
                                _isActive = true;
                                break;
                            }
                        }
                        catch (System.NullReferenceException)
                        {
                            _isActive = false;
                            break;
                        }
                    }

                    // miDef is set only on a level match, so a master with no matching definition
                    // adds nothing, even when _isActive is true.
                    if (_isActive)
                    {
                        if (miDef != null)
                        {
                            // Clears UseMenuItemMasterName on the chosen definition, then stamps
                            // it with the master's object number before it is added to the group.
                            OptionBitUtils.SetOptionBit(ref miDef.NameOptions,
                                MenuItemNameOption.UseMenuItemMasterName, false);
                            addedAny = true;

                            miDef.MiMasterObjNum = master.ObjectNumber;
                            ScreenDefinitionLookup.AssignMenuItemLangTranslatedString(
                                miDef, opsSluData, _op.OpsContext.CurrentLangId);
                            opsSluData.Records.Add(miDef);                          
                        }
                    }
                    else
                        continue;
                }
            }

            // True only if at least one definition was added; LookupComboSides uses this to decide
            // on the fallback.
            return addedAny;
        }

        private bool SafeToRun()
        {
            return (_op != null) && (_op.CheckSession != null);
        }
    }
}
