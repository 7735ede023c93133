/*
 * Runs combo meal ordering on a guest check as a state machine kept in State, which moves between
 * inactive, order pending, order, get next side and substitute. When an item is rung up,
 * CheckNewMenuItem decides whether it starts a meal, fills a placeholder, substitutes a side or is
 * checked against the side being ordered; InsertMenuInformationIntoDtl then stamps combo fields
 * onto the new detail record. MenuItemOrderComplete afterwards starts the meal or advances it
 * through ProcessComboMeal, whose loop walks the side groups and either orders a default itself or
 * raises the side-selection flag for the user. Finished or failed meals reset State. After an
 * ordinary item, on-the-fly combos are torn down and recognised again, and their old detail links
 * are reused when the same meal is rebuilt.
 */
using System;
using System.Collections.Generic;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.Input;
using Elmetor.Ops.Common;
using Elmetor.Common;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.Operations;
using Elmetor.Ops.Posting;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.ComboMeal
{
    /// <summary>
    /// Holds the combo state for the processor passed in, and reaches the check through
    /// OP.CheckSession, so it assumes one check session per processor.
    /// </summary>
    internal class ComboMeals
    {
        private OpsProcessor OP;
        /// <summary>
        /// Cached from OP.DataStore at construction and used for combo definitions, combo groups
        /// and default condiments, all read for the workstation's revenue center.
        /// </summary>
        private Elmetor.PosCore.DataStore.DataStoreClient DS;
        /// <summary>
        /// Index into State.SideGroups of the main item's group; StartOrderingNextMeal and
        /// OrderComboParentPlusMainItem both read SideGroups at this index.
        /// </summary>
        internal const int MAIN_SIDE = 0;
        internal ComboMealsState State = new ComboMealsState();
        /// <summary>
        /// Filled by RemoveOnTheFlyAndDefinedComboMeals just before recognition runs, then read by
        /// ForceSortIfOnTheFlyComboMealsChanged and OnTheFlyComboMealUnchanged to find meals that
        /// were rebuilt unchanged.
        /// </summary>
        List<DbMenuItemDetail> m_removedOntheFlyComboMeals = new List<DbMenuItemDetail>();

        internal ComboMeals(OpsProcessor op)
        {
            OP = op;
            DS = OP.DataStore;
        }

        /// <summary>
        /// True in every state except COMBO_INACTIVE, including the pending state that
        /// CheckNewItemWhenInactive sets before the parent item exists.
        /// </summary>
        internal bool IsActive
        {
            get
            {
                return (State.State != COMBO_STATE.COMBO_INACTIVE);
            }
        }

        /// <summary>
        /// Needs a combo parent already on the check and returns NO_PARENT_ITEM otherwise. In
        /// substitute state ComboSubstitute places the item relative to that parent; in any other
        /// state it is attached as a new side.
        /// </summary>
        internal CommandResult AddComboSideToCheck(
            DbMenuItemDetail miDetail,
            MenuItemInstanceData miData,
            MenuItemOrderer orderer)
        {
            CheckSession cs = OP.CheckSession;

            if (cs.ComboMeal.State.ParentComboMenuItemDetail == null)
            {
                return new CommandResult(EErrorIds.NO_PARENT_ITEM);
            }

            if (State.State == COMBO_STATE.COMBO_SUBSTITUTE)
            {
                return ComboSubstitute.AddMenuItemToCheck(OP, cs.ComboMeal.State.ParentComboMenuItemDetail, miDetail, miData, orderer);
            }
            
            return AddComboSideToCheckInternal(miDetail, miData, orderer);
        }


        /// <summary>
        /// Adds the side under the current combo parent and then orders its default condiments; the
        /// result is success whenever the steps return.
        /// </summary>
        CommandResult AddComboSideToCheckInternal(DbMenuItemDetail miDetail, MenuItemInstanceData miData, MenuItemOrderer orderer)
        {
            CheckSession cs = OP.CheckSession;

            DbMenuItemDetail parentItem = cs.ComboMeal.State.ParentComboMenuItemDetail;

            // The serving period's tax mask goes onto the side before it is attached to the
            // parent.
            cs.CurrentServingPeriod.ApplyTaxMask(miDetail);
            
            cs.GuestCheck.AddNewComboSide(parentItem, miDetail);

            CommandResult result = CommandResult.Success;

            // Default condiments depend on both the workstation's revenue center and the item's
            // definition, so they are read fresh for each side.
            DefaultCondimentData data = (DS.ReadDefaultCondimentData((int)OP.CurrentWsRvcId, miData.MiDefinition));

            orderer.AddDefaultCondiments(miData.MiDefinition, miDetail, data);
            
            if (result.IsFailed)
            {
                return result;
            }

            
            return CommandResult.Success;
        }


        /// <summary>
        /// Sets the combo fields of a new detail record before it goes on the check. Which fields
        /// are set depends on whether the item is a condiment, the meal parent (pending state) or a
        /// side (any other active state).
        /// </summary>
        internal void InsertMenuInformationIntoDtl(MenuItemNumberParameters parameters, DbMenuItemDetail mi, MenuItemInstanceData miData, DbMenuItemDetail parentMi) 
        {
            // A condiment ordered under a parent copies that parent's combo information whatever
            // the combo state is, so this test comes before the state checks.
            if(mi.Cndmnt && (parentMi != null))
            {
                mi.SetComboMealInformationFromParent(parentMi);
            }
            else if (State.State == COMBO_STATE.COMBO_INACTIVE)
            {
                mi.ResetComboMealInfo(false);
            }
            else if (State.State == COMBO_STATE.COMBO_ORDER_PENDING) 
            {
                mi.ResetComboMealInfo(false);
                mi.ComboMealNumber = OP.CheckSession.GuestCheck.Detail.NextMealNum();

                if(State.CurrentCombo != null)
                {
                    // Unsized combos record NotSized. A sized combo takes NewMealSize, which
                    // StartOrderingNextMeal carries over from the previous meal, or Size1 when
                    // none was carried, so the first meal of a sized combo starts at Size1.
                    State.MealSize = COMBO_MEAL_SIZE.NotSized;
                    if(State.CurrentCombo.SizedComboMeal)
                    {
                        State.MealSize = (State.NewMealSize == 0) ? COMBO_MEAL_SIZE.Size1: State.NewMealSize;
                    }
                    mi.ComboMealPriceRollup = State.CurrentCombo.AddSidePricesToMealPrice;
                    mi.ComboMealPricedSidesOnlyOnGuestCheck = State.CurrentCombo.PrintPricedSidesOnlyOnGuestCheck;
                    mi.CondimentsFree = State.CurrentCombo.CondimentsFree;
                    mi.ComboSideResizable = State.CurrentCombo.AllowIndividualSidesToBeResized;
                }
                    
                // Runs even when CurrentCombo is null, in which case the meal size left in State
                // is stored.
                mi.ComboMealSize = (short) State.MealSize;
            }
            else
            {
                // The alternate group is used only when one was requested and one exists;
                // otherwise the alternate group number repeats the side's own group number, so the
                // field is never left empty on a side.
                bool useAltGroup = State.AlternateSideRequested && State.AlternateComboGroup != null;
                
                // This is a combo meal side.
                mi.ComboMealNumber = State.ParentComboMenuItemDetail.ComboMealNumber;
                // Side number, side id and group come from CurrentSide, while the meal number and
                // size come from the parent, so every side of one meal shares the parent's number
                // and size.
                mi.ComboMealSideNumber = State.CurrentSide.SideNumber;
                mi.ComboMealSideId = State.CurrentSide.SideId;
                mi.ComboMealGroupNumber = State.CurrentSide.ComboGroup.ObjectNumber;
                mi.ComboMealAltGroupNumber = useAltGroup ? 
                    State.AlternateComboGroup.ObjectNumber : 
                    State.CurrentSide.ComboGroup.ObjectNumber;
                mi.ComboMealSize = State.ParentComboMenuItemDetail.ComboMealSize;

                // Marks sides this class ordered itself (defaults, review quantities, following
                // meals) as opposed to sides the user picked.
                mi.Autogenerated = parameters.ComboMeal.AutogeneratedItem;

                mi.ComboSideDiscountable = State.CurrentSide.ComboGroup.Discountable;
            }

            // TQS Bug 755859 - Must check if post\print overrides exist for print classes and condiments.
            if(State.State != COMBO_STATE.COMBO_INACTIVE)
            {
                ComboMealsHelper.OptionallyOverridePrintClass(miData.ComboMenuItem, mi);
            }

            // If we are substituting for an existing side, assume that we want
            // special printing of the new item.
            if(State.State == COMBO_STATE.COMBO_SUBSTITUTE && State.Substitution.MiDtl.PrevRnd)
            {
                // The replacement of a side from a previous round is treated as previous round and
                // can't be line-voided, matching the side it replaces.
                mi.LiVoidNotAllowed = true;
                mi.TreatAsPreviousRound = true;
            }
        }


        internal void MenuItemOrderComplete(CommandResult result, MenuItemNumberParameters miParam, DbMenuItemDetail miDtl)
        {
            if(result.IsSuccess)
            {
                SaveLastSideState(miDtl);
            }
            
            if (miParam.ComboMeal.AutogeneratedItem)
            {
                return;
            }
            else if (miParam.ComboMeal.BuildScreenSubstitute)
            {
                ResetComboMealStatus();
                return;
            }
            else if (miParam.ComboMeal.AllowedCondiment)
            {
                // This condiment wasn't a combo meal side, so we can just exit.
                return;
            }
            else if (result.IsFailed)
            {
                // Only a failed start clears the pending state set by CheckNewItemWhenInactive; a
                // failed side leaves the meal running so the user can pick again.
                if (miParam.ComboMeal.StartComboMeal)
                {
                    ResetComboMealStatus();
                }
                return;
            }
            else if (miParam.ComboMeal.StartComboMeal)
            {
                // The order-pending state and the combo were set when the item was checked, and
                // the parent detail now exists, so the meal can begin.
                StartNewMeal(miDtl, miParam.ComboMeal.Combo);
            }
            else
            {
                ProcessComboMeal(miDtl, (miParam.ComboMeal.InsertPosition > 0));
            }

            // On-the-fly recognition runs only after a meal start or a side; every early return
            // above skips it.
            DoAutoComboOnTheFly(miDtl);
        }

        /// <summary>
        /// Rebuilds on-the-fly combos after an item is added: removable combos are uncombined,
        /// recognition runs without prompts, and the check is sorted only if the set of meals
        /// changed. The user's selected parent and child are kept across the whole process.
        /// </summary>
        private void DoAutoComboOnTheFly(Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail miDtl)
        {
            if (miDtl.PrefixCondiment) // Fog Creek TQS bug 735588 - we don't want to combo MI that are being added as prefix to an existing MI
                return;

            // Needs the revenue center option on, the workstation not opting out and the item not
            // already part of a combo meal.
            if (OP.CheckSession.RvcParm.General.AutoComboOnTheFly && !OP.UwsDef.DisableAutoComboOnTheFly && !miDtl.IsPartOfComboMeal)
            {
                // Recognition moves the selected parent and child, so both are saved here and put
                // back below whether or not recognition ran.
                int originalCurrentParentItemDetailLink = OP.CheckSession.CurrentParentItem;
                int originalCurrentChildItemDetailLink = OP.CheckSession.CurrentChildItem;
                DbMenuItemDetail tlp = miDtl.GetTopLevelParent() as DbMenuItemDetail;

                // Fog Creek Bug #765861 - don't waste time trying to combo items that have no chance of becoming combo items
                // Don't bother trying to combo unless the miDtl is a potential combo side //i.e. it's master MI is defined as a combo side
                if (OP.PotentialComboSide(tlp.MiObjNum) && MICompleteness.IsItemComplete(OP, tlp, true).IsSuccess) // if the item is not complete skip the combo processing
                {
                    // Sorting is turned off while meals are taken apart and rebuilt, then restored
                    // to the saved value; ForceSortIfOnTheFlyComboMealsChanged may set it again
                    // afterwards.
                    bool blockSort = OP.CheckSession.DoSortCheckDetail;
                    OP.CheckSession.DoSortCheckDetail = false;

                    RemoveOnTheFlyAndDefinedComboMeals();

                    new AutoComboRecognition(OP) { ConfirmationRequired = false, ShowMealChoices = false, OnTheFly = true }.Execute();

                    OP.CheckSession.DoSortCheckDetail = blockSort;

                    ForceSortIfOnTheFlyComboMealsChanged();
                }
                // Both links are first restored as they were. If the child still exists its
                // top-level parent is looked up again, since uncomboing can move it under a
                // different parent; if it's gone, the selection is reset.
                OP.CheckSession.CurrentParentItem = originalCurrentParentItemDetailLink;
                OP.CheckSession.CurrentChildItem = originalCurrentChildItemDetailLink;
                // Fog Creek TQS bug 731609
                CheckDetailItem originalItem = OP.CheckSession.GuestCheck.Detail.GetItemFromDetailLink(originalCurrentChildItemDetailLink);
                if (originalItem != null)
                {
                    OP.CheckSession.CurrentParentItem = originalItem.GetTopLevelParent().DetailLink;
                    OP.CheckSession.CurrentChildItem = originalCurrentChildItemDetailLink;
                }
                else
                {// Fog Creek TQS bug 731609
                    OP.CheckSession.ResetCurrentParentItem();
                }
            }
        }

        /// <summary>
        /// Uncombos every combo parent without manual discounts: on-the-fly meals are remembered
        /// for matching, and meals whose definition is a defined combo are taken apart too but not
        /// remembered.
        /// </summary>
        private void RemoveOnTheFlyAndDefinedComboMeals()
        {
            // Fog Creek bug #754776
            m_removedOntheFlyComboMeals.Clear();

            // Walks backwards, so any entries removed while uncomboing lie at or after the current
            // index and don't shift items still to be visited.
            for (int detailCounter = OP.CheckSession.GuestCheck.Detail.Items.Count - 1; detailCounter >= 0; detailCounter--)
            {
                DbMenuItemDetail mid = OP.CheckSession.GuestCheck.Detail.Items[detailCounter] as DbMenuItemDetail;
                if (mid != null)
                {
                    // Meals carrying manual discounts are kept intact, so recognition can't move
                    // their discounted items.
                    if (mid.IsComboMealParent && !mid.AnyManualDiscounts())
                    {
                        if (mid.IsRemovableOnTheFlyComboMeal)
                        {
                            // Fog Creek bug #754776
                            m_removedOntheFlyComboMeals.Add(mid);
                            UncomboHelper.UncomboMeal(OP, mid);
                        }
                        else //Remove Defined combo meals as well to reset sides order
                        {
                            // Only the first combo definition for the parent's master is
                            // consulted, through ReadComboDefByMi.
                            DbCombo com = ReadComboDefByMi(mid.MiObjNum);
                            if (com != null && com.DefinedComboMeal)
                            {
                                UncomboHelper.UncomboMeal(OP, mid);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether recognition changed the on-the-fly meals. With two removed and two
        /// rebuilt unchanged, counted 2, covered 2 and replaced 2 mean no sort; if one changed,
        /// replaced 1 forces a sort. With none removed, the first new meal forces a sort and clears
        /// the detail selection; with none removed and none built, nothing happens.
        /// </summary>
        private void ForceSortIfOnTheFlyComboMealsChanged()
        {
            // Fog Creek bug #754776

            int onTheFlyCovered = m_removedOntheFlyComboMeals.Count;
            int counted = 0;
            int replaced = 0;
            foreach (DbMenuItemDetail comboParent in OP.CheckSession.GuestCheck.Detail.GetCurrentRoundComboMealOnTheFlyList())
            {
                counted++;
                if (onTheFlyCovered == 0)
                {
                    OP.CheckSession.DoSortCheckDetail = true;
                    OP.CheckSession.LineFlags.TF_CLEAR_DETAIL_SELECTION = true;
                    // OnTheFlyComboMealUnchanged is not called for meals reached after this break,
                    // so their detail links are not restored.
                    break; //No need to go through unpacking and packing again when all on the fly combo meals have been recreated
                }
                if (OnTheFlyComboMealUnchanged(comboParent))
                    replaced++;
            }

            if (counted != onTheFlyCovered || onTheFlyCovered != replaced)
            {
                OP.CheckSession.DoSortCheckDetail = true;
            }
        }

        /// <summary>
        /// Returns true when a rebuilt parent matches a removed one and has the same side detail
        /// links, compared index by index. On a match the rebuilt parent gets the old DetailLink
        /// and KDSDetailLink back, so the check detail and kitchen display see the same meal as
        /// before.
        /// </summary>
        bool OnTheFlyComboMealUnchanged(DbMenuItemDetail comboParent)
        {
            //Look through previously removed on the fly meals, and see if we just apply the exact meal again
            //This way we can reapply the DetailLinks, otherwise the menu item will just get resetted
            foreach (DbMenuItemDetail priorComboParent in m_removedOntheFlyComboMeals)
            {
                // IsMatch compares the parent records, and equal side counts are required before
                // any side is compared.
                if (priorComboParent.IsMatch(comboParent) && priorComboParent.ComboSides.Count == comboParent.ComboSides.Count)
                {
                    //Master should be a match, on the fly meals will not keep sized state, cond groups not checked
                    bool separable = true; // The sides don't have to be in the same postion in the 2 combo groups for it to be considered the same combo meal
                    for (int sideCounter = 0; sideCounter < priorComboParent.ComboSides.Count; sideCounter++)
                    {
                        // TQS bug 777713 You must not check if the combo master matches or mi data since you need to account for MI Def and MI Class overrides
                        if (priorComboParent.ComboSides[sideCounter].DetailLink != comboParent.ComboSides[sideCounter].DetailLink)
                        {
                            separable = false;
                            break;
                        }
                    }
                    if (separable)
                    {
                        // The sides are repointed after the parent's link is replaced, because
                        // each side still carries the link recognition gave the parent.
                        comboParent.DetailLink    = priorComboParent.DetailLink; //Restore original DetailLink, the rest of the record should be the same
                        comboParent.KDSDetailLink = priorComboParent.KDSDetailLink;
                        for (int sideCounter = 0; sideCounter < comboParent.ComboSides.Count; sideCounter++)
                        {
                            comboParent.ComboSides[sideCounter].ParentDetailLink = comboParent.DetailLink;
                        }
                        return true;
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// Entry point for turning an existing item into a combo with a combo command.
        /// NumberToCombo meals are built one after another, and ComboComplete counts them down.
        /// </summary>
        internal void StartComboOrder(DbCombo combo, DbComboGroup comboGroup, DbComboGroupMenuItem comboMenuItem, DbMenuItemDetail comboParentMiDtl, DbMenuItemDetail miDtl, int numberToCombo)
        {
            State.CurrentCombo = combo;
            State.ComboData.ComboMenuItem = comboMenuItem;
            State.ComboData.MiDtl = miDtl;
            State.ComboData.NumberToCombo= numberToCombo;
            // The parent must be set before GetMainAndSideGroupRequirements, which scales side
            // counts by the parent's numerator.
            State.ParentComboMenuItemDetail = comboParentMiDtl;

            State.Qty = numberToCombo;

            GetMainAndSideGroupRequirements(combo);

            // Prevent the main item from selecting sides if have no sides and all quantities are fulfilled
            DbMenuItemDetail discountableSide = SetComboStateAfterAddingMainItemWithComboCommand(comboParentMiDtl);
            
            // Starts the side loop from the first side when one exists, or from the parent, so a
            // meal with no sides left to fill can finish at once.
            ProcessComboMeal(discountableSide, false);
        }

        /// <summary>
        /// Moves State into side ordering and tidies the original item. If the first side is that
        /// same item, the original item's parent is removed; otherwise the original is deleted or
        /// reduced by the first side's sales count. The selection moves to the first side, or to
        /// its last condiment when it has any, and the parent itself is returned when there are no
        /// sides.
        /// </summary>
        private DbMenuItemDetail SetComboStateAfterAddingMainItemWithComboCommand(DbMenuItemDetail comboParentMiDtl)
        {
            State.SetStateToAddSidesForComboOrder(comboParentMiDtl);

            DbMenuItemDetail firstSideItemInList = comboParentMiDtl;

            if (comboParentMiDtl.ComboSides.Count > 0)
            {
                firstSideItemInList = comboParentMiDtl.ComboSides[0];
                
                if (State.ComboData.MiDtl.DetailLink == firstSideItemInList.DetailLink)
                {
                    OP.CheckSession.GuestCheck.Detail.RemoveParentItem(State.ComboData.MiDtl, true); // If the meal main item and the first side item are the same physical item then reset to the meal main item.
                }
                else
                {
                    // Remove or reduce the main item if the sides on the combo remove quantity when altering this selection.
                    ComboMealsHelper.DeleteOrReduceMenuItemDetail(OP.CheckSession, State.ComboData.MiDtl, firstSideItemInList.SalesCount);
                }

                OP.CheckSession.CurrentParentItem = firstSideItemInList.GetTopLevelParent().DetailLink;
                OP.CheckSession.CurrentChildItem = firstSideItemInList.DetailLink;

                if (firstSideItemInList.Condiments.Count > 0)
                {
                    OP.CheckSession.CurrentChildItem = firstSideItemInList.Condiments[firstSideItemInList.Condiments.Count - 1].DetailLink;
                }
            }

            return firstSideItemInList;
        }
        

        /// <summary>
        /// Runs only from the pending state set by CheckNewItemWhenInactive, so a repeated
        /// completion with no pending meal does nothing.
        /// </summary>
        private void StartNewMeal(DbMenuItemDetail comboParentMiDtl, DbCombo combo)
        {
            if (State.State != COMBO_STATE.COMBO_ORDER_PENDING)
            {
                return;
            }

            // Set before the group requirements are read, because those are scaled by this
            // parent's numerator.
            State.ParentComboMenuItemDetail = comboParentMiDtl;

            GetMainAndSideGroupRequirements(combo);

            State.SetStateWhenOrderingNewMeal(combo, comboParentMiDtl);

            ProcessComboMeal(comboParentMiDtl, false);
        }


        /// <summary>
        /// Copies void and return flags onto the new item from the first of these that applies: the
        /// item being combined, the side being substituted, or the parent passed in. Nothing is
        /// copied while inactive or pending.
        /// </summary>
        internal void SetVoidAndReturnFlags(MenuItemInstanceData data, DbMenuItemDetail parentMiDtl)
        {
            if ((State.State == COMBO_STATE.COMBO_INACTIVE) || 
                (State.State == COMBO_STATE.COMBO_ORDER_PENDING))
            {
                return;
            }
            
            if(State.ComboData.Active)
            {
                data.SetVoidAndReturnFlags(State.ComboData.MiDtl);
            }
            else if(State.State == COMBO_STATE.COMBO_SUBSTITUTE)
            {
                data.SetVoidAndReturnFlags(State.Substitution.MiDtl);
            }
            else
            {
                data.SetVoidAndReturnFlags(parentMiDtl);
            }
        }


        /// <summary>
        /// Runs the state-specific checks first, so a failed check leaves the item's combo level
        /// untouched.
        /// </summary>
        internal CommandResult CheckNewMenuItem(MenuItemInstanceData miData, CountSpecification kb, MenuItemNumberParameters miParam)
        {
            CheckSession cs = OP.CheckSession;

            CommandResult result = DoCheckNewMenuItem(miData, kb, miParam);

            if (result.IsFailed)
            {
                return result;
            }

            // Combo Meals should always work at the Main Level or Sub Level based on what the user is
            // ringing up so that even if a there's no price pand defined for a sub level on the main price panel the 
            // main level price will be priceed. We've seen sites that add price panels on that assumption, therefore
            // we've also seen combo meals give the wrong price.
            miData.ComboMainOrSubLevel = miData.MiClass.MapPriceToSublvl ? cs.ActiveSubLevel : cs.ActiveMainLevel;

            // For ReqdMalQty on combo sides. Combo sides fetch modifier and level based on combo menu item data.
            ComboMealsHelper.SetMenuLevel(ref miData.ComboMainOrSubLevel, cs.ComboMeal.State.MealSize, miData.ComboMenuItem);
            // The level picked above may be changed again for the meal size and the item's combo
            // group entry.
            return result;
        }


        /// <summary>
        /// Pending state accepts any item, inactive state may start a meal or a substitution, and
        /// the ordering and substitute states hand off to their own checks after the condiment
        /// test.
        /// </summary>
        private CommandResult DoCheckNewMenuItem(MenuItemInstanceData miData, CountSpecification kb, MenuItemNumberParameters miParam)
        {
            if(State.State ==  COMBO_STATE.COMBO_ORDER_PENDING)
            {
                return CommandResult.Success;
            }
            else if(State.State == COMBO_STATE.COMBO_INACTIVE)
            {
                return CheckNewItemWhenInactive(miData, kb, miParam);
            }
            else
            {
                OpsLogger.LogDetailFlow(() => String.Format("Combo Meals: CheckNewMenuItem: State = {0}", State.State.ToString()));

                // While the last side still needs required condiments, any item that isn't a
                // condiment is refused with the side's name.
                if (State.LastComboSideMiDetail != null && 
                    (ComboMealsHelper.CondimentRequired(OP, State.LastComboSideMiDetail)) &&
                    !miData.MiClass.Cndmnt) // TQS bug 568419 - Only look for condiments when out
                {
                    return new CommandResult(EErrorIds.CONDIMENT_QUESTION_PENDING, State.LastComboSideMiDetail.ExpandedName);
                }

                if (State.State == COMBO_STATE.COMBO_ORDER)
                {
                    return ComboOrder.CheckNewItem(OP, miData, kb);
                }

                if (State.State == COMBO_STATE.COMBO_SUBSTITUTE)
                {
                    return ComboSubstitute.CheckNewMenuItem(OP, miData, kb);
                }
            }
            return CommandResult.Success;
        }


        /// <summary>
        /// Decides how an item rung up with no active combo is handled: condiments pass,
        /// placeholders are refused, a master with no combo definition goes to the substitution and
        /// placeholder checks, and a combo master puts State into pending and flags the parameters
        /// to start a meal.
        /// </summary>
        private CommandResult CheckNewItemWhenInactive(MenuItemInstanceData miData, CountSpecification kb, MenuItemNumberParameters miParam)
        {
            if(miData.MiClass.Cndmnt)
            {
                return CommandResult.Success;
            }

            if (miData.MiClass.Placeholder)
            {
                return new CommandResult(EErrorIds.NO_PLACEHOLDERS_IN_COMBO_MEAL);
            }
            
            DbCombo combo = ReadComboDefByMi(miData.MiMaster.ObjectNumber);

            if (combo == null)
            {
                return CheckForSubstitutionOrPlaceholdersWithNewItemWhenInactive(miData, kb, miParam);
            }

            // Verify the menu item selected is OK for a combo meal.
            CommandResult result = ComboMealsHelper.MenuItemOkForComboMeal(miData.MiDefinition, miData.MiClass);

            if (result.IsFailed)
            {
                return result;
            }

            // A keyed quantity of 3 gives Qty 3, while zero or negative gives 1. The order count
            // stays 3 only when combining isn't already under way and bulk is either allowed or
            // not forbidden by the combo; otherwise it is forced to 1 and the other meals are
            // ordered one by one by StartOrderingNextMeal.
            State.Qty = (kb.Numerator > 1) ? kb.Numerator : 1;
            if (State.Qty <= 1 || State.ComboData.MiDtl != null 
                || (!State.AllowBulkOrder && combo.NoBulkWithQuantityOrder)) // The main Combo master menu item can be ordered with an expression dictating many masters be provisioned
                {
                    kb.Numerator = 1;    
                }
            
            // Bulk permission holds for one meal start only and is cleared every time a meal goes
            // pending.
            State.AllowBulkOrder = false;
            State.OriginalQty = State.Qty;
            State.State = COMBO_STATE.COMBO_ORDER_PENDING;
            State.CurrentCombo = combo;
            miParam.ComboMeal.StartComboMeal = true;
            miParam.ComboMeal.Combo = combo;

            return CommandResult.Success;
        }

        
        /// <summary>
        /// Substitution is tried only when the revenue center allows it without a combo orderer, or
        /// when the key is tied to a condiment group or combo side. Only success or a pending
        /// confirmation is returned from that path; every other outcome falls through to the
        /// placeholder check, and the overall result is success.
        /// </summary>
        private CommandResult CheckForSubstitutionOrPlaceholdersWithNewItemWhenInactive(MenuItemInstanceData miData, CountSpecification kb, MenuItemNumberParameters miParam)
        {
            CheckSession cs = OP.CheckSession;

            DbMenuItemDetail selectedParent = null;
            if (cs.CurrentParentItem != 0)
            {
                selectedParent = cs.GuestCheck.Detail.GetItemFromDetailLink(cs.CurrentParentItem) as DbMenuItemDetail;
            }

            if (cs.RvcParm.General.ComboSubstitueWithoutComboOrderer || miParam.CondimentGroupOrComboSide != 0)
            {
                DbMenuItemDetail selectedChild = null;
                // A child equal to the parent means no separate side is selected, so no child is
                // passed on.
                if (cs.CurrentChildItem != 0 && cs.CurrentChildItem != cs.CurrentParentItem)
                {
                    selectedChild = cs.GuestCheck.Detail.GetItemFromDetailLink(cs.CurrentChildItem) as DbMenuItemDetail;
                }
                
                if (ComboSubstitute.SelectedSideIsAComboMealSide(OP, miParam, selectedParent, ref selectedChild))
                {
                    CommandResult sideRes = ComboSubstitute.SetSubstitutionStateWhenSideSelected(OP, selectedChild, miData, kb);
                    if (sideRes.IsSuccess || sideRes.Id == EErrorIds.SUBSTITUTION_PENDING_CONFIRM)
                    {
                        return sideRes;
                    }
                }
            }
            CheckForPlaceholdersWithNewItemWhenInactive(miData, kb, miParam, selectedParent);
            return CommandResult.Success;
        }
        
        /// <summary>
        /// Fills an existing placeholder with the new item when one fits. A placeholder under the
        /// selected parent is preferred, the user confirms unless several placeholders are being
        /// replaced, and the order count is cut down to what the chosen placeholder can take.
        /// </summary>
        private void CheckForPlaceholdersWithNewItemWhenInactive(MenuItemInstanceData miData, CountSpecification kb, MenuItemNumberParameters miParam, DbMenuItemDetail selectedParent)
        {
            CheckSession cs = OP.CheckSession;
            CommandResult result = CommandResult.Success;

            // If the check has no placeholders, then there is no substitution to be made here. return.
             if (!cs.GuestCheck.CurrentBaseTotals.HavePlaceholders)
            {
                return;
            }

            // Determine if the MI can be used in a combo meal.
            if (miData.MiClass.CanBeUsedInComboMeal == false)
            {
                return;
            }

            //Find any placeholders that the new menu item could fill.
            List<DbMenuItemDetail> fittingPlaceholders = new List<DbMenuItemDetail>();
            
                // Each placeholder's group is read by its stored group number and tested at the
                // placeholder's own meal size.
                foreach (DbMenuItemDetail placeholder in cs.GuestCheck.Detail.GetPlaceholdersList())
                {
                    DbComboGroup group = DS.ReadComboGroupByNum((int)OP.CurrentWsRvcId, placeholder.ComboMealGroupNumber);

                    if (group != null)
                    {
                        DbComboGroupMenuItem menuItemGroup;
                        CommandResult groupResult = ComboMealsHelper.MenuItemSatisfiesGroupRequirements(OP, miData, group, (COMBO_MEAL_SIZE)placeholder.ComboMealSize, out menuItemGroup);

                        if (!groupResult.IsFailed)
                        {
                            // The combo group entry of the first fitting placeholder found in the
                            // list becomes the item's combo entry, even if a later one is moved to
                            // the front.
                            if (fittingPlaceholders.Count == 0)
                            {
                                // We've got a new command menu item for the substitution.
                                miData.ComboMenuItem = menuItemGroup;
                            }

                            // Inserting at the front means that, when several placeholders sit
                            // under the selected parent, the last one found comes first.
                            if (selectedParent != null && selectedParent == placeholder.GetTopLevelParent())
                            {
                                // The user has the right parent item selected, prefer this as a substitution first
                                fittingPlaceholders.Insert(0, placeholder);
                            }
                            else
                            {
                                // Just add the placeholder if the user does not have a selected parent or just didn't select this placeholder in particlar 
                                fittingPlaceholders.Add(placeholder);
                            }
                        }
                    }
                }
            
            if (fittingPlaceholders.Count == 0)
            {
                // We couldn't find a fitting placeholder let's just assume a new meal is going to be ordered
                return;
            }

            if (!miParam.ComboMeal.ReplacingMultiplePlaceholders)
            {
                // Make sure they're okay with the substitution.
                DbMenuItemDetail parentMiDtl = fittingPlaceholders[0].GetComboMealParent();
                if (parentMiDtl != null)
                {
                    bool replacePlaceholder = OP.AskQuestion(EConfirmIds.CONFIRM_USE_EXISTING_PLACEHOLDER,
                        miData.MiDefinition.Name1,
                        parentMiDtl.Name);

                    if (replacePlaceholder == false)
                    {
                        return;
                    }
                }

                // Force the quantity to be one.
                kb.Count = 1;
            }

            DbMenuItemDetail firstPlaceholder = fittingPlaceholders[0];
            // Force a substitution on the placeholder so that sides will be printed correctly                
            result = ComboSubstitute.SetSubstitutionState(OP, firstPlaceholder);
            if (result.IsFailed)
            {
                ResetComboMealStatus();
            }

            // Only substitute up to the placeholders remaining quantity.
            int qty = Math.Min(Math.Abs(firstPlaceholder.Numerator), kb.Count);

            // Save the remaining quantity on the placeholder in the right place.
            cs.ComboMeal.State.Substitution.RemainingPlaceholderQuantity = kb.Count - qty;            
            cs.ComboMeal.State.Substitution.MenuItemNumber = miData.MiMaster.ObjectNumber;

            kb.Numerator = qty;
        }

        /// <summary>
        /// Applies only to sides: inactive, pending and condiment items keep their count and price.
        /// A side's count is scaled by its group quantity, so one keyed with a group quantity of 2
        /// becomes 2, and its unit price and prep cost come from the combo side pricing at the
        /// combo level.
        /// </summary>
        internal void SetMenuItemCountAndPrice(MenuItemInstanceData miData, CountSpecification kb)
        {
            CheckSession cs = OP.CheckSession;
                        
            if (State.State == COMBO_STATE.COMBO_INACTIVE || State.State == COMBO_STATE.COMBO_ORDER_PENDING
                || miData.MiClass.Cndmnt) // Catering print route bug 769086. Combo sides do not affect split counts. Only parent does.
            {
                return;
            }

            int modLevel = miData.ComboMainOrSubLevel;
            
            if (miData.ComboMenuItem != null)
            {
                // Set count to the Quantity Defined in the Combo Menu Item.
                kb.Numerator *= (int) miData.ComboMenuItem.Quantity;

                miData.Count = kb.Numerator;

                // Get the new price.
                miData.UnitTotal = ComboMealsHelper.GetSidePriceAndPrepCost(OP, miData.ComboMenuItem.ComboGroupDetailID, modLevel, State.CurrentSide.SideId, out miData.ComboMealSidePrepCost);

                // With an alternate group requested and its price marked as the side price, the
                // overload without the group detail id replaces the price just read.
                if (State.AlternateSideRequested && State.AlternateComboGroup != null && State.CurrentSide.ComboGroup.AlternatePriceIsSidePrice)
                {
                    miData.UnitTotal = ComboMealsHelper.GetSidePriceAndPrepCost(OP, modLevel, State.CurrentSide.SideId, out miData.ComboMealSidePrepCost);
                }
            }
        }
        
        /// <summary>
        /// The highest meal number among active combo parents plus one: parents numbered 1 and 3
        /// give 4, and a check with none gives 1.
        /// </summary>
        short GetNextMealNum()
        {
            short nextNum = 0;

            foreach (DbMenuItemDetail miDtl in OP.CheckSession.GuestCheck.Detail.GetActiveMenuItemList())
            {
                if (miDtl.IsComboMealParent)
                {
                    nextNum = Math.Max(miDtl.ComboMealNumber, nextNum);
                }
            }

            return ++nextNum;
        }


        /// <summary>
        /// Main combo loop. ORDER orders a default or asks for a choice, GET_NEXT_SIDE moves to the
        /// next side group or ends the meal, and SUBSTITUTE finishes the substitution. It exits
        /// when the meal ends, when the user must pick an item, or when condiments are still
        /// required on the last side.
        /// </summary>
        private void ProcessComboMeal(DbMenuItemDetail lastMenuItemOrdered, bool bWasInsert)
        {
            if (State.State == COMBO_STATE.COMBO_INACTIVE)
            {
                return;
            }

            OpsLogger.LogDetailFlow(() => String.Format("Combo Meals: In ProcessComboMeal(): State = {0}", State.State.ToString()));

            SaveLastSideState(lastMenuItemOrdered);
            
            while (true)
            {
                OpsLogger.LogDetailFlow(() => String.Format("Combo Meals: In ProcessComboMeal(): Main loop with state = {0}", State.State.ToString()));
                // The selection flag is cleared at the start of every pass, so after the loop it
                // is set only if the last pass asked for a choice.
                SetComboMealSluIsRequired(false);

                if (State.State == COMBO_STATE.COMBO_INACTIVE)
                {
                    break;
                }
                else if (State.State == COMBO_STATE.COMBO_SUBSTITUTE)
                {
                    ComboSubstitute.SubstitutionComplete(OP, State.LastComboSideMiDetail);
                    break;
                }
                else if (State.State == COMBO_STATE.COMBO_ORDER)
                {
                    ContinueOrder(lastMenuItemOrdered);
                    
                    if(State.State == COMBO_STATE.COMBO_INACTIVE || OP.CheckSession.TF_COMBO_SLU_REQD)
                    {
                        break;
                    }
                }
                else if (State.State == COMBO_STATE.COMBO_GET_NEXT_SIDE)
                {
                    // TQS bug 716627 No reason to start ordering a new side while there are prompts to be completed on the current side.
                    if (State.LastComboSideMiDetail != null && (ComboMealsHelper.CondimentRequired(OP, State.LastComboSideMiDetail)))                    
                    {
                        // The side's parent is sorted and redrawn before leaving, so the required
                        // condiment prompts can be answered before the next side starts.
                        OP.CheckSession.SortSingleMenuItemAndUpdateCheckDetailArea(State.LastComboSideMiDetail.GetTopLevelParent() as DbMenuItemDetail);
                        break;
                    }

                    OrderNextSide();
                    if (State.State == COMBO_STATE.COMBO_INACTIVE || OP.CheckSession.TF_COMBO_SLU_REQD)
                    {
                        break;
                    }
                }
                else
                {
                    // An unknown state is logged and the combo state is cleared instead of
                    // looping.
                    OpsLogger.LogAlways(string.Format("Combo Meals: Main Loop unexpected state {0}", State.State.ToString()));
                    ResetComboMealStatus();
                    break;
                }
            }
        }
        
        /// <summary>
        /// Continualy check for defined qty ordered
        /// Also check if there is a current default menu item to combo meal with
        /// If not continue to array the slu screen
        /// </summary>
        /// <param name="lastMi"></param>
        private void ContinueOrder(DbMenuItemDetail lastMi)
        {
            bool defaultMenuItem = false;
            int numMenuItems = 0;

            DbComboGroupMenuItem combo_mi_def;

            // An empty group for the current side and meal size ends the meal, with an error shown
            // and the partial meal removed.
            CommandResult comboResult = ReadComboMenuItem(out combo_mi_def, ref numMenuItems, ref defaultMenuItem);
            if (comboResult.IsFailed)
            {
                HandleNoMenuItemsInGroup();
                return;
            }

            // First auto-order any side items in a review meal
            if (State.ComboQuantity.quantityOrder > 0)
            {
                MenuItemNumberParameters parameter = new MenuItemNumberParameters(State.ComboQuantity.quantityOrderMiSeq, 1);
                parameter.ComboMeal.AutogeneratedItem = true;

                comboResult = OrderMenuItem(parameter);

                if (comboResult.IsFailed)
                {
                    OP.ShowError(comboResult);
                    UnwindComboMealOrderAndResetStatus();
                    return;
                }

                State.ComboQuantity.quantityOrder -= State.ComboQuantity.quantityOrderMiCnt;
                State.State = COMBO_STATE.COMBO_GET_NEXT_SIDE;
                return;
            }
                        
            // Defaults are skipped when the item just ordered is already a main or side for this
            // same side number, so a side the user picked isn't doubled.
            if (!(lastMi.IsComboMealMainOrSide && lastMi.ComboMealSideNumber == State.CurrentSide.SideNumber))            
            {               
                // Only 1 menu item, or explicit default, so just order it     
                if (defaultMenuItem || numMenuItems == 1)
                {
                    // Do not order the default item in certain circumstances
                    bool doDontOrderDefault = ComboMealsHelper.CondimentRequired(OP, lastMi);
                    if (lastMi != State.LastComboSideMiDetail)
                        doDontOrderDefault |= ComboMealsHelper.CondimentRequired(OP, State.LastComboSideMiDetail);
                    
                    if (doDontOrderDefault)
                    {
                        State.DefaultMenuItemWaiting = true;
                    }
                    else
                    {
                        MenuItemNumberParameters parameters = new MenuItemNumberParameters(combo_mi_def.MenuItemMasterObjNum, 1);
                        parameters.ComboMeal.AutogeneratedItem = true;

                        // A bulk meal orders the default once with the parent's count, so a parent
                        // with numerator -3 orders 3.
                        if (State.IsBulkQuantity)
                        {
                            parameters.Count = Math.Abs(State.ParentComboMenuItemDetail.Numerator);
                        }

                        comboResult = OrderMenuItem(parameters);

                        if (comboResult.IsSuccess)
                        {
                            State.State = COMBO_STATE.COMBO_GET_NEXT_SIDE;
                            State.DefaultMenuItemWaiting = false;
                            return; // Item was added, exit.
                        }
                        else
                        {
                            OP.ShowError(comboResult);

                            // When the group has only one item, its failure unwinds the whole
                            // meal; when there is a default among several, the error is shown and
                            // the user picks instead.
                            if (numMenuItems == 1)
                            {
                                UnwindComboMealOrderAndResetStatus();
                                return;
                            }
                        }
                    }
                }
            }

            // May need to loop around if the default menu item does not cause
            // an exit from the combo meal process.
            OpsLogger.LogDetailFlow(() => String.Format("Combo Meals: Main or Side Item Choice required."));

            // Leaves the state at ORDER with the selection flag raised, which ends the
            // ProcessComboMeal loop until the user rings up a side.
            SetComboMealSluIsRequired(true);
        }
        

        /// <summary>
        /// Stays on or moves to a side and returns to ORDER, or, when no side is left, finishes the
        /// current meal.
        /// </summary>
        private void OrderNextSide()
        {
            if (GetNextSide())
            {
                OpsLogger.LogDetailFlow(() => String.Format("Combo Meals: On To Side {0}", State.CurrentSide.SideNumber));

                State.State = COMBO_STATE.COMBO_ORDER;

                return;
            }

            StartNextMealIfMultipleMealOrder();
        }

        /// <summary>
        /// Ends a finished meal: a combo-command meal goes to ComboComplete, a bulk or single meal
        /// just clears the state, and a multi-meal order starts its next meal.
        /// </summary>
        private void StartNextMealIfMultipleMealOrder()
        {
            OpsLogger.LogDetailFlow(() => String.Format("Combo Meals: Order is complete"));

            CheckSession cs = OP.CheckSession;
            CommandResult result = CommandResult.Success;

            // The finished meal's parent is sorted and redrawn before the state is cleared.
            cs.SortSingleMenuItemAndUpdateCheckDetailArea(cs.ComboMeal.State.ParentComboMenuItemDetail);

            if (State.ComboData.Active)
            {
                ComboComplete();
            }
            else if (State.IsBulkQuantity || State.Qty == 1 || State.Qty == -1) 
            {
                //If it is a bulk combo order then we need to finish up the combo
                //If the qty is 1, it is likely a cashier top up combo meal for a single combo at the combo price
                ResetComboMealStatus();
                PopBackToPreviousPageIfSlu();
            }
            else
            {
                StartOrderingNextMeal(cs, ref result);
            }
        }

        /// <summary>
        /// Starts the next meal with one fewer to go; with Qty 3 the remaining count of 2 is passed
        /// as the order count. The meal size is saved before the reset clears it and is placed in
        /// NewMealSize, so the next parent gets the same size.
        /// </summary>
        private void StartOrderingNextMeal(CheckSession CS, ref CommandResult result)
        {
            // Assume we're at a side and we have another meal to order.
            OpsLogger.LogDetailFlow(() => String.Format("Combo Meals: Multiple Order - setting cnt to {0}", State.Qty - 1));
            int count = State.Qty - 1;
            int originalOriginalQty = State.OriginalQty;
                        
            // TQS bug 567486.
            COMBO_MEAL_SIZE mealSizeIfSized = State.MealSize;

            // Passing false means State.Clear is not asked to reset the combo key data.
            ResetComboMealStatus(false);

            State.NewMealSize = mealSizeIfSized;

            if (!StartOrderingNextMeal(CS, originalOriginalQty, count))
            {
                // Some form of error
                RemoveIncompleteMeal();
                ResetComboMealStatus();
            }
        }

        private bool StartOrderingNextMeal(CheckSession CS, int savedOriginalQty, int count)
        {
            if (State.CurrentCombo == null)
            {
                return false;
            }

            MenuItemNumberParameters param = new MenuItemNumberParameters(State.CurrentCombo.MenuItemMasterObjNum, count);

            param.ComboMeal.AutogeneratedItem = true;

            CommandResult result = OrderMenuItem(param);
            if (result.IsFailed)
            {
                OP.ShowError(result);
                return false;
            }

            if (!param.ComboMeal.StartComboMeal || State.State != COMBO_STATE.COMBO_ORDER_PENDING)
            {
                OP.ShowError(EErrorIds.COMBO_MEAL_NOT_STARTED);
                return false;
            }

            State.State = COMBO_STATE.COMBO_ORDER;

            State.ParentComboMenuItemDetail = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentParentItem) as DbMenuItemDetail;
            State.OriginalQty = savedOriginalQty;
            // Ordering restarts at the main side group of the side groups in State.
            State.CurrentSide.Set(State.SideGroups[MAIN_SIDE]);

            return true;
        }


        /// <summary>
        /// Counts down the meals asked for by a combo command: with NumberToCombo 2 it drops to 1
        /// and another meal is built from the same item; at 1 it drops to 0, the state is cleared
        /// and the kitchen order is flushed.
        /// </summary>
        internal void ComboComplete()
        {
            CheckSession cs = OP.CheckSession;

            OP.CheckSession.SetFlagsToSortDetailAndCalcTotals();

            State.ComboData.NumberToCombo--;

            if (State.ComboData.NumberToCombo <= 0)
            {
                ResetComboMealStatus();
                cs.KdsState.FlushOrder();
                PopBackToPreviousPageIfSlu();
            }
            else // Create Another Combo meal , user trigger menu item combo repeated
            {
                // Passing false keeps the combo key data in State, since the next meal is built
                // from the same combo data.
                ResetComboMealStatus(false);

                // set the main side of the combo used to initiate the combo
                CommandResult result = CommandResult.Success;
                DbMenuItemDetail discountableSide;
                result = OrderComboParentPlusMainItem(OP, State, out discountableSide);
                if (result.IsFailed)
                {
                    OP.ShowError(result);
                    UnwindComboMealOrderAndResetStatus();
                    return;
                }
                // Prevent the main item from selecting sides if have no sides and all quantities are fulfilled
                DbMenuItemDetail defaultSide = SetComboStateAfterAddingMainItemWithComboCommand(discountableSide);

                ProcessComboMeal(defaultSide, false);
            }
        }

        /// <summary>
        /// Hands a newly added non-condiment item to the ordering or substitution handler; for
        /// every state, success is returned.
        /// </summary>
        internal CommandResult ProcessNewMenuItem(DbMenuItemDetail mi)
        {
            if (State.State == COMBO_STATE.COMBO_INACTIVE)
            {
                return CommandResult.Success;
            }

            if (mi.Cndmnt)
            {
                return CommandResult.Success;
            }

            OpsLogger.LogDetailFlow(() => String.Format("Combo Meals: In ProcessNewMenuItem(): State = {0}", State.State.ToString()));

            switch (State.State)
            {
                case COMBO_STATE.COMBO_ORDER:
                    ProcessNewMenuItemWhenOrdering(mi);
                    break;
                case COMBO_STATE.COMBO_SUBSTITUTE:
                    ComboSubstitute.ProcessNewMenuItem(OP, mi);
                    break;
                default:
                    break;
            }
            return CommandResult.Success;
        }


        /// <summary>
        /// Create the irremovably combo meal on the parent level
        /// </summary>
        private CommandResult OrderComboParentPlusMainItem(OpsProcessor OP, ComboMealsState info, out DbMenuItemDetail comboParentMiDtl)
        {
            if (info.SideGroups.Count < 1)
            {
                comboParentMiDtl = null;
                return new CommandResult(EErrorIds.INVALID_COMBO_CONFIGURATION);
            }

            DbKey.ComboSideID comboSideId = new DbKey.ComboSideID(info.SideGroups[MAIN_SIDE].SideId);
            DbComboGroup ComboGroupOfSideId = info.SideGroups[MAIN_SIDE].ComboGroup;



            return ComboMealsHelper.OrderComboParentPlusMainItem(OP,
                ComboGroupOfSideId,
                info.ComboData.ComboMenuItem,
                comboSideId,
                info.CurrentCombo.MenuItemMasterObjNum,
                info.ComboData.MiDtl,
                out comboParentMiDtl,
                true); //AutogenerateItems
        }


        /// <summary>
        /// Keeps the current side while it still needs items; otherwise it takes the first group in
        /// list order whose side number is above the current one. False means the meal has no sides
        /// left.
        /// </summary>
        private bool GetNextSide()
        {
            if (State.IsSideIncomplete)
            {
                return true;
            }

            foreach (SideGroupData group in State.SideGroups)
            {
                if (group.SideNumber > State.CurrentSide.SideNumber)
                {
                    State.CurrentSide.Set(group);
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// A side rung up by the user adds to its group's count. If the selection flag was up, it
        /// is cleared and the state moves to GET_NEXT_SIDE so the loop continues.
        /// </summary>
        private void ProcessNewMenuItemWhenOrdering(DbMenuItemDetail mi)
        {
            UpdateSideOrderedCount(mi, 0);
            ComboMealsHelper.ConsolidateRepeatedSides(OP, mi);

            if (OP.CheckSession.TF_COMBO_SLU_REQD)
            {
                // Clear this flag so we can ring up a new menu item.
                SetComboMealSluIsRequired(false);

                State.State = COMBO_STATE.COMBO_GET_NEXT_SIDE;
            }
        }


        /// <summary>
        /// Counts ordered in meals, not items: with a group quantity of 2, a numerator of 4 adds 2,
        /// and a previous numerator of 2 takes 1 away. Integer division drops remainders, so a
        /// numerator of 3 adds 1.
        /// </summary>
        internal void UpdateSideOrderedCount(DbMenuItemDetail mi, int originalNumerator)
        {
           int sideNumber = State.CurrentSide.SideNumber;
           int currentSideQuantity = GetCurrentSideQuantity(mi);
           foreach (SideGroupData data in State.SideGroups)
           {
               if (data.SideNumber == sideNumber)
               {
                   data.CountOrdered += Math.Abs(mi.Numerator) / currentSideQuantity;
                   if (originalNumerator != 0)
                   {
                       data.CountOrdered -= Math.Abs(originalNumerator) / currentSideQuantity;
                   }
                   break;
               }
           }
        }
        
        /// <summary>
        /// Falls back to 1 when the item has no entry in the current side's combo group.
        /// </summary>
        internal int GetCurrentSideQuantity(DbMenuItemDetail mi)
        {
            DbComboGroupMenuItem menuItem = ComboMealsHelper.ReadComboMenuItem(OP, State.CurrentSide.ComboGroup, mi);
            if (menuItem != null)
            {
                return (int)menuItem.Quantity;
            }

            return 1;
        }

        /// <summary>
        /// Returns 0 when no side group has the current side number.
        /// </summary>
        internal int GetRemainingQuantity()
        {
            foreach (SideGroupData data in State.SideGroups)
            {
                if (data.SideNumber == State.CurrentSide.SideNumber)
                {
                    return data.CountRemaining;
                }
            }
            return 0;
        }

        /// <summary>
        /// Both ref values stay as the caller set them when no side group matches.
        /// </summary>
        internal void GetCountAndRemainingQuantity(ref int count, ref int remainingCount)
        {
            foreach (SideGroupData data in State.SideGroups)
            {
                if (data.SideNumber == State.CurrentSide.SideNumber)
                {
                    count = data.CountNeeded;
                    remainingCount = data.CountRemaining;
                    break;
                }
            }
        }


        /// <summary>
        /// Undoes a partly built meal according to the state: a substitution is reverted, and any
        /// ordering state removes the incomplete meal. Sorting and totals are flagged and State is
        /// cleared in every case.
        /// </summary>
        internal void UnwindComboMealOrderAndResetStatus()
        {
            OpsLogger.LogDetailFlow(() => String.Format("Combo Meals: Unwinding an order: State = {0}", State.State.ToString()));

            switch (State.State)
            {
                case COMBO_STATE.COMBO_SUBSTITUTE:
                    ComboSubstitute.UndoChanges(OP);
                    break;

                case COMBO_STATE.COMBO_ORDER:
                case COMBO_STATE.COMBO_ORDER_PENDING:
                case COMBO_STATE.COMBO_GET_NEXT_SIDE:
                    RemoveIncompleteMeal();
                    break;

                case COMBO_STATE.COMBO_INACTIVE:
                default:
                    break;
            }

            OP.CheckSession.SetFlagsToSortDetailAndCalcTotals();

            ResetComboMealStatus();
        }


        /// <summary>
        /// Special counts are restored on the parent and its children before the parent and its
        /// children are removed.
        /// </summary>
        private void RemoveIncompleteMeal()
        {
            if (State.ParentComboMenuItemDetail != null) // An upstream error accurred
            {
                Update.RestoreMiSpecialCountPlusChildren(OP, State.ParentComboMenuItemDetail);

                // Remove the parent and all of its children.
                OP.CheckSession.GuestCheck.Detail.RemoveParentItem(State.ParentComboMenuItemDetail, true);
            }
        }


        /// <summary>
        /// Orders an item by number with an empty keyboard entry, so a quantity the user has keyed
        /// doesn't carry into a generated order.
        /// </summary>
        internal CommandResult OrderMenuItem(MenuItemNumberParameters miParams)
        {
            OpsLogger.LogDetailFlow(() => String.Format("Combo Meals: Ordering Menu Item (seq {0}).", miParams.ObjectNumber));

            CommandResult result = MenuItemOrderer.OrderByMenuItemNum(OP, new KeyboardData(), miParams);

            if (result.IsSuccess)
            {
                OpsLogger.LogDetailFlow(() => String.Format("Combo Meals: Succesfully ordered Menu Item."));
            }
            else
            {
                OpsLogger.LogDetailFlow(() => String.Format("Combo Meals: Error {0} Ordering Menu Item.", result.ToString()));
            }

            return result;
        }
        
        /// <summary>
        /// Chooses the item to order by default for the current side and size: the first listed
        /// item unless an item is a default, and if several are defaults the last one wins.
        /// numMenuItems tells the caller whether there is only one choice.
        /// </summary>
        CommandResult ReadComboMenuItem(out DbComboGroupMenuItem combo_mi_def, ref int numMenuItems, ref bool defaultMenuItem)
        {
            combo_mi_def = null;
            numMenuItems = 0;
            List<int> firstItemQuantitiesList = new List<int>(); 
            foreach (DbComboGroupMenuItem menuItem in ComboMealsHelper.GetGroupMenuItemList(OP, State.CurrentSide.ComboGroup, State.MealSize))
            {
                if (!firstItemQuantitiesList.Contains(menuItem.MenuItemMasterObjNum))
                {
                    if (numMenuItems == 0) // The first valid side output. If we don't have a default choice schedule, just order the top most side
                        combo_mi_def = menuItem;

                    numMenuItems++;

                    if (IsComboMealDefault(menuItem, false))
                    {
                        combo_mi_def = menuItem;
                        // defaultMenuItem is only ever set to true here, so the caller has to pass
                        // in false.
                        defaultMenuItem = true;
                    }
                }
            }

            if (numMenuItems <= 0)
            {
                return new CommandResult(EErrorIds.INVALID_COMBO_GROUP);
            }
            else
            {
                return CommandResult.Success;
            }
        }
                
        /// <summary>
        /// With checkSideItemCompleteEnabled true, bulk meals never report a default. The default
        /// check otherwise uses the parent's meal size, so a parent must be set.
        /// </summary>
        bool IsComboMealDefault(DbComboGroupMenuItem mi, bool checkSideItemCompleteEnabled)
        {
            // TQS bug 678622 - if orders the item with the rsvc_can_sku key then the SIC feature must be implied on the item.
            if (checkSideItemCompleteEnabled && IsSideItemCompleteEnabled()) {
                return false;
            }
            return ComboMealsHelper.IsComboMealDefault(mi, OP.CheckSession, (COMBO_MEAL_SIZE)State.ParentComboMenuItemDetail.ComboMealSize);
        }
        
        bool IsSideItemCompleteEnabled()
        {
            return (State.IsBulkQuantity); //Otherwise closing an auto ordered on screen combo meal will order a SIC side item
        }

        /// <summary>
        /// Only the first definition is used when a master belongs to several combos; null means
        /// the master starts no combo.
        /// </summary>
        DbCombo ReadComboDefByMi(int masterObjectNumber)
        {
            List<DbCombo> comboList = DS.ReadComboDefsByMaster((int)OP.CurrentWsRvcId, masterObjectNumber);
            if (comboList != null && comboList.Count > 0)
            {
                return comboList[0];
            }
            return null;
        }


        internal void ResetComboMealStatus()
        {
            ResetComboMealStatus(true);
        }

        /// <summary>
        /// Clears State, keeping the combo key data when false is passed, and lowers the selection
        /// flag.
        /// </summary>
        internal void ResetComboMealStatus(bool resetComboKeyData)
        {
            OpsLogger.LogDetailFlow(() => String.Format("Combo Meals: ResetComboMealStatus: State = {0}", State.State.ToString()));

            State.Clear(resetComboKeyData);
            SetComboMealSluIsRequired(false);
        }


        private void HandleNoMenuItemsInGroup()
        {
            OpsLogger.LogAlways(string.Format("No Menu Items in Combo Meal Group Seq {0}", State.CurrentSide.ComboGroup.ObjectNumber));
            OP.ShowError(new CommandResult(EErrorIds.COMBO_GROUP_EMPTY));
            UnwindComboMealOrderAndResetStatus();
        }

        private void PopBackToPreviousPageIfSlu()
        {
        }


        internal void PopBackToPreviousPageIfSluVersion2()
        {
        }

        /// <summary>
        /// Raising the flag while a side group is current also sorts and redraws the meal parent,
        /// so the user sees the meal being built.
        /// </summary>
        internal void SetComboMealSluIsRequired(bool state)
        {
            OP.CheckSession.TF_COMBO_SLU_REQD = state;

            if (state && State.CurrentSide.ComboGroup != null)
            {                
                OP.CheckSession.SortSingleMenuItemAndUpdateCheckDetailArea(OP.CheckSession.ComboMeal.State.ParentComboMenuItemDetail);
            }
        }

        /// <summary>
        /// Loads the side group requirements and scales them by the parent's quantity: a parent
        /// with numerator -3 and one item needed per side needs 3 per side. The parent must already
        /// be set in State.
        /// </summary>
        private void GetMainAndSideGroupRequirements(DbCombo combo)
        {
            ComboMealsHelper.GetMainAndSubGroups(OP, combo, State.SideGroups);

            if (Math.Abs(State.ParentComboMenuItemDetail.Numerator) > 1)
            {
                foreach (SideGroupData data in State.SideGroups)
                {
                    data.CountNeeded *= Math.Abs(State.ParentComboMenuItemDetail.Numerator);
                }
            }
        }

        /// <summary>
        /// Only non-condiment mains and sides are recorded, so a condiment never becomes the item
        /// whose required condiments are checked.
        /// </summary>
        private void SaveLastSideState(DbMenuItemDetail lastMenuItemOrdered)
        {
            if (lastMenuItemOrdered.IsComboMealMainOrSide && !lastMenuItemOrdered.Cndmnt)
            {
                OP.CheckSession.ComboMeal.State.LastComboSideMiDetail = lastMenuItemOrdered;
            }
        }

        /// <summary>
        /// Builds the on-screen prompt while a side choice is pending. If more than one item is
        /// needed, it names the group and the number still left; otherwise it names only the group.
        /// False leaves the prompt unchanged.
        /// </summary>
        internal bool GetPrompt(OpsProcessor OP, ref ITranslatableString prompt)
        {
            if (OP.CheckSession.TF_COMBO_SLU_REQD)
            {
                ComboMealsState state = OP.CheckSession.ComboMeal.State;
                if (state.CurrentSide != null && state.CurrentSide.ComboGroup != null)
                {
                    int count = 0;
                    int remainingCount = 0;
                    OP.CheckSession.ComboMeal.GetCountAndRemainingQuantity(ref count, ref remainingCount);

                    EActionIds promptId = 0;
                    object[] args = null;

                    if (count > 1)
                    {
                        promptId = EActionIds.PROMPT_SELECT_AUTOCOMBO_QUANTITY;
                        args = new object[]{state.CurrentSide.ComboGroup.Name, remainingCount};
                    }
                    else
                    {
                        promptId = EActionIds.PROMPT_SELECT_AUTOCOMBO_ITEM;
                        args = new object[]{state.CurrentSide.ComboGroup.Name};
                    }

                    prompt = new TranslatableFormatter(new TransTextString(promptId, OP.Text), args);

                    return true;
                }
            }
            return false;
        }

    }
}
