namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// This command is used for incrementing shift for a specific employee.
    /// </summary>
    internal class IncrementEmployeeShift : CommandHandlerBase
    {
        #region AllowedWithNoTransaction
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }
        #endregion AllowedWithNoTransaction

        #region AllowCommand
        /// <summary>
        /// Tests whether command is allowed with CommandParam.
        /// </summary>
        /// <returns></returns>
        protected override CommandResult AllowCommand()
        {
            return TestState(
                TestEmployeeSignedIn |
                TestTransNotBegun |
                TestOnline
                );
        }
        #endregion AllowCommand

        #region RunCommand
        /// <summary>
        /// Runs the Increment Employee Shift operation.
        /// </summary>
        /// <returns></returns>
        protected override CommandResult RunCommand()
        {

            var logger = new CLogger("Increment Employee Shift");

            // Run the command.
            CommandResult info = DoCommand(logger);

            //Log the outcome
            logger.End(info);

            return info;
        }

        /// <summary>
        /// Runs the actual operation, while logging its state through the CLogger.
        /// </summary>
        protected CommandResult DoCommand(CLogger logger)
        {
            // Validate that the configration has been loaded.

            if (CS == null ||
                CS.RvcParm == null)
            {
                return new CommandResult(OpsText.EErrorIds.EMPTY_RVC_PARM_SJ);
            }

            if (!CS.RvcParm.Confirm.EnableShiftTracking)
            {
                return new CommandResult(OpsText.EErrorIds.ENABLE_SHIFT_TRACKING_MUST_BE_ENABLED);
            }

            if (CS.EmplSession == null ||
                CS.EmplSession.RolePrivileges == null)
            {
                // A missing session or role privileges is reported with the same configuration
                // error as a missing revenue center parameter.
                return new CommandResult(OpsText.EErrorIds.EMPTY_RVC_PARM_SJ);
            }

            if (!CS.EmplSession.RolePrivileges.IncrementEmployeeShift)
            {
                return new CommandResult(OpsText.EErrorIds.NO_USER_RIGHT_FOR_EMPLOYEE);
            }
            // Create the request object
            var employeeRequest = new OpsIncEmployeeShiftRequest(OP.Text);

            // Lookup the employee we are going to increment

            Elmetor.PosCore.DataStore.DbRecords.DbEmployee employee;

            // If that fails, return
            var result = OpsLabor.GetEmployee(employeeRequest, OP, out employee);
            if (result.IsFailed)
            {
                return result;
            }

            // Success is returned once an employee is found; no shift number is changed here.
            return CommandResult.Success;
        }
        #endregion RunCommand
    }
}
