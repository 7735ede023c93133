/*
 * Voids the most recent choice inside a combo meal as a last-item void. LastComboItemVoid rebuilds
 * the per-side counts with RecreateComboMealState when no combo is being built.
 * RollbackToLastChoice then voids sides from the end of the parent's ComboSides until it removes
 * one the user picked; if every side goes, the parent itself is voided. All methods share the
 * session's combo meal state, whose SideGroups are read and decremented by the rollback.
 * RecreateComboMealStateWhenItemSelected reuses the rebuild when a combo item is selected.
 */
using Elmetor.PosCore;
using MiDtl = Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail;
using MiDefinition = Elmetor.PosCore.DataStore.DbRecords.DbMenuItem;
using Md = Elmetor.PosCore.DataStore.DbRecords.MenuData;
using CkDtl = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using ComboGroup = Elmetor.PosCore.DataStore.DbRecords.DbComboGroup;
using ComboGroupMI = Elmetor.PosCore.DataStore.DbRecords.DbComboGroupMenuItem;
using Elmetor.PosCore.DataStore;
using System;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;
using Elmetor.Ops.State;
using Elmetor.Ops.Void;
using Elmetor.Ops.Posting;

namespace Elmetor.Ops.ComboMeal
{
    internal class ComboMealsLastItemVoider
    {
        private OpsProcessor OP;
        private CheckSession CS;
        private DataStoreClient DS;
        private ComboMealsState comboMealsState;

        /// <summary>
        /// Collaborators are cached once per instance, and the static entry point builds a new
        /// instance for each void.
        /// </summary>
        internal ComboMealsLastItemVoider(OpsProcessor Op)
        {
            OP = Op;
            CS = OP.CheckSession;
            DS = OP.DataStore;
            comboMealsState = CS.ComboMeal.State;
        }

        internal static CommandResult ComboItemVoid(OpsProcessor op, MiDtl miDtl)
        {
            var helper = new ComboMealsLastItemVoider(op);
            return helper.LastComboItemVoid(miDtl);
        }

        internal CommandResult LastComboItemVoid(MiDtl miDtl)
        {
            // While a combo is being built its live state is used as is; only substitution mode
            // refuses the void.
            if (CS.ComboMeal.IsActive)
            {
                if (comboMealsState.State == COMBO_STATE.COMBO_SUBSTITUTE)
                {
                    return new CommandResult(OpsText.EErrorIds.CANT_VOID_CMP_SUB);
                }
            }
            else
            {
                // Outside an active combo, the state is rebuilt from the check in COMBO_ORDER. An
                // item that is not an unshared combo part, or whose combo cannot be rebuilt,
                // returns Success without the combo being touched.
                comboMealsState.OriginalQty = 0;
                if (!miDtl.IsPartOfComboMeal || miDtl.Shared)
                {
                    return CommandResult.Success;
                }
                if (RecreateComboMealState(miDtl, COMBO_STATE.COMBO_ORDER).IsFailed)
                {
                    return CommandResult.Success;
                }
            }
            MiDtl comboParentDetail = miDtl.GetComboMealParent();
            if (comboParentDetail == null)
            {
                return CommandResult.Success;
            }
            OpsLogger.LogDetailFlow(() => { return "Combo Meals: last item void."; });
            // A condiment is mapped to the side it belongs to; a condiment with no combo side
            // leaves nothing for this path to void.
            if (miDtl.Cndmnt)
            {
                MiDtl res = miDtl.GetComboSide();
                if (res == null)
                {
                    return CommandResult.Success;
                }
                miDtl = res;
            }

            CS.SetFlagsToSortDetailAndCalcTotals();
            
            // True means the parent stays on the check: either a user-chosen side was voided or a
            // pre-void failed. Cancelled is returned on both branches once this path has handled
            // the void.
            if (RollbackToLastChoice(comboParentDetail))
            { 
                if (comboParentDetail.ComboSides.Count > 0)
                {
                    CkDtl lastItem = CS.GuestCheck.Detail.GetLastItem();
                    // The child selection moves to the last detail item only when the voided combo
                    // is the selected parent.
                    if (lastItem != null && CS.CurrentParentItem == comboParentDetail.DetailLink)
                    {
                        CS.CurrentChildItem = lastItem.DetailLink;
                    }
                }
                return CommandResult.Cancelled;
            }
            // Every side has been removed, so the parent is voided too: it is removed from the
            // detail, combo status is reset, special counts are restored and it is recorded as the
            // last action.
            CS.GuestCheck.Detail.RemoveParentItem(comboParentDetail, true);
            CS.ComboMeal.ResetComboMealStatus();
            Update.RestoreMiSpecialCountPlusChildren(OP, comboParentDetail);
            OP.LastAction = new ActionVoid(OP.Text, comboParentDetail, CS.BaseCurrencyDp, OP.OpsNumberFormatInfo);
            return CommandResult.Cancelled;
        }

