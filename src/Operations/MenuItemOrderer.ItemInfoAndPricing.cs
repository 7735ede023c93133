/*
 * Resolves a menu item order into a definition, class, price, tax class and count total. Lookup
 * starts in ReadMenuItemInfo, which picks a definition that is active on the current menu levels
 * (ItemActiveOnCurrentLevels, CheckCustomLevels) or one forced by a barcode. It then checks the
 * class and hands off to GetMenuItemPrice, which fills the price and unit total and ends in
 * SetTaxes. CalculateCountTotal, VerifyCount and GetWeightAndPrice turn a count, fraction or
 * weight into line totals. CheckToMovePastCurrentParent and AutoOrderParent handle
 * condiment-versus-parent placement, and CheckForInquire handles inventory and price inquiries.
 * All results are written into the shared MenuItemInstanceData and IDetailPriceTotal objects and
 * reported through CommandResult.
 */
using System;
using System.Collections.Generic;
using Elmetor.Ops.CommandHandlers;
using Elmetor.Ops.Extensibility;
using Elmetor.Ops.Input;
using Elmetor.Ops.State;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.Extensibility.Ops;
using DevSupClasses = Elmetor.PosManagedDevices.DevSupClasses;


namespace Elmetor.Ops.Operations
{
    /// <summary>
    /// Various helper methods that aid in the ordering of sales items and parent items
    /// </summary>
    /// <exclude/>
    internal partial class MenuItemOrderer
    {
        /// <summary>
        /// Classifies the incoming item from its class before it is ordered against the current
        /// parent. It returns at once when there is no current parent or the parent entry is not a
        /// menu item detail. Only a non-condiment item, ordered while no parent switch is in
        /// progress and under a non-anonymous parent, reaches MoveOnToNextItem(false), and that
        /// call's failure is passed back.
        /// </summary>
        private CommandResult CheckToMovePastCurrentParent(List<DbMenuItemMaster> masters, MenuItemCommandData commandData)
        {
            Log("CheckToMovePastCurrentParent - reading enough information to determine if condiment or parent");
            if (CS.CurrentParentItem == 0)
                return CommandResult.Success;
            CheckDetailItem item = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentParentItem);
            if (!(item is DbMenuItemDetail))
                return CommandResult.Success;
            DbMenuItemDetail parent = item as DbMenuItemDetail;
            DbMenuItemClass parentClass = null;
            // Masters are tried in list order, and the first one whose chosen definition yields a
            // readable class decides the result. Masters with no definitions, or with no
            // definition matching a requested sequence, are skipped rather than failing.
            foreach (DbMenuItemMaster dbim in masters)
            {
                List<DbMenuItemDefinition> defs = DS.ReadMenuItemDefsByMaster(OP.CurrentWsRvcId, dbim.MenuItemMasterID);
                if (defs.Count == 0)
                    continue;
                // With no requested definition sequence, the first definition read is used. For
                // example, a request for sequence 2 against definitions with sequences 1, 2 and 3
                // stops at index 1. If nothing matches, defidx equals the count and that master is
                // skipped.
                int defidx = 0;
                if (commandData.DefinitionSequence != 0)
                {
                    while (defidx < defs.Count)
                    {
                        if (commandData.DefinitionSequence == defs[defidx].SequenceNum)
                            break;
                        defidx++;
                    }
                    if (defidx == defs.Count)
                        continue;
                }
                parentClass = DS.ReadMenuItemClassByNum(OP.CurrentWsRvcId, defs[defidx].MenuItemClassObjNum);
                if (parentClass != null)
                    break;
            }
            // Reaching here means no master gave a definition with a readable class, so the order
            // is refused rather than treated as either condiment or parent.
            if (parentClass == null)
            {
                Log("CheckToMovePastCurrentParent - unable to read any definitions with classes with this menu item - aborting");
                return new CommandResult(OpsText.EErrorIds.NoMenuItems);
            }
            if (parentClass.Cndmnt)
            {
                return CommandResult.Success;
            }
            // Condiments, anonymous parents and parent switches all leave the current parent in
            // place.
            if (m_SwitchingParent || parent.IsAnonymousItem)
            {
                return CommandResult.Success;
            }
            CommandResult result = MoveOnToNextItem(false);
            if (result.IsFailed)
                return result;
            return CommandResult.Success;
        }

        /// <summary>
        /// Convenience overload that wraps a single master in a one-element list, so it uses the
        /// same search as the list form, including the barcode path when the parameters carry one.
        /// </summary>
        private CommandResult ReadMenuItemInfo(
        DbMenuItemMaster master
        , MenuItemInstanceData miData
        , MenuItemNumberParameters parameters)
        {
            return ReadMenuItemInfo(new List<DbMenuItemMaster>() { master }, miData, parameters);
        }

