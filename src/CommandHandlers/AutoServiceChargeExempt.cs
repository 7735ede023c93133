using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Common.Classes;

namespace Elmetor.Ops.CommandHandlers
{
    /**
     * Base Class:              CommandHandlerBase
     * Command Class:           CommandClasses.AutoServiceChargeExempt
     * Command Handler Class:   CommandHandlers.AutoServiceChargeExempt
    **/

    class AutoServiceChargeExempt : CommandHandlerBase
    {
        /// <summary>
        /// Checks run before the command executes. The state tests must pass first, and the command
        /// is refused outright when automatic service charges are not active on the check.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            CommandResult lResult = TestState(TestTransFullyStartedAndIdle
                                            | TestNotItemWeighed
                                            | TestNotCreditCardPosting
                                            | TestNoChangeOnCheck);

            if (lResult.IsFailed) return lResult;

            if (!CS.GuestCheck.AutoServiceChargeActive)
            {
                return new CommandResult(EErrorIds.CommandNotSupported);
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Disables the automatic service charge on the current check. When the revenue-centre
        /// default is off, the charge must still be active to be disabled here.
        /// </summary>
        protected override CommandResult RunCommand()
        {
            // Make sure the employee has AutoServiceChargeExempt Trans auth & AutoServiceChargeExempt Report auth
            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.AutoServiceChargeExempt, EAuthorizationIds.AutoSvcChargeExempt))
            {
                return CommandResult.Cancelled;
            }

            // With the default set to off, the check stays in its current transaction state and
            // only the charge is disabled.
            if (CS.RvcParm.General.AutoSvcDefltToOff) // If the rvcparam default is off, turn on and off
            {
                if (!CS.GuestCheck.AutoServiceChargeActive)
                {
                    return new CommandResult(EErrorIds.CommandNotSupported);
                }

                CS.GuestCheck.DisableAutogratuity();
            }
            else
            {
                // With the default on, the check also returns to line assembly. Edits to a closed
                // check are marked as modifications so that the change is kept.
                CS.GuestCheck.DisableAutogratuity();
                TransState = ETransState.AssembleLine;

                if (CS.GuestCheck.TF_CLSD_CHK_EDIT)
                {
                    CS.GuestCheck.TF_CLSD_CHK_MODIFIED = true;
                }
            }

            // Not 100% so do it anyway to be safe.
            CS.DoCalculateTotals = true;

            // Save the name of the command as the last action, so function can be repeated if needed.
            OP.LastAction = new State.ActionAutomaticServiceChargeExempt(OP.Text, EActionIds.ASCExempt);
            return CommandResult.Success;
        }
    }
}
