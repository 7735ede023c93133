/*
 * Common gate for combo meal commands, which need a signed-in employee and an open transaction.
 * AllowCommand further requires the transaction to be fully started and idle, not in closed check
 * adjust and not a void, and the check must not be filtered.
 */
using Elmetor.Ops.CommandHandlers.CashManagementHandlers.Utils;
using Elmetor.Ops.Communications;
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;

namespace Elmetor.Ops.CommandHandlers
{
    #region ComboMealBase class

    internal class ComboMealBase : CommandHandlerBase
    {
        #region Overrides - CommandHandlerBase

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
            // All three state tests are combined into one call, so the first failure is returned
            // before the filtering check is reached.
            CommandResult cmdResult = TestState(TestTransFullyStartedAndIdle |
                                                   TestNotClosedCheckAdjust |
                                                   TestNotVoid);

            if (cmdResult.IsFailed)
            {
                return cmdResult;
            }

            // Disallow while check is being filtered
            if (CS.GuestCheck.FilteringActive)
            {
                return new CommandResult(EErrorIds.EFTU_UNAVAILABLE_WHILE_FILTERING);
            }

            return CommandResult.Success;
        }

        #endregion
    }

    #endregion
}
