/*
 * Lets an employee change the serving period, either for the whole revenue center or for the
 * current check. Both handlers use ServingPeriodSupport to check the privilege and show the
 * selection, raise a preview event that can cancel, and then update the session's serving period
 * and menu levels. The revenue-center handler also offers an automatic choice, posts the change
 * with the automatic flag and logs it to the journal. The check handler only sets the period on
 * the guest check.
 */
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.PosCore.Text;
using Elmetor.Ops;
using Elmetor.Ops.Communications;
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.Posting;
using Elmetor.Ops.State;
using Task = System.Threading.Tasks.Task;


namespace Elmetor.Ops.CommandHandlers
{
    class ChangeRvcServingPeriod : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            // Revenue-center changes are refused while a check transaction is active.
            if (this.CS.GuestCheck.CheckTransactionIsActive)
                return new CommandResult(EErrorIds.NoChangeWhileRecall);

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            ServingPeriodSupport support = new ServingPeriodSupport(this.OP, this.DS);
            // Adds an entry with object number 0 to the list for automatic mode.
            support.AllowAutomatic = true;
            if (!support.CheckPrivilege())
                return CommandResult.Cancelled;

            DbServingPeriod period;
            CommandResult result = support.GetServingPeriod(out period);
            if (result.IsFailed)
                return result;

            OpsChangeServingPeriodEventArgs posEventArgs = 
                new OpsChangeServingPeriodEventArgs(ProcedureTypes.CommandHandler);
            // A preview handler that returns false cancels the command before anything is changed.
            if (!this.OP.RaisePreviewEvents(posEventArgs))
                return CommandResult.Cancelled;

            // ID 0 means automatic: the session picks the period itself, and the placeholder is
            // replaced by that definition, so the posting, state update and journal all use a
            // configured period.
            if ((int)period.ServingPeriodID == 0)
            {
                this.OP.CheckSession.CurrentServingPeriod.SetAutomatic(this.OP.DataStore, (int)this.OP.CurrentWsRvcId);
                period = this.OP.CheckSession.CurrentServingPeriod.Def;
                this.OP.CheckSession.RvcParm.General.AutoServingPeriod = 1;
            }
            else
            {
                this.OP.CheckSession.RvcParm.General.AutoServingPeriod = 0;
            }

            // The change is posted before UpdateStateAndLastAction runs, so a failed post returns
            // without updating menu levels, the last action or the journal.
            result = Ops.Posting.Update.UpdateRvcServingPeriod(
                this.OP, 
                this.OP.CheckSession.RvcParm.General.HierStrucID, 
                period.ServingPeriodID,
                this.OP.UwsDef.WorkstationID,
                this.OP.CheckSession.RvcParm.General.AutoServingPeriod);
            if (result.IsFailed)
                return result;

            support.UpdateStateAndLastAction(period, posEventArgs);
            this.LogToJournal(period);
            // The transaction state is reset, and the result of the serving period test becomes
            // the command result.
            this.TransState = ETransState.NewTransInit;
            result = TestState(TestServingPeriodValid);
            return result;
        }

        private void LogToJournal(DbServingPeriod period)
        {
            AppOfflineInfo appInfo = new AppOfflineInfo(this.OP);
            this.OP.Journal.LogServingPeriodChange(this.OP.CheckSession.RvcParm, period);
        }
    }

    class ChangeUwsServingPeriod : CommandHandlerBase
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
            // Check-level changes need a fully started, idle transaction that is neither a closed
            // check adjust nor exempt, is not a reopened check, and has no item entered this
            // round.
            CommandResult result = TestState(TestTransFullyStartedAndIdle | TestNotClosedCheckAdjust | TestExemptNotAllowed);
            if (result.IsFailed)
                return result;

            if (this.CS.GuestCheck.TF_REOPENED_CHECK)
                return new CommandResult(EErrorIds.CannotChangeServingPeriodOnReopenedCheck);

            if (this.CS.GuestCheck.CheckItemEnteredThisRound())
                return new CommandResult(EErrorIds.CannotChangeServingPeriodAfterRound);

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            ServingPeriodSupport support = new ServingPeriodSupport(this.OP, this.DS);
            // This handler leaves AllowAutomatic false, so the list holds only configured periods.
            if (!support.CheckPrivilege())
                return CommandResult.Cancelled;

            DbServingPeriod period;
            CommandResult result = support.GetServingPeriod(out period);
            if (result.IsFailed)
                return result;

            OpsChangeServingPeriodEventArgs posEventArgs = 
                new OpsChangeServingPeriodEventArgs(ProcedureTypes.CommandHandler);
            if (!this.OP.RaisePreviewEvents(posEventArgs))
                return CommandResult.Cancelled;

            support.UpdateStateAndLastAction(period, posEventArgs);
            // After the session state is updated, the period is also stored on the guest check;
            // nothing is posted for a check-level change.
            CS.GuestCheck.SetCheckServingPeriod(period);
            result = TestState(TestServingPeriodValid);
            return result;
        }
    }
}
