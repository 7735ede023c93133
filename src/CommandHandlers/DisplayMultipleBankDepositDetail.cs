/*
 * Shows detail for the bank deposit receptacles selected on the dashboard. After the shared
 * permission check, RunCommand reads the selection as dashboard receptacle details and hands it to
 * a BankDepositReceptacle's DisplayReceptacelDetail. It returns a failure unchanged and success
 * otherwise.
 */
using System.Collections.Generic;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore;
using Elmetor.Ops.CashManagement;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.CashManagement.Properties.Resources;

namespace Elmetor.Ops.CommandHandlers
{

    /// <summary>
    /// This operation is used to view the current bank deposit receptacle
    /// information.
    /// </summary>
    /// <keys>
    /// None
    /// </keys>
    class DisplayMultipleBankDepositDetail : CashManagementBaseHandler
    {
        #region Overrides

        protected override TransactionPrivileges TransPrivilege
        {
            get { return (TransactionPrivileges.CASH_MANAGEMENT_DISPLAY_RECEPTACLE_DETAIL); }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get { return (EAuthorizationIds.CASH_MANAGEMENT_DISPLAY_RECEPTACLE_DETAIL); }
        }

        /// <summary>
        /// Check security and continue from there.
        /// </summary>
        /// <returns></returns>
        protected override CommandResult AllowCommand()
        {
            CommandResult result = AllowCashManagementOperation(true);
            if (result.IsFailed)
                return result;

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            // Reads the dashboard selection rather than GetMultipleReceptacles, so the list holds
            // DashboardReceptacleDetail entries.
            List<DashboardReceptacleDetail> cgwReceptacles = GetMultipleReceptaclesForDashboardDisplay();

            BankDepositReceptacle receptacle = new BankDepositReceptacle(OP, ETitlesIds.CASH_MANAGEMENT_RECEPTACLE_DETAIL_SCREEN);
            receptacle.OpParameters.RequireWorkstationAssignment = false;
            // Neither workstation nor operator assignment is required here, whatever the
            // operator's AllowAssignedReceptacleAccess setting.
            receptacle.OpParameters.RequireOperatorToBeAssigned = false;
            CommandResult result = receptacle.DisplayReceptacelDetail(cgwReceptacles);

            if (result.IsFailed)
            {
                return result;
            }

            return CommandResult.Success;
        }

        #endregion
    }
}
