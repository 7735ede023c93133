/*
 * Starts a combo meal side substitution: it picks the side to replace, checks and records it
 * through ComboSubstitute, then marks a combo meal SLU as required. Automatic discounts of the
 * current round are removed temporarily first, and any failure resets the combo meal status.
 */
using Elmetor.Ops.ComboMeal;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
    internal class Substitute : ComboMealBase
    {
        protected override CommandResult RunCommand()
        {            
            CS.RemoveCurrentRoundAutomaticDiscountsTemporarily();
            CommandResult cmdRes = ProcessSubstituteKey();
            if (cmdRes.IsFailed)
            {
                CS.ComboMeal.ResetComboMealStatus();
            }

            return cmdRes;
        }
            
        private DbMenuItemDetail GetMenuItemToSubstitute()
        {
            // With no selection, the target is the last side of the last parent item, skipping
            // automatic discounts; the result is null when that item is not a menu item or has no
            // sides.
            if (CS.CurrentParentItem == 0)
            {
                DbMenuItemDetail mi = CS.GuestCheck.Detail.GetLastParentSkippingAutomaticDiscounts() as DbMenuItemDetail;

                if (mi == null)
                {
                    return null;
                }
                
                if (mi.ComboSides.Count == 0)
                {
                    return null;
                }
                
                return mi.ComboSides[mi.ComboSides.Count - 1];
            }
            
            // A selected parent with no distinct child is the meal itself, not a side, so nothing
            // is returned.
            if (CS.CurrentParentItem == CS.CurrentChildItem)
            {
                return null;
            }
            
            return CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentChildItem) as DbMenuItemDetail;
        }

        private CommandResult ProcessSubstituteKey()
        {
            // The status is reset before the target is chosen, so the substitution state starts
            // fresh; a null target is still handed to CanBeSubstituted.
            CS.ComboMeal.ResetComboMealStatus();
                        
            DbMenuItemDetail miDelete = GetMenuItemToSubstitute();

            CommandResult cmdRes = ComboSubstitute.CanBeSubstituted(OP, miDelete);
            if (cmdRes.IsFailed)
            {
                return cmdRes;
            }

            cmdRes = ComboSubstitute.SetSubstitutionState(OP, miDelete);
            if (cmdRes.IsFailed)
            {
                return cmdRes;
            }
                        
            CS.ComboMeal.SetComboMealSluIsRequired(true);
            
            return cmdRes;
        }
    }
}
