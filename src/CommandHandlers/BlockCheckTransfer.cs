using System.Collections.Generic;
using Elmetor.Ops.OpsText;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Transfers a block of open checks from one employee to another without asking about each
    /// check. Run as a command (AutoBlockCheckTransfer), it takes every check of the employee that
    /// EmployeeFrom supplies and gives it to the signed-in employee. Delivery handlers call
    /// TransferCheckQuiet directly to hand a check to its courier. Each check is picked up and
    /// transferred through AddTransferCheck.TransferCheck, which writes and posts it, and the
    /// unchanged transaction is then given back, so no transaction is left open.
    /// </summary>
    internal class BlockCheckTransfer : CommandHandlerBase
    {
        protected override bool AllowedWithNoTransaction() { return true; }

        protected override CommandResult AllowCommand()
        {
            return TestState(TestEmployeeSignedIn | TestTransNotBegun);
        }

        protected override CommandResult RunCommand()
        {
            long employeeFrom;
            CommandResult result = EmployeeFrom(out employeeFrom);
            if (!result.IsSuccess)
            {
                return result;
            }

            // The same checks AutoBlockCheckTransfer offers the employee for: open in this
            // workstation's revenue center and not open on another system.
            List<CheckSummaryData> checks = OP.OpsContext.FullCheckSummaryDataList.FindAll(csd =>
                csd.RevCtrId == OP.CurrentWsRvcId.Value && csd.EmployeeId == employeeFrom && !csd.IsOpenOnOtherSystem);

            // Zero: the signed-in employee becomes the owner.
            return TransferCheckQuiet(0, employeeFrom, checks, true);
        }

        /// <summary>
        /// Supplies the employee whose checks are transferred. The default supplies none, so the
        /// command stops without error; subclasses override it to ask for an employee.
        /// </summary>
        protected virtual CommandResult EmployeeFrom(out long employeeFrom)
        {
            employeeFrom = 0;
            return CommandResult.Cancelled;
        }

        /// <summary>
        /// Transfers each listed check owned by employeeFrom to employeeTo (zero: the signed-in
        /// employee). A check that is no longer owned by employeeFrom is left alone. With
        /// autoTransferMode the transfer-other-employee authorization is not asked for. Every
        /// check is tried; the result is the first failure, or Success.
        /// </summary>
        public CommandResult TransferCheckQuiet(long employeeTo, long employeeFrom, List<CheckSummaryData> checks, bool autoTransferMode)
        {
            // A check picked up here would replace the open transaction.
            if (CS.GuestCheck.CheckTransactionIsActive)
            {
                return new CommandResult(EErrorIds.TRANSACTION_IN_PROGRESS);
            }

            CommandResult firstFailure = null;
            bool previousMode = CS.IsAutoBlockCheckTransferMode;
            CS.IsAutoBlockCheckTransferMode = autoTransferMode;
            try
            {
                foreach (CheckSummaryData summary in checks)
                {
                    if (summary.EmployeeId != employeeFrom)
                    {
                        continue;
                    }

                    CommandResult result = TransferOneCheck(employeeTo, summary);
                    if (result.IsFailed)
                    {
                        OpsLogger.LogAlways(string.Format("Block check transfer of check {0} from employee {1} to {2} failed: {3}",
                            summary.Guid, employeeFrom, employeeTo, result.ToLogString()));
                        if (firstFailure == null)
                        {
                            firstFailure = result;
                        }
                    }
                }
            }
            finally
            {
                CS.IsAutoBlockCheckTransferMode = previousMode;
            }

            return firstFailure ?? CommandResult.Success;
        }

        private CommandResult TransferOneCheck(long employeeTo, CheckSummaryData summary)
        {
            CGwCheck check;
            bool overrideOpenOnSystem;
            bool overrideOwnedByOfflineUws;
            CommandResult result = AddTransferCheck.GetCheck(this, summary.Guid, out check, out overrideOpenOnSystem, out overrideOwnedByOfflineUws);
            if (result.IsFailed)
            {
                return result;
            }

            // GetCheck claimed the check, so TransferCheck releases the claim on failure.
            AddTransferCheck transfer = new AddTransferCheck();
            CopyInitialStateTo(transfer);
            result = transfer.TransferCheck(check, overrideOpenOnSystem, overrideOwnedByOfflineUws, employeeTo, true);
            CopyFinalStateFrom(transfer);

            // TransferCheck has written and posted the check with its new owner. The picked-up
            // check has no new round, so it is given back the way a service total gives back an
            // unchanged check: a cancel without confirmation that keeps the operator signed in.
            if (CS.GuestCheck.CheckTransactionIsActive)
            {
                CommandResult endResult = DoTransactionCancel(false, true);
                if (result.IsSuccess)
                {
                    result = endResult;
                }
            }

            return result;
        }
    }
}
