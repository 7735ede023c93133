/*
 * Handles the combo key. It takes the selected item, or else the last parent item, checks that the
 * item can start a combo meal, and then either hands it to automatic combo recognition or picks a
 * combo definition itself and starts ordering that meal. RunCommand wraps Execute between saving
 * and restoring the transaction state. Execute checks the item and calls ComboIt, which picks the
 * combo through ReadHighestPriorityUsableComboMeal, MenuItemSatisfiesMainGroupRequirement and
 * ComboUsable. It then orders the combo parent with its main item and starts the combo session on
 * CS.ComboMeal.
 */
namespace Elmetor.Ops.CommandHandlers
{
    using Elmetor.Ops.ComboMeal;
    using Elmetor.Ops.Common;
    using Elmetor.Ops.OpsText;
    using Elmetor.PosCore.DataStore.DbRecords;
    using Elmetor.PosCore.DataStore.DbRecords.DbKey;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    class Combo : ComboMealBase
    {
        /// <summary>
        /// Holds the selections captured before the combo runs, so they can be put back afterwards
        /// whether the combo succeeds or fails.
        /// </summary>
        SavedTransactionState mTransactionState = new SavedTransactionState();

        protected override CommandResult RunCommand()
        {
            // Pressing the combo key always leaves bulk ordering mode, which ComboBulkOrder
            // toggles on and off.
            CS.ComboMeal.State.AllowBulkOrder = false;

            mTransactionState.Save(CS);
            CommandResult  result = Execute();
            // On failure the combo status is cleared and only the selections are restored, while
            // success restores the whole saved state.
            if (result.IsFailed)
            {
                CS.ComboMeal.ResetComboMealStatus();
                mTransactionState.RestoreSelections(CS);
                return result;
            }
            mTransactionState.Restore(CS);

            return CommandResult.Success;
        }

        private CommandResult Execute()
        {
            if (0 == CS.GuestCheck.Detail.Count)
            {
                return new CommandResult(OpsText.EErrorIds.NO_ITEMS_IN_TRANSACTION);
            }
            // Clears any combo left from an earlier command so that the checks below start from an
            // idle combo state.
            CS.ComboMeal.ResetComboMealStatus();

            // The explicitly selected parent item is preferred, and without one the code falls
            // back below.
            CheckDetailItem reqDetail = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentParentItem);

            if (null == reqDetail)
            {
                // With this option set and nothing selected, the whole check goes through
                // automatic recognition instead of a single anchor item.
                if (CS.RvcParm.General.AutocomboWithComboKey)
                {
                    //autocombo
                    return ComboWithNoSelections();
                }
                // Skips automatic discounts so that a discount line added after the item is not
                // taken as the combo anchor.
                reqDetail = CS.GuestCheck.Detail.GetLastParentSkippingAutomaticDiscounts();
            }
            if (null == reqDetail)
            {
                return new CommandResult(OpsText.EErrorIds.INVALID_COMBO_MEAL_ITEM);
            }

            DbMenuItemDetail miDtl = reqDetail as DbMenuItemDetail;
            if (null == miDtl)
            {
                return new CommandResult(OpsText.EErrorIds.INVALID_COMBO_MEAL_ITEM);
            }

            if (!miDtl.CanBeUsedInComboMeal)
            {
                return new CommandResult(OpsText.EErrorIds.INVALID_COMBO_MEAL_ITEM);
            }

            if (miDtl.AffectsServiceCharge(CS.GuestCheck))
            {
                return new CommandResult(OpsText.EErrorIds.COMBO_MEAL_ITEM_AFFECTS_SERVICE_CHARGE);
            }

            // The item must be complete, with its required condiments for example, before it can
            // anchor a combo.
            CommandResult result = MICompleteness.IsItemComplete(this.OP, miDtl, true);
            if (result.IsFailed)
            {
                return result;
            }

            // Records the anchor item in the saved state before the current parent selection is
            // cleared on the next line.
            mTransactionState.Set(CS, miDtl);

            CS.ResetCurrentParentItem();
            result = ComboIt(miDtl);
            return result;
        }

