/*
 * Advances the signed-in cashier's shift number by one. RunCommand passes its guards in order
 * (configuration loaded, shift tracking on, session and role privileges present, the
 * IncrementCurrentCashierShift privilege, a cashier on the session) and then asks the user to
 * confirm. It reads the shift record for the cashier's current shift, stamps it with the
 * employee's revenue center, increments the number and posts it back. Any lookup or update failure
 * ends the command before the closing message.
 */
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Increments current cashier's shift
    /// </summary>
    internal class IncrementCurrentCashierShift : CommandHandlerBase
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
                TestCashierActive |
                TestOnline
                );
        }
        #endregion AllowCommand

        #region RunCommand
        /// <summary>
        /// Runs the Increment Current Cashier Shift operation.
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
                CS.EmplSession.RolePrivileges == null)
            {
                return new CommandResult(OpsText.EErrorIds.EMPTY_RVC_PARM_SJ);
            }

            if (!CS.EmplSession.RolePrivileges.IncrementCurrentCashierShift)
            {
                return new CommandResult(OpsText.EErrorIds.NO_USER_RIGHT_FOR_EMPLOYEE);
            }

            // The cashier supplies both the ID and the shift number used by the lookup below, so
            // it must exist before anything is read.
            if (CS.EmplSession.Cashier == null)
            {
                return new CommandResult(OpsText.EErrorIds.EMPTY_CASHIER);
            }

            // Declining returns Cancelled with nothing read or written.
            if (!OP.AskQuestion(OpsText.EConfirmIds.CONFIRM_INCREMENT_CURRENT_SHIFT))
            {
                return CommandResult.Cancelled;
            }

            // grab the last shift
            ShiftInfo shiftInfo;

            // The key is the cashier ID cast to int plus the session's current shift number; a
            // failed result or a null record both give SHIFT_CASHIER_NOT_FOUND.
            CommandResult result = Posting.Update.GetCashierShiftInfo(OP, (int) CS.EmplSession.Cashier.CashierID, CS.EmplSession.Cashier.ShiftNumber, out shiftInfo);
            if (result.IsFailed ||
                shiftInfo == null)
            {
                return new CommandResult(OpsText.EErrorIds.SHIFT_CASHIER_NOT_FOUND);
            }

            shiftInfo.RevCtrID = (int) CS.EmplSession.Employee.RevCtrID;
            // A record found for shift 3 is written back as shift 4, carrying the signed-in
            // employee's revenue center rather than the stored one.
            shiftInfo.ShiftNumber++;

             result = Posting.Update.UpdateCashierShift(OP, CS.EmplSession.Cashier, shiftInfo);
            if (result.IsFailed)
            {
                // The update's own failure result is returned unchanged.
                return result;
            }

            OP.ShowMessage(OpsText.ESelectCashierIds.SELECT_CASHIER);
            return CommandResult.Success;
        }
    }
    #endregion RunCommand
}
