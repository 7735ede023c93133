/*
 * Replaces an ordered combo side with another menu item. SelectedSideIsAComboMealSide resolves the
 * targeted side, and SetSubstitutionStateWhenSideSelected validates it and enters COMBO_SUBSTITUTE
 * through SetSubstitutionState. CheckNewMenuItem then checks the replacement's count and group.
 * AddMenuItemToCheck swaps the new detail into the parent's ComboSides, either whole or by
 * splitting the old side; ProcessNewMenuItem and SubstitutionComplete then tidy the check and
 * reset the combo state, and UndoChanges puts a removed side back. Every step shares the session's
 * ComboMeal.State.Substitution, whose MiDtl must be set before CheckNewMenuItem runs.
 */
using MiDtl = Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail;
using ComboGroup = Elmetor.PosCore.DataStore.DbRecords.DbComboGroup;
using ComboGroupMI = Elmetor.PosCore.DataStore.DbRecords.DbComboGroupMenuItem;

using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.State;
using Elmetor.Ops.Operations;
using Elmetor.Ops.Posting;

namespace Elmetor.Ops.ComboMeal
{
    internal class ComboSubstitute
    {
        internal static CommandResult CheckNewMenuItem( OpsProcessor OP, MenuItemInstanceData miData, CountSpecification kb)
        {
            // Any failed check unwinds the combo order and resets combo status, so a rejected
            // replacement ends substitution mode.
            CommandResult retVal = CheckNewMenuItemInternal(OP, miData, kb);
            if (retVal.IsFailed)
            {
                OP.CheckSession.ComboMeal.UnwindComboMealOrderAndResetStatus();
            }
            return retVal;
        }

