/*
 * Command handlers that clock an employee in, clock them out, or toggle between the two. ClockBase
 * holds the shared gate: the time clock must be enabled in property parameters and no transaction
 * may have begun. It also allows running with no signed-in employee, so a clock-in can come before
 * sign-in. Each subclass resets the transaction state to NewTransInit, hands the work to
 * LaborSupport with the keyboard data and a named logger, and closes the log with the returned
 * status.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Posting;
using Elmetor.TotalsPosting;
using Elmetor.Ops.Operations;

namespace Elmetor.Ops.CommandHandlers 
{
    internal class ClockBase : CommandHandlerBase
    {
        #region Overrides - CommandHandlerBase
        // If no employee is signed in, then they might be
        // trying to sign in and clock in
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            // Disallow if transaction is in progress
            if (!CS.PropertyParm.Timeclock.TimeClockEnabled)
            {
                return new CommandResult(EErrorIds.TIME_CLOCK_SYSTEM_NOT_ACTIVE);
            }

            // The transaction test runs only after the time clock setting, so a disabled time
            // clock reports that error even in the middle of a transaction.
            CommandResult cr = TestState(TestTransNotBegun);
            if (cr.IsFailed)
            {
                return cr;
            }

            return CommandResult.Success;
        }


        #endregion
    }

    internal class ClockIn : ClockBase
    {
        protected override CommandResult RunCommand()
        {
            CLogger log = new CLogger("ClockIn");
            // The state is reset before LaborSupport runs, so it stays NewTransInit whether the
            // clock-in succeeds or fails.
            TransState = ETransState.NewTransInit;
            LaborSupport labor = new LaborSupport(OP, KeyboardData, log);
            CommandResult status = labor.ClockIn ();
            log.End(status);
            return status;
        }
    }

    internal class ClockOut : ClockBase
    {
        protected override CommandResult RunCommand()
        {
            CLogger log = new CLogger("ClockOut");
            TransState = ETransState.NewTransInit;
            LaborSupport labor = new LaborSupport(OP, KeyboardData, log);
            CommandResult status = labor.ClockOut();
            log.End(status);
            return status;
        }
    }

    internal class ClockInOut : ClockBase
    {
        protected override CommandResult RunCommand()
        {
            CLogger log = new CLogger("ClockInOut");
            TransState = ETransState.NewTransInit;
            LaborSupport labor = new LaborSupport(OP, KeyboardData, log);
            CommandResult status = labor.ClockInOut();
            log.End(status);
            return status;
        }
    }

}
