using System.Collections.Generic;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore;
using Elmetor.CashManagement;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// This operation is used to add funds to the server receptacle to which you
    /// have the keys.  This does not require that the receptacle be closed.
    /// </summary>
    /// <keys>
    /// None
    /// </keys>
    class DepositMultipleServerBankFunds : CashManagementBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get { return (TransactionPrivileges.CASH_MANAGEMENT_SERVER_FUNDS_DEPOSIT); }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get { return (EAuthorizationIds.CASH_MANAGEMENT_SERVER_FUNDS_DEPOSIT); }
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
            // Applies to every selected receptacle, not only one.
            List<CGwReceptacleDetail> cgwReceptacles = GetMultipleReceptacles();

            CashManagement.ServerBankReceptacle serverBank = new CashManagement.ServerBankReceptacle(OP, ETitlesIds.CASH_MANAGEMENT_SERVER_BANK_MENU);
            serverBank.OpParameters.RequireWorkstationAssignment = false;
            // Operators with assigned-receptacle access may deposit into banks that are not
            // assigned to them.
            serverBank.OpParameters.RequireOperatorToBeAssigned = !OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
            CommandResult result = serverBank.DepositMultipleReceptacleFunds(cgwReceptacles);

            if (result.IsFailed)
            {
                return result;
            }

            return CommandResult.Success;
        }
    }
}