        /// <summary>
        /// Single-master overload with no parameters. Without parameters there is no barcode
        /// override, no requested definition sequence and no command-supplied menu levels, so only
        /// the active levels apply.
        /// </summary>
        private CommandResult ReadMenuItemInfo(DbMenuItemMaster master, MenuItemInstanceData miData)
        {
            return ReadMenuItemInfo(new List<DbMenuItemMaster>() { master }, miData, null);
        }

        private CommandResult ReadMenuItemInfo(List<DbMenuItemMaster> masters, MenuItemInstanceData miData)
        {
            return ReadMenuItemInfo(masters, miData, null);
        }

        /// <summary>
        /// Fills miData with master, definition, class, price, unit total and tax class, stopping
        /// at the first failing step. The method expects miData.MiMaster to start out null, because
        /// the search loop below uses it to detect that a definition was chosen. The condiment
        /// group is taken from the parameters whenever parameters are given, even if they hold no
        /// barcode.
        /// </summary>
        private CommandResult ReadMenuItemInfo(List<DbMenuItemMaster> masters, MenuItemInstanceData miData, MenuItemNumberParameters parameters)
        {
            DbBarcode bar = null;
            if (parameters != null)
                bar = parameters.Barcode;
            if (parameters != null)
                m_CondimentGroup = parameters.CondimentGroupOrComboSide;
            // A barcode that names both a master and a definition sequence skips the level search.
            // The master in the list still becomes miData's master, but the definition comes from
            // the master named by the barcode. That definition must still be active on the current
            // levels.
            if (bar != null &&
                bar.MiMasterObjNum != 0 &&
                bar.MiDefSeqNum != 0)
            {
                Log("Barcode definition overridden to sequence #{0}", bar.MiDefSeqNum);
                DbMenuItemMaster newMim = DS.ReadMenuItemMasterByNum(bar.MiMasterObjNum);
                if (newMim == null)
                {
                    return new CommandResult(OpsText.EErrorIds.BadBarcodeMasterNum, bar.MiMasterObjNum);
                }
                DbMenuItemDefinition newDef = GetMiDefByMasterAndSeqNum(newMim, bar.MiDefSeqNum);
                if (newDef == null)
                {
                    return new CommandResult(OpsText.EErrorIds.BadBarcodeDefNum, bar.MiDefSeqNum);
                }
                if (!ItemActiveOnCurrentLevels(newDef, masters[0].ObjectNumber, parameters))
                {
                    return new CommandResult(OpsText.EErrorIds.MenuItemNotOnMenuSearchingItem);
                }
                miData.SetMenuItemMaster(masters[0], DS);
                miData.MiDefinition = newDef;
                // The master's object number is written onto the definition record itself, so
                // later code reading miData.MiDefinition sees which master it was ordered under.
                miData.MiDefinition.MiMasterObjNum = masters[0].GetObjectNumber();
            }
            else
            {
                // Logging only: lists the active main and sub level and each custom menu level's
                // active index before the search starts.
                if (LogEnabled)
                {
                    Log("Total masters: {0}, searching for menu item definitions: main level {1}, sub level {2} (custom levels follow)",
                        masters.Count, CS.ActiveMainLevel, CS.ActiveSubLevel);
                    foreach (DbMenuLevel menu in CS.TransState.RvcMenuLevels.MenuLevels)
                    {
                        if (menu.MenuLevelType == MenuLevelType.Custom)
                        {
                            int level = CS.GetActiveMenuLevel(menu.ObjectNumber);
                            Log("   " + FormatLevel(menu, level));
                        }
                    }
                }
                // The first master, in list order, that has a definition active on the current
                // levels wins. A master with no definitions at all ends the whole search with
                // NoMenuItems, even if later masters in the list could have matched.
                foreach (DbMenuItemMaster master in masters)
                {
                    List<DbMenuItemDefinition> miDefs = DS.ReadMenuItemDefsByMaster(OP.CurrentWsRvcId, master.MenuItemMasterID);
                    if (LogEnabled)
                    {
                        Log("Reading master {0}  - {1} definitions record(s) found", Format(master), miDefs.Count);
                    }
                    if (miDefs == null || miDefs.Count == 0)
                    {
                        return new CommandResult(OpsText.EErrorIds.NoMenuItems);
                    }
                    foreach (DbMenuItemDefinition def in miDefs)
                    {
                        if (ItemActiveOnCurrentLevels(def, master.ObjectNumber, parameters))
                        {
                            // When a definition sequence is requested, an active definition with a
                            // different sequence is skipped. For example, with a request for
                            // sequence 3 and active definitions 1 and 3, definition 1 is logged
                            // and passed over, and definition 3 is taken. The command's main and
                            // sub level are recorded only on this path.
                            if (parameters != null && parameters.DefintionSequence != 0)
                            {
                                if (parameters.DefintionSequence == def.SequenceNum)
                                {
                                    miData.SetMenuItemMaster(master, DS);
                                    miData.MiDefinition = def;
                                    miData.MainLevelIndex = (short)parameters.CommandData.MainMenuLevel;
                                    miData.SubLevelIndex = (short)parameters.CommandData.SubMenuLevel;
                                    miData.MiDefinition.MiMasterObjNum = master.GetObjectNumber();
                                    // This break leaves only the definition loop. The MiMaster
                                    // check after that loop then stops the master loop.
                                    break;
                                }
                                else
                                {
                                    Log("Definition sequence does not match non-0 requested sequence: def seq {0}, request sequence {1}",
                                        def.SequenceNum, parameters.DefintionSequence);
                                }
                            }
                            else
                            {
                                miData.SetMenuItemMaster(master, DS);
                                miData.MiDefinition = def;
                                miData.MiDefinition.MiMasterObjNum = master.GetObjectNumber();
                                break;
                            }
                        }
                    }
                    if (miData.MiMaster != null)
                    {
                        break;
                    }
                }
                // No master had an active definition that also matched any requested sequence, so
                // the item counts as not on the current menu.
                if (miData.MiMaster == null)
                {
                    Log("No definition that matched current state could be ordered");
                    return new CommandResult(OpsText.EErrorIds.MenuItemNotOnMenuSearchingItem);
                }
            }
            if (LogEnabled)
            {
                Log("Using master {0} definition seq #{1}", Format(miData.MiMaster), miData.MiDefinition.SequenceNum);
            }

            // location independent data
            miData.MiClass = DS.ReadMenuItemClassByNum(OP.CurrentWsRvcId, miData.MiDefinition.MenuItemClassObjNum);
            // The class is read from the chosen definition's class object number, and the rest of
            // the pricing and counting depends on it.
            if (miData.MiClass == null)
            {
                return new CommandResult(OpsText.EErrorIds.NoMenuItemClassMatching, miData.MiDefinition.Name1);
            }
            // The sales itemizer index must lie in 1 through 16. For example, 0 or 17 is rejected
            // with the bad index as the error argument.
            if (miData.MiClass.SlsItmzrIndex < 1 || miData.MiClass.SlsItmzrIndex > 16)
            {
                return new CommandResult(OpsText.EErrorIds.BadSlsItmzrIndex, miData.MiClass.SlsItmzrIndex);
            }
            // A nested orderer created by AutoOrderParent sets m_InsideAutoOrderingParent, so a
            // condiment class cannot itself be auto-ordered as the parent.
            if (miData.MiClass.Cndmnt && m_InsideAutoOrderingParent)
            {
                return new CommandResult(OpsText.EErrorIds.MenuItemCannotBeCondiment, miData.MiMaster.ObjectNumber, miData.MiDefinition.Name1.ToString());
            }
            return GetMenuItemPrice(miData, bar);
        }

