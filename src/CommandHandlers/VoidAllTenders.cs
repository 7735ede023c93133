/*
 * Voids every tender on the current check through a Voider created with the TouchAllTenders
 * reason, then flags totals for recalculation. It needs an employee and a fully started, idle
 * transaction that is not a closed check adjust or transaction void. It is refused while filtering
 * is active. RunCommand wraps the work in a log entry that ends with the command's result.
 */
using System;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.Ops.State;
using Elmetor.Ops.Void;

namespace Elmetor.Ops.CommandHandlers
{
    class VoidAllTenders : VoidBase
    {
        public VoidAllTenders()
        {
        }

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
            CommandResult result = TestState(TestTransFullyStartedAndIdle |
                                             TestNotClosedCheckAdjust     |
                                             TestNotTransVoid);
            if (result.IsFailed)
            {
                return result;
            }

            if (CS.GuestCheck.FilteringActive)
            {
                return new CommandResult(EErrorIds.FilterUsed);
            }

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            CLogger newLog = new CLogger("VoidAllTenders");

            CommandResult result = DoCommand();

            newLog.End(result);
            return result;
        }

        protected CommandResult DoCommand()
        {
            // The Voider is created on the first run and reused by later runs of the same handler
            // instance.
            if (mVoider == null)
            {
                mVoider = new Voider(this, OpsVoidReason.TouchAllTenders);
            }


            // An empty check succeeds with nothing voided and no action recorded.
            if (CS.GuestCheck.Detail.Count == 0)
            {
                return CommandResult.Success;
            }

            // Void tenders
            CommandResult result = CommandResult.Success;
            result = mVoider.VoidAllTenders();

            // On failure, totals are not re-flagged and no action is recorded.
            if (result.IsFailed)
            {
                return result;
            }

            CS.SetFlagsToSortDetailAndCalcTotals();
            OP.LastAction = new State.Action(OP.Text, EActionIds.VoidAllTenders);
            return CommandResult.Success;
        }
    }
}