        internal static CommandResult CheckNewMenuItemInternal( OpsProcessor OP, MenuItemInstanceData miData, CountSpecification kb)
        {
            var checkSession = OP.CheckSession;
            // A condiment is valid only after AddMenuItemToCheck has marked the substituted side
            // as removed, so it attaches to the replacement.
            if (miData.MiClass.Cndmnt)
            {
                if (!checkSession.ComboMeal.State.Substitution.bSubstitutedMenuItemHasBeenDeleted)
                {
                    return new CommandResult(OpsText.EErrorIds.INVALID_SUBSTITUTION);
                }
                return CommandResult.Success;
            }
            // The selection may have moved to another side since the substitution began, so the
            // state is re-pointed first; every later check reads it.
            CommandResult retVal = ChangeStateIfSelectedItemChanged(OP);

            if (retVal.IsFailed)
            {
                return retVal;
            }
            // Signs are ignored, so void counts compare by size. With 2 allowed, a count of 3 is
            // refused, and a count of 1 passes only if the substituted detail can be split.
            int maxCount = checkSession.ComboMeal.State.Substitution.SubstitutionMenuItemQuantity;
            if( System.Math.Abs( kb.Numerator) > System.Math.Abs( maxCount))
            {
                return new CommandResult(OpsText.EErrorIds.INVALID_SUBSTITUTION);
            }
            if (System.Math.Abs(kb.Numerator) != System.Math.Abs(maxCount) && !checkSession.ComboMeal.State.Substitution.MiDtl.CanBeSplit())
            {
                return new CommandResult(OpsText.EErrorIds.INVALID_SUBSTITUTION);
            }
            ComboMealsState state = checkSession.ComboMeal.State;
            // The meal size is taken from the combo parent, not from the side being replaced.
            retVal = ComboMealsHelper.MenuItemSatisfiesGroupRequirements(
                                      OP,
                                      miData,
                                      state.CurrentSide.ComboGroup,
                                      (COMBO_MEAL_SIZE)state.ParentComboMenuItemDetail.ComboMealSize,
                                      out miData.ComboMenuItem);
            if (retVal.IsFailed)
            {
                return retVal;
            }
            if (miData.MiClass.Placeholder && miData.ComboMenuItem.Quantity > 1)
            {
                return new CommandResult(OpsText.EErrorIds.MI_CANT_USE_PLACEHOLDER);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Updates the KDS state for the given detail and flushes the order. If the item still
        /// needs condiments, only its top-level entry is re-sorted; otherwise repeated sides are
        /// consolidated.
        /// </summary>
        internal static void ProcessNewMenuItem(OpsProcessor OP, DbMenuItemDetail mi)
        {
            var checkSession = OP.CheckSession;
            checkSession.KdsState.UpdateOnVoid(mi);
            checkSession.KdsState.FlushOrder();
            if (ComboMealsHelper.CondimentRequired(OP, mi))
            {
                OP.CheckSession.SortSingleMenuItemAndUpdateCheckDetailArea(
                    mi.GetTopLevelParent() as DbMenuItemDetail);
            }
            else
            {
                ComboMealsHelper.ConsolidateRepeatedSides(OP, mi);
            }
        }

        /// <summary>
        /// Puts the original side back after a substitution that had already removed it, either
        /// over the same side number, ahead of the first higher one or at the end, keeping
        /// ComboSides ordered by side number.
        /// </summary>
        internal static void UndoChanges(OpsProcessor OP)
        {
            var checkSession = OP.CheckSession;
            if (checkSession.ComboMeal.State.Substitution.bSubstitutedMenuItemHasBeenDeleted)
            {
                var miDtl = checkSession.ComboMeal.State.Substitution.MiDtl;
                if (miDtl != null)
                {
                    // The detail's Parent is the combo parent whose ComboSides list is repaired;
                    // with no such parent nothing changes.
                    MiDtl replaced = miDtl.Parent as MiDtl;
                    if (replaced != null)
                    {
                        // If no side number is equal or higher the side is added at the end.
                        bool placed = false;
                        // Example: with side numbers [0, 2, 3], a side numbered 2 overwrites index
                        // 1, and a side numbered 1 is inserted at index 1, shifting 2 and 3 up.
                        for (int i = 0; i < replaced.ComboSides.Count; i++)
                        {
                            MiDtl current = replaced.ComboSides[i];
                            if (current.ComboMealSideNumber == miDtl.ComboMealSideNumber)
                            {
                                replaced.ComboSides[i] = miDtl;
                                placed = true;
                                break;
                            }
                            else if (current.ComboMealSideNumber > miDtl.ComboMealSideNumber)
                            {
                                replaced.ComboSides.Insert(i, miDtl);
                                placed = true;
                                break;
                            }
                        }
                        if (!placed)
                        {
                            replaced.ComboSides.Add(miDtl);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the child a substitution applies to. When the parameters name a combo side and
        /// the selected child is not already that side, the first side of the combo parent with
        /// that number becomes the child and CurrentChildItem. An unmatched number leaves the child
        /// unchanged. The method returns true only for a child that is a combo main or side.
        /// </summary>
        internal static bool SelectedSideIsAComboMealSide(OpsProcessor OP, MenuItemNumberParameters miParam,
                                MiDtl selectedParent, ref MiDtl selectedChild)
        {
            var checkSession = OP.CheckSession;
            if (selectedParent == null)
            {
                return false;
            }
            if (miParam.CondimentGroupOrComboSide > 0)
            {
                if (selectedParent.IsComboMealParent || selectedParent.IsComboMealSide)
                {
                    // The parameter is one-based and ComboMealSideNumber is zero-based: a value of
                    // 2 targets side number 1.
                    int sideNum = miParam.CondimentGroupOrComboSide - 1;
                    if (selectedChild == null || selectedChild.ComboMealSideNumber != sideNum)
                    {
                        MiDtl parent = selectedParent.GetComboMealParent();
                        if (parent != null)
                        {
                            foreach (MiDtl side in parent.ComboSides)
                            {
                                if (side.ComboMealSideNumber == sideNum)
                                {
                                    selectedChild = side;
                                    checkSession.CurrentChildItem = side.DetailLink;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return (selectedChild != null && selectedChild.IsComboMealMainOrSide);
        }

        /// <summary>
        /// Checks run before any state change: the side must be substitutable, and the new item
        /// must fit the side's own combo group at the side's meal size; the matched group item is
        /// discarded. Substitution state is set before CheckNewMenuItem because that method
        /// dereferences Substitution.MiDtl. A failure there also resets combo status after the
        /// unwind.
        /// </summary>
        internal static CommandResult SetSubstitutionStateWhenSideSelected( OpsProcessor OP, MiDtl selectedDtl, 
                                        MenuItemInstanceData miData, CountSpecification kb)
        {
            CommandResult retVal = CanBeSubstituted( OP, selectedDtl);
            if (retVal.IsFailed)
            {
                return retVal;
            }
            ComboGroup comboGroup = OP.DataStore.ReadComboGroupByNum(
                                     OP.CurrentWsRvcId, selectedDtl.ComboMealGroupNumber);
            if (comboGroup == null)
            {
                return new CommandResult(OpsText.EErrorIds.INVALID_SUBSTITUTION);
            }
            ComboGroupMI validComboMenuItem;
            retVal = ComboMealsHelper.MenuItemSatisfiesGroupRequirements( OP, 
                        miData, comboGroup, (COMBO_MEAL_SIZE)selectedDtl.ComboMealSize, out validComboMenuItem);
            if (retVal.IsFailed)
            {
                return retVal;
            }
            retVal = SetSubstitutionState( OP, selectedDtl);

            if (retVal.IsFailed)
            {
                return retVal;
            }
            retVal = CheckNewMenuItem( OP, miData, kb);
            if (retVal.IsFailed)
            {
                OP.CheckSession.ComboMeal.ResetComboMealStatus();
            }
            return retVal;
        }


        /// <summary>
        /// Compares detail links, so only a move to a different detail triggers a fresh
        /// CanBeSubstituted check and SetSubstitutionState for the newly selected detail.
        /// </summary>
        private static CommandResult ChangeStateIfSelectedItemChanged(OpsProcessor OP)
        {
            var checkSession = OP.CheckSession;
            if (checkSession.CurrentChildItem != checkSession.ComboMeal.State.Substitution.MiDtl.DetailLink)
            {
                MiDtl selectedDtl = checkSession.GuestCheck.Detail.GetItemFromDetailLink(
                                    checkSession.CurrentChildItem) as MiDtl;
                CommandResult retVal = CanBeSubstituted(OP, selectedDtl);
                if (retVal.IsFailed)
                {
                    return retVal;
                }
                retVal = SetSubstitutionState(OP, selectedDtl);
                if (retVal.IsFailed)
                {
                    return retVal;
                }
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Requires an unshared detail with a combo parent whose count covers at least one side
        /// quantity. SubstitutionMenuItemQuantity is |Numerator| / side quantity using integer
        /// division: a numerator of 6 with side quantity 2 allows 3 items, and a numerator of 5
        /// allows 2. bSubstitutedMenuItemHasBeenDeleted starts false, so condiments are refused
        /// until the side is replaced.
        /// </summary>
        internal static CommandResult SetSubstitutionState(OpsProcessor OP, MiDtl miDtl)
        {
            if (miDtl.Shared)
            {
                return new CommandResult(OpsText.EErrorIds.INVALID_SUBSTITUTION);
            }
            MiDtl parent = miDtl.GetComboMealParent();
            if (parent == null)
            {
                return new CommandResult(OpsText.EErrorIds.INVALID_SUBSTITUTION);
            }
            ComboGroup comboGroup = OP.DataStore.ReadComboGroupByNum(OP.CurrentWsRvcId, miDtl.ComboMealGroupNumber);

            int sideQty = ComboMealsHelper.GetSideMenuItemQuantity(OP, miDtl);
            if( sideQty <= 0) 
            {
                return new CommandResult(OpsText.EErrorIds.INVALID_SUBSTITUTION); 
            }
            if (System.Math.Abs(miDtl.Numerator) < sideQty)
            {
                return new CommandResult(OpsText.EErrorIds.INVALID_SUBSTITUTION);
            }
            ComboMealsState state = OP.CheckSession.ComboMeal.State;
            state.State = COMBO_STATE.COMBO_SUBSTITUTE;
            state.MealSize = (COMBO_MEAL_SIZE)parent.ComboMealSize;
            state.Substitution.MiDtl = miDtl;
            state.Substitution.SubstitutionSideQuantity = sideQty;
            state.Substitution.SubstitutionMenuItemQuantity = System.Math.Abs(miDtl.Numerator) / sideQty;
            state.SetCurrentState(parent, miDtl, comboGroup);
            state.Substitution.bSubstitutedMenuItemHasBeenDeleted = false;
            return CommandResult.Success;
        }

        internal static CommandResult AddMenuItemToCheck(OpsProcessor OP, 
                                 MiDtl comboParentDetail, MiDtl miDetail,
                                 MenuItemInstanceData miData, MenuItemOrderer orderer)
        {
            var checkSession = OP.CheckSession;
            ComboMealsState state = checkSession.ComboMeal.State;
            // Records the alternate combo group on the new detail only when one was requested and
            // is present.
            if (state.AlternateSideRequested && state.AlternateComboGroup != null)
            {
                miDetail.ComboMealAltGroupNumber = OP.CheckSession.ComboMeal.State.AlternateComboGroup.ObjectNumber;
            }
            for (int i = 0; i < comboParentDetail.ComboSides.Count; i++)
            {
                var currentSide = comboParentDetail.ComboSides[i];
                // The side is matched on both side number and detail link, so a different detail
                // with the same side number is skipped.
                if ((currentSide.ComboMealSideNumber == state.Substitution.MiDtl.ComboMealSideNumber) &&
                    (currentSide.DetailLink == state.Substitution.MiDtl.DetailLink))
                {
                    // A side from a previous round is moved into the current round before its
                    // first change. The parent is then re-read from the moved side and must exist.
                    if (state.Substitution.MiDtl.PrevRnd && !state.Substitution.bSubstitutedMenuItemHasBeenDeleted)
                    {
                        int detailLink = currentSide.DetailLink;
                        currentSide = checkSession.MoveToCurrentRoundIfNecessary(currentSide, OP);
                        if (currentSide.DetailLink != detailLink)
                        {
                            checkSession.SetFlagsToSortDetailAndCalcTotals();
                        }
                        comboParentDetail = currentSide.GetComboMealParent();
                        if (comboParentDetail == null)
                        {
                            return new CommandResult(OpsText.EErrorIds.MISSING_COMBO_PARENT);
                        }
                    }
                    // totalSideQty is how much of the old side the new count covers: |new count| ×
                    // side quantity, divided by the new item's own side quantity when that is
                    // above one. Example: count 3, side quantity 2 and new item quantity 2 give 6
                    // / 2 = 3.
                    int totalSideQty = System.Math.Abs(miDetail.Numerator) * state.Substitution.SubstitutionSideQuantity;
                    int miDetailQty = ComboMealsHelper.GetSideMenuItemQuantity(OP, miDetail);
                    if (miDetailQty > 1)
                    {
                        totalSideQty = totalSideQty / miDetailQty;
                    }

                    short comboMealNumber = comboParentDetail.ComboSides[i].ComboMealNumber;
                    // If the new count covers the old side's whole count, the new detail takes its
                    // slot and inherits its combo meal number. Otherwise the old side is reduced
                    // and the new detail is inserted right after it.
                    if (System.Math.Abs(state.Substitution.MiDtl.Numerator) <= totalSideQty)
                    {
                        comboParentDetail.ComboSides[i] = miDetail;
                        Update.RestoreMiSpecialCountPlusChildren( OP, state.Substitution.MiDtl);
                        comboParentDetail.ComboSides[i].ComboMealNumber = comboMealNumber;
                    }
                    else
                    {
                        // The reduction takes the old count's sign, so a negative count shrinks
                        // toward zero. Example: an old numerator of 4 with totalSideQty 1 leaves
                        // 3, the new detail sits at i + 1 and special counts are restored for 1.
                        if (System.Math.Sign(totalSideQty) != System.Math.Sign(state.Substitution.MiDtl.Numerator))
                        {
                            totalSideQty = -totalSideQty;
                        }
                        SetCount(currentSide, currentSide.Numerator - totalSideQty);
                        comboMealNumber = comboParentDetail.ComboSides[i].ComboMealNumber;

                        comboParentDetail.ComboSides.Insert(i + 1, miDetail);
                        Update.RestoreMiSpecialCount( OP, state.Substitution.MiDtl, totalSideQty, true);
                        // From here Substitution.MiDtl refers to the inserted detail, not the
                        // reduced one.
                        state.Substitution.MiDtl = miDetail;
                        state.Substitution.MiDtl.ComboMealNumber = comboMealNumber;
                        comboParentDetail.ComboSides[i + 1].ComboMealNumber = comboMealNumber;
                    }
                    // Marking the substitution done lets condiments through. ReplaceComboSide's
                    // returned link becomes the current child, and the item's default condiments
                    // are then added.
                    state.Substitution.bSubstitutedMenuItemHasBeenDeleted = true;
                    checkSession.CurrentServingPeriod.ApplyTaxMask(miDetail);
                    checkSession.CurrentChildItem =
                        checkSession.GuestCheck.Detail.ReplaceComboSide(comboParentDetail, miDetail, checkSession.GuestCheck);
                    checkSession.CurrentParentItem = comboParentDetail.DetailLink;
                    DefaultCondimentData condimentData = 
                         OP.DataStore.ReadDefaultCondimentData( OP.CurrentWsRvcId, miData.MiDefinition);
                    orderer.AddDefaultCondiments( miData.MiDefinition, miDetail, condimentData);
                    return CommandResult.Success;
                }
            }
            // Reached only when no side of the parent matches both side number and detail link.
            OpsLogger.LogAlways("Combo Meals: Could not find the side being substituted");
            return new CommandResult(OpsText.EErrorIds.INVALID_SUBSTITUTION);
        }



        /// <summary>
        /// Re-sorts only this item when no full sort is pending. While condiments are still
        /// required, it returns with substitution state kept, so CheckNewMenuItemInternal still
        /// accepts them.
        /// </summary>
        internal static void SubstitutionComplete( OpsProcessor Op, MiDtl newMiDtl)
        {
            if (!Op.CheckSession.DoSortCheckDetail)
            {
                Op.CheckSession.SortSingleMenuItemAndUpdateCheckDetailArea(
                    newMiDtl.GetTopLevelParent() as DbMenuItemDetail);
            }
            if (ComboMealsHelper.CondimentRequired(Op, newMiDtl))
            {
                return;
            }
            OpsLogger.LogDetailFlow(() => { return "Combo Meals: Substitution complete."; });
            CheckSession checkSession = Op.CheckSession;
            ComboMealsState comboState = checkSession.ComboMeal.State;
            // A recorded placeholder remainder is ordered as a fresh item after status is reset
            // and selections are cleared. Example: a remainder of 2 orders that menu item number
            // with Count 2 and ReplacingMultiplePlaceholders set; a failure is shown, not
            // returned.
            if (comboState.Substitution.MenuItemNumber != 0 && 
                comboState.Substitution.RemainingPlaceholderQuantity > 0)
            {
                int newQuantity = comboState.Substitution.RemainingPlaceholderQuantity;
                int menuItemNumber = comboState.Substitution.MenuItemNumber;

                checkSession.ComboMeal.ResetComboMealStatus();
                var miParams = new MenuItemNumberParameters(menuItemNumber) { Count = newQuantity };
                miParams.ComboMeal.ReplacingMultiplePlaceholders = true;
                checkSession.ClearDetailSelections();
                CommandResult retVal = checkSession.ComboMeal.OrderMenuItem(miParams);
                if (retVal.IsFailed)
                {
                    Op.ShowError(retVal);
                }
            }
            checkSession.ComboMeal.ResetComboMealStatus();
            checkSession.ComboMeal.PopBackToPreviousPageIfSluVersion2();
        }

        /// <summary>
        /// Flattened sub-details whose count is exactly 1 keep it, and all others take the new
        /// count. Example: SetCount(side, 2) on a side of 4 with a sub-detail of 1 and another of 4
        /// gives 2, 1 and 2.
        /// </summary>
        internal static void SetCount(MiDtl miDtl, int count)
        {
            var sidesAndCondiments = miDtl.GetFlattenedListOfComboSidesAndCondiments();
            foreach (var secMiDtl in sidesAndCondiments)
            {
                if (secMiDtl.Numerator != 1)
                {
                    secMiDtl.SetCount(count);
                }
            }
            miDtl.SetCount(count);
        }

        /// <summary>
        /// Checks run in order: the detail must be a combo main or side, with no manual discount on
        /// it or its parent, not shared and not affecting a service charge. The final result comes
        /// from the previous-round void permission check, which can also fail.
        /// </summary>
        internal static CommandResult CanBeSubstituted( OpsProcessor OP, MiDtl miDtl)
        {
            if (miDtl == null || !miDtl.IsComboMealMainOrSide)
            {
                return new CommandResult(OpsText.EErrorIds.MISSING_COMBO_PARENT);
            }

            if (miDtl.HasManualDiscount || miDtl.GetComboMealParent().HasManualDiscount)
            {
                return new CommandResult(OpsText.EErrorIds.CANT_DISC_DISC_ITEM);
            }
            if (miDtl.Shared)
            {
                return new CommandResult(OpsText.EErrorIds.INVALID_SUBSTITUTION);
            }
            if (miDtl.AffectsServiceCharge(OP.CheckSession.GuestCheck))
            {
                return new CommandResult(OpsText.EErrorIds.ERR_CANT_SUB_COMBO);
            }
            CommandResult retVal = OP.CheckSession.OptionallyGetPreviousRoundVoidPermissionWhenExistingItemChanging(miDtl);

            return retVal;
        }
    }
}
