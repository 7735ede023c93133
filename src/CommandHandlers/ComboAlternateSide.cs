/*
 * Toggles whether an alternate side is requested for the combo meal on the current check.
 * AllowCommand runs the shared state tests and then refuses while guest check filtering is active.
 * Only when both pass does RunCommand flip the flag kept in the combo meal state and record a last
 * action saying whether the side is now flagged or unflagged.
 */
using System;

using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.FunctionLibrary;

using Elmetor.Ops;
using Elmetor.Ops.ComboMeal;
using Elmetor.Ops.State;
using Elmetor.Ops.Operations.Check;
using Elmetor.Ops.Operations;

using OpsProc = Elmetor.Ops.OpsProcessor;

namespace Elmetor.Ops.CommandHandlers
{
    internal class ComboAlternateSide : ComboMealBase
    {
        protected override CommandResult AllowCommand()
        {
            // The three check tests are OR-ed together, then the combo-inactive bit is XOR-ed in,
            // so that bit is toggled within the mask rather than simply added.
            CommandResult retResult = TestState((TestTransFullyStartedAndIdle |
                                                TestNotClosedCheckAdjust |
                                                TestNotVoid) ^
                                                TestComboMealInactive);

            if (retResult.IsFailed)
            {
                return retResult;
            }

            if (CS.GuestCheck.FilteringActive)
            {
                return new CommandResult( OpsText.EErrorIds.NOTALLOWEDINFILTERINGMODE );
            }

            return CommandResult.Success;
        }
        
        protected override CommandResult RunCommand()
        {
            // Each run reverses the current setting, so running it twice leaves the flag as it
            // started.
            CS.ComboMeal.State.AlternateSideRequested = !CS.ComboMeal.State.AlternateSideRequested;

            OP.LastAction = new Elmetor.Ops.State.Action(OP.Text, CS.ComboMeal.State.AlternateSideRequested ? OpsText.EActionIds.ALTERNATESIDEFLAGGED : OpsText.EActionIds.ALTERNATESIDEUNFLAGGED);

            return CommandResult.Success;
        }
    }
}
