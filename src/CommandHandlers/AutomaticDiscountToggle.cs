/*
 * Switches automatic discounting on or off for the current guest check. AllowCommand requires an
 * employee, a transaction, a state that passes the discount test and the enable/disable
 * authorization. RunCommand reads the check's disabled flag to choose a direction. Disabling
 * clears the manual-apply flag and removes the current round automatic discounts permanently.
 * Enabling asks the transaction to reapply them.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using System;

namespace Elmetor.Ops.CommandHandlers
{
    internal class AutomaticDiscountToggle : CommandHandlerBase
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

            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.EnableDisableAutomaticDiscounts,
                                           EAuthorizationIds.AutoDiscountEnableDisable))
            {
                // A refused authorization ends the command as Cancelled rather than as an error
                // result.
                return CommandResult.Cancelled;
            }

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            if (CS.GuestCheck.AutomaticDiscountsDisabled)
            {
                return EnableAutomaticDiscounting();
            }
            else // they aren't disabled now, so disable
            {
                return DisableAutomaticDiscounting();
            }
        }

        private CommandResult DisableAutomaticDiscounting()
        {
            CS.GuestCheck.AutomaticDiscountsDisabled = true;

            CS.TF_AUTO_DSC_MANUALLY_APPLIED = false;

            CS.RemoveCurrentRoundAutomaticDiscountsPermanently();

            OP.LastAction = new State.Action(OP.Text, EActionIds.AutomaticDiscountDisable);

            return CommandResult.Success;
        }

        private CommandResult EnableAutomaticDiscounting()
        {
            CS.GuestCheck.AutomaticDiscountsDisabled = false;

            // Sorting and total recalculation are flagged only when the reapply reports true;
            // otherwise the detail is left untouched.
            if (CS.ReapplyAutomaticDiscounts(OP))
            {
                CS.SetFlagsToSortDetailAndCalcTotals();
            }

            OP.LastAction = new State.Action(OP.Text, EActionIds.AutomaticDiscountEnable);

            return CommandResult.Success;
        }
    }
}