        private CommandResult ComboWithNoSelections()
        {
            AutoComboRecognition arec = new AutoComboRecognition(this.OP);
            arec.ConfirmationRequired = true;
            arec.ShowMealChoices = true;
            return arec.Execute();
        }

        private CommandResult ComboIt(DbMenuItemDetail miDtl)
        {
            CommandResult result = CommandResult.Success;
            DbComboGroup comboGroup;
            DbComboGroupMenuItem groupMenuItem;
            COMBO_MEAL_SIZE mealSize;

            // In this mode every active menu item must be complete, and recognition is tried on
            // the anchor first; a result other than success falls through to the manual combo
            // search below.
            if (CS.RvcParm.General.AutocomboWithComboKey)
            {
                foreach (DbMenuItemDetail iMiDtl in CS.GuestCheck.Detail.GetActiveMenuItemList())
                {
                    result = MICompleteness.IsItemComplete(this.OP, iMiDtl, true);
                    if (result.IsFailed)
                    {
                        return result;
                    }
                }
                AutoComboRecognition arec = new AutoComboRecognition(this.OP);
                arec.ConfirmationRequired = true;
                arec.ShowMealChoices = true;
                result = arec.Execute(miDtl, null);
                if (result.IsSuccess)
                {
                    return result;
                }
            }
            DbCombo combo_def = null;
            // The out values returned here belong to the last combo the search examined, not
            // necessarily to the one chosen, so they are worked out again further down.
            List<DbCombo> comboList = ReadHighestPriorityUsableComboMeal(miDtl, out comboGroup, out groupMenuItem, out mealSize);
            if (comboList.Count == 0)
            {
                return new CommandResult(OpsText.EErrorIds.INVALID_COMBO_MEAL_ITEM);
            }
            // If only one combo meal then move on...
            if (comboList.Count == 1)
            {
                combo_def = comboList[0];
            }
            // if there are more then 1
            else
            {
                // verify if the items support different sizes of the same group list before asking the user to choose
                int numOfMealGroups = 0;
                // FilterMealList may return one combo and report a single meal group, for example
                // several sizes of the same meal; only when the group count is not 1 does the user
                // have to choose.
                combo_def = AutoComboRecognition.FilterMealList(comboList, ref numOfMealGroups);
                if (1 != numOfMealGroups)
                {
                    AutoComboRecognition.PromptForComboMeal(this.OP, comboList, numOfMealGroups, out combo_def);
                    if (null == combo_def)
                    {
                        return CommandResult.Cancelled;
                    }
                }
            }

            // Re-running the main group check on the chosen combo refreshes comboGroup,
            // groupMenuItem and mealSize so they match combo_def and not the last combo scanned.
            if (null == combo_def)
            {
                return new CommandResult(OpsText.EErrorIds.INVALID_COMBO_MEAL_ITEM);
            }
            else if (!MenuItemSatisfiesMainGroupRequirement(miDtl, combo_def, out comboGroup, out groupMenuItem, out mealSize))
            {
                return new CommandResult(OpsText.EErrorIds.INVALID_COMBO_MEAL_ITEM);
            }

            // Combos with more than one main side are left to automatic recognition, which can
            // gather several main items.
            if (1 < ComboMealsHelper.MainSideCount(this.OP, combo_def))
            {
                AutoComboRecognition arec = new AutoComboRecognition(this.OP);
                arec.ConfirmationRequired = true;
                arec.ShowMealChoices = true;
                return arec.Execute(miDtl, null);
            }
            int OfferNoTimes = 1;
            // Sets how many meals the item's quantity can make. For example, a numerator of 5 with
            // a group quantity of 2 gives 2, and the user is asked for a value from 1 to 2.
            // ComboUsable has already ruled out a quantity of 0.
            int maxNumber = Math.Abs(miDtl.Numerator)/groupMenuItem.Quantity;
            if (maxNumber > 1)
            {
                if (!OP.GetNumberFromUser(ETitlesIds.COMBO_MEAL_COUNT_TITLE, EPromptsIds.COMBO_MEAL_COUNT_PROMPT, 1, maxNumber, out OfferNoTimes))
                {
                    return CommandResult.Cancelled;
                }
            }

            OpsLogger.LogDetailFlow(() => "Combo Meals: Ok to combo.");
            CS.SetFlagsToSortDetailAndCalcTotals();
            // An item from an earlier service round is moved into the current round before it
            // becomes part of the new combo.
            if (miDtl.PrevRnd)
            {
                miDtl = CS.GuestCheck.Detail.MoveToCurrentRound(miDtl, CS.GuestCheck) as DbMenuItemDetail;
            }
            var comboSideID = new ComboSideID();
            // Takes the side with the lowest side number; if the combo has no sides, the default
            // ComboSideID is used.
            foreach (var x in DS.ReadComboSidesByComboId(OP.CurrentWsRvcId, combo_def.ComboID).OrderBy(x => x.SideNumber))
            {
                comboSideID = x.ComboSideID;
                break;
            }
            DbMenuItemDetail newParentItem;
            result = ComboMealsHelper.OrderComboParentPlusMainItem(OP, comboGroup, groupMenuItem, comboSideID, combo_def.MenuItemMasterObjNum, miDtl, out newParentItem);
            if (result.IsFailed)
            {
                // A parent created before the failure is removed so that no empty combo parent
                // remains on the check.
                if (null != newParentItem)
                {
                    OP.CheckSession.GuestCheck.Detail.RemoveParentItem(newParentItem, true);
                }
                CS.ComboMeal.ResetComboMealStatus();
                return result;
            }
            CS.ComboMeal.StartComboOrder(combo_def, comboGroup, groupMenuItem, newParentItem, miDtl, OfferNoTimes);
            // After the order starts, the display moves to the page for the new parent's menu item
            // class, so the remaining sides can be chosen.
            if (CS.ComboMeal.IsActive)
            {
                DbMenuItemClass mic = newParentItem.GetDbMenuItemClass(OP.DataStore, OP.OpsContext.RvcID);
                OP.GoToNextPage(mic);
            }
            CS.LineFlags.TF_CLEAR_DETAIL_SELECTION = true;

            return CommandResult.Success;
        }