        /// <summary>
        /// Chooses the price record, then the unit total, then the service charge group, and
        /// finally the tax class. The price record has to be settled before SetTaxes, because that
        /// record's tax class can override the class's tax class.
        /// </summary>
        private CommandResult GetMenuItemPrice(MenuItemInstanceData miData, DbBarcode barcodeDef)
        {
            // need to find the price before we calc tax
            if (barcodeDef != null && barcodeDef.MiPriceSeqNum != 0)
            {
                // A barcode price sequence selects that exact price record from the definition's
                // cached prices, and a missing sequence fails the order instead of falling back to
                // level-based lookup.
                DbMenuItemPrice price = GetMiPriceByDefAndSeqNum(miData.MiDefinition, barcodeDef.MiPriceSeqNum);
                if (price == null)
                {
                    return new CommandResult(OpsText.EErrorIds.NoMenuItemPrices);
                }
                miData.MiPrice = price;
                Log("Barcode definition overridden to price sequence #{0}", barcodeDef.MiPriceSeqNum);
            }
            else
            {
                 // Classes flagged MapPriceToSublvl look up prices by the active sub level, while
                 // all others use the active main level.
                 ReadPrices(OP, miData, miData.MiClass.MapPriceToSublvl ? 
                     CS.ActiveSubLevel : CS.ActiveMainLevel);
            }
            // A non-zero barcode price replaces the unit total outright and skips price-record
            // validation, so MiPrice may stay null here even for a class that does not allow
            // non-priced items.
            if (barcodeDef != null && barcodeDef.Price != 0)
            {
                // override class or specific barcode value
                miData.UnitTotal = barcodeDef.Price;
            }
            else
            {
                CommandResult res = GetAndValidatePriceFromPriceRecord(miData);
                if (res.IsFailed)
                    return res;
            }

            miData.ServiceChargeGrpNum = MenuItemFeesHelper.GetServiceChargeGroup(miData.MiClass, miData.MiPrice);
            return SetTaxes(miData, DS);
        }

