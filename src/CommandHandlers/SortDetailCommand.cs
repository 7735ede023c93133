/*
 * Commands that request a re-sort of the check detail by raising DoSortCheckDetail. The base
 * command needs an open transaction outside void mode and must pass the cashier, adjustment,
 * posting, weighing, memo tender, condiment and combo meal tests. The subclasses first set the
 * view flags that choose the order. SortBySeat and SortByCourse also run with no transaction.
 */
using Elmetor.PosCore.Extensibility;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// 
    /// </summary>
    class SortDetailCommand : CommandHandlerBase
    {
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoTransaction()
        {
            return false;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedInVoidMode()
        {
            return false;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override CommandResult AllowCommand()
        {
            return TestState(TestCashierActive | TestNotClosedCheckAdjust | TestNotCreditCardPosting | TestNotItemWeighed |
                TestMemoTenderRequired | TestCondimentRequired | TestComboMealInactive);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override CommandResult RunCommand()
        {
            CommandResult res = CommandResult.Success;
            try
            {
                // Request the sorting that is suppose to take place
                CS.DoSortCheckDetail = true;
            }
            catch (CommandResultException cre)
            {
                // A CommandResultException becomes the command's result instead of escaping.
                res = cre.CmdResult;
            }
            return res;
        }
    }


    class SortBySeat : SortDetailCommand
    {

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult RunCommand()
        {
            //
            // Set Sort based on the command being received
            //
            OP.OpsContext.ViewByCourse = false;
            // Seat and course views exclude each other, and fire times are switched off, so only
            // the seat grouping stays active.
            OP.OpsContext.ViewBySeat = true;
            OP.OpsContext.ViewFireTimes = false;
            OP.CheckSession.DoSortCheckDetail = true;
            return CommandResult.Success;
        }
    }

    class SortByCourse : SortDetailCommand
    {
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }
        protected override CommandResult RunCommand()
        {
            //
            // Set Sort based on the command being received
            //
            OP.OpsContext.ViewBySeat = false;
            // Same pattern as the seat sort, with course as the one active grouping.
            OP.OpsContext.ViewByCourse = true;
            OP.OpsContext.ViewFireTimes = false;
            OP.CheckSession.DoSortCheckDetail = true;
            return CommandResult.Success;
        }
    }

    class SortByItemEntry : SortDetailCommand
    {
        protected override CommandResult RunCommand()
        {
            //
            // Set Sort based on the command being received
            //
            OP.OpsContext.ViewBySeat = false;
            // With all three view flags off, the detail is shown in item entry order. Unlike the
            // seat and course sorts, this one keeps the base rule that a transaction must be open.
            OP.OpsContext.ViewByCourse = false;
            OP.OpsContext.ViewFireTimes = false;
            OP.CheckSession.DoSortCheckDetail = true;
            return CommandResult.Success;
        }
    }
}
