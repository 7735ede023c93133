/*
 * Reads combo-meal configuration from the data store and builds combo-meal lines on the guest
 * check. Lookups find the group menu item that matches a side, resolve meal sizes to menu levels
 * and prices, and check a menu item against a group and its substitute groups. Ordering starts in
 * OrderComboParentPlusMainItem. It orders the combo parent through MenuItemOrderer, confirms the
 * combo state is still pending, then hands off to OrderMenuItemAndCondiments, which copies the
 * main item and its condiments under that parent. On failure the code resets combo status, removes
 * the lines added since ordering began, or unwinds the combo order. Other helpers merge identical
 * sides, reduce or delete lines, move whole combos to the current round, and swap a line for an
 * equivalent placeholder item.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Linq;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.Operations;
using Logger = Elmetor.Ops.OpsLogger;
using OpsText = Elmetor.Ops.OpsText;
using Elmetor.Ops.Common;
using Elmetor.Ops.ComboMeal;
using Elmetor.PosCore;
using Elmetor.Ops.Input;

namespace Elmetor.Ops.ComboMeal
{
    /// <summary>
    /// Holds no state of its own. Every member is static and reads from the OpsProcessor's
    /// CheckSession and DataStore, always scoped to the current workstation revenue center.
    /// </summary>
    internal class ComboMealsHelper
    {
        #region Read Definitions

        /// <summary>
        /// Looks up the group using the alternate group number when it is non-zero, otherwise the
        /// main group number. For example, AltGroupNumber 0 and GroupNumber 12 search group 12.
        /// Returns null if the group can't be read or the side's master object number isn't in it.
        /// </summary>
        internal static DbComboGroupMenuItem ReadComboMenuItem(OpsProcessor OP, DbMenuItemDetail side)
        {
            int groupOjNum = (side.ComboMealAltGroupNumber != 0) ? side.ComboMealAltGroupNumber : side.ComboMealGroupNumber;
            var group = OP.DataStore.ReadComboGroupByNum((int)OP.CurrentWsRvcId, groupOjNum);
            if (group == null) return null;
            return ComboMealsHelper.ReadComboMenuItem(OP, group, side.MiObjNum);
        }

        /// <summary>
        /// Uses the alternate group only when it is non-zero and differs from the main group
        /// number. If that group exists, its result is returned even when it is null, with no
        /// fallback. If the alternate group can't be read, the caller's comboGroup is searched
        /// instead.
        /// </summary>
        internal static DbComboGroupMenuItem ReadComboMenuItem(OpsProcessor OP, DbComboGroup comboGroup, DbMenuItemDetail side)
        {
            if ((side.ComboMealAltGroupNumber != 0) &&
                (side.ComboMealAltGroupNumber != side.ComboMealGroupNumber))
            {
                var group = OP.DataStore.ReadComboGroupByNum((int)OP.CurrentWsRvcId, side.ComboMealAltGroupNumber);
                if (group != null)
                {
                    return ComboMealsHelper.ReadComboMenuItem(OP, group, side.MiObjNum);
                }
            }
            return ComboMealsHelper.ReadComboMenuItem(OP, comboGroup, side.MiObjNum);
        }

        /// <summary>
        /// Scans the group's menu items in store order and returns the first whose master object
        /// number matches. With duplicate entries the first one wins, and null means no match.
        /// </summary>
        internal static DbComboGroupMenuItem ReadComboMenuItem(OpsProcessor OP, DbComboGroup comboGroup,
            long menuItemMasterObjNum)
        {
            foreach (DbComboGroupMenuItem mi in OP.DataStore.ReadComboGroupMenuItemsByGroup((int)OP.CurrentWsRvcId, comboGroup.ComboGroupID))
            {
                if (mi.MenuItemMasterObjNum == menuItemMasterObjNum)
                {
                    return mi;
                }
            }
            return null;
        }

        /// <summary>
        /// Gives the quantity one combo's side represents. A numerator of 1 or -1 returns 1 without
        /// any read. Otherwise the configured Quantity is used, and 0 comes back when the group
        /// item is missing or its Quantity is zero or negative. For example, numerator 3 with
        /// Quantity 3 gives 3, and Quantity -1 gives 0.
        /// </summary>
        internal static int GetSideMenuItemQuantity(OpsProcessor OP, DbMenuItemDetail side)
        {
            if (Math.Abs(side.Numerator) == 1)
                return 1;
            var gmi = ComboMealsHelper.ReadComboMenuItem(OP, side);
            if (gmi == null)
                return 0;
            if (gmi.Quantity <= 0)
                return 0;
            return gmi.Quantity;
        }

        /// <summary>
        /// Membership here is by master object number only; meal size is ignored.
        /// </summary>
        internal static bool MenuItemInGroup(OpsProcessor OP, DbComboGroup comboGroup, long menuItem)
        {
            return ReadComboMenuItem(OP, comboGroup, menuItem) != null;
        }
        #endregion
 
        #region Combo Meal Sides Orderers

        /// <summary>
        /// Order a menu item matching the specified group id and menu item number.
        /// </summary>
        /// <param name="OP">The operations processor.</param>
        /// <param name="comboGroup">The combo meal group.</param>
        /// <param name="comboMenuItem">The group menu item.</param>
        /// <param name="comboSideId"></param>
        /// <param name="comboParentObjNum"></param>
        /// <param name="miDtl"> </param>
        /// <param name="comboParentMi"></param>
        /// <param name="forceNewDetailLink"></param>
        /// <returns>The result of the order operation.</returns>
        internal static CommandResult OrderComboParentPlusMainItem(OpsProcessor OP, DbComboGroup comboGroup,
            DbComboGroupMenuItem comboMenuItem, DbKey.ComboSideID comboSideId, int comboParentObjNum,
            DbMenuItemDetail miDtl, out DbMenuItemDetail comboParentMi, bool forceNewDetailLink = false)
        {
            // The state object is read again after the parent is ordered, so the pending check
            // below sees any state change made while ordering.
            ComboMealsState CMS = OP.CheckSession.ComboMeal.State;
            comboParentMi = null;

            CheckSession CS = OP.CheckSession;

            // Detail count taken before ordering, so RestoreCheckDetail can remove every line
            // added from this index onward.
            int mainItemDetailCount = CS.GuestCheck.Detail.Count;
            var miParams = new MenuItemNumberParameters(comboParentObjNum, 1);
            miParams.ComboMeal.AutogeneratedItem = true;
            CommandResult res = MenuItemOrderer.OrderByMenuItemNum(OP, new KeyboardData(), miParams);
            // On a failed order only the combo status is reset; no check lines are removed here.
            if (res.IsFailed)
            {
                CS.ComboMeal.ResetComboMealStatus();
                return res;
            }
            // The order succeeded but the combo is no longer pending, so the lines it added are
            // taken off the check before the cancellation is reported.
            if (CMS.State != COMBO_STATE.COMBO_ORDER_PENDING)
            {
                RestoreCheckDetail(CS, mainItemDetailCount);
                return new CommandResult(OpsText.EErrorIds.ORDER_COMBO_CANCELLED_MAIN_NOT_ORDERED);
            }
            // The combo parent is taken to be the last detail item. If that item isn't a menu item
            // line, the whole combo order is unwound.
            comboParentMi = CS.GuestCheck.Detail.GetLastItem() as DbMenuItemDetail;
            if (comboParentMi == null)
            {
                CS.ComboMeal.UnwindComboMealOrderAndResetStatus();
                return new CommandResult(OpsText.EErrorIds.ORDER_COMBO_CANCELLED_MAIN_NOT_ORDERED);
            }

            #region Handle auto side item

            // The main item is added as side id comboSideId with side number 0, and priced from
            // comboMenuItem for the parent's meal size.
            AutoComboData autoData = new AutoComboData();

            autoData.MiDtl = miDtl;

            autoData.SideId = (int)comboSideId;
            autoData.SideNumber = 0;

            autoData.ComboMenuItem = comboMenuItem;
            autoData.ComboGroup = comboGroup;

            autoData.SetPrice(OP, (COMBO_MEAL_SIZE)comboParentMi.ComboMealSize, comboMenuItem);

            // Adds the copy of miDtl and its condiments under the parent. On failure the combo
            // order is unwound, but comboParentMi is still set for the caller.
            res = OrderMenuItemAndCondiments(CS, autoData, comboParentMi, forceNewDetailLink);
            if (res.IsFailed)
            {
                CS.ComboMeal.UnwindComboMealOrderAndResetStatus();
                return res;
            }

            #endregion

            return CommandResult.Success;
        }
 

        /// <summary>
        /// MIAuto - See mother function below
        /// </summary>
        internal static bool ConsolidateRepeatedSides(OpsProcessor OP, DbMenuItemDetail miDtl)
        {
            // Merges a newly added side into an earlier equivalent side of the same combo parent.
            // Only a line with no reference entries and a menu-item parent qualifies. The first
            // other side with a different DetailLink that passes SidesMayConsolidate takes miDtl's
            // numerator, for example 1 + 2 = 3, and miDtl leaves ComboSides. At most one merge
            // happens per call, and true reports that one took place.
            bool consolidatedSide = false;

            if (miDtl.IsComboMealMainOrSide && miDtl.ReferenceEntries.Count == 0)
            {

                DbMenuItemDetail comboParentMiDetail = miDtl.Parent as DbMenuItemDetail;
                if (comboParentMiDetail != null)
                {
                    for (int i = 0; i < comboParentMiDetail.ComboSides.Count; i++)
                    {
                        DbMenuItemDetail side = comboParentMiDetail.ComboSides[i];

                        if (side.DetailLink != miDtl.DetailLink &&
                            SidesMayConsolidate(miDtl, side))
                        {
                            consolidatedSide = true;
                            // Captured before the merge so that, if miDtl had focus, the current
                            // child can move to the surviving side.
                            bool resetCurrentChildToParent = OP.CheckSession.CurrentChildItem == miDtl.DetailLink;
                            // Only remove the side at this point. We do not want to remove any condiments
                            side.SetCount(side.Numerator = side.Numerator + miDtl.Numerator);
                            comboParentMiDetail.ComboSides.Remove(miDtl);

                            if (resetCurrentChildToParent)
                            {
                                OP.CheckSession.CurrentChildItem = side.DetailLink;
                            }
                            break;
                        }
                    }
                }
            }

            return consolidatedSide;
        }

        /// <summary>
        /// Merges every equivalent pair among the parent's sides. Each side without reference
        /// entries absorbs all later matching sides, summing their numerators. For example, sides
        /// A, B, A' with A matching A' become A (numerators summed), B. Only the surviving side's
        /// reference entries are checked; a later side is merged regardless of its own.
        /// </summary>
        internal static bool ConsolidateComboMealRepeatedSides(OpsProcessor OP, DbMenuItemDetail comboParentMiDetail)
        {
            bool consolidatedSide = false;

            for (int i = 0; i < comboParentMiDetail.ComboSides.Count; i++)
            {
                DbMenuItemDetail side = comboParentMiDetail.ComboSides[i];

                if (side.ReferenceEntries.Count == 0)
                {
                    for (int j = i + 1; j < comboParentMiDetail.ComboSides.Count; j++)
                    {
                        DbMenuItemDetail otherSide = comboParentMiDetail.ComboSides[j];

                        if (SidesMayConsolidate(side, otherSide))
                        {
                            consolidatedSide = true;
                            side.SetCount(side.Numerator = side.Numerator + otherSide.Numerator);
                            comboParentMiDetail.ComboSides.Remove(otherSide);
                            // Removal shifts the next side into index j, so j steps back to test
                            // it.
                            --j;
                        }
                    }
                }
            }

            return consolidatedSide;
        }

        /// <summary>
        /// Sides match only when the sides themselves pass ComboItemsMayConsolidate and their
        /// condiments match pairwise in the same order. The same condiments in a different order
        /// don't match. The count check runs first, so indexing side2.Condiments stays in range.
        /// </summary>
        private static bool SidesMayConsolidate(DbMenuItemDetail side1, DbMenuItemDetail side2)
        {
            // Bail if the base side itself can't be consolidated or if it has wrong # of condiments
            if (!side1.ComboItemsMayConsolidate(side2) || side1.Condiments.Count != side2.Condiments.Count)
                return false;

            bool allMatch = true;

            for (int i = 0; i < side1.Condiments.Count; i++)
            {
                if (!side1.Condiments[i].ComboItemsMayConsolidate(side2.Condiments[i]))
                {
                    allMatch = false;
                    break;
                }
            }

            return allMatch;
        }
        #endregion

        /// <summary>Reduce the selling count and/or delete a menu item from the check detail.</summary>
        /// <param name="CS">The check state.</param>
        /// <param name="miDtl">The menu item to reduce or delete</param>
        /// <param name="quantity">The amount to reduce the count by, or the amount to reduce the count to if this is
        /// a condiment on the specified MI. (MIAUTO)</param>
        /// <returns>The CheckDetailItem for the menu item which was changed, or null if it was deleted.</returns>
        internal static DbMenuItemDetail DeleteOrReduceMenuItemDetail(CheckSession CS, DbMenuItemDetail miDtl, int quantity)
        {
            // A previous-round line is first moved to the current round, and the reduction applies
            // to that current-round line. A null result from the move is returned as null.
            miDtl = CS.GuestCheck.Detail.MoveToCurrentRoundIfPreviousRoundItem(miDtl, CS.GuestCheck) as DbMenuItemDetail;
            if (miDtl != null)
            {
                // The reduction works from the absolute numerator. For example, numerator 4
                // reduced by 1 leaves 3. A quantity of 4 or more removes the line with its
                // children and returns null.
                var newCount = Math.Abs(miDtl.Numerator) - quantity;
                if (newCount <= 0)
                {
                    CS.GuestCheck.Detail.RemoveParentItem(miDtl, true);
                    return null;
                }
                else
                {
                    miDtl.SetCount(newCount);
                    // Condiments that take their count from the parent are set to the same new
                    // count so they stay in step with it.
                    if (miDtl.CondimentEntryAssumesParentCount)
                    {
                        // reduce any condiments
                        foreach (DbMenuItemDetail cond in miDtl.Condiments)
                        {
                            cond.SetCount(newCount);
                        }
                    }
                }
            }
            return miDtl;
        }

        #region Main and Side Counting 
        
        /// <summary>Get the number of main items represented by a combo defintion.</summary>
        /// <param name="OP">The operation processor.</param>
        /// <param name="comboDef">The combo definition to check.</param>
        /// <returns>The number of main items.</returns>
        internal static int MainSideCount(OpsProcessor OP, DbCombo comboDef)
        {
            // Groups come back ordered by side number, so the first entry is the main group and
            // its CountNeeded is the main count. Returns 0 when no side has a readable group. The
            // capacity of 10 is only an initial size.
            List<SideGroupData> groups = new List<SideGroupData>(10);

            ComboMealsHelper.GetMainAndSubGroups(OP, comboDef, groups);
            if (groups.Count > 0)
            {
                return groups[0].CountNeeded;
            }

            return 0;
        }

        /// <summary>Get the set of main and sub-groups according to a combo definition.</summary>
        /// <param name="OP">The operation processor.</param>
        /// <param name="comboDef">The combo definition.</param>
        /// <param name="groups">A list to receive the main/sub groups..</param>
        internal static void GetMainAndSubGroups(OpsProcessor OP, DbCombo comboDef, List<SideGroupData> groups)
        {
            // Clears the caller's list first, so a list can be reused across calls.
            groups.Clear();

            DataStoreClient DS = OP.DataStore;

            // Sides are processed in SideNumber order, and a side whose group can't be read is
            // skipped.
            foreach (DbComboSide side in DS.ReadComboSidesByComboId((int)OP.CurrentWsRvcId, comboDef.ComboID).OrderBy(x => x.SideNumber))
            {
                DbComboGroup group = DS.ReadComboGroupByNum((int)OP.CurrentWsRvcId, side.ComboGroupObjNum);
                if (group != null)
                {
                    // A SideCount below 1 counts as 1.
                    int countNeeded = Math.Max(1, (int)side.SideCount);

                    // A side whose group equals the previous entry's group adds its count to that
                    // entry rather than starting a new one, keeping the first side's number and
                    // id. For example, sides 1 and 2 in group G with counts 1 and 2 give one entry
                    // needing 3. A later, non-adjacent side in G gets its own entry.
                    if (groups.Count > 0)
                    {
                        SideGroupData lastGroup = groups[groups.Count - 1];
                        if (lastGroup.ComboGroup.ComboGroupID == group.ComboGroupID)
                        {
                            lastGroup.CountNeeded += countNeeded;
                            continue;
                        }
                    }
                    SideGroupData data = new SideGroupData(side.SideNumber, (int)side.ComboSideID, group, countNeeded);
                    groups.Add(data);
                }
            }
        }
        #endregion       

        #region Miscellaneous

        
        /// <summary>
        /// With no active order type the DefaultIfNoOrderType flag decides. Otherwise the flag for
        /// order type index 1 to 8 decides, and any other index returns false.
        /// </summary>
        internal static bool IsComboMealDefault(DbComboGroupMenuItem mi, CheckSession CS, COMBO_MEAL_SIZE mealSize)
        {
            if (!CS.GuestCheck.TF_ORDR_TYPE_ACTIVE)
            {
                return mi.DefaultIfNoOrderType;
            }

            switch (CS.GuestCheck.OrderType.OrdTypeIndex)
            {
                case 1: return mi.DefaultForOrderType1;
                case 2: return mi.DefaultForOrderType2;
                case 3: return mi.DefaultForOrderType3;
                case 4: return mi.DefaultForOrderType4;
                case 5: return mi.DefaultForOrderType5;
                case 6: return mi.DefaultForOrderType6;
                case 7: return mi.DefaultForOrderType7;
                case 8: return mi.DefaultForOrderType8;
                default: break;
            }
            return false;
        }

        /// <summary>Create a check detail item for the specified menu item, and add it to the check.</summary>
        /// <param name="CS">The check state.</param>
        /// <param name="autoData">Information on the menu item(s) being ordered.</param>
        /// <param name="comboParentMiDetail">if this is a combo side, the combo parent; else null</param>
        /// <param name="forceNewDetailLink">Don't consolidation repeated instances of an item</param>
        /// <returns>CommandResult.Success on success, or the error result on failure.</returns>
        internal static CommandResult OrderMenuItemAndCondiments(CheckSession CS, AutoComboData autoData, DbMenuItemDetail comboParentMiDetail, bool forceNewDetailLink)
        {
            try
            {
                // Builds the side line from autoData.MiDtl, attaches it under the combo parent,
                // and copies its condiments. copyInfo is shared by every copy made here.
                CopyItemParameters copyInfo = new CopyItemParameters();

                // The per-combo quantity is multiplied by the repeat count. For example, Quantity
                // 2 with RepeatedSideCount 3 gives 6.
                int quantity = autoData.ComboMenuItem.Quantity;
                if (autoData.RepeatedSideCount > 1)
                {
                    quantity *= autoData.RepeatedSideCount;
                }

                // The source's detail link is kept only when the caller doesn't force a new one
                // and the source either sells one unit (1 or -1) or its sales count equals
                // RepeatedSideCount. The same flag then governs how the side and every condiment
                // are added and copied.
                if (!forceNewDetailLink)
                {
                    if (Math.Abs(autoData.MiDtl.SalesCount) == 1 ||
                        autoData.RepeatedSideCount == autoData.MiDtl.SalesCount)
                    {
                        copyInfo.KeepDetailLink = true;
                    }
                }

                DbMenuItemDetail side = new DbMenuItemDetail();
                side.CopyFrom(autoData.MiDtl, copyInfo);
                SetComboMealInfo(autoData, side, comboParentMiDetail);

                OptionallyOverridePrintClass(autoData.ComboMenuItem, side);

                // comboParentMiDetail is dereferenced here, so it must be non-null. A voided
                // parent with a negative numerator makes the side negative too. For example,
                // parent -1 and quantity 2 give a side count of -2.
                if (comboParentMiDetail.Numerator < 0)
                {
                    quantity = -quantity;     // void count
                }

                side.SetCount(quantity);
                // The copied total is replaced by the price computed in autoData, and the prep
                // cost comes from the same source.
                side.Total = autoData.Price;
                side.ComboMealSidePrepCost = autoData.ComboMealSidePrepCost;

                // add item to the guest check
                CS.GuestCheck.Detail.AddNewComboSide(comboParentMiDetail, side, CS.GuestCheck, copyInfo.KeepDetailLink);

                // References, extensibility entries and fees are copied only after the side is on
                // the check, using the same copyInfo.
                CS.GuestCheck.Detail.CopyReferenceAndExtensibilityEntries(autoData.MiDtl, side, CS.GuestCheck, copyInfo);
                CS.GuestCheck.Detail.CopyFees(autoData.MiDtl, side, CS.GuestCheck, copyInfo);

                if (autoData.MiDtl.PrevRnd)
                {
                    // this is the result of a reorder operation -- set it to treat as a previous round, and make it
                    // unvoidable (LiVoidNotAllowed).
                    side.TreatAsPreviousRound = true;
                    side.LiVoidNotAllowed = true;
                }

                // Set current item

                CS.CurrentChildItem = side.DetailLink;

                // Copies go two levels deep: each source condiment goes under the new side, and
                // that condiment's own condiments go under its copy. Deeper levels aren't copied.
                foreach (DbMenuItemDetail cond in autoData.MiDtl.Condiments)
                {
                    DbMenuItemDetail c = AddCopyOfCondiment(CS, copyInfo, autoData, comboParentMiDetail, side, cond);
                    foreach (DbMenuItemDetail mod in cond.Condiments)
                    {
                        if (c != null)
                        {
                            AddCopyOfCondiment(CS, copyInfo, autoData, comboParentMiDetail, c, mod);

                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and reported as GENERAL_ERROR. No lines are removed
                // here; OrderComboParentPlusMainItem unwinds the combo order on a failed result.
                Logger.Log("Combo Meals Exception ordering menu item plus condiments", e);
                return new CommandResult(OpsText.EErrorIds.GENERAL_ERROR);
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Copies one condiment under parent and returns the copy so its own condiments can be
        /// attached to it. When the parent's condiments assume the parent count, the copy takes the
        /// parent's SalesCount. SetCondimentComboMealInfo sets LiVoidNotAllowed to false for a
        /// previous-round source, and the block after it sets it back to true, so copies made here
        /// end up non-voidable.
        /// </summary>
        private static DbMenuItemDetail AddCopyOfCondiment(CheckSession CS, CopyItemParameters copyInfo, AutoComboData autoData, DbMenuItemDetail comboParentMiDetail, DbMenuItemDetail parent, DbMenuItemDetail source)
        {
            DbMenuItemDetail cond = new DbMenuItemDetail();

            cond.CopyFrom(source, copyInfo);

            if (parent.CondimentEntryAssumesParentCount)
            {
                cond.SetCount(parent.SalesCount);
            }

            SetCondimentComboMealInfo(autoData, comboParentMiDetail, cond);

            if (autoData.MiDtl.PrevRnd)
            {
                cond.TreatAsPreviousRound = true;
                cond.LiVoidNotAllowed = true;
            }


            // add condiment to the guest check, 
            CS.GuestCheck.Detail.AddNewCondiment(parent, cond, CS.GuestCheck, copyInfo.KeepDetailLink);

            CS.GuestCheck.Detail.CopyReferenceAndExtensibilityEntries(source, cond, CS.GuestCheck, copyInfo);
            CS.GuestCheck.Detail.CopyFees(source, cond, CS.GuestCheck, copyInfo);
            return cond;
        }

        /// <summary>
        /// A condiment only gets the combo number, side number, side id and size, plus a zero Total
        /// when the parent's condiments are free. Group numbers are set only for non-condiment
        /// lines.
        /// </summary>
        internal static void SetCondimentComboMealInfo(AutoComboData autoData, DbMenuItemDetail comboParentMiDetail, DbMenuItemDetail cond)
        {
            // flag the condiment as being part of a combo meal, so it'll only be
            // shown on the print if we're in DEFERRED GROUP print mode.
            SetComboMealInfo(autoData, cond, comboParentMiDetail);

            if (autoData.MiDtl.PrevRnd)
            {
                cond.TreatAsPreviousRound = true;
                cond.LiVoidNotAllowed = false;
            }
        }

        /// <summary>
        /// Unsized lookups match on the item's own master object number. For a size, a non-zero
        /// menu level means the item itself is matched. Otherwise a valid detail id means the
        /// linked group menu item is read and must match. For example, Size2 with level 0 and a
        /// detail id linking to a record with object number 105 returns that record when
        /// miObjectNumber is 105.
        /// </summary>
        internal static DbComboGroupMenuItem GetComboMenuItemDef(DataStoreClient DS, RevCtrID rvcId, DbComboGroupMenuItem item, int miObjectNumber, COMBO_MEAL_SIZE mealSize)
        {
            if (mealSize == COMBO_MEAL_SIZE.NotSized)
            {
                // We don't care about sizes - just match the menu item object number
                return item.MenuItemMasterObjNum == miObjectNumber ? item : null;
            }

            // Set mealSize, mealSizeDetailID as necessary
            int menuLevel = 0;
            ComboGroupDetailID detailId = new ComboGroupDetailID();

            switch (mealSize)
            {
                case COMBO_MEAL_SIZE.Size1:
                    menuLevel = item.Size1MenuLvlIndex;
                    detailId = item.Size1ComboGroupDetailID;
                    break;

                case COMBO_MEAL_SIZE.Size2:
                    menuLevel = item.Size2MenuLvlIndex;
                    detailId = item.Size2ComboGroupDetailID;
                    break;

                case COMBO_MEAL_SIZE.Size3:
                    menuLevel = item.Size3MenuLvlIndex;
                    detailId = item.Size3ComboGroupDetailID;
                    break;

                case COMBO_MEAL_SIZE.Size4:
                    menuLevel = item.Size4MenuLvlIndex;
                    detailId = item.Size4ComboGroupDetailID;
                    break;
            }

            if (menuLevel != 0)
            {
                // All sizes for this item come from the same menu level and uses one menu item
                return item.MenuItemMasterObjNum == miObjectNumber ? item : null;
            }
            else if (detailId.Valid)
            {
                // This item has links to other combo-group-menu-items that will define the menu level to use
                var GMI = DS.ReadComboGroupMenuItemByID((int)rvcId, detailId);
                return (GMI != null && GMI.MenuItemMasterObjNum == miObjectNumber) ? GMI : null;
            }
            return null;
        }

        /// <summary>
        /// Price records for the detail id are checked first. The first record whose level is 0,
        /// meaning any level, or equals level wins, so store order decides when both kinds exist.
        /// If none match, the side's price records are used.
        /// </summary>
        internal static decimal GetSidePriceAndPrepCost(OpsProcessor OP, ComboGroupDetailID detailId, int level, int sideId,
            out decimal prepCost)
        {
            foreach (var price in OP.DataStore.ReadComboGroupMenuItemPriceByDetailID((int)OP.CurrentWsRvcId, detailId))
            {
                if (price.MenuLvlIndex == 0 || price.MenuLvlIndex == level)
                {
                    prepCost = price.PrepCost;
                    return price.Price;
                }
            }

            return GetSidePriceAndPrepCost(OP, level, sideId, out prepCost);
        }

        /// <summary>
        /// A sideId of 0 skips the read. The same first-match rule applies, and no match gives a
        /// price and prep cost of 0.
        /// </summary>
        internal static decimal GetSidePriceAndPrepCost(OpsProcessor OP, int level, int sideId, out decimal prepCost)
        {
            if (sideId != 0)
            {
                foreach (var price in OP.DataStore.ReadComboSidePriceBySideID((int)OP.CurrentWsRvcId, new ComboSideID(sideId)))
                {
                    if (price.MenuLvlIndex == 0 || price.MenuLvlIndex == level)
                    {
                        prepCost = price.PrepCost;
                        return price.Price;
                    }
                }
            }

            prepCost = 0m;
            return 0m;
        }

        /// <summary>Transfer combo-meal data into the specified check detail item.</summary>
        internal static void SetComboMealInfo(AutoComboData data, DbMenuItemDetail mi, DbMenuItemDetail comboMi)
        {
            mi.ComboMealNumber = comboMi.ComboMealNumber;
            mi.ComboMealSideNumber = data.SideNumber;
            mi.ComboMealSideId = data.SideId;
            mi.ComboMealSize = comboMi.ComboMealSize;

            if (mi.Cndmnt)
            {
                if (comboMi.CondimentsFree)
                {
                    mi.Total = 0.00M;
                }
            }
            else
            {
                mi.ComboMealGroupNumber = data.ComboGroup.ObjectNumber;
                mi.ComboMealAltGroupNumber = data.ComboGroup.ObjectNumber;
                mi.ComboSideDiscountable = data.ComboGroup.Discountable;
            }
        }
        #endregion

        #region Move Combo To Current Round 
        /// <summary>
        /// Moves without setting the system-void flag or previous-round treatment.
        /// </summary>
        internal static DbMenuItemDetail MoveComboMealToCurrentRound(CheckSession CS, DbMenuItemDetail miDtl)
        {
            return ComboMealsHelper.MoveComboMealToCurrentRound(CS, miDtl, false, false);
        }

        /// <summary>If the specified item belongs to a combo meal, checks all combo sides (and their condiments) whether
        /// they are part of the previous round.  If any belongs to the previous round, then all are copied to the 
        /// current round.</summary>
        internal static DbMenuItemDetail MoveComboMealToCurrentRound(CheckSession CS, DbMenuItemDetail miDtl, bool setSystemVoidFlag, bool treatAsPreviousRound)
        {
            // Returns null when miDtl isn't part of a combo meal.
            DbMenuItemDetail comboParent = miDtl.GetComboMealParent();
            if (comboParent == null) return null;

            CopyItemParameters copyInfo = new CopyItemParameters();
            copyInfo.SetForVoid();          // MoveToCurrentRoundIfPreviousRoundItem() calls AddToDetailAndUpdateTransactionTallies(), which
                                            // zero's the corresponding fields in miDetail while incrementing in the detail-item.  This needs
                                            // to be pushed back into the detail-item, and it's easier to just copy stuff across anyway.
            DbMenuItemDetail newComboParent = CS.GuestCheck.Detail.MoveToCurrentRound(comboParent, CS.GuestCheck, copyInfo, setSystemVoidFlag, treatAsPreviousRound, 0) as DbMenuItemDetail;
            // A failed move returns null.
            if (newComboParent == null) return null;
            if (miDtl.IsComboMealParent)
            {
                // we just wanted to move the combo parent
                return newComboParent;
            }

            // Find the corresponding combo-side
            foreach (DbMenuItemDetail comboSide in newComboParent.GetFlattenedListOfComboSidesAndCondiments())
            {
                // The moved copy is found by link: its CopiedFromLink equals the original's
                // CopiedToLink. The flattened list includes condiments, so a condiment miDtl
                // resolves as well.
                if (comboSide.CopiedFromLink == miDtl.CopiedToLink)
                {
                    return comboSide;
                }
            }

            // We will only get here if there is something wrong.... but we need a code path here
            return null;
        }

        #endregion

        internal static void OptionallyOverridePrintClass(DbComboGroupMenuItem comboMenuItem, DbMenuItemDetail mi)
        {
        }

        /// <summary>
        /// Steps the size from Size1 to Size2 to Size3 to Size4. Size4, NotSized and any other
        /// value become NotSized, so a loop starting at Size1 ends after four steps.
        /// </summary>
        public static void GetNextMealSize(ref COMBO_MEAL_SIZE mealSize)
        {
            switch (mealSize)
            {
                case COMBO_MEAL_SIZE.Size1:
                    mealSize = COMBO_MEAL_SIZE.Size2;
                    break;
                case COMBO_MEAL_SIZE.Size2:
                    mealSize = COMBO_MEAL_SIZE.Size3;
                    break;
                case COMBO_MEAL_SIZE.Size3:
                    mealSize = COMBO_MEAL_SIZE.Size4;
                    break;
                default:
                    mealSize = COMBO_MEAL_SIZE.NotSized;
                    break;
            }
        }

        /// <summary>
        /// Removes each top-level line at or after originalDetailCount. For example, with 5 lines
        /// before ordering and 8 after, index 5 is removed three times. If a removal takes nothing
        /// off, i advances, so that line is passed over instead of being retried forever.
        /// </summary>
        internal static void RestoreCheckDetail(CheckSession CS, int originalDetailCount)
        {
            // Remove items that were auto-ordered inside combo.
            for (int i = originalDetailCount; i < CS.GuestCheck.Detail.Count; i++)
            {
                // Removal shifts later lines into index i, so i is stepped back to revisit that
                // index whenever lines were removed.
                int countBefore = CS.GuestCheck.Detail.Count;
                CS.GuestCheck.Detail.RemoveParentItem(CS.GuestCheck.Detail.Items[i], true);
                if (CS.GuestCheck.Detail.Count < countBefore)
                {
                    i--;
                }
            }
        }


        #region Is Complete

        /// <summary>
        /// Tries the main group first. When that fails and an alternate side was requested, each
        /// substitute group is tried in order, and the first match is stored as the state's
        /// AlternateComboGroup. The error names the main group even when substitutes were searched.
        /// A match must still pass the class checks.
        /// </summary>
        internal static CommandResult MenuItemSatisfiesGroupRequirements(OpsProcessor OP,
            MenuItemInstanceData miData, DbComboGroup comboGroup, COMBO_MEAL_SIZE mealSize,
            out DbComboGroupMenuItem groupMenuItem)
        {
            groupMenuItem = null;
            OP.CheckSession.ComboMeal.State.AlternateComboGroup = null;
            OP.CheckSession.ComboMeal.State.AlternateComboGroup = null;

            groupMenuItem = MenuItemInGroup(OP, miData, comboGroup, mealSize);

            if (groupMenuItem == null &&
                OP.CheckSession.ComboMeal.State.AlternateSideRequested)
            {
                foreach (DbSubstitutionGroup alt in comboGroup.SubstituteGroups)
                {
                    DbComboGroup altGroup = OP.DataStore.ReadComboGroupByID(
                        (int)OP.CurrentWsRvcId, alt.AlternateComboGroup);
                    if (altGroup != null)
                    {
                        groupMenuItem = MenuItemInGroup(OP, miData, altGroup, mealSize);
                        if (groupMenuItem != null)
                        {
                            OP.CheckSession.ComboMeal.State.AlternateComboGroup = altGroup;
                            break;
                        }
                    }
                }
            }              

            if (groupMenuItem == null)
            {
                return new CommandResult(OpsText.EErrorIds.COMBO_MENUITEM_NOT_IN_GROUP,
                    miData.MiDefinition.Name1, comboGroup.Name);
            }

            return MenuItemOkForComboMeal(miData.MiDefinition, miData.MiClass);
        }

        /// <summary>
        /// An unsized lookup matches by master object number. A sized lookup resolves each group
        /// item through GetComboMenuItemDef, so the record returned may be a linked record rather
        /// than the group's own item.
        /// </summary>
        private static DbComboGroupMenuItem MenuItemInGroup(OpsProcessor OP, MenuItemInstanceData miData,
            DbComboGroup comboGroup, COMBO_MEAL_SIZE mealSize)
        {
            if (mealSize == COMBO_MEAL_SIZE.NotSized)
            {
                return ComboMealsHelper.ReadComboMenuItem(OP, comboGroup, miData.MiMaster.ObjectNumber);
            }

            foreach (DbComboGroupMenuItem gmi in OP.DataStore.ReadComboGroupMenuItemsByGroup((int)OP.CurrentWsRvcId, comboGroup.ComboGroupID))
            {
                var groupmi = ComboMealsHelper.GetComboMenuItemDef(OP.DataStore, OP.CurrentWsRvcId, gmi, miData.MiMaster.ObjectNumber, mealSize);
                if (groupmi != null) return groupmi;
            }

            return null;
        }

        /// <summary>
        /// Checks run in the order weighed, condiment, then transaction detail disabled, and the
        /// first failure's error is returned.
        /// </summary>
        internal static CommandResult MenuItemOkForComboMeal(DbMenuItemDefinition miDefinition, DbMenuItemClass miClass)
        {
            if (miClass.WeighedItem)
            {
                return new CommandResult(OpsText.EErrorIds.COMBO_IS_WEIGHED_ITEM);
            }

            if (miClass.Cndmnt)
            {
                return new CommandResult(OpsText.EErrorIds.COMBO_IS_CONDIMENT_CLASS);
            }

            if (miClass.DisableTransDtl)
            {
                return new CommandResult(OpsText.EErrorIds.COMBO_CLASS_PROHIBITS_SALE);
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// A null line needs nothing. Otherwise a condiment is needed when the completeness check
        /// fails.
        /// </summary>
        internal static bool CondimentRequired(OpsProcessor OP, DbMenuItemDetail miDtl)
        {
            if (miDtl == null)
            {
                return false;
            }

            return
                !MICompleteness.IsItemComplete(OP, miDtl, true).IsSuccess;
        }

        /// <summary>
        /// Uses only the line's main group number, not the alternate one, and the line's meal size.
        /// A missing group gives an empty list.
        /// </summary>
        internal static List<DbComboGroupMenuItem> GetGroupMenuItemList(OpsProcessor OP, DbMenuItemDetail miDtl)
        {
            DataStoreClient DS = OP.DataStore;
            List<DbComboGroupMenuItem> groupMenuItemList = new List<DbComboGroupMenuItem>();

            DbComboGroup comboGroup = DS.ReadComboGroupByNum((int)OP.CurrentWsRvcId, miDtl.ComboMealGroupNumber);
            if (comboGroup == null) return groupMenuItemList;
            return GetGroupMenuItemList(OP, comboGroup, (COMBO_MEAL_SIZE)miDtl.ComboMealSize);
        }

        /// <summary>Get a list of all group-menu-items associated with the specified group.</summary>
        internal static List<DbComboGroupMenuItem> GetGroupMenuItemList(OpsProcessor OP, DbComboGroup comboGroup, COMBO_MEAL_SIZE mealSize)
        {

            DataStoreClient DS = OP.DataStore;
            List<DbComboGroupMenuItem> groupMenuItemList = new List<DbComboGroupMenuItem>();

            // Unsized lookups return the data store list directly. Sized lookups resolve each item
            // for the size and skip entries already in the list, since several items can link to
            // the same record.
            if (mealSize == COMBO_MEAL_SIZE.NotSized)
            {
                return DS.ReadComboGroupMenuItemsByGroup((int)OP.CurrentWsRvcId, comboGroup.ComboGroupID);
            }

            foreach (DbComboGroupMenuItem gmi in DS.ReadComboGroupMenuItemsByGroup((int)OP.CurrentWsRvcId, comboGroup.ComboGroupID))
            {
                DbComboGroupMenuItem gmiDef = ComboMealsHelper.GetComboMenuItemDef(DS, OP.CurrentWsRvcId, gmi, gmi.MenuItemMasterObjNum, mealSize);
                if (gmiDef != null && !groupMenuItemList.Contains(gmiDef))
                {
                    groupMenuItemList.Add(gmiDef);
                }
            }
            return groupMenuItemList;
        }

        #endregion

        #region MIAuto
        /// <summary>
        /// Determine if any group-menu item has an automatic placeholder set.  If so, and it is not currently selected,
        /// then return the menu item instance data for that placeholder item.
        /// </summary>
        internal static bool GetPlaceholderData(OpsProcessor OP, DbMenuItemDetail miDtl, out MenuItemInstanceData miData)
        {
            // Rejects null lines, lines already marked as placeholders, and lines outside a combo.
            // On a false return, miData may hold the last candidate examined rather than null.
            miData = null;
            if (miDtl == null || miDtl.Placeholder || !miDtl.IsComboMealMainOrSide)
            {
                return false;
            }

            // Read all comboGrpMenuItems that are tallied with this miDtl.  In almost every case, there will be only
            // one.  For those that have a quantity > 1, skip them.
            foreach (DbComboGroupMenuItem groupMenuItem in ComboMealsHelper.GetGroupMenuItemList(OP, miDtl))
            {
                // An item with a per-combo quantity above 1 isn't replaced by a single
                // placeholder.
                if (groupMenuItem.Quantity > 1) continue;

                if (ComboMealsHelper.FindPlaceholderMenuItem(OP, groupMenuItem.MenuItemMasterObjNum, miDtl, out miData) &&
                    !miData.MiClass.RefReqd &&
                    !miData.MiClass.WeighedItem &&
                    !miData.MiDefinition.CheckAvailability &&
                    miData.MiDefinition.DefaultCondiments.Count <= 0 &&
                    !miData.MiDefinition.OutOfMenuItem &&
                    !miData.MiClass.AnyRequiredCondiments())
                {
                    // The first candidate that passes every check wins and is filled from the
                    // existing line's counts and levels.
                    ComboMealsHelper.AssembleMenuItemData(OP, miData, miDtl);
                    return true;
                }
            }
            return false;
        }

        /// <summary>Replace the selected menu item with an "equivalent" item which is defined as a Place-Holder.</summary>
        /// <param name="OP">The operation processor.</param>
        /// <param name="miDtl">The menu item being replaced.</param>
        /// <param name="miData">The new menu item.</param>
        /// <returns>CommandResult.Success if the item is replaced, else an error result.</returns>
        internal static CommandResult ReplaceWithPlaceholder(OpsProcessor OP, DbMenuItemDetail miDtl, MenuItemInstanceData miData)
        {
            CheckSession CS = OP.CheckSession;
            DataStoreClient DS = OP.DataStore;

            // A previous-round line is moved first, and the moved line can have a new detail link.
            DbMenuItemDetail origMiDtl = CS.MoveToCurrentRoundIfNecessary(miDtl, OP);
            if (origMiDtl == null)  // should not be possible!
            {
                return new CommandResult(OpsText.EErrorIds.MI_ALREADY_VOIDED);
            }

            // A changed link forces a full sort and total recalculation; otherwise only this
            // item's top-level line is re-sorted and redrawn.
            bool detailLinkChanged = (miDtl.DetailLink != origMiDtl.DetailLink);

            origMiDtl.UpdateFromMiData(miData, CS.UwsDef.GetPrintOptionBits(miData.GetPrintClass(DS, (int)OP.CurrentWsRvcId)));

            // Counts come from the original line and are divided by the side quantity when the
            // numerator spans several per-combo units. For example, numerator 6 with side quantity
            // 3 gives 2, while numerator 2 with side quantity 3 stays 2. This is integer division.
            int numerator = miDtl.Numerator;
            int salesCount = miDtl.SalesCount;

            if (Math.Abs(miDtl.Numerator) > 1)
            {
                int sideQty = ComboMealsHelper.GetSideMenuItemQuantity(OP, miDtl);
                if (sideQty > 1 && Math.Abs(miDtl.Numerator) >= sideQty)
                {
                    numerator /= sideQty;
                    salesCount /= sideQty;
                }
            }

            // The total is copied from the original line without being divided.
            origMiDtl.Total = miDtl.Total;
            origMiDtl.Numerator = numerator;
            origMiDtl.SalesCount = salesCount;
            origMiDtl.SalesCountTrueCount = miDtl.SalesCountTrueCount;

            origMiDtl.SetExpandedName(OP.CurrentLangId, CS.RvcDesc, CS.RvcConfig, DS, origMiDtl.Name2OnTs, origMiDtl.Name3OnTs);
            // Clears the replaced line's condiments.
            origMiDtl.Condiments.Clear();

            if (detailLinkChanged)
            {
                // Force a complete recalculate
                OP.CheckSession.SetFlagsToSortDetailAndCalcTotals();
            }
            else
            {
                OP.CheckSession.SortSingleMenuItemAndUpdateCheckDetailArea(origMiDtl.GetTopLevelParent() as DbMenuItemDetail);
            }

            return CommandResult.Cancelled; // special value which tells OrderMenuItem to bail without ordering
        }

        /// <summary>Find a menu item which is appropriate for use as a place-holder item; that is, if it has the same
        /// object number, if it has the same menu-level indexes, if the same sales itemizer is used in the item
        /// definition, and if it is a sub-part of the same major group and family group.</summary>
        internal static bool FindPlaceholderMenuItem(OpsProcessor OP, int objectNumber, DbMenuItemDetail origMiDtl, out MenuItemInstanceData miData)
        {
            // miData is non-null on every return, even false. A candidate needs a master record
            // and at least one definition, of which the first is used, plus a readable class that
            // is a placeholder and not a condiment. It also needs non-zero family and major
            // groups, a sales itemizer from 1 to 16, a valid price and tax setup.
            miData = new MenuItemInstanceData();

            DataStoreClient DS = OP.DataStore;
            DbMenuItemMaster miMaster = DS.ReadMenuItemMasterByNum(objectNumber);
            if (miMaster == null) return false;

            List<DbMenuItemDefinition> miDefList = DS.ReadMenuItemDefsByMaster((int)OP.CurrentWsRvcId, miMaster.MenuItemMasterID);
            if (miDefList.Count == 0) return false;

            // initialize miData from the various records we've just read
            miData.SetMenuItemMaster(miMaster, DS);
            miData.MiDefinition = miDefList[0];
            miData.MiClass = DS.ReadMenuItemClassByNum((int)OP.CurrentWsRvcId, miData.MiDefinition.MenuItemClassObjNum);
            if (miData.MiClass == null) return false;

            if (!miData.MiClass.Placeholder) return false;
            if (miData.MiClass.Cndmnt) return false;
            if ((int)miData.FamGrpID == 0 || (int)miData.MajGrpID == 0) return false;

            if (miData.MiClass.SlsItmzrIndex < 1 || miData.MiClass.SlsItmzrIndex > 16)
            {
                return false;
            }

            // Prices are read at the original line's sub level when the class maps price to the
            // sub level, otherwise at its main level.
            int menuLevel = (miData.MiClass.MapPriceToSublvl) ? origMiDtl.SubMenuLvlIndex : origMiDtl.MainMenuLvlIndex;
            MenuItemOrderer.ReadPrices(OP, miData, menuLevel);
            if (MenuItemOrderer.GetAndValidatePriceFromPriceRecord(miData).IsFailed) return false;

            if (MenuItemOrderer.SetTaxes(miData, DS).IsFailed) return false;
            return true;
        }

        /// <summary>Fill various miData fields from the contents of the check detail item.</summary>
        private static void AssembleMenuItemData(OpsProcessor OP, MenuItemInstanceData miData, DbMenuItemDetail origMiDtl)
        {
            // Total is Count times UnitTotal, so UnitTotal must already be set. For example,
            // numerator 2 and UnitTotal 3.50 give 7.00.
            CheckSession CS = OP.CheckSession;
            miData.Numerator = origMiDtl.Numerator;
            miData.Denominator = origMiDtl.Denominator;
            miData.Count = origMiDtl.Numerator;
            miData.Total = miData.Count * miData.UnitTotal;
            miData.SalesCountTrueCount = (miData.MiClass.CountDisplayType == CountDisplayType.CountSelling);
            miData.MainLevelIndex = origMiDtl.MainMenuLvlIndex;
            miData.SubLevelIndex = origMiDtl.SubMenuLvlIndex;
            MenuItemOrderer.SetDiscountAndServiceChargeData(miData, CS);
            MenuItemOrderer.SetCustomLevels(miData, CS);
        }
        #endregion

        /// <summary>
        /// Leaves level unchanged for a null item or a size outside 1 to 4. A size whose index is 0
        /// sets level to 0.
        /// </summary>
        internal static void SetMenuLevel(ref int level, COMBO_MEAL_SIZE mealSize, DbComboGroupMenuItem comboMenuItem)
        {
            if (comboMenuItem == null) return;

            switch (mealSize)
            {
                case COMBO_MEAL_SIZE.Size1:
                    level = comboMenuItem.Size1MenuLvlIndex;
                    break;
                case COMBO_MEAL_SIZE.Size2:
                    level = comboMenuItem.Size2MenuLvlIndex;
                    break;
                case COMBO_MEAL_SIZE.Size3:
                    level = comboMenuItem.Size3MenuLvlIndex;
                    break;
                case COMBO_MEAL_SIZE.Size4:
                    level = comboMenuItem.Size4MenuLvlIndex;
                    break;
            }
        }

        /// <summary>Determines the menu item size to use when ordering combo side items.</summary>
        internal static COMBO_MEAL_SIZE GetActiveMealSize(OpsProcessor OP)
        {
            // An active combo's state size comes first. Next is the current parent line, if it is
            // a combo parent. Otherwise the result is NotSized.
            CheckSession CS = OP.CheckSession;
            if (CS.ComboMeal.IsActive)
            {
                // SizeMenu(), CheckItemModification etc are following this path
                return CS.ComboMeal.State.MealSize;
            }

            DbMenuItemDetail miDtl = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentParentItem) as DbMenuItemDetail;
            if (miDtl != null && miDtl.IsComboMealParent)
            {
                return (COMBO_MEAL_SIZE)miDtl.ComboMealSize;
            }

            return COMBO_MEAL_SIZE.NotSized;
        }

        /// <summary>
        /// Returns the first combo definition for the master, or null when the list is null or
        /// empty.
        /// </summary>
        internal static DbCombo ReadComboDefByMi(int masterObjectNumber, OpsProcessor OP)
        {
            var combos = OP.DataStore.ReadComboDefsByMaster((int)OP.CurrentWsRvcId, masterObjectNumber);
            if (combos != null && combos.Count > 0)
            {
                return combos[0];
            }
            return null;
        }
    }
}
