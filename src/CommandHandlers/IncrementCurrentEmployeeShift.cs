/*
 * Advances the signed-in employee's shift by one, optionally through the time clock. After guards
 * for configuration, shift tracking, an employee session and the IncrementCurrentEmplShift
 * privilege, plus a user confirmation, it tries an automatic clock-out and clock-in when the time
 * clock is enabled and an increment-on-clock option applies. Only when no automatic clock-out
 * succeeded does it read the employee's current shift record, increment its number and post it
 * through Posting.Update. Unlike the cashier variant, AllowCommand does not require an active
 * cashier.
 */
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.Ops.Operations;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Increments current employees' shift.
    /// </summary>
    internal class IncrementCurrentEmployeeShift : CommandHandlerBase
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
        /// Runs the Increment Current Employee Shift operation.
        /// </summary>
        /// <returns></returns>
        protected override CommandResult RunCommand()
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
                CS.EmplSession.Employee == null)
            {
                return new CommandResult(OpsText.EErrorIds.EMPTY_EMP_SESSION);
            }

            if (!CS.EmplSession.RolePrivileges.IncrementCurrentEmplShift)
            {
                return new CommandResult(OpsText.EErrorIds.NO_USER_RIGHT_FOR_EMPLOYEE);
            }
            if (!OP.AskQuestion(OpsText.EConfirmIds.CONFIRM_INCREMENT_CURRENT_SHIFT))
            {
                return CommandResult.Cancelled;
            }

            // Both flags start false, so when the time clock is disabled or neither option applies
            // the manual increment below runs.
            bool autoClockOutSuccessful = false;
            bool autoClockInSuccessful = false;

            if (OP.CheckSession.PropertyParm.Timeclock.TimeClockEnabled)
            {
                // Each side needs both the revenue-center setting and the matching role privilege;
                // for example, the clock-in setting on with its privilege off, and the clock-out
                // pair off, skips the automatic path.
                if (((CS.RvcParm.Confirm.IncrementEmployeeShiftWhenClockingIn && CS.EmplSession.RolePrivileges.IncrementEmployeeShiftWhenClockingIn) ||
                    (CS.RvcParm.Confirm.IncrementEmployeeShiftWhenClockingOut && CS.EmplSession.RolePrivileges.IncrementEmployeeShiftWhenClockingOut)))
                {
                    // A failed automatic clock-out and in aborts with CANNOT_INCREMENT_SHIFT
                    // before any manual increment.
                    if (LaborSupport.ClockOutAndInAuto(OP, CS.EmplSession.Employee, CS.RvcParm, out autoClockOutSuccessful, out autoClockInSuccessful).IsFailed)
                    {
                        return new CommandResult(OpsText.EErrorIds.CANNOT_INCREMENT_SHIFT);
                    }
                }

            }

            // Only the clock-out flag decides this; after a successful automatic clock-out no
            // shift record is read or written here.
            if (!autoClockOutSuccessful)
            {
                // grab the last shift
                ShiftInfo shiftInfo;

                // The lookup uses the employee instance ID and the session's current shift number;
                // a failed call or a null record both return SHIFT_NOT_FOUND.
                if (Posting.Update.GetEmployeeShiftInfo(OP, CS.EmplSession.Employee.EmployeeInstanceID, CS.EmplSession.Employee.ShiftNumber, out shiftInfo).IsFailed ||
                    shiftInfo == null)
                {
                    return new CommandResult(OpsText.EErrorIds.SHIFT_NOT_FOUND);
                }

                shiftInfo.RevCtrID = (int) CS.EmplSession.Employee.RevCtrID;
                shiftInfo.ShiftNumber++;

                // An update failure also reports SHIFT_NOT_FOUND rather than the update's own
                // result.
                if (Posting.Update.UpdateEmployeeShift(OP, CS.EmplSession.Employee, shiftInfo).IsFailed)
                {
                    return new CommandResult(OpsText.EErrorIds.SHIFT_NOT_FOUND);
                }
            }
            OP.ShowMessage(OpsText.ESelectCashierIds.SELECT_CASHIER);
            return CommandResult.Success;
        }
    }
    #endregion RunCommand
}
