/*
 * Fires selected check items immediately after a positive time is given as the command argument.
 * AllowCommand rejects waste, auto-fire checks, active combo meals, DOM, and active item filters,
 * and then tests the transaction state. RunCommand parses the argument and opens a detail
 * selection dialog flagged IsFireNow. The dialog is filled from the inherited GetSortedCheckDetail
 * and DetailByItemEntry. IsInTestMode skips the state test and the dialog.
 */
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.CommandHandlers
{
    internal class FireNow : FireByFilter
    {
        protected bool IsInTestMode;

        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return false;
        }

        /// <summary>
        /// The guards run in order and the first one that fails returns its error. The state test
        /// runs only after all of them pass.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            if (CS.GuestCheck.IsWasteActive)
            {
                return new CommandResult(OpsText.EErrorIds.WASTE_IS_ACTIVE);
            }
            if (CS.GuestCheck.AutoFireCheck)
            {
                return new CommandResult(EErrorIds.NOT_AVAILABLE_ON_AUTO_FIRE_CHECK);
            }
            if (CS.ComboMeal.IsActive)
            {
                return new CommandResult(OpsText.EErrorIds.COMBO_MEAL_DO_NOT_ALLOW_FIRE_HOLD);
            }
            if (CS.GuestCheck.RvcParmDef.General.EnableDom)
            {
                return new CommandResult(OpsText.EErrorIds.ONLY_ONE_CHECK_OR_PAYMENT_ALLOWED_IN_DOM);
            }
            if (CS.GuestCheck.FilteringActive)
            {
                return new CommandResult(OpsText.EErrorIds.ALREADY_VIEWING_ITEM_FILTERS);
            }
            
            CommandResult cmdResult = CommandResult.Success;
            // In test mode only the guards above apply, so the command can run without a fully
            // started, idle transaction.
            if (!IsInTestMode)
            {
                cmdResult = TestState(TestTransFullyStartedAndIdle | TestNotClosedCheckAdjust | TestNotVoid);
            }
            return cmdResult;
        }

        protected override CommandResult RunCommand()
        {
            CommandResult cmdResult = CommandResult.Success;
            try
            {
                int inputFireNowTime = 0;
                const int noFireNowTime = 0;
                // The argument must parse as an int. Empty or non-numeric text gives a plain
                // Failure with no message.
                if (string.IsNullOrEmpty(InitiatingCommand.Arguments) || !int.TryParse(InitiatingCommand.Arguments, out inputFireNowTime))
                {
                    cmdResult = CommandResult.Failure;
                    return cmdResult;
                }
                // Zero is rejected with an error built from the values 0, 1 and 999999999.
                if (inputFireNowTime == noFireNowTime)
                {
                    return new CommandResult(OpsText.EErrorIds.NUMBER_GREATER_THAN_ZERO, new object[] { noFireNowTime, 1, 999999999 });
                }
                
                // The parsed time and the initiating command are passed into the selection request
                // that the dialog acts on.
                var opCheckDetailSelectionRequest =
                    new OpCheckDetailSelectionRequest(new TransTextString(EDialogIds.SELECT_FIRE_HOLD_TIME, OP.Text),
                        new TransTextString(EDialogIds.NO_ITEMS_FIRE_HOLD_TIME, OP.Text), GetSortedCheckDetail,
                        InitiatingCommand.Command, inputFireNowTime, false) {IsFireNow = true};

                opCheckDetailSelectionRequest.Check = DetailByItemEntry(InitiatingCommand.Command);
                opCheckDetailSelectionRequest.ButtonText = OP.GetOpsText(EDialogIds.FIRE_NOW);
                if (!IsInTestMode)
                {
                    OP.RunRequest(opCheckDetailSelectionRequest, false);
                }

            }
            catch (CommandResultException cmdRslt)
            {
                cmdResult = cmdRslt.CmdResult;
            }
            // The re-sort is requested after the dialog and also after a caught exception, but not
            // on the argument-error returns above.
            CS.DoSortCheckDetail = true;
            return cmdResult;
        }
    }
}