        /// <summary>
        /// Picks the tax class for the item. A price record with a non-zero tax class object number
        /// overrides the menu item class's tax class. A resulting number of 0 gives a new,
        /// default-constructed tax class instead of a read. Only a failed read by a non-zero number
        /// returns an error, carrying the data store's last result.
        /// </summary>
        internal static CommandResult SetTaxes(MenuItemInstanceData miData, DataStoreClient DS)
        {
            int taxClass = miData.MiClass.TaxClassObjNum;
            if (miData.MiPrice != null && miData.MiPrice.TaxClassObjNum != 0)
            {
                taxClass = miData.MiPrice.TaxClassObjNum;
            }
            if (taxClass == 0)
            {
                miData.MiTaxClass = new DbTaxClass();
            }
            else
            {
                miData.MiTaxClass = DS.ReadTaxClassByNum(taxClass);
            }
            if (miData.MiTaxClass == null)
            {
                return new CommandResult(OpsText.EErrorIds.NoMenuItemTaxClassMatching, DS.LastDataStoreResult);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Price-record path of GetPrice, with no barcode price to apply.
        /// </summary>
        internal static CommandResult GetAndValidatePriceFromPriceRecord(MenuItemInstanceData miData)
        {
            return GetPrice(miData, 0);
        }

        /// <summary>
        /// A non-zero barcode price wins and leaves MiPrice untouched. Otherwise a missing price
        /// record fails unless the class allows non-priced items, in which case a new empty price
        /// record is created and its Price becomes the unit total.
        /// </summary>
        internal static CommandResult GetPrice(MenuItemInstanceData miData, decimal barcodePrice)
        {
            if (barcodePrice != 0)
            {
                miData.UnitTotal = barcodePrice;
                return CommandResult.Success;
            }

            if (miData.MiPrice == null)
            {
                if (!miData.MiClass.AllowNonPriced)
                {
                    return new CommandResult(OpsText.EErrorIds.NoMenuItemPrices);
                }
                else
                {
                    miData.MiPrice = new DbMenuItemPrice();
                }
            }
            miData.UnitTotal = miData.MiPrice.Price;
            return CommandResult.Success;
        }

        /// <summary>
        /// Replaces miData.MiPrice with the lookup result, which can be null when nothing matches
        /// the level.
        /// </summary>
        internal static void ReadPrices(OpsProcessor OP, MenuItemInstanceData miData, int level)
        {
            miData.MiPrice = ReadPrice(OP, miData.MiDefinition.MenuItemDefID, level);
        }

        /// <summary>
        /// Returns the first price record whose menu level index is 0 or equals the requested
        /// level, so list order decides between a level-0 entry and an exact match. For example,
        /// with entries indexed 0 then 2 and level 2, the index 0 entry is returned. With level 3
        /// and entries indexed 2 and 1, the result is null.
        /// </summary>
        internal static DbMenuItemPrice ReadPrice(OpsProcessor OP, DbKey.MenuItemDefID miDefId, int level)
        {
            DbMenuItemPrice result = null;
            List<DbMenuItemPrice> priceArray = OP.DataStore.ReadMenuItemPricesByDefCached(OP.CurrentWsRvcId, miDefId);
            Log(OP, "ReadPrices found {0} items in the price array", priceArray == null ? "null" : priceArray.Count.ToString());
            if (priceArray == null || priceArray.Count == 0)
            {
                // When the cached list is missing or empty, the uncached read is used instead.
                List<DbMenuItemPrice> uncachedPriceArray = OP.DataStore.ReadMenuItemPricesByDef(OP.CurrentWsRvcId, miDefId);
                Log(OP, "ReadPrices2 found {0} items in the price array", uncachedPriceArray == null ? "null" : uncachedPriceArray.Count.ToString());
                priceArray = uncachedPriceArray;
                // An empty uncached list also falls through to the loop, which then finds nothing
                // and returns null.
                if (priceArray == null)
                    return result;
            }
            foreach (DbMenuItemPrice item in priceArray)
            {
                Log(OP, "Testing Menu Level Index {0} for a match with 0 or {1}", item.MenuLvlIndex, level);
                if (item.MenuLvlIndex == 0 || item.MenuLvlIndex == level)
                {
                    result = item;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Linear search of the master's definitions for an exact sequence number, keyed by this
        /// revenue center's configuration. Returns null when no definition has that sequence.
        /// </summary>
        private DbMenuItemDefinition GetMiDefByMasterAndSeqNum(DbMenuItemMaster mim, int defSeqNum)
        {
            foreach (DbMenuItemDefinition def in DS.ReadMenuItemDefsByMaster(CS.RvcConfig.RevCtrID, new DbKey.MenuItemMasterID(mim.MenuItemMasterID)))
            {
                if (def.SequenceNum == defSeqNum)
                {
                    return def;
                }
            }
            return null;
        }

        /// <summary>
        /// Linear search of the definition's cached price records for an exact price sequence
        /// number. Returns null when none has that sequence.
        /// </summary>
        private DbMenuItemPrice GetMiPriceByDefAndSeqNum(DbMenuItemDefinition mid, int prSeqNum)
        {
            foreach (DbMenuItemPrice price in DS.ReadMenuItemPricesByDefCached(CS.RvcConfig.RevCtrID, new DbKey.MenuItemDefID(mid.MenuItemDefID)))
            {
                if (price.SequenceNum == prSeqNum)
                {
                    return price;
                }
            }
            return null;
        }

        /// <summary>
        /// Tests whether a definition may be ordered under the current menu levels. Main and sub
        /// levels are checked as bit masks, and custom levels are checked after that. The object
        /// number is used only in log text.
        /// </summary>
        private bool ItemActiveOnCurrentLevels(DbMenuItemDefinition definition, int objectNumber, MenuItemNumberParameters parameters)
        {
            string LogText = "";
            bool ignoreItem;
            if (LogEnabled)
            {
                LogText = "   master # " + objectNumber + " definition " + definition.SequenceNum + " mlvl " +
                    definition.MainLevels + " slvl " + definition.SubLevels + " ";

                Log("   Levels for master # " + objectNumber + " definition " + definition.SequenceNum + ": mlvl " +
                    definition.MainLevels + " slvl " + definition.SubLevels + ", custom levels follow: ");
                foreach (DbMenuItemMenuLevelEntry x in definition.MenuLevelEntries)
                {
                    Log("      #" + x.MenuLevelObjNum + " index " + x.MenuLvlEntryIndex);
                }
            }
            // if items are being ordered outside of the menu, check for menu level over-writing, when a MIM is ordered out of a 
            // search screen result
            if (parameters != null)
            {
                if (!CS.TF_OVERRIDE_MENU_LVL && parameters.CommandData.MainMenuLevel != 0)
                {
                    if (!definition.MainLevels.CheckBit(parameters.CommandData.MainMenuLevel))
                    {
                        if (LogEnabled)
                        {
                            LogText += "not valid on main level " + parameters.CommandData.MainMenuLevel;
                            Log(LogText);
                        }
                        return false;
                    }
                }
                else if (!definition.MainLevels.CheckBit(CS.ActiveMainLevel))
                {
                    if (LogEnabled)
                    {
                        LogText += "not valid on main level " + CS.ActiveMainLevel;
                        Log(LogText);
                    }
                    return false;
                }
                if (!CS.TF_OVERRIDE_MENU_LVL && parameters.CommandData.SubMenuLevel != 0)
                {
                    if (!definition.SubLevels.CheckBit(parameters.CommandData.SubMenuLevel))
                    {
                        if (LogEnabled)
                        {
                            LogText += "not valid on sub level " + parameters.CommandData.SubMenuLevel;
                            Log(LogText);
                        }
                        return false;
                    }
                }
                else if (!definition.SubLevels.CheckBit(CS.ActiveSubLevel))
                {
                    if (LogEnabled)
                    {
                        LogText += "not valid on sub level " + CS.ActiveSubLevel;
                        Log(LogText);
                    }
                    return false;
                }
            }
            else
            {
                if (!definition.MainLevels.CheckBit(CS.ActiveMainLevel))
                {
                    if (LogEnabled)
                    {
                        LogText += "not valid on main level " + CS.ActiveMainLevel;
                        Log(LogText);
                    }
                    return false;
                }
                if (!definition.SubLevels.CheckBit(CS.ActiveSubLevel))
                {
                    if (LogEnabled)
                    {
                        LogText += "not valid on sub level " + CS.ActiveSubLevel;
                        Log(LogText);
                    }
                    return false;
                }
            }
            ignoreItem = false;
            // Custom levels are checked whenever no parameters are given. With parameters, they
            // are checked only when the parameters report custom levels active.
            if (parameters == null || parameters.CustomLevelsActive())
            {
                CheckCustomLevels(definition, ref LogText, ref ignoreItem);
            }
            if (ignoreItem)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Marks the definition to be ignored when any custom menu level with a non-zero active
        /// index, valid on that menu, is one the definition has entries for but does not contain. A
        /// definition with no entries for that custom menu is not restricted by it. For example, if
        /// menu 5 is at index 2 and the item lists menu 5 only at index 1, the item is ignored.
        /// </summary>
        private void CheckCustomLevels(DbMenuItemDefinition definition, ref string errorText, ref bool ignoreItem)
        {
            var mimLevels = definition.MenuLevelEntries;
            foreach (DbMenuLevel menu in CS.TransState.RvcMenuLevels.MenuLevels)
            {
                if (menu.MenuLevelType == MenuLevelType.Custom)
                {
                    int level = CS.GetActiveMenuLevel(menu.ObjectNumber);
                    // An active index of 0, or one the menu cannot find, leaves that custom menu
                    // out of the test.
                    if (level != 0 && menu.FindByIndex(level) != null)
                    {
                        int itemLvls = 0;
                        bool foundLvl = false;
                        foreach (DbMenuItemMenuLevelEntry mimLevel in mimLevels)
                        {
                            if (menu.ObjectNumber == mimLevel.MenuLevelObjNum)
                            {
                                itemLvls++;
                            }
                            foundLvl = definition.ContainsMenuLevel(menu.ObjectNumber, level);
                            if (foundLvl)
                            {
                                break;
                            }
                        }
                        // itemLvls is non-zero only when the loop ran to the end without a match
                        // and saw an entry for this menu, which is exactly the
                        // restricted-but-not-listed case.
                        if (itemLvls != 0 && !foundLvl)
                        {
                            if (LogEnabled)
                            {
                                errorText += "not valid on custom level " + menu.ObjectNumber;
                                Log(errorText);
                            }
                            ignoreItem = true;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the inquiry line flags. For an inventory inquiry it clears the last action and
        /// returns success. For a price inquiry it validates the item, computes the shown total and
        /// asks the operator to confirm, returning Cancelled when the operator declines. The
        /// price-inquiry flag is reset only when the prompt is reached, so the earlier error
        /// returns leave it set.
        /// </summary>
        private CommandResult CheckForInquire()
        {
            if (CS.LineFlags.TF_INVENTORY_INQUIRE)
            {
                OP.LastAction = LastAction.Clear();
            }
            else if (CS.LineFlags.TF_PRICE_INQUIRE)
            {
                OP.LastAction = LastAction.Clear();
                // Open items, a pending "for" entry and an unweighed weighed item are each refused
                // before any total is computed.
                if (m_MiData.MiClass.Open)
                {
                    return new CommandResult(OpsText.EErrorIds.NoPriceInquireOnOpenItem);
                }
                if (CS.LineTotals.ForEntered)
                {
                    return new CommandResult(OpsText.EErrorIds.MustClearFor);
                }
                if (m_MiData.MiClass.WeighedItem && m_MiData.ItemWeight <= 0.0M)
                {
                    return new CommandResult(OpsText.EErrorIds.WeighFirstToPriceInquire);
                }
                // CalculateCountTotal runs only for its checks and side effects. The amount shown
                // below is rebuilt from the unit price, not from mipt.Total.
                MiInstancePriceTotal mipt = new MiInstancePriceTotal(m_MiData, m_ParentMiDetail);
                CommandResult cr = CalculateCountTotal(mipt, m_CountSpecification, m_MiData.MiClass, m_MiData.UnitTotal, new MenuItemNumberParameters(0), m_MiData);
                if (cr.IsFailed)
                {
                    return cr;
                }
                int countToUse = m_MiData.Count;
                // Uses UnitTotal, the price record's price or a barcode's price. For a weighed item the price applies to
                // net weight. For example, 4.00 with weight 2.5 and tare 0.5 gives 8.00, and a
                // count of 3 shows 24.00.
                decimal valueToUse = m_MiData.UnitTotal;
                if (m_MiData.MiClass.WeighedItem)
                {
                    valueToUse *= (m_MiData.ItemWeight - m_MiData.TareWeight);
                }
                cr = CommandResult.Success;
                string totalCurr = OP.CurrencyToString(valueToUse * countToUse);
                if (!OP.AskQuestion(OpsText.EPromptsIds.InquirePriceConfirm, countToUse, m_MiData.MiDefinition.Name1, totalCurr))
                {
                    cr = CommandResult.Cancelled;
                }
                CS.LineFlags.TF_PRICE_INQUIRE = false;
                return cr;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Checks the entered count against the class's count entry type. DoesNotPrompt rejects
        /// fractions. Disabled accepts only a count of exactly 1. OneEntryFlipsFraction rejects a
        /// non-whole entry with the CountNotOne error. Other types pass unchecked.
        /// </summary>
        private static CommandResult VerifyCount(DbMenuItemClass miClass, CountSpecification cs)
        {
            // verify that the item can take the number that was punched in.
            switch (miClass.CountEntryType)
            {
                case CountEntryType.DoesNotPrompt:
                    if (!cs.IsWhole)
                        return new CommandResult(OpsText.EErrorIds.FractionEntered);
                    break;
                case CountEntryType.Disabled:
                    if (cs.Count != 1)
                    {
                        return new CommandResult(OpsText.EErrorIds.CountNotOne);
                    }
                    break;
                case CountEntryType.OneEntryFlipsFraction:
                    if (!cs.IsWhole)
                        return new CommandResult(OpsText.EErrorIds.CountNotOne);
                    break;
            }
            if (miClass.CountEntryType == CountEntryType.Disabled && cs.Count > 1)
            {
                return new CommandResult(OpsText.EErrorIds.ItemCannotBeMultiplied);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Applies only when a condiment is ordered with no current parent. It then orders the
        /// class's default master group through a separate MenuItemOrderer built from the same
        /// handler, or from the same processor and keyboard data. That orderer is flagged as
        /// auto-ordering so it refuses a condiment parent. ReadParentMenuItem runs only after that
        /// nested order succeeds.
        /// </summary>
        private CommandResult AutoOrderParent()
        {
            if (m_MiData.MiClass.Cndmnt && CS.CurrentParentItem == 0)
            {
                // A condiment class without a default master group number cannot get a parent, so
                // the order fails here.
                if (m_MiData.MiClass.DefaultMasterGroupObjNum == 0)
                {
                    return new CommandResult(OpsText.EErrorIds.NoDefaultMasterGroupForCondiment);
                }
                if (LogEnabled)
                {
                    string LogText = string.Format("Attempting to auto-order parent for {0}, mi class master group num {1}", Format(m_MiData.MiMaster), m_MiData.MiClass.DefaultMasterGroupObjNum);
                    Log(LogText);
                }
                DbMenuItemMasterGroup defParent = DS.ReadMenuItemMasterGroupByNum(m_MiData.MiClass.DefaultMasterGroupObjNum);
                if (defParent == null)
                {
                    Log("Unable to find parent by number: {0}", m_MiData.MiClass.DefaultMasterGroupObjNum);
                    return new CommandResult(OpsText.EErrorIds.NoDefaultMiParent, DS.LastDataStoreResult);
                }

                CommandResult cr;
                MenuItemOrderer mo;
                if (mHandler != null) mo = new MenuItemOrderer(mHandler);
                else mo = new MenuItemOrderer(OP, KeyboardData);
                mo.m_InsideAutoOrderingParent = true;
                cr = mo.OrderByMasterGroupNum(defParent.ObjectNumber);
                if (cr.IsFailed)
                {
                    return cr;
                }
                ReadParentMenuItem();
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Convenience overload with empty menu item number parameters and no instance data.
        /// Passing null instance data means a weighed item gets no tare event.
        /// </summary>
        private CommandResult CalculateCountTotal(IDetailPriceTotal target, CountSpecification kb,
                                                    DbMenuItemClass miClass, decimal unitTotal)
        {
            MenuItemNumberParameters parameters = new MenuItemNumberParameters(0);
            return CalculateCountTotal(target, kb, miClass, unitTotal, parameters, null);
        }

        /// <summary>
        /// Fills the target's count fields and total from the entered count and the unit price,
        /// then applies weighing, rounding and condiment-per-parent scaling. Decimal overflow
        /// anywhere in the arithmetic becomes an OverflowInCountTotal error rather than an
        /// exception.
        /// </summary>
        private CommandResult CalculateCountTotal(IDetailPriceTotal target, CountSpecification kb,
                                            DbMenuItemClass miClass, decimal unitTotal, MenuItemNumberParameters parameters, MenuItemInstanceData miData)
        {
            target.Numerator = kb.Numerator;
            target.Denominator = kb.Denominator;
            // SalesCount depends on the count entry type. RoundsUpOnEntry derives it from the
            // entry's value, OneEntryFlipsFraction always sells 1, and every other type uses the
            // whole count.
            if (miClass.CountEntryType == CountEntryType.RoundsUpOnEntry)
            {
                target.SalesCount = (int)CF.Ceiling(kb.Value);
            }
            else if (miClass.CountEntryType == CountEntryType.OneEntryFlipsFraction)
            {
                target.SalesCount = 1;
            }
            else
            {
                target.SalesCount = kb.Count;
            }

            // Negative classes flip the unit price before both the total and the weighed unit
            // price are set, so every figure below carries the sign.
            if (miClass.Negative)
            {
                unitTotal = -unitTotal;
            }
            target.WeighedItemsUnitPrice = unitTotal;
            try
            {
                // Basically, the unit total number has to have the same meaning as the rev totals.  The weighted
                // proportions are added for those instances where the operator is specifying that they would like to sell
                // a fraction of their count actually.  So even if the item is a regularly promptable item (all of the stock
                // value entry items), the number could be a fraction.
                if (miClass.PricingCalculation == PricingCalculation.NotDivided)
                {
                    target.Total = unitTotal * target.SalesCount;
                }
                else if (target.Numerator != 0 && target.Denominator != 0 && unitTotal != 0)
                {
                    target.Total = unitTotal * target.Numerator / target.Denominator;
                }
                else
                {
                    target.Total = 0;
                }
                // For weighed items the count-based total is replaced by price times net weight,
                // and rounding to the base currency's decimal places happens after that.
                if (miClass.WeighedItem)
                {
                    CommandResult result = GetWeightAndPrice(target, miClass, unitTotal, parameters, miData);
                    if (result.IsFailed)
                    {
                        return result;
                    }
                }
                target.Total = CurrencyUtil.RoundCurrency(target.Total, CS.BaseCurrencyDp);
            }
            catch (OverflowException)
            {
                return new CommandResult(OpsText.EErrorIds.OverflowInCountTotal);
            }
            // When the parent class says condiment entry assumes the parent's count, a condiment
            // is multiplied by the parent's absolute sales count. For example, a 0.50 condiment
            // under a parent count of 3 becomes SalesCount 3 and total 1.50. The numerator is
            // scaled but the denominator is not.
            if (miClass.Cndmnt && m_ParentMiClass != null && m_ParentMiDetail != null && m_ParentMiClass.CondimentEntryAssumesParentCount
                && m_ParentMiDetail.AbsoluteSalesCount > 1)
            {
                int pcount = m_ParentMiDetail.AbsoluteSalesCount;
                target.SalesCount *= pcount;
                target.Numerator *= pcount;
                try
                {
                    target.Total *= pcount;
                    target.Total = CurrencyUtil.RoundCurrency(target.Total, CS.BaseCurrencyDp);
                }
                catch (OverflowException)
                {
                    return new CommandResult(OpsText.EErrorIds.OverflowInCountTotal);
                }
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Gets the weight from the scale, or from the operator when the scale gives none, then
        /// applies tare and prices the net weight. For example, 3.00 with weight 1.2 and tare 0.2
        /// gives 3.00.
        /// </summary>
        private CommandResult GetWeightAndPrice(IDetailPriceTotal target, DbMenuItemClass miClass, decimal unitTotal
                                                    , MenuItemNumberParameters parameters, MenuItemInstanceData miData)
        {
            bool retrievedWeight;
            // unitTotal is passed by reference, so a price obtained with the scale reading
            // replaces the class price both in the total and in WeighedItemsUnitPrice below.
            CommandResult res = GetWeightAndPriceFromScale(target, miClass, ref unitTotal, out retrievedWeight);
            if (res.IsFailed)
            {
                return res;
            }
            if (!retrievedWeight)
            {// the item price is not read from the scale, ask for it
                res = AskUserForWeightAndCalculatePrice(target, parameters);
                if (res.IsFailed)
                {
                    return res;
                }
            }
            // The tare event is raised only when instance data is available. Its tare weight is
            // applied only when RaiseEvent returns true, and otherwise the target's existing tare
            // stays.
            if (miData != null)
            {
                OpsMenuItemTareWeightEventArgs tare = new OpsMenuItemTareWeightEventArgs(miData, OP.ExtensibilityDataStore);
                if (OP.RaiseEvent(tare))
                {
                    target.Tare = tare.TareWeight;
                }
            }
            // Net weight must be positive. A weight equal to or below the tare is refused before
            // any total is written.
            if (target.Weight <= target.Tare)
            {
                return new CommandResult(OpsText.EErrorIds.NetWeightMasInstructions);
            }
            target.Total = unitTotal * (target.Weight - target.Tare);
            target.WeighedItemsUnitPrice = unitTotal;
            return res;
        }
    }
}
