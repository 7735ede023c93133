using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using System;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Searches for and applies automatic discounts on demand. It is refused while waste entry is
    /// active.
    /// </summary>
    internal class AutomaticDiscountApply : CommandHandlerBase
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
            if (CS.GuestCheck.IsWasteActive)
            {
                return new CommandResult(EErrorIds.AlreadyEnteringIvcWaste);
            }

            CommandResult lResult = TestState(CommandHandlerBase.TestDiscountOk);

            if (lResult.IsFailed) return lResult;

            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.ApplyAutomaticDiscounts,
                                           EAuthorizationIds.AutoDiscountApply))
            {
                return CommandResult.Cancelled;
            }

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            // Any keyed number is read to consume keyboard input, but the value itself is not
            // used.
            if (!KeyboardData.IsEmpty)
            {
                int lPlu;

                KeyboardData.Read(out lPlu, 0, 999999999, OP.OpsNumberFormatInfo);
            }

            // set this Flag = false first, to avoid turning it a page message
            CS.TF_AUTO_DSC_MANUALLY_APPLIED = false;

            // remove current round automatic discounts that might exist before searching for discounts, to prevent double-calcing
            CS.RemoveCurrentRoundAutomaticDiscounts();

            // Discounts are re-enabled only when at least one was found. A search with no result
            // leaves the disabled flag as it was.
            if (CS.FindAndAddAutomaticDiscounts(500, OP))
            {
                CS.TF_AUTO_DSC_MANUALLY_APPLIED = true; // set this FLAG so that the +DISC_TO_APPLY means Possibly and we turn on the tag "Possible Auto ..."

                CS.SetFlagsToSortDetailAndCalcTotals();

                CS.GuestCheck.AutomaticDiscountsDisabled = false;
            }

            OP.LastAction = new State.Action(OP.Text, EActionIds.ManualAutomaticDiscountApply);

            return CommandResult.Success;
        }
    }
}
