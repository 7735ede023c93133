/*
 * Toggles item return mode on the current check. It is refused while waste is active, when
 * DoNotPostTtl is set, or while a parent item is current. Turning it on switches the transaction
 * to line assembly, and turning it off only clears the flag. Either way the toggle is recorded as
 * the last action.
 */
using System;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.State;
using Elmetor.PosCore.Checks;
using Elmetor.Ops.Void;

namespace Elmetor.Ops.CommandHandlers
{
    class Return : CommandHandlerBase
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
        /// With a check transaction active, the transaction must be fully started and idle;
        /// otherwise being idle is enough.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            if (CS.GuestCheck.IsWasteActive)
            {
                return new CommandResult(EErrorIds.WasteMask);
            }
            else if (CS.GuestCheck.CheckTransactionIsActive)
            {
                return TestState(TestTransFullyStartedAndIdle);
            }
            else
            {
                return TestState(TestTransIdle);
            }
        }

        protected override CommandResult RunCommand()
        {
            //Return is not allowed in online mode when the PM is not online
            if (CS.GuestCheck.DoNotPostTtl)
            {
                return new CommandResult(EErrorIds.CantPostTtlOnline);
            }


            OP.ClearDetailOnScreenWhenWorkstationOptionSaysNotTo(true);

            // Any current parent item blocks the toggle in either direction with ReturnError.
            if (CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentParentItem) != null)
            {
                return new CommandResult(EErrorIds.ReturnError);
            }
            CS.TF_RETURN = !CS.TF_RETURN;
            if (CS.TF_RETURN)
            {
                TransState = ETransState.AssembleLine;
            }
            OP.LastAction = new State.Action(OP.Text, CS.TF_RETURN ? EActionIds.ReturnTurnedOn : EActionIds.ReturnTurnedOff);
            return CommandResult.Success;
        }
    }
}