        /// <summary>
        /// Rebuilds SideGroups from the parent's ComboSides, with one group per run of equal side
        /// numbers, so sides sharing a number must be adjacent. Each side adds |Numerator| / max(1,
        /// group item Quantity) to its group using integer division: numerator 3 with quantity 2
        /// adds 1. CountNeeded mirrors CountOrdered. A missing parent, group or group item returns
        /// Cancelled after SideGroups was cleared, so it keeps only the groups read so far.
        /// </summary>
        private CommandResult RecreateComboMealState(MiDtl miDtl, COMBO_STATE newState)
        {
            MiDtl comboParentDetail = miDtl.GetComboMealParent();
            if (comboParentDetail == null)
            {
                return CommandResult.Cancelled;
            }
            comboMealsState.SideGroups.Clear();
            int numSides = -1;
            ComboGroup comboGroup = null;
            foreach (MiDtl sideDtl in comboParentDetail.ComboSides)
            {
                if (sideDtl.ComboMealSideNumber != numSides)
                {
                    numSides = sideDtl.ComboMealSideNumber;
                    comboGroup = DS.ReadComboGroupByNum(OP.CurrentWsRvcId, sideDtl.ComboMealGroupNumber);
                    if (comboGroup == null)
                    {
                        return CommandResult.Cancelled;
                    }
                    comboMealsState.SideGroups.Add(
                        new SideGroupData(sideDtl.ComboMealSideNumber, sideDtl.ComboMealSideId, comboGroup, comboParentDetail.Numerator));
                }
                if (comboMealsState.SideGroups.Count == 0)
                {
                    return CommandResult.Cancelled;
                }
                ComboGroupMI cgmi = ComboMealsHelper.ReadComboMenuItem(OP, comboGroup, sideDtl);
                if (cgmi == null)
                {
                    return CommandResult.Cancelled;
                }
                comboMealsState.SideGroups[comboMealsState.SideGroups.Count - 1].CountOrdered += Math.Abs(sideDtl.Numerator) / Math.Max(1, cgmi.Quantity);
                comboMealsState.SideGroups[comboMealsState.SideGroups.Count - 1].CountNeeded = comboMealsState.SideGroups[comboMealsState.SideGroups.Count - 1].CountOrdered;
            }
            if (comboMealsState.SideGroups.Count == 0)
            {
                return CommandResult.Cancelled;
            }
            // Meal size comes from the passed detail and quantity from the parent; the current
            // side is the last group, which is where a rollback starts.
            comboMealsState.State = newState;
            comboMealsState.MealSize = (COMBO_MEAL_SIZE)miDtl.ComboMealSize;
            comboMealsState.Qty = Math.Abs(comboParentDetail.Numerator);
            comboMealsState.CurrentSide.Set(comboMealsState.SideGroups[comboMealsState.SideGroups.Count - 1]);
            comboMealsState.ParentComboMenuItemDetail = comboParentDetail;
            return CommandResult.Success;
        }

        /// <summary>
        /// Rebuilds in COMBO_INACTIVE only when the selected item's combo parent differs from the
        /// stored one, or either is missing; the current side is set to the selected detail in
        /// every case.
        /// </summary>
        internal static void RecreateComboMealStateWhenItemSelected(OpsProcessor OP, MiDtl miDtl)
        {
            MiDtl comboParentDetail = miDtl.GetComboMealParent();
            if (comboParentDetail == null ||
                OP.CheckSession.ComboMeal.State.ParentComboMenuItemDetail == null ||
                comboParentDetail.DetailLink != OP.CheckSession.ComboMeal.State.ParentComboMenuItemDetail.DetailLink)
            {
                var helper = new ComboMealsLastItemVoider(OP);
                helper.RecreateComboMealState(miDtl, COMBO_STATE.COMBO_INACTIVE);
            }
            OP.CheckSession.ComboMeal.State.CurrentSide.Set(miDtl, null);
        }

        private bool RollbackToLastChoice(MiDtl comboParentDtl)
        {
            var checkSession = OP.CheckSession;
            int sideIndex;
            while (comboParentDtl.ComboSides.Count > 0)
            {
                sideIndex = comboParentDtl.ComboSides.Count - 1;
                MiDtl lastSide = comboParentDtl.ComboSides[sideIndex];
                int quantity = 1;
                // Stays null when no side group matches the side number, and is then passed to
                // SetCurrentState as null.
                ComboGroup comboGroup = null;
                foreach (SideGroupData data in checkSession.ComboMeal.State.SideGroups)
                {
                    if (data.SideNumber == lastSide.ComboMealSideNumber)
                    {
                        comboGroup = data.ComboGroup;
                        ComboGroupMI cgmi = ComboMealsHelper.ReadComboMenuItem(OP, data.ComboGroup, lastSide);
                        if (cgmi != null)
                        {
                            quantity = Math.Max(1, cgmi.Quantity);
                        }
                        data.CountOrdered -= Math.Abs(lastSide.Numerator) / quantity;
                        if (data.CountOrdered < 0)
                        {
                            data.CountOrdered = 0;
                        }
                        break;
                    }
                }
                var voider = new Voider(OP, Elmetor.PosCore.Extensibility.Ops.OpsVoidReason.LAST_ITEM);
                EventMonitorArgs postEventArgs;
                // A failed pre-void stops the rollback with this side still in place and reports
                // true, so the parent is not voided.
                if (voider.DoPreVoid(comboParentDtl.ComboSides[sideIndex], out postEventArgs, true, "combo side last item void: ").IsFailed)
                {
                    return true;
                }
                MiDtl deleted = comboParentDtl.ComboSides[sideIndex];
                // Special counts are restored and the side is removed before the post-void events
                // run on the removed detail.
                Posting.Update.RestoreMiSpecialCountPlusChildren(OP, comboParentDtl.ComboSides[sideIndex]);
                comboParentDtl.ComboSides.RemoveAt(sideIndex);
                voider.DoPostVoidForVoids(deleted, postEventArgs, "combo side void complete");
                if (!lastSide.Autogenerated)
                {
                    comboMealsState.SetCurrentState(comboParentDtl, lastSide, comboGroup);
                    checkSession.ComboMeal.SetComboMealSluIsRequired(true);
                    return true;
                }
            }
            return false;
        }
    }
}
