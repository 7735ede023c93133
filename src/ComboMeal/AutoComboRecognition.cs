using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.Ops.Operations;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.ComboMeal
{
    #region AutoCombo On-The-Fly

    internal class AutoComboRecognition
    {
        private delegate System.Collections.Generic.IEnumerable<CheckDetailItem> MenuItemList(int seat);

        private SavedTransactionState mTransactionState = new SavedTransactionState();
        private OpsProcessor OP;
        private CheckSession CS;
        private DataStoreClient DS;
        private ComboMealDiagnostics m_Diagnostics = new ComboMealDiagnostics();

        private List<AutoComboData> mAutoComboData = new List<AutoComboData>();
        private List<int> mOpenSeats = new List<int>();

        private DbCombo mSavedBestDealCombo;
        private COMBO_MEAL_SIZE mSavedBestDealMealSize;

        private DbCombo mComboToOrder = null;
        private COMBO_MEAL_SIZE mMealSize = COMBO_MEAL_SIZE.NotSized;

        private DbCombo mSearchCombo;
        private DbMenuItemDetail mSearchMainMi;
        private List<DbMenuItemDetail> mSearchList;

        private COMBO_MEAL_SIZE[] ComboMealSizes = new COMBO_MEAL_SIZE[] {
            COMBO_MEAL_SIZE.Size1,
            COMBO_MEAL_SIZE.Size2,
            COMBO_MEAL_SIZE.Size3,
            COMBO_MEAL_SIZE.Size4 };

        internal bool ConfirmationRequired = false;
        internal bool ShowMealChoices = false;
        internal bool ShowDiagnostics = false;
        internal bool OnTheFly = false;

        internal bool ReturnedItemsOnly = false;

        internal AutoComboRecognition(OpsProcessor op)
        {
            OP = op;
            CS = OP.CheckSession;
            DS = OP.DataStore;
        }

        internal static bool RunAutoComboCheckIfNeeded(OpsProcessor OP)
        {
            return RunAutoComboCheckIfNeeded(OP, false);
        }

        internal static bool RunAutoComboCheckIfNeeded(OpsProcessor OP, bool removeDefinedComboMeals)
        {
            bool ran = false;
            if (OP.CheckSession.RvcParm.General.AutoComboOnTheFly && !OP.UwsDef.DisableAutoComboOnTheFly)
            {
                if (removeDefinedComboMeals)
                {
                    RemoveDefinedComboMeals(OP);
                }
                AutoComboRecognition Runner = new AutoComboRecognition(OP);
                Runner.ConfirmationRequired = false;
                Runner.ShowMealChoices = false;
                Runner.OnTheFly = true;
                ran = Runner.Execute().IsSuccess;
            }
            return ran;
        }

        // This method removes any combos that may have been pre-defined (such as through a scanner)
        // so that we can run it through the autoCombo logic.

        private static void RemoveDefinedComboMeals(OpsProcessor OP)
        {
            for (int i = OP.CheckSession.GuestCheck.Detail.Items.Count - 1; i >= 0; i--)
            {
                Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail dtl = OP.CheckSession.GuestCheck.Detail.Items[i] as Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail;
                if (dtl != null)
                {
                    if (dtl.IsComboMealParent)
                    {
                        DbCombo combo = ComboMealsHelper.ReadComboDefByMi(dtl.MiObjNum, OP);
                        if (combo != null)
                        {
                            if (combo.DefinedComboMeal)
                            {
                                UncomboHelper.UncomboMeal(OP, dtl);
                            }
                        }
                    }
                }
            }
        }

        private DbComboGroupMenuItem GetComboMenuItemDef(AutoComboData autoData, DbMenuItemDetail miDtl, COMBO_MEAL_SIZE mealSize)
        {
            foreach (DbComboGroupMenuItem combo_menu_item_def in autoData.GroupMenuItems)
            {
                DbComboGroupMenuItem combo_menu_item_def_found = ComboMealsHelper.GetComboMenuItemDef(DS, OP.CurrentWsRvcId, combo_menu_item_def, miDtl.MiObjNum, mealSize);
                if (combo_menu_item_def_found != null) return combo_menu_item_def_found;
            }
            return null;
        }

        internal CommandResult Execute()
        {
            // overloaded method allows us to use the same algorithm to find a combo meal
            // to be used in either AutoCombo or get combo for an OrderMenuItem		
            return Execute(null, null);
        }

        internal CommandResult Execute(DbMenuItemDetail miDtlToCombo, List<DbMenuItemDetail> miDtlList)
        {
            OpsLogger.LogDetailFlow(() => "Combo Meals: In Auto Combo.");

            // we need to set the sortIndex of the existing items so we can track 
            // down dtl entries that may be modified during this search process
            int sortIndex = 1;
            // Numbering the active items gives each one a sort index that RemoveOriginalMenuItems
            // and FixupOtherSidesAfterMenuItemMovedToCurrentRound can match on after lines are
            // moved or replaced.
            foreach (DbMenuItemDetail dtl in CS.GuestCheck.Detail.GetActiveMenuItemList())
            {
                dtl.SortIndex = sortIndex++;
            }

            CS.RemoveCurrentRoundAutomaticDiscountsTemporarily();

            if (ShowDiagnostics)
            {
                m_Diagnostics.Enable("Start AutoCombo Recognition");
            }

            mOpenSeats = CS.GuestCheck.GetOpenSeats();

            // The transaction state is saved before any combo is ordered and restored after every
            // pass, so settings changed while ordering combos do not leak into the rest of the
            // check.
            mTransactionState.Save(CS);
            CS.ComboMeal.ResetComboMealStatus();

            bool atLeastOneMealCreated = false;

            // remember the main menu item so that we can look for the best sales history match
            mSearchMainMi = miDtlToCombo;
            mSearchList = miDtlList;

            CommandResult result = FindAndAddComboMeals(ref atLeastOneMealCreated);

            // The second pass only matches returned items, because FindTheMeal requires
            // ReturnedItemsOnly to equal each item's Return flag. Its result replaces the result
            // of the first pass.
            if (CS.RvcParm.General.AllowAutoComboWithReturnedMenuItems)
            {
                m_Diagnostics.LogNewLine();
                m_Diagnostics.Log("AutoCombo returned menu items");
                ReturnedItemsOnly = true;
                result = FindAndAddComboMeals(ref atLeastOneMealCreated);
            }

            mTransactionState.Restore(CS);
            m_Diagnostics.Display();
            // A run that succeeds without building any meal is reported as "found nothing", so
            // callers can tell that case apart from a real success.
            if (result.IsSuccess && atLeastOneMealCreated == false)
            {
                return new CommandResult(EErrorIds.COMBO_SEARCH_FOUND_NOTHING);
            }
            return result;
        }

        private CommandResult FindAndAddComboMeals(ref bool atLeastOneMealCreated)
        {
            int iteration = 0;
            bool voidNotAllowedUserConfirmed = false;
            CommandResult result = CommandResult.Success;

            while (true)
            {
                // restore the location that the combo meal will be written to 
                mComboToOrder = null;

                // Any pass after the first has changed the check detail, so the display must be
                // re-sorted before a prompt is shown.
                bool showAdditionalItemError = iteration > 0;

                bool mealFound = false;
                if (ShowMealChoices == true && OP.CheckSession.RvcParm.General.ShowAutoComboMealChoices)
                {
                    result = FindWithUserChoice(ref mealFound, ref showAdditionalItemError);
                    if (result.IsFailed)
                    {
                        return result;
                    }
                }
                else
                {
                    mealFound = FindComboMeal();
                }

                if (!mealFound)
                {
                    return CommandResult.Success;
                }

                OpsLogger.LogDetailFlow(() => "Combo Meals: Found a combo meal");

                foreach (AutoComboData data in mAutoComboData)
                {
                    data.SetPrice(OP, mMealSize, data.ComboMenuItem);
                }

                atLeastOneMealCreated = true;
                // atLeastOneMealCreated is already set before confirmation, so a meal the user
                // declines still counts as found.
                if (GetConfirmation(mComboToOrder, showAdditionalItemError) == false)
                {
                    break;
                }

                // Check if we are trying to combo a prev rnd items. Void not allowed
                // check must be made first, otherwise the system will complain that
                // an unauthorized discount is being applied, if the combo prevents
                // that type of discount.

                bool autoComboIncludesPrevRndDtl = AutoComboIncludesPrevRoundDtl();
                // Authorisation to combine previous-round items is asked for once per pass. It
                // must come before the order, so the coupon privilege is checked ahead of the
                // combo's discount rules.
                if (autoComboIncludesPrevRndDtl && !voidNotAllowedUserConfirmed)
                {
                    if (OP.CheckEmployeeTransAuth(TransactionPrivileges.VoidableCouponAllowed, EAuthorizationIds.VOID_NOT_ALLOWED_VOID) == false)
                    {
                        break;
                    }
                    voidNotAllowedUserConfirmed = true;
                }

                CS.SetFlagsToSortDetailAndCalcTotals();
                result = OrderComboMeal(mComboToOrder, autoComboIncludesPrevRndDtl);
                if (result.IsFailed)
                {
                    m_Diagnostics.Log("****Failed to create Combo Meal****");
                    m_Diagnostics.LogNewLine();
                    break;
                }

                iteration++;

                // Originals are removed only after the combo parent and its sides have been
                // ordered. The next loop then searches the reduced check.
                RemoveOriginalMenuItems();

                DumpDtlRecordsToLog("After deleting original MIs");
                m_Diagnostics.Log("Looking for the next Combo Meal");
                CS.ComboMeal.ResetComboMealStatus();
            }

            CS.ComboMeal.ResetComboMealStatus();
            return result;
        }

        private CommandResult FindWithUserChoice(ref bool mealFound, ref bool needToUpdateCheckDetailArea)
        {
            List<ComboAndAutoComboData> final = GetListOfMeals();

            if (final.Count == 0)
            {
                return CommandResult.Success;
            }

            int includeCount = 0;

            ComboAndAutoComboData comboData = FilterMealList(final, ref includeCount);

            // if there is only one meal to be selected, then just run with it without confirmation
            bool userConfirmation = CS.RvcParm.Confirm.NoConfirmAutoCombo == false;

            // With a single candidate it is used directly. Otherwise comboData stays as the last
            // non-excluded meal, which is used without a dialog when it is the only included one.
            // With several included meals the user is always asked.
            if (final.Count == 1)
            {
                comboData = final[0];
            }
            else if (includeCount == 1)
            {
                // only one meal will be available for selection so we don't need to display the selection dialog
            }
            else
            {
                userConfirmation = true;
            }

            if (userConfirmation)
            {
                if (needToUpdateCheckDetailArea)
                {
                    CS.SortCheckDetail();
                    needToUpdateCheckDetailArea = false;
                }

                CommandResult result = ShowComboMeals(OP, final, includeCount, out comboData);
                if (result.IsFailed)
                {
                    return result;
                }
            }
            mealFound = true;
            mComboToOrder = comboData.Combo;
            mMealSize = comboData.MealSize;
            mAutoComboData = comboData.Data;
            return CommandResult.Success;
        }

        internal static ComboAndAutoComboData FilterMealList(List<ComboAndAutoComboData> list, ref int includeCount)
        {
            ComboAndAutoComboData comboData = null;
            foreach (ComboAndAutoComboData temp in list)
            {
                // Excluded combos are skipped in the count, and the returned value is the last
                // included entry, or null when every entry is excluded.
                if (temp.Combo.ExcludeFromComboMealChoices)
                {
                    continue;
                }
                includeCount++;
                comboData = temp;
            }
            return comboData;
        }

        internal static DbCombo FilterMealList(List<DbCombo> list, ref int includeCount)
        {
            DbCombo combo = null;
            foreach (DbCombo temp in list)
            {
                if (temp.ExcludeFromComboMealChoices)
                {
                    continue;
                }
                includeCount++;
                combo = temp;
            }
            return combo;
        }

        /// <summary>
        /// Returns a list of all combos.  This only returns combos with main items that can be found.
        /// The list is sorted by priority with the highest priorities elements in it first.
        /// </summary>
        /// <returns>List of Combo Data meaning it has all the needed information (except Name) to call MenuItemOrderer.OrderByMenuItemNum.</returns>
        private List<ComboAndAutoComboData> GetListOfMeals()
        {
            List<ComboAndAutoComboData> list = new List<ComboAndAutoComboData>();

            foreach (DbCombo combo in GetCombosSortedByPriority())
            {
                // GetMainAndSideRequirements refills this list per combo. Each found meal copies
                // the entries into its own list, but the entries are shared objects.
                mAutoComboData.Clear();

                if (MealMayBeUsedForAutoCombo(combo) == false)
                {
                    continue;
                }
                mSearchCombo = combo;

                if (FindMeal(combo.AutoComboAlgorithm))
                {
                    ComboAndAutoComboData data = new ComboAndAutoComboData();
                    data.Combo = combo;
                    data.MealSize = mMealSize;

                    data.Data = new System.Collections.Generic.List<AutoComboData>();
                    foreach (AutoComboData autoComboData in mAutoComboData)
                        data.Data.Add(autoComboData);

                    list.Add(data);
                }
            }
            return list;
        }

        private bool FindComboMeal()
        {
            foreach (DbCombo combo in GetCombosSortedByPriority())
            {
                if (FindComboMeal(combo))
                {
                    return true;
                }
            }
            return false;
        }

        private bool FindComboMeal(DbCombo combo)
        {
            m_Diagnostics.LogNewLine();
            m_Diagnostics.Log(string.Format("Checking Combo Meal #{0}", combo.ObjectNumber));
            mAutoComboData.Clear();

            if (MealMayBeUsedForAutoCombo(combo) == false)
            {
                return false;
            }

            mSearchCombo = combo;

            if (FindMeal(combo.AutoComboAlgorithm))
            {
                m_Diagnostics.LogNewLine();
                m_Diagnostics.Log("Combo meal found");
                mComboToOrder = combo;
                return true;
            }

            return false;
        }

        private bool FindMeal(ComboAlgorithm algorithm)
        {
            // This is cleared for every combo, so a best deal saved while checking an earlier
            // combo is never compared with this one.
            mSavedBestDealCombo = null;

            if (mSearchCombo.SizedComboMeal)
            {
                if (algorithm == ComboAlgorithm.ComboAlgorithmFirstFound)
                {
                    return FindSizedMealNoBestDeal();
                }
                else
                {
                    return FindSizedComboMealByBestDeal();
                }
            }
            // must be un-sized
            else
            {
                if (algorithm == ComboAlgorithm.ComboAlgorithmFirstFound)
                {
                    return FindUnSizedMealNoBestDeal();
                }
                else
                {
                    return FindUnSizedComboMealByBestDeal();
                }
            }
        }

        private bool FindUnSizedMealNoBestDeal()
        {
            m_Diagnostics.Log("Unsized Meal");

            // first found recognition
            mMealSize = COMBO_MEAL_SIZE.NotSized;

            foreach (int seat in mOpenSeats)
            {
                if (FindTheMeal(COMBO_MEAL_SIZE.NotSized, seat))
                {
                    return (true);
                }
            }
            return false;
        }

        private bool FindSizedMealNoBestDeal()
        {
            m_Diagnostics.Log("Sized Meal");

            // first found recognition
            foreach (int seat in mOpenSeats)
            {
                foreach (COMBO_MEAL_SIZE mealSize in ComboMealSizes)
                {
                    mMealSize = mealSize;
                    if (FindTheMeal(mealSize, seat))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool FindSizedComboMealByBestDeal()
        {
            bool meal_found = false;

            foreach (int seat in mOpenSeats)
            {
                foreach (COMBO_MEAL_SIZE mealSize in ComboMealSizes)
                {
                    mMealSize = mealSize;
                    if (FindTheMeal(mealSize, seat))
                    {
                        meal_found = true;
                        SaveIfBestDealForThisComboMeal(mealSize);
                    }
                }
            }

            RestoreBestDealForThisCombo();

            return meal_found;
        }

        private bool FindUnSizedComboMealByBestDeal()
        {
            bool meal_found = false;
            mMealSize = COMBO_MEAL_SIZE.NotSized;

            foreach (int seat in mOpenSeats)
            {
                if (FindTheMeal(COMBO_MEAL_SIZE.NotSized, seat))
                {
                    meal_found = true;
                    SaveIfBestDealForThisComboMeal(COMBO_MEAL_SIZE.NotSized);
                }
            }

            RestoreBestDealForThisCombo();

            return meal_found;
        }

        private bool FindTheMeal(COMBO_MEAL_SIZE mealSize, int seatNum)
        {
            if (mAutoComboData.Count == 0)
            {
                return false;
            }
            bool foundAll = true;

            // Either the combo or the revenue centre setting can allow items from previous rounds,
            // but on-the-fly recognition always limits the search to the current round.
            bool allowPrevRoundAutoCombo = mSearchCombo.AllowPrevRoundAutoCombo || CS.RvcParm.General.AllowPrevRndAutoCombo;
            if (OnTheFly == true)
            {
                allowPrevRoundAutoCombo = false;
            }

            MenuItemList menuItemList = CS.GuestCheck.Detail.GetCurrentRoundActiveMenuItemNonComboList;

            if (allowPrevRoundAutoCombo == true)
            {
                menuItemList = CS.GuestCheck.Detail.GetActiveMenuItemNonComboMealList;
            }

            ClearFoundSideItems();

            // looking for all main/side combo meal items
            foreach (AutoComboData autoData in mAutoComboData)
            {
                m_Diagnostics.LogNewLine();
                m_Diagnostics.Log(string.Format("Looking for main/side {0}", autoData.SideNumber));

                if (mSearchList != null)
                {
                    // An explicit search list takes the place of the check detail, limited to the
                    // seat being tried.
                    foreach (var miDtl in mSearchList.FindAll(x => x.Seat == seatNum))
                    {
                        // The loop stops at the first item that fills this side, which happens
                        // only when FoundBestSideMatch returns true, i.e. on a default item under
                        // first-found. Otherwise every candidate is looked at and the best one
                        // kept.
                        if (ReturnedItemsOnly == miDtl.Return && FoundBestSideMatch(autoData, miDtl))
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // Try and find the side item
                    foreach (DbMenuItemDetail miDtl in menuItemList(seatNum))
                    {
                        if (ReturnedItemsOnly == miDtl.Return && FoundBestSideMatch(autoData, miDtl))
                        {
                            break;
                        }
                    }
                }

                // Any side left unmatched fails the whole meal for this seat and size.
                if (autoData.Found == false)
                {
                    foundAll = false;
                    break;
                }
            }    // each sidenumber

            return (foundAll);
        }

        private void ClearFoundSideItems()
        {
            foreach (AutoComboData autoData in mAutoComboData)
            {
                autoData.ClearFoundItems();
            }
        }

        /// <summary>
        /// Store the best deal for use so that multiple combo meals can be sorted by which one equals the
        /// cheapest combo item.  This is used by by this class to return the best values.  So if we sort by 
        /// cheapest then we want to find the combo meal were the price is the cheapest.  If the comparison 
        /// algorithm is set for greatest we save off the combo meal that gives us the greatest price and selection 
        /// warrants.
        /// </summary>
        private void SaveIfBestDealForThisComboMeal(COMBO_MEAL_SIZE mealSize)
        {
            // First time always win.  Save off this one knowing it's the latest and greatest.
            if (mSavedBestDealCombo == null)
            {
                SaveBestDealforThisCombo();
                return;
            }

            // Keep track of prices of the items saved on saved matches and the new matches.
            // Than compare them.
            decimal savedPriceFoundsTotal = 0;
            decimal newPriceFoundsTotal = 0;
            foreach (AutoComboData autoData in mAutoComboData)
            {
                // track the new combo (let run old way first so we don't use uninitialized list my accident)
                if (autoData.MiDtl != null)
                {
                    // Abs is used so that returned items, whose totals are negative, are compared
                    // by size the same way as ordinary sales.
                    newPriceFoundsTotal += System.Math.Abs(autoData.MiDtl.Total);
                }

                // track the saved combo (let run old way first so we don't use uninitialized list my accident)
                if (autoData.SavedBestDealMiDtl != null)
                {
                    savedPriceFoundsTotal += System.Math.Abs(autoData.SavedBestDealMiDtl.Total);
                }
            }

            // Compare the prices of the two combined totals using the logic for the
            // algorithm we're using.
            bool foundBetterDeal = false;
            if (mSearchCombo.AutoComboAlgorithm == ComboAlgorithm.ComboAlgorithmSortByCheapest)
            {
                // With the cheapest algorithm, a larger total of the separately ordered items
                // counts as the better deal, because a combo that absorbs the more expensive items
                // leaves the guest paying less.
                foundBetterDeal = (newPriceFoundsTotal > savedPriceFoundsTotal);
            }
            else
            {
                // Must be greatest algorithm
                foundBetterDeal = (savedPriceFoundsTotal > newPriceFoundsTotal);
            }

            if (foundBetterDeal)
            {
                SaveBestDealforThisCombo();
            }
        }

        private void SaveBestDealforThisCombo()
        {
            // The first item will be the "Best deal yet". 
            mSavedBestDealCombo = mSearchCombo;
            mSavedBestDealMealSize = mMealSize;

            foreach (AutoComboData autoData in mAutoComboData)
            {
                autoData.SavedBestDealMiDtl = autoData.MiDtl;
                autoData.SavedBestDealComboMenuItem = autoData.ComboMenuItem;
            }
        }

        private void RestoreBestDealForThisCombo()
        {
            mMealSize = mSavedBestDealMealSize;
            foreach (AutoComboData autoData in mAutoComboData)
            {
                // This copies the saved best match back over the last one tried, so the ordering
                // code sees the best deal and not whatever the search visited last. When nothing
                // was saved, these become null.
                autoData.MiDtl = autoData.SavedBestDealMiDtl;
                autoData.ComboMenuItem = autoData.SavedBestDealComboMenuItem;
            }
        }

        private bool FoundBestSideMatch(AutoComboData autoData, DbMenuItemDetail miDtl)
        {
            if (miDtl.CanBeUsedInAutoComboMeal == false)
            {
                return false;
            }

            if (miDtl.AffectsServiceCharge(CS.GuestCheck))
            {
                return false;
            }

            // matches here can only be selected off the main item
            if (autoData.IsMain == true)
            {
                // When a main item was supplied, only that detail line may fill the main side.
                if (mSearchMainMi != null && miDtl.DetailLink != mSearchMainMi.DetailLink)
                {
                    return false;
                }
            }

            DbComboGroupMenuItem comboMenuItemDef = GetComboMenuItemDef(autoData, miDtl, mMealSize);
            if (comboMenuItemDef == null)
            {
                return false;
            }

            if (autoData.BetterDealAlreadyFound(miDtl, mSearchCombo.AutoComboAlgorithm))
            {
                return false;
            }

            // not finding its own better match will cause an undefined defaults price to be used if possible
            // Currently we don't search for the best sales history of combos because defaults and sizing pricing
            // overrides our ability to use sales history alone to assign price. Changing this behavior would be
            // more logical, but requires changes to sized pricing calculations, and default pricing
            if (mSearchCombo.AutoComboAlgorithm == ComboAlgorithm.ComboAlgorithmFirstFound)
            {
                // Under first-found, once a side already holds an item, only a default item may
                // replace it.
                if (autoData.MiDtl != null)
                {
                    if (ComboMealsHelper.IsComboMealDefault(comboMenuItemDef, CS, mMealSize) == false)
                    {
                        m_Diagnostics.Log(string.Format("Skipping: {0} - already have the main/side item", autoData.MiDtl.SafeExpandedName));
                        return false;
                    }
                }
            }

            // too few sales can cause AutoCombo to fail because the side can't satisfy two combo items
            if (QuantityRequirementsOk(miDtl, comboMenuItemDef.Quantity) == false)
            {
                m_Diagnostics.Log(string.Format("Rejecting: {0} insufficient sales count", miDtl.SafeExpandedName));
                return false;
            }

            if (MenuItemAlreadyFullyUsed(comboMenuItemDef, miDtl))
            {
                m_Diagnostics.Log("rejecting - insufficient sales quantity");
                return false;
            }

            m_Diagnostics.Log(string.Format("Found main/side item: {0}", miDtl.SafeExpandedName));

            autoData.SaveMainOrSideInformation(comboMenuItemDef, miDtl);

            // if the combo is sorted by defaults found assume that we found all we need
            if (mSearchCombo.AutoComboAlgorithm == ComboAlgorithm.ComboAlgorithmFirstFound)
            {
                if (ComboMealsHelper.IsComboMealDefault(comboMenuItemDef, CS, mMealSize) == true)
                {
                    return (true);
                }
            }

            return false;
        }

        private void ConsolidateAutoComboSides(List<AutoComboData> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                list[i].RepeatedSideCount = 1;
            }

            // Consolidation runs only for on-the-fly recognition; otherwise every side keeps a
            // count of 1 and its own price.
            if (OnTheFly == false)
            {
                return;
            }

            for (int i = 0; i < list.Count - 1; i++)
            {
                // Merging only compares neighbours, so two sides drawn from the same detail line
                // are folded together only when they sit next to each other in the list. The i--
                // re-checks the same index against the item that has moved up after RemoveAt.
                if (list[i].MiDtl.DetailLink == list[i + 1].MiDtl.DetailLink)
                {
                    list[i].RepeatedSideCount++;
                    list[i].Price += list[i + 1].Price;
                    list.RemoveAt(i + 1);
                    i--;
                }
            }
        }

        /// OrderComboMeal() can be called multiple times for multiple combos.  Ordering message that can only 
        /// be ordered once has been moved to PerformComboMealAutoComboActions
        private CommandResult OrderComboMeal(DbCombo comboDef, bool includesPreviousRoundItems)
        {
            m_Diagnostics.LogNewLine();
            m_Diagnostics.Log(string.Format("Ordering Combo Meal #{0}", comboDef.ObjectNumber));
            m_Diagnostics.LogNewLine();

            if (includesPreviousRoundItems)
            {
                MovePreviousRoundItemsToCurrentRound();
            }

            OpsLogger.LogDetailFlow(() => "Combo Meals: Ordering an auto combo meal.");

            DumpDtlRecordsToLog("Before autocombo MI");

            // order the parent item
            var meInfo = new MenuItemNumberParameters(comboDef.MenuItemMasterObjNum, 1);
            meInfo.ComboMeal.AutogeneratedItem = true;
            CheckDetailItem lastItem = CS.GuestCheck.Detail.GetLastItem();

            int originalDetailCount = CS.GuestCheck.Detail.Count;

            mTransactionState.Set(CS, mAutoComboData[0].MiDtl);

            CommandResult result = MenuItemOrderer.OrderByMenuItemNum(OP, new KeyboardData(), meInfo);
            if (result.IsFailed)
            {
                return result;
            }

            // The combo parent is taken to be the last detail item after ordering.
            // CheckComboParentAdded rejects anything that is not a combo parent.
            DbMenuItemDetail comboParent = CS.GuestCheck.Detail.GetLastItem() as DbMenuItemDetail;

            if (comboParent != null)
            {
                comboParent.AutoComboOnTheFly = OnTheFly;
            }

            result = CheckComboParentAdded(comboParent, originalDetailCount);
            if (result.IsFailed)
            {
                // On failure, detail added after originalDetailCount is rolled back, so the check
                // stays unchanged.
                ComboMealsHelper.RestoreCheckDetail(CS, originalDetailCount);
                CS.ComboMeal.ResetComboMealStatus();
                return result;
            }

            CS.ComboMeal.ResetComboMealStatus();

            //point the sales history records to the main menu item instead of the combo parent.
            if (mAutoComboData.Count > 0)
            {
                // For a current-round main item, the parent is moved in front of the main item's
                // position, so the detail stays grouped there and not at the end.
                if (mAutoComboData[0].MiDtl.PrevRnd == false)
                {
                    for (int k = 0; k < CS.GuestCheck.Detail.Items.Count; k++)
                    {
                        if (CS.GuestCheck.Detail.Items[k] == mAutoComboData[0].MiDtl)
                        {
                            CS.GuestCheck.Detail.Items.Remove(comboParent);
                            CS.GuestCheck.Detail.Items.Insert(k, comboParent);
                            break;
                        }
                    }
                }
            }

            ConsolidateAutoComboSides(mAutoComboData);

            // Loop through each of the menu items in the auto combo process, order it and update the price with 
            // the combo price.  In future updates we will need to know the combo level to pick proper pricing.

            foreach (AutoComboData data in mAutoComboData)
            {
                CS.ComboMeal.State.CurrentSide.Set(data);
                DumpDtlRecordsToLog("Before main or side item");
                result = ComboMealsHelper.OrderMenuItemAndCondiments(CS, data, comboParent, false);
                if (result.IsFailed)
                {
                    break;
                }
            }
            DumpDtlRecordsToLog("After all autocombo MIs");

            if (result.IsFailed)
            {
                ComboMealsHelper.RestoreCheckDetail(CS, originalDetailCount);
                return result;
            }

            // For all autocombos that have found some or possibly all items in previous round,
            // add the void not allowed flags so they won't be voidable. This is used to keep the
            // user from being able to void out an auto combo meal where there is a coupon used.
            if (includesPreviousRoundItems)
            {
                // Previous-round lines pulled into a combo are marked not voidable, so a coupon
                // meal cannot be voided apart.
                foreach (CheckDetailItem det_itm in comboParent.GetFlattenedList())
                {
                    det_itm.LiVoidNotAllowed = true;
                } //each level under combo
            }

            ComboMealsHelper.ConsolidateComboMealRepeatedSides(OP, comboParent);

            return result;
        }

        protected bool MenuItemAlreadyFullyUsed(DbComboGroupMenuItem combo_menu_item_def, DbMenuItemDetail miDtl)
        {
            int yet_needed = 0;
            foreach (AutoComboData data in mAutoComboData)
            {
                if (data.Found == true)
                {
                    if (data.MiDtl.DetailLink == miDtl.DetailLink)
                    {
                        yet_needed += data.ComboMenuItem.Quantity;
                    }
                }
            }

            // Example: a line of quantity 2 already used by one side of quantity 1 cannot also
            // fill a side of quantity 2, because 1 + 2 > 2.
            if ((yet_needed + combo_menu_item_def.Quantity) > System.Math.Abs(miDtl.Numerator))
            {
                return true;
            }

            return false;
        }

        protected bool MayBeUsedForAutoCombo(DbCombo combo_def, ComboMealDiagnostics m_Diagnostics)
        {
            if (combo_def.NoAutoCombo)
            {
                m_Diagnostics.Log("--Skipping - not configured for autocombo recognition");
                return false;
            }

            if (combo_def.MainItemComboGroupObjNum == 0)
            {
                m_Diagnostics.Log("--Skipping - main item not configured");
                return false;
            }
            return true;
        }

        protected bool QuantityRequirementsOk(DbMenuItemDetail miDtl, int quantity)
        {
            if (System.Math.Abs(miDtl.Numerator) < quantity)
            {
                return false;
            }

            return true;
        }

        internal static CommandResult PromptForComboMeal(OpsProcessor OP, List<DbCombo> list, int includeCount, out DbCombo combo)
        {
            combo = null;
            bool showAll = (includeCount == 0);   // if user excludes all from the list then we'll toggle to SHOW ALL

            // we have to reselect to cache the menu items to be displayed
            SelectionRequest request = new SelectionRequest();
            request.Init(OP.Text, ETitlesIds.COMBO_MEAL, EPromptsIds.WHICH_COMBO_MEAL);
            request.ShowNumericButtons = false;

            int number = 1;
            List<DbCombo> shown = new List<DbCombo>();
            foreach (DbCombo temp in list)
            {
                if (showAll || !temp.ExcludeFromComboMealChoices)
                {
                    request.Add(number++, temp.Name);
                    shown.Add(temp);
                }
            }

            if (request.Entries.Count == 0)
            {
                // When nothing can be listed, the first combo is returned without a prompt; an
                // empty list would throw here.
                combo = list[0];
                return CommandResult.Success;
            }

            request.PreSelectFirstEntry();

            if (OP.RunRequest(request) == false)
            {
                return CommandResult.Cancelled;
            }

            if (request.SelectedEntry == null)
            {
                return CommandResult.Cancelled;
            }

            // A selected number outside the list leaves combo null but still returns success.
            if (request.SelectedEntry.Number > 0 && request.SelectedEntry.Number <= shown.Count)
            {
                combo = shown[(int)request.SelectedEntry.Number - 1];
            }

            return CommandResult.Success;
        }

        private CommandResult GetMainAndSideRequirements(DbCombo combo_def)
        {
            DbComboGroup prevGroup = null;

            this.mAutoComboData.Clear();

            int ws_rvc_id = (int)this.OP.CurrentWsRvcId;   // local var for native method marshaling

            // Sort sides by side sequence to avoid issues with out of sequence cache recall
            var comboSides = this.DS.ReadComboSidesByComboId(ws_rvc_id, combo_def.ComboID).OrderBy(x => x.SideNumber);

            foreach (DbComboSide combo_side in comboSides)
            {
                DbComboGroup combo_group_def = this.DS.ReadComboGroupByNum(ws_rvc_id, combo_side.ComboGroupObjNum);
                // A missing group cancels the whole combo only for the main side, number 0. Any
                // other side with a missing group is dropped.
                if (combo_group_def == null)
                {
                    if (combo_side.SideNumber == 0)  // there must be a main item
                    {
                        return CommandResult.Cancelled;
                    }
                    else
                    {
                        continue;   // skip this group
                    }
                }

                // A side count of zero or less is treated as 1. A count of 50 or more cancels the
                // combo.
                int sideCount = System.Math.Max(1, combo_side.SideCount);
                if (sideCount >= 50)
                {
                    return CommandResult.Cancelled;
                }

                short sideNumber = combo_side.SideNumber;
                if (prevGroup != null)
                {
                    // Consecutive sides that use the same group share the previous side number, so
                    // they are treated as repeats of one side.
                    if (prevGroup.ComboGroupID == combo_group_def.ComboGroupID)
                    {
                        sideNumber = mAutoComboData[mAutoComboData.Count - 1].SideNumber;
                    }
                }

                List<DbComboGroupMenuItem> list = this.DS.ReadComboGroupMenuItemsByGroup(ws_rvc_id, combo_group_def.ComboGroupID);
                if ((list == null) || (list.Count == 0))
                {
                    return CommandResult.Cancelled;
                }

                AutoComboData[] data = CommonUtils.CreateArrayAndInitialize<AutoComboData>(sideCount);
                for (int i = 0; i < sideCount; i++)
                {
                    data[i].SideId = (int)combo_side.ComboSideID;
                    data[i].SideNumber = sideNumber;
                    data[i].SideIteration = (short)(i);
                    data[i].ComboGroup = combo_group_def;
                    data[i].GroupMenuItems = list;
                }
                this.mAutoComboData.AddRange(data);

                prevGroup = combo_group_def;
            }

            if (this.mAutoComboData.Count == 0)
            {
                return CommandResult.Cancelled;
            }

            return CommandResult.Success;
        }

        private bool MealMayBeUsedForAutoCombo(DbCombo combo)
        {
            if (this.MenuItemHasRequiredCondiments(combo.MenuItemMasterObjNum))
            {
                m_Diagnostics.Log("--Skipping - has required condiments");
                return false;
            }

            if (this.GetMainAndSideRequirements(combo).IsFailed)
            {
                return false;
            }

            return true;
        }

        private List<DbCombo> GetCombosSortedByPriority()
        {
            List<DbCombo> list = new List<DbCombo>();

            int ws_rvc_id = (int)this.OP.CurrentWsRvcId;   // local var for native method marshaling

            DbCollection<DbCombo> combos = this.DS.ReadAllComboMeals(ws_rvc_id);
            foreach (DbCombo combo in combos)
            {
                if (this.MayBeUsedForAutoCombo(combo, m_Diagnostics))
                {
                    list.Add(combo);
                }
            }

            // sort by priority
            list.Sort(new SortComboByPriority());

            return list;
        }

        internal decimal GetPrice(MenuItemDefID menuItemDefID, int menuLevel, ref bool foundPrice)
        {
            int ws_rvc_id = (int)this.OP.CurrentWsRvcId;   // local var for native method marshaling

            DbCollection<DbMenuItemPrice> prices = this.DS.ReadMenuItemPricesByDefCached(ws_rvc_id, menuItemDefID);
            foreach (DbMenuItemPrice price in prices)
            {
                // The first price at level 0 or at the requested level wins, so the result depends
                // on the order in which the prices come back.
                if ((price.MenuLvlIndex == 0) || (price.MenuLvlIndex == menuLevel))
                {
                    foundPrice = true;
                    return price.Price;
                }
            }

            foundPrice = false;
            return decimal.Zero;
        }

        protected bool GetConfirmation(DbCombo pComboDef, bool needToUpdateCheckDetailArea)
        {
            // This is an AutoCombo for a single new item.  Returns success or failure.
            if ((CS.RvcParm.Confirm.NoConfirmAutoCombo == true) || (ConfirmationRequired == false))
            {
                return (true);
            }
            else if ((ShowMealChoices == true) && OP.CheckSession.RvcParm.General.ShowAutoComboMealChoices)
            {
                return (true);
            }

            // set this up so that it has consistency with other cases
            if (needToUpdateCheckDetailArea)
            {
                CS.SortCheckDetail();
            }
            ComboAndAutoComboData data = new ComboAndAutoComboData();
            data.Combo = pComboDef;
            data.Data = mAutoComboData;
            List<ComboAndAutoComboData> list = new List<ComboAndAutoComboData>(1);
            list.Add(data);

            ComboAndAutoComboData comboData;
            CommandResult result = ShowComboMeals(OP, list, 1, out comboData);
            if (result.IsFailed)
            {
                return false;
            }
            return true;
        }

        protected CommandResult ShowComboMeals(OpsProcessor OP, List<ComboAndAutoComboData> list, int includeCount, out ComboAndAutoComboData combo)
        {
            combo = null;
            bool showAll = (includeCount == 0);   // if user excludes all from the list then we'll toggle to SHOW ALL

            // we have to reselect to cache the menu items to be displayed
            SelectionRequest selRequest = new SelectionRequest();
            OpsComboSelectionRequest request = new OpsComboSelectionRequest();
            request.TranslatableTitle = new TransTextString(ETitlesIds.COMBO_MEAL, OP.Text);
            request.TranslatablePrompt = new TransTextString(EPromptsIds.WHICH_COMBO_MEAL, OP.Text);
            request.TranslatableMenuItemHeader = new TransTextString(ETitlesIds.MENU_ITEM, OP.Text);

            int entryNumber = 1;
            List<ComboAndAutoComboData> shown = new List<ComboAndAutoComboData>();
            List<ComboMealItemsList> comboMealItems = new List<ComboMealItemsList>();
            List<ComboMealItemsList> savings = new List<ComboMealItemsList>();

            // list has all of the combos.
            foreach (ComboAndAutoComboData candidate in list)
            {
                if (showAll || !candidate.Combo.ExcludeFromComboMealChoices)
                {
                    // show the name of the combo.
                    selRequest.Add(entryNumber, candidate.Combo.Name);
                    shown.Add(candidate);

                    // get the menu items
                    // also calculate the savings of the combo over ala carte
                    FillComboMenuItems(candidate, comboMealItems, savings, entryNumber);
                    entryNumber++;
                }
            }

            foreach (SelectionRequestEntry ent in selRequest.Entries.Values)
            {
                ent.OpsRequest = request;
                if (ent.IsSelected)
                {
                    request.SelectedEntry = ent;
                }
                request.Entries.Add(ent);
            }
            request.UnRefinedComboMealItemsList = comboMealItems;
            request.UnRefinedSavingsList = savings;

            if (request.Entries.Count == 0)
            {
                combo = list[0];
                return CommandResult.Success;
            }

            request.PreSelectFirstEntry();
            if (OP.RunRequest(request) == false)
            {
                return CommandResult.Cancelled;
            }

            if (request.ResultingSelectedEntry == null)
            {
                return CommandResult.Cancelled;
            }

            // dialog numbers index the shown entries, since entryNumber counts shown entries alone.
            if (request.ResultingSelectedEntry.Number > 0 && request.ResultingSelectedEntry.Number <= shown.Count)
            {
                combo = shown[(int)request.ResultingSelectedEntry.Number - 1];
            }

            return CommandResult.Success;
        }

        /// Calculate the alacarte vs combo meal savings here.
        /// X&Y list of string
        public void FillComboMenuItems(ComboAndAutoComboData comboData, List<ComboMealItemsList> comboMealItems, List<ComboMealItemsList> savings, int number)
        {
            decimal comboPrice = 0;
            decimal savingsPrice = 0;

            // Set the combo meal price. Only one total now
            GetComboMealParentPrice(comboData.Combo, comboData.Data, out comboPrice);

            // Loop through each of the items and display the name and price for the combo data
            foreach (AutoComboData itemData in comboData.Data)
            {
                // update the pricing information for this meal size
                itemData.SetPrice(OP, comboData.MealSize, itemData.ComboMenuItem);

                // The price of the item that the combo points to is the combo item parent's price
                // We'll use this price to populate the combo UI information
                comboPrice += itemData.Price;

                // This is the price of this side alacarte price that the drop down will display
                decimal sidePriceAlaCarte = GetAlaCartePrice(itemData.MiDtl, itemData.ComboMenuItem.Quantity);

                foreach (DbMenuItemDetail cond in itemData.MiDtl.GetFlattenedCondiments())
                {
                    if (cond.Total != 0)
                    {
                        decimal aCondPrice = GetAlaCartePrice(cond, itemData.ComboMenuItem.Quantity);
                        sidePriceAlaCarte += aCondPrice;
                        comboPrice += aCondPrice;
                    }
                }
                savingsPrice += sidePriceAlaCarte;

                ComboMealItemsList list = new ComboMealItemsList(itemData.MiDtl.SafeExpandedName,
                    OP.CurrencyToString(sidePriceAlaCarte), number);
                comboMealItems.Add(list);
            }
            if (ReturnedItemsOnly)
            {
                // For returned items the combo price is negated, so the savings line compares like
                // with like against negative à la carte totals.
                comboPrice = -comboPrice;
            }

            // add the combo cost
            ComboMealItemsList comboCostLine = new ComboMealItemsList(comboData.Combo.Name.GetText(OP.CurrentLangId), OP.CurrencyToString(comboPrice), number);
            savings.Add(comboCostLine);

            // Add the displayed savings in
            ComboMealItemsList savingsLine = new ComboMealItemsList(OP.Text.GetString(EPromptsIds.COMBO_SAVINGS, OP.CurrentLangId), OP.CurrencyToString(savingsPrice - comboPrice), number);
            savings.Add(savingsLine);
        }

        /// Add all the remaining Sides for the request dialog.
        /// Also keep an updated total of the combo so 
        /// X&Y list of string to build
        private decimal AddSidesToRequestAndSumPrices(OpsAutoComboRequest request, ref decimal comboPrice)
        {
            decimal alacartePriceTotal = 0;

            // Loop through each of the items and display the name and price for the combo data
            foreach (AutoComboData itemData in mAutoComboData)
            {
                comboPrice += itemData.Price;

                // This is the price of this side that the drop down will display
                decimal sidePrice = GetAlaCartePrice(itemData.MiDtl, itemData.ComboMenuItem.Quantity);

                foreach (DbMenuItemDetail cond in itemData.MiDtl.GetFlattenedCondiments())
                {
                    if (cond.Total != 0)
                    {
                        decimal aCondPrice = GetAlaCartePrice(cond, itemData.ComboMenuItem.Quantity);
                        sidePrice += aCondPrice;
                        comboPrice += aCondPrice;
                    }
                }
                alacartePriceTotal += sidePrice;

                ListItems sideItem = new ListItems(itemData.MiDtl.SafeExpandedName, OP.CurrencyToString(sidePrice));
                request.ItList.Add(sideItem);
            }

            return alacartePriceTotal;
        }

        // This calculates the combo total price
        private void GetComboMealParentPrice(DbCombo pComboDef, List<AutoComboData> data, out decimal comboPrice)
        {
            // get price of the combo menu item.
            // Combo items menu definition might say sizes are sent up.  The level is only correct when the combo item itself is picked.
            DbMenuItemMaster miMasterRec = DS.ReadMenuItemMasterByNum(pComboDef.MenuItemMasterObjNum);
            comboPrice = 0;
            foreach (DbMenuItemDefinition miDef in DS.ReadMenuItemDefsByMaster((int)OP.CurrentWsRvcId, miMasterRec.MenuItemMasterID))
            {
                // The level of the first item prices the whole combo. Only the first definition
                // enabled at that level with an existing class is used; comboPrice stays 0 when
                // none matches.
                int levelToUse = data[0].MiDtl.MainMenuLvlIndex; // first menu item's level is used for everything, even for subsequent sides
                int subLevel = data[0].MiDtl.SubMenuLvlIndex;

                if (miDef.MainLevels.CheckBit(levelToUse))  // is item defined for this level
                {
                    DbMenuItemClass classDef = DS.ReadMenuItemClassByNum((int)OP.CurrentWsRvcId, miDef.MenuItemClassObjNum);
                    if (classDef != null)
                    {
                        // Classes that map price to the sub-level use the sub-level index in place
                        // of the main level.
                        int levelForPrice = classDef.MapPriceToSublvl ? subLevel : levelToUse;
                        bool foundPrice = false;
                        comboPrice = GetPrice(miDef.MenuItemDefID, levelForPrice, ref foundPrice);

                        break;
                    }
                }
            }
        }

        private decimal GetAlaCartePrice(DbMenuItemDetail miDtl, int sideQuantity)
        {
            decimal alacarteMenuItemPrice = miDtl.Total;

            // don't leave multiple side quantities without a price for reporting
            if (Math.Abs(miDtl.Numerator) > 1)
            {
                // Example: a line of 3 totalling 6.00 is 2.00 each, and a side quantity of 2 then
                // gives 4.00.
                alacarteMenuItemPrice /= Math.Abs(miDtl.Numerator);
            }

            // all quantities of a side are comboed, so we want a full menu item's price
            // counting each side
            if (sideQuantity > 1)
            {
                alacarteMenuItemPrice *= sideQuantity;
            }

            return alacarteMenuItemPrice;
        }

        private CommandResult CheckComboParentAdded(DbMenuItemDetail comboParentMiDetail, int originalDetailCount)
        {
            if (CS.ComboMeal.State.State != COMBO_STATE.COMBO_ORDER_PENDING)
            {
                return new CommandResult(EErrorIds.COMBO_MEAL_INIT_FAILED);
            }
            if (comboParentMiDetail == null || !comboParentMiDetail.IsComboMealParent)
            {
                return new CommandResult(EErrorIds.COMBO_MEAL_INIT_FAILED);
            }
            // comboed item could have required list forced by menu system, we want to ignore that
            if (ComboMealsHelper.CondimentRequired(OP, comboParentMiDetail))
            {
                return new CommandResult(EErrorIds.COMBO_MEAL_INIT_FAILED);
            }
            return CommandResult.Success;
        }

        protected void RemoveOriginalMenuItems()
        {
            OpsLogger.LogDetailFlow(() => "Combo Meals: Removing original menu items.");
            foreach (AutoComboData data in this.mAutoComboData)
            {
                CheckDetailItem itemToDelete = data.MiDtl as CheckDetailItem;
                CS.KdsState.UpdateOnVoid(itemToDelete);

                // RepeatedSideCount is above 1 only after ConsolidateAutoComboSides merged
                // adjacent sides on the same detail line; the amount removed is that count times
                // the combo item quantity, e.g. 2 merged sides of quantity 1 remove 2 from the
                // line.
                int quantityToDelete = data.RepeatedSideCount > 1 ? data.RepeatedSideCount : 1;
                quantityToDelete = quantityToDelete * data.ComboMenuItem.Quantity;

                DbMenuItemDetail update = ComboMealsHelper.DeleteOrReduceMenuItemDetail(CS, data.MiDtl, quantityToDelete);

                // remove this autoData item from the list of MIs supplied to autocombo
                if (mSearchList != null)
                {
                    for (int i = 0; i < mSearchList.Count; i++)
                    {
                        // Matching is by SortIndex because the detail object may have been
                        // replaced. A fully deleted line is removed from the list, and a reduced
                        // one is swapped for the updated line.
                        if (mSearchList[i].SortIndex == data.MiDtl.SortIndex)
                        {
                            if (update == null)
                            {
                                mSearchList.RemoveAt(i);
                                i--;
                            }
                            else
                            {
                                mSearchList[i] = update;
                            }
                        }
                    }
                }
            } // each sidenumber
        }

        protected void MovePreviousRoundItemsToCurrentRound()
        {
            for (int i = 0; i < mAutoComboData.Count; i++)
            {
                var data = mAutoComboData[i];
                if (data.MiDtl.PrevRnd)
                {
                    var copyParams = new CopyItemParameters();
                    copyParams.SetForVoid(); // marks for void and moves to the current round
                    // The moved copy replaces the side's item. Other sides that point to the same
                    // original are re-pointed through the shared sort index.
                    data.MiDtl = CS.GuestCheck.Detail.MoveToCurrentRound(data.MiDtl, CS.GuestCheck, copyParams, false, true) as DbMenuItemDetail;
                    FixupOtherSidesAfterMenuItemMovedToCurrentRound(data);
                }
            }
        }

        private void FixupOtherSidesAfterMenuItemMovedToCurrentRound(AutoComboData data)
        {
            // there may be other sides to the same MI that need updating
            for (int j = 0; j < mAutoComboData.Count; j++)
            {
                var otherData = mAutoComboData[j];
                // The copy made when moving to the current round keeps the original SortIndex,
                // which is why that index identifies every side taken from the same line.
                if (otherData.MiDtl.SortIndex == data.MiDtl.SortIndex) // same DtlLink as original item
                {
                    otherData.MiDtl = data.MiDtl;
                }
            }
        }

        private bool AutoComboIncludesPrevRoundDtl()
        {
            foreach (AutoComboData data in mAutoComboData)
            {
                if (data.MiDtl.PrevRnd)
                {
                    return true;
                }
            }
            return false;
        }

        protected bool MenuItemHasRequiredCondiments(long miMasterObjNum)
        {
            return false;
        }

        private void DumpDtlRecordsToLog(string reason)
        {
        }
    }

    #endregion
}
