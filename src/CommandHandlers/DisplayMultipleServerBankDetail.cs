/*
 * Shows detail for the server bank receptacles selected on the dashboard. AllowCommand runs the
 * shared cash management permission check. RunCommand reads the selection as dashboard receptacle
 * details, configures a ServerBankReceptacle, and hands the list to DisplayReceptacelDetail,
 * returning a failure unchanged and success otherwise.
 */
using System.Collections.Generic;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore;
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.CashManagement.Properties.Resources;
using Elmetor.PosCore.DataStore;

namespace Elmetor.Ops.CommandHandlers
{

    /// <summary>
    /// This operation is used to view the current server receptacle
    /// information.
    /// </summary>
    /// <keys>
    /// None
    /// </keys>
    class DisplayMultipleServerBankDetail : CashManagementBaseHandler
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
            // Reads the dashboard selection, giving DashboardReceptacleDetail entries rather than
            // gateway receptacle details.
            List<DashboardReceptacleDetail> cgwReceptacles = GetMultipleReceptaclesForDashboardDisplay();

            // The title is the receptacle detail resource index, cast to ETitlesIds.
            CashManagement.ServerBankReceptacle serverBank = new CashManagement.ServerBankReceptacle(OP, (ETitlesIds)ResourceIndex.TitleCashManagementReceptacleDetail);
            serverBank.OpParameters.RequireWorkstationAssignment = false;
            // Workstation assignment is not required, and operator assignment is required only
            // when the operator lacks AllowAssignedReceptacleAccess.
            serverBank.OpParameters.RequireOperatorToBeAssigned = !OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
            CommandResult result = serverBank.DisplayReceptacelDetail(cgwReceptacles);

            if (result.IsFailed)
            {
                return result;
            }

            return CommandResult.Success;
        }

        #endregion
    }
}