        /// <summary>
        /// The item qualifies only when its absolute quantity covers the group quantity and, for
        /// combos with several main sides, the side count. For example, a quantity of 1 with two
        /// main sides is rejected.
        /// </summary>
        private bool ComboUsable(DbMenuItemDetail miDtl, DbCombo combo_def, DbComboGroupMenuItem groupMenuItem)
        {
            if (Math.Abs(miDtl.Numerator) < groupMenuItem.Quantity)
            {
                return false;
            }
            // A zero group quantity always passes the check above, so it is rejected here; this
            // also keeps the division in ComboIt from dividing by zero.
            if (groupMenuItem.Quantity == 0)
            {
                return false;
            }
            int mainSideCount = ComboMealsHelper.MainSideCount(this.OP, combo_def);
            if (mainSideCount > 1 && Math.Abs(miDtl.Numerator) < mainSideCount)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads every combo defined for the workstation's revenue center and orders it with
        /// SortComboByPriority.
        /// </summary>
        private List<DbCombo> GetCombosSortedByPriority(DbMenuItemDetail miDtl)
        {
            List<DbCombo> combos = new List<DbCombo>();
            foreach (DbCombo combo_def in DS.ReadAllComboMeals(OP.CurrentWsRvcId))
            {
                combos.Add(combo_def);
            }
            combos.Sort(new SortComboByPriority());
            return combos;
        }

        /// <summary>
        /// Returns the combos whose main group accepts the item, in priority order. When meal
        /// choices are not shown, it stops at the first match, so the list holds at most one combo.
        /// </summary>
        private List<DbCombo> ReadHighestPriorityUsableComboMeal(DbMenuItemDetail miDtl, out DbComboGroup comboGroup, out DbComboGroupMenuItem groupMenuItem, out COMBO_MEAL_SIZE mealSize)
        {
            List<DbCombo> items = new List<DbCombo>();
            comboGroup = null;
            groupMenuItem = null;
            mealSize = COMBO_MEAL_SIZE.NotSized;
            List<DbCombo> combos = GetCombosSortedByPriority(miDtl);
            if (combos.Count == 0)
            {
                return items;
            }
            foreach (DbCombo combo_def in combos)
            {
                if (MenuItemSatisfiesMainGroupRequirement(miDtl, combo_def, out comboGroup, out groupMenuItem, out mealSize))
                {
                    items.Add(combo_def);
                    if (!OP.CheckSession.RvcParm.General.ShowAutoComboMealChoices)
                    {
                        return items;
                    }
                }
            }
            return items;
        }
        /// <summary>
        /// Looks in the combo's main combo group for a definition of this menu item that
        /// ComboUsable accepts. The first match fills groupMenuItem and, for sized combos,
        /// mealSize.
        /// </summary>
        private bool MenuItemSatisfiesMainGroupRequirement(DbMenuItemDetail miDtl, DbCombo combo, out DbComboGroup comboGroup, out DbComboGroupMenuItem groupMenuItem, out COMBO_MEAL_SIZE mealSize)
        {
            comboGroup = null;
            groupMenuItem = null;
            mealSize = COMBO_MEAL_SIZE.NotSized;

            comboGroup = DS.ReadComboGroupByNum(OP.CurrentWsRvcId, combo.MainItemComboGroupObjNum);
            if (comboGroup == null)
            {
                return false;
            }

            List<DbComboGroupMenuItem> items = DS.ReadComboGroupMenuItemsByGroup(OP.CurrentWsRvcId, comboGroup.ComboGroupID);
            if (items == null || items.Count == 0)
            {
                return false;
            }

            foreach (DbComboGroupMenuItem item in items)
            {
                if (combo.SizedComboMeal)
                {
                    // Tries each size from Size1 in the order GetNextMealSize gives until it
                    // returns NotSized, so the smallest size the item qualifies for is chosen;
                    // when nothing matches, mealSize ends as NotSized.
                    for (mealSize = COMBO_MEAL_SIZE.Size1;
                            mealSize != COMBO_MEAL_SIZE.NotSized;
                            ComboMealsHelper.GetNextMealSize(ref mealSize))
                    {
                        DbComboGroupMenuItem cmiDef = ComboMealsHelper.GetComboMenuItemDef(DS, OP.CurrentWsRvcId, item, miDtl.MiObjNum, mealSize);
                        if ((cmiDef != null) && (ComboUsable(miDtl, combo, cmiDef)))
                        {
                            groupMenuItem = cmiDef;
                            return true;
                        }
                    }
                }
                else
                {
                    // Unsized combos are looked up only with NotSized, so mealSize keeps the
                    // NotSized value set at the start.
                    DbComboGroupMenuItem cmiDef = ComboMealsHelper.GetComboMenuItemDef(DS, OP.CurrentWsRvcId, item, miDtl.MiObjNum, COMBO_MEAL_SIZE.NotSized);
                    if ((cmiDef != null) && ComboUsable(miDtl, combo, cmiDef))
                    {
                        groupMenuItem = cmiDef;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a single log line that lists the menu item object numbers in miList next to the
        /// item being searched for, and writes it at every log level.
        /// </summary>
        private void LogDetails(DbMenuItemDetail miDtl, DbCombo combo, List<DbComboGroupMenuItem> miList)
        {
            StringBuilder logDetails = new StringBuilder();
            logDetails.Append(string.Format("Combo: Looking for mi object number {0}", miDtl.MiObjNum));
            logDetails.Append(combo.Name.GetText(OP.CurrentLangId));
            logDetails.Append(" has menu item object numbers: ");
            foreach (DbComboGroupMenuItem item in miList)
            {
                logDetails.Append(item.MenuItemMasterObjNum);
                logDetails.Append(", ");
            }
            OpsLogger.LogAlways(logDetails.ToString());
        }
    }
}
