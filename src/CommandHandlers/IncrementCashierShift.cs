using System.Collections.Generic;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// This command is used for incrementing the  shift of a  cashier. 
    /// </summary>
    internal class IncrementCashierShift : CommandHandlerBase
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
        /// Runs the Increment Cashier Shift operation.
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
        /// <returns></returns>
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
                return new CommandResult(OpsText.EErrorIds.EMPTY_RVC_PARM_SJ);
            }

            if (!CS.EmplSession.RolePrivileges.IncrementCashierShift)
            {
                return new CommandResult(OpsText.EErrorIds.NO_USER_RIGHT_FOR_EMPLOYEE);
            }

            // Create the request object
            var cashierRequest = new OpsCashierRequest(OP.Text);

            // This operation is attributed to Current Revenue Center on Ops
            cashierRequest.CashierList.PopulateRevenueCenters(OP);

            //Read all the cashiers for the specified revenue center
            foreach (EmployeeRevenueCenter rvc in cashierRequest.CashierList.CashierRevenueCenters)
            {
                // Entries with a revenue center ID of zero or less are skipped, so no cashiers are
                // read for them.
                if (rvc.m_rvcId > 0)
                {
                    // Cycle all cashiers and set the cashier summary information

                    List<DbCashier> cashierList = OP.DataStore.ReadAllCashiers(rvc.m_rvcId); 

                    for (int i = 0; i < cashierList.Count; i++)
                    {
                        CashierInfo cashierInfo = new CashierInfo(cashierList[i], rvc.m_rvcId, OP);
                        cashierRequest.CashierList.Add(cashierInfo); 
                    }
                }
            }
            
            // Shows the cashier selection; the request's Success flag and selected cashier are the
            // only outcome read back.
            OP.RunRequest(cashierRequest);

            // Check to see whether or not the user has successfully completed the operation
            if (!cashierRequest.Success || cashierRequest.SelectedCashier == null)
            {
                // A dismissed selection or no chosen cashier is treated as a user cancel, not a
                // failure.
                return CommandResult.Cancelled;
            }

            // Get the details of the cashier we selected
            cashierRequest.SelectedCashier.GetCashierInfo();

            // If the selected cashier's details cannot be loaded, the command ends as cancelled.
            if (cashierRequest.SelectedCashier.m_cashierDef == null)
            {
                return CommandResult.Cancelled;
            }

            // Success is returned after a cashier is selected and loaded; no shift number is
            // changed here.
            return CommandResult.Success;
        }
        #endregion RunCommand
    }
}
