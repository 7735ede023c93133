/*
 * Deposits funds into the selected tills and closes them in one operation. Permission needs both
 * the shared cash management check and the end-of-day privilege, and a failed end-of-day check
 * cancels the command. RunCommand logs the action, builds a TillReceptacle with the receptacle
 * detail title, and hands the list to DepositFundsAndCloseReceptacle. That method's failure is
 * returned unchanged.
 */
using System.Collections.Generic;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore;
using Elmetor.Ops.CashManagement;
using Elmetor.PosCore.DataStore;
using Elmetor.CashManagement;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// This operation is used to deposit funds into the selected till
    /// receptacles and close them.
    /// </summary>
    /// <keys>
    /// None
    /// </keys>
    internal class DepositTillFundsAndClose : CashManagementBaseHandler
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

            // Closing a till needs the end-of-day right in addition to the till transaction
            // privilege named above.
            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.CASH_MANAGEMENT_END_OF_DAY, EAuthorizationIds.CASH_MANAGEMENT_END_OF_DAY))
                return CommandResult.Cancelled;

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Deposit Till Funds And Close");

            // Get the selected tills
            List<CGwReceptacleDetail> cgwReceptacles = GetMultipleReceptacles();

            // The title comes from the cash management resource index, cast to the ETitlesIds type
            // the constructor takes.
            CashManagement.TillReceptacle tillReceptacle = new CashManagement.TillReceptacle(OP, (Elmetor.Ops.OpsText.ETitlesIds)(Elmetor.Ops.CashManagement.Properties.Resources.ResourceIndex.TitleCashManagementReceptacleDetail));
            tillReceptacle.OpParameters.RequireWorkstationAssignment = false;
            // Operator assignment is required only when the operator lacks
            // AllowAssignedReceptacleAccess, and workstation assignment is not required.
            tillReceptacle.OpParameters.RequireOperatorToBeAssigned = !OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
            CommandResult result = tillReceptacle.DepositFundsAndCloseReceptacle(cgwReceptacles);

            if (result.IsFailed)
            {
                return result;
            }

            return CommandResult.Success;
        }
    }
}
