/*
 * Deposits funds into each till receptacle the operator selected. AllowCommand applies the shared
 * cash management permission check with true as its argument. RunCommand gathers the selected
 * receptacles, builds a TillReceptacle titled for the till transactions menu, and passes the list
 * to DepositMultipleReceptacleFunds. A failed result is returned unchanged, and any other outcome
 * is reported as plain success.
 */
using System.Collections.Generic;
using Elmetor.CashManagement;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.CashManagement.Properties.Resources;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// This operation is used to add funds to the current till receptacle.
    /// This does not require that the till receptacle be closed.
    /// </summary>
    /// <keys>
    /// None
    /// </keys>
    class DepositMultipleTillFunds : CashManagementBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get { return (TransactionPrivileges.CASH_MANAGEMENT_TILL_TRANSACTION); }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get { return (EAuthorizationIds.CASH_MANAGEMENT_TILL_TRANSACTION); }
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
            List<CGwReceptacleDetail> cgwReceptacles = GetMultipleReceptacles();

            CashManagement.TillReceptacle tillReceptacle = new CashManagement.TillReceptacle(OP, ETitlesIds.CASH_MANAGEMENT_TILL_TRANSACTIONS_MENU);
            tillReceptacle.OpParameters.RequireWorkstationAssignment = false;
            // Workstation assignment is not required. Operator assignment is required only when
            // the operator lacks AllowAssignedReceptacleAccess.
            tillReceptacle.OpParameters.RequireOperatorToBeAssigned = !OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
            CommandResult result = tillReceptacle.DepositMultipleReceptacleFunds(cgwReceptacles);

            if (result.IsFailed)
            {
                return result;
            }

            return CommandResult.Success;
        }
    }
}
