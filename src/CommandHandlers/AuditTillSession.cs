using Elmetor.CashManagement;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.CashManagement;
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.CashManagement.Properties.Resources;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// This operation is used to audit the currently open till 
    /// receptacle.  It will gather the latest information on
    /// the servers associated with the till receptacle and 
    /// prompt for amounts that they may have tipped in a non-
    /// tender.
    /// </summary>
    /// <keys>
    /// CUE COLLECT DECLARED TIPS [WITH QUERY]
    /// </keys>
    class AuditTillSession : CashManagementBaseHandler
    {
        // Transaction privilege
        protected override TransactionPrivileges TransPrivilege
        {
            get { return (TransactionPrivileges.CASH_MANAGEMENT_TILL_ACTIONS); }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get { return (EAuthorizationIds.CASH_MANAGEMENT_TILL_ACTIONS); }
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
            CMLogger.LightLog(() => "Audit Till Session");
            // Get the current till
            CGwReceptacleDetail currentTill = GetSelectedReceptacle();

            CashManagement.TillReceptacle tillReceptacle = new CashManagement.TillReceptacle(OP, (Elmetor.Ops.OpsText.ETitlesIds)ResourceIndex.TitleCashManagementTipDeclare);
            tillReceptacle.OpParameters.RequireWorkstationAssignment = false;
            tillReceptacle.OpParameters.RequireOperatorToBeAssigned = !OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
            // A failure is logged in the default language and is still returned to the caller.
            CommandResult result = tillReceptacle.TillAudit(currentTill);
            if (result.IsFailed)
            {
                CMLogger.LightLog(() => $"Audit Till Session failed: {result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)}");
            }
            return result;
        }
    }
}
