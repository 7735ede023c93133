/*
 * Two hold commands that share one set of permission checks. HoldMenuItem toggles a check-wide
 * hold mode and updates the hold indicator and last action text. HoldMenuItemSelected, which
 * inherits those checks, toggles hold on the currently selected menu item instead. When hold and
 * fire is disabled, both show FIRE_HOLD_DISABLED and still return Success.
 */
using Elmetor.Ops.State;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
    internal class HoldMenuItem : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        /// <summary>
        /// Auto fire, waste and combo meal return at once. After the state test, the DOM error
        /// replaces only a successful result, but the reopened-check error replaces any earlier
        /// result, including a failed state test.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            if (CS.GuestCheck.AutoFireCheck)
            {
                return new CommandResult(OpsText.EErrorIds.HOLD_NOT_AVAILABLE_ON_AUTO_FIRE_CHECK);
            }
            if (CS.GuestCheck.IsWasteActive)
            {
                return new CommandResult(OpsText.EErrorIds.WASTE_IS_ACTIVE);
            }
            if (CS.ComboMeal.IsActive)
            {
                return new CommandResult(OpsText.EErrorIds.COMBO_MEAL_DO_NOT_ALLOW_FIRE_HOLD);
            }

            CommandResult cmdResult = TestState(TestNotTransVoid | TestReturnNotAllowed | TestNotCreditCardPosting | TestNotClosedCheckAdjust);
            if (cmdResult.IsSuccess && CS.GuestCheck.RvcParmDef.General.EnableDom)
            {
                cmdResult = new CommandResult(OpsText.EErrorIds.ONLY_ONE_CHECK_OR_PAYMENT_ALLOWED_IN_DOM);
            }
            if (CS.GuestCheck.ReopenedFromCheckNum > 0)
            {
                cmdResult = new CommandResult(OpsText.EErrorIds.CANT_HOLD_REOPENED_CHECK_ITEMS);
            }
            return cmdResult;
        }

        protected override CommandResult RunCommand()
        {
            if (CS.RvcParm.General.EnableHoldAndFire)
            {
                // Each run flips the mode. For example, if hold is off, it turns on, and HOLD_ON
                // text goes to both the indicator and the last action.
                CS.TF_HOLD_ACTIVE = !CS.TF_HOLD_ACTIVE;
                OpsText.EActionIds actionId = CS.TF_HOLD_ACTIVE ? OpsText.EActionIds.HOLD_ON : OpsText.EActionIds.HOLD_OFF;
                OP.HoldIndicator = CS.TF_HOLD_ACTIVE
                    ? OP.OpsContext.OpsTranslatedText.GetString(OpsText.EActionIds.HOLD_ON)
                    : OP.OpsContext.OpsTranslatedText.GetString(OpsText.EActionIds.HOLD_OFF);
                OP.LastAction = new Action(OP.Text, actionId);

                return CommandResult.Success;
            }
            else
            {
                // The disabled error is only shown to the user; the command itself returns Success
                // rather than that error.
                CommandResult cmdResult = new CommandResult(Elmetor.Ops.OpsText.EErrorIds.FIRE_HOLD_DISABLED);
                OP.ShowMessage(cmdResult);
                return CommandResult.Success;
            }
        }
    }

    internal class HoldMenuItemSelected : HoldMenuItem
    {
        protected override CommandResult RunCommand()
        {
            if (CS.RvcParm.General.EnableHoldAndFire)
            {
                // The current child item is resolved against the check detail. A null result means
                // nothing is selected.
                CheckDetailItem cdi = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentChildItem);
                if (cdi == null)
                {
                    return new CommandResult(OpsText.EErrorIds.NO_ACTIVE_ITEM_TO_INTERROGATE);
                }

                // Assumes the selected detail is a menu item. Other detail types become null here
                // and return an error.
                DbMenuItemDetail item = cdi as DbMenuItemDetail;
                if (item == null)
                {
                    return new CommandResult(OpsText.EErrorIds.NO_ACTIVE_ITEM_TO_INTERROGATE);
                }
                // For a voided item, the message is shown, Success is returned, and the item's
                // hold state is unchanged.
                if (item.Void)
                {
                    CommandResult cmdResult = new CommandResult(OpsText.EErrorIds.CANNOT_HOLD_VOIDED);
                    OP.ShowMessage(cmdResult);
                }
                else if(item.PreventHold)
                {
                    return new CommandResult(OpsText.EErrorIds.CANNOT_HOLD_PREVENT_HOLD_ITEM);
                }
                else
                {
                    // Clearing the auto-fire time comes first, so a pending timed fire does not
                    // act on the item whichever way its hold is toggled.
                    item.AutoFireTime = System.DateTime.MinValue;//Reset autofire time

                    //Hold status is not changed for condiments as they are not sent to kitchen
                    if (!item.Cndmnt)
                    {
                        item.SetItemHoldStatus(!item.MiHold);
                    }
                    // A re-sort is requested after a hold change, and also for a condiment, whose
                    // hold state is left unchanged.
                    CS.DoSortCheckDetail = true;
                }
                return CommandResult.Success;
            }
            else
            {
                CommandResult cmdResult = new CommandResult(Elmetor.Ops.OpsText.EErrorIds.FIRE_HOLD_DISABLED);
                OP.ShowMessage(cmdResult);
                return CommandResult.Success;
            }
        }
    }
}
