/*
 * Handles a two-step keyed entry on the line being assembled: the first use records a count, the
 * second reads a For value, and any further use is refused. The state tests depend on whether a
 * transaction is already active. Every path except a failed quantity check leaves the transaction
 * in line-assembly state.
 */
using System;

using Elmetor.PosCore.Common;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// 
    /// </summary>
    class AtFor : CommandHandlerBase
    {
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override CommandResult AllowCommand()
        {
            ulong testFlags = 0;
            // With a check already active, only the idle, no check adjust, no weighing and no
            // credit card posting tests apply. Otherwise the cashier, credit card, table, check id
            // and covers prerequisites must also hold.
            if (CS.GuestCheck.CheckTransactionIsActive == true)
            {
                testFlags = TestTransFullyStartedAndIdle | TestNotClosedCheckAdjust | TestNotItemWeighed | TestNotCreditCardPosting;
            }
            else
            {
                testFlags = TestTransIdle | TestCashierActive | TestCreditCardRequired | TestNotClosedCheckAdjust | TestNotItemWeighed | TestNotCreditCardPosting
                | TestTableEntered | TestCheckIdEntered | TestCoversEntered;
            }
            return TestState(testFlags);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override CommandResult RunCommand()
        {
            if (CS.LineTotals.CountEntered == false)
            {
                // First step: the keyed number becomes the line count. For example, keying 3 then
                // this key sets the count to 3. A failed quantity check returns its own result and
                // leaves the transaction state unchanged.
                CommandResult cmdRes = CheckForQuantityEntry(true);
                if (cmdRes.IsSuccess == false)
                {
                    return cmdRes;
                }

                OP.LastAction = new Elmetor.Ops.State.ActionAt(OP.Text, CS.LineTotals.Count);
                TransState = ETransState.AssembleLine;
                return CommandResult.Success;
            }
            else if (CS.LineTotals.ForEntered == false)
            {
                int forValue = 0;
                // Second step: unreadable input, or a value outside NumberRange.ForRange, returns
                // the keyboard read result. Line assembly is still restored.
                if (!KeyboardData.Read(out forValue, NumberRange.ForRange, OP.OpsNumberFormatInfo))
                {
                    TransState = ETransState.AssembleLine;
                    return KeyboardData.LastReadResult;
                }

                CS.LineTotals.For = forValue;

                OP.LastAction = new Elmetor.Ops.State.ActionAtFor(OP.Text, CS.LineTotals.Count, CS.LineTotals.For);
                TransState = ETransState.AssembleLine;
                return CommandResult.Success;
            }
            else
            {
                // A count and a For value are both already entered, so the key is refused with the
                // AtForCount error.
                TransState = ETransState.AssembleLine;
                return new CommandResult(OpsText.EErrorIds.AtForCount);
            }
        }
    }
}
