/*
 * Breaks a combo meal on the check back into separate items. The target is the selected parent
 * item, or the last item on the check when nothing is selected. DoUnCombo lifts it to its
 * top-level parent and requires a combo meal parent that is not shared and has no manual
 * discounts. For a consolidated entry the user chooses between all its meals and just one; a
 * single meal first goes through the previous round void permission. UncomboHelper then performs
 * the change.
 */
using Elmetor.Ops.ComboMeal;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
    internal class UnCombo : ComboMealBase
    {
        protected override CommandResult RunCommand()
        {
            return UnComboSelectedItems();
        }

        private CommandResult UnComboSelectedItems()
        {
            CheckSession cs = OP.CheckSession;

            // Automatic discounts of the current round are removed temporarily before the meal
            // changes.
            cs.RemoveCurrentRoundAutomaticDiscountsTemporarily();
            
            // With no selection, the last item is taken rather than the last parent; DoUnCombo
            // then lifts it to its top-level parent.
            if (cs.CurrentParentItem == 0)
            {
                //Grab last item if no item selected
                return DoUnCombo(cs.GuestCheck.Detail.GetLastItem() as DbMenuItemDetail);
            }
            
            //Get selected item
            CheckDetailItem recordDetail = cs.GuestCheck.Detail.GetItemFromDetailLink(cs.CurrentParentItem);
            if (recordDetail == null)
            {
                return new CommandResult(EErrorIds.INVALID_SELECT);
            }

            CommandResult cmdRes = DoUnCombo(recordDetail as DbMenuItemDetail);
            // The KdsState is updated only for a selected item that was uncomboed, not when the
            // command fell back to the last item.
            if (cmdRes.IsSuccess)
            {
                cs.KdsState.UpdateOnVoid(recordDetail);
            }

            return cmdRes;            
        }
        
        private CommandResult DoUnCombo(DbMenuItemDetail mi)
        {
            if (mi == null)
            {
                return new CommandResult(EErrorIds.INVALID_COMBO_MEAL);
            }

            // A selected child is lifted to its top-level parent, which must itself be the meal.
            mi = mi.GetTopLevelParent() as DbMenuItemDetail;

            if (mi == null || !mi.IsComboMealParent)
            {
                return new CommandResult(EErrorIds.INVALID_COMBO_MEAL);
            }

            if (mi.Shared)
            {
                return new CommandResult(EErrorIds.ITEM_HASUSER_MODIFIERS);
            }

            if (mi.AnyManualDiscounts())
            {
                return new CommandResult(EErrorIds.ITEM_AFFECTED_BY_DISCOUNT);
            }
            
            SortedDetailBase sortedDetail = CS.SortedDetail.FindEntry(mi);
            if (sortedDetail == null)
            {
                return new CommandResult(EErrorIds.INVALID_COMBO_MEAL);
            }

            // Consolidated meals skip the void permission step and go straight to the confirmation
            // questions.
            if (sortedDetail.Consolidated)
            {
                return UncomboConsolidatedMeals(mi, sortedDetail);
            }
            
            CommandResult cmdRes = CS.OptionallyGetPreviousRoundVoidPermissionWhenExistingItemChanging(mi);
            if (cmdRes.IsFailed)
            {
                return cmdRes;
            }

            UncomboHelper.UncomboMealAndClearSelections(OP, mi);
            
            return CommandResult.Success;
        }

        private CommandResult UncomboConsolidatedMeals(DbMenuItemDetail mi, SortedDetailBase sortedDetail)
        {
            // Yes uncombos every meal in the entry; No leads to a question about the selected meal
            // alone, and a second No returns Cancelled.
            if (OP.AskQuestion(EConfirmIds.CONFIRM_ALL_2_1_UNMEAL, sortedDetail.Count))
            {
                foreach (CheckDetailItem recordDetail in sortedDetail.DetailList)
                {
                    UncomboHelper.UncomboMealAndClearSelections(OP, recordDetail as DbMenuItemDetail);
                }

                return CommandResult.Success;
            }
            
            if (OP.AskQuestion(EConfirmIds.CONFIRM_2_1_UNMEAL, sortedDetail.Count))
            {
                UncomboHelper.UncomboMealAndClearSelections(OP, mi);
                return CommandResult.Success;
            }

            return CommandResult.Cancelled;
        }
    }
}
