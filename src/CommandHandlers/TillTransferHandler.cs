/*
 * Shared base for till-transfer commands, giving each subclass the same privilege, authorization
 * id and shared check with false. RunCommand builds the source till receptacle titled CMTransfer,
 * drops its workstation requirement and sets the operator requirement from the signed-in operator.
 * It then passes Transfer the destination that the subclass's SetDestinationReceptacle returns,
 * with the CMTransferFundsTill action id.
 */
using System.Linq;
using System.Text;
using Elmetor.CashManagement;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;
using Elmetor.Ops.CashManagement;

namespace Elmetor.Ops.CommandHandlers
{
    internal abstract class TillTransferHandler : CashManagementBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get { return TransactionPrivileges.Cm_TransferTillFunds; }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get { return EAuthorizationIds.TransferTillFunds; }
        }

        protected override CommandResult AllowCommand()
        {
            CommandResult result = AllowCashManagementOperation(false);
            if (result.IsFailed)
            {
                return result;
            }

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Transfer from Till");
            TillReceptacle myFromReceptacle = new TillReceptacle(OP, ETitlesIds.CMTransfer);
            myFromReceptacle.OpParameters.RequireWorkstationAssignment = false;
            myFromReceptacle.OpParameters.RequireOperatorToBeAssigned = !OP.EmplSession.Operator.AllowAssignedReceptacleAccess;
            // The destination is requested only here, after the source receptacle is configured,
            // so each run gets whatever the subclass builds at that moment.
            CommandResult result = myFromReceptacle.Transfer(SetDestinationReceptacle(), EActionIds.CMTransferFundsTill);

            if (result.IsFailed)
            {
                CMLogger.LightLog(() => string.Format("Transfer from Till failed: {0}",
                    result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));
            }

            return result;
        }

        /// <summary>
        /// Subclasses choose the transfer target; the value returned may be null, as in
        /// TransferFromTill.
        /// </summary>
        abstract protected BaseReceptacle SetDestinationReceptacle();
    }
}
