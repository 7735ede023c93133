using Elmetor.Ops.OpsText;
using Elmetor.Ops.Void;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.Extensibility.Ops;
using System;
using System.Collections.Generic;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Removes automatic discounts and disables them for the check. Current-round discounts are
    /// simply taken off, while previous-round ones are voided so that accounting records them.
    /// </summary>
    internal class AutomaticDiscountRemove : VoidBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return false;
        }

        protected override CommandResult AllowCommand()
        {
            CommandResult lResult = TestState(CommandHandlerBase.TestDiscountOk);

            if (lResult.IsFailed) return lResult;

            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.RemoveAutomaticDiscounts,
                                           EAuthorizationIds.AutoDiscountRemove))
            {
                return CommandResult.Cancelled;
            }

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            // The voider must exist before VoidPreviousRoundAutomaticDiscounts runs, because that
            // method uses it for every void.
            mVoider = new Voider(this, OpsVoidReason.Type.AutomaticDiscountRemove);

            CS.RemoveCurrentRoundAutomaticDiscountsPermanently();

            // Void all previous round automatic discounts
            CommandResult lResult = VoidPreviousRoundAutomaticDiscounts();
            // On failure the disabled flag is left unchanged, so discounts may be partly voided
            // but still enabled.
            if (lResult.IsFailed) return lResult;

            CS.TF_AUTO_DSC_MANUALLY_APPLIED = false;

            CS.GuestCheck.AutomaticDiscountsDisabled = true;

            OP.LastAction = new State.Action(OP.Text, EActionIds.ManualAutomaticDiscountRemove);

            return CommandResult.Success;
        }

        // This function will VoidAll all the automatic disounts so that accounting information is updated as well.
        private CommandResult VoidPreviousRoundAutomaticDiscounts()
        {
            List<CheckDetailItem> lList = new List<CheckDetailItem>(CS.GuestCheck.Detail.Count);

            // voiding loses who applied the discount, so grab 'em all in a list off line
            foreach (CheckDetailItem lDiscount in CS.GuestCheck.Detail.GetActiveDiscountList())
            {
                // we're not voiding automatic if it's the current round -- we're just taking them off here
                if (!lDiscount.LineNumVoid && lDiscount.PrevRnd && lDiscount.AutoDiscount)
                {
                    // Inserting at the front reverses detail order, so the last-added discount is
                    // voided first.
                    lList.Insert(0, lDiscount);
                }
            }

            foreach (CheckDetailItem lDiscount in lList)
            {
                // Flags are set on each pass so totals are recomputed even when a later void fails
                // and returns early.
                CS.SetFlagsToSortDetailAndCalcTotals();

                // Perform void of discount.
                CommandResult lResult = mVoider.VoidAll(lDiscount);
                if (lResult.IsFailed) return lResult;
            }

            return CommandResult.Success;
        }
    }
}
