using System;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.Operations;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Base class for tips-related commands
    /// </summary>
    class TipsBase : CommandHandlerBase
    {
        #region Members
        /// <summary>
        /// True to prompt for an employee, false to use the logged in employee name
        /// </summary>
        protected bool mPromptForEmployee = false;

        /// <summary>
        /// The tip amount
        /// </summary>
        protected Decimal mAmount = 0;

        /// <summary>
        /// The employee associated with the tip
        /// </summary>
        protected DbEmployee mEmployee = null;
        #endregion

        #region Command Logic Override Methods
        /// <summary>
        /// Whether this command is allowed without an employee
        /// </summary>
        /// <returns>False</returns>
        protected override bool AllowedWithNoEmployee()
        {
            // A tip is always tied to an employee, so these commands need a signed-in employee.
            return false;
        }

        /// <summary>
        /// Whether this command is allowed without a begun transaction
        /// </summary>
        /// <returns>True</returns>
        protected override bool AllowedWithNoTransaction()
        {
            // Tips are entered outside a guest check, so no transaction needs to be open.
            return true;
        }

        /// <summary>
        /// Allowed in void mode
        /// </summary>
        /// <returns>True</returns>
        protected override bool AllowedInVoidMode()
        {
            return true;
        }

        /// <summary>
        /// Checks any states that would prevent command execution
        /// </summary>
        /// <returns>CommandResult indicating the test failed for any of the following reasons:
        /// State is not stat_trans_not_begun
        /// item_weight_state != ITEM_WEIGHT_NULL
        /// chaining_detail = .T. indicating currently chained to a remote detail</returns>
        protected override CommandResult AllowCommand()
        {
            // The tests are joined into one mask, and the first failed test is returned as is,
            // with its own error.
            CommandResult cmdResult = TestState(TestTransNotBegun |
                                                TestNotItemWeighed |
                                                TestChainDetailNotAllowed);

            // Fails if test fails.
            if (cmdResult.IsFailed)
                return cmdResult;

            return CommandResult.Success;
        }
        #endregion

        /// <summary>
        /// Type of tips - Direct or Indirect
        /// </summary>
        protected bool mDirectTips = true;
    }

    /// <summary>
    /// Command handler for Tips
    /// </summary>
    class DirectTips : TipsBase
    {
        /// <summary>
        /// Call TipSupport to run this command
        /// </summary>
        /// <returns>Command result</returns>
        protected override CommandResult RunCommand()
        {
            // The command handlers differ only in the tip type and employee type they pass;
            // TipSupport does the prompting and the posting.
            TipSupport tipSupport = new TipSupport(OP,
                                                   KeyboardData,
                                                   TipSupport.TipType.Direct,
                                                   TipSupport.EmployeeType.SignedInUser);
            return tipSupport.Execute();
        }
    }

    /// <summary>
    /// Command hander for queued tips
    /// </summary>
    class IndirectTips : TipsBase
    {
        /// <summary>
        /// Call TipSupport to run this command
        /// </summary>
        /// <returns>Command result</returns>
        protected override CommandResult RunCommand()
        {
            // Indirect is the queued tip type, credited to the signed-in user.
            TipSupport tipSupport = new TipSupport(OP,
                                                   KeyboardData,
                                                   TipSupport.TipType.Indirect,
                                                   TipSupport.EmployeeType.SignedInUser);
            return tipSupport.Execute();
        }
    }

    /// <summary>
    /// Command handler for Direct Tips Other
    /// </summary>
    internal class DirectTipsOther : TipsBase
    {
        /// <summary>
        /// Call TipSupport to run this command
        /// </summary>
        /// <returns>Command result</returns>
        protected override CommandResult RunCommand()
        {
            // The employee who gets the tip is prompted for instead of taken from the sign-in.
            TipSupport tipSupport = new TipSupport(OP,
                                                   KeyboardData,
                                                   TipSupport.TipType.Direct,
                                                   TipSupport.EmployeeType.PromptForEmployee);
            return tipSupport.Execute();
        }
    }

    /// <summary>
    /// Command handler for Queued Tips Other
    /// </summary>
    class IndirectTipsOther : TipsBase
    {
        /// <summary>
        /// Call TipSupport to run this command
        /// </summary>
        /// <returns>Command result</returns>
        protected override CommandResult RunCommand()
        {
            TipSupport tipSupport = new TipSupport(OP,
                                                   KeyboardData,
                                                   TipSupport.TipType.Indirect,
                                                   TipSupport.EmployeeType.PromptForEmployee);
            return tipSupport.Execute();
        }
    }

    /// <summary>
    /// Command handler for TIP-track tip distribution
    /// </summary>
    class TipTrackTipOut : TipsBase
    {
        /// <summary>
        /// Call TipSupport to run this command
        /// </summary>
        /// <returns>Command result</returns>
        protected override CommandResult RunCommand()
        {
            // The trailing true is passed only by the TIP-track commands.
            TipSupport tipSupport = new TipSupport(OP,
                                                   KeyboardData,
                                                   TipSupport.TipType.Indirect,
                                                   TipSupport.EmployeeType.PromptForEmployee,
                                                   true);
            return tipSupport.Execute();
        }
    }

    /// <summary>
    /// Comamnd handler for TIP-track edit tips
    /// </summary>
    class TipTrackEdit : TipsBase
    {
        /// <summary>
        /// Call TipSupport to run this command
        /// </summary>
        /// <returns>Command result</returns>
        protected override CommandResult RunCommand()
        {
            // Edit prompts for the employee whose tips are to be changed.
            TipSupport tipSupport = new TipSupport(OP,
                                                   KeyboardData,
                                                   TipSupport.TipType.Edit,
                                                   TipSupport.EmployeeType.PromptForEmployee,
                                                   true);
            return tipSupport.Execute();
        }
    }

    /// <summary>
    /// Handler for TIP-track edit tips for only current employee
    /// </summary>
    class TipTrackEditOnlyMyTips : TipsBase
    {
        /// <summary>
        /// Call TipSupport to run this command
        /// </summary>
        /// <returns>Command result</returns>
        protected override CommandResult RunCommand()
        {
            // EditMyTips still passes PromptForEmployee; any limit to the current employee's tips
            // comes from the EditMyTips tip type inside TipSupport.
            TipSupport tipSupport = new TipSupport(OP,
                                                   KeyboardData,
                                                   TipSupport.TipType.EditMyTips,
                                                   TipSupport.EmployeeType.PromptForEmployee,
                                                   true);
            return tipSupport.Execute();
        }
    }
}
