/*
 * Checks a menu item ordered while a combo side is being filled. Condiments pass unchecked; any
 * other item must satisfy the current side's combo group at the meal's size, and the matched group
 * item is stored in miData.ComboMenuItem for later steps.
 */
using MiDbR = Elmetor.PosCore.DataStore.DbRecords.DbMenuInstance;
using MiClass = Elmetor.PosCore.DataStore.DbRecords.DbMenuClass;
using MiDefinition = Elmetor.PosCore.DataStore.DbRecords.DbMenuItem;
using MiDbRecStruct = Elmetor.PosCore.DataStore.MenuRecordStruct;
using MiDtl = Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail;
using CkDtl = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using ComboGroup = Elmetor.PosCore.DataStore.DbRecords.DbComboGroup;
using ComboGroupMI = Elmetor.PosCore.DataStore.DbRecords.DbComboGroupMenuItem;
using RevenueCtr = Elmetor.PosCore.DataStore.DbRecords.DbRevenueCenter;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.State;
using Elmetor.Ops.Operations;

namespace Elmetor.Ops.ComboMeal
{
    internal class ComboOrder
    {
        internal static CommandResult CheckNewItem(OpsProcessor OP, MenuItemInstanceData miData, CountSpecification kb)
        {
            if (miData.MiClass.Cndmnt)
            {
                return CommandResult.Success;
            }
            var checkSession = OP.CheckSession;
            CommandResult retVal = ComboMealsHelper.MenuItemSatisfiesGroupRequirements(
                                      OP,
                                      miData,
                                      checkSession.ComboMeal.State.CurrentSide.ComboGroup,
                                      checkSession.ComboMeal.State.MealSize,
                                      out miData.ComboMenuItem);
            if (retVal.IsFailed)
            {
                return retVal;
            }
            // A placeholder cannot stand for a group item that counts as more than one.
            if (miData.MiClass.Placeholder && miData.ComboMenuItem.Quantity > 1)
            {
                return new CommandResult(OpsText.EErrorIds.MI_CANT_USE_PLACEHOLDER);
            }
            // The quantity rules below apply only while a combo SLU selection is required.
            if (OP.CheckSession.TF_COMBO_SLU_REQD == false)
            {
                return CommandResult.Success;
            }
            if (kb.Numerator == 1 && !miData.ComboMenuItem.AutoFill)
            {
                return CommandResult.Success;
            }
            // A count above one must fit what the combo still needs, and auto-fill widens a count
            // of one to the remaining quantity. Example: with 3 remaining, an auto-fill count of 1
            // becomes 3, while a count of 4 shows COMBO_QTY_TOO_HIGH with 3 and returns Cancelled.
            // Counts of zero or below pass unchanged.
            int remainingQty = checkSession.ComboMeal.GetRemainingQuantity();
            if (kb.Numerator > 1 && kb.Numerator > remainingQty)
            {
                OP.ShowError(
                    new CommandResult(
                        OpsText.EErrorIds.COMBO_QTY_TOO_HIGH, remainingQty));
                return CommandResult.Cancelled;
            }
            else if (miData.ComboMenuItem.AutoFill && kb.Numerator == 1 && remainingQty > 1)
            {
                kb.Numerator = remainingQty;
            }
            return CommandResult.Success;
        }
    }
}
